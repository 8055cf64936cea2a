/*
 * Prepares a server for an OS install through its management controller, then power-cycles it to
 * boot from PXE or from mounted virtual media. Optional sub-tasks run in a fixed order: firmware
 * update, RAID, BIOS, IMC and then VIC configuration. Firmware and RAID run before this method
 * logs in. The other three share the one session opened here and are told to keep it active. If
 * any sub-task fails, this task is marked failed and the method returns at once. Success is set
 * only after a successful power cycle, and the session is logged out in finally if it is still
 * valid.
 */
namespace Calranex.Integration.Tasks
{
    using System;
    using System.Threading;
    using Calranex.Imc;
    using Calranex.Integration.Common;
    using Calranex.Integration.Types;
    using Calranex.Integration.XMLAPIUtils;

    /// <summary>
    /// OS Deployment Task - Can be used to install an OS inside a Calranex UCS.
    /// Can either boot the host with the PXE server or the Virtual Media (ISO)
    /// image to install the OS.
    /// </summary>
    public class OSDeploymentTask : CalranexUCSTask
    {
        /// <summary>
        /// Initializes a new instance of the OSDeploymentTask class.
        /// </summary>
        public OSDeploymentTask()
        {
            // The task type label is fixed here; nothing else in this class changes it.
            this.TaskType = "Hardware Provisioning and OS Deployment";
        }

        /// <summary>
        /// Gets or sets information regarding boot media like share name,
        /// share credentials, etc.
        /// </summary>
        public ShareInformation BootMediaInformation { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to boot the Server 
        /// using Virtual Media.
        /// </summary>
        public bool IsVMediaBoot { get; set; }

        /// <summary>
        /// Gets or sets the RAID Configuration Task to be run.
        /// </summary>
        public RAIDConfigurationTask RAIDTask { get; set; }

        /// <summary>
        /// Gets or sets the Firmware Update Task to be run.
        /// </summary>
        public FirmwareUpdateTask FirmwareUpdateTask { get; set; }

        /// <summary>
        /// Gets or sets the BIOS Configuration Task to be run.
        /// </summary>
        public BiosConfigurationTask BiosConfigTask { get; set; }

        /// <summary>
        /// Gets or sets the CalranexIMC Configuration Task to be run.
        /// </summary>
        public GarviliaConfigurationTask GarviliaConfigurationTask { get; set; }

        /// <summary>
        /// Gets or sets the VIC Adapter Configuration Task to be run.
        /// </summary>
        public VicAdaptorConfigurationTask VicConfigurationTask { get; set; }

        /// <summary>
        /// Method to Run the OS Deployment Task.
        /// </summary>
        /// <param name="data">Profile Data</param>
        public override void RunConfigurationTask(object data)
        {
            // Status becomes Running before any sub-task starts; only RebootServer can later set
            // Success, and every other exit goes through SetFailedStatus.
            this.Status = Types.TaskStatus.Running;
            GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "Starting the Operating System Deployment task for the server");
            this.StatusMessage = "Starting the Operating System Deployment task for the server";
            // Starting with a new handle rather than null means the finally block has an object to
            // check even if an exception occurs before login; Login may later replace it with
            // null.
            ImcHandle sessionHandle = new ImcHandle();
            try
            {
                // Firmware update runs before this method logs in, so it is not handed a session
                // handle.
                if (this.FirmwareUpdateTask != null)
                {
                    GARVILIAApplicationLogger.Instance.LogInfo("Firmware update is selected so launch the FW update task");
                    // The firmware task is the only sub-task given this task's id.
                    this.FirmwareUpdateTask.TaskId = this.TaskId;
                    this.FirmwareUpdateTask.RunConfigurationTask(data);
                    // Only Failed and InCompleteWithErrors stop the deployment here; the RAID step
                    // checks Failed and PostConfigurationFailed instead, and the VIC step checks
                    // only Failed.
                    if (this.FirmwareUpdateTask.Status == Types.TaskStatus.Failed || this.FirmwareUpdateTask.Status == Types.TaskStatus.InCompleteWithErrors)
                    {
                        GARVILIAApplicationLogger.Instance.LogError(this.HostName, "Failed to Update Firmware on the system");
                        this.SetFailedStatus("Failed to Apply the Firmware Update profile on the system");
                        return;
                    }
					
					GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "Updated the Firmware profile on the system");
                    ////Wait for the RAID Subsystem to come up
                    this.CheckIfRaidSubSystemReady();
                }

                if (this.RAIDTask != null)
                {
                    GARVILIAApplicationLogger.Instance.LogInfo("RAID Config is selected so launch the RAID config task");
                    // The RAID task gets neither the task id nor a session handle.
                    this.RAIDTask.RunConfigurationTask(data);
                    if (this.RAIDTask.Status == Types.TaskStatus.Failed || this.RAIDTask.Status == Types.TaskStatus.PostConfigurationFailed)
                    {
                        GARVILIAApplicationLogger.Instance.LogError(this.HostName, "Failed to Configure RAID profile on the system");
                        this.SetFailedStatus("Failed to Configure RAID profile on the system");
                        return;
                    }

                    GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "Configured RAID profile on the system");
                }

				
                this.StatusMessage = "Logging in to Calranex IMC now";
                // Login happens only after the firmware and RAID steps have passed. A null result
                // skips the BIOS, IMC, VIC and boot steps and goes to the failure branch below.
                sessionHandle = XMLAPIUtils.Login(this.CIMCIP, this.GARVILIACredential);
                if (sessionHandle != null)
                {
                    if (this.BiosConfigTask != null)
                    {
                        GARVILIAApplicationLogger.Instance.LogInfo("BIOS configuration profile is selected so starting the BIOS Configuration task");
                        this.BiosConfigTask.SessionHandle = sessionHandle;
                        // Each session-sharing sub-task has KeepSessionActive set to true, and
                        // this method logs the handle out itself in finally.
                        this.BiosConfigTask.KeepSessionActive = true;
                        this.BiosConfigTask.RunConfigurationTask(data);
                        if (this.BiosConfigTask.Status == Types.TaskStatus.Failed || this.BiosConfigTask.Status == Types.TaskStatus.InCompleteWithErrors)
                        {
                            GARVILIAApplicationLogger.Instance.LogError(this.HostName, "Failed to Apply BIOS profile on the system");
                            this.SetFailedStatus("Failed to apply the BIOS Configuration Profile on the system");
                            return;
                        }

                        GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "Successfully applied the BIOS Configuration Profile on the system");
                    }

