/*
 * Edits an LDAP role group through a working copy, so the caller's object changes only when Save
 * runs. The constructor keeps the passed group as the original and copies its fields into a fresh
 * group, which every bound property reads and writes. ResetValues and Cancel copy the original
 * back over the working copy, and Save copies the working copy onto the original; all three go
 * through GetCloneObject. Validation is exposed through IDataErrorInfo for bindings and through
 * IsValid for the dialog's save command.
 */
using Calranex.Imc;
using Calranex.Integration.ProfilesManager.Properties;
using Calranex.Integration.Types;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Calranex.Integration.ProfilesManager.ViewModel.GARVILIA
{
    public class LdapRoleGroupViewModel : WorkspaceViewModel, IDataErrorInfo
    {
        #region Fields

        private LdapRoleGroup _selectedLdapRoleGroup;
        private LdapRoleGroup _oldLdapRoleGroup;        
        /// <summary>
        /// These are the names checked by IsValid and answered by the indexer. Any other name
        /// passed to the indexer yields no error.
        /// </summary>
        private static readonly string[] ValidatedProperties = 
        { 
            "GroupName", 
            "GroupDomain",            
            "Role"
        };

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves both groups null, so none of the properties below may be read on an instance
        /// built this way.
        /// </summary>
        public LdapRoleGroupViewModel()
        {

        }

        public LdapRoleGroupViewModel(LdapRoleGroup SelectedLdapRoleGroup)
        {
            this._selectedLdapRoleGroup = new LdapRoleGroup();
            // The caller's object is kept by reference, and Save later writes into it in place.
            this._oldLdapRoleGroup = SelectedLdapRoleGroup;
            GetCloneObject(_oldLdapRoleGroup, _selectedLdapRoleGroup);
        }

        #endregion

        #region properties

        public int Id 
        { 
            get
            {
                return _selectedLdapRoleGroup.Id;
            } 
            set
            {
                _selectedLdapRoleGroup.Id = value;
                OnPropertyChanged ( "Id" );
            }

        }

        public string  GroupName
        { 
            get   
            {
                return _selectedLdapRoleGroup.Name;
            } 
            set   
            {
                _selectedLdapRoleGroup.Name = value;
                OnPropertyChanged("GroupName");
            }

        }

        public string GroupDomain 
        { 
            get   
            {
                return _selectedLdapRoleGroup.Domain;
            } 
            set  
            {
                _selectedLdapRoleGroup.Domain = value;
                OnPropertyChanged("GroupDomain");
            }

        }

        public string Role 
        { 
            get  
            {
                return _selectedLdapRoleGroup.Role;
            } 
            set   
            {
                _selectedLdapRoleGroup.Role = value;
                OnPropertyChanged("Role");
            }

        }

        public ObservableCollection<string> RoleList
        {
            get
            {
                // The list is rebuilt from the role value set on every read, with the first
                // empty-string entry removed. Reading it also sets an empty Role to the first
                // remaining entry, which requires at least one non-empty value.
                ObservableCollection<string> lst = new ObservableCollection<string>(AaaLdapRoleGroup.RoleMeta.Restriction.ValueSet);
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
            // The object-level error is always null; errors are reported per property through the
            // indexer.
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
        /// Hides WorkspaceViewModel.IsValid and recomputes validity on every read. It stops at the
        /// first property that has an error.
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

            string error = null;
            // For example, an empty GroupDomain yields Resources.CannotBeEmpty formatted with
            // "GroupDomain". An empty Role uses SelectFromList instead, since the role is picked
            // from a list.
            switch (propertyName)
            {
                case "GroupName":
                    if (string.IsNullOrEmpty(GroupName))
                    {
                        error = string.Format(Resources.CannotBeEmpty, propertyName);
                    }
                    break;
                case "GroupDomain":
                    if (string.IsNullOrEmpty(GroupDomain))
                    {
                        error = string.Format(Resources.CannotBeEmpty, propertyName);
                    }
                    break;                
                case "Role":
                    if (string.IsNullOrEmpty(Role))
                    {
                        error = string.Format(Resources.SelectFromList, propertyName);
                    }
                     break;
            }           

            return error;       
        }    

        /// <summary>
        /// Copies the four fields from inRole to outRole. The Role default that follows reads and
        /// writes the working copy in either direction. As a result, after a reset an empty stored
        /// role shows as the first list entry.
        /// </summary>
        public void GetCloneObject(LdapRoleGroup inRole, LdapRoleGroup outRole)
        {
            outRole.Id = inRole.Id;
            outRole.Name = inRole.Name;
            outRole.Domain = inRole.Domain;
            outRole.Role = inRole.Role;
            if (string.IsNullOrEmpty(Role))
            {
                Role = RoleList[0];
            }
            
        }

        #endregion

        #region methods
        public void ResetValues()
        {
            // Every bound property is raised because GetCloneObject assigns the model fields
            // directly rather than through the notifying setters.
            GetCloneObject(_oldLdapRoleGroup, _selectedLdapRoleGroup);
            OnPropertyChanged("Id");
            OnPropertyChanged("GroupName");
            OnPropertyChanged("GroupDomain");
            OnPropertyChanged("Role");
        }
        public void Save()
        {
            // Writes the edits into the original object that has been held since construction.
            GetCloneObject(_selectedLdapRoleGroup, _oldLdapRoleGroup);
            OnPropertyChanged("Id");
            OnPropertyChanged("GroupName");
            OnPropertyChanged("GroupDomain");
            OnPropertyChanged("Role");
        }
        public void Cancel()
        {
            // Performs the same revert as ResetValues but raises no change notifications.
            GetCloneObject(_oldLdapRoleGroup, _selectedLdapRoleGroup);
        }
        #endregion

        }
}
