using System;
using System.Windows.Forms;
using System.Xml;

using Microsoft.ConfigurationManagement.IntegrationDevelopmentKit;
using Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties;

namespace Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder
{
    public partial class ArrayBuilderDialog : Form
    {
        #region Private Methods - Background Work
        /// <summary>
        /// Adds diskQty Disk elements under the array's Disks element, creating Disks when it is
        /// absent. New disks get Number values "1", "2", ... in creation order. The returned node
        /// is the one given back by AddDefaultLogicalDrive, unless the type is GlobalHotSpare.
        /// </summary>
        private XmlNode AddDefaultDisk(XmlNode arrayNode, Utilities.NodeType nodeType, int diskQty)
        {
            Utilities.ArgumentNotNull(arrayNode, "arrayNode");

            XmlNode disksParent = IntegrationKitUtilities.GetXmlNode(arrayNode, ".//Disks");
            if (disksParent == null)
            {
                disksParent = XmlContent.CreateElement("Disks");
                arrayNode.AppendChild(disksParent);
            }

            XmlElement diskNode = null;
            // ensure the diskQty is atleast 1, in case it is 0
            if (diskQty == 0)
            {
                diskQty = 1;
                // A quantity of 0 always yields exactly one AllRemaining node, whatever nodeType
                // was passed. Since that type is not GlobalHotSpare, the array also gets a default
                // logical drive.
                nodeType = Utilities.NodeType.AllRemainingDisks;
            }
            for (int i = 0; i < diskQty; i++)
            {
                String diskNumber = Convert.ToString(i + 1);
                diskNode = XmlContent.CreateElement("Disk");
                diskNode.SetAttribute("Number", diskNumber);

                // set the usage type
                if (nodeType == Utilities.NodeType.HotSpare)
                {
                    diskNode.SetAttribute("Usage", "HotSpare");
                }
                else if (nodeType == Utilities.NodeType.GlobalHotSpare)
                {
                    diskNode.SetAttribute("Usage", "GlobalHotSpare");
                }
                else if (nodeType == Utilities.NodeType.AllRemainingDisks)
                {
                    diskNode.SetAttribute("Number", "AllRemaining");
                    diskNode.SetAttribute("Usage", "Standard");
                }
                else
                {
                    diskNode.SetAttribute("Usage", "Standard");
                }

                // if the variable condition already has a "<Disk Number="AllRemaining" ...>",
                //  keep the "All Remaining..." node as the last child element
                if (Utilities.IsAllRemainingDisksInArray(arrayNode))
                {
                    // This check runs on every iteration, so while an AllRemaining node exists,
                    // each new disk lands just ahead of the last child.
                    disksParent.InsertBefore(diskNode, disksParent.LastChild);
                }
                else
                {
                    disksParent.AppendChild(diskNode);
                }

            }

            // JBOD or MD1220/MD1420 disks don't go into the array, hence don't add default logical drive
            if (nodeType != Utilities.NodeType.GlobalHotSpare)
            {
                arrayNode = AddDefaultLogicalDrive(arrayNode);
            }

            XmlNode variableNode = Utilities.GetSpecificXmlNode(arrayNode, Utilities.NodeType.Variable);
            // The tree is reloaded only when a variable condition is found above the array. The
            // selection goes to the last disk created.
            if (variableNode != null)
            {
                variableNode = ReorderDisksWithinVariableCondition(variableNode);
                Utilities.ArgumentNotNull(variableNode, "variableNode");

                LoadTreeView();
                SelectTreeNode(diskNode);
            }

            return arrayNode;
        }

