/*
 * Lets the user pick a RAID level from the levels listed in a vendor configuration node, along
 * with a span length and a bootable flag. Setting ArrayLevelSettings fills raidLevels and the
 * combo box in step, so a combo index maps straight to a level code. Because ArrayLevelSelected's
 * setter only selects levels already loaded, set ArrayLevelSettings first. Choosing a level
 * updates the description, clears the error and enables the span-length box only for span levels.
 * OK closes the dialog only once a level is chosen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;
using Microsoft.ConfigurationManagement.IntegrationDevelopmentKit;
using Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties;

namespace Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder
{
    /// <summary>
    /// Dialog used to choose the RAID level, span length and bootable flag of a single array.
    /// </summary>
    public partial class ArraySettingsDialog : Form
    {
        #region Members
        /// <summary>
        /// Level codes in the same order as the combo box items, so index i of one always matches
        /// index i of the other.
        /// </summary>
        private List<string> raidLevels = new List<string>();
        #endregion

        #region Constructors
        public ArraySettingsDialog()
        {
            InitializeComponent();
            TopMost = true;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The RAID level code of the array ("0", "1", "5", "6", "10", "50", "60", "Dynamic").
        /// </summary>
        public string ArrayLevelSelected
        {
            get
            {
                // With no selection (index -1, as before levels are loaded or after they are
                // cleared) this gives null, which buttonOK_Click rejects.
                if (comboBoxRaidLevel.SelectedIndex < 0)
                {
                    return null;
                }

                return raidLevels[comboBoxRaidLevel.SelectedIndex];
            }
            set
            {
                // A value that is not among the loaded levels, null included, leaves the current
                // selection unchanged.
                int index = raidLevels.IndexOf(value);
                if (index >= 0)
                {
                    comboBoxRaidLevel.SelectedIndex = index;
                }
            }
        }

        /// <summary>
        /// The number of disks in each span; only RAID levels built of spans (50, 60) have one, the others give null.
        /// </summary>
        public string SpanLength
        {
            get
            {
                if (!IsSpanLevelSelected())
                {
                    return null;
                }

                return numericUpDownSpanLength.Value.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                decimal spanLength;
                // Text that is not a whole number, or that lies outside the control's current
                // Minimum..Maximum, is ignored instead of making NumericUpDown throw. Because
                // selecting a level can raise Minimum, set ArrayLevelSelected before this.
                if (decimal.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out spanLength) &&
                    spanLength >= numericUpDownSpanLength.Minimum && spanLength <= numericUpDownSpanLength.Maximum)
                {
                    numericUpDownSpanLength.Value = spanLength;
                }
            }
        }

        /// <summary>
        /// The number of spans a new array starts with: two for RAID levels built of spans, none otherwise.
        /// </summary>
        public string SpanDepth
        {
            get { return IsSpanLevelSelected() ? "2" : "0"; }
        }

        public bool IsBootable
        {
            get { return checkBoxBootable.Checked; }
            set { checkBoxBootable.Checked = value; }
        }

        /// <summary>
        /// The SupportedRaidLevels node of the vendor configuration: one RaidLevel child with a Name attribute per level offered.
        /// </summary>
        public XmlNode ArrayLevelSettings
        {
            set
            {
                // Both lists are cleared together to keep their indexes aligned. A null node, or
                // one with no RaidLevel children (the helper returns null then), leaves no levels
                // and shows the error.
                raidLevels.Clear();
                comboBoxRaidLevel.Items.Clear();

                XmlNodeList levelNodes = null;
                if (value != null)
                {
                    levelNodes = IntegrationKitUtilities.GetXmlNodeList(value, "./RaidLevel");
                }

                if (levelNodes == null)
                {
                    labelError.Text = Resources.ArraySettings_Error_RaidLevelsNotFound;
                    return;
                }

                foreach (XmlNode levelNode in levelNodes)
                {
                    string level = IntegrationKitUtilities.GetXmlAttribute(levelNode, "Name");
                    // Entries without a Name are skipped in both lists, keeping them aligned. The
                    // display text falls back to the raw code when no matching resource exists.
                    if (!string.IsNullOrEmpty(level))
                    {
                        raidLevels.Add(level);
                        comboBoxRaidLevel.Items.Add(GetRaidLevelText(level, "DisplayName") ?? level);
                    }
                }
            }
        }
        #endregion

        #region Methods
        private bool IsSpanLevelSelected()
        {
            string level = ArrayLevelSelected;
            return !string.IsNullOrEmpty(level) && Utilities.RaidRequiresSpan(level);
        }

        private static string GetRaidLevelText(string level, string suffix)
        {
            // Builds the resource key from the code; level "50" with suffix "Description" looks up
            // ArraySettings_RaidLevels_Raid50_Description, and GetString gives null when there is
            // no such entry.
            return Resources.ResourceManager.GetString("ArraySettings_RaidLevels_Raid" + level + "_" + suffix, Resources.Culture);
        }

        private void comboBoxRaidLevel_SelectedIndexChanged(object sender, EventArgs e)
        {
            string level = ArrayLevelSelected;
            labelDescription.Text = level == null ? string.Empty : GetRaidLevelText(level, "Description");
            labelError.Text = string.Empty;

            bool spans = IsSpanLevelSelected();
            numericUpDownSpanLength.Enabled = spans;
            if (spans)
            {
                // The span minimum is half the level's minimum disk count, so a level needing 6
                // disks allows spans of 3 or more. NumericUpDown raises Value if it falls below
                // the new Minimum.
                numericUpDownSpanLength.Minimum = Utilities.GetRaidMinimumDiskQty(level) / 2;
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // A missing level is the only case that blocks closing; the control already keeps the
            // span length within its range.
            if (ArrayLevelSelected == null)
            {
                labelError.Text = Resources.ArraySettings_Error_SelectAnArrayLevel;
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
