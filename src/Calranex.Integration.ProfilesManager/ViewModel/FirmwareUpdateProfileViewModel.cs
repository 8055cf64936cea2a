/*
 * Drives a two-step wizard that builds a firmware update profile. Page 0 holds an
 * HUUSelectionViewModel and page 1 a ProgressAndSaveViewModel, and every handler reaches them by
 * those fixed indices. Pressing Next either fills page 1's component list straight from the
 * locally chosen HUU, or starts a BackgroundWorker. That worker checks access to the network
 * share, downloads the image there, reads its device components and reports progress to page 1,
 * and its completion handler decides whether Finish is enabled. Finish packs the choices into a
 * new FirmwareUpdateProfile, sets IsOKToSave and closes the window, while FormClosing asks the
 * user to confirm any other close.
 */
namespace Calranex.Integration.ProfilesManager.ViewModel
{
    using System;
    using System.Collections.Generic; 
    using System.Collections.ObjectModel;
    using Calranex.Integration.Common;
    using Calranex.Integration.Types;
    using Calranex.Integration.UI.Common;
    using Calranex.Integration.UI.Common.ViewModel;
    using System.Linq;
    using System.ComponentModel;


    /// <summary>
    /// Wizard view model for firmware update profile 
    /// </summary>
    public class FirmwareUpdateProfileViewModel : WizardContainerViewModel
    {
        /// <summary>
        /// Stores the profile save button clicked when closing the profile editor window
        /// </summary>
        public bool IsOKToSave = false;
        /// <summary>
        /// To store the selected profile item
        /// </summary>
        public FirmwareUpdateProfile ProfileInformation { get; set; }
        /// <summary>
        /// To get the background worker instance
        /// </summary>
        BackgroundWorker fwProfileWorker;


        /// <summary>
        /// Flag to no check anything when closing the window
        /// </summary>
        private bool NoPopup = false;

        /// <summary>
        /// Intialise the component pages and set the content for next and finish button
        /// </summary>
        /// <param name="fwProfile"></param>
        public FirmwareUpdateProfileViewModel(FirmwareUpdateProfile fwProfile)
        {
            this.ProfileInformation = fwProfile;
            // Must come after ProfileInformation is assigned, since AddPagesToWizard reads it to
            // prefill the selection page. The order of the pages it returns fixes the indices used
            // throughout the class: 0 for selection, 1 for progress and save.
            Pages = AddPagesToWizard();
            FinishButtonContent = "Save Profile";
            FinishButtonToolTip = "Click to save the firmware update profile in to database";

            // Progress reporting must be on for the ReportProgress calls in DoWork and the
            // download callback, which throw without it; cancellation support is what allows
            // FormClosing to call CancelAsync.
            fwProfileWorker = new BackgroundWorker() { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            fwProfileWorker.DoWork += new DoWorkEventHandler(fwProfileWorker_DoWork);
            fwProfileWorker.ProgressChanged += new ProgressChangedEventHandler(fwProfileWorker_ProgressChanged);
            fwProfileWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(fwProfileWorker_RunWorkerCompleted);
        }

        /// <summary>
        /// fwProfileWorker method to notifiy the user about the completion of the process
        /// and update the UI with details
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void fwProfileWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            //When HUU download is failed display the error message and disable the save button
            if (e.Result != null)
            {
                // DoWork leaves Result null only on success and otherwise stores a user-facing
                // message, so any non-null value is handled as a failure. Back is re-enabled
                // because MoveToNextPage disabled it before starting the worker, so the user can
                // return and pick another image.
                this.EnableBackButton = true;
                var progressViewModel = Pages[1].ViewModel as ProgressAndSaveViewModel;
                //Disable the profile name since the HUU image is not exist in the given path
                progressViewModel.EnableProfileName = false;
                this.EnableFinishButton = false;
                progressViewModel.ProgressStatusMessage = e.Result.ToString();
                // The bar is filled to 100 and labelled Failed instead of staying at the last
                // reported percentage, before UpdateSource is called on the page.
                progressViewModel.ProgressPercentage = "Failed";
                progressViewModel.ProgressBarCurrentValue = 100;
                progressViewModel.UpdateSource();
            }
            else
            {
                // Success path: the progress values stay as last reported, which DoWork sends as
                // 100 once the component list is read, and Finish becomes available together with
                // the profile name field.
                this.EnableBackButton = true;
                var progressViewModel = Pages[1].ViewModel as ProgressAndSaveViewModel;
                //Download is completed successfully so enable profile name
                progressViewModel.EnableProfileName = true;
                this.EnableFinishButton = true;
            }

        }