        /// <summary>
        /// Adds diskQty disks to a RAID array. The quantity is first rounded up so existing equal
        /// spans stay equal, and disks are pulled from JBOD when the controller has a minimum disk
        /// count. Then SpanDepth and SpanLength are raised. The method returns without adding disks
        /// when the user declines or controller rules forbid it.
        /// </summary>
        private void AddNewRaidDisk(XmlNode arrayNode, int diskQty)
        {
            Utilities.ArgumentNotNull(arrayNode, "arrayNode");
            Utilities.ArgumentNotNegative(diskQty, "diskQty");

            XmlNode controllerNode = Utilities.GetSpecificXmlNode(arrayNode, Utilities.NodeType.Controller);
            Utilities.ArgumentNotNull(controllerNode, "controllerNode");
            XmlNode variableNode = Utilities.GetSpecificXmlNode(arrayNode, Utilities.NodeType.Variable);
            Utilities.ArgumentNotNull(variableNode, "variableNode");

            bool spanAdded = false;
            int diskSpansAdded = 0;

            // If the array requires equal spans, ensure number of disks being added creates equal disk spans
            if (Utilities.RaidRequiresEvenDiskQty(arrayNode) && Utilities.GetArrayRaidDiskQty(arrayNode) % 2 == 0)
            {
                // Rounding is only applied when the array's current RAID disk count is even. For
                // example, adding 3 disks with the user's consent becomes 4, recorded as 2 spans.
                if (diskQty % 2 != 0)
                {
                    if (Utilities.GetUserResponseYesNo(Resources.ArrayBuilder_Notify_AddDisks_RequiresEvenQty, Resources.ArrayBuilder_Text_AddingDisks) != DialogResult.Yes)
                    {
                        return;
                    }
                    else
                    {
                        diskQty++;
                        spanAdded = true;
                        diskSpansAdded = diskQty / 2;
                    }
                }
                else
                {
                    spanAdded = true;
                    diskSpansAdded = diskQty / 2;
                }
            }

            // If the array requires equally sized spans, ensure the total number of disks being added creates an equally sized disk span
            int arraySpanLength = Convert.ToInt32(IntegrationKitUtilities.GetXmlAttribute(arrayNode, "SpanLength"));
            if (Utilities.RaidRequiresSpan(arrayNode) && Utilities.GetArrayRaidDiskQty(arrayNode) % arraySpanLength == 0)
            {
                // For example, SpanLength 3 and diskQty 4 leave a remainder of 1, so diskQty
                // becomes 4 + (3 - 1) = 6 and diskSpansAdded becomes 2. When both rules apply,
                // this block's span count replaces the one set by the even-quantity block.
                int numDisksToAdd = diskQty % arraySpanLength;

                if (numDisksToAdd != 0)
                {
                    if (Utilities.GetUserResponseYesNo(Resources.ArrayBuilder_Notify_AddDisks_RequiresSpan, Resources.ArrayBuilder_Text_AddingDisks) != DialogResult.Yes)
                    {
                        return;
                    }
                    else
                    {
                        diskQty += (arraySpanLength - numDisksToAdd);
                        spanAdded = true;
                        diskSpansAdded = diskQty / arraySpanLength;
                    }
                }
                else
                {
                    spanAdded = true;
                    diskSpansAdded = diskQty / arraySpanLength;
                }
            }


            // See if any disks have been moved to JBOD, and if they must be added to the array being added
            int minimumDisks = Utilities.GetControllerMinimumDiskQty(controllerNode);
            int numJbodDisks = Utilities.GetJbodDiskQty(variableNode);

            // A controller minimum of 0 leaves JBOD untouched. A fixed-quantity controller must
            // find every added disk in JBOD. Otherwise up to diskQty disks are taken from JBOD, or
            // all of them when JBOD holds fewer. AddDefaultDisk still creates diskQty disk nodes
            // regardless of how many came from JBOD.
            if (minimumDisks > 0)
            {
                if (Utilities.IsControllerFixedDiskQty(controllerNode) && numJbodDisks < diskQty)
                {
                    StatusMessage = Resources.ArrayBuilder_Error_CannotChangeDisksBreakControllerConfig;
                    return;
                }
                else if (numJbodDisks > 0)
                {
                    // if number of disks being added is greater than the number of disks in jbod,
                    //  pull all the disks in jbod

                    // if not enough disks are in JBOD, add the disks in JBOD 
                    if (numJbodDisks < diskQty)
                    {
                        if (!PopJbodDisk(variableNode, numJbodDisks))
                        {
                            StatusMessage = Resources.ArrayBuilder_Error_CannotDeleteDiskBreaksControllerConfig;
                            return;
                        }
                    }
                    // if number of disks being added is less than disks in jbod, add number of disks from jbod
                    else if (!PopJbodDisk(variableNode, diskQty))
                    {
                        StatusMessage = Resources.ArrayBuilder_Error_CannotDeleteDiskBreaksControllerConfig;
                        return;
                    }
                }
            }

            // increment depth if spans were effectively added

            if (spanAdded)
            {
                // For example, SpanDepth 2 plus 2 added spans becomes 4.
                int currentSpanDepth = Convert.ToInt32(IntegrationKitUtilities.GetXmlAttribute(arrayNode, "SpanDepth"));
                IntegrationKitUtilities.SetXmlAttribute(arrayNode, "SpanDepth", (currentSpanDepth + diskSpansAdded).ToString());
            }

            // Update span length value of the array, if the type of raid requires equal span lengths
            arrayNode = UpdateSpanLength(arrayNode, diskQty);

            // The rounded diskQty is used here, so more disks can be added than the caller asked
            // for.
            AddDefaultDisk(arrayNode, Utilities.NodeType.Disk, diskQty);
        }

        /// <summary>
        /// Only RAID levels 0, 5 and 6 grow SpanLength, by the number of disks added. For example,
        /// SpanLength 3 plus 2 disks becomes 5. Other levels keep SpanLength unchanged, and the
        /// same node is returned.
        /// </summary>
        private XmlNode UpdateSpanLength(XmlNode arrayNode, int diskQty)
        {
            string arrayType = IntegrationKitUtilities.GetXmlAttribute(arrayNode, "RaidLevel");
            switch (arrayType)
            {
                case "0":
                case "5":
                case "6":
                    int arraySpanLength = Convert.ToInt32(IntegrationKitUtilities.GetXmlAttribute(arrayNode, "SpanLength"));
                    IntegrationKitUtilities.SetXmlAttribute(arrayNode, "SpanLength", (arraySpanLength + diskQty).ToString());
                    break;
            }
            return arrayNode;
        }

