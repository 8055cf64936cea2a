namespace Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder
{
    partial class LogicalDriveSettingsDialog
    {
        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.radioButtonExactSize = new System.Windows.Forms.RadioButton();
            this.numericUpDownSize = new System.Windows.Forms.NumericUpDown();
            this.labelGigabytes = new System.Windows.Forms.Label();
            this.radioButtonPercentage = new System.Windows.Forms.RadioButton();
            this.numericUpDownPercent = new System.Windows.Forms.NumericUpDown();
            this.labelPercentRemaining = new System.Windows.Forms.Label();
            this.radioButtonMaximum = new System.Windows.Forms.RadioButton();
            this.groupBoxAdditionalOptions = new System.Windows.Forms.GroupBox();
            this.dataGridViewAdditionalOptions = new System.Windows.Forms.DataGridView();
            this.columnName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnSetting = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.columnDescription = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.labelError = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPercent)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewAdditionalOptions)).BeginInit();
            this.groupBoxAdditionalOptions.SuspendLayout();
            this.SuspendLayout();
            // 
            // radioButtonExactSize
            // 
            this.radioButtonExactSize.Location = new System.Drawing.Point(15, 12);
            this.radioButtonExactSize.Name = "radioButtonExactSize";
            this.radioButtonExactSize.Size = new System.Drawing.Size(130, 20);
            this.radioButtonExactSize.Text = "Size:";
            this.radioButtonExactSize.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // numericUpDownSize
            // 
            this.numericUpDownSize.Location = new System.Drawing.Point(150, 12);
            this.numericUpDownSize.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            this.numericUpDownSize.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownSize.Name = "numericUpDownSize";
            this.numericUpDownSize.Size = new System.Drawing.Size(90, 20);
            this.numericUpDownSize.Value = new decimal(new int[] { 100, 0, 0, 0 });
            // 
            // labelGigabytes
            // 
            this.labelGigabytes.Location = new System.Drawing.Point(246, 14);
            this.labelGigabytes.Size = new System.Drawing.Size(40, 20);
            this.labelGigabytes.Text = "GB";
            // 
            // radioButtonPercentage
            // 
            this.radioButtonPercentage.Location = new System.Drawing.Point(15, 40);
            this.radioButtonPercentage.Name = "radioButtonPercentage";
            this.radioButtonPercentage.Size = new System.Drawing.Size(130, 20);
            this.radioButtonPercentage.Text = "Percent of array:";
            this.radioButtonPercentage.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // numericUpDownPercent
            // 
            this.numericUpDownPercent.Location = new System.Drawing.Point(150, 40);
            this.numericUpDownPercent.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownPercent.Name = "numericUpDownPercent";
            this.numericUpDownPercent.Size = new System.Drawing.Size(90, 20);
            this.numericUpDownPercent.Value = new decimal(new int[] { 50, 0, 0, 0 });
            // 
            // labelPercentRemaining
            // 
            this.labelPercentRemaining.Location = new System.Drawing.Point(246, 42);
            this.labelPercentRemaining.Size = new System.Drawing.Size(200, 20);
            // 
            // radioButtonMaximum
            // 
            this.radioButtonMaximum.Location = new System.Drawing.Point(15, 68);
            this.radioButtonMaximum.Name = "radioButtonMaximum";
            this.radioButtonMaximum.Size = new System.Drawing.Size(300, 20);
            this.radioButtonMaximum.Text = "Use all remaining space";
            this.radioButtonMaximum.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // dataGridViewAdditionalOptions
            // 
            this.dataGridViewAdditionalOptions.AllowUserToAddRows = false;
            this.dataGridViewAdditionalOptions.AllowUserToDeleteRows = false;
            this.dataGridViewAdditionalOptions.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridViewAdditionalOptions.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.columnName,
            this.columnSetting,
            this.columnDescription});
            this.dataGridViewAdditionalOptions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridViewAdditionalOptions.Enabled = false;
            this.dataGridViewAdditionalOptions.Name = "dataGridViewAdditionalOptions";
            this.dataGridViewAdditionalOptions.RowHeadersVisible = false;
            // 
            // columnName
            // 
            this.columnName.HeaderText = "Option";
            this.columnName.Name = "columnName";
            this.columnName.ReadOnly = true;
            // 
            // columnSetting
            // 
            this.columnSetting.HeaderText = "Setting";
            this.columnSetting.Name = "columnSetting";
            // 
            // columnDescription
            // 
            this.columnDescription.HeaderText = "Description";
            this.columnDescription.Name = "columnDescription";
            this.columnDescription.ReadOnly = true;
            // 
            // groupBoxAdditionalOptions
            // 
            this.groupBoxAdditionalOptions.Controls.Add(this.dataGridViewAdditionalOptions);
            this.groupBoxAdditionalOptions.Location = new System.Drawing.Point(12, 96);
            this.groupBoxAdditionalOptions.Name = "groupBoxAdditionalOptions";
            this.groupBoxAdditionalOptions.Size = new System.Drawing.Size(446, 130);
            this.groupBoxAdditionalOptions.Text = "Additional options";
            this.groupBoxAdditionalOptions.Visible = false;
            // 
            // labelError
            // 
            this.labelError.ForeColor = System.Drawing.Color.Red;
            this.labelError.Location = new System.Drawing.Point(12, 232);
            this.labelError.Size = new System.Drawing.Size(446, 20);
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(302, 258);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(383, 258);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // LogicalDriveSettingsDialog
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(470, 293);
            this.Controls.Add(this.radioButtonExactSize);
            this.Controls.Add(this.numericUpDownSize);
            this.Controls.Add(this.labelGigabytes);
            this.Controls.Add(this.radioButtonPercentage);
            this.Controls.Add(this.numericUpDownPercent);
            this.Controls.Add(this.labelPercentRemaining);
            this.Controls.Add(this.radioButtonMaximum);
            this.Controls.Add(this.groupBoxAdditionalOptions);
            this.Controls.Add(this.labelError);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LogicalDriveSettingsDialog";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Logical Drive Settings";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSize)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPercent)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewAdditionalOptions)).EndInit();
            this.groupBoxAdditionalOptions.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.RadioButton radioButtonExactSize;
        private System.Windows.Forms.NumericUpDown numericUpDownSize;
        private System.Windows.Forms.Label labelGigabytes;
        private System.Windows.Forms.RadioButton radioButtonPercentage;
        private System.Windows.Forms.NumericUpDown numericUpDownPercent;
        private System.Windows.Forms.Label labelPercentRemaining;
        private System.Windows.Forms.RadioButton radioButtonMaximum;
        private System.Windows.Forms.GroupBox groupBoxAdditionalOptions;
        private System.Windows.Forms.DataGridView dataGridViewAdditionalOptions;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnName;
        private System.Windows.Forms.DataGridViewComboBoxColumn columnSetting;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnDescription;
        private System.Windows.Forms.Label labelError;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
    }
}
