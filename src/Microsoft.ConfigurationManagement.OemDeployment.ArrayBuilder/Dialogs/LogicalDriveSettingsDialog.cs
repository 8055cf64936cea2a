/*
 * Lets the caller set a logical drive's size in one of three ways: an exact size in GB, a
 * percentage of the array, or the maximum remaining space. It also holds a grid of vendor options
 * for the drive. Three radio buttons hold the chosen mode, and the Uses* properties read and write
 * those buttons directly. Set DrivePercentLimit before DrivePercent, because the percentage is
 * clamped to the limit. Set OemOptionsNode before OptionsValues, because filling the grid reads
 * that node. After OK, read back the Uses* flags, DriveSize and DrivePercent as invariant-culture
 * strings, and OptionsValues.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;
using Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties;

namespace Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder
{
    /// <summary>
    /// Dialog used to set the size of a logical drive (exact GB, percent of the array, or the maximum remaining space)
    /// and its vendor options.
    /// </summary>
    public partial class LogicalDriveSettingsDialog : Form
    {
        #region Members
        private XmlNode oemOptionsNode;
        #endregion

        #region Constructors
        public LogicalDriveSettingsDialog()
        {
            InitializeComponent();
            // The defaults let the full array be chosen and start in exact-size mode.
            DrivePercentLimit = 100;
            UsesExactSize = true;
            TopMost = true;
        }
        #endregion

        #region Properties
        public bool DrivePercentEnabled
        {
            set
            {
                radioButtonPercentage.Enabled = value;
                // Disabling a mode while it is checked moves the choice to exact size, so no
                // disabled button stays selected.
                if (!value && radioButtonPercentage.Checked)
                {
                    UsesExactSize = true;
                }
            }
        }

        public bool UsesMaximumEnabled
        {
            set
            {
                radioButtonMaximum.Enabled = value;
                if (!value && radioButtonMaximum.Checked)
                {
                    UsesExactSize = true;
                }
            }
        }

        public bool UsesMaximum
        {
            get { return radioButtonMaximum.Checked; }
            set { radioButtonMaximum.Checked = value; }
        }

        public bool UsesExactSize
        {
            get { return radioButtonExactSize.Checked; }
            set { radioButtonExactSize.Checked = value; }
        }

        public bool UsesPercentage
        {
            get { return radioButtonPercentage.Checked; }
            set { radioButtonPercentage.Checked = value; }
        }

        /// <summary>
        /// The percentage of the array that is still free for this drive.
        /// </summary>
        public decimal DrivePercentLimit
        {
            set
            {
                // The limit is clamped to 1..100, so 0 becomes 1 and 150 becomes 100. Lowering
                // Maximum below the current value also lowers that value, as NumericUpDown does.
                // For example, a limit of 30 makes 30 the largest settable percentage and shows 30
                // in the label.
                numericUpDownPercent.Maximum = Math.Max(1, Math.Min(100, value));
                labelPercentRemaining.Text = string.Format(CultureInfo.CurrentCulture, Resources.LogicalDriveSettings_PercentRemaining, numericUpDownPercent.Maximum);
            }
        }

        public string DrivePercent
        {
            get { return numericUpDownPercent.Value.ToString(CultureInfo.InvariantCulture); }
            // Unparsable text keeps the current value, and a number out of range is clamped to the
            // control's bounds.
            set { numericUpDownPercent.Value = ParseWithin(value, numericUpDownPercent); }
        }

        /// <summary>
        /// The size of the drive in GB.
        /// </summary>
        public string DriveSize
        {
            get { return numericUpDownSize.Value.ToString(CultureInfo.InvariantCulture); }
            set { numericUpDownSize.Value = ParseWithin(value, numericUpDownSize); }
        }

        public XmlNode OemOptionsNode
        {
            get { return oemOptionsNode; }
            set { oemOptionsNode = value; }
        }

        /// <summary>
        /// The LogicalDriveOptions chosen in the options grid; setting it fills the grid from OemOptionsNode.
        /// </summary>
        public XmlNode OptionsValues
        {
            get
            {
                // A disabled or empty grid gives null rather than an empty options node.
                if (dataGridViewAdditionalOptions.Enabled && dataGridViewAdditionalOptions.RowCount > 0)
                {
                    return Utilities.GetOptionsDataGridValues(dataGridViewAdditionalOptions, "LogicalDriveOptions");
                }

                return null;
            }
            set
            {
                // The grid is built from OemOptionsNode, so that node must be set first.
                dataGridViewAdditionalOptions = Utilities.FillOptionsDataGrid(dataGridViewAdditionalOptions, OemOptionsNode, value);
            }
        }

        public bool OptionsGridEnabled
        {
            set
            {
                dataGridViewAdditionalOptions.Enabled = value;
                groupBoxAdditionalOptions.Visible = value;
            }
        }
        #endregion

        #region Methods
        private static decimal ParseWithin(string value, NumericUpDown control)
        {
            decimal number;
            // Parsing uses the invariant culture with thousands separators allowed. For example,
            // "12.5" gives 12.5, "12,5" gives 125, and "abc" leaves the value unchanged.
            if (!decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out number))
            {
                return control.Value;
            }

            // With Minimum 0 and Maximum 100, "250" becomes 100 and "-5" becomes 0.
            return Math.Max(control.Minimum, Math.Min(control.Maximum, number));
        }

        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Only the numeric box of the chosen mode accepts input, and the Maximum mode needs
            // none.
            numericUpDownSize.Enabled = radioButtonExactSize.Checked;
            numericUpDownPercent.Enabled = radioButtonPercentage.Checked;
            // Any earlier validation message is cleared when the mode changes.
            labelError.Text = string.Empty;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // All three flags can be false, because setting a Uses* property to false unchecks its
            // button without checking another.
            if (!UsesExactSize && !UsesPercentage && !UsesMaximum)
            {
                labelError.Text = Resources.LogicalDriveSettings_Error_ErrorOnPage;
                return;
            }

            DialogResult = DialogResult.OK;
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }
        #endregion
    }
}
