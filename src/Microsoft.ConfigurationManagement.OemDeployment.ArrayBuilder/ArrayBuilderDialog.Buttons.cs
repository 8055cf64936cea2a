/*
 * Sets which toolbar and context-menu commands are available for the node selected in the dialog's
 * tree, and adds disk entries to that tree. Each Set*Buttons method reads the NodeType stored in
 * the selected node's Tag and enables or shows only the commands that type allows. The variable,
 * array, logical-drive and disk handlers clear their whole group first and then switch items back
 * on. The controller handler switches its group fully on or fully off. The variable and disk
 * handlers also read XML through treeNodeToXml, which LoadDiskInTreeView fills in step with
 * xmlToTreeNode whenever it adds a disk node.
 */
using Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties;
using Microsoft.ConfigurationManagement.IntegrationDevelopmentKit;
using System;
using System.Xml;
using System.Windows.Forms;

namespace Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder
{
	public partial class ArrayBuilderDialog : Form
	{
		#region LoadDiskInTreeView
		/// <summary>
		/// Builds one tree node for a disk XML element and adds it under physicalDisksTNode. Its
		/// NodeType is chosen from the XML element and from the Tag of the array tree node found
		/// from physicalDisksTNode. That array node and its Tag are checked for null before they
		/// are read.
		/// </summary>
		private void LoadDiskInTreeView(XmlNode diskNode, TreeNode physicalDisksTNode)
		{
			Utilities.NodeType newTNodeType = Utilities.NodeType.None;
			string nodeTitle = Utilities.SetDiskNodeTitle(diskNode);
			Utilities.ArgumentNotNullOrEmpty(nodeTitle, "nodeTitle");
			TreeNode arrayTNode = Utilities.GetSpecificTreeNode(physicalDisksTNode, Utilities.NodeType.Array);
			Utilities.ArgumentNotNull(arrayTNode, "arrayTNode");
			Utilities.ArgumentNotNull(arrayTNode.Tag, "arrayTNode.Tag");
			int imageIndex = 0;

			// The hot-spare test runs first, so a hot spare keeps the HotSpare type and image 2
			// even when its array is a JBOD array.
			if (Utilities.NodeType.HotSpare == Utilities.GetNodeType(diskNode))
			{
				newTNodeType = Utilities.NodeType.HotSpare;
				imageIndex = 2;
			}
			else
			{
				// Inside a JBOD array every non-hot-spare disk becomes JbodDisk, including one the
				// XML marks as all-remaining. SetDiskButtons tells those apart later with
				// IsAllRemainingDisksNode.
				if (Utilities.NodeType.JbodArray == (Utilities.NodeType)arrayTNode.Tag)
				{
					newTNodeType = Utilities.NodeType.JbodDisk;
				}
				else if (Utilities.NodeType.AllRemainingDisks == Utilities.GetNodeType(diskNode))
				{
					newTNodeType = Utilities.NodeType.AllRemainingDisks;
				}
				else
				{
					newTNodeType = Utilities.NodeType.Disk;
				}
				// Every non-hot-spare kind uses image 1, so the starting value 0 is never used for
				// a disk node.
				imageIndex = 1;
			}
			// The same index is passed for the normal and the selected image, so the icon stays
			// the same when the node is selected.
			TreeNode newTNode = new TreeNode(nodeTitle, imageIndex, imageIndex);
			newTNode.Tag = newTNodeType;
			physicalDisksTNode.Nodes.Add(newTNode);
			// Both maps get the pair together. GetXmlNodeFromTree lookups in the button handlers
			// read treeNodeToXml, so a disk node added without this entry could not be resolved
			// back to its XML.
			xmlToTreeNode.Add(diskNode, newTNode);
			treeNodeToXml.Add(newTNode, diskNode);
		} 
		#endregion




		#region Set Menu Items
		/// <summary>
		/// Controller commands are all on when a Controller node is selected and all off for any
		/// other node. A null node leaves the commands as they were.
		/// </summary>
		private void SetControllerButtons(TreeNode node)
		{
			if (null == node)
			{
				return;
			}
			// The unboxing cast requires every tree node's Tag to hold a NodeType value. A null
			// Tag or one of another type makes the cast throw, and the other Set*Buttons methods
			// depend on the same rule.
			if ((Utilities.NodeType)node.Tag == Utilities.NodeType.Controller)
			{
				EnableAllControllerButtons();
			}
			else
			{
				DisableAllControllerButtons();
			}
		}

		/// <summary>
		/// Turns on all controller commands. The menu items are made visible and enabled, and the
		/// toolbar items are only enabled.
		/// </summary>
		private void EnableAllControllerButtons()
		{
			toolStripControllers.Enabled = true;
			toolStripControllersNew.Enabled = true;
			toolStripControllersEdit.Enabled = true;
			toolStripControllersDelete.Enabled = true;

			menuStripControllerNew.Visible = true;
			menuStripControllerEdit.Visible = true;
			menuStripControllerDelete.Visible = true;

			menuStripControllerNew.Enabled = true;
			menuStripControllerEdit.Enabled = true;
			menuStripControllerDelete.Enabled = true;
			menuStripControllerSeparator.Visible = true;
		}

