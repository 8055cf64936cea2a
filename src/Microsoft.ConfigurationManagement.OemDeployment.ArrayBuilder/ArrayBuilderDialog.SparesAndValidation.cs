using System;
using System.Windows.Forms;
using Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties;
using System.Xml;
using System.Globalization;
using System.Xml.XPath;
using System.Reflection;
using Microsoft.ConfigurationManagement.IntegrationDevelopmentKit;

namespace Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder
{
    /// <summary>
    /// This is the main Profile Builder class
    /// The Profile Builder is a Windows Forms based UI class that provides
    /// a XmlTreeView based list of all valid user choices for RAID 
    /// configuration options, given the specific PERC controllers installed in the system.
    /// </summary>
    public partial class ArrayBuilderDialog : Form
    {
        #region controller:Array:disk methods

        /// <summary>
        /// Removes the HOTSPARE node from an Array.
        /// </summary>
        /// <param name="tNode">The TreeeNode of the selected disk node.</param>
        /// <param name="toArray">The disk MoveTo destination Array. if null the JBOD array will be used.</param>
        private void RemoveHotSpareFromArray(TreeNode tNode, XmlNode toArray)
        {

            if (!IsTreeNodeSelected(tNode)) {
                return;
            }

            XmlNode controllerNode;
            XmlNode variableNode;
            XmlNode fromArray;
            XmlNode fromArrayDisks;
            XmlNode selfNode;
            XmlNode adjacentNode;

            Utilities.NodeType selectedNodeType = Utilities.GetNodeType(tNode);

            switch (selectedNodeType) {
                case Utilities.NodeType.HotSpare:
                case Utilities.NodeType.GlobalHotSpare:
                    break;
                default:
                    // Only local or global hot spares may be removed here. Standard disks are
                    // rejected before the document is touched.
                    throw new ArgumentException("The disk type specified for this method was incorrect","tNode");
            }

            //The parent controller contains the device special-handling policies
            controllerNode = Utilities.GetXmlNodeFromTree(treeNodeToXml, tNode, Utilities.NodeType.Controller);
            Utilities.ArgumentNotNull(controllerNode, "controllerNode");

            variableNode = Utilities.GetXmlNodeFromTree(treeNodeToXml, tNode, Utilities.NodeType.Variable);
            Utilities.ArgumentNotNull(variableNode, "variableNode");

            // A global spare lives in the GlobalHotSpares container, while a local spare lives in
            // its own Array. Both keep their disks under a Disks child.
            if (selectedNodeType == Utilities.NodeType.GlobalHotSpare) {
                fromArray = Utilities.GetXmlNodeFromTree(treeNodeToXml, tNode, Utilities.NodeType.GlobalHotSpares);
            } else {
                fromArray = Utilities.GetXmlNodeFromTree(treeNodeToXml, tNode, Utilities.NodeType.Array);
            }
            Utilities.ArgumentNotNull(fromArray, "fromArray");

            /// Get the receiving array to determine how the device will be moved
            if (toArray == null && Utilities.IsControllerFixedDiskQty(controllerNode)) {
                toArray =  Utilities.GetXmlNodeFromTree(treeNodeToXml, tNode, Utilities.NodeType.JbodArray);
            }

            /// Get the node ref in the XmlDocument
            fromArrayDisks = IntegrationKitUtilities.GetXmlNode(fromArray, ".//Disks");
            Utilities.ArgumentNotNull(fromArrayDisks, "fromArrayDisks");

            selfNode = Utilities.GetXmlNodeFromTree(treeNodeToXml, tNode, Utilities.NodeType.Self);
            // The neighbour is captured before the disk is removed because a detached node no
            // longer has siblings. It is the node reselected once the tree is rebuilt.
            adjacentNode = Utilities.GetSpecificXmlNode(selfNode, Utilities.NodeType.Adjacent);

            fromArrayDisks.RemoveChild(selfNode); //remove the selected disk

            if (toArray == null) {
                // There are two valid scenarios here 
                // 1) 'toArray' is null on a PERC that manages its own pool of disks. ie. PERC51x, PERC6, PERC5i BP backplane
                // 2) as is sometimes the case, we need to create the JBOD array
                //
                // Either case is OK as the disk is being removed from the source array
            } else {
                XmlNode toArrayDisks = IntegrationKitUtilities.GetXmlNode(toArray, ".//Disks");
                XmlNode moveToNode = null;

                //a new normalized disk element is created
                // for use in the receiving node.
                XmlElement normalizedElement = XmlContent.CreateElement("Disk");
                // Number "1" is a placeholder that the renumbering below replaces. The moved disk
                // always arrives as a Standard disk, whatever spare type it had before.
                normalizedElement.SetAttribute("Usage", "Standard");
                normalizedElement.SetAttribute("Number", "1");
                moveToNode = normalizedElement;
                // When the receiving array is reported to hold all remaining disks, the new disk
                // goes before the current last child so that entry stays at the end.
                if (Utilities.IsAllRemainingDisksInArray(toArray)) {
                    toArrayDisks.InsertBefore(moveToNode, toArrayDisks.LastChild);
                } else {
                    toArrayDisks.AppendChild(moveToNode);
                }

            }

            // The count is taken after the removal, so this triggers when the spare was the last
            // disk of its source.
            if (Utilities.GetArrayTotalDiskQty(fromArray) == 0) {
                /// When we remove the last disk of a 'regular' Array we should 
                /// destroy all the LogicalDrive nodes the array holds, otherwise we might end up with
                /// '1 1 0' which actually is an invalid  configuration.
                /// Our controllers should check for this problem and just disregard the logicaldrive nodes.
                RemoveAllLogicalDrivesFromArray(fromArray);
            }

            //since the elements are assigned in order in the XmlDocument
            //we have to renumber them
            variableNode = ReorderDisksWithinVariableCondition(variableNode);
            Utilities.ArgumentNotNull(variableNode, "variableNode");
            
            // The tree is rebuilt from the XML document, so the reselection goes through the
            // XmlNode captured earlier rather than the old TreeNode.
            LoadTreeView();

            SelectTreeNode(adjacentNode);

        }

