using System;
using System.Windows.Forms;

namespace Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder
{
    /// <summary>
    /// Dialog that asks how many disks to add to an array.
    /// </summary>
    public partial class DiskSettingsDialog : Form
    {
        #region Constructors
        public DiskSettingsDialog()
        {
            InitializeComponent();
            TopMost = true;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The number of disks to add.
        /// </summary>
        public int DiskQuantity
        {
            // The control allows only whole numbers from 1 to 64, so the cast never loses a
            // fraction or overflows.
            get { return (int)numericUpDownDiskQuantity.Value; }
        }
        #endregion

        #region Methods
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
