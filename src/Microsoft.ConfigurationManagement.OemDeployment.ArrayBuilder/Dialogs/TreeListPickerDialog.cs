using System;
using System.Windows.Forms;

namespace Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder
{
    /// <summary>
    /// Dialog that lists tree nodes (e.g. the arrays a disk can move to) and lets the user pick one.
    /// </summary>
    public partial class TreeListPickerDialog : Form
    {
        #region Members
        private TreeNode selectedNode;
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
        /// <summary>
        /// The node is kept in a field because the dialog hands it back through SelectedNode. OK
        /// starts disabled and is enabled only once a node has been picked, so OK never leaves
        /// SelectedNode null.
        /// </summary>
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
    }
}