                    if (this.GarviliaConfigurationTask != null)
                    {
                        // ConfigurationProfile is read for logging, so a null profile throws here;
                        // the outer catch then marks the whole task failed.
                        GARVILIAApplicationLogger.Instance.LogInfo("Calranex IMC configuration profile is selected so starting the IMC Configuration task for the profile", this.GarviliaConfigurationTask.ConfigurationProfile.ProfileName);
                        this.GarviliaConfigurationTask.SessionHandle = sessionHandle;
                        this.GarviliaConfigurationTask.KeepSessionActive = true;
                        this.GarviliaConfigurationTask.RunConfigurationTask(data);
                        if (this.GarviliaConfigurationTask.Status == Types.TaskStatus.Failed || this.GarviliaConfigurationTask.Status == Types.TaskStatus.InCompleteWithErrors)
                        {
                            GARVILIAApplicationLogger.Instance.LogError(this.HostName, "Failed to Apply Calranex IMC configuration profile on the system");
                            this.SetFailedStatus("Failed to apply the Calranex IMC Configuration Profile on the system");
                            return;
                        }

                        GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "Successfully applied the Calranex IMC Configuration Profile on the system");
                        // The handle is read back from the IMC task, which may have replaced it.
                        // The VIC and boot steps use whatever it returns; the BIOS task's handle
                        // is not read back.
                        sessionHandle = this.GarviliaConfigurationTask.SessionHandle;
                    }

