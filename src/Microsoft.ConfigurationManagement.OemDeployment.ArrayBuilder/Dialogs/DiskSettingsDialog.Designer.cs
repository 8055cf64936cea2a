namespace Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder
{
    partial class DiskSettingsDialog
    {
        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.labelDiskQuantity = new System.Windows.Forms.Label();
            this.numericUpDownDiskQuantity = new System.Windows.Forms.NumericUpDown();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDiskQuantity)).BeginInit();
            this.SuspendLayout();
            // 
            // labelDiskQuantity
            // 
            this.labelDiskQuantity.Location = new System.Drawing.Point(12, 15);
            this.labelDiskQuantity.Size = new System.Drawing.Size(130, 20);
            this.labelDiskQuantity.Text = "Number of disks to add:";
            // 
            // numericUpDownDiskQuantity
            // 
            this.numericUpDownDiskQuantity.Location = new System.Drawing.Point(148, 13);
            this.numericUpDownDiskQuantity.Maximum = new decimal(new int[] { 64, 0, 0, 0 });
            this.numericUpDownDiskQuantity.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownDiskQuantity.Name = "numericUpDownDiskQuantity";
            this.numericUpDownDiskQuantity.Size = new System.Drawing.Size(60, 20);
            this.numericUpDownDiskQuantity.Value = new decimal(new int[] { 2, 0, 0, 0 });
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(52, 48);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(133, 48);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // DiskSettingsDialog
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(220, 83);
            this.Controls.Add(this.labelDiskQuantity);
            this.Controls.Add(this.numericUpDownDiskQuantity);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DiskSettingsDialog";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Add Disks";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDiskQuantity)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label labelDiskQuantity;
        private System.Windows.Forms.NumericUpDown numericUpDownDiskQuantity;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
    }
}