		/// <summary>
		/// Hides the menu items instead of disabling them and leaves their Enabled value unchanged.
		/// EnableAllControllerButtons sets Enabled back explicitly for that reason.
		/// </summary>
		private void DisableAllControllerButtons()
		{
			toolStripControllers.Enabled = false;
			toolStripControllersNew.Enabled = false;
			toolStripControllersEdit.Enabled = false;
			toolStripControllersDelete.Enabled = false;

			menuStripControllerNew.Visible = false;
			menuStripControllerEdit.Visible = false;
			menuStripControllerDelete.Visible = false;

			menuStripControllerSeparator.Visible = false;
		}




		/// <summary>
		/// Starts from a fully cleared variable group. Selecting a controller offers only New, and
		/// selecting a variable offers New, Edit and Delete. A null node leaves the group
		/// unchanged.
		/// </summary>
		private void SetVariableButtons(TreeNode node)
		{
			if (null == node)
			{
				return;
			}
			DisableAllVariablesButtons();

			if ((Utilities.NodeType)node.Tag == Utilities.NodeType.Controller)
			{
				toolStripVariables.Enabled = true;
				toolStripVariablesNew.Enabled = true;

				menuStripVariableNew.Visible = true;

				menuStripVariableNew.Enabled = true;
				menuStripVariableSeparator.Visible = true;
			}
			else if ((Utilities.NodeType)node.Tag == Utilities.NodeType.Variable)
			{
				EnableAllVariablesButtons();
				// For a variable whose VariableName attribute is missing or empty, Edit and Delete
				// stay visible but disabled, so only New can be used. For example, a variable with
				// VariableName="" shows all three menu items with only New clickable.
				XmlNode variableNode = Utilities.GetXmlNodeFromTree(treeNodeToXml, node, Utilities.NodeType.Variable);
				string variableName = IntegrationKitUtilities.GetXmlAttribute(variableNode, "VariableName");
				if (string.IsNullOrEmpty(variableName))
				{
					toolStripVariableDelete.Enabled = false;
					toolStripVariablesEdit.Enabled = false;
					menuStripVariableDelete.Enabled = false;
					menuStripVariableEdit.Enabled = false;
				}
			}


		}

		/// <summary>
		/// Like the controller reset, this hides the variable menu items without changing their
		/// Enabled flags. The enable paths therefore set Enabled themselves.
		/// </summary>
		private void DisableAllVariablesButtons()
		{
			toolStripVariables.Enabled = false;
			toolStripVariablesNew.Enabled = false;
			toolStripVariablesEdit.Enabled = false;
			toolStripVariableDelete.Enabled = false;

			menuStripVariableDelete.Visible = false;
			menuStripVariableEdit.Visible = false;
			menuStripVariableNew.Visible = false;
			menuStripVariableSeparator.Visible = false;
		}

		private void EnableAllVariablesButtons()
		{
			toolStripVariables.Enabled = true;
			toolStripVariablesNew.Enabled = true;
			toolStripVariablesEdit.Enabled = true;
			toolStripVariableDelete.Enabled = true;

			menuStripVariableDelete.Visible = true;
			menuStripVariableEdit.Visible = true;
			menuStripVariableNew.Visible = true;

			menuStripVariableDelete.Enabled = true;
			menuStripVariableEdit.Enabled = true;
			menuStripVariableNew.Enabled = true;
			menuStripVariableSeparator.Visible = true;
		}



		/// <summary>
		/// Starts from a cleared array group. Selecting a Variable or a JbodArray offers only New
		/// array. Selecting an Array offers New, Edit and Delete. Any other type leaves the group
		/// cleared.
		/// </summary>
		private void SetArrayButtons(TreeNode node)
		{
			if (null == node)
			{
				return;
			}
			DisableAllArrayButtons();


			if ((Utilities.NodeType)node.Tag == Utilities.NodeType.Variable)
			{
				toolStripArrays.Enabled = true;
				toolStripArraysNew.Enabled = true;

				menuStripArrayNew.Visible = true;

				menuStripArrayNew.Enabled = true;
				menuStripArraySeparator.Visible = true;
			}
			else if ((Utilities.NodeType)node.Tag == Utilities.NodeType.Array)
			{
				EnableAllArrayButtons();
			}
			else if ((Utilities.NodeType)node.Tag == Utilities.NodeType.JbodArray)
			{
				// A JBOD array gets the same limited set as a variable, New only, with no Edit or
				// Delete.
				toolStripArrays.Enabled = true;
				toolStripArraysNew.Enabled = true;
				menuStripArrayNew.Visible = true;
				menuStripArrayNew.Enabled = true;
				menuStripArraySeparator.Visible = true;
			}
		}

