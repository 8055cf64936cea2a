/*
 * Runs a firmware update on a rack server's management controller through its XML API, driving the
 * Host Upgrade Utility (HUU). RunConfigurationTask logs in, disables secure boot on some M1
 * servers, checks that the controller offers HUU and turns the profile's UNC share path into an IP
 * and a forward-slash path. It then builds a HuuFirmwareUpdater with CreateHuuUpdater and hands it
 * to UpdateFirmware, which posts it and polls GetFWUpdateStatus every 30 seconds. When the session
 * drops while the controller restarts, polling logs back in through WaitTillGARVILIAReboot. The
 * sessionHandle field is shared by every step and replaced on relogin. The finally block restores
 * secure boot and logs out, and the base Status and StatusMessage carry the outcome.
 */
namespace Calranex.Integration.Tasks
{
    using Calranex.Imc;
    using Calranex.Integration.Common;
    using Calranex.Integration.Tasks.Properties;
    using Calranex.Integration.Types;
    using Calranex.Integration.XMLAPIUtils;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    /// <summary>
    /// Firmware Update task uses Host Upgrade Utility
    /// </summary>
    public class FirmwareUpdateTask : CalranexUCSTask
    {
        /// <summary>
        /// Firmware Profile used to update the task
        /// </summary>
        public FirmwareUpdateProfile FirmwareProfile { get; set; }
        /// <summary>
        /// DN of the firmware updater object, used both as the target of the update request and as
        /// the Dn set on each updater CreateHuuUpdater builds.
        /// </summary>
        private const string FWUPDATEDN = "sys/huu/firmwareUpdater";
        /// <summary>
        /// Threshold for the M1 two-stage update path: sessions whose controller version is at or
        /// below this one take that path.
        /// </summary>
        private UcsVersion IMCVERSION151L = new UcsVersion("1.5.1(l)");
        private const string HUUDESCRIPTION = "Host Upgrade Utility (HUU)";
        /// <summary>
        /// Replaced by Login at the start of a run and again by WaitTillGARVILIAReboot. Every XML
        /// API call reads this field, so after a relogin all later calls, including the
        /// finally-block cleanup, use the new session.
        /// </summary>
        private ImcHandle sessionHandle = new ImcHandle();
        /// <summary>
        /// 240 polls with a 30 000 ms sleep before each one is 7 200 000 ms, which is two hours of
        /// sleeping. Time spent in the calls themselves and in reboot waits comes on top of that.
        /// </summary>
        private const int MAXRETRY_FIRMWAREUPDATESTATUS = 240;      //2 hour timeout
        // sleep time in milliseconds
        private const int SLEEPTIME = 30000;
        /// <summary>
        /// Default constructor
        /// </summary>
        public FirmwareUpdateTask()
        {
            this.TaskType = Calranex.Integration.Tasks.Properties.Resources.FirmwareUpdate;
            base.StatusMessage = Resources.StartingTheFirmwareUpdateTaskForTheServer;
        }

