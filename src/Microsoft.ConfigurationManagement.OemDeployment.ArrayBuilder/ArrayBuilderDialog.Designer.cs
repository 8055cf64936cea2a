using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder
{
    public partial class ArrayBuilderDialog : System.Windows.Forms.Form
    {
        #region Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
		private void InitializeComponent() 
		{
			this.components = new System.ComponentModel.Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ArrayBuilderDialog));
			this.toolStripContainer2 = new System.Windows.Forms.ToolStripContainer();
			this.treeView1 = new System.Windows.Forms.TreeView();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.menuStripControllerNew = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStripControllerEdit = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStripControllerDelete = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStripControllerSeparator = new System.Windows.Forms.ToolStripSeparator();
			this.menuStripVariableNew = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStripVariableEdit = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStripVariableDelete = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStripVariableSeparator = new System.Windows.Forms.ToolStripSeparator();
			this.menuStripArrayNew = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStripArrayEdit = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStripArrayDelete = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStripArraySeparator = new System.Windows.Forms.ToolStripSeparator();
			this.menuStripLogicalDriveNew = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStripLogicalDriveEdit = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStripLogicalDriveDelete = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStripLogicalDriveSeparator = new System.Windows.Forms.ToolStripSeparator();
			this.menuStripDiskNew = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStripDiskNewSingle = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStripDiskNewMultiple = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStripDiskNewHotSpare = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStripDiskNewGlobalHotSpare = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStripDiskNewAllRemaining = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStripDiskChange = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStripDiskChangeTitle = new System.Windows.Forms.ToolStripTextBox();
			this.menuStripDiskChangeHeaderSeparator = new System.Windows.Forms.ToolStripSeparator();
			this.menuStripDiskChangeToStandard = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStripDiskChangeToHotSpare = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStripDiskChangeToGlobalHotSpare = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStripDiskChangeToAllRemaining = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStripDiskChangeFooterSeparator = new System.Windows.Forms.ToolStripSeparator();
			this.menuStripDiskMoveToArray = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStripDiskRemoveFromArray = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStripDiskDelete = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStripDiskSeparator = new System.Windows.Forms.ToolStripSeparator();
			this.menuStripMoveDown = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStripMoveUp = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStripMoveSeparator = new System.Windows.Forms.ToolStripSeparator();
			this.menuStripExpandAll = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStripCollapseAll = new System.Windows.Forms.ToolStripMenuItem();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.toolStripControllers = new System.Windows.Forms.ToolStripDropDownButton();
			this.toolStripControllersNew = new System.Windows.Forms.ToolStripButton();
			this.toolStripControllersEdit = new System.Windows.Forms.ToolStripButton();
			this.toolStripControllersDelete = new System.Windows.Forms.ToolStripButton();
			this.toolStripVariables = new System.Windows.Forms.ToolStripDropDownButton();
			this.toolStripVariablesNew = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripVariablesEdit = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripVariableDelete = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripArrays = new System.Windows.Forms.ToolStripDropDownButton();
			this.toolStripArraysNew = new System.Windows.Forms.ToolStripButton();
			this.toolStripArraysEdit = new System.Windows.Forms.ToolStripButton();
			this.toolStripArraysDelete = new System.Windows.Forms.ToolStripButton();
			this.toolStripLogicalDrives = new System.Windows.Forms.ToolStripDropDownButton();
			this.toolStripLogicalDrivesNew = new System.Windows.Forms.ToolStripButton();
			this.toolStripLogicalDrivesEdit = new System.Windows.Forms.ToolStripButton();
			this.toolStripLogicalDrivesDelete = new System.Windows.Forms.ToolStripButton();
			this.toolStripDisks = new System.Windows.Forms.ToolStripDropDownButton();
			this.toolStripDisksNew = new System.Windows.Forms.ToolStripDropDownButton();
			this.toolStripDisksNewSingle = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripDisksNewMultiple = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripDisksNewHotSpare = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripDisksNewGlobalHotSpare = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripDisksNewAllRemaining = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripDisksChange = new System.Windows.Forms.ToolStripDropDownButton();
			this.toolStripDisksChangeTitle = new System.Windows.Forms.ToolStripTextBox();
			this.toolStripDisksChangeTitleSeparator = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripDisksChangeToStandard = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripDisksChangeToHotSpare = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripDisksChangeToGlobalHotSpare = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripDisksChangeToAllRemaining = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripDisksDelete = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripDisksMoveToArray = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripDisksRemoveFromArray = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMoveUp = new System.Windows.Forms.ToolStripButton();
			this.toolStripMoveDown = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripExpandAll = new System.Windows.Forms.ToolStripButton();
			this.toolStripCollapseAll = new System.Windows.Forms.ToolStripButton();
			this.labelRaidConfigTreeView = new System.Windows.Forms.Label();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.textBoxRuleName = new System.Windows.Forms.TextBox();
			this.labelName = new System.Windows.Forms.Label();
			this.checkBoxSaveToPackage = new System.Windows.Forms.CheckBox();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.BottomToolStripPanel = new System.Windows.Forms.ToolStripPanel();
			this.RightToolStripPanel = new System.Windows.Forms.ToolStripPanel();
			this.LeftToolStripPanel = new System.Windows.Forms.ToolStripPanel();
			this.ContentPanel = new System.Windows.Forms.ToolStripContentPanel();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.labelErrorHandling = new System.Windows.Forms.Label();
			this.comboBox1 = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.richTextBoxStatus = new System.Windows.Forms.RichTextBox();
			this.toolStripContainer2.ContentPanel.SuspendLayout();
			this.toolStripContainer2.LeftToolStripPanel.SuspendLayout();
			this.toolStripContainer2.SuspendLayout();
			this.contextMenuStrip1.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStripContainer2
			// 
			resources.ApplyResources(this.toolStripContainer2, "toolStripContainer2");
			// 
			// toolStripContainer2.BottomToolStripPanel
			// 
			resources.ApplyResources(this.toolStripContainer2.BottomToolStripPanel, "toolStripContainer2.BottomToolStripPanel");
			this.toolStripContainer2.BottomToolStripPanel.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			// 
			// toolStripContainer2.ContentPanel
			// 
			this.toolStripContainer2.ContentPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.toolStripContainer2.ContentPanel.Controls.Add(this.treeView1);
			resources.ApplyResources(this.toolStripContainer2.ContentPanel, "toolStripContainer2.ContentPanel");
			// 
			// toolStripContainer2.LeftToolStripPanel
			// 
			this.toolStripContainer2.LeftToolStripPanel.BackColor = System.Drawing.SystemColors.Control;
			this.toolStripContainer2.LeftToolStripPanel.Controls.Add(this.toolStrip1);
			this.toolStripContainer2.Name = "toolStripContainer2";
			resources.ApplyResources(this.toolStripContainer2.RightToolStripPanel, "toolStripContainer2.RightToolStripPanel");
			this.toolStripContainer2.RightToolStripPanel.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.toolStripContainer2.RightToolStripPanelVisible = false;
			this.toolStripContainer2.TopToolStripPanelVisible = false;
			// 
			// treeView1
			// 
			this.treeView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.treeView1.ContextMenuStrip = this.contextMenuStrip1;
			resources.ApplyResources(this.treeView1, "treeView1");
			this.treeView1.ForeColor = System.Drawing.SystemColors.WindowText;
			this.treeView1.FullRowSelect = true;
			this.treeView1.ImageList = this.imageList1;
			this.treeView1.ItemHeight = 22;
			this.treeView1.Name = "treeView1";
			this.treeView1.ShowNodeToolTips = true;
			this.treeView1.StateImageList = this.imageList1;
			this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
			this.treeView1.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView1_NodeMouseClick);
			this.treeView1.Leave += new System.EventHandler(this.treeView1_Leave);
			this.treeView1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeView1_MouseDown);
			this.treeView1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.treeView1_MouseUp);
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.menuStripControllerNew,
			this.menuStripControllerEdit,
			this.menuStripControllerDelete,
			this.menuStripControllerSeparator,
			this.menuStripVariableNew,
			this.menuStripVariableEdit,
			this.menuStripVariableDelete,
			this.menuStripVariableSeparator,
			this.menuStripArrayNew,
			this.menuStripArrayEdit,
			this.menuStripArrayDelete,
			this.menuStripArraySeparator,
			this.menuStripLogicalDriveNew,
			this.menuStripLogicalDriveEdit,
			this.menuStripLogicalDriveDelete,
			this.menuStripLogicalDriveSeparator,
			this.menuStripDiskNew,
			this.menuStripDiskChange,
			this.menuStripDiskDelete,
			this.menuStripDiskSeparator,
			this.menuStripMoveDown,
			this.menuStripMoveUp,
			this.menuStripMoveSeparator,
			this.menuStripExpandAll,
			this.menuStripCollapseAll});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
			// 
			// menuStripControllerNew
			// 
			this.menuStripControllerNew.Name = "menuStripControllerNew";
			resources.ApplyResources(this.menuStripControllerNew, "menuStripControllerNew");
			this.menuStripControllerNew.Click += new System.EventHandler(this.toolStripControllersNew_Click);
			// 
			// menuStripControllerEdit
			// 
			this.menuStripControllerEdit.Name = "menuStripControllerEdit";
			resources.ApplyResources(this.menuStripControllerEdit, "menuStripControllerEdit");
			this.menuStripControllerEdit.Click += new System.EventHandler(this.toolStripControllersEdit_Click);
			// 
			// menuStripControllerDelete
			// 
			this.menuStripControllerDelete.Name = "menuStripControllerDelete";
			resources.ApplyResources(this.menuStripControllerDelete, "menuStripControllerDelete");
			this.menuStripControllerDelete.Click += new System.EventHandler(this.toolStripControllersDelete_Click);
			// 
			// menuStripControllerSeparator
			// 
			this.menuStripControllerSeparator.Name = "menuStripControllerSeparator";
			resources.ApplyResources(this.menuStripControllerSeparator, "menuStripControllerSeparator");
			// 
			// menuStripVariableNew
			// 
			this.menuStripVariableNew.Name = "menuStripVariableNew";
			resources.ApplyResources(this.menuStripVariableNew, "menuStripVariableNew");
			this.menuStripVariableNew.Click += new System.EventHandler(this.toolStripVariablesNew_Click);
			// 
			// menuStripVariableEdit
			// 
			this.menuStripVariableEdit.Name = "menuStripVariableEdit";
			resources.ApplyResources(this.menuStripVariableEdit, "menuStripVariableEdit");
			this.menuStripVariableEdit.Click += new System.EventHandler(this.toolStripVariablesEdit_Click);
			// 
			// menuStripVariableDelete
			// 
			this.menuStripVariableDelete.Name = "menuStripVariableDelete";
			resources.ApplyResources(this.menuStripVariableDelete, "menuStripVariableDelete");
			this.menuStripVariableDelete.Click += new System.EventHandler(this.toolStripVariablesDelete_Click);
			// 
			// menuStripVariableSeparator
			// 
			this.menuStripVariableSeparator.Name = "menuStripVariableSeparator";
			resources.ApplyResources(this.menuStripVariableSeparator, "menuStripVariableSeparator");
			// 
			// menuStripArrayNew
			// 
			this.menuStripArrayNew.Name = "menuStripArrayNew";
			resources.ApplyResources(this.menuStripArrayNew, "menuStripArrayNew");
			this.menuStripArrayNew.Click += new System.EventHandler(this.toolStripArrayNew_Click);
			// 
			// menuStripArrayEdit
			// 
			this.menuStripArrayEdit.Name = "menuStripArrayEdit";
			resources.ApplyResources(this.menuStripArrayEdit, "menuStripArrayEdit");
			this.menuStripArrayEdit.Click += new System.EventHandler(this.toolStripArrayEdit_Click);
			// 
			// menuStripArrayDelete
			// 
			this.menuStripArrayDelete.Name = "menuStripArrayDelete";
			resources.ApplyResources(this.menuStripArrayDelete, "menuStripArrayDelete");
			this.menuStripArrayDelete.Click += new System.EventHandler(this.toolStripArrayDelete_Click);
			// 
			// menuStripArraySeparator
			// 
			this.menuStripArraySeparator.Name = "menuStripArraySeparator";
			resources.ApplyResources(this.menuStripArraySeparator, "menuStripArraySeparator");
			// 
			// menuStripLogicalDriveNew
			// 
			this.menuStripLogicalDriveNew.Name = "menuStripLogicalDriveNew";
			resources.ApplyResources(this.menuStripLogicalDriveNew, "menuStripLogicalDriveNew");
			this.menuStripLogicalDriveNew.Click += new System.EventHandler(this.toolStripLogicalDriveNew_Click);
			// 
			// menuStripLogicalDriveEdit
			// 
			this.menuStripLogicalDriveEdit.Name = "menuStripLogicalDriveEdit";
			resources.ApplyResources(this.menuStripLogicalDriveEdit, "menuStripLogicalDriveEdit");
			this.menuStripLogicalDriveEdit.Click += new System.EventHandler(this.toolStripLogicalDriveEdit_Click);
			// 
			// menuStripLogicalDriveDelete
			// 
			this.menuStripLogicalDriveDelete.Name = "menuStripLogicalDriveDelete";
			resources.ApplyResources(this.menuStripLogicalDriveDelete, "menuStripLogicalDriveDelete");
			this.menuStripLogicalDriveDelete.Click += new System.EventHandler(this.toolStripLogicalDriveDelete_Click);
			// 
			// menuStripLogicalDriveSeparator
			// 
			this.menuStripLogicalDriveSeparator.Name = "menuStripLogicalDriveSeparator";
			resources.ApplyResources(this.menuStripLogicalDriveSeparator, "menuStripLogicalDriveSeparator");
			// 
			// menuStripDiskNew
			// 
			this.menuStripDiskNew.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.menuStripDiskNewSingle,
			this.menuStripDiskNewMultiple,
			this.menuStripDiskNewHotSpare,
			this.menuStripDiskNewGlobalHotSpare,
			this.menuStripDiskNewAllRemaining});
			this.menuStripDiskNew.Name = "menuStripDiskNew";
			resources.ApplyResources(this.menuStripDiskNew, "menuStripDiskNew");
			// 
			// menuStripDiskNewSingle
			// 
			this.menuStripDiskNewSingle.Name = "menuStripDiskNewSingle";
			resources.ApplyResources(this.menuStripDiskNewSingle, "menuStripDiskNewSingle");
			this.menuStripDiskNewSingle.Click += new System.EventHandler(this.toolStripDiskNewSingle_Click);
			// 
			// menuStripDiskNewMultiple
			// 
			this.menuStripDiskNewMultiple.Name = "menuStripDiskNewMultiple";
			resources.ApplyResources(this.menuStripDiskNewMultiple, "menuStripDiskNewMultiple");
			this.menuStripDiskNewMultiple.Click += new System.EventHandler(this.toolStripDiskNewMultiple_Click);
			// 
			// menuStripDiskNewHotSpare
			// 
			this.menuStripDiskNewHotSpare.Name = "menuStripDiskNewHotSpare";
			resources.ApplyResources(this.menuStripDiskNewHotSpare, "menuStripDiskNewHotSpare");
			this.menuStripDiskNewHotSpare.Click += new System.EventHandler(this.toolStripDiskNewHotSpare_Click);
			// 
			// menuStripDiskNewGlobalHotSpare
			// 
			this.menuStripDiskNewGlobalHotSpare.Name = "menuStripDiskNewGlobalHotSpare";
			resources.ApplyResources(this.menuStripDiskNewGlobalHotSpare, "menuStripDiskNewGlobalHotSpare");
			this.menuStripDiskNewGlobalHotSpare.Click += new System.EventHandler(this.toolStripDiskNewGlobalHotSpare_Click);
			// 
			// menuStripDiskNewAllRemaining
			// 
			this.menuStripDiskNewAllRemaining.Name = "menuStripDiskNewAllRemaining";
			resources.ApplyResources(this.menuStripDiskNewAllRemaining, "menuStripDiskNewAllRemaining");
			this.menuStripDiskNewAllRemaining.Click += new System.EventHandler(this.toolStripDiskNewAllRemaining_Click);
			// 
			// menuStripDiskChange
			// 
			this.menuStripDiskChange.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.menuStripDiskChangeTitle,
			this.menuStripDiskChangeHeaderSeparator,
			this.menuStripDiskChangeToStandard,
			this.menuStripDiskChangeToHotSpare,
			this.menuStripDiskChangeToGlobalHotSpare,
			this.menuStripDiskChangeToAllRemaining,
			this.menuStripDiskChangeFooterSeparator,
			this.menuStripDiskMoveToArray,
			this.menuStripDiskRemoveFromArray});
			this.menuStripDiskChange.Name = "menuStripDiskChange";
			resources.ApplyResources(this.menuStripDiskChange, "menuStripDiskChange");
			// 
			// menuStripDiskChangeTitle
			// 
			this.menuStripDiskChangeTitle.Name = "menuStripDiskChangeTitle";
			resources.ApplyResources(this.menuStripDiskChangeTitle, "menuStripDiskChangeTitle");
			// 
			// menuStripDiskChangeHeaderSeparator
			// 
			this.menuStripDiskChangeHeaderSeparator.Name = "menuStripDiskChangeHeaderSeparator";
			resources.ApplyResources(this.menuStripDiskChangeHeaderSeparator, "menuStripDiskChangeHeaderSeparator");
			// 
			// menuStripDiskChangeToStandard
			// 
			this.menuStripDiskChangeToStandard.Name = "menuStripDiskChangeToStandard";
			resources.ApplyResources(this.menuStripDiskChangeToStandard, "menuStripDiskChangeToStandard");
			this.menuStripDiskChangeToStandard.Click += new System.EventHandler(this.toolStripDiskChangeToStandard_Click);
			// 
			// menuStripDiskChangeToHotSpare
			// 
			this.menuStripDiskChangeToHotSpare.Name = "menuStripDiskChangeToHotSpare";
			resources.ApplyResources(this.menuStripDiskChangeToHotSpare, "menuStripDiskChangeToHotSpare");
			this.menuStripDiskChangeToHotSpare.Click += new System.EventHandler(this.toolStripDiskChangeToHotSpare_Click);
			// 
			// menuStripDiskChangeToGlobalHotSpare
			// 
			this.menuStripDiskChangeToGlobalHotSpare.Name = "menuStripDiskChangeToGlobalHotSpare";
			resources.ApplyResources(this.menuStripDiskChangeToGlobalHotSpare, "menuStripDiskChangeToGlobalHotSpare");
			this.menuStripDiskChangeToGlobalHotSpare.Click += new System.EventHandler(this.toolStripDiskChangeToGlobalHotSpare_Click);
			// 
			// menuStripDiskChangeToAllRemaining
			// 
			this.menuStripDiskChangeToAllRemaining.Name = "menuStripDiskChangeToAllRemaining";
			resources.ApplyResources(this.menuStripDiskChangeToAllRemaining, "menuStripDiskChangeToAllRemaining");
			this.menuStripDiskChangeToAllRemaining.Click += new System.EventHandler(this.toolStripDiskChangeToAllRemaining_Click);
			// 
			// menuStripDiskChangeFooterSeparator
			// 
			this.menuStripDiskChangeFooterSeparator.Name = "menuStripDiskChangeFooterSeparator";
			resources.ApplyResources(this.menuStripDiskChangeFooterSeparator, "menuStripDiskChangeFooterSeparator");
			// 
			// menuStripDiskMoveToArray
			// 
			this.menuStripDiskMoveToArray.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			resources.ApplyResources(this.menuStripDiskMoveToArray, "menuStripDiskMoveToArray");
			this.menuStripDiskMoveToArray.Name = "menuStripDiskMoveToArray";
			this.menuStripDiskMoveToArray.Click += new System.EventHandler(this.toolStripDiskMoveToArray_Click);
			// 
			// menuStripDiskRemoveFromArray
			// 
			this.menuStripDiskRemoveFromArray.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			resources.ApplyResources(this.menuStripDiskRemoveFromArray, "menuStripDiskRemoveFromArray");
			this.menuStripDiskRemoveFromArray.Name = "menuStripDiskRemoveFromArray";
			this.menuStripDiskRemoveFromArray.Click += new System.EventHandler(this.toolStripDiskRemoveFromArray_Click);
			// 
			// menuStripDiskDelete
			// 
			this.menuStripDiskDelete.Name = "menuStripDiskDelete";
			resources.ApplyResources(this.menuStripDiskDelete, "menuStripDiskDelete");
			this.menuStripDiskDelete.Click += new System.EventHandler(this.toolStripDiskDelete_Click);
			// 
			// menuStripDiskSeparator
			// 
			this.menuStripDiskSeparator.Name = "menuStripDiskSeparator";
			resources.ApplyResources(this.menuStripDiskSeparator, "menuStripDiskSeparator");
			// 
			// menuStripMoveDown
			// 
			this.menuStripMoveDown.Name = "menuStripMoveDown";
			resources.ApplyResources(this.menuStripMoveDown, "menuStripMoveDown");
			this.menuStripMoveDown.Click += new System.EventHandler(this.toolStripMoveDown_Click);
			// 
			// menuStripMoveUp
			// 
			this.menuStripMoveUp.Name = "menuStripMoveUp";
			resources.ApplyResources(this.menuStripMoveUp, "menuStripMoveUp");
			this.menuStripMoveUp.Click += new System.EventHandler(this.toolStripMoveUp_Click);
			// 
			// menuStripMoveSeparator
			// 
			this.menuStripMoveSeparator.Name = "menuStripMoveSeparator";
			resources.ApplyResources(this.menuStripMoveSeparator, "menuStripMoveSeparator");
			// 
			// menuStripExpandAll
			// 
			resources.ApplyResources(this.menuStripExpandAll, "menuStripExpandAll");
			this.menuStripExpandAll.Name = "menuStripExpandAll";
			this.menuStripExpandAll.Click += new System.EventHandler(this.toolStripExpandAll_Click);
			// 
			// menuStripCollapseAll
			// 
			resources.ApplyResources(this.menuStripCollapseAll, "menuStripCollapseAll");
			this.menuStripCollapseAll.Name = "menuStripCollapseAll";
			this.menuStripCollapseAll.Click += new System.EventHandler(this.toolStripCollapseAll_Click);
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Magenta;
			this.imageList1.Images.SetKeyName(0, "Adapter.ico");
			this.imageList1.Images.SetKeyName(1, "DiskDrive.ico");
			this.imageList1.Images.SetKeyName(2, "diskdrive-hs.ico");
			this.imageList1.Images.SetKeyName(3, "Array.png");
			this.imageList1.Images.SetKeyName(4, "LogicalDrive.gif");
			this.imageList1.Images.SetKeyName(5, "LogicalDrives.gif");
			this.imageList1.Images.SetKeyName(6, "NumberingPS.bmp");
			this.imageList1.Images.SetKeyName(7, "rules.ico");
			// 
			// toolStrip1
			// 
			this.toolStrip1.CanOverflow = false;
			resources.ApplyResources(this.toolStrip1, "toolStrip1");
			this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripControllers,
			this.toolStripVariables,
			this.toolStripArrays,
			this.toolStripLogicalDrives,
			this.toolStripDisks,
			this.toolStripSeparator5,
			this.toolStripMoveUp,
			this.toolStripMoveDown,
			this.toolStripSeparator1,
			this.toolStripExpandAll,
			this.toolStripCollapseAll});
			this.toolStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.toolStrip1.Stretch = true;
			// 
			// toolStripControllers
			// 
			resources.ApplyResources(this.toolStripControllers, "toolStripControllers");
			this.toolStripControllers.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripControllersNew,
			this.toolStripControllersEdit,
			this.toolStripControllersDelete});
			this.toolStripControllers.Name = "toolStripControllers";
			// 
			// toolStripControllersNew
			// 
			resources.ApplyResources(this.toolStripControllersNew, "toolStripControllersNew");
			this.toolStripControllersNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripControllersNew.Name = "toolStripControllersNew";
			this.toolStripControllersNew.Click += new System.EventHandler(this.toolStripControllersNew_Click);
			// 
			// toolStripControllersEdit
			// 
			resources.ApplyResources(this.toolStripControllersEdit, "toolStripControllersEdit");
			this.toolStripControllersEdit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripControllersEdit.Name = "toolStripControllersEdit";
			this.toolStripControllersEdit.Click += new System.EventHandler(this.toolStripControllersEdit_Click);
			// 
			// toolStripControllersDelete
			// 
			resources.ApplyResources(this.toolStripControllersDelete, "toolStripControllersDelete");
			this.toolStripControllersDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripControllersDelete.Name = "toolStripControllersDelete";
			this.toolStripControllersDelete.Click += new System.EventHandler(this.toolStripControllersDelete_Click);
			// 
			// toolStripVariables
			// 
			this.toolStripVariables.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripVariablesNew,
			this.toolStripVariablesEdit,
			this.toolStripVariableDelete});
			resources.ApplyResources(this.toolStripVariables, "toolStripVariables");
			this.toolStripVariables.Name = "toolStripVariables";
			// 
			// toolStripVariablesNew
			// 
			this.toolStripVariablesNew.Name = "toolStripVariablesNew";
			resources.ApplyResources(this.toolStripVariablesNew, "toolStripVariablesNew");
			this.toolStripVariablesNew.Click += new System.EventHandler(this.toolStripVariablesNew_Click);
			// 
			// toolStripVariablesEdit
			// 
			this.toolStripVariablesEdit.Name = "toolStripVariablesEdit";
			resources.ApplyResources(this.toolStripVariablesEdit, "toolStripVariablesEdit");
			this.toolStripVariablesEdit.Click += new System.EventHandler(this.toolStripVariablesEdit_Click);
			// 
			// toolStripVariableDelete
			// 
			this.toolStripVariableDelete.Name = "toolStripVariableDelete";
			resources.ApplyResources(this.toolStripVariableDelete, "toolStripVariableDelete");
			this.toolStripVariableDelete.Click += new System.EventHandler(this.toolStripVariablesDelete_Click);
			// 
			// toolStripArrays
			// 
			resources.ApplyResources(this.toolStripArrays, "toolStripArrays");
			this.toolStripArrays.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripArraysNew,
			this.toolStripArraysEdit,
			this.toolStripArraysDelete});
			this.toolStripArrays.Name = "toolStripArrays";
			// 
			// toolStripArraysNew
			// 
			resources.ApplyResources(this.toolStripArraysNew, "toolStripArraysNew");
			this.toolStripArraysNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripArraysNew.Name = "toolStripArraysNew";
			this.toolStripArraysNew.Click += new System.EventHandler(this.toolStripArrayNew_Click);
			// 
			// toolStripArraysEdit
			// 
			resources.ApplyResources(this.toolStripArraysEdit, "toolStripArraysEdit");
			this.toolStripArraysEdit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripArraysEdit.Name = "toolStripArraysEdit";
			this.toolStripArraysEdit.Click += new System.EventHandler(this.toolStripArrayEdit_Click);
			// 
			// toolStripArraysDelete
			// 
			resources.ApplyResources(this.toolStripArraysDelete, "toolStripArraysDelete");
			this.toolStripArraysDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripArraysDelete.Name = "toolStripArraysDelete";
			this.toolStripArraysDelete.Click += new System.EventHandler(this.toolStripArrayDelete_Click);
			// 
			// toolStripLogicalDrives
			// 
			resources.ApplyResources(this.toolStripLogicalDrives, "toolStripLogicalDrives");
			this.toolStripLogicalDrives.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripLogicalDrivesNew,
			this.toolStripLogicalDrivesEdit,
			this.toolStripLogicalDrivesDelete});
			this.toolStripLogicalDrives.Name = "toolStripLogicalDrives";
			this.toolStripLogicalDrives.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
			// 
			// toolStripLogicalDrivesNew
			// 
			this.toolStripLogicalDrivesNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			resources.ApplyResources(this.toolStripLogicalDrivesNew, "toolStripLogicalDrivesNew");
			this.toolStripLogicalDrivesNew.Name = "toolStripLogicalDrivesNew";
			this.toolStripLogicalDrivesNew.Click += new System.EventHandler(this.toolStripLogicalDriveNew_Click);
			// 
			// toolStripLogicalDrivesEdit
			// 
			this.toolStripLogicalDrivesEdit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			resources.ApplyResources(this.toolStripLogicalDrivesEdit, "toolStripLogicalDrivesEdit");
			this.toolStripLogicalDrivesEdit.Name = "toolStripLogicalDrivesEdit";
			this.toolStripLogicalDrivesEdit.Click += new System.EventHandler(this.toolStripLogicalDriveEdit_Click);
			// 
			// toolStripLogicalDrivesDelete
			// 
			this.toolStripLogicalDrivesDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			resources.ApplyResources(this.toolStripLogicalDrivesDelete, "toolStripLogicalDrivesDelete");
			this.toolStripLogicalDrivesDelete.Name = "toolStripLogicalDrivesDelete";
			this.toolStripLogicalDrivesDelete.Click += new System.EventHandler(this.toolStripLogicalDriveDelete_Click);
			// 
			// toolStripDisks
			// 
			resources.ApplyResources(this.toolStripDisks, "toolStripDisks");
			this.toolStripDisks.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripDisksNew,
			this.toolStripDisksChange,
			this.toolStripDisksDelete,
			this.toolStripSeparator8,
			this.toolStripDisksMoveToArray,
			this.toolStripDisksRemoveFromArray});
			this.toolStripDisks.Name = "toolStripDisks";
			this.toolStripDisks.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
			// 
			// toolStripDisksNew
			// 
			resources.ApplyResources(this.toolStripDisksNew, "toolStripDisksNew");
			this.toolStripDisksNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripDisksNew.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripDisksNewSingle,
			this.toolStripDisksNewMultiple,
			this.toolStripDisksNewHotSpare,
			this.toolStripDisksNewGlobalHotSpare,
			this.toolStripDisksNewAllRemaining});
			this.toolStripDisksNew.Name = "toolStripDisksNew";
			// 
			// toolStripDisksNewSingle
			// 
			this.toolStripDisksNewSingle.Name = "toolStripDisksNewSingle";
			resources.ApplyResources(this.toolStripDisksNewSingle, "toolStripDisksNewSingle");
			this.toolStripDisksNewSingle.Click += new System.EventHandler(this.toolStripDiskNewSingle_Click);
			// 
			// toolStripDisksNewMultiple
			// 
			this.toolStripDisksNewMultiple.Name = "toolStripDisksNewMultiple";
			resources.ApplyResources(this.toolStripDisksNewMultiple, "toolStripDisksNewMultiple");
			this.toolStripDisksNewMultiple.Click += new System.EventHandler(this.toolStripDiskNewMultiple_Click);
			// 
			// toolStripDisksNewHotSpare
			// 
			this.toolStripDisksNewHotSpare.Name = "toolStripDisksNewHotSpare";
			resources.ApplyResources(this.toolStripDisksNewHotSpare, "toolStripDisksNewHotSpare");
			this.toolStripDisksNewHotSpare.Click += new System.EventHandler(this.toolStripDiskNewHotSpare_Click);
			// 
			// toolStripDisksNewGlobalHotSpare
			// 
			this.toolStripDisksNewGlobalHotSpare.Name = "toolStripDisksNewGlobalHotSpare";
			resources.ApplyResources(this.toolStripDisksNewGlobalHotSpare, "toolStripDisksNewGlobalHotSpare");
			this.toolStripDisksNewGlobalHotSpare.Click += new System.EventHandler(this.toolStripDiskNewGlobalHotSpare_Click);
			// 
			// toolStripDisksNewAllRemaining
			// 
			this.toolStripDisksNewAllRemaining.Name = "toolStripDisksNewAllRemaining";
			resources.ApplyResources(this.toolStripDisksNewAllRemaining, "toolStripDisksNewAllRemaining");
			this.toolStripDisksNewAllRemaining.Click += new System.EventHandler(this.toolStripDiskNewAllRemaining_Click);
			// 
			// toolStripDisksChange
			// 
			resources.ApplyResources(this.toolStripDisksChange, "toolStripDisksChange");
			this.toolStripDisksChange.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripDisksChange.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripDisksChangeTitle,
			this.toolStripDisksChangeTitleSeparator,
			this.toolStripDisksChangeToStandard,
			this.toolStripDisksChangeToHotSpare,
			this.toolStripDisksChangeToGlobalHotSpare,
			this.toolStripDisksChangeToAllRemaining});
			this.toolStripDisksChange.Name = "toolStripDisksChange";
			// 
			// toolStripDisksChangeTitle
			// 
			this.toolStripDisksChangeTitle.BackColor = System.Drawing.SystemColors.Control;
			this.toolStripDisksChangeTitle.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.toolStripDisksChangeTitle.Name = "toolStripDisksChangeTitle";
			this.toolStripDisksChangeTitle.ReadOnly = true;
			resources.ApplyResources(this.toolStripDisksChangeTitle, "toolStripDisksChangeTitle");
			// 
			// toolStripDisksChangeTitleSeparator
			// 
			this.toolStripDisksChangeTitleSeparator.Name = "toolStripDisksChangeTitleSeparator";
			resources.ApplyResources(this.toolStripDisksChangeTitleSeparator, "toolStripDisksChangeTitleSeparator");
			// 
			// toolStripDisksChangeToStandard
			// 
			this.toolStripDisksChangeToStandard.Name = "toolStripDisksChangeToStandard";
			resources.ApplyResources(this.toolStripDisksChangeToStandard, "toolStripDisksChangeToStandard");
			this.toolStripDisksChangeToStandard.Click += new System.EventHandler(this.toolStripDiskChangeToStandard_Click);
			// 
			// toolStripDisksChangeToHotSpare
			// 
			this.toolStripDisksChangeToHotSpare.Name = "toolStripDisksChangeToHotSpare";
			resources.ApplyResources(this.toolStripDisksChangeToHotSpare, "toolStripDisksChangeToHotSpare");
			this.toolStripDisksChangeToHotSpare.Click += new System.EventHandler(this.toolStripDiskChangeToHotSpare_Click);
			// 
			// toolStripDisksChangeToGlobalHotSpare
			// 
			this.toolStripDisksChangeToGlobalHotSpare.Name = "toolStripDisksChangeToGlobalHotSpare";
			resources.ApplyResources(this.toolStripDisksChangeToGlobalHotSpare, "toolStripDisksChangeToGlobalHotSpare");
			this.toolStripDisksChangeToGlobalHotSpare.Click += new System.EventHandler(this.toolStripDiskChangeToGlobalHotSpare_Click);
			// 
			// toolStripDisksChangeToAllRemaining
			// 
			this.toolStripDisksChangeToAllRemaining.Name = "toolStripDisksChangeToAllRemaining";
			resources.ApplyResources(this.toolStripDisksChangeToAllRemaining, "toolStripDisksChangeToAllRemaining");
			this.toolStripDisksChangeToAllRemaining.Click += new System.EventHandler(this.toolStripDiskChangeToAllRemaining_Click);
			// 
			// toolStripDisksDelete
			// 
			resources.ApplyResources(this.toolStripDisksDelete, "toolStripDisksDelete");
			this.toolStripDisksDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripDisksDelete.Name = "toolStripDisksDelete";
			this.toolStripDisksDelete.Click += new System.EventHandler(this.toolStripDiskDelete_Click);
			// 
			// toolStripSeparator8
			// 
			this.toolStripSeparator8.Name = "toolStripSeparator8";
			resources.ApplyResources(this.toolStripSeparator8, "toolStripSeparator8");
			// 
			// toolStripDisksMoveToArray
			// 
			resources.ApplyResources(this.toolStripDisksMoveToArray, "toolStripDisksMoveToArray");
			this.toolStripDisksMoveToArray.Name = "toolStripDisksMoveToArray";
			this.toolStripDisksMoveToArray.Click += new System.EventHandler(this.toolStripDiskMoveToArray_Click);
			// 
			// toolStripDisksRemoveFromArray
			// 
			resources.ApplyResources(this.toolStripDisksRemoveFromArray, "toolStripDisksRemoveFromArray");
			this.toolStripDisksRemoveFromArray.Name = "toolStripDisksRemoveFromArray";
			this.toolStripDisksRemoveFromArray.Click += new System.EventHandler(this.toolStripDiskRemoveFromArray_Click);
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Margin = new System.Windows.Forms.Padding(0, 5, 0, 5);
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
			// 
			// toolStripMoveUp
			// 
			resources.ApplyResources(this.toolStripMoveUp, "toolStripMoveUp");
			this.toolStripMoveUp.Name = "toolStripMoveUp";
			this.toolStripMoveUp.Click += new System.EventHandler(this.toolStripMoveUp_Click);
			// 
			// toolStripMoveDown
			// 
			resources.ApplyResources(this.toolStripMoveDown, "toolStripMoveDown");
			this.toolStripMoveDown.Name = "toolStripMoveDown";
			this.toolStripMoveDown.Click += new System.EventHandler(this.toolStripMoveDown_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			// 
			// toolStripExpandAll
			// 
			resources.ApplyResources(this.toolStripExpandAll, "toolStripExpandAll");
			this.toolStripExpandAll.Name = "toolStripExpandAll";
			this.toolStripExpandAll.Click += new System.EventHandler(this.toolStripExpandAll_Click);
			// 
			// toolStripCollapseAll
			// 
			resources.ApplyResources(this.toolStripCollapseAll, "toolStripCollapseAll");
			this.toolStripCollapseAll.Name = "toolStripCollapseAll";
			this.toolStripCollapseAll.Click += new System.EventHandler(this.toolStripCollapseAll_Click);
			// 
			// labelRaidConfigTreeView
			// 
			resources.ApplyResources(this.labelRaidConfigTreeView, "labelRaidConfigTreeView");
			this.labelRaidConfigTreeView.Name = "labelRaidConfigTreeView";
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// textBoxRuleName
			// 
			resources.ApplyResources(this.textBoxRuleName, "textBoxRuleName");
			this.textBoxRuleName.Name = "textBoxRuleName";
			this.textBoxRuleName.Click += new System.EventHandler(this.textBoxRuleName_TextChanged);
			this.textBoxRuleName.TextChanged += new System.EventHandler(this.textBoxRuleName_TextChanged);
			this.textBoxRuleName.Enter += new System.EventHandler(this.treeView1_Leave);
			// 
			// labelName
			// 
			resources.ApplyResources(this.labelName, "labelName");
			this.labelName.Name = "labelName";
			// 
			// checkBoxSaveToPackage
			// 
			resources.ApplyResources(this.checkBoxSaveToPackage, "checkBoxSaveToPackage");
			this.checkBoxSaveToPackage.Name = "checkBoxSaveToPackage";
			this.checkBoxSaveToPackage.UseVisualStyleBackColor = true;
			this.checkBoxSaveToPackage.CheckedChanged += new System.EventHandler(this.checkBoxSaveToPackage_CheckedChanged);
			// 
			// openFileDialog
			// 
			this.openFileDialog.DefaultExt = "xml";
			this.openFileDialog.FileName = "openFileDialog";
			resources.ApplyResources(this.openFileDialog, "openFileDialog");
			this.openFileDialog.InitialDirectory = "\"C:\\\"";
			this.openFileDialog.RestoreDirectory = true;
			// 
			// BottomToolStripPanel
			// 
			resources.ApplyResources(this.BottomToolStripPanel, "BottomToolStripPanel");
			this.BottomToolStripPanel.Name = "BottomToolStripPanel";
			this.BottomToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.BottomToolStripPanel.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.BottomToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			// 
			// RightToolStripPanel
			// 
			resources.ApplyResources(this.RightToolStripPanel, "RightToolStripPanel");
			this.RightToolStripPanel.Name = "RightToolStripPanel";
			this.RightToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.RightToolStripPanel.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.RightToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			// 
			// LeftToolStripPanel
			// 
			resources.ApplyResources(this.LeftToolStripPanel, "LeftToolStripPanel");
			this.LeftToolStripPanel.Name = "LeftToolStripPanel";
			this.LeftToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.LeftToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			// 
			// ContentPanel
			// 
			this.ContentPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.ContentPanel, "ContentPanel");
			// 
			// saveFileDialog1
			// 
			this.saveFileDialog1.CreatePrompt = true;
			this.saveFileDialog1.DefaultExt = "xml";
			this.saveFileDialog1.FileName = "newconfig.xml";
			resources.ApplyResources(this.saveFileDialog1, "saveFileDialog1");
			this.saveFileDialog1.InitialDirectory = "C:\\";
			this.saveFileDialog1.RestoreDirectory = true;
			// 
			// labelErrorHandling
			// 
			resources.ApplyResources(this.labelErrorHandling, "labelErrorHandling");
			this.labelErrorHandling.Name = "labelErrorHandling";
			// 
			// comboBox1
			// 
			resources.ApplyResources(this.comboBox1, "comboBox1");
			this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox1.FormattingEnabled = true;
			this.comboBox1.Items.AddRange(new object[] {
														   resources.GetString("comboBox1.Items"),
														   resources.GetString("comboBox1.Items1"),
														   resources.GetString("comboBox1.Items2"),
														   resources.GetString("comboBox1.Items3")});
			this.comboBox1.Name = "comboBox1";
			this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
			this.comboBox1.Click += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
			this.comboBox1.Enter += new System.EventHandler(this.treeView1_Leave);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// richTextBoxStatus
			// 
			resources.ApplyResources(this.richTextBoxStatus, "richTextBoxStatus");
			this.richTextBoxStatus.BackColor = System.Drawing.SystemColors.Control;
			this.richTextBoxStatus.Cursor = System.Windows.Forms.Cursors.Default;
			this.richTextBoxStatus.DetectUrls = false;
			this.richTextBoxStatus.Name = "richTextBoxStatus";
			this.richTextBoxStatus.ReadOnly = true;
			this.richTextBoxStatus.ShortcutsEnabled = false;
			this.richTextBoxStatus.TabStop = false;
			// 
			// ArrayBuilderDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.labelErrorHandling);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.comboBox1);
			this.Controls.Add(this.richTextBoxStatus);
			this.Controls.Add(this.toolStripContainer2);
			this.Controls.Add(this.labelName);
			this.Controls.Add(this.labelRaidConfigTreeView);
			this.Controls.Add(this.textBoxRuleName);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.checkBoxSaveToPackage);
			this.Controls.Add(this.buttonOK);
			this.Name = "ArrayBuilderDialog";
			this.toolStripContainer2.ContentPanel.ResumeLayout(false);
			this.toolStripContainer2.LeftToolStripPanel.ResumeLayout(false);
			this.toolStripContainer2.LeftToolStripPanel.PerformLayout();
			this.toolStripContainer2.ResumeLayout(false);
			this.toolStripContainer2.PerformLayout();
			this.contextMenuStrip1.ResumeLayout(false);
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
