/*
 * Edits the in-memory XML document (XmlContent) that describes a controller's RAID arrays, their
 * disks and their logical drives, and keeps treeView1 in step with it. The array path creates or
 * updates an Array element from ArraySettingsDialog. It adds or removes disks to match the RAID
 * level, moving disks to or from the JBOD pool when the controller needs it, and keeps a single
 * array bootable. The logical drive handlers first map the selected tree node to its XML node
 * through treeNodeToXml. They then prepare LogicalDriveSettingsDialog, show it until a valid
 * result is given, apply it, renumber the drives, reload the tree and select the changed node.
 * Failures are reported through StatusMessage, and array methods also return null.
 */
namespace Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder {
    using System;
    using System.Drawing;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Xml;
    using Microsoft.ConfigurationManagement.IntegrationDevelopmentKit;
    using Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties;

    /// <summary>
    /// Form used to setup and configure a single array based on user input.
    /// </summary>
    public partial class ArrayBuilderDialog : Form {
        #region _Array Actions
        /// <summary>
        /// Applies the user input for Array settings to the UI and to the XmlContent.
        /// </summary>
        /// <param name="arrayDialog">
        /// Instance of ArraySettingsDialog.
        /// </param>
        /// <param name="arrayNode">
        /// Xml node reference.
        /// </param>
        /// <param name="variableNode">
        /// Xml node reference.
        /// </param>
        /// <returns>
        /// XmlNode.
        /// </returns>
        private XmlNode SetArraySettings(ArraySettingsDialog arrayDialog, XmlNode arrayNode, XmlNode variableNode) {
            // Applies the settings to a new array when arrayNode is null and to the existing array
            // otherwise. It returns the array node on success and null after setting StatusMessage
            // on failure. The new array is built here but not appended to the document by this
            // method, so the caller must attach the returned node. The variable's Arrays block is
            // still created if it is missing.
            Utilities.ArgumentNotNull(arrayDialog, "arrayDialog");
            // The search uses a descendant XPath, so an Arrays element anywhere under the variable
            // node is found. When none exists, one is appended and queried again.
            XmlNode arrays = IntegrationKitUtilities.GetXmlNode(variableNode, ".//Arrays");
            //// If no Arrays block exists, create one.
            if (arrays == null) {
                XmlElement variable = this.XmlContent.CreateElement("Arrays");
                variableNode.AppendChild(variable);
                arrays = IntegrationKitUtilities.GetXmlNode(variableNode, ".//Arrays");
            }
            string raidLevel = arrayDialog.ArrayLevelSelected;
            Utilities.ArgumentNotNullOrEmpty(raidLevel, "arrayType");
            // raidMinDiskQty starts as the fixed minimum for the level. The add path uses it as
            // the number of disks to create, and the edit path uses it as the target disk count.
            int raidMinDiskQty = Utilities.GetRaidMinimumDiskQty(raidLevel);
            int spanLength = Convert.ToInt32(arrayDialog.SpanLength);
            // For spanned levels the minimum depends on the span length instead. For example, RAID
            // 50 with SpanLength 3 needs 3 * 2 = 6 disks.
            if (string.Compare(raidLevel, "50") == 0 || string.Compare(raidLevel, "60") == 0) {
                raidMinDiskQty = spanLength * 2;
            }

            string spanDepth = arrayDialog.SpanDepth;
            // The controller node decides whether disk counts are fixed and what the minimum is.
            // Every later branch needs it, so a missing controller fails here.
            XmlNode controllerNode = Utilities.GetSpecificXmlNode(variableNode, Utilities.NodeType.Controller);
            Utilities.ArgumentNotNull(controllerNode, "controllerNode");
            // A null arrayNode selects the add branch; otherwise the attributes of the existing
            // element are overwritten in place.
            if (arrayNode == null) {
                // They clicked 'Add' - create the array with the minimum disks its RaidLevel requires.
                XmlElement arrayElement = this.XmlContent.CreateElement("Array");
                arrayElement.SetAttribute("Name", "A");
                arrayElement.SetAttribute("RaidLevel", raidLevel);
                arrayElement.SetAttribute("SpanLength", spanLength.ToString());
                arrayElement.SetAttribute("SpanDepth", spanDepth);
                arrayElement.SetAttribute("IsBootable", arrayDialog.IsBootable.ToString());
                arrayNode = arrayElement;
                XmlElement logicalDrivesElement = this.XmlContent.CreateElement("LogicalDrives");
                XmlElement disksElement = this.XmlContent.CreateElement("Disks");
                // Disks is appended before LogicalDrives, so the new array always holds both child
                // containers in that order.
                arrayNode.AppendChild(disksElement);
                arrayNode.AppendChild(logicalDrivesElement);
                // Check for too many disks - fixed controllers need to remove a disk from other arrays and do some special logic.
                if (Utilities.GetControllerMinimumDiskQty(controllerNode) > 0 && !PopJbodDisk(variableNode, raidMinDiskQty)) {
                    if (Utilities.IsControllerFixedDiskQty(controllerNode)) {
                        this.StatusMessage = Resources.ArrayBuilder_Error_CannotChangeArrayNotEnoughDisks;
                        return null;
                    }
                }

                // Adds raidMinDiskQty default disk nodes, so a RAID 5 array starting empty
                // receives that level's minimum count of disks.
                arrayNode = this.AddDefaultDisk(arrayNode, Utilities.NodeType.Disk, raidMinDiskQty);
                Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Utilities.ArgumentNotNull(arrayNode, "arrayNode");
                // Passing an empty name clears IsBootable on every non-None array already in the
                // document, so the new bootable array is the only one left set.
                if (arrayNode != null && arrayDialog.IsBootable) {
                    UpdateBootableInformation(variableNode, string.Empty);
                }
            } else {
                // They clicked 'Edit' - so update our existing.
                string previousRaidLevel = IntegrationKitUtilities.GetXmlAttribute(arrayNode, "RaidLevel");
                arrayNode.Attributes["RaidLevel"].Value = raidLevel;
                // Each optional attribute is created when the node lacks it, because the following
                // line writes through the indexer. That indexer returns null for a missing
                // attribute.
                if (arrayNode.Attributes["SpanLength"] == null) {
                    arrayNode.Attributes.Append(this.XmlContent.CreateAttribute("SpanLength"));
                }

                arrayNode.Attributes["SpanLength"].Value = spanLength.ToString();
                if (arrayNode.Attributes["SpanDepth"] == null) {
                    arrayNode.Attributes.Append(this.XmlContent.CreateAttribute("SpanDepth"));
                }

                arrayNode.Attributes["SpanDepth"].Value = spanDepth;
                if (arrayNode.Attributes["IsBootable"] == null) {
                    arrayNode.Attributes.Append(this.XmlContent.CreateAttribute("IsBootable"));
                }

                arrayNode.Attributes["IsBootable"].Value = arrayDialog.IsBootable.ToString();
                // Compares the disks the array already holds with what the new level needs. Either
                // extra disks are added, surplus disks are removed, or nothing changes when the
                // counts match.
                int raidDiskQty = Utilities.GetArrayRaidDiskQty(arrayNode);
                if (raidMinDiskQty > raidDiskQty) {
                    // raidMinDiskQty now becomes the shortfall. For example, a level needing 4
                    // disks on an array holding 2 leaves 4 - 2 = 2 disks to add.
                    raidMinDiskQty -= raidDiskQty;
                    if (Utilities.IsControllerFixedDiskQty(controllerNode)) {
                        // A fixed-quantity controller cannot create disks, so the shortfall must
                        // exist in the JBOD pool and be moved into this array. Otherwise the edit
                        // is refused.
                        if (Utilities.GetJbodDiskQty(variableNode) < raidMinDiskQty || !PopJbodDisk(arrayNode, raidMinDiskQty)) {
                            this.StatusMessage = Resources.ArrayBuilder_Error_DeleteDisks_NoMoreDisksEvenQty;
                            return null;
                        }
                    }

                    // They changed the Raid level beause there were less disks in the previous raid than is required.
                    arrayNode = this.AddDefaultDisk(arrayNode, Utilities.NodeType.Disk, raidMinDiskQty);
                    this.StatusMessage = Resources.ArrayBuilder_Notify_AddedDisksToMeetRaid;
                } else if (raidDiskQty > raidMinDiskQty) {
                    // The array has more disks than the new level needs. Yes removes the whole
                    // surplus; for example, 5 disks with a minimum of 2 gives removeQty = 3. No
                    // keeps the disks unless the level needs an even count.
                    DialogResult result = Utilities.GetUserResponseYesNo(Resources.ArrayBuilder_Notify_ChangeArray_RemoveDisks, Resources.ArrayBuilder_Notify_ChangeArray_Title);
                    int removeQty = 0;
                    if (result == DialogResult.Yes) {
                        removeQty = raidDiskQty - raidMinDiskQty;
                    } else {
                        // When the user keeps the disks but the level needs an even count and the
                        // array holds an odd number, removing one disk is offered. Refusing that
                        // cancels the whole change and returns null.
                        if (Utilities.RaidRequiresEvenDiskQty(arrayNode)) {
                            int currentQty = Utilities.GetArrayRaidDiskQty(arrayNode);
                            if (currentQty % 2 > 0) {
                                DialogResult temp = Utilities.GetUserResponseYesNo(Resources.ArrayBuilder_Notify_DeleteDisks_RequiresEvenQty, Resources.ArrayBuilder_Notify_ChangeArray_Title);
                                if (temp == DialogResult.Yes) {
                                    removeQty = 1;
                                } else {
                                    this.StatusMessage = Resources.ArrayBuilder_Error_CannotChangeArray_EvenQtyRequired;
                                    return null;
                                }
                            }
                        }
                    }

                    // They changed the Raid level and there are more disks in the array than the new raid requires.
                    if (removeQty > 0) {
                        // Removed disks are returned to the JBOD pool on controllers with a
                        // minimum. If that fails, the change is refused when counts are fixed or
                        // when the controller minimum is at least the variable's total disk count.
                        if (Utilities.GetControllerMinimumDiskQty(controllerNode) > 0 && !PushJbodDisk(arrayNode, removeQty)) {
                            // We're removing too many disks
                            if (Utilities.IsControllerFixedDiskQty(controllerNode) || Utilities.GetControllerMinimumDiskQty(controllerNode) >= Utilities.GetVariableDiskQty(variableNode)) {
                                this.StatusMessage = Resources.ArrayBuilder_Error_CannotChangeArrayNotEnoughDisks;
                                return null;
                            }
                        }

                        XmlNode disksNode = IntegrationKitUtilities.GetXmlNode(arrayNode, ".//Disks");
                        //// We still have disks, remove the (n) from it.
                        Utilities.ArgumentNotNull(disksNode, "disksNode");

                        // The disks are checked before removal begins, so the loop never asks for
                        // more children than the Disks node holds.
                        if (disksNode.HasChildNodes == false || removeQty > disksNode.ChildNodes.Count) {
                            this.StatusMessage = "The array did not have enough disks to remove";
                            return null;
                        }

                        // failSafe is the index of the next child that may be removed. Hot spares
                        // are stepped over instead of deleted, so they stay in the array.
                        int failSafe = 0;
                        //// Verify - do we have any disks to remove? if so, remove the first disk, as jbods are last in the disks node, don't confuse user by deleting one out of the middle of disks
                        for (int index = 0; index < removeQty; index++) {
                            // Each step removes the child at failSafe, unless it is a hot spare. A
                            // hot spare moves failSafe forward and extends removeQty by one, so
                            // skipped spares do not count toward removals. For example, with
                            // [HotSpare, D1, D2] and removeQty 1, the spare is skipped and D1 is
                            // removed.
                            if (disksNode.HasChildNodes && disksNode.ChildNodes[failSafe] != null) {
                                Utilities.NodeType tag = Utilities.GetNodeType(disksNode.ChildNodes[failSafe]);
                                if (tag != Utilities.NodeType.HotSpare) {
                                    disksNode.RemoveChild(disksNode.ChildNodes[failSafe]);
                                } else {
                                    failSafe = failSafe + 1;
                                    removeQty = removeQty + 1;
                                }
                            }
                        }
                    }
                }

                // On edit, this array's own name is excluded, so its IsBootable stays True while
                // every other non-None array is cleared.
                if (arrayNode != null && arrayDialog.IsBootable) {
                    UpdateBootableInformation(variableNode, arrayNode.Attributes["Name"].Value);
                }
            }

            // The add path may return a node that is not yet in the document; the edit path
            // returns the same element it was given.
            return arrayNode;
        }