        /// <summary>
        /// Determines whether [can add new global hot spare] [the specified variable node].
        /// </summary>
        /// <param name="variableNode">The variable node.</param>
        /// <returns>
        /// 	<c>true</c> if [can add new global hot spare] [the specified variable node]; otherwise, <c>false</c>.
        /// </returns>
        private bool CanAddNewGlobalHotSpare(XmlNode variableNode)
        {
            // A null maximum means the configuration gives no global spare limit, and the method
            // then refuses new spares. With a maximum of 2, a count of 1 allows one more and a
            // count of 2 does not.
            int? maxGhs = Utilities.MaxGlobalHotSparesSupported(XmlConfigInfo);

            if (maxGhs != null) {
                if (Utilities.GetGlobalHotSpareDiskQty(variableNode) < maxGhs) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reorders the disks within variable condition.
        /// </summary>
        /// <param name="variableNode">The variable node.</param>
        private XmlNode ReorderDisksWithinVariableCondition(XmlNode variableNode)
        {
            Utilities.ArgumentNotNull(variableNode, "variableNode");

            int totalDisks = 0;
            int diskNumberAttribute = 1;

            // Array disks are numbered first and global hot spares continue the same sequence. For
            // example, array disks [5, AllRemaining, 3] followed by two global spares become [1,
            // AllRemaining, 2] and then 3 and 4. This path matches only Disk elements under an
            // Array, so global spares are not counted twice.
            XmlNodeList diskNodes = IntegrationKitUtilities.GetXmlNodeList(variableNode, ".//Array/Disks/Disk");
            if (diskNodes != null && diskNodes.Count > 0) {
                totalDisks += diskNodes.Count;
                for (int i = 0; i < diskNodes.Count; i++) {
                    // AllRemaining entries are matched ordinal and case-insensitive, keep their
                    // value and do not consume a number.
                    if (string.Compare(IntegrationKitUtilities.GetXmlAttribute(diskNodes[i], "Number"), 
                        "AllRemaining",StringComparison.OrdinalIgnoreCase) != 0) {

                        // Every non-AllRemaining Disk must carry a Number attribute, otherwise the
                        // indexer returns null and this assignment throws.
                        diskNodes[i].Attributes["Number"].Value = diskNumberAttribute.ToString(CultureInfo.InvariantCulture);
                        diskNumberAttribute++;
                    }
                }
            }

            int ghsCount = Utilities.GetGlobalHotSpareDiskQty(variableNode);
            if (ghsCount > 0) {
                totalDisks += ghsCount;
                XmlNodeList ghsDiskNodes = IntegrationKitUtilities.GetXmlNodeList(variableNode, ".//GlobalHotSpares//Disk");
                Utilities.ArgumentNotNull(ghsDiskNodes, "ghsDiskNodes");
                // The loop runs to the count reported by GetGlobalHotSpareDiskQty and indexes the
                // XPath list with it. The two must agree, or an index past the list yields null
                // and the attribute access throws.
                for (int i = 0; i < ghsCount; i++) {
                    ghsDiskNodes[i].Attributes["Number"].Value = diskNumberAttribute.ToString(CultureInfo.InvariantCulture);
                    diskNumberAttribute++;
                }
            }
       
            return variableNode;
        }
        #endregion controller:Array:disk methods
      
        #region Global HotSpares
        /// <summary>
        /// Pushes the JBOD disk.
        /// </summary>
        /// <param name="node">The node.</param>        
        /// <returns></returns>
        private bool PushJbodDisk(XmlNode node, int qty)
        {
            Utilities.ArgumentNotNull(node, "node");
            // A qty of zero is not rejected here and is passed on to AddDefaultDisk as is, whereas
            // the pop methods require at least one.
            if (qty < 0) {
                return false;
            }

            XmlNode jbodNode = GetJbodForSelectedNode(node);

            if (jbodNode == null) {
                return false;
            }

            jbodNode = AddDefaultDisk(jbodNode, Utilities.NodeType.Disk, qty);
            if (jbodNode == null) {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Pops the JBOD disk.
        /// </summary>
        /// <param name="node">The node.</param>        
        /// <returns></returns>
        private bool PopJbodDisk(XmlNode node, int qty)
        {
            Utilities.ArgumentNotNull(node, "node");
            if (qty < 1) {
                return false;
            }

            XmlNode jbodNode = GetJbodForSelectedNode(node);
            Utilities.ArgumentNotNull(jbodNode, "jbodNode");

            XmlNode jbodDisks = IntegrationKitUtilities.GetXmlNode(jbodNode, ".//Disks");
            Utilities.ArgumentNotNull(jbodDisks, "jbodDisks");

            // Disks are taken from the front. If the list runs out partway, the disks already
            // removed stay removed and false is returned.
            for (int i = 0; i < qty; i++) {
                if (jbodDisks.FirstChild == null) {
                    return false;
                }
                jbodDisks.RemoveChild(jbodDisks.FirstChild);
            }

            // An emptied JBOD array loses its logical drives, following the same rule used after
            // removing the last disk of an array.
            if (jbodDisks.HasChildNodes == false) {
                RemoveAllLogicalDrivesFromArray(jbodNode);
            }

            return true;
        }

        /// <summary>
        /// Removes a hotSpare from the selected 'regular' Array
        /// </summary>
        /// <param name="arrayNode"></param>
        /// <param name="qty"></param>
        /// <returns><c>true</c> if the removal completed; otherwise, <c>false</c>.</returns>
        private bool PopArrayHotSpareDisk(XmlNode arrayNode, int qty)
        {
            Utilities.ArgumentNotNull(arrayNode, "node");
            if (qty < 1) {
                return false;
            }

            int hotSpareQty = Utilities.GetArrayHotSpareDiskQty(arrayNode);

            // Returning early when there are no spares leaves the document untouched. When qty is
            // larger than the spare count, the loop instead removes what it can and then returns
            // false.
            if (hotSpareQty < 1) {
                return false;
            }

            XmlNode disks = IntegrationKitUtilities.GetXmlNode(arrayNode, ".//Disks");
            Utilities.ArgumentNotNull(disks, "disks");

            for (int i = 0; i < qty; i++) {
                // Only direct Disk children whose Usage is exactly 'HotSpare' match. The node is
                // looked up again on each pass because the previous match has already been
                // removed.
                XmlNode hotSpare = IntegrationKitUtilities.GetXmlNode(disks, "./Disk[@Usage='HotSpare']");
                if (hotSpare == null) {
                    return false;
                }
                disks.RemoveChild(hotSpare);
            }
            return true;
        }
        /// <summary>
        /// Pushes the array hot spare. Adds an Array Hot Spare to selected Array
        /// </summary>
        /// <param name="arrayNode">The selected array node.</param>
        /// <returns><c>true</c> if the hot spare was added; otherwise, <c>false</c>.</returns>
        private bool PushArrayHotSpareDisk(XmlNode arrayNode)
        {
            Utilities.ArgumentNotNull(arrayNode, "arrayNode");
            if (CanAddNewArrayHotSpare(arrayNode) == false) {
                return false;
            }

            // A single hot spare is added only after CanAddNewArrayHotSpare has approved the
            // array.
            arrayNode = AddDefaultDisk(arrayNode, Utilities.NodeType.HotSpare, 1);

            Utilities.ArgumentNotNull(arrayNode, "arrayNode");
            
            return true;
        }

        /// <summary>
        /// Pops the global hot spare.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="qty">The qty.</param>
        /// <returns></returns>
        private bool PopGlobalHotSpare(XmlNode node, int qty)
        {
            Utilities.ArgumentNotNull(node, "node");
            if (qty < 1) {
                return false;
            }

            XmlNode ghsNode = IntegrationKitUtilities.GetXmlNode(node, ".//GlobalHotSpares");
            Utilities.ArgumentNotNull(ghsNode, "globalSparesNode");

            XmlNode ghsDisksNode = IntegrationKitUtilities.GetXmlNode(ghsNode, ".//Disks");
            Utilities.ArgumentNotNull(ghsDisksNode, "ghsDisks");

            // The first child is removed whatever its Usage. As with the JBOD pop, a partial
            // removal is kept when false is returned.
            for (int i = 0; i < qty; i++) {
                if (ghsDisksNode.FirstChild == null) {
                    return false;
                }
                ghsDisksNode.RemoveChild(ghsDisksNode.FirstChild);
            }
            return true;
        }

        /// <summary>
        /// Pushes the global hot spare.
        /// </summary>
        /// <param name="node">The selected node.</param>
        /// <returns></returns>
        private bool PushGlobalHotSpare(XmlNode node)
        {
            Utilities.ArgumentNotNull(node, "node");            
            if (CanAddNewGlobalHotSpare(node) == false) {
                return false;
            }

            XmlNode ghsNode = IntegrationKitUtilities.GetXmlNode(node, ".//GlobalHotSpares");
            Utilities.ArgumentNotNull(ghsNode, "globalSparesNode"); 
        
            ghsNode = AddDefaultDisk(ghsNode, Utilities.NodeType.GlobalHotSpare, 1);

            Utilities.ArgumentNotNull(ghsNode, "globalSparesNode"); 

            return true;
        }

        /// <summary>
        /// Gets the jbod array for the controller array and disk of the selected node.
        /// </summary>
        /// <param name="tNode">The t node.</param>
        private XmlNode GetJbodForSelectedNode(TreeNode tNode)
        {

            if (IsTreeNodeSelected(tNode) == false) {
                return null;
            }

            XmlNode variableNode = Utilities.GetXmlNodeFromTree(treeNodeToXml, tNode, Utilities.NodeType.Variable);
            Utilities.ArgumentNotNull(variableNode, "variableNode");

            XmlNode jbodNode = Utilities.GetXmlNodeFromTree(treeNodeToXml, tNode, Utilities.NodeType.JbodArray);
            Utilities.ArgumentNotNull(jbodNode, "jbodNode");

            return jbodNode;
        }

        /// <summary>
        /// Gets the jbod array for the variable node
        /// </summary>
        /// <param name="node">The node.</param>
        private XmlNode GetJbodForSelectedNode(XmlNode node)
        {
            Utilities.ArgumentNotNull(node, "node");

            XmlNode variableNode = Utilities.GetSpecificXmlNode(node, Utilities.NodeType.Variable);
            Utilities.ArgumentNotNull(variableNode, "variableNode");

            /// By XPath selects only zero or one element 
            XmlNode jbodNode = IntegrationKitUtilities.GetXmlNode(variableNode, ".//Array[@RaidLevel='None']");
            Utilities.ArgumentNotNull(jbodNode, "jbodNode");

            return jbodNode;
        }
        #region accessor methods

        /// <summary>
        /// Gets the global hot spares node.
        /// </summary>
        /// <param name="variableNode">The variable node.</param>
        /// <returns></returns>
        internal XmlNode GetGlobalHotSparesNode(XmlNode variableNode)
        {
            Utilities.ArgumentNotNull(variableNode, "variableNode");
            XmlNode ghsNode = IntegrationKitUtilities.GetXmlNode(variableNode, ".//GlobalHotSpares");

            if (ghsNode == null) {
                // When the GlobalHotSpares container is missing, it is created together with its
                // Disks child so callers can always look up ".//Disks" under it.
                XmlElement globalSparesNode = XmlContent.CreateElement("GlobalHotSpares");
                XmlElement disksNode = XmlContent.CreateElement("Disks");
                globalSparesNode.AppendChild(disksNode);
                variableNode.AppendChild(globalSparesNode);
                // This queries the document again rather than returning the new element, so the
                // caller gets the node as found under variableNode.
                ghsNode = IntegrationKitUtilities.GetXmlNode(variableNode, ".//GlobalHotSpares");
            } else {
                XmlNode disksNode = IntegrationKitUtilities.GetXmlNode(ghsNode, ".//Disks");
                // An existing container without Disks is repaired in place instead of being
                // replaced, which keeps any other children it has.
                if (disksNode == null) {
                    XmlElement newDisksNode = XmlContent.CreateElement("Disks");
                    ghsNode.AppendChild(newDisksNode);
                    disksNode = IntegrationKitUtilities.GetXmlNode(ghsNode, ".//Disks");
                    Utilities.ArgumentNotNull(disksNode, "ghsDisksNode");
                }
            }
            Utilities.ArgumentNotNull(ghsNode, "ghsNode");
            return ghsNode;
        }
        #endregion accessor methods
        #endregion Global HotSpares

        #region UI Control and Validation Support
        private bool AllControlsAreValid()
        {
            bool returnValue = true;

            // ErrorProvider returns an empty string for a control without an error. All three
            // checks always run, and any single error makes the dialog invalid.
            if (epFailType.GetError(comboBox1) != "") {
                returnValue = false;
            }

            if (epRuleName.GetError(textBoxRuleName) != "") {
                returnValue = false;
            }

            if (epTreeView.GetError(treeView1) != "") {
                returnValue = false;
            }

            return returnValue;
        }

        /// <summary>
        /// Setups the error provider.
        /// </summary>
        private void SetupErrorProvider()
        {
            epRuleName = new System.Windows.Forms.ErrorProvider();
            epRuleName.SetIconAlignment(textBoxRuleName, System.Windows.Forms.ErrorIconAlignment.MiddleRight);
            epRuleName.SetIconPadding(textBoxRuleName, 2);
            epRuleName.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;

            epTreeView = new ErrorProvider();
            epTreeView.SetIconAlignment(treeView1, System.Windows.Forms.ErrorIconAlignment.MiddleRight);
            epTreeView.SetIconPadding(treeView1, 2);
            epTreeView.BlinkStyle = ErrorBlinkStyle.NeverBlink;

            epFailType = new ErrorProvider();
            epFailType.SetIconAlignment(comboBox1, System.Windows.Forms.ErrorIconAlignment.MiddleRight);
            epFailType.SetIconPadding(comboBox1, 2);
            epFailType.BlinkStyle = ErrorBlinkStyle.NeverBlink;
        }

        /// <summary>
        /// Validates the name of the rule.
        /// </summary>
        private void ValidateRuleName()
        {
            if (string.IsNullOrEmpty(textBoxRuleName.Text)) {
                epRuleName.SetError(textBoxRuleName, Resources.ArrayBuilder_Error_RuleNameCannotBeBlank);
            } else if (RaidProfileNameList != null && RaidProfileNameList.Contains(textBoxRuleName.Text)) {
                epRuleName.SetError(textBoxRuleName, String.Format(CultureInfo.CurrentCulture,
                    @"Profile with name '{0}' already exists", textBoxRuleName.Text));
            } else {
                // Setting an empty error clears the icon, and AllControlsAreValid reads that as
                // valid.
                epRuleName.SetError(textBoxRuleName, "");
            }
        }

        /// <summary>
        /// Validates the error handling rule.
        /// </summary>
        private void ValidateErrorHandlingRule()
        {
            // A combo box still showing the Select prompt counts as no choice. The comparison uses
            // the current culture and ignores case, since both strings come from resources.
            if (string.Compare (IntegrationKitUtilities.GetComboBoxControlValue(comboBox1), 
                Resources.ArrayBuilder_Text_Select, StringComparison.CurrentCultureIgnoreCase) == 0) 
            {
                epFailType.SetError(comboBox1, Resources.ArrayBuilder_Error_SelectErrorHandlingRule);
            } else {
                epFailType.SetError(comboBox1, "");
            }
        }

        /// <summary>
        /// Validates the config.
        /// </summary>
        private void ValidateConfig()
        {
            /// In this dialog the TreeView should never show an error.
            try {
                // The error is always cleared, so the tree never blocks AllControlsAreValid.
                epTreeView.SetError(treeView1, "");
            } catch (Exception e) {
                Utilities.ShowExceptionMessage(e, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        #endregion UI Control and Validation Support

        /// <summary>
        /// Determines whether the specified tree node is selected.
        /// </summary>
        /// <param name="tNode">The t node.</param>
        /// <returns>
        /// 	<c>true</c> if the specified t node is selected; otherwise, <c>false</c>.
        /// </returns>
        private bool IsTreeNodeSelected(TreeNode tNode)
        {
            // A null node also sets the status bar message, so callers can return silently.
            if (tNode == null) {
                StatusMessage = Resources.ArrayBuilder_Error_TreeNodeNotSelected;
                return false;
            }
            return true;
        }

        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // This is the standard dispose pattern: components are released only on an explicit
            // Dispose, and the base form is always disposed.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion Dispose
    }
}