        /// <summary>
        /// Implementation of firmware update task
        /// </summary>
        /// <param name="data">Data required to run the task</param>
        public override void RunConfigurationTask(object data)
        {
            // Set before login so the task shows as active. The failure branches below replace it
            // through SetFailedStatus, and the success paths set TaskStatus.Success.
            this.Status = TaskStatus.Running;
            GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "Starting the Firmware update task for the server", new object[0]);
            base.StatusMessage = Resources.StartingTheFirmwareUpdateTaskForTheServer;
            // Records whether this run disabled secure boot, so the finally block re-enables it
            // only in that case. This holds even after an exception or an early return.
            bool secureBootChanged = false;
            try
            {
                base.StatusMessage = Resources.LoggingInToGARVILIANow;
                // Login may return null; the final else branch reports that as a login failure.
                this.sessionHandle = XMLAPIUtils.Login(base.CIMCIP, base.GARVILIACredential);
                if (this.sessionHandle != null)
                {
                    // Secure boot is examined only on M1 rack-series servers whose controller
                    // version is at least Version201a. Other servers go straight to the HUU check.
                    if ((this.sessionHandle.Version >= _VersionMeta.Version201a) && (this.sessionHandle.GetRackSeries() == RackSeries.M1))
                    {
                        // Get boot security settings and change it to disable if its enabled
                        ConfigResolveClass resp = MethodFactory.ConfigResolveClass(this.sessionHandle, "lsbootBootSecurity", "false", x => GARVILIAApplicationLogger.Instance.LogDebug(HostName, "Retrieving existing Boot Security settings : ", x));
                        // If the boot security query fails, secure boot is left as it is and the
                        // update continues.
                        if (resp.ErrorCode == 0)
                        {
                            // Change boot security to disabled
                            LsbootBootSecurity bootsec = resp.OutConfigs.GetChild<LsbootBootSecurity>().FirstOrDefault();
                            // Only the exact value "enabled" triggers the change. The flag is set
                            // even if ChangeSecureBoot only logged an error, so the finally block
                            // still tries to re-enable secure boot.
                            if (bootsec.SecureBoot.Equals("enabled"))
                            {
                                this.ChangeSecureBoot("disable");
                                secureBootChanged = true;
                            }
                        }
                    }
                    
                    base.StatusMessage = Resources.CheckingForFirmwareUpdateSupportInGARVILIA;
                    // The huuController object decides whether this controller supports HUU. A
                    // failed query is logged with its code and description and reported as not
                    // supported.
                    ConfigResolveClass confResolveClassHuuCtlr = MethodFactory.ConfigResolveClass(this.sessionHandle, "huuController", "false", null);
                    if (confResolveClassHuuCtlr.ErrorCode == 0)
                    {
                        HuuController huuController = confResolveClassHuuCtlr.OutConfigs.GetChild<HuuController>().First();
                        // Case-insensitive match; any other description is treated as not
                        // supported.
                        if (string.Compare(HUUDESCRIPTION, huuController.Description, true) == 0)
                        {
                            base.StatusMessage = Resources.PreaparingFirmwareUpdateSettings;
                            string shareIp = string.Empty;
                            string remoteShare = string.Empty;

                            // Only paths beginning with two backslashes are parsed. Any other path
                            // leaves shareIp empty, and the task fails with the profile-details
                            // message.
                            if (!string.IsNullOrEmpty(FirmwareProfile.SharePath) && FirmwareProfile.SharePath.StartsWith(@"\\"))
                            {
                                string[] splitSet = FirmwareProfile.SharePath.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                                if ((splitSet != null) && (splitSet.Length > 2))
                                {
                                    shareIp = splitSet[0];
                                }
                                if (!string.IsNullOrEmpty(shareIp))
                                {
                                    remoteShare = FirmwareProfile.SharePath.Replace(@"\\" + shareIp, "");
                                    remoteShare = remoteShare.Replace('\\', '/');
                                }
                            }

                            if (!string.IsNullOrEmpty(shareIp) && !string.IsNullOrEmpty(remoteShare))
                            {
                                HuuFirmwareUpdater huu = new HuuFirmwareUpdater();
                                ConfigConfig cfgcfg = new ConfigConfig();
                                // Set by UpdateFirmware: true only when polling saw the update
                                // finish successfully, false when polling ran out of attempts.
                                bool udpateCompleted = false;

                                GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "HUU details: ");
                                GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "HUU Location: ", this.FirmwareProfile.SharePath);
                                GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "Server Model: ", this.FirmwareProfile.ServerModel);
                                GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "Update component list: ", this.FirmwareProfile.UpdateComponent);
                                GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "HUU Version: ", this.FirmwareProfile.HuuVersion);