        /// <summary>
        /// Moves the disk behind sourceNode into the container behind destNodeParent as toType.
        /// Most refusals return before the document is touched. Failures after the attributes are
        /// rewritten restore the snapshot taken just before. To keep even or equal-span counts, it
        /// may also drop minDiskMoveof1 - 1 extra disks from the source and add minDiskMoveof2 - 1
        /// default disks to the target.
        /// </summary>
        private void MoveDisk(TreeNode sourceNode, TreeNode destNodeParent, Utilities.NodeType toType)
        {
            if (!IsTreeNodeSelected(sourceNode))
            {
                return;
            }
            Utilities.ArgumentNotNull(destNodeParent, "destNodeParent");
            Utilities.ArgumentNotNullOrEmpty(Enum.GetName(typeof(Utilities.NodeType), toType), "toType");

            // get the type of the disk being moved
            Utilities.NodeType fromType = Utilities.GetNodeType(sourceNode);
            Utilities.ArgumentNotNullOrEmpty(Enum.GetName(typeof(Utilities.NodeType), fromType), "fromType");

            // is this a move within the same array or different?
            bool moveToSameTarget = true;
            // This is a comparison of tree nodes. Dropping onto a different node of the same array
            // counts as a different target.
            if (!sourceNode.Parent.Equals(destNodeParent))
            {
                moveToSameTarget = false;
            }

            // Get dependent nodes
            XmlNode fromArray = null;
            // The container depends on the source type: global hot spares sit under
            // GlobalHotSpares, JBOD disks under a JbodArray, and all others under an Array.
            if (fromType == Utilities.NodeType.GlobalHotSpare)
            {
                fromArray = Utilities.GetXmlNodeFromTree(treeNodeToXml, sourceNode, Utilities.NodeType.GlobalHotSpares);
            }
            else if (fromType == Utilities.NodeType.JbodDisk)
            {
                fromArray = Utilities.GetXmlNodeFromTree(treeNodeToXml, sourceNode, Utilities.NodeType.JbodArray);
            }
            else
            {
                fromArray = Utilities.GetXmlNodeFromTree(treeNodeToXml, sourceNode, Utilities.NodeType.Array);
            }
            Utilities.ArgumentNotNull(fromArray, "fromArray");

            XmlNode toArray = null;
            if (!moveToSameTarget)
            {
                toArray = Utilities.GetXmlNodeFromTree(treeNodeToXml, destNodeParent, Utilities.GetNodeType(destNodeParent));
            }
            else
            {
                toArray = fromArray;
            }

            XmlNode diskNode = Utilities.GetXmlNodeFromTree(treeNodeToXml, sourceNode, Utilities.NodeType.Self);

            // The controller and variable condition are resolved from the source disk, and they
            // are used for the target checks as well.
            XmlNode controllerNode = Utilities.GetSpecificXmlNode(diskNode, Utilities.NodeType.Controller);
            Utilities.ArgumentNotNull(controllerNode, "controllerNode");
            XmlNode variableNode = Utilities.GetSpecificXmlNode(diskNode, Utilities.NodeType.Variable);
            Utilities.ArgumentNotNull(variableNode, "variableNode");

            XmlNode fromArrayDisks = IntegrationKitUtilities.GetXmlNode(fromArray, ".//Disks");
            Utilities.ArgumentNotNull(fromArrayDisks, "fromArrayDisks");
            XmlNode toArrayDisks = IntegrationKitUtilities.GetXmlNode(toArray, ".//Disks");
            Utilities.ArgumentNotNull(toArrayDisks, "toArrayDisks");

            // set the default attributes for node of NodeType.Disk
            XmlAttribute numAttr = xmlContent.CreateAttribute("Number");
            XmlAttribute usageAttr = xmlContent.CreateAttribute("Usage");

            // minDiskMoveof1 is the value that should be used for the number of disks being moved to the target
            //  array. In a situation where the move results in removal of a disk from a Raid 0 or Raid 5 to be
            //  moved into JBOD, minDiskMoveof1 becomes 2 since the disk span length needs to be greater than 1
            //  or the number of disks in the variable condition needs to be greater than 1
            int minDiskMoveof1 = 1;
            int minDiskMoveof2 = 1;

            // count the number of disks that need to be moved if array spans are being used
            if (fromType == Utilities.NodeType.Disk || fromType == Utilities.NodeType.AllRemainingDisks)
            {
                // if disks are being moved within the same raid array, perhaps from one disk type
                //  to another (e.g., a Disk moved to a HotSpare within the same array)
                if (!moveToSameTarget ||
                    (toType != Utilities.NodeType.AllRemainingDisks && toType != Utilities.NodeType.Disk))
                {
                    // If the array requires more disks than it has, disallow the move
                    if (!Utilities.IsArrayValidAfterDeletingDisk(fromArray, diskNode))
                    {
                        StatusMessage = Resources.ArrayBuilder_Error_CannotChangeDisk_BreaksRAIDConfig;
                        return;
                    }

                    // If the from array requires equal spans and the current disk count is divisble by 2, set diskMove count to 2
                    if (Utilities.RaidRequiresEvenDiskQty(fromArray) &&
                        Utilities.GetArrayRaidDiskQty(fromArray) % 2 == 0)
                    {
                        // confirm the user wants to make the changes
                        if (Utilities.GetUserResponseYesNo(Resources.ArrayBuilder_Notify_DeleteDisks_RequiresEvenQty, Resources.ArrayBuilder_Text_DeletingDisk) != DialogResult.Yes)
                        {
                            StatusMessage = Resources.ArrayBuilder_Error_CannotChangeDisk_EvenQtyRaid;
                            return;
                        }

                        minDiskMoveof1 = 2;
                    }

                    // If the from array requires equal spans and the current disk count is divisble by current spanLength,
                    // set diskMove count to spanLength
                    int fromArraySpanLength = Convert.ToInt32(IntegrationKitUtilities.GetXmlAttribute(fromArray, "SpanLength"));
                    if (fromArraySpanLength != 0 && Utilities.RaidRequiresSpan(fromArray) &&
                        Utilities.GetArrayRaidDiskQty(fromArray) % fromArraySpanLength == 0)
                    {
                        // confirm the user wants to make the changes
                        if (Utilities.GetUserResponseYesNo(Resources.ArrayBuilder_Notify_DeleteDisks_RequiresSpan, Resources.ArrayBuilder_Text_DeletingDisk) != DialogResult.Yes)
                        {
                            StatusMessage = Resources.ArrayBuilder_Error_CannotChangeDisk_SpanQtyRaid;
                            return;
                        }
                        // When both the even and the span rule apply, the span length overwrites
                        // the 2 set above.
                        minDiskMoveof1 = fromArraySpanLength;
                    }
                }
            }

            // check if moving to AllRemainingDisks
            if (toType == Utilities.NodeType.AllRemainingDisks)
            {
                // has user moved the diskNode within the same variable condition, or to a different one?
                if (fromType != Utilities.NodeType.AllRemainingDisks &&
                    Utilities.IsAllRemainingDisksInVariableCondition(variableNode))
                {
                    // moving one all remaining disk to all remaining is not supported
                    StatusMessage = Resources.ArrayBuilder_Error_CannotChangeDisk_AllRemainingExists;
                    return;
                }

                // if the target is an Array that requires equal span quantities, disallow the move
                if (Utilities.RaidRequiresEvenDiskQty(toArray))
                {
                    StatusMessage = Resources.ArrayBuilder_Error_CannotChangeDiskToARD_EvenQtyRaid;
                    return;
                }

                // if the target is an Array that requires spans equal lengths, disallow the move
                if (Utilities.RaidRequiresSpan(toArray))
                {
                    StatusMessage = Resources.ArrayBuilder_Error_CannotChangeDiskToARD_SpanQtyRaid;
                    return;
                }
            }

            int toArraySpanLength = Convert.ToInt32(IntegrationKitUtilities.GetXmlAttribute(toArray, "SpanLength"));

            // validate that the target accepts the new node
            if (toType == Utilities.NodeType.HotSpare)
            {
                // validate if new hot spare can be added to this array
                if (!CanAddNewArrayHotSpare(toArray))
                {
                    StatusMessage = Resources.ArrayBuilder_Error_CannotAddHotSpare_MaxDisksReached;
                    return;
                }
            }
            else if (toType == Utilities.NodeType.GlobalHotSpare)
            {
                // validate if new global hot spare can be added to this container
                if (!CanAddNewGlobalHotSpare(variableNode))
                {
                    StatusMessage = Resources.ArrayBuilder_Error_CannotAddGHS_MaxDisksReached;
                    return;
                }
            }
            else if ((moveToSameTarget && fromType == Utilities.NodeType.HotSpare) || !moveToSameTarget)
            {
                // if NodeType.Disk or AllRemainingNode are moved to hot spare or between arrays, treat (minDisk+1) as disk to move
                if (toType == Utilities.NodeType.AllRemainingDisks || toType == Utilities.NodeType.Disk)
                {
                    //  If the target array requires equal span quantities, make sure number of disks divisble by 2 evenly
                    //      and top up disks
                    if ((Utilities.RaidRequiresEvenDiskQty(toArray) && Utilities.GetArrayRaidDiskQty(toArray) % 2 == 0) ||
                        (Utilities.RaidRequiresSpan(toArray) && Utilities.GetArrayRaidDiskQty(toArray) % toArraySpanLength == 0))
                    {
                        int numJbodDisks = Utilities.GetJbodDiskQty(variableNode);

                        // If controller fixed number of disks, make sure disks in jbod
                        if (Utilities.IsControllerFixedDiskQty(controllerNode) && numJbodDisks < minDiskMoveof2)
                        {
                            StatusMessage = Resources.ArrayBuilder_Error_CannotChangeDisksBreakControllerConfig;
                            return;
                        }

                        // confirm the user wants to make the changes
                        if (Utilities.RaidRequiresEvenDiskQty(toArray))
                        {
                            if (Utilities.GetUserResponseYesNo(Resources.ArrayBuilder_Notify_AddDisks_RequiresEvenQty, Resources.ArrayBuilder_Text_AddingDisks) != DialogResult.Yes)
                            {
                                StatusMessage = Resources.ArrayBuilder_Error_CannotChangeDisk_EvenQtyRaid;
                                return;
                            }
                            minDiskMoveof2 = 2;
                        }

                        // confirm the user wants to make the changes
                        if (Utilities.RaidRequiresSpan(toArray))
                        {
                            if (Utilities.GetUserResponseYesNo(Resources.ArrayBuilder_Notify_AddDisks_RequiresSpan, Resources.ArrayBuilder_Text_DeletingDisk) != DialogResult.Yes)
                            {
                                StatusMessage = Resources.ArrayBuilder_Error_CannotChangeDisk_SpanQtyRaid;
                                return;
                            }
                            // When both rules apply to the target, the span length overwrites the
                            // 2 set above.
                            minDiskMoveof2 = toArraySpanLength;
                        }
                    }
                }
            }

            // update the DiskUsage attribute
            if (toType == Utilities.NodeType.Disk || toType == Utilities.NodeType.JbodDisk)
            {
                numAttr.Value = "1";
                usageAttr.Value = "Standard";
            }
            else if (toType == Utilities.NodeType.HotSpare)
            {
                numAttr.Value = "1";
                usageAttr.Value = "HotSpare";
            }
            else if (toType == Utilities.NodeType.GlobalHotSpare)
            {
                numAttr.Value = "1";
                usageAttr.Value = "GlobalHotSpare";
            }
            else if (toType == Utilities.NodeType.AllRemainingDisks)
            {
                numAttr.Value = "AllRemaining";
                usageAttr.Value = "Standard";
            }
            // keep the rule as it was, to put it back if the move is refused below
            string ruleBeforeMove = XmlContent.OuterXml;
            // Every existing attribute on the disk is dropped, and only Number and Usage are put
            // back. Number becomes "1" for every type except AllRemaining.
            diskNode.Attributes.RemoveAll();
            diskNode.Attributes.Append(numAttr);
            diskNode.Attributes.Append(usageAttr);

            // if the variable condition already has a "<Disk Number="AllRemaining" ...>",
            //  keep the "All Remaining..." node as the last child element
            if (!Utilities.IsAllRemainingDisksInArray(toArray) || Utilities.IsAllRemainingDisksNode(diskNode))
            {
                toArrayDisks.AppendChild(diskNode);
            }
            else
            {
                toArrayDisks.InsertBefore(diskNode, toArrayDisks.LastChild);
            }

            // JBOD or MD1220/MD1420 disks don't go into the array, hence don't add default logical drive
            if (toType != Utilities.NodeType.GlobalHotSpare)
            {
                toArray = AddDefaultLogicalDrive(toArray);
            }

            // If disks moved into or out of the target array and raid requires disk quanity that is even or disks specified in variable
            // or spans of equal length, update the quanity of disks in the target array
            if (minDiskMoveof1 >= 2 && fromArrayDisks.HasChildNodes)
            {
                // if the from array has JBOD disks, check if it's valid/allowed to move an old disk into the array (node being removed)
                if (Utilities.GetControllerMinimumDiskQty(controllerNode) > 0 && !PushJbodDisk(fromArray, minDiskMoveof1 - 1))
                {
                    // if not valid to move disk into jbod, is it because the controller is fixed number of disks? If so, halt move
                    // if the fromArray has number of disks provided in Variable, which is same as minimum allowed, disallow the move
                    //  otherwise, gracefully remove the disk from the array and move it into whatever type of disk is selected
                    if (Utilities.IsControllerFixedDiskQty(controllerNode) ||
                        Utilities.GetControllerMinimumDiskQty(controllerNode) >= Utilities.GetVariableDiskQty(variableNode))
                    {
                        // LoadXml replaces the whole document with the snapshot, so the node
                        // references held in this method no longer belong to it. The tree is
                        // rebuilt before returning.
                        XmlContent.LoadXml(ruleBeforeMove);
                        LoadTreeView();
                        StatusMessage = Resources.ArrayBuilder_Error_CannotChangeArrayNotEnoughDisks;
                        return;
                    }
                }
                // The moved disk already counts as one, so minDiskMoveof1 - 1 more are removed
                // from the start of the source. For example, a span length of 3 removes two more.
                // The loop stops early if Disks runs empty.
                for (int i = 1; i < minDiskMoveof1 && fromArrayDisks.HasChildNodes; i++)
                {
                    fromArrayDisks.RemoveChild(fromArrayDisks.FirstChild);
                }
            }
            // For example, a target needing an even count sets minDiskMoveof2 to 2, so one default
            // disk is added next to the moved one after trying to pull one from JBOD. Only
            // fixed-quantity controllers abort when nothing can be pulled.
            if (minDiskMoveof2 >= 2)
            {
                // if the toArray has JBOD disks, see if something was moved there to replace the old disk 
                if (Utilities.GetControllerMinimumDiskQty(controllerNode) > 0 && !PopJbodDisk(toArray, minDiskMoveof2 - 1))
                {
                    // if not valid to move disk into jbod, is it because the controller is fixed number of disks? If so, halt move
                    // otherwise, gracefully remove the disk
                    if (Utilities.IsControllerFixedDiskQty(controllerNode))
                    {
                        XmlContent.LoadXml(ruleBeforeMove);
                        LoadTreeView();
                        StatusMessage = Resources.ArrayBuilder_Error_CannotChangeArrayNotEnoughDisks;
                        return;
                    }
                }

                AddDefaultDisk(toArray, Utilities.NodeType.Disk, minDiskMoveof2 - 1);
            }

            // if the fromArray has no disks, remove the logical drives
            if (Utilities.GetArrayTotalDiskQty(fromArray) == 0)
            {
                // An array left with no disks loses all of its logical drives.
                RemoveAllLogicalDrivesFromArray(fromArray);
            }

            // Ensure disks with in variable condition are ordered correctly
            variableNode = ReorderDisksWithinVariableCondition(variableNode);

            // The tree is rebuilt after every completed move, and the selection follows the moved
            // disk node.
            LoadTreeView();
            SelectTreeNode(diskNode);
        }

