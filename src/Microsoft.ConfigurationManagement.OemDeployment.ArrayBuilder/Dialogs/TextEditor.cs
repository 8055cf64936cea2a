using System;
using System.Windows.Forms;

namespace Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder
{
    /// <summary>
    /// Simple text window used to show (or edit) the rule XML.
    /// </summary>
    public partial class TextEditor : Form
    {
        #region Constructors
        public TextEditor()
        {
            InitializeComponent();
        }
        #endregion

        #region Properties
        /// <summary>
        /// "readonly" shows the text without allowing changes.
        /// </summary>
        public string ActionType
        {
            // Case-insensitive match. Any other value, including null, leaves the text editable.
            set { textBoxEdit.ReadOnly = string.Compare(value, "readonly", StringComparison.OrdinalIgnoreCase) == 0; }
        }

        public string EditText
        {
            get { return textBoxEdit.Text; }
            set { textBoxEdit.Text = value; }
        }
        #endregion

        #region Methods
        private void buttonClose_Click(object sender, EventArgs e)
        {
            // Close is also the form's CancelButton, so Escape returns OK too, whether or not the
            // text changed.
            DialogResult = DialogResult.OK;
        }
        #endregion
    }
}
