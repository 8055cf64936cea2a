/*
 * Backs the last wizard step, where a firmware update profile is named and saved and a progress
 * bar reports the save. Profile name validation runs through the IDataErrorInfo indexer, which
 * stores its result, and IsValidToMoveNext and IsValidToMoveBack then block navigation on the last
 * error found. The component list chosen in the selective update dialog feeds two values:
 * UpdateList, which is either "All" or a comma-separated set of checked names, and HuuVersion. The
 * progress values are plain properties that raise no notices, so callers set them and then call
 * UpdateSource to refresh the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calranex.Integration.UI.Common.ViewModel;
using System.ComponentModel;
using Calranex.Integration.UI.Common.Command;
using Calranex.Integration.ProfileManager.Model;
using System.Windows.Input;
using Calranex.Integration.ProfilesManager.View;
using System.Windows.Forms;
using Calranex.Integration.Types;
using Calranex.Integration.ProfilesManager.Properties;
using Calranex.Integration.Common;
namespace Calranex.Integration.ProfilesManager.ViewModel
{
    class ProgressAndSaveViewModel : WizardControlViewModelBase, IDataErrorInfo
    {
        private bool _enableProfileName;
        public int ProgressBarCurrentValue { get; set; }
        public string ProgressStatusMessage { get; set; }
        public string ProgressPercentage { get; set; }

        /// <summary>
        /// Held as the Visibility enum and exposed to the view by its string name.
        /// </summary>
        Visibility _progressControlVisibility;

        String _profileName = string.Empty;
        String _UpdateList = "All";
        List<CheckedListItem<DeviceComponent>> _componentList;

        public String ProgressControlVisibility
        {
            get { return _progressControlVisibility.ToString(); }
            set
            {
                // A string that does not parse leaves the field at the enum's default (zero)
                // value, because TryParse writes the default when it fails.
                Enum.TryParse(value, out _progressControlVisibility);
                OnPropertyChanged("ProgressControlVisibility");
            }
        }

        public string ProfileName
        {
            get { return _profileName; }
            set
            {
                // Stored trimmed, so "  Rack1 " is validated and compared against existing names
                // as "Rack1".
                _profileName = value.Trim();
                OnPropertyChanged("ProfileName");
            }
        }

        public bool EnableProfileName
        {
            get
            {
                return _enableProfileName;
            }
            set
            {
                _enableProfileName = value;
                OnPropertyChanged("EnableProfileName");
                // Raising ProfileName as well makes the binding query the indexer again, so
                // enabling or disabling the name field re-runs its validation or clears it.
                OnPropertyChanged("ProfileName");
            }
        }

        public override bool IsValidToMoveNext()
        {
            // Error holds only the result of the most recent indexer call, so this check sees only
            // the last property that was validated.
            if (!string.IsNullOrEmpty(Error))
            {
                this.ErrorMessage = this.Error;
                return false;
            }

            return true;
        }

        public List<CheckedListItem<DeviceComponent>> ComponentList
        {
            get { return _componentList; }
            set
            {
                _componentList = value;
                OnPropertyChanged("ComponentList");
                // HuuVersion is derived from this list, so it is announced whenever the list is
                // replaced.
                OnPropertyChanged("HuuVersion");
            }
        }

        public String UpdateList
        {
            get { return _UpdateList; }
            set
            {
                _UpdateList = value;
                OnPropertyChanged("UpdateList");
            }
        }

        public string HuuVersion
        {
            get
            {
                string huu = string.Empty;

                if (ComponentList != null)
                {
                    // Takes the version of the first component with exactly this name; a null list
                    // or no match gives an empty string.
                    var huuComponent = ComponentList.FirstOrDefault(x => x.Item.Name == "GARVILIA");
                    if (huuComponent != null)
                    {
                        huu = huuComponent.Item.Version;
                    }
                }

                return huu;
            }
        }

        public ICommand _SelectiveUpdate = null;
        public ICommand SelectiveUpdate
        {
            get
            {
                // Created on first read and reused after that.
                if (_SelectiveUpdate == null)
                {
                    _SelectiveUpdate = new CustomCommand(() =>
                    {
                        CustomizeUpdates();
                    });
                }
                return _SelectiveUpdate;
            }
        }


        private void CustomizeUpdates()
        {
            SelectiveUpdateView dialog;
            bool? result;

            dialog = new SelectiveUpdateView();

            // SelectAll is read only after the current list has been handed to the dialog.
            dialog.ComponentList = ComponentList;
            
            // When everything is selected, the user must confirm before customizing; any answer
            // other than Yes leaves the list and UpdateList unchanged.
            if( dialog.SelectAll == true )
            {
                // Recomended is All option
                if (System.Windows.Forms.MessageBox.Show("It is recommended that you select \"All\" components for update. Do you still want to customize?", Resources.CreateFirmwareUpdateProfile,
                      MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    return;
                }
            }

            result = dialog.ShowDialog();

            if (result == true)
            {
                // Assigning through the property raises change notices for both ComponentList and
                // HuuVersion.
                ComponentList = dialog.ComponentList;
                
                if (dialog.SelectAll == true)
                {
                    UpdateList = "All";
                }
                else
                {
                    UpdateList = string.Empty;
                    
                    // Each checked name is put in front of the text built so far. With checked
                    // items A, B and C in list order, the text becomes "A,", then "B,A,", then
                    // "C,B,A,", and the trim below gives "C,B,A". With nothing checked, the result
                    // is an empty string.
                    ComponentList.ForEach(x => UpdateList = x.IsChecked ? string.Format("{0},{1}", x.Item.Name, UpdateList) : UpdateList);

                    UpdateList = UpdateList.Trim(',');
                }
            }
        }

        public String ProfileId { get; set; }

        List<string> _profileNames;
        public List<string> FirmwareUpdateProfileNameList
        {
            get
            {
                var firmwareUpdateProfileList = new List<CalranexConfigurationProfile>();

                // Names are fetched from the configuration manager only while no list is cached;
                // after that the same list is returned, even if ProfileName changes later.
                if (_profileNames == null)
                {
                    firmwareUpdateProfileList = new List<CalranexConfigurationProfile>();
                    firmwareUpdateProfileList = ExecutionContextData.Instance.CMWrapper.GetConfigurationProfileListByProfileType(ConfigurationProfileType.FirmwareUpgradeRule);
                }
                else
                    return _profileNames;


                // A null or empty result is not cached, so the next read queries again.
                if (firmwareUpdateProfileList == null || firmwareUpdateProfileList.Count == 0)
                {
                    return new List<string>();
                }

                if (this.ProfileName != null)
                {
                    // The profile's own current name is left out, so keeping an existing name is
                    // not counted as a duplicate.
                    _profileNames = firmwareUpdateProfileList.Where(i => !i.ProfileName.Equals(this.ProfileName)).Select(x => x.ProfileName).ToList();
                }
                else
                    _profileNames = firmwareUpdateProfileList.Select(x => x.ProfileName).ToList();

                return _profileNames;
            }
        }

        public override bool IsValidToMoveBack()
        {
            if (!string.IsNullOrEmpty(this.Error))
            {
                this.ErrorMessage = this.Error;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Raises change notices for the three progress properties, which have no notifying setters
        /// of their own.
        /// </summary>
        public void UpdateSource()
        {
            OnPropertyChanged("ProgressBarCurrentValue");
            OnPropertyChanged("ProgressStatusMessage");
            OnPropertyChanged("ProgressPercentage");
        }

        string validationResult;
        public string Error
        {
            get { return validationResult; }
        }

        public string this[string columnName]
        {
            get
            {
                // Reset on every call, so asking about any property other than ProfileName clears
                // an earlier error and leaves Error empty.
                validationResult = string.Empty;
                switch (columnName)
                {
                    case "ProfileName":
                        // The checks apply only while the name field is enabled: a blank or
                        // whitespace name fails first, then a name already used by another
                        // firmware update profile.
                        if (EnableProfileName)
                        {
                            if (string.IsNullOrWhiteSpace(ProfileName))
                            {
                                validationResult = "Enter a valid Firmware update profile name";
                            }
                            else if (FirmwareUpdateProfileNameList.Contains(ProfileName))
                            {
                                validationResult = string.Format(Resources.ProfileAlreadyExists, ProfileName);
                            }
                        }
                        break;
                }
                return validationResult;
            }
        }

        public override string DisplayName
        {
            get { return "Save Profile"; }
        }
    }
}
