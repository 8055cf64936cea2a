/*
 * Drives the profile manager window: it loads the stored configuration profiles into an observable
 * list and lets the user create, edit and delete them through shared commands. Every profile item
 * carries the same Edit and Delete commands, which act on SelectedProfile and SelectedProfileIndex
 * rather than on the item that raised them. Creating a profile adds it to the list with an empty
 * ProfileID and opens the editor for its type. Each editor saves through CMWrapper on acceptance
 * and, on cancel, drops the profile only if it was never stored. Firmware profiles keep their
 * password encrypted with the site code inside the stored data, and RAID profiles are edited in
 * the Array Builder dialog.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using Calranex.Integration.Types;
using Calranex.Integration.UI.Common.Command;
using Calranex.Integration.ProfilesManager.View;
using Calranex.Integration.ProfilesManager.View.VIC;
using Calranex.Integration.ProfilesManager.View.BIOS;
using Calranex.Integration.ProfilesManager.View.GARVILIA;
using Calranex.Integration.ProfilesManager.Properties;
using Calranex.Integration.Common;
using Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder;
using Calranex.Integration.ProfileManager.Model;
using System.Windows.Forms;
namespace Calranex.Integration.ProfilesManager.ViewModel
{
    /// <summary>
    /// SelectedProfile and SelectedProfileIndex are set from outside; the edit and delete commands
    /// read the index to decide whether to act and the profile to decide what to act on, so both
    /// must refer to the same row.
    /// </summary>
    public class ProfileManagerViewModel : NotifyPropertyChanged
    {
        public delegate void CloseButtonHandlerDelegate();

        /// <summary>
        /// Version string stamped on profiles created here, and on firmware and sample profiles
        /// each time they are saved from this class.
        /// </summary>
        private const String VERSION = "2.0";
        
        /// <summary>
        /// Must be assigned before CloseCommand runs, since Close invokes it directly.
        /// </summary>
        public CloseButtonHandlerDelegate CloseButtonHandler;
        
        public Boolean EnableEditButton
        {
            get;
            set;
        }

        public Boolean EnableDeleteButton
        {
            get;
            set;
        }

        public ObservableCollection<CalranexConfigurationProfile> ConfigurationProfiles
        {
            get;
            set;
        }

        public CalranexConfigurationProfile SelectedProfile
        {
            get;
            set;
        }

        public String ServerId
        {
            get;
            set;
        }

        /// <summary>
        /// Starts at -1, meaning no selection, so the Edit and Delete buttons stay disabled until a
        /// non-negative index is set.
        /// </summary>
        Int32 _selectedProfileIndex = -1;

        public Int32 SelectedProfileIndex
        {
            get
            {
                return _selectedProfileIndex;
            }
            set
            {
                _selectedProfileIndex = value;
                // Any index of 0 or more enables both buttons, and a negative one such as -1
                // disables them. All three properties are announced because the button flags are
                // plain auto-properties with no notification of their own.
                if (_selectedProfileIndex >= 0)
                {
                    this.EnableDeleteButton = true;
                    this.EnableEditButton = true;
                }
                else
                {
                    this.EnableDeleteButton = false;
                    this.EnableEditButton = false;
                }
                this.OnPropertyChanged("SelectedProfileIndex");
                this.OnPropertyChanged("EnableDeleteButton");
                this.OnPropertyChanged("EnableEditButton");
            }
        }
        
        ICommand _closeCommand;
        public ICommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                {
                    _closeCommand = new CustomCommand(() => Close(), true);
                }
                return _closeCommand;
            }
        }

        void Close()
        {
            CloseButtonHandler.Invoke();
        }

        ICommand _editProfile;
        public ICommand EditProfile
        {
            get
            {
                if (_editProfile == null)
                {
                    _editProfile = new CustomCommand(() => EditConfigProfile(), true);
                }
                return _editProfile;
            }
        }

        ICommand _newProfile;
        public ICommand NewProfile
        {
            get
            {
                if (_newProfile == null)
                {
                    _newProfile = new CustomCommand(() => CreateNewProfile(), true);
                }
                return _newProfile;
            }
        }

        ICommand _deleteProfile;
        public ICommand DeleteProfile
        {
            get
            {
                if (_deleteProfile == null)
                {
                    _deleteProfile = new CustomCommand(() => DeleteConfigProfile(), true);
                }
                return _deleteProfile;
            }
        }

        public ProfileManagerViewModel(String serverId)
        {
            this.ServerId = serverId;
            // CMWrapper on the shared ExecutionContextData instance is the store behind every
            // load, save and delete in this class.
            List<CalranexConfigurationProfile> configurationPrfoileList = ExecutionContextData.Instance.CMWrapper.GetCalranexConfigurationProfileList();
            if (configurationPrfoileList != null)
            {
                this.ConfigurationProfiles = new ObservableCollection<CalranexConfigurationProfile>(configurationPrfoileList);

                // Each loaded profile gets the shared commands so its row buttons can raise them;
                // those commands then work on the current selection, not on the row they came
                // from.
                foreach (CalranexConfigurationProfile item in ConfigurationProfiles)
                {
                    item.EditProfile = EditProfile;
                    item.DeleteProfile = DeleteProfile;
                }
            }
            else
            {
                // When the store returns null, a sample RAID profile built from resources is
                // shown, so the list starts with exactly one entry.
                this.ConfigurationProfiles = new ObservableCollection<CalranexConfigurationProfile>();
                CalranexConfigurationProfile firstProfile = new CalranexConfigurationProfile()
                {
                    DeleteProfile = DeleteProfile,
                    EditProfile = EditProfile,
                    ProfileData = Resources.SampleRAIDProfile,
                    ProfileName = Resources.SampleArrayConfigurationRule,
                    ProfileType = ConfigurationProfileType.RAIDRule,
                    ProfileVersion = VERSION
                };
                // The sample is saved before it is added, so it is stored as well as shown.
                ExecutionContextData.Instance.CMWrapper.SaveCalranexConfigurationProfile(firstProfile);
                ConfigurationProfiles.Add(firstProfile);
            }
        }

        private void DeleteConfigProfile()
        {
            // With no selection nothing happens and no confirmation is shown.
            if(this.SelectedProfileIndex >= 0)
            {
                MessageBoxResult result = System.Windows.MessageBox.Show(Resources.DeleteConfirmation, Resources.CalranexUCSProfilesManagerHeader, MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    // A profile with an empty ProfileID has never been stored, so it is removed
                    // from the list only. A stored profile is removed only after CMWrapper reports
                    // that the delete succeeded; otherwise an error box is shown and the list is
                    // left as is.
                    if(string.IsNullOrEmpty(this.SelectedProfile.ProfileID))
                    {
                        ConfigurationProfiles.Remove(SelectedProfile);
                    }
                    else if (ExecutionContextData.Instance.CMWrapper.DeleteCalranexConfigurationProfile(this.SelectedProfile.ProfileID))
                    {
                        ConfigurationProfiles.Remove(SelectedProfile);
                        OnPropertyChanged("ConfigurationProfiles");
                        OnPropertyChanged("SelectedProfileIndex");
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(Resources.ErrorWhileDeletingTheProfileFromTheDatabas, Resources.CalranexUCSProfilesManagerHeader, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Built once on first use; maps the five labels offered by the create dialog to their
        /// profile types.
        /// </summary>
        Dictionary<String, ConfigurationProfileType> _profileTypeList;
        Dictionary<String, ConfigurationProfileType> ProfileTypeList
        {
            get
            {
                if (_profileTypeList == null)
                {
                    _profileTypeList = new Dictionary<String, ConfigurationProfileType>();
                    _profileTypeList.Add("BIOS Configuration", ConfigurationProfileType.BIOSRule);
                    _profileTypeList.Add("Calranex IMC Admin Configuration", ConfigurationProfileType.GarviliaAdmin);
                    _profileTypeList.Add("Firmware Update", ConfigurationProfileType.FirmwareUpgradeRule);
                    _profileTypeList.Add("RAID Configuration", ConfigurationProfileType.RAIDRule);
                    _profileTypeList.Add("VIC Adapter Configuration", ConfigurationProfileType.VicAdapter);
                }
                return _profileTypeList;
            }
        }

        #region Profile UI Life Cycle methods
        
        private void CreateNewProfile()
        {
            CreateNewProfileView view = new CreateNewProfileView(ProfileTypeList, this.ServerId);
            // Only a true dialog result creates a profile; closing the dialog any other way does
            // nothing.
            if (view.ShowDialog() == true)
            {
                var profileType = view.SelectedProfileType;
                string profileXml = string.Empty;
                string profileExtraData = string.Empty;
                // Only profiles taken from a reference system start with data. Their extra data is
                // ServerId, a hyphen, then DateTime.Now.ToString() in the current culture.
                // Otherwise both strings stay empty.
                if (view.IsProfileFromReferenceSystem)
                {
                    profileXml = view.ProfileData;
                    profileExtraData = String.Format("{0}-{1}", this.ServerId, System.DateTime.Now.ToString());
                }
                // Reserved is rejected after the dialog closes and before anything is added to the
                // list.
                if (profileType == ConfigurationProfileType.Reserved)
                {
                    System.Windows.MessageBox.Show("Select a valid profile type to create", Resources.CalranexUCSProfilesManagerHeader, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                CalranexConfigurationProfile newProfile = new CalranexConfigurationProfile()
                {
                    ProfileType = profileType,
                    EditProfile = EditProfile,
                    DeleteProfile = DeleteProfile,
                    ProfileData = profileXml,
                    ProfileExtraData = profileExtraData,
                    ProfileName = "New Profile",
                    ProfileVersion = VERSION,
                    ProfileID = string.Empty
                };
                // The profile is added before the editor opens, with an empty ProfileID, so the
                // editor's cancel path can find it and remove it again; the second notification
                // reports that outcome.
                ConfigurationProfiles.Add(newProfile);
                OnPropertyChanged("ConfigurationProfiles");
                LaunchConfigurationEditor(newProfile);
                OnPropertyChanged("ConfigurationProfiles");
            }
        }

        void LaunchConfigurationEditor(CalranexConfigurationProfile profile)
        {
            ConfigurationProfileType profileType = profile.ProfileType;
            // RAIDRule goes to the Array Builder, and the other three editable types go to their
            // own views. ExportProfile, ImportProfile and any other type open nothing and leave
            // the profile as it is.
            switch (profileType)
            {
                case ConfigurationProfileType.FirmwareUpgradeRule:
                    LaunchFirmwareProfileUI(profile);
                    break;
                case ConfigurationProfileType.BIOSRule:
                    LaunchBiosProfileUI(profile);
                    break;
                case ConfigurationProfileType.GarviliaAdmin:
                    LaunchGarviliaProfileUI(profile);
                    break;
                case ConfigurationProfileType.VicAdapter:
                    LaunchNicProfileUI(profile);
                    break;
                case ConfigurationProfileType.RAIDRule:
                    LaunchArrayBuilder(profile);
                    break;
                case ConfigurationProfileType.ExportProfile:
                    break;
                case ConfigurationProfileType.ImportProfile:
                    break;
                default:
                    break;
            }
        }

        void LaunchNicProfileUI(CalranexConfigurationProfile profile)
        {
            try
            {
                VicConfigProfileView nicView = new VicConfigProfileView(profile);
                // Any non-null dialog result continues; IsOKToSave, not the dialog result, decides
                // between saving and discarding.
                if (nicView.ShowDialog().HasValue)
                {
                    if (nicView.IsOKToSave)
                    {
                        ExecutionContextData.Instance.CMWrapper.SaveCalranexConfigurationProfile(profile);
                    }
                    else
                    {
                        // On discard only a never-stored profile, one with an empty ProfileID, is
                        // removed; a stored profile stays in the list.
                        if (string.IsNullOrEmpty(profile.ProfileID))
                        {
                            ConfigurationProfiles.Remove(profile);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while launching Nic profile view", ex);
            }
        }

        void LaunchGarviliaProfileUI(CalranexConfigurationProfile profile)
        {
            try
            {
                GarviliaConfigProfileView garviliaView = new GarviliaConfigProfileView(profile);
                // Same save-or-discard rule as the VIC editor above.
                if (garviliaView.ShowDialog().HasValue)
                {
                    if (garviliaView.IsOKToSave)
                    {
                        ExecutionContextData.Instance.CMWrapper.SaveCalranexConfigurationProfile(profile);
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(profile.ProfileID))
                        {
                            ConfigurationProfiles.Remove(profile);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while launching Garvilia profile view", ex);
            }
        }
        
        void LaunchBiosProfileUI(CalranexConfigurationProfile profile)
        {
            try
            {
                BiosConfigProfileView biosView = new BiosConfigProfileView(profile);
                // Same save-or-discard rule as the VIC editor above.
                if (biosView.ShowDialog().HasValue)
                {
                    if (biosView.IsOKToSave)
                    {
                        ExecutionContextData.Instance.CMWrapper.SaveCalranexConfigurationProfile(profile);
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(profile.ProfileID))
                        {
                            ConfigurationProfiles.Remove(profile);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while launching Bios profile view", ex);
            }
        }

        void LaunchFirmwareProfileUI(CalranexConfigurationProfile profile)
        {
            try
            {
                FirmwareUpdateProfile fwProfile = null;
                // A new profile has no data, so the view receives null. Stored data is
                // deserialized and its password decrypted with SiteCode before the view sees it.
                if (!string.IsNullOrEmpty(profile.ProfileData))
                {
                    StringReader reader = new StringReader(profile.ProfileData);
                    fwProfile = Utilities.DeSerialize<Types.FirmwareUpdateProfile>(reader);
                    string decryptedPswd = Utilities.Decrypt(fwProfile.Password, ExecutionContextData.Instance.SiteCode);
                    fwProfile.Password = decryptedPswd;
                }
                FirmwareUpdateProfileView view = new FirmwareUpdateProfileView(fwProfile);
                if (view.ShowDialog().HasValue)
                {
                    if (view.FirmwareUpdateProfileVM.IsOKToSave)
                    {
                        // The password is encrypted in place on the view model's profile object
                        // before serializing, so the stored XML holds only the encrypted form.
                        // Name, version and ServerModel, kept as extra data, are copied onto the
                        // profile before it is saved.
                        String pswd = Utilities.Encrypt(view.FirmwareUpdateProfileVM.ProfileInformation.Password, ExecutionContextData.Instance.SiteCode);
                        view.FirmwareUpdateProfileVM.ProfileInformation.Password = pswd;
                        profile.ProfileData = Utilities.Serialize<FirmwareUpdateProfile>(view.FirmwareUpdateProfileVM.ProfileInformation);
                        profile.ProfileExtraData = view.FirmwareUpdateProfileVM.ProfileInformation.ServerModel;
                        profile.ProfileName = view.FirmwareUpdateProfileVM.ProfileInformation.ProfileName;
                        profile.ProfileVersion = VERSION;
                        ExecutionContextData.Instance.CMWrapper.SaveCalranexConfigurationProfile(profile);
                    }
                    else
                    {
                        if(string.IsNullOrEmpty(profile.ProfileID))
                        {
                            ConfigurationProfiles.Remove(profile);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while launching firmware profile", ex);
            }
        }

        #region Array Builder methods

        void LaunchArrayBuilder(CalranexConfigurationProfile profile)
        {
            try
            {
                // The dialog receives the profile's current text, the config read from disk, a
                // cleared change flag and the names of the other RAID profiles.
                ArrayBuilderDialog ArrayBuilderDialog = new ArrayBuilderDialog();
                ArrayBuilderDialog.StringContent = profile.ProfileData;
                ArrayBuilderDialog.XmlConfigInfo = this.GetArrayBuilderXmlConfigInfo();
                ArrayBuilderDialog.TextWasChanged = false;

                ArrayBuilderDialog.RaidProfileNameList = this.GetProfileNamesByType(ConfigurationProfileType.RAIDRule, profile);
                this.LaunchArrayBuilderDialog(ArrayBuilderDialog, profile);
            }
            catch (Exception ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while launching Array Builder", ex);
            }
        }

        XmlDocument GetArrayBuilderXmlConfigInfo()
        {
            XmlDocument document = new XmlDocument();
            try
            {
                // The config path is resolved from the executable's directory, one level up and
                // then into XmlStorage. If loading fails the error is logged and an empty
                // XmlDocument is returned, so LaunchArrayBuilder goes on with an empty config.
                var executableDirectory = new FileInfo(System.Windows.Forms.Application.ExecutablePath).DirectoryName;
                var configFilePathandName = Path.Combine(executableDirectory, "..\\XmlStorage\\Extensions\\Calranex\\IMC\\Calranex.ArrayBuilderConfigFile.XML");
                document.Load(configFilePathandName);
            }
            catch (Exception ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while loading the config gfile for Array Builder", ex);
            }
            return document;
        }

        /// <summary>
        /// Takes the dialog already set up by LaunchArrayBuilder, so a retry reuses that same
        /// instance as it stands.
        /// </summary>
        void LaunchArrayBuilderDialog(ArrayBuilderDialog arrayBuilderDialog, CalranexConfigurationProfile profile)
        {
            try
            {
                DialogResult dlgResult = arrayBuilderDialog.ShowDialog();
                // OK copies the text, rule name and version back and saves; Cancel removes a
                // never-stored profile; any other result changes nothing.
                if (dlgResult == DialogResult.OK)
                {
                    profile.ProfileData = arrayBuilderDialog.StringContent;
                    profile.ProfileName = arrayBuilderDialog.RuleName;
                    profile.ProfileVersion = arrayBuilderDialog.Version;
                    ExecutionContextData.Instance.CMWrapper.SaveCalranexConfigurationProfile(profile);
                }
                else if (dlgResult == DialogResult.Cancel)
                {
                    if(string.IsNullOrEmpty(profile.ProfileID))
                    {
                        ConfigurationProfiles.Remove(profile);
                    }
                }                
            }
            catch (Exception ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while launching Array Builder", ex);
                // After a failure the user may retry. Yes reopens the same dialog through a
                // recursive call, and this repeats until the dialog closes without throwing or the
                // user answers No.
                DialogResult result = System.Windows.Forms.MessageBox.Show(Resources.ArrayBuilderDialogClosedUnexpectedly, Resources.CalranexUCSServerConfgiruationProfileManager, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if(result == System.Windows.Forms.DialogResult.Yes)
                {
                    LaunchArrayBuilderDialog(arrayBuilderDialog, profile);
                }
            }
        }
        #endregion 

        void EditConfigProfile()
        {
            // Edits whatever SelectedProfile holds; nothing happens while no index is selected.
            if(this.SelectedProfileIndex >= 0)
            {
                LaunchConfigurationEditor(SelectedProfile);
            }
        }
        
        /// <summary>
        /// Builds the name list for the Array Builder from the profiles in memory, not from the
        /// store.
        /// </summary>
        List<string> GetProfileNamesByType(ConfigurationProfileType profileType, CalranexConfigurationProfile editedProfile)
        {
            List<string> friendlyProilesNameList = new List<string>();
            // When the edited profile has an ID, every profile with an equal ID is left out. New
            // profiles carry an empty ID, not a null one, so editing one leaves out all unsaved
            // profiles: with stored RAID profiles A and B and one unsaved profile, the result is A
            // and B.
            if (editedProfile != null && editedProfile.ProfileID != null)
            {
                friendlyProilesNameList = (from CalranexConfigurationProfile x in ConfigurationProfiles
                                           where !(String.Equals(editedProfile.ProfileID, x.ProfileID))
                                            && x.ProfileType == profileType
                                           select x.ProfileName).ToList();
            }
            else
            {
                // A null profile or a null ID takes this branch, which returns every name of the
                // requested type.
                friendlyProilesNameList = (from CalranexConfigurationProfile x in ConfigurationProfiles
                                                   where x.ProfileType == profileType
                                                   select x.ProfileName).ToList();
            }
            return friendlyProilesNameList;
        }

        #endregion
    }
}
