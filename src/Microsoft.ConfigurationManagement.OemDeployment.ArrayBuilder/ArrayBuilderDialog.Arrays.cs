namespace Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder
{
    using System;
    using System.Windows.Forms;
    using System.Xml;
    using Microsoft.ConfigurationManagement.IntegrationDevelopmentKit;

    ///  <summary>
    ///  Array Builder dialog class.
    ///  </summary>
    public partial class ArrayBuilderDialog : Form
    {
        ///  <summary>
        ///  <para>Add a variable condition to the selected storage controller node.</para>
        ///  </summary>
        ///  <param name="controllerNode">
        ///  <para>Storage controller node to add to.</para>
        ///  </param>
        ///  <param name="variableName">
        ///  <para>The variable name to pass to the node.</para>
        ///  </param>
        ///  <param name="variableValue">
        ///  <para>The variable value to pass to the node.</para>
        ///  </param>
        ///  <param name="comparisonOperator">
        ///  <para>The defined operator between variable value and value in target environment.</para>
        ///  </param>
        ///  <returns>
        ///  <para>The <see cref="XmlNode">controller node</see>.</para>
        ///  </returns>
        private XmlNode AddVariableCondition(XmlNode controllerNode, string variableName, string variableValue, string comparisonOperator)
        {
            Utilities.ArgumentNotNull(controllerNode, "controllerNode");

            //// If enter a empty variable name, set variable name to default, append as the last variable condition
            //// Otherwise appended after the identical(at highest level) selected variable condition.
            if (string.IsNullOrEmpty(variableName))
            {
                // Only one default condition is kept per controller. A second request for an empty
                // name returns the controller unchanged, and no node is created.
                if (Utilities.DefaultVariableConditionExists(controllerNode))
                {
                    return controllerNode;
                }

                // Null inputs become empty strings so the three attributes are always written. An
                // all-empty condition is what FindVariableCondition matches for null input and
                // what the delete guard refuses to remove.
                variableName = string.Empty;
                variableValue = string.Empty;
                comparisonOperator = string.Empty;
            }

            ////// If the controller has no variable condition, create the condition node and array node
            XmlNode variablesNode = IntegrationKitUtilities.GetXmlNode(controllerNode, ".//VariableConditions");
            if (variablesNode == null)
            {
                XmlElement controllerVarsNode = XmlContent.CreateElement("VariableConditions");
                controllerNode.AppendChild(controllerVarsNode);
                // Re-querying ".//VariableConditions" yields the first such descendant. It is the
                // element just appended only because none existed before.
                variablesNode = IntegrationKitUtilities.GetXmlNode(controllerNode, ".//VariableConditions");
            }

            // Create new variable node
            XmlElement newVariableNode = XmlContent.CreateElement("VariableCondition");
            newVariableNode.SetAttribute("VariableName", variableName);
            newVariableNode.SetAttribute("VariableValue", variableValue);
            newVariableNode.SetAttribute("ComparisonOperator", comparisonOperator);

            // Check for Default Array
            XmlNode tempNode = newVariableNode;
            // Every new condition starts with one default array sized to the controller's minimum
            // disk count. An empty GlobalHotSpares element follows, so the children are Arrays
            // then GlobalHotSpares.
            tempNode = AddDefaultArray(tempNode, Utilities.GetControllerMinimumDiskQty(controllerNode));

            // Check for Global Hot Spares
            XmlElement globalHotSparesNode = XmlContent.CreateElement("GlobalHotSpares");
            tempNode.AppendChild(globalHotSparesNode);
            Utilities.ArgumentNotNull(tempNode, "variableNode");

            // A default condition is one with an empty VariableName. Inserting before LastChild
            // keeps it at the end, on the premise that it is the last child of VariableConditions.
            // This test runs before tempNode is attached, so adding the default itself never takes
            // this branch.
            if (Utilities.DefaultVariableConditionExists(controllerNode))
            {
                variablesNode.InsertBefore(tempNode, variablesNode.LastChild);
            }
            else if (treeView1.SelectedNode != null && Utilities.GetNodeType(treeView1.SelectedNode) == Utilities.NodeType.Variable)
            {                   
                //// If selected node is a variable condition (controller setting: set by variable) 
                //// associate the new variable condition with that condition
                XmlNode nodeToAttachTo = Utilities.GetXmlNodeFromTree(this.treeNodeToXml, treeView1.SelectedNode, Utilities.NodeType.Variable);

                //// Make sure we have a valid node to attach the variable condition to
                if (nodeToAttachTo != null && nodeToAttachTo.ParentNode == variablesNode)
                {
                    variablesNode.InsertAfter(tempNode, nodeToAttachTo);
                }
                else
                {
                    variablesNode.AppendChild(tempNode);
                }
            }
            else
            {
                //// Variable node is a result of a specific variable test 
                ////(controller setting: apply only when variables match)
                variablesNode.AppendChild(tempNode);
            }

            // The same controller node is returned, changed in place.
            return controllerNode;
        }

        ///  <summary>
        ///  <para>Edit the variable condition of the selected controller node.</para>
        ///  </summary>
        private void EditVariableCondition()
        {
            TreeNode selectedNode = treeView1.SelectedNode;
            if (selectedNode == null)
            {
                StatusMessage = global::Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties.Resources.ArrayBuilder_Error_TreeNodeNotSelected;
                return;
            }
            else if ((Utilities.NodeType)selectedNode.Tag != Utilities.NodeType.Variable)
            {
                StatusMessage = global::Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties.Resources.ArrayBuilder_Error_VariableNodeNotSelected;
                return;
            }

            // Get mapping xml noes
            XmlNode controllerNode = Utilities.GetXmlNodeFromTree(treeNodeToXml, selectedNode, Utilities.NodeType.Controller);
            Utilities.ArgumentNotNull(controllerNode, "controllerNode");
            XmlNode variableNode = Utilities.GetXmlNodeFromTree(treeNodeToXml, selectedNode, Utilities.NodeType.Self);
            Utilities.ArgumentNotNull(variableNode, "variableNode");

            // Edit dialog setup
            ControllerSettingsDialog csDialog = new ControllerSettingsDialog();
            SetupVariableConfigurationDialog(csDialog, variableNode);
            DialogResult dialogResult = csDialog.ShowDialog();
            // ShowDialog is modal, and the loop ends only when the result is Cancel. After a
            // failed validation the dialog is shown again and its new result is read at the top. A
            // successful save forces Cancel to leave the loop.
            while (dialogResult != DialogResult.Cancel)
            {
                // Get the result from the dialog
                dialogResult = csDialog.DialogResult;

                // Check the result
                if (dialogResult == DialogResult.OK)
                {
                    // Check for validity before completing
                    if (!IsVariableConfigurationValid(csDialog, variableNode, controllerNode))
                    {
                        // Try again
                        csDialog.ShowDialog();
                    }
                    else
                    {
                        // Complete configuration
                        controllerNode = SetVariableSettings(csDialog, variableNode, controllerNode);
                        Utilities.ArgumentNotNull(controllerNode, "controllerNode");

                        dialogResult = DialogResult.Cancel;
                        csDialog.Close();
                        // LoadTreeView rebuilds the tree, so the old TreeNode objects are stale.
                        // The selection is restored through the XML node instead.
                        LoadTreeView();
                        SelectTreeNode(variableNode);
                    }
                }
            }
        }

        ///  <summary>
        ///  <para>Delete the variable condition to the selected controller node.</para>
        ///  </summary>
        private void DeleteVariableCondition()
        {
            TreeNode selectedNode = treeView1.SelectedNode;
            if (selectedNode == null)
            {
                StatusMessage = global::Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties.Resources.ArrayBuilder_Error_TreeNodeNotSelected;
                return;
            }
            else if ((Utilities.NodeType)selectedNode.Tag != Utilities.NodeType.Variable)
            {
                StatusMessage = global::Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties.Resources.ArrayBuilder_Error_VariableNodeNotSelected;
                return;
            }

            // Get mapping xml noes
            XmlNode controllerNode = Utilities.GetXmlNodeFromTree(treeNodeToXml, selectedNode, Utilities.NodeType.Controller);
            Utilities.ArgumentNotNull(controllerNode, "controllerNode");
            XmlNode variablesNode = IntegrationKitUtilities.GetXmlNode(controllerNode, ".//VariableConditions");
            Utilities.ArgumentNotNull(variablesNode, "variablesNode");
            XmlNode variableNode = Utilities.GetXmlNodeFromTree(treeNodeToXml, selectedNode, Utilities.NodeType.Variable);
            Utilities.ArgumentNotNull(variableNode, "variableNode");

            // Cannot delete the default variable configuration
            string variableName = IntegrationKitUtilities.GetXmlAttribute(variableNode, "VariableName");
            // An empty VariableName marks the default condition, which is never deleted.
            if (string.IsNullOrEmpty(variableName))
            {
                StatusMessage = global::Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties.Resources.ArrayBuilder_Error_CannotDeleteDefaultVariable;
                return;
            }

            DialogResult dialogResult = Utilities.GetUserResponseYesNo(
                global::Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties.Resources.ArrayBuilder_Confirm_DeleteVariable, 
                global::Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties.Resources.Text_Warning);
            if (dialogResult == DialogResult.Yes)
            {
                //// Note: Do not need to update the disk counts between variable conditions, because when all arrays are 
                //// deleted from the structure, the upper levels will collapse downwards to the default_all node

                //// Removed condition node
                XmlNode adjacentNode = Utilities.GetSpecificXmlNode(variableNode, Utilities.NodeType.Adjacent);
                // RemoveChild throws ArgumentException unless variableNode is a direct child of
                // this controller's first VariableConditions node.
                variablesNode.RemoveChild(variableNode);

                // Reload data
                LoadTreeView();
                SelectTreeNode(adjacentNode);
            }
        }

        /// <summary>
        /// Sets the variable only dialog options.
        /// </summary>
        /// <param name="cs">Controller settings dialog object.</param>
        /// <param name="variableNode">Variable node.</param>
        private void SetupVariableConfigurationDialog(ControllerSettingsDialog cs, XmlNode variableNode)
        {
            Utilities.ArgumentNotNull(cs, "cs");

            cs.IsOptionsGridEnabled = false;
            cs.IsControllerSettingsEnabled = false;
            cs.DialogTitle = Properties.Resources.ControllerSettings_Text_VariableOnlyTitle;
            if (variableNode != null)
            {
                string variableName = IntegrationKitUtilities.GetXmlAttribute(variableNode, "VariableName");
                string variableValue = IntegrationKitUtilities.GetXmlAttribute(variableNode, "VariableValue");
                string variableCond = IntegrationKitUtilities.GetXmlAttribute(variableNode, "ComparisonOperator");
                // Empty attributes are skipped so the dialog keeps its own defaults instead of
                // being set to empty text.
                if (!string.IsNullOrEmpty(variableName))
                {
                    cs.VariableName = variableName;
                }

                if (!string.IsNullOrEmpty(variableValue))
                {
                    cs.VariableValue = variableValue;
                }

                if (!string.IsNullOrEmpty(variableCond))
                {
                    cs.VariableComparisonSelectedType = variableCond;
                }
            }

            // Variable matching is switched on and its toggle is disabled; this dialog only edits
            // the variable test.
            cs.IsVariableMatchingSelected = true;
            cs.IsVariableMatchingEnabled = false;
            cs.IsOptionsGridEnabled = false;
        }

        /// <summary>
        /// <para>Checks to see whether variable values are unique and variable name exists.</para>
        /// </summary>
        /// <param name="cs"> <para> instance of ControllerSettingsDialog.</para></param>
        /// <param name="variableNode"> <para>variable node.</para></param>
        /// <param name="controllerNode"> <para> controller node object.</para></param>
        /// <returns>returns false if validation fails, true otherwise.</returns>
        private bool IsVariableConfigurationValid(ControllerSettingsDialog cs, XmlNode variableNode, XmlNode controllerNode)
        {
            Utilities.ArgumentNotNull(cs, "cs");
            Utilities.ArgumentNotNull(controllerNode, "controllerNode");

            string existingVariableName = null;
            string existingVariableValue = null;
            string existingVariableComp = null;
            string existingConfig;
            string newConfig;
            XmlNode newNode;
            XmlNode existingNode;
            if (variableNode != null)
            {
                existingVariableName = IntegrationKitUtilities.GetXmlAttribute(variableNode, "VariableName");
                existingVariableValue = IntegrationKitUtilities.GetXmlAttribute(variableNode, "VariableValue");
                existingVariableComp = IntegrationKitUtilities.GetXmlAttribute(variableNode, "ComparisonOperator");

                // An edited condition must already hold a non-empty value and operator. The
                // default condition, stored with all three attributes empty, is rejected here.
                if (string.IsNullOrEmpty(existingVariableValue))
                {
                    Utilities.ShowNotificationMessage(
                        Properties.Resources.ArrayBuilder_Error_InvalidParameter + " variableName",
                        Properties.Resources.Text_Error);
                    return false;
                }

                if (string.IsNullOrEmpty(existingVariableComp))
                {
                    Utilities.ShowNotificationMessage(
                        Properties.Resources.ArrayBuilder_Error_InvalidParameter + " variableComparison",
                        Properties.Resources.Text_Error);
                    return false;
                }

                // The three fields are joined and compared ignoring case; for example, name "OS",
                // value "X" and operator "=" give "OSX=". An unchanged condition is accepted here,
                // before the duplicate search, which would otherwise find the node being edited.
                // Only the joined text is compared, so a change in letter case alone also counts
                // as unchanged.
                existingConfig = existingVariableName + existingVariableValue + existingVariableComp;
                newConfig = cs.VariableName + cs.VariableValue + cs.VariableComparisonSelectedType;

                // If variable values are the same and does not exists in the existing nodes, return valid
                if (string.Compare(existingConfig, newConfig, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }

                if (cs.IsVariableMatchingSelected)
                {   
                    // Check each node whether a duplicate variable configuration exists
                    newNode = FindVariableCondition(controllerNode, cs.VariableName, cs.VariableValue, cs.VariableComparisonSelectedType);
                    if (newNode != null)
                    {
                        StatusMessage = Properties.Resources.ArrayBuilder_Error_CannotAddVariableDuplicateConfig;
                        return false;
                    }

                    return true;
                }
                else 
                {
                    // check if there is at least one other variable 
                    if (controllerNode.HasChildNodes)
                    {
                        // This walks the direct children of controllerNode and rejects as soon as
                        // one has no VariableName. If every child has one, the edit path leaves
                        // this branch and ends at the final return false.
                        for (int i = 0; i < controllerNode.ChildNodes.Count; i++)
                        {
                            existingVariableName = IntegrationKitUtilities.GetXmlAttribute(controllerNode.ChildNodes[i], "VariableName");
                            if (string.IsNullOrEmpty(existingVariableName))
                            {
                                StatusMessage = Properties.Resources.ArrayBuilder_Error_CannotAddVariableDuplicateConfig;   
                                return false;
                            }
                        }
                    }
                    else
                    {
                        return true;   
                    }
                }
            }
            else
            {
                if (cs.IsVariableMatchingSelected)
                {
                    // Check each node whether a duplicate variable configuration exists
                    existingNode = FindVariableCondition(controllerNode, cs.VariableName, cs.VariableValue, cs.VariableComparisonSelectedType);
                    if (existingNode != null)
                    {
                        StatusMessage = Properties.Resources.ArrayBuilder_Error_CannotAddVariableDuplicateConfig;
                        return false;
                    }

                    return true;  
                }
                else 
                {
                    // check if there is at least one other variable 
                    if (controllerNode.HasChildNodes)
                    {
                        for (int i = 0; i < controllerNode.ChildNodes.Count; i++)
                        {
                            existingVariableName = IntegrationKitUtilities.GetXmlAttribute(controllerNode.ChildNodes[i], "VariableName");
                            if (string.IsNullOrEmpty(existingVariableName))
                            {
                                StatusMessage = Properties.Resources.ArrayBuilder_Error_CannotAddVariableDuplicateConfig;
                                return false;
                            }
                        }
                    }
                }

                return true;
            }

            // Reached only by an edit without variable matching when controllerNode has children
            // and every one of them has a VariableName.
            return false;
        }

        /// <summary>
        /// <para>Finds a variable condition below the controller node with the given name, value and operator.</para>
        /// </summary>
        /// <param name="controllerNode"> <para>controller node object.</para></param>
        /// <param name="variableName"> <para>variable name to look for.</para></param>
        /// <param name="variableValue"> <para>variable value to look for.</para></param>
        /// <param name="comparisonOperator"> <para>comparison operator to look for.</para></param>
        /// <returns>The matching variable condition node, null if none exists.</returns>
        private static XmlNode FindVariableCondition(XmlNode controllerNode, string variableName, string variableValue, string comparisonOperator)
        {
            // Searches every VariableCondition at any depth below the controller, not only the
            // direct children of its VariableConditions node, and returns the first one in
            // document order.
            XmlNodeList conditions = controllerNode.SelectNodes(".//VariableCondition");
            if (conditions == null)
            {
                return null;
            }

            foreach (XmlNode condition in conditions)
            {
                XmlAttributeCollection attributes = condition.Attributes;
                if (attributes == null)
                {
                    continue;
                }

                XmlAttribute nameAttribute = attributes["VariableName"];
                XmlAttribute valueAttribute = attributes["VariableValue"];
                XmlAttribute comparisonAttribute = attributes["ComparisonOperator"];
                // Nodes missing any of the three attributes never match. Null arguments compare as
                // empty strings, so a call with a null name, value and operator finds the default
                // condition. The comparison is ordinal and case-sensitive, unlike the
                // case-insensitive check in IsVariableConfigurationValid.
                if (nameAttribute != null && valueAttribute != null && comparisonAttribute != null &&
                    string.Equals(nameAttribute.Value, variableName ?? string.Empty, StringComparison.Ordinal) &&
                    string.Equals(valueAttribute.Value, variableValue ?? string.Empty, StringComparison.Ordinal) &&
                    string.Equals(comparisonAttribute.Value, comparisonOperator ?? string.Empty, StringComparison.Ordinal))
                {
                    return condition;
                }
            }

            return null;
        }

        /// <summary>
        /// <para>Populates the controller dialog to the variableNode</para>
        /// </summary>
        /// <param name="cs">
        /// <para>The controller settings dialog.</para>
        /// </param>
        /// <param name="variableNode">
        /// <para>The variable node to add from (used in EditVariable.</para>
        /// </param>
        /// <param name="controllerNode">
        /// <para>The controller node.</para>
        /// </param>
        /// <returns>
        /// <para>The controller node.</para>
        /// </returns>
        private XmlNode SetVariableSettings(ControllerSettingsDialog cs, XmlNode variableNode, XmlNode controllerNode)
        {
            Utilities.ArgumentNotNull(cs, "cs");
            Utilities.ArgumentNotNull(controllerNode, "controllerNode");

            // Cases
            //// Adding variable
            //// Edit variable
            if (variableNode == null)
            {
                // Adding with variable matching off creates nothing and returns the controller
                // unchanged.
                if (cs.IsVariableMatchingSelected)
                {
                    controllerNode = AddVariableCondition(controllerNode, cs.VariableName, cs.VariableValue, cs.VariableComparisonSelectedType);
                    Utilities.ArgumentNotNull(controllerNode, "controllerNode");
                }
            }
            else
            {
                // Edits the condition in place. The Attributes indexer returns null for a missing
                // attribute, so this depends on all three attributes existing, as
                // AddVariableCondition always writes them.
                variableNode.Attributes["VariableName"].Value = cs.VariableName;
                variableNode.Attributes["VariableValue"].Value = cs.VariableValue;
                variableNode.Attributes["ComparisonOperator"].Value = cs.VariableComparisonSelectedType;
            }

            return controllerNode;
        }

        ///  <summary>
        ///  <para>Creates an array config object in the array dialog and adds it to the selected variable condition.</para>
        ///  </summary>
        private void AddArray()
        {
            TreeNode selectedNodeTemp = treeView1.SelectedNode;
            if (selectedNodeTemp == null)
            {
                StatusMessage = Properties.Resources.ArrayBuilder_Error_TreeNodeNotSelected;
                return;
            }

            // Determine controller node and variable node from selected tree node
            XmlNode controllerNode = Utilities.GetXmlNodeFromTree(treeNodeToXml, selectedNodeTemp, Utilities.NodeType.Controller);
            Utilities.ArgumentNotNull(controllerNode, "controllerNode");
            XmlNode variableNode = Utilities.GetXmlNodeFromTree(treeNodeToXml, selectedNodeTemp, Utilities.NodeType.Variable);
            Utilities.ArgumentNotNull(variableNode, "variableNode");

            // Add array node if it doesn't exist for variable condition, otherwise render that node
            XmlNode arraysNode = IntegrationKitUtilities.GetXmlNode(variableNode, ".//Arrays");
            if (arraysNode == null)
            {
                XmlElement arraysNodeTemp = XmlContent.CreateElement("Arrays");
                variableNode.AppendChild(arraysNodeTemp);
                arraysNode = IntegrationKitUtilities.GetXmlNode(variableNode, ".//Arrays"); 
            }

            // Start dialog
            ArraySettingsDialog arrayDialog = new ArraySettingsDialog();
            SetupArrayConfigurationDialog(arrayDialog, null);
            XmlNode newArrayNode = null;
            DialogResult dialogResult = arrayDialog.ShowDialog();
            while (dialogResult != DialogResult.Cancel)
            {
                // Get the result from the dialog
                dialogResult = arrayDialog.DialogResult;

                // Check the result
                if (dialogResult == DialogResult.OK)
                {
                    //// Before we successfully complete, ensure that the added RAID does not unfix the disk quantity
                    //// If it unfixes the disk quantity, ensure that there are a sufficient number of disks to create the new RAID
                    if (Utilities.IsControllerFixedDiskQty(controllerNode) && !IsArrayConfigurationValid(arrayDialog, null, variableNode))
                    {
                        MessageBox.Show(Properties.Resources.ArrayBuilder_Error_CannotAddArrayBreakControllerConfig);

                        //// Clean up after error
                        dialogResult = DialogResult.Cancel;
                        arrayDialog.Close();
                    }
                    else
                    {
                        newArrayNode = SetArraySettings(arrayDialog, null, variableNode);
                        dialogResult = DialogResult.Cancel;
                        arrayDialog.Close();
                        // A null result means there is nothing to insert. The tree is reloaded and
                        // the method returns before any renaming or disk reordering.
                        if (newArrayNode == null)
                        {
                            LoadTreeView();
                            return;
                        }

                        // When the selected tree node is an array, its tree Index is used directly
                        // as an index into arraysNode.ChildNodes, so tree sibling order must match
                        // XML child order. The new array goes right after the selected one unless
                        // that array holds all remaining disks. In that case, and for any other
                        // selection, it goes before the last child, so the current last array
                        // stays last.
                        if (Utilities.GetNodeType(selectedNodeTemp) == Utilities.NodeType.Array && !Utilities.IsAllRemainingDisksInArray(arraysNode.ChildNodes[selectedNodeTemp.Index]))
                        {
                            arraysNode.InsertAfter(newArrayNode, arraysNode.ChildNodes[selectedNodeTemp.Index]);
                        }
                        else
                        {
                            arraysNode.InsertBefore(newArrayNode, arraysNode.LastChild);
                        }

                        // Fix array names, disk counts and global spares
                        variableNode = ReorderArrayNamesInVariableCondition(variableNode);
                        variableNode = ReorderDisksWithinVariableCondition(variableNode);

                        LoadTreeView();
                        // The reload replaces the tree nodes, so the new array is selected through
                        // its XML node.
                        SelectTreeNode(newArrayNode);
                    }
                }
            }
        }

        ///  <summary>
        ///  <para>Adds the default array node to the selected variable configuration</para>
        ///  </summary>
        ///  <param name="variableNode">
        ///  <para>The variable configuration node.</para>
        ///  </param>
        ///  <param name="disksRequired">
        ///  <para>disk qty required to compile this array configuration</para>
        ///  </param>
        ///  <returns>
        ///  <para>The variable configuration node.</para>
        ///  </returns>
        private XmlNode AddDefaultArray(XmlNode variableNode, int disksRequired)
        {
            Utilities.ArgumentNotNull(variableNode, "variableNode");
            Utilities.ArgumentNotNegative(disksRequired, "requiredDisks");

            ////// If the controller has no variable condition, create the condition node and array node
            XmlNode xNode = IntegrationKitUtilities.GetXmlNode(variableNode, ".//Arrays");
            if (xNode == null)
            {
                XmlElement variableArrs = XmlContent.CreateElement("Arrays");
                variableNode.AppendChild(variableArrs);
                xNode = IntegrationKitUtilities.GetXmlNode(variableNode, ".//Arrays");
                Utilities.ArgumentNotNull(xNode, "arraysNode");
            }

            // Create the array node - Default case, raid none
            XmlElement newArrayNode = XmlContent.CreateElement("Array");
            // The default array is always named "A" with RAID level "None". LogicalDrives is
            // appended before AddDefaultDisk adds the disks.
            newArrayNode.SetAttribute("Name", "A");
            newArrayNode.SetAttribute("RaidLevel", "None");

            XmlNode tempNode = newArrayNode;
            XmlElement logicalDrivesNode = XmlContent.CreateElement("LogicalDrives");
            tempNode.AppendChild(logicalDrivesNode);

            // Check for and add default disks
            tempNode = AddDefaultDisk(tempNode, Utilities.NodeType.Disk, disksRequired);

            Utilities.ArgumentNotNull(tempNode, "arrayNode");

            // Add new node to the tree
            xNode.AppendChild(tempNode);

            // Returns the variable node it was given, not the new array.
            return variableNode;
        }

        /// <summary>
        /// Edits the array node of the selected variable configuration.
        /// </summary>
        /// <param name="tNode"> <para> Tree Node </para> </param> 
        private void EditArray(TreeNode tNode)
        {
            // check for the existence of the right tNode.
            if (!IsTreeNodeSelected(tNode))
            {
                return;
            }            

            // Ensure the node is an array node
            if ((Utilities.NodeType)tNode.Tag != Utilities.NodeType.Array)
            {
                StatusMessage = Properties.Resources.ArrayBuilder_Error_ArrayNodeNotSelected;
                return;
            }
                        
            // Get mapping xml noes
            XmlNode controllerNode = Utilities.GetXmlNodeFromTree(treeNodeToXml, tNode, Utilities.NodeType.Controller);
            Utilities.ArgumentNotNull(controllerNode, "controllerNode");
            XmlNode arrayNode = Utilities.GetXmlNodeFromTree(treeNodeToXml, tNode, Utilities.NodeType.Self);
            Utilities.ArgumentNotNull(arrayNode, "arrayNode");
            XmlNode variableNode = Utilities.GetXmlNodeFromTree(treeNodeToXml, tNode, Utilities.NodeType.Variable);
            Utilities.ArgumentNotNull(variableNode, "variableNode"); 

            // Start dialog
            ArraySettingsDialog arrayDialog = new ArraySettingsDialog();
            SetupArrayConfigurationDialog(arrayDialog, arrayNode);
            DialogResult dialogResult = arrayDialog.ShowDialog();

            while (dialogResult != DialogResult.Cancel)
            {
                // Get the result from the dialog
                dialogResult = arrayDialog.DialogResult;

                // Check the result
                if (dialogResult == DialogResult.OK)
                {
                    //// Before we successfully complete, ensure that the added RAID does not unfix the disk quantity
                    //// If it unfixes the disk quantity, ensure that there are a sufficient number of disks to create the new RAID
                    if (Utilities.IsControllerFixedDiskQty(controllerNode) && !IsArrayConfigurationValid(arrayDialog, arrayNode, variableNode))
                    {
                        if (arrayNode == null)
                        {
                            MessageBox.Show(Properties.Resources.ArrayBuilder_Error_CannotAddArrayBreakControllerConfig);
                        }
                        else 
                        {
                            MessageBox.Show(Properties.Resources.ArrayBuilder_Error_CannotChangeArrayNotEnoughDisks);
                        }

                        //// Clean up after error
                        dialogResult = DialogResult.Cancel;
                        arrayDialog.Close();
                    }
                    else
                    {  
                        // Change settings values of the chosen node
                        arrayNode = SetArraySettings(arrayDialog, arrayNode, variableNode);
                        if (arrayNode == null)
                        {
                            return;
                        }

                        // Complete configuration
                        dialogResult = DialogResult.Cancel;
                        arrayDialog.Close();

                        // Fix array counts and global spares
                        variableNode = ReorderArrayNamesInVariableCondition(variableNode);
                        variableNode = ReorderDisksWithinVariableCondition(variableNode);

                        Utilities.ArgumentNotNull(variableNode, "variableNode");
                        LoadTreeView();
                        SelectTreeNode(arrayNode);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the selected array node. 
        /// </summary>
        /// <param name="tNode"> <para> Tree Node </para> </param> 
        private void DeleteArray(TreeNode tNode)
        {
            // check for the existence of the right tNode.
            if (!IsTreeNodeSelected(tNode))
            {
                return;
            }

            // Ensure the node is an array node
            if ((Utilities.NodeType)tNode.Tag != Utilities.NodeType.Array)
            {
                StatusMessage = Properties.Resources.ArrayBuilder_Error_ArrayNodeNotSelected;
                return;
            }

            // Get mapping Xml Nodes
            XmlNode controllerNode = Utilities.GetXmlNodeFromTree(treeNodeToXml, tNode, Utilities.NodeType.Controller);
            Utilities.ArgumentNotNull(controllerNode, "controllerNode");
            XmlNode variableNode = Utilities.GetXmlNodeFromTree(treeNodeToXml, tNode, Utilities.NodeType.Variable);
            Utilities.ArgumentNotNull(variableNode, "variableNode");
            XmlNode arrayNode = Utilities.GetXmlNodeFromTree(treeNodeToXml, tNode, Utilities.NodeType.Self);
            Utilities.ArgumentNotNull(arrayNode, "arrayNode");
            XmlNode arraysNode = IntegrationKitUtilities.GetXmlNode(variableNode, ".//Arrays");
            Utilities.ArgumentNotNull(arraysNode, "arraysNode");

            // An array without any disks can be deleted directly
            if (!arrayNode.HasChildNodes || Utilities.GetArrayTotalDiskQty(arrayNode) == 0)
            {
                // There are no disks
                if (arraysNode != null)
                {
                    arraysNode.RemoveChild(arrayNode);
                }

                variableNode = ReorderArrayNamesInVariableCondition(variableNode);
                LoadTreeView();
                return;
            }
            else
            {
                DialogResult dialogResult = Utilities.GetUserResponseYesNo(
                    Properties.Resources.ArrayBuilder_Confirm_DeleteArray,
                    Properties.Resources.Text_Warning);
                if (dialogResult == DialogResult.Yes)
                {
                    //// Note: Do not need to update the disk counts between arrays, because when all arrays are
                    //// deleted from the structure, the upper levels will collapse downwards to the default_all node

                    //// Note: before we can delete the array, we need to put the disks back to the parent RAID
                    //// we want to add these disks back if no variable conditions exist or there are 0 >= RAID disks left in the configuration
                    int disksToPush;

                    // Only controllers with a fixed number of disks have the disks pushed back into the non-raid set
                    if (Utilities.IsControllerFixedDiskQty(controllerNode))
                    {
                        disksToPush = Utilities.GetArrayTotalDiskQty(arrayNode);
                        if (!PushJbodDisk(arrayNode, disksToPush))
                        {
                            throw new InvalidOperationException("Exception occurred trying to add disk to the non-RAID disk set");
                        }
                    }

                    //// Removed array node
                    XmlNode adjacentNode = Utilities.GetSpecificXmlNode(arrayNode, Utilities.NodeType.Adjacent);
                    arraysNode.RemoveChild(arrayNode);

                    // If there are no RAID arrays left in the variable, We need to add those disks to the default case
                    int raidDrives = Utilities.GetVariableDiskQty(variableNode);
                    // The neighbour is pushed, with a count of zero, only when no RAID disks are
                    // left in the condition. An exception here comes after the array has already
                    // been removed.
                    if (raidDrives < 1 && !PushJbodDisk(adjacentNode, 0))
                    {
                        throw new InvalidOperationException("Exception occurred trying to add disk to the non-RAID disk set");
                    }

                    //// Fix up global spares and disk counts
                    variableNode = ReorderDisksWithinVariableCondition(variableNode);

                    Utilities.ArgumentNotNull(variableNode, "variableNode");
                    LoadTreeView();
                    SelectTreeNode(adjacentNode);
                }
            }
        }

        /// <summary>
        /// Populates the controller dialog with the configurable options of the storage controller.
        /// </summary>
        /// <param name="arrayDialog">
        /// <para>The array dialog.</para>
        /// </param>
        /// <param name="arrayNode">
        /// <para>The Array Node to add from (used in EditArray).</para>
        /// </param>
        private void SetupArrayConfigurationDialog(ArraySettingsDialog arrayDialog, XmlNode arrayNode)
        {
            Utilities.ArgumentNotNull(arrayDialog, "arrayDialog");

            // Controller defined settings
            XmlNode supportedRaidLevels = IntegrationKitUtilities.GetXmlNode(XmlConfigInfo, "//SupportedRaidLevels");
            if (supportedRaidLevels != null)
            {
                arrayDialog.ArrayLevelSettings = supportedRaidLevels;
            }
            else
            {
                arrayDialog.ArrayLevelSettings = null;
            }

            // Check to see if editing or adding a new array
            if (arrayNode == null)
            {
                // Creating array - Default options
                GetOemOptionsNode("ArrayOptions", null);
            }
            else
            {
                // Editing array
                string selectedArrayLevel = IntegrationKitUtilities.GetXmlAttribute(arrayNode, "RaidLevel");
                if (!string.IsNullOrEmpty(selectedArrayLevel))
                {
                    arrayDialog.ArrayLevelSelected = selectedArrayLevel;
                }

                string selectedSpanLength = IntegrationKitUtilities.GetXmlAttribute(arrayNode, "SpanLength");
                if (!string.IsNullOrEmpty(selectedSpanLength))
                {
                    arrayDialog.SpanLength = selectedSpanLength;
                }

                string isBootable = IntegrationKitUtilities.GetXmlAttribute(arrayNode, "IsBootable");
                bool isBootableSelected = false;
                if (!string.IsNullOrEmpty(isBootable))
                {
                    // A missing or unparsable IsBootable leaves the value false. bool.TryParse
                    // accepts "True" or "false" in any letter case and ignores surrounding
                    // whitespace.
                    bool.TryParse(isBootable, out isBootableSelected);
                }

                arrayDialog.IsBootable = isBootableSelected;

                // Generate full options list from class node beneath the globalSettings node
                GetOemOptionsNode("ArrayOptions", arrayNode);
            }
        }

        /// <summary>
        /// Determines whether the selected RAID level is a valid configuration given the disk count
        /// </summary>
        /// <param name="arrayDialog">
        /// <para>The array dialog with the array configuration in.</para>
        /// </param>
        /// <param name="existingArrayNode">
        /// <para>The selected array node, if this is an edit (will be null if add) </para>
        /// </param>
        /// <param name="variableNode">
        /// <para>The containing variable node.</para>
        /// </param>
        /// <returns>
        /// <para>true if the array configuration is valid, otherwise false.</para>
        /// </returns>
        private bool IsArrayConfigurationValid(ArraySettingsDialog arrayDialog, XmlNode existingArrayNode, XmlNode variableNode)
        {
            Utilities.ArgumentNotNull(arrayDialog, "arrayDialog");
            Utilities.ArgumentNotNull(variableNode, "variableNode");

            string newRaidLevel = arrayDialog.ArrayLevelSelected;
            int minDisksReqd = Utilities.GetRaidMinimumDiskQty(newRaidLevel);

            // If an edit, the existing node will have been attached to a controller that matches the modified one.
            // If this is an add operation, pass null
            int raidDrives, jbodDrives;

            ////the array has been added, and the array being added is configured correctly
            if (existingArrayNode != null)
            {
                raidDrives = Utilities.GetArrayRaidDiskQty(existingArrayNode);
                // An array with strictly more RAID disks than the minimum passes at once.
                // Otherwise the free non-RAID disks are added in: with a minimum of 3, 2 RAID
                // disks and 1 non-RAID disk pass (3 >= 3), while 2 and 0 fail.
                if (raidDrives > minDisksReqd)
                {
                    return true;
                }

                jbodDrives = Utilities.GetJbodDiskQty(variableNode);

                // Assume that the user knows what they are doing if they have enough disks
                if (raidDrives + jbodDrives >= minDisksReqd)
                {
                    return true;
                }

                return false;
            }

            //// We are adding an array
            //// Ensure the disk drive count is correct for the RAID level chosen
            int jbodDrivesAvailable = Utilities.GetJbodDiskQty(variableNode);

            // Assume that the user knows what they are doing if they have enough disks
            if (jbodDrivesAvailable >= minDisksReqd)
            {
                return true;
            }

            return false;
        }
    }
}