        /// <summary>
        /// Deletes diskQty disks, starting with the one behind tNode. The quantity is first rounded
        /// for even or span rules with the user's consent. diskQty must be above zero, and hot
        /// spares are rejected with an exception.
        /// </summary>
        private void RemoveDiskFromArray(TreeNode tNode, int diskQty)
        {
            if (!IsTreeNodeSelected(tNode))
            {
                return;
            }

            Utilities.ArgumentGreaterThanZero(diskQty, "diskQty");

            // how many disks to delete
            // disk to delete node
            Utilities.NodeType diskType = Utilities.GetNodeType(tNode);
            if (diskType == Utilities.NodeType.HotSpare || diskType == Utilities.NodeType.GlobalHotSpare)
            {
                throw new ArgumentException("The disk type specified for this method was incorrect", "toDiskType");
            }

            XmlNode controllerNode = Utilities.GetXmlNodeFromTree(treeNodeToXml, tNode, Utilities.NodeType.Controller);
            Utilities.ArgumentNotNull(controllerNode, "controllerNode");
            XmlNode variableNode = Utilities.GetXmlNodeFromTree(treeNodeToXml, tNode, Utilities.NodeType.Variable);
            Utilities.ArgumentNotNull(variableNode, "variableNode");
            XmlNode fromArray = Utilities.GetXmlNodeFromTree(treeNodeToXml, tNode, Utilities.NodeType.Array);
            Utilities.ArgumentNotNull(fromArray, "fromArray");
            XmlNode diskNode = Utilities.GetXmlNodeFromTree(treeNodeToXml, tNode, Utilities.NodeType.Self);
            Utilities.ArgumentNotNull(diskNode, "diskNode");


            // if the array requires an equal span quantities, and user is trying to remove disk, update diskMove count to 2
            if (Utilities.RaidRequiresEvenDiskQty(fromArray) &&
                Utilities.GetArrayRaidDiskQty(fromArray) % 2 == 0 && diskQty % 2 != 0)
            {
                // confirm the user wants to make the changes
                if (Utilities.GetUserResponseYesNo(Resources.ArrayBuilder_Notify_DeleteDisks_RequiresEvenQty, Resources.ArrayBuilder_Text_DeletingDisk) != DialogResult.Yes)
                {
                    return;
                }

                // For example, removing 1 disk from an array of 4 becomes removing 2.
                diskQty++;
            }

            // If the array requires equally sized spans, and the user is trying to remove a disk,
            //  update diskQty count to remove the whole equally sized span
            int arraySpanLength = Convert.ToInt32(IntegrationKitUtilities.GetXmlAttribute(fromArray, "SpanLength"));
            if (Utilities.RaidRequiresSpan(fromArray) &&
                Utilities.GetArrayRaidDiskQty(fromArray) % arraySpanLength == 0 &&
                diskQty % arraySpanLength != 0)
            {
                // confirm the user wants to make the changes
                if (Utilities.GetUserResponseYesNo(Resources.ArrayBuilder_Notify_DeleteDisks_RequiresSpan, Resources.ArrayBuilder_Text_DeletingDisk) != DialogResult.Yes)
                {
                    return;
                }

                // diskQty is replaced by one span length, not rounded to a multiple. For example,
                // span 4 with diskQty 2 becomes 4.
                diskQty = arraySpanLength;
            }


            // Minimum RAID disks needed for non-JBOD array
            int minimumRaidDisks = Utilities.GetRaidMinimumDiskQty(fromArray);

            // Array num disks = totalDisk - (var + jbod)
            int numArrayDisks = Utilities.GetArrayRaidDiskQty(fromArray);

            // Validate that the requested disk delete does not make the raid volume invalid
            if (numArrayDisks - diskQty < minimumRaidDisks)
            {
                // This check runs after rounding. For example, 4 disks with a minimum of 3, where
                // removing 1 is rounded to 2, fails here.
                StatusMessage = Resources.ArrayBuilder_Error_CannotDeleteDisk_BreaksRAIDConfig;
                return;
            }

            // If controller requires fixed number of disks, raids are in place, and the user is removing a disk for the
            //  removal, move will cause a disk to go to JBOD instead of being deleted from system

            // variables needed for below calcs
            int minimumDisks = Utilities.GetControllerMinimumDiskQty(controllerNode);
            int numDisks;

            // Non-JBOD disks are pushed into JBOD in the removed quantity, and that call's result
            // is ignored. tNode.Tag is cast directly below, so it must hold a NodeType.
            if (minimumDisks > 0)
            {
                // Disk type is a JBOD disk
                if ((Utilities.NodeType)tNode.Tag == Utilities.NodeType.JbodDisk)
                {
                    // Variable num disks
                    numDisks = Utilities.GetVariableDiskQty(variableNode);

                    // Total num disks - num JBOD disks can always be >= 0
                    if (numDisks - diskQty < minimumDisks)
                    {
                        StatusMessage = Resources.ArrayBuilder_Error_CannotDeleteDiskBreaksControllerConfig;
                        return;
                    }
                }
                else
                {
                    PushJbodDisk(fromArray, diskQty);
                }
            }

            // get a reference to the nodeset (disk) for removal
            XmlNode fromArrayDisks = IntegrationKitUtilities.GetXmlNode(fromArray, ".//Disks");
            Utilities.ArgumentNotNull(fromArrayDisks, "fromArrayDisks");

            // The count includes hot spares and any AllRemaining node, not only RAID disks.
            if (!fromArrayDisks.HasChildNodes || fromArrayDisks.ChildNodes.Count < diskQty)
            {
                StatusMessage = Resources.ArrayBuilder_Error_CannotDeleteLastDisk;
                return;
            }

            // get a reference to the Array node, incase the number of disks in the array will also be zero
            // incase there are no more disks in the array
            XmlNode fromArrayNode = Utilities.GetSpecificXmlNode(diskNode, Utilities.NodeType.Array);

            // remove the disk node
            fromArrayDisks.RemoveChild(diskNode);

            // decrement for how many disks are left to delete
            diskQty--;

            // if hotspares are to be deleted in the delete operation that are higher in the
            //  fromArrayDisk.childNode order (e.g., the Disk being deleted has child nodes
            //  Disk, Disk, HotSpare and Disk is deleted first followed by any disks lower in the order),
            //  keep incrementing until the last Disk (non Hot Spare) has been removed
            int next = 0;
            // After the selected disk, the rest are taken from the front of Disks, and hot spares
            // are skipped. next counts the hot spares passed over, and each skip raises diskQty so
            // the loop runs once more. When next reaches the end of the list, the remaining
            // iterations do nothing, so fewer disks can be removed than were requested.
            for (int i = 0; i < diskQty; i++)
            {
                if (next < fromArrayDisks.ChildNodes.Count && fromArrayDisks.ChildNodes[next] != null)
                {
                    Utilities.NodeType diskTypeToReview = Utilities.GetNodeType(fromArrayDisks.ChildNodes[next]);

                    // increment the diskQty counter to delete another node so the hot spares stick around,
                    //  delete all others
                    if (diskTypeToReview == Utilities.NodeType.HotSpare)
                    {
                        diskQty++;
                        next++;
                    }
                    else
                    {
                        fromArrayDisks.RemoveChild(fromArrayDisks.ChildNodes[next]);
                    }
                }
            }

            // If the from array has no disks, remove the logical drives
            if (Utilities.GetArrayTotalDiskQty(fromArray) == 0)
            {
                RemoveAllLogicalDrivesFromArray(fromArray);
            }

            // Ensure disks with in variable condition are ordered correctly
            variableNode = ReorderDisksWithinVariableCondition(variableNode);
            Utilities.ArgumentNotNull(variableNode, "variableNode");

            // reload array settings
            LoadTreeView();

            // fromArrayNode was resolved before diskNode was detached, because a lookup starting
            // from a removed node can no longer reach its array.
            SelectTreeNode(fromArrayNode);
        }

