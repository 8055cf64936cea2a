/*
 * Backs the dialog for adding or editing one Fibre Channel boot table entry, working directly on
 * an XML node that the caller passes in. The constructor copies the node's index, target WWPN and
 * boot LUN into editable fields and keeps a second copy for Reset. Save writes the edited values
 * back into the same node and closes the window with a true result; Close asks first and closes
 * with a false result. WPF reads validation messages through IDataErrorInfo, and the Save command
 * stays disabled while any element in the window's logical tree reports a binding error.
 */
using System;
using System.Linq;
using System.Windows;
using System.Xml;
using System.ComponentModel;
using Calranex.Integration.Types;
using Calranex.Integration.ProfilesManager.Properties;
using Calranex.Integration.UI.Common.Command;
using System.Windows.Input;
using System.Windows.Controls;
using Calranex.Imc;

using System.Text.RegularExpressions;

namespace Calranex.Integration.ProfilesManager.ViewModel.VIC
{
    class VicVHbaBootTableEntryViewModel : NotifyPropertyChanged, IDataErrorInfo
    {
        #region Parameter Field
        /// <summary>
        /// Values read from the node at construction; ResetBootTableEntry copies them back into the
        /// editable fields.
        /// </summary>
        private string _indexOrginal;
        private string _targetWwpnOrginal;
        private string _bootLunOrginal;
        #endregion

        #region Field
        private string _index;
        private string _buttonContentAddOrEdit;
        private string _title;
        private string _targetWwpn;
        private string _bootLun;
        private BootTableConfig _objTableConfig;
        /// <summary>
        /// The caller's node, which Save changes in place; when adding, the caller attaches it to
        /// the document only after a true dialog result.
        /// </summary>
        private XmlNode _NodeProperty;
        #endregion

