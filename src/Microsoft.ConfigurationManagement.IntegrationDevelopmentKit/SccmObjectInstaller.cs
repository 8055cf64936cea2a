/*
 * Runs an install described by an XML configuration file against a Configuration Manager site.
 * InstallComponentsFromXmlFile checks the path and opens a debug log that it shares with
 * IntegrationKitUtilities. It then loads the XML and hands it to ProcessXmlFile. ProcessXmlFile
 * first runs SetupInstall, which reads the site server and site code from the registry, connects,
 * and loads or creates the installed-components document. It then walks the sections in a fixed
 * order (MOF files, help info, folders, packages, drivers, custom actions, folders again) and
 * stops at the first failure. Every step appends to the shared LogString, whose text goes back to
 * the caller, and the components document is saved at the end.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace Microsoft.ConfigurationManagement.IntegrationDevelopmentKit
{
    public partial class SccmObjectInstaller
    {
        // ------------------------------------------------------- Globals ----------------------------------------------------
        public const string LOGFILENAME = "_Installer.log";
        public const string SECONDARYLOGFILE = "_InstallerDebug.log";
        public const string XMLLOGFILENAME = "_ComponentsInstalled.xml";
        private readonly IntegrationKitUtilities integrationUtils = new IntegrationKitUtilities();
        private WqlConnectionManager connection;
        /// <summary>
        /// Starts as an empty document and is set to null at the start of SetupInstall. It is
        /// replaced only once the record file loads or a fresh one is built, so a null here means
        /// setup stopped part way and the caller skips saving.
        /// </summary>
        private XmlDocument installedComponentsXml = new XmlDocument();
        /// <summary>
        /// Collects every log line for the run, and its text is what InstallComponentsFromXmlFile
        /// hands back through logReturn. Nothing here clears it, so a second call on the same
        /// instance returns both runs' lines.
        /// </summary>
        private StringBuilder logString = new StringBuilder();
        private string logDirectory;
        /// <summary>
        /// Static, so all instances share one debug writer. InstallComponentsFromXmlFile replaces
        /// it on each call and gives the same writer to IntegrationKitUtilities.
        /// </summary>
        private static StreamWriter logFile;
        private InstallerStatus status;
        /// <summary>
        /// Filled by SetupInstall from the registry. siteCode is also written into MOF files that
        /// ask for variable replacement.
        /// </summary>
        private string siteCode;
        private string serverName;
        private string adminUIOnlyDir;

        /// <summary>
        /// IntallationConfig file contains a list of what was installed. This helps during an uninstall, or a repair install
        /// </summary>
        public XmlDocument InstalledComponentsXml
        {
            get { return installedComponentsXml; }
            set { installedComponentsXml = value; }
        }

        /// <summary>
        /// This is the connection to the configuration manager server
        /// </summary>
        public WqlConnectionManager Connection
        {
            get { return connection; }
            set { connection = value; }
        }

        /// <summary>
        /// The StringBuilder object for the logging output
        /// </summary>
        public StringBuilder LogString
        {
            get { return logString; }
            set { logString = value; }
        }

        public InstallerStatus Status
        {
            get { return status; }
            set { status = value; }
        }

        public string LogDir
        {
            get { return logDirectory; }
            set { logDirectory = value; }
        }

        /// <summary>
        /// Setting this replaces the writer for every instance, because the backing field is
        /// static.
        /// </summary>
        public static StreamWriter LogFile
        {
            get { return logFile; }
            set { logFile = value; }
        }

        // ------------------------------------------ Begin Class Methods -----------------------------------------------------

        /// <summary>
        /// This function imports the CI definition into Configuration Manager
        /// </summary>
        /// <param name="configFile">path to the XML file to parse</param>
        /// <param name="logDir">Directory where the _Installer.log file will be placed</param>
        /// <param name="logReturn">Returns the string builder containing the log file output</param>
        /// <returns>returns an integer to signify success (zero) or failure (non-zero)</returns>
        public int InstallComponentsFromXmlFile(string configFile, string logDir, out string logReturn)
        {
            int retVal;
            try
            {
                logReturn = string.Empty; // out parameter needs at least one assignment

                retVal = 0; // Assume success, unless we fail(most likely conditions will be caught as exceptions)
                WriteLog("Integration Kit version [" + IntegrationKitUtilities.GetAssemblyVersion(typeof(SccmObjectInstaller)) + "], Dated [" + IntegrationKitUtilities.GetAssemblyDate(typeof(SccmObjectInstaller)) + "]");  // Log version string
                // A null or empty path is logged and then thrown. The throw lands in the outer
                // catch below, so the caller gets 3 rather than an exception, and logReturn is
                // rebuilt there.
                if (string.IsNullOrEmpty(configFile))
                {
                    WriteLog("configFile parameter was null!");
                    logReturn = LogString.ToString();
                    throw(new ArgumentNullException("configFile"));
                }
                // Trim does not remove null characters because they are not whitespace. The
                // Replace further down strips any that pad the end of the path.
                configFile = configFile.Trim();
                WriteLog("configFile parameter was: " + configFile);

                // An empty logDir falls back to the process's current directory. The value is only
                // stored in LogDir and does not move the debug log opened below.
                if (string.IsNullOrEmpty(logDir))
                {
                    WriteLog("logDir parameter was null! Setting to current directory.");
                    logDir = Directory.GetCurrentDirectory();
                }
                WriteLog("logDir parameter was: " + logDir);
                LogDir = logDir;

                // Set the LogFile location to the current directory for now. This may change later if we setup the location of the log file based on the XML file
                WriteLog("Setting LogFile to " + SECONDARYLOGFILE);
                // The StreamWriter opens SECONDARYLOGFILE by bare name in the current directory
                // and overwrites any earlier debug log. Pointing IntegrationKitUtilities at the
                // same writer and turning its debug flag on sends its output into that file too.
                LogFile = new StreamWriter(SECONDARYLOGFILE);
                WriteLog("Setting IntegrationKitUtilities.LogFile to " + SECONDARYLOGFILE);
                IntegrationKitUtilities.LogFile = LogFile;
                IntegrationKitUtilities.DebugEnabled = true;


                WriteLog("Replacing nulls at the end of the configFile path");
                // Null characters are removed before File.Exists so that a path padded with them
                // still matches the file on disk. A missing file returns 1001 before the XML is
                // read or the server is contacted.
                configFile = configFile.Replace("\0", "");
                if (!File.Exists(configFile))
                {
                    WriteLog("Xml file not found: [" + configFile + "]");
                    logReturn = LogString.ToString();
                    return 1001;
                }

                WriteLog(" ");
                WriteLog("=================================================================================================");
                WriteLog("Processing XML file: " + configFile);
                WriteLog(" ");

                WriteLog("Current Directory: " + Directory.GetCurrentDirectory());

                var xml = new XmlDocument();

                // ----------------------------------------- Check to see if the file is valid xml ------------------------------
                try
                {
                    // Only XmlException is caught here, which maps malformed XML to 1002. Other
                    // load failures, such as denied access, fall to the outer catch and return 3.
                    xml.Load(configFile);
                }
                catch (XmlException xmlex)
                {
                    WriteError("Xml exception occurred loading the file: " + configFile);
                    // LineNumber is the line in the XML file where parsing stopped, appended after
                    // the stack trace.
                    WriteError(xmlex.Message + "\n" + xmlex.StackTrace + "\n" + xmlex.LineNumber);
                    logReturn = LogString.ToString();
                    return 1002;
                }

                // The InstallerReturnValue is cast to int, and any non-zero result is logged with
                // the file name and turned into 1001. The caller can therefore tell which section
                // failed only from the log text.
                retVal = (int) ProcessXmlFile(xml);
                if (retVal != 0)
                {
                    WriteError("Processing the XML file exited with an error (" + retVal + ")");
                    WriteError("File in process: " + configFile);

                    logReturn = LogString.ToString();
                    DumpSecondaryLog();
                    retVal = 1001;
                }
                else
                {
                    WriteLog(" ");
                    WriteLog(" ");
                    WriteLog("Completed processing the XML file : " + configFile);
                    WriteLog("=================================================================================================");
                    WriteLog(" ");
                }

                // Snapshot of the log taken before the save and dump below, so anything they add
                // to LogString is not part of logReturn.
                logReturn = LogString.ToString();
                // InstalledComponentsXml is null when SetupInstall stopped part way. In that case
                // no record is written and any existing record file is left as it was.
                if (InstalledComponentsXml != null)
                {
                    SaveLogToFile(XMLLOGFILENAME, InstalledComponentsXml.OuterXml, FileMode.Create);
                }
                DumpSecondaryLog();
                return retVal;
            }
            catch (Exception ex)
            {
                // Any unexpected exception, including the ArgumentNullException thrown above, is
                // written to the log field by field. This includes the module, name, attributes
                // and parameters of the method it came from, and the method then returns 3 instead
                // of rethrowing.
                WriteLog("\n\n================================================================================[ ERROR ]=================");
                WriteLog("Exception occurred during the processing of this XML. Details below.");
                WriteLog(ex.Message);
                WriteLog(ex.StackTrace);
                WriteLog(ex.Data.ToString());
                WriteLog(ex.HelpLink);
                WriteLog(ex.InnerException != null ? ex.InnerException.ToString() : string.Empty);
                WriteLog(ex.Source);
                WriteLog("Member: " + ex.TargetSite.Module + "\t" + ex.TargetSite.Name);
                WriteLog("Method Attributes: " + ex.TargetSite.Attributes);
                string parameterString = string.Empty;
                ParameterInfo[] ParInfo = ex.TargetSite.GetParameters();
                // The name, type and attributes of each parameter of the throwing method are
                // joined into one multi-line string, so they appear as a single log entry.
                foreach (ParameterInfo i in ParInfo) { parameterString += "\n\tName & Type: " + i.ToString() + "\n\tAttributes:" + i.Attributes; } WriteLog("Method Parameters: " + parameterString);
                WriteLog ("================================================================================[ ERROR ]=================\n\n");

                logReturn = LogString.ToString();
                // The components record is still saved on this path, so whatever was recorded
                // before the exception is kept.
                if (InstalledComponentsXml != null)
                {
                    SaveLogToFile(XMLLOGFILENAME, InstalledComponentsXml.OuterXml, FileMode.Create);
                }
                DumpSecondaryLog();
                return 3;
            }
        }

        /// <summary>
        /// Checks for an InstallConfiguration element and runs SetupInstall. It then handles each
        /// section only if it is present. A missing section is logged and skipped, but a present
        /// one that fails returns Error at once and later sections never run. Nothing here undoes
        /// sections that already succeeded.
        /// </summary>
        protected InstallerReturnValue ProcessXmlFile(XmlDocument xml)
        {
            if (xml == null)
            {
                WriteError("XML document object passed in was null");
                return InstallerReturnValue.InvalidParameter;
            }

            // Check to see if this is a valid install XML document
            XmlNode documentRoot = IntegrationKitUtilities.GetXmlNode(xml, "//InstallConfiguration");
            if (documentRoot == null)
            {
                WriteError("XML file passed in was not a valid installer XML file.");
                return InstallerReturnValue.InvalidParameter;
            }

            // Setup has to come before any section, because it sets siteCode for MOF replacement
            // and the Connection that ProcessFolders requires.
            if (SetupInstall() != 0)
            {
                // Fatal error. Unable to establish and prerequisites
                return InstallerReturnValue.Error;
            }

            WriteLog("Beginning processing of Configuration Manager objects");

            // --------------------------- MOF files -----------------------------------------------------------
            XmlNodeList mofFiles = IntegrationKitUtilities.GetXmlNodeList(xml, "//ImportMofFile");
            if ((mofFiles == null) || (mofFiles.Count == 0))
            {
                WriteLog("No MOF files to process.");
            }
            else if (ProcessMofFiles(mofFiles) != 0)
            {
                return InstallerReturnValue.Error;
            }

            // ------------------------- UI Help ---------------------------------------------------------------
            XmlNodeList uiHelpInfo = IntegrationKitUtilities.GetXmlNodeList(xml, "//UpdateDialogsHelpInfo");
            if ((uiHelpInfo == null) || (uiHelpInfo.Count == 0))
            {
                WriteLog("No updates to process for DialogsHelpInfo.xml.");
            }
            else if (UpdateDialogsHelpInfo(uiHelpInfo) != 0)
            {
                return InstallerReturnValue.Error;
            }

            // ------------------------------- Folders ---------------------------------------------------------
            XmlNode folders = IntegrationKitUtilities.GetXmlNode(xml, "//Folders");
            if (folders == null)
            {
                WriteLog("No folders to process.");
            }
            else if (ProcessFolders(folders) != 0)
            {
                return InstallerReturnValue.Error;
            }

            // ------------------------------ Package nodes -----------------------------------------------------
            XmlNode packages = IntegrationKitUtilities.GetXmlNode(xml, "//Packages");
            if (packages == null)
            {
                WriteLog("No packages, boot images, or OS images to process.");
            }
            else if (ProcessPackages(packages) != 0)
            {
                return InstallerReturnValue.Error;
            }

            // ------------------------------ Driver nodes -----------------------------------------------------
            XmlNode drivers = IntegrationKitUtilities.GetXmlNode(xml, "//Drivers");
            if (drivers == null)
            {
                WriteLog("No drivers, driver packages or categories to process.");
            }
            else if (ProcessDrivers(drivers) != 0)
            {
                return InstallerReturnValue.Error;
            }

            // ----------------------------- Custom Actions ----------------------------------------------------
            XmlNode actions = IntegrationKitUtilities.GetXmlNode(xml, "//CustomActions");
            if (actions == null)
            {
                WriteLog("No custom actions to process.");
            }
            else if (ProcessCustomActions(actions) != 0)
            {
                return InstallerReturnValue.Error;
            }

            // ------------------------------- Folders the objects above have left (uninstall) -----------------
            if (folders != null && ProcessFolders(folders) != 0)
            {
                return InstallerReturnValue.Error;
            }
            return InstallerReturnValue.Success;
        }

        /// <summary>
        /// Setup the installer log variables
        /// </summary>
        /// <returns></returns>
        protected InstallerReturnValue SetupInstall()
        {
            WriteLog(Properties.Resources.Installer_Section_Setup);
            // Make sure we can get the server name
            serverName = IntegrationKitUtilities.GetConfigMgrRegistryStringValue("Identification", "Site Server");
            siteCode = IntegrationKitUtilities.GetConfigMgrRegistryStringValue("Identification", "Site Code");
            adminUIOnlyDir = IntegrationKitUtilities.GetConfigMgrRegistryStringValue(@"Setup", @"UI Installation Directory");

            // The connection is only tried when a server name was read. With none, Connection
            // keeps its previous value, and ProcessFolders later returns ConnectionInvalid if that
            // value is null.
            if (!string.IsNullOrEmpty(serverName) && SetupConnection(serverName) != 0)
            {
                WriteLog("Could not get a conection to the Configuration Manager server");
                WriteLog("Server name: '" + serverName + "'");
                WriteLog("Site code  : '" + siteCode + "'");
                return InstallerReturnValue.ConnectionInvalid;
            }
            WriteLog("Connected to the Configuration Manager server : " + serverName);
            WriteLog("Site code  : '" + siteCode + "'");

            // -------- Installed Components File ---------
            installedComponentsXml = null;
            var installedXml = new XmlDocument();

            WriteLog("Configuring the Installed Components XML file");
            // The record file is checked and loaded by bare name, so only a copy in the process's
            // current directory is found.
            if (File.Exists(XMLLOGFILENAME))
            {
                try
                {
                    installedXml.Load(XMLLOGFILENAME);
                    WriteLog("Successfully loaded the file: " + XMLLOGFILENAME);
                }
                catch (XmlException xmlEx)
                {
                    WriteLog("Found the file (" + XMLLOGFILENAME + "), but an XML exception occurred when loading it.");
                    WriteLog(xmlEx.Message + "\n" + xmlEx.StackTrace + "\n" + xmlEx.LineNumber);
                    return InstallerReturnValue.Error;
                }
            }
            else
            {
                // Create the default XML file in memory and save it to disk when done
                WriteLog("The Installed Components XML file was not found: " + XMLLOGFILENAME + ". Creating a new file");
                // The new document holds only an empty InstallationLog root and exists only in
                // memory until the caller saves it.
                string defaultXmlString = @"<?xml version=""1.0"" encoding=""utf-8"" ?><InstallationLog></InstallationLog>";
                installedXml.LoadXml(defaultXmlString);
            }

            // Assign to the member data
            InstalledComponentsXml = installedXml;
            return InstallerReturnValue.Success;
        }

        /// <summary>
        /// Calls IntegrationKitUtilities.Connect with the server name and null for its other two
        /// arguments, and stores the result in Connection. A null result returns ConnectionInvalid,
        /// and ProcessFolders later checks for it.
        /// </summary>
        protected InstallerReturnValue SetupConnection(string serverName)
        {
            Connection = IntegrationKitUtilities.Connect(serverName, null, null);
            if (Connection == null)
            {
                WriteLog("Connection was not set properly. Cannot continue.");
                return InstallerReturnValue.ConnectionInvalid;
            }

            return InstallerReturnValue.Success;
        }

        /// <summary>
        /// Handles each ImportMofFile node in order. A Create node is resolved to a file and can
        /// have its site code token replaced. It is then compiled into WMI, either by dropping it
        /// into the wbem mof folder and waiting, or by running mofcomp.exe. A Delete node only
        /// logs, and any other Action value is ignored. The first failing file stops the loop, and
        /// any exception returns Error.
        /// </summary>
        protected InstallerReturnValue ProcessMofFiles(XmlNodeList mofFiles)
        {
            try
            {
                WriteLog(Properties.Resources.Installer_Section_MOF);

                // Here an empty list counts as invalid input, whereas ProcessXmlFile just logs an
                // empty list and moves on.
                if ((mofFiles == null) || (mofFiles.Count == 0))
                {
                    WriteLog("mofFiles parameter passed in to ProcessMofFiles was null. Cannot continue.");
                    return InstallerReturnValue.InvalidParameter;
                }

                WriteLog("Found " + mofFiles.Count + " MOF files to process.");

                for (int i = 0; i < mofFiles.Count; i++)
                {
                    string file = IntegrationKitUtilities.GetXmlAttribute(mofFiles[i], "FileName");
                    WriteLog("Now processing MOF file " + (i + 1) + " of " + mofFiles.Count + " : " + file);

                    var mofAction = IntegrationKitUtilities.GetXmlAttribute(mofFiles[i], "Action");
                    WriteLog("Action to perform: " + mofAction);
                    /* ----- ADD MOF -----------*/
                    if (string.Compare(mofAction, "Create", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        XmlNode pathNode = IntegrationKitUtilities.GetXmlNode(mofFiles[i], "./Path");
                        // The text of the Path child is resolved by ParseRelativePath, which also
                        // receives the node itself. An empty result stops the run before the file
                        // name is even checked.
                        string relativePath = IntegrationKitUtilities.GetXmlNodeValue(mofFiles[i], "./Path");
                        relativePath = ParseRelativePath(relativePath, pathNode);

                        if (string.IsNullOrEmpty(relativePath))
                        {
                            WriteLog("Error! File path was null after parsing relative path info!\n");
                            return InstallerReturnValue.Error;
                        }

                        if (string.IsNullOrEmpty(file))
                        {
                            WriteLog("Error! MOF file name was empty.");
                            return InstallerReturnValue.InvalidParameter;
                        }

                        // The FileName attribute is appended with the platform separator. For
                        // example, a resolved path C:\Kit and file a.mof give C:\Kit\a.mof, which
                        // is then trimmed and must exist on disk.
                        string fileDirectory = relativePath + Path.DirectorySeparatorChar + file;
                        fileDirectory = fileDirectory.Trim();
                        // fileInfo is built before the existence check. Only its Name (for the
                        // wbem folders) and its FullName (for mofcomp) are used later.
                        var fileInfo = new FileInfo(fileDirectory);
                        if (!File.Exists(fileDirectory))
                        {
                            WriteLog("File '" + fileDirectory + "' was not found. Cannot continue.");
                            return InstallerReturnValue.InvalidParameter;
                        }
                        // Check to see if we need to replace variables in the MOF before importing it
                        string replaceVariables = IntegrationKitUtilities.GetXmlAttribute(mofFiles[i], "ReplaceVariables");
                        if (string.Compare(replaceVariables, "true", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            WriteLog("Replacing parameters with site code: " + this.siteCode);
                            string mofFile = IntegrationKitUtilities.ImportTextFileNoDialog(fileDirectory);
                            if (string.IsNullOrEmpty(mofFile))
                            {
                                WriteLog("File " + fileDirectory + " did not have any contents. Cannot process.");
                                return InstallerReturnValue.InvalidParameter;
                            }
                            mofFile = mofFile.Replace("REPLACESITECODE", this.siteCode);
                            if (!IntegrationKitUtilities.ExportTextFileNoDialog(fileDirectory, mofFile))
                            {
                                WriteLog("Failed to write file " + fileDirectory + " successfully. Cannot continue.");
                                return InstallerReturnValue.InvalidParameter;
                            }
                            WriteLog("Finished replacing parameters with site code: " + this.siteCode);
                        }

                        // The folder drop is tried first. useMofCompiler switches to mofcomp.exe
                        // when the mof, bad or good folder is missing, when the wait times out, or
                        // when the copy or wait throws.
                        bool useMofCompiler = false;
                        string sysDir = Environment.GetFolderPath(Environment.SpecialFolder.System); // usually c:\Windows\System32
                        string wbemDir = string.Empty;
                        string mofDir = string.Empty;
                        string badDir = string.Empty;
                        string goodDir = string.Empty;
                        if (Directory.Exists(sysDir + "\\wbem"))
                        {
                            wbemDir = sysDir + "\\wbem\\";
                            WriteLog("Wbem directory exists: (" + wbemDir + ")");
                            if (Directory.Exists(sysDir + "\\wbem\\mof"))
                            {
                                mofDir = sysDir + "\\wbem\\mof\\";
                                if (Directory.Exists(sysDir + "\\wbem\\mof\\bad"))
                                {
                                    badDir = sysDir + "\\wbem\\mof\\bad\\";
                                    // Copies left from earlier runs are deleted from bad and good,
                                    // so finding the file there after this drop reflects this
                                    // compile. A delete refused for access is logged and ignored,
                                    // while other exceptions reach the outer catch and return
                                    // Error.
                                    if (File.Exists(badDir + fileInfo.Name))
                                    {
                                        try
                                        {
                                            WriteLog("Found existing " + fileInfo.Name + " in " + sysDir + "\\wbem\\mof\\bad. Deleting the file");
                                            File.Delete(badDir + fileInfo.Name);
                                        }
                                        catch (UnauthorizedAccessException)
                                        {
                                            WriteLog("Unable to delete. Not a fatal error.");
                                        }
                                    }
                                }
                                else
                                {
                                    WriteLog("Wbem\\mof\\bad directory does not exist! (" + sysDir + "\\wbem\\mof\\bad)");
                                    WriteLog("Will try using mofcomp.exe instead");
                                    useMofCompiler = true;
                                }

                                if (Directory.Exists(sysDir + "\\wbem\\mof\\good"))
                                {
                                    goodDir = sysDir + "\\wbem\\mof\\good\\";
                                    if (File.Exists(goodDir + fileInfo.Name))
                                    {
                                        try
                                        {
                                            WriteLog("Found existing " + fileInfo.Name + " in " + sysDir + "\\wbem\\mof\\good. Deleting the file");
                                            File.Delete(goodDir + fileInfo.Name);
                                        }
                                        catch (UnauthorizedAccessException)
                                        {
                                            WriteLog("Unable to delete. Not a fatal error.");
                                        }
                                    }
                                }
                                else
                                {
                                    WriteLog("Wbem\\mof\\good directory does not exist! (" + sysDir + "\\wbem\\mof\\good)");
                                    WriteLog("Will try using mofcomp.exe instead");
                                    useMofCompiler = true;
                                }
                            }
                            else
                            {
                                WriteLog("Wbem\\mof directory does not exist! (" + sysDir + "\\wbem\\mof)");
                                WriteLog("Will try using mofcomp.exe instead");
                                useMofCompiler = true;
                            }
                        }
                        else
                        {
                            WriteLog("Wbem directory does not exist! (" + sysDir + "\\wbem)");
                        }
                        if (!useMofCompiler)
                        {
                            WriteLog("Placing the MOF file into the '" + mofDir + "' directory to auto-compile into WMI.");
                            try
                            {
                                // The copy overwrites any same-named file in the mof folder. The
                                // watcher then waits up to 10000 ms for that file to be deleted,
                                // and the deletion is read as the sign that it was picked up.
                                File.Copy(fileDirectory, (mofDir + fileInfo.Name), true);
                                WriteLog("Copied MOF file to " + mofDir + ".");
                                WriteLog("Waiting 10 seconds to check for automatic MOF compilation. (Auto-compile may not be active)");

                                var watcher = new FileSystemWatcher(mofDir, fileInfo.Name);
                                WaitForChangedResult r = watcher.WaitForChanged(WatcherChangeTypes.Deleted, 10000);
                                if (r.TimedOut)
                                {
                                    WriteLog("Timed out while waiting for the MOF file to automatically import from " + mofDir);
                                    WriteLog("It's likely that automatic compilation is not enabled (since it is actually a deprecated function)");
                                    useMofCompiler = true;
                                }
                                else if (r.ChangeType == WatcherChangeTypes.Deleted)
                                {
                                    if (File.Exists(goodDir + fileInfo.Name))
                                    {
                                        WriteLog("MOF file successfully auto-compiled from " + mofDir + ".");
                                        continue;
                                    }
                                    if (File.Exists(badDir + fileInfo.Name))
                                    {
                                        WriteLog("The MOF compiler flagged the MOF file as bad. The file is located at " + badDir + fileInfo.Name);
                                        return InstallerReturnValue.Error;
                                    }
                                }
                                else
                                {
                                    WriteLog("The MOF compiler removed the MOF file from " + mofDir + " but never placed it in the 'good' or 'bad' directory.");
                                    WriteLog("If there are problems using the imported component, you should investigate the reason why this occurred.");
                                    WriteLog("Trying to use mofcomp.exe instead.");
                                    useMofCompiler = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                WriteLog("Failed to copy file " + fileDirectory + " successfully to " + mofDir + ". Cannot continue.\n\nException info: \n" + ex.Data + "\n" + ex.Message);
                                useMofCompiler = true;
                            }
                        }

                        if (useMofCompiler)
                        {
                            string mofExe = string.Empty;
                            // mofcomp.exe is looked for only in the wbem folder found above. If it
                            // is not there, the run fails, because there is no other way left to
                            // compile.
                            if (File.Exists(wbemDir + "mofcomp.exe"))
                            {
                                mofExe = wbemDir + "mofcomp.exe";
                                WriteLog("Found MofComp at: " + mofExe);
                            }
                            else
                            {
                                WriteLog("MofComp.exe was not found in directory " + wbemDir);
                                return InstallerReturnValue.Error;
                            }

                            // The full path is quoted so that a path with spaces stays one
                            // argument. RunExe is given a limit of 10000, its output is copied
                            // into the log, and any non-zero exit code fails the run.
                            string arguments = "\"" + fileInfo.FullName + "\"";
                            string returnString = string.Empty;
                            WriteLog("Running MofComp.exe to compile the MOF file");
                            int retVal = RunCommandLine.RunExe(mofExe, "", arguments, 10000, out returnString);
                            WriteLog(returnString);
                            if (retVal != 0)
                            {
                                WriteLog("Error occurred while running MofComp!");
                                return(InstallerReturnValue.Error);
                            }
                            WriteLog("Successfully compiled the MOF file");
                            continue;
                        }
                    }
                    /* ----- REMOVE MOF -----------*/
                    else if (string.Compare(mofAction, "Delete", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // Delete only logs. The WMI classes stay in place and processing moves on
                        // to the next node.
                        WriteLog("WMI Class removal not yet implemented. Skipping.");
                    }
                }
                return InstallerReturnValue.Success;
            }
            catch
            {
                WriteLog("Exception occurred in ProcessMofFiles ");
                WriteLog(" ");
                return InstallerReturnValue.Error;
            }
        }

        /// <summary>
        /// Requires a non-null Connection and at least one child node. Each non-comment child goes
        /// to ProcessFolder with its own Action attribute, and the first non-zero result returns
        /// Error. ProcessXmlFile calls this twice per run with the same node.
        /// </summary>
        protected InstallerReturnValue ProcessFolders(XmlNode foldersNode)
        {
            WriteLog(Properties.Resources.Installer_Section_Folders);
            if (foldersNode == null)
            {
                WriteLog("foldersNode parameter passed in to ProcessFolders was null. Cannot continue.");
                return InstallerReturnValue.InvalidParameter;
            }

            if (Connection == null)
            {
                WriteLog("Connection to SCCM server is not valid. Cannot continue.");
                return InstallerReturnValue.ConnectionInvalid;
            }

            if (!foldersNode.HasChildNodes)
            {
                WriteLog("foldersNode parameter passed in had no child nodes. Cannot continue.");
                return InstallerReturnValue.InvalidParameter;
            }

            for (int i = 0; i < foldersNode.ChildNodes.Count; i++)
            {
                WriteLog("Processing folder " + (i + 1) + " of " + foldersNode.ChildNodes.Count);
                // Comment nodes count toward the progress total but are skipped. Every other child
                // node type is passed on to ProcessFolder.
                if (foldersNode.ChildNodes[i].NodeType == XmlNodeType.Comment)
                {
                    WriteLog("XML node was commented out - skipping.");
                    continue;
                }
                string action = IntegrationKitUtilities.GetXmlAttribute(foldersNode.ChildNodes[i], "Action");
                if (ProcessFolder(foldersNode.ChildNodes[i], action) != 0)
                {
                    WriteLog("ProcessFolder returned an error. Cannot continue.");
                    return InstallerReturnValue.Error;
                }
            }
            return InstallerReturnValue.Success;
        }

        /// <summary>
        /// Dispatches each non-comment child by element name. SWDPackage, BootImagePackage and
        /// BootImagePackage_InjectChanges go to their handlers, a few known names are accepted and
        /// ignored, and any other name fails with InvalidParameter. Unlike ProcessFolders, it makes
        /// no Connection check itself.
        /// </summary>
        protected InstallerReturnValue ProcessPackages(XmlNode packagesNode)
        {
            if (packagesNode == null)
            {
                WriteLog("packagesNode parameter passed in to ProcessPackages was null. Cannot continue.");
                return InstallerReturnValue.InvalidParameter;
            }

            if (!packagesNode.HasChildNodes)
            {
                WriteLog("packagesNode parameter passed in had no child nodes. Cannot continue.");
                return InstallerReturnValue.InvalidParameter;
            }

            for (int x = 0; x < packagesNode.ChildNodes.Count; x ++)
            {
                XmlNode packageNode = packagesNode.ChildNodes[x];
                if (packageNode.NodeType == XmlNodeType.Comment)
                {
                    WriteLog("This node is a comment. Skipping");
                    continue;
                }
                WriteLog("Processing " + (x + 1) + " of " + packagesNode.ChildNodes.Count + " package nodes\n");
                // The Action attribute is read for every node, but only the SWDPackage and
                // BootImagePackage handlers receive it. Injection runs without one.
                string action = IntegrationKitUtilities.GetXmlAttribute(packagesNode.ChildNodes[x], "Action");
                switch (packageNode.Name)
                {
                    // These element names are recognised but do nothing here, so they pass without
                    // error instead of reaching the default case.
                    case "Image_Update":
                        break;
                    case "AddChangeNotification":
                        break;
                    case "AddDistributionPoints":
                        break;
                    case "RefreshPackageSource":
                        break;
                    case "Unlock":
                        break;
                    case "SWDPackage":
                        if (ProcessSWDPackage(packageNode, action) != 0)
                        {
                            WriteLog("ProcessSWDPackage returned an error. Cannot continue.");
                            return InstallerReturnValue.Error;
                        }
                        break;
                    case "BootImagePackage":
                        if (ProcessBootImagePackage(packageNode, action) != 0)
                        {
                            WriteLog("ProcessBootImagePackage returned an error. Cannot continue.");
                            return InstallerReturnValue.Error;
                        }
                        break;
                    case "BootImagePackage_InjectChanges":
                        if (ProcessBootImageInjection(packageNode) != 0)
                        {
                            WriteLog("ProcessBootImageInjection returned an error. Cannot continue.");
                            return InstallerReturnValue.Error;
                        }
                        break;
                    default:
                        WriteLog("Node type passed in to ProcessPackages was invalid. Cannot continue.");
                        return InstallerReturnValue.InvalidParameter;
                }
            }
            return InstallerReturnValue.Success;
        }

        /// <summary>
        /// Dispatches Category, Driver and DriverPackage children to their handlers and posts a
        /// status message with the matching section title before each one. Comments are skipped,
        /// and any other element name returns Error rather than the InvalidParameter that
        /// ProcessPackages returns.
        /// </summary>
        protected InstallerReturnValue ProcessDrivers(XmlNode driversNode)
        {
            if (driversNode == null)
            {
                WriteLog("driversNode parameter passed in to ProcessDrivers was null. Cannot continue.\n");
                return InstallerReturnValue.InvalidParameter;
            }

            if (!driversNode.HasChildNodes)
            {
                WriteLog("driversNode parameter passed in had no child nodes. Cannot continue.\n");
                return InstallerReturnValue.InvalidParameter;
            }

            WriteLog("Processing drivers....");
            InstallerReturnValue returnVal = InstallerReturnValue.Success;
            for (int x = 0; x < driversNode.ChildNodes.Count; x ++ )
            {
                int percentComplete = Convert.ToInt32(x/driversNode.ChildNodes.Count);
                XmlNode driverNode = driversNode.ChildNodes[x];
                if (driverNode.NodeType == XmlNodeType.Comment)
                {
                    WriteLog("This node is a comment. Skipping");
                    continue;
                }
                WriteLog("Processing node " + (x + 1) + " of " + driversNode.ChildNodes.Count);
                string action = IntegrationKitUtilities.GetXmlAttribute(driverNode, "Action");
                // The action and element name are logged together, for example "Action type:
                // Create Driver", before the switch picks the handler.
                WriteLog("Action type: " + action + " " + driverNode.Name);
                switch (driverNode.Name)
                {
                    case "Category" :
                        SetStatusMessage(Properties.Resources.Installer_Section_DriverCategories, "", InstallerReturnValue.Success, percentComplete);
                        if (ProcessDriverCategory(driverNode, action) != 0)
                        {
                            WriteLog("ProcessDriverCategory returned an error. Cannot continue.\n");
                            return InstallerReturnValue.Error;
                        }
                        break;
                    case "Driver" :
                        SetStatusMessage(Properties.Resources.Installer_Section_Drivers, "", InstallerReturnValue.Success, percentComplete);
                        if (ProcessDriver(driverNode, action) != 0)
                        {
                            WriteLog("ProcessDriver returned an error. Cannot continue.");
                            return InstallerReturnValue.Error;
                        }
                        break;
                    case "DriverPackage" :
                        SetStatusMessage(Properties.Resources.Installer_Section_DriverPackages, "", InstallerReturnValue.Success, percentComplete);
                        if (ProcessDriverPackage(driverNode, action) != 0)
                        {
                            WriteLog("ProcessDriverPackage returned an error. Cannot continue.");
                            return InstallerReturnValue.Error;
                        }
                        break;
                    default:
                        WriteLog("Error. ProcessDriverPackage encountered an invalid node name : " + driverNode.Name);
                        return InstallerReturnValue.Error;
                }
                if (returnVal != InstallerReturnValue.Success) { return InstallerReturnValue.Error; }
            }

            return InstallerReturnValue.Success;
        }

        /// <summary>
        /// Follows the same pattern as ProcessFolders: each non-comment child goes to
        /// ProcessCustomAction with its Action attribute, and the first failure returns Error. No
        /// Connection check is made here.
        /// </summary>
        protected InstallerReturnValue ProcessCustomActions(XmlNode actionsNode)
        {
            WriteLog(Properties.Resources.Installer_Section_CustomActions);
            if (actionsNode == null)
            {
                WriteLog("actionsNode parameter passed in to ProcessCustomActions was null. Cannot continue.");
                return InstallerReturnValue.InvalidParameter;
            }

            if (!actionsNode.HasChildNodes)
            {
                WriteLog("actionsNode parameter passed in had no child nodes. Cannot continue.");
                return InstallerReturnValue.InvalidParameter;
            }

            for (int i = 0; i < actionsNode.ChildNodes.Count; i++)
            {
                WriteLog("Processing custom action " + (i + 1) + " of " + actionsNode.ChildNodes.Count);
                // As in ProcessFolders, a comment still counts toward the progress total but is
                // never handed to ProcessCustomAction.
                if (actionsNode.ChildNodes[i].NodeType == XmlNodeType.Comment)
                {
                    WriteLog("XML node was commented out - skipping.");
                    continue;
                }
                string action = IntegrationKitUtilities.GetXmlAttribute(actionsNode.ChildNodes[i], "Action");
                if (ProcessCustomAction(actionsNode.ChildNodes[i], action) != 0)
                {
                    WriteLog("ProcessCustomAction returned an error. Cannot continue.");
                    return InstallerReturnValue.Error;
                }
            }
            return InstallerReturnValue.Success;
        }
    }
}
