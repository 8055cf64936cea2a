/*
 * Drives one edit dialog that hosts one of four editor view models as its Workspace and routes the
 * dialog's save, reset and close buttons to it. Each command tests the workspace's concrete type
 * and calls that type's own IsValid, Save or ResetValues, because Save and ResetValues are not
 * declared on the base type. A successful save or a confirmed close ends by invoking
 * CloseButtonHandler, so the code that opens the dialog must assign it first. DisplayTitle uses
 * the same type tests to pick the caption. An unmatched workspace makes save do nothing, while
 * reset and close show only their confirmation box.
 */
using Calranex.Integration.ProfilesManager.Properties;
using Calranex.Integration.UI.Common.Command;
using System.Windows;
using System.Windows.Input;

namespace Calranex.Integration.ProfilesManager.ViewModel.GARVILIA
{
    public class CommonDialogViewModel : Types.NotifyPropertyChanged
    {
        #region Fields
        public delegate void CloseButtonHandlerDelegate();
        /// <summary>
        /// Invoked after a successful save or a confirmed close. It is called directly, so it must
        /// be assigned before either command runs.
        /// </summary>
        public CloseButtonHandlerDelegate CloseButtonHandler;
        private WorkspaceViewModel _workspace;
        private ICommand _saveChangesCommand;
        private ICommand _closeCommand;                     
        private ICommand _resetValuesCommand;
        #endregion

        public string DisplayTitle
        {
            // The title follows the workspace's concrete type. Any other type, including the plain
            // WorkspaceViewModel that the Workspace getter can create, gives an empty title.
            get
            {
                if (this.Workspace is LdapRoleGroupViewModel)
                {
                    return "Configure Active Directory Group";
                }
                if (this.Workspace is LocalUserViewModel)
                {
                    return "User Details";
                }
                if (this.Workspace is SnmpUserViewModel)
                {
                    return "SNMP User Details";
                }
                if (this.Workspace is SnmpTrapViewModel)
                {
                    return "Trap Details";
                }
                return string.Empty;
            }
        }
        public CommonDialogViewModel(WorkspaceViewModel workspace)
        {
            this._workspace = workspace;            
        }

        public WorkspaceViewModel Workspace
        {
            get
            {
                // When no workspace was supplied, a plain WorkspaceViewModel is created so that
                // callers never get null. That default matches none of the type tests in this
                // class.
                if (_workspace == null)
                {
                    _workspace = new WorkspaceViewModel();
                }
                return _workspace;
            }
            set
            {
                _workspace = value;
                OnPropertyChanged("Workspace");
            }
        }

        public ICommand SaveChangesCommand
        {
            get
            {
                if (this._saveChangesCommand == null)
                {
                    // CanSaveWorkspace always returns true, so the button stays enabled even when
                    // fields are invalid. Validity is checked inside SaveWorkspace instead.
                    this._saveChangesCommand = new RelayCommand<object>(this.SaveWorkspace, this.CanSaveWorkspace);
                }
                // Raises a Workspace change on every read of this getter, not only when the
                // command is first created.
                OnPropertyChanged("Workspace");
                return this._saveChangesCommand;
            }
        }

        public ICommand ResetValuesCommand
        {
            get
            {
                if (this._resetValuesCommand == null)
                {
                    this._resetValuesCommand = new RelayCommand<object>(this.ResetWorkspace, this.CanResetWorkspace);
                }
                return this._resetValuesCommand;
            }
        }
        
        public ICommand CloseCommand
        {
            get
            {
                if (this._closeCommand == null)
                {
                    // Close ignores the command parameter.
                    this._closeCommand = new CustomCommand(param=>this.Close(), true);
                }
                return this._closeCommand;
            }
        }

