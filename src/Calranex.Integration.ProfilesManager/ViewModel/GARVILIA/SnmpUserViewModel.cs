/*
 * Backs an edit form for one SNMP user, working on a copy so that edits can be dropped. The
 * constructor clones the supplied SnmpUser into _selectedSnmpUser, the bound properties read and
 * write that copy, Save copies it back onto the original, and ResetValues or Cancel copy the
 * original over it again. The security level drives EnableAuth and EnablePrivacy, and switching
 * either off clears the matching password and its confirmation. Validation goes through
 * IDataErrorInfo and IsValid, which both call GetValidationError; it checks names against a list
 * of other users and passwords against metadata restrictions and their confirmation fields.
 */
namespace Calranex.Integration.ProfilesManager.ViewModel.GARVILIA
{
    using System;
    using System.ComponentModel;
    using Calranex.Integration.Common;
    using Calranex.Integration.UI.Common;
    using Calranex.Integration.UI.Common.ViewModel;
    using Calranex.Imc;
    using Calranex.Integration.Types;
    using System.Collections.ObjectModel;

    public class SnmpUserViewModel : WorkspaceViewModel, IDataErrorInfo
    {
        #region Variables

        /// <summary>
        /// Keys that IsValid checks one by one and that GetValidationError accepts; any other key
        /// gets null straight away. A key is only checked if it also matches a case label in
        /// GetValidationError character for character; AuthType and PrivacyType are listed but have
        /// no case, so they never report an error.
        /// </summary>
        private static readonly string[] ValidatedProperties = new string[]
        {
            "Name",
            "SecutityLevel",
            "AuthType",
            "AuthPassword",
            "ConfirmAuthPassword",
            "PrivacyType",
            "PrivacyPassword",
            "ConfirmPrivacyPassword"
        };

        /// <summary>
        /// The working copy that every bound property reads and writes.
        /// </summary>
        private SnmpUser _selectedSnmpUser;
        /// <summary>
        /// The object passed in by the caller; Save writes the copy back into it, and ResetValues
        /// and Cancel restore the copy from it.
        /// </summary>
        private SnmpUser _oldSnmpUser;
        /// <summary>
        /// Confirmation values exist only in the view model, not on SnmpUser; they are filled from
        /// the user's passwords and compared with them during validation.
        /// </summary>
        private string _confirmAuthPassword;
        private string _confirmPrivacyPassword;        

        /// <summary>
        /// Derived from SecurityLevel rather than stored on the user; they decide whether the
        /// password checks run at all.
        /// </summary>
        private bool _enableAuth;
        private bool _enablePrivacy;

        /// <summary>
        /// Names of the other users, used to reject a duplicate Name.
        /// </summary>
        private ObservableCollection<string> _userList = new ObservableCollection<string>();

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the view model without a user; the properties that wrap _selectedSnmpUser need
        /// the two-argument constructor to have run.
        /// </summary>
        public SnmpUserViewModel()
        {
        }
     
        /// <summary>
        /// The clone must run before the name is removed from userlist, since the name is read from
        /// the copy. The collection is the caller's own instance, so the removal is seen by the
        /// caller as well; it lets an unchanged name pass the duplicate check.
        /// </summary>
        public SnmpUserViewModel(SnmpUser selectedSnmpUser,ObservableCollection<string> userlist)
        {
            this._selectedSnmpUser = new SnmpUser();
            this._oldSnmpUser = selectedSnmpUser;
            GetCloneObject(selectedSnmpUser, this._selectedSnmpUser);
            this._userList = userlist;
            this._userList.Remove(this._selectedSnmpUser.Name);
            // The confirmation fields start equal to the copied passwords, so an existing user
            // validates without retyping them.
            this._confirmAuthPassword = this._selectedSnmpUser.AuthPassword;
            this._confirmPrivacyPassword = this._selectedSnmpUser.PrivacyPassword;
        }

        #endregion

        #region Properties

        public int Id
        {
            get
            {
                return this._selectedSnmpUser.Id;
            }
            set
            {
                this._selectedSnmpUser.Id = value;
                OnPropertyChanged("Id");
            }
        }

