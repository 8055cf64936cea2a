using System;
using System.Windows.Forms;

namespace Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder
{
    /// <summary>
    /// Dialog that lists tree nodes (e.g. the arrays a disk can move to) and lets the user pick one.
    /// </summary>
    public class TreeListPickerDialog : Form
    {
        #region Members
        private TreeNode selectedNode;
        #endregion

        #region Controls
        private TreeView treeViewContents;
        private Button buttonOK;
        private Button buttonCancel;
        #endregion

        #region Constructors
        public TreeListPickerDialog()
        {
            InitializeComponent();
            TopMost = true;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The nodes offered to the user.
        /// </summary>
        public TreeNodeCollection TreeContents
        {
            get { return treeViewContents.Nodes; }
        }

        /// <summary>
        /// The node the user picked (kept, as the list lets go of its selection when the dialog closes).
        /// </summary>
        public TreeNode SelectedNode
        {
            get { return selectedNode; }
        }
        #endregion

        #region Methods
        private void treeViewContents_AfterSelect(object sender, TreeViewEventArgs e)
        {
            selectedNode = e.Node;
            buttonOK.Enabled = selectedNode != null;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }
        #endregion

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.treeViewContents = new System.Windows.Forms.TreeView();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // treeViewContents
            // 
            this.treeViewContents.HideSelection = false;
            this.treeViewContents.Location = new System.Drawing.Point(12, 12);
            this.treeViewContents.Name = "treeViewContents";
            this.treeViewContents.Size = new System.Drawing.Size(296, 180);
            this.treeViewContents.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewContents_AfterSelect);
            // 
            // buttonOK
            // 
            this.buttonOK.Enabled = false;
            this.buttonOK.Location = new System.Drawing.Point(152, 200);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(233, 200);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // TreeListPickerDialog
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(320, 235);
            this.Controls.Add(this.treeViewContents);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TreeListPickerDialog";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select an Array";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