        /// <summary>
        /// fwProfileWorker method to update the progress and status to the user
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void fwProfileWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Runs once per ReportProgress call. Every caller in this class passes a string as
            // UserState, which this handler needs for ToString. For example a report of 42 sets
            // the bar to 42, shows "42% complete.." and logs the accompanying message.
            var progressViewModel = Pages[1].ViewModel as ProgressAndSaveViewModel;
            progressViewModel.ProgressBarCurrentValue = e.ProgressPercentage;
            progressViewModel.ProgressPercentage = string.Format("{0}% complete..", e.ProgressPercentage);
            progressViewModel.ProgressStatusMessage = e.UserState.ToString();
            GARVILIAApplicationLogger.Instance.LogInfo(e.UserState.ToString());
            progressViewModel.UpdateSource();
        }

        /// <summary>
        /// fwProfileWorker method to download HUU image or redirect to copy from existing path
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void fwProfileWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // The first report at 1 percent gives the page a status message before any network
                // work starts; the image details then come from the selection page at index 0.
                fwProfileWorker.ReportProgress(1, "Getting HUU details for downloading the image from calranex.com ");
                HUUSelectionViewModel huuVM = Pages[0].ViewModel as HUUSelectionViewModel;
                CcoImageDetails huuImage = huuVM.HUUImage;
                // A null image means the selection page has no HUU details, and the worker stops
                // with an error message without touching the share.
                if (huuImage != null)
                {
                    GARVILIAApplicationLogger.Instance.LogInfo("Image Name", huuImage.ImageName);
                    GARVILIAApplicationLogger.Instance.LogInfo("Version", huuImage.Version);
                    GARVILIAApplicationLogger.Instance.LogInfo("Url", huuImage.Url);
                    GARVILIAApplicationLogger.Instance.LogInfo("IpUrl", huuImage.IpUrl);
                    GARVILIAApplicationLogger.Instance.LogInfo("ChecksumMd5", huuImage.ChecksumMd5);
                    GARVILIAApplicationLogger.Instance.LogInfo("FileDescription", huuImage.FileDescription);
                    GARVILIAApplicationLogger.Instance.LogInfo("Size", huuImage.Size.ToString());

                    ProgressAndSaveViewModel progressViewModel;
                    var shareInfo = huuVM.SharePathVM.SharePathInformation;
                    // Access to the share is checked with the credentials entered on the selection
                    // page before downloading; only a LastError of zero counts as success, and any
                    // other value ends the work with the validator's message.
                    UncAccessValidation uncAccessValidation = new UncAccessValidation(shareInfo.ShareName, shareInfo.User, shareInfo.Domain, shareInfo.Password);
                    if (uncAccessValidation.LastError == 0)
                    {
                        // Utilities_DownloadProgress is passed as the callback, so download
                        // progress reaches the page through ReportProgress; the component list is
                        // then read from the same share path.
                        Utilities.Download(huuImage, shareInfo.SharePath, new Utilities.DownloadProgressDelegate(Utilities_DownloadProgress));
                        progressViewModel = Pages[1].ViewModel as ProgressAndSaveViewModel;
                        List<DeviceComponent> deviceComponentList = Utilities.GetDeviceComponentListFromHUU(shareInfo.SharePath);
                        // A null component list is the only sign here that the downloaded image
                        // could not be read; in that case Result is set and 100 percent is never
                        // reported.
                        if (deviceComponentList != null)
                        {
                            progressViewModel.ComponentList = GetComponentList(deviceComponentList);
                            // 100 percent is reported only here, after the components are known,
                            // which is why the download callback caps its own value at 99.
                            fwProfileWorker.ReportProgress(100, ("Completed download of HUU image: " + huuImage.ImageName));
                        }
                        else
                        {
                            e.Result = "HUU image downloaded is corrupted or invalid";
                            GARVILIAApplicationLogger.Instance.LogError(e.Result.ToString());
                            return;
                        }
                    }
                    else
                    {
                        // Nothing follows in the method, so this branch needs no return; the user
                        // message carries the validator's error text and the log line adds the
                        // numeric code.
                        e.Result = "Unable to connect to the network share: " + uncAccessValidation.LastErrorMessage;
                        GARVILIAApplicationLogger.Instance.LogError("Unable to connect to the share Error code: " + uncAccessValidation.LastError + "Error Message: ", uncAccessValidation.LastErrorMessage);
                    }
                }
                else
                {
                    e.Result = "Failed to get the HUU details from calranex.com";
                    GARVILIAApplicationLogger.Instance.LogError("Unable to get the latest HUU image details from the master list");
                    return;
                }
            }
            catch (Exception ex)
            {
                // Any exception from the steps above becomes one generic message for the user, and
                // the exception itself only goes to the log. Catching here means
                // RunWorkerCompleted always finds either null or a message in Result, never an
                // Error.
                e.Result = "Failed to download the HUU image from calranex.com";
                GARVILIAApplicationLogger.Instance.LogError("Exception in method:" + ex.Message, ex);
            }
        }

        /// <summary>
        /// delagate method to update the progress while downloading
        /// </summary>
        /// <param name="percProgress"></param>
        /// <param name="imageName"></param>
        private void Utilities_DownloadProgress(int percProgress, string imageName)
        {
            // Caps the download's own progress at 99 so the bar reaches 100 only after DoWork has
            // also read the component list; a callback of 100 is shown as "99% complete..".
            if (percProgress == 100)
                percProgress = 99;
            fwProfileWorker.ReportProgress(percProgress, "Downloading Host Upgrade Utility image: " + imageName);
        }

        /// <summary>
        /// used to add complete steps in a wizard
        /// </summary>
        /// <returns></returns>
        ReadOnlyCollection<CompleteStep> AddPagesToWizard()
        {
            // Builds the two wizard steps in a fixed order, and the list position becomes the page
            // index used elsewhere. When an existing profile is being edited, the selection page
            // starts in local-HUU mode with downloading turned off and with the share path, user
            // name and password taken from that profile, so pressing Next does not start the
            // worker.
            List<CompleteStep> completeStepsList = new List<CompleteStep>();
            HUUSelectionViewModel huuSelectVM = new HUUSelectionViewModel();
            if (ProfileInformation != null)
            {
                huuSelectVM.IsDownloadEnabled = false;
                huuSelectVM.LocalHUU = true;
                huuSelectVM.SharePathVM = new SharePathViewModel()
                {
                    NetworkFileName = ProfileInformation.SharePath,
                    UserName = ProfileInformation.UserName,
                    UncPassword = ProfileInformation.Password
                };
            }
            completeStepsList.Add(new CompleteStep() { ViewModel = huuSelectVM, ViewType = typeof(View.HUUSelectionView) });
            completeStepsList.Add(new CompleteStep() { ViewModel = new ProgressAndSaveViewModel(), ViewType = typeof(View.ProgressAndSaveView) });
            return new ReadOnlyCollection<CompleteStep>(completeStepsList);
        }

        /// <summary>
        /// Enable background worker to process the success of failed messages to the user 
        /// when clicking 'Next' button on HUU selection
        /// </summary>
        protected override void MoveToNextPage()
        {
            // Pages advance only when the current page validates; otherwise its error message is
            // shown and IsOKToSave is cleared. base.MoveToNextPage runs first, and page 1 is
            // filled after it.
            if (this.CanMoveToNextPage)
            {
            base.MoveToNextPage();
            HUUSelectionViewModel huuVM = Pages[0].ViewModel as HUUSelectionViewModel;
            ProgressAndSaveViewModel progressViewModel = Pages[1].ViewModel as ProgressAndSaveViewModel;

            if (huuVM.LocalHUU)
            {
                // Local-HUU mode needs no download, so the progress bar is hidden and page 1 is
                // filled at once from the components the selection page already holds.
                progressViewModel.ProgressControlVisibility = Visibility.Hidden.ToString();
                if (ProfileInformation != null)
                {
                    if (!string.IsNullOrEmpty(ProfileInformation.ProfileName))
                    {
                        progressViewModel.ProfileName = ProfileInformation.ProfileName;
                    }
                    // The saved component choice is restored only if the share path is unchanged,
                    // compared ignoring case, and the profile has a non-empty UpdateComponent. For
                    // example a stored \\srv\huu against an entered \\SRV\HUU counts as unchanged;
                    // a different path or an empty saved value falls back to every component
                    // checked and UpdateList "All".
                    if (String.Compare(huuVM.SharePathVM.NetworkFileName, ProfileInformation.SharePath, true) == 0 && !string.IsNullOrEmpty(ProfileInformation.UpdateComponent))
                    {
                        progressViewModel.ComponentList = GetComponentList(huuVM.ComponentList, ProfileInformation.UpdateComponent);
                        progressViewModel.UpdateList = ProfileInformation.UpdateComponent;
                    }
                    else
                    {
                        progressViewModel.UpdateList = "All";
                        progressViewModel.ComponentList = GetComponentList(huuVM.ComponentList);
                    }
                }
                else
                {
                    progressViewModel.UpdateList = "All";
                    progressViewModel.ComponentList = GetComponentList(huuVM.ComponentList);
                }
                progressViewModel.EnableProfileName = true;
                this.EnableFinishButton = true;
            }
            else
            {
                // Download mode: Back stays disabled and the profile name locked until
                // RunWorkerCompleted re-enables them, so page 0, where Next would call
                // RunWorkerAsync again, can't be reached while the worker is busy; RunWorkerAsync
                // throws if called while busy.
                this.EnableBackButton = false;
                progressViewModel.ProgressControlVisibility = Visibility.Visible.ToString();
                progressViewModel.EnableProfileName = false;
                fwProfileWorker.RunWorkerAsync();
            }
        }
            else
        {
            //Page validation failed and hence display error message to the user
            IsOKToSave = false;
            // Uses the current page's own ErrorMessage, the same dialog FinishAction shows.
            System.Windows.Forms.MessageBox.Show(CurrentPage.ViewModel.ErrorMessage, Properties.Resources.CreateFirmwareUpdateProfile, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
        }
        }

        /// <summary>
        /// Method to get the components list by comparing them with the current update component.
        /// If update list has 'Bios' and 'Calranex IMC' we must display them only checked 
        /// </summary>
        /// <param name="list"></param>
        /// <param name="updateComponentList"></param>
        /// <returns></returns>
        private List<CheckedListItem<DeviceComponent>> GetComponentList(List<DeviceComponent> list, string updateComponentList)
        {
            // A saved value of "All", in any letter case, means every component checked. Otherwise
            // the string is split on commas and a component is checked only when its Name equals
            // one of the pieces exactly: with "A,B" a component named B is checked but one named b
            // is not, and "A, B" would not match B because the pieces are not trimmed.
            if (string.Compare("All", updateComponentList, true) == 0)
            {
                return GetComponentList(list);
            }
            else
            {
                List<CheckedListItem<DeviceComponent>> retList = new List<CheckedListItem<DeviceComponent>>();
                string[] components = updateComponentList.Split(new char[] { ',' });
                list.ForEach(x => retList.Add(new CheckedListItem<DeviceComponent>(x, components.Contains(x.Name))));
                return retList;
            }
        }

        /// <summary>
        /// To get the component list all are selected checked items
        /// </summary>
        /// <param name="componentList"></param>
        /// <returns></returns>
        private List<CheckedListItem<DeviceComponent>> GetComponentList(List<DeviceComponent> componentList)
        {
            // Wraps every component as checked; the list must not be null, since ForEach is called
            // on it directly.
            List<CheckedListItem<DeviceComponent>> retList = new List<CheckedListItem<DeviceComponent>>();
            componentList.ForEach(x => retList.Add(new CheckedListItem<DeviceComponent>(x, true)));
            return retList;
        }
        /// <summary>
        /// Going back always disables Finish; it is enabled again only by MoveToNextPage in local
        /// mode or by a successful worker completion.
        /// </summary>
        protected override void MoveToPreviousPage()
        {
            base.MoveToPreviousPage();
            this.EnableFinishButton = false;
        }

        /// <summary>
        /// Store the selected values in this profile information 
        /// for returning back to the main window grid control.
        /// </summary>
        protected override void FinishAction()
        {
            // Finish is blocked with the page's error message when the current page does not
            // validate.
            if (!this.CanMoveToNextPage)
            {
                IsOKToSave = false;
                System.Windows.Forms.MessageBox.Show(CurrentPage.ViewModel.ErrorMessage, Properties.Resources.CreateFirmwareUpdateProfile, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                return;
            }
            else
            {
                // IsOKToSave is set before the profile is built and cleared again in the catch, so
                // it stays true only when building the profile and invoking the close both
                // succeed.
                IsOKToSave = true;
                try
                {
                    HUUSelectionViewModel huuVM = Pages[0].ViewModel as HUUSelectionViewModel;
                    ProgressAndSaveViewModel progressViewModel = Pages[1].ViewModel as ProgressAndSaveViewModel;
                    // The platform name is lowercased and folded into model families: exactly c22
                    // or c24 becomes c2x, any name containing e1 or en1 becomes e100, and all
                    // others are stored lowercased. For example E160 becomes e160, contains e1 and
                    // is saved as e100. A null PlatformSelected throws here and lands in the
                    // catch.
                    string serverModel = huuVM.PlatformSelected.ToLower();
                    if (string.Compare(serverModel, "c22", true) == 0 || string.Compare(serverModel, "c24", true) == 0)
                    {
                        serverModel = "c2x";
                    }
                    else if (serverModel.Contains("e1") || serverModel.Contains("en1"))
                    {
                        serverModel = "e100";
                    }

                    // A new object is built rather than updating the one given to the constructor.
                    // The password comes from the share view model's UncPassword, while path and
                    // user come from SharePathInformation.
                    ProfileInformation = new FirmwareUpdateProfile()
                   {
                       HuuVersion = progressViewModel.HuuVersion,
                       ProfileName = progressViewModel.ProfileName,
                       ServerModel = serverModel,
                       SharePath = huuVM.SharePathVM.SharePathInformation.SharePath,
                       UserName = huuVM.SharePathVM.SharePathInformation.UserName,
                       Password = huuVM.SharePathVM.UncPassword,
                       UpdateComponent = progressViewModel.UpdateList
                   };
                   
                    // NoPopup must be set before the close is invoked so that FormClosing, when
                    // raised by this close, skips the confirmation.
                    NoPopup = true;
                    CloseButtonHandler.Invoke();
                }
                catch (Exception)
                {
                    IsOKToSave = false;
                    System.Windows.Forms.MessageBox.Show(CurrentPage.ViewModel.ErrorMessage, Properties.Resources.CreateFirmwareUpdateProfile, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                }
            }
        }

        /// <summary>
        /// Method to cancel background worker thread when closing wizard UI
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void FormClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closes that do not come from Finish ask for confirmation: No cancels the close,
            // while Yes requests cancellation of the worker and marks the profile as not to be
            // saved.
            if (!NoPopup)
            {
                if (System.Windows.Forms.MessageBox.Show(Properties.Resources.AreYouSureWantToCancelChangesAndExit, Properties.Resources.CreateFirmwareUpdateProfile, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No)
                {
                    e.Cancel = true;
                }
                else
                {
                    fwProfileWorker.CancelAsync();
                    IsOKToSave = false;
                }
            }
        }
    }
}
