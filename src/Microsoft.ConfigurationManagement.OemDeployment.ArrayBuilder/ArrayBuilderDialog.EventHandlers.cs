/*
 * Handles the events of a Windows Forms dialog that edits a RAID layout held in an XML document
 * and shown as a tree of controllers, variable conditions, arrays, logical drives and disks. The
 * handlers pass their work to helper methods. The code links tree nodes and XML nodes through the
 * treeNodeToXml and xmlToTreeNode maps. Each TreeNode.Tag holds a Utilities.NodeType. Edits always
 * change the XML first; after a reorder, LoadTreeView rebuilds the tree from the XML and selection
 * is restored from the moved XML node. Shared form state (XmlContent, TextWasChanged,
 * StatusMessage, TaskErrorType) carries results between handlers, and TextWasChanged decides
 * whether Cancel asks before discarding changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Xml;
using Microsoft.ConfigurationManagement.IntegrationDevelopmentKit;
using Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties;

namespace Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder
{
    public partial class ArrayBuilderDialog : Form
    {
        /**********************************************************************
        * DON'T PUT HANDLERS IN THIS SECTION.  USE APPROPRIATE FUNCTION SECTION
        **********************************************************************/
        #region Functions

        #region MESSAGING

        #endregion

        #region TREEVIEW

        private void SetMoveButtons(TreeNode tNode)
        {
            // A null node is reported through Utilities.ShowErrorMessage with the current method,
            // and the method returns with the button states left as they were.
            if (tNode == null)
            {
                Utilities.ShowErrorMessage(Resources.ArrayBuilder_Error_InvalidParameter, Resources.Text_Error, MethodInfo.GetCurrentMethod());
                return;
            }
            // All four move controls are disabled first, so a node type the switch does not handle
            // (the default case) ends up with every move command off.
            DisableMoveButtons();

            // The cast below unboxes Tag, so a null Tag has to be rejected before it.
            Utilities.ArgumentNotNull(tNode.Tag, "tNode.Tag");
            switch ((Utilities.NodeType)tNode.Tag)
            {
                // In each case the toolbar buttons are set from the CanMove checks, and the menu
                // items copy the toolbar state so both stay in step.
                case (Utilities.NodeType.Controller):
                    {
                        this.toolStripMoveUp.Enabled = CanMoveControllerUp(tNode);
                        this.toolStripMoveDown.Enabled = CanMoveControllerDown(tNode);
                        this.menuStripMoveUp.Enabled = this.toolStripMoveUp.Enabled;
                        this.menuStripMoveDown.Enabled = this.toolStripMoveDown.Enabled;

                        break;
                    }

                case (Utilities.NodeType.Variable):
                    {
                        this.toolStripMoveUp.Enabled = CanMoveVariableUp(tNode);
                        this.toolStripMoveDown.Enabled = CanMoveVariableDown(tNode);
                        this.menuStripMoveUp.Enabled = this.toolStripMoveUp.Enabled;
                        this.menuStripMoveDown.Enabled = this.toolStripMoveDown.Enabled;
                        
                        break;
                    }

                // The array case runs each CanMoveArray check a second time for the menu items
                // instead of copying the toolbar state; both calls read the same tree and XML, so
                // they give the same result.
                case (Utilities.NodeType.Array):
                    {
                        this.toolStripMoveUp.Enabled = CanMoveArrayUp(tNode);
                        this.toolStripMoveDown.Enabled = CanMoveArrayDown(tNode);
                        this.menuStripMoveUp.Enabled = CanMoveArrayUp(tNode);
                        this.menuStripMoveDown.Enabled = CanMoveArrayDown(tNode);

                        break;
                    }

                case (Utilities.NodeType.LogicalDrive):
                    {
                        this.toolStripMoveUp.Enabled = CanMoveLogicalDriveUp(tNode);
                        this.toolStripMoveDown.Enabled = CanMoveLogicalDriveDown(tNode);
                        this.menuStripMoveUp.Enabled = this.toolStripMoveUp.Enabled;
                        this.menuStripMoveDown.Enabled = this.toolStripMoveDown.Enabled;

                        break;
                    }

                // Disks and hot spares share one pair of checks, and those checks allow movement
                // only for HotSpare nodes.
                case (Utilities.NodeType.Disk):
                case (Utilities.NodeType.HotSpare):
                    {
                        this.toolStripMoveUp.Enabled = CanMoveDiskUp(tNode);
                        this.toolStripMoveDown.Enabled = CanMoveDiskDown(tNode);
                        this.menuStripMoveUp.Enabled = this.toolStripMoveUp.Enabled;
                        this.menuStripMoveDown.Enabled = this.toolStripMoveDown.Enabled;

                        break;
                    }

                default:
                    break;
            }

        }

        /// <summary>
        /// Turns on all four move commands without checking the node; SetMoveButtons is the method
        /// that enables them per node.
        /// </summary>
        private void EnableMoveButtons()
        {
                toolStripMoveDown.Enabled = true;
                toolStripMoveUp.Enabled = true;
                menuStripMoveDown.Enabled = true;
                menuStripMoveUp.Enabled = true;
        }

        private void DisableMoveButtons()
        {
            toolStripMoveDown.Enabled = false;
            toolStripMoveUp.Enabled = false;
            menuStripMoveDown.Enabled = false;
            menuStripMoveUp.Enabled = false;
        }

        /// <summary>
        /// A controller can move up only if it is not first among its siblings and is not the
        /// all-remaining-controllers node, which keeps its position. Example: an ordinary
        /// controller at Index 2 returns true, and any controller at Index 0 returns false.
        /// </summary>
        private bool CanMoveControllerUp(TreeNode node)
        {
            if (!IsTreeNodeSelected(node))
                return false;

            if (node.Index == 0)
                return false;

            if (Utilities.IsAllRemainingControllersNode(node))
                return false;

            return true;
        }

        /// <summary>
        /// A controller cannot move down into or past the all-remaining-controllers node, so that
        /// node stays after every explicit controller.
        /// </summary>
        private bool CanMoveControllerDown(TreeNode node)
        {
            if (!IsTreeNodeSelected(node))
                return false;

            if (node.NextNode == null)
                return false;

            if (Utilities.IsAllRemainingControllersNode(node.NextNode))
                return false;

            return true;
        }

        /// <summary>
        /// The default variable condition is fixed in place, so it can never move up.
        /// </summary>
        private bool CanMoveVariableUp(TreeNode node)
        {
            if (!IsTreeNodeSelected(node))
                return false;

            if (node.Index == 0)
                return false;

            if (Utilities.IsDefaultVariableNode(node))
                return false;

            return true;
        }

        /// <summary>
        /// The move is refused if this node or the next one is the default condition, which keeps
        /// the default condition after every other condition.
        /// </summary>
        private bool CanMoveVariableDown(TreeNode node)
        {
            if (!IsTreeNodeSelected(node))
                return false;

            if (node.NextNode == null)
                return false;

            if (Utilities.IsDefaultVariableNode(node.NextNode) || Utilities.IsDefaultVariableNode(node))
                return false;

            return true;
        }

        /// <summary>
        /// The JBOD array and an array that holds the all-remaining-disks entry are pinned, so
        /// neither can move up. The second check resolves the array's XML through treeNodeToXml.
        /// </summary>
        private bool CanMoveArrayUp(TreeNode node)
        {
            if (!IsTreeNodeSelected(node))
                return false;

            if (node.Index == 0)
                return false;

            if (Utilities.GetNodeType(node) == Utilities.NodeType.JbodArray)
                return false;

            XmlNode xmlNode = Utilities.GetXmlNodeFromTree(treeNodeToXml, node, Utilities.NodeType.Array);
            if (Utilities.IsAllRemainingDisksInArray(xmlNode))
                return false;

            return true;
        }

        /// <summary>
        /// Moving down swaps with the next sibling, so the sibling is the node that gets checked.
        /// It must be an ordinary Array whose XML does not hold the all-remaining-disks entry.
        /// </summary>
        private bool CanMoveArrayDown(TreeNode node)
        {
            if (!IsTreeNodeSelected(node))
                return false;

            if (node.NextNode == null)
                return false;

            if (Utilities.GetNodeType(node.NextNode) != Utilities.NodeType.Array)
                return false;
            if (Utilities.GetNodeType(node.NextNode) == Utilities.NodeType.JbodArray)
                return false;

            XmlNode xmlNode = Utilities.GetXmlNodeFromTree(treeNodeToXml, node.NextNode, Utilities.NodeType.Array);
            if (Utilities.IsAllRemainingDisksInArray(xmlNode))
                return false;

            return true;
        }

        /// <summary>
        /// Returns true only for a non-default logical drive that is not first.
        /// </summary>
        private bool CanMoveLogicalDriveUp(TreeNode node)
        {
            if (!IsTreeNodeSelected(node))
                return false;

            if (!Utilities.IsDefaultLogicalDriveNode(node) && node.Index > 0)
                return true;

            return false;
        }

        /// <summary>
        /// Both this drive and the next one must be non-default, which keeps the default logical
        /// drive last.
        /// </summary>
        private bool CanMoveLogicalDriveDown(TreeNode node)
        {
            if (!IsTreeNodeSelected(node))
                return false;

            if (!Utilities.IsDefaultLogicalDriveNode(node) && (node.NextNode != null && !Utilities.IsDefaultLogicalDriveNode(node.NextNode)))
                return true;

            return false;
        }

        /// <summary>
        /// Only hot spares can be reordered; a plain Disk node always returns false here.
        /// </summary>
        private bool CanMoveDiskUp(TreeNode node)
        {
            if (!IsTreeNodeSelected(node))
                return false;

            if ((Utilities.GetNodeType(node) == Utilities.NodeType.HotSpare) && node.Index > 0)
                return true;

            return false;
        }

        /// <summary>
        /// A hot spare can move down only when a next node exists and is not the
        /// all-remaining-disks node.
        /// </summary>
        private bool CanMoveDiskDown(TreeNode node)
        {
            if (!IsTreeNodeSelected(node))
                return false;

            if ((Utilities.GetNodeType(node) == Utilities.NodeType.HotSpare) && (node.NextNode != null && !Utilities.IsAllRemainingDisksNode(node.NextNode)))
                return true;

            return false;
        }

        /// <summary>
        /// Turns off every node-related command group and the move commands; it is called when the
        /// tree loses focus, since no node context applies then.
        /// </summary>
        private void DisableAllNodeRelatedMenuButtons()
        {
            DisableAllControllerButtons();
            DisableAllVariablesButtons();
            DisableAllArrayButtons();
            DisableAllLogicalDriveButtons();
            DisableAllDiskButtons();            
            DisableMoveButtons();

        }
        #endregion
        #endregion
        /**********************************************************************
         * HANDLERS BELOW (NO CODE OTHER THAN FUNCTION CALLS FOR THE HANDLERS)
         **********************************************************************/
        #region Handlers

        #region Buttons
        private void buttonOK_Click(object sender, EventArgs e)
        {
            // If validation fails, the status bar shows the error, the dialog stays open and the
            // XML is left unchanged.
            if (!AllControlsAreValid())
            {
                StatusMessage = Resources.ArrayBuilder_Error_ControllerConfigDialogErrors;
                return;
            }

            // The rule name is written into the //RuleName element only on OK; ArgumentNotNull
            // stops the method if the document has no such element.
            XmlNode ruleNode = IntegrationKitUtilities.GetXmlNode(this.XmlContent, "//RuleName");
            Utilities.ArgumentNotNull(ruleNode, "ruleNode");

            ruleNode.InnerText = this.textBoxRuleName.Text;

            //If the window is modal then set DialogResult (it does both this and closes the window), otherwise close the window.
            DialogResult = DialogResult.OK;

            this.Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // When there are unsaved changes, the dialog closes only if the user answers Yes; a No
            // answer leaves it open.
            if (this.TextWasChanged)
            {
                DialogResult r = Utilities.GetUserResponseYesNo(Resources.ArrayBuilder_Notify_CancelWillLoseChanges, Resources.Text_Warning);
                if (r == DialogResult.Yes)
                {
                    DialogResult = DialogResult.Cancel;
                    this.Close();
                }
            }
            else
            {
                //Window was never modified -- no warning needed
                DialogResult = DialogResult.Cancel;
                this.Close();
            }
        }

        #endregion
        #region Textboxes
        /// <summary>
        /// Each edit revalidates the name and sets the dirty flag, so Cancel will then ask before
        /// closing.
        /// </summary>
        private void textBoxRuleName_TextChanged(object sender, EventArgs e)
        {
            this.ValidateRuleName();
            this.TextWasChanged = true;
        }
        #endregion

        #region Checkboxes
        /// <summary>
        /// Checking the box only shows a notice; unchecking it does not clear the status text.
        /// </summary>
        private void checkBoxSaveToPackage_CheckedChanged(object sender, EventArgs e)
        {
            if (this.checkBoxSaveToPackage.Checked)
            {
                this.StatusMessage = Resources.Notify_SaveFileToPackageNotice;
            }
        }

        #endregion

        #region Combobox
        /// <summary>
        /// The selection is mapped only when validation left no error on epFailType and the combo
        /// box is enabled. The displayed text is compared, ignoring case, with localized resource
        /// strings, and TaskErrorType receives a fixed token. Example: text matching
        /// ArrayBuilder_Control_RuleFailOnFirst sets "FailOnFirst". If nothing matches,
        /// TaskErrorType stays as it was, but the dialog is still marked changed.
        /// </summary>
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            ValidateErrorHandlingRule();

            if (this.epFailType.GetError(this.comboBox1) == "" && this.comboBox1.Enabled)
            {
                if (this.comboBox1.SelectedIndex > -1)
                {
                    if (String.Compare(this.comboBox1.GetComboBoxControlValue(), Resources.ArrayBuilder_Control_RuleFailOnNone, StringComparison.CurrentCultureIgnoreCase) == 0)
                    {
                        this.TaskErrorType = "FailOnNone";
                    }
                    else if (String.Compare(this.comboBox1.GetComboBoxControlValue(), Resources.ArrayBuilder_Control_RuleFailOnFirst, StringComparison.CurrentCultureIgnoreCase) == 0)
                    {
                        this.TaskErrorType = "FailOnFirst";
                    }
                    else if (String.Compare(this.comboBox1.GetComboBoxControlValue(), Resources.ArrayBuilder_Control_RuleFailOnAny, StringComparison.CurrentCultureIgnoreCase) == 0)
                    {
                        this.TaskErrorType = "FailOnAny";
                    }
                    this.TextWasChanged = true;
                }
            }
        }

        #endregion
        #region Tree


        /// <summary>
        /// After each selection change, SetTreeView refreshes the commands for the new node and any
        /// old status message is cleared.
        /// </summary>
        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node == null)
                return;

            this.SetTreeView(e.Node);
            this.StatusMessage = "";
        }

        /// <summary>
        /// On a right click, the node under the pointer is selected before the context menu opens,
        /// so menu commands act on it through SelectedNode. A right click on empty space shows no
        /// menu.
        /// </summary>
        private void treeView1_MouseUp(object sender, MouseEventArgs e)
        {
            if (e != null && e.Button == MouseButtons.Right)
            {
                Point point = new Point(e.X, e.Y);
                TreeNode tNode = this.treeView1.GetNodeAt(point);
                if (tNode != null)
                {
                    this.treeView1.SelectedNode = tNode;
                    this.contextMenuStrip1.Show(this.treeView1, point);
                }
            }
        }

        /// <summary>
        /// A press of any mouse button selects the node under the pointer, so the selection is
        /// already in place when MouseUp opens the context menu.
        /// </summary>
        private void treeView1_MouseDown(object sender, MouseEventArgs e)
        {
            if (e != null)
            {
                Point point = new Point(e.X, e.Y);
                TreeNode tNode = this.treeView1.GetNodeAt(point);
                if (tNode != null)
                {
                    this.treeView1.SelectedNode = tNode;
                }
            }
        }

        /// <summary>
        /// AfterSelect does not fire when the clicked node is already selected, so this handler
        /// also calls SetTreeView to refresh the commands on every click.
        /// </summary>
        private void treeView1_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Node == null)
                return;
            
            this.SetTreeView(e.Node);
        }
        #endregion

        #region Editor Events
        /// <summary>
        /// Once focus leaves the tree, there is no current node context, so all node commands are
        /// disabled.
        /// </summary>
        private void treeView1_Leave(object sender, EventArgs e)
        {
            DisableAllNodeRelatedMenuButtons();
        }
        #endregion

        /// <summary>
        /// Most toolbar handlers only forward to a function; array edit and delete pass the
        /// selected node explicitly.
        /// </summary>
        private void toolStripControllersNew_Click(object sender, EventArgs e)
        {
            AddController();
        }

        private void toolStripControllersEdit_Click(object sender, EventArgs e)
        {
            EditController();
        }

        private void toolStripControllersDelete_Click(object sender, EventArgs e)
        {
            DeleteController();
        }

        private void toolStripVariablesNew_Click(object sender, EventArgs e)
        {
            NewVariableCondition();
        }

        private void toolStripVariablesEdit_Click(object sender, EventArgs e)
        {
            EditVariableCondition();
        }

        private void toolStripVariablesDelete_Click(object sender, EventArgs e)
        {
            DeleteVariableCondition();
        }

        private void toolStripArrayNew_Click(object sender, EventArgs e)
        {
            AddArray();
        }

        private void toolStripArrayEdit_Click(object sender, EventArgs e)
        {
            EditArray(this.treeView1.SelectedNode);
        }

        private void toolStripArrayDelete_Click(object sender, EventArgs e)
        {
            DeleteArray(this.treeView1.SelectedNode);
        }

        private void toolStripLogicalDriveNew_Click(object sender, EventArgs e)
        {
            AddLogicalDrive();
        }

        private void toolStripLogicalDriveEdit_Click(object sender, EventArgs e)
        {
            EditLogicalDrive();
        }

        private void toolStripLogicalDriveDelete_Click(object sender, EventArgs e)
        {
            DeleteLogicalDrive();
        }

        /// <summary>
        /// Finds the array that owns the selection, by mapping the selected tree node to its
        /// Array-level XML node, then adds exactly one RAID disk to it.
        /// </summary>
        private void toolStripDiskNewSingle_Click(object sender, EventArgs e)
        {
            if (!IsTreeNodeSelected(this.treeView1.SelectedNode))
                return;

            XmlNode arrayNode = Utilities.GetXmlNodeFromTree(this.treeNodeToXml, this.treeView1.SelectedNode, Utilities.NodeType.Array);
            Utilities.ArgumentNotNull(arrayNode, "toArray");

            AddNewRaidDisk(arrayNode, 1);


        }

        /// <summary>
        /// The number of disks comes from DiskSettingsDialog; if the dialog is closed with anything
        /// but OK, no disks are added.
        /// </summary>
        private void toolStripDiskNewMultiple_Click(object sender, EventArgs e)
        {
            if (!IsTreeNodeSelected(this.treeView1.SelectedNode))
                return;

            XmlNode arrayNode = Utilities.GetXmlNodeFromTree(this.treeNodeToXml, this.treeView1.SelectedNode, Utilities.NodeType.Array);
            Utilities.ArgumentNotNull(arrayNode, "toArray");

            DiskSettingsDialog diskSettingsDialog = new DiskSettingsDialog();
            DialogResult response = diskSettingsDialog.ShowDialog();
            if (response == DialogResult.OK)
            {
                AddNewRaidDisk(arrayNode, diskSettingsDialog.DiskQuantity);
            }
        }

        /// <summary>
        /// The steps run in this order: a capacity check on the variable condition, then, for a
        /// controller with a fixed disk count, taking one JBOD disk away, then adding the global
        /// hot spare. Example: a controller fixed at 8 disks with 2 JBOD disks ends with 1 JBOD
        /// disk and 1 more global hot spare, still 8 in total. With no JBOD disk to take, the
        /// request is refused.
        /// </summary>
        private void toolStripDiskNewGlobalHotSpare_Click(object sender, EventArgs e)
        {
            if (!IsTreeNodeSelected(this.treeView1.SelectedNode))
                return;

            XmlNode variableNode = Utilities.GetXmlNodeFromTree(this.treeNodeToXml, this.treeView1.SelectedNode, Utilities.NodeType.Variable);
            Utilities.ArgumentNotNull(variableNode, "variableNode");

            if (!CanAddNewGlobalHotSpare(variableNode))
            {
                StatusMessage = Resources.ArrayBuilder_Error_CannotAddGHS_MaxDisksReached;
                return;
            }

            XmlNode controllerNode = Utilities.GetXmlNodeFromTree(this.treeNodeToXml, this.treeView1.SelectedNode, Utilities.NodeType.Controller);
            Utilities.ArgumentNotNull(controllerNode, "controllerNode");

            if (Utilities.IsControllerFixedDiskQty(controllerNode))
            {
                if (Utilities.GetJbodDiskQty(variableNode)<1 || !PopJbodDisk(variableNode,1))
                {
                    StatusMessage = Resources.ArrayBuilder_Error_CannotChangeDisksBreakControllerConfig;
                    return;
                }
            }

            if (!PushGlobalHotSpare(variableNode))
            {
                this.StatusMessage = Resources.ArrayBuilder_Error_CannotChangeDisksBreakControllerConfig;
                return;
            }
        }

        /// <summary>
        /// Only one all-remaining-disks entry may exist per variable condition, and it may only go
        /// into the last array of that condition.
        /// </summary>
        private void toolStripDiskNewAllRemaining_Click(object sender, EventArgs e)
        {
            if (!IsTreeNodeSelected(this.treeView1.SelectedNode))
                return;

            XmlNode toArray = Utilities.GetXmlNodeFromTree(this.treeNodeToXml, this.treeView1.SelectedNode, Utilities.NodeType.Array);
            Utilities.ArgumentNotNull(toArray, "toArray");

            XmlNode variableNode = Utilities.GetXmlNodeFromTree(this.treeNodeToXml, this.treeView1.SelectedNode, Utilities.NodeType.Variable);
            Utilities.ArgumentNotNull(variableNode, "variableNode");

            if (Utilities.IsAllRemainingDisksInVariableCondition(variableNode))
            {
                StatusMessage = Resources.ArrayBuilder_Error_CannotAddDisk_AllRemainingExists;
                return;
            }

            if (!Utilities.IsLastArrayInVariable(toArray))
            {
                StatusMessage = Resources.ArrayBuilder_Error_CannotAddAllRemaining_NotLastArray;
                return;
            }

            AddDefaultDisk(toArray, Utilities.NodeType.AllRemainingDisks, 1);

        }

        /// <summary>
        /// Follows the same order as adding a global hot spare: a capacity check on the array,
        /// then, for a fixed-count controller, one JBOD disk taken from the variable condition,
        /// then the array hot spare added.
        /// </summary>
        private void toolStripDiskNewHotSpare_Click(object sender, EventArgs e)
        {
            if (!IsTreeNodeSelected(this.treeView1.SelectedNode))
                return;

            XmlNode toArray = Utilities.GetXmlNodeFromTree(this.treeNodeToXml, this.treeView1.SelectedNode, Utilities.NodeType.Array);
            Utilities.ArgumentNotNull(toArray, "toArray");


            if (!CanAddNewArrayHotSpare(toArray))
            {
                StatusMessage = Resources.ArrayBuilder_Error_CannotAddHotSpare_MaxDisksReached;
                return;
            }

            XmlNode controllerNode = Utilities.GetXmlNodeFromTree(this.treeNodeToXml, this.treeView1.SelectedNode, Utilities.NodeType.Controller);
            Utilities.ArgumentNotNull(controllerNode, "controllerNode");

            if (Utilities.IsControllerFixedDiskQty(controllerNode))
            {
                XmlNode variableNode = Utilities.GetXmlNodeFromTree(this.treeNodeToXml, this.treeView1.SelectedNode, Utilities.NodeType.Variable);
                Utilities.ArgumentNotNull(variableNode, "variableNode");

                if (Utilities.GetJbodDiskQty(variableNode)<1 || !PopJbodDisk(variableNode,1))
                {
                    StatusMessage = Resources.ArrayBuilder_Error_CannotChangeDisksBreakControllerConfig;
                    return;
                }
            }

            if (!PushArrayHotSpareDisk(toArray))
            {
                StatusMessage = Resources.ArrayBuilder_Error_CannotChangeDisksBreakControllerConfig;
                return;
            }           
        }

        /// <summary>
        /// A global hot spare is removed through RemoveHotSpareFromArray together with its
        /// JBOD-level XML node. Every other disk type is turned into a standard Disk within its
        /// current parent.
        /// </summary>
        private void toolStripDiskChangeToStandard_Click(object sender, EventArgs e)
        {
            if (!IsTreeNodeSelected(this.treeView1.SelectedNode))
                return;

            TreeNode tNode = this.treeView1.SelectedNode;
             
            if (Utilities.GetNodeType(tNode) == Utilities.NodeType.GlobalHotSpare)
            {
                XmlNode toArray = Utilities.GetXmlNodeFromTree(this.treeNodeToXml, tNode, Utilities.NodeType.JbodArray);
                Utilities.ArgumentNotNull(toArray, "toArray");
                RemoveHotSpareFromArray(tNode, toArray);
            }
            else
            {
                MoveDisk(tNode, tNode.Parent, Utilities.NodeType.Disk);                
            }
        }

        /// <summary>
        /// Turns the selected disk into a hot spare without moving it to another parent.
        /// </summary>
        private void toolStripDiskChangeToHotSpare_Click(object sender, EventArgs e)
        {
            if (!IsTreeNodeSelected(this.treeView1.SelectedNode))
                return;

            MoveDisk(this.treeView1.SelectedNode, this.treeView1.SelectedNode.Parent, Utilities.NodeType.HotSpare);
        }

        /// <summary>
        /// A standard disk may only leave its array if Utilities.IsArrayValidAfterDeletingDisk
        /// accepts the array without it. For other types that check is skipped. The target is the
        /// GlobalHotSpares tree node, found from the variable condition's XML through
        /// xmlToTreeNode.
        /// </summary>
        private void toolStripDiskChangeToGlobalHotSpare_Click(object sender, EventArgs e)
        {
            if (!IsTreeNodeSelected(this.treeView1.SelectedNode))
                return;

            XmlNode variableNode = Utilities.GetXmlNodeFromTree(this.treeNodeToXml, this.treeView1.SelectedNode, Utilities.NodeType.Variable);
            Utilities.ArgumentNotNull(variableNode, "variableNode");

            Utilities.NodeType nType = Utilities.GetNodeType(this.treeView1.SelectedNode);
            if (nType == Utilities.NodeType.Disk)
            {
                XmlNode diskNode = Utilities.GetXmlNodeFromTree(this.treeNodeToXml, this.treeView1.SelectedNode, Utilities.NodeType.Self);
                Utilities.ArgumentNotNull(diskNode, "diskNode");

                XmlNode arrayNode = Utilities.GetXmlNodeFromTree(this.treeNodeToXml, this.treeView1.SelectedNode, Utilities.NodeType.Array);
                Utilities.ArgumentNotNull(arrayNode, "arrayNode");

                if (!Utilities.IsArrayValidAfterDeletingDisk(arrayNode, diskNode))
                {
                    this.StatusMessage = Resources.ArrayBuilder_Error_CannotChangeDisk_BreaksRAIDConfig;
                    return;
                }       
            }

            if (!CanAddNewGlobalHotSpare(variableNode))
            {
                StatusMessage = Resources.ArrayBuilder_Error_CannotAddGHS_MaxDisksReached;
                return;
            }

            TreeNode toGHS = Utilities.GetSpecificTreeNodeFromXml(variableNode, this.xmlToTreeNode, Utilities.NodeType.GlobalHotSpares);
            Utilities.ArgumentNotNull(toGHS, "ghsNode");

            MoveDisk(this.treeView1.SelectedNode,toGHS, Utilities.NodeType.GlobalHotSpare);
        }

        /// <summary>
        /// An all-remaining-disks entry is only allowed in the last array of the variable
        /// condition; the disk stays under the same parent.
        /// </summary>
        private void toolStripDiskChangeToAllRemaining_Click(object sender, EventArgs e)
        {
            if (!IsTreeNodeSelected(this.treeView1.SelectedNode))
                return;

            XmlNode arrayNode = Utilities.GetXmlNodeFromTree(this.treeNodeToXml, this.treeView1.SelectedNode, Utilities.NodeType.Array);
            Utilities.ArgumentNotNull(arrayNode, "arrayNode");

            if (!Utilities.IsLastArrayInVariable(arrayNode))
            {
                StatusMessage = Resources.ArrayBuilder_Error_CannotAddAllRemaining_NotLastArray;
                return;
            }

            MoveDisk(this.treeView1.SelectedNode, this.treeView1.SelectedNode.Parent, Utilities.NodeType.AllRemainingDisks);
            
        }

        /// <summary>
        /// The dispatch depends on the node type. Standard, all-remaining and JBOD disks are
        /// removed one at a time. Hot spares and global hot spares are removed with a null array
        /// argument. Any other selection only gets a status message.
        /// </summary>
        private void toolStripDiskDelete_Click(object sender, EventArgs e)
        {
            if (Utilities.GetNodeType(this.treeView1.SelectedNode) == Utilities.NodeType.AllRemainingDisks
                || Utilities.GetNodeType(this.treeView1.SelectedNode) == Utilities.NodeType.Disk
                ||  Utilities.GetNodeType(this.treeView1.SelectedNode) == Utilities.NodeType.JbodDisk)
            {
                RemoveDiskFromArray(this.treeView1.SelectedNode, 1);
            }
            else if (Utilities.GetNodeType(this.treeView1.SelectedNode) == Utilities.NodeType.HotSpare
                || Utilities.GetNodeType(this.treeView1.SelectedNode) == Utilities.NodeType.GlobalHotSpare)
            {
                RemoveHotSpareFromArray(this.treeView1.SelectedNode, null);
            }
            else
            {
                StatusMessage = Resources.ArrayBuilder_Error_DiskNodeNotSelected;
            }
        }

        /// <summary>
        /// Moves the selection into its variable condition's JBOD array as a JbodDisk. The target
        /// is found through xmlToTreeNode.
        /// </summary>
        private void toolStripDiskMoveToNonRaid_Click(object sender, EventArgs e)
        {
            if (!IsTreeNodeSelected(this.treeView1.SelectedNode))
                return;

            XmlNode variableNode = Utilities.GetXmlNodeFromTree(this.treeNodeToXml, this.treeView1.SelectedNode, Utilities.NodeType.Variable);
            Utilities.ArgumentNotNull(variableNode, "variableNode");

            TreeNode jbodNode = Utilities.GetSpecificTreeNodeFromXml(variableNode, this.xmlToTreeNode, Utilities.NodeType.JbodArray);
            Utilities.ArgumentNotNull(jbodNode, "jbodNode");

            MoveDisk(this.treeView1.SelectedNode, jbodNode, Utilities.NodeType.JbodDisk);
        }

        /// <summary>
        /// The target array is chosen inside MoveDiskToUserSelectedArray.
        /// </summary>
        private void toolStripDiskMoveToArray_Click(object sender, EventArgs e)
        {

            if (!IsTreeNodeSelected(this.treeView1.SelectedNode))
                return;

            MoveDiskToUserSelectedArray(this.treeView1.SelectedNode);


        }

        /// <summary>
        /// Does the same as the move-to-non-RAID command: the disk becomes a JbodDisk in the
        /// variable condition's JBOD array.
        /// </summary>
        private void toolStripDiskRemoveFromArray_Click(object sender, EventArgs e)
        {
            if (!IsTreeNodeSelected(this.treeView1.SelectedNode))
                return;

            XmlNode variableNode = Utilities.GetXmlNodeFromTree(this.treeNodeToXml, this.treeView1.SelectedNode, Utilities.NodeType.Variable);
            Utilities.ArgumentNotNull(variableNode, "variableNode");

            TreeNode jbodNode = Utilities.GetSpecificTreeNodeFromXml(variableNode, this.xmlToTreeNode, Utilities.NodeType.JbodArray);
            Utilities.ArgumentNotNull(jbodNode, "jbodNode");

            MoveDisk(this.treeView1.SelectedNode, jbodNode, Utilities.NodeType.JbodDisk);            
        }

        /// <summary>
        /// Reordering is done on the XML, not on the tree. The moved node's previous sibling is
        /// found and the node is inserted before it. Example: the children A, B, C with C selected
        /// give prevNode B, and InsertBefore(C, B) gives A, C, B. A first child has no previous
        /// sibling, so CannotMoveUp is shown instead.
        /// </summary>
        private void toolStripMoveUp_Click(object sender, EventArgs e)
        {

            TreeNode selectedNode = this.treeView1.SelectedNode;
            if (selectedNode == null) return;

            XmlNode controllerNode = Utilities.GetXmlNodeFromTree(this.treeNodeToXml, selectedNode, Utilities.NodeType.Controller);
            XmlNode variableNode = Utilities.GetXmlNodeFromTree(this.treeNodeToXml, selectedNode, Utilities.NodeType.Variable);
            XmlNode arrayNode = Utilities.GetXmlNodeFromTree(this.treeNodeToXml, selectedNode, Utilities.NodeType.Array);
            XmlNode myNode = Utilities.GetXmlNodeFromTree(this.treeNodeToXml, selectedNode, Utilities.NodeType.Self);
            XmlNode parentNode = myNode.ParentNode;

            Utilities.ArgumentNotNull(myNode, "myNode");
            Utilities.ArgumentNotNull(parentNode, "parentNode");
            Utilities.ArgumentNotNull(parentNode.ChildNodes, "parentNode.ChildNodes");


            int index = 0;
            XmlNode prevNode = null;
            for (int i = 0; i < parentNode.ChildNodes.Count; i++)
            {
                if (parentNode.ChildNodes[i].Equals(myNode) && parentNode.ChildNodes[i].PreviousSibling != null)
                {
                    index = i;
                    prevNode = parentNode.ChildNodes[index].PreviousSibling;
                    break;
                }
            }

            if (prevNode != null)
                parentNode.InsertBefore(myNode, prevNode);
            else
            {
                StatusMessage = Resources.ArrayBuilder_Error_CannotMoveUp;
                return;
            }

            // After the swap, the values that depend on order are rebuilt: controller numbers for
            // a controller, array names for an array, logical drive numbers within the array for a
            // logical drive. After that, disks are reordered across the whole variable condition.
            if ((Utilities.NodeType)selectedNode.Tag == Utilities.NodeType.Controller)
                parentNode = RenumberControllers(controllerNode.ParentNode);

            if ((Utilities.NodeType)selectedNode.Tag == Utilities.NodeType.Array)
                variableNode = ReorderArrayNamesInVariableCondition(variableNode);

            if ((Utilities.NodeType)selectedNode.Tag == Utilities.NodeType.LogicalDrive)
            {
                XmlNodeList logicalDriveList = IntegrationKitUtilities.GetXmlNodeList(arrayNode, ".//LogicalDrive");
                logicalDriveList = ReorderLogicalDriveNumbers(logicalDriveList);
            }

            if (variableNode != null)
            {
                variableNode = ReorderDisksWithinVariableCondition(variableNode);
                Utilities.ArgumentNotNull(variableNode, "variablenode");
            }

            // The tree is rebuilt from the changed XML, and the selection is restored from the XML
            // node instead of the earlier TreeNode.
            LoadTreeView();                

            if (myNode != null)
                SelectTreeNode(myNode);
        }

        /// <summary>
        /// Mirrors the move-up handler, inserting the node after its next sibling. Example: the
        /// children A, B, C with A selected give nextNode B, and InsertAfter(A, B) gives B, A, C.
        /// The search loop does not break, but only one child equals myNode, so the result is the
        /// same.
        /// </summary>
        private void toolStripMoveDown_Click(object sender, EventArgs e)
        {
            TreeNode selectedNode = this.treeView1.SelectedNode;
            if (selectedNode == null)
            {
                StatusMessage = Resources.ArrayBuilder_Error_TreeNodeNotSelected;
                return;
            }
         
            XmlNode controllerNode = Utilities.GetXmlNodeFromTree(this.treeNodeToXml, selectedNode, Utilities.NodeType.Controller);
            XmlNode variableNode = Utilities.GetXmlNodeFromTree(this.treeNodeToXml, selectedNode, Utilities.NodeType.Variable);
            XmlNode arrayNode = Utilities.GetXmlNodeFromTree(this.treeNodeToXml, selectedNode, Utilities.NodeType.Array);
            XmlNode myNode = Utilities.GetXmlNodeFromTree(this.treeNodeToXml, selectedNode, Utilities.NodeType.Self);
            XmlNode parentNode = myNode.ParentNode;

            int index = Utilities.GetXmlNodeIndex(myNode);
            Utilities.ArgumentNotNull(myNode, "myNode");
            Utilities.ArgumentNotNull(parentNode, "parentNode");
            Utilities.ArgumentNotNull(parentNode.ChildNodes, "parentNode.ChildNodes");
            Utilities.ArgumentNotNull(selectedNode.Tag, "tNode.Tag");

            XmlNode nextNode = null;
            for (int i = 0; i < parentNode.ChildNodes.Count; i++)
            {
                if (parentNode.ChildNodes[i].Equals(myNode) && parentNode.ChildNodes[i].NextSibling != null)
                {
                    nextNode = parentNode.ChildNodes[i].NextSibling;
                }
            }

            if (nextNode != null)
                parentNode.InsertAfter(myNode, nextNode);
            else
            {
                StatusMessage = Resources.ArrayBuilder_Error_CannotMoveDown;
                return;
            }

            // Here the controllers are renumbered under the XML parent of the moved node.
            if ((Utilities.NodeType)selectedNode.Tag == Utilities.NodeType.Controller)
                parentNode = RenumberControllers(parentNode);

            if ((Utilities.NodeType)selectedNode.Tag == Utilities.NodeType.Array)
                variableNode = ReorderArrayNamesInVariableCondition(variableNode);

            if ((Utilities.NodeType)selectedNode.Tag == Utilities.NodeType.LogicalDrive)
            {
                XmlNodeList logicalDriveList = IntegrationKitUtilities.GetXmlNodeList(arrayNode, ".//LogicalDrive");
                logicalDriveList = ReorderLogicalDriveNumbers(logicalDriveList);
            }

            if (variableNode != null)
            {
                variableNode = ReorderDisksWithinVariableCondition(variableNode);
                Utilities.ArgumentNotNull(variableNode, "variablenode");
            }

            LoadTreeView();

            if (myNode != null)
                SelectTreeNode(myNode);

        }

        /// <summary>
        /// Import replaces the whole configuration. The file is read completely into StringContent
        /// and parsed with XmlResolver set to null, so no external DTDs or entities are fetched. An
        /// empty file leaves XmlContent as it was. A loaded file rebuilds the tree and marks the
        /// dialog changed, so Cancel will warn.
        /// </summary>
        private void toolStripImport_Click(object sender, EventArgs e)
        {
            DialogResult r = this.openFileDialog.ShowDialog();
            if (r == DialogResult.OK)
            {
                FileInfo file = new FileInfo(this.openFileDialog.FileName);
                using (StreamReader sr = file.OpenText())
                {
                    this.StringContent = sr.ReadToEnd();
                }

                if (!String.IsNullOrEmpty(this.StringContent))
                {
                    XmlDocument xdoc = new XmlDocument();
                    xdoc.XmlResolver = null;
                    xdoc.LoadXml(this.StringContent);
                    Utilities.ArgumentNotNull(xdoc, "xdoc");
                    this.XmlContent = xdoc;
                    LoadTreeView();
                    this.TextWasChanged = true;
                }
            }

        }

        #endregion

    }
}