                                // if the user choose to update the GARVILIA to 2.0.1a
                                if (!string.IsNullOrEmpty(FirmwareProfile.HuuVersion))
                                {
                                    // The profile's HUU version decides whether the special M1
                                    // path is even considered; it applies only when the target
                                    // version is at least Version201a.
                                    UcsVersion huuVersion = new UcsVersion(this.FirmwareProfile.HuuVersion);
                                    
                                    if (huuVersion >= _VersionMeta.Version201a)
                                    {
                                        GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "User is trying to update the F/W to 2.0.1a or higher");

                                        // There is a known issue that C200 M1 server GARVILIA version 1.5.1l or 1.5.3
                                        if ((this.sessionHandle.Version <= IMCVERSION151L || this.sessionHandle.Version == _VersionMeta.Version153) && this.sessionHandle.GetRackSeries() == RackSeries.M1)
                                        {
                                            // Reached only for M1 servers whose running controller
                                            // version is at or below IMCVERSION151L or equals
                                            // Version153. These servers get a first stage limited
                                            // to two components, followed by a full update.
                                            GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "User is trying to update the F/W from " + this.sessionHandle.Version);
                                            
                                            // Add special case for C2xx M1 GARVILIA 1.5.1l to do the GARVILIA update first and then do the BIOS update and followed by complete list update
                                            // In this case any failure reporting will be on GARVILIA / BIOS update
                                            GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "Updating the BIOS and GARVILIA first and then trigger the All components update later");
                                            // Update HUU with the given firmware profile
                                            huu = this.CreateHuuUpdater(shareIp, remoteShare);

                                            // Trigger the update with GARVILIA & BIOS components
                                            huu.UpdateComponent = "GARVILIA,BIOS";
                                            // The first stage overwrites the component list copied
                                            // from the profile with "GARVILIA,BIOS".
                                            cfgcfg = new ConfigConfig();
                                            cfgcfg.AddChild(huu);

                                            // If this stage fails, UpdateFirmware has already set
                                            // the failed status and control falls through to the
                                            // return below.
                                            if (this.UpdateFirmware(cfgcfg, shareIp, remoteShare, out udpateCompleted))
                                            {
                                                // If GARVILIA & BIOS updated successful, try to trigger the complete HUU update
                                                if (udpateCompleted)
                                                {
                                                    GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "Updating All the components now..");
                                                    // Waits one polling interval (30 s) between the
                                                    // first stage finishing and triggering the full
                                                    // update.
                                                    Thread.Sleep(SLEEPTIME);

                                                    //Update HUU with the given firmware profile
                                                    huu = this.CreateHuuUpdater(shareIp, remoteShare);

                                                    // Trigger the update with all components
                                                    cfgcfg = new ConfigConfig();
                                                    // The second stage keeps the profile's own component
                                                    // list from CreateHuuUpdater.
                                                    cfgcfg.AddChild(huu);

                                                    if (!this.UpdateFirmware(cfgcfg, shareIp, remoteShare, out udpateCompleted))
                                                    {
                                                        // UpdateFirmware has already recorded the failure.
                                                        return;
                                                    }

                                                    this.UpdateStatus(udpateCompleted);
                                                    return;
                                                }

