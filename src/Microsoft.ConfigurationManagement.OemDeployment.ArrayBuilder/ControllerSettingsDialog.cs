/*
 * Edits a single controller-matching rule in a fixed-size modal dialog. The rule picks disks as
 * embedded, by slot number, by a disk count with an exact or at-least match, or as all remaining
 * disks, and can add an optional condition made of a variable name, a comparison rule and a value,
 * plus a grid of extra options filled from XML. Callers set the public properties before showing
 * the dialog and read them back after OK. Each control change enables or disables related controls
 * and reruns ValidateControllerSelection or ValidateVariableMatching, which store messages in
 * per-control error providers. buttonOK_Click only reads those stored messages, and OemOptionsNode
 * must be assigned before OptionsValues.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.ConfigurationManagement.IntegrationDevelopmentKit;
using Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties;
using System.Xml;
using System.Globalization;
using System.Reflection;

namespace Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder
{
	public partial class ControllerSettingsDialog : Form
	{
		#region Members		

        /// <summary>
        /// XML held for the OptionsValues setter, which passes it to Utilities.FillOptionsDataGrid
        /// together with the selected values; nothing else in the class reads it.
        /// </summary>
        private XmlNode oemOptionsNode = null;
		#endregion

		#region Constructors

		/// <summary>
		/// SetupErrorProvider must run before the two Fill methods: they set SelectedItem and Text,
		/// which raise the change handlers wired in InitializeComponent, and those handlers call
		/// validators that use the error providers.
		/// </summary>
		public ControllerSettingsDialog()
		{
			InitializeComponent();
            SetupErrorProvider();
            FillComboDriveMatchType();
            FillVariableControls();
   
            // Keeps the dialog above other windows while it is open.
            TopMost = true;
		}

		#endregion

		#region Properties

        public string DiskQuantity
        {
            get
            {
                // A disabled count reports "0", even though numericUpDown1_ValueChanged keeps the
                // control itself at 1 or more. The invariant culture keeps the text free of
                // culture-specific formatting, so a value of 3 comes back as "3".
                if (numericUpDown1.Enabled)
                {
                    return numericUpDown1.Value.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    return "0";
                }
            }
            set
            {
                decimal diskQuantity;
                // Text that does not parse leaves the current value unchanged. The parse uses the
                // current culture, and the result must lie within the control's range of 0 to 99,
                // because NumericUpDown throws for values outside it. A parsed 0 is then raised to
                // 1 by the ValueChanged handler.
                if (decimal.TryParse(value, out diskQuantity))
                {
                    numericUpDown1.Value = diskQuantity;
                }
            }
        }

        public bool IsMatchAllRemainingSelected
        {
            get
            {
                return radioButtonMatchAllRemaining.Checked;
            }
            set
            {
                radioButtonMatchAllRemaining.Checked = value;
            }
        }

        public bool IsMatchAnySelected
        {
            get
            {
                return radioButtonMatchAny.Checked;
            }
            set
            {
                radioButtonMatchAny.Checked = value;
            }
        }

        /// <summary>
        /// Disabling the all-remaining option also selects match-any, so a disabled radio button is
        /// never the checked one.
        /// </summary>
        public bool IsMatchAllRemainingEnabled
        {
            get
            {
                return radioButtonMatchAllRemaining.Enabled;
            }
            set
            {
                radioButtonMatchAllRemaining.Enabled = value;
                if(value == false)
                {
                    // Checking match-any unchecks the other radio buttons in the same group box,
                    // and its CheckedChanged handler enables the match type combo and the count.
                    IsMatchAnySelected = true;
                }
            }
        }

        public bool IsMatchEmbeddedEnabled
        {
            get
            {
                return radioButtonConfigureEmbedded.Enabled;
            }
            set
            {
                radioButtonConfigureEmbedded.Enabled = value;
            }
        }

        public bool IsMatchEmbeddedSelected
        {
            get
            {
                return radioButtonConfigureEmbedded.Checked;
            }
            set
            {
                radioButtonConfigureEmbedded.Checked = value;
            }
        }

        public string SlotNumber
        {
            get
            {
                return textBoxSlotNumber.Text;
            }
            set
            {
                textBoxSlotNumber.Text = value;
            }
        }

        public bool IsMatchSlotSelected
        {
            get
            {
                return radioButtonConfigureSlot.Checked;
            }
            set
            {
                radioButtonConfigureSlot.Checked = value;
            }
        }

        /// <summary>
        /// The setter needs the localized text that FillComboDriveMatchType added, for example the
        /// localized form of "Exactly". Any string not in the list leaves the current selection as
        /// it is.
        /// </summary>
        public string DiskMatchType
        {
            get
            {
                return IntegrationKitUtilities.GetComboBoxControlValue(comboBoxDiskMatchType);
            }
            set
            {
                if (comboBoxDiskMatchType.Items.Contains(value))
                {
                    comboBoxDiskMatchType.SelectedItem = value;
                }
            }
        }

        public string VariableName
        {
            get
            {
                return textBoxVariableName.Text;
            }
            set
            {
                textBoxVariableName.Text = value;
            }
        }

        public string VariableValue
        {
            get
            {
                return textBoxVariableValue.Text;
            }
            set
            {
                textBoxVariableValue.Text = value;
            }
        }

        /// <summary>
        /// Converts between the combo's localized display text and the operator name used outside
        /// the dialog. The setter selects nothing if the conversion gives null or empty text, or
        /// text that is not in the list, such as an unknown operator.
        /// </summary>
        public String VariableComparisonSelectedType
        {
            get
            {
                string selType = IntegrationKitUtilities.GetComboBoxControlValue(comboBoxVariableCompareRules);
                string returnValue = IntegrationKitUtilities.ConvertLocalizedOperatorToEnumString(selType); 
                return returnValue;

            }
            set
            {
                string convertedValue = IntegrationKitUtilities.GetLocalizedOperator(value);

                if ((string.IsNullOrEmpty(convertedValue) == false) && (comboBoxVariableCompareRules.Items.Contains(convertedValue)))
                {
                    comboBoxVariableCompareRules.SelectedItem = convertedValue;
                }
            }
        }

        /// <summary>
        /// Only false has an effect: it hides the controller group and options grid, moves the
        /// variable group to the top-left corner and shrinks the form. Assigning true does nothing.
        /// </summary>
        public bool IsControllerSettingsEnabled
        {
            get
            {
                return  groupBoxControllerConfiguration.Visible;
            }
            set
            {
                if (value == false)
                {
                    groupBoxAdditionalOptions.Visible = false;
                    dataGridViewAdditionalOptions.Visible = false;

                    //hide all the components belonging to Controller Config

                    textBoxSlotNumber.Visible        = false;
                    radioButtonConfigureEmbedded.Visible = false;                    
                    radioButtonConfigureSlot.Visible = false;
                    radioButtonMatchAllRemaining.Visible = false;
                    radioButtonMatchAny.Visible       = false;
                    comboBoxDiskMatchType.Visible      = false;
                    numericUpDown1.Visible            = false;
                    groupBoxControllerConfiguration.Visible = false;

                    // Re-position the Group-box containing Variable configuration settings.
                    System.Drawing.Point newPosition = new System.Drawing.Point(12, 12);
                    groupBoxVariableMatching.Location = newPosition;

                    //and reduce the size

                    this.Height = this.Height - 135;
                                      
                }

            }
        }

        /// <summary>
        /// Only false has an effect: it hides the variable group and the options grid and removes
        /// 200 pixels from the height each time it is assigned.
        /// </summary>
        public bool IsNonControllerSettingsEnabled
        {
            get
            {
                return groupBoxAdditionalOptions.Visible;
            }
            set
            {
                if (value == false)
                {
                    groupBoxVariableMatching.Visible = false;

                    // hide additional options
                    groupBoxAdditionalOptions.Visible = false;
                    dataGridViewAdditionalOptions.Visible = false;

                    //and reduce the size

                    this.Height = this.Height - 200;

                }
            }
        }

        public bool IsVariableMatchingSelected
        {
            get
            {
                return checkBoxApplyWhenVariable.Checked;
            }
            set
            {
                checkBoxApplyWhenVariable.Checked = value;
            }
        }

        public bool IsVariableMatchingEnabled
        {
            get
            {
                return checkBoxApplyWhenVariable.Enabled;
            }
            set
            {
                checkBoxApplyWhenVariable.Enabled = value;
            }
        }

        /// <summary>
        /// Both branches set a fixed height of 335 or 464. An assignment made after
        /// IsControllerSettingsEnabled or IsNonControllerSettingsEnabled therefore replaces the
        /// height those setters reduced.
        /// </summary>
        public bool IsOptionsGridEnabled
        {
            get 
            {
                return dataGridViewAdditionalOptions.Enabled;
            }
            set
            {
                if (value == false)
                {
                    dataGridViewAdditionalOptions.Enabled = false;
                    dataGridViewAdditionalOptions.Visible = false;
                    groupBoxAdditionalOptions.Visible    = false;
                    this.Height = 335;
                }

                if (value == true)
                {
                    dataGridViewAdditionalOptions.Enabled = true;
                    dataGridViewAdditionalOptions.Visible = true;
                    groupBoxAdditionalOptions.Visible     = true;
                    this.Height = 464;
                }
            }
        }

        public XmlNode OptionsValues
        {
            get
            {
                // Returns null when the grid is disabled or has no rows, so callers must handle a
                // missing options node.
                if (dataGridViewAdditionalOptions.Enabled && (dataGridViewAdditionalOptions.RowCount > 0))
                {
                    return Utilities.GetOptionsDataGridValues(dataGridViewAdditionalOptions, "ControllerOptions");
                }

                return null;
            }
            // Reads OemOptionsNode at the time of assignment, so that property must already be
            // set. The grid field is replaced by whatever FillOptionsDataGrid returns.
            set
            {
                // send in the node so FillDataGrid can find out the selected values. 
                dataGridViewAdditionalOptions = Utilities.FillOptionsDataGrid(dataGridViewAdditionalOptions, OemOptionsNode, value); // send settings.XmlNode
            }
        }

        public XmlNode OemOptionsNode
        {
            get
            {
                return oemOptionsNode;
            }
            set
            {
                oemOptionsNode = value;
            }
        }

        public string DialogTitle
        {
            get
            {
                return this.Text;
            }
            set
            {
                this.Text = value;
            }
        }
		#endregion
        
        #region MethodsAndEvents		

        /// <summary>
        /// Offers the two count match types in localized form and preselects "Exactly". Selecting
        /// it raises SelectedIndexChanged, which runs ValidateControllerSelection.
        /// </summary>
        private void FillComboDriveMatchType()
        {
            comboBoxDiskMatchType.Items.Add(IntegrationKitUtilities.GetLocalizedOperator("Exactly"));
            comboBoxDiskMatchType.Items.Add(IntegrationKitUtilities.GetLocalizedOperator("AtLeast"));
            comboBoxDiskMatchType.SelectedItem = IntegrationKitUtilities.GetLocalizedOperator("Exactly");
        }



        private void FillVariableControls()
        {
            // The placeholder is item 0. ValidateVariableMatching treats SelectedIndex 0 as no
            // rule chosen, so the placeholder must stay first.
            comboBoxVariableCompareRules.Items.Add(Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties.Resources.ArrayBuilder_Text_Select);
            comboBoxVariableCompareRules.Items.Add(IntegrationKitUtilities.GetLocalizedOperator("Equals"));
            comboBoxVariableCompareRules.Items.Add(IntegrationKitUtilities.GetLocalizedOperator("NotEquals"));
            comboBoxVariableCompareRules.Items.Add(IntegrationKitUtilities.GetLocalizedOperator("GreaterThan"));
            comboBoxVariableCompareRules.Items.Add(IntegrationKitUtilities.GetLocalizedOperator("GreaterEquals"));
            comboBoxVariableCompareRules.Items.Add(IntegrationKitUtilities.GetLocalizedOperator("LessThan"));
            comboBoxVariableCompareRules.Items.Add(IntegrationKitUtilities.GetLocalizedOperator("LessEquals"));
            comboBoxVariableCompareRules.Items.Add(IntegrationKitUtilities.GetLocalizedOperator("BeginsWith"));
            comboBoxVariableCompareRules.Items.Add(IntegrationKitUtilities.GetLocalizedOperator("NotBeginsWith"));
            comboBoxVariableCompareRules.Items.Add(IntegrationKitUtilities.GetLocalizedOperator("EndsWith"));
            comboBoxVariableCompareRules.Items.Add(IntegrationKitUtilities.GetLocalizedOperator("NotEndsWith"));
            comboBoxVariableCompareRules.Items.Add(IntegrationKitUtilities.GetLocalizedOperator("Contains"));
            comboBoxVariableCompareRules.Items.Add(IntegrationKitUtilities.GetLocalizedOperator("NotContains"));
            // "IsNull" is the one rule that needs no value; the handlers disable and clear the
            // value box when it is chosen.
            comboBoxVariableCompareRules.Items.Add(IntegrationKitUtilities.GetLocalizedOperator("IsNull"));

            comboBoxVariableCompareRules.SelectedItem = Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties.Resources.ArrayBuilder_Text_Select;  

            // Both boxes start with placeholder text. The Enter and Leave handlers clear and
            // restore it, and the validators treat it, compared ignoring case, the same as an
            // empty box.
            textBoxVariableName.Text = Resources.VariableSettings_Text_DefaultVariableName;

            textBoxVariableValue.Text = Resources.VariableSettings_Text_DefaultVariableValue;
        }

		/// <summary>
		/// Does not revalidate. It relies on the messages the change handlers last stored in the
		/// error providers.
		/// </summary>
		private void buttonOK_Click(object sender, EventArgs e)
		{
			if (!AllControlsAreValid())
			{
				// The dialog stays open, so the user can correct the fields marked with error
				// icons.
				Utilities.ShowNotificationMessage(Resources.ArraySettings_Error_InvalidControlsOnPage, Resources.Text_Error);
				this.Focus();
				return;
			}

			// Setting DialogResult on a dialog shown modally closes it, and the caller then reads
			// the properties.
			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// The form has no control box, so this button and OK are the only ways to close it.
		/// </summary>
		private void buttonCancel_Click(object sender, EventArgs e)
		{
            DialogResult = DialogResult.Cancel;
		}

        /// <summary>
        /// Each radio button in the group raises CheckedChanged both when it becomes checked and
        /// when it becomes unchecked. The guarded block acts only on the newly checked one, while
        /// validation runs in either case, so a slot error is cleared as soon as slot mode is left.
        /// </summary>
        private void radioButtonConfigureEmbedded_CheckedChanged(object sender, EventArgs e)
        {
            buttonOK.Enabled = true;
            if (radioButtonConfigureEmbedded.Checked)
            {
                textBoxSlotNumber.Enabled = false;
                textBoxSlotNumber.Text = string.Empty;
                comboBoxDiskMatchType.Enabled = false;
                numericUpDown1.Enabled = false;
                // The control accepts 0, but numericUpDown1_ValueChanged immediately raises it
                // back to 1; DiskQuantity still reports "0" because the count is disabled.
                numericUpDown1.Value = 0;
            }
            ValidateControllerSelection();
        }

        private void radioButtonConfigureSlot_CheckedChanged(object sender, EventArgs e)
        {
            buttonOK.Enabled = true;
            if (radioButtonConfigureSlot.Checked)
            {
                numericUpDown1.Enabled = false;
                comboBoxDiskMatchType.Enabled = false;
                textBoxSlotNumber.Enabled = true;
                // Resets the count to 1; the slot number box is enabled and left with whatever
                // text it had.
                numericUpDown1.Value = 1;
            }
            ValidateControllerSelection();
        }

        /// <summary>
        /// Match-any is the only mode that enables both the match type and the count, so
        /// DiskQuantity returns the spinner value only in this mode.
        /// </summary>
        private void radioButtonMatchAny_CheckedChanged(object sender, EventArgs e)
        {
            buttonOK.Enabled = true;
            if (radioButtonMatchAny.Checked)
            {
                comboBoxDiskMatchType.Enabled = true;    
                textBoxSlotNumber.Enabled = false;
                textBoxSlotNumber.Text = string.Empty;
                numericUpDown1.Enabled = true;
            }
            ValidateControllerSelection();
        }

        /// <summary>
        /// Disables and clears the same controls as embedded mode, so DiskQuantity reports "0".
        /// </summary>
        private void radioButtonMatchAllRemaining_CheckedChanged(object sender, EventArgs e)
        {
            buttonOK.Enabled = true;
            if (radioButtonMatchAllRemaining.Checked)
            {
                textBoxSlotNumber.Enabled = false;
                textBoxSlotNumber.Text = string.Empty;
                comboBoxDiskMatchType.Enabled = false;
                numericUpDown1.Enabled = false;
                numericUpDown1.Value = 0;
            }
            ValidateControllerSelection();
        }

        private void textBoxVariableName_TextChanged(object sender, EventArgs e)
        {            
            ValidateVariableMatching();
        }

        /// <summary>
        /// Runs when the user or a property setter changes the rule. It keeps the value box in step
        /// with the rule and then revalidates.
        /// </summary>
        private void comboBoxVariableCompareRules_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Compares the display text with the localized "IsNull" text, ignoring case.
            if (string.Compare(IntegrationKitUtilities.GetComboBoxControlValue(comboBoxVariableCompareRules), IntegrationKitUtilities.GetLocalizedOperator("IsNull"), StringComparison.OrdinalIgnoreCase) == 0)
            {
                textBoxVariableValue.Enabled = false;
                textBoxVariableValue.Text = string.Empty;
            }
            else
            {
                // Puts the placeholder back if an earlier IsNull choice left the box empty.
                if (string.IsNullOrEmpty(textBoxVariableValue.Text) || (string.Compare(textBoxVariableValue.Text, Resources.VariableSettings_Text_DefaultVariableValue, StringComparison.OrdinalIgnoreCase) == 0))
                {
                    textBoxVariableValue.Text = Resources.VariableSettings_Text_DefaultVariableValue;
                }

                // The value box is enabled only while the condition checkbox is checked, so
                // picking a rule cannot enable it when the condition is off.
                if (checkBoxApplyWhenVariable.Checked)
                {
                    textBoxVariableValue.Enabled = true;
                }
                else
                {
                    textBoxVariableValue.Enabled = false;
                }
            }
            ValidateVariableMatching();
        }

        private void textBoxVariableValue_TextChanged(object sender, EventArgs e)
        {
            ValidateVariableMatching();

        }

        private void comboBoxDiskMatchType_SelectedIndexChanged(object sender, EventArgs e)
        {
            ValidateControllerSelection();
        }

        private void textBoxSlotNumber_TextChanged(object sender, EventArgs e)
        {
            ValidateControllerSelection();
        }

        /// <summary>
        /// Keeps the count at 1 or more. The assignment raises ValueChanged once more, this time
        /// with 1, which passes the check and ends the loop. For example, stepping down from 1 to 0
        /// lands back on 1.
        /// </summary>
        private void numericUpDown1_ValueChanged(object sender, EventArgs e)
        {
            if (numericUpDown1.Value < 1)
            {
                numericUpDown1.Value = 1;
            }
        }

        /// <summary>
        /// Turns the three variable controls on or off together. ValidateVariableMatching then
        /// either checks them or clears all three of their errors.
        /// </summary>
        private void checkBoxApplyWhenVariable_CheckedChanged(object sender, EventArgs e)
        {
            buttonOK.Enabled = true;
            if (checkBoxApplyWhenVariable.Checked)
            {
                textBoxVariableName.Enabled = true;
                // This enables the value box even when IsNull is the selected rule; the following
                // ValidateVariableMatching call disables and clears it again in that case.
                textBoxVariableValue.Enabled = true;
                comboBoxVariableCompareRules.Enabled = true;
            }
            else
            {
                textBoxVariableName.Enabled = false;
                textBoxVariableValue.Enabled = false;
                comboBoxVariableCompareRules.Enabled = false;
            }
            ValidateVariableMatching();
        }

        /// <summary>
        /// Clears the placeholder when focus arrives. The resulting TextChanged runs validation,
        /// which shows the blank-value error until the user types.
        /// </summary>
        private void textBoxVariableValue_Enter(object sender, EventArgs e)
        {
            if ((string.Compare(textBoxVariableValue.Text, Resources.VariableSettings_Text_DefaultVariableValue, StringComparison.OrdinalIgnoreCase) == 0))
            {
                textBoxVariableValue.Text = string.Empty;
            }
        }

        /// <summary>
        /// Restores the placeholder when focus leaves an empty box. The validators still report
        /// that as a blank value.
        /// </summary>
        private void textBoxVariableValue_Leave(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(textBoxVariableValue.Text) || (string.Compare(textBoxVariableValue.Text, Resources.VariableSettings_Text_DefaultVariableValue, StringComparison.OrdinalIgnoreCase) == 0))
            {
                textBoxVariableValue.Text = Resources.VariableSettings_Text_DefaultVariableValue;
            }
        }

        /// <summary>
        /// Same placeholder handling as for the value box, applied to the variable name.
        /// </summary>
        private void textBoxVariableName_Enter(object sender, EventArgs e)
        {
            
            if ((string.Compare(textBoxVariableName.Text, Resources.VariableSettings_Text_DefaultVariableName, StringComparison.OrdinalIgnoreCase) == 0))
            {
                textBoxVariableName.Text = string.Empty;
            }
        }

        private void textBoxVariableName_Leave(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(textBoxVariableName.Text) || (string.Compare(textBoxVariableName.Text, Resources.VariableSettings_Text_DefaultVariableName, StringComparison.OrdinalIgnoreCase) == 0))
            {
                textBoxVariableName.Text = Resources.VariableSettings_Text_DefaultVariableName;
            }
        }

        #endregion

        #region Validation

        /// <summary>
        /// Returns false if any of the five error providers holds a non-empty message for its
        /// control. A provider that was never created is skipped.
        /// </summary>
        private bool AllControlsAreValid()
        {
            try
            {
                bool returnValue = true;

                if (epSlotNumber != null)
                {
                    // An empty string means no error was set; SetupErrorProvider starts every
                    // control this way.
                    if (epSlotNumber.GetError(textBoxSlotNumber) != "")
                    {
                        returnValue = false;
                    }
                }

                if (epVariableComparison != null)
                {
                    if (epVariableComparison.GetError(comboBoxVariableCompareRules) != "")
                    {
                        returnValue = false;
                    }
                }

                if (epVariableName != null)
                {
                    if (epVariableName.GetError(textBoxVariableName) != "")
                    {
                        returnValue = false;
                    }
                }

                if (epVariableValue != null)
                {
                    if (epVariableValue.GetError(textBoxVariableValue) != "")
                    {
                        returnValue = false;
                    }
                }

                if (epAdditionalOptions != null)
                {
                    if (epAdditionalOptions.GetError(dataGridViewAdditionalOptions) != "")
                    {
                        returnValue = false;
                    }
                }
                
                return returnValue;
            }
            catch (Exception ex)
            {
                // A failure is reported and treated as invalid, which keeps the dialog open.
                Utilities.ShowExceptionMessage(ex, MethodBase.GetCurrentMethod());
                return false;
            }
        }

        /// <summary>
        /// Creates one ErrorProvider per validated control, each showing a non-blinking icon 2
        /// pixels to the right of its control, and starts each with no message.
        /// </summary>
        private void SetupErrorProvider()
        {
            try
            {
                epSlotNumber = new ErrorProvider();
                epSlotNumber.SetIconAlignment(textBoxSlotNumber, ErrorIconAlignment.MiddleRight);
                epSlotNumber.SetIconPadding(textBoxSlotNumber, 2);
                epSlotNumber.BlinkStyle = ErrorBlinkStyle.NeverBlink;
                epSlotNumber.SetError(textBoxSlotNumber, "");

                epVariableName = new ErrorProvider();
                epVariableName.SetIconAlignment(textBoxVariableName, ErrorIconAlignment.MiddleRight);
                epVariableName.SetIconPadding(textBoxVariableName, 2);
                epVariableName.BlinkStyle = ErrorBlinkStyle.NeverBlink;
                epVariableName.SetError(textBoxVariableName, "");

                epVariableValue = new ErrorProvider();
                epVariableValue.SetIconAlignment(textBoxVariableValue, ErrorIconAlignment.MiddleRight);
                epVariableValue.SetIconPadding(textBoxVariableValue, 2);
                epVariableValue.BlinkStyle = ErrorBlinkStyle.NeverBlink;
                epVariableValue.SetError(textBoxVariableValue, "");

                epVariableComparison = new ErrorProvider();
                epVariableComparison.SetIconAlignment(comboBoxVariableCompareRules, ErrorIconAlignment.MiddleRight);
                epVariableComparison.SetIconPadding(comboBoxVariableCompareRules, 2);
                epVariableComparison.BlinkStyle = ErrorBlinkStyle.NeverBlink;
                epVariableComparison.SetError(comboBoxVariableCompareRules, "");

                epAdditionalOptions = new ErrorProvider();
                epAdditionalOptions.SetIconAlignment(dataGridViewAdditionalOptions, ErrorIconAlignment.MiddleRight);
                epAdditionalOptions.SetIconPadding(dataGridViewAdditionalOptions, 2);
                epAdditionalOptions.BlinkStyle = ErrorBlinkStyle.NeverBlink;
                epAdditionalOptions.SetError(dataGridViewAdditionalOptions, "");
            }
            catch (Exception ex)
            {
                Utilities.ShowExceptionMessage(ex, MethodBase.GetCurrentMethod());
            }
        }

       
        /// <summary>
        /// Only slot mode is checked; every other mode clears the slot error. Examples: "" gives
        /// the empty message, "x" or "3.5" give the not-numeric message, and "2" or "-1" clear the
        /// error, since int.TryParse accepts any signed integer.
        /// </summary>
        private void ValidateControllerSelection()
        {
            try
            {
                if (radioButtonConfigureSlot.Checked)
                {
                    if (string.IsNullOrEmpty(textBoxSlotNumber.Text))
                    {
                        epSlotNumber.SetError(textBoxSlotNumber, Resources.ArrayBuilder_ControllerSettings_SlotNumberEmpty);
                    }
                    else
                    {
                        int slot;
                        // int.TryParse also accepts leading and trailing spaces, so " 7" counts as
                        // valid.
                        if (int.TryParse(textBoxSlotNumber.Text, out slot))
                        {
                            epSlotNumber.SetError(textBoxSlotNumber, "");
                        }
                        else
                        {
                            epSlotNumber.SetError(textBoxSlotNumber, Resources.ArrayBuilder_ControllerSettings_SlotNumberNotNumeric);
                        }
                    }
                }
                else
                {
                    epSlotNumber.SetError(textBoxSlotNumber, "");
                }
            }
            catch (Exception ex)
            {
                Utilities.ShowExceptionMessage(ex, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Checks the name, the rule and the value only while the condition checkbox is checked,
        /// and each check sets or clears its own provider. Example: with GreaterThan selected, a
        /// value of "10" passes, "ten" gets the numeric error, and "ten" passes under Equals.
        /// </summary>
        private void ValidateVariableMatching()
        {
            try
            {
                if (checkBoxApplyWhenVariable.Checked)
                {
                    // The placeholder counts as a missing name, so the user must type a real
                    // variable name.
                    if (string.IsNullOrEmpty(textBoxVariableName.Text) || (string.Compare(textBoxVariableName.Text, Resources.VariableSettings_Text_DefaultVariableName, StringComparison.OrdinalIgnoreCase) == 0))
                    {
                        epVariableName.SetError(textBoxVariableName, Resources.VariableSettings_Text_EnterAVariableName);
                    }
                    else
                    {
                        epVariableName.SetError(textBoxVariableName, "");
                    }

                    // Index 0 is the placeholder added first by FillVariableControls, so any index
                    // above 0 is a real rule.
                    if (comboBoxVariableCompareRules.SelectedIndex > 0)
                    {
                        epVariableComparison.SetError(comboBoxVariableCompareRules, "");

                        // if the match is 'is null', clear the value and disable the value control
                        if (string.Compare(IntegrationKitUtilities.GetComboBoxControlValue(comboBoxVariableCompareRules), IntegrationKitUtilities.GetLocalizedOperator("IsNull"), StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            // Clearing the text raises TextChanged and reenters this method, but
                            // by then the value box is disabled, so the value check below is
                            // skipped.
                            textBoxVariableValue.Enabled = false;
                            textBoxVariableValue.Text = string.Empty;
                            epVariableValue.SetError(textBoxVariableValue, "");
                        }
                    }
                    else
                    {
                       epVariableComparison.SetError(comboBoxVariableCompareRules, Resources.VariableSettings_Text_SelectComparisonRule);
                    }

                    // The value is checked only while its box is enabled; a disabled box keeps
                    // whatever message it last had.
                    if (textBoxVariableValue.Enabled)
                    {
                        if (string.IsNullOrEmpty(textBoxVariableValue.Text) || (string.Compare(textBoxVariableValue.Text, Resources.VariableSettings_Text_DefaultVariableValue, StringComparison.OrdinalIgnoreCase) == 0))
                        {
                            epVariableValue.SetError(textBoxVariableValue, Resources.VariableSettings_Error_ValueCannotBeBlank);
                        }
                        else
                        {
                            string selectedText = IntegrationKitUtilities.GetComboBoxControlValue(comboBoxVariableCompareRules);

                            // Only the four ordering rules require a whole number. These checks
                            // use plain string equality against the localized texts, not the
                            // case-insensitive comparison used for IsNull.
                            if ((selectedText == IntegrationKitUtilities.GetLocalizedOperator("GreaterThan")) ||
                                (selectedText == IntegrationKitUtilities.GetLocalizedOperator("GreaterEquals")) ||
                                (selectedText == IntegrationKitUtilities.GetLocalizedOperator("LessThan")) ||
                                (selectedText == IntegrationKitUtilities.GetLocalizedOperator("LessEquals")))
                            {
                                Int32 val = 0;
                                if (!Int32.TryParse(textBoxVariableValue.Text, out val))
                                {
                                    epVariableValue.SetError(textBoxVariableValue, Resources.VariableSettings_Error_ValueMustBeNumeric);
                                }
                                else
                                {
                                    epVariableValue.SetError(textBoxVariableValue, "");
                                }
                            }
                            else
                            {
                                epVariableValue.SetError(textBoxVariableValue, "");
                            }
                        }
                    }
                }
                else
                {
                    // With the condition off, all three messages are cleared so that
                    // AllControlsAreValid ignores the variable fields.
                    epVariableName.SetError(textBoxVariableName, "");
                    epVariableComparison.SetError(comboBoxVariableCompareRules, "");
                    epVariableValue.SetError(textBoxVariableValue, "");
                }
            }
            catch (Exception ex)
            {
                Utilities.ShowExceptionMessage(ex, MethodBase.GetCurrentMethod());
            }
        }
        #endregion

    }
}
