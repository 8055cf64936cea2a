/*
 * Loads an IMC admin profile's XML, or the built-in default when none is given, and exposes it two
 * ways: as collections of local users, LDAP role groups, SNMP users and SNMP traps, and as a flat
 * list of single-attribute settings drawn from the sections in SettingSections. An edit command
 * builds a workspace view model for the selected item and shows it in a modal CommonDialogView.
 * Once the dialog returns, the item is written back into its XML element, matched by id, and every
 * collection is rebuilt from the XML. ProfileXml is the one shared store. Collections are replaced
 * rather than updated, so GetProfileData, which also writes the settings back, must be called
 * before saving the profile.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Xml;
using Calranex.Integration.Common;
using Calranex.Integration.ProfileManager.Model;
using Calranex.Integration.ProfilesManager.Properties;
using Calranex.Integration.Types;
using Calranex.Integration.UI.Common.Command;

namespace Calranex.Integration.ProfilesManager.ViewModel.GARVILIA
{
    /// <summary>
    /// View model of the Calranex IMC admin profile: the local users, LDAP role groups, SNMP users and traps of the
    /// profile XML, edited in the item dialogs of <see cref="CommonDialogViewModel"/>, and the profile's other settings.
    /// The XML keeps the form the IMC configuration task reads; passwords are encrypted with the site code.
    /// </summary>
    public class GarviliaConfigurationViewModel : NotifyPropertyChanged, IDataErrorInfo
    {
        #region Fields

        /// <summary>
        /// The sections of the profile that are edited as plain settings, and the attributes the IMC configuration task applies.
        /// </summary>
        private static readonly string[][] SettingSections = new string[][]
        {
            new string[] { "//commSsh", "adminState", "port", "sessionTimeout" },
            new string[] { "//commIpmiLan", "adminState", "priv", "key" },
            new string[] { "//commKvm", "adminState", "port", "totalSessions", "localVideoState", "encryptionState" },
            new string[] { "//commNtpProvider", "ntpEnable", "ntpServer1", "ntpServer2", "ntpServer3", "ntpServer4" },
            new string[] { "//commSnmp", "adminState", "community", "trapCommunity", "com2Sec", "sysContact", "sysLocation", "port" },
            new string[] { "//commSyslog", "localSeverity", "remoteSeverity" },
            new string[] { "//commSyslogClient[@name='primary']", "adminState", "hostname", "port" },
            new string[] { "//commSyslogClient[@name='secondary']", "adminState", "hostname", "port" },
            new string[] { "//mgmtIf", "portProfile" },
            new string[] { "//ipBlocking", "enable", "failCount", "failWindow", "penaltyTime" },
            new string[] { "//aaaLdap", "adminState", "basedn", "domain", "filter", "attribute", "timeout", "encryption",
                "locateDirectoryUsingDNS", "dnsDomainSource", "dnsSearchDomain", "dnsSearchForest",
                "ldapServer1", "ldapServerPort1", "ldapServer2", "ldapServerPort2", "ldapServer3", "ldapServerPort3",
                "ldapServer4", "ldapServerPort4", "ldapServer5", "ldapServerPort5", "ldapServer6", "ldapServerPort6",
                "bindMethod", "bindDn", "password", "groupAuth", "groupAttribute" },
            new string[] { "//ipAddressPool", "extIp", "extMask", "extGw", "dnsPreferred", "dnsAlternate" }
        };

        /// <summary>
        /// Trimmed by the ProfileName setter, so the duplicate name check compares trimmed names.
        /// </summary>
        private string _profileName = string.Empty;
        /// <summary>
        /// Profiles of the IMC admin type in the site; fetched on first use and then kept for later
        /// name checks.
        /// </summary>
        private List<CalranexConfigurationProfile> _garviliaProfileList;
        /// <summary>
        /// Result of the latest indexer call, which Error returns.
        /// </summary>
        private string validationResult;
        /// <summary>
        /// The four command fields are created on the first read of their property and reused
        /// afterwards.
        /// </summary>
        private ICommand _editLocalUserCommand;
        private ICommand _editLdapRoleGroupCommand;
        private ICommand _editSnmpUserCommand;
        private ICommand _editSnmpTrapCommand;

        #endregion

        #region Constructor

        /// <summary>
        /// Loads the profile XML, or the default IMC admin profile for a new profile.
        /// </summary>
        /// <param name="profileData">The profile XML; empty for a new profile.</param>
        public GarviliaConfigurationViewModel(string profileData)
        {
            // A null or empty profileData loads the default IMC admin profile from the resources
            // instead, so a new profile starts from a full XML.
            ProfileXml = new XmlDocument();
            ProfileXml.LoadXml(string.IsNullOrEmpty(profileData) ? Resources.GarviliaConfig : profileData);
            // Items are read before Settings is built; both read the same freshly loaded document.
            LoadItems();
            Settings = new ObservableCollection<GarviliaSetting>();
            // Each entry holds an XPath at index 0 and attribute names after it. For example,
            // "//commSsh" yields three settings: adminState, port and sessionTimeout.
            foreach (string[] section in SettingSections)
            {
                XmlNode sectionNode = ProfileXml.SelectSingleNode(section[0]);
                // A section missing from the XML adds no settings, so GetProfileData never has to
                // look it up.
                if (sectionNode == null)
                {
                    continue;
                }
                // Starts at 1 because index 0 is the section's XPath.
                for (int i = 1; i < section.Length; i++)
                {
                    XmlAttribute attribute = sectionNode.Attributes[section[i]];
                    // A missing attribute is shown as an empty value; if it is left empty on save,
                    // it stays absent.
                    Settings.Add(new GarviliaSetting(section[0], section[i], attribute == null ? string.Empty : attribute.Value));
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The profile XML.
        /// </summary>
        public XmlDocument ProfileXml { get; private set; }

        /// <summary>
        /// Gets or sets the profile name.
        /// </summary>
        public string ProfileName
        {
            get { return _profileName; }
            set
            {
                // Trimmed on every set, so " Lab " is stored and checked as "Lab".
                _profileName = value.Trim();
                OnPropertyChanged("ProfileName");
            }
        }

        /// <summary>
        /// Gets or sets the id of the profile edited (excluded from the duplicate name check).
        /// </summary>
        public string ProfileId { get; set; }

        /// <summary>
        /// Names of the other IMC admin profiles of the site.
        /// </summary>
        public ObservableCollection<string> GarviliaProfileNameList
        {
            get
            {
                // The list is queried only while nothing is cached; a null result is not cached,
                // so it is queried again on the next read.
                if (_garviliaProfileList == null)
                {
                    _garviliaProfileList = ExecutionContextData.Instance.CMWrapper.GetConfigurationProfileListByProfileType(ConfigurationProfileType.GarviliaAdmin);
                }
                if (_garviliaProfileList == null)
                {
                    return new ObservableCollection<string>();
                }
                // Returns a new collection on each read. It leaves out the profile being edited by
                // id, so saving under the same name does not count as a duplicate; with no
                // ProfileId every profile is included.
                return new ObservableCollection<string>(_garviliaProfileList.Where(x => ProfileId == null || !x.ProfileID.Equals(ProfileId)).Select(x => x.ProfileName));
            }
        }

        /// <summary>
        /// The four item collections are replaced, not modified, each time LoadItems runs.
        /// </summary>
        public ObservableCollection<LocalUser> LocalUsers { get; private set; }

        public ObservableCollection<LdapRoleGroup> LdapRoleGroups { get; private set; }

        public ObservableCollection<SnmpUser> SnmpUsers { get; private set; }

        public ObservableCollection<SnmpTrap> SnmpTraps { get; private set; }

        /// <summary>
        /// The selected items are set by the view's grids and read when an edit command runs.
        /// </summary>
        public LocalUser SelectedLocalUser { get; set; }

        public LdapRoleGroup SelectedLdapRoleGroup { get; set; }

        public SnmpUser SelectedSnmpUser { get; set; }

        public SnmpTrap SelectedSnmpTrap { get; set; }

        /// <summary>
        /// The other settings of the profile, one attribute each; an empty value leaves the server's setting as it is.
        /// </summary>
        public ObservableCollection<GarviliaSetting> Settings { get; private set; }

        #endregion

        #region Commands

        public ICommand EditLocalUserCommand
        {
            get
            {
                if (_editLocalUserCommand == null)
                {
                    // The write-back lambda reads SelectedLocalUser when it runs, after the dialog
                    // has closed, not when the command is created.
                    _editLocalUserCommand = new CustomCommand(() => EditItem(CreateLocalUserWorkspace(), () => WriteLocalUser(SelectedLocalUser)));
                }
                return _editLocalUserCommand;
            }
        }

        public ICommand EditLdapRoleGroupCommand
        {
            get
            {
                if (_editLdapRoleGroupCommand == null)
                {
                    _editLdapRoleGroupCommand = new CustomCommand(() => EditItem(CreateLdapRoleGroupWorkspace(), () => WriteLdapRoleGroup(SelectedLdapRoleGroup)));
                }
                return _editLdapRoleGroupCommand;
            }
        }

        public ICommand EditSnmpUserCommand
        {
            get
            {
                if (_editSnmpUserCommand == null)
                {
                    _editSnmpUserCommand = new CustomCommand(() => EditItem(CreateSnmpUserWorkspace(), () => WriteSnmpUser(SelectedSnmpUser)));
                }
                return _editSnmpUserCommand;
            }
        }

        public ICommand EditSnmpTrapCommand
        {
            get
            {
                if (_editSnmpTrapCommand == null)
                {
                    _editSnmpTrapCommand = new CustomCommand(() => EditItem(CreateSnmpTrapWorkspace(), () => WriteSnmpTrap(SelectedSnmpTrap)));
                }
                return _editSnmpTrapCommand;
            }
        }

        #endregion

        #region Item dialogs

        /// <summary>
        /// The dialog of the selected local user; its Save writes into the selected user.
        /// </summary>
        public LocalUserViewModel CreateLocalUserWorkspace()
        {
            // Returns null when no user is selected, which makes EditItem do nothing. The name
            // list holds every user with a non-empty name, the selected user included.
            return SelectedLocalUser == null ? null
                : new LocalUserViewModel(SelectedLocalUser, OtherNames(LocalUsers.Select(x => x.UserName)));
        }

        /// <summary>
        /// The dialog of the selected LDAP role group; its Save writes into the selected group.
        /// </summary>
        public LdapRoleGroupViewModel CreateLdapRoleGroupWorkspace()
        {
            // No name list is passed for role groups, unlike users and traps.
            return SelectedLdapRoleGroup == null ? null : new LdapRoleGroupViewModel(SelectedLdapRoleGroup);
        }

        /// <summary>
        /// The dialog of the selected SNMP user; its Save writes into the selected user.
        /// </summary>
        public SnmpUserViewModel CreateSnmpUserWorkspace()
        {
            return SelectedSnmpUser == null ? null
                : new SnmpUserViewModel(SelectedSnmpUser, OtherNames(SnmpUsers.Select(x => x.Name)));
        }

        /// <summary>
        /// The dialog of the selected SNMP trap; its Save writes into the selected trap.
        /// </summary>
        public SnmpTrapViewModel CreateSnmpTrapWorkspace()
        {
            if (SelectedSnmpTrap == null)
            {
                return null;
            }
            // Fills the trap's UserList with the SNMP user names just before the dialog; LoadItems
            // leaves it empty on every reload.
            SelectedSnmpTrap.UserList = OtherNames(SnmpUsers.Select(x => x.Name));
            return new SnmpTrapViewModel(SelectedSnmpTrap, OtherNames(SnmpTraps.Select(x => x.HostName)));
        }

        private static ObservableCollection<string> OtherNames(IEnumerable<string> names)
        {
            // Null and empty names are dropped.
            return new ObservableCollection<string>(names.Where(x => !string.IsNullOrEmpty(x)));
        }

        private void EditItem(WorkspaceViewModel workspace, Action write)
        {
            if (workspace != null)
            {
                // Blocks until the modal dialog closes, however it is closed.
                ShowItemDialog(new CommonDialogViewModel(workspace));
                // Runs after any close, writing the selected item's current values back into the
                // XML and reloading every collection.
                write();
            }
        }

        private void ShowItemDialog(CommonDialogViewModel dialogViewModel)
        {
            View.GARVILIA.CommonDialogView dialog = new View.GARVILIA.CommonDialogView();
            dialog.DataContext = dialogViewModel;
            // Lets the dialog's view model close the window it is shown in.
            dialogViewModel.CloseButtonHandler += dialog.Close;
            dialog.ShowDialog();
        }

        #endregion

        #region Xml

        private void LoadItems()
        {
            // Each aaaUser element becomes a LocalUser. AccountStatus is true only for the exact
            // value "active", and PasswordEntered reflects whether the stored pwd attribute is
            // non-empty, before decryption.
            LocalUsers = new ObservableCollection<LocalUser>(ProfileXml.SelectNodes("//aaaUser").Cast<XmlNode>().Select(x => new LocalUser()
            {
                Id = Convert.ToInt32(GetValue(x, "id")),
                UserName = GetValue(x, "name"),
                Role = GetValue(x, "priv"),
                AccountStatus = GetValue(x, "accountStatus") == "active",
                Password = DecryptValue(GetValue(x, "pwd")),
                PasswordEntered = string.IsNullOrEmpty(GetValue(x, "pwd")) ? "No" : "Yes"
            }));
            // Each aaaLdapRoleGroup element becomes a LdapRoleGroup read from its id, name, domain
            // and role attributes.
            LdapRoleGroups = new ObservableCollection<LdapRoleGroup>(ProfileXml.SelectNodes("//aaaLdapRoleGroup").Cast<XmlNode>().Select(x => new LdapRoleGroup()
            {
                Id = Convert.ToInt32(GetValue(x, "id")),
                Name = GetValue(x, "name"),
                Domain = GetValue(x, "domain"),
                Role = GetValue(x, "role")
            }));
            // The auth and privacy types are upper-cased, and an empty securityLevel becomes null
            // rather than an empty string. Both passwords are decrypted with the site code.
            SnmpUsers = new ObservableCollection<SnmpUser>(ProfileXml.SelectNodes("//commSnmpUser").Cast<XmlNode>().Select(x => new SnmpUser()
            {
                Id = Convert.ToInt32(GetValue(x, "id")),
                Name = GetValue(x, "name"),
                SecurityLevel = NullIfEmpty(GetValue(x, "securityLevel")),
                AuthType = GetValue(x, "auth").ToUpper(),
                AuthPassword = DecryptValue(GetValue(x, "authPwd")),
                PrivacyType = GetValue(x, "privacy").ToUpper(),
                PrivacyPassword = DecryptValue(GetValue(x, "privacyPwd")),
                AuthPasswordEntered = string.IsNullOrEmpty(GetValue(x, "authPwd")) ? "No" : "Yes",
                PrivacyPasswordEntered = string.IsNullOrEmpty(GetValue(x, "privacyPwd")) ? "No" : "Yes"
            }));
            // AdminState is true only for "enabled"; an empty version or notificationType becomes
            // null.
            SnmpTraps = new ObservableCollection<SnmpTrap>(ProfileXml.SelectNodes("//commSnmpTrap").Cast<XmlNode>().Select(x => new SnmpTrap()
            {
                Id = Convert.ToInt32(GetValue(x, "id")),
                AdminState = GetValue(x, "adminState") == "enabled",
                SnmpVersion = NullIfEmpty(GetValue(x, "version")),
                TrapType = NullIfEmpty(GetValue(x, "notificationType")),
                User = GetValue(x, "user"),
                HostName = GetValue(x, "hostname"),
                Port = GetValue(x, "port"),
                UserList = new ObservableCollection<string>()
            }));
            // Raised because each collection was replaced by a new instance that bound views must
            // pick up.
            OnPropertyChanged("LocalUsers");
            OnPropertyChanged("LdapRoleGroups");
            OnPropertyChanged("SnmpUsers");
            OnPropertyChanged("SnmpTraps");
        }

        /// <summary>
        /// Writes a local user into its aaaUser element; the password is encrypted with the site code.
        /// </summary>
        public void WriteLocalUser(LocalUser user)
        {
            // The element is found by its id attribute; for example, Id 3 selects
            // //aaaUser[@id='3'].
            XmlNode node = ProfileXml.SelectSingleNode(string.Format("//aaaUser[@id='{0}']", user.Id));
            SetValue(node, "name", user.UserName);
            SetValue(node, "priv", user.Role);
            SetValue(node, "accountStatus", user.AccountStatus ? "active" : "inactive");
            // An empty password encrypts to an empty string, which removes pwd, so after the
            // reload PasswordEntered reads "No".
            SetValue(node, "pwd", EncryptValue(user.Password));
            // Rebuilds every collection from the changed XML.
            LoadItems();
        }

        /// <summary>
        /// Writes an LDAP role group into its aaaLdapRoleGroup element.
        /// </summary>
        public void WriteLdapRoleGroup(LdapRoleGroup group)
        {
            XmlNode node = ProfileXml.SelectSingleNode(string.Format("//aaaLdapRoleGroup[@id='{0}']", group.Id));
            SetValue(node, "name", group.Name);
            SetValue(node, "domain", group.Domain);
            SetValue(node, "role", group.Role);
            LoadItems();
        }

        /// <summary>
        /// Writes an SNMP user into its commSnmpUser element; the passwords are encrypted with the site code.
        /// </summary>
        public void WriteSnmpUser(SnmpUser user)
        {
            XmlNode node = ProfileXml.SelectSingleNode(string.Format("//commSnmpUser[@id='{0}']", user.Id));
            SetValue(node, "name", user.Name);
            SetValue(node, "securityLevel", user.SecurityLevel);
            SetValue(node, "auth", user.AuthType);
            // Each SNMP password is encrypted separately; an empty one removes its attribute.
            SetValue(node, "authPwd", EncryptValue(user.AuthPassword));
            SetValue(node, "privacy", user.PrivacyType);
            SetValue(node, "privacyPwd", EncryptValue(user.PrivacyPassword));
            LoadItems();
        }

        /// <summary>
        /// Writes an SNMP trap into its commSnmpTrap element.
        /// </summary>
        public void WriteSnmpTrap(SnmpTrap trap)
        {
            XmlNode node = ProfileXml.SelectSingleNode(string.Format("//commSnmpTrap[@id='{0}']", trap.Id));
            // A false AdminState is written as "disabled", never removed.
            SetValue(node, "adminState", trap.AdminState ? "enabled" : "disabled");
            // A null version or notification type removes its attribute.
            SetValue(node, "version", trap.SnmpVersion);
            SetValue(node, "notificationType", trap.TrapType);
            SetValue(node, "user", trap.User);
            SetValue(node, "hostname", trap.HostName);
            SetValue(node, "port", trap.Port);
            LoadItems();
        }

        /// <summary>
        /// Writes the settings into the profile XML and returns it.
        /// </summary>
        /// <returns>The profile XML.</returns>
        public string GetProfileData()
        {
            // Each setting goes back to the section it was read from. Settings only exist for
            // sections found at load, so each lookup finds its element.
            foreach (GarviliaSetting setting in Settings)
            {
                SetValue(ProfileXml.SelectSingleNode(setting.Section), setting.Name, setting.Value);
            }
            // The document is returned after the settings are applied; item edits were already
            // written when their dialogs closed.
            return ProfileXml.OuterXml;
        }

        private static string GetValue(XmlNode node, string attributeName)
        {
            XmlAttribute attribute = node.Attributes[attributeName];
            // A missing attribute reads as an empty string, which the callers treat as no value.
            return attribute == null ? string.Empty : attribute.Value;
        }

        /// <summary>
        /// Sets an attribute; an empty value removes it, so that the task leaves that setting of the server alone.
        /// </summary>
        private void SetValue(XmlNode node, string attributeName, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                // Removing a name that is not present does nothing, so clearing an absent setting
                // raises no error.
                node.Attributes.RemoveNamedItem(attributeName);
                return;
            }
            // Reuses the existing attribute or appends a new one created by ProfileXml, which is
            // the document that owns the node.
            XmlAttribute attribute = node.Attributes[attributeName] ?? node.Attributes.Append(ProfileXml.CreateAttribute(attributeName));
            attribute.Value = value;
        }

        private static string NullIfEmpty(string value)
        {
            // Lets a missing choice show as null instead of an empty string.
            return string.IsNullOrEmpty(value) ? null : value;
        }

        private static string EncryptValue(string value)
        {
            // Keyed by the site code, so DecryptValue reads the value back only under the same
            // site code; an empty value stays empty.
            return string.IsNullOrEmpty(value) ? string.Empty : Utilities.Encrypt(value, ExecutionContextData.Instance.SiteCode);
        }

        private static string DecryptValue(string value)
        {
            return string.IsNullOrEmpty(value) ? string.Empty : Utilities.Decrypt(value, ExecutionContextData.Instance.SiteCode);
        }

        #endregion

        #region IDataErrorInfo Members

        public string Error
        {
            // Reports only the last property checked through the indexer, not the whole object.
            get { return validationResult; }
        }

        public string this[string columnName]
        {
            get
            {
                // Reset on every call, so any column other than ProfileName reads as valid.
                validationResult = string.Empty;
                if (columnName == "ProfileName")
                {
                    // A name made only of whitespace counts as empty.
                    if (string.IsNullOrWhiteSpace(ProfileName))
                    {
                        validationResult = "Enter a valid Calranex IMC Admin Configuration profile name";
                    }
                    else if (GarviliaProfileNameList.Contains(ProfileName))
                    {
                        validationResult = string.Format(Resources.ProfileAlreadyExists, ProfileName);
                    }
                }
                return validationResult;
            }
        }

        #endregion

        /// <summary>
        /// One attribute of a section of the profile, edited as text.
        /// </summary>
        public class GarviliaSetting : NotifyPropertyChanged
        {
            /// <summary>
            /// Holds the edited value; the setter below trims it and turns null into empty.
            /// </summary>
            private string _value;

            public GarviliaSetting(string section, string name, string value)
            {
                Section = section;
                Name = name;
                // The loaded value is stored as read, neither trimmed nor announced.
                _value = value;
            }

            /// <summary>
            /// XPath of the section element.
            /// </summary>
            public string Section { get; private set; }

            /// <summary>
            /// The section as shown: its element name.
            /// </summary>
            public string SectionName
            {
                // Gives the element name with any name filter shown after it:
                // "//commSyslogClient[@name='primary']" becomes "commSyslogClient primary", and
                // "//commSsh" becomes "commSsh".
                get { return Section.TrimStart('/').Replace("[@name='", " ").Replace("']", string.Empty); }
            }

            public string Name { get; private set; }

            public string Value
            {
                get { return _value; }
                set
                {
                    // Null becomes empty and other values are trimmed, so a blank entry removes
                    // the attribute when GetProfileData runs.
                    _value = value == null ? string.Empty : value.Trim();
                    OnPropertyChanged("Value");
                }
            }
        }
    }
}