                                                // Dump the FW update status and then return
                                                this.LogFinalUpdateStatus();
                                            }
                                            // When the first stage was triggered but polling ran
                                            // out before completion, the final status has just
                                            // been read once. Returning here in all cases keeps
                                            // the general single-stage update below from running
                                            // for these servers.
                                            return;
                                        }
                                    }
                                }
                                
                                // Update HUU with the given firmware profile
                                huu = this.CreateHuuUpdater(shareIp, remoteShare);

                                // General path: one request carrying the profile's component list.
                                cfgcfg = new ConfigConfig();
                                cfgcfg.AddChild(huu);

                                // On false, the failure is already recorded. On true with the
                                // update not completed (poll limit reached), UpdateStatus makes
                                // one last status check.
                                if (this.UpdateFirmware(cfgcfg, shareIp, remoteShare, out udpateCompleted))
                                {
                                    this.UpdateStatus(udpateCompleted);
                                }
                                return;
                            }
                            else
                            {
                                // Reached when the share path was missing or could not be split
                                // into an IP and a remote path.
                                this.SetFailedStatus(Resources.HostUpgradeUtilityHUUDetailsInTheProfileIs);
                                return;
                            }
                        }
                        else
                        {
                            this.SetFailedStatus(Resources.GARVILIANotSupported);
                            return;
                        }
                    }
                    else
                    {
                        GARVILIAApplicationLogger.Instance.LogError(this.HostName, "Error while getting HUU controller details.");
                        GARVILIAApplicationLogger.Instance.LogError(this.HostName, "Error code: " + confResolveClassHuuCtlr.ErrorCode);
                        GARVILIAApplicationLogger.Instance.LogError(this.HostName, "Error Message: " + confResolveClassHuuCtlr.ErrorDescr);
                        this.SetFailedStatus(Resources.GARVILIANotSupported);
                        return;
                    }

                }
                else
                {
                    this.SetFailedStatus(Resources.FailedToLoginToGARVILIA);
                    return;
                }

            }
            catch (Exception ex)
            {
                // Any exception from login, queries or polling ends the run as failed, and the
                // finally block still runs.
                GARVILIAApplicationLogger.Instance.LogError(this.HostName, "Exception in method" + ex.Message, ex);
                this.SetFailedStatus(Resources.FirmwareUpdateFailedReferLogForMoreDetails);
            }
            finally
            {
                // Secure boot is restored before logout because ChangeSecureBoot needs a live
                // session. After a relogin it uses the replacement session.
                if (secureBootChanged)
                {
                    this.ChangeSecureBoot("enable");
                }
                // Logout is skipped when the session is no longer valid, for example after the
                // controller restarted and no relogin succeeded.
                if (this.sessionHandle != null && this.sessionHandle.IsSessionValid())
                {
                    this.sessionHandle.Logout(null);
                }
            }
        }

        /// <summary>
        /// changes the secure boot setting
        /// </summary>
        /// <param name="secureboot">"enable" or "disable"</param>
        private void ChangeSecureBoot(string secureboot)
        {
            // Sends only the boot security object (rn "boot-security") to a fixed DN under rack
            // unit 1, with the requested value "enable" or "disable".
            ConfigConfig inCfg = new ConfigConfig();
            LsbootBootSecurity bootsec = new LsbootBootSecurity();
            bootsec.SecureBoot = secureboot;
            bootsec.Rn = "boot-security";
            inCfg.AddChild(bootsec);

            ConfigConfMo resp = MethodFactory.ConfigConfMo(this.sessionHandle, "sys/rack-unit-1/boot-policy/boot-security", inCfg, "false", x => GARVILIAApplicationLogger.Instance.LogDebug(HostName, "changing the secure boot settings : ", x));

            // A failure is only logged. The caller is not told, so the caller's flag and the
            // finally-block restore proceed regardless.
            if (resp.ErrorCode == 0)
            {
                GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, String.Format("Secure Boot is {0}",secureboot));
            }
            else
            {
                GARVILIAApplicationLogger.Instance.LogError(this.HostName, String.Format("Error while changing secure boot to {0}. Detail : ", secureboot) + resp.ErrorDescr);
            }
        }

        /// <summary>
        /// Create a HUU updated based on the firmware profile
        /// </summary>
        /// <param name="shareIp">Share name</param>
        /// <param name="remoteShare">Remote path</param>
        /// <returns>HuuFirmwareUpdater</returns>
        private HuuFirmwareUpdater CreateHuuUpdater(string shareIp, string remoteShare)
        {
            HuuFirmwareUpdater huu;
            // Builds a fresh updater on each call: a CIFS share mapping with the profile's
            // credentials and component list, Dn FWUPDATEDN and AdminState "trigger". Verification
            // and stop-on-error are both set to "no".
            huu = new HuuFirmwareUpdater { MapType = "cifs", Password = FirmwareProfile.Password, RemoteShare = remoteShare, RemoteIp = shareIp, Username = this.FirmwareProfile.UserName, VerifyUpdate = "no", UpdateComponent = this.FirmwareProfile.UpdateComponent, StopOnError = "no", TimeOut = 30, Dn = FWUPDATEDN, AdminState = "trigger" };
            return huu;
        }

        /// <summary>
        /// A completed update is marked successful directly. Otherwise the outcome is decided by
        /// one more read of the controller's status in LogFinalUpdateStatus.
        /// </summary>
        private void UpdateStatus(bool updateCompleted)
        {
            if (updateCompleted)
            {
                base.StatusMessage = Resources.CompletedApplyingTheFirmwareUpdateProfileF;
                base.Status = TaskStatus.Success;
            }
            else
            {
                LogFinalUpdateStatus();
            }
        }

        private void LogFinalUpdateStatus()
        {
            // Reads the update status object once more after polling stopped without seeing
            // completion.
            ConfigResolveClass confResolveClassFirmwareUpgradeStatus = MethodFactory.ConfigResolveClass(this.sessionHandle, "huuFirmwareUpdateStatus", "true", null);
            if (confResolveClassFirmwareUpgradeStatus.ErrorCode == 0)
            {
                HuuFirmwareUpdateStatus huuUpdater = confResolveClassFirmwareUpgradeStatus.OutConfigs.GetChild<HuuFirmwareUpdateStatus>().FirstOrDefault();
                // Success requires a status object whose overall status contains "successful" and
                // not "error", compared in lower case. A failed query, a missing object or any
                // other status falls through to the failure at the end.
                if (huuUpdater != null && !huuUpdater.OverallStatus.ToLower().Contains("error") && huuUpdater.OverallStatus.ToLower().Contains("successful"))
                {
                    IEnumerable<HuuUpdateComponentStatus> child = huuUpdater.GetChild<HuuUpdateComponentStatus>();
                    bool flag = false;
                    foreach (HuuUpdateComponentStatus status2 in child)
                    {
                        // Example: a component with UpdateStatus "Error" and ErrorDescription
                        // "DeviceAbsent" is tolerated. "Error" with any other description marks
                        // the whole update as failed.
                        if (string.Compare(status2.UpdateStatus, "Error", true) == 0 && string.Compare(status2.ErrorDescription, "DeviceAbsent", true) != 0)
                        {
                            flag = true;
                            break;
                        }
                    }
                    if (!flag)
                    {
                        base.StatusMessage = Resources.CompletedApplyingTheFirmwareUpdateProfileF;
                        base.Status = TaskStatus.Success;
                        return;
                    }
                }
            }
            this.SetFailedStatus(Resources.FirmwareUpdateFailedReferLogForMoreDetails);
        }

        /// <summary>
        /// Posts the updater to FWUPDATEDN, checks the immediate reply, then polls. It returns
        /// false only after setting the failed status. It returns true when polling ended, and
        /// updateCompleted tells whether it ended on completion or on the retry limit.
        /// </summary>
        private bool UpdateFirmware(ConfigConfig inConfig, string shareIp, string remoteShare, out bool updateCompleted)
        {
            updateCompleted = false;
            try
            {
                ConfigConfMo confConfMo = MethodFactory.ConfigConfMo(this.sessionHandle, FWUPDATEDN, inConfig, "true", null);
                if (confConfMo.ErrorCode != 0)
                {
                    GARVILIAApplicationLogger.Instance.LogError(this.sessionHandle.Name, "Firmware update command failed. \nError Code: " + confConfMo.ErrorCode + "\nError Description: " + confConfMo.ErrorDescr);
                    this.SetFailedStatus(Resources.FailedToStartFirmwareUpdateProcess);
                    return false;
                }

                HuuFirmwareUpdater huuFirmwareUpdater = confConfMo.OutConfig.GetChild<HuuFirmwareUpdater>().FirstOrDefault();
                if (huuFirmwareUpdater != null)
                {
                    // The reply may carry an initial status. An overall status containing "error"
                    // or equal to "str" (lower-cased) fails at once; anything else is shown as the
                    // current status message.
                    HuuFirmwareUpdateStatus huuUpdater = huuFirmwareUpdater.GetChild<HuuFirmwareUpdateStatus>().FirstOrDefault();
                    if (huuUpdater != null)
                    {
                        if (!huuUpdater.OverallStatus.ToLower().Contains("error") && !huuUpdater.OverallStatus.ToLower().Equals("str"))
                        {
                            base.StatusMessage = huuUpdater.OverallStatus;
                        }
                        else
                        {
                            this.SetFailedStatus(huuUpdater.OverallStatus);
                            return false;
                        }
                    }
                }
                else
                {
                    // A reply without an updater object is not fatal; polling still starts.
                    GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "Unable to get the firmware update status .. Retrying.. ");
                }

                int retryCountFWUpdateStatus = 0;
                // Each pass sleeps 30 s before asking, so the first status read comes at least 30
                // s after the trigger. There are at most 240 passes.
                while (!updateCompleted && retryCountFWUpdateStatus < MAXRETRY_FIRMWAREUPDATESTATUS)
                {
                    GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "Getting status of the firmware update process..  attempt # ", retryCountFWUpdateStatus);
                    retryCountFWUpdateStatus++;
                    Thread.Sleep(SLEEPTIME);

                    // GetFWUpdateStatus returns false when polling should stop with a failure. The
                    // generic message set here replaces any status message it set, while the
                    // specific status remains in the log.
                    bool gettingFWUpdateTaskStatus = this.GetFWUpdateStatus(out updateCompleted);

                    if (!gettingFWUpdateTaskStatus)
                    {
                        this.SetFailedStatus(Resources.FirmwareUpdateFailedReferLogForMoreDetails);
                        return false;
                    }

                    if (updateCompleted)
                    {
                        break;
                    }

                }
            }
            catch (Exception overallEx)
            {
                GARVILIAApplicationLogger.Instance.LogError(this.HostName, "Exception in method", overallEx);
                this.SetFailedStatus(Resources.FirmwareUpdateFailedReferLogForMoreDetails);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Get the firmware update status
        /// </summary>
        /// <param name="updateComplete">True once the update is completed</param>
        /// <returns>True to retry to the status else returns false.</returns>
        private bool GetFWUpdateStatus(out bool updateComplete)
        {
            // Starts as true, so a pass that learns nothing definite keeps the outer loop polling.
            // Only definite failures set it to false.
            bool retryFWUpdateStatus = true;
            updateComplete = false;
            try
            {
                ConfigResolveClass confResolveClassUpdateStatus = MethodFactory.ConfigResolveClass(this.sessionHandle, "huuFirmwareUpdateStatus", "true", null);

                if (confResolveClassUpdateStatus.ErrorCode == 0)
                {
                    HuuFirmwareUpdateStatus huuUpdater = confResolveClassUpdateStatus.OutConfigs.GetChild<HuuFirmwareUpdateStatus>().FirstOrDefault();

                    if (huuUpdater != null)
                    {
                        // The controller's own overall status becomes the task's visible status
                        // message on every successful read.
                        base.StatusMessage = huuUpdater.OverallStatus;
                        GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "Update Status:", huuUpdater.OverallStatus);
                        this.LogComponentStatus(huuUpdater);
                        // An UpdateEndTime of "NA" (any case) means the update is still running,
                        // so this pass is neither a completion nor a failure. Any other end time
                        // means the update finished, and it is judged by whether the overall
                        // status contains "successful" or "completed".
                        if (string.Compare(huuUpdater.UpdateEndTime, "NA", true) != 0)
                        {
                            if (huuUpdater.OverallStatus.ToLower().Contains("successful") || huuUpdater.OverallStatus.ToLower().Contains("completed"))
                            {
                                GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "Firmware update process has completed.");
                                updateComplete = true;
                            }
                            else
                            {
                                this.SetFailedStatus(huuUpdater.OverallStatus);
                                return false;
                            }
                        }
                    }
                    else
                    {
                        // The query succeeded but returned no status object; this is shown as
                        // waiting for the controller to restart, and polling continues.
                        base.StatusMessage = Resources.TheGARVILIAFirmwareIsUpdatedWaitingForGARVILIARebo;
                        GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "Unable to get the status from XMLAPI.");
                    }
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogError(this.HostName, "Getting status of FW update failed \nError Code: " + confResolveClassUpdateStatus.ErrorCode + "\nError Description: " + confResolveClassUpdateStatus.ErrorDescr);
                    // These three error descriptions, or an empty session cookie, are taken as the
                    // controller restarting after its own update. The method waits and logs in
                    // again, then repeats the query once through a recursive call whose result
                    // becomes this one. If no session with a cookie is obtained, true is returned
                    // and polling goes on.
                    if (string.Compare(confResolveClassUpdateStatus.ErrorDescr, "Authorization required", true) == 0 || string.Compare(confResolveClassUpdateStatus.ErrorDescr, "Unable to connect to the remote server", true) == 0 || string.Compare(confResolveClassUpdateStatus.ErrorDescr, "The attribute 'cookie' is required but missing.", true) == 0 || string.IsNullOrEmpty(this.sessionHandle.Cookie))
                    {
                        this.WaitTillGARVILIAReboot();
                        if (this.sessionHandle != null && !string.IsNullOrEmpty(this.sessionHandle.Cookie))
                        {
                            retryFWUpdateStatus = this.GetFWUpdateStatus(out updateComplete);
                        }
                    }
                    else
                    {
                        // Any other query error logs whatever component status came back and stops
                        // polling.
                        HuuFirmwareUpdateStatus updateStatus = confResolveClassUpdateStatus.OutConfigs.GetChild<HuuFirmwareUpdateStatus>().FirstOrDefault();
                        this.LogComponentStatus(updateStatus);
                        retryFWUpdateStatus = false;
                    }
                }
            }
            catch (Exception overallEx)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while getting status", overallEx);
                // An exception also stops polling; the caller then records the failure.
                retryFWUpdateStatus = false;
            }
            return retryFWUpdateStatus;
        }

        /// <summary>
        /// Log update status of each component
        /// </summary>
        /// <param name="huuUpdater">Update Status</param>
        private void LogComponentStatus(HuuFirmwareUpdateStatus huuUpdater)
        {
            // Null is accepted because the error path passes whatever the failed query returned,
            // which may contain no status object.
            if (huuUpdater != null)
            {
                IEnumerable<HuuUpdateComponentStatus> updateComponent = huuUpdater.GetChild<HuuUpdateComponentStatus>();
                foreach (HuuUpdateComponentStatus component in updateComponent)
                {
                    GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "Component status:");
                    GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "Component Name:", component.Component);
                    GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "Component Description:", component.Description);
                    GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "Running version:", component.RunningVersion);
                    GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "New version:", component.NewVersion);
                    GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "UpdateStatus:", component.UpdateStatus);
                    GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "Error Description:", component.ErrorDescription);
                }
            }
        }

        /// <summary>
        /// keep trying to reconnect till the server is rebooted post update
        /// </summary>
        private void WaitTillGARVILIAReboot()
        {
            base.StatusMessage = Resources.TheGARVILIAFirmwareIsUpdatedWaitingForGARVILIARebo;
            GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "GARVILIA is updated so wait for sometime and relogin again to get the status");
            // Makes at most 20 attempts 30 s apart, about 10 minutes plus ping and login time. It
            // returns early once a login yields a non-empty cookie, and gives no signal when
            // attempts run out; callers check the cookie themselves.
            int retryCount = 0;
            while (retryCount < 20)
            {
                retryCount++;
                if (Utilities.PingServer(CIMCIP))
                {
                    // Replaces the shared session, so later status reads, the secure boot restore
                    // and the logout all use this handle. A failed login can leave it null.
                    this.sessionHandle = XMLAPIUtils.Login(base.CIMCIP, base.GARVILIACredential);
                    if (this.sessionHandle != null && !string.IsNullOrEmpty(this.sessionHandle.Cookie))
                    {
                        return;
                    }
                    GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "GARVILIA is not reachable yet.. retry attempt #", retryCount);
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "GARVILIA is not reachable yet.. retry attempt #", retryCount);
                }
                // The sleep follows every unsuccessful attempt, including the last one before
                // giving up.
                Thread.Sleep(SLEEPTIME);
            }
        }
    }
}