		/// <summary>
		/// Turns on all array commands, making the menu items visible and enabled.
		/// </summary>
		private void EnableAllArrayButtons()
		{
			toolStripArrays.Enabled = true;
			toolStripArraysNew.Enabled = true;
			toolStripArraysEdit.Enabled = true;
			toolStripArraysDelete.Enabled = true;

			menuStripArrayNew.Visible = true;
			menuStripArrayEdit.Visible = true;
			menuStripArrayDelete.Visible = true;

			menuStripArrayNew.Enabled = true;
			menuStripArrayEdit.Enabled = true;
			menuStripArrayDelete.Enabled = true;
			menuStripArraySeparator.Visible = true;
		}

		private void DisableAllArrayButtons()
		{
			toolStripArrays.Enabled = false;
			toolStripArraysNew.Enabled = false;
			toolStripArraysEdit.Enabled = false;
			toolStripArraysDelete.Enabled = false;

			menuStripArrayNew.Visible = false;
			menuStripArrayEdit.Visible = false;
			menuStripArrayDelete.Visible = false;
			
			menuStripArraySeparator.Visible = false;
		}


		/// <summary>
		/// Array, JbodArray and LogicalDrives nodes allow only New logical drive. A LogicalDrive
		/// node allows New, Edit and Delete. Every other type leaves the group cleared.
		/// </summary>
		private void SetLogicalDriveButtons(TreeNode node)
		{
			if (null == node)
			{
				return;
			}
			DisableAllLogicalDriveButtons();

			if ((Utilities.NodeType)node.Tag == Utilities.NodeType.Array)
			{
				toolStripLogicalDrives.Enabled = true;
				toolStripLogicalDrivesNew.Enabled = true;
				menuStripLogicalDriveNew.Visible = true;
				menuStripLogicalDriveNew.Enabled = true;
				menuStripLogicalDriveSeparator.Visible = true;
			}
			else if ((Utilities.NodeType)node.Tag == Utilities.NodeType.JbodArray)
			{
				toolStripLogicalDrives.Enabled = true;
				toolStripLogicalDrivesNew.Enabled = true;
				menuStripLogicalDriveNew.Visible = true;
				menuStripLogicalDriveNew.Enabled = true;
				menuStripLogicalDriveSeparator.Visible = true;
			}
			else if ((Utilities.NodeType)node.Tag == Utilities.NodeType.LogicalDrives)
			{
				toolStripLogicalDrives.Enabled = true;
				toolStripLogicalDrivesNew.Enabled = true;
				menuStripLogicalDriveNew.Visible = true;
				menuStripLogicalDriveNew.Enabled = true;
				menuStripLogicalDriveSeparator.Visible = true;
			}
			else if ((Utilities.NodeType)node.Tag == Utilities.NodeType.LogicalDrive)
			{
				EnableAllLogicalDriveButtons();
			}
		}

		/// <summary>
		/// Turns on all logical-drive commands, making the menu items visible and enabled.
		/// </summary>
		private void EnableAllLogicalDriveButtons()
		{
			toolStripLogicalDrives.Enabled = true;
			toolStripLogicalDrivesNew.Enabled = true;
			toolStripLogicalDrivesEdit.Enabled = true;
			toolStripLogicalDrivesDelete.Enabled = true;

			menuStripLogicalDriveEdit.Visible = true;
			menuStripLogicalDriveDelete.Visible = true;
			menuStripLogicalDriveNew.Visible = true;

			menuStripLogicalDriveEdit.Enabled = true;
			menuStripLogicalDriveDelete.Enabled = true;
			menuStripLogicalDriveNew.Enabled = true;
			menuStripLogicalDriveSeparator.Visible = true;
		}

		private void DisableAllLogicalDriveButtons()
		{
			toolStripLogicalDrives.Enabled = false;
			toolStripLogicalDrivesNew.Enabled = false;
			toolStripLogicalDrivesEdit.Enabled = false;
			toolStripLogicalDrivesDelete.Enabled = false;

			menuStripLogicalDriveEdit.Visible = false;
			menuStripLogicalDriveDelete.Visible = false;
			menuStripLogicalDriveNew.Visible = false;

			menuStripLogicalDriveSeparator.Visible = false;
		}


