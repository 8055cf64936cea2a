/*
 * Manages Configuration Manager drivers and driver categories through the SMS Provider: it imports
 * OEM drivers, finds drivers already on the site, deletes or enables them, and creates or removes
 * driver categories. ImportOemDriver first asks GetMatchingDriver for an existing SMS_Driver whose
 * catalog file (or INF file) has the same SHA1 hash as the source. It calls CreateFromOEM only
 * when no match is found, and names the new driver either from the caller's value or through
 * GetDriverName. Every method logs to the shared LogFile under the DebugEnabled flag. Most of them
 * turn provider errors into null or false returns instead of throwing. WQL string literals are
 * built by concatenation, with single quotes doubled.
 */
namespace Microsoft.ConfigurationManagement.IntegrationDevelopmentKit
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Microsoft.ConfigurationManagement.DialogFramework;
    using Microsoft.ConfigurationManagement.ManagementProvider;
    using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

    /// <summary>
    /// Helper class to simplify the interaction with the Configuration Manager Provider.
    /// </summary>
    public partial class IntegrationKitUtilities
    {
        /// <summary>
        /// Imports an OEM driver.
        /// </summary>
        /// <param name="connection">The connection to a Site Server.</param>
        /// <param name="path">The path to the directory containing the driver files(inf, sys). All the files in this directory will be considered as part of the driver that will be imported.</param>
        /// <param name="name">The name of the .inf file.</param>
        /// <param name="driverName">Name of the driver to use for this driver.  If empty, then it will be obtained from the INF file</param>
        /// <returns>An instance of the driver that has been imported.</returns>
        public static IResultObject ImportOemDriver(WqlConnectionManager connection, string path, string name, string driverName)
        {
            // This outer try also catches the ArgumentExceptions thrown by the checks below. Bad
            // arguments are therefore logged and the method returns null; the caller never sees an
            // exception.
            try
            {
                if (string.IsNullOrEmpty(path))
                {
                    throw new ArgumentException(Properties.Resources.Error_InvalidParameter, "path");
                }
                if (string.IsNullOrEmpty(name))
                {
                    throw new ArgumentException(Properties.Resources.Error_InvalidParameter, "name");
                }
                if (connection == null)
                {
                    throw new ArgumentException(Properties.Resources.Error_InvalidParameter, "connection");
                }
                // The directory and file name are joined with a backslash, not with Path.Combine.
                // A path that already ends in a backslash therefore gives a doubled separator,
                // which File.Exists still resolves on Windows.
                if (!File.Exists(path + "\\" + name))
                {
                    throw new ArgumentException(Properties.Resources.Error_InvalidParameter + " " + path + @"\" + name, @"path\name");
                }

                LogLine(LogFile, "Now in ImportOemDriver()", DebugEnabled);
                //Create the input parameters we need to pass to the CreateFromOEM method of the SMS_Driver class.
                var parameters = new Dictionary<string, object>
                {
                    {"DriverPath", path},
                    {"OEMFile", name}
                };
                IResultObject oemDriver = null;
                IResultObject instance = null;

                FileInfo driverFileInfo = new FileInfo(path + "\\" + name);
                if (driverFileInfo == null)
                {
                    LogLine(LogFile, "Could not get OEM file info. Cannot continue", DebugEnabled);
                    return null;
                }

                // An existing driver is reused when the hash of its catalog file, or of the INF
                // itself, matches the source. In that case the create branch below is skipped and
                // the existing instance is returned unchanged at the end.
                instance = GetMatchingDriver(connection, driverFileInfo);
                if (instance == null)
                {
                    LogLine(LogFile, "GetDriverByPathAndFile returned null", DebugEnabled);


                    //Invoke the CreateFromOEM method to create the driver instance and get the result object returned.
                    try
                    {
                        // CreateFromOEM reads the files from DriverPath on the provider's side. It
                        // returns an object whose Drivers array holds the driver definitions found
                        // in the OEM/INF file. Failures surface as SmsQueryException and are
                        // handled by the inner catch below.
                        oemDriver = connection.ExecuteMethod(@"SMS_Driver", "CreateFromOEM", parameters);
                        if (oemDriver == null)
                        {
                            LogLine(LogFile, "Error occurred during CreateFromOEM", DebugEnabled);
                            return null;
                        }
                        LogLine(LogFile, "CreateFromOem returned an object: " + oemDriver.GetType().FullName, DebugEnabled);

                        // The loop body ends in a return, so only the first element of Drivers is
                        // turned into a saved SMS_Driver. When the array is empty, the loop does
                        // nothing and the method reaches the final return with instance still
                        // null.
                        foreach (var driver in oemDriver["Drivers"].ObjectArrayValue)
                        {
                            LogLine(LogFile, "Processing a driver", DebugEnabled);
                            instance = connection.CreateInstance(driver);
                            if (instance == null)
                            {
                                LogLine(LogFile, "Error occurred during CreateInstance(result[\"Driver\"].ObjectValue", DebugEnabled);
                                return null;
                            }
                            LogLine(LogFile, "CreateInstance returned an object: " + instance.GetType().FullName, DebugEnabled);

                            LogLine(LogFile, "Now setting driver properties", DebugEnabled);

                            //Set the instance properties...

                            instance["IsEnabled"].BooleanValue = true;

                            // The localized entry is appended to whatever LocalizedInformation the
                            // new instance already carries. The whole list is then written back
                            // with SetArrayItems, because changes to the list returned by
                            // GetArrayItems take effect only through that call.
                            var localizedInformation = instance.GetArrayItems("LocalizedInformation");
                            var hashTableInfo = connection.CreateEmbeddedObjectInstance("SMS_CI_LocalizedProperties");

                            LogLine(LogFile, "Calling GetDriverName()", DebugEnabled);
                            // A non-empty driverName from the caller wins. Otherwise the name
                            // comes from the DisplayName element in the instance's SDMPackageXML,
                            // falling back to its CI_UniqueID (see GetDriverName).
                            if (!string.IsNullOrEmpty(driverName))
                            {
                                hashTableInfo["DisplayName"].StringValue = driverName;
                            }
                            else
                            {
                                hashTableInfo["DisplayName"].StringValue = IntegrationKitUtilities.GetDriverName(instance);
                            }

                            // Only one localized entry is added, with the fixed locale ID 1033 and
                            // an empty description.
                            hashTableInfo["LocaleID"].IntegerValue = 1033;
                            hashTableInfo["Description"].StringValue = "";
                            LogLine(LogFile, "DisplayName" + hashTableInfo["DisplayName"].StringValue, DebugEnabled);
                            localizedInformation.Add(hashTableInfo);
                            instance.SetArrayItems("LocalizedInformation", localizedInformation);

                            LogLine(LogFile, "Saving changes to driver", DebugEnabled);
                            // With AutoCommit set, Put writes the new driver to the site. Get then
                            // reloads it, so the caller receives the stored object, including
                            // values assigned by the provider.
                            instance.AutoCommit = true;
                            instance.Put();
                            instance.Get();
                            return instance;
                        }
                    }
                    catch (SmsQueryException e)
                    {
                        oemDriver = null;

                        // The extended status code picks the log message. Only code 183, the
                        // branch the code treats as "already exists", does further work. For any
                        // other code, execution falls through to the final return, which yields
                        // whatever instance holds at that moment.
                        long error = e.ExtendStatusErrorCode;

                        if (error == 13)
                        {
                            LogLine(LogFile, "The driver specified was invalid", DebugEnabled);
                        }
                        if (error == 1633)
                        {
                            LogLine(LogFile, "The driver does not support any platforms supported by Configuration Manager", DebugEnabled);
                        }
                        if (error == 2)
                        {
                            LogLine(LogFile, "The SMS Provider cannot access the network share", DebugEnabled);
                        }
                        if (error == 183)
                        {
                            LogLine(LogFile, "Driver already exists...but could not retrieve the existing driver. Trying again to get a driver to return.", DebugEnabled);
                            // The existing driver is looked up by INF file name alone, with
                            // apostrophes doubled for the WQL literal; for example, a'b.inf
                            // becomes 'a''b.inf'. The first row returned is taken, whatever its
                            // content path.
                            string query = "Select * From SMS_Driver Where DriverINFFile='" + name.Replace("'", "''") + "'";
                            LogLine(LogFile, "Running query: " + query, DebugEnabled);
                            IResultObject result = ExecuteNullableQuery(connection, query);
                            if (result != null)
                            {
                                LogLine(LogFile, "Query returned an object: " + result.GetType().FullName, IntegrationKitUtilities.DebugEnabled);

                                // The query result is enumerable. Returning inside the loop yields
                                // the first matching SMS_Driver row, and an empty result falls
                                // through to the return of null.
                                foreach (IResultObject driverInstance in result)
                                {
                                    instance = driverInstance;
                                    return instance;
                                }
                            }
                            return null;
                        }
                    }
                }
                return instance;
            }
            catch (SmsQueryException e)
            {
                // Provider query failures anywhere outside the inner try end here. The extended
                // code, details and stack are logged, then null is returned.
                LogLine(LogFile, "Exception occurred in ImportOemDriver() : " + e.ExtendStatusErrorCode + "\n" + e.Details + "\n" + e.Data + "\n" + e.TargetSite + "\n" + e.InnerException + "\n" + e.Message + "\n" + e.StackTrace, DebugEnabled);
                LogException(LogFile, e);
                return null;
            }
            catch (Exception ex)
            {
                LogLine(LogFile, "Exception occured in ImportOemDriver().\n" + ex.Message, DebugEnabled);
                LogException(LogFile, ex);
                return null;
            }
        }

        /// <summary>
        /// Gets the name of the driver.
        /// </summary>
        /// <param name="driver">The driver result object instance.</param>
        /// <returns>The name of the driver</returns>
        public static string GetDriverName(IResultObject driver)
        {
            // Unlike most methods here, GetDriverName has no try/catch. A null driver throws
            // ArgumentException, and malformed SDMPackageXML makes LoadXml throw an XmlException
            // to the caller.
            if (driver == null)
            {
                throw new ArgumentException(Properties.Resources.Error_InvalidParameter, "driver");
            }
            var driverXml = new System.Xml.XmlDocument();
            driverXml.LoadXml(driver.Properties["SDMPackageXML"].StringValue);
            // The XML is searched for every element named DisplayName at any depth, in document
            // order. The first one with a non-empty Text attribute supplies the name.
            foreach (System.Xml.XmlNode node in driverXml.GetElementsByTagName("DisplayName"))
            {
                if (node != null && node.Attributes["Text"] != null && !string.IsNullOrEmpty(node.Attributes["Text"].Value))
                {
                    return node.Attributes["Text"].Value;
                }
            }
            // When no DisplayName carries text, the driver's CI_UniqueID string is used, so the
            // method returns that string instead of an empty name.
            return driver["CI_UniqueID"].StringValue; 
        }

        /// <summary>
        /// Finds an existing SMS_Driver whose INF file name equals fileName and whose
        /// ContentSourcePath equals sourcePath, ignoring case. It returns a fresh instance fetched
        /// by CI_ID, or null when nothing matches or a provider error occurs. The argument checks
        /// sit outside the try, so their exceptions reach the caller.
        /// </summary>
        public static IResultObject GetDriverByPathAndFile(WqlConnectionManager connection, string sourcePath, string fileName)
        {
            if (connection == null)
            {
                throw new ArgumentException(Properties.Resources.Error_InvalidParameter, "connection");
            }
            if (string.IsNullOrEmpty(sourcePath))
            {
                throw new ArgumentException(Properties.Resources.Error_InvalidParameter, "sourcePath");
            }
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentException(Properties.Resources.Error_InvalidParameter, "fileName");
            }

            try
            {
                // Doubling apostrophes keeps the file name inside the WQL string literal; for
                // example, o'brien.inf becomes 'o''brien.inf'.
                string searchText = "Select * From SMS_Driver Where DriverINFFile='" + fileName.Replace("'", "''") + "'";
                LogLine(LogFile, "Running query: " + searchText, DebugEnabled);
                IResultObject instance = null;

                IResultObject result = ExecuteNullableQuery(connection, searchText);
                if (result != null)
                {
                    LogLine(LogFile, "Query returned an object: " + result.GetType().FullName, IntegrationKitUtilities.DebugEnabled);
                    int? ciID = null;
                    foreach (IResultObject driverInstance in result)
                    {
                        // AutoRefresh is set before GetROStringProperty reads the row's
                        // properties, so the values are read with refresh enabled on the instance.
                        driverInstance.AutoRefresh = true;
                        string existingPath = GetROStringProperty(driverInstance, "ContentSourcePath");
                        if (!string.IsNullOrEmpty(existingPath))
                        {
                            LogLine(LogFile, "Existing driver path = " + existingPath, DebugEnabled);
                            // The comparison is ordinal and case-insensitive. C:\Drivers\Net and
                            // c:\drivers\net therefore match, but a trailing backslash on only one
                            // side does not. The first match ends the loop.
                            if (string.Compare(existingPath, sourcePath, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                LogLine(LogFile, "Existing driver path matches target", DebugEnabled);
                                ciID = GetROIntegerProperty(driverInstance, "CI_ID");
                                LogLine(LogFile, "Returning CI_ID=" + ciID, DebugEnabled);
                                break;
                            }
                        }
                    }
                    if (ciID != null)
                    {
                        LogLine(LogFile, "Getting the driver instance from SCCM for CI_ID=" + ciID, DebugEnabled);
                        // The instance is fetched again by its key path, for example
                        // SMS_Driver.CI_ID=16777500, instead of reusing the query row. The caller
                        // thus gets an instance opened directly from the provider.
                        instance = connection.GetInstance("SMS_Driver.CI_ID=" + ciID);
                        if (instance == null)
                        {
                            LogLine(LogFile, "Driver object was still null after GetInstance.", DebugEnabled);
                        }
                        else
                        {
                            LogLine(LogFile, "Existing driver object instance opened for editing.", DebugEnabled);
                        }
                    }
                    else
                    {
                        // No row had a matching path, or GetROIntegerProperty gave no CI_ID, so
                        // null is returned and a caller such as an import can create a new driver.
                        LogLine(LogFile, "Unable to get memberID from object. Resetting the object so a new one will be created.", DebugEnabled);
                        instance = null;
                    }
                }
                else
                {
                    LogLine(LogFile, "No matching drivers found.", DebugEnabled);
                }
                return instance;
            }
            catch (SmsQueryException e)
            {
                LogLine(LogFile, "Exception occurred in GetDriverByPathAndFile() : " + e.ExtendStatusErrorCode + "\n" + e.Details + "\n" + e.Data + "\n" + e.TargetSite + "\n" + e.InnerException + "\n" + e.Message + "\n" + e.StackTrace, DebugEnabled);
                LogException(LogFile, e);
                return null;
            }
            catch (Exception ex)
            {
                LogLine(LogFile, "Exception occured in GetDriverByPathAndFile().\n" + ex.Message, DebugEnabled);
                LogException(LogFile, ex);
                return null;
            }
        }


        /// <summary>
        /// Finds an existing SMS_Driver with the same INF file name and identical content. It
        /// hashes the source's catalog file, or the INF/OEM file itself when no catalog is found,
        /// and compares that hash with the same-named file under each candidate's
        /// ContentSourcePath. The sourceInf extension must end in inf or oem; anything else gives
        /// null.
        /// </summary>
        public static IResultObject GetMatchingDriver(WqlConnectionManager connection, FileInfo sourceInf)
        {
            ArgumentNotNull(connection, "connection");
            ArgumentNotNull(sourceInf, "sourceInf");

            try
            {
                // The query matches on file name only, so drivers with the same INF name from
                // different vendors or versions all come back. The hash comparison below tells
                // them apart.
                string searchText = "Select * From SMS_Driver Where DriverINFFile='" + sourceInf.Name.Replace("'", "''") + "'";
                LogLine(LogFile, "Running query: " + searchText, DebugEnabled);
                IResultObject instance = null;

                IResultObject result = ExecuteNullableQuery(connection, searchText);

                // A null result means no driver has this INF name. The method returns before doing
                // any INF parsing or hashing.
                if (result == null)
                {
                    LogLine(LogFile, "No matching drivers found.", DebugEnabled);
                    return null;
                }

                LogLine(LogFile, "GetMatchingDriver: Query returned an object: " + result.GetType().FullName, DebugEnabled);

                System.Xml.XmlDocument sourceFileInfo = new System.Xml.XmlDocument();

                // ConvertInfToXml turns the INF/OEM file into XML with Key elements carrying Name
                // and Value attributes. These are searched with XPath below.
                sourceFileInfo.LoadXml(ConvertInfToXml(sourceInf.FullName));
                LogLine(LogFile, "Converted " + sourceInf.Name + " to XML format.", DebugEnabled);

                System.Xml.XmlNode catalogFileInfoNode = null;

                string targetCatalogFileName = string.Empty;

                // FileInfo.Extension includes the dot, for example ".INF". It is lower-cased so
                // that both .inf and .INF take this branch.
                if (sourceInf.Extension.ToLowerInvariant().EndsWith("inf"))
                {
                    // XPath 1.0 has no lower-case function, so translate maps A-Z to a-z. This
                    // makes CatalogFile, CATALOGFILE and catalogfile all match.
                    catalogFileInfoNode =
                        GetXmlNode(sourceFileInfo,
                                    "//Key[translate(@Name, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz') = 'catalogfile']");
                    if (catalogFileInfoNode != null)
                    {
                        targetCatalogFileName = GetXmlAttribute(catalogFileInfoNode, "Value");
                        if (!string.IsNullOrEmpty(targetCatalogFileName))
                        {
                            LogLine(LogFile, "Found catalog file info. File name is : " + targetCatalogFileName, DebugEnabled);
                        }
                    }
                    else
                    {
                        LogLine(LogFile, "Catalog file name not found in the INF file", DebugEnabled);
                    }
                }
                else if (sourceInf.Extension.ToLowerInvariant().EndsWith("oem"))
                {

                    // For an OEM file, the code looks for a Key named inf whose value contains
                    // this file's lower-cased name. The catalog key is then read from the same
                    // parent element, so it belongs to the same entry.
                    System.Xml.XmlNode nameNode = GetXmlNode(sourceFileInfo, "//Key[translate(@Name, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz') ='inf' and contains(translate(@Value, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz') ,'" + sourceInf.Name.ToLowerInvariant() + "')]");
                    if (nameNode != null)
                    {
                        catalogFileInfoNode =
                            GetXmlNode(nameNode.ParentNode,
                                        "./Key[translate(@Name, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz') = 'catalog']");
                        if (catalogFileInfoNode != null)
                        {
                            targetCatalogFileName = GetXmlAttribute(catalogFileInfoNode, "Value");
                            if (!string.IsNullOrEmpty(targetCatalogFileName))
                            {
                                // An OEM catalog value may carry a prefix before a comma.
                                // Everything after the first comma is kept and trimmed; for
                                // example, "1, mydrv.cat" becomes "mydrv.cat". A comma at index 0
                                // is not stripped, because the test is > 0.
                                if (targetCatalogFileName.IndexOf(",") > 0)
                                {
                                    targetCatalogFileName = targetCatalogFileName.Substring(targetCatalogFileName.IndexOf(",") + 1).Trim();
                                }
                                LogLine(LogFile, "Found catalog file info. File name is : " + targetCatalogFileName, DebugEnabled);
                            }
                            else
                            {
                                LogLine(LogFile, "Catalog file name not found in the OEM file", DebugEnabled);
                            }
                        }
                        else
                        {
                            LogLine(LogFile, "Could not find 'catalog' key for this file. Will revert to hashing OEM file.", DebugEnabled);
                        }
                    }
                    else
                    {
                        LogLine(LogFile, "Could not find key name 'inf' containing the file name '" + sourceInf.Name + "'", DebugEnabled);
                    }
                }
                else
                {
                    LogLine(LogFile, "File extension was not INF or OEM. This is not valid.", DebugEnabled);
                    return null;
                }

                // When no catalog name was found, targetCatalogFileName is empty, so Path.Combine
                // returns the directory itself. File.Exists is false for a directory, which sends
                // that case into the fallback below as well.
                string targetFileToHash = Path.Combine(sourceInf.DirectoryName, targetCatalogFileName);
                LogLine(LogFile, "Checking for existence of file to hash (" + targetFileToHash + ")", DebugEnabled);

                if (!File.Exists(targetFileToHash))
                {
                    LogLine(LogFile, "Could not find the catalog file to hash (" + targetFileToHash + ")", DebugEnabled);
                    targetCatalogFileName = string.Empty;
                    targetFileToHash = string.Empty;

                }
                // Fallback: the source INF/OEM file itself is hashed. Existing drivers are then
                // compared by the same-named file in their own content folder.
                if (string.IsNullOrEmpty(targetCatalogFileName))
                {
                    LogLine(LogFile, "Could not find a catalog file for the driver. Will revert to hashing the " +
                                      sourceInf.Name + " file.", DebugEnabled);
                    targetCatalogFileName = sourceInf.Name;
                    targetFileToHash = Path.Combine(sourceInf.DirectoryName, targetCatalogFileName);
                    if (!File.Exists(targetFileToHash))
                    {
                        LogLine(LogFile, "Could not find the file to hash (" + targetFileToHash + ")", DebugEnabled);
                        return null;
                    }
                }

                if (string.IsNullOrEmpty(targetFileToHash))
                {
                    return null;
                }

                // The source hash is computed once, before the loop, and compared
                // case-insensitively against each candidate's hash of the same-named file.
                string sourceFileHash = GenerateSHA1Hash(targetFileToHash);

                int? ciID = null;
                foreach (IResultObject driverInstance in result)
                {
                    driverInstance.AutoRefresh = true;
                    string existingPath = GetROStringProperty(driverInstance, "ContentSourcePath");
                    // Candidates with no content path, or without the file to hash in that folder,
                    // are skipped instead of ending the search. A later candidate can still match.
                    if (string.IsNullOrEmpty(existingPath))
                    {
                        LogLine(LogFile, "Could not get the path to the existing driver directory", DebugEnabled);
                        continue;
                    }

                    // The file to hash in the existing driver is found by the same file name under
                    // its ContentSourcePath. For example, C:\Src\Net with mydrv.cat gives
                    // C:\Src\Net\mydrv.cat.
                    string existingFileName = Path.Combine(existingPath, targetCatalogFileName);
                    if (!File.Exists(existingFileName))
                    {
                        LogLine(LogFile, "Could not get the path to the existing file to hash : " + existingFileName, DebugEnabled);
                        continue;
                    }

                    LogLine(LogFile, "GetMatchingDriver: Existing driver path = " + existingFileName, DebugEnabled);
                    string existingHash = GenerateSHA1Hash(existingFileName);
                    LogLine(LogFile, "GetMatchingDriver: Hash value of existing file = '" + existingHash + "'", DebugEnabled);
                    LogLine(LogFile, "GetMatchingDriver: Hash value of source file   = '" + sourceFileHash + "'", DebugEnabled);
                    
                    // The first candidate whose hash equals the source hash wins. The loop stops
                    // there, so with duplicate identical drivers the first row returned by the
                    // query is chosen.
                    if (string.Compare(sourceFileHash, existingHash, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        LogLine(LogFile, "GetMatchingDriver: Found the matching driver", DebugEnabled);
                        ciID = GetROIntegerProperty(driverInstance, "CI_ID");
                        LogLine(LogFile, "GetMatchingDriver: Returning CI_ID=" + ciID, DebugEnabled);
                        break;
                    }
                }
                if (ciID != null)
                {
                    LogLine(LogFile, "GetMatchingDriver: Getting the driver instance from SCCM for CI_ID=" + ciID, DebugEnabled);
                    // As in GetDriverByPathAndFile, the matched driver is reopened by its CI_ID
                    // key path instead of returning the query row.
                    instance = connection.GetInstance("SMS_Driver.CI_ID=" + ciID);
                    if (instance == null)
                    {
                        LogLine(LogFile, "GetMatchingDriver: Driver object was still null after GetInstance.", DebugEnabled);
                    }
                    else
                    {
                        LogLine(LogFile, "GetMatchingDriver: Existing driver object instance opened for editing.", DebugEnabled);
                    }
                }
                else
                {
                    LogLine(LogFile, "GetMatchingDriver: Unable to get memberID from object. Resetting the object so a new one will be created.", DebugEnabled);
                    instance = null;
                }

                return instance;
            }
            catch (SmsQueryException e)
            {
                LogLine(LogFile, "Exception occurred in GetMatchingDriver() : " + e.ExtendStatusErrorCode + "\n" + e.Details + "\n" + e.Data + "\n" + e.TargetSite + "\n" + e.InnerException + "\n" + e.Message + "\n" + e.StackTrace, DebugEnabled);
                LogException(LogFile, e);
                return null;
            }
            catch (Exception ex)
            {
                LogLine(LogFile, "Exception occured in GetMatchingDriver().\n" + ex.Message, DebugEnabled);
                LogException(LogFile, ex);
                return null;
            }
        }

        /// <summary>
        /// Deletes a driver.
        /// </summary>
        /// <param name="connection">The connection to a Site Server.</param>
        /// <param name="driverId">The ID of the driver to be deleted.</param>
        /// <param name="force">if set to <c>true</c> the driver will be deleted even if it's referenced by a driver package.</param>
        /// <returns>
        ///   <c>true</c> if the driver is deleted, <c>false</c> otherwise.
        /// </returns>
        public static bool DeleteDriver(WqlConnectionManager connection, int driverId, bool force)
        {
            // The argument checks run before the try, so whatever they raise is not handled by the
            // SmsException catch below.
            ArgumentNotNull(connection, "connection");
            ArgumentGreaterThanZero(driverId, "driverId");

            try
            {
                LogLine(LogFile, "Now in DeleteDriver()", DebugEnabled);

                // Without force, a driver that is still listed in any driver package or boot image
                // is left in place. In that case the method returns true although nothing was
                // deleted. Only force = true skips both usage checks.
                if (!force)
                {
                    // Null or empty lists from either usage lookup count as "not in use", and
                    // deletion goes ahead.
                    List<string> usage = GetPackagesContainingDriver(connection, driverId);

                    if (usage != null && usage.Count > 0)
                    {
                        LogLine(LogFile, "This driver is still associated with one or more packages. Not deleting the driver.", DebugEnabled);
                        return true;
                    }

                    List<string> bootImages = GetBootImagesContainingDriver(connection, driverId);

                    if (bootImages != null && bootImages.Count > 0)
                    {
                        LogLine(LogFile, "This driver is still associated with one or more packages. Not deleting the driver.", DebugEnabled);
                        return true;
                    }
                }

                // The driver is opened by its key path, for example SMS_Driver.CI_ID=42. A null
                // instance returns false, and Delete removes it from the site.
                IResultObject instance = connection.GetInstance("SMS_Driver.CI_ID=" + driverId);

                if (instance == null)
                {
                    LogLine(LogFile, "Could not get an instance of the driver, ID # " + driverId, DebugEnabled);
                    return false;
                }

                LogLine(LogFile, "Deleting driver " + driverId, DebugEnabled);
                instance.Delete();
                return true;
            }
            catch (SmsException e)
            {
                LogLine(LogFile, "Failed to delete driver: " + e.Message, DebugEnabled);
                LogException(LogFile, e);
                return false;
            }
        }

        /// <summary>
        /// Deletes a driver.
        /// </summary>
        /// <param name="connection">The connection to a Site Server.</param>
        /// <param name="driverId">The ID of the driver to be deleted.</param>
        /// <returns><c>true</c> if the driver is deleted, <c>false</c> otherwise.</returns>
        public static bool DeleteDriver(WqlConnectionManager connection, int driverId)
        {
            // Delegates with force = false, so drivers that are still used by packages or boot
            // images are not removed.
            return DeleteDriver(connection, driverId, false);
        }

        /// <summary>
        /// Enables or disables a driver.
        /// </summary>
        /// <param name="connection">The connection to a Site Server.</param>
        /// <param name="driverId">The ID of the driver.</param>
        /// <param name="enableDriver"><c>true</c> enables the driver, <c>false</c> disables it.</param>
        public static void EnableDriver(WqlConnectionManager connection, int driverId, bool enableDriver)
        {

            try
            {
                // The result of GetInstance is used without a null check. With AutoCommit, Put
                // saves the IsEnabled change at once. SmsException failures are only logged, so
                // the caller gets no sign that the update failed.
                IResultObject instance = connection.GetInstance("SMS_Driver.CI_ID=" + driverId);
                instance["IsEnabled"].BooleanValue = enableDriver;
                instance.AutoCommit = true;
                instance.Put();
            }
            catch (SmsException ex)
            {
                LogLine(LogFile, "Failed: " + ex.Message, DebugEnabled);
                LogException(LogFile, ex);
            }
        }

        /// <summary>
        /// Creates the driver category if it does not exist.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="categoryName">Name of the category.</param>
        /// <returns>The CategoryInstance result object</returns>
        public static IResultObject CreateDriverCategory(WqlConnectionManager connection, string categoryName)
        {
            // The argument checks throw inside this try, so an empty name or a null connection
            // ends in the general catch, is logged, and returns null.
            try
            {
                if (string.IsNullOrEmpty(categoryName))
                {
                    throw new ArgumentException("categoryName", Properties.Resources.Error_InvalidParameter);
                }
                if (connection == null)
                {
                    throw new ArgumentException("connection", Properties.Resources.Error_InvalidParameter);
                }
                LogLine(LogFile, "Now in CreateDriverCategory()", DebugEnabled);
                IResultObject instance = null;

                // Categories are reused by name. When GetCategoryID finds an ID, the existing
                // SMS_CategoryInstance is returned and no duplicate is created.
                int? categoryID = GetCategoryID(connection, categoryName);
                if (categoryID.HasValue)
                {
                    LogLine(LogFile, "Category already exists", DebugEnabled);
                    instance = connection.GetInstance("SMS_CategoryInstance.CategoryInstanceID=" + categoryID.Value);
                    if (instance == null)
                    {
                        LogLine(LogFile, "Unable to retrieve category!", DebugEnabled);
                        return null;
                    }
                    return instance;
                }
                instance = connection.CreateInstance("SMS_CategoryInstance");
                if (instance == null)
                {
                    LogLine(LogFile, "Category item object was still null after CreateInstance.", DebugEnabled);
                    return null;
                }
                LogLine(LogFile, "New Category item object instance created.", DebugEnabled);
                // ParentCategoryInstanceID 0 creates a top-level category. The unique ID is
                // "DriverCategories:" followed by a new GUID, so each new category gets a distinct
                // key.
                instance["CategoryTypeName"].StringValue = "DriverCategories";
                instance["ParentCategoryInstanceID"].IntegerValue = 0;
                //Generate New Guid;
                instance["CategoryInstance_UniqueID"].StringValue = "DriverCategories:" + Guid.NewGuid();

                // The category name is stored only as a localized property under locale 1033. The
                // list is written back with SetArrayItems, as in the driver import.
                List<IResultObject> localizedInformation = instance.GetArrayItems("LocalizedInformation");
                IResultObject hashTableInfo = connection.CreateEmbeddedObjectInstance("SMS_Category_LocalizedProperties");
                hashTableInfo["CategoryInstanceName"].StringValue = categoryName;
                hashTableInfo["LocaleID"].IntegerValue = 1033;
                localizedInformation.Add(hashTableInfo);
                instance.SetArrayItems("LocalizedInformation", localizedInformation);

                instance.AutoCommit = true;
                // Put saves the new category. AutoRefresh plus Get then reload it, so the returned
                // object reflects the stored state, including values filled in by the provider.
                instance.Put();
                instance.AutoRefresh = true;
                instance.Get();
                return instance;
            }
            catch (SmsQueryException e)
            {
                LogLine(LogFile, "Exception occurred in CreateDriverCategory() : " + e.ExtendStatusErrorCode + "\n" + e.Details + "\n" + e.Data + "\n" + e.TargetSite + "\n" + e.InnerException + "\n" + e.Message + "\n" + e.StackTrace, DebugEnabled);
                LogException(LogFile, e);
                return null;
            }
            catch (Exception ex)
            {
                LogLine(LogFile, "Exception occured in CreateDriverCategory().\n" + ex.Message, DebugEnabled);
                LogException(LogFile, ex);
                return null;
            }
        }


        /// <summary>
        /// Delegates with force = false, so categories that still have members are kept.
        /// </summary>
        public static bool DeleteDriverCategory(WqlConnectionManager connection, string categoryName)
        {
            return DeleteDriverCategory(connection, categoryName, false);
        }

        /// <summary>
        /// Deletes the driver category if the name matches.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="categoryName">Name of the category.</param>
        /// <returns><c>true</c> if category was deleted. <c>false</c> otherwise. Also returns false if some drivers are currently using the driver category.</returns>
        public static bool DeleteDriverCategory(WqlConnectionManager connection, string categoryName, bool force)
        {
            // The ArgumentNullException checks are inside the try, so invalid arguments are logged
            // and reported as false instead of being thrown.
            try
            {
                if (string.IsNullOrEmpty(categoryName))
                {
                    throw new ArgumentNullException(
                        "categoryName", Properties.Resources.Error_InvalidParameter);
                }
                if (connection == null)
                {
                    throw new ArgumentNullException(
                        "connection", Properties.Resources.Error_InvalidParameter);
                }
                // Categories are matched by type DriverCategories and by localized name, with
                // apostrophes doubled. More than one category can have the same name, and each one
                // is handled in the loop.
                string searchText = "SELECT * From SMS_CategoryInstance WHERE CategoryTypeName = 'DriverCategories' AND LocalizedCategoryInstanceName = '" +
                                    categoryName.Replace("'", "''") + "'";

                IResultObject result = ExecuteNullableQuery(connection, searchText);
                if (result == null)
                {
                    LogLine(LogFile, "Category does not exist!", DebugEnabled);
                    return false;
                }
                foreach (IResultObject category in result)
                {
                    int? categoryID = GetROIntegerProperty(category, "CategoryInstanceID");
                    if (categoryID.HasValue)
                    {
                        // Membership is checked in SMS_CIAllCategories, with the category ID as a
                        // quoted literal. A null result means no configuration item uses the
                        // category.
                        searchText = "SELECT * From SMS_CIAllCategories " +
                                        " WHERE CIAllCategories " +
                                        " = '" + categoryID.Value + "'";

                        IResultObject categoryMembers = ExecuteNullableQuery(connection, searchText);
                        if (categoryMembers == null)
                        {
                            // A category with no members is deleted whether or not force is set. A
                            // category that is in use is deleted only when force is true.
                            category.Delete();
                        }
                        else
                        {
                            if (force)
                            {
                                LogLine(LogFile, "Category is in use by some drivers, but 'force' option is true. Deleting the category.", DebugEnabled);
                                category.Delete();
                            }
                            else
                            {
                                LogLine(LogFile, "Category is in use by some drivers. Not removing.", DebugEnabled);
                            }
                        }
                    }
                }
                // True is returned once the name lookup found at least one category, even if every
                // match was kept because it was in use. False comes only from no match or from an
                // exception.
                return true;
            }
            catch (Exception ex)
            {
                LogLine(LogFile, "Failed to delete the category" + ex.Message, DebugEnabled);
                LogException(LogFile, ex);
                return false;
            }
        }
    }
}
