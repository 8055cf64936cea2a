/*
 * Applies a stored configuration profile to one rack server over an XML management API session:
 * BIOS token values first, then a boot order chosen by the profile's boot mode and version.
 * RunConfigurationTask parses the profile text twice. One copy is an XmlDocument used for XPath
 * lookups; the other is the ProfileXml XDocument that each Configure* builder searches, so
 * ProfileXml has to be set before ApplyBiosSettings runs. Each builder turns one profile element
 * into a managed object, or null when the element is absent, and ApplyBiosSettings gathers them
 * under one BiosSettings object for a single request. Failing steps set the shared isError flag or
 * call SetFailedStatus, and the finally block turns that into the final task status and logs out
 * unless KeepSessionActive is set.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Calranex.Imc;
using Calranex.Integration.Common;
using Calranex.Integration.Tasks.Properties;
using Calranex.Integration.XMLAPIUtils;
using Calranex.Integration.Types;
using Calranex.Integration.Tasks;
using System.IO;


namespace Calranex.Integration.Tasks
{
    /// <summary>
    /// Task that carries the session, the parsed profile and the isError flag across one run.
    /// isError starts false and is only ever set to true, so it accumulates over every step: BIOS
    /// settings, secure boot handling and boot order.
    /// </summary>
    public class BiosConfigurationTask : CalranexUCSTask
    {
        /// <summary>
        /// When true, the finally block of RunConfigurationTask leaves a valid SessionHandle logged
        /// in instead of calling Logout; when false, the default, a valid session is logged out at
        /// the end of the run.
        /// </summary>
        public bool KeepSessionActive { get; set; }
        /// <summary>
        /// Set at the start of each run from ExtraData. Only the legacy boot order path reads it,
        /// to write yes into an existing rebootOnUpdate attribute of the profile's boot definition;
        /// the precision path copies that attribute from the profile instead.
        /// </summary>
        public bool RebootOnUpdate { get; set; }
        /// <summary>
        /// Starts as a new handle. RunConfigurationTask logs in and replaces it only when
        /// IsSessionValid reports false, so an already valid handle assigned before the run is
        /// reused as it is.
        /// </summary>
        public Calranex.Imc.ImcHandle SessionHandle = new Calranex.Imc.ImcHandle();
        /// <summary>
        /// Distinguished name that the single BIOS settings request is sent to; the boot DNs below
        /// share the sys/rack-unit-1 prefix, so every request in this class targets rack unit 1.
        /// </summary>
        private const String BIOSSETTINGSDN = "sys/rack-unit-1/bios/bios-settings";
        private const String PRECISIONBOOTORDERDN = "sys/rack-unit-1/boot-precision";
        /// <summary>
        /// XPath used only to check that the profile has a biosSettings element somewhere; the
        /// token values themselves are read through ProfileXml by the Configure* builders.
        /// </summary>
        private const String BIOSSETTING = "//biosSettings";
        /// <summary>
        /// XPath for the legacy boot definition element that ApplyLegacyBootOrderSettings edits,
        /// sorts and sends to BOOTORDERDN.
        /// </summary>
        private const String BOOTORDER = "//lsbootDef";
        private const string BOOTORDERDN = "sys/rack-unit-1/boot-policy";
        /// <summary>
        /// XPath for the precision boot element; its children are the desired device list, which
        /// replaces every device the server currently has.
        /// </summary>
        private const string PRECISIONBOOTORDER = "//lsbootDevPrecision";
        /// <summary>
        /// Target of the three boot security requests: turning secure boot off before precision
        /// changes, turning it back on if they fail, and applying the profile's own
        /// lsbootBootSecurity element.
        /// </summary>
        private const String BOOTSECURITYDN = "sys/rack-unit-1/boot-policy/boot-security";
        /// <summary>
        /// Shared failure flag written by RunConfigurationTask, ApplyLegacyBootOrderSettings and
        /// LogError; the finally block reports COMPLETED only while it is still false.
        /// </summary>
        private bool isError = false;
        /// <summary>
        /// LINQ view of the profile, filled by RunConfigurationTask before ApplyBiosSettings. Every
        /// BIOS builder searches it with Descendants, so while it is null each builder catches the
        /// resulting exception and returns null.
        /// </summary>
        public XDocument ProfileXml { get; set; }  


        /// <summary>
        /// Sets the task type label and the initial status message, both inherited members that the
        /// run later updates.
        /// </summary>
        public BiosConfigurationTask()
        {
            TaskType = "BIOS Configuration";
            StatusMessage = Resources.ApplyingTheBIOSConfigurationSettingsForThe;
        }

        

        /// <summary>
        /// Runs the whole task: reads ExtraData, makes sure a session exists, loads the profile
        /// twice, applies BIOS settings, then picks the precision or legacy boot order path. The
        /// data argument is not read. Exceptions not handled inside a helper reach the outer catch,
        /// and the finally block always settles logout and the final status.
        /// </summary>
        public override void RunConfigurationTask(object data)
        {
            // ExtraData must parse as a boolean to turn reboot on: "true" or "True" give true,
            // while null, "yes" or "1" fail TryParse and give false.
            RebootOnUpdate = bool.TryParse(ExtraData, out bool result) && result;
            // The finally block reports success only while Status still equals INPROGRESS, so it
            // is set before any step that may change it.
            Status = Calranex.Integration.Types.TaskStatus.INPROGRESS;
            GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Starting the BIOS Configuration task for the server");
            GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Applying the BIOS Configuration profile: ", ConfigurationProfile.ProfileName);
            // The status message is reset to the same resource text the constructor uses, so each
            // run starts from that message.
            StatusMessage = Resources.ApplyingTheBIOSConfigurationSettingsForThe;
            try
            {
                // An existing valid session is reused; otherwise Login replaces SessionHandle, and
                // a null result is handled by the next check.
                if (!SessionHandle.IsSessionValid())
                {
                    StatusMessage = Resources.LoggingInToGARVILIANow;
                    SessionHandle = XMLAPIUtils.XMLAPIUtils.Login(CIMCIP, GARVILIACredential);
                }

                // A null handle leads to the else branch, which fails the task and returns; the
                // finally block still runs after that return.
                if (SessionHandle != null)
                {
                    StatusMessage = "Applying the BIOS parameter settings now";
                    // inConfig is replaced by a new ConfigConfig before each later request, so no
                    // request carries objects added for an earlier one.
                    ConfigConfig inConfig = new ConfigConfig();                    
                    var profileXml = new XmlDocument();
                    // A null XmlResolver stops LoadXml from resolving external DTDs or entities
                    // that the profile text refers to.
                    profileXml.XmlResolver = null;
                    // Malformed profile text throws here, outside the inner try, so it is handled
                    // by the outer catch and not by the profile load message below.
                    profileXml.LoadXml(this.ConfigurationProfile.ProfileData);
                    try
                    {
                        // The same text is parsed again into ProfileXml because the BIOS builders
                        // use LINQ to XML; this has to happen before ApplyBiosSettings is called.
                        var sr = new StringReader(this.ConfigurationProfile.ProfileData);
                        this.ProfileXml = XDocument.Load(sr);
                    }
                    catch (Exception e)
                    {
                        GARVILIAApplicationLogger.Instance.LogError(this.HostName, "Unable to load the profile data", e);
                        SetFailedStatus("Unable to load the Calranex IMC configuration profile.");
                        // Returning here still passes through the finally block, which handles
                        // logout and the final status.
                        return;
                    }

                    // Presence check only: the node found is not passed on, because
                    // ApplyBiosSettings reads each token from ProfileXml.
                    XmlNode biossettingsNode = profileXml.SelectSingleNode(BIOSSETTING);
                    if (biossettingsNode != null)
                    {
                        this.ApplyBiosSettings();
                    }
                    else
                    {
                        GARVILIAApplicationLogger.Instance.LogError(HostName, "Failed to get the BIOS settings from profile. Either Profile is corrupted or invalid. Create a new profile and retry the operation");
                        // A missing BIOS section does not stop the run; boot order settings are
                        // still attempted, and the flag only changes the final status and skips
                        // the later boot security step.
                        isError = true;
                    }
                    // The BootMode element chooses the boot path: precision for a 2.0 profile in
                    // precision mode, legacy for any other profile that has the element; without
                    // it only a 1.0 profile still gets the legacy boot order.
                    var bootModeNode = profileXml.SelectSingleNode("//BootMode");
                    // Records whether this run turned secure boot off, so a later precision
                    // failure knows to turn it back on.
                    bool precisionBootSettingsApplied = false;
                    if (bootModeNode != null)
                    {
                        // ToLower lets the profile write Precision or PRECISION; the version check
                        // next to it is an exact string match, so a version written as 2.00 does
                        // not count.
                        string bootMode = bootModeNode.Attributes["configuredBootMode"].Value.ToLower();

                        if (ConfigurationProfile.ProfileVersion == "2.0" && bootMode == "precision")
                        {
                            LsbootBootSecurity bootSecurity;
                            // Reads the current boot security object so secure boot can be
                            // switched off before the precision boot devices are replaced.
                            ConfigResolveClass crcInput = MethodFactory.ConfigResolveClass(SessionHandle, "lsbootBootSecurity", "false", x => GARVILIAApplicationLogger.Instance.LogDebug(HostName,"Retrieving existing Boot Security settings : ", x));
                            if (crcInput.ErrorCode == 0)
                            {
                                bootSecurity = crcInput.OutConfigs.GetChild<LsbootBootSecurity>().FirstOrDefault();
                                // Only an enabled secure boot is changed; when it is already off
                                // nothing is sent and precisionBootSettingsApplied stays false, so
                                // no re-enable happens later.
                                if (bootSecurity.SecureBoot.Equals("enabled"))
                                {
                                    inConfig = new ConfigConfig();
                                    // The object returned by the query is reused, keeping its
                                    // other properties, and only SecureBoot is changed before it
                                    // is sent back.
                                    bootSecurity.SecureBoot = "disable";
                                    inConfig.AddChild(bootSecurity);
                                    // Boot security requests pass "false" as this flag, as all
                                    // three do in this class, while the BIOS and boot order
                                    // requests pass "true".
                                    ConfigConfMo configMo = MethodFactory.ConfigConfMo(SessionHandle, BOOTSECURITYDN, inConfig, "false", x => GARVILIAApplicationLogger.Instance.LogDebug(HostName, "Disabling secure boot settings : ", x));                                    
                                    if (configMo.ErrorCode == 0)
                                    {
                                        // Set only when the disable request succeeded, so a failed
                                        // disable never leads to a re-enable attempt.
                                        precisionBootSettingsApplied = true;
                                        GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Secure Boot is disabled so that the Precision Boot Order settings are applied.");
                                    }
                                    else
                                    {
                                        GARVILIAApplicationLogger.Instance.LogError(HostName, "Error while disabling secure boot. Details." + configMo.ErrorDescr);
                                        isError = true;
                                    }
                                }
                            }
                            else
                            {
                                GARVILIAApplicationLogger.Instance.LogError(HostName, "Error while fetching boot security settings. Details." + crcInput.ErrorDescr);
                                isError = true;
                            }

                            // Precision boot order is attempted only when the session reports at
                            // least Version201a and a C rack series; otherwise the else branch
                            // logs the current version and sets isError.
                            if (SessionHandle.Version >= _VersionMeta.Version201a && SessionHandle.GetRackSeries() == RackSeries.C)
                            {
                                inConfig = new ConfigConfig();
                                // The profile's lsbootDevPrecision element holds the desired
                                // devices; its absence is treated as an error, not as nothing to
                                // do.
                                XmlNode precisionBootOrderNode = profileXml.SelectSingleNode(PRECISIONBOOTORDER);
                                if (precisionBootOrderNode != null)
                                {
                                    StatusMessage = "Applying the Precision Boot Order settings now";
                                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Getting the current Precision Boot Order settings");
                                    // The current precision object and its device children are
                                    // read so that each existing device can be marked for
                                    // deletion.
                                    ConfigResolveClass crc = MethodFactory.ConfigResolveClass(SessionHandle, "lsbootDevPrecision", "true", x => GARVILIAApplicationLogger.Instance.LogDebug(HostName, "Retrieving existing Precision boot order settings : ", x));
                                    if (crc.ErrorCode == 0)
                                    {
                                        GARVILIAApplicationLogger.Instance.LogInfo(HostName,"Got the current Precision Boot Order settings.");
                                        // Only the first precision boot object in the response is
                                        // used.
                                        LsbootDevPrecision mo = crc.OutConfigs.GetChild<LsbootDevPrecision>().FirstOrDefault();
                                        // When the server returns no precision object, nothing is
                                        // deleted or applied and no error is recorded; the run
                                        // goes on to the boot security step.
                                        if (mo != null)
                                        {
                                            // Replacement happens in two requests: first every
                                            // existing device is sent with status deleted under
                                            // the parent marked modified, and only after that
                                            // succeeds are the profile's devices sent.
                                            mo.Status = "modified";
                                            foreach (ManagedObject lsbootDev in mo.GetChild())
                                            {
                                                lsbootDev.Status = "deleted";
                                                // Each child's Dn is built from the parent Dn and
                                                // its Rn; for example a parent Dn of
                                                // sys/rack-unit-1/boot-precision and an Rn of hdd
                                                // gives sys/rack-unit-1/boot-precision/hdd.
                                                lsbootDev.Dn = mo.Dn +"/"+lsbootDev.Rn;
                                                lsbootDev.Rn = lsbootDev.Rn;
                                            }
                                          
                                            // Only the parent is added to inConfig; the devices
                                            // marked deleted go with it as its children.
                                            inConfig.AddChild(mo);
                                            // The deletion request goes to PRECISIONBOOTORDERDN;
                                            // if it fails, the profile devices are never sent.
                                            ConfigConfMo configMo = MethodFactory.ConfigConfMo(SessionHandle, PRECISIONBOOTORDERDN, inConfig, "true", x =>GARVILIAApplicationLogger.Instance.LogDebug(HostName, "Deleting Existing Precision Boot Order Devices : ", x));                                            
                                            if (configMo.ErrorCode == 0)
                                            {
                                                inConfig = new ConfigConfig();
                                                // The profile devices are sorted by their order
                                                // attribute before being turned into managed
                                                // objects, so children are added in ascending boot
                                                // order.
                                                string sortedPrecisionBootOrder = this.GetSortedBootOrderXml(precisionBootOrderNode.OuterXml, "lsbootDevPrecision");
                                                ManagedObject precisionBootMo = this.ApplyPrecisionBootOrder(sortedPrecisionBootOrder);
                                                if (precisionBootMo != null)
                                                {
                                                    inConfig.AddChild(precisionBootMo);
                                                    configMo = MethodFactory.ConfigConfMo(SessionHandle, PRECISIONBOOTORDERDN, inConfig, "true", x =>GARVILIAApplicationLogger.Instance.LogDebug(HostName, "Applying the settings: ", x));
                                                    
                                                    if (configMo.ErrorCode == 0)
                                                    {
                                                        // The server's reply is logged at info level here,
                                                        // while the BIOS settings reply is logged at debug
                                                        // level.
                                                        GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Result of the call:", configMo.OutConfig.ToXml());
                                                        StatusMessage = "Successfully applied the Precision Boot order settings.";
                                                    }
                                                    else
                                                    {
                                                        GARVILIAApplicationLogger.Instance.LogError(HostName, "Error while applying the Precision Boot order settings. Details.");
                                                        // Secure boot is turned back on only when this run
                                                        // turned it off; a server that had it off from the
                                                        // start keeps it off.
                                                        if (precisionBootSettingsApplied)
                                                        {
                                                            inConfig = new ConfigConfig();
                                                            // A new object built here, carrying only SecureBoot
                                                            // and the boot-security Rn, is used for the
                                                            // re-enable request instead of the object read
                                                            // earlier.
                                                            LsbootBootSecurity bootSecurityMo = new LsbootBootSecurity();
                                                            bootSecurityMo.SecureBoot = "enable";
                                                            bootSecurityMo.Rn = "boot-security";
                                                            inConfig.AddChild(bootSecurityMo);
                                                            this.MarkMOsDirty(inConfig);
                                                            ConfigConfMo bootSecurityconfigMo = MethodFactory.ConfigConfMo(SessionHandle, BOOTSECURITYDN, inConfig, "false", x =>GARVILIAApplicationLogger.Instance.LogDebug(HostName, "Enabling the secure boot settings : ", x));                                                            
                                                            if (bootSecurityconfigMo.ErrorCode == 0)
                                                            {
                                                                precisionBootSettingsApplied = true;
                                                                GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Secure Boot is enabled again, reverting to initial settings");
                                                            }
                                                            else
                                                            {
                                                                GARVILIAApplicationLogger.Instance.LogError(HostName, "Error while enabling secure boot. Detail : " + bootSecurityconfigMo.ErrorDescr);
                                                            }
                                                        }
                                                        // LogError sets isError, which also makes the run
                                                        // skip the profile's boot security step further
                                                        // down.
                                                        this.LogError(configMo);
                                                        this.SetFailedStatus(Resources.FailedToApplyTheBIOSConfigurationSettingsF);
                                                    }
                                                }
                                                else
                                                {
                                                    // ApplyPrecisionBootOrder returns null only when the
                                                    // sorted text has no lsbootDevPrecision element; the
                                                    // existing devices were already deleted by the
                                                    // earlier request.
                                                    GARVILIAApplicationLogger.Instance.LogError(HostName, "Failed to build the Precision Boot Order settings from profile.");
                                                    isError = true;
                                                }
                                            }
                                            else
                                            {
                                                GARVILIAApplicationLogger.Instance.LogError(HostName, "Error while deleting the existing Precision Boot Order devices.");
                                                // LogError sets isError, so the boot security step
                                                // below is skipped and the run ends as failed.
                                                this.LogError(configMo);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        GARVILIAApplicationLogger.Instance.LogError(HostName, "Failed to get the current Precision Boot Order settings. Details." + crc.ErrorDescr);
                                        isError = true;
                                    }
                                }
                                else
                                {
                                    GARVILIAApplicationLogger.Instance.LogError(HostName, "Failed to get the Precision Boot order settings from profile. Either Profile is corrupted or invalid. Create a new profile and retry the operation");
                                    this.isError = true;
                                }

                                // The profile's boot security object is applied last and only when
                                // no earlier step has set isError, including the BIOS settings
                                // step and the secure boot fetch.
                                if (!isError)
                                {
                                    // The XmlDocument is queried again, so this step uses the
                                    // profile text as loaded, independent of the objects built for
                                    // the precision request.
                                    XmlNode bootSecurityNode = profileXml.SelectSingleNode("//lsbootBootSecurity");
                                    if (bootSecurityNode != null)
                                    {
                                        string secureBootValue = bootSecurityNode.Attributes["secureBoot"].Value;
                                        // Only the value enable leads to a request; with any other
                                        // value no boot security request is sent in this step.
                                        if (secureBootValue.Equals("enable"))
                                        {
                                            inConfig = new ConfigConfig();
                                            // Unlike the secure boot toggles above, this request
                                            // object is loaded from the profile element's own XML
                                            // and not built property by property.
                                            var textReaderBootSecurityNode = XmlReader.Create(new StringReader(bootSecurityNode.OuterXml));
                                            inConfig.LoadFromXml(textReaderBootSecurityNode, this.SessionHandle);
                                            MarkMOsDirty(inConfig);
                                            ConfigConfMo configMo = MethodFactory.ConfigConfMo(SessionHandle, BOOTSECURITYDN, inConfig, "false", x =>GARVILIAApplicationLogger.Instance.LogDebug(HostName, "Applying boot security settings: ", x));                                                
                                            if (configMo.ErrorCode == 0)
                                            {
                                                GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Result of the call:", configMo.OutConfig.ToXml());
                                                StatusMessage = "Successfully applied the Boot security settings.";
                                            }
                                            else
                                            {
                                                GARVILIAApplicationLogger.Instance.LogError(HostName, "Error while applying the Boot security settings.");
                                                this.LogError(configMo);
                                                this.SetFailedStatus(Resources.FailedToApplyTheBIOSConfigurationSettingsF);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Reached when the session version or rack series fails the gate
                                // above; no precision or profile boot security request is sent.
                                GARVILIAApplicationLogger.Instance.LogError(HostName, string.Format("Failed to apply the precision boot order settings as current IMC version is {0} and precision boot order is supported only on IMC version 2.0(1a) and above. ", this.SessionHandle.Version.Version));
                                isError = true;
                            }
                        }
                        else
                        {
                            // A profile with a BootMode element that is not a 2.0 precision
                            // profile, such as version 1.0 or a 2.0 profile in another mode, uses
                            // the legacy boot definition.
                            this.ApplyLegacyBootOrderSettings(profileXml);                            
                        }
                    }
                    else if(ConfigurationProfile.ProfileVersion=="1.0")
                    {
                        // A 1.0 profile may leave out BootMode entirely and still gets the legacy
                        // boot order; any other version without it is an error.
                        this.ApplyLegacyBootOrderSettings(profileXml);                        
                    }
                    else
                    {
                        GARVILIAApplicationLogger.Instance.LogError(HostName, "Failed to apply the profile, as the profile do not mach the configuration of the server. Boot mode not found");
                        isError = true;                        
                    }
                }
                else
                {
                    // A null handle after Login fails the task at once; returning still passes
                    // through the finally block.
                    SetFailedStatus(Resources.FailedToLoginToGARVILIA);
                    return ;
                }
            }
            catch (Exception e)
            {
                // Any exception not handled lower down, such as malformed profile text from
                // LoadXml, ends the run here with a failure status.
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method" + e.Message,e);
                SetFailedStatus(Resources.FailedToApplyTheBIOSConfigurationSettingsF);
            }
            finally
            {
                // Logout happens only when the caller has not asked to keep the session and the
                // handle is still valid, so a failed Login never leads to it.
                if (!KeepSessionActive && SessionHandle != null && SessionHandle.IsSessionValid())
                {
                    SessionHandle.Logout(null);
                }

                // Success needs both conditions: Status unchanged since it was set to INPROGRESS
                // and isError still false. Any other combination is reported as failure, even when
                // a failure status was set earlier in the run.
                if (Status == Calranex.Integration.Types.TaskStatus.INPROGRESS && !isError)
                {
                    Status = Calranex.Integration.Types.TaskStatus.COMPLETED;
                    StatusMessage = Resources.CompletedApplyingTheBIOSConfigurationProfi;
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogError(HostName, "There were errors while applying the BIOS Configuration defined in the profile. Refer through the log for more details.");
                    // SetFailedStatus runs on every non-success path here, even when a failure
                    // branch already called it earlier.
                    this.SetFailedStatus(Resources.FailedToApplyTheBIOSConfigurationSettingsF);
                }
            }
        }

        /// <summary>
        /// Applies the profile's lsbootDef boot order. It reads the server's current boot
        /// definition, rewrites the status and dn of each matching profile device according to
        /// whether the server has that device, optionally sets rebootOnUpdate, sorts the devices by
        /// order and sends the result in one request. biosProfileXML is edited in place, so the
        /// XmlDocument passed in is changed by the call.
        /// </summary>
        private void ApplyLegacyBootOrderSettings(XmlDocument biosProfileXML)
        {
            // One ConfigConfig serves the single request this method sends.
            ConfigConfig inConfig = new ConfigConfig();
            XmlNode bootOrderNode = biosProfileXML.SelectSingleNode(BOOTORDER);
            // A boot definition with no child nodes counts as missing and sets isError, just like
            // an absent element.
            if (bootOrderNode != null && bootOrderNode.ChildNodes.Count > 0)
            {
                StatusMessage = "Applying the Boot order settings now";
                GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Getting the current Boot order settings");
                // Reads the current boot definition with its devices so each profile device can be
                // matched against what the server has.
                ConfigResolveClass crc = MethodFactory.ConfigResolveClass(SessionHandle, "lsbootDef", "true", x => GARVILIAApplicationLogger.Instance.LogDebug(HostName, "Retrieving existing boot order settings : ", x));
                if (crc.ErrorCode == 0)
                {
                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Got the current Boot order settings. Comparing it against the order defined in profile");
                    // Only the first boot definition in the response is compared against the
                    // profile.
                    LsbootDef mo = crc.OutConfigs.GetChild<LsbootDef>().FirstOrDefault();
                    // If the server returns no boot definition object, the profile is not sent at
                    // all and isError is set.
                    if (mo != null)
                    {                     
                            // For each device type the profile entry gets status modified when the
                            // server already has one and an empty status otherwise. An entry the
                            // profile marks deleted is removed when the server lacks the device
                            // and kept as deleted when it has one.
                            LsbootStorage storage = mo.GetChild<LsbootStorage>().FirstOrDefault();

                            if (storage == null)
                            {
                                // The rn to match comes from the type's metadata, so the profile
                                // entry must carry that same rn to be found.
                                this.UpdateStatusInBootOrderNode(bootOrderNode, "lsbootStorage", LsbootStorage.Meta.Rn, string.Empty);                                
                            }
                            else
                            {
                                this.UpdateStatusInBootOrderNode(bootOrderNode, "lsbootStorage", LsbootStorage.Meta.Rn, "modified");                               
                            }
                            // LAN and EFI entries follow the same rule as storage: modified when
                            // the server has one, otherwise an empty status or removal.
                            LsbootLan lsbootLan = mo.GetChild<LsbootLan>().FirstOrDefault();
                            if (lsbootLan == null)
                            {
                                this.UpdateStatusInBootOrderNode(bootOrderNode, "lsbootLan", LsbootLan.Meta.Rn, string.Empty);
                            }
                            else
                            {
                                this.UpdateStatusInBootOrderNode(bootOrderNode, "lsbootLan", LsbootLan.Meta.Rn, "modified");
                            }
                            LsbootEfi lsbootEfi = mo.GetChild<LsbootEfi>().FirstOrDefault();
                            if (lsbootEfi == null)
                            {
                                this.UpdateStatusInBootOrderNode(bootOrderNode, "lsbootEfi", LsbootEfi.Meta.Rn, string.Empty);
                            }
                            else
                            {
                                this.UpdateStatusInBootOrderNode(bootOrderNode, "lsbootEfi", LsbootEfi.Meta.Rn, "modified");
                            }
                            // Virtual media can appear twice, told apart by Access; each kind is
                            // matched to a profile entry with rn vm-read-write or vm-read-only.
                            var virtualMedia = mo.GetChild<LsbootVirtualMedia>();
                            LsbootVirtualMedia vmReadWriteMo = null;
                            LsbootVirtualMedia vmReadOnlyMo = null;
                            // When the server reports two objects with the same access, the later
                            // one wins; only whether each variable is null matters below.
                            foreach (LsbootVirtualMedia virtualMeidaMo in virtualMedia)
                            {
                                if (virtualMeidaMo.Access == "read-write")
                                {
                                    vmReadWriteMo = virtualMeidaMo;
                                }
                                else if (virtualMeidaMo.Access == "read-only")
                                {
                                    vmReadOnlyMo = virtualMeidaMo;
                                }
                            }
                            if (vmReadWriteMo == null)
                            {
                                this.UpdateStatusInBootOrderNode(bootOrderNode, "lsbootVirtualMedia", "vm-read-write", string.Empty);
                            }
                            else
                            {
                                this.UpdateStatusInBootOrderNode(bootOrderNode, "lsbootVirtualMedia", "vm-read-write", "modified");
                            }

                            if (vmReadOnlyMo == null)
                            {
                                this.UpdateStatusInBootOrderNode(bootOrderNode, "lsbootVirtualMedia", "vm-read-only", string.Empty);
                            }
                            else
                            {
                                this.UpdateStatusInBootOrderNode(bootOrderNode, "lsbootVirtualMedia", "vm-read-only", "modified");
                            }
                        // The caller's choice applies only when the profile node already has a
                        // rebootOnUpdate attribute; the attribute is never added.
                        if (this.RebootOnUpdate)
                        {
                            GARVILIAApplicationLogger.Instance.LogInfo(HostName, "User has selected reboot on update");
                            if (bootOrderNode.Attributes["rebootOnUpdate"] != null)
                            {
                                bootOrderNode.Attributes["rebootOnUpdate"].Value = "yes";
                            }
                        }

                        // OuterXml already includes the status, dn and removal changes made above;
                        // sorting returns an empty string if any device lacks a numeric order
                        // attribute.
                        string sortedBootOrder = this.GetSortedBootOrderXml(bootOrderNode.OuterXml, "lsbootDef");
                        // The sorted text is what gets loaded into inConfig, so devices reach the
                        // request in ascending order.
                        XmlReader textReader = XmlReader.Create(new StringReader(sortedBootOrder));
                        inConfig.LoadFromXml(textReader, this.SessionHandle);
                        // MarkMOsDirty covers the loaded boot definition and its direct device
                        // children before the request.
                        MarkMOsDirty(inConfig);
                        // The whole boot definition goes to BOOTORDERDN in one request.
                        ConfigConfMo configMo = MethodFactory.ConfigConfMo(SessionHandle, BOOTORDERDN, inConfig, "true", x=>GARVILIAApplicationLogger.Instance.LogDebug(HostName,"Applying the settings: ", x));
                        if (configMo.ErrorCode == 0)
                        {
                            GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Result of the call:", configMo.OutConfig.ToXml());
                            StatusMessage = "Successfully applied the Boot order settings.";
                        }
                        else
                        {
                            GARVILIAApplicationLogger.Instance.LogError(HostName,"Error while applying the Boot order settings. Details.");
                            // LogError sets isError and SetFailedStatus marks the task failed
                            // straight away; the finally block then reports failure again.
                            this.LogError(configMo);
                            this.SetFailedStatus(Resources.FailedToApplyTheBIOSConfigurationSettingsF);
                        }
                    }
                    else
                    {
                        GARVILIAApplicationLogger.Instance.LogError(HostName,"Failed to get the current Boot order settings");
                        this.isError = true;
                    }
                }
                else
                {
                    // The same message is logged whether the query failed or returned no object,
                    // so the log alone does not tell the two apart.
                    GARVILIAApplicationLogger.Instance.LogError(HostName,"Failed to get the current Boot order settings");
                    this.isError = true;
                }
            }
            else
            {
                // Reached when the profile has no lsbootDef element or the element has no
                // children; no request is sent.
                GARVILIAApplicationLogger.Instance.LogError(this.HostName, "Failed to get the Boot order settings from profile. Either Profile is corrupted or invalid. Create a new profile and retry the operation");
                isError = true;
            }
        }

        /// <summary>
        /// Records a failed configuration request: sets isError, so the run ends as failed, then
        /// logs the request's error code and description under the host name.
        /// </summary>
        private void LogError(ConfigConfMo configMo)
        {
            isError = true;
            GARVILIAApplicationLogger.Instance.LogError(HostName, "Error code: " + configMo.ErrorCode);
            GARVILIAApplicationLogger.Instance.LogError(HostName,"Error Message: " + configMo.ErrorDescr);
        }

        /// <summary>
        /// Calls MarkDirty on every top-level managed object in inConfig and on each of their
        /// direct children. An exception is logged and swallowed, so the caller still sends its
        /// request.
        /// </summary>
        private void MarkMOsDirty(ConfigConfig inConfig)
        {
            try
            {
                foreach (var configMo in inConfig.GetChild<ManagedObject>())
                {
                    configMo.MarkDirty();
                    // Only one level below each top-level object is visited; for the legacy boot
                    // definition that is its device entries.
                    foreach (var child in configMo.GetChild<ManagedObject>())
                    {
                        child.MarkDirty();
                    }
                }
            }
            catch (Exception e)
            {
                // This log call passes no host name, unlike the other error logs in the class.
                GARVILIAApplicationLogger.Instance.LogError("Exception in method:", e);
            }
        }

        /// <summary>
        /// Returns the boot element's XML with its child devices reordered by the integer order
        /// attribute, or an empty string if anything fails. The root of profileXml must be named
        /// bootOrderType, since Element looks only at the document's top level. For example,
        /// children with order 3, 1, 2 come back as 1, 2, 3; equal orders keep their document order
        /// because orderby is a stable sort.
        /// </summary>
        private string GetSortedBootOrderXml(string profileXml, string bootOrderType)
        {
            // On failure this empty string is returned; ApplyPrecisionBootOrder would then throw
            // on XDocument.Load, and that exception reaches the outer catch of
            // RunConfigurationTask.
            string sortedBootOrder = string.Empty;
            try
            {
                XDocument xDocument = XDocument.Load(new StringReader(profileXml));
                // Element returns null when the root has another name; the Elements call that
                // follows then throws and the catch below handles it.
                XElement lsbootDef = xDocument.Element(bootOrderType);
                var orderedLsbootDefElements = from s in lsbootDef.Elements()
                                               orderby (int)s.Attribute("order")
                                               select s;
                // ReplaceNodes swaps in the sorted elements; text or comment nodes between devices
                // are dropped because only elements were selected. Attributes on the root stay as
                // they are.
                lsbootDef.ReplaceNodes(orderedLsbootDefElements);
                sortedBootOrder = lsbootDef.ToString();
            }
            catch (Exception e)
            {
                // A missing order attribute, or one that is not an integer, makes the int cast
                // throw and ends here.
                GARVILIAApplicationLogger.Instance.LogError("Exception in Method:", e);
            }
            return sortedBootOrder;
        }
        
        /// <summary>
        /// Finds one profile device by class name and rn and adjusts it to the server's state,
        /// where status is empty when the server lacks the device and modified when it has one. An
        /// entry already marked deleted is removed when the server lacks the device and left as it
        /// is otherwise; any other entry gets the given status and a dn under the legacy boot
        /// policy.
        /// </summary>
        private void UpdateStatusInBootOrderNode(XmlNode bootOrderNode, string className, string rn, string status)
        {
           // Example: className lsbootVirtualMedia and rn vm-read-write give
           // //lsbootVirtualMedia[@rn='vm-read-write']; the leading // searches the whole owning
           // document, not only under bootOrderNode, and only the first match is used.
           string xPath = string.Format("//{0}[@rn='{1}']", className, rn);
            XmlNode bootNode = bootOrderNode.SelectSingleNode(xPath);
            // When no element matches, the profile node is left unchanged and nothing is logged.
            if (bootNode != null)
            {
                // The matched element needs a status attribute; reading Value on a missing one
                // throws to the caller.
                string bootNodeStatus = bootNode.Attributes["status"].Value;
                switch(bootNodeStatus)
                {
                    // An entry the profile marks deleted keeps that status when the server has the
                    // device, so it is sent as a deletion; when the server lacks the device the
                    // entry is dropped from the request altogether.
                    case "deleted":
                        if (string.IsNullOrWhiteSpace(status))
                        {
                            // RemoveChild requires bootNode to be a direct child of bootOrderNode.
                            bootOrderNode.RemoveChild(bootNode);
                        }
                        break;
                    default:
                        // Any other status is overwritten, with modified when the server has the
                        // device or the empty string when it does not.
                        bootNode.Attributes["status"].Value = status;
                        // Example: rn vm-read-only gives dn
                        // sys/rack-unit-1/boot-policy/vm-read-only; the element must already have
                        // a dn attribute.
                        bootNode.Attributes["dn"].Value = "sys/rack-unit-1/boot-policy/" + rn;
                        break;
                }
                
            }
        }

        /// <summary>
        /// Builds one BiosSettings object from every BIOS token element present in ProfileXml and
        /// sends it in a single request to BIOSSETTINGSDN. Each builder returns null when its
        /// element is missing or its parsing throws, and nulls are skipped, so a profile may
        /// contain any subset of tokens. A failed request goes through LogError, which sets
        /// isError; the task status is not changed here directly.
        /// </summary>
        private void ApplyBiosSettings()
        {
            ConfigConfig inConfig = new ConfigConfig();

            BiosSettings biosSettingsMo = new BiosSettings();
            // The order of these calls sets the order in which children are added to
            // biosSettingsMo.
            ManagedObject mo = ConfigureBiosVfAdjacentCacheLinePrefetch();
            if(mo!=null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfAltitude();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfASPMSupport();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfAssertNMIOnPERR();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfAssertNMIOnSERR();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfBootOptionRetry();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfCkeLowPolicy();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfConsoleRedirection();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfCoreMultiProcessing();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfCPUEnergyPerformance();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfCPUFrequencyFloor();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfCPUPerformance();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfCPUPowerManagement();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfDCUPrefetch();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfDemandScrub();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfDirectCacheAccess();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfDRAMClockThrottling();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfDramRefreshRate();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfEnhancedIntelSpeedStepTech();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfExecuteDisableBit();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfFRB2Enable();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfHardwarePrefetch();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfIntelHyperThreadingTech();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfIntelTurboBoostTech();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfIntelVirtualizationTechnology();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfIntelVTForDirectedIO();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfIOHResource();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfLegacyUSBSupport();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfLOMPortOptionROM();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfLvDIMMSupport();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfMemoryInterleave();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfMemoryMappedIOAbove4GB();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfMirroringMode();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfNUMAOptimized();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfOnboardNIC();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfOnboardStorage();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfOnboardStorageSWStack();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfOSBootWatchdogTimer();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfOSBootWatchdogTimerPolicy();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfOSBootWatchdogTimerTimeout();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfOutOfBandMgmtPort();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfPackageCStateLimit();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfPatrolScrub();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfPatrolScrubDuration();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfPCIOptionROMs();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfPCISlotOptionROMEnable();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfPOSTErrorPause();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfProcessorC1E();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfProcessorC3Report();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfProcessorC6Report();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfProcessorCState();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfPStateCoordType();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfQPIConfig();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfSelectMemoryRASConfiguration();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfSerialPortAEnable();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfSparingMode();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfSrIov();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfTPMSupport();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfUCSMBootOrderRuleControl();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfUSBBootConfig();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfUSBEmulation();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfUSBPortsConfig();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            mo = ConfigureBiosVfVgaPriority();
            if (mo != null)
            {
                biosSettingsMo.AddChild(mo);
            }
            // These three tokens are included only for sessions reporting at least Version201a on
            // a C rack series; on other servers their profile elements are ignored without a log
            // entry.
            if(this.SessionHandle.Version >= _VersionMeta.Version201a && this.SessionHandle.GetRackSeries() == RackSeries.C)
            {
                    mo =  ConfigureBiosVfExtendedAPIC();
                    if (mo != null)
                    {
                        biosSettingsMo.AddChild(mo);
                    }
                    mo = ConfigureBiosVfCDNSupport();
                    if (mo != null)
                    {
                        biosSettingsMo.AddChild(mo);
                    }
                    mo = ConfigureBiosVfMMCFGBase();
                    if (mo != null)
                    {
                        biosSettingsMo.AddChild(mo);
                    }
            }
            // The same kind of gate with the later Version203d threshold covers the two tokens
            // below.
            if (this.SessionHandle.Version >= _VersionMeta.Version203d && this.SessionHandle.GetRackSeries() == RackSeries.C)
            {              
                mo = ConfigureBiosVfPchUsb30Mode();
                if (mo != null)
                {
                    biosSettingsMo.AddChild(mo);
                }
                mo = ConfigureBiosVfSataModeSelect();
                if (mo != null)
                {
                    biosSettingsMo.AddChild(mo);
                }
            }
            
            // Even when no token element was found, the empty BiosSettings object is still added
            // and sent.
            inConfig.AddChild(biosSettingsMo);            
                GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Applying the settings:");
                ConfigConfMo configMo = MethodFactory.ConfigConfMo(SessionHandle, BIOSSETTINGSDN, inConfig, "true",x =>GARVILIAApplicationLogger.Instance.LogDebug(HostName, "Applying the settings: ",x));
                if (configMo.ErrorCode == 0)
                {
                    StatusMessage = "Successfully applied the BIOS settings defined in the profile.";
                    // The server's reply is logged at debug level only.
                    GARVILIAApplicationLogger.Instance.LogDebug(HostName, "Result after applying the settings:", configMo.OutConfig.ToXml());
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogError(HostName, "Error while applying the BIOS settings. Details.");
                    this.LogError(configMo);
                }          
        }

        /// <summary>
        /// Builds the adjacent cache line prefetch token from the first
        /// biosVfAdjacentCacheLinePrefetch element anywhere in ProfileXml, not only under
        /// biosSettings. Only dn, vpAdjacentCacheLinePrefetch and status are copied, and values
        /// pass through as written with no check against allowed values. Returns null when the
        /// element is absent or an exception is caught, which ApplyBiosSettings treats as leaving
        /// the token out. The BIOS builders below follow this same shape.
        /// </summary>
        private ManagedObject ConfigureBiosVfAdjacentCacheLinePrefetch()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfAdjacentCacheLinePrefetch").FirstOrDefault();
                if (node != null)
                {
                    BiosVfAdjacentCacheLinePrefetch mo = new BiosVfAdjacentCacheLinePrefetch();
                    // Attributes with any other name, rn included, are ignored, and an empty value
                    // skips the assignment, so this method leaves that property untouched.
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpAdjacentCacheLinePrefetch":
                                    mo.VpAdjacentCacheLinePrefetch = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    // An element whose attributes are all empty or unknown still yields an object,
                    // so the token is sent whenever the element exists.
                    return mo;
                }
            }
            catch (Exception e)
            {
                // The exception is logged with the host name and not rethrown; execution falls
                // through to the null return.
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Reads vpAltitude together with dn and status from the first biosVfAltitude element.
        /// Because FirstOrDefault is used, a second element of the same name later in the profile
        /// has no effect. The value is copied as text.
        /// </summary>
        private ManagedObject ConfigureBiosVfAltitude()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfAltitude").FirstOrDefault();
                if (node != null)
                {
                    BiosVfAltitude mo = new BiosVfAltitude();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpAltitude":
                                    mo.VpAltitude = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Maps the biosVfASPMSupport element to its managed object, copying vpASPMSupport, dn and
        /// status. The lookup uses a plain element name, so it matches only elements without an XML
        /// namespace; an element in a default namespace would not be found and the token would be
        /// left out without a log entry.
        /// </summary>
        private ManagedObject ConfigureBiosVfASPMSupport()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfASPMSupport").FirstOrDefault();

                if (node != null)
                {
                    BiosVfASPMSupport mo = new BiosVfASPMSupport();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpASPMSupport":
                                    mo.VpASPMSupport = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Builds the NMI-on-PERR token from vpAssertNMIOnPERR plus dn and status. It does not
        /// depend on the SERR builder that follows: the profile can carry either element without
        /// the other, and each missing one yields null.
        /// </summary>
        private ManagedObject ConfigureBiosVfAssertNMIOnPERR()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfAssertNMIOnPERR").FirstOrDefault();

                if (node != null)
                {
                    BiosVfAssertNMIOnPERR mo = new BiosVfAssertNMIOnPERR();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpAssertNMIOnPERR":
                                    mo.VpAssertNMIOnPERR = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Counterpart of the PERR builder for biosVfAssertNMIOnSERR, copying vpAssertNMIOnSERR, dn
        /// and status. An exception caught here drops only this token; the other tokens gathered by
        /// ApplyBiosSettings are still sent.
        /// </summary>
        private ManagedObject ConfigureBiosVfAssertNMIOnSERR()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfAssertNMIOnSERR").FirstOrDefault();
                if (node != null)
                {
                    BiosVfAssertNMIOnSERR mo = new BiosVfAssertNMIOnSERR();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpAssertNMIOnSERR":
                                    mo.VpAssertNMIOnSERR = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Reads vpBootOptionRetry from biosVfBootOptionRetry. When the profile's dn is empty this
        /// method sets no Dn, so the new object keeps whatever value it was created with.
        /// </summary>
        private ManagedObject ConfigureBiosVfBootOptionRetry()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfBootOptionRetry").FirstOrDefault();

                if (node != null)
                {
                    BiosVfBootOptionRetry mo = new BiosVfBootOptionRetry();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpBootOptionRetry":
                                    mo.VpBootOptionRetry = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Copies vpCkeLowPolicy, dn and status from biosVfCkeLowPolicy. The switch compares
        /// attribute names exactly, so an attribute written with different letter case, such as
        /// VpCkeLowPolicy, is ignored.
        /// </summary>
        private ManagedObject ConfigureBiosVfCkeLowPolicy()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfCkeLowPolicy").FirstOrDefault();
                if (node != null)
                {
                    BiosVfCkeLowPolicy mo = new BiosVfCkeLowPolicy();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpCkeLowPolicy":
                                    mo.VpCkeLowPolicy = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Builds the console redirection token, which carries seven vp attributes: baud rate, the
        /// redirection switch, flow control, terminal type, key pad, redirection after POST and
        /// legacy OS redirection. Only the ones with a value are set, so the object can carry a
        /// partial set.
        /// </summary>
        private ManagedObject ConfigureBiosVfConsoleRedirection()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfConsoleRedirection").FirstOrDefault();
                if (node != null)
                {
                    BiosVfConsoleRedirection mo = new BiosVfConsoleRedirection();

                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpBaudRate":
                                    mo.VpBaudRate = attribute.Value;
                                    break;
                                case "vpConsoleRedirection":
                                    mo.VpConsoleRedirection = attribute.Value;
                                    break;
                                case "vpFlowControl":
                                    mo.VpFlowControl = attribute.Value;
                                    break;
                                case "vpTerminalType":
                                    mo.VpTerminalType = attribute.Value;
                                    break;
                                case "vpPuttyKeyPad":
                                    mo.VpPuttyKeyPad = attribute.Value;
                                    break;
                                case "vpRedirectionAfterPOST":
                                    mo.VpRedirectionAfterPOST = attribute.Value;
                                    break;
                                case "vpLegacyOSRedirection":
                                    mo.VpLegacyOSRedirection = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Reads vpCoreMultiProcessing from biosVfCoreMultiProcessing. The value is passed on as
        /// the exact text stored in the profile, so a count or keyword written there reaches the
        /// request unchanged.
        /// </summary>
        private ManagedObject ConfigureBiosVfCoreMultiProcessing()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfCoreMultiProcessing").FirstOrDefault();
                if (node != null)
                {
                    BiosVfCoreMultiProcessing mo = new BiosVfCoreMultiProcessing();

                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpCoreMultiProcessing":
                                    mo.VpCoreMultiProcessing = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Maps biosVfCPUEnergyPerformance to its object through vpCPUEnergyPerformance. Called
        /// before RunConfigurationTask has loaded ProfileXml, the null reference would be caught
        /// and null returned.
        /// </summary>
        private ManagedObject ConfigureBiosVfCPUEnergyPerformance()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfCPUEnergyPerformance").FirstOrDefault();
                if (node != null)
                {
                    BiosVfCPUEnergyPerformance mo = new BiosVfCPUEnergyPerformance();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpCPUEnergyPerformance":
                                    mo.VpCPUEnergyPerformance = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Builds the CPU frequency floor token from vpCPUFrequencyFloor. XML forbids duplicate
        /// attribute names on one element, so each case in the switch runs at most once per call.
        /// </summary>
        private ManagedObject ConfigureBiosVfCPUFrequencyFloor()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfCPUFrequencyFloor").FirstOrDefault();
                if (node != null)
                {
                    BiosVfCPUFrequencyFloor mo = new BiosVfCPUFrequencyFloor();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpCPUFrequencyFloor":
                                    mo.VpCPUFrequencyFloor = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName, "Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Reads vpCPUPerformance from biosVfCPUPerformance. The return type is the base
        /// ManagedObject, so ApplyBiosSettings can add the result to BiosSettings without knowing
        /// the concrete token class.
        /// </summary>
        private ManagedObject ConfigureBiosVfCPUPerformance()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfCPUPerformance").FirstOrDefault();
                if (node != null)
                {
                    BiosVfCPUPerformance mo = new BiosVfCPUPerformance();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpCPUPerformance":
                                    mo.VpCPUPerformance = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Copies vpCPUPowerManagement along with dn and status. The status text from the profile
        /// is assigned as it is; this method never sets a status of its own, unlike the boot order
        /// code, which rewrites status values.
        /// </summary>
        private ManagedObject ConfigureBiosVfCPUPowerManagement()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfCPUPowerManagement").FirstOrDefault();
                if (node != null)
                {
                    BiosVfCPUPowerManagement mo = new BiosVfCPUPowerManagement();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpCPUPowerManagement":
                                    mo.VpCPUPowerManagement = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Builds the DCU prefetch token from two value attributes, vpStreamerPrefetch and
        /// vpIPPrefetch, neither named after the element. A profile with only one of them set gives
        /// an object with only that property assigned here.
        /// </summary>
        private ManagedObject ConfigureBiosVfDCUPrefetch()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfDCUPrefetch").FirstOrDefault();
                if (node != null)
                {
                    BiosVfDCUPrefetch mo = new BiosVfDCUPrefetch();

                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpStreamerPrefetch":
                                    mo.VpStreamerPrefetch = attribute.Value;
                                    break;
                                case "vpIPPrefetch":
                                    mo.VpIPPrefetch = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Maps vpDemandScrub from biosVfDemandScrub. It and the patrol scrub builders further down
        /// are separate tokens, each looked up on its own.
        /// </summary>
        private ManagedObject ConfigureBiosVfDemandScrub()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfDemandScrub").FirstOrDefault();
                if (node != null)
                {
                    BiosVfDemandScrub mo = new BiosVfDemandScrub();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpDemandScrub":
                                    mo.VpDemandScrub = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Reads vpDirectCacheAccess, dn and status from biosVfDirectCacheAccess; a null return,
        /// from a missing element or a caught exception, means no direct cache access value is
        /// sent.
        /// </summary>
        private ManagedObject ConfigureBiosVfDirectCacheAccess()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfDirectCacheAccess").FirstOrDefault();
                if (node != null)
                {
                    BiosVfDirectCacheAccess mo = new BiosVfDirectCacheAccess();

                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpDirectCacheAccess":
                                    mo.VpDirectCacheAccess = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Copies vpDRAMClockThrottling from the first biosVfDRAMClockThrottling element. The
        /// element and attribute use the all-capital DRAM spelling while the refresh rate builder
        /// that follows uses Dram; each lookup matches only its exact spelling.
        /// </summary>
        private ManagedObject ConfigureBiosVfDRAMClockThrottling()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfDRAMClockThrottling").FirstOrDefault();
                if (node != null)
                {
                    BiosVfDRAMClockThrottling mo = new BiosVfDRAMClockThrottling();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpDRAMClockThrottling":
                                    mo.VpDRAMClockThrottling = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Builds the refresh rate token from vpDramRefreshRate. The element name
        /// biosVfDramRefreshRate must match exactly, including the mixed-case Dram.
        /// </summary>
        private ManagedObject ConfigureBiosVfDramRefreshRate()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfDramRefreshRate").FirstOrDefault();

                if (node != null)
                {
                    BiosVfDramRefreshRate mo = new BiosVfDramRefreshRate();

                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpDramRefreshRate":
                                    mo.VpDramRefreshRate = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Builds the enhanced speed step token from its single vp attribute, named after the
        /// element, plus dn and status.
        /// </summary>
        private ManagedObject ConfigureBiosVfEnhancedIntelSpeedStepTech()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfEnhancedIntelSpeedStepTech").FirstOrDefault();
                if (node != null)
                {
                    BiosVfEnhancedIntelSpeedStepTech mo = new BiosVfEnhancedIntelSpeedStepTech();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpEnhancedIntelSpeedStepTech":
                                    mo.VpEnhancedIntelSpeedStepTech = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Copies vpExecuteDisableBit from biosVfExecuteDisableBit. Empty attribute values are
        /// skipped rather than sent as empty strings.
        /// </summary>
        private ManagedObject ConfigureBiosVfExecuteDisableBit()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfExecuteDisableBit").FirstOrDefault();
                if (node != null)
                {
                    BiosVfExecuteDisableBit mo = new BiosVfExecuteDisableBit();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpExecuteDisableBit":
                                    mo.VpExecuteDisableBit = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Maps biosVfFRB2Enable through vpFRB2Enable, dn and status; an element present with all
        /// three empty still produces an object that is sent.
        /// </summary>
        private ManagedObject ConfigureBiosVfFRB2Enable()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfFRB2Enable").FirstOrDefault();

                if (node != null)
                {
                    BiosVfFRB2Enable mo = new BiosVfFRB2Enable();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpFRB2Enable":
                                    mo.VpFRB2Enable = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Reads vpHardwarePrefetch. It is separate from the adjacent cache line and DCU prefetch
        /// builders; the profile decides each of them on its own.
        /// </summary>
        private ManagedObject ConfigureBiosVfHardwarePrefetch()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfHardwarePrefetch").FirstOrDefault();
                if (node != null)
                {
                    BiosVfHardwarePrefetch mo = new BiosVfHardwarePrefetch();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpHardwarePrefetch":
                                    mo.VpHardwarePrefetch = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Builds the hyper-threading token from its single vp attribute named after the element,
        /// plus dn and status; exceptions while reading are logged and turn into a null return.
        /// </summary>
        private ManagedObject ConfigureBiosVfIntelHyperThreadingTech()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfIntelHyperThreadingTech").FirstOrDefault();
                if (node != null)
                {
                    BiosVfIntelHyperThreadingTech mo = new BiosVfIntelHyperThreadingTech();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpIntelHyperThreadingTech":
                                    mo.VpIntelHyperThreadingTech = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Builds the turbo boost token from its single same-named vp attribute. Whether it is sent
        /// depends only on the element being present; no version gate applies.
        /// </summary>
        private ManagedObject ConfigureBiosVfIntelTurboBoostTech()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfIntelTurboBoostTech").FirstOrDefault();

                if (node != null)
                {
                    BiosVfIntelTurboBoostTech mo = new BiosVfIntelTurboBoostTech();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpIntelTurboBoostTech":
                                    mo.VpIntelTurboBoostTech = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Builds the virtualization technology token from its single same-named vp attribute. The
        /// directed I/O settings are a separate token built by the next method, so setting one in
        /// the profile does not set the other.
        /// </summary>
        private ManagedObject ConfigureBiosVfIntelVirtualizationTechnology()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfIntelVirtualizationTechnology").FirstOrDefault();
                if (node != null)
                {
                    BiosVfIntelVirtualizationTechnology mo = new BiosVfIntelVirtualizationTechnology();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpIntelVirtualizationTechnology":
                                    mo.VpIntelVirtualizationTechnology = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Builds the directed I/O token, which carries five vp attributes: the main directed I/O
        /// switch plus ATS support, coherency support, interrupt remapping and pass-through DMA
        /// support. Each is copied only when present and non-empty.
        /// </summary>
        private ManagedObject ConfigureBiosVfIntelVTForDirectedIO()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfIntelVTForDirectedIO").FirstOrDefault();
                if (node != null)
                {
                    BiosVfIntelVTForDirectedIO mo = new BiosVfIntelVTForDirectedIO();

                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpIntelVTDATSSupport":
                                    mo.VpIntelVTDATSSupport = attribute.Value;
                                    break;
                                case "vpIntelVTDCoherencySupport":
                                    mo.VpIntelVTDCoherencySupport = attribute.Value;
                                    break;
                                case "vpIntelVTDInterruptRemapping":
                                    mo.VpIntelVTDInterruptRemapping = attribute.Value;
                                    break;
                                case "vpIntelVTDPassThroughDMASupport":
                                    mo.VpIntelVTDPassThroughDMASupport = attribute.Value;
                                    break;
                                case "vpIntelVTForDirectedIO":
                                    mo.VpIntelVTForDirectedIO = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Copies vpIOHResource from biosVfIOHResource together with dn and status.
        /// </summary>
        private ManagedObject ConfigureBiosVfIOHResource()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfIOHResource").FirstOrDefault();
                if (node != null)
                {
                    BiosVfIOHResource mo = new BiosVfIOHResource();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpIOHResource":
                                    mo.VpIOHResource = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Reads vpLegacyUSBSupport. USB behaviour is spread over several tokens, this one, USB
        /// boot config, USB emulation and USB ports config, each built separately.
        /// </summary>
        private ManagedObject ConfigureBiosVfLegacyUSBSupport()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfLegacyUSBSupport").FirstOrDefault();
                if (node != null)
                {
                    BiosVfLegacyUSBSupport mo = new BiosVfLegacyUSBSupport();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpLegacyUSBSupport":
                                    mo.VpLegacyUSBSupport = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Builds the LOM port option ROM token from vpLOMPortsAllState and four per-port
        /// attributes for ports 0 to 3. Any port attribute the profile omits is left unset by this
        /// method.
        /// </summary>
        private ManagedObject ConfigureBiosVfLOMPortOptionROM()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfLOMPortOptionROM").FirstOrDefault();
                if (node != null)
                {
                    BiosVfLOMPortOptionROM mo = new BiosVfLOMPortOptionROM();

                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpLOMPortsAllState":
                                    mo.VpLOMPortsAllState = attribute.Value;
                                    break;
                                case "vpLOMPort0State":
                                    mo.VpLOMPort0State = attribute.Value;
                                    break;
                                case "vpLOMPort1State":
                                    mo.VpLOMPort1State = attribute.Value;
                                    break;
                                case "vpLOMPort2State":
                                    mo.VpLOMPort2State = attribute.Value;
                                    break;
                                case "vpLOMPort3State":
                                    mo.VpLOMPort3State = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Looks up biosVfLvDIMMSupport but reads its value from an attribute named vpLvDDRMode; a
        /// profile that used vpLvDIMMSupport instead would produce an object with only dn and
        /// status.
        /// </summary>
        private ManagedObject ConfigureBiosVfLvDIMMSupport()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfLvDIMMSupport").FirstOrDefault();
                if (node != null)
                {
                    BiosVfLvDIMMSupport mo = new BiosVfLvDIMMSupport();

                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpLvDDRMode":
                                    mo.VpLvDDRMode = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Builds the memory interleave token from channel, memory and rank interleave attributes.
        /// Channel and rank values are always copied; the memory interleave value depends on the
        /// server, as the case below shows.
        /// </summary>
        private ManagedObject ConfigureBiosVfMemoryInterleave()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfMemoryInterleave").FirstOrDefault();
                if (node != null)
                {
                    BiosVfMemoryInterleave mo = new BiosVfMemoryInterleave();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpChannelInterLeave":
                                    mo.VpChannelInterLeave = attribute.Value;
                                    break;
                                case "vpMemoryInterLeave":
                                    // vpMemoryInterLeave is kept only for sessions at Version201a
                                    // or later on a C rack series; on other servers it is dropped
                                    // without a log entry while the other attributes still apply.
                                    if (this.SessionHandle.Version >= _VersionMeta.Version201a && this.SessionHandle.GetRackSeries() == RackSeries.C)
                                    {
                                        mo.VpMemoryInterLeave = attribute.Value;
                                    }
                                    break;
                                case "vpRankInterLeave":
                                    mo.VpRankInterLeave = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Copies vpMemoryMappedIOAbove4GB, dn and status from biosVfMemoryMappedIOAbove4GB.
        /// </summary>
        private ManagedObject ConfigureBiosVfMemoryMappedIOAbove4GB()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfMemoryMappedIOAbove4GB").FirstOrDefault();
                if (node != null)
                {
                    BiosVfMemoryMappedIOAbove4GB mo = new BiosVfMemoryMappedIOAbove4GB();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpMemoryMappedIOAbove4GB":
                                    mo.VpMemoryMappedIOAbove4GB = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Reads vpMirroringMode. It is built separately from the sparing mode and memory RAS
        /// tokens further down, and nothing here compares their values.
        /// </summary>
        private ManagedObject ConfigureBiosVfMirroringMode()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfMirroringMode").FirstOrDefault();
                if (node != null)
                {
                    BiosVfMirroringMode mo = new BiosVfMirroringMode();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpMirroringMode":
                                    mo.VpMirroringMode = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;

                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Copies vpNUMAOptimized from biosVfNUMAOptimized; as in the other builders, an empty
        /// string counts as not set.
        /// </summary>
        private ManagedObject ConfigureBiosVfNUMAOptimized()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfNUMAOptimized").FirstOrDefault();
                if (node != null)
                {
                    BiosVfNUMAOptimized mo = new BiosVfNUMAOptimized();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpNUMAOptimized":
                                    mo.VpNUMAOptimized = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Builds the onboard NIC token from two attributes, vpOnboardGbitLOM and
        /// vpOnboard10GbitLOM, either of which may be absent.
        /// </summary>
        private ManagedObject ConfigureBiosVfOnboardNIC()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfOnboardNIC").FirstOrDefault();
                if (node != null)
                {
                    BiosVfOnboardNIC mo = new BiosVfOnboardNIC();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpOnboardGbitLOM":
                                    mo.VpOnboardGbitLOM = attribute.Value;
                                    break;
                                case "vpOnboard10GbitLOM":
                                    mo.VpOnboard10GbitLOM = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Reads the value from vpOnboardSCUStorageSupport, an attribute whose name differs from
        /// the element name biosVfOnboardStorage.
        /// </summary>
        private ManagedObject ConfigureBiosVfOnboardStorage()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfOnboardStorage").FirstOrDefault();
                if (node != null)
                {
                    BiosVfOnboardStorage mo = new BiosVfOnboardStorage();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpOnboardSCUStorageSupport":
                                    mo.VpOnboardSCUStorageSupport = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// As in the onboard storage builder, the value attribute vpOnboardSCUStorageSWStack does
        /// not repeat the element name, so the profile must use that exact attribute for the value
        /// to be carried.
        /// </summary>
        private ManagedObject ConfigureBiosVfOnboardStorageSWStack()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfOnboardStorageSWStack").FirstOrDefault();
                if (node != null)
                {
                    BiosVfOnboardStorageSWStack mo = new BiosVfOnboardStorageSWStack();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpOnboardSCUStorageSWStack":
                                    mo.VpOnboardSCUStorageSWStack = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Builds the OS boot watchdog timer switch from vpOSBootWatchdogTimer. Its policy and
        /// timeout are separate tokens built by the next two methods, so a profile can set any
        /// combination of the three.
        /// </summary>
        private ManagedObject ConfigureBiosVfOSBootWatchdogTimer()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfOSBootWatchdogTimer").FirstOrDefault();
                if (node != null)
                {
                    BiosVfOSBootWatchdogTimer mo = new BiosVfOSBootWatchdogTimer();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpOSBootWatchdogTimer":
                                    mo.VpOSBootWatchdogTimer = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Copies vpOSBootWatchdogTimerPolicy from its own element, whether or not the watchdog
        /// timer element itself is present.
        /// </summary>
        private ManagedObject ConfigureBiosVfOSBootWatchdogTimerPolicy()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfOSBootWatchdogTimerPolicy").FirstOrDefault();
                if (node != null)
                {
                    BiosVfOSBootWatchdogTimerPolicy mo = new BiosVfOSBootWatchdogTimerPolicy();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpOSBootWatchdogTimerPolicy":
                                    mo.VpOSBootWatchdogTimerPolicy = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Reads vpOSBootWatchdogTimerTimeout as text; the timeout is not parsed or range-checked
        /// here.
        /// </summary>
        private ManagedObject ConfigureBiosVfOSBootWatchdogTimerTimeout()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfOSBootWatchdogTimerTimeout").FirstOrDefault();
                if (node != null)
                {
                    BiosVfOSBootWatchdogTimerTimeout mo = new BiosVfOSBootWatchdogTimerTimeout();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpOSBootWatchdogTimerTimeout":
                                    mo.VpOSBootWatchdogTimerTimeout = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Maps biosVfOutOfBandMgmtPort through vpOutOfBandMgmtPort, dn and status.
        /// </summary>
        private ManagedObject ConfigureBiosVfOutOfBandMgmtPort()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfOutOfBandMgmtPort").FirstOrDefault();
                if (node != null)
                {
                    BiosVfOutOfBandMgmtPort mo = new BiosVfOutOfBandMgmtPort();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpOutOfBandMgmtPort":
                                    mo.VpOutOfBandMgmtPort = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Builds the package C-state limit token from vpPackageCStateLimit. The per-processor
        /// C-state tokens further down are built separately.
        /// </summary>
        private ManagedObject ConfigureBiosVfPackageCStateLimit()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfPackageCStateLimit").FirstOrDefault();
                if (node != null)
                {
                    BiosVfPackageCStateLimit mo = new BiosVfPackageCStateLimit();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpPackageCStateLimit":
                                    mo.VpPackageCStateLimit = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Reads vpPatrolScrub. The scrub duration is its own token, built by the next method.
        /// </summary>
        private ManagedObject ConfigureBiosVfPatrolScrub()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfPatrolScrub").FirstOrDefault();
                if (node != null)
                {
                    BiosVfPatrolScrub mo = new BiosVfPatrolScrub();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpPatrolScrub":
                                    mo.VpPatrolScrub = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Copies vpPatrolScrubDuration as text, so a duration is sent as written in the profile
        /// without parsing.
        /// </summary>
        private ManagedObject ConfigureBiosVfPatrolScrubDuration()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfPatrolScrubDuration").FirstOrDefault();

                if (node != null)
                {
                    BiosVfPatrolScrubDuration mo = new BiosVfPatrolScrubDuration();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpPatrolScrubDuration":
                                    mo.VpPatrolScrubDuration = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Builds the global PCI option ROM token from vpPCIOptionROMs; per-slot settings come from
        /// the next builder.
        /// </summary>
        private ManagedObject ConfigureBiosVfPCIOptionROMs()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfPCIOptionROMs").FirstOrDefault();
                if (node != null)
                {
                    BiosVfPCIOptionROMs mo = new BiosVfPCIOptionROMs();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpPCIOptionROMs":
                                    mo.VpPCIOptionROMs = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Builds the per-slot token from many attributes: state for slots 1 to 10, the mezzanine
        /// slot and the SAS slot, and link speed for slots 1 to 10. Four of them depend on the
        /// server version and rack series, as marked below; the others are copied whenever present.
        /// </summary>
        private ManagedObject ConfigureBiosVfPCISlotOptionROMEnable()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfPCISlotOptionROMEnable").FirstOrDefault();
                if (node != null)
                {
                    BiosVfPCISlotOptionROMEnable mo = new BiosVfPCISlotOptionROMEnable();

                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpSlot1State":
                                    mo.VpSlot1State = attribute.Value;
                                    break;
                                case "vpSlot2State":
                                    mo.VpSlot2State = attribute.Value;
                                    break;
                                case "vpSlot3State":
                                    mo.VpSlot3State = attribute.Value;
                                    break;
                                case "vpSlot4State":
                                    mo.VpSlot4State = attribute.Value;
                                    break;
                                case "vpSlot5State":
                                    mo.VpSlot5State = attribute.Value;
                                    break;
                                case "vpSlot6State":
                                    mo.VpSlot6State = attribute.Value;
                                    break;
                                case "vpSlot7State":
                                    mo.VpSlot7State = attribute.Value;
                                    break;
                                case "vpSlot1LinkSpeed":
                                    mo.VpSlot1LinkSpeed = attribute.Value;
                                    break;
                                case "vpSlot2LinkSpeed":
                                    mo.VpSlot2LinkSpeed = attribute.Value;
                                    break;
                                case "vpSlot3LinkSpeed":
                                    mo.VpSlot3LinkSpeed = attribute.Value;
                                    break;
                                case "vpSlot4LinkSpeed":
                                    mo.VpSlot4LinkSpeed = attribute.Value;
                                    break;
                                case "vpSlot5LinkSpeed":
                                    mo.VpSlot5LinkSpeed = attribute.Value;
                                    break;
                                case "vpSlot6LinkSpeed":
                                    mo.VpSlot6LinkSpeed = attribute.Value;
                                    break;
                                case "vpSlot7LinkSpeed":
                                    mo.VpSlot7LinkSpeed = attribute.Value;
                                    break;
                                case "vpSlot8LinkSpeed":
                                    // Link speed for slots 8, 9 and 10 is kept only at Version201a
                                    // or later on a C rack series; otherwise the value is dropped
                                    // without a log entry.
                                    if (this.SessionHandle.Version >= _VersionMeta.Version201a && this.SessionHandle.GetRackSeries() == RackSeries.C)
                                    {
                                        mo.VpSlot8LinkSpeed = attribute.Value;
                                    }
                                    break;
                                case "vpSlot9LinkSpeed":
                                    if (this.SessionHandle.Version >= _VersionMeta.Version201a && this.SessionHandle.GetRackSeries() == RackSeries.C)
                                    {
                                        mo.VpSlot9LinkSpeed = attribute.Value;
                                    }
                                    break;
                                case "vpSlot10LinkSpeed":
                                    if (this.SessionHandle.Version >= _VersionMeta.Version201a && this.SessionHandle.GetRackSeries() == RackSeries.C)
                                    {
                                        mo.VpSlot10LinkSpeed = attribute.Value;
                                    }
                                    break;
                                case "vpSlotMezzState":
                                    mo.VpSlotMezzState = attribute.Value;
                                    break;
                                 // The state of slots 8 to 10 is copied without the version gate
                                 // that applies to their link speed.
                                 case "vpSlot8State":
                                    mo.VpSlot8State = attribute.Value;
                                    break;
                                case "vpSlot9State":
                                    mo.VpSlot9State = attribute.Value;
                                    break;
                                case "vpSlot10State":
                                    mo.VpSlot10State = attribute.Value;
                                    break;
                                // The SAS slot state uses the same gate as the higher link speeds:
                                // Version201a or later and a C rack series.
                                case "vpSlotSASState":
                                    if (this.SessionHandle.Version >= _VersionMeta.Version201a && this.SessionHandle.GetRackSeries() == RackSeries.C)
                                    {
                                        mo.VpSlotSASState = attribute.Value;
                                    }
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Copies vpPOSTErrorPause from biosVfPOSTErrorPause, with dn and status.
        /// </summary>
        private ManagedObject ConfigureBiosVfPOSTErrorPause()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfPOSTErrorPause").FirstOrDefault();
                if (node != null)
                {
                    BiosVfPOSTErrorPause mo = new BiosVfPOSTErrorPause();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpPOSTErrorPause":
                                    mo.VpPOSTErrorPause = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Builds the C1E token from vpProcessorC1E. The C3 and C6 report tokens and the general
        /// C-state token are built by the following methods, each from its own element.
        /// </summary>
        private ManagedObject ConfigureBiosVfProcessorC1E()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfProcessorC1E").FirstOrDefault();
                if (node != null)
                {
                    BiosVfProcessorC1E mo = new BiosVfProcessorC1E();

                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpProcessorC1E":
                                    mo.VpProcessorC1E = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Reads vpProcessorC3Report; its presence in the profile does not depend on the C-state
        /// switch built two methods later.
        /// </summary>
        private ManagedObject ConfigureBiosVfProcessorC3Report()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfProcessorC3Report").FirstOrDefault();
                if (node != null)
                {
                    BiosVfProcessorC3Report mo = new BiosVfProcessorC3Report();

                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpProcessorC3Report":
                                    mo.VpProcessorC3Report = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Copies vpProcessorC6Report with dn and status; returns null when biosVfProcessorC6Report
        /// is not in the profile.
        /// </summary>
        private ManagedObject ConfigureBiosVfProcessorC6Report()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfProcessorC6Report").FirstOrDefault();
                if (node != null)
                {
                    BiosVfProcessorC6Report mo = new BiosVfProcessorC6Report();

                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpProcessorC6Report":
                                    mo.VpProcessorC6Report = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Builds the processor C-state token from vpProcessorCState.
        /// </summary>
        private ManagedObject ConfigureBiosVfProcessorCState()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfProcessorCState").FirstOrDefault();
                if (node != null)
                {
                    BiosVfProcessorCState mo = new BiosVfProcessorCState();

                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpProcessorCState":
                                    mo.VpProcessorCState = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Maps vpPStateCoordType from biosVfPStateCoordType.
        /// </summary>
        private ManagedObject ConfigureBiosVfPStateCoordType()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfPStateCoordType").FirstOrDefault();
                if (node != null)
                {
                    BiosVfPStateCoordType mo = new BiosVfPStateCoordType();

                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpPStateCoordType":
                                    mo.VpPStateCoordType = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Looks up biosVfQPIConfig and reads its value from vpQPILinkFrequency, the only value
        /// attribute this token carries here; the frequency stays a string.
        /// </summary>
        private ManagedObject ConfigureBiosVfQPIConfig()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfQPIConfig").FirstOrDefault();
                if (node != null)
                {
                    BiosVfQPIConfig mo = new BiosVfQPIConfig();

                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpQPILinkFrequency":
                                    mo.VpQPILinkFrequency = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Copies vpSelectMemoryRASConfiguration. The mirroring and sparing tokens are separate
        /// objects in the same request.
        /// </summary>
        private ManagedObject ConfigureBiosVfSelectMemoryRASConfiguration()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfSelectMemoryRASConfiguration").FirstOrDefault();
                if (node != null)
                {
                    BiosVfSelectMemoryRASConfiguration mo = new BiosVfSelectMemoryRASConfiguration();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpSelectMemoryRASConfiguration":
                                    mo.VpSelectMemoryRASConfiguration = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Reads vpSerialPortAEnable from biosVfSerialPortAEnable. Console redirection is a
        /// separate token built earlier in the list.
        /// </summary>
        private ManagedObject ConfigureBiosVfSerialPortAEnable()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfSerialPortAEnable").FirstOrDefault();
                if (node != null)
                {
                    BiosVfSerialPortAEnable mo = new BiosVfSerialPortAEnable();

                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpSerialPortAEnable":
                                    mo.VpSerialPortAEnable = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Builds the sparing mode token from vpSparingMode, dn and status.
        /// </summary>
        private ManagedObject ConfigureBiosVfSparingMode()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfSparingMode").FirstOrDefault();
                if (node != null)
                {
                    BiosVfSparingMode mo = new BiosVfSparingMode();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpSparingMode":
                                    mo.VpSparingMode = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Maps vpSrIov; the element name biosVfSrIov must keep that exact mixed case to be found.
        /// </summary>
        private ManagedObject ConfigureBiosVfSrIov()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfSrIov").FirstOrDefault();
                if (node != null)
                {
                    BiosVfSrIov mo = new BiosVfSrIov();

                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpSrIov":
                                    mo.VpSrIov = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Copies vpTPMSupport from biosVfTPMSupport as a BIOS token; it is sent with the other
        /// tokens in the BIOS settings request.
        /// </summary>
        private ManagedObject ConfigureBiosVfTPMSupport()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfTPMSupport").FirstOrDefault();

                if (node != null)
                {
                    BiosVfTPMSupport mo = new BiosVfTPMSupport();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpTPMSupport":
                                    mo.VpTPMSupport = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Reads the boot order rule value. The element name ends in RuleControl, but the attribute
        /// copied ends in BootOrderRule without the Control suffix.
        /// </summary>
        private ManagedObject ConfigureBiosVfUCSMBootOrderRuleControl()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfUCSMBootOrderRuleControl").FirstOrDefault();
                if (node != null)
                {
                    BiosVfUCSMBootOrderRuleControl mo = new BiosVfUCSMBootOrderRuleControl();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpUCSMBootOrderRule":
                                    mo.VpUCSMBootOrderRule = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Builds the USB boot config token from vpMakeDeviceNonBootable, an attribute whose name
        /// does not follow the element name.
        /// </summary>
        private ManagedObject ConfigureBiosVfUSBBootConfig()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfUSBBootConfig").FirstOrDefault();
                if (node != null)
                {
                    BiosVfUSBBootConfig mo = new BiosVfUSBBootConfig();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpMakeDeviceNonBootable":
                                    mo.VpMakeDeviceNonBootable = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Copies the single value attribute vpUSBEmul6064 from biosVfUSBEmulation; the attribute
        /// name is matched exactly as written.
        /// </summary>
        private ManagedObject ConfigureBiosVfUSBEmulation()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfUSBEmulation").FirstOrDefault();

                if (node != null)
                {
                    BiosVfUSBEmulation mo = new BiosVfUSBEmulation();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpUSBEmul6064":
                                    mo.VpUSBEmul6064 = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Builds the USB ports token from seven attributes: one for all USB devices and six for
        /// single ports, rear, front, internal, KVM, virtual media and SD card. Any subset may be
        /// present.
        /// </summary>
        private ManagedObject ConfigureBiosVfUSBPortsConfig()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfUSBPortsConfig").FirstOrDefault();
                if (node != null)
                {
                    BiosVfUSBPortsConfig mo = new BiosVfUSBPortsConfig();

                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpAllUsbDevices":
                                    mo.VpAllUsbDevices = attribute.Value;
                                    break;
                                case "vpUsbPortRear":
                                    mo.VpUsbPortRear = attribute.Value;
                                    break;
                                case "vpUsbPortFront":
                                    mo.VpUsbPortFront = attribute.Value;
                                    break;
                                case "vpUsbPortInternal":
                                    mo.VpUsbPortInternal = attribute.Value;
                                    break;
                                case "vpUsbPortKVM":
                                    mo.VpUsbPortKVM = attribute.Value;
                                    break;
                                case "vpUsbPortVMedia":
                                    mo.VpUsbPortVMedia = attribute.Value;
                                    break;
                                case "vpUsbPortSDCard":
                                    mo.VpUsbPortSDCard = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Reads vpVgaPriority. It is the last builder that ApplyBiosSettings calls without a gate;
        /// the ones after it depend on version and rack series.
        /// </summary>
        private ManagedObject ConfigureBiosVfVgaPriority()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfVgaPriority").FirstOrDefault();
                if (node != null)
                {
                    BiosVfVgaPriority mo = new BiosVfVgaPriority();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpVgaPriority":
                                    mo.VpVgaPriority = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }
        /// <summary>
        /// Copies vpExtendedAPIC. ApplyBiosSettings calls it only for sessions at Version201a or
        /// later on a C rack series, so on other servers the profile element is ignored.
        /// </summary>
        private ManagedObject ConfigureBiosVfExtendedAPIC()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfExtendedAPIC").FirstOrDefault();
                if (node != null)
                {
                    BiosVfExtendedAPIC mo = new BiosVfExtendedAPIC();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpExtendedAPIC":
                                    mo.VpExtendedAPIC = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Builds the CDN support token from vpCDNSupport; called only under the same Version201a
        /// and C rack series gate as the extended APIC token.
        /// </summary>
        private ManagedObject ConfigureBiosVfCDNSupport()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfCDNSupport").FirstOrDefault();
                if (node != null)
                {
                    BiosVfCDNSupport mo = new BiosVfCDNSupport();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpCDNSupport":
                                    mo.VpCDNSupport = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }
        /// <summary>
        /// Reads vpMMCFGBase as text; this is the third token behind the Version201a gate.
        /// </summary>
        private ManagedObject ConfigureBiosVfMMCFGBase()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfMMCFGBase").FirstOrDefault();
                if (node != null)
                {
                    BiosVfMMCFGBase mo = new BiosVfMMCFGBase();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpMMCFGBase":
                                    mo.VpMMCFGBase = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }
        /// <summary>
        /// Copies vpPchUsb30Mode. ApplyBiosSettings calls this only at Version203d or later on a C
        /// rack series.
        /// </summary>
        private ManagedObject ConfigureBiosVfPchUsb30Mode()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfPchUsb30Mode").FirstOrDefault();
                if (node != null)
                {
                    BiosVfPchUsb30Mode mo = new BiosVfPchUsb30Mode();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpPchUsb30Mode":
                                    mo.VpPchUsb30Mode = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Builds the SATA mode token from vpSataModeSelect under the same Version203d gate as the
        /// USB 3.0 mode token; it is the last BIOS token added before the request is sent.
        /// </summary>
        private ManagedObject ConfigureBiosVfSataModeSelect()
        {
            try
            {
                // Loading the node for editing
                var node = this.ProfileXml.Descendants("biosVfSataModeSelect").FirstOrDefault();
                if (node != null)
                {
                    BiosVfSataModeSelect mo = new BiosVfSataModeSelect();
                    foreach (var attribute in node.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "vpSataModeSelect":
                                    mo.VpSataModeSelect = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName,"Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Turns the sorted precision boot XML into an LsbootDevPrecision object with one child per
        /// recognised device element. The type attribute of each child picks its builder. Returns
        /// null when no lsbootDevPrecision element is found; empty or malformed input makes
        /// XDocument.Load throw to the caller, which is the outer catch of RunConfigurationTask.
        /// </summary>
        private ManagedObject ApplyPrecisionBootOrder(string sortedPrecisionBoorOrder)
        {
            XDocument xDocument = XDocument.Load(new StringReader(sortedPrecisionBoorOrder));
            XElement lsbootDevPrecision = xDocument.Descendants("lsbootDevPrecision").FirstOrDefault();            
            LsbootDevPrecision precisionBootOrderMo= null;
            if(lsbootDevPrecision!=null)
            {
                // Only dn, rebootOnUpdate, reapply and configuredBootMode are copied from the
                // root; its status and rn are not, and empty values are skipped.
                precisionBootOrderMo = new LsbootDevPrecision();
                foreach(var attribute in lsbootDevPrecision.Attributes())
                {
                    if(!string.IsNullOrEmpty(attribute.Value))
                    {
                        switch(attribute.Name.ToString())
                        {
                            case "dn":
                                precisionBootOrderMo.Dn = attribute.Value;
                                break;                           
                            case "rebootOnUpdate":
                                precisionBootOrderMo.RebootOnUpdate = attribute.Value;
                                break;
                            case "reapply":
                                precisionBootOrderMo.Reapply = attribute.Value;
                                break;
                            case "configuredBootMode":
                                precisionBootOrderMo.ConfiguredBootMode = attribute.Value;
                                break;
                        }
                    }
                }

                // Children are visited in document order, which GetSortedBootOrderXml already made
                // ascending by order, so devices are added in boot order.
                foreach(XElement bootDeviceNode in lsbootDevPrecision.Elements())
                {
                    // Each device element needs a type attribute. Matching against the enum names
                    // ignores case, and a type that matches none fails TryParse, so that device is
                    // skipped without a log entry.
                    if (Enum.TryParse(bootDeviceNode.Attribute("type").Value, true, out EnumPrecisionBootDevice bootDevice))
                    {
                        switch (bootDevice)
                        {
                            case EnumPrecisionBootDevice.hdd:
                                ManagedObject hddmo = this.ConfigureLsbootHdd(bootDeviceNode);
                                if(hddmo==null)
                                {
                                    // continue moves straight to the next device element, so a
                                    // device whose builder returned null is left out of the
                                    // request.
                                    continue;
                                }
                                precisionBootOrderMo.AddChild(hddmo);
                                break;
                            case EnumPrecisionBootDevice.iscsi:
                                ManagedObject iscsimo = this.ConfigureLsbootIscsi(bootDeviceNode);
                                if (iscsimo == null)
                                {
                                    continue;
                                }
                                precisionBootOrderMo.AddChild(iscsimo);
                                break;
                            // The PchStorage and nvme types share the LsbootPchStorage builder, so
                            // both become the same object type.
                            case EnumPrecisionBootDevice.PchStorage:
                            case EnumPrecisionBootDevice.nvme:
                                ManagedObject pchstoragemo = this.ConfigureLsbootPchStorage(bootDeviceNode);
                                if (pchstoragemo == null)
                                {
                                    continue;
                                }
                                precisionBootOrderMo.AddChild(pchstoragemo);
                                break;
                            case EnumPrecisionBootDevice.pxe:
                                ManagedObject pxemo = this.ConfigureLsbootPxe(bootDeviceNode);
                                if (pxemo == null)
                                {
                                    continue;
                                }
                                precisionBootOrderMo.AddChild(pxemo);
                                break;
                            case EnumPrecisionBootDevice.san:
                                ManagedObject sanmo = this.ConfigureLsbootSan(bootDeviceNode);
                                if (sanmo == null)
                                {
                                    continue;
                                }
                                precisionBootOrderMo.AddChild(sanmo);
                                break;
                            case EnumPrecisionBootDevice.sd:
                                ManagedObject sdmo = this.ConfigureLsbootSd(bootDeviceNode);
                                if (sdmo == null)
                                {
                                    continue;
                                }
                                precisionBootOrderMo.AddChild(sdmo);
                                break;    
                            case EnumPrecisionBootDevice.uefishell:
                                ManagedObject uefishellmo = this.ConfigureLsbootUefiShell(bootDeviceNode);
                                if (uefishellmo == null)
                                {
                                    continue;
                                }
                                precisionBootOrderMo.AddChild(uefishellmo);
                                break;
                            case EnumPrecisionBootDevice.usb:
                                ManagedObject usbmo = this.ConfigureLsbootUsb(bootDeviceNode);
                                if (usbmo == null)
                                {
                                    continue;
                                }
                                precisionBootOrderMo.AddChild(usbmo);
                                break;
                            case EnumPrecisionBootDevice.vmedia:
                                ManagedObject vmediamo = this.ConfigureLsbootVMedia(bootDeviceNode);
                                if (vmediamo == null)
                                {
                                    continue;
                                }
                                precisionBootOrderMo.AddChild(vmediamo);
                                break;
                        }
                    }                    
                }
            }
            // Null only when no lsbootDevPrecision element was found; an element with no
            // recognised devices still returns an object with no children.
            return precisionBootOrderMo;
        }
        /// <summary>
        /// Builds an LsbootHdd boot device from one precision profile element, copying name, type,
        /// subtype, slot, order, state, status, rn and dn. Unlike the BIOS builders it receives its
        /// element from ApplyPrecisionBootOrder instead of searching ProfileXml, and it copies rn
        /// as well. Returns null only for a null element or a caught exception.
        /// </summary>
        private ManagedObject ConfigureLsbootHdd(XElement lsbootHddNode)
        {
            try
            {
                if (lsbootHddNode != null)
                {
                    LsbootHdd mo = new LsbootHdd();
                    foreach (var attribute in lsbootHddNode.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "name":
                                    mo.Name = attribute.Value;
                                    break;
                                case "type":
                                    mo.Type = attribute.Value;
                                    break;
                                case "subtype":
                                    mo.Subtype = attribute.Value;
                                    break;
                                case "slot":
                                    mo.Slot = attribute.Value;
                                    break;
                                case "order":
                                    // Order is parsed as an unsigned integer: "2" gives 2, while
                                    // "-1", "2.5" or "first" fail TryParse and assign 0.
                                    uint.TryParse(attribute.Value, out uint order);
                                    mo.Order = order;
                                    break;
                                case "state":
                                    mo.State = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                                case "rn":
                                    mo.Rn = attribute.Value;
                                    break;
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName, "Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Builds a PXE boot device; besides the fields the disk builder copies, it also takes
        /// port. A null return makes ApplyPrecisionBootOrder skip this device.
        /// </summary>
        private ManagedObject ConfigureLsbootPxe(XElement lsbootPxeNode)
        {
            try
            {
                if (lsbootPxeNode != null)
                {
                    LsbootPxe mo = new LsbootPxe();
                    foreach (var attribute in lsbootPxeNode.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "name":
                                    mo.Name = attribute.Value;
                                    break;
                                case "type":
                                    mo.Type = attribute.Value;
                                    break;
                                case "subtype":
                                    mo.Subtype = attribute.Value;
                                    break;
                                case "slot":
                                    mo.Slot = attribute.Value;
                                    break;
                                case "port":
                                    mo.Port = attribute.Value;
                                    break;
                                case "order":
                                    // Same order parsing as the disk builder: a failed parse still
                                    // assigns 0 rather than leaving the property unset.
                                    uint.TryParse(attribute.Value, out uint order);
                                    mo.Order = order;
                                    break;
                                case "state":
                                    mo.State = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                                case "rn":
                                    mo.Rn = attribute.Value;
                                    break;
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;

                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName, "Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Builds a SAN boot device with name, type, subtype, slot, lun, order, state, status, rn
        /// and dn; lun is kept as a string.
        /// </summary>
        private ManagedObject ConfigureLsbootSan(XElement lsbootSanNode)
        {
            try
            {
                if (lsbootSanNode != null)
                {
                    LsbootSan mo = new LsbootSan();
                    foreach (var attribute in lsbootSanNode.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "name":
                                    mo.Name = attribute.Value;
                                    break;
                                case "type":
                                    mo.Type = attribute.Value;
                                    break;
                                case "subtype":
                                    mo.Subtype = attribute.Value;
                                    break;
                                case "slot":
                                    mo.Slot = attribute.Value;
                                    break;
                                case "lun":
                                    mo.Lun = attribute.Value;
                                    break;
                                case "order":
                                    uint.TryParse(attribute.Value, out uint order);
                                    mo.Order = order;
                                    break;
                                case "state":
                                    mo.State = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                                case "rn":
                                    mo.Rn = attribute.Value;
                                    break;
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName, "Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Builds an iSCSI boot device; it copies the same attributes as the PXE builder, slot and
        /// port included.
        /// </summary>
        private ManagedObject ConfigureLsbootIscsi(XElement lsbootIscsiNode)
        {
            try
            {
                if (lsbootIscsiNode != null)
                {
                    LsbootIscsi mo = new LsbootIscsi();
                    foreach (var attribute in lsbootIscsiNode.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "name":
                                    mo.Name = attribute.Value;
                                    break;
                                case "type":
                                    mo.Type = attribute.Value;
                                    break;
                                case "subtype":
                                    mo.Subtype = attribute.Value;
                                    break;
                                case "slot":
                                    mo.Slot = attribute.Value;
                                    break;
                                case "port":
                                    mo.Port = attribute.Value;
                                    break;
                                case "order":
                                    uint.TryParse(attribute.Value, out uint order);
                                    mo.Order = order;
                                    break;
                                case "state":
                                    mo.State = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                                case "rn":
                                    mo.Rn = attribute.Value;
                                    break;
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName, "Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Builds an SD card boot device; there is no slot or port case, so such attributes in the
        /// profile are ignored.
        /// </summary>
        private ManagedObject ConfigureLsbootSd(XElement lsbootSdNode)
        {
            try
            {
                if (lsbootSdNode != null)
                {
                    LsbootSd mo = new LsbootSd();
                    foreach (var attribute in lsbootSdNode.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "name":
                                    mo.Name = attribute.Value;
                                    break;
                                case "type":
                                    mo.Type = attribute.Value;
                                    break;
                                case "subtype":
                                    mo.Subtype = attribute.Value;
                                    break;
                                case "order":
                                    // An order value that is not a non-negative integer, such as
                                    // "-3", is assigned as 0.
                                    uint.TryParse(attribute.Value, out uint order);
                                    mo.Order = order;
                                    break;
                                case "state":
                                    mo.State = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                                case "rn":
                                    mo.Rn = attribute.Value;
                                    break;
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                            }
                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName, "Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Builds a USB boot device with the same set of copied attributes as the SD builder.
        /// </summary>
        private ManagedObject ConfigureLsbootUsb(XElement lsbootUsbNode)
        {
            try
            {
                if (lsbootUsbNode != null)
                {
                    LsbootUsb mo = new LsbootUsb();
                    foreach (var attribute in lsbootUsbNode.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "name":
                                    mo.Name = attribute.Value;
                                    break;
                                case "type":
                                    mo.Type = attribute.Value;
                                    break;
                                case "subtype":
                                    mo.Subtype = attribute.Value;
                                    break;
                                case "order":
                                    uint.TryParse(attribute.Value, out uint order);
                                    mo.Order = order;
                                    break;
                                case "state":
                                    mo.State = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                                case "rn":
                                    mo.Rn = attribute.Value;
                                    break;
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                            }

                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName, "Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Builds a virtual media boot device, which also copies access. On this precision path
        /// access comes from the profile, while the legacy path reads read-write or read-only from
        /// the server's current objects.
        /// </summary>
        private ManagedObject ConfigureLsbootVMedia(XElement lsbootVMediaNode)
        {
            try
            {
                if (lsbootVMediaNode != null)
                {
                    LsbootVMedia mo = new LsbootVMedia();
                    foreach (var attribute in lsbootVMediaNode.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "name":
                                    mo.Name = attribute.Value;
                                    break;
                                case "type":
                                    mo.Type = attribute.Value;
                                    break;
                                case "subtype":
                                    mo.Subtype = attribute.Value;
                                    break;
                                case "access":
                                    mo.Access = attribute.Value;
                                    break;
                                case "order":
                                    uint.TryParse(attribute.Value, out uint order);
                                    mo.Order = order;
                                    break;
                                case "state":
                                    mo.State = attribute.Value;
                                    break;
                                case "rn":
                                    mo.Rn = attribute.Value;
                                    break;
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                            }

                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName, "Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Builds the storage device object used for both the PchStorage and nvme types; it copies
        /// lun but has no subtype or slot case.
        /// </summary>
        private ManagedObject ConfigureLsbootPchStorage(XElement lsbootPchStorageNode)
        {
            try
            {
                if (lsbootPchStorageNode != null)
                {
                    LsbootPchStorage mo = new LsbootPchStorage();
                    foreach (var attribute in lsbootPchStorageNode.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "name":
                                    mo.Name = attribute.Value;
                                    break;
                                case "type":
                                    mo.Type = attribute.Value;
                                    break;
                                case "lun":
                                    mo.Lun = attribute.Value;
                                    break;
                                case "order":
                                    uint.TryParse(attribute.Value, out uint order);
                                    mo.Order = order;
                                    break;
                                case "state":
                                    mo.State = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                                case "rn":
                                    mo.Rn = attribute.Value;
                                    break;
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                            }

                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName, "Exception in method:", e);
            }

            return null;
        }

        /// <summary>
        /// Builds a UEFI shell boot device, which takes only name, type, order, state, status, rn
        /// and dn.
        /// </summary>
        private ManagedObject ConfigureLsbootUefiShell(XElement lsbootUefiShellNode)
        {
            try
            {
                if (lsbootUefiShellNode != null)
                {
                    LsbootUefiShell mo = new LsbootUefiShell();
                    foreach (var attribute in lsbootUefiShellNode.Attributes())
                    {
                        if (!string.IsNullOrEmpty(attribute.Value))
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "name":
                                    mo.Name = attribute.Value;
                                    break;
                                case "type":
                                    mo.Type = attribute.Value;
                                    break;
                                case "order":
                                    uint.TryParse(attribute.Value, out uint order);
                                    mo.Order = order;
                                    break;
                                case "state":
                                    mo.State = attribute.Value;
                                    break;
                                case "status":
                                    mo.Status = attribute.Value;
                                    break;
                                case "rn":
                                    mo.Rn = attribute.Value;
                                    break;
                                case "dn":
                                    mo.Dn = attribute.Value;
                                    break;
                            }

                        }
                    }

                    return mo;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName, "Exception in method:", e);
            }

            return null;
        }

    }
}