		/// <summary>
		/// Sets up the disk command group in two stages. The first stage is a branch per node type
		/// that enables a starting set. The second is a series of rules, based on the variable and
		/// controller XML, that can only turn items off, with one exception noted below.
		/// FixDiskSeparatorBar runs last because it reads the visibility left by both stages.
		/// </summary>
		private void SetDiskButtons(TreeNode node)
		{
			// The reset runs before the null check, unlike the other Set*Buttons methods, so a
			// null node clears every disk command.
			DisableAllDiskButtons();

			if (null == node)
			{
				return;
			}

			// These node types have no disk commands, so the group stays cleared. The XML lookups
			// below are also skipped for them.
			if ((Utilities.NodeType)node.Tag == Utilities.NodeType.None ||
				(Utilities.NodeType)node.Tag == Utilities.NodeType.Controller ||
				(Utilities.NodeType)node.Tag == Utilities.NodeType.Variable ||
				(Utilities.NodeType)node.Tag == Utilities.NodeType.LogicalDrives ||
				(Utilities.NodeType)node.Tag == Utilities.NodeType.LogicalDrive)
			{
				return;
			}

			// The variable and controller XML are looked up for every remaining type. The later
			// rules (all-remaining, fixed quantity, global hot spares, minimum quantity) depend on
			// these two nodes.
			XmlNode variableNode = Utilities.GetXmlNodeFromTree(treeNodeToXml, node, Utilities.NodeType.Variable);
			Utilities.ArgumentNotNull(variableNode, "variableNode");
			XmlNode controllerNode = Utilities.GetXmlNodeFromTree(treeNodeToXml, node, Utilities.NodeType.Controller);
			Utilities.ArgumentNotNull(controllerNode, "controllerNode");

			if ((Utilities.NodeType)node.Tag == Utilities.NodeType.JbodArray)
			{
				// A JBOD array can take new disks but never a per-array hot spare.
				EnableNewDiskButtons();
				toolStripDisksNewHotSpare.Enabled = false;
				menuStripDiskNewHotSpare.Enabled  = false;
			} 
			else if ((Utilities.NodeType)node.Tag == Utilities.NodeType.Array)
			{
				EnableNewDiskButtons();
				// NodeType.Self resolves the selected array's own XML, while the deeper branches
				// ask for the Array ancestor.
				XmlNode arrayNode = Utilities.GetXmlNodeFromTree(treeNodeToXml, node, Utilities.NodeType.Self);
				Utilities.ArgumentNotNull(arrayNode, "arrayNode");
				if (!CanAddNewArrayHotSpare(arrayNode))
				{
					toolStripDisksNewHotSpare.Enabled = false;
					menuStripDiskNewHotSpare.Enabled = false;
				}
			}
			else if ((Utilities.NodeType)node.Tag == Utilities.NodeType.PhysicalDisks)
			{
				EnableNewDiskButtons();
				// A PhysicalDisks node is checked against its parent, the JbodArray or Array it
				// belongs to. This is the array → physical disks → disk layout that
				// LoadDiskInTreeView builds.
				if ((Utilities.NodeType)node.Parent.Tag == Utilities.NodeType.JbodArray)
				{
					toolStripDisksNewHotSpare.Enabled = false;
					menuStripDiskNewHotSpare.Enabled = false;
				}
				if ((Utilities.NodeType)node.Parent.Tag == Utilities.NodeType.Array)
				{
					XmlNode arrayNode = Utilities.GetXmlNodeFromTree(treeNodeToXml, node, Utilities.NodeType.Array);
					Utilities.ArgumentNotNull(arrayNode, "arrayNode");
					if (!CanAddNewArrayHotSpare(arrayNode))
					{
						toolStripDisksNewHotSpare.Enabled = false;
						menuStripDiskNewHotSpare.Enabled = false;
					}
				}
			}
			else if ((Utilities.NodeType)node.Tag == Utilities.NodeType.AllRemainingDisks)
			{
				// An all-remaining disk can be moved, changed or deleted, but it cannot be made
				// all-remaining again.
				EnableAllDiskButtons();

				// The Move label is set on every Disk and AllRemainingDisks selection because the
				// JbodDisk branch changes it to a different resource text. Each branch must
				// therefore restore its own wording.
				toolStripDisksMoveToArray.Text = Resources.Menu_Disk_MoveToAnotherArray;
				menuStripDiskMoveToArray.Text = "   " + Resources.Menu_Disk_MoveToAnotherArray;

				toolStripDisksNewAllRemaining.Enabled = false;
				toolStripDisksChangeToAllRemaining.Enabled = false;
				menuStripDiskChangeToAllRemaining.Enabled = false;
				menuStripDiskNewAllRemaining.Enabled = false;

				// node.Parent.Parent is the owning array (disk → physical disks → array). The
				// per-array hot-spare limit is checked only when that grandparent is a regular
				// Array.
				if ((Utilities.NodeType)node.Parent.Parent.Tag == Utilities.NodeType.Array)
				{
					XmlNode arrayNode = Utilities.GetXmlNodeFromTree(treeNodeToXml, node, Utilities.NodeType.Array);
					Utilities.ArgumentNotNull(arrayNode, "arrayNode");
					if (!CanAddNewArrayHotSpare(arrayNode))
					{
						toolStripDisksNewHotSpare.Enabled = false;
						toolStripDisksChangeToHotSpare.Enabled = false;
						menuStripDiskNewHotSpare.Enabled = false;
						menuStripDiskChangeToHotSpare.Enabled = false;
					}
				}
			}
			else if ((Utilities.NodeType)node.Tag == Utilities.NodeType.Disk)
			{
				EnableAllDiskButtons();

				// The context-menu copy of the label gets three leading spaces, while the toolbar
				// copy does not.
				toolStripDisksMoveToArray.Text = Resources.Menu_Disk_MoveToAnotherArray;
				menuStripDiskMoveToArray.Text = "   " + Resources.Menu_Disk_MoveToAnotherArray;

				// A standard disk cannot be changed to standard.
				toolStripDisksChangeToStandard.Enabled = false;
				menuStripDiskChangeToStandard.Enabled = false;

				if ((Utilities.NodeType)node.Parent.Parent.Tag == Utilities.NodeType.Array)
				{
					XmlNode arrayNode = Utilities.GetXmlNodeFromTree(treeNodeToXml, node, Utilities.NodeType.Array);
					Utilities.ArgumentNotNull(arrayNode, "arrayNode");
					if (!CanAddNewArrayHotSpare(arrayNode))
					{
						toolStripDisksNewHotSpare.Enabled = false;
						toolStripDisksChangeToHotSpare.Enabled = false;
						menuStripDiskNewHotSpare.Enabled = false;
						menuStripDiskChangeToHotSpare.Enabled = false;
					}
				}
			}
			else if ((Utilities.NodeType)node.Tag == Utilities.NodeType.HotSpare)
			{
				// Change to hot spare is always off for a hot spare. If the array cannot take
				// another hot spare, New hot spare is turned off as well.
				EnableAllDiskButtons();

				toolStripDisksChangeToHotSpare.Enabled = false;
				menuStripDiskChangeToHotSpare.Enabled = false;

				XmlNode arrayNode = Utilities.GetXmlNodeFromTree(treeNodeToXml, node, Utilities.NodeType.Array);
				Utilities.ArgumentNotNull(arrayNode, "arrayNode");
				if (!CanAddNewArrayHotSpare(arrayNode))
				{
					toolStripDisksNewHotSpare.Enabled = false;
					toolStripDisksChangeToHotSpare.Enabled = false;
					menuStripDiskNewHotSpare.Enabled = false;
					menuStripDiskChangeToHotSpare.Enabled = false;
				}
			}
			else if ((Utilities.NodeType)node.Tag == Utilities.NodeType.JbodDisk)
			{
				// JBOD disks never get per-array hot-spare options or Remove from array. The Move
				// label switches to the plain move-to-array wording.
				EnableAllDiskButtons();

				toolStripDisksNewHotSpare.Enabled = false;
				toolStripDisksChangeToHotSpare.Enabled = false;
				menuStripDiskNewHotSpare.Enabled = false;
				menuStripDiskChangeToHotSpare.Enabled = false;
				toolStripDisksRemoveFromArray.Enabled = false;
				toolStripDisksMoveToArray.Text = Resources.Menu_Disk_MoveToArray;
				menuStripDiskRemoveFromArray.Enabled = false;
				menuStripDiskMoveToArray.Text = "   " + Resources.Menu_Disk_MoveToArray;
				// Inside a JBOD array the all-remaining disk shares the JbodDisk type, so this
				// check picks which change option applies. The all-remaining disk loses the
				// all-remaining options, and any other JBOD disk loses Change to standard.
				if (Utilities.IsAllRemainingDisksNode(node))
				{
					toolStripDisksNewAllRemaining.Enabled = false;
					toolStripDisksChangeToAllRemaining.Enabled = false;
					menuStripDiskChangeToAllRemaining.Enabled = false;
					menuStripDiskNewAllRemaining.Enabled = false;
				}
				else
				{
					toolStripDisksChangeToStandard.Enabled = false;
					menuStripDiskChangeToStandard.Enabled = false;
				}
			}
			else if ((Utilities.NodeType)node.Tag == Utilities.NodeType.GlobalHotSpares)
			{
				// The container node shows only New and New global hot spare, and only when
				// CanAddNewGlobalHotSpare allows another one. Otherwise the whole disk group stays
				// cleared.
				if (CanAddNewGlobalHotSpare(variableNode))
				{
					toolStripDisks.Enabled = true;
					toolStripDisksNew.Enabled = true;
					toolStripDisksNewGlobalHotSpare.Enabled = true;

					menuStripDiskNew.Visible = true;
					menuStripDiskNew.Enabled = true;
					menuStripDiskNewGlobalHotSpare.Visible = true;
					menuStripDiskNewGlobalHotSpare.Enabled = true;
				}
			}
			else if ((Utilities.NodeType)node.Tag == Utilities.NodeType.GlobalHotSpare)
			{
				// A global hot spare can always be deleted. New is offered only when another
				// global hot spare is allowed.
				toolStripDisks.Enabled = true;
				toolStripDisksDelete.Enabled = true;
				menuStripDiskDelete.Visible = true;
				menuStripDiskDelete.Enabled = true;
				if (CanAddNewGlobalHotSpare(variableNode))
				{
					toolStripDisksNew.Enabled = true;
					toolStripDisksNewGlobalHotSpare.Enabled = true;

					menuStripDiskNew.Visible = true;
					menuStripDiskNew.Enabled = true;
					menuStripDiskNewGlobalHotSpare.Visible = true;
					menuStripDiskNewGlobalHotSpare.Enabled = true;
				}
			}
			else
			{
				// Any type not handled above leaves the group cleared. It also skips the rules
				// below and the separator fix, so the separator stays hidden.
				return;
			}

			// This is a variable-wide rule: once any all-remaining condition exists in the
			// variable, no node may create or change to another one.
			if (Utilities.IsAllRemainingDisksInVariableCondition(variableNode))
			{
				toolStripDisksNewAllRemaining.Enabled = false;
				toolStripDisksChangeToAllRemaining.Enabled = false;
				menuStripDiskChangeToAllRemaining.Enabled = false;
				menuStripDiskNewAllRemaining.Enabled = false;
			}

			// A controller with a fixed disk quantity never allows all-remaining disks.
			if (Utilities.IsControllerFixedDiskQty(controllerNode))
			{
				toolStripDisksNewAllRemaining.Enabled = false;
				menuStripDiskNewAllRemaining.Enabled = false;
				toolStripDisksChangeToAllRemaining.Enabled = false;
				menuStripDiskChangeToAllRemaining.Enabled = false;

				if (null != node.Parent && null != node.Parent.Parent)
				{
					// The JBOD test covers the array itself, its PhysicalDisks child and a disk
					// under it. In that case only New global hot spare stays on, and Delete is
					// turned off.
					if ((Utilities.NodeType)node.Tag == Utilities.NodeType.JbodArray ||
						(Utilities.NodeType)node.Parent.Tag == Utilities.NodeType.JbodArray ||
						(Utilities.NodeType)node.Parent.Parent.Tag == Utilities.NodeType.JbodArray)
					{
						toolStripDisksNewSingle.Enabled = false;
						toolStripDisksNewMultiple.Enabled = false;
						toolStripDisksNewHotSpare.Enabled = false;
						// This is the only step in the rules stage that turns an item on. The
						// CanAddNewGlobalHotSpare check below runs after it and can still turn it
						// off again, so the two must stay in this order.
						toolStripDisksNewGlobalHotSpare.Enabled = true;
						toolStripDisksNewAllRemaining.Enabled = false;

						menuStripDiskNewSingle.Enabled = false;
						menuStripDiskNewMultiple.Enabled = false;
						menuStripDiskNewAllRemaining.Enabled = false;
						menuStripDiskNewHotSpare.Enabled = false;
						menuStripDiskNewGlobalHotSpare.Enabled = true;
						toolStripDisksDelete.Enabled = false;
						menuStripDiskDelete.Enabled = false;
					}
				}

			}
			
			if (!CanAddNewGlobalHotSpare(variableNode))
			{
				toolStripDisksNewGlobalHotSpare.Enabled = false;
				toolStripDisksChangeToGlobalHotSpare.Enabled = false;
				menuStripDiskNewGlobalHotSpare.Enabled = false;
				menuStripDiskChangeToGlobalHotSpare.Enabled = false;
			}


			// Delete is blocked in a JBOD array when the variable's disk count equals the
			// controller's minimum. For example, with a minimum of 2, a count of 2 disables
			// Delete, while a count of 3 leaves it as the branches set it. The Parent checks
			// protect the grandparent access for shallow nodes such as a JbodArray.
			if (Utilities.GetVariableDiskQty(variableNode) == Utilities.GetControllerMinimumDiskQty(controllerNode) &&
				null != node.Parent && null != node.Parent.Parent)
			{
				if ((Utilities.NodeType)node.Tag == Utilities.NodeType.JbodArray ||
					(Utilities.NodeType)node.Parent.Tag == Utilities.NodeType.JbodArray ||
					(Utilities.NodeType)node.Parent.Parent.Tag == Utilities.NodeType.JbodArray)
				{

					toolStripDisksDelete.Enabled = false;
					menuStripDiskDelete.Enabled = false;
				}
			}


			// This runs last because it depends on the final visibility of New, Change and Delete.
			FixDiskSeparatorBar();
		}

