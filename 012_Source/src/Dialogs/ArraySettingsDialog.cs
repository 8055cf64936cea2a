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
    public class ArraySettingsDialog : Form
    {
        #region Members
        private List<string> raidLevels = new List<string>();
        #endregion

        #region Controls
        private Label labelRaidLevel;
        private ComboBox comboBoxRaidLevel;
        private Label labelDescription;
        private Label labelSpanLength;
        private NumericUpDown numericUpDownSpanLength;
        private CheckBox checkBoxBootable;
        private Label labelError;
        private Button buttonOK;
        private Button buttonCancel;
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
                if (comboBoxRaidLevel.SelectedIndex < 0)
                {
                    return null;
                }

                return raidLevels[comboBoxRaidLevel.SelectedIndex];
            }
            set
            {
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
                numericUpDownSpanLength.Minimum = Utilities.GetRaidMinimumDiskQty(level) / 2;
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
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

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.labelRaidLevel = new System.Windows.Forms.Label();
            this.comboBoxRaidLevel = new System.Windows.Forms.ComboBox();
            this.labelDescription = new System.Windows.Forms.Label();
            this.labelSpanLength = new System.Windows.Forms.Label();
            this.numericUpDownSpanLength = new System.Windows.Forms.NumericUpDown();
            this.checkBoxBootable = new System.Windows.Forms.CheckBox();
            this.labelError = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSpanLength)).BeginInit();
            this.SuspendLayout();
            // 
            // labelRaidLevel
            // 
            this.labelRaidLevel.Location = new System.Drawing.Point(12, 15);
            this.labelRaidLevel.Size = new System.Drawing.Size(100, 20);
            this.labelRaidLevel.Text = "RAID level:";
            // 
            // comboBoxRaidLevel
            // 
            this.comboBoxRaidLevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxRaidLevel.Location = new System.Drawing.Point(118, 12);
            this.comboBoxRaidLevel.Name = "comboBoxRaidLevel";
            this.comboBoxRaidLevel.Size = new System.Drawing.Size(250, 21);
            this.comboBoxRaidLevel.SelectedIndexChanged += new System.EventHandler(this.comboBoxRaidLevel_SelectedIndexChanged);
            // 
            // labelDescription
            // 
            this.labelDescription.Location = new System.Drawing.Point(12, 42);
            this.labelDescription.Size = new System.Drawing.Size(356, 45);
            // 
            // labelSpanLength
            // 
            this.labelSpanLength.Location = new System.Drawing.Point(12, 95);
            this.labelSpanLength.Size = new System.Drawing.Size(100, 20);
            this.labelSpanLength.Text = "Disks per span:";
            // 
            // numericUpDownSpanLength
            // 
            this.numericUpDownSpanLength.Enabled = false;
            this.numericUpDownSpanLength.Location = new System.Drawing.Point(118, 93);
            this.numericUpDownSpanLength.Maximum = new decimal(new int[] { 32, 0, 0, 0 });
            this.numericUpDownSpanLength.Minimum = new decimal(new int[] { 3, 0, 0, 0 });
            this.numericUpDownSpanLength.Name = "numericUpDownSpanLength";
            this.numericUpDownSpanLength.Size = new System.Drawing.Size(60, 20);
            this.numericUpDownSpanLength.Value = new decimal(new int[] { 3, 0, 0, 0 });
            // 
            // checkBoxBootable
            // 
            this.checkBoxBootable.Location = new System.Drawing.Point(15, 125);
            this.checkBoxBootable.Name = "checkBoxBootable";
            this.checkBoxBootable.Size = new System.Drawing.Size(250, 20);
            this.checkBoxBootable.Text = "Boot from this array";
            // 
            // labelError
            // 
            this.labelError.ForeColor = System.Drawing.Color.Red;
            this.labelError.Location = new System.Drawing.Point(12, 152);
            this.labelError.Size = new System.Drawing.Size(356, 20);
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(212, 180);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(293, 180);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // ArraySettingsDialog
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(380, 215);
            this.Controls.Add(this.labelRaidLevel);
            this.Controls.Add(this.comboBoxRaidLevel);
            this.Controls.Add(this.labelDescription);
            this.Controls.Add(this.labelSpanLength);
            this.Controls.Add(this.numericUpDownSpanLength);
            this.Controls.Add(this.checkBoxBootable);
            this.Controls.Add(this.labelError);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ArraySettingsDialog";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Array Settings";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSpanLength)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
