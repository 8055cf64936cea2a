/*
 * Talks to the Configuration Manager WMI provider through a WqlConnectionManager obtained from
 * Connect. WQL queries are built per object kind and run through ExecuteNullableQuery, which turns
 * zero rows or provider errors into null; the results are either returned whole or filtered by
 * display name. The package methods look packages up by name, then create, update, delete or
 * distribute SMS_Package objects, committing each change with Put. Most errors become null or
 * false after the logging methods write them to the shared LogFile writer; its lines carry
 * timestamps, and its own write failures surface as message boxes. The remaining methods read and
 * write text or XML files, either through open and save dialogs or from a given path.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Microsoft.Win32;
using Microsoft.ConfigurationManagement.IntegrationDevelopmentKit.Properties;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace Microsoft.ConfigurationManagement.IntegrationDevelopmentKit
{
    public partial class IntegrationKitUtilities
    {
        #region Statics

        /// <summary>
        /// Finds one object of the given kind by its name and returns it. It returns null when the
        /// kind has no query, when nothing matches, or when any exception is raised inside the try,
        /// because the catch-all swallows it. The argument checks run before the try, so a null
        /// connection, an empty name or a negative kind still throws to the caller. For most kinds
        /// the name goes straight into a WQL Where clause. For drivers, software updates, baselines
        /// and configuration items the whole class is fetched and filtered here by
        /// LocalizedDisplayName.
        /// </summary>
        public static IResultObject GetContainerItemByName(WqlConnectionManager connection, string itemName, ContainerItemType objectType)
        {
            if (connection == null)
            {
                throw new ArgumentException("connection", Resources.Error_InvalidParameter);
            }

            if (string.IsNullOrEmpty(itemName))
            {
                throw new ArgumentException("itemName", Resources.Error_InvalidParameter);
            }

            // Enum values below zero are rejected here. Values above the listed kinds pass this
            // check and fall through the switch to a null result.
            if (objectType < 0)
            {
                throw new ArgumentException("objectType", Resources.Error_InvalidParameter);
            }
            try
            {

                string wmiQuery = string.Empty;
                bool useWhereClause = false;
                string properyName = string.Empty;

                // The unescaped name is kept for the client-side comparison, because the stored
                // display name holds single quotes, not doubled ones.
                string originalItemName = itemName;
                // WQL string literals are delimited by single quotes, so each quote is doubled:
                // "Bob's App" becomes "Bob''s App" inside Where Name='...'.
                itemName = itemName.Replace("'", "''");

                // Each kind maps to one provider class and to the property that holds its name.
                // Kinds without a case, including None, leave wmiQuery empty, and the method then
                // returns null below.
                switch (objectType)
                {
                    case ContainerItemType.None:
                        break;
                    case ContainerItemType.Advertisement:
                        wmiQuery = "Select * From SMS_Advertisement  Where AdvertisementName='" + itemName + "'";
                        break;
                    case ContainerItemType.Driver:
                        wmiQuery = "Select * From SMS_Driver";
                        // This class is queried without a Where clause. The flag sends the rows to
                        // the loop below, where they are matched against the property named in
                        // properyName instead of in the query.
                        useWhereClause = true;
                        properyName = "LocalizedDisplayName";
                        break;
                    case ContainerItemType.SoftwareUpdate:
                        wmiQuery = "Select * From SMS_SoftwareUpdate";
                        useWhereClause = true;
                        properyName = "LocalizedDisplayName";
                        break;
                    case ContainerItemType.ConfigurationBaseline:
                        wmiQuery = "Select * From SMS_ConfigurationBaseline";
                        useWhereClause = true;
                        properyName = "LocalizedDisplayName";
                        break;
                    case ContainerItemType.ConfigurationItem:
                        wmiQuery = "Select * From SMS_ConfigurationItem";
                        useWhereClause = true;
                        properyName = "LocalizedDisplayName";
                        break;
                    case ContainerItemType.DeviceSettingPackage:
                        wmiQuery = "Select * From SMS_DeviceSettingPackage Where Name='" + itemName + "'";
                        break;
                    case ContainerItemType.ImagePackage:
                        wmiQuery = "Select * From SMS_ImagePackage Where Name='" + itemName + "'";
                        break;
                    case ContainerItemType.OperatingSystemInstallPackage:
                        wmiQuery = "Select * From SMS_OperatingSystemInstallPackage Where Name='" + itemName + "'";
                        break;
                    case ContainerItemType.DriverPackage:
                        wmiQuery = "Select * From SMS_DriverPackage Where Name='" + itemName + "'";
                        break;
                    case ContainerItemType.BootImagePackage:
                        wmiQuery = "Select * From SMS_BootImagePackage Where Name='" + itemName + "'";
                        break;
                    case ContainerItemType.Package:
                        wmiQuery = "Select * From SMS_Package Where Name='" + itemName + "'";
                        break;
                    case ContainerItemType.TaskSequencePackage:
                        wmiQuery = "Select * From SMS_TaskSequencePackage   Where Name='" + itemName + "'";
                        break;
                    case ContainerItemType.Query:
                        wmiQuery = "Select * From SMS_Query Where Name='" + itemName + "'";
                        break;
                    case ContainerItemType.Report:
                        wmiQuery = "Select * From SMS_Report Where Name='" + itemName + "'";
                        break;
                    case ContainerItemType.MeteredProductRule:
                        wmiQuery = "Select * From SMS_MeteredProductRule  Where ProductName='" + itemName + "'";
                        break;
                    case ContainerItemType.StateMigration:
                        wmiQuery = "Select * From SMS_StateMigration Where SourceName='" + itemName + "'";
                        break;
                }
                if (string.IsNullOrEmpty(wmiQuery))
                {
                    return null;
                }
                // ExecuteNullableQuery gives null for zero rows or for a logged query failure, so
                // a null here means "not found" rather than an error.
                IResultObject resultObjs = IntegrationKitUtilities.ExecuteNullableQuery(connection, wmiQuery);

                if (resultObjs == null)
                {
                    return null;
                }

                // On the client-side path each row is loaded and compared by display name. The
                // first match wins, ignoring case under the current culture, so "my baseline"
                // matches "My Baseline". If no row matches, null is returned.
                if (useWhereClause)
                {
                    foreach (IResultObject resultObj in resultObjs)
                    {
                        try
                        {
                            // Get reloads the row so that its properties can be read before
                            // GetROStringProperty runs. A NotImplementedException from it is
                            // ignored, and the comparison still runs on whatever values the row
                            // holds.
                            resultObj.Get();
                        }
                        catch (NotImplementedException)
                        {
                            // this is ok, 
                            // we just want to make sure all properties are
                            // gotten
                        }

                        string propertyValue = GetROStringProperty(resultObj, properyName);
                        if (string.Compare(propertyValue, originalItemName, StringComparison.CurrentCultureIgnoreCase) == 0)
                        {
                            return resultObj;
                        }
                    }

                    // didn't find it, return null
                    return null;
                }

                // For the Where-clause kinds the whole result collection is returned, not a single
                // row, so callers enumerate it to reach the item. If several objects share the
                // name, all of them are in it.
                return resultObjs;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns every object of one package class as a list. It returns null when the type has
        /// no case, when the query yields nothing, or when any exception is thrown in the try. Zero
        /// rows already come back as null from ExecuteNullableQuery, so callers should test for
        /// null rather than for an empty list.
        /// </summary>
        public static List<IResultObject> GetAllPackagesByType(WqlConnectionManager connection, PackageType objectType)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection", Resources.Error_InvalidParameter);
            }
            if (objectType < 0)
            {
                throw new ArgumentNullException("objectType", Resources.Error_InvalidParameter);
            }
            try
            {
                string wmiQuery = string.Empty;
                switch (objectType)
                {
                    case PackageType.BootImagePackage:
                        wmiQuery = "Select * From SMS_BootImagePackage";
                        break;
                    case PackageType.DeviceSettingPackage:
                        wmiQuery = "Select * From SMS_DeviceSettingPackage";
                        break;
                    case PackageType.DriverPackage:
                        wmiQuery = "Select * From SMS_DriverPackage";
                        break;
                    case PackageType.OSImagePackage:
                        wmiQuery = "Select * From SMS_ImagePackage";
                        break;
                    case PackageType.OSInstallPackage:
                        wmiQuery = "Select * From SMS_OperatingSystemInstallPackage";
                        break;
                    case PackageType.SoftwareUpdatePackage:
                        wmiQuery = "Select * From SMS_SoftwareUpdatesPackage";
                        break;
                    case PackageType.SWDPackage:
                        wmiQuery = "Select * From SMS_Package";
                        break;
                    case PackageType.TaskSequencePackage:
                        wmiQuery = "Select * From SMS_TaskSequencePackage";
                        break;
                }
                if (string.IsNullOrEmpty(wmiQuery))
                {
                    return null;
                }
                IResultObject resultObjs = IntegrationKitUtilities.ExecuteNullableQuery(connection, wmiQuery);

                if (resultObjs != null)
                {
                    List<IResultObject> packageList = new List<IResultObject>();
                    // Copying into a List lets callers index and count without enumerating the
                    // provider result again.
                    foreach (IResultObject resultObj in resultObjs)
                    {
                        packageList.Add(resultObj);
                    }

                    return packageList;
                }
                return null;
            }
            catch { return null; }
        }

        /// <summary>
        /// Opens a provider connection and returns it. After logging, it returns null when the
        /// provider raises SmsException or access is denied; other exceptions reach the caller. The
        /// credentials are used only for a remote server, and only when both the user name and the
        /// password are non-empty; otherwise the current identity is used.
        /// </summary>
        public static WqlConnectionManager Connect(string serverName, string userName, string userPassword)
        {
            try
            {
                // An empty named-values dictionary is handed to the connection manager; nothing is
                // added to it here.
                SmsNamedValuesDictionary namedValues = new SmsNamedValuesDictionary();

                //
                // Connect to the provider
                //
                WqlConnectionManager connection = new WqlConnectionManager(namedValues);
                // An empty server name means the local machine, reached by its DNS host name.
                if (string.IsNullOrEmpty(serverName))
                {
                    connection.Connect(System.Net.Dns.GetHostName());
                }
                else
                {
                    // Host names are compared after upper-casing, so "cm01" and "CM01" both count
                    // as local. WMI does not accept explicit credentials on a local connection, so
                    // none are passed here even when they were supplied.
                    if (System.Net.Dns.GetHostName().ToUpper() == serverName.ToUpper())
                    {
                        connection.Connect(serverName);
                    }
                    else if (!string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(userPassword))
                    {
                        connection.Connect(serverName, userName, userPassword);
                    }
                    else
                    {
                        connection.Connect(serverName);
                    }
                }
                return connection;
            }
            catch (SmsException smsException)
            {
                IntegrationKitUtilities.LogException(LogFile, smsException);
                return null;
            }
            catch (UnauthorizedAccessException uae)
            {
                IntegrationKitUtilities.LogException(LogFile, uae);
                return null;
            }
        }

        /// <summary>
        /// Runs a WQL query and returns its result collection only when it holds at least one row;
        /// otherwise it returns null. Ownership of the returned object passes to the caller, who
        /// disposes it. A null connection or an empty query throws ArgumentNullException before the
        /// try.
        /// </summary>
        public static IResultObject ExecuteNullableQuery(WqlConnectionManager connection, string wqlQuery)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }

            if (string.IsNullOrEmpty(wqlQuery))
            {
                throw new ArgumentNullException("wqlQuery");
            }

            //
            // Execute the query
            //
            IResultObject queryResult = null;

            try
            {
                int iCount = 0;
                queryResult = connection.QueryProcessor.ExecuteQuery(wqlQuery);

                if (queryResult != null)
                {
                    // The rows are counted by enumerating the result. Exceptions raised while
                    // enumerating land in the NotImplementedException and NotSupportedException
                    // handlers below, which log them and treat them as an empty result.
                    foreach (IResultObject resultObjs in queryResult)
                    {
                        iCount++;
                    }

                    if (iCount > 0)
                    {
                        // queryResult is cleared before returning so that the finally block skips
                        // Dispose and the caller receives a live object.
                        IResultObject matchedResult = queryResult;
                        queryResult = null;
                        return matchedResult;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            catch (SmsQueryException sqlEx)
            {
                IntegrationKitUtilities.LogException(LogFile, sqlEx);
                return null;
            }
            catch (NotImplementedException nie)
            {
                IntegrationKitUtilities.LogLine(LogFile, "Exception occurred when accessing properties of the query results. This means there were no results. Returning null.", DebugEnabled);
                IntegrationKitUtilities.LogException(LogFile, nie);
                return null;
            }
            catch (NotSupportedException nse)
            {
                IntegrationKitUtilities.LogLine(LogFile, "Exception occurred when accessing properties of the query results. This means there were no results. Returning null.", DebugEnabled);
                IntegrationKitUtilities.LogException(LogFile, nse);
                return null;
            }
            finally
            {
                // This block runs on every exit, including exceptions, and disposes the result on
                // each null return. After a successful return the reference has already been
                // cleared, so the caller's object is left open.
                if (queryResult != null)
                {
                    queryResult.Dispose();
                }
            }
        }

        /// <summary>
        /// Prepares a value for a WQL LIKE pattern. The underscore, a single-character wildcard in
        /// LIKE, is bracketed so that it matches literally, and single quotes are doubled for the
        /// string literal. For example, "App_v1's" becomes "App[_]v1''s". Null or empty input comes
        /// back unchanged.
        /// </summary>
        public static string FixWmiQueryString(string query)
        {
            if (!string.IsNullOrEmpty(query))
            {
                query = query.Replace("_", "[_]");
                query = query.Replace("'", "''");
            }

            return query;
        }

        /// <summary>
        /// Reads a string value from HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\SMS or from a named
        /// subkey under it. For example, subKey "Setup" reads SOFTWARE\Microsoft\SMS\Setup, and an
        /// empty subKey reads the root key itself. The result is whatever
        /// GetSafeRegistryStringValue returns, including for a missing value.
        /// </summary>
        public static string GetConfigMgrRegistryStringValue(string subKey, string valueName)
        {
            //
            // Retrieve the ConfigMgr registry entries.
            //
            string configMgrRegistryKey = @"SOFTWARE\Microsoft\SMS";
            if (!string.IsNullOrEmpty(subKey))
            {
                configMgrRegistryKey = configMgrRegistryKey + @"\" + subKey;
            }
            string returnValue = GetSafeRegistryStringValue("HKEY_LOCAL_MACHINE", configMgrRegistryKey, valueName);
            return returnValue;
        }

        /// <summary>
        /// Writes a framed block with the exception's type, message, source, data, target site,
        /// inner exception and stack trace. Nothing is written when the writer or the exception is
        /// null, or when debugEnabled is false. A failed write is shown in a message box rather
        /// than rethrown.
        /// </summary>
        public static void LogException(System.IO.StreamWriter logFile, Exception exceptionInfo, bool debugEnabled)
        {
            if (logFile == null)
            {
                return;
            }
            if (exceptionInfo == null)
            {
                return;
            }
            if (debugEnabled == true)
            {
                // The text opens with blank lines and two rows of '#' so that each exception block
                // stands apart from the surrounding timestamped lines.
                string logText = "\n\n\n###############################################################################\n" +
                                    "###############################################################################\n" +
                                    "Exception encountered:\n\n" +
                                    "Type:\t" + exceptionInfo.GetType().Name +
                                    "\n\nMessage:\t" + exceptionInfo.Message +
                                    "\n\nSource:\t" + exceptionInfo.Source +
                                    "\n\nData:\t" + exceptionInfo.Data +
                                    "\n\nTargetSite:\t" + exceptionInfo.TargetSite +
                                    "\n\nInnerException:\n" + exceptionInfo.InnerException +
                                    "\n\nStackTrace:\n" + exceptionInfo.StackTrace +
                                    "\n###############################################################################\n" +
                                    "###############################################################################\n\n";

                try
                {
                    logFile.WriteLine(logText);
                }
                catch (Exception exError)
                {
                    MessageBox.Show("Error writing to log file!\n" + exError.Data + "\n" + exError.InnerException + "\n" + exError.StackTrace + "\n" + exError.Message + "\n" + exError.Source);
                }
            }
        }

        /// <summary>
        /// Shorthand that always logs, by passing debugEnabled as true.
        /// </summary>
        public static void LogException(System.IO.StreamWriter logFile, Exception exceptionInfo)
        {
            IntegrationKitUtilities.LogException(logFile, exceptionInfo, true);
        }

        /// <summary>
        /// Appends one line prefixed with the local time, in the current culture's default format,
        /// and " :: ", as in "&lt;time&gt; :: Connected". Nothing is written for a null writer or
        /// empty text, and a failed write goes to a message box.
        /// </summary>
        public static void LogLine(System.IO.StreamWriter logFile, string outputText, bool debugEnabled)
        {
            if (logFile == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(outputText))
            {
                return;
            }
            try
            {
                logFile.WriteLine(DateTime.Now.ToString() + " :: " + outputText);
            }
            catch (Exception exError)
            {
                MessageBox.Show("Error writing to log file!\n" + exError.Data + "\n" + exError.InnerException + "\n" + exError.StackTrace + "\n" + exError.Message + "\n" + exError.Source);
            }
        }

        /// <summary>
        /// Writes the message, then the object's ToString, DisplayDescription and DisplayString,
        /// then one "name : value" line per property, each with its own timestamp. No null checks
        /// run first. A null writer or object therefore raises inside the try and ends in the
        /// message box, as does an exception from any property read.
        /// </summary>
        public static void LogLine(System.IO.StreamWriter logFile, string outputText, IResultObject obj, bool debugEnabled)
        {
            try
            {
                logFile.WriteLine(DateTime.Now.ToString() + " :: " + outputText);
                logFile.WriteLine(DateTime.Now.ToString() + " :: Object Info:");
                logFile.WriteLine(DateTime.Now.ToString() + " ::\t" + obj.ToString());
                logFile.WriteLine(DateTime.Now.ToString() + " ::\t" + obj.DisplayDescription);
                logFile.WriteLine(DateTime.Now.ToString() + " ::\t" + obj.DisplayString);
                foreach (string propName in obj.PropertyNames)
                {
                    logFile.WriteLine(DateTime.Now.ToString() + " :: " + propName + " : " + GetROStringProperty(obj, propName));
                }
            }
            catch (Exception exError)
            {
                MessageBox.Show("Error writing to log file!\n" + exError.Data + "\n" + exError.InnerException + "\n" + exError.StackTrace + "\n" + exError.Message + "\n" + exError.Source);
            }
        }

        /// <summary>
        /// Splits multi-line text on '\n' and writes each piece as its own timestamped line. Trim
        /// removes the '\r' left over from "\r\n" endings, as well as leading and trailing spaces,
        /// so "a\r\n  b" becomes two lines ending in "a" and "b". An empty piece, such as the one
        /// after a trailing newline, still gets a line with only the timestamp.
        /// </summary>
        public static void LogStream(System.IO.StreamWriter logFile, string outputText, bool debugEnabled)
        {
            if (logFile == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(outputText))
            {
                return;
            }
            try
            {
                string[] values = outputText.Split('\n');
                foreach (string outputString in values)
                {
                    logFile.WriteLine(DateTime.Now.ToString().Trim() + " :: " + outputString.Trim());
                }
            }
            catch (Exception exError)
            {
                MessageBox.Show("Error writing to log file!\n" + exError.Data + "\n" + exError.InnerException + "\n" + exError.StackTrace + "\n" + exError.Message + "\n" + exError.Source);
            }
        }

        #endregion
        #region Functions

        /// <summary>
        /// Creates or updates a standard software distribution package and returns it after the
        /// commit. It returns null when creation fails, when no PackageID comes back, or when any
        /// exception occurs, which is logged. The argument checks run first and throw for a null
        /// connection, an empty name, or a source folder that does not exist as seen from this
        /// process.
        /// </summary>
        public IResultObject CreatePackage(WqlConnectionManager connection, string packageName, string packageDescription, string packageSourcePath, string packageMfr, string packageVersion)
        {

            if (connection == null)
            {
                throw new ArgumentNullException("connection", Resources.Error_InvalidParameter);
            }

            if (string.IsNullOrEmpty(packageName))
            {
                throw new ArgumentNullException("packageName", Resources.Error_InvalidParameter);
            }

            if (!Directory.Exists(packageSourcePath))
            {
                throw new DirectoryNotFoundException("Package source path does not exist");
            }

            try
            {
                IResultObject packageToCreate = null;
                // An existing package with the same name and version is reused, so repeated calls
                // update it instead of adding duplicates; only the first match is taken.
                IResultObject existingPackageResults = GetPackageByName(connection, packageName, PackageType.SWDPackage, packageVersion);
                if (existingPackageResults != null)
                {
                    foreach (IResultObject existingPackageResult in existingPackageResults)
                    {
                        packageToCreate = existingPackageResult;
                        break;
                    }
                }
                if (packageToCreate != null)
                {
                    // use existing
                    string existingPackageID = GetROStringProperty(packageToCreate, "PackageID");
                    if (!string.IsNullOrEmpty(existingPackageID))
                    {
                        // The match is re-read by its key. If no PackageID can be read from it,
                        // the query row itself is updated instead.
                        packageToCreate = connection.GetInstance("SMS_Package.PackageID='" + existingPackageID + "'");
                    }
                }
                else
                {
                    // create new
                    packageToCreate = connection.CreateInstance("SMS_Package");
                    if (packageToCreate == null)
                    {
                        return null;
                    }
                }

                // The same values are written for new and reused packages. A reused package
                // therefore has its description, source path, manufacturer and version
                // overwritten, and setting PkgFlags to 0 clears any flags it had.
                packageToCreate["Name"].StringValue = packageName;
                packageToCreate["Description"].StringValue = packageDescription;
                packageToCreate["PkgSourceFlag"].IntegerValue = (int)PackageSourceFlag.StorageDirect;
                packageToCreate["PkgSourcePath"].StringValue = packageSourcePath;
                packageToCreate["Manufacturer"].StringValue = packageMfr;
                packageToCreate["Version"].StringValue = packageVersion;

                packageToCreate["PackageType"].IntegerValue = (int)PackageType.SWDPackage;
                packageToCreate["PkgFlags"].IntegerValue = 0;

                //
                // Commit the object
                //
                packageToCreate.AutoCommit = true;
                // Put commits the object, and the Get that follows reloads it so that the
                // PackageID assigned by the provider can be read below.
                packageToCreate.Put();
                packageToCreate.AutoRefresh = true;
                packageToCreate.Get();


                // check result
                string packageID = GetROStringProperty(packageToCreate, "PackageID");
                // An empty PackageID after the reload is taken as a failed create and yields null.
                if (string.IsNullOrEmpty(packageID))
                {
                    return null;
                }
                return packageToCreate;
            }
            catch (SmsQueryException sqlEx)
            {
                LogException(LogFile, sqlEx);
                return null;
            }
            catch (Exception ex)
            {
                LogException(LogFile, ex);
                return null;
            }
        }

        /// <summary>
        /// Deletes the package with this PackageID and returns true. An SmsException is logged and
        /// gives false; other exceptions reach the caller.
        /// </summary>
        public Boolean DeletePackage(WqlConnectionManager connection, string packageID)
        {
            try
            {
                IResultObject package = connection.GetInstance("SMS_Package.PackageID='" + packageID + "'");

                package.Delete();
                return true;
            }
            catch (SmsException smsex)
            {
                LogException(LogFile, smsex);
                return false;
            }
        }

        /// <summary>
        /// Deletes the first package of the given name and type whose Version equals
        /// packageVersion, compared ordinally and ignoring case. The lookup itself passes no
        /// version, so the version match is made in the loop. False comes back when nothing has the
        /// name, when no version matches, or when packageVersion is null; an SmsException is logged
        /// and also gives false.
        /// </summary>
        public Boolean DeletePackage(WqlConnectionManager connection, string packageName, PackageType packageType, string packageVersion)
        {
            try
            {
                IResultObject existingPackageResults = IntegrationKitUtilities.GetPackageByName(connection, packageName, packageType, null);

                if (existingPackageResults == null)
                {
                    return false;
                }

                IResultObject matchResult = null;

                if (packageVersion != null)
                {
                    foreach (IResultObject result in existingPackageResults)
                    {
                        string resultVersion = IntegrationKitUtilities.GetROStringProperty(result, "Version");
                        if (string.Compare(resultVersion, packageVersion, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            matchResult = result;
                            break;
                        }
                    }
                }

                if (matchResult == null)
                {
                    return false;
                }

                matchResult.Delete();
                return true;
            }
            catch (SmsException smsex)
            {
                LogException(LogFile, smsex);
                return false;
            }
        }

        /// <summary>
        /// Replaces only the Description of an existing package and commits it. After an
        /// SmsException, which is only logged, the method returns normally; other exceptions
        /// propagate.
        /// </summary>
        public void ConfigurePackageProperties(WqlConnectionManager connection, string existingPackageID, string newPackageDescription)
        {

            try
            {
                IResultObject packageToCreate = connection.GetInstance("SMS_Package.PackageID='" + existingPackageID + "'");
                packageToCreate["Description"].StringValue = newPackageDescription;

                //
                // Commit the object
                //
                packageToCreate.AutoCommit = true;
                packageToCreate.Put();
            }
            catch (SmsException smsex)
            {
                LogException(LogFile, smsex);
            }
        }

        /// <summary>
        /// Links a package to a distribution point by creating an SMS_DistributionPoint instance
        /// that carries the package ID and the server's NAL path and site code. The server row is
        /// found in SMS_SystemResourceList by role, site code and server name, with quotes doubled
        /// and null inputs treated as empty.
        /// </summary>
        public void AssignPackageToDistributionPoint(WqlConnectionManager connection, string existingPackageID, string siteCode, string serverName)
        {
            try
            {
                IResultObject newDp = connection.CreateInstance("SMS_DistributionPoint");
                newDp["PackageID"].StringValue = existingPackageID;
                //
                // Execute the query
                //
                string query = "SELECT * FROM SMS_SystemResourceList WHERE RoleName='SMS Distribution Point' AND SiteCode='" + (siteCode ?? string.Empty).Replace("'", "''") + "' AND ServerName='" + (serverName ?? string.Empty).Replace("'", "''") + "'";
                IResultObject queryResult = connection.QueryProcessor.ExecuteQuery(query);
                // When several rows match, the last row's values remain. When none match, the
                // instance is committed with only PackageID set.
                foreach (IResultObject resultObject in queryResult)
                {
                    newDp["ServerNALPath"].StringValue = resultObject["NALPath"].StringValue;
                    newDp["SiteCode"].StringValue = resultObject["SiteCode"].StringValue;
                }

                //
                // Commit the object
                //
                newDp.AutoCommit = true;
                newDp.Put();
            }
            catch (SmsException smsex)
            {
                LogException(LogFile, smsex);
            }
        }

        /// <summary>
        /// Lets the user pick a file and returns its entire text, or null when the dialog is
        /// cancelled. Any exception is shown in a message box with the ServiceNotification option
        /// and also gives null.
        /// </summary>
        public static string ImportTextFile()
        {
            try
            {
                string documentContent = string.Empty;
                OpenFileDialog fileOpDlg = new OpenFileDialog();
                if (fileOpDlg.ShowDialog() == DialogResult.OK)
                {
                    FileInfo fi = new FileInfo(fileOpDlg.FileName);
                    StreamReader sr = fi.OpenText();
                    documentContent = sr.ReadToEnd();
                    return documentContent;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Exception occurred when trying to import Text.\n" + ex.Message,
                    string.Empty,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.ServiceNotification);
                return null;
            }
        }

        /// <summary>
        /// Reads a whole file as text without any UI. Null comes back for an empty name, a missing
        /// file, or a read error, which is logged. An existing empty file returns an empty string,
        /// so callers can tell the two cases apart.
        /// </summary>
        public static string ImportTextFileNoDialog(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }

            if (!File.Exists(fileName))
            {
                return null;
            }

            string documentContent = string.Empty;
            try
            {
                FileInfo fi = new FileInfo(fileName);
                StreamReader sr = fi.OpenText();
                documentContent = sr.ReadToEnd();
                sr.Close();
            }
            catch (Exception ex)
            {
                LogException(LogFile, ex);
                return null;
            }

            return documentContent;
        }

        /// <summary>
        /// Writes content to the file, replacing any existing file, and reports success by whether
        /// the file exists afterwards. An empty name or empty content returns false without
        /// touching the disk, and exceptions are logged and give false.
        /// </summary>
        public static bool ExportTextFileNoDialog(string fileName, string content)
        {
            if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(content))
            {
                return false;
            }

            try
            {
                StreamWriter sw = new StreamWriter(fileName);
                if (sw == null)
                {
                    return false;
                }
                sw.Write(content);
                sw.Close();
                sw.Dispose();
                if (File.Exists(fileName))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogException(LogFile, ex);
                return false;
            }
        }

        /// <summary>
        /// Loads an XML file into an XmlDocument without UI. Null comes back for an empty name, a
        /// missing file, or malformed XML, which is logged. The file is read before the try, so I/O
        /// errors such as a locked file propagate to the caller.
        /// </summary>
        public static XmlDocument ImportXmlDocumentNoDialog(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }

            if (!File.Exists(fileName))
            {
                return null;
            }

            string packageXml = string.Empty;
            FileInfo fi = new FileInfo(fileName);
            StreamReader sr = fi.OpenText();
            packageXml = sr.ReadToEnd();
            sr.Close();
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver set, external references such as DTDs or external entities are not
            // fetched while loading.
            xmlDoc.XmlResolver = null;
            try
            {
                xmlDoc.LoadXml(packageXml);
            }
            catch (XmlException xe)
            {
                LogException(LogFile, xe);
                return null;
            }

            return xmlDoc;
        }

        /// <summary>
        /// This is the dialog version of the XML import. Cancelling returns null, and any failure,
        /// including malformed XML, is shown in a message box and also returns null.
        /// </summary>
        public static XmlDocument ImportXmlDocument()
        {
            try
            {
                string packageXml = string.Empty;
                OpenFileDialog fileOpDlg = new OpenFileDialog();
                if (fileOpDlg.ShowDialog() == DialogResult.OK)
                {
                    FileInfo fi = new FileInfo(fileOpDlg.FileName);
                    StreamReader sr = fi.OpenText();
                    packageXml = sr.ReadToEnd();
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.LoadXml(packageXml);
                    return xmlDoc;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Exception occurred when trying to import XML.\n" + ex.Message,
                    string.Empty,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.ServiceNotification);
                return null;
            }
        }

        /// <summary>
        /// Asks for a destination with a save dialog, writes content there (replacing an existing
        /// file) and returns the chosen path. It returns null on cancel or on any exception, which
        /// is shown in a message box.
        /// </summary>
        public static string ExportTextFile(string content)
        {
            try
            {
                SaveFileDialog saveFile = new SaveFileDialog();
                if (saveFile.ShowDialog() == DialogResult.OK)
                {
                    StreamWriter tw = new StreamWriter(saveFile.FileName);
                    tw.Write(content);
                    tw.Close();
                    return saveFile.FileName;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(("Exception occurred while trying to export the file.\n" + ex.Message),
                    string.Empty,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.ServiceNotification);
                return null;
            }
        }

        /// <summary>
        /// Works like ExportTextFile but writes the document's OuterXml, which is the whole
        /// document as one string with no added indentation. A null document fails inside the try
        /// and ends in the message box with a null result.
        /// </summary>
        public static string ExportXmlFile(XmlDocument xmlDoc)
        {
            try
            {
                SaveFileDialog saveFile = new SaveFileDialog();
                if (saveFile.ShowDialog() == DialogResult.OK)
                {
                    StreamWriter sw = new StreamWriter(saveFile.FileName);
                    sw.Write(xmlDoc.OuterXml.ToString());
                    sw.Close();
                    return saveFile.FileName;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Exception occurred while trying to export the file.\n" + ex.Message,
                    string.Empty,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.ServiceNotification);
                return null;
            }
        }

        #endregion

    }
}