        /// <summary>
        /// See IsBootable 
        /// </summary>
        /// <param name="variableNode">
        /// Xml node reference.
        /// </param>
        /// <param name="arrayName">
        /// String.
        /// </param>
        private static void UpdateBootableInformation(XmlNode variableNode, string arrayName) {
            // Sets IsBootable to False on every Array under the variable whose RaidLevel is not
            // "None" and whose Name differs from arrayName. Both comparisons ignore case. Arrays
            // that have no IsBootable attribute are left unchanged.
            XmlNodeList allArrayDisks = IntegrationKitUtilities.GetXmlNodeList(variableNode, ".//Array");
            if (allArrayDisks != null) {
                foreach (XmlNode child in allArrayDisks) {
                    // Arrays whose RaidLevel is "None" are skipped entirely, so their IsBootable
                    // value is never touched here.
                    if (string.Compare(child.Attributes["RaidLevel"].Value, "None", true) != 0) {
                        if (string.Compare(child.Attributes["Name"].Value, arrayName, true) != 0) {
                            foreach (XmlAttribute xa in child.Attributes) {
                                if (string.Compare(xa.Name, "IsBootable", true) == 0) {
                                    xa.Value = "False";
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Automatically reorders the array names after each change, keeping 
        /// them properly A-Z and never more than 26.
        /// </summary>
        /// <param name="variableNode">
        /// Xml node reference.
        /// </param>
        /// <returns>
        /// Xml node reference.
        /// </returns>
        private XmlNode ReorderArrayNamesInVariableCondition(XmlNode variableNode) {
            // Renames arrays by position: each array with a real RAID level takes the next letter
            // from A. Arrays whose RaidLevel contains "None" are moved to the end of the Arrays
            // block and given the letter for the last position.
            Utilities.ArgumentNotNull(variableNode, "variableNode");
            XmlNode arrays = IntegrationKitUtilities.GetXmlNode(variableNode, ".//Arrays");
            // start holds the character code of the next letter to assign, and 90 is the code of
            // 'Z'.
            int start = 65; // ASCII Character "A";
            XmlNodeList arrayNodes = IntegrationKitUtilities.GetXmlNodeList(variableNode, ".//Array");
            if (arrayNodes == null || arrayNodes.Count == 0) {
                return variableNode;
            }

            for (int index = 0; index < arrayNodes.Count; index++) {
                // 26 allowed.
                if (start > 90) {
                    break;
                }

                // The match is a case-sensitive substring test, unlike the case-insensitive
                // equality used in UpdateBootableInformation.
                if (arrayNodes[index].Attributes["RaidLevel"].Value.Contains("None")) {
                    arrays.AppendChild(arrayNodes[index]);
                    // The letter comes from the total count, not from start. For example, with
                    // [RAID5, None, RAID1] the None array becomes 'A' + 3 - 1 = 'C', and the
                    // others become A and B.
                    arrayNodes[index].Attributes["Name"].Value = Convert.ToChar(65 + arrayNodes.Count - 1).ToString(CultureInfo.InvariantCulture);
                } else {
                    arrayNodes[index].Attributes["Name"].Value = Convert.ToChar(start).ToString(CultureInfo.InvariantCulture);
                    start += 1;
                }
            }

            return variableNode;
        }
        #endregion

        #region Methods used for LogicalDrive nodes
        /// <summary>
        /// Runs the LogicalDrive configuration dialog, then adds it to the Array.
        /// </summary>
        private void AddLogicalDrive() {
            //// Get tag info from the selected Tree Node
            TreeNode selectedTreeNode = this.treeView1.SelectedNode;
            // Adding a drive requires a selected tree node. The owning Array element is resolved
            // from it, so the selection may be the array itself or one of its drives.
            if (selectedTreeNode == null) {
                this.StatusMessage = Resources.ArrayBuilder_Error_TreeNodeNotSelected;
                return;
            }

            XmlNode xmlNode = Utilities.GetXmlNodeFromTree(this.treeNodeToXml, selectedTreeNode, Utilities.NodeType.Array);
            Utilities.ArgumentNotNull(xmlNode, "arrayNode");

            //// Verify enough logical drives are present.
            if (!this.CanAddNewLogicalDrive(xmlNode)) {
                this.StatusMessage = Resources.ArrayBuilder_Error_CannotAddLogicalDrives_MaxDrivesReached;
                return;
            }

            XmlNode logicalDrivesNode = IntegrationKitUtilities.GetXmlNode(xmlNode, ".//LogicalDrives");
            Utilities.ArgumentNotNull(logicalDrivesNode, "logicalDrivesNode");
            XmlNodeList logicalDrives = logicalDrivesNode.ChildNodes;
            Utilities.ArgumentNotNull(logicalDrives, "logicalDrives");
            // This path needs at least one existing logical drive in the array. Arrays are
            // expected to carry their default drive before more are added.
            Utilities.ArgumentGreaterThanZero(logicalDrives.Count, "logicalDrives.Count");

            LogicalDriveSettingsDialog logicalDriveBuilderWindow = new LogicalDriveSettingsDialog();

            // Configure the dialog with current settings before starting it.
            this.SetupLogicalDriveConfigurationDialog(logicalDriveBuilderWindow, null, logicalDrives);
            // ShowDialog returns once, and the loop then re-reads DialogResult after each show. A
            // failed validation shows the same dialog again. A successful apply forces Cancel to
            // leave the loop. Cancel from the user ends without changes.
            DialogResult result1 = logicalDriveBuilderWindow.ShowDialog();
            while (result1 != DialogResult.Cancel) {
                result1 = logicalDriveBuilderWindow.DialogResult;
                if (result1 == DialogResult.OK) {
                    // Passing null as the node tells the validator that a new drive is being added
                    // and is not yet in the list.
                    if (!this.IsLogicalDriveConfigurationValid(logicalDriveBuilderWindow, null, logicalDrives)) {
                        // Rerun due to validation fail.
                        logicalDriveBuilderWindow.ShowDialog();
                    } else {
                        // Apply the changes.
                        XmlNode newLogicalDriveNode = this.SetLogicalDriveSettings(logicalDriveBuilderWindow, null, logicalDrives);
                        Utilities.ArgumentNotNull(newLogicalDriveNode, "logicalDriveNode");
                        // Placement depends on whether a Maximum-sized drive exists. With a
                        // LogicalDrive selected, the new drive goes right after it. Otherwise it
                        // goes before the last child when a Maximum drive exists, or at the end
                        // when none does. The selected tree index is used as the XML child index,
                        // so tree order must match the document order.
                        XmlNode maximumNode = IntegrationKitUtilities.GetXmlNode(logicalDrivesNode, ".//LogicalDrive[@Size='Maximum']");
                        if (maximumNode != null) {
                            if (Utilities.GetNodeType(selectedTreeNode) == Utilities.NodeType.LogicalDrive) {
                                logicalDrivesNode.InsertAfter(newLogicalDriveNode, logicalDrivesNode.ChildNodes[selectedTreeNode.Index]);
                            } else {
                                logicalDrivesNode.InsertBefore(newLogicalDriveNode, logicalDrivesNode.LastChild);
                            }
                        } else {
                            if (Utilities.GetNodeType(selectedTreeNode) == Utilities.NodeType.LogicalDrive) {
                                logicalDrivesNode.InsertAfter(newLogicalDriveNode, logicalDrivesNode.ChildNodes[selectedTreeNode.Index]);
                            } else {
                                logicalDrivesNode.AppendChild(newLogicalDriveNode);
                            }
                        }

                        // No need to call again, close the window.
                        result1 = DialogResult.Cancel;
                        // Closing here ends the dialog, and result1 was already set to Cancel so
                        // the loop stops after this pass.
                        logicalDriveBuilderWindow.Close();

                        // Reorder the Logical Drive sorting order.
                        logicalDrives = IntegrationKitUtilities.GetXmlNodeList(xmlNode, ".//LogicalDrive");
                        // The new drive was first numbered Count + 1. Renumbering makes Number
                        // follow document position (1, 2, 3, ...) wherever the drive was inserted.
                        logicalDrives = this.ReorderLogicalDriveNumbers(logicalDrives);
                        Utilities.ArgumentNotNull(logicalDrives, "logicalDrives");
                        // The tree is rebuilt from the XML, so old TreeNode references are stale
                        // and the new node is selected by its XML node.
                        this.LoadTreeView();

                        //// Select the new node.
                        this.SelectTreeNode(newLogicalDriveNode);
                    }
                }
            }
        }

        /// <summary>
        /// Add the first Logical Drive node.
        /// </summary>
        /// <param name="arrayNode">
        /// Xml node reference.
        /// </param>
        /// <returns>
        /// Xml node reference.
        /// </returns>
        private XmlNode AddDefaultLogicalDrive(XmlNode arrayNode) {
            // Ensures the array has a LogicalDrives child and gives it one default drive when it
            // has none: Number 1, Size Maximum, Type GB, FailOnError false. An array that already
            // has drives is returned unchanged.
            Utilities.ArgumentNotNull(arrayNode, "arrayNode");
            // Unlike the ".//" queries elsewhere, this path finds LogicalDrives only as a direct
            // child of the array.
            XmlNode logicalDrives = IntegrationKitUtilities.GetXmlNode(arrayNode, "LogicalDrives");
            if (logicalDrives == null) {
                XmlElement variable = this.XmlContent.CreateElement("LogicalDrives");
                arrayNode.AppendChild(variable);
                logicalDrives = IntegrationKitUtilities.GetXmlNode(arrayNode, "LogicalDrives");
            }

            if (logicalDrives.HasChildNodes == false) {
                XmlElement newVariable = this.XmlContent.CreateElement("LogicalDrive");
                newVariable.SetAttribute("FailOnError", "false");
                newVariable.SetAttribute("Number", "1");
                newVariable.SetAttribute("Size", "Maximum");
                newVariable.SetAttribute("Type", "GB");
                logicalDrives.AppendChild(newVariable);
            }

            return arrayNode;
        }

        /// <summary>
        /// Verify only applied on TreeNode Tag LogicalDrive.
        /// Run LD Dialog, applying settings on close.
        /// </summary>
        private void EditLogicalDrive() {
            //// Get tag info from the selected Tree Node
            TreeNode topTreeNode = this.treeView1.SelectedNode;
            // Editing requires the selected tree node itself to be a LogicalDrive. Its Tag is cast
            // to NodeType, so every tree node must carry a NodeType tag.
            if (topTreeNode == null) {
                this.StatusMessage = Resources.ArrayBuilder_Error_TreeNodeNotSelected;
                return;
            } else {
                Utilities.NodeType nodeType = (Utilities.NodeType)topTreeNode.Tag;
                if (nodeType != Utilities.NodeType.LogicalDrive) {
                    this.StatusMessage = Resources.ArrayBuilder_Error_LogicalDriveNodeNotSelected;
                    return;
                }
            }

            XmlNode xmlNode = Utilities.GetXmlNodeFromTree(this.treeNodeToXml, topTreeNode, Utilities.NodeType.Array);
            Utilities.ArgumentNotNull(xmlNode, "arrayNode");

            //// Get all Logical Drive Nodes
            XmlNodeList allLogicalDriveNodes = IntegrationKitUtilities.GetXmlNodeList(xmlNode, ".//LogicalDrive");
            Utilities.ArgumentNotNull(allLogicalDriveNodes, "allLogicalDriveNodes");
            Utilities.ArgumentGreaterThanZero(allLogicalDriveNodes.Count, "allLogicalDriveNodes.Count");

            //// Get _this_ Logical Drive Node
            XmlNode logicalDriveNode = Utilities.GetXmlNodeFromTree(this.treeNodeToXml, topTreeNode, Utilities.NodeType.Self);
            // Two XML nodes are resolved from one tree node: the owning Array, to list its drives,
            // and the drive itself (Self), which is edited in place.
            Utilities.ArgumentNotNull(logicalDriveNode, "logicalDriveNode");
            LogicalDriveSettingsDialog logicalDriveBuilderWindow = new LogicalDriveSettingsDialog();

            // Configure the dialog with current settings before starting it.
            this.SetupLogicalDriveConfigurationDialog(logicalDriveBuilderWindow, logicalDriveNode, allLogicalDriveNodes);
            // Same loop as in AddLogicalDrive: invalid input shows the dialog again, a valid OK
            // applies and exits, and Cancel leaves the node unchanged.
            DialogResult result = logicalDriveBuilderWindow.ShowDialog();
            while (result != DialogResult.Cancel) {
                result = logicalDriveBuilderWindow.DialogResult;
                if (result == DialogResult.OK) {
                    if (!this.IsLogicalDriveConfigurationValid(logicalDriveBuilderWindow, logicalDriveNode, allLogicalDriveNodes)) {
                        // Rerun because validation failed.
                        logicalDriveBuilderWindow.ShowDialog();
                    } else {
                        // Apply the changes.
                        logicalDriveNode = this.SetLogicalDriveSettings(logicalDriveBuilderWindow, logicalDriveNode, allLogicalDriveNodes);
                        // SetLogicalDriveSettings renumbers the edited drive as Count + 1, so the
                        // reorder below is what restores its place in the sequence.
                        Utilities.ArgumentNotNull(logicalDriveNode, "logicalDriveNode");
                        //// No need to call again, close the window.
                        result = DialogResult.Cancel;
                        logicalDriveBuilderWindow.Close();

                        // Reorder the Logical Drive sorting order.
                        XmlNodeList logicalDriveNodeList = IntegrationKitUtilities.GetXmlNodeList(xmlNode, ".//LogicalDrive");
                        logicalDriveNodeList = this.ReorderLogicalDriveNumbers(logicalDriveNodeList);
                        this.LoadTreeView();

                        //// Select the new node.
                        this.SelectTreeNode(logicalDriveNode);
                    }
                }
            }
        }

        /// <summary>
        /// Verify only applied on TreeNode Tag LogicalDrive.
        /// Call delete LD node.
        /// </summary>
        private void DeleteLogicalDrive() {
            //// Get tag info from the selected Tree Node and the Xml node
            TreeNode topTreeNode = this.treeView1.SelectedNode;
            // IsTreeNodeSelected reports an empty selection itself, so this method just returns.
            if (this.IsTreeNodeSelected(topTreeNode) == false) {
                return;
            }

            Utilities.NodeType nodeType = (Utilities.NodeType)topTreeNode.Tag;
            if (nodeType != Utilities.NodeType.LogicalDrive) {
                this.StatusMessage = Resources.ArrayBuilder_Error_LogicalDriveNodeNotSelected;
                return;
            }

            XmlNode topXmlNode = Utilities.GetXmlNodeFromTree(this.treeNodeToXml, topTreeNode, Utilities.NodeType.Array);
            Utilities.ArgumentNotNull(topXmlNode, "arrayNode");

            // In an array that has disks, the last remaining logical drive cannot be deleted; an
            // array with no disks may lose its last drive. The count is read from the tree, so
            // tree and XML must be in sync.
            if (Utilities.GetArrayTotalDiskQty(topXmlNode) > 0) {
                // Not allowed to ever delete the _only_ default Logical Drive node.
                if (topTreeNode.Parent.Nodes.Count == 1) {
                    this.StatusMessage = Resources.ArrayBuilder_Error_CannotDeleteDefaultLogicalDrive;
                    return;
                }
            }

            DialogResult result = Utilities.GetUserResponseYesNo(Resources.ArrayBuilder_Confirm_DeleteLogicalDrive, Resources.Text_Warning);
            if (result == DialogResult.Yes) {
                XmlNode xmlNode = Utilities.GetXmlNodeFromTree(this.treeNodeToXml, topTreeNode, Utilities.NodeType.Self);
                Utilities.ArgumentNotNull(xmlNode, "logicalDriveNode");
                Utilities.ArgumentNotNull(xmlNode.ParentNode, "logicalDriveNode.ParentNode");
                XmlNode parent = xmlNode.ParentNode;
                // The neighbouring node is taken before removal so the tree selection can move to
                // it after the reload.
                XmlNode adjacentToDeletedXmlNode = Utilities.GetSpecificXmlNode(xmlNode, Utilities.NodeType.Adjacent);
                parent.RemoveChild(xmlNode);
                if (parent.HasChildNodes == true) {
                    XmlNodeList logicalDriveNodes = parent.ChildNodes;
                    // Remaining drives are renumbered from 1. For example, deleting drive 2 of 3
                    // turns the old drive 3 into drive 2.
                    logicalDriveNodes = this.ReorderLogicalDriveNumbers(logicalDriveNodes);
                    Utilities.ArgumentNotNull(logicalDriveNodes, "logicalDriveNodes");
                }

                this.LoadTreeView();
                // If the adjacent lookup found no neighbour, this selects null.
                this.SelectTreeNode(adjacentToDeletedXmlNode);
            }
        }

        /// <summary>
        /// Configures the LogicalDrives dialog with the current settings before it is shown.
        /// </summary>
        /// <param name="lds">
        /// Instance of LogicalDriveSettingsDialog.
        /// </param>
        /// <param name="logicalDriveNode">
        /// Xml node reference of the edited drive, or null when adding.
        /// </param>
        /// <param name="logicalDrives">
        /// Existing logical drives of the array.
        /// </param>
        private void SetupLogicalDriveConfigurationDialog(LogicalDriveSettingsDialog lds, XmlNode logicalDriveNode, XmlNodeList logicalDrives) {
            // Loads the dialog from the array's current drives. For an add, it blocks a second
            // Maximum drive and limits the percentage to what remains. For an edit, it fills in
            // the drive's own size and options. The OEM options grid is enabled only when a
            // LogicalDriveOptions template exists.
            Utilities.ArgumentNotNull(lds, "lds");
            //// Get the OemOptions appropriate node for the dialog, if it exists.
            XmlNode oemOptionsNode = null;
            XmlNode optionsValues = null;
            //// Check to see if the XMLConfig.xml contains drive percent compatibility.
            if (Utilities.IsLogicalDrivePercentSupported(this.XmlConfigInfo) == false) {
                lds.DrivePercentEnabled = false;
            }

            // Add path: only the options template is loaded, with no stored values, because the
            // new drive has none yet.
            if (logicalDriveNode == null) {
                oemOptionsNode = this.GetOemOptionsNode("LogicalDriveOptions", null);
                //// Count existing drive allocation percentages. 
                if (logicalDrives != null && logicalDrives.Count > 0) {
                    int totalPercent = 0;
                    for (int index = 0; index < logicalDrives.Count; index++) {
                        //// Cannot allow any more drives after drive uses maximum.
                        if (string.Compare(IntegrationKitUtilities.GetXmlAttribute(logicalDrives[index], "Size"), "Maximum", StringComparison.OrdinalIgnoreCase) == 0) {
                            // An existing Maximum drive takes the remaining space, so the new
                            // drive is forced to an exact size.
                            lds.UsesMaximumEnabled = false;
                            lds.UsesExactSize = true;
                        }

                        // Only Percent-type drives with an integer Size add to the total; other
                        // sizes are ignored.
                        if (string.Compare(IntegrationKitUtilities.GetXmlAttribute(logicalDrives[index], "Type"), "Percent", StringComparison.OrdinalIgnoreCase) == 0) {
                            string percentage = IntegrationKitUtilities.GetXmlAttribute(logicalDrives[index], "Size");
                            int currentPercent;
                            if (int.TryParse(percentage, out currentPercent) == true) {
                                totalPercent += currentPercent;
                            }
                        }
                    }

                    // Decide remaining drive percentage
                    if (totalPercent > 0) {
                        // The limit is what is left of 100 percent. For example, existing drives
                        // of 30% and 20% leave a limit of 50. With no percent drives, the dialog
                        // keeps its default limit.
                        decimal convertedTotal = Convert.ToDecimal(totalPercent);
                        lds.DrivePercentLimit = 100 - convertedTotal;
                    }
                }
            } else {
                // Edit path: the template and this drive's stored option values are both loaded,
                // so the grid shows current settings.
                oemOptionsNode = this.GetOemOptionsNode("LogicalDriveOptions", null);
                //// Get the OemOptions values for this drive, if they exist.
                optionsValues = this.GetOemOptionsNode("LogicalDriveOptions", logicalDriveNode);
                string size = IntegrationKitUtilities.GetXmlAttribute(logicalDriveNode, "Size");
                string type = IntegrationKitUtilities.GetXmlAttribute(logicalDriveNode, "Type");
                // Here the total is parsed as a decimal and includes the edited drive's own
                // percentage, which the limit adds back below.
                decimal totalPercent = 0;
                //// Count existing drive allocation percentages. 
                if (logicalDrives != null) {
                    for (int index = 0; index < logicalDrives.Count; index++) {
                        if (string.Compare(IntegrationKitUtilities.GetXmlAttribute(logicalDrives[index], "Type"), "Percent", StringComparison.OrdinalIgnoreCase) == 0) {
                            string percentage = IntegrationKitUtilities.GetXmlAttribute(logicalDrives[index], "Size");
                            decimal currentPercent;
                            if (decimal.TryParse(percentage, out currentPercent) == true) {
                                totalPercent += currentPercent;
                            }
                        }
                    }
                }

                // A drive that is already Maximum may stay Maximum, so the option is enabled and
                // pre-selected.
                if (string.Compare(size, "Maximum", StringComparison.OrdinalIgnoreCase) == 0) {
                    lds.UsesMaximumEnabled = true;
                    lds.UsesMaximum = true;
                } else {
                    // When another drive in the array is Maximum, this drive cannot switch to
                    // Maximum.
                    for (int index = 0; index < logicalDrives.Count; index++) {
                        if (string.Compare(IntegrationKitUtilities.GetXmlAttribute(logicalDrives[index], "Size"), "Maximum", StringComparison.OrdinalIgnoreCase) == 0) {
                            lds.UsesMaximumEnabled = false;
                        }
                    }

                    if (string.Compare(type, "Percent", StringComparison.OrdinalIgnoreCase) == 0) {
                        lds.UsesPercentage = true;
                        decimal convertedSize;
                        if (decimal.TryParse(size, out convertedSize) == true) {
                            // Account for pre-set size
                            if (totalPercent > 0) {
                                // The drive's own share is returned to the pool. For example, if
                                // this drive is 30% and another is 20%, the limit is 100 - 50 + 30
                                // = 80.
                                lds.DrivePercentLimit = 100 - totalPercent + convertedSize;
                            }

                            lds.DrivePercent = size;
                        }
                    } else {
                        lds.UsesExactSize = true;
                        lds.DriveSize = size;
                    }
                }
            }

            // Without an OEM template the grid is disabled. With one, OptionsValues is either the
            // drive's stored values or null, so a new drive starts with blank options.
            if (oemOptionsNode != null) {
                lds.OemOptionsNode = oemOptionsNode;
                if (optionsValues != null) {
                    lds.OptionsValues = optionsValues;
                } else {
                    lds.OptionsValues = null;
                }

                lds.OptionsGridEnabled = true;
            } else {
                lds.OptionsGridEnabled = false;
            }
        }

        /// <summary>
        /// Checks for valid LogicalDrive settings.
        /// Returns false if not valid.
        /// </summary>
        /// <param name="lds">
        /// Instance of LogicalDriveSettingsDialog.
        /// </param>
        /// <param name="logicalDriveNode">
        /// Xml node reference.
        /// </param>
        /// <param name="logicalDrives">
        /// Existing logical drives of the array.
        /// </param>
        /// <returns>
        ///  True if valid.
        /// </returns>
        private bool IsLogicalDriveConfigurationValid(LogicalDriveSettingsDialog lds, XmlNode logicalDriveNode, XmlNodeList logicalDrives) {
            // Returns true when the requested size fits beside the array's other drives. An empty
            // drive list and exact sizes are always accepted. Maximum is refused when another
            // drive is Maximum or is a 100% percent drive. Percent is refused on overflow. When no
            // size option is chosen, the method falls through to false.
            Utilities.ArgumentNotNull(lds, "lds");
            // With no existing drives there is nothing to conflict with, so any choice passes.
            if (logicalDrives == null || logicalDrives.Count == 0) {
                return true;
            }

            if (lds.UsesExactSize) {
                return true;
            }

            //// Applying to an existing node
            if (logicalDriveNode != null) {
                // Editing a drive that is already Maximum keeps it valid. Otherwise Maximum is
                // blocked by any other Maximum drive or any drive stored as exactly "100" percent.
                if (lds.UsesMaximum == true) {
                    if (string.Compare(IntegrationKitUtilities.GetXmlAttribute(logicalDriveNode, "Size"), "Maximum", StringComparison.OrdinalIgnoreCase) == 0) {
                        return true;
                    }

                    // The edited drive's own stored Size is part of this list, so it is checked
                    // along with the others.
                    for (int index = 0; index < logicalDrives.Count; index++) {
                        if (string.Compare(IntegrationKitUtilities.GetXmlAttribute(logicalDrives[index], "Size"), "Maximum", StringComparison.OrdinalIgnoreCase) == 0) {
                            return false;
                        }

                        if (string.Compare(IntegrationKitUtilities.GetXmlAttribute(logicalDrives[index], "Type"), "Percent", StringComparison.OrdinalIgnoreCase) == 0) {
                            if (string.Compare(IntegrationKitUtilities.GetXmlAttribute(logicalDrives[index], "Size"), "100", StringComparison.OrdinalIgnoreCase) == 0) {
                                return false;
                            }
                        }
                    }

                    return true;
                } else {
                    if (lds.UsesPercentage == true) {
                        // Percent values are summed as integers from the stored Size of the listed
                        // drives. The value typed in the dialog matters here only through the
                        // "100" test against a Maximum drive.
                        int totalPercent = 0;
                        for (int index = 0; index < logicalDrives.Count; index++) {
                            // Requesting 100 percent conflicts with any Maximum drive, because
                            // both claim the entire array.
                            if (string.Compare(lds.DrivePercent, "100", StringComparison.OrdinalIgnoreCase) == 0) {
                                if (string.Compare(IntegrationKitUtilities.GetXmlAttribute(logicalDrives[index], "Size"), "Maximum", StringComparison.OrdinalIgnoreCase) == 0) {
                                    return false;
                                }
                            }

                            //// Count drives using percent to make sure there are not too many percentage based drives.
                            if (string.Compare(IntegrationKitUtilities.GetXmlAttribute(logicalDrives[index], "Type"), "Percent", StringComparison.OrdinalIgnoreCase) == 0) {
                                int currentPercent;
                                if (int.TryParse(IntegrationKitUtilities.GetXmlAttribute(logicalDrives[index], "Size"), out currentPercent) == true) {
                                    totalPercent += currentPercent;
                                    if (totalPercent > 100) {
                                        return false;
                                    }
                                }
                            }
                        }

                        return true;
                    }
                }
            } else {
                // Add path: the same Maximum and percentage rules apply, checked against the
                // drives already in the array.
                if (lds.UsesMaximum == true) {
                    for (int index = 0; index < logicalDrives.Count; index++) {
                        if (string.Compare(IntegrationKitUtilities.GetXmlAttribute(logicalDrives[index], "Size"), "Maximum", StringComparison.OrdinalIgnoreCase) == 0) {
                            return false;
                        }

                        if (string.Compare(IntegrationKitUtilities.GetXmlAttribute(logicalDrives[index], "Type"), "Percent", StringComparison.OrdinalIgnoreCase) == 0) {
                            if (string.Compare(IntegrationKitUtilities.GetXmlAttribute(logicalDrives[index], "Size"), "100", StringComparison.OrdinalIgnoreCase) == 0) {
                                return false;
                            }
                        }
                    }

                    return true;
                } else {
                    if (lds.UsesPercentage == true) {
                        // For example, stored drives of 60% and 50% reach 110 on the second step,
                        // and the request is rejected.
                        int totalPercent = 0;
                        for (int index = 0; index < logicalDrives.Count; index++) {
                            if (string.Compare(lds.DrivePercent, "100", StringComparison.OrdinalIgnoreCase) == 0) {
                                if (string.Compare(IntegrationKitUtilities.GetXmlAttribute(logicalDrives[index], "Size"), "Maximum", StringComparison.OrdinalIgnoreCase) == 0) {
                                    return false;
                                }
                            }

                            if (string.Compare(IntegrationKitUtilities.GetXmlAttribute(logicalDrives[index], "Type"), "Percent", StringComparison.OrdinalIgnoreCase) == 0) {
                                int currentPercent;
                                if (int.TryParse(IntegrationKitUtilities.GetXmlAttribute(logicalDrives[index], "Size"), out currentPercent) == true) {
                                    totalPercent += currentPercent;

                                    //// Cannot allow more than 100% total between all LDs
                                    if (totalPercent > 100) {
                                        return false;
                                    }
                                }
                            }
                        }

                        return true;
                    }
                }
            }

            //// No size option was chosen.
            return false;
        }

        /// <summary>
        /// Applies settings from the LogicalDrives GUI to the xmlNode.
        /// This is a sub-process method that does not write to the XmlContentFile.
        /// In that regard, the XmlNode returned is just placeholder/holder information
        /// in the Arrays section awaiting the WriteXmlContent operations to save it to the XmlContent file.
        /// </summary>
        /// <param name="lds">
        /// Instance of LogicalDriveSettingsDialog.
        /// </param>
        /// <param name="currentDrive">
        /// Xml node reference.
        /// </param>
        /// <returns>
        /// Xml node reference.
        /// </returns>
        private XmlNode SetLogicalDriveSettings(LogicalDriveSettingsDialog lds, XmlNode currentDrive, XmlNodeList logicalDrives) {
            // Writes the dialog values onto a new LogicalDrive element when currentDrive is null,
            // or onto the given node otherwise. A new element is not attached to the document
            // here; AddLogicalDrive inserts it. FailOnError is always left empty.
            Utilities.ArgumentNotNull(lds, "lds");
            if (currentDrive == null) {
                // They clicked 'Add' - make 1 Dummy LogicalDrive in Array
                XmlElement elem = this.XmlContent.CreateElement("LogicalDrive");
                elem.SetAttribute("FailOnError", string.Empty);
                elem.SetAttribute("Number", string.Empty);
                elem.SetAttribute("Size", string.Empty);
                elem.SetAttribute("Type", string.Empty);
                currentDrive = elem;
            } else {
                // They clicked 'Edit' on a Logical Drive node - let's update our existing node with new settings
                currentDrive.Attributes["FailOnError"].Value = string.Empty;
                // The edit path writes through the attribute indexer, so an edited drive must
                // already carry FailOnError, Number, Size and Type.
                currentDrive.Attributes["Number"].Value = string.Empty;
                currentDrive.Attributes["Size"].Value = string.Empty;
                currentDrive.Attributes["Type"].Value = string.Empty;
            }

            int nextDriveNumber;
            if (logicalDrives != null && logicalDrives.Count > 0) {
                // The number is provisional: the list count plus one, such as 3 when two drives
                // are listed. Callers renumber all drives afterwards, including on edit where the
                // drive is already counted.
                nextDriveNumber = logicalDrives.Count + 1;
            } else {
                nextDriveNumber = 1;
            }

            currentDrive.Attributes["Number"].Value = nextDriveNumber.ToString(CultureInfo.InvariantCulture);
            // Exact sizes are stored with Type GB, and percentages with Type Percent.
            if (lds.UsesExactSize) {
                currentDrive.Attributes["Size"].Value = lds.DriveSize;
                currentDrive.Attributes["Type"].Value = "GB";
            } else {
                if (lds.UsesPercentage) {
                    currentDrive.Attributes["Size"].Value = lds.DrivePercent;
                    currentDrive.Attributes["Type"].Value = "Percent";
                } else {
                    // Maximum leaves Type empty, because the attribute was cleared above and only
                    // Size changes here.
                    currentDrive.Attributes["Size"].Value = "Maximum";
                }
            }

            // OEM options are written only when the dialog returns values; otherwise any options
            // already on the node stay as they were.
            XmlNode optionsValues = lds.OptionsValues;
            if (optionsValues != null) {
                this.SetOemOptionsNode("LogicalDriveOptions", currentDrive, optionsValues);
            }

            return currentDrive;
        }

        /// <summary>
        /// Automatically reorders the Logical Drive numbers after each change,
        /// keeping them properly ascending and never less than 1.
        /// </summary>
        /// <param name="logicalDriveNodes">
        /// XmlNodeList.
        /// </param>
        /// <returns>
        /// XmlNodeList.
        /// </returns>
        private XmlNodeList ReorderLogicalDriveNumbers(XmlNodeList logicalDriveNodes) {
            // Rewrites Number as 1 through n in list order. For example, drives numbered [3, 1, 5]
            // become [1, 2, 3] without being moved. The list is returned for callers that reassign
            // it.
            Utilities.ArgumentNotNull(logicalDriveNodes, "logicalDriveNodes");
            Utilities.ArgumentGreaterThanZero(logicalDriveNodes.Count, "logicalDriveNodes.Count");
            if (logicalDriveNodes.Count > 0) {
                int incrementValue = 1; // Start at 1
                // Number is set through the attribute indexer, so every listed node must already
                // have a Number attribute.
                for (int index = 0; index < logicalDriveNodes.Count; index++) {
                    incrementValue = index + 1;
                    logicalDriveNodes[index].Attributes["Number"].Value = incrementValue.ToString();
                }

                return logicalDriveNodes;
            } else {
                return logicalDriveNodes;
            }
        }

        /// <summary>
        /// Remove all logical drives from an array - used by the default
        /// resync function, to prevent possible corruption.
        /// </summary>
        /// <param name="arrayNode">
        /// Xml node reference.
        /// </param>
        private void RemoveAllLogicalDrivesFromArray(XmlNode arrayNode) {
            // Clears every drive from the first LogicalDrives element under the array but keeps
            // the empty container. Nothing happens when no such element exists.
            XmlNode nodesToDelete = IntegrationKitUtilities.GetXmlNode(arrayNode, ".//LogicalDrives");
            if (nodesToDelete != null) {
                while (nodesToDelete.HasChildNodes) {
                    nodesToDelete.RemoveChild(nodesToDelete.FirstChild);
                }
            }
        }
        #endregion
    }
}
