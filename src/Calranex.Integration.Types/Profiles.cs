/*
 * Holds the records for configuration profiles that the site keeps: a kind enum, a bindable
 * profile class and a plain firmware update record. CalranexConfigurationProfile raises change
 * notification through its NotifyPropertyChanged base only for name, type and version. Views bound
 * to those three refresh when they change, but views bound to the other fields do not. Its two
 * command properties are left out of XML serialization, so they stay apart from the stored data.
 */
using System.Windows.Input;
using System.Xml.Serialization;

namespace Calranex.Integration.Types
{
    /// <summary>
    /// Kinds of configuration profile; the name is what the site stores.
    /// </summary>
    public enum ConfigurationProfileType
    {
        /// <summary>
        /// Undefined comes first and so has value zero, which is the default of an unset
        /// ProfileType.
        /// </summary>
        Undefined,
        Reserved,
        ConfigurationServerProfile,
        BIOSRule,
        RAIDRule,
        FirmwareUpgradeRule,
        GarviliaAdmin,
        VicAdapter,
        ExportProfile,
        ImportProfile
    }

    /// <summary>
    /// A configuration profile kept in the site.
    /// </summary>
    public class CalranexConfigurationProfile : NotifyPropertyChanged
    {
        private string _profileName;
        private ConfigurationProfileType _profileType;
        private string _profileVersion;

        public string ProfileID { get; set; }

        public string ProfileName
        {
            get { return _profileName; }
            set
            {
                _profileName = value;
                OnPropertyChanged("ProfileName");
            }
        }

        public string ProfileData { get; set; }

        public ConfigurationProfileType ProfileType
        {
            get { return _profileType; }
            set
            {
                _profileType = value;
                OnPropertyChanged("ProfileType");
            }
        }

        public string ProfileVersion
        {
            get { return _profileVersion; }
            set
            {
                _profileVersion = value;
                OnPropertyChanged("ProfileVersion");
            }
        }

        public string ProfileExtraData { get; set; }

        /// <summary>
        /// XmlIgnore keeps these commands out of the XML that XmlSerializer reads and writes,
        /// because an ICommand has no data to store.
        /// </summary>
        [XmlIgnore]
        public ICommand EditProfile { get; set; }

        [XmlIgnore]
        public ICommand DeleteProfile { get; set; }
    }

    /// <summary>
    /// Firmware update profile data (a Host Upgrade Utility image on a share).
    /// </summary>
    public class FirmwareUpdateProfile
    {
        public string ProfileName { get; set; }

        public string ServerModel { get; set; }

        public string SharePath { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string UpdateComponent { get; set; }

        public string HuuVersion { get; set; }
    }
}