        public string Name
        {
            get
            {
                return this._selectedSnmpUser.Name;
            }
            set
            {
                this._selectedSnmpUser.Name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Replacing the collection raises no change notification.
        /// </summary>
        public ObservableCollection<string> UserList
        {
            get
            {
                return this._userList;
            }
            set
            {
                this._userList = value;
            }
        }

        /// <summary>
        /// Reading the level has effects: it re-derives EnableAuth and EnablePrivacy and raises
        /// change notifications for the six auth and privacy properties on every read. Turning a
        /// flag off clears the related passwords, so reading a level other than authnopriv or
        /// authpriv empties them.
        /// </summary>
        public string SecurityLevel
        {
            get
            {
                if (this._selectedSnmpUser.SecurityLevel != null)
                {
                    // Case-sensitive mapping: authnopriv enables authentication only, authpriv
                    // enables both, and any other non-null value disables both; a null level
                    // leaves both flags as they were.
                    if(this._selectedSnmpUser.SecurityLevel.Equals("authnopriv"))
                    {
                        EnableAuth = true;
                        EnablePrivacy = false;
                    }
                    else if (this._selectedSnmpUser.SecurityLevel.Equals("authpriv"))
                    {
                        EnableAuth = true;
                        EnablePrivacy = true;
                    }
                    else
                    {
                        EnableAuth = false;
                        EnablePrivacy = false;
                    }
                }
                OnPropertyChanged("AuthType");
                OnPropertyChanged("AuthPassword");
                OnPropertyChanged("ConfirmAuthPassword");                
                OnPropertyChanged("PrivacyType");
                OnPropertyChanged("PrivacyPassword");
                OnPropertyChanged("ConfirmPrivacyPassword");
                return this._selectedSnmpUser.SecurityLevel;
            }
            set
            {
                // The setter stores the value, applies the same mapping as the getter, then
                // notifies SecurityLevel and its dependents so bound controls read them again.
                this._selectedSnmpUser.SecurityLevel = value;

                if (this._selectedSnmpUser.SecurityLevel != null)
                {
                    if (this._selectedSnmpUser.SecurityLevel.Equals("authnopriv"))
                    {
                        EnableAuth = true;
                        EnablePrivacy = false;
                    }
                    else if (this._selectedSnmpUser.SecurityLevel.Equals("authpriv"))
                    {
                        EnableAuth = true;
                        EnablePrivacy = true;
                    }
                    else
                    {
                        EnableAuth = false;
                        EnablePrivacy = false;
                    }
                }
                OnPropertyChanged("SecurityLevel");
                OnPropertyChanged("AuthType");
                OnPropertyChanged("AuthPassword");
                OnPropertyChanged("ConfirmAuthPassword");
                OnPropertyChanged("PrivacyType");
                OnPropertyChanged("PrivacyPassword");
                OnPropertyChanged("ConfirmPrivacyPassword");
            }
        }

        /// <summary>
        /// A bool for a two-way choice: true means MD5 and false SHA. A missing type reads as true,
        /// so a user with no stored type shows MD5.
        /// </summary>
        public bool AuthType
        {
            get
            {
                return ConvertAuthTypeToBool(this._selectedSnmpUser.AuthType);
            }
            set
            {
                this._selectedSnmpUser.AuthType = value ? "MD5" : "SHA";
                OnPropertyChanged("AuthType");
            }
        }

        public bool EnableAuth
        {
            get
            {
                return _enableAuth;
            }
            set
            {   _enableAuth = value;
                // Disabling authentication clears the password on the copy and its confirmation,
                // so neither is saved nor validated; enabling leaves both untouched.
                if (value == false)
                {
                    AuthPassword = string.Empty;
                    ConfirmAuthPassword = string.Empty;
                }
                OnPropertyChanged("EnableAuth");
            }
        }

        public string AuthPassword
        {
            get
            {
                return this._selectedSnmpUser.AuthPassword;
            }
            set
            {
                this._selectedSnmpUser.AuthPassword = value;
                OnPropertyChanged("AuthPassword");
            }
        }

        public string ConfirmAuthPassword
        {
            get
            {
                return this._confirmAuthPassword;
            }
            set
            {
                this._confirmAuthPassword = value;
                OnPropertyChanged("ConfirmAuthPassword");
            }
        }

        public bool EnablePrivacy
        {
            get
            {
                return _enablePrivacy;
            }
            set
            {
                _enablePrivacy = value;
                // Same rule as EnableAuth, applied to the privacy password pair.
                if (value == false)
                {
                    PrivacyPassword = string.Empty;
                    ConfirmPrivacyPassword = string.Empty;
                }
                OnPropertyChanged("EnablePrivacy");
            }
        }

        /// <summary>
        /// true means DES and false AES; an empty type reads as DES.
        /// </summary>
        public bool PrivacyType
        {
            get
            {
                return ConvertPrivacyTypeToBool(this._selectedSnmpUser.PrivacyType);
            }
            set
            {
                this._selectedSnmpUser.PrivacyType = value ? "DES" : "AES";
                OnPropertyChanged("PrivacyType");
            }
        }

        public string PrivacyPassword
        {
            get
            {
                return this._selectedSnmpUser.PrivacyPassword;
            }
            set
            {
                this._selectedSnmpUser.PrivacyPassword = value;
                OnPropertyChanged("PrivacyPassword");
            }
        }

        public string ConfirmPrivacyPassword
        {
            get
            {
                return this._confirmPrivacyPassword;
            }
            set
            {
                this._confirmPrivacyPassword = value;
                OnPropertyChanged("ConfirmPrivacyPassword");
            }
        }

        /// <summary>
        /// Builds the level choices from the SnmpUser security-level metadata on each read,
        /// requiring its restriction to be a SetRestriction, and drops the empty entry. When no
        /// level is chosen yet it assigns the third remaining entry through the SecurityLevel
        /// setter, so the set needs at least three non-empty values and reading the list can change
        /// the user.
        /// </summary>
        public ObservableCollection<string> SecurityLevelList
        {
            get
            {
                var restriction = CommSnmpUser.SecurityLevelMeta.Restriction as SetRestriction;
                var list = new ObservableCollection<string>(restriction.ValueSet);
                list.Remove(string.Empty);
                if (string.IsNullOrEmpty(this.SecurityLevel))
                {
                    this.SecurityLevel = list[2];
                }

                return list;
            }
        }

        /// <summary>
        /// A new collection is made on each read from the authentication type metadata;
        /// PrivacyTypelList does the same for privacy types.
        /// </summary>
        public ObservableCollection<string> AuthTypeList
        {
            get
            {
                return new ObservableCollection<string>((CommSnmpUser.AuthMeta.Restriction as SetRestriction).ValueSet);
            }
        }

        public ObservableCollection<string> PrivacyTypelList
        {
            get
            {
                return new ObservableCollection<string>((CommSnmpUser.PrivacyMeta.Restriction as SetRestriction).ValueSet);
            }
        }
     
        #endregion

        #region IDataErrorInfo Members

        /// <summary>
        /// Shared by all checks: each GetValidationError call overwrites it, so Error reports the
        /// result of the last property checked, not of the whole object.
        /// </summary>
        private string _error;
        public string Error
        {
            get
            {
                return _error;
            }
        }

        /// <summary>
        /// The per-property lookup used by data binding; returns null for valid values and for keys
        /// outside ValidatedProperties.
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                return GetValidationError(propertyName);
            }
        }