        #region PROPERTIES
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
            }
        }

        public string ButtonContentAddOrEdit
        {
            get
            {
                return _buttonContentAddOrEdit;
            }
            set
            {
                _buttonContentAddOrEdit = value;
            }
        }

        public string Index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
            }
        }

        public string TargetWwpn
        {
            get
            {
                return _targetWwpn;
            }
            set
            {
                _targetWwpn = value;
            }
        }

        public string BootLun
        {
            get
            {
                return _bootLun;
            }
            set
            {
                _bootLun = value;
            }
        }
        #endregion

        #region Functions
        /// <summary>
        /// The node must already carry index, targetWwpn and bootLun attributes. Any addOrEdit
        /// value other than "Add" gets the edit captions.
        /// </summary>
        public VicVHbaBootTableEntryViewModel(ref XmlNode nodeProperty, string addOrEdit)
        {
            ButtonContentAddOrEdit = (addOrEdit == "Add") ? "Add Boot Entry" : "Save Changes";
            Title = (addOrEdit == "Add") ? "Add Boot Table Entry" : "Edit Boot Table Entry";
            if (nodeProperty != null)
            {
                _NodeProperty = nodeProperty;
                _index = _indexOrginal = nodeProperty.Attributes["index"].Value;
                _targetWwpn = _targetWwpnOrginal = nodeProperty.Attributes["targetWwpn"].Value;
                // An empty bootLun is shown and restored as "0", so the field never starts out
                // empty and failing the empty check.
                _bootLun = _bootLunOrginal = (nodeProperty.Attributes["bootLun"].Value == "") ? "0" : nodeProperty.Attributes["bootLun"].Value;
            }

            ResetCommand = new CustomCommand(() =>
                                   {
                                       this.ResetBootTableEntry();
                                   }, true);
            CloseCommand = new CustomCommand(new Action<object>(CloseBootTableEntryWindow), true);
            // WPF re-queries the predicate, so Save is enabled only while the window passed as the
            // command parameter has no validation errors.
            SaveCommand = new RelayCommand<object>(new Action<object>(SaveBootTableEntry), new Predicate<object>(this.CanSaveBootTableEntry));
        }

        bool CanSaveBootTableEntry(object obj)
        {
            return (IsValid(obj as DependencyObject));
        }

        /// <summary>
        /// Walks the logical tree depth first and stops at the first element whose
        /// Validation.HasError is set.
        /// </summary>
        bool IsValid(DependencyObject obj)
        {
            // The dependency object is valid if it has no errors and all
            // of its children (that are dependency objects) are error-free.
            return (!Validation.GetHasError(obj) && LogicalTreeHelper.GetChildren(obj).OfType<DependencyObject>().All(IsValid));
        }

        public ICommand SaveCommand { get; set; }

        public void SaveBootTableEntry(object parameter)
        {
            // Writes the fields straight into the node, with no further checks beyond those that
            // enabled the command.
            _NodeProperty.Attributes["index"].Value = Index;
            _NodeProperty.Attributes["targetWwpn"].Value = TargetWwpn;
            _NodeProperty.Attributes["bootLun"].Value = BootLun;
            // rn is rebuilt from the index as a number: "3" gives "fcboot-3". An index that cannot
            // be parsed as a number throws here, before the window closes.
            _NodeProperty.Attributes["rn"].Value = "fcboot-" + Convert.ToSingle(Index); ;

            Window win = parameter as Window;
            if (win != null)
            {
                win.DialogResult = true;
                win.Close();
            }
        }

        public CustomCommand ResetCommand { get; set; }

        /// <summary>
        /// The property setters raise no change notifications, so the three OnPropertyChanged calls
        /// below are what update the bound fields after they are restored.
        /// </summary>
        public void ResetBootTableEntry()
        {
            if (MessageBox.Show(Resources.AreYouSureYouWantToResetTheSettingsToDefau, Resources.CreateVICAdaptorConfigurationProfile, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }

            Index = _indexOrginal;
            TargetWwpn = _targetWwpnOrginal;
            BootLun = _bootLunOrginal;

            this.OnPropertyChanged("Index");
            this.OnPropertyChanged("TargetWwpn");
            this.OnPropertyChanged("BootLun");
        }

        public CustomCommand CloseCommand { get; set; }

        /// <summary>
        /// A "No" answer leaves the window open. Otherwise the false DialogResult makes the caller
        /// treat the dialog as cancelled, and the node keeps its values because only Save writes to
        /// it.
        /// </summary>
        public void CloseBootTableEntryWindow(object parameter)
        {
            if (MessageBox.Show(Resources.AreYouSureWantToCancelChangesAndExit, Resources.CreateVICAdaptorConfigurationProfile, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }
            Window win = parameter as Window;
            if (win != null)
            {
                win.DialogResult = false;
                win.Close();
            }
        }

        #endregion

        #region DataValidation
        string IDataErrorInfo.Error
        {
            get
            {
                return null;
            }
        }

        string IDataErrorInfo.this[string PropertyName]
        {
            get
            {
                string message = null;
                message = GetValidationErrorForProperty(PropertyName);
                return message;
            }
        }

        /// <summary>
        /// Only TargetWwpn and BootLun are checked; for any other property this returns null, so
        /// WPF shows no error for it.
        /// </summary>
        private string GetValidationErrorForProperty(string PropertyName)
        {
            string message = null;

            switch (PropertyName)
            {
                case "TargetWwpn":
                    // Any failure replaces the detail message with the generic text. A pass can
                    // still return a message: a non-integer value against a range-only restriction
                    // passes but leaves "Value is not an Integer Value", which WPF then shows as
                    // an error.
                    if (!ValidatePropertyValue(AdaptorFcBootTable.TargetWwpnMeta.Restriction, TargetWwpn, ref message))
                    {
                        message = "Entered Value is incorrect";
                    }
                    break;
                case "BootLun":
                    if (!ValidatePropertyValue(AdaptorFcBootTable.BootLunMeta.Restriction, BootLun, ref message))
                    {
                        message = "Entered Value is incorrect";
                    }
                    break;
            }
            return (message);
        }

        /// <summary>
        /// Checks run in a fixed order: empty, length bounds, value set, pattern, then numeric
        /// range. A value-set match passes at once, and a pattern, if present, decides the result
        /// alone. Range entries have the form "min-max" with inclusive bounds, so with "0-255", "7"
        /// passes and "300" fails.
        /// </summary>
        private static bool ValidatePropertyValue(UcsPropertyRestriction restriction, string input, ref string error)
        {
            // Perform null check
            if (string.IsNullOrEmpty(input))
            {
                error = "Value is Empty";
                return false;
            }
            // Check min length
            if (restriction.MinLength.HasValue && input.Length < restriction.MinLength.Value)
            {
                // Length failures leave the message unset; the caller supplies the text.
                return false;
            }

            // Check max length
            if (restriction.MaxLength.HasValue && input.Length > restriction.MaxLength.Value)
            {
                return false;
            }

            // Search for valueSet
            if (restriction.ValueSet != null && restriction.ValueSet.Count > 0)
            {
                foreach (string value in restriction.ValueSet)
                {
                    if (value.Equals(input))
                    {
                        return (true);
                    }
                }
            }

            // Search for Pattern
            if (!string.IsNullOrEmpty(restriction.Pattern))
            {
                // The pattern is wrapped in ^( )$, so it has to match the whole input, not just
                // part of it.
                Match matchPattern = Regex.Match(input, @"^(" + restriction.Pattern + ")$");
                if (matchPattern.Success)
                {
                    return (true);
                }
                else
                {
                    return (false);
                }
            }
            bool valueSetOrPatternAvailable = false;
            // Search for range
            if (restriction.Range != null && restriction.Range.Count > 0)
            {
                UInt64 numericInput;
                // Must be integer value. Let otherwise through, value may be valid 
                if (UInt64.TryParse(input, out numericInput))
                {
                    // Set only for numeric input, so a numeric value that matches no range fails
                    // below.
                    valueSetOrPatternAvailable = true;
                    foreach (string value in restriction.Range)
                    {
                        Regex theRegex = new Regex(@"^(?<min>[0-9]{1,})\-(?<max>[0-9]{1,})$");
                        Match match = theRegex.Match(value);
                        if (match.Success)
                        {
                            UInt64 min;
                            UInt64 max;

                            if (UInt64.TryParse(match.Groups["min"].Value, out min) &&
                            UInt64.TryParse(match.Groups["max"].Value, out max))
                            {
                                if (min <= numericInput && numericInput <= max)
                                {
                                    return (true);
                                }
                            }
                        }
                    }
                }
                else
                {
                    error = "Value is not an Integer Value";
                }
            }

            // ValueSet, Pattern or Range attributes available so assume validation fails
            if (valueSetOrPatternAvailable ||
                (restriction.ValueSet != null && restriction.ValueSet.Count > 0) ||
                (!string.IsNullOrEmpty(restriction.Pattern)))
            {
                return (false);
            }
            return (true);
        }

        /// <summary>
        /// Treats the string as one "min-max" range: "10-20" accepts "15". Non-numeric input, a
        /// malformed range or a value out of range all give "Value is out of Range". An empty range
        /// string returns false with no message.
        /// </summary>
        private static bool ValidatePropertyValue(string Pattern, string input, ref string error)
        {
            // Perform null check
            if (string.IsNullOrEmpty(input))
            {
                error = "Value is Empty";
                return false;
            }
            // Search for range
            if (!string.IsNullOrEmpty(Pattern))
            {
                UInt64 numericInput;
                // Must be integer value. Let otherwise through, value may be valid 
                if (UInt64.TryParse(input, out numericInput))
                {
                    Regex theRegex = new Regex(@"^(?<min>[0-9]{1,})\-(?<max>[0-9]{1,})$");
                    Match match = theRegex.Match(Pattern);
                    if (match.Success)
                    {
                        UInt64 min;
                        UInt64 max;

                        if (UInt64.TryParse(match.Groups["min"].Value, out min) &&
                        UInt64.TryParse(match.Groups["max"].Value, out max))
                        {
                            if (min <= numericInput && numericInput <= max)
                            {
                                return (true);
                            }
                        }
                    }
                }
                error = "Value is out of Range";
            }
            return (false);
        }
        #endregion DataValidation
    }
}