		/// <summary>
		/// Shows and enables every disk command, including the Change submenu's title and
		/// separators. It does not touch the Move label text, which the caller sets.
		/// </summary>
		private void EnableAllDiskButtons()
		{
			toolStripDisks.Enabled = true;
			toolStripDisksNew.Enabled = true;
			toolStripDisksNewSingle.Enabled = true;
			toolStripDisksNewMultiple.Enabled = true;
			toolStripDisksNewHotSpare.Enabled = true;
			toolStripDisksNewGlobalHotSpare.Enabled = true;
			toolStripDisksNewAllRemaining.Enabled = true;
			toolStripDisksChange.Enabled = true;
			toolStripDisksChangeToAllRemaining.Enabled = true;
			toolStripDisksChangeToHotSpare.Enabled = true;
			toolStripDisksChangeToGlobalHotSpare.Enabled = true;
			toolStripDisksChangeToStandard.Enabled = true;
			toolStripDisksDelete.Enabled = true;
			toolStripDisksMoveToArray.Enabled = true;
			toolStripDisksRemoveFromArray.Enabled = true;

			menuStripDiskNew.Visible = true;
			menuStripDiskNew.Enabled = true;
			menuStripDiskNewSingle.Enabled = true;
			menuStripDiskNewMultiple.Enabled = true;
			menuStripDiskNewAllRemaining.Enabled = true;
			menuStripDiskNewHotSpare.Enabled = true;
			menuStripDiskNewGlobalHotSpare.Enabled = true;
			menuStripDiskNewSingle.Visible = true;
			menuStripDiskNewMultiple.Visible = true;
			menuStripDiskNewAllRemaining.Visible = true;
			menuStripDiskNewHotSpare.Visible = true;
			menuStripDiskNewGlobalHotSpare.Visible = true;

			menuStripDiskChange.Visible = true;
			menuStripDiskChange.Enabled = true;
			menuStripDiskChangeToAllRemaining.Enabled = true;
			menuStripDiskChangeToHotSpare.Enabled = true;
			menuStripDiskChangeToGlobalHotSpare.Enabled = true;
			menuStripDiskChangeToStandard.Enabled = true;
			menuStripDiskChangeToAllRemaining.Visible = true;
			menuStripDiskChangeToGlobalHotSpare.Visible = true;
			menuStripDiskChangeToHotSpare.Visible = true;
			menuStripDiskChangeToStandard.Visible = true;
			menuStripDiskChangeFooterSeparator.Visible = true;
			menuStripDiskChangeHeaderSeparator.Visible = true;
			menuStripDiskChangeTitle.Visible = true;

			menuStripDiskDelete.Visible = true;
			menuStripDiskDelete.Enabled = true;
			menuStripDiskMoveToArray.Visible = true;
			menuStripDiskRemoveFromArray.Visible = true;
			menuStripDiskMoveToArray.Enabled = true;
			menuStripDiskRemoveFromArray.Enabled = true;
			menuStripDiskSeparator.Visible = true;
		}

