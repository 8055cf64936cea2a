/*
 * Edits an SNMP trap destination through a working copy. The caller's trap changes on Save and is
 * restored from on ResetValues or Cancel. The SNMP version drives two flags that exist only in
 * this class: v1 disables both informs and the user field, v2c enables informs only, and v3
 * enables the user field only. Disabling informs forces the trap type back to traps. Host name and
 * port are validated only while AdminState is on, and the host must pass the IP address check and
 * not already belong to another trap. GetCloneObject both copies fields and reapplies the version
 * flags, so both copy directions follow the same rules.
 */
using Calranex.Imc;
using Calranex.Integration.Common;
using Calranex.Integration.ProfilesManager.Properties;
using Calranex.Integration.Types;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Calranex.Integration.ProfilesManager.ViewModel.GARVILIA
{
    public class SnmpTrapViewModel : WorkspaceViewModel, IDataErrorInfo
    {
        #region Fields

        private SnmpTrap _selectedSnmpTrap;
        private SnmpTrap _oldSnmpTrap;        
        /// <summary>
        /// HostName and Port are checked only while AdminState is on. User and TrapType are not
        /// validated.
        /// </summary>
        private static readonly string[] ValidatedProperties = 
        { 
            "SnmpVersion", 
            "HostName", 
            "Port" 
            
        };

        /// <summary>
        /// Holds the result of the most recent GetValidationError call and is what Error returns.
        /// It therefore reflects whichever property was validated last.
        /// </summary>
        private string _error;

        public ObservableCollection<String> _userList = new ObservableCollection<String>();
        /// <summary>
        /// Holds the host names of other traps, used to reject duplicates. The constructor replaces
        /// it with the caller's collection.
        /// </summary>
        public ObservableCollection<String> _ipAddressList = new ObservableCollection<String>();
        #endregion

        public SnmpTrapViewModel(SnmpTrap SelectedSnmpTrap,ObservableCollection<String> IpAddressList)
        {
            // The working copy must exist before GetCloneObject runs. The clone reads and writes
            // the version, user and trap-type properties, and all of them go through this object.
            this._selectedSnmpTrap = new SnmpTrap();
            this._oldSnmpTrap = SelectedSnmpTrap;
            this._ipAddressList = IpAddressList;
            // The caller's list is kept by reference and loses this trap's own host name, so
            // keeping the current host does not count as a duplicate.
            this._ipAddressList.Remove(_oldSnmpTrap.HostName);
            GetCloneObject(_oldSnmpTrap, _selectedSnmpTrap);
        }

        #region properties

        public int Id
        {
            get
            {
                return _selectedSnmpTrap.Id;
            }
            set
            {
                _selectedSnmpTrap.Id = value;
                OnPropertyChanged("Id");
            }

        }

        public bool AdminState
        {
            get
            {
                return _selectedSnmpTrap.AdminState;
            }
            set
            {
                _selectedSnmpTrap.AdminState = value;
                OnPropertyChanged("AdminState");
                // HostName and Port are re-announced because their validation depends on
                // AdminState, so bound controls re-query their errors when it toggles.
                OnPropertyChanged("HostName");
                OnPropertyChanged("Port");
            }
        }

        public string SnmpVersion
        {
            get
            {
                return _selectedSnmpTrap.SnmpVersion;
            }
            set
            {
                _selectedSnmpTrap.SnmpVersion = value;
                // Example: switching from v3 to v1 clears User and sets EnableInform to false,
                // which in turn forces TrapType to traps. Switching to v3 picks the first entry of
                // UserList when User is empty and the list has entries. Any other version string
                // leaves the flags unchanged.
                if (_selectedSnmpTrap.SnmpVersion != null)
                {
                    if (_selectedSnmpTrap.SnmpVersion.Equals("v1"))
                    {
                        EnableInform = false;
                        EnableUser = false;
                        User = string.Empty;
                    }
                    else if (_selectedSnmpTrap.SnmpVersion.Equals("v2c"))
                    {
                        EnableInform = true;
                        EnableUser = false;
                        User = string.Empty;
                    }
                    else if (_selectedSnmpTrap.SnmpVersion.Equals("v3"))
                    {
                        EnableInform = false;
                        EnableUser = true;
                        if (string.IsNullOrEmpty(User) && _selectedSnmpTrap.UserList.Count > 0)
                        {
                            User = _selectedSnmpTrap.UserList[0];
                        }
                        // Re-announced so that bindings re-read the user list once the user field
                        // is enabled.
                        OnPropertyChanged("UserList");
                    }
                }
                OnPropertyChanged("SnmpVersion");
            }
        }

        public bool TrapType

        {
            get
            {
                // true stands for "traps" and false for "informs". The getter compares exactly
                // with "traps", so any other stored value reads as false.
                return ConvertTrapTypeToBool(_selectedSnmpTrap.TrapType);
            }
            set
            {
                _selectedSnmpTrap.TrapType = value ? "traps" : "informs";
                OnPropertyChanged("TrapType");
            }
        }

        /// <summary>
        /// A flag that exists only in this class and is not stored on the trap.
        /// </summary>
        private bool _enableInform;
        public bool EnableInform
        {
            get
            {
                return _enableInform;
            }
            set
            {
                _enableInform = value;
                // Turning informs off forces the trap type to traps, so informs cannot stay
                // selected while disabled.
                if (!_enableInform)
                {
                    TrapType = true;
                }
                OnPropertyChanged("EnableInform");
            }
        }

        public string User
        {
            get
            {
                return _selectedSnmpTrap.User;
            }
            set
            {
                _selectedSnmpTrap.User = value;
                OnPropertyChanged("User");
            }
        }

        /// <summary>
        /// A flag that exists only in this class, set from the version; it is not stored on the
        /// trap.
        /// </summary>
        private bool _enableUser;
        public bool EnableUser
        {
            get
            {
                return _enableUser;
            }
            set
            {
                _enableUser = value;
                OnPropertyChanged("EnableUser");
            }
        }

        public string HostName
        {
            get
            {
                return _selectedSnmpTrap.HostName;
            }
            set
            {
                _selectedSnmpTrap.HostName = value;
                OnPropertyChanged("HostName");
            }
        }

        public string Port
        {
            get
            {
                return _selectedSnmpTrap.Port;
            }
            set
            {
                _selectedSnmpTrap.Port = value;
                OnPropertyChanged("Port");
            }
        }        
        
        public ObservableCollection<String> SnmpVersionList
        {
            get
            {
                // The list is rebuilt from the version value set on every read. Unlike the role
                // lists, empty entries are not removed. Reading it sets an empty SnmpVersion to
                // the first entry, which runs the version setter and its flag logic.
                ObservableCollection<string> lst = new ObservableCollection<string>(CommSnmpTrap.VersionMeta.Restriction.ValueSet);
                if (string.IsNullOrEmpty(SnmpVersion))
                {
                    SnmpVersion = lst[0];
                }
                return lst;
            }
        }

        public ObservableCollection<String> TrapTypeList
        {
            get
            {
                ObservableCollection<string> lst = new ObservableCollection<string>(CommSnmpTrap.NotificationTypeMeta.Restriction.ValueSet);                                
                return lst;
            }
        }

        public ObservableCollection<string> UserList
        {
            get
            {
                return _selectedSnmpTrap.UserList;
            }
            set
            {
                _selectedSnmpTrap.UserList = value;
            }
        }

        public string Error
        {
            get { return _error; }
        }

        public string this[string propertyName]
        {
            get
            {
                return this.GetValidationError(propertyName);
            }
        }

        public bool IsValid
        {
            get
            {
                foreach (string propName in ValidatedProperties)
                {
                    if (GetValidationError(propName) != null)
                        return false;
                }
                return true;
            }
        }

        #endregion        

        #region supporting methods

        private string GetValidationError(string propertyName)
        {
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
                return null;

            _error = null;
            switch (propertyName)
            {
                case "SnmpVersion":
                    if (string.IsNullOrEmpty(SnmpVersion))
                    {
                        _error = string.Format(Resources.SelectFromList, propertyName);
                    }
                     break;
                case "HostName":
                     // Example: with AdminState off, an empty host passes. With it on, an empty
                     // host, a host rejected by ValidateIPAddress and a host already in
                     // _ipAddressList each fail, checked in that order.
                     if (AdminState && string.IsNullOrEmpty(HostName))
                     {
                         _error = string.Format(Resources.CannotBeEmpty, propertyName);
                     }
                     else if (AdminState && !string.IsNullOrEmpty(Utilities.ValidateIPAddress(HostName)))
                     {
                         _error = Resources.EnteredValueIsIncorrect;
                     }
                     else if (AdminState && _ipAddressList.Contains(HostName))
                     {
                         _error = string.Format(Resources.IpAddressAlreadyExists, HostName);
                     }
                     break;
                case "Port":
                     if (AdminState && string.IsNullOrEmpty(Port))
                     {
                         _error = string.Format(Resources.CannotBeEmpty, propertyName);
                     }
                     else if (AdminState && !Utilities.ValidatePropertyValue(CommSnmpTrap.PortMeta.Restriction, Port, out _error))
                     {
                         _error = Resources.EnteredValueIsIncorrect;
                     }
                    break;
            }           

            return _error;       
        }    

        private bool ConvertTrapTypeToBool(string trapType)
        {
            // Needs a non-null value; GetCloneObject substitutes "traps" when the source has no
            // trap type.
            return trapType.Equals("traps");
        }

        /// <summary>
        /// The properties used here (SnmpVersion, EnableInform, EnableUser, User) act on the
        /// working copy in either direction, while the outTrap assignments go to the target. An
        /// empty working-copy version is first set to the first list entry, then the flags are set
        /// from the target's version. v3 keeps the current user.
        /// </summary>
        public void GetCloneObject(SnmpTrap inTrap, SnmpTrap outTrap)
        {
            outTrap.Id = inTrap.Id;
            outTrap.AdminState = inTrap.AdminState;
            outTrap.SnmpVersion = inTrap.SnmpVersion;
            if (string.IsNullOrEmpty(SnmpVersion))
            {
                SnmpVersion = SnmpVersionList[0];
            }                             
            if (outTrap.SnmpVersion.Equals("v1"))
            {
                EnableInform = false;
                EnableUser = false;
                User = string.Empty;
            }
            else if (outTrap.SnmpVersion.Equals("v2c"))
            {
                EnableInform = true;
                EnableUser = false;
                User = string.Empty;
            }
            else if (outTrap.SnmpVersion.Equals("v3"))
            {
                EnableInform = false;
                EnableUser = true;
                
            }
            // A missing trap type becomes "traps", which keeps ConvertTrapTypeToBool from
            // receiving null.
            outTrap.TrapType = inTrap.TrapType ?? "traps";
            outTrap.User = inTrap.User;
            outTrap.HostName = inTrap.HostName;
            outTrap.UserList = inTrap.UserList;
            outTrap.Port = inTrap.Port;
                        
        }


        #endregion

        #region methods




        public void ResetValues()
        {
            // Every field is raised because GetCloneObject assigns most fields directly on the
            // model, bypassing the notifying setters.
            GetCloneObject(_oldSnmpTrap, _selectedSnmpTrap);
            OnPropertyChanged("Id");
            OnPropertyChanged("AdminState");
            OnPropertyChanged("SnmpVersion");
            OnPropertyChanged("TrapType");
            OnPropertyChanged("User");
            OnPropertyChanged("HostName");
            OnPropertyChanged("Port");
        }

        public void Save()
        {
            // Writes the edits into the caller's trap that has been held since construction.
            GetCloneObject(_selectedSnmpTrap, _oldSnmpTrap);
            OnPropertyChanged("Id");
            OnPropertyChanged("AdminState");
            OnPropertyChanged("SnmpVersion");
            OnPropertyChanged("TrapType");
            OnPropertyChanged("User");
            OnPropertyChanged("HostName");
            OnPropertyChanged("Port");
        }

        public void Cancel()
        {
            // Performs the same revert as ResetValues but raises no change notifications for the
            // copied fields.
            GetCloneObject(_oldSnmpTrap, _selectedSnmpTrap);
        }
        #endregion
        
    }
}