        #endregion

        /// <summary>
        /// Stops at the first property with an error. Since each check goes through
        /// GetValidationError, Error is null after a true result and holds the failing message
        /// after a false one.
        /// </summary>
        public bool IsValid
        {
            get
            {
                foreach (string property in ValidatedProperties)
                    if (GetValidationError(property) != null)
                        return false;

                return true;
            }
        }

        private String GetValidationError(String propertyName)
        {
            // Unknown keys return before _error is touched, so Error keeps its previous value for
            // them.
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
                return null;

            _error = null;
            string error = null;
            
            switch (propertyName)
            {
                // An empty name fails first; otherwise the name must not appear in UserList,
                // compared with exact string equality.
                case "Name": if (string.IsNullOrEmpty(Name)) 
                             { _error = string.Format(Properties.Resources.CannotBeEmpty, propertyName); }
                             else if (UserList.Contains(Name))
                             { _error = string.Format(Properties.Resources.UserWithNameAlreadyExists,Name); }
                             break;
                // Reading SecurityLevel here also runs its getter's side effects.
                case "SecutityLevel":
                            if (string.IsNullOrEmpty(SecurityLevel))
                            { _error = string.Format(Properties.Resources.SelectFromList, propertyName); }
                            break;
                // Checked only while authentication is enabled. Any rejection by the metadata
                // restriction is reported with the at-least-8-characters message, whatever the
                // restriction's own reason.
                case "AuthPassword":
                            if (EnableAuth)
                            {
                                if (string.IsNullOrEmpty(AuthPassword))
                                { _error = string.Format(Properties.Resources.CannotBeEmpty, propertyName); }
                                else if (!Utilities.ValidatePropertyValue(CommSnmpUser.AuthPwdMeta.Restriction, AuthPassword, out error))
                                { _error = string.Format(Properties.Resources.X0MustBeAtLeast8CharacterSLong, "Auth Password"); }
                            }
                            break;
                // Checks run in order and the first failure wins: empty, different from
                // AuthPassword by exact comparison, then shorter than 8. For example abcdefgh in
                // both fields passes, while abc typed in both fails only the length test.
                case "ConfirmAuthPassword":
                               if (EnableAuth)
                               {
                                   if (string.IsNullOrEmpty(ConfirmAuthPassword))
                                   { _error = string.Format(Properties.Resources.CannotBeEmpty, propertyName); }
                                   else if(!string.Equals(AuthPassword,ConfirmAuthPassword))
                                   { _error = string.Format(Properties.Resources.PasswordDidNotMatch, "AuthPassword", propertyName); }
                                   else if (ConfirmAuthPassword.Length < 8)
                                   { _error = string.Format(Properties.Resources.X0MustBeAtLeast8CharacterSLong, "Confirm Auth Password"); }                                    
                            }
                               break;
                // Same pattern as AuthPassword, gated on EnablePrivacy and using the privacy
                // password metadata.
                case "PrivacyPassword":
                            if (EnablePrivacy)
                            {
                                if (string.IsNullOrEmpty(PrivacyPassword))
                                { _error = string.Format(Properties.Resources.CannotBeEmpty, propertyName); }
                                else if (!Utilities.ValidatePropertyValue(CommSnmpUser.PrivacyPwdMeta.Restriction, PrivacyPassword, out error))
                                { _error = string.Format(Properties.Resources.X0MustBeAtLeast8CharacterSLong, "Privacy Password"); }
                            }
                            break;
                // Same order as the auth confirmation: empty, mismatch, then fewer than 8
                // characters.
                case "ConfirmPrivacyPassword":
                            if (EnablePrivacy)
                            {
                                if (string.IsNullOrEmpty(ConfirmPrivacyPassword))
                                { _error = string.Format(Properties.Resources.CannotBeEmpty, propertyName); }
                                else if (!string.Equals(PrivacyPassword, ConfirmPrivacyPassword))
                                { _error = string.Format(Properties.Resources.PasswordDidNotMatch, "PrivacyPassword", propertyName); }
                                 else if (ConfirmPrivacyPassword.Length < 8)
                                 { _error = string.Format(Properties.Resources.X0MustBeAtLeast8CharacterSLong, "Confirm Privacy Password"); }                                   
                            }                            
                             break;
            }

            return _error;
        }