		/// <summary>
		/// Hides and disables the disk commands. The Change submenu's title and its header and
		/// footer separators are left as they were. The hidden parents menuStripDiskChange and
		/// menuStripDiskDelete keep their Enabled value.
		/// </summary>
		private void DisableAllDiskButtons()
		{
			toolStripDisks.Enabled = false;
			toolStripDisksNew.Enabled = false;
			toolStripDisksNewAllRemaining.Enabled = false;
			toolStripDisksNewGlobalHotSpare.Enabled = false;
			toolStripDisksNewHotSpare.Enabled = false;
			toolStripDisksNewMultiple.Enabled = false;
			toolStripDisksNewSingle.Enabled = false;
			toolStripDisksChange.Enabled = false;
			toolStripDisksChangeToAllRemaining.Enabled = false;
			toolStripDisksChangeToGlobalHotSpare.Enabled = false;
			toolStripDisksChangeToHotSpare.Enabled = false;
			toolStripDisksChangeToStandard.Enabled = false;
			toolStripDisksDelete.Enabled = false;
			toolStripDisksMoveToArray.Enabled = false;
			toolStripDisksRemoveFromArray.Enabled = false;

			menuStripDiskNew.Visible = false;
			menuStripDiskNewSingle.Visible = false;
			menuStripDiskNewAllRemaining.Visible = false;
			menuStripDiskNewGlobalHotSpare.Visible = false;
			menuStripDiskNewHotSpare.Visible = false;
			menuStripDiskNewMultiple.Visible = false;
			menuStripDiskNewSingle.Enabled = false;
			menuStripDiskNewAllRemaining.Enabled = false;
			menuStripDiskNewGlobalHotSpare.Enabled = false;
			menuStripDiskNewHotSpare.Enabled = false;
			menuStripDiskNewMultiple.Enabled = false;

			menuStripDiskChange.Visible = false;
			menuStripDiskChangeToAllRemaining.Enabled = false;
			menuStripDiskChangeToGlobalHotSpare.Enabled = false;
			menuStripDiskChangeToHotSpare.Enabled = false;
			menuStripDiskChangeToStandard.Enabled = false;
			menuStripDiskChangeToAllRemaining.Visible = false;
			menuStripDiskChangeToGlobalHotSpare.Visible = false;
			menuStripDiskChangeToHotSpare.Visible = false;
			menuStripDiskChangeToStandard.Visible = false;

			menuStripDiskDelete.Visible = false;
			menuStripDiskMoveToArray.Visible = false;
			menuStripDiskRemoveFromArray.Visible = false;
			menuStripDiskSeparator.Visible = false;
		}

