namespace Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder
{
    partial class ArraySettingsDialog
    {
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

        private System.Windows.Forms.Label labelRaidLevel;
        private System.Windows.Forms.ComboBox comboBoxRaidLevel;
        private System.Windows.Forms.Label labelDescription;
        private System.Windows.Forms.Label labelSpanLength;
        private System.Windows.Forms.NumericUpDown numericUpDownSpanLength;
        private System.Windows.Forms.CheckBox checkBoxBootable;
        private System.Windows.Forms.Label labelError;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
    }
}
