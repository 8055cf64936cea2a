/*
 * Reads inventory and configuration from a server's management controller over its XML API, and
 * issues a few control operations, all through static methods. The read methods each open their
 * own session through Login, resolve one or more managed-object classes with
 * MethodFactory.ConfigResolveClass, map the results into inventory objects or XML profile strings,
 * and log out in a finally block. The power, boot-order and virtual-media methods instead use a
 * session the caller already opened and leave it open. Failures are logged and reported as a false
 * result, a null object, an empty string or a status message rather than thrown. The profile
 * builders rewrite the controller's XML (dn paths, status attributes, empty attributes) before
 * returning it, and the VIC builder keeps its working document in the static VicDoc field.
 */
using Calranex.Imc;
using Calranex.Integration.Common;
using Calranex.Integration.Types;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace Calranex.Integration.XMLAPIUtils
{
    /// <summary>
    /// This class holds the methods which are used to Get the server information.
    /// </summary>
    public static class XMLAPIUtils
    {
        /// <summary>
        /// DN of the single virtual-media mapping entry. Mount and unmount both address it, and a
        /// mount first deletes whatever mapping sits there.
        /// </summary>
        private const string VIRTUALMEDIADN = "sys/svc-ext/vmedia-svc/vmmap-sccm";

        /// <summary>
        /// Mapping type written into CommVMediaMap.Map when a share is mounted.
        /// </summary>
        private const string CIFS_SHARE = "cifs";

        /// <summary>
        /// Volume name given to the mapping on both mount and unmount, so the delete names the same
        /// volume the mount created.
        /// </summary>
        private const string STR_SCCM = "sccm";

        /// <summary>
        /// Also used as the last segment of the boot-policy DN, so SetFirstBootDevice(handle,
        /// DEVICE_LAN) writes to sys/rack-unit-1/boot-policy/lan-read-only.
        /// </summary>
        public const string DEVICE_LAN = "lan-read-only";

        /// <summary>
        /// Matched by SetFirstBootDevice to build an LsbootVirtualMedia entry at
        /// sys/rack-unit-1/boot-policy/vm-read-only.
        /// </summary>
        public const string DEVICE_VMEDIA = "vm-read-only";

        /// <summary>
        /// Built by GetVicAdaptorConfigurationProfileData, which replaces it with a new instance on
        /// each run where the adapter query succeeds; no other method reads it.
        /// </summary>
        private static XmlDocument VicDoc;

        /// <summary>
        /// Gets the Calranex GARVILIA device information using the given CIMCIP and credentials
        /// </summary>
        /// <param name="garviliaIP">GARVILIA IP</param>
        /// <param name="garviliaCredInfo">GARVILIA credentials</param>
        /// <param name="errorString">Error message if the information could not be read</param>
        /// <returns></returns>
        public static CalranexUCSServerInformation GetCalranexSystemInformation(string garviliaIP,
            GARVILIACredentials garviliaCredInfo, out string errorString)
        {
            GARVILIAApplicationLogger.Instance.LogInfo(garviliaIP,
                "Logging in to the server for getting information");
            
            // The result object is created only after the three class queries have run, so a
            // failure during any query returns null together with the error message.
            CalranexUCSServerInformation serverInformation = null;
            errorString = string.Empty;
            // Left null, not empty, when neither adapter class reports an interface, so callers
            // can see a null MACAddresses list.
            List<string> macAddresses = null;

            // Login returns null instead of throwing, and the if below turns that null into the
            // login error message.
            ImcHandle sessionHandle = Login(garviliaIP, garviliaCredInfo);
            try
            {
                if (sessionHandle != null)
                {
                    GARVILIAApplicationLogger.Instance.LogInfo(garviliaIP,
                         "Logging in to the server is successful getting information now");
                    
                    // Non-hierarchical resolve of the rack unit. Only the first returned unit is
                    // kept; it supplies serial, vendor, model, name and UUID.
                    ConfigResolveClass configResolveClass =
                        MethodFactory.ConfigResolveClass(sessionHandle, ComputeRackUnit.ClassId, "false", null);

                    ComputeRackUnit computeUnit = null;

                    // The loop stops after its first pass, so any further rack units are ignored.
                    foreach (ComputeRackUnit unit in configResolveClass.OutConfigs.GetChild<ComputeRackUnit>())
                    {
                        computeUnit = unit;
                        break;
                    }

                    // Hierarchical resolve of host Ethernet interfaces. The external-interface
                    // class below is queried only when this one returns nothing.
                    configResolveClass = MethodFactory.ConfigResolveClass(sessionHandle,
                        NetworkAdapterEthIf.ClassId,
                      "true", null);

                    // Each MAC is added in the order the controller returns it; duplicates are
                    // kept.
                    List<NetworkAdapterEthIf> NwAdaptorEth = new List<NetworkAdapterEthIf>(configResolveClass.OutConfigs.GetChild<NetworkAdapterEthIf>());
                    if (NwAdaptorEth.Count > 0)
                    {
                        foreach (var Mac in NwAdaptorEth)
                        {
                            if (macAddresses == null)
                            {
                                macAddresses = new List<string>();
                            }

                            macAddresses.Add(Mac.Mac);

                        }
                    }
                    else
                    {
                        // Fallback source of MAC addresses, used only when no NetworkAdapterEthIf
                        // objects were found.
                        configResolveClass = MethodFactory.ConfigResolveClass(sessionHandle,
                                              AdaptorExtEthIf.ClassId,
                                              "true", null);
                        List<AdaptorExtEthIf> networks = new List<AdaptorExtEthIf>(configResolveClass.OutConfigs.GetChild<AdaptorExtEthIf>());
                        foreach (AdaptorExtEthIf network in networks)
                        {
                            if (macAddresses == null)
                            {
                                macAddresses = new List<string>();
                            }
                            macAddresses.Add(network.Mac);
                        }
                    }

                    // The first management interface supplies the controller's own gateway, IP,
                    // MAC and subnet mask for GARVILIAInformation.
                    configResolveClass = MethodFactory.ConfigResolveClass(sessionHandle,
                        MgmtIf.ClassId,
                       "true", null);

                    MgmtIf garvilia = null;
                    foreach (MgmtIf unit in configResolveClass.OutConfigs.GetChild<MgmtIf>())
                    {
                        garvilia = unit;
                        break;
                    }

                    serverInformation = new CalranexUCSServerInformation();

                    serverInformation.SerialTag = computeUnit.Serial;
                    // Credentials and port come from the caller's input, not from the controller,
                    // and the port is stored as text.
                    serverInformation.UserName = garviliaCredInfo.UserName;
                    serverInformation.Password = garviliaCredInfo.Password;
                    serverInformation.Port = garviliaCredInfo.PortNumber.ToString();
                    serverInformation.IsSecure = garviliaCredInfo.IsSecure;

                    serverInformation.GARVILIAInformation = new GARVILIAInterface()
                                                {
                                                    Gateway = garvilia.ExtGw,
                                                    IPAddress = garvilia.ExtIp,
                                                    MACAddress = garvilia.Mac,
                                                    SubnetMask = garvilia.ExtMask
                                                };
                    serverInformation.Manufacturer = computeUnit.Vendor;
                    // The model is split on hyphens so the branches below can rebuild a model name
                    // from whichever segment names the platform.
                    var smbName = computeUnit.Model.Split('-').ToArray();

                    if (smbName != null)
                    {
                        // Example: a model starting with C260 and a name of "Rack Server 42" split
                        // into three words and give "UCSC-C260-42". A name with any other word
                        // count leaves Model unset.
                        if (String.Compare(smbName[0], "C260", true) == 0)
                        {
                            var serial = computeUnit.Name.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                            if (serial != null && serial.Length == 3 && !string.IsNullOrEmpty(serial[2]))
                            {
                                serverInformation.Model = string.Format("UCSC-{0}-{1}", smbName[0], serial[2]);
                            }
                        }
                        else if (smbName.Length == 4 && String.Compare(smbName[3], "C460", true) == 0)
                        {
                            // Needs exactly four segments with C460 last. For example,
                            // "A-B-7-C460" becomes "UCSC-C460-7".
                            serverInformation.Model = string.Format("UCSC-{0}-{1}", smbName[3], smbName[2]);
                        }
                        else if ( sessionHandle.GetRackSeries() == RackSeries.Ucsc &&  computeUnit.Model.ToUpper().Contains("M4"))
                        {
                            // Reached for the Ucsc rack series when the upper-cased model contains
                            // M4. Uses the first three segments, so "AB-C1-M4L" becomes
                            // "AB-C1M4-M4L".
                            serverInformation.Model = string.Format("{0}-{1}M4-{2}", smbName[0], smbName[1], smbName[2]);
                        }
                        else
                        {
                            // Any other model is kept exactly as reported.
                            serverInformation.Model = computeUnit.Model;
                        }

                    }

                    serverInformation.Name = computeUnit.Name;
                    // E-series servers are modules (the site groups them as blades), the others are rack units
                    serverInformation.FormFactor = sessionHandle.GetRackSeries() == RackSeries.Ucse ? "Blade" : "Rack";
                    // The rack unit's UUID is stored as the SMBIOS GUID.
                    serverInformation.SMBIOSGUID = computeUnit.Uuid;
                    serverInformation.MACAddresses = macAddresses;

                }
                else
                {
                    // Login failures and exceptions return the same message, so only the log tells
                    // them apart.
                    errorString = "Unable to login to Calranex IMC";
                    GARVILIAApplicationLogger.Instance.LogError(garviliaIP,
                        "Login handle failed: " + errorString);
                }
            }
            catch (Exception exc)
            {
                errorString = "Unable to login to Calranex IMC";
                GARVILIAApplicationLogger.Instance.LogError(garviliaIP,
                    "Exception in method" + exc.Message, exc);
            }
            finally
            {
                // Logout runs only for a handle whose session is still valid, so a session that
                // has already ended is not logged out again.
                if (sessionHandle != null)
                {
                    if (sessionHandle.IsSessionValid())
                    {
                        sessionHandle.Logout(null);
                    }
                }
            }

            return serverInformation;
        }

        /// <summary>
        /// Login to the server
        /// </summary>
        /// <param name="garviliaIP"></param>
        /// <param name="garviliaCredInfo"></param>
        public static ImcHandle Login(string garviliaIP, GARVILIACredentials garviliaCredInfo)
        {
            GARVILIAApplicationLogger.Instance.LogInfo(garviliaIP,
                "Logging in to the server for getting information");

            // Returns a logged-in handle, or null when the session is not valid after Login or
            // when Login throws. Callers test for null rather than catching exceptions.
            ImcHandle sessionHandle = new ImcHandle();
            try
            {
                ServerCertificateHandling.InvalidCertificateAction = InvalidCertificateHandling.Continue;
                sessionHandle.Login(garviliaIP, garviliaCredInfo.UserName,
                    garviliaCredInfo.SecurePassword, !garviliaCredInfo.IsSecure, garviliaCredInfo.PortNumber, null);

                if (sessionHandle != null && sessionHandle.IsSessionValid())
                {
                    GARVILIAApplicationLogger.Instance.LogInfo(garviliaIP,
                         "Login Successfull!");
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogInfo(garviliaIP,
                        "Login Failed!");
                    // A handle that connected but holds no valid session is dropped, so callers
                    // get the same null as they would for an exception.
                    sessionHandle = null;
                }
            }
            catch (Exception exc)
            {
                sessionHandle = null;
                GARVILIAApplicationLogger.Instance.LogError(garviliaIP,
                    "Exception in method" + exc.Message, exc);
            }

            return sessionHandle;
        }

        /// <summary>
        /// Power cycles the given server and reboots it.
        /// </summary>
        /// <param name="sessionHandle"></param>
        /// <returns></returns>
        public static bool PowerCycleServer(ImcHandle sessionHandle)
        {
            // Works on a session the caller opened and does not log it out. Returns true only when
            // ConfigConfMo reports error code 0 and nothing throws.
            bool flag = true;
            try
            {

                ConfigConfig configConfig = new ConfigConfig();
                ConfigConfMo configConfMo;

                // The change targets the fixed DN sys/rack-unit-1, so only that rack unit is
                // reset, with hard-reset-immediate as the admin power value.
                configConfig.AddChild(new ComputeRackUnit()
                {
                    Dn = "sys/rack-unit-1",
                    AdminPower = "hard-reset-immediate"
                });

                // power cycle the server
                configConfMo = MethodFactory.ConfigConfMo(sessionHandle,
                    "sys/rack-unit-1", configConfig, "false", (x) =>
                    {
                        // Each message the request hands back is written at debug level with an
                        // empty server name.
                        GARVILIAApplicationLogger.Instance.LogDebug(string.Empty, x);
                    });

                // A nonzero error code is logged together with its description, and false is
                // returned without retrying.
                if (configConfMo.ErrorCode != 0)
                {
                    flag = false;
                    GARVILIAApplicationLogger.Instance.LogError(sessionHandle.Name,
                        "Unable to power cycle server. " + "\n" + "Error Code: " + configConfMo.ErrorCode + "\n"
                        + "Error Description: " + configConfMo.ErrorDescr);
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogInfo(sessionHandle.Name,
                        "Successfully power cycled server.");
                }

            }
            catch (Exception exc)
            {
                GARVILIAApplicationLogger.Instance.LogError(sessionHandle.Name,
                     "Exception in method" + exc.Message, exc);
                flag = false;
            }

            return flag;

        }

        /// <summary>
        /// Sets the given device as the first boot device
        /// </summary>
        /// <param name="sessionHandle"></param>
        /// <param name="deviceName"></param>
        /// <returns></returns>
        public static bool SetFirstBootDevice(ImcHandle sessionHandle, string deviceName)
        {
            // Uses the caller's session. Returns true only when the controller accepts the change
            // with error code 0.
            bool flag = true;
            try
            {
                GARVILIAApplicationLogger.Instance.LogInfo(sessionHandle.Name,
                    "Setting the first boot device to ", deviceName);

                ConfigConfig configConfig = new ConfigConfig();

                // Dn of the boot device
                string deviceDn = string.Format("sys/rack-unit-1/boot-policy/{0}", deviceName);

                // Ordinal, case-sensitive match against the two public constants. For any other
                // name no child is added, but the request is still sent to deviceDn.
                if (string.Compare(deviceName, DEVICE_VMEDIA) == 0)
                {
                    // Order 1 puts the device first in the boot policy; virtual media is also
                    // given read-only access.
                    configConfig.AddChild(new LsbootVirtualMedia()
                    {
                        Dn = deviceDn,
                        Order = "1",
                        Access = "read-only"

                    });
                }
                else if (string.Compare(deviceName, DEVICE_LAN) == 0)
                {
                    configConfig.AddChild(new LsbootLan()
                    {
                        Dn = deviceDn,
                        Order = "1"

                    });
                }

                // The request is sent hierarchically to the device's own DN, not to the
                // boot-policy DN.
                ConfigConfMo configConfMo;
                // system/..../device;
                configConfMo = MethodFactory.ConfigConfMo(sessionHandle, deviceDn,
                    configConfig, "true", null);

                if (configConfMo.ErrorCode != 0)
                {
                    flag = false;
                    GARVILIAApplicationLogger.Instance.LogError(sessionHandle.Name,
                        "Unable to set the boot order. " + "\n" + "Error Code: " + configConfMo.ErrorCode + "\n"
                        + "Error Description: " + configConfMo.ErrorDescr);
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogInfo(sessionHandle.Name,
                        "Successfully set the first boot device.");
                }

            }
            catch (Exception exc)
            {
                GARVILIAApplicationLogger.Instance.LogError(sessionHandle.Name,
                     "Exception in method" + exc.Message, exc);
                flag = false;
            }

            return flag;

        }

        /// <summary>
        /// Mount the virtual media i.e. the SCCM ISO Image.
        /// </summary>
        /// <param name="sessionHandle"></param>
        /// <param name="shareInfo"></param>
        /// <returns></returns>
        public static bool MountVirtualMedia(ImcHandle sessionHandle, ShareInformation shareInfo)
        {
            // Blocks about ten seconds after a successful map, plus about ten more when the
            // preliminary unmount succeeds. The result is true unless the map request fails, some
            // mapping reports a status other than OK, or something throws.
            bool flag = true;
            try
            {
                // first unmount
                GARVILIAApplicationLogger.Instance.LogInfo(sessionHandle.Name,
                     "Unmounting vmedia mapping if any");

                // Clears any previous mapping at the same DN first. A failed unmount is only
                // logged and does not stop the mount.
                bool result = UnMountVirtualMedia(sessionHandle);

                if (!result)
                {
                    GARVILIAApplicationLogger.Instance.LogInfo(sessionHandle.Name,
                     "Unmounting vmedia mapping failed ignore and continue");
                }

                GARVILIAApplicationLogger.Instance.LogInfo(sessionHandle.Name,
                     "Mounting the virtual media now from " + shareInfo.SharePath);


                ConfigConfig configConfig = new ConfigConfig();


                // Backslashes in ShareName become forward slashes, so share\folder is sent as
                // share/folder. The mount options are comma-separated key=value pairs built from
                // the share credentials.
                configConfig.AddChild(new CommVMediaMap()
                {
                    Dn = VIRTUALMEDIADN,
                    Map = CIFS_SHARE,
                    RemoteFile = shareInfo.FileName,
                    RemoteShare = shareInfo.ShareName.Replace("\\", "/"),// dont pass host name dont type 
                    // cast the file name might drop some files.
                    VolumeName = STR_SCCM,
                    MountOptions = string.Format("username={0},password={1}",
                    shareInfo.UserName, shareInfo.Password)
                });


                ConfigConfMo configConfMo;

                // Sent hierarchically to VIRTUALMEDIADN, the same DN that UnMountVirtualMedia
                // deletes.
                configConfMo = MethodFactory.ConfigConfMo(sessionHandle,
                     VIRTUALMEDIADN, configConfig, "true", null);

                // A rejected map request returns false right away, with no wait and no status
                // check.
                if (configConfMo.ErrorCode != 0)
                {
                    flag = false;
                    GARVILIAApplicationLogger.Instance.LogError(sessionHandle.Name,
                        "Map vmedia command failed. " + "\n" + "Error Code: " + configConfMo.ErrorCode + "\n"
                        + "Error Description: " + configConfMo.ErrorDescr);
                }
                else
                {

                    GARVILIAApplicationLogger.Instance.LogInfo(sessionHandle.Name,
                       "Successfully issued a command to mount the Virtual Media." + shareInfo.SharePath);

                    // 10 secs ...
                    Thread.Sleep(10000);

                    // The status check runs once after the fixed ten-second wait, with no polling.
                    // A mapping that does not report OK at that moment makes the result false.
                    GARVILIAApplicationLogger.Instance.LogInfo(sessionHandle.Name,
                        "Checking ther status of the mouting now");

                    // check if its mounted ok
                    // we can check it by the 
                    // sys/svc-ext/vmedia-svc/vmmap-sccm element's mapping status 
                    // if it is OK we are good..
                    ConfigResolveClass configResolveClass =
                      MethodFactory.ConfigResolveClass(sessionHandle, CommVMediaMap.ClassId, "false", null);

                    // Every CommVMediaMap object is checked, not only the one at VIRTUALMEDIADN,
                    // so any mapping outside the OK state makes the result false. If the resolve
                    // itself returns an error, the result stays true.
                    if (configResolveClass.ErrorCode == 0)
                    {
                        foreach (CommVMediaMap vmMap in configResolveClass.OutConfigs.GetChild<CommVMediaMap>())
                        {
                            // The comparison ignores case, so "ok" also counts as mounted.
                            if (string.Compare(vmMap.MappingStatus, "OK", true) == 0)
                            {
                                GARVILIAApplicationLogger.Instance.LogInfo(sessionHandle.Name,
                                      "Successfully mounted the Virtual Media." + shareInfo.SharePath);
                            }
                            else
                            {
                                GARVILIAApplicationLogger.Instance.LogInfo(sessionHandle.Name,
                                     "Unable to mount the Virtual Media : " + vmMap.MappingStatus);
                                flag = false;
                            }
                        }
                    }

                }

            }
            catch (Exception exc)
            {
                GARVILIAApplicationLogger.Instance.LogError(sessionHandle.Name,
                     "Exception in method" + exc.Message, exc);
                flag = false;
            }

            return flag;
        }

        /// <summary>
        /// Unmounts the mounted virtual media
        /// </summary>
        /// <param name="sessionHandle"></param>
        /// <returns></returns>
        public static bool UnMountVirtualMedia(ImcHandle sessionHandle)
        {
            // Deletes the mapping at VIRTUALMEDIADN on the caller's session. Returns false on a
            // nonzero error code or an exception.
            bool flag = true;
            try
            {
                ConfigConfig configConfig = new ConfigConfig();


                // A status of deleted, with the same DN and volume name the mount used, removes
                // that mapping.
                configConfig.AddChild(new CommVMediaMap()
                {
                    Dn = VIRTUALMEDIADN,
                    Status = "deleted",
                    VolumeName = STR_SCCM

                });


                ConfigConfMo configConfMo =
                    MethodFactory.ConfigConfMo(sessionHandle, VIRTUALMEDIADN, configConfig,
                    "true", (x) =>
                    {
                        GARVILIAApplicationLogger.Instance.LogDebug(string.Empty, x);
                    });

                // On an error code no wait follows, so MountVirtualMedia continues at once.
                if (configConfMo.ErrorCode != 0)
                {
                    flag = false;
                    GARVILIAApplicationLogger.Instance.LogError(sessionHandle.Name,
                       "Unable to delete the vmedia mapping " + "\n" + "ErrorCode:" + configConfMo.ErrorCode
                       + "\n" + "Error Description: " + configConfMo.ErrorDescr);
                }
                else
                {

                    // After a successful delete the thread waits ten seconds before returning, so
                    // a mount that follows in MountVirtualMedia starts only after that pause.
                    GARVILIAApplicationLogger.Instance.LogInfo(sessionHandle.Name,
                      "Successfully deleted the vmedia mapping.");

                    // 10 Secs
                    Thread.Sleep(10000);
                }

            }
            catch (Exception exc)
            {
                GARVILIAApplicationLogger.Instance.LogError(sessionHandle.Name,
                     "Exception in method" + exc.Message, exc);
                flag = false;
            }

            return flag;
        }

        /// <summary>
        /// Get the hardware inventory of the server using the given CIMCIP and credentials
        /// </summary>
        /// <param name="serverName">Server name used for logging</param>
        /// <param name="garviliaIP">GARVILIA IP Value</param>
        /// <param name="garviliaCredInfo">GARVILIA credentials</param>
        /// <param name="errorString">Error message if the login failed</param>
        /// <returns></returns>
        public static HardwareInventoryDetails GetHardwareInventory(string serverName, string garviliaIP,
            GARVILIACredentials garviliaCredInfo, out string errorString)
        {
            // Opens its own session. Returns null with errorString set when login fails; otherwise
            // returns a HardwareInventoryDetails filled one class at a time. Logout happens in the
            // finally block.
            ImcHandle sessionHandle = Login(garviliaIP, garviliaCredInfo);
            errorString = string.Empty;

            // Created right after login, so an exception in a later query still returns the object
            // with only the sections gathered before it.
            HardwareInventoryDetails techSupportData = null;
            try
            {
                if (sessionHandle != null)
                {
                    // Log In Successful, Get The CPU information now.
                    GARVILIAApplicationLogger.Instance.LogInfo(serverName,
                        "Login Successful. Getting CPU information now..");

                    // Initialize.
                    techSupportData = new HardwareInventoryDetails();
                    techSupportData.ServerName = serverName;
                    // Each section below resolves one class hierarchically and wraps each returned
                    // object. An item is kept only when its wrapper produces a non-empty
                    // SummaryText.
                    ConfigResolveClass configResolveClass = MethodFactory.ConfigResolveClass(sessionHandle,
                        ProcessorUnit.ClassId, "true",
                        (x) =>
                        {
                            GARVILIAApplicationLogger.Instance.LogDebug(serverName, x);
                        });

                    foreach (ProcessorUnit cpu in configResolveClass.OutConfigs.GetChild<ProcessorUnit>())
                    {
                        GARVILIAApplicationLogger.Instance.LogInfo(serverName,
                            "Adding CPU information now..");
                        CpuUnit temp = new CpuUnit();
                        temp.ProcUnit = cpu;
                        // The CPU, PCI, NIC and storage lists are created on the first returned
                        // object even when its summary is empty, so they can end up empty rather
                        // than null. The PSU list is created only once an item is kept.
                        if (techSupportData.CPUInformation == null)
                        {
                            techSupportData.CPUInformation = new List<IHardwareInventory>();
                        }
                        if (!String.IsNullOrEmpty(temp.SummaryText))
                        {
                            techSupportData.CPUInformation.Add(temp);
                        }
                    }

                    // Log In Successful, Get The Power Supply Unit information now.
                    GARVILIAApplicationLogger.Instance.LogInfo(serverName, "Getting PSU information now..");
                    configResolveClass = MethodFactory.ConfigResolveClass(sessionHandle,
                        EquipmentPsu.ClassId, "true",
                        (x) =>
                        {
                            GARVILIAApplicationLogger.Instance.LogDebug(serverName, x);
                        });

                    foreach (EquipmentPsu psu in configResolveClass.OutConfigs.GetChild<EquipmentPsu>())
                    {
                        GARVILIAApplicationLogger.Instance.LogInfo(serverName,
                            "Adding PSU information now..");
                        PowerSupplyUnit temp = new PowerSupplyUnit();
                        temp.PSUnit = psu;
                        // For power supplies the summary is checked before the list exists, so a
                        // server whose supplies all have empty summaries leaves
                        // PowerSupplyInformation null.
                        if (!String.IsNullOrEmpty(temp.SummaryText))
                        {
                            if (techSupportData.PowerSupplyInformation == null)
                            {
                                techSupportData.PowerSupplyInformation = new List<IHardwareInventory>();
                            }
                            techSupportData.PowerSupplyInformation.Add(temp);
                        }
                    }

                    GARVILIAApplicationLogger.Instance.LogInfo(serverName,
                        "Getting PCI Adapter information now..");
                    configResolveClass = MethodFactory.ConfigResolveClass(sessionHandle,
                        PidCatalogPCIAdapter.ClassId,
                        "true",
                        (x) =>
                        {
                            GARVILIAApplicationLogger.Instance.LogDebug(serverName, x);
                        });
                    foreach (PidCatalogPCIAdapter pciAdapter in configResolveClass.OutConfigs.GetChild<PidCatalogPCIAdapter>())
                    {
                        GARVILIAApplicationLogger.Instance.LogInfo(serverName,
                            "Adding PCI Adapter information now..");
                        var tempVar = new PCIAdapter();
                        tempVar.PCIUnit = pciAdapter;
                        if (techSupportData.PCIInformation == null)
                        {
                            techSupportData.PCIInformation = new List<IHardwareInventory>();
                        }
                        if (!String.IsNullOrEmpty(tempVar.SummaryText))
                        {
                            techSupportData.PCIInformation.Add(tempVar);
                        }
                    }

                    GARVILIAApplicationLogger.Instance.LogInfo(serverName,
                        "Getting NIC information now..");
                    configResolveClass = MethodFactory.ConfigResolveClass(sessionHandle,
                        NetworkAdapterUnit.ClassId,
                        "true",
                        (x) =>
                        {
                            GARVILIAApplicationLogger.Instance.LogDebug(serverName, x);
                        });

                    foreach (NetworkAdapterUnit NIC in configResolveClass.OutConfigs.GetChild<NetworkAdapterUnit>())
                    {
                        GARVILIAApplicationLogger.Instance.LogInfo(serverName,
                            "Adding NIC information now..");
                        NetworkAdapter tempVar2 = new NetworkAdapter();
                        tempVar2.NWUnit = NIC;
                        if (techSupportData.NICInformation == null)
                        {
                            techSupportData.NICInformation = new List<IHardwareInventory>();
                        }
                        if (!String.IsNullOrEmpty(tempVar2.SummaryText))
                        {
                            techSupportData.NICInformation.Add(tempVar2);
                        }
                    }

                    GARVILIAApplicationLogger.Instance.LogInfo(serverName,
                        "Getting Storage information now..");
                    configResolveClass = MethodFactory.ConfigResolveClass(sessionHandle,
                        StorageController.ClassId,
                        "true",
                        (x) =>
                        {
                            GARVILIAApplicationLogger.Instance.LogDebug(serverName, x);
                        });

                    foreach (StorageController storageInfo in configResolveClass.OutConfigs.GetChild<StorageController>())
                    {
                        GARVILIAApplicationLogger.Instance.LogInfo(serverName,
                            "Adding Storage information now..");
                        StorageAdapter tempVar3 = new StorageAdapter();
                        tempVar3.StorageInfo = storageInfo;
                        if (techSupportData.StorageInformation == null)
                        {
                            techSupportData.StorageInformation = new List<IHardwareInventory>();
                        }
                        if (!String.IsNullOrEmpty(tempVar3.SummaryText))
                        {
                            techSupportData.StorageInformation.Add(tempVar3);
                        }
                    }

                    GARVILIAApplicationLogger.Instance.LogInfo(serverName,
                        "Getting Memory Summary information now..");
                    // Non-hierarchical resolve of the rack unit. Its first entry supplies total
                    // memory, speed and available memory for either memory branch.
                    configResolveClass = MethodFactory.ConfigResolveClass(sessionHandle,
                        ComputeRackUnit.ClassId,
                        "false",
                        (x) =>
                        {
                            GARVILIAApplicationLogger.Instance.LogDebug(serverName, x);
                        });

                    ComputeRackUnit computeUnit = null;

                    foreach (ComputeRackUnit unit in configResolveClass.OutConfigs.GetChild<ComputeRackUnit>())
                    {
                        computeUnit = unit;
                        break;
                    }

                    // Version 201a or later of the Ucsc series reads memory through a MemoryArray.
                    // Any other controller uses the rack unit's totals and a flat MemoryUnit
                    // query.
                    if (sessionHandle.Version >= _VersionMeta.Version201a && sessionHandle.GetRackSeries() == RackSeries.Ucsc)
                    {
                        GARVILIAApplicationLogger.Instance.LogInfo(serverName,
                         "Getting Memory information now..");
                        configResolveClass = MethodFactory.ConfigResolveClass(sessionHandle,
                            MemoryArray.ClassId,
                            "true",
                            (x) =>
                            {
                                GARVILIAApplicationLogger.Instance.LogDebug(serverName, x);
                            });

                        // Only the first memory array is used. When none is returned, both
                        // MemorySummary and MemoryInformation stay unset.
                        MemoryArray memoryUnit = configResolveClass.OutConfigs.GetChild<MemoryArray>().FirstOrDefault();


                        if (memoryUnit != null)
                        {
                            // Fills the resource template with twelve values in this exact order,
                            // so the template's numbered placeholders must follow the same
                            // argument order.
                            techSupportData.MemorySummary = string.Format(Properties.Resources.MemorySummary,
                              computeUnit.MemorySpeed, memoryUnit.FailedMemory, computeUnit.TotalMemory,
                              memoryUnit.IgnoredMemory, memoryUnit.CurrCapacity, memoryUnit.NumOfIgnoredDimms,
                              memoryUnit.RedundantMemory, memoryUnit.NumOfFailedDimms, memoryUnit.MemoryRASPossible,
                              memoryUnit.MemoryConfiguration, memoryUnit.OverallDIMMStatus, memoryUnit.DimmBlackList);

                            GARVILIAApplicationLogger.Instance.LogInfo(serverName,
                                techSupportData.MemorySummary);

                            // Here the DIMMs come from the array's children, while the other
                            // branch resolves MemoryUnit directly.
                            foreach (MemoryUnit memoryInfo in memoryUnit.GetChild<MemoryUnit>())
                            {
                                GARVILIAApplicationLogger.Instance.LogInfo(serverName,
                                    "Adding Memory information now..");
                                if (techSupportData.MemoryInformation == null)
                                {
                                    techSupportData.MemoryInformation = new List<MemoryUnit>();
                                }
                                techSupportData.MemoryInformation.Add(memoryInfo);
                            }
                        }
                    }
                    else
                    {
                        // Example: TotalMemory 65536 and MemorySpeed 2133 give "Total Memory :
                        // 65536 MB", a newline, " Memory Speed : 2133 Mhz ", a newline, and then
                        // the available memory.
                        techSupportData.MemorySummary = "Total Memory : " + computeUnit.TotalMemory
                        + " MB " + "\n" + " Memory Speed : " + computeUnit.MemorySpeed + " Mhz " + "\n"
                        + " Available Memory : " + computeUnit.AvailableMemory;

                        GARVILIAApplicationLogger.Instance.LogInfo(serverName,
                           "Getting Memory information now..");
                        configResolveClass = MethodFactory.ConfigResolveClass(sessionHandle,
                            MemoryUnit.ClassId,
                            "true",
                            (x) =>
                            {
                                GARVILIAApplicationLogger.Instance.LogDebug(serverName, x);
                            });

                        foreach (MemoryUnit memoryInfo in configResolveClass.OutConfigs.GetChild<MemoryUnit>())
                        {
                            GARVILIAApplicationLogger.Instance.LogInfo(serverName,
                                "Adding Memory information now..");
                            if (techSupportData.MemoryInformation == null)
                            {
                                techSupportData.MemoryInformation = new List<MemoryUnit>();
                            }
                            techSupportData.MemoryInformation.Add(memoryInfo);
                        }
                    }

                    GARVILIAApplicationLogger.Instance.LogInfo(serverName,
                       "Getting TPM information now");

                    configResolveClass = MethodFactory.ConfigResolveClass(sessionHandle,
                        EquipmentTpm.ClassId,
                        "true",
                        (x) =>
                        {
                            GARVILIAApplicationLogger.Instance.LogDebug(serverName, x);
                        });

                    // A TPM resolve error is logged at debug level and replaced by an empty
                    // EquipmentTpm, so TpmInformation is never null once this point is reached.
                    if (configResolveClass.ErrorCode == 0)
                    {
                        techSupportData.TpmInformation = configResolveClass.OutConfigs.GetChild<EquipmentTpm>().FirstOrDefault();
                    }
                    else
                    {
                        GARVILIAApplicationLogger.Instance.LogInfo(serverName,
                           "TPM inventory not available from XMLAPI. Error details below");
                        GARVILIAApplicationLogger.Instance.LogDebug(serverName, "Error Code:", configResolveClass.ErrorCode);
                        GARVILIAApplicationLogger.Instance.LogDebug(serverName, "Error Descrption:", configResolveClass.ErrorDescr);
                        techSupportData.TpmInformation = new EquipmentTpm();
                    }
                }
                else
                {
                    // Only a login failure sets errorString; exceptions are logged and leave it
                    // empty.
                    errorString = "Unable to Login";
                }
            }
            catch (Exception exc)
            {
                GARVILIAApplicationLogger.Instance.LogError(sessionHandle.Name, "Exception", exc);
            }
            finally
            {
                // Logs out any non-null handle without first checking whether its session is
                // valid.
                if (sessionHandle != null)
                {
                    sessionHandle.Logout(null);
                }
            }

            return techSupportData;
        }

        /// <summary>
        /// Launches the KVM console 
        /// </summary>
        /// <param name="garviliaIP"></param>
        /// <param name="is64BitJRE"></param>
        public static string LaunchKVMConsole(string serverName, string garviliaIP,
            GARVILIACredentials garviliaCredInfo, bool is64BitJRE)
        {
            // An empty status means the launcher process was started. Every other outcome returns
            // a message for the user, which is also logged at the end.
            string status = string.Empty;

            // get the Path in which javaws is installed
            string javaExePath = Utilities.GetJavaWSPath(is64BitJRE);

            GARVILIAApplicationLogger.Instance.LogInfo(serverName,
                "JavaWS file location: ", javaExePath);

            // Without a launcher path the method returns before logging in, so no session is
            // opened.
            if (string.IsNullOrEmpty(javaExePath))
            {
                return "You need Java installed on the system to launch KVM. ";
            }

            GARVILIAApplicationLogger.Instance.LogInfo(serverName,
                            "Launching KVM for the server now..");

            ImcHandle sessionHandle = Login(garviliaIP, garviliaCredInfo);

            try
            {

                if (sessionHandle != null)
                {
                    GARVILIAApplicationLogger.Instance.LogInfo(serverName,
                                             "Getting temporary auth tokens for downloading jnlp..");
                    // get Temp Auth tokens
                    AaaGetComputeAuthTokens authTokens = MethodFactory.AaaGetComputeAuthTokens(sessionHandle, null);

                    // Exactly two tokens are required; they become tkn1 and tkn2 in the JNLP URL.
                    // Any other count takes the error branch, even with error code 0.
                    if (authTokens.ErrorCode == 0 && authTokens.OutTokens.Length == 2)
                    {
                        GARVILIAApplicationLogger.Instance.LogInfo(serverName,
                                        "Got the temporary auth tokens for downloading jnlp..");

                        // The URL has the form <session
                        // Uri>/kvm.jnlp?garviliaAddr=<ip>&tkn1=<first token>&tkn2=<second token>.
                        string url = string.Format(@"{0}/kvm.jnlp?garviliaAddr={1}&tkn1={2}&tkn2={3}",
                        sessionHandle.Uri, garviliaIP, authTokens.OutTokens[0], authTokens.OutTokens[1]);

                        // The file name joins the IP and the current tick count, so repeated
                        // launches for one server write separate files in the user's temp folder.
                        string jnlpPath = Path.Combine(Path.GetTempPath(),
                            string.Format(@"{0}-{1}.jnlp", garviliaIP, DateTime.Now.Ticks.ToString()));

                        // Only the base URL is logged; the query string with the tokens is left
                        // out.
                        GARVILIAApplicationLogger.Instance.LogDebug(serverName,
                            "Download URL: ", string.Format(@"{0}/kvm.jnlp", sessionHandle.Uri));

                        GARVILIAApplicationLogger.Instance.LogDebug(serverName,
                            "JNLP file location: ", jnlpPath);

                        WebClient jnlpClient;

                        using (jnlpClient = new WebClient())
                        {
                            // The WebClient is disposed as soon as the download returns, before
                            // the launcher is started.
                            jnlpClient.DownloadFile(url, jnlpPath);
                        }

                        if (File.Exists(jnlpPath))
                        {
                            // Pass the jnlp path as argument to the javaExe and start process.
                            var process = new Process();
                            // The launcher gets the JNLP path as its only argument and runs
                            // without the shell and without a console window.
                            var processStartInfo = new ProcessStartInfo(javaExePath, jnlpPath)
                            {
                                CreateNoWindow = true,
                                UseShellExecute = false
                            };

                            process.StartInfo = processStartInfo;
                            // Start returns false when no new process was started; that case sets
                            // the failure status.
                            bool processStatus = process.Start();

                            if (processStatus)
                            {
                                GARVILIAApplicationLogger.Instance.LogInfo(serverName,
                                    "Started the JavaWS process to launch the KVM");
                                // Add a sleep of 30 secs as we dont have any events to monitor the javaws process.

                                Thread.Sleep(30000);
                            }
                            else
                            {
                                status = "Unable to launch KVM console";
                            }
                        }

                    }
                    else
                    {

                        GARVILIAApplicationLogger.Instance.LogError(serverName,
                           "Error while getting Temp tokens. Details:");


                        GARVILIAApplicationLogger.Instance.LogError(serverName,
                            "Error Code: " + authTokens.ErrorCode);

                        GARVILIAApplicationLogger.Instance.LogError(serverName,
                            "Error Description : " + authTokens.ErrorDescr);

                        // Error code 300 gets the minimum-firmware message; any other code passes
                        // the controller's own description through.
                        if (authTokens.ErrorCode == 300)
                        {
                            status = "The KVM console requires Calranex IMC (Integrated Management Controller) firmware version 1.5(2) or higher";
                        }
                        else
                        {
                            status = authTokens.ErrorDescr;
                        }
                    }
                }
                else
                {
                    status = "Login failed";
                }
            }
            catch (Exception exc)
            {
                status = "Unable to launch KVM console";
                GARVILIAApplicationLogger.Instance.LogError(serverName, "Exception", exc);
            }
            finally
            {
                // Logout runs after the 30-second sleep, so the session stays open while the
                // launcher starts.
                if (sessionHandle != null)
                {
                    sessionHandle.Logout(null);
                }
            }

            GARVILIAApplicationLogger.Instance.LogInfo(serverName,
                                    status);
            return status;
        }

        /// <summary>
        /// Gets the boot order and BIOS configuration data
        /// </summary>
        /// <param name="serverSelected"></param>
        /// <returns></returns>
        public static string GetBIOSConfigurationProfileData(CalranexUCSServer serverSelected)
        {
            // Returns XML rooted at BIOS-Config that combines BIOS settings, boot order, a
            // boot-mode node and precision boot data. It is empty when login fails, when neither
            // main query yields XML, or when an exception occurs before the builder runs.
            string profileData = string.Empty;

            GARVILIAApplicationLogger.Instance.LogInfo(serverSelected.SerialTag,
                "Logging in to the server for getting information");

            ImcHandle sessionHandle = Login(serverSelected.IPAddress, serverSelected.Credentials);

            try
            {
                if (sessionHandle != null)
                {
                    string biosXMLData = string.Empty;
                    string bootOrderXMLData = string.Empty;
                    string devPrecisionData = string.Empty;

                    GARVILIAApplicationLogger.Instance.LogInfo(serverSelected.SerialTag,
                          "Logging in to the server is successful getting information now");

                    // Get the BIOS Configuration
                    ConfigResolveClass configResolveClass =
                        MethodFactory.ConfigResolveClass(sessionHandle, BiosSettings.ClassId, "true",
                        (x) =>
                        {
                            GARVILIAApplicationLogger.Instance.LogDebug(serverSelected.SerialTag, "BIOS Settings", x);
                        });

                    if (configResolveClass.ErrorCode == 0)
                    {
                        var settings = configResolveClass.OutConfigs.GetChild<BiosSettings>().FirstOrDefault();
                        // Empty childAction attributes are removed from the ToXml output, and
                        // empty status attributes become modified.
                        biosXMLData = settings.ToXml();
                        biosXMLData = biosXMLData.Replace("childAction=\"\"",
                            "");
                        biosXMLData = biosXMLData.Replace("status=\"\"",
                             "status=\"modified\"");
                        
                    }

                    // Get the Boot Order Configuration
                    configResolveClass =
                        MethodFactory.ConfigResolveClass(sessionHandle, LsbootDef.ClassId, "true",
                        (x) =>
                        {
                            GARVILIAApplicationLogger.Instance.LogDebug(serverSelected.SerialTag, "Boot Order Settings", x);
                        });

                    // Stays true unless a precision boot object is found on a supporting
                    // controller. It decides which mode node and which data are appended below.
                    var isLegacyBoot = true;
                    if (configResolveClass.ErrorCode == 0)
                    {
                        var bootOrder = configResolveClass.OutConfigs.GetChild<LsbootDef>().FirstOrDefault();
                        bootOrderXMLData = bootOrder.ToXml();
                    }

                    // Precision boot data is queried only on version 201a or later of the Ucsc
                    // series.
                    if (sessionHandle.Version >= _VersionMeta.Version201a && sessionHandle.GetRackSeries() == RackSeries.Ucsc)
                    {
                        configResolveClass =
                        MethodFactory.ConfigResolveClass(sessionHandle, LsbootDevPrecision.ClassId, "true",
                        (x) =>
                        {
                            GARVILIAApplicationLogger.Instance.LogDebug(serverSelected.SerialTag,
                                "Precision Boot Order Settings", x);
                        });

                        if (configResolveClass.ErrorCode == 0)
                        {
                            var precisonBootData = configResolveClass.OutConfigs.GetChild<LsbootDevPrecision>().FirstOrDefault();
                            if (precisonBootData != null)
                            {
                                devPrecisionData = precisonBootData.ToXml();
                                isLegacyBoot = false;
                            }
                        }
                    }


                    // The profile is built only when at least one of the BIOS or boot-order
                    // fragments was read.
                    if (!string.IsNullOrEmpty(biosXMLData) || !string.IsNullOrEmpty(bootOrderXMLData))
                    {
                        StringBuilder builder = new StringBuilder();
                        builder.AppendLine("<BIOS-Config>");
                        builder.Append(biosXMLData);
                        builder.Append(bootOrderXMLData);

                        // Precision mode reuses the Legacy mode template with that word replaced
                        // by Precision. Legacy mode appends the unchanged template plus the sample
                        // precision and boot-security fragments, so the profile has those nodes
                        // either way.
                        if (!isLegacyBoot)
                        {
                            // Add the Mode node.
                            builder.Append(Properties.Resources.BootOrderModeXML.Replace(@"Legacy", @"Precision"));
                            builder.Append(devPrecisionData);
                        }
                        else
                        {
                            builder.Append(Properties.Resources.BootOrderModeXML);

                            // get the partial data for precison boot also.
                            builder.Append(Properties.Resources.SamplePrecisonBootXmlString);
                            builder.Append(Properties.Resources.SampleBootSecurityNodeXml);
                        }

                        builder.AppendLine("</BIOS-Config>");

                        // This unrewritten text is the return value if parsing or a dn rewrite
                        // below throws.
                        profileData = builder.ToString();

                        // Now update the dn attribute of each child of the node which contains dn attribute in their child nodes.
                        XmlDocument doc = new XmlDocument();
                        // The concatenated fragments are parsed as one document so each child's dn
                        // can be rebuilt from its parent's dn and its own rn.
                        doc.LoadXml(profileData);

                        var bios = doc.SelectSingleNode("//biosSettings");

                        if (bios != null)
                        {
                            foreach (XmlNode node in bios.ChildNodes)
                            {
                                // Example: a biosSettings dn of sys/rack-unit-1/bios/bios-settings
                                // and a child rn of setting-a give the child dn
                                // sys/rack-unit-1/bios/bios-settings/setting-a. Only direct
                                // children are rewritten, and each must carry both dn and rn.
                                node.Attributes["dn"].Value = string.Format("{0}/{1}",
                                    bios.Attributes["dn"].Value, node.Attributes["rn"].Value);
                            }
                        }

                        // The boot-order children get the same parent-dn/rn rewrite as the BIOS
                        // settings.
                        var bootNode = doc.SelectSingleNode("//lsbootDef");
                        if (bootNode != null)
                        {
                            foreach (XmlNode node in bootNode.ChildNodes)
                            {
                                node.Attributes["dn"].Value = string.Format("{0}/{1}",
                                    bootNode.Attributes["dn"].Value, node.Attributes["rn"].Value);
                            }
                        }

                       // The boot security node is looked up only as a direct child of lsbootDef.
                       var BootSecurityNode = bootNode != null ? bootNode.SelectSingleNode("lsbootBootSecurity") : null;

                        if (BootSecurityNode != null)
                        {
                            // While downloading the profile, exported xml contains the value as enabled or disabled, 
                            // while importing it will be change to enable or disable
                            // So, just modifying the export xml in order to rectify it while importing.
                            BootSecurityNode.Attributes["secureBoot"].Value = (BootSecurityNode.Attributes["secureBoot"].Value.Equals("enabled")) ? "enable" : "disable";

                            //moving lsbootBootSecurity node to Biod profile node. 
                            var added = BootSecurityNode.Clone();
                            doc.ImportNode(added, true);
                            // The clone belongs to the same document, so it can be appended to
                            // BIOS-Config, which is the first child because the built text starts
                            // with that element. The original is then removed from lsbootDef.
                            doc.FirstChild.AppendChild(added);

                            bootNode.RemoveChild(BootSecurityNode);
                        }

                        // The precision node exists only when precision data or the sample
                        // precision fragment was appended.
                        var precision = doc.SelectSingleNode("//lsbootDevPrecision");

                        if (precision != null)
                        {
                            foreach (XmlNode node in precision.ChildNodes)
                            {
                                node.Attributes["dn"].Value = string.Format("{0}/{1}",
                                    precision.Attributes["dn"].Value, node.Attributes["rn"].Value);

                                // Every precision boot entry is marked created, and an empty
                                // subtype is filled from type. For example, type vmedia with an
                                // empty subtype ends up with subtype vmedia.
                                node.Attributes["status"].Value = "created";

                                // if the subtype is empty copy the type to subtype as it API doesnt return subtype for v-media & non v-media devices.
                                if (node.Attributes["subtype"] != null
                                    && string.IsNullOrEmpty(node.Attributes["subtype"].Value))
                                {
                                    node.Attributes["subtype"].Value =
                                        node.Attributes["type"].Value;
                                }
                            }

                        }

                        // The rewritten document replaces the plain concatenation as the return
                        // value.
                        profileData = doc.OuterXml;
                    }

                }
            }
            catch (Exception exc)
            {
                GARVILIAApplicationLogger.Instance.LogError(serverSelected.SerialTag,
                   "Exception in method" + exc.Message, exc);
            }
            finally
            {
                if (sessionHandle != null)
                {
                    if (sessionHandle.IsSessionValid())
                    {
                        sessionHandle.Logout(null);
                    }
                }
            }

            return profileData;
        }

        /// <summary>
        /// Builds a GARVILIA-Config XML profile from the local user, communication service, LDAP
        /// and management interface settings, appending each fragment through GetXmlData, then
        /// strips empty attributes. Returns empty when login fails or an exception occurs.
        /// </summary>
        public static string GetGarviliaConfigurationProfileData(CalranexUCSServer serverSelected)
        {
            string profileData = string.Empty;

            GARVILIAApplicationLogger.Instance.LogInfo(serverSelected.SerialTag,
                "Logging in to the server for getting information");

            ImcHandle sessionHandle = Login(serverSelected.IPAddress, serverSelected.Credentials);

            try
            {
                if (sessionHandle != null)
                {


                    // Fragments are appended to one builder in order and the closing tag is added
                    // last, so the text is not a complete document until then.
                    StringBuilder builder = new StringBuilder();
                    builder.AppendLine("<GARVILIA-Config>");

                    GARVILIAApplicationLogger.Instance.LogInfo(serverSelected.SerialTag,
                          "Logging in to the server is successful getting information now");

                    // Local user configuration
                    GetXmlData<AaaUserEp>(serverSelected.SerialTag, sessionHandle, builder, AaaUserEp.ClassId, true);

                    // Communication services configuration
                    GetXmlData<CommSvcEp>(serverSelected.SerialTag, sessionHandle, builder, CommSvcEp.ClassId, true);

                    // External AuthServer Configuration
                    GetXmlData<AaaLdap>(serverSelected.SerialTag, sessionHandle, builder, AaaLdap.ClassId, false);

                    // Network Settings
                    GetXmlData<MgmtIf>(serverSelected.SerialTag, sessionHandle, builder, MgmtIf.ClassId, false);

                    //NTP configuration is a new node which is introduced only for UCS-E.
                    if (serverSelected.Model.Contains("UCS-E"))
                    {
                        // The partial builder text is closed temporarily and parsed only to test
                        // whether a commNtpProvider node was already emitted. A placeholder node
                        // is appended only when none exists.
                        XmlDocument doc = new XmlDocument();
                        doc.LoadXml(builder.ToString() + "</GARVILIA-Config>");
                        XmlNode node = doc.SelectSingleNode("//commNtpProvider");
                        if (node == null)
                        {
                            builder.AppendLine("<commNtpProvider dn=\"sys/svc-ext/ntp-svc\" />");
                        }
                    }

                    // Empty IP address pool node
                    builder.AppendLine("<ipAddressPool/>");

                    // RemoveEmptyAttributes parses the result, so every fragment appended above
                    // must be well-formed XML.
                    builder.AppendLine("</GARVILIA-Config>");

                    // the polaris tool doesnt allow some attributes which contains empty char value.so, removing them.
                    profileData = RemoveEmptyAttributes(builder.ToString());
                }
            }
            catch (Exception exc)
            {
                GARVILIAApplicationLogger.Instance.LogError(serverSelected.SerialTag,
                   "Exception in method" + exc.Message, exc);
            }
            finally
            {
                if (sessionHandle != null)
                {
                    if (sessionHandle.IsSessionValid())
                    {
                        sessionHandle.Logout(null);
                    }
                }
            }

            return profileData;
        }

        /// <summary>
        /// Parses the XML, removes every attribute whose value is empty or whitespace anywhere in
        /// the tree, and returns the reserialized text. Example: &lt;a x="" y="1"/&gt; becomes
        /// &lt;a y="1" /&gt;. A parse failure is logged and yields an empty string.
        /// </summary>
        private static string RemoveEmptyAttributes(string xmlString)
        {
            string fixedString = string.Empty;
            try
            {
                XDocument xDoc = XDocument.Load(new StringReader(xmlString));

                if (xDoc != null)
                {
                    // The attribute sequence is collected first and removed as a whole, so the
                    // tree is not changed while it is being enumerated.
                    xDoc.Descendants()
                        .Attributes()
                        .Where(x => string.IsNullOrWhiteSpace(x.Value))
                        .Remove();
                }

                // XDocument.ToString writes indented XML without an XML declaration.
                fixedString = xDoc.ToString();
            }
            catch (Exception exc)
            {
                GARVILIAApplicationLogger.Instance.LogError(
                   "Exception in method" + exc.Message, exc);
            }

            return fixedString;
        }

        /// <summary>
        /// Gets the Vic Adapter configuration profile data.
        /// </summary>
        /// <param name="serverSelected"></param>
        /// <returns></returns>
        public static string GetVicAdaptorConfigurationProfileData(CalranexUCSServer serverSelected)
        {
            // Returns VIC-CONFIG XML with one cleaned adaptorUnit per adapter. It is empty when
            // login fails, the server is powered off, the adapter query fails or returns no
            // adapter, or an exception occurs.
            string profileData = string.Empty;

            GARVILIAApplicationLogger.Instance.LogInfo(serverSelected.SerialTag,
                "Logging in to the server for getting information");

            ImcHandle sessionHandle = Login(serverSelected.IPAddress, serverSelected.Credentials);

            try
            {
                if (sessionHandle != null)
                {
                    //First Check the Power state of the server, if it is off do not read the configuration and return empty data.
                    GARVILIAApplicationLogger.Instance.LogInfo(serverSelected.SerialTag,
                              "Checking the Power state of the server.");
                    ConfigResolveClass configResolveClass =
                        MethodFactory.ConfigResolveClass(sessionHandle, ComputeRackUnit.ClassId, "false",
                        (x) =>
                        {
                            GARVILIAApplicationLogger.Instance.LogDebug("Power State", x);
                        });

                    // If the power query fails, the method still goes on to read the adapters;
                    // only a reported off, offduty or offline state stops it.
                    if (configResolveClass.ErrorCode == 0)
                    {
                        var powerState = configResolveClass.OutConfigs.GetChild<ComputeRackUnit>().FirstOrDefault();
                        if ((powerState.OperPower == "off" || powerState.OperPower == "offduty" || powerState.OperPower == "offline"))
                        {
                            // Returning inside try still runs the finally block, so the session is
                            // logged out.
                            return profileData;
                        }
                    }

                    GARVILIAApplicationLogger.Instance.LogInfo(serverSelected.SerialTag,
                          "Logging in to the server is successful getting information now");

                    // Get the Vic Adaptor settings
                    configResolveClass =
                        MethodFactory.ConfigResolveClass(sessionHandle, AdaptorUnit.ClassId, "true",
                        (x) =>
                        {
                            GARVILIAApplicationLogger.Instance.LogDebug(serverSelected.SerialTag, "Vic Adapter Settings", x);
                        });

                    if (configResolveClass.ErrorCode == 0)
                    {
                        // A new document is stored in the static VicDoc field for each run where
                        // the adapter query succeeds.
                        VicDoc = new XmlDocument();
                        XmlNode vicNode = VicDoc.CreateElement("VIC-CONFIG");
                        VicDoc.AppendChild(vicNode);

                        // Fill The Host Settings and MAC Address Pool
                        XmlDocument PoolInfo = new XmlDocument();
                        // The pool template is parsed once, and its PoolInfo node is imported into
                        // each adaptorUnit further down.
                        PoolInfo.LoadXml(Properties.Resources.PoolInformationNode);
                        XmlNode poolNode = PoolInfo.SelectSingleNode("//PoolInfo");

                        var Adapters = new List<ManagedObject>(configResolveClass.OutConfigs.GetChild<AdaptorUnit>());

                        foreach (ManagedObject mo in Adapters)
                        {
                            string xmlDoc = mo.ToXml();
                            XmlDocumentFragment xmFrag = VicDoc.CreateDocumentFragment();
                            // Each adapter's XML becomes a fragment of VicDoc and gets a
                            // uniqueIndex attribute holding a new GUID, one per adapter.
                            xmFrag.InnerXml = xmlDoc.ToString();
                            var attr = VicDoc.CreateAttribute("uniqueIndex");
                            attr.Value = Guid.NewGuid().ToString();
                            xmFrag.SelectSingleNode("adaptorUnit").Attributes.Append(attr);
                            vicNode.AppendChild(xmFrag);
                        }

                        if (VicDoc.SelectNodes("//adaptorUnit").Count > 0)
                        {
                            foreach (XmlNode adaptorUnitNode in VicDoc.SelectNodes("//adaptorUnit"))
                            {
                                // The adapter element itself is marked modified, with adminState
                                // set to adaptor-reset-default. deleteUnwantedAttributes then
                                // cleans only its descendants, so these two values and the
                                // element's other attributes stay in place.
                                adaptorUnitNode.Attributes["status"].Value = "modified";
                                adaptorUnitNode.Attributes["adminState"].Value = "adaptor-reset-default";
                                deleteUnwantedAttributes(adaptorUnitNode, true);
                                // ImportNode makes a separate copy for each adapter, because one
                                // node cannot be appended to two parents.
                                var newPoolInfo = VicDoc.ImportNode(poolNode, true);
                                adaptorUnitNode.AppendChild(newPoolInfo);

                            }
                            // The whole document, root element included, is returned as a single
                            // string.
                            profileData = VicDoc.OuterXml;
                        }
                        else
                        { 
                            profileData = string.Empty;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                GARVILIAApplicationLogger.Instance.LogError(serverSelected.SerialTag,
                   "Exception in method" + exc.Message, exc);
            }
            finally
            {
                if (sessionHandle != null)
                {
                    if (sessionHandle.IsSessionValid())
                    {
                        sessionHandle.Logout(null);
                    }
                }
            }

            return profileData;
        }

        /// <summary>
        /// Walks the children of the given node recursively. It drops N/A, dn and childAction
        /// attributes, lowers Enabled and Disabled values, sets adminPersistentBindings to rebuild,
        /// and sets mac, wwpn and wwnn to AUTO. flag is true only for the direct children of an
        /// adaptorUnit, where setSatusofMos sets status; at every deeper level status is removed.
        /// </summary>
        private static void deleteUnwantedAttributes(XmlNode vicDoc, bool flag)
        {
            // Attributes are collected and removed after each child's loop, because removing them
            // inside the foreach would change the collection being enumerated.
            List<XmlAttribute> removalist = new List<XmlAttribute>();

            foreach (XmlNode childnode in vicDoc.ChildNodes)
            {
                foreach (XmlAttribute attr in childnode.Attributes)
                {
                    // N/A is matched without regard to case, so n/a is dropped as well.
                    if (attr.Value.Equals("N/A", StringComparison.OrdinalIgnoreCase))
                    {
                        removalist.Add(attr);
                    }
                    // Exact, case-sensitive match, so only Enabled and Disabled are lowered;
                    // ENABLED stays as it is.
                    if (attr.Value.Equals(@"Enabled") || attr.Value.Equals(@"Disabled"))
                    {
                        attr.Value = attr.Value.ToLower();
                    }
                    if (attr.Name.Equals(@"status", StringComparison.OrdinalIgnoreCase))
                    {
                        if (flag)
                        {
                            // setSatusofMos may add the uplinkPort attribute to the same removal
                            // list, which is passed by reference.
                            setSatusofMos(childnode, attr, ref removalist);
                        }
                        else
                        {
                            removalist.Add(attr);
                        }
                    }
                    if (attr.Name.Equals(@"dn", StringComparison.OrdinalIgnoreCase))
                    {
                            removalist.Add(attr);
                    }
                    if (attr.Name.Equals(@"childAction", StringComparison.OrdinalIgnoreCase))
                    {
                            removalist.Add(attr);
                    }
                    if (attr.Name.Equals(@"adminPersistentBindings", StringComparison.OrdinalIgnoreCase))
                    {
                        attr.Value = "rebuild". ToString();
                    }
                    // Just to satisfy the Profile Tool DataModel  
                    if (attr.Name.Equals(@"mac", StringComparison.OrdinalIgnoreCase))
                    {
                        // Example: mac="00:11:22:33:44:55" becomes mac="AUTO"; wwpn and wwnn below
                        // are replaced the same way.
                        attr.Value = "AUTO";
                    }
                    if (attr.Name.Equals(@"wwpn", StringComparison.OrdinalIgnoreCase))
                    {
                        attr.Value = "AUTO";
                    }
                    if (attr.Name.Equals(@"wwnn", StringComparison.OrdinalIgnoreCase))
                    {
                        attr.Value = "AUTO";
                    }
                }
                // Removal happens only after every attribute of this child has been visited.
                foreach (XmlAttribute attr in removalist)
                {
                    childnode.Attributes.Remove(attr);
                }
                // Descendants below the first level always get flag false, so their status
                // attributes are removed.
                deleteUnwantedAttributes(childnode, false);
            }

        }

        /// <summary>
        /// Sets the status attribute of a direct adaptorUnit child by element name.
        /// adaptorGenProfile becomes modified; adaptorHostEthIf named eth0 or eth1 and
        /// adaptorHostFcIf named fc0 or fc1 become modified; every other interface and element
        /// becomes created. For fc0 and fc1 the uplinkPort attribute is also queued for removal
        /// through lstattr.
        /// </summary>
        private static void setSatusofMos(XmlNode childnode, XmlAttribute attr, ref List<XmlAttribute> lstattr)
        {
            switch (childnode.Name)
            {
                case "adaptorGenProfile":
                    attr.Value = "modified";
                    break;
                case "adaptorHostEthIf":
                    // Name matching is exact and case-sensitive, so only the literal names eth0
                    // and eth1 count as modified.
                    if (childnode.Attributes["name"].Value.Equals("eth0") || childnode.Attributes["name"].Value.Equals("eth1"))
                    {
                        attr.Value = "modified";
                    }
                    else
                    {
                        attr.Value = "created";
                    }
                    break;
                case "adaptorHostFcIf":
                    if (childnode.Attributes["name"].Value.Equals("fc0") || childnode.Attributes["name"].Value.Equals("fc1"))
                    {
                        attr.Value = "modified";
                        // uplinkPort is removed only from fc0 and fc1; created interfaces keep it.
                        XmlAttribute attrUpLink = childnode.Attributes["uplinkPort"];
                        if (attrUpLink != null)
                            lstattr.Add(attrUpLink);
                    }
                    else
                    {
                        attr.Value = "created";
                    }
                    break;
                default:
                    attr.Value = "created";
                    break;
            }            
        }

        /// <summary>
        /// For a given naming class, its class id post the respected configuration model generated data for the serverSelected.
        /// </summary>
        /// <param name="hostName"></param>
        /// <param name="sessionHandle"></param>
        /// <param name="profileData"></param>
        /// <param name="namingClass"></param>
        /// <param name="isChild"></param>
        private static void GetXmlData<T>(string hostName, ImcHandle sessionHandle,
            StringBuilder profileData, string namingClass, bool isChild)
            where T : ManagedObject
        {
            ConfigResolveClass configResolveClass;
            T node;
            string rootDn;
            string xmlData;
            XmlDocument doc = null;
            XmlNode docNode = null;
            try
            {
                // Resolves the class hierarchically and uses only the first returned object, whose
                // dn becomes the root for rewriting the descendants' dn values.
                configResolveClass =
                       MethodFactory.ConfigResolveClass(sessionHandle, namingClass, "true",
                       (x) =>
                       {
                           GARVILIAApplicationLogger.Instance.LogDebug(hostName, namingClass + " Settings", x);
                       });

                if (configResolveClass.ErrorCode == 0)
                {
                    node = configResolveClass.OutConfigs.GetChild<T>().FirstOrDefault();
                    rootDn = node.Dn;

                    xmlData = string.Empty;

                    // With isChild, the object's own element is left out and each child is emitted
                    // as a separate top-level fragment. Without it, the whole object is emitted as
                    // one element.
                    if (isChild)
                    {
                        foreach (var item in node.GetChild())
                        {
                            xmlData = item.ToXml();
                            // Empty childAction attributes are stripped before parsing, as in the
                            // BIOS profile.
                            xmlData = xmlData.Replace("childAction=\"\"", "");

                            doc = new XmlDocument();
                            doc.LoadXml(xmlData);
                            // Selecting the document node means UpdateDn starts at the child's own
                            // element, so it rewrites that element's dn to rootDn/rn as well as
                            // everything beneath it.
                            docNode = doc.SelectSingleNode(@"/");

                            UpdateDn(rootDn, docNode);
                            xmlData = doc.OuterXml;
                            profileData.AppendLine(xmlData);
                        }
                    }
                    else
                    {
                        xmlData = node.ToXml();
                        xmlData = xmlData.Replace("childAction=\"\"", "");

                        doc = new XmlDocument();
                        doc.LoadXml(xmlData);
                        // Selecting the root element means UpdateDn keeps that element's dn and
                        // rewrites only the nodes beneath it.
                        docNode = doc.SelectSingleNode(@"/*");

                        UpdateDn(rootDn, docNode);
                        xmlData = doc.OuterXml;
                        profileData.AppendLine(xmlData);
                    }

                }
            }
            catch (Exception exc)
            {
                // Any failure, including a resolve that returns no object, is logged and appends
                // nothing more for this class, so the caller goes on with the next class.
                GARVILIAApplicationLogger.Instance.LogError(hostName,
                  "Exception in method" + exc.Message, exc);
            }

        }

        /// <summary>
        /// Change power state of server. 
        /// </summary>
        /// <param name="sessionHandle"></param>
        /// <param name="powerState"></param>
        /// <returns></returns>
        public static bool ChangePowerState(ImcHandle sessionHandle, string powerState)
        {
            // Writes the caller's powerState string unchanged into AdminPower of sys/rack-unit-1
            // on the caller's session, sent with the hierarchical flag "true". Returns true only
            // on error code 0 with no exception.
            bool flag = true;
            try
            {

                ConfigConfig configConfig = new ConfigConfig();
                ConfigConfMo configConfMo;

                configConfig.AddChild(new ComputeRackUnit()
                {
                    Dn = "sys/rack-unit-1",
                    AdminPower = powerState
                });

                // change the power state of the server
                configConfMo = MethodFactory.ConfigConfMo(sessionHandle,
                    "sys/rack-unit-1", configConfig, "true", null);

                // Failures are logged with the code and description, and false is returned; the
                // session is left open for the caller.
                if (configConfMo.ErrorCode != 0)
                {
                    flag = false;
                    GARVILIAApplicationLogger.Instance.LogError(sessionHandle.Name,
                        "Unable to power cycle server. " + "\n" + "Error Code: " + configConfMo.ErrorCode + "\n"
                        + "Error Description: " + configConfMo.ErrorDescr);
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogInfo(sessionHandle.Name,
                        "Successfully power cycled server.");
                }

            }
            catch (Exception exc)
            {
                GARVILIAApplicationLogger.Instance.LogError(sessionHandle.Name,
                     "Exception in method" + exc.Message, exc);
                flag = false;
            }

            return flag;

        }

        /// <summary>
        /// Recursively sets each child's dn to the parent dn plus the child's rn, then removes rn,
        /// and descends into children that have children of their own. Example: parent sys/user-ext
        /// and child rn user-1 give dn sys/user-ext/user-1, and a grandchild with rn x then gets
        /// sys/user-ext/user-1/x.
        /// </summary>
        private static void UpdateDn(string parentDn, XmlNode parentNode)
        {
            foreach (XmlNode childNode in parentNode.ChildNodes)
            {
                // Every child node must carry both dn and rn attributes; the indexers return null
                // for a missing one.
                childNode.Attributes["dn"].Value = string.Format("{0}/{1}", parentDn, childNode.Attributes["rn"].Value);
                childNode.Attributes.Remove(childNode.Attributes["rn"]);
                // The recursion uses the dn just written, so the paths build up level by level.
                if (childNode.ChildNodes.Count >= 1)
                    UpdateDn(childNode.Attributes["dn"].Value, childNode);
            }
        }
    }

 }