		/// <summary>
		/// Enables only the New group and the separator. Change, Delete, Move and Remove stay as
		/// DisableAllDiskButtons left them, which is why SetDiskButtons resets before calling this.
		/// </summary>
		private void EnableNewDiskButtons()
		{
			toolStripDisks.Enabled = true;
			toolStripDisksNew.Enabled = true;
			toolStripDisksNewSingle.Enabled = true;
			toolStripDisksNewMultiple.Enabled = true;
			toolStripDisksNewHotSpare.Enabled = true;
			toolStripDisksNewGlobalHotSpare.Enabled = true;
			toolStripDisksNewAllRemaining.Enabled = true;

			menuStripDiskNew.Visible = true;
			menuStripDiskNew.Enabled = true;
			menuStripDiskNewSingle.Enabled = true;
			menuStripDiskNewMultiple.Enabled = true;
			menuStripDiskNewAllRemaining.Enabled = true;
			menuStripDiskNewHotSpare.Enabled = true;
			menuStripDiskNewGlobalHotSpare.Enabled = true;
			menuStripDiskNewSingle.Visible = true;
			menuStripDiskNewMultiple.Visible = true;
			menuStripDiskNewAllRemaining.Visible = true;
			menuStripDiskNewHotSpare.Visible = true;
			menuStripDiskNewGlobalHotSpare.Visible = true;
			menuStripDiskSeparator.Visible = true;
		}