        #region Methods

        /// <summary>
        /// Copies one user onto another while normalising the fields to the security level. Besides
        /// outUser it writes the view model's confirmation fields and may set a default level on
        /// the working copy through SecurityLevel, so it is more than a field copy.
        /// </summary>
        public void GetCloneObject(SnmpUser inUser, SnmpUser outUser)
        {
            outUser.Id = inUser.Id;
            outUser.Name = inUser.Name;            
            outUser.SecurityLevel = inUser.SecurityLevel;

            // The default goes to the working copy, which is outUser only when called from the
            // constructor, ResetValues or Cancel; outUser.SecurityLevel must be non-null for the
            // Equals call that follows.
            if (string.IsNullOrEmpty(this.SecurityLevel))
            {
                this.SecurityLevel = this.SecurityLevelList[2];
            }

            if (outUser.SecurityLevel.Equals("authnopriv"))
            {
                // The authentication type is normalised: empty or MD5 give MD5 and any other value
                // gives SHA, so sha in lower case is saved as SHA. Privacy fields are blanked
                // because this level has none.
                outUser.AuthType = (string.IsNullOrEmpty(inUser.AuthType) || inUser.AuthType.Equals("MD5") ? "MD5" : "SHA");
                outUser.AuthPassword = inUser.AuthPassword;
                this.ConfirmAuthPassword = inUser.AuthPassword;
                outUser.PrivacyType = string.Empty;
                outUser.PrivacyPassword = string.Empty;
                this.ConfirmPrivacyPassword = string.Empty;
                // The Entered fields hold Yes or No for whether a password is present, and N/A
                // where the level does not use one.
                outUser.AuthPasswordEntered = string.IsNullOrEmpty(outUser.AuthPassword) ? "No" : "Yes";
                outUser.PrivacyPasswordEntered = "N/A";
            }
            else if (this._selectedSnmpUser.SecurityLevel.Equals("authpriv"))
            {
                // This branch tests the working copy's level, not outUser's; the privacy type is
                // normalised like the auth type, with empty or DES giving DES and anything else
                // AES.
                outUser.AuthType = (string.IsNullOrEmpty(inUser.AuthType) || inUser.AuthType.Equals("MD5") ? "MD5" : "SHA");
                outUser.AuthPassword = inUser.AuthPassword;
                this.ConfirmAuthPassword = inUser.AuthPassword;
                outUser.PrivacyType = (string.IsNullOrEmpty(inUser.PrivacyType) || inUser.PrivacyType.Equals("DES") ? "DES" : "AES");
                outUser.PrivacyPassword = inUser.PrivacyPassword;
                this.ConfirmPrivacyPassword = inUser.PrivacyPassword;
                outUser.AuthPasswordEntered = string.IsNullOrEmpty(outUser.AuthPassword) ? "No" : "Yes";
                outUser.PrivacyPasswordEntered = string.IsNullOrEmpty(outUser.PrivacyPassword) ? "No" : "Yes";
            }
            else
            {
                // Any other level clears every auth and privacy field and marks both Entered
                // fields N/A.
                outUser.AuthType = string.Empty;
                outUser.AuthPassword = string.Empty;
                this.ConfirmAuthPassword = string.Empty;
                outUser.PrivacyType = string.Empty;
                outUser.PrivacyPassword = string.Empty;
                this.ConfirmPrivacyPassword = string.Empty;
                outUser.AuthPasswordEntered = "N/A";
                outUser.PrivacyPasswordEntered = "N/A";
            }
        }

