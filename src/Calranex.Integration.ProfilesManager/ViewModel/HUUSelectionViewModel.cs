/*
 * Backs the wizard step where the user picks an HUU image. The image is either downloaded after
 * entering credentials in a download dialog, or taken as a local ISO from a share path.
 * DownloadHUU switches between those two modes: it keeps the share-path view model's IsSaveFile in
 * step and, each time it is read, rewrites the on-screen note. OpenDownloadCredentialsDialog fills
 * HUUImageList, HUUImage and PlatformSelected from the dialog's results. IsValidToMoveNext checks
 * the share path, then either validates the local ISO or requires a chosen image and platform,
 * setting ErrorMessage on the first failure. Moving back is never allowed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;
using Calranex.Integration.Common;
using Calranex.Integration.Types;
using Calranex.Integration.UI.Common;
using Calranex.Integration.UI.Common.Command;
using Calranex.Integration.UI.Common.ViewModel;
using Calranex.Integration.ProfilesManager.Properties;

namespace Calranex.Integration.ProfilesManager.ViewModel
{
    class HUUSelectionViewModel : WizardControlViewModelBase, IDataErrorInfo
    {
        private delegate void PopulateDownloadData(string mdfId);

        #region Properties

        /// <summary>
        /// Starts true, so download mode is the default until a binding or IsDownloadEnabled turns
        /// it off.
        /// </summary>
        private bool _downloadHUU = true;
        public DownloadViewModel DownloadVM { get; set; }
        public bool DownloadHUU
        {
            // Reading this property also rewrites HUUSelectionNote to match the current mode, so
            // the note is refreshed whenever a binding reads the value, not only when it changes.
            get 
            {
                if (!_downloadHUU)
                {
                    HUUSelectionNote = Calranex.Integration.ProfilesManager.Properties.Resources.ClickOnBrowseToSelectTheHUUImageFromTheLoc;
                }
                else
                {
                    HUUSelectionNote = Calranex.Integration.ProfilesManager.Properties.Resources.ClickOnBrowseToSpecifyTheNetworkShareWhere;
                }
                return _downloadHUU;
            }
            set
            {
                _downloadHUU = value;
                // The share-path view model may not exist yet; the SharePathVM getter copies this
                // flag when it first builds one, so skipping the update here loses nothing.
                if (_sharePathVM != null)
                {
                    _sharePathVM.IsSaveFile = value;
                }
                // SharePathVM is announced as changed too, so bindings on the share control pick
                // up the new IsSaveFile value.
                this.OnPropertyChanged("SharePathVM");
                this.OnPropertyChanged("DownloadHUU");
            }
        }

        private bool _isDownloadEnabled = true;

        public bool IsDownloadEnabled
        {
            get { return _isDownloadEnabled; }
            set
            {
                _isDownloadEnabled = value;
                // Disabling downloads forces local mode through the DownloadHUU setter, which also
                // updates the share control; re-enabling leaves DownloadHUU as it was.
                if(!_isDownloadEnabled)
                {
                    this.DownloadHUU = false;
                }
                this.OnPropertyChanged("IsDownloadEnabled");
            }
        }

        public ObservableCollection<CcoImageDetails> HUUImageList { get; set; }
        CcoImageDetails _huuImage;
        public CcoImageDetails HUUImage
        {
            get { return _huuImage; }
            set 
            {
                _huuImage = value; 
                OnPropertyChanged("HUUImage"); 
            }
        }

        bool _localHUU;
        public bool LocalHUU
        {
            get { return _localHUU; }
            set 
            { 
                _localHUU = value; 
                OnPropertyChanged("LocalHUU"); 
            }
        }

        List<DeviceComponent> _componentList;
        public List<DeviceComponent> ComponentList
        {
            get { return _componentList; }
            set { _componentList = value; }
        }

        /// <summary>
        /// Created lazily with the share control enabled and IsSaveFile copied from DownloadHUU;
        /// the setter applies the same two settings to a supplied instance.
        /// </summary>
        SharePathViewModel _sharePathVM;
        public SharePathViewModel SharePathVM
        {
            get 
            {
                if (_sharePathVM == null)
                {
                    _sharePathVM = new SharePathViewModel();
                    _sharePathVM.IsShareControlEnabled = true;
                    _sharePathVM.IsSaveFile = this.DownloadHUU;
                }
                return _sharePathVM; 
            }
            set
            {
                _sharePathVM = value; 
                _sharePathVM.IsShareControlEnabled = true;
                _sharePathVM.IsSaveFile = this.DownloadHUU;
                OnPropertyChanged("SharePathVM");
            }
        }

        private ICommand _downloadCredentialCommand;

        /// <summary>
        /// Stays null until the indexer runs and is the empty string afterwards; IsValidToMoveNext
        /// treats both as no error.
        /// </summary>
        private string validationResult;
        private string _HUUSelectionNote;

        public string HUUSelectionNote
        {
            get { return _HUUSelectionNote; }
            set { 
                _HUUSelectionNote = value; 
                this.OnPropertyChanged("HUUSelectionNote"); 
            }
        }

        Cursor _CursorState;

        #endregion

        #region Commands
        public ICommand DownloadCredentialCommand
        {
            get
            {
                if (_downloadCredentialCommand == null)
                {
                    _downloadCredentialCommand = new CustomCommand(() => OpenDownloadCredentialsDialog(), true);
                }
                return _downloadCredentialCommand;
            }
        }

        #endregion

        #region Local functions

        void OpenDownloadCredentialsDialog()
        {
            try
            {
                // The download view model is kept across openings, so whatever was entered in an
                // earlier opening is handed back to the new dialog.
                if (DownloadVM == null)
                {
                    DownloadVM = new DownloadViewModel()
                    {
                        ComponentName = "Calranex UCS Host Upgrade Utility",
                        PlatformListVisibility = Calranex.Integration.UI.Common.ViewModel.Visibility.Visible.ToString(),
                        HeaderText = Resources.SelectThePlatformEnterTheCredentialsForCis
                    };
                }
                DownloadDialog dialog = new DownloadDialog(DownloadVM);
                // Only a true result applies the downloads; a false or null result leaves the
                // current list, image and platform untouched.
                if (dialog.ShowDialog() == true)
                {
                    if (DownloadVM.DownloadList != null)
                    {
                        // The list is replaced, not merged, and its first entry becomes the
                        // selected image together with the platform chosen in the dialog.
                        HUUImageList = new ObservableCollection<CcoImageDetails>(DownloadVM.DownloadList);
                        HUUImage = HUUImageList[0];
                        PlatformSelected = DownloadVM.PlatformSelected;
                    }
                    // Raised even when DownloadList is null, because HUUImageList is an
                    // auto-property that sends no notification of its own.
                    this.OnPropertyChanged("HUUImageList");
                }
            }
            catch (Exception ex)
            {
                Calranex.Integration.Common.GARVILIAApplicationLogger.Instance.LogError("Failed to open download credentials dialog",ex);
            }
        } 


        #endregion

        #region Constructor

        public HUUSelectionViewModel()
        { }

        #endregion

        #region IDataErrorInfo Members

        public string Error
        {
            get { return validationResult; }
        }

        /// <summary>
        /// Every column reports no error, and each call resets validationResult, so Error returns
        /// the empty string once a binding has queried any column.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                validationResult = string.Empty;
                return validationResult;
            }
        }

        #endregion 

        public override String DisplayName
        {
            get
            {
                return "Select Host Update Utility";
            }
        }

        public override Boolean IsValidToMoveBack()
        {
            return false;
        }

        public override Boolean IsValidToMoveNext()
        {
            // Checks run in a fixed order and the first failure sets ErrorMessage and returns
            // false: this view model's Error, then the share path's error, then the mode-specific
            // checks.
            if(string.IsNullOrEmpty(this.Error))
            {
                if(string.IsNullOrEmpty(this.SharePathVM.ErrorMessage))
                {
                    if (LocalHUU)
                    {
                        string platformSelected = string.Empty;
                        List<DeviceComponent> componentList = new List<DeviceComponent>();
                        // In local mode the ISO named by the share path is validated; on success
                        // the platform and component list it yields become PlatformSelected and
                        // ComponentList.
                        if (Utilities.ValidateHUUISO(this.SharePathVM.SharePathInformation, out platformSelected, out componentList))
                        {
                            PlatformSelected = platformSelected;
                            ComponentList = componentList;
                            return true;
                        }
                        ErrorMessage = Resources.FirmwareUpdateRequiresHostUpdateUtilityHUU;
                    }
                    else if(this.HUUImage == null)
                    {
                        ErrorMessage = "Select a HUU image version to download by providing the calranex.com credentials";
                    }
                    else if (string.IsNullOrEmpty(PlatformSelected))
                    {
                        ErrorMessage = Resources.SelectAServerForWhichHUUImageNeedsToBeDown;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    this.ErrorMessage = SharePathVM.ErrorMessage;
                }
            }
            else
            {
                this.ErrorMessage = this.Error;
            }
            return false;
        }
        public string PlatformSelected
        {
            get;
            set;
        }
    }
}
