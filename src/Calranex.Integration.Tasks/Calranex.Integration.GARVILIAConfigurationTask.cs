/*
 * Applies a stored XML configuration profile to a remote device, mostly over an XML API session
 * and, for the address change, over a separate cookie-based HTTP login. RunConfigurationTask
 * parses the profile and then walks its sections in a fixed order: local users, SSH, IPMI over
 * LAN, NTP, SNMP with its users and traps, syslog and its clients, the management interface, IP
 * blocking, LDAP, vKVM and finally the management address. Each section element goes to a
 * Configure method that copies its non-empty attributes into a managed object and sends it with
 * MethodFactory.ConfigConfMo against the object's Dn. These methods share SessionHandle and report
 * device-side rejections through isError, which the finally block of RunConfigurationTask reads to
 * settle the task's Status. The address change runs last because it logs the XML API session out,
 * waits for the device to answer at the new address, logs in again and records the address through
 * the WQL connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

using Calranex.Integration.Types;
using System.Xml.Linq;
using System.Xml;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Threading;
using System.Collections;
using Calranex.Imc;
using Calranex.Integration.Common;
using Calranex.Integration.ConfigurationManager;

namespace Calranex.Integration.Tasks
{
    /// <summary>
    /// The task reports progress through StatusMessage and its outcome through Status, both
    /// inherited from CalranexUCSTask. The constructor only stores the WQL connection and site
    /// code; all device work happens in RunConfigurationTask, and the public HTTP helpers at the
    /// end serve the address change.
    /// </summary>
    public class GarviliaConfigurationTask : CalranexUCSTask
    {
        #region Properties

        /* properties to hold the values  */
        public Imc.ImcHandle SessionHandle = new ImcHandle(); /* Object to hold actual GARVILIA session*/

        /// <summary>
        /// When false, the finally block of RunConfigurationTask logs the XML API session out if it
        /// is still valid. When true the handle stays open, and a later run on the same object
        /// skips its own login because IsSessionValid is checked before logging in.
        /// </summary>
        public bool KeepSessionActive { get; set; }

        #endregion

        #region Private Members
        /// <summary>
        /// Milliseconds slept after each failed attempt in UpdateIPAddress. With its limit of 20
        /// attempts, the wait for the device at a new address can last about 20 × 10 s = 200 s,
        /// plus the time each ping and login takes.
        /// </summary>
        private const int SLEEPTIME = 10000; /* 10 seconds sleep between retries for IP Address check */
        /// <summary>
        /// Parsed copy of ConfigurationProfile.ProfileData, loaded once per run. Every section is
        /// found with Descendants by element name, so only the name matters and not the element's
        /// position. When a name repeats, FirstOrDefault takes the first match in document order.
        /// </summary>
        private XDocument ProfileXml;
        /// <summary>
        /// Passed as the second argument to Utilities.Decrypt when the local user password and the
        /// SNMP authentication and privacy passwords are read from the profile.
        /// </summary>
        public string SiteCode { get; set; }
        /// <summary>
        /// Read only by UpdateIPAddress. It wraps the connection in a ConfigMgrWrapper to record
        /// the new address and mark it as used in its pool.
        /// </summary>
        private WqlConnectionManager wqlConnection;
        /// <summary>
        /// Set by LogErrorDetails whenever a ConfigConfMo call returns a non-zero ErrorCode, and by
        /// ConfigureIpAddress on a rejected address change. It is only ever set to true here. One
        /// failed section therefore makes the run's final status failed, even though the remaining
        /// sections are still applied. Exceptions caught inside the Configure methods only log and
        /// leave it unchanged.
        /// </summary>
        private bool isError = false;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor for initializing SessionHandle with a wqlconnection
        /// </summary>
        /// <param name="connection"></param>
        public GarviliaConfigurationTask(WqlConnectionManager connection, string siteCode)
        {
            // The connection is kept for the address update made after a successful IP change.
            wqlConnection = connection;
            this.TaskType = "Calranex IMC Configuration";
            this.SiteCode = siteCode;
            // StatusMessage is set here so the task shows its start text before
            // RunConfigurationTask runs; RunConfigurationTask sets the same text again.
            this.StatusMessage = Properties.Resources.ApplyGARVILIAConfigStart;

            /* Initialize GARVILIA server object */
            this.CalranexServer = new Types.CalranexUCSServer();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Applies the whole profile to the device; the data argument is not read. The outer try
        /// turns any exception not handled inside a section into a failed task. The finally block
        /// then logs out (unless KeepSessionActive) and settles Status. That block also runs after
        /// the early returns for a failed login or an unreadable profile.
        /// </summary>
        public override void RunConfigurationTask(object data)
        {
            // Status stays InProgress while the sections run. The finally block turns it into OK
            // only if it is still InProgress and no section set isError.
            this.Status = Calranex.Integration.Types.TaskStatus.InProgress;
            GARVILIAApplicationLogger.Instance.LogInfo(this.HostName,
                "Starting the Calranex IMC Configuration task for the server");

            GARVILIAApplicationLogger.Instance.LogInfo(this.HostName,
            "Applying the Calranex IMC Configuration profile: ",
            this.ConfigurationProfile.ProfileName);

            this.StatusMessage = Properties.Resources.ApplyGARVILIAConfigStart;

            try
            {
                // Login to GARVILIA if session object is not valid
                if (!(SessionHandle.IsSessionValid()))
                {
                    // A handle fresh from the field initializer, or one whose session has ended,
                    // triggers a new login with the stored credential. A handle that is still
                    // valid, for example one kept by an earlier run with KeepSessionActive, is
                    // reused as it is. A null result from Login is treated below as a failed
                    // login.
                    this.StatusMessage = Properties.Resources.LoggingInToGARVILIANow;
                    this.SessionHandle = XMLAPIUtils.XMLAPIUtils.Login(this.CIMCIP, this.GARVILIACredential);
                }

                /* Continue only if we are logged into GARVILIA successfully */
                if (this.SessionHandle != null)
                {
                    // A profile that cannot be parsed logs the exception and fails the task before
                    // any setting reaches the device. The return still passes through the finally
                    // block, which handles logout and the final status.
                    try
                    {
                        StringReader sr = new StringReader(this.ConfigurationProfile.ProfileData);
                        this.ProfileXml = XDocument.Load(sr);
                    }
                    catch (Exception x)
                    {
                        GARVILIAApplicationLogger.Instance.LogError(this.HostName, "Unable to load the profile data", x);
                        this.SetFailedStatus("Unable to load the Calranex IMC configuration profile.");
                        return;
                    }
                    // From here on, each single-element section is fetched with FirstOrDefault and
                    // then tested with an attribute-count threshold, usually two, which an element
                    // carrying only its dn does not reach. Empty attribute values are skipped
                    // again inside each Configure method. A section can therefore pass the count
                    // here and still send nothing.
                    if (this.ProfileXml != null)
                    {
                        /* Using the ConfigResolveClass method to fetch the list of users */
                        /* If the profile does not have a user account selected
                         * we should not do this */
                        IEnumerable<XElement> aaaUsersNodes
                            = this.ProfileXml.Descendants("aaaUser");
                        // The profile's aaaUser elements are applied only when the device lists
                        // its local users and the credential's user name is among them. If the
                        // device does not list the login name, no user is changed at all.
                        if (aaaUsersNodes != null)
                        {
                            GARVILIAApplicationLogger.Instance.LogInfo(this.HostName,
                            "Checking for the user settings");

                            // Reads every aaaUser object from the device. The lambda only writes
                            // the text it receives to the debug log.
                            ConfigResolveClass crc
                                = MethodFactory.ConfigResolveClass(
                                    this.SessionHandle, "aaaUser", "true", x =>
                            {
                                GARVILIAApplicationLogger.Instance.LogDebug(this.HostName,
                                    "List of local users : ", x);
                            });

                            // A non-zero ErrorCode skips the whole user section silently, without
                            // a log entry and without setting isError.
                            if (crc.ErrorCode == 0)
                            {
                                // GetChild<AaaUser> extracts the typed user objects from the
                                // returned configs. Only their Name and Id are used below.
                                IEnumerable<AaaUser> aaaUsers = crc.OutConfigs.GetChild<Imc.AaaUser>();

                                /* If we get a valid list of user accounts, we should
                                 * traverse the list and see if the user account we
                                 * are trying to update exists on the server
                                 */
                                if (aaaUsers != null)
                                {
                                    // The account used for this session is matched by exact,
                                    // case-sensitive comparison with the credential's user name.
                                    Imc.AaaUser existingUserAccount
                                        = aaaUsers.FirstOrDefault(
                                            x => x.Name == this.GARVILIACredential.UserName);

                                    // User account is found..
                                    // We should configure the user settings now..
                                    if (existingUserAccount != null)
                                    {
                                        // Each profile user is sent on its own request unless one
                                        // of the three rules below skips it. An error on one user
                                        // does not stop the others.
                                        foreach (XElement userNode in aaaUsersNodes)
                                        {
                                            XAttribute attribute
                                                = userNode.Attribute("pwd");
                                            // The pwd value is taken exactly as stored in the
                                            // profile and only tested for emptiness here.
                                            // ConfigureUser decrypts it later.
                                            string decryptedPassword  = attribute != null ? attribute.Value : string.Empty;
                                            // A node is skipped in three cases: its id equals the
                                            // id of the session's own account, so the run never
                                            // rewrites the account it is logged in with; its pwd
                                            // is missing or empty; or it has fewer than three
                                            // attributes. For example, id, name and dn without pwd
                                            // is skipped, while id, name, pwd and dn is sent.
                                            // Every aaaUser element must carry an id: reading
                                            // Value of a missing one throws, and the outer catch
                                            // then fails the task.
                                            if (userNode.Attribute("id").Value == existingUserAccount.Id.ToString() ||
                                                string.IsNullOrEmpty(decryptedPassword) ||
                                                userNode.Attributes().Count() < 3)
                                            {
                                                    continue;
                                            }
                                            
                                            // ConfigureUser catches its own exceptions, so one bad
                                            // user element does not stop the loop.
                                            this.ConfigureUser(userNode);
                                        }
                                    }
                                }
                            }

                        }

                        // The single-element sections below read Attributes() straight from the
                        // FirstOrDefault result. The profile must therefore contain commSsh,
                        // commIpmiLan, commSnmp, commSyslog, mgmtIf with an ipBlocking child,
                        // aaaLdap, commKvm and ipAddressPool, plus commNtpProvider on C_Series
                        // racks. If one is missing, the call throws and the outer catch skips
                        // every later section and fails the task.
                        XElement sshSettings
                            = this.ProfileXml.Descendants("commSsh").FirstOrDefault();
                        // Configure SSH settings if it's present in the profile
                        if (sshSettings.Attributes().Count() >= 2)
                        {
                            // ConfigureSshSettings still sends nothing unless adminState, port or
                            // sessionTimeout has a non-empty value.
                            this.ConfigureSshSettings(sshSettings);
                        }

                        // Configure IPMI over Lan settings if it's present in the profile
                        XElement ipmiLanSettings
                            = this.ProfileXml.Descendants("commIpmiLan").FirstOrDefault();
                        // Configure IPMI over Lan settings if it's present in the profile
                        if (ipmiLanSettings.Attributes().Count() >= 2)
                        {
                            // ConfigureIpmiOverLanSettings sends only when adminState, priv or key
                            // has a non-empty value; a dn alone is not enough.
                            this.ConfigureIpmiOverLanSettings(ipmiLanSettings);
                        }

                       // NTP is applied only when the session reports a C_Series rack. For other
                       // series, commNtpProvider is not read, so its absence is harmless there.
                       if(this.SessionHandle.GetRackSeries() ==
                            RackSeries.C_Series)
                        {
                            // Configure NTP settings 
                            XElement ntpProvider
                                = this.ProfileXml.Descendants("commNtpProvider").FirstOrDefault();
                            if (ntpProvider.Attributes().Count() >= 2)
                            {
                                this.ConfigureNtpProperties(ntpProvider);
                            }
                        }

                        // ConfigureSnmpSettings sends adminState whenever the attribute exists, so
                        // the profile can switch SNMP off. The user and trap steps below run only
                        // when adminState reads enabled, in any letter case.
                        GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "Applying SNMP settings");

                        // Configure SNMP.
                        XElement snmp
                            = this.ProfileXml.Descendants("commSnmp").FirstOrDefault();
                        if (snmp.Attributes().Count() >= 2)
                        {
                            this.ConfigureSnmpSettings(snmp);

                            // Configure SNMP users only if
                            //SNMP is enabled in the settings
                            XAttribute adminStateAttribute = snmp.Attribute("adminState");
                            // An absent adminState leaves the empty string, which fails the
                            // case-insensitive comparison. Users and traps are then left as they
                            // are on the device.
                            string adminState = string.Empty;
                            if (adminStateAttribute != null)
                            {
                                adminState = adminStateAttribute.Value;
                            }

                                if (string.Compare(adminState,
                                            "enabled", true) == 0)
                                {
                                    GARVILIAApplicationLogger.Instance.LogInfo(this.HostName,
                                        "Applying SNMP user settings");

                                    //run through the list of snmpUsers
                                    IEnumerable<XElement> snmpUsers
                                        = snmp.Descendants("commSnmpUser");
                                    // The flag makes ResetSnmpUsers run exactly once, just before
                                    // the first qualifying user. Existing device users are
                                    // therefore cleared only when the profile has at least one
                                    // user to write. A user qualifies with a non-empty name and at
                                    // least three attributes: name, securityLevel and dn qualify,
                                    // while name and dn alone do not.
                                    Boolean isFirstSnmpUser = true;
                                    foreach (XElement snmpUser in snmpUsers)
                                    {
                                        XAttribute xa = snmpUser.Attribute("name");
                                        string snmpUserName = xa != null ? xa.Value : string.Empty;
                                        //configure the first snmpuser only if we have a valid name
                                        if (!(string.IsNullOrEmpty(snmpUserName)) && (snmpUser.Attributes().Count()>=3) )
                                        {
                                            //On first valid user entry we should reset all the users
                                            if (isFirstSnmpUser)
                                            {
                                                // The reset runs before the first ConfigureSnmpUser
                                                // call, so the profile's users are written onto
                                                // slots that were cleared in the same run.
                                                this.ResetSnmpUsers();
                                                isFirstSnmpUser = false;
                                            }
                                            // ConfigureSnmpUser overwrites this message with one
                                            // that carries the user name once it reads the name
                                            // attribute.
                                            this.SetStatusMessage("SNMP User");
                                            this.ConfigureSnmpUser(snmpUser);                                           
                                        }
                                    }

                                    // Traps follow the same pattern, reusing the flag.
                                    // ResetSnmpTraps runs once before the first trap element with
                                    // at least three attributes. When no element qualifies, the
                                    // device's existing traps stay untouched.
                                    this.SetStatusMessage("SNMP Trap settings");

                                    // Configure SNMP Trap Settings
                                    GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "Applying SNMP Trap settings");
                                    IEnumerable<XElement> snmpTrapNodes
                                        = snmp.Descendants("commSnmpTrap");
                                    isFirstSnmpUser = true;
                                   foreach (XElement snmpTrapNode in snmpTrapNodes)
                                   {                                  
                                       // Unlike users, traps are not required to have a name or
                                       // hostname here; the three-attribute count is the only
                                       // test.
                                       if (snmpTrapNode.Attributes().Count() >= 3) 
                                       {
                                           //On first valid trap entry we should reset all the traps
                                           if (isFirstSnmpUser)
                                           {
                                               this.ResetSnmpTraps();
                                               isFirstSnmpUser = false;
                                           }
                                           // The XElement overload is chosen here; the
                                           // CommSnmpTrap overload only builds removal objects for
                                           // ResetSnmpTraps.
                                           this.ConfigureSnmpTrap(snmpTrapNode);
                                       }
                                   }
                                }
                            }

                        //// Configure Logging Properties
                        XElement sysLog
                            = this.ProfileXml.Descendants("commSyslog").FirstOrDefault();
                        // Severities are applied when commSyslog has two or more attributes. The
                        // client loop below runs either way, reading the commSyslogClient
                        // descendants of the same element.
                        if (sysLog.Attributes().Count() >= 2)
                        {
                            this.ConfigureLoggingProperties(sysLog);
                        }

                        // Configure SysLogClient
                        IEnumerable<XElement> syslogClients
                            = sysLog.Descendants("commSyslogClient");
                        // Each client with three or more attributes is merged with the client the
                        // device already holds under the same dn; see ConfigureSyslogClient.
                        foreach (XElement syslogClient in syslogClients)
                        {
                            if (syslogClient.Attributes().Count() >= 3)
                            {
                                this.ConfigureSyslogClient(syslogClient);
                            }
                        }

                        ////  Configure Network Settings
                        XElement networkSettings
                            = this.ProfileXml.Descendants("mgmtIf").FirstOrDefault();
                        // The management interface itself changes only on C_Series racks and only
                        // with two or more attributes. Its ipBlocking child below is handled for
                        // every series, so mgmtIf must be present even when it is not applied.
                        if (networkSettings.Attributes().Count() >= 2 && 
                            this.SessionHandle.GetRackSeries() == RackSeries.C_Series)
                        {
                            this.ConfigureNetworkSettings(networkSettings);
                        }

                        // Configure IP Blocking Node, which is part of Network Settings
                        XElement ipBlockingNode = networkSettings.Element("ipBlocking");
                        // ipBlocking is looked up as a direct child of mgmtIf, not anywhere in the
                        // document, and is applied whenever it has two or more attributes.
                        if (ipBlockingNode.Attributes().Count() >= 2)
                        {
                            this.SetStatusMessage("Network Security settings");
                            this.ConfigureIpBlocking(ipBlockingNode);
                        }

                        ////Configure LDAP settings
                        XElement ldapSettings = this.ProfileXml.Descendants("aaaLdap").FirstOrDefault();
                        // One attribute is enough here. ConfigureLdapSettings applies its own
                        // second check after collecting the role groups.
                        if (ldapSettings.Attributes().Count() >= 1)
                        {
                            GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "Applying LDAP settings");
                            this.ConfigureLdapSettings(ldapSettings);
                        }

                        ////Configure vKVM settings
                        XElement vKVM = this.ProfileXml.Descendants("commKvm").FirstOrDefault();
                        // vKVM uses the usual two-attribute threshold. Its port and session count
                        // are parsed numerically inside the method.
                        if (vKVM.Attributes().Count() >= 2)
                        {
                            GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "Applying the vKVM settings");
                            ConfigurevKVMSettings(vKVM);
                        }

                        ////Configure CalranexIMC settings
                        XElement ipAddress = this.ProfileXml.Descendants("ipAddressPool").FirstOrDefault();
                        // The address section needs five attributes, for example id, extIp,
                        // extMask, extGw and dnsPreferred. It runs last because it ends the
                        // current XML API session. Afterwards SessionHandle holds the new login
                        // made by UpdateIPAddress if one succeeded, or the logged-out handle
                        // otherwise.
                        if (ipAddress.Attributes().Count() >= 5)
                        {
                            GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "Applying the IP address for the server");
                            ConfigureIpAddress(ipAddress);
                        } 
                    }
                }
                else
                {
                    // A null handle from Login fails the task with the login message. The return
                    // still runs the finally block, where the status logic runs again.
                    this.SetFailedStatus(Properties.Resources.FailedToLoginToGARVILIA);
                    return;
                }
            }
            catch (Exception x)
            {
                // Any exception not caught inside a section ends up here, for example from a
                // missing section element or a user node without an id. The remaining sections are
                // skipped and the task is failed.
                GARVILIAApplicationLogger.Instance.LogError(this.HostName, "Exception in method" + x.Message, x);
                this.SetFailedStatus(Properties.Resources.GARVILIAApplyFailed);
            }
            finally
            {
                /* Cleanup 
                 * 1. Logout from GARVILIA if we are not asked to keep the session active
                */
                if (!(this.KeepSessionActive))
                {
                    // Logout is attempted only on a non-null handle that still reports a valid
                    // session. A handle already logged out by ConfigureIpAddress and never renewed
                    // is left alone; a new handle from UpdateIPAddress is logged out.
                    if ((this.SessionHandle != null))
                    {
                        if (this.SessionHandle.IsSessionValid())
                        {
                            this.SessionHandle.Logout(null);
                        }
                    }
                }
                /* Some of the configuration change requests,
                 * set the Task to InProgress and expect the configuration agent
                 * to reset it back to OK after the specific requests have completed.
                 * Checking the status here is a workaround for that situation
                */
                if (this.Status == Types.TaskStatus.InProgress  && !this.isError)
                {
                    // Reached only when Status is still InProgress and no section set isError.
                    this.Status = Types.TaskStatus.OK;
                    this.StatusMessage = "Completed applying the Calranex IMC settings on the server";
                }
                else
                {
                    // Every other outcome lands here: a section error, a failed login, an
                    // unreadable profile or an exception. After an earlier failure,
                    // SetFailedStatus therefore runs a second time, now with the generic
                    // apply-failed message.
                    GARVILIAApplicationLogger.Instance.LogError(this.HostName,
                    "There were errors while applying some of the Calranex IMC settings defined in the profile. Refer through the log for more details.");
                    this.SetFailedStatus(Properties.Resources.GARVILIAApplyFailed);
                }

            }
        }

        /// <summary>
        /// Changes the device's IPv4 settings through the HTTP data interface instead of the XML
        /// API. It opens a cookie session with LoginGARVILIA, logs the XML API session out, builds
        /// one set URL from the ipAddressPool attributes and posts it through SenderCmd. An ok
        /// status, or the busy error text, leads to UpdateIPAddress, which waits for the device at
        /// the new address; any other status sets isError. The finally block logs the cookie
        /// session off, addressing the device at the new address.
        /// </summary>
        private void ConfigureIpAddress(XElement ipAddress)
        {
            // Any attribute that is missing or empty in the profile leaves its variable empty, and
            // the empty value is still placed into the URL.
            string extip = string.Empty;
            string extgw = string.Empty;
            string extmask = string.Empty;

            string dirServeraddr = string.Empty;
            string poolid = string.Empty;
            string dnspreferred = string.Empty;

            // The HTTP login happens before the XML API logout. If it fails, response is null and
            // the change is skipped, but the XML API session is still logged out. LogOff in the
            // finally block then logs an exception and returns false for the null response.
            WebResponse response = this.LoginGARVILIA(this.CIMCIP, this.GARVILIACredential.UserName, this.GARVILIACredential.Password);
            try
            {
                // Logout of the current session
                this.SessionHandle.Logout(null);
                // Only a status message; the profile values are read in the loop below.
                this.StatusMessage = "Configuring the IP Address settings of the Calranex IMC";

                if (response != null)
                {
                    // Attributes are matched by exact name. dnsAlternate feeds the second DNS
                    // server and dnsPreferred the first. The id is kept only to mark the address
                    // as used in its pool afterwards.
                    foreach (XAttribute ipAddressAttribute in ipAddress.Attributes())
                    {
                        if (string.IsNullOrEmpty(ipAddressAttribute.Value))
                        {
                            continue;
                        }
                        switch (ipAddressAttribute.Name.ToString())
                        {
                            case "dnsAlternate":
                                dirServeraddr = ipAddressAttribute.Value.Trim();
                                break;
                            case "dnsPreferred":
                                dnspreferred = ipAddressAttribute.Value.Trim();
                                break;
                            case "extGw":
                                extgw = ipAddressAttribute.Value.Trim();
                                break;
                            case "extIp":
                                extip = ipAddressAttribute.Value.Trim();
                                break;
                            case "extMask":
                                extmask = ipAddressAttribute.Value.Trim();
                                break;
                            case "id":
                                poolid = ipAddressAttribute.Value.Trim();
                                break;
                            default:
                                break;
                        }
                    }
                    // Placeholder mapping: {1} extMask → v4NetMask, {2} extGw → v4Gateway, {3}
                    // dnsPreferred → v4DNS1, {4} dnsAlternate → v4DNS2 and {5} extIp → v4IPAddr.
                    // DHCP is switched off in the same request. The values are inserted into the
                    // query string as read, without URL encoding.
                    string sendercmd = string.Format("https://{0}/data?set=v4DHCPEnabled:0,v4DHCPServers:0,v4DNS1:{3},v4DNS2:{4},v4NetMask:{1},v4Gateway:{2},v4IPAddr:{5}", this.CIMCIP, extmask, extgw, dnspreferred, dirServeraddr, extip);
                    GARVILIAApplicationLogger.Instance.LogDebug(this.HostName, "Applying the settings: ", sendercmd);
                    // The cookies of the login response authorise this request; SenderCmd copies
                    // them into its own cookie container.
                    XmlDocument xresponse = this.SenderCmd(sendercmd, response);
                    /* Check the status, if success update the IP address
                     * else log the error
                     */
                    if (xresponse != null)
                    {
                        // The reply must hold a root element and a status element somewhere in the
                        // document. If either is missing, the chained call throws, and the catch
                        // below only logs it, without setting isError.
                        XmlNode node = xresponse.SelectSingleNode("root");
                        string status = node.SelectSingleNode("//status").InnerText.ToString();
                        GARVILIAApplicationLogger.Instance.LogInfo(this.CIMCIP, "Status of the call is ", status);
                        /* This means the provisioning completed successfully */
                        if (status.CompareTo("ok") == 0)
                        {
                            // Only extip, extmask and poolid are passed on. The gateway and DNS
                            // values are not recorded after the change.
                            UpdateIPAddress(extip, extmask, poolid);    
                        }
                        else
                        {
                            // On a non-ok status, the trimmed errorMsg text is compared
                            // case-insensitively with the busy message resource. That answer is
                            // handled exactly like ok, and the method returns after
                            // UpdateIPAddress; the finally block still logs off.
                            String errorStr = node.SelectSingleNode("//errorMsg").InnerText;
                            errorStr = errorStr.Trim();
                            if(string.Compare(errorStr,XMLAPIUtils.Properties.Resources.GARVILIABusyError,true) == 0)
                            {
                                UpdateIPAddress(extip, extmask, poolid);
                                return;
                            }
                            GARVILIAApplicationLogger.Instance.LogError(this.HostName,
                                "Unable to apply the GARVILIA IP address changes. Error msg:" + errorStr);
                            // Any other error text marks the run as failed, while the sections
                            // applied earlier in the run remain applied.
                            this.isError = true;
                        }
                    }
                }
            }
            catch (Exception x)
            {
                // Exceptions here are only logged. isError is not set, so an exception during the
                // address change does not by itself fail the task.
                GARVILIAApplicationLogger.Instance.LogError(this.HostName, "Exception in method:", x);
            }
            finally
            {
                // Logout of the current session
                this.LogOff(extip, response);
            }
        }

        /// <summary>
        /// Polls for the device at its new address, up to 20 attempts, sleeping SLEEPTIME after
        /// each failed one. An attempt succeeds when the ping of CIMCIP answers and a fresh Login
        /// returns a valid session. On success it keeps the new handle, updates the address and
        /// subnet mask through ConfigMgrWrapper, marks ipaddr as used in poolID and returns. If all
        /// 20 attempts fail, it returns with nothing recorded and isError untouched.
        /// </summary>
        private void UpdateIPAddress(string ipaddr, string subnetmask, string poolID)
        {
            // start the time and look for the IP address of the calranex box
            int waitcount = 0;
            while (waitcount < 20)
            {
                // CalranexServer.IPAddress is set to the new address on every attempt, before
                // CIMCIP is pinged.
                this.CalranexServer.IPAddress = ipaddr;
                waitcount = waitcount + 1;
                if (Calranex.Integration.Common.Utilities.PingServer(this.CIMCIP) == true)
                {
                    // SessionHandle is replaced on every attempt that passes the ping, even when
                    // the new login is not valid. The finally block of RunConfigurationTask later
                    // sees whichever handle the last attempt left.
                    this.SessionHandle = Calranex.Integration.XMLAPIUtils.XMLAPIUtils.Login(this.CIMCIP, this.GARVILIACredential);
                    if (this.SessionHandle != null)
                    {
                        if (this.SessionHandle.IsSessionValid())
                        {
                            // The wrapper is built on the connection stored by the constructor,
                            // only after a valid login at the new address.
                            ConfigMgrWrapper cfgWrapper = new ConfigMgrWrapper(this.wqlConnection);
                            /* Update the Calranex IMC IP address in WMI */
                            if (!(cfgWrapper.UpdateGarviliaIpAddress(this.CIMCIP,
                                                        subnetmask,
                                                        this.ResourceId)))
                            {
                                // A failed address update is only logged. It neither stops the
                                // pool update nor sets isError.
                                GARVILIAApplicationLogger.Instance.LogError(this.HostName,
                                    "Updating the Calranex IMC address in WMI failed");
                            }
                            /* Mark the Calranex IMC IP address
                             * as used in the IP address pool
                             */
                            List<string> itemsToAdd = new List<string>() { ipaddr };
                            // The pool update adds the new address and removes none. For example,
                            // extIp taken from pool id P produces itemsToAdd = [extIp] and
                            // itemsToRemove = [] for pool P.
                            List<string> itemsToRemove = new List<string>();
                            cfgWrapper.UpdateUsedItemsinPool(itemsToAdd, itemsToRemove, poolID);
                            // Returning here skips the sleep, so a successful attempt ends the
                            // wait at once.
                            return;
                        }
                        else
                        {
                            GARVILIAApplicationLogger.Instance.LogInfo(this.HostName,
                                "Calranex IMC is not reachable yet.. retry attempt #", waitcount);
                        }
                    }
                    else
                    {
                        GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "Calranex IMC is not reachable yet.. retry attempt #", waitcount);
                    }
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "Calranex IMC is not reachable yet.. retry attempt #", waitcount);
                }
                //sleep for a few seconds before retrying again
                System.Threading.Thread.Sleep(SLEEPTIME);
            }
        }
        private void ResetSnmpTraps()
        {
            try
            {
                ConfigResolveClass crc
                    = MethodFactory.ConfigResolveClass(
                        this.SessionHandle, "commSnmpTrap", "true", x =>
                        {
                            GARVILIAApplicationLogger.Instance.LogDebug(this.HostName,
                            "List of SNMP Traps: ", x);
                        });

                // A non-zero ErrorCode skips the reset silently. The profile's traps are then
                // written over whatever the device still holds.
                if (crc.ErrorCode == 0)
                {
                    IEnumerable<CommSnmpTrap> snmpTraps = crc.OutConfigs.GetChild<Imc.CommSnmpTrap>();
                    foreach (CommSnmpTrap snmpTrap in snmpTraps)
                    {
                        if (string.IsNullOrEmpty(snmpTrap.Hostname) ||
                            (snmpTrap.Hostname.Equals("0.0.0.0")))
                        {
                            continue;
                        }

                        // A fresh ConfigConfig is built for each trap, so every removal goes out
                        // as its own request.
                        ConfigConfig cc = new ConfigConfig();
                        // The copy carries the existing trap's non-empty fields plus Status
                        // removed; see the CommSnmpTrap overload.
                        ManagedObject trap = this.ConfigureSnmpTrap(snmpTrap);

                        if ((trap != null))
                        {
                            cc.AddChild(trap);
                            ConfigConfMo ccmo
                                   = MethodFactory.ConfigConfMo(
                                           this.SessionHandle, snmpTrap.Dn, cc, "false", x =>
                                           {
                                               GARVILIAApplicationLogger.Instance.LogDebug
                                               (this.HostName, "Applying the settings: ", x);
                                           });
                            // Reset failures are logged here directly rather than through
                            // LogErrorDetails, so they do not affect the task's final status.
                            if (ccmo.ErrorCode != 0)
                            {
                                GARVILIAApplicationLogger.Instance.LogError
                                (this.HostName, "Error while resetting the SNMP Trap settings. Details.");

                                GARVILIAApplicationLogger.Instance.LogError
                                (this.HostName, "Error code: " + ccmo.ErrorCode);

                                GARVILIAApplicationLogger.Instance.LogError
                                (this.HostName, "Error Message: " + ccmo.ErrorDescr);
                            }
                        }
                    }
                }
            }
            catch (Exception x)
            {
                GARVILIAApplicationLogger.Instance.LogError(this.HostName, "Exception in method:", x);
            }
        }
        /// <summary>
        /// Builds the removal object for one existing trap. Non-empty string fields are copied.
        /// Port is copied only when it is non-zero and the session is a C_Series rack at
        /// Version201a or later. Status is always set to removed. A null input returns null, which
        /// ResetSnmpTraps checks. The Dn is not copied; ResetSnmpTraps passes snmpTrap.Dn to
        /// ConfigConfMo itself.
        /// </summary>
        private ManagedObject ConfigureSnmpTrap(CommSnmpTrap snmpTrap)
        {
            CommSnmpTrap trap = null;
            if ((snmpTrap != null))
            {
                trap = new CommSnmpTrap();
                if (!string.IsNullOrEmpty(snmpTrap.Hostname))
                {
                    trap.Hostname = snmpTrap.Hostname;
                }
                if (!string.IsNullOrEmpty(snmpTrap.User))
                {
                    trap.User = snmpTrap.User;
                }
                if (!string.IsNullOrEmpty(snmpTrap.Version))
                {
                    trap.Version = snmpTrap.Version;
                }
                if (!string.IsNullOrEmpty(snmpTrap.AdminState))
                {
                    trap.AdminState = snmpTrap.AdminState;
                }
                if (!string.IsNullOrEmpty(snmpTrap.NotificationType))
                {
                    trap.NotificationType = snmpTrap.NotificationType;
                }

                // Port is copied only when non-zero, so a trap read with port 0 is sent without a
                // port field.
                if ((snmpTrap.Port != 0) && (this.SessionHandle.Version >= _VersionMeta.Version201a) &&
                        (this.SessionHandle.GetRackSeries() == RackSeries.C_Series))
                {
                    trap.Port = snmpTrap.Port;
                }

                // Set last, so every trap this method returns carries the removed status whatever
                // fields were copied.
                trap.Status = "removed";
            }
            return trap;
        }
        /// <summary>
        /// Copies the non-empty commKvm attributes into a CommKvm. port and totalSessions go
        /// through GetNumericValue, so port="abc" is sent as 0 instead of failing. A dn alone does
        /// not count as a change, so an element holding only a dn logs "not selected" and sends
        /// nothing.
        /// </summary>
        private void ConfigurevKVMSettings(XElement vKVM)
        {
            bool isConfigChanged = false;
            try
            {
                //  Create the CommKVM object and fill in the configured properties.
                Imc.CommKvm garviliaKVM = new Imc.CommKvm();
                foreach (XAttribute vKVMAttribute in vKVM.Attributes())
                {
                    if (string.IsNullOrEmpty(vKVMAttribute.Value))
                    {
                        continue;
                    }

                    // Attribute names are compared case-sensitively, and names not listed are
                    // ignored without a log entry.
                    switch (vKVMAttribute.Name.ToString())
                    {
                        case "adminState":
                            garviliaKVM.AdminState = vKVMAttribute.Value;
                            isConfigChanged = true;
                            break;
                        case "localVideoState":
                            garviliaKVM.LocalVideoState = vKVMAttribute.Value;
                            isConfigChanged = true;
                            break;
                        case "encryptionState":
                            garviliaKVM.EncryptionState = vKVMAttribute.Value;
                            isConfigChanged = true;
                            break;
                        case "port":
                            garviliaKVM.Port =
                                GetNumericValue(vKVMAttribute.Value);
                            isConfigChanged = true;
                            break;
                        case "totalSessions":
                            garviliaKVM.TotalSessions =
                                GetNumericValue(vKVMAttribute.Value);
                            isConfigChanged = true;
                            break;

                        case "dn":
                            // The dn sets the target of the request but does not mark the element
                            // as changed.
                            garviliaKVM.Dn = vKVMAttribute.Value;
                            break;
                    }
                }
                // If we have at least one valid setting then only we should
                // apply the changes

                if (isConfigChanged)
                {
                    this.SetStatusMessage("vKVM Properties");

                    ConfigConfig cc = new ConfigConfig();
                    cc.AddChild(garviliaKVM);
                    // The outgoing XML is logged at debug level before the call. The lambda given
                    // to ConfigConfMo writes whatever text it receives under the same heading.
                    GARVILIAApplicationLogger.Instance.LogDebug(this.HostName,
                                "Applying the settings: ", cc.ToXml(WriteXmlOption.All));
                    ConfigConfMo ccmo
                           = MethodFactory.ConfigConfMo(
                                   this.SessionHandle, garviliaKVM.Dn, cc, "false", x =>
                                   {
                                       GARVILIAApplicationLogger.Instance.LogDebug(this.HostName,
                                            "Applying the settings: ", x);
                                   });
                    // LogErrorDetails sets isError, so a device-side rejection of the vKVM
                    // settings makes the run's final status failed.
                    if (ccmo.ErrorCode != 0)
                    {
                        GARVILIAApplicationLogger.Instance.LogError(this.HostName,
                            "Error while applying the vKVM settings. Details.");

                        LogErrorDetails(ccmo);
                    }
                    else
                    {
                        // On success only the returned OutConfig is logged, at debug level.
                        GARVILIAApplicationLogger.Instance.LogDebug(
                                        this.HostName, "Result of Configuration:",
                                        ccmo.OutConfig.ToXml(WriteXmlOption.All));
                    }
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogInfo(this.HostName,
                        "vKVM properties are not selected in the profile ");
                }
            }
            catch (Exception x)
            {
                GARVILIAApplicationLogger.Instance.LogError(this.HostName, "Exception in method:", x);
            }
        }
        /// <summary>
        /// Maps each recognised aaaLdap attribute onto an AaaLdap object. timeout and the six
        /// server ports go through GetNumericValue, so a non-numeric port becomes 0. All other
        /// values are copied as text, including password, which is used as stored without
        /// decryption. A change is recorded only when at least one attribute other than dn has a
        /// value; only then are role groups collected and the request sent.
        /// </summary>
        private void ConfigureLdapSettings(XElement ldap)
        {
            try
            {
                // The flag is declared inside the try, unlike the other sections. A parse error
                // therefore never reaches the send step, and the catch only logs.
                bool isConfigChanged = false;
                ConfigConfig cc = new ConfigConfig();
                AaaLdap aaaLdap = new AaaLdap();
                //  Create the AaaLdap object and fill in the configured properties.
                foreach (XAttribute ldapAttribute in ldap.Attributes())
                {
                    if (string.IsNullOrEmpty(ldapAttribute.Value))
                    {
                        continue;
                    }

                    switch (ldapAttribute.Name.ToString())
                    {
                        case "adminState":
                            aaaLdap.AdminState = ldapAttribute.Value;
                            isConfigChanged = true;
                            break;
                        case "basedn":
                            aaaLdap.Basedn = ldapAttribute.Value;
                            isConfigChanged = true;
                            break;
                        case "domain":
                            aaaLdap.Domain = ldapAttribute.Value;
                            isConfigChanged = true;
                            break;
                        case "filter":
                            aaaLdap.Filter = ldapAttribute.Value;
                            isConfigChanged = true;
                            break;
                        case "attribute":
                            aaaLdap.Attribute = ldapAttribute.Value;
                            isConfigChanged = true;
                            break;
                        case "timeout":
                            aaaLdap.Timeout = GetNumericValue(ldapAttribute.Value);
                            isConfigChanged = true;
                            break;
                        case "encryption":
                            aaaLdap.Encryption = ldapAttribute.Value;
                            isConfigChanged = true;
                            break;
                        case "locateDirectoryUsingDNS":
                            aaaLdap.LocateDirectoryUsingDNS = ldapAttribute.Value;
                            isConfigChanged = true;
                            break;
                        case "dnsDomainSource":
                            aaaLdap.DnsDomainSource = ldapAttribute.Value;
                            isConfigChanged = true;
                            break;
                        case "dnsSearchDomain":
                            aaaLdap.DnsSearchDomain = ldapAttribute.Value;
                            isConfigChanged = true;
                            break;
                        case "dnsSearchForest":
                            aaaLdap.DnsSearchForest = ldapAttribute.Value;
                            isConfigChanged = true;
                            break;
                        case "ldapServer1":
                            aaaLdap.LdapServer1 = ldapAttribute.Value;
                            isConfigChanged = true;
                            break;
                        case "ldapServerPort1":
                            aaaLdap.LdapServerPort1 =
                                GetNumericValue(ldapAttribute.Value);
                            isConfigChanged = true;
                            break;
                        case "ldapServer2":
                            aaaLdap.LdapServer2 = ldapAttribute.Value;
                            isConfigChanged = true;
                            break;
                        case "ldapServerPort2":
                            aaaLdap.LdapServerPort2 =
                                GetNumericValue(ldapAttribute.Value);
                            isConfigChanged = true;
                            break;
                        case "ldapServer3":
                            aaaLdap.LdapServer3 = ldapAttribute.Value;
                            isConfigChanged = true;
                            break;
                        case "ldapServerPort3":
                            aaaLdap.LdapServerPort3 =
                                GetNumericValue(ldapAttribute.Value);
                            isConfigChanged = true;
                            break;
                        case "ldapServer4":
                            aaaLdap.LdapServer4 = ldapAttribute.Value;
                            isConfigChanged = true;
                            break;
                        case "ldapServerPort4":
                            aaaLdap.LdapServerPort4 =
                                GetNumericValue(ldapAttribute.Value);
                            isConfigChanged = true;
                            break;
                        case "ldapServer5":
                            aaaLdap.LdapServer5 = ldapAttribute.Value;
                            isConfigChanged = true;
                            break;
                        case "ldapServerPort5":
                            aaaLdap.LdapServerPort5 =
                                GetNumericValue(ldapAttribute.Value);
                            isConfigChanged = true;
                            break;
                        case "ldapServer6":
                            aaaLdap.LdapServer6 = ldapAttribute.Value;
                            isConfigChanged = true;
                            break;
                        case "ldapServerPort6":
                            aaaLdap.LdapServerPort6 =
                                GetNumericValue(ldapAttribute.Value);
                            isConfigChanged = true;
                            break;
                        case "bindMethod":
                            aaaLdap.BindMethod = ldapAttribute.Value;
                            isConfigChanged = true;
                            break;
                        case "bindDn":
                            aaaLdap.BindDn = ldapAttribute.Value;
                            isConfigChanged = true;
                            break;
                        case "password":
                            // Unlike the local and SNMP user passwords, this value is not passed
                            // through Utilities.Decrypt.
                            aaaLdap.Password = ldapAttribute.Value;
                            isConfigChanged = true;
                            break;
                        case "groupAuth":
                            aaaLdap.GroupAuth = ldapAttribute.Value;
                            isConfigChanged = true;
                            break;
                        case "groupAttribute":
                            aaaLdap.GroupAttribute = ldapAttribute.Value;
                            isConfigChanged = true;
                            break;
                        case "dn":
                            aaaLdap.Dn = ldapAttribute.Value;
                            break;
                    }
                }

                // If we have at least one valie setting then only we should
                // apply the changes

                if (isConfigChanged)
                {
                    this.SetStatusMessage("LDAP settings");
                    //Add the LDAP role groups, if present
                    IEnumerable<XElement> ldapRoleGroups
                        = ldap.Descendants("aaaLdapRoleGroup");
                    // Each aaaLdapRoleGroup descendant with at least three attributes becomes a
                    // child of the AaaLdap object, so the groups go out in the same request as the
                    // settings. For example, id, name, role and dn qualify, while id and dn alone
                    // do not.
                    foreach (XElement ldapRoleGroup in ldapRoleGroups)
                    {
                        if (ldapRoleGroup.Attributes().Count() >= 3)
                        {
                            aaaLdap.AddChild(
                                this.ConfigureLdapRoleGroup(ldapRoleGroup));
                        }
                    }

                    // With isConfigChanged true, the element already has at least one non-empty
                    // attribute. This guard therefore stops the send only when that is the
                    // element's single attribute and no role group was added. For example, an
                    // element holding only adminState, with no dn and no groups, is not sent and
                    // nothing is logged.
                    if ((ldap.Attributes().Count() >= 2) ||
                        aaaLdap.GetChild().Count() >= 1)
                    {
                        this.SetStatusMessage("LDAP Properties");

                        cc.AddChild(aaaLdap);
                        GARVILIAApplicationLogger.Instance.LogInfo(this.HostName,
                             "Applying LDAP Settings:");
                        // This call passes true as the fourth argument where most sections pass
                        // false, and gives no logging lambda. The request XML is not written to
                        // the debug log here.
                        ConfigConfMo ccmo
                               = MethodFactory.ConfigConfMo(
                                       this.SessionHandle, aaaLdap.Dn, cc, "true", null);
                        if (ccmo.ErrorCode != 0)
                        {
                            GARVILIAApplicationLogger.Instance.LogError(this.HostName, 
                                    "Error while applying the LDAP settings. Details.");

                            LogErrorDetails(ccmo);
                        }
                        else
                        {
                            GARVILIAApplicationLogger.Instance.LogInfo(this.HostName,
                                    "Successfully applied the LDAP Settings");
                        }
                    }
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogInfo(this.HostName,
                        "LDAP settings are not selected in the profile ");
                }
            }
            catch (Exception x)
            {
                GARVILIAApplicationLogger.Instance.LogError(this.HostName, "Exception in method:", x);
            }
        }
        /// <summary>
        /// Builds one AaaLdapRoleGroup from id (parsed numerically, 0 when unparsable), name, role,
        /// domain and dn. On an exception it logs and still returns the partly filled object, so
        /// the caller always adds a non-null child.
        /// </summary>
        private ManagedObject ConfigureLdapRoleGroup(XElement ldapRoleGroup)
        {
            AaaLdapRoleGroup roleGroup = new AaaLdapRoleGroup();
            try
            {
                foreach (XAttribute ldapRoleGroupAttribute in ldapRoleGroup.Attributes())
                {
                    if (string.IsNullOrEmpty(ldapRoleGroupAttribute.Value))
                    {
                        continue;
                    }

                    switch (ldapRoleGroupAttribute.Name.ToString())
                    {
                        case "id":
                            roleGroup.Id = GetNumericValue(ldapRoleGroupAttribute.Value);
                            break;
                        case "name":
                            roleGroup.Name = ldapRoleGroupAttribute.Value;
                            break;
                        case "role":
                            roleGroup.Role = ldapRoleGroupAttribute.Value;
                            break;
                        case "domain":
                            roleGroup.Domain = ldapRoleGroupAttribute.Value;
                            break;
                        case "dn":
                            roleGroup.Dn = ldapRoleGroupAttribute.Value;
                            break;
                    }
                }
            }
            catch (Exception x)
            {
                GARVILIAApplicationLogger.Instance.LogError(this.HostName,
                    "Exception in method:", x);
            }

            return roleGroup;
        }
        /// <summary>
        /// Sends one local user. id goes through GetNumericValue, pwd is decrypted with SiteCode,
        /// and the other listed attributes are copied as text; unknown attributes are ignored. The
        /// status message and the target Dn are read straight from the element's name and dn
        /// attributes. An element lacking either throws, and the catch only logs it, without
        /// setting isError.
        /// </summary>
        private void ConfigureUser(XElement user)
        {
            try
            {
                ConfigConfig cc = new ConfigConfig();
                AaaUser aaaUser = new AaaUser();

                foreach (XAttribute userAttribute in user.Attributes())
                {
                    if (string.IsNullOrEmpty(userAttribute.Value))
                    {
                        continue;
                    }

                    switch (userAttribute.Name.ToString())
                    {
                        case "id":
                            aaaUser.Id = GetNumericValue(userAttribute.Value);
                            break;
                        case "name":
                            aaaUser.Name = userAttribute.Value;
                            break;
                        case "accountStatus":
                            aaaUser.AccountStatus = userAttribute.Value;
                            break;

                        case "priv":
                            aaaUser.Priv = userAttribute.Value;
                            break;

                        case "pwd":
                            // The caller only checked that pwd is non-empty; the decrypted result
                            // is what goes to the device.
                            aaaUser.Pwd = Utilities.Decrypt(userAttribute.Value,this.SiteCode);
                            break;

                        case "dn":
                            aaaUser.Dn = userAttribute.Value;
                            break;
                    }
                }

                // The user object is wrapped in its own ConfigConfig, so each user is a separate
                // request with a separate result.
                cc.AddChild(aaaUser);
                this.StatusMessage =
                    string.Format(Properties.Resources.ConfiguringLocalUserX0OnCalranexIMC,
                            user.Attribute("name").Value);
                // The target Dn comes from the element itself, not from aaaUser.Dn. Both hold the
                // same value whenever dn is non-empty.
                ConfigConfMo ccmo
                       = MethodFactory.ConfigConfMo(
                               this.SessionHandle, user.Attribute("dn").Value, cc, "false", null);
                // A rejected user goes through LogErrorDetails and so fails the run's final
                // status, while later users are still sent.
                if (ccmo.ErrorCode != 0)
                {
                    GARVILIAApplicationLogger.Instance.LogError(this.HostName,
                        "Error while applying the user settings. Details.");

                    LogErrorDetails(ccmo);
                }
            }
            catch (Exception x)
            {
                GARVILIAApplicationLogger.Instance.LogError(this.HostName,
                    "Exception in method:", x);
            }
        }
        /// <summary>
        /// Builds a CommSsh from adminState, port and sessionTimeout. port and sessionTimeout are
        /// parsed by GetNumericValue, so port="22x" is sent as 0. If only dn has a value, nothing
        /// is sent and the section is logged as not selected.
        /// </summary>
        private void ConfigureSshSettings(XElement sshSettings)
        {
            bool isConfigChanged = false;
            try
            {
                //  Create the commSsh object and fill in the configured properties.
                ConfigConfig cc = new ConfigConfig();
                CommSsh ssh = new CommSsh();
                foreach (XAttribute sshAttribute in sshSettings.Attributes())
                {
                    if (string.IsNullOrEmpty(sshAttribute.Value))
                    {
                        continue;
                    }

                    switch (sshAttribute.Name.ToString())
                    {
                        case "adminState":
                            ssh.AdminState = sshAttribute.Value;
                            isConfigChanged = true;
                            break;

                        case "port":
                            ssh.Port = GetNumericValue(sshAttribute.Value);
                            isConfigChanged = true;
                            break;

                        case "sessionTimeout":
                            ssh.SessionTimeout =
                                GetNumericValue(sshAttribute.Value);
                            isConfigChanged = true;
                            break;
                        case "dn":
                            // The dn is the request target. It is not counted as a setting, so an
                            // element with only a dn sends nothing.
                            ssh.Dn = sshAttribute.Value;
                            break;

                    }
                }
                // If we have at least one valid setting then only we should
                // apply the changes
                if (isConfigChanged)
                {
                    this.SetStatusMessage("SSH Properties");

                    // The SSH object is the only child of the request, so the device receives one
                    // change for the whole SSH section.
                    cc.AddChild(ssh);
                    GARVILIAApplicationLogger.Instance.LogDebug(this.HostName,
                                "Applying the settings: ", cc.ToXml(WriteXmlOption.All));
                    ConfigConfMo ccmo
                           = MethodFactory.ConfigConfMo(
                                   this.SessionHandle, ssh.Dn, cc, "false", x =>
                                   {
                                       GARVILIAApplicationLogger.Instance.LogDebug(this.HostName,
                                            "Applying the settings: ", x);
                                   });
                    if (ccmo.ErrorCode != 0)
                    {
                        GARVILIAApplicationLogger.Instance.LogError(this.HostName,
                            "Error while applying the SSH settings. Details.");

                        LogErrorDetails(ccmo);
                    }
                    else
                    {
                        GARVILIAApplicationLogger.Instance.LogDebug(this.HostName,
                                        "Result of Configuration:",
                                        ccmo.OutConfig.ToXml(WriteXmlOption.All));
                    }
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogInfo(this.HostName,
                        "SSH setings are not selected in the profile ");
                }
            }
            catch (Exception x)
            {
                GARVILIAApplicationLogger.Instance.LogError(this.HostName,
                    "Exception in method:", x);
            }
        }
        /// <summary>
        /// Applies adminState, priv and key from commIpmiLan as text, with dn as the target,
        /// following the same pattern as the SSH method. This method logs only fixed info lines and
        /// gives ConfigConfMo no lambda, so it writes no request XML, and hence no key value, to
        /// the log itself.
        /// </summary>
        private void ConfigureIpmiOverLanSettings(XElement ipmiLan)
        {
            bool isConfigChanged = false;
            try
            {
                //  Create the commIPMILan object and fill
                //  in the configured properties.
                ConfigConfig cc = new ConfigConfig();
                CommIpmiLan garviliaIpmiLan = new CommIpmiLan();
                foreach (XAttribute ipmiLanAttribute in ipmiLan.Attributes())
                {
                    if (string.IsNullOrEmpty(ipmiLanAttribute.Value))
                    {
                        continue;
                    }

                    switch (ipmiLanAttribute.Name.ToString())
                    {
                        case "adminState":
                            garviliaIpmiLan.AdminState = ipmiLanAttribute.Value;
                            isConfigChanged = true;
                            break;

                        case "priv":
                            garviliaIpmiLan.Priv = ipmiLanAttribute.Value;
                            isConfigChanged = true;
                            break;

                        case "key":
                            garviliaIpmiLan.Key = ipmiLanAttribute.Value;
                            isConfigChanged = true;
                            break;

                        case "dn":
                            garviliaIpmiLan.Dn = ipmiLanAttribute.Value;
                            break;

                    }
                }
                // If we have at least one valid setting then only we should
                // apply the changes
                if (isConfigChanged)
                {
                    this.SetStatusMessage("IPMI over LAN Properties");

                    cc.AddChild(garviliaIpmiLan);
                    GARVILIAApplicationLogger.Instance.LogInfo(this.HostName,
                                "Applying the IPMI over LAN settings");
                    ConfigConfMo ccmo
                           = MethodFactory.ConfigConfMo(
                                   this.SessionHandle, garviliaIpmiLan.Dn, cc, "false", null);
                    // A rejection goes through LogErrorDetails and fails the final status; success
                    // logs a fixed line instead of the returned configuration.
                    if (ccmo.ErrorCode != 0)
                    {
                        GARVILIAApplicationLogger.Instance.LogError(this.HostName,
                            "Error while applying the IPMI over LAN settings. Details.");

                        LogErrorDetails(ccmo);
                    }
                    else
                    {
                        GARVILIAApplicationLogger.Instance.LogInfo(this.HostName,
                                        "Successfully applied the IPMI over LAN settings");
                    }
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogInfo(this.HostName,
                        "IpmiOverLan settings  are not selected in the profile ");
                }
            }
            catch (Exception x)
            {
                GARVILIAApplicationLogger.Instance.LogError(this.HostName,
                    "Exception in method:", x);
            }
        }
        /// <summary>
        /// Copies ntpEnable and up to four NTP server names as text, with dn as the target.
        /// RunConfigurationTask calls it only on C_Series racks. Server attributes that are missing
        /// or empty are simply not set on the outgoing object.
        /// </summary>
        private void ConfigureNtpProperties(XElement ntpProvider)
        {
            bool isConfigChanged = false;
            try
            {
                //  Create the CommNtpProvider object and fill in the configured properties.
                ConfigConfig cc = new ConfigConfig();
                CommNtpProvider ntpObj = new CommNtpProvider();
                foreach (XAttribute ntpProviderAttribute in ntpProvider.Attributes())
                {
                    if (string.IsNullOrEmpty(ntpProviderAttribute.Value))
                    {
                        continue;
                    }

                    switch (ntpProviderAttribute.Name.ToString())
                    {
                        case "ntpEnable":
                            ntpObj.NtpEnable = ntpProviderAttribute.Value;
                            isConfigChanged = true;
                            break;

                        case "ntpServer1":
                            ntpObj.NtpServer1 = ntpProviderAttribute.Value;
                            isConfigChanged = true;
                            break;

                        case "ntpServer2":
                            ntpObj.NtpServer2 = ntpProviderAttribute.Value;
                            isConfigChanged = true;
                            break;

                        case "ntpServer3":
                            ntpObj.NtpServer3 = ntpProviderAttribute.Value;
                            isConfigChanged = true;
                            break;

                        case "ntpServer4":
                            ntpObj.NtpServer4 = ntpProviderAttribute.Value;
                            isConfigChanged = true;
                            break;

                        case "dn":
                            ntpObj.Dn = ntpProviderAttribute.Value;
                            break;
                    }
                }
                // If we have atleast one valid setting then only we should
                // apply the changes
                if (isConfigChanged)
                {
                    this.SetStatusMessage("NTP Properties");

                    // All NTP fields travel in one object, so the device receives enable and
                    // servers in the same request.
                    cc.AddChild(ntpObj);
                    GARVILIAApplicationLogger.Instance.LogDebug(this.HostName,
                                "Applying the settings: ", cc.ToXml(WriteXmlOption.All));
                    ConfigConfMo ccmo
                           = MethodFactory.ConfigConfMo(
                                   this.SessionHandle, ntpObj.Dn, cc, "false", x =>
                                   {
                                       GARVILIAApplicationLogger.Instance.LogDebug(this.HostName,
                                            "Applying the settings: ", x);
                                   });
                    if (ccmo.ErrorCode != 0)
                    {
                        GARVILIAApplicationLogger.Instance.LogError(this.HostName,
                            "Error while applying the NTP settings. Details.");

                        LogErrorDetails(ccmo);
                    }
                    else
                    {
                        GARVILIAApplicationLogger.Instance.LogDebug(
                                        this.HostName,
                                        "Result of Configuration:",
                                        ccmo.OutConfig.ToXml(WriteXmlOption.All));
                    }
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogInfo(this.HostName,
                        "NTP properties are not selected in the profile ");
                }
            }
            catch (Exception x)
            {
                GARVILIAApplicationLogger.Instance.LogError(this.HostName,
                    "Exception in method:", x);
            }
        }
        /// <summary>
        /// Sends adminState whenever the attribute exists, so a profile can switch SNMP off. The
        /// other fields (community, trapCommunity, com2Sec, sysContact, sysLocation and port) are
        /// added only when adminState reads enabled, in any case. For example, adminState=disabled
        /// with community set sends only the disable, while adminState=Enabled sends both.
        /// </summary>
        private void ConfigureSnmpSettings(XElement snmp)
        {
            bool isConfigChanged = false;
            try
            {
                //  Create the commSNMP object and fill in the configured properties.
                ConfigConfig cc = new ConfigConfig();
                CommSnmp snmpSettings = new CommSnmp();

                //  Set the AdminState property of the SNMP settings
                //  That is the only property we are supposed to set
                //  even when the SNMP settings have to be disabled.
                //  Other settings exist for storing user inputs but
                //  are not supposed to be set if SNMP gets disabled.
                XAttribute adminStateAttribute = snmp.Attribute("adminState");
                if (adminStateAttribute != null)
                {

                    // An adminState attribute present with an empty value is still copied and
                    // counts as a change, unlike in the other sections, which skip empty values.
                    snmpSettings.AdminState = adminStateAttribute.Value;
                    isConfigChanged = true;
                    // dn is read only when adminState exists. An element with adminState but no dn
                    // throws, and the catch logs it without sending anything.
                    snmpSettings.Dn = snmp.Attribute("dn").Value;
                }                

                //  Set the other SNMP settings, only if the admin state property is enabled

                if (string.Compare(snmpSettings.AdminState,
                                "enabled", true) == 0)
                {
                    // When adminState was absent, AdminState is unset and the comparison above
                    // fails, so no field is sent and isConfigChanged stays false.
                    foreach (XAttribute snmpAttribute in snmp.Attributes())
                    {
                        if (string.IsNullOrEmpty(snmpAttribute.Value))
                        {
                            continue;
                        }

                        switch (snmpAttribute.Name.ToString())
                        {
                            case "community":
                                snmpSettings.Community = snmpAttribute.Value;
                                isConfigChanged = true;
                                break;

                            case "trapCommunity":
                                snmpSettings.TrapCommunity = snmpAttribute.Value;
                                isConfigChanged = true;
                                break;

                            case "com2Sec":
                                snmpSettings.Com2Sec = snmpAttribute.Value;
                                isConfigChanged = true;
                                break;

                            case "sysContact":
                                snmpSettings.SysContact = snmpAttribute.Value;
                                isConfigChanged = true;
                                break;

                            case "sysLocation":
                                snmpSettings.SysLocation = snmpAttribute.Value;
                                isConfigChanged = true;
                                break;

                            case "port":
                                if ((this.SessionHandle.Version >= _VersionMeta.Version201a) &&
                                        (this.SessionHandle.GetRackSeries() == RackSeries.C_Series))
                                {
                                    // Port is sent only on C_Series racks at Version201a or later.
                                    // Unlike GetNumericValue, Convert.ToUInt32 throws on text such
                                    // as "161a" or a negative number, and the catch below then
                                    // drops the whole SNMP update, admin state included.
                                    snmpSettings.Port =
                                        Convert.ToUInt32(snmpAttribute.Value);
                                    isConfigChanged = true;
                                }
                                break;
                        }
                    }
                }
                // If we have atleast one valid setting then only we should
                // apply the changes.. We should apply the changes also
                // to configure admin state
                if (isConfigChanged)
                {
                    // The user and trap steps in RunConfigurationTask run after this request,
                    // whatever its result.
                    this.SetStatusMessage("SNMP Properties");

                    cc.AddChild(snmpSettings);
                    GARVILIAApplicationLogger.Instance.LogDebug(this.HostName,
                                "Applying the settings: ", cc.ToXml(WriteXmlOption.All));
                    ConfigConfMo ccmo
                           = MethodFactory.ConfigConfMo(
                                   this.SessionHandle, snmpSettings.Dn, cc, "false", x =>
                                   {
                                       GARVILIAApplicationLogger.Instance.LogDebug(this.HostName,
                                            "Applying the settings: ", x);
                                   });
                    if (ccmo.ErrorCode != 0)
                    {
                        GARVILIAApplicationLogger.Instance.LogError(this.HostName,
                            "Error while applying the SSH settings. Details.");

                        LogErrorDetails(ccmo);
                    }
                    else
                    {
                        GARVILIAApplicationLogger.Instance.LogDebug(this.HostName,
                                        "Result of Configuration:",
                                        ccmo.OutConfig.ToXml(WriteXmlOption.All));
                    }
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogInfo(this.HostName,
                        "SNMP settings are not selected in the profile ");
                }
            }
            catch (Exception x)
            {
                GARVILIAApplicationLogger.Instance.LogError(this.HostName,
                    "Exception in method:", x);
            }
        }
        /// <summary>
        /// Applies localSeverity and remoteSeverity from commSyslog, with dn as the target. The
        /// syslog clients nested in the same element are handled separately by
        /// ConfigureSyslogClient after this call.
        /// </summary>
        private void ConfigureLoggingProperties(XElement sysLog)
        {
            bool isConfigChanged = false;
            try
            {
                //  Create the commSyslog object and fill in the configured properties.
                ConfigConfig cc = new ConfigConfig();
                CommSyslog garviliaSyslog = new CommSyslog();
                foreach (XAttribute sysLogAttribute in sysLog.Attributes())
                {
                    if (string.IsNullOrEmpty(sysLogAttribute.Value))
                    {
                        continue;
                    }

                    switch (sysLogAttribute.Name.ToString())
                    {
                        case "localSeverity":
                            garviliaSyslog.LocalSeverity = sysLogAttribute.Value;
                            isConfigChanged = true;
                            break;

                        case "remoteSeverity":
                            garviliaSyslog.RemoteSeverity = sysLogAttribute.Value;
                            isConfigChanged = true;
                            break;

                        case "dn":
                            // As elsewhere, the dn sets the target only, so an element carrying
                            // just a dn logs "not selected".
                            garviliaSyslog.Dn = sysLogAttribute.Value;
                            break;
                    }
                }
                // If we have atleast one valid setting then only we should
                // apply the changes
                if (isConfigChanged)
                {
                    this.SetStatusMessage("Logging Properties");

                    cc.AddChild(garviliaSyslog);
                    GARVILIAApplicationLogger.Instance.LogDebug(this.HostName,
                                "Applying the settings: ", cc.ToXml(WriteXmlOption.All));
                    ConfigConfMo ccmo
                           = MethodFactory.ConfigConfMo(
                                   this.SessionHandle, garviliaSyslog.Dn, cc, "false", x =>
                                   {
                                       GARVILIAApplicationLogger.Instance.LogDebug(this.HostName,
                                            "Applying the settings: ", x);
                                   });
                    if (ccmo.ErrorCode != 0)
                    {
                        GARVILIAApplicationLogger.Instance.LogError(this.HostName,
                            "Error while applying the Logging properties settings. Details.");

                        LogErrorDetails(ccmo);
                    }
                    else
                    {
                        GARVILIAApplicationLogger.Instance.LogDebug(this.HostName,
                                        "Result of Configuration:",
                                        ccmo.OutConfig.ToXml(WriteXmlOption.All));
                    }

                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogInfo(this.HostName,
                        "Logging properties are not selected in the profile ");
                }
            }
            catch (Exception x)
            {
                GARVILIAApplicationLogger.Instance.LogError(this.HostName,
                    "Exception in method:", x);
            }
        }
        /// <summary>
        /// Applies only portProfile from mgmtIf, with its dn as the target. Any other attribute of
        /// the element is ignored here, and the ipBlocking child is handled by ConfigureIpBlocking.
        /// </summary>
        private void ConfigureNetworkSettings(XElement mgmtIfNode)
        {
            bool isConfigChanged = false;
            try
            {
                //  Create the MgmtIf object and fill in the configured properties.
                ConfigConfig cc = new ConfigConfig();
                MgmtIf garviliaMgmtIf = new MgmtIf();

                foreach (XAttribute mgmtIfAttribute in mgmtIfNode.Attributes())
                {
                    if (string.IsNullOrEmpty(mgmtIfAttribute.Value))
                    {
                        continue;
                    }

                    switch (mgmtIfAttribute.Name.ToString())
                    {
                        // portProfile is the only attribute that marks this section as changed.
                        case "portProfile":
                            garviliaMgmtIf.PortProfile = mgmtIfAttribute.Value;
                            isConfigChanged = true;
                            break;



                        case "dn":
                            garviliaMgmtIf.Dn = mgmtIfAttribute.Value;
                            break;
                    }
                }

                // If we have atleast one valid setting then only we should
                // apply the changes
                if (isConfigChanged)
                {
                    this.SetStatusMessage("Network settings");

                    cc.AddChild(garviliaMgmtIf);
                    GARVILIAApplicationLogger.Instance.LogDebug(this.HostName,
                                "Applying the settings: ", cc.ToXml(WriteXmlOption.All));
                    ConfigConfMo ccmo
                           = MethodFactory.ConfigConfMo(
                                   this.SessionHandle, garviliaMgmtIf.Dn, cc, "false", x =>
                                   {
                                       GARVILIAApplicationLogger.Instance.LogDebug(this.HostName,
                                            "Applying the settings: ", x);
                                   });
                    if (ccmo.ErrorCode != 0)
                    {
                        GARVILIAApplicationLogger.Instance.LogError(this.HostName,
                            "Error while applying the IPMI over LAN settings. Details.");

                        LogErrorDetails(ccmo);
                    }
                    else
                    {
                        GARVILIAApplicationLogger.Instance.LogDebug(this.HostName,
                                        "Result of Configuration:",
                                        ccmo.OutConfig.ToXml(WriteXmlOption.All));
                    }
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogInfo(this.HostName,
                        "Network settings are not selected in the profile ");
                }
            }
            catch (Exception x)
            {
                GARVILIAApplicationLogger.Instance.LogError(this.HostName,
                    "Exception in method:", x);
            }
        }
        /// <summary>
        /// Sends enable as text and failCount, failWindow and penaltyTime as numbers; for example
        /// failCount="5" becomes 5, and failCount="five" becomes 0 through GetNumericValue. Unlike
        /// most sections it sets no status message of its own; RunConfigurationTask sets one just
        /// before the call.
        /// </summary>
        private void ConfigureIpBlocking(XElement ipBlockingNode)
        {
            bool isConfigChanged = false;
            try
            {
                //  Create the IpBlocking object and fill in the configured properties.
                ConfigConfig cc = new ConfigConfig();
                IpBlocking garviliaIpBlocking = new IpBlocking();

                foreach (XAttribute ipBlockingAttribute in ipBlockingNode.Attributes())
                {
                    if (string.IsNullOrEmpty(ipBlockingAttribute.Value))
                    {
                        continue;
                    }

                    switch (ipBlockingAttribute.Name.ToString())
                    {
                        case "enable":
                            garviliaIpBlocking.Enable = ipBlockingAttribute.Value;
                            isConfigChanged = true;
                            break;

                        case "failCount":
                            garviliaIpBlocking.FailCount =
                                GetNumericValue(ipBlockingAttribute.Value);
                            isConfigChanged = true;
                            break;

                        case "failWindow":
                            garviliaIpBlocking.FailWindow =
                                GetNumericValue(ipBlockingAttribute.Value);
                            isConfigChanged = true;
                            break;

                        case "penaltyTime":
                            garviliaIpBlocking.PenaltyTime =
                                GetNumericValue(ipBlockingAttribute.Value);
                            isConfigChanged = true;
                            break;


                        case "dn":
                            garviliaIpBlocking.Dn = ipBlockingAttribute.Value;
                            break;
                    }

                }
                /* If we have atleast one valid setting then only we should
                * apply the changes */
                if (isConfigChanged)
                {
                    // The blocking object is sent on its own to its dn, separately from any mgmtIf
                    // change made just before.
                    cc.AddChild(garviliaIpBlocking);
                    GARVILIAApplicationLogger.Instance.LogDebug(this.HostName,
                                "Applying the settings: ", cc.ToXml(WriteXmlOption.All));
                    ConfigConfMo ccmo
                           = MethodFactory.ConfigConfMo(
                                   this.SessionHandle, garviliaIpBlocking.Dn, cc, "false", x =>
                                   {
                                       GARVILIAApplicationLogger.Instance.LogDebug(this.HostName,
                                            "Applying the settings: ", x);
                                   });
                    if (ccmo.ErrorCode != 0)
                    {
                        GARVILIAApplicationLogger.Instance.LogError(this.HostName,
                            "Error while applying the SNMP Trap settings. Details.");

                        LogErrorDetails(ccmo);
                    }
                    else
                    {
                        GARVILIAApplicationLogger.Instance.LogDebug(this.HostName,
                                        "Result of Configuration:",
                                        ccmo.OutConfig.ToXml(WriteXmlOption.All));
                    }
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogInfo(this.HostName,
                        "IP blocking setings are not selected in the profile ");
                }
            }
            catch (Exception x)
            {
                GARVILIAApplicationLogger.Instance.LogError(this.HostName,
                    "Exception in method:", x);
            }
        }
        /// <summary>
        /// Merges one commSyslogClient element with the client the device already holds at the
        /// element's dn. hostname, dn, name and, on C_Series racks at Version201a or later, port
        /// fall back to the device's values when the attribute is absent. adminState must be
        /// present in the element. The request is sent only when adminState, hostname, name and dn
        /// all end up non-empty.
        /// </summary>
        private void ConfigureSyslogClient(XElement sysLogClient)
        {
            try
            {

                //SET overrides the default values if configured
                // Start off by reading the corresponding Syslog client
                // based on the Dn
                ConfigResolveDn crdn
                    = MethodFactory.ConfigResolveDn(this.SessionHandle,
                                                        sysLogClient.Attributes().Where(g => g.Name == "dn").FirstOrDefault().Value,
                                                        "false", null);
                // The dn attribute is required for the lookup just above. A device error or an
                // empty result ends the method without a log entry and without setting isError.
                if (crdn != null && crdn.ErrorCode == 0 && crdn.OutConfig != null
                    && crdn.OutConfig.GetChildCount() > 0)
                {
                    // Only the first returned CommSyslogClient is used, as the source of fallback
                    // values.
                    CommSyslogClient syslogclient = crdn.OutConfig.GetChild<Imc.CommSyslogClient>().FirstOrDefault();
                    if (syslogclient != null)
                    {
                        bool isConfigChanged = false;
                        ConfigConfig cc = new ConfigConfig();
                        CommSyslogClient garviliaSyslogClient = new CommSyslogClient();

                        // adminState is read without a null check, so an element without it throws
                        // and the catch logs the exception. An empty adminState value is kept as
                        // it is and later blocks the send.
                        garviliaSyslogClient.AdminState = sysLogClient.Attributes().Where(g => g.Name == "adminState").FirstOrDefault().Value;
                        XAttribute hostnameattribute = (sysLogClient.Attributes().Where(g => g.Name == "hostname")).FirstOrDefault();
                        // An attribute that is present but empty keeps the empty string instead of
                        // the device value. For example, hostname="" sets Hostname to "", and the
                        // non-empty check below then stops the send.
                        garviliaSyslogClient.Hostname = hostnameattribute == null ? syslogclient.Hostname : hostnameattribute.Value;

                        XAttribute dnattribute = (sysLogClient.Attributes().Where(g => g.Name == "dn")).FirstOrDefault();
                        garviliaSyslogClient.Dn = dnattribute == null ? syslogclient.Dn : dnattribute.Value;
    
                        XAttribute nameattribute = (sysLogClient.Attributes().Where(g => g.Name == "name")).FirstOrDefault();
                        garviliaSyslogClient.Name = nameattribute == null ? syslogclient.Name : nameattribute.Value;
      
                        if (this.SessionHandle.Version >= _VersionMeta.Version201a
                            && this.SessionHandle.GetRackSeries() == RackSeries.C_Series)
                        {
                            XAttribute portattribute = (sysLogClient.Attributes().Where(g => g.Name == "port")).FirstOrDefault();
                            // Port uses Convert.ToUInt32, so an empty or non-numeric port
                            // attribute throws and the client is not sent. On other racks or
                            // versions the port is not set at all.
                            garviliaSyslogClient.Port = portattribute == null ? syslogclient.Port : Convert.ToUInt32(portattribute.Value);
                        }

                        /* If we have atleast one valid setting then only we should
                        * apply the changes */
                        if (!(string.IsNullOrEmpty(garviliaSyslogClient.AdminState) || string.IsNullOrEmpty(garviliaSyslogClient.Hostname))
                            && !(string.IsNullOrEmpty(garviliaSyslogClient.Name) || string.IsNullOrEmpty(garviliaSyslogClient.Dn)))
                        {
                            // All four of adminState, hostname, name and dn must be non-empty. For
                            // example, an element holding adminState and dn with no hostname or
                            // name attributes still sends, taking hostname and name from the
                            // device object.
                            isConfigChanged = true;
                        }

                        if (isConfigChanged)
                        {
                            this.SetStatusMessage("Remote Logging Server settings");

                            cc.AddChild(garviliaSyslogClient);
                            GARVILIAApplicationLogger.Instance.LogDebug(this.HostName,
                                        "Applying the settings: ", cc.ToXml(WriteXmlOption.All));
                            ConfigConfMo ccmo
                                   = MethodFactory.ConfigConfMo(
                                           this.SessionHandle, garviliaSyslogClient.Dn, cc, "false", x =>
                                           {
                                               GARVILIAApplicationLogger.Instance.LogDebug(this.HostName,
                                                    "Applying the settings: ", x);
                                           });
                            if (ccmo.ErrorCode != 0)
                            {
                                GARVILIAApplicationLogger.Instance.LogError(this.HostName,
                                    "Error while applying the Remote Logging settings. Details.");

                                LogErrorDetails(ccmo);
                            }
                            else
                            {
                                GARVILIAApplicationLogger.Instance.LogDebug(this.HostName,
                                                "Result of Configuration:",
                                                ccmo.OutConfig.ToXml(WriteXmlOption.All));
                            }

                        }
                        else
                        {
                            GARVILIAApplicationLogger.Instance.LogInfo(this.HostName,
                                "SyslogClient settings are not selected in the profile ");
                        }
                    }
                    else
                    {
                        GARVILIAApplicationLogger.Instance.LogError(this.HostName,
                            "Error fetching the syslogclient.");
                    }
                }
            }
            catch (Exception x)
            {
                GARVILIAApplicationLogger.Instance.LogError(this.HostName,
                    "Exception in method:", x);
            }
        }
        /// <summary>
        /// Sends one profile trap with whatever id, adminState, notificationType, hostname, user,
        /// version and dn it carries. There is no completeness check like the one for SNMP users.
        /// It runs after ResetSnmpTraps has removed the traps that had a hostname. The id is parsed
        /// through GetNumericValue and also updates the status message with the trap number.
        /// </summary>
        private void ConfigureSnmpTrap(XElement snmpTrap)
        {
            try
            {
                //  Create the commSNMPTrap object and fill in the configured properties.
                ConfigConfig cc = new ConfigConfig();
                CommSnmpTrap garviliaSnmpTrap = new CommSnmpTrap();

                foreach (XAttribute snmpTrapAttribute in snmpTrap.Attributes())
                {
                    if (string.IsNullOrEmpty(snmpTrapAttribute.Value))
                    {
                        continue;
                    }

                    switch (snmpTrapAttribute.Name.ToString())
                    {
                        case "id":
                            garviliaSnmpTrap.Id = GetNumericValue(snmpTrapAttribute.Value);
                            // With id="abc" the message reads "SNMP Trap ID 0", because
                            // GetNumericValue returns 0.
                            this.SetStatusMessage("SNMP Trap ID " + garviliaSnmpTrap.Id);
                            break;

                        case "adminState":
                            garviliaSnmpTrap.AdminState =
                                snmpTrapAttribute.Value;
                            break;

                        case "notificationType":
                            garviliaSnmpTrap.NotificationType = snmpTrapAttribute.Value;
                            break;

                        case "hostname":
                            garviliaSnmpTrap.Hostname = snmpTrapAttribute.Value;
                            break;

                        case "port":
                            if ((this.SessionHandle.Version >= _VersionMeta.Version201a) &&
                                    (this.SessionHandle.GetRackSeries() == RackSeries.C_Series))
                            {
                                // Same rule as the SNMP port: only C_Series at Version201a or
                                // later. Convert.ToUInt32 throws on non-numeric text, which skips
                                // this trap through the catch.
                                garviliaSnmpTrap.Port = Convert.ToUInt32(snmpTrapAttribute.Value);
                            }
                            break;

                        case "user":
                            garviliaSnmpTrap.User = snmpTrapAttribute.Value;
                            break;

                        case "version":
                            garviliaSnmpTrap.Version = snmpTrapAttribute.Value;
                            break;

                        case "dn":
                            garviliaSnmpTrap.Dn = snmpTrapAttribute.Value;
                            break;
                    }
                }
                // Every trap element is sent, even one whose only values are its dn and an id.
                cc.AddChild(garviliaSnmpTrap);
                GARVILIAApplicationLogger.Instance.LogDebug(this.HostName,
                            "Applying the settings: ", cc.ToXml(WriteXmlOption.All));
                ConfigConfMo ccmo
                       = MethodFactory.ConfigConfMo(
                               this.SessionHandle, garviliaSnmpTrap.Dn, cc, "false", x =>
                               {
                                   GARVILIAApplicationLogger.Instance.LogDebug(this.HostName,
                                        "Applying the settings: ", x);
                               });
                if (ccmo.ErrorCode != 0)
                {
                    GARVILIAApplicationLogger.Instance.LogError(this.HostName,
                        "Error while applying the SNMP Trap settings. Details.");

                    LogErrorDetails(ccmo);
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogDebug(this.HostName,
                                    "Result of Configuration:",
                                    ccmo.OutConfig.ToXml(WriteXmlOption.All));
                }
            }
            catch (Exception x)
            {
                GARVILIAApplicationLogger.Instance.LogError(this.HostName,
                    "Exception in method:", x);
            }
        }
        /// <summary>
        /// Builds one SNMP user, decrypting authPwd and privacyPwd with SiteCode. It then refuses
        /// users whose security level needs passwords they lack: authpriv needs both passwords,
        /// authnopriv needs authPwd. The comparisons are case-sensitive, so a level spelled
        /// AuthPriv passes unchecked. A refused user is dropped silently, with no log entry and no
        /// isError.
        /// </summary>
        private void ConfigureSnmpUser(XElement snmpUser)
        {
            try
            {
                //  Create the commSNMPUser object and fill in the configured properties.
                ConfigConfig cc = new ConfigConfig();
                CommSnmpUser garviliaSnmpUser = new CommSnmpUser();

                foreach (XAttribute snmpUserAttribute in snmpUser.Attributes())
                {
                    if (string.IsNullOrEmpty(snmpUserAttribute.Value))
                    {
                        continue;
                    }

                    switch (snmpUserAttribute.Name.ToString())
                    {
                        case "id":
                            garviliaSnmpUser.Id = GetNumericValue(snmpUserAttribute.Value);
                            break;

                        case "name":
                            garviliaSnmpUser.Name =
                                snmpUserAttribute.Value;
                            // The status message shows the user's name as soon as it is read,
                            // before the request is sent.
                            this.SetStatusMessage("SNMP User " + garviliaSnmpUser.Name);
                            break;

                        case "securityLevel":
                            garviliaSnmpUser.SecurityLevel = snmpUserAttribute.Value;
                            break;

                        case "auth":
                            garviliaSnmpUser.Auth = snmpUserAttribute.Value;
                            break;

                        case "authPwd":
                            garviliaSnmpUser.AuthPwd =
                                Utilities.Decrypt(snmpUserAttribute.Value, this.SiteCode);
                            break;

                        case "privacy":
                            garviliaSnmpUser.Privacy = snmpUserAttribute.Value;
                            break;

                        case "privacyPwd":
                            garviliaSnmpUser.PrivacyPwd =
                                     Utilities.Decrypt(snmpUserAttribute.Value, this.SiteCode);
                            break;

                        case "dn":
                            garviliaSnmpUser.Dn = snmpUserAttribute.Value;
                            break;
                    }
                }
                // These flags test the decrypted values. A stored password that decrypts to an
                // empty string counts as missing.
                bool isPrivacyPwdNullOrEmpty = 
                    string.IsNullOrEmpty(garviliaSnmpUser.PrivacyPwd);
                bool isAuthPwdNullOrEmpty = 
                    string.IsNullOrEmpty(garviliaSnmpUser.AuthPwd);

                // For example, securityLevel=authpriv with authPwd set and privacyPwd missing
                // returns here. The same user with securityLevel=noauthnopriv is sent without any
                // password check.
                if (string.Compare(garviliaSnmpUser.SecurityLevel,"authpriv") == 0)
                {
                    if (isAuthPwdNullOrEmpty || isPrivacyPwdNullOrEmpty)
                    {
                        return;
                    }
                }
                if (string.Compare(garviliaSnmpUser.SecurityLevel, "authnopriv") == 0)
                {
                    if (isAuthPwdNullOrEmpty)
                    {
                        return;
                    }
                }
                
                // The checks above run before the object is added, so a refused user never reaches
                // the device. ResetSnmpUsers has already cleared its old slot.
                cc.AddChild(garviliaSnmpUser);
                GARVILIAApplicationLogger.Instance.LogInfo(this.HostName,
                            "Applying settings for SNMP User:", garviliaSnmpUser.Name);

                ConfigConfMo ccmo
                       = MethodFactory.ConfigConfMo(
                               this.SessionHandle, garviliaSnmpUser.Dn, cc, "false", null);
                if (ccmo.ErrorCode != 0)
                {
                    GARVILIAApplicationLogger.Instance.LogError(this.HostName,
                        "Error while applying the SNMP User settings. Details.");

                    LogErrorDetails(ccmo);
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogInfo(this.HostName,
                                    "Applied the settings successfully for SNMP User:", 
                                    garviliaSnmpUser.Name);
                }
            }
            catch (Exception x)
            {
                GARVILIAApplicationLogger.Instance.LogError(this.HostName,
                    "Exception in method:", x);
            }
        }
        /// <summary>
        /// Reads every commSnmpUser on the device. For each one that has a name, it sends an object
        /// with the same Id and Dn and an empty Name, which is how this code clears a user slot
        /// before the profile's users are written. Users without a name are skipped. Failures are
        /// logged per user without setting isError, and an exception stops the loop without failing
        /// the run.
        /// </summary>
        private void ResetSnmpUsers()
        {
            try
            {
                ConfigResolveClass crc
                    = MethodFactory.ConfigResolveClass(
                        this.SessionHandle, "commSnmpUser", "true", x =>
                        {
                            GARVILIAApplicationLogger.Instance.LogDebug(this.HostName,
                            "List of SNMP Users: ", x);
                        });

                if (crc.ErrorCode == 0)
                {
                    IEnumerable<CommSnmpUser> snmpUsers = crc.OutConfigs.GetChild<Imc.CommSnmpUser>();
                    foreach (CommSnmpUser snmpUser in snmpUsers)
                    {
                        // Slots that already have no name are skipped, so only occupied slots
                        // cause a request.
                        if (string.IsNullOrEmpty(snmpUser.Name))
                        {
                            continue;
                        }

                        ConfigConfig cc = new ConfigConfig();
                        CommSnmpUser user = new CommSnmpUser();
                        user.Id = snmpUser.Id;
                        // Only Id, Dn and the empty Name are set on the clearing object; no other
                        // field of the existing user is sent back.
                        user.Name = string.Empty;
                        user.Dn = snmpUser.Dn;
                        cc.AddChild(user);
                        ConfigConfMo ccmo
                               = MethodFactory.ConfigConfMo(
                                       this.SessionHandle, user.Dn, cc, "false", x =>
                                       {
                                           GARVILIAApplicationLogger.Instance.LogDebug(this.HostName,
                                                "Applying the settings: ", x);
                                       });

                        if (ccmo.ErrorCode != 0)
                        {
                            GARVILIAApplicationLogger.Instance.LogError(this.HostName,
                                "Error while resetting the SNMP User settings. Details.");

                            GARVILIAApplicationLogger.Instance.LogError(this.HostName,
                                        "Error code: " + ccmo.ErrorCode);

                            GARVILIAApplicationLogger.Instance.LogError(this.HostName,
                                        "Error Message: " + ccmo.ErrorDescr);
                        }
                    }
                }
            }
            catch (Exception x)
            {
                GARVILIAApplicationLogger.Instance.LogError(this.HostName, "Exception in method:", x);
            }
        }
        /// <summary>
        /// Formats the section-status resource string with the given label, for example "SSH
        /// Properties", into StatusMessage. Each call overwrites the previous message.
        /// </summary>
        private void SetStatusMessage(string settingType)
        {
            this.StatusMessage = string.Format(Properties.Resources.ConfiguringX0OnCalranexIMC, settingType);
        }
        /// <summary>
        /// Parses a non-negative whole number. TryParse leaves 0 on failure, so "8080" gives 8080,
        /// while "-1", "12.5", "abc" or any value above 4294967295 gives 0 rather than an
        /// exception. Sections that use it therefore send 0 instead of aborting.
        /// </summary>
        private static uint GetNumericValue(string numberString)
        {
            uint numericValue;
            UInt32.TryParse(numberString, out numericValue);
            return numericValue;
        }
        /// <summary>
        /// Sets isError and logs the device's error code and description. Apart from the direct
        /// assignment in ConfigureIpAddress, it is the only path by which a section's device-side
        /// rejection fails the task.
        /// </summary>
        private void LogErrorDetails(ConfigConfMo configMo)
        {
            this.isError = true;
            GARVILIAApplicationLogger.Instance.LogError(this.HostName,
                "Error code: " + configMo.ErrorCode);

            GARVILIAApplicationLogger.Instance.LogError(this.HostName,
                "Error Message: " + configMo.ErrorDescr);
        }

        public static bool AcceptAllCertifications(object sender,
                                           X509Certificate certification,
                                           X509Chain chain,
                                           SslPolicyErrors sslPolicyErrors)
        {
            return true;
        }

        /// <summary>
        /// Opens a cookie session on the device's HTTP data interface by posting the user name and
        /// password to /data/login, with a 60 s timeout. The returned WebResponse holds the session
        /// cookies that SenderCmd and LogOff copy into their own requests; LogOff closes it. Any
        /// exception is logged against CIMCIP and null is returned.
        /// </summary>
        public WebResponse LoginGARVILIA(String garviliaIP, String user, String pwd)
        {
            WebResponse response = null;
            try
            {
                ServicePointManager.ServerCertificateValidationCallback
                   = new RemoteCertificateValidationCallback
                   (AcceptAllCertifications);

                // Generate the URL
                string loginURL = string.Format("https://{0}/data/login", garviliaIP);

                // Login via HTTP POST into GARVILIA, so a cookie will return.
                // The HTTP POST is the vehicle for returning the cookie.

                HttpWebRequest webReq = (HttpWebRequest)WebRequest.Create(loginURL);

                // Set the Cookie attributes
                webReq.CookieContainer = new CookieContainer();
                // A cookie named _appwebSessionId_ is placed in the container for the device host
                // before posting. The session cookies are then read from the response, not from
                // this container.
                Cookie loggingIn = new Cookie("_appwebSessionId_", "Logging_In", "/", garviliaIP);
                webReq.CookieContainer.Add(loggingIn);
                webReq.Method = "POST";

                webReq.ContentType = "text/xml";
                webReq.Timeout = 60000;

                // Generate the data, which is the text of the POST.
                string postData = string.Format("user={0}&password={1}", user, pwd);
                // ContentLength is set from the UTF-8 byte count rather than the character count,
                // so a multi-byte character counts as its encoded length.
                byte[] postDataBytes = Encoding.UTF8.GetBytes(postData);

                // Assign the data and send it off
                webReq.ContentLength = postDataBytes.Length;
                // The body is written and the request stream closed before GetResponse. The
                // request is sent when the response is requested.
                using (Stream requestStream = webReq.GetRequestStream())
                {
                    requestStream.Write(postDataBytes, 0, postDataBytes.Length);
                }

                // Get the response.
                response = webReq.GetResponse();

            }
            catch (Exception x)
            {
                GARVILIAApplicationLogger.Instance.LogError(this.CIMCIP, "Exception in method", x);
            }

            return response;
        }

        /// <summary>
        /// Ends the HTTP data session. It copies the login response's cookies into a new request,
        /// posts an empty body to /data/logout at garviliaIp, fetches and disposes the reply, then
        /// closes the login response. It returns true only when all of that completes. Any
        /// exception, including the one raised for a null garviliaResponse, is logged and false is
        /// returned, with the login response left open.
        /// </summary>
        public bool LogOff(string garviliaIp, WebResponse garviliaResponse)
        {
            try
            {
                //// Outbound log-off for the GARVILIA session.
                //// This will clear the session and free up GARVILIA resources.
                //// Using the login cookie, this code will return a global logout.
                ////     https://<ip>/data/logout

                // Capture the Cookies from the Login response
                CookieCollection cookies = ((HttpWebResponse)garviliaResponse).Cookies;

                // This Request URL logs out of the global session
                // and returns a "ok", which gets ignored. 
                string logoffUrl = string.Format("https://{0}/data/logout", garviliaIp);
                HttpWebRequest webReq = (HttpWebRequest)WebRequest.Create(logoffUrl);

                // Set the Cookies from the session, 
                webReq.CookieContainer = new CookieContainer();
                // Only cookies the login response carried are sent. If the login set none, the
                // logout is posted without a session cookie.
                foreach (Cookie cookie in cookies)
                {
                    webReq.CookieContainer.Add(cookie);
                }
                webReq.Method = "POST";

                webReq.ContentType = "text/xml";
                webReq.Timeout = 60000;

                // The body is empty, so ContentLength is 0; the request carries only the cookies.
                byte[] postDataBytes = Encoding.UTF8.GetBytes("");
                webReq.ContentLength = postDataBytes.Length;

                // Writing the POST request to get set for an answer.
                // Ignore the response of "Ok", which would mean the call made it.
                using (Stream requestStream = webReq.GetRequestStream())
                {
                    requestStream.Write(postDataBytes, 0, postDataBytes.Length);
                }

                // Gettting the response makes the Log-off call
                using (WebResponse webResponse = webReq.GetResponse())
                {
                    // The stream is opened and disposed without being read. Getting the response
                    // is what completes the logout call.
                    using (Stream responseStream = webResponse.GetResponseStream())
                    {

                    }
                }

                // Close the login response
                garviliaResponse.Close();
                // No exceptions, returns success
                return true;
            }
            catch (Exception x)
            {
                GARVILIAApplicationLogger.Instance.LogError(this.CIMCIP, "Exception in method", x);
            }

            // Last return, takes care of the failure, if something went wrong in the above.
            return false;
        }

        /// <summary>
        /// Posts an empty body to the full URL it is given, carrying the login response's cookies,
        /// and parses the reply as XML. It returns null if the request fails before a reply is
        /// loaded. If the reply arrives but cannot be parsed, the empty XmlDocument created just
        /// before Load is returned. ConfigureIpAddress then fails to find root, and its catch only
        /// logs.
        /// </summary>
        public XmlDocument SenderCmd(string sendercmd, WebResponse response)
        {
            XmlDocument xresponse = null;
            try
            {
                // A null response throws here, and the catch returns null without sending
                // anything.
                CookieCollection cookies = ((HttpWebResponse)response).Cookies;
                GARVILIAApplicationLogger.Instance.LogInfo(this.HostName, "Command Input: " + sendercmd);
                // string.Format with no arguments returns the text unchanged as long as it holds
                // no braces. The URL built by ConfigureIpAddress has none once its own
                // placeholders are filled.
                string Url = string.Format(sendercmd);

                HttpWebRequest webReq = (HttpWebRequest)WebRequest.Create(Url);

                webReq.CookieContainer = new CookieContainer();
                foreach (Cookie cookie in cookies)
                {
                    webReq.CookieContainer.Add(cookie);
                }
                webReq.Method = "POST";

                webReq.ContentType = "text/xml";
                webReq.Timeout = 60000;

                byte[] postDataBytes = Encoding.UTF8.GetBytes("");
                webReq.ContentLength = postDataBytes.Length;

                using (Stream requestStream = webReq.GetRequestStream())
                {
                    requestStream.Write(postDataBytes, 0, postDataBytes.Length);
                }

                using (WebResponse webResponse = webReq.GetResponse())
                {
                    using (Stream responseStream = webResponse.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(responseStream))
                        {

                            xresponse = new XmlDocument();
                            // With XmlResolver set to null, external DTDs and entities referenced
                            // by the reply are not fetched while loading.
                            xresponse.XmlResolver = null;
                            xresponse.Load(reader);
                        }
                    }
                }

                // Any bad return value becomes evident here.
                if (xresponse != null)
                {
                    GARVILIAApplicationLogger.Instance.LogInfo(this.HostName,
                        "Response from the command:", xresponse.OuterXml);
                }

            }
            catch (Exception x)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception in method" , x);
            }
            // The caller checks for null before reading the status, but not for an empty document.
            return xresponse;
        }
        #endregion

    }
}