        /// <summary>
        /// Discards edits by copying the original back over the working copy, then notifies the
        /// bound properties; the confirmation fields notify through their own setters during the
        /// copy.
        /// </summary>
        public void ResetValues()
        {
            GetCloneObject(this._oldSnmpUser, this._selectedSnmpUser);
           
            OnPropertyChanged("Name");
            OnPropertyChanged("SecurityLevel");
            OnPropertyChanged("AuthType");
            OnPropertyChanged("AuthPassword");
            OnPropertyChanged("PrivacyType");
            OnPropertyChanged("PrivacyPassword");
            OnPropertyChanged("Id");
        }

        /// <summary>
        /// Commits edits into the caller's original object in place; the working copy stays in use,
        /// so later edits stay apart from the original until the next Save.
        /// </summary>
        public void Save()
        {
            GetCloneObject(this._selectedSnmpUser, this._oldSnmpUser);
            OnPropertyChanged("Name");
            OnPropertyChanged("SecurityLevel");
            OnPropertyChanged("AuthType");
            OnPropertyChanged("AuthPassword");
            OnPropertyChanged("PrivacyType");
            OnPropertyChanged("PrivacyPassword");
            OnPropertyChanged("Id");
        }

        /// <summary>
        /// Same restore as ResetValues but without raising change notifications for the restored
        /// properties.
        /// </summary>
        public void Cancel()
        {
            GetCloneObject(this._oldSnmpUser, this._selectedSnmpUser);
        }

        /// <summary>
        /// Empty counts as MD5, matching the default GetCloneObject applies.
        /// </summary>
        private bool ConvertAuthTypeToBool(string authType)
        {
            return ((authType == "MD5") || (string.IsNullOrEmpty(authType)));
        }

        /// <summary>
        /// Empty counts as DES, matching the default GetCloneObject applies.
        /// </summary>
        private bool ConvertPrivacyTypeToBool(string privacyType)
        {
            return ((privacyType == "DES") || (string.IsNullOrEmpty(privacyType)));
        }

        #endregion
    }
}
