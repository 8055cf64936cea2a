/*
 * Edits a local user account through a working copy. The caller's user object changes only on Save
 * and is restored from on ResetValues or Cancel. Besides the copied fields, the class holds a
 * password confirmation that exists only here and is reloaded from the stored password on every
 * copy. The constructor removes the user's own name from the supplied list of existing names, and
 * validation treats the remaining names as taken. Validation runs per property through
 * IDataErrorInfo and over all four checked properties through IsValid.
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
    public class LocalUserViewModel : WorkspaceViewModel, IDataErrorInfo
    {
        #region Fields

        /// <summary>
        /// This is the working copy behind all bound properties; the next field is the caller's
        /// object, which only Save changes.
        /// </summary>
        private LocalUser _selectedLocalUser;
        private LocalUser _oldLocalUser;        
        private static readonly string[] ValidatedProperties = 
        { 
            "UserName", 
            "Role",
            "NewPassword",
            "ConfirmNewPassword" 
        };
        /// <summary>
        /// Holds the confirmation text, which is not part of LocalUser. It must equal NewPassword
        /// for validation to pass.
        /// </summary>
        private string _confirmPassword;
        private ObservableCollection<string> _userList = new ObservableCollection<string>();
        /// <summary>
        /// Holds the most recent validation result; Error does not return it.
        /// </summary>
        private string _error;
        #endregion

        #region Constructors
        /// <summary>
        /// Leaves both users null, so the properties that read the working copy must not be used on
        /// an instance built this way.
        /// </summary>
        public LocalUserViewModel()
        {

        }

        public LocalUserViewModel(LocalUser selectedLocalUser, ObservableCollection<string> userList)
        {
            this._selectedLocalUser = new LocalUser();
            this._oldLocalUser = selectedLocalUser;                        
            GetCloneObject(_oldLocalUser, _selectedLocalUser);
            // The list is kept by reference, so removing the user's own name changes the caller's
            // collection. Without the removal, keeping an unchanged name would be flagged as
            // already existing.
            _userList = userList;
            _userList.Remove(_selectedLocalUser.UserName);
            // Repeats what GetCloneObject already set, leaving the confirmation equal to the
            // stored password so that an untouched form validates.
            this._confirmPassword = _selectedLocalUser.Password;
        }
        #endregion
        #region properties
        public LocalUser SelectedLocalUser
        {
            get
            {
                return this._selectedLocalUser;
            }
            // Replacing the working copy raises notifications for the listed fields; AccountStatus
            // and ConfirmNewPassword are not among them.
            set
            {
                this._selectedLocalUser = value;
                this.OnPropertyChanged("SelectedLocalUser");
                this.OnPropertyChanged("Id");
                this.OnPropertyChanged("UserName");                
                this.OnPropertyChanged("Role");
                this.OnPropertyChanged("NewPassword");
            }
        }

        public int Id 
        { 
            get
            {
               return this._selectedLocalUser.Id;                
            } 
            set
            {                
                this._selectedLocalUser.Id = value;
                OnPropertyChanged ( "Id" );
            }

        }

        public bool AccountStatus 
        { 
            get
            {
               return this._selectedLocalUser.AccountStatus;                
            } 
            set
            {                
                this._selectedLocalUser.AccountStatus = value;
                OnPropertyChanged ( "AccountStatus" );
            }

        }

        public string  UserName
        { 
            get   
            {
                return this._selectedLocalUser.UserName;
            } 
            set   
            {
                this._selectedLocalUser.UserName = value;
                OnPropertyChanged("UserName");
            }
        }

        public ObservableCollection<string> UserList
        {
            get
            {
                return _userList;
            }
            set
            {
                _userList = value;
            }
        }
        
        public string Role
        { 
            get  
            {
                return this._selectedLocalUser.Role;
            } 
            set   
            {
                this._selectedLocalUser.Role = value;
                OnPropertyChanged("Role");
            }
        }

        public string NewPassword
        { 
            get  
            {
                // Maps to LocalUser.Password on the working copy.
                return this._selectedLocalUser.Password;
            } 
            set  
            {
                this._selectedLocalUser.Password = value;
                OnPropertyChanged("NewPassword");
            }

        }

        public string ConfirmNewPassword
        { 
            get  
            {
                return this._confirmPassword;
            } 
            set   
            {
                this._confirmPassword = value;
                OnPropertyChanged("ConfirmNewPassword");
            }
        }

        public ObservableCollection<string> RoleList
        {
            get
            {
                // The list is rebuilt from the privilege value set on every read, with the first
                // empty-string entry removed. Reading it also sets an empty Role to the first
                // remaining entry, which requires at least one non-empty value.
                ObservableCollection<string> lst = new ObservableCollection<string>(AaaUser.PrivMeta.Restriction.ValueSet);
                lst.Remove(string.Empty);
                if (string.IsNullOrEmpty(Role))
                {
                    Role = lst[0];
                }
                return lst;
            }
        }

        public string Error
        {
            get { return null; }
        }

        public string this[string propertyName]
        {
            get
            {
                return this.GetValidationError(propertyName);
            }
        }

        /// <summary>
        /// Hides WorkspaceViewModel.IsValid and recomputes all four checks on every read, stopping
        /// at the first error.
        /// </summary>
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
            string errMsg = null;
            switch (propertyName)
            {
                // Example: with UserList holding "admin" and "ops", entering "ops" gives
                // UserWithNameAlreadyExists formatted with "ops". The match is exact and
                // case-sensitive, so "Ops" passes. An empty name is reported before the duplicate
                // check runs.
                case "UserName":                    
                    if (string.IsNullOrEmpty(UserName))
                    {
                        _error = string.Format(Resources.CannotBeEmpty, propertyName);
                    }
                    else if (UserList.Contains(UserName))
                    {
                        _error = string.Format(Resources.UserWithNameAlreadyExists, UserName);
                    }
                    break;                
                case "Role":
                    if (string.IsNullOrEmpty(Role))
                    {
                        _error = string.Format(Resources.SelectFromList, propertyName);
                    }
                    break;
                case "NewPassword":
                    if (string.IsNullOrEmpty(NewPassword))
                    {
                        _error = string.Format(Resources.CannotBeEmpty, propertyName);                        
                    }
                    else if (!Utilities.ValidatePropertyValue(AaaUser.PwdMeta.Restriction, NewPassword, out errMsg))
                    {
                        _error = Resources.EnteredValueIsIncorrect;
                    }
                    break;
                case "ConfirmNewPassword":
                    if (string.IsNullOrEmpty(ConfirmNewPassword))
                    {
                        _error = string.Format(Resources.CannotBeEmpty, propertyName);
                    }
                    else if (!string.Equals(NewPassword, ConfirmNewPassword))
                    {
                        _error = string.Format(Resources.PasswordDidNotMatch, "NewPassword", propertyName);
                    }
                    break;
                default:
                    break;
            }           

            return _error;       
        }    

        /// <summary>
        /// Copies every field from inUser to outUser and reloads the confirmation from inUser's
        /// password. After a reset both password fields therefore match, and after a save the
        /// confirmation keeps the saved password. PasswordEntered becomes "Yes" for a non-empty
        /// password and "No" otherwise. The Role default acts on the working copy in either
        /// direction.
        /// </summary>
        public void GetCloneObject(LocalUser inUser, LocalUser outUser)
        {
            outUser.Id = inUser.Id;
            outUser.AccountStatus = inUser.AccountStatus;
            outUser.UserName = inUser.UserName;
            outUser.Role = inUser.Role;
            outUser.Password = inUser.Password;
            ConfirmNewPassword = inUser.Password;
            outUser.PasswordEntered = !string.IsNullOrEmpty(inUser.Password) ? "Yes" : "No";
            if (string.IsNullOrEmpty(Role))
            {
                Role = RoleList[0];
            }

        }
        #endregion
        #region methods
        public void ResetValues()
        {
            // Every field is raised because GetCloneObject assigns most of them directly on the
            // model, bypassing the notifying setters.
            GetCloneObject(_oldLocalUser, _selectedLocalUser);
            OnPropertyChanged("Id");
            OnPropertyChanged("AccountStatus");
            OnPropertyChanged("UserName");
            OnPropertyChanged("Role");
            OnPropertyChanged("NewPassword");
            OnPropertyChanged("ConfirmNewPassword");
        }
        public void Save()
        {
            // Writes the edits into the caller's user object that has been held since
            // construction.
            GetCloneObject(_selectedLocalUser, _oldLocalUser);
            OnPropertyChanged("Id");
            OnPropertyChanged("AccountStatus");
            OnPropertyChanged("UserName");
            OnPropertyChanged("Role");
            OnPropertyChanged("NewPassword");
            OnPropertyChanged("ConfirmNewPassword");
        }
        public void Cancel()
        {
            // Performs the same revert as ResetValues but raises no change notifications.
            GetCloneObject(_oldLocalUser, _selectedLocalUser);
        }
        #endregion

        }
}