		/// <summary>
		/// Hides and disables every Change option, together with the title and the header and
		/// footer separators that DisableAllDiskButtons leaves alone.
		/// </summary>
		private void DisableDiskChangeSubmenu()
		{
			menuStripDiskChangeToStandard.Enabled = false;
			menuStripDiskChangeToStandard.Visible = false;
			menuStripDiskChangeToAllRemaining.Enabled = false;
			menuStripDiskChangeToAllRemaining.Visible = false;
			menuStripDiskChangeToGlobalHotSpare.Enabled = false;
			menuStripDiskChangeToGlobalHotSpare.Visible = false;
			menuStripDiskChangeToHotSpare.Enabled = false;
			menuStripDiskChangeToHotSpare.Visible = false;
			menuStripDiskChangeTitle.Visible = false;
			menuStripDiskChangeHeaderSeparator.Visible = false;
			menuStripDiskChangeFooterSeparator.Visible = false;
		}

		/// <summary>
		/// Disables the New parent items instead of hiding them and hides their child options. The
		/// toolStripDisks button itself stays enabled.
		/// </summary>
		private void DisableDiskNewSubmenu()
		{
			toolStripDisksNew.Enabled = false;
			toolStripDisksNewSingle.Enabled = false;
			toolStripDisksNewMultiple.Enabled = false;
			toolStripDisksNewHotSpare.Enabled = false;
			toolStripDisksNewGlobalHotSpare.Enabled = false;
			toolStripDisksNewAllRemaining.Enabled = false;
			menuStripDiskNew.Enabled = false;
			menuStripDiskNewSingle.Enabled = false;
			menuStripDiskNewMultiple.Enabled = false;
			menuStripDiskNewAllRemaining.Enabled = false;
			menuStripDiskNewHotSpare.Enabled = false;
			menuStripDiskNewGlobalHotSpare.Enabled = false;
			menuStripDiskNewSingle.Visible = false;
			menuStripDiskNewMultiple.Visible = false;
			menuStripDiskNewAllRemaining.Visible = false;
			menuStripDiskNewHotSpare.Visible = false;
			menuStripDiskNewGlobalHotSpare.Visible = false;
		}

		/// <summary>
		/// Shows the separator when New, Change or Delete is visible. Move and Remove are not
		/// tested here: they become visible only through EnableAllDiskButtons, which also shows
		/// Change and Delete, so the separator is already covered.
		/// </summary>
		private void FixDiskSeparatorBar()
		{
			if (!menuStripDiskChange.Visible &&
				!menuStripDiskDelete.Visible &&
				!menuStripDiskNew.Visible)
			{
				menuStripDiskSeparator.Visible = false;
			}
			else
			{
				menuStripDiskSeparator.Enabled = true;
				menuStripDiskSeparator.Visible = true;
			}
		}


		#endregion

	}
}