        /// <summary>
        /// Lets the user pick another array in the same variable condition for the selected
        /// physical disk, then hands off to MoveDisk. True only means MoveDisk was called. MoveDisk
        /// reports its own refusals through StatusMessage and returns nothing, so a true result
        /// does not prove the disk moved. Cancel, an empty selection or a failed check returns
        /// false.
        /// </summary>
        private bool MoveDiskToUserSelectedArray(TreeNode tNode)
        {
            if (!IsTreeNodeSelected(tNode))
            {
                return false;
            }

            if (!Utilities.IsPhysicalDisk(tNode))
            {
                StatusMessage = Resources.ArrayBuilder_Error_DiskNodeNotSelected;
                return false;
            }

            XmlNode variableNode = Utilities.GetXmlNodeFromTree(treeNodeToXml, tNode, Utilities.NodeType.Variable);
            Utilities.ArgumentNotNull(variableNode, "variableNode");
            XmlNode diskNode = Utilities.GetXmlNodeFromTree(treeNodeToXml, tNode, Utilities.NodeType.Self);
            Utilities.ArgumentNotNull(diskNode, "diskNode");

            XmlNodeList arrayNodes = IntegrationKitUtilities.GetXmlNodeList(variableNode, ".//Array");
            Utilities.ArgumentNotNull(arrayNodes, "arrayNodes");
            Utilities.ArgumentGreaterThanZero(arrayNodes.Count, "arrayNodes.Count");

            // Make sure the move doesn't break the source array
            XmlNode fromArrayNode = Utilities.GetXmlNodeFromTree(treeNodeToXml, tNode, Utilities.NodeType.Array);
            Utilities.ArgumentNotNull(fromArrayNode, "arrayNode");
            if (!Utilities.IsArrayValidAfterDeletingDisk(fromArrayNode, diskNode))
            {
                StatusMessage = Resources.ArrayBuilder_Error_CannotDeleteDisk_BreaksRAIDConfig;
                return false;
            }

            // This count includes JBOD arrays, which the picker leaves out.
            if (arrayNodes.Count > 1)
            {
                TreeListPickerDialog arrayPickerDialog = new TreeListPickerDialog();
                for (int i = 0; i < arrayNodes.Count; i++)
                {
                    // if the node is a JBOD node, do not include it in array picker
                    if (Utilities.GetNodeType(arrayNodes[i]) != Utilities.NodeType.JbodArray)
                    {
                        // get the title for the array node, e.g., "Array 1: (2) - standard"
                        string arrayTitle = Utilities.SetArrayNodeTitle(arrayNodes[i]);
                        Utilities.ArgumentNotNullOrEmpty(arrayTitle, "arrayTitle");

                        TreeNode arrayNodeToMoveTo = new TreeNode(arrayTitle);
                        arrayNodeToMoveTo.Tag = arrayNodes[i];

                        // add it to the tree collection
                        arrayPickerDialog.TreeContents.Add(arrayNodeToMoveTo);
                    }
                }

                if (arrayPickerDialog.ShowDialog() == DialogResult.OK)
                {
                    if (!IsTreeNodeSelected(arrayPickerDialog.SelectedNode))
                    {
                        return false;
                    }

                    // figure out which array node was selected
                    XmlNode arrayNodeToMoveTo = arrayPickerDialog.SelectedNode.Tag as XmlNode;
                    Utilities.ArgumentNotNull(arrayNodeToMoveTo, "destinationArray");

                    // get a reference to the array nodeset
                    IntegrationKitUtilities.GetXmlNode(arrayNodeToMoveTo, "Disks");

                    // if hot spare, make sure there is still another hot spare available,
                    //  move disk
                    if ((Utilities.GetNodeType(tNode) == Utilities.NodeType.HotSpare) &&
                        !CanAddNewArrayHotSpare(arrayNodeToMoveTo))
                    {
                        StatusMessage = Resources.ArrayBuilder_Error_CannotAddHotSpare_MaxDisksReached;
                        return false;
                    }

                    // add tree node
                    TreeNode arrayTreeNode = Utilities.GetSpecificTreeNodeFromXml(arrayNodeToMoveTo, xmlToTreeNode, Utilities.NodeType.Self);
                    Utilities.ArgumentNotNull(arrayTreeNode, "destArrayTNode");
                    Utilities.NodeType srcNodeType = Utilities.GetNodeType(tNode);

                    // if the disk to move is a JBOD, but the move target is not a JBOD, the disk will become a regular disk
                    if ((Utilities.GetNodeType(tNode) == Utilities.NodeType.JbodDisk) &&
                        (Utilities.GetNodeType(arrayTreeNode) != Utilities.NodeType.JbodArray))
                    {
                        srcNodeType = Utilities.NodeType.Disk;
                    }

                    // move the disk
                    MoveDisk(tNode, arrayTreeNode, srcNodeType);

                    return true;
                }
            }

            else
            {
                // display message - there are no other arrays in this variable condition to move the disk to
                StatusMessage = Resources.ArraySettings_Error_MoveDiskNoOtherArrays;
                return false;
            }
            return false;
        }

