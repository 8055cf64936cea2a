namespace Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder
{
    partial class ControllerSettingsDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControllerSettingsDialog));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.radioButtonMatchAny = new System.Windows.Forms.RadioButton();
            this.radioButtonMatchAllRemaining = new System.Windows.Forms.RadioButton();
            this.radioButtonConfigureEmbedded = new System.Windows.Forms.RadioButton();
            this.radioButtonConfigureSlot = new System.Windows.Forms.RadioButton();
            this.textBoxSlotNumber = new System.Windows.Forms.TextBox();
            this.comboBoxDiskMatchType = new System.Windows.Forms.ComboBox();
            this.labelPhysicalLocationGroup = new System.Windows.Forms.Label();
            this.groupBoxControllerConfiguration = new System.Windows.Forms.GroupBox();
            this.labelMatchAnyDisks = new System.Windows.Forms.Label();
            this.groupBoxVariableMatching = new System.Windows.Forms.GroupBox();
            this.lblVarMatching = new System.Windows.Forms.Label();
            this.textBoxVariableValue = new System.Windows.Forms.TextBox();
            this.textBoxVariableName = new System.Windows.Forms.TextBox();
            this.comboBoxVariableCompareRules = new System.Windows.Forms.ComboBox();
            this.checkBoxApplyWhenVariable = new System.Windows.Forms.CheckBox();
            this.dataGridViewAdditionalOptions = new System.Windows.Forms.DataGridView();
            this.ColumnName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnSetting = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.ColumnDescription = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.groupBoxAdditionalOptions = new System.Windows.Forms.GroupBox();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).BeginInit();
            this.groupBoxControllerConfiguration.SuspendLayout();
            this.groupBoxVariableMatching.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewAdditionalOptions)).BeginInit();
            this.groupBoxAdditionalOptions.SuspendLayout();
            this.SuspendLayout();
            // 
            // numericUpDown1
            // 
            resources.ApplyResources(this.numericUpDown1, "numericUpDown1");
            this.numericUpDown1.Maximum = new decimal(new int[] {99,0,0,0});
            this.numericUpDown1.Name = "numericUpDown1";
            this.numericUpDown1.Value = new decimal(new int[] {1,0,0,0});
            this.numericUpDown1.ValueChanged += new System.EventHandler(this.numericUpDown1_ValueChanged);
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // radioButtonMatchAny
            // 
            resources.ApplyResources(this.radioButtonMatchAny, "radioButtonMatchAny");
            this.radioButtonMatchAny.Name = "radioButtonMatchAny";
            this.radioButtonMatchAny.TabStop = true;
            this.radioButtonMatchAny.UseVisualStyleBackColor = true;
            this.radioButtonMatchAny.CheckedChanged += new System.EventHandler(this.radioButtonMatchAny_CheckedChanged);
            // 
            // radioButtonMatchAllRemaining
            // 
            resources.ApplyResources(this.radioButtonMatchAllRemaining, "radioButtonMatchAllRemaining");
            this.radioButtonMatchAllRemaining.Checked = true;
            this.radioButtonMatchAllRemaining.Name = "radioButtonMatchAllRemaining";
            this.radioButtonMatchAllRemaining.TabStop = true;
            this.radioButtonMatchAllRemaining.UseVisualStyleBackColor = true;
            this.radioButtonMatchAllRemaining.CheckedChanged += new System.EventHandler(this.radioButtonMatchAllRemaining_CheckedChanged);
            // 
            // radioButtonConfigureEmbedded
            // 
            resources.ApplyResources(this.radioButtonConfigureEmbedded, "radioButtonConfigureEmbedded");
            this.radioButtonConfigureEmbedded.Name = "radioButtonConfigureEmbedded";
            this.radioButtonConfigureEmbedded.TabStop = true;
            this.radioButtonConfigureEmbedded.UseVisualStyleBackColor = true;
            this.radioButtonConfigureEmbedded.CheckedChanged += new System.EventHandler(this.radioButtonConfigureEmbedded_CheckedChanged);
            // 
            // radioButtonConfigureSlot
            // 
            resources.ApplyResources(this.radioButtonConfigureSlot, "radioButtonConfigureSlot");
            this.radioButtonConfigureSlot.Name = "radioButtonConfigureSlot";
            this.radioButtonConfigureSlot.TabStop = true;
            this.radioButtonConfigureSlot.UseVisualStyleBackColor = true;
            this.radioButtonConfigureSlot.CheckedChanged += new System.EventHandler(this.radioButtonConfigureSlot_CheckedChanged);
            // 
            // textBoxSlotNumber
            // 
            resources.ApplyResources(this.textBoxSlotNumber, "textBoxSlotNumber");
            this.textBoxSlotNumber.Name = "textBoxSlotNumber";
            this.textBoxSlotNumber.TextChanged += new System.EventHandler(this.textBoxSlotNumber_TextChanged);
            // 
            // comboBoxDiskMatchType
            // 
            this.comboBoxDiskMatchType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxDiskMatchType, "comboBoxDiskMatchType");
            this.comboBoxDiskMatchType.FormattingEnabled = true;
            this.comboBoxDiskMatchType.Name = "comboBoxDiskMatchType";
            this.comboBoxDiskMatchType.SelectedIndexChanged += new System.EventHandler(this.comboBoxDiskMatchType_SelectedIndexChanged);
            // 
            // labelPhysicalLocationGroup
            // 
            resources.ApplyResources(this.labelPhysicalLocationGroup, "labelPhysicalLocationGroup");
            this.labelPhysicalLocationGroup.Name = "labelPhysicalLocationGroup";
            // 
            // groupBoxControllerConfiguration
            // 
            resources.ApplyResources(this.groupBoxControllerConfiguration, "groupBoxControllerConfiguration");
            this.groupBoxControllerConfiguration.Controls.Add(this.radioButtonConfigureEmbedded);
            this.groupBoxControllerConfiguration.Controls.Add(this.labelMatchAnyDisks);
            this.groupBoxControllerConfiguration.Controls.Add(this.numericUpDown1);
            this.groupBoxControllerConfiguration.Controls.Add(this.comboBoxDiskMatchType);
            this.groupBoxControllerConfiguration.Controls.Add(this.radioButtonMatchAny);
            this.groupBoxControllerConfiguration.Controls.Add(this.textBoxSlotNumber);
            this.groupBoxControllerConfiguration.Controls.Add(this.radioButtonMatchAllRemaining);
            this.groupBoxControllerConfiguration.Controls.Add(this.radioButtonConfigureSlot);
            this.groupBoxControllerConfiguration.Name = "groupBoxControllerConfiguration";
            this.groupBoxControllerConfiguration.TabStop = false;
            // 
            // labelMatchAnyDisks
            // 
            resources.ApplyResources(this.labelMatchAnyDisks, "labelMatchAnyDisks");
            this.labelMatchAnyDisks.Name = "labelMatchAnyDisks";
            // 
            // groupBoxVariableMatching
            // 
            resources.ApplyResources(this.groupBoxVariableMatching, "groupBoxVariableMatching");
            this.groupBoxVariableMatching.Controls.Add(this.lblVarMatching);
            this.groupBoxVariableMatching.Controls.Add(this.textBoxVariableValue);
            this.groupBoxVariableMatching.Controls.Add(this.textBoxVariableName);
            this.groupBoxVariableMatching.Controls.Add(this.comboBoxVariableCompareRules);
            this.groupBoxVariableMatching.Controls.Add(this.checkBoxApplyWhenVariable);
            this.groupBoxVariableMatching.Name = "groupBoxVariableMatching";
            this.groupBoxVariableMatching.TabStop = false;
            // 
            // lblVarMatching
            // 
            resources.ApplyResources(this.lblVarMatching, "lblVarMatching");
            this.lblVarMatching.Name = "lblVarMatching";
            // 
            // textBoxVariableValue
            // 
            resources.ApplyResources(this.textBoxVariableValue, "textBoxVariableValue");
            this.textBoxVariableValue.Name = "textBoxVariableValue";
            this.textBoxVariableValue.TextChanged += new System.EventHandler(this.textBoxVariableValue_TextChanged);
            this.textBoxVariableValue.Leave += new System.EventHandler(this.textBoxVariableValue_Leave);
            this.textBoxVariableValue.Enter += new System.EventHandler(this.textBoxVariableValue_Enter);
            // 
            // textBoxVariableName
            // 
            resources.ApplyResources(this.textBoxVariableName, "textBoxVariableName");
            this.textBoxVariableName.Name = "textBoxVariableName";
            this.textBoxVariableName.TextChanged += new System.EventHandler(this.textBoxVariableName_TextChanged);
            this.textBoxVariableName.Leave += new System.EventHandler(this.textBoxVariableName_Leave);
            this.textBoxVariableName.Enter += new System.EventHandler(this.textBoxVariableName_Enter);
            // 
            // comboBoxVariableCompareRules
            // 
            this.comboBoxVariableCompareRules.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxVariableCompareRules, "comboBoxVariableCompareRules");
            this.comboBoxVariableCompareRules.FormattingEnabled = true;
            this.comboBoxVariableCompareRules.Name = "comboBoxVariableCompareRules";
            this.comboBoxVariableCompareRules.SelectedIndexChanged += new System.EventHandler(this.comboBoxVariableCompareRules_SelectedIndexChanged);
            // 
            // checkBoxApplyWhenVariable
            // 
            resources.ApplyResources(this.checkBoxApplyWhenVariable, "checkBoxApplyWhenVariable");
            this.checkBoxApplyWhenVariable.Name = "checkBoxApplyWhenVariable";
            this.checkBoxApplyWhenVariable.UseVisualStyleBackColor = true;
            this.checkBoxApplyWhenVariable.CheckedChanged += new System.EventHandler(this.checkBoxApplyWhenVariable_CheckedChanged);
            // 
            // dataGridViewAdditionalOptions
            // 
            this.dataGridViewAdditionalOptions.AllowUserToAddRows = false;
            this.dataGridViewAdditionalOptions.AllowUserToDeleteRows = false;
            resources.ApplyResources(this.dataGridViewAdditionalOptions, "dataGridViewAdditionalOptions");
            this.dataGridViewAdditionalOptions.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridViewAdditionalOptions.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewAdditionalOptions.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridViewAdditionalOptions.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewAdditionalOptions.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnName,
            this.ColumnSetting,
            this.ColumnDescription});
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridViewAdditionalOptions.DefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridViewAdditionalOptions.MultiSelect = false;
            this.dataGridViewAdditionalOptions.Name = "dataGridViewAdditionalOptions";
            this.dataGridViewAdditionalOptions.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewAdditionalOptions.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.dataGridViewAdditionalOptions.RowHeadersVisible = false;
            this.dataGridViewAdditionalOptions.RowTemplate.Height = 25;
            // 
            // ColumnName
            // 
            resources.ApplyResources(this.ColumnName, "ColumnName");
            this.ColumnName.Name = "ColumnName";
            this.ColumnName.ReadOnly = true;
            // 
            // ColumnSetting
            // 
            resources.ApplyResources(this.ColumnSetting, "ColumnSetting");
            this.ColumnSetting.MaxDropDownItems = 99;
            this.ColumnSetting.Name = "ColumnSetting";
            // 
            // ColumnDescription
            // 
            resources.ApplyResources(this.ColumnDescription, "ColumnDescription");
            this.ColumnDescription.Name = "ColumnDescription";
            this.ColumnDescription.ReadOnly = true;
            // 
            // groupBoxAdditionalOptions
            // 
            resources.ApplyResources(this.groupBoxAdditionalOptions, "groupBoxAdditionalOptions");
            this.groupBoxAdditionalOptions.Controls.Add(this.dataGridViewAdditionalOptions);
            this.groupBoxAdditionalOptions.Name = "groupBoxAdditionalOptions";
            this.groupBoxAdditionalOptions.TabStop = false;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.groupBoxVariableMatching);
            this.Controls.Add(this.groupBoxControllerConfiguration);
            this.Controls.Add(this.labelPhysicalLocationGroup);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.groupBoxAdditionalOptions);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ControllerSettingsDialog";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
            this.groupBoxControllerConfiguration.ResumeLayout(false);
            this.groupBoxControllerConfiguration.PerformLayout();
            this.groupBoxVariableMatching.ResumeLayout(false);
            this.groupBoxVariableMatching.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewAdditionalOptions)).EndInit();
            this.groupBoxAdditionalOptions.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton radioButtonMatchAny;
        private System.Windows.Forms.RadioButton radioButtonMatchAllRemaining;
        private System.Windows.Forms.RadioButton radioButtonConfigureEmbedded;
        private System.Windows.Forms.RadioButton radioButtonConfigureSlot;
        private System.Windows.Forms.TextBox textBoxSlotNumber;
        private System.Windows.Forms.NumericUpDown numericUpDown1;
        private System.Windows.Forms.ComboBox comboBoxDiskMatchType;
        private System.Windows.Forms.Label labelMatchAnyDisks;
        private System.Windows.Forms.Label labelPhysicalLocationGroup;
        private System.Windows.Forms.GroupBox groupBoxControllerConfiguration;
        private System.Windows.Forms.TextBox textBoxVariableValue;
        private System.Windows.Forms.TextBox textBoxVariableName;
        private System.Windows.Forms.ComboBox comboBoxVariableCompareRules;
        private System.Windows.Forms.CheckBox checkBoxApplyWhenVariable;
        private System.Windows.Forms.Label lblVarMatching;
        private System.Windows.Forms.GroupBox groupBoxVariableMatching;
        private System.Windows.Forms.GroupBox groupBoxAdditionalOptions;
        private System.Windows.Forms.DataGridView dataGridViewAdditionalOptions;
        private System.Windows.Forms.ErrorProvider epSlotNumber;
        private System.Windows.Forms.ErrorProvider epVariableName;
        private System.Windows.Forms.ErrorProvider epVariableValue;
        private System.Windows.Forms.ErrorProvider epVariableComparison;
        private System.Windows.Forms.ErrorProvider epAdditionalOptions;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnName;
        private System.Windows.Forms.DataGridViewComboBoxColumn ColumnSetting;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnDescription;
    }
}