                    if (this.VicConfigurationTask != null)
                    {
                        GARVILIAApplicationLogger.Instance.LogInfo("Calranex VIC Adapter configuration profile is selected so starting the VIC Adapter Configuration task for the profile", this.VicConfigurationTask.ConfigurationProfile.ProfileName);
                        this.VicConfigurationTask.SessionHandle = sessionHandle;
                        this.VicConfigurationTask.KeepSessionActive = true;
                        this.VicConfigurationTask.RunConfigurationTask(data);
                        // Unlike the BIOS and IMC steps, InCompleteWithErrors from the VIC task
                        // does not stop the deployment.
                        if (this.VicConfigurationTask.Status == Types.TaskStatus.Failed)
                        {
                            GARVILIAApplicationLogger.Instance.LogError(this.HostName, "Failed to Apply Calranex VIC Adaptorconfiguration profile on the system");
                            this.SetFailedStatus("Failed to apply the Calranex VIC Adapter Configuration Profile on the system");
                            return;
                        }

                        GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "Successfully applied the Calranex VIC Adapter Configuration Profile on the system");
                    }

                    // With IsVMediaBoot false, the PXE path sets the first boot device to
                    // "lan-read-only" and never touches BootMediaInformation.
                    if (!this.IsVMediaBoot)
                    {
                        GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "Method of booting it PXE and hence setting the boot order to PXE now");
                        this.StatusMessage = "Login Successful. Setting the first boot device to PXE now";
                        // The reboot is issued only if the boot device was set, so a failure here
                        // leaves the server powered as it was.
                        if (XMLAPIUtils.SetFirstBootDevice(sessionHandle, "lan-read-only"))
                        {
                            GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "Set the first boot device to LAN. Now issuing a reboot command to server");
                            this.RebootServer(sessionHandle);
                        }
                        else
                        {
                            GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "Setting the first boot device to LAN failed");
                            this.SetFailedStatus("Unable to set the first boot device to PXE");
                        }
                    }
                    else
                    {
                        GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "Method of booting it Virtual Media");
                        this.StatusMessage = "Mounting the virtual media to the server";
                        // The virtual-media path first mounts the share described by
                        // BootMediaInformation; if the mount fails, the boot order is not changed
                        // and the server is not rebooted.
                        if (XMLAPIUtils.MountVirtualMedia(sessionHandle, this.BootMediaInformation))
                        {
                            this.StatusMessage = "Setting the first boot device to virtual media now";
                            // The first boot device is switched to "vm-read-only" only after the
                            // mount has succeeded.
                            if (XMLAPIUtils.SetFirstBootDevice(sessionHandle, "vm-read-only"))
                            {
                                GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "Set the first boot device to virtual media. Now issuing a reboot command to server");
                                this.RebootServer(sessionHandle);
                            }
                            else
                            {
                                GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "Setting the first boot device to virtual media failed");
                                this.SetFailedStatus("Unable to set the first boot device to virtual media");
                            }
                        }
                        else
                        {
                            GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "Mounting of virtual media failed");
                            this.SetFailedStatus("Unable to mount the virtual media");
                        }
                    }
                }
                else
                {
                    // No configuration sub-task that needs a session runs when login fails.
                    GARVILIAApplicationLogger.Instance.LogError(this.HostName, "Login to the GARVILIA failed can't continue");
                    this.SetFailedStatus("Unable to login to Calranex IMC");
                }
            }
            catch (Exception exception)
            {
                // Catches exceptions from every sub-task and API call above, including a null
                // profile, and turns them into a failed status instead of letting them escape.
                GARVILIAApplicationLogger.Instance.LogError(this.HostName, "Exception in method" + exception.Message, exception);
                this.SetFailedStatus("Deploy Operating System task failed");
            }
            finally
            {
                // The null check covers Login returning null; IsSessionValid keeps logout from
                // running on the unused initial handle or on a session that has already ended.
                if (sessionHandle != null)
                {
                    if (sessionHandle.IsSessionValid())
                    {
                        sessionHandle.Logout(null);
                    }
                }
            }
        }
        #region Internal Methods

        /// <summary>
        /// Checks if the RAID Sub-system is ready to process the requests
        /// </summary>
        private void CheckIfRaidSubSystemReady()
        {
            // Readiness is judged only by whether a fresh RAIDConfiguration can log in with the
            // controller address and credentials.
            int maximumWaitAttempts = 10;
            int iterations = 0;
            GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "Waiting for the RAID Subsytem to come up..");
            // The fixed two-minute pause comes before the first probe, so the method always blocks
            // at least this long.
            Thread.Sleep(TimeSpan.FromMinutes(2));
            while (iterations < maximumWaitAttempts)
            {
                // A new RAIDConfiguration is built for each attempt, so every probe makes its own
                // login.
                RAIDConfiguration lsiConfiguration = new RAIDConfiguration(this.CIMCIP, this.GARVILIACredential);
                if (!lsiConfiguration.IsLoginSucessful)
                {
                    GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "Waiting for the RAID Subsytem to come up..");
                    iterations = iterations + 1;
                    // With 10 attempts, the worst case is 2 minutes plus 10 × 30 seconds of sleep,
                    // about 7 minutes, plus login time. After the tenth failure the loop simply
                    // ends.
                    Thread.Sleep(TimeSpan.FromSeconds(30));
                    continue;
                }

                // A successful probe logs off straight away; no later step reuses its session.
                lsiConfiguration.LogOff();
                break;
            }
        }

        /// <summary>
        /// Method to initiate a server reboot
        /// </summary>
        /// <param name="sessionHandle">Session to GARVILIA</param>
        private void RebootServer(ImcHandle sessionHandle)
        {
            this.StatusMessage = "Rebooting the server now";
            // The result of this power cycle decides the final status of the whole deployment.
            if (XMLAPIUtils.PowerCycleServer(sessionHandle))
            {
                this.StatusMessage = "Reboot of the server completed";
                GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "Reboot of server completed");
                // This is the only place in the class that sets Success.
                this.Status = Types.TaskStatus.Success;
            }
            else
            {
                GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "Reboot of server failed");
                this.SetFailedStatus("Failed to reboot the server");
            }
        }
        #endregion
    }
}
