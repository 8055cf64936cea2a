/*
 * Drives a RAID controller through an HTTPS XML interface on a remote node. The constructor logs
 * in once and keeps the login response, and every later request copies that response's cookies to
 * carry the session. Query methods build a data?get URI, post it through SenderCmd and map the
 * returned XML into controller, disk and RAID-level objects. Change methods build a data?set URI
 * and hand it to ExecuteSenderCommand, which waits, posts and retries while the node reports it is
 * busy or not ready. IsESeriesServer chooses between two command syntaxes, and LogOff closes the
 * shared login response, so it belongs after all other calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.Xml;
using Calranex.Integration.Types;
using Calranex.Integration.Common;
using Calranex.Integration.XMLAPIUtils.Properties;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Calranex.Integration.XMLAPIUtils
{
    /// <summary>
    /// Holds one session per instance: the node address and login response are fixed at
    /// construction and shared by every method, so reaching another node or logging in again needs
    /// a new instance.
    /// </summary>
    public class RAIDConfiguration
    {
        #region Private Variables

        /// <summary>
        /// Number of attempts ExecuteSenderCommand makes. With SLEEPTIME before each one, a command
        /// that keeps getting a busy or not-ready reply is abandoned after 16 × 30000 ms, about
        /// eight minutes of waiting.
        /// </summary>
        private const int MAXRETRY = 16;
        // Time to sleep in milliseconds
        private const int SLEEPTIME = 30000;

        //Response from login
        private readonly WebResponse GARVILIAResponse = null;
        /// <summary>
        /// Host placed into every request URI and passed to the logger; it is assigned before login
        /// so that login errors are logged against this node.
        /// </summary>
        private string CIMCIP{get; set;}

        #endregion

        #region Public Properties

        /// <summary>
        /// Selects the E-series command syntax in ResetController, CreateVirtualDisk, SetBootable
        /// and CreateGlobalHotSpare. It defaults to false and nothing here sets it, so it must be
        /// assigned after construction and before those calls.
        /// </summary>
        public bool IsESeriesServer
        {
            get;
            set;
        }

        //valid only if login is sucessfull
        public bool IsLoginSucessful
        {
            // True whenever LoginGARVILIA returned a response object. An HTTP error makes
            // GetResponse throw and leaves it null, but a reply that is not valid XML still
            // counts, because the response is stored before the body is parsed.
            get
            {
                if(GARVILIAResponse == null)
                {
                    return false;
                }
                return true;
            }
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Matches the RemoteCertificateValidationCallback signature, but accepts a server
        /// certificate only when there are no SSL policy errors, the same outcome as default
        /// validation.
        /// </summary>
        public static bool AcceptAllCertifications(object sender, X509Certificate certification, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Constructor of class
        /// </summary>
        /// <param name="garviliaIP">RAID-2 node IP Address</param>
        /// <param name="credentials">RAID-2 node Credentials</param>
        public RAIDConfiguration(string garviliaIP, GARVILIACredentials credentials)
        {
            // The address is stored first so that LoginGARVILIA's error logging has it. Login
            // happens here, so constructing the object makes a network call that can block for up
            // to the 60 second timeout.
            this.CIMCIP = garviliaIP;
            GARVILIAResponse = LoginGARVILIA(garviliaIP, credentials.UserName, credentials.Password);
        }

        /// <summary>
        /// Login to GARVILIA
        /// </summary>
        /// <param name="garviliaIP">RAID-2 node IP Address</param>
        /// <param name="user">Username</param>
        /// <param name="pwd">Password</param>
        /// <returns>HttpWebResponse object for the login</returns>
        private WebResponse LoginGARVILIA(string garviliaIP, string user, string pwd)
        {
            // Stays null if anything up to GetResponse throws, which is how IsLoginSucessful
            // detects failure; exceptions are logged and never rethrown.
            WebResponse response = null;
            try
            {
                XmlDocument responseData = new XmlDocument();
                string uri = string.Format("https://{0}/data/login", garviliaIP);
                HttpWebRequest loginRequest = (HttpWebRequest)WebRequest.Create(uri);
                loginRequest.CookieContainer = new CookieContainer();
                // A placeholder session cookie is sent with the login post. The cookies reused by
                // later requests come from the login response, not from this container.
                Cookie cookie = new Cookie ("_appwebSessionId_", "Logging_In", "/", garviliaIP); 
                loginRequest.CookieContainer.Add(cookie);
                loginRequest.Method = "POST";
                loginRequest.ContentType = "text/xml";
                //Time for a login call to execute; default is 100000
                loginRequest.Timeout = 60000;
                // The body is form-style key=value pairs even though ContentType says text/xml;
                // ContentLength must match the UTF-8 byte count written below.
                string InputSTR = string.Format("user={0}&password={1}", user, pwd);
                byte[] byteArray = Encoding.UTF8.GetBytes(InputSTR);
                loginRequest.ContentLength = byteArray.Length;
                Stream dataStream = loginRequest.GetRequestStream();
                dataStream.Write(byteArray, 0, byteArray.Length);
                dataStream.Close();
                response = loginRequest.GetResponse();
                dataStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(dataStream);
                // Parsing only checks that the reply is XML; the parsed document is then
                // discarded.
                responseData.Load(reader);
            }
            catch (Exception exception)
            {
                // Logged and swallowed, so the constructor still completes and callers must check
                // IsLoginSucessful.
                GARVILIAApplicationLogger.Instance.LogError(CIMCIP, "Exception in method", exception);
            }
            return response;
        }

        /// <summary>
        /// Send a command to RAID-2 node
        /// </summary>
        /// <param name="sendercmd"></param>
        /// <param name="response"></param>
        /// <returns>Xml response sent by the node</returns>
        public XmlDocument SenderCmd(string sendercmd, WebResponse response)
        {

            XmlDocument responseData = new XmlDocument();
            // Session cookies are copied from the login response into a fresh container for every
            // request. After a failed login the response is null, this read throws, and SenderCmd
            // does not catch it, so the exception reaches the calling method.
            CookieCollection cookie = ((HttpWebResponse)response).Cookies;
        
            // Logging input
            GARVILIAApplicationLogger.Instance.LogInfo(CIMCIP, "Command Input: " + sendercmd);
            
            // sendercmd is already a full URI; every caller in this class builds it from CIMCIP
            // and the command text.
            string uri = string.Format(sendercmd);
            HttpWebRequest getRequest = (HttpWebRequest)WebRequest.Create(uri);
            getRequest.CookieContainer = new CookieContainer();            
            foreach (Cookie cook in cookie)
            {
                getRequest.CookieContainer.Add(cook);
            }
            getRequest.Method = "POST";
            getRequest.ContentType = "text/xml";
            // Time for a login call to execute; default is 100000
            getRequest.Timeout = 60000;
            // Commands travel in the query string, so the POST body is empty: ContentLength is 0,
            // and the stream is opened and closed only to complete the request.
            byte[] byteArray = Encoding.UTF8.GetBytes("");

            getRequest.ContentLength = byteArray.Length;
            Stream getDataStream = getRequest.GetRequestStream();
            getDataStream.Write(byteArray, 0, byteArray.Length);
            getDataStream.Close();
            // A non-success HTTP status throws WebException here, and parse errors from Load also
            // propagate, so each caller's own catch decides the outcome.
            using (HttpWebResponse getResponse = (HttpWebResponse)getRequest.GetResponse())
            {
                getDataStream = getResponse.GetResponseStream();
                using (StreamReader reader = new StreamReader(getDataStream))
                {
                    responseData.Load(reader);
                    reader.Close();
                    getResponse.Close();
                    if (responseData != null)
                    {
                        GARVILIAApplicationLogger.Instance.LogInfo(CIMCIP, "Response from the command:", responseData.OuterXml);
                    }
                    // Returns the whole document; callers navigate from it, for example
                    // root/AdapterList or //status.
                    return responseData;
                }
            }
        }

        /// <summary>
        /// Log of from the RAID-2 Node
        /// </summary>
        /// <returns>Operation Status</returns>
        public bool LogOff()
        {
            try
            {                
                // Reuses the login cookies so that the logout targets the same session; after a
                // failed login this read throws and is logged like any other error.
                CookieCollection cookie = ((HttpWebResponse)GARVILIAResponse).Cookies;
                string uri = string.Format("https://{0}/data/logout", CIMCIP);
                HttpWebRequest getRequest = (HttpWebRequest)WebRequest.Create(uri);
                getRequest.CookieContainer = new CookieContainer();
                foreach (Cookie cook in cookie)
                {
                    getRequest.CookieContainer.Add(cook);
                }
                getRequest.Method = "POST";
                getRequest.ContentType = "text/xml";
                //Time for a login call to execute; default is 100000
                getRequest.Timeout = 60000;
                byte[] byteArray = Encoding.UTF8.GetBytes("");
                getRequest.ContentLength = byteArray.Length;
                Stream getDataStream = getRequest.GetRequestStream();
                getDataStream.Write(byteArray, 0, byteArray.Length);
                getDataStream.Close();
                using (HttpWebResponse getResponse = (HttpWebResponse)getRequest.GetResponse())
                {
                    getDataStream = getResponse.GetResponseStream();
                    StreamReader reader = new StreamReader(getDataStream);
                    getResponse.Close();  
                    // Closes the logout reply and then the stored login response that all the
                    // other methods depend on.
                    GARVILIAResponse.Close();
                }
            }
            catch (Exception exception)
            {
                GARVILIAApplicationLogger.Instance.LogError(CIMCIP, "Exception in method", exception);
            }
            return true;
        }
        #endregion
        #region Public methods

        /// <summary>
        /// Get information for all the controllers
        /// </summary>
        /// <returns>Controllers information</returns>
        public List<RaidControllerInformation> GetControllerInformation()
        {
            // Stays null until the first adapter is read, so the caller gets null rather than an
            // empty list when the node reports no adapters or the first step throws. An exception
            // midway returns the adapters collected so far.
            List<RaidControllerInformation> lstcontrollerInformation = null;
            try
            {
                string uri = string.Format("https://{0}/data?get=storadapter[ALL 0]", CIMCIP);
                XmlDocument responseData = SenderCmd(uri, GARVILIAResponse);
                XmlNode mainNode = responseData.SelectSingleNode("root/AdapterList");
                // A reply without root/AdapterList leaves mainNode null, so this line throws and
                // the catch turns it into the null or partial result.
                XmlNodeList allAdapters = mainNode.SelectNodes("Adapter");

                foreach (XmlNode adapter in allAdapters)
                {
                    // controller and product-name are required, and a missing one throws and ends
                    // the loop. default-writePolicy and has-foreign-config are optional and fall
                    // back to an empty string and false.
                    string pciSlot = adapter.SelectSingleNode("controller").InnerText;
                    string productInformation = adapter.SelectSingleNode("product-name").InnerText;
                    XmlNode writepolicyNode = adapter.SelectSingleNode("default-writePolicy");
                    string writepolicy = writepolicyNode != null ? writepolicyNode.InnerText:string.Empty;
                    XmlNode hasForeignConfig = adapter.SelectSingleNode("has-foreign-config");
                    // The comparison ignores case, so True or TRUE also marks foreign config.
                    bool HasForeignConfig = hasForeignConfig != null ? string.Compare(hasForeignConfig.InnerText, "true", true) == 0 : false;
                   
                    // PhysicalDisks makes one more request per adapter through GetHardDiskInfo,
                    // using the controller text as the slot. It is null when that call fails or
                    // finds no drives.
                    RaidControllerInformation newController = new RaidControllerInformation
                    {
                        PCISlot = pciSlot,
                        ControllerName = productInformation,
                        DefaultWritePolicy = writepolicy,
                        PhysicalDisks = GetHardDiskInfo(pciSlot),
                        HasForeignConfig = HasForeignConfig
                    };
                    if (lstcontrollerInformation == null)
                    {
                        lstcontrollerInformation = new List<RaidControllerInformation>();
                    }
                    lstcontrollerInformation.Add(newController);
                }
            }
            catch (Exception exception)
            {
                GARVILIAApplicationLogger.Instance.LogError(CIMCIP, "Exception in method", exception);
            }
            return lstcontrollerInformation;
        }

        /// <summary>
        /// Get supported RAID levels for a controller
        /// </summary>
        /// <param name="PCISlot">PCI slot where RAID controller is plugged</param>
        /// <returns>Supported RAID levels</returns>
        public List<string> GetSupportedRaidLevels(string PCISlot)
        {
            // Unlike the other queries this method has no catch, so network, XML and
            // missing-element errors reach the caller.
            string uri = string.Format("https://{0}/data?get=storadapter[{1} 2]", CIMCIP, PCISlot);
            XmlDocument responseData = SenderCmd(uri, GARVILIAResponse);
            List<string> lstVDMaxSize = new List<string>();
            XmlNode raidNode = responseData.SelectSingleNode("root/AdapterList");
           
            // The leading // searches the whole document rather than only under raidNode and takes
            // the first match; a missing flag element throws NullReferenceException. CompareTo is
            // case-sensitive, so only the exact text true adds a level.
            string supported = raidNode.SelectSingleNode("//supports-raid-0").InnerText;
            if (supported.CompareTo("true") == 0)
            {
                lstVDMaxSize.Add("RAID_0");
            }
            supported = raidNode.SelectSingleNode("//supports-raid-1").InnerText;            
            if (supported.CompareTo("true") == 0)
            {
                lstVDMaxSize.Add("RAID_1");
            }
            supported = raidNode.SelectSingleNode("//supports-raid-5").InnerText;
            if (supported.CompareTo("true") == 0)
            {
                lstVDMaxSize.Add("RAID_5");
            }
            supported = raidNode.SelectSingleNode("//supports-raid-6").InnerText;            
            if (supported.CompareTo("true") == 0)
            {
                lstVDMaxSize.Add("RAID_6");
            }
            supported = raidNode.SelectSingleNode("//supports-raid-10").InnerText;            
            if (supported.CompareTo("true") == 0)
            {
                lstVDMaxSize.Add("RAID_10");
            }
            supported = raidNode.SelectSingleNode("//supports-raid-50").InnerText;            
            if (supported.CompareTo("true") == 0)
            {
                lstVDMaxSize.Add("RAID_50");
            }
            supported = raidNode.SelectSingleNode("//supports-raid-60").InnerText;            
            if (supported.CompareTo("true") == 0)
            {
                lstVDMaxSize.Add("RAID_60");
            }

            // The order is fixed from RAID_0 to RAID_60; for example, a reply with only raid-1 and
            // raid-5 set to true yields RAID_1, RAID_5.
            return lstVDMaxSize;
        }

        /// <summary>
        /// Returns the list of Hard disk information
        /// </summary>
        /// <param name="PCISlot"></param>
        /// <returns></returns>
        public List<PhysicalDiskInformation> GetHardDiskInfo(string PCISlot)
        {
            // Null when there are no PhysicalDrive elements or the request fails. If a later drive
            // fails to parse, the drives already added are still returned.
            List<PhysicalDiskInformation> lstallDrivesInformation = null;
            try
            {
                string uri = string.Format("https://{0}/data?get=physicalDrive[{1} ALL]", CIMCIP, PCISlot);
                XmlDocument responseData = SenderCmd(uri, GARVILIAResponse);
                XmlNode mainNode = responseData.SelectSingleNode("root/PhysicalDriveList");
                XmlNodeList allDrives = mainNode.SelectNodes("PhysicalDrive");
                foreach (XmlNode drive in allDrives)
                {
                    if (lstallDrivesInformation == null)
                    {
                        lstallDrivesInformation = new List<PhysicalDiskInformation>();
                    }
                    PhysicalDiskInformation physicalDriveInformation = new PhysicalDiskInformation();
                    // physical-drive must be a plain integer. It becomes DiskID, which the create,
                    // hot-spare and clear commands send back to the node.
                    physicalDriveInformation.DiskID = Convert.ToInt32(drive.SelectSingleNode("physical-drive").InnerText);
                    //Need to cut off the MB text here //3756493 MB
                    string size = drive.SelectSingleNode("coerced-size").InnerText;
                    // Drops the last three characters, the space and the MB unit: 3756493 MB
                    // becomes 3756493. Convert.ToInt32 then throws on any text that is not a plain
                    // integer once cut, and the catch ends the loop.
                    string original = size.Substring(0, size.Length - 3);
                    physicalDriveInformation.DiskSize = Convert.ToInt32(original);

                    // Check for foreign errors
                    //Foreign Configuration
                    physicalDriveInformation.HasForeignConfig = drive.SelectSingleNode("physical-drive-status").InnerText.Equals("Foreign Configuration", StringComparison.CurrentCultureIgnoreCase);

                    // Each drive is added with HasForeignConfig set when its status text is
                    // Foreign Configuration, ignoring case; ClearForeignConfiguration reads that
                    // flag to choose which drives to clear.
                    lstallDrivesInformation.Add(physicalDriveInformation);
                }
            }
            catch (Exception exception)
            {
                GARVILIAApplicationLogger.Instance.LogError(CIMCIP, "Exception in method", exception);
            }
            return lstallDrivesInformation;
        }

        /// <summary>
        /// Resets Controller to the factory fresh state
        /// </summary>
        /// <param name="controller">RAID controller information</param>
        /// <returns>Operation Status</returns>
        public bool ResetController(RaidControllerInformation controller)
        {
            try
            {
                // Lists every virtual drive on the controller and then deletes them one at a time.
                string uri = string.Format("https://{0}/data?get=virtualDrive[{1} ALL general]", CIMCIP, controller.PCISlot);

                XmlDocument responseData = SenderCmd(uri, GARVILIAResponse);
                XmlNode mainNode = responseData.SelectSingleNode("root/VirtualDriveList");
                XmlNodeList allDrives = mainNode.SelectNodes("VirtualDrive");

                // Each delete goes through ExecuteSenderCommand and so waits at least 30 seconds.
                // The first failed delete returns false, and the drives deleted before it stay
                // deleted.
                foreach (XmlNode vDrive in allDrives)
                {
                    string vDriveId = vDrive.SelectSingleNode("virtual-drive").InnerText;

                    // The doubled backslash puts a backslash before each colon of the key:value
                    // pairs in the URI. The E-series form below passes slot and drive as plain
                    // positional arguments instead.
                    uri = string.Format("https://{0}/data?set=virtualDriveOperation(controller\\:{1},virtual-drive\\:{2},operation\\:delete-drive)", CIMCIP, controller.PCISlot, vDriveId);
                    if (IsESeriesServer)
                    {
                        uri = string.Format("https://{0}/data?set=deleteVirtualDrive({1},{2})", CIMCIP, controller.PCISlot, vDriveId);
                    }
                    //Send Command.
                    if (!ExecuteSenderCommand(uri))
                    {
                        return false;
                    };
                }
            }
            catch (Exception exception)
            {
                // Any exception, including a missing VirtualDriveList, gives false. A controller
                // with no virtual drives gives true without sending any delete.
                GARVILIAApplicationLogger.Instance.LogError("Exception in method:", exception);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Create VirtualDisk in the RAID-2 Node
        /// </summary>
        /// <param name="vd">Virtual Drive information</param>
        /// <returns>Virtual Drive information</returns>
        public bool CreateVirtualDisk(RAIDVirtualDiskInformation vd)
        {
            try
            {
                var raidDrives = string.Empty;
                int totalPhysicalDisks = vd.PhysicalDisks.Count();
                int currentPhysicalDisks = 0;
                //Raid 0 is using (numphysical drives) Physical drives. List them and pass it on.
                
                if(string.Compare(vd.RAIDLevel, "10") == 0)
                {
                    // For RAID 10, 50 and 60 the disks are split into groups of SpanLength. With
                    // disks 1, 2, 3, 4 and SpanLength 2 the loop writes [1. and then [1.2., trims
                    // the trailing dot and closes the group as [1.2], then goes on to [1.2][3.4].
                    // The three spanned branches build the same string and differ only in the
                    // level they match.
                    foreach (var physicalDisk in vd.PhysicalDisks)
                    {
                        // SpanLength is converted again for each disk, and a SpanLength of 0
                        // throws DivideByZeroException, which the catch below turns into false.
                        if (currentPhysicalDisks % Convert.ToInt32(vd.SpanLength) == 0)
                        {
                            raidDrives = raidDrives + "[";
                        }
                        raidDrives = raidDrives + physicalDisk.DiskID.ToString();
                        raidDrives = raidDrives + ".";
                        currentPhysicalDisks++;

                        if (currentPhysicalDisks % Convert.ToInt32(vd.SpanLength) == 0)
                        {
                            // Trim('.') only removes the trailing dot, because each group starts
                            // with a bracket.
                            raidDrives = raidDrives.Trim('.');
                            raidDrives = raidDrives + "]";
                        }
                    }

                }
                else if (vd.RAIDLevel.CompareTo("50") == 0)
                {
                    foreach (var physicalDisk in vd.PhysicalDisks)
                    {
                        if (currentPhysicalDisks % Convert.ToInt32(vd.SpanLength) == 0)
                        {
                            raidDrives = raidDrives + "[";
                        }
                        raidDrives = raidDrives + physicalDisk.DiskID.ToString();
                        raidDrives = raidDrives + ".";
                        currentPhysicalDisks++;

                        if (currentPhysicalDisks % Convert.ToInt32(vd.SpanLength) == 0)
                        {
                            raidDrives = raidDrives.Trim('.');
                            raidDrives = raidDrives + "]";
                        }
                    }
                }
                else if (vd.RAIDLevel.CompareTo("60") == 0)
                {
                    foreach (var physicalDisk in vd.PhysicalDisks)
                    {
                        if (currentPhysicalDisks % Convert.ToInt32(vd.SpanLength) == 0)
                        {
                            raidDrives = raidDrives + "[";
                        }
                        raidDrives = raidDrives + physicalDisk.DiskID.ToString();
                        raidDrives = raidDrives + ".";
                        currentPhysicalDisks++;

                        if (currentPhysicalDisks % Convert.ToInt32(vd.SpanLength) == 0)
                        {
                            raidDrives = raidDrives.Trim('.');
                            raidDrives = raidDrives + "]";
                        }
                    }
                }
                else
                {
                    // Every other level puts all disks in one group: [1 2 3] on E-series and
                    // [1.2.3] otherwise.
                    raidDrives = raidDrives + "[";
                    
                    if (IsESeriesServer)
                    {
                        // E series C220M3 and greater
                        vd.PhysicalDisks.ForEach(x => raidDrives += string.Format("{0} ", x.DiskID));
                        
                        // Removes the trailing space left after the last disk.
                        raidDrives = raidDrives.Trim();
                    }
                    else
                    {
                        // D and below uses the [1.2.] syntax on PI5.2
                        vd.PhysicalDisks.ForEach(x => raidDrives += string.Format("{0}.", x.DiskID));
                        raidDrives = raidDrives.Trim('.');
                    }
                    raidDrives = raidDrives + "]";
                }
                var uri = string.Empty;
                if (IsESeriesServer)
                {
                    //Create Virtual drive.
                    uri = string.Format("https://{0}/data?set=createVirtualDrive({1},-r{2}{3},-name,{4},QuickInit)", CIMCIP, vd.PCISlot, vd.RAIDLevel, raidDrives, vd.VolumeName);
                }
                else
                {
                    //Create Virtual drive.
                    var vdmaxSize = GetVDMaxSize(vd);
                    // The maximum is computed for every non-E-series create but used only when
                    // vd.Size is null or empty; otherwise vd.Size is sent as given, followed by
                    // MB.
                    var vdmaxSize_str = string.IsNullOrEmpty(vd.Size) ? vdmaxSize.ToString() : vd.Size;
                    // virtual-drive is sent as -1 for the drive being created, and every other
                    // argument is written as a key\:value pair.
                    uri = string.Format("https://{0}/data?set=virtualDriveOperation(controller\\:{1},virtual-drive\\:-1,operation\\:create-drive,raid-level\\:{2},physical-drives\\:{3},name\\:{4},size\\:{5} MB,write-policy\\:{6})", CIMCIP, vd.PCISlot, vd.RAIDLevel, raidDrives, vd.VolumeName, vdmaxSize_str, vd.WritePolicy);
                }
                //Execute command.
                return ExecuteSenderCommand(uri);
            }
            catch (Exception exception)
            {
                // Errors such as a non-numeric SpanLength or a null PhysicalDisks list are logged
                // and returned as false.
                GARVILIAApplicationLogger.Instance.LogError("Exception in method:", exception);
                return false;
            }
        }

        /// <summary>
        /// Sets virtual drive as bootable
        /// </summary>
        /// <param name="vd"></param>
        /// <returns></returns>
        public bool SetBootable(RAIDVirtualDiskInformation vd)
        {
            try
            {
                // The non-E-series form names both the controller and the drive, while the
                // E-series form names only the drive, as vd followed by VDID.
                string uri = string.Format("https://{0}/data?set=virtualDriveOperation(controller\\:{1},virtual-drive\\:{2},operation\\:set-boot-drive)", CIMCIP, vd.PCISlot, vd.VDID);
                if (IsESeriesServer)
                {
                    //E series server
                    uri = string.Format("https://{0}/data?set=boot-drive(vd{1})", CIMCIP, vd.VDID);
                }
                return ExecuteSenderCommand(uri);
            }
            catch (Exception exception)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception in method:", exception);
                return false;
            }
        }

        /// <summary>
        /// Initialize virtual drive
        /// </summary>
        /// <param name="vd">Virtual Drive information</param>
        /// <returns>Operation status</returns>
        public bool InitializeVD(RAIDVirtualDiskInformation vd)
        {
            try
            {
                // initialization-type is always 0, and there is no E-series variant; vd.VDID must
                // already hold the number of an existing drive.
                string uri = string.Format("https://{0}/data?set=virtualDriveOperation(controller\\:{1},virtual-drive\\:{2},operation\\:start-initialization,initialization-type\\:{3})", CIMCIP, vd.PCISlot, vd.VDID, 0);                
                return ExecuteSenderCommand(uri);
            }
            catch (Exception exception)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception in method:", exception);
                return false;
            }
        }

        /// <summary>
        /// Executes sender command
        /// </summary>
        /// <param name="commandInput">Command input</param>
        /// <returns>Operation status</returns>
        private bool ExecuteSenderCommand(string commandInput)
        {
            // Makes up to MAXRETRY attempts, and only the busy and not-ready error messages count
            // as retryable.
            int maxTries = MAXRETRY;
            int currentTries = 0;
            while (currentTries < maxTries)
            {
                // Sleeps before every attempt, including the first, so even a command that
                // succeeds at once takes 30 seconds.
                System.Threading.Thread.Sleep(SLEEPTIME);
                XmlDocument initialiseResponse = SenderCmd(commandInput, GARVILIAResponse);
                XmlNode responseNode = initialiseResponse.SelectSingleNode("root");
                // status is searched anywhere in the reply. A reply without it throws
                // NullReferenceException, which propagates to the calling method's catch.
                string responseStatus = responseNode.SelectSingleNode("//status").InnerText.ToString();
                GARVILIAApplicationLogger.Instance.LogInfo(CIMCIP, "Status of the call is ", responseStatus);
                // Only the exact lower-case text ok counts as success.
                if (responseStatus.CompareTo("ok") == 0)
                {
                    return true;
                }

                var errorMsg = responseNode.SelectSingleNode("//errorMsg").InnerText;
                errorMsg = errorMsg.Trim();
                // The error text is trimmed and compared, ignoring case, with two resource
                // strings. Any other message returns false without a retry, and a missing errorMsg
                // element throws.
                if (string.Compare(errorMsg, Resources.StoragedRAIDSubsystemNotReadyYet, true) == 0 || string.Compare(errorMsg, Resources.GARVILIABusyError, true) == 0)
                {
                    currentTries++;
                    GARVILIAApplicationLogger.Instance.LogInfo(CIMCIP, "Waiting for sometime and retrying the operation. Error msg:", errorMsg);
                    continue;
                }
                else
                {
                    return false;
                }
            }
            // Reached after 16 retryable failures, about eight minutes of sleeping in total.
            return false;
        }

        /// <summary>
        /// Get Max size of the Virtual Drive
        /// </summary>
        /// <param name="vd">Virtual Drive information</param>
        /// <returns>Max size</returns>
        public int GetVDMaxSize(RAIDVirtualDiskInformation vd)
        {
            // Capacity is computed from the smallest member disk, in the unit GetHardDiskInfo
            // parsed, which is MB, because each member contributes only that much to a RAID set.
            int minSize = 0;
            int vdMaxSize = 0;
            int physcount = 0;
            int spanDepth = 0;
                //Calculate Minimum size of the physical drive
                physcount = vd.PhysicalDisks.Count();
                // A minSize of 0 means not yet set, so the first disk seeds it and each later,
                // smaller disk replaces it. An empty list leaves it at 0, so every result is 0.
                foreach (PhysicalDiskInformation physicalDisk in vd.PhysicalDisks)
                {
                    if(minSize == 0)
                    {
                        minSize = physicalDisk.DiskSize;
                    }
                    else
                    {
                        if(physicalDisk.DiskSize < minSize)
                        {
                            minSize = physicalDisk.DiskSize;
                        }
                    }
                }
                        
                // The RAID level is matched as a plain number string. RAID 5 with disks of 1000,
                // 1200 and 1100 gives 1000 × (3 − 1) = 2000, and RAID 1 with two disks of 1000
                // gives 2000 / 2 = 1000.
                switch(vd.RAIDLevel)
                {
                    case "0":
                        vdMaxSize = minSize * physcount;
                        break;
                    case "1":
                        vdMaxSize = (minSize * physcount)/2;
                        break;
                    case "5":
                        vdMaxSize = minSize * (physcount - 1);
                        break;
                    case "6":
                        vdMaxSize = minSize * (physcount - 2);
                        break;
                    case "10":
                        // Spanned levels use SpanLength disks per span and SpanDepth spans instead
                        // of the total disk count. RAID 10 with a smallest disk of 1000,
                        // SpanLength 2 and SpanDepth 3 gives (1000 × 2 / 2) × 3 = 3000. RAID 50
                        // with SpanLength 3 and SpanDepth 2 gives 1000 × 2 × 2 = 4000.
                        spanDepth = Convert.ToInt32(vd.SpanDepth);
                        physcount = Convert.ToInt32(vd.SpanLength);
                        // Integer arithmetic multiplies minSize by physcount before dividing, so
                        // an odd product rounds down; results beyond int.MaxValue wrap around in
                        // the default unchecked context.
                        vdMaxSize = (minSize * physcount/2) * spanDepth;
                        break;
                    case "50":
                        spanDepth = Convert.ToInt32(vd.SpanDepth);
                        physcount = Convert.ToInt32(vd.SpanLength);
                        vdMaxSize = (minSize * (physcount- 1)) * spanDepth;
                        break;
                    case "60":
                        spanDepth = Convert.ToInt32(vd.SpanDepth);
                        physcount = Convert.ToInt32(vd.SpanLength);
                        vdMaxSize = (minSize * (physcount - 2)) * spanDepth;
                        break;
                    // Unknown levels give 0, which CreateVirtualDisk sends as the size when
                    // vd.Size is empty.
                    default:
                        vdMaxSize = 0;
                        break;
                }

            return vdMaxSize;
        }

        /// <summary>
        /// Creates a Global hotspare(s)
        /// </summary>
        /// <param name="controller"></param>
        /// <returns></returns>
        public bool CreateGlobalHotSpare(RaidControllerInformation controller)
        {
            try
            {
                // Sends one ExecuteSenderCommand per spare, each taking at least 30 seconds. The
                // first failure returns false with the earlier spares already converted, and a
                // null GlobalHotSparesList throws and returns false.
                foreach (PhysicalDiskInformation hs in controller.GlobalHotSparesList)
                {
                    // Non-E-series nodes take make-ghsp, while E-series nodes set the drive state
                    // to HotSpare instead.
                    string uri = string.Format("https://{0}/data?set=physicalDriveOperation({1},{2},make-ghsp)", CIMCIP, controller.PCISlot, hs.DiskID);
                    if (IsESeriesServer)
                    {
                        uri = string.Format("https://{0}/data?set=setStatePhysicalDrive({1},{2},HotSpare)", CIMCIP, controller.PCISlot, hs.DiskID);
                    }
                    if (!ExecuteSenderCommand(uri))
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception exception)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception in method:", exception);
                return false;
            }
        }

        /// <summary>
        /// Creates dedicated hotspare(s) for a VD
        /// </summary>
        /// <param name="vd"></param>
        /// <returns></returns>
        public bool CreateDedicatedHotSpare(RAIDVirtualDiskInformation vd)
        {
            try
            {
                foreach (PhysicalDiskInformation hs in vd.DedicatedHotSparelist)
                {
                    // Dedicated spares are tied to vd.VDID, so the virtual drive must already
                    // exist; only the non-E-series syntax is sent.
                    string uri = string.Format("https://{0}/data?set=physicalDriveOperation({1},{2},make-dhsp,{3})", CIMCIP, vd.PCISlot, hs.DiskID, vd.VDID);

                    if (!ExecuteSenderCommand(uri))
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception exception)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception in method:", exception);
                return false;
            }
        }
        /// <summary>
        /// Clear Foreign config
        /// </summary>
        /// <param name="controller">RAID controller information</param>
        public void ClearForeignConfiguration(RaidControllerInformation controller)
        {
            try
            {
                // Clears only the drives that GetHardDiskInfo flagged. The loop calls SenderCmd
                // directly, so there is no 30 second wait, no retry and no status check, and the
                // void result gives the caller no outcome. An exception, including one from a null
                // PhysicalDisks list, is logged and ends the loop, leaving the later drives
                // uncleared.
                foreach (PhysicalDiskInformation physicaldrive in controller.PhysicalDisks)
                {
                    if (physicaldrive.HasForeignConfig)
                    {
                        string uri = string.Format("https://{0}/data?set=physicalDriveOperation({1},{2},clear-foreign-config)", CIMCIP, controller.PCISlot, physicaldrive.DiskID);
                        SenderCmd(uri, GARVILIAResponse);
                    }
                }
            }
            catch (Exception exception)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception in method:", exception);
            }
        }
        #endregion        
    }
}