        private void ResetWorkspace(object obj)
        {
            // The question is asked before the type test, so it appears even for a workspace that
            // matches no branch. Only a Yes answer reverts the editor's working copy to its stored
            // values, and the dialog stays open afterwards.
            MessageBoxResult result = MessageBox.Show(Resources.AreYouSureYouWantToResetTheSettings, "Confirmation", MessageBoxButton.YesNo);
            if (Workspace is LdapRoleGroupViewModel )
            {
                if (result == MessageBoxResult.Yes)
                {
                    (Workspace as LdapRoleGroupViewModel).ResetValues();
                }
            }
            else if (Workspace is LocalUserViewModel)
            {
                if (result == MessageBoxResult.Yes)
                {
                    (Workspace as LocalUserViewModel).ResetValues();
                }
            }
            else if (Workspace is SnmpUserViewModel)
            {
                if (result == MessageBoxResult.Yes)
                {
                    (Workspace as SnmpUserViewModel).ResetValues();
                }
            }
            else if ( Workspace is SnmpTrapViewModel)
            {
                if (result == MessageBoxResult.Yes)
                {
                    (Workspace as SnmpTrapViewModel).ResetValues();
                }
            }
                                    
        }

        private bool CanResetWorkspace(object obj)
        {
            return true;
        }

        private void SaveWorkspace(object obj)
        {
            // Each branch reads IsValid through the concrete type, which hides
            // WorkspaceViewModel.IsValid. Read through the base type, it would return the base's
            // plain flag instead of running validation. On success, Save copies the edits onto the
            // original object and the dialog closes. On failure, an error box captioned with
            // DisplayTitle appears and the dialog stays open.
            if (Workspace is SnmpUserViewModel)
            {
                if ((Workspace as SnmpUserViewModel).IsValid)
                {
                    (Workspace as SnmpUserViewModel).Save();
                    CloseButtonHandler();
                }
                else
                {
                    MessageBox.Show(Resources.InvalidValues, DisplayTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            // This test is a separate if rather than part of the else-if chain. An
            // SnmpUserViewModel workspace is therefore tested again here and matches none of the
            // remaining branches.
            if (Workspace is LdapRoleGroupViewModel)
            {
                if ((Workspace as LdapRoleGroupViewModel).IsValid)
                {
                    (Workspace as LdapRoleGroupViewModel).Save();
                    CloseButtonHandler();
                }
                else
                {
                    MessageBox.Show(Resources.InvalidValues, DisplayTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else if (Workspace is LocalUserViewModel)
            {
                if ((Workspace as LocalUserViewModel).IsValid)
                {
                    (Workspace as LocalUserViewModel).Save();
                    CloseButtonHandler();
                }
                else
                {
                    MessageBox.Show(Resources.InvalidValues, DisplayTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else if (Workspace is SnmpTrapViewModel)
            {
                if ((Workspace as SnmpTrapViewModel).IsValid)
                {
                    (Workspace as SnmpTrapViewModel).Save();
                    CloseButtonHandler();
                }
                else
                {
                    MessageBox.Show(Resources.InvalidValues, DisplayTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private bool CanSaveWorkspace(object obj)
        {
            return true;
        }
        
        private void Close()
        {
            // A Yes answer discards unsaved edits by resetting the working copy, then closes
            // through CloseButtonHandler. A No answer keeps the dialog open with the edits intact.
            // For a workspace of no listed type, even Yes leaves the dialog open.
            MessageBoxResult result = MessageBox.Show(Resources.AreYouSureWantToCancelChangesAndExit, "Confirmation", MessageBoxButton.YesNo);
            if (Workspace is LdapRoleGroupViewModel)
            {
                if (result == MessageBoxResult.Yes)
                {
                    (Workspace as LdapRoleGroupViewModel).ResetValues();
                    CloseButtonHandler();
                }
            }
            else if (Workspace is LocalUserViewModel)
            {
                if (result == MessageBoxResult.Yes)
                {
                    (Workspace as LocalUserViewModel).ResetValues();
                    CloseButtonHandler();
                }
            }
            else if (Workspace is SnmpUserViewModel)
            {
                if (result == MessageBoxResult.Yes)
                {
                    (Workspace as SnmpUserViewModel).ResetValues();
                    CloseButtonHandler();
                }
            }
            else if (Workspace is SnmpTrapViewModel)
            {
                if (result == MessageBoxResult.Yes)
                {
                    (Workspace as SnmpTrapViewModel).ResetValues();
                    CloseButtonHandler();
                }
            }
        }
    }
}