        /// <summary>
        /// A null maximum means there is no limit. LogicalDrive elements are counted at any depth.
        /// For example, with a maximum of 2 and 2 existing drives, this returns false.
        /// </summary>
        private bool CanAddNewLogicalDrive(XmlNode arrayNode)
        {
            // logical drive count
            int logicalDriveCount = 0;

            // count logical drive nodes
            XmlNodeList logicalDriveNodes = IntegrationKitUtilities.GetXmlNodeList(arrayNode, ".//LogicalDrive");
            if (logicalDriveNodes != null)
            {
                logicalDriveCount = logicalDriveNodes.Count;
            }

            // make sure there are still logical drives that are available
            bool updateArrayNode = true;

            int? logicalDriveMaximum = Utilities.MaxLogicalDrivesSupportedPerArray(XmlConfigInfo);
            if (logicalDriveMaximum.HasValue && logicalDriveCount >= logicalDriveMaximum.Value)
            {
                updateArrayNode = false;
            }

            return updateArrayNode;
        }

        /// <summary>
        /// Only descendants with Usage 'HotSpare' are counted, so global hot spares do not use up
        /// the per-array limit. A null maximum means there is no limit.
        /// </summary>
        private bool CanAddNewArrayHotSpare(XmlNode arrayNode)
        {
            // hot spare count
            int hotSpareCount = 0;

            // count hot spare disk nodes
            XmlNodeList hotNodes = IntegrationKitUtilities.GetXmlNodeList(arrayNode, ".//Disk[@Usage='HotSpare']");
            if (hotNodes != null)
            {
                hotSpareCount = hotNodes.Count;
            }

            // make sure there are still hot spares that are available
            bool allowAdd = true;

            int? hotSpareMaximum = Utilities.MaxHotSparesSupportedPerArray(XmlConfigInfo);
            if (hotSpareMaximum.HasValue && hotSpareCount >= hotSpareMaximum.Value)
            {
                allowAdd = false;
            }

            return allowAdd;
        }
        #endregion
    }
}
