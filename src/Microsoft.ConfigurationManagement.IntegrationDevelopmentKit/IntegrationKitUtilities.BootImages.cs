/*
 * Static helpers for Configuration Manager task sequences, boot images and drivers, working
 * through a WqlConnectionManager or the console's SmsTreeNode tree. The task sequence helpers
 * flatten the console tree, or the Steps array, depth-first, so that a step's position in the flat
 * list can be matched against the step elements of the stored Sequence XML. The boot image helpers
 * find SMS_BootImagePackage instances by package ID, image path or name, create or update them,
 * export the default boot WIM to a local path and refresh a package's source. The driver import
 * reuses a matching SMS_Driver or creates one from an INF file, then enables it and adds a display
 * name. Failures are logged to LogFile and turned into null, false, -1 or a nonzero code; the
 * explicit argument checks placed before the try blocks throw ArgumentException instead.
 */
namespace Microsoft.ConfigurationManagement.IntegrationDevelopmentKit
{
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.Xml;
    using Microsoft.ConfigurationManagement.IntegrationDevelopmentKit.Properties;
    using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
    using Microsoft.ConfigurationManagement.ManagementProvider;
    using Microsoft.ConfigurationManagement.AdminConsole.OsdCommon;
    using System.Windows.Forms;

    public partial class IntegrationKitUtilities
    {
        /// <summary>
        /// Decides whether the console tree holding node has the same steps as the package's stored
        /// Sequence XML. It compares the count of non-container tree nodes with the count of step
        /// elements, then compares names position by position. Any exception, including malformed
        /// XML, is logged and reported as false.
        /// </summary>
        public static bool TaskSequencesAreEqual(IResultObject taskSequencePackage, SmsTreeNode node)
        {
            ArgumentNotNull(taskSequencePackage, "taskSequence");
            ArgumentNotNull(node, "node");

            try
            {
                List<SmsTreeNode> flatExistingSequenceSteps = new List<SmsTreeNode>();
                List<SmsTreeNode> existingSequenceSteps = new List<SmsTreeNode>();
                SmsTreeNode currentNode;

                // Collects the top-level nodes by starting at the node GetSmsTreeNodeTop returns
                // and following NextNode until it is null.
                for (currentNode = IntegrationKitUtilities.GetSmsTreeNodeTop(node); currentNode != null; currentNode = currentNode.NextNode)
                {
                    existingSequenceSteps.Add(currentNode);
                }

                // Flattens the top-level nodes so that nested steps also take part in the count
                // and in the positional comparison below.
                flatExistingSequenceSteps = IntegrationKitUtilities.GetFlatSmsTreeNodeList(existingSequenceSteps);

                for (int index = 0; index < flatExistingSequenceSteps.Count; index++)
                {
                    // Containers are dropped because the XPath below counts only step elements,
                    // not groups, so both sides must hold leaf steps only.
                    if ( flatExistingSequenceSteps[index].IsContainer )
                    {
                        flatExistingSequenceSteps.Remove(flatExistingSequenceSteps[index]);
                        // Removing shifts the next element into the current slot; stepping the
                        // index back makes the loop examine that element instead of skipping it.
                        index--;
                    }
                }

                // The Sequence property holds the task sequence as XML text; with no text there is
                // nothing to compare against, so the result is false.
                string taskSequenceProperty = IntegrationKitUtilities.GetROStringProperty(taskSequencePackage, "Sequence");

                if (String.IsNullOrEmpty(taskSequenceProperty))
                {
                    return false;
                }

                XmlDocument sequence = new XmlDocument();
                sequence.LoadXml(taskSequenceProperty);

                // The descendant XPath returns step elements at any depth in document order, which
                // lines up with the depth-first order of the flattened tree.
                XmlNodeList steps = GetXmlNodeList(sequence, "//step");

                if (steps == null)
                {
                    // the selected task sequence is empty, so we just need a single 'add' task sequence step
                    if (flatExistingSequenceSteps.Count == 1)
                    {
                        // we found only one item, so yes this is indeed an empty task sequence
                        return true;
                    }

                    // no items selected, so something went wrong. cannot match an empty task sequence

                    return false;
                }

                //Make a simple the count comparison of the selected sequence against the 'all steps' sequence
                //If this package has been imported and there are steps that are extra, it will fail.

                if (flatExistingSequenceSteps.Count != steps.Count)
                {
                    // Exactly one extra tree node is tolerated by dropping the selected node
                    // itself. Example: the tree has 4 leaf steps and the XML has 3, so node is
                    // removed and 3 are compared. Any other difference in count is a mismatch.
                    if (flatExistingSequenceSteps.Count - 1 == steps.Count)
                    {
                        // this can actually fail if the task sequencing group is the root
                        // which forces the root node of the TS environment to be a task sequencing group
                        flatExistingSequenceSteps.Remove(node);
                    }
                    else
                    {
                        return false;
                    }
                }

                // Compares the i-th tree step with the i-th XML step; order matters, so the same
                // steps in a different order do not match.
                for (int index = 0; index < flatExistingSequenceSteps.Count; index++)
                {
                    SmsTreeNode existingSmsTreeNode = flatExistingSequenceSteps[index];
                    XmlNode newNode = steps[index];

                    string name = IntegrationKitUtilities.GetXmlAttribute(steps[index], "name");
                    // An XML step with no name attribute is not checked, so it counts as matching
                    // whatever the tree node's text is.
                    if (!String.IsNullOrEmpty(name))
                    {
                        // The comparison ignores case under the current culture, so "Apply
                        // Drivers" and "apply drivers" match.
                        if (String.Compare(name, existingSmsTreeNode.Text, StringComparison.CurrentCultureIgnoreCase) != 0)
                        {
                            return false;
                        }
                    }
                }
                // Reached only when every named step matched its tree node at the same position.
                return true;
            }
            catch (Exception e)
            {
                IntegrationKitUtilities.LogException(IntegrationKitUtilities.LogFile, e);
                return false;
            }
        }


        /// <summary>
        /// Flattens a task sequence's Steps array depth-first, putting each group just before its
        /// own children. Recursion walks groups at any depth. Returns null after logging when an
        /// SmsException occurs; other exceptions reach the caller.
        /// </summary>
        public static List<IResultObject> GetFlatTaskSequenceStepList(IResultObject taskSequence)
        {
            List<IResultObject> temp = new List<IResultObject>();
            try
            {
                List<IResultObject> allSequenceSteps = taskSequence.GetArrayItems("Steps");

                foreach (IResultObject item in allSequenceSteps)
                {
                    // add the group step
                    if (String.Compare("SMS_TaskSequence_Group", item["__CLASS"].StringValue, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // The group itself is kept in the list, so callers see groups as well as
                        // leaf steps.
                        temp.Add(item);
                        // there should not be a group in a group, but who knows what folks will do now...
                        temp.AddRange(GetFlatTaskSequenceStepList(item));
                    }
                    else
                    {
                        temp.Add(item);
                    }
                }

                return temp;
            }
            catch ( SmsException e )
            {
                IntegrationKitUtilities.LogLine(IntegrationKitUtilities.LogFile,"Failed To enumerate task sequence items: " + e.Message, IntegrationKitUtilities.DebugEnabled);
                IntegrationKitUtilities.LogException(IntegrationKitUtilities.LogFile, e);
                return null;
            }
        }

        // Get Step Number from SelectedNode
        public static int GetCurrentStepNumber(SmsTreeNode node)
        {
            try
            {
                SmsTreeNode topNode = null;
                List<SmsTreeNode> flatExistingSequenceSteps = new List<SmsTreeNode>();
                List<SmsTreeNode> existingSequenceSteps = new List<SmsTreeNode>();

                if (node != null)
                {
                    topNode = IntegrationKitUtilities.GetSmsTreeNodeTop(node);
                    for (; topNode != null; topNode = topNode.NextNode)
                    {
                        existingSequenceSteps.Add(topNode);
                    }
                    flatExistingSequenceSteps = IntegrationKitUtilities.GetFlatSmsTreeNodeList(existingSequenceSteps);
                }
                return ( flatExistingSequenceSteps.IndexOf( node ) );
            }
            catch (Exception e)
            {
                // Shows a message box before logging, so a failure here is visible to the console
                // user and not only in the log.
                MessageBox.Show("Exception occurred during GetCurrentStepNumber.\n" + e.Message);
                LogException(IntegrationKitUtilities.LogFile, e);
                return -1;
            }
        }

        /// <summary>
        /// Reads the OS version from a boot image package's ImageProperty XML. Returns an empty
        /// string when the package is not found or has no ImageProperty or no matching element, and
        /// null when an exception occurs, so callers must handle both.
        /// </summary>
        public static string GetBootImageOsVersion(WqlConnectionManager connection, string imagePackageId)
        {
            if (connection == null)
            {
                throw new ArgumentException(Resources.Error_InvalidParameter, "connection");
            }

            if (String.IsNullOrEmpty(imagePackageId))
            {
                throw new ArgumentException(Resources.Error_InvalidParameter, "imagePackageId");
            }

            try
            {
                string osVersion = String.Empty;
                string imageprop = String.Empty;

                XmlDocument imagePropXml = new XmlDocument();

                IResultObject bootImage = null;
                // The package ID is inserted between single quotes to build the WMI object path of
                // the instance.
                bootImage = connection.GetInstance("SMS_BootImagePackage.PackageID='" + imagePackageId + "'");

                if (bootImage != null)
                {
                    imageprop = GetROStringProperty(bootImage, "ImageProperty");

                    if (!String.IsNullOrEmpty(imageprop))
                    {
                        imagePropXml.LoadXml(imageprop);

                        // Selects the Property element whose name attribute equals "OS version",
                        // at any depth in the image property XML.
                        osVersion = GetXmlNodeValue(imagePropXml, "//Property[@name='OS version']");
                    }
                }

                return osVersion;
            }
            catch ( Exception e )
            {
                LogLine(IntegrationKitUtilities.LogFile, "Exception occurred in GetBootImagePackage(). Error: " + e.Message + "\n" + e.Data.ToString() + "\n" + e.InnerException, IntegrationKitUtilities.DebugEnabled);
                LogException(IntegrationKitUtilities.LogFile, e);
                return null;
            }
        }

        /// <summary>
        /// Finds the package ID of the boot image package whose ImagePath equals the given path.
        /// Returns an empty string when the file is not present on this machine or no package
        /// matches, and null when an exception occurs.
        /// </summary>
        public static string GetBootImagePackageIdFromImagePath(WqlConnectionManager connection, string imagePath)
        {
            if (connection == null)
            {
                throw new ArgumentException(Resources.Error_InvalidParameter, "connection");
            }

            if (String.IsNullOrEmpty(imagePath))
            {
                throw new ArgumentException(Resources.Error_InvalidParameter, "imagePath");
            }

            try
            {
                // 
                // check if image path exist
                // 
                if (!File.Exists(imagePath))
                {
                    LogLine(IntegrationKitUtilities.LogFile, "WIM File does not exist: " + imagePath, IntegrationKitUtilities.DebugEnabled);
                    return String.Empty;
                }

                string packageId = String.Empty;
                string querystring;
                IResultObject queryResults;

                // Escapes the value for a quoted WQL string literal: each backslash is doubled and
                // each quote gets a backslash, so C:\img\boot.wim becomes C:\\img\\boot.wim.
                imagePath = imagePath.Replace("\\", "\\\\").Replace("'", "\\'");
                querystring = "Select * from SMS_BootImagePackage Where ImagePath='" + imagePath + "'";

                LogLine(IntegrationKitUtilities.LogFile, "Query for boot image package: " + querystring, IntegrationKitUtilities.DebugEnabled);
                queryResults = ExecuteNullableQuery(connection, querystring);

                if (queryResults != null)
                {
                    LogLine(IntegrationKitUtilities.LogFile, "Found a boot image package matching the criteria", IntegrationKitUtilities.DebugEnabled);
                    // Only the first matching package is used; the loop breaks after reading it.
                    foreach (IResultObject resultObject in queryResults)
                    {
                        LogLine(IntegrationKitUtilities.LogFile, "Boot image name: " + GetROStringProperty(resultObject, "Name"), IntegrationKitUtilities.DebugEnabled);
                        packageId = GetROStringProperty(resultObject, "PackageID");
                        LogLine(IntegrationKitUtilities.LogFile, "PackageID = " + packageId, IntegrationKitUtilities.DebugEnabled);

                        break;
                    }
                }
                return packageId;
            }
            catch (Exception e)
            {
                LogLine(IntegrationKitUtilities.LogFile, "Exception occured in GetDriverByPathAndFile().\n" + e.Message, IntegrationKitUtilities.DebugEnabled);
                LogException(IntegrationKitUtilities.LogFile, e);
                return null;
            }
        }

        /// <summary>
        /// Returns the boot image package with the given name, or a new unsaved
        /// SMS_BootImagePackage instance when none exists. Nothing is written to the server here;
        /// the caller sets the properties and saves.
        /// </summary>
        public static IResultObject CreateNewBootImage(WqlConnectionManager connection, string bootImageName)
        {
            if (connection == null)
            {
                throw new ArgumentException(Resources.Error_InvalidParameter, "connection");
            }

            if (String.IsNullOrEmpty(bootImageName))
            {
                throw new ArgumentException(Resources.Error_InvalidParameter, "name");
            }

            try
            {
                IResultObject bootImage = null;

                // A name lookup may return several packages; only the first one enumerated is
                // taken.
                IResultObject existingBootImages = GetPackageByName(connection, bootImageName, PackageType.BootImagePackage, null);

                if (existingBootImages != null)
                {
                    foreach (IResultObject existingBootImage in existingBootImages)
                    {
                        bootImage = existingBootImage;
                        break;
                    }
                }

                if (bootImage != null)
                {
                    string bootImageId = GetROStringProperty(bootImage, "PackageID");
                    if (!String.IsNullOrEmpty(bootImageId))
                    {
                        LogLine(IntegrationKitUtilities.LogFile, "Existing package will be updated.", IntegrationKitUtilities.DebugEnabled);
                        // Re-reads the found package by its PackageID key, so the returned object
                        // is the one fetched through that object path.
                        bootImage = connection.GetInstance("SMS_BootImagePackage.PackageID='" + bootImageId + "'");
                    }
                }
                if (bootImage == null)
                {
                    // The new instance exists only in memory until Put is called on it.
                    bootImage = connection.CreateInstance("SMS_BootImagePackage");
                    if (bootImage == null)
                    {
                        LogLine(IntegrationKitUtilities.LogFile, "new package object was null after CreateInstance.", IntegrationKitUtilities.DebugEnabled);
                        return null;
                    }
                    LogLine(IntegrationKitUtilities.LogFile, "New package object instance created.", IntegrationKitUtilities.DebugEnabled);
                }

                return bootImage;
            }
            catch (Exception e)
            {
                LogLine(IntegrationKitUtilities.LogFile, "Failed to create package. Error: " + e.Message + "\n" + e.Data + "\n" + e.InnerException, IntegrationKitUtilities.DebugEnabled);
                LogException(IntegrationKitUtilities.LogFile, e);

                return null;
            }
        }

        // Hardcode the image type to boot image
        public static IResultObject ImportBootWim(WqlConnectionManager connection, string bootImageName, string description, string pathToWim)
        {
            if (connection == null)
            {
                throw new ArgumentException(Resources.Error_InvalidParameter, "connection");
            }

            if (String.IsNullOrEmpty(bootImageName))
            {
                throw new ArgumentException(Resources.Error_InvalidParameter, "name");
            }

            if (String.IsNullOrEmpty(pathToWim))
            {
                throw new ArgumentException(Resources.Error_InvalidParameter, "pathToWim");
            }

            try
            {
                IResultObject bootImage = null;

                IResultObject existingBootImages = GetPackageByName(connection, bootImageName, PackageType.BootImagePackage, null);

                if (existingBootImages != null)
                {
                    foreach (IResultObject existingBootImage in existingBootImages)
                    {
                        bootImage = existingBootImage;
                        break;
                    }
                }

                if (bootImage != null)
                {
                    string bootImageId = GetROStringProperty(bootImage, "PackageID");
                    if (!String.IsNullOrEmpty(bootImageId))
                    {
                        LogLine(IntegrationKitUtilities.LogFile, "Existing package will be updated.", IntegrationKitUtilities.DebugEnabled);
                        bootImage = connection.GetInstance("SMS_BootImagePackage.PackageID='" + bootImageId + "'");
                    }
                }
                if (bootImage == null)
                {
                    bootImage = connection.CreateInstance("SMS_BootImagePackage");
                    if (bootImage == null)
                    {
                        LogLine(IntegrationKitUtilities.LogFile, "new package object was null after CreateInstance.", IntegrationKitUtilities.DebugEnabled);
                        return null;
                    }
                    LogLine(IntegrationKitUtilities.LogFile, "New package object instance created.", IntegrationKitUtilities.DebugEnabled);
                }

                LogLine(IntegrationKitUtilities.LogFile, "Created an instance of SMS_BootImagePackage", IntegrationKitUtilities.DebugEnabled);
                bootImage["Name"].StringValue = bootImageName;
                bootImage["Description"].StringValue = description;
                bootImage["ImagePath"].StringValue = pathToWim;
                // Always uses the first image in the WIM; there is no parameter for another index.
                bootImage["ImageIndex"].IntegerValue = 1;

                // Src file location is local
                bootImage["PkgSourceFlag"].IntegerValue = 2;

                //hard code to boot image package type
                bootImage["PackageType"].IntegerValue = 258;

                // AutoCommit is set before Put so the save is committed; AutoRefresh is turned on
                // only after the save, for later use of the returned object.
                bootImage.AutoCommit = true;

                bootImage.Put();

                bootImage.AutoRefresh = true;

                return bootImage;
            }
            catch (Exception e)
            {
                LogLine(IntegrationKitUtilities.LogFile, "Failed to create package. Error: " + e.Message + "\n" + e.Data + "\n" + e.InnerException, IntegrationKitUtilities.DebugEnabled);
                LogException(IntegrationKitUtilities.LogFile, e);

                return null;
            }
        }

        /// <summary>
        /// Asks the provider to export the default boot image for an architecture to
        /// exportImagePath and returns a FileInfo for the new file, or null when the export fails
        /// or the file is missing afterwards.
        /// </summary>
        public static FileInfo ExportBootWimFromWaik(WqlConnectionManager connection, string exportImagePath, int imageIndex, string architecture)
        {
            if (connection == null)
            {
                throw new ArgumentException(Resources.Error_InvalidParameter, "connection");
            }

            if (String.IsNullOrEmpty(exportImagePath))
            {
                throw new ArgumentException(Resources.Error_InvalidParameter, "exportImagePath");
            }

            try
            {
                // An index below 1 is raised to 1, so 0 or negative values export the first image.
                if (imageIndex < 1)
                {
                    imageIndex = 1;
                }

                // An empty architecture defaults to x86; any value other than x86, x64 or ia64
                // (case ignored) is rejected.
                if (String.IsNullOrEmpty(architecture))
                {
                    architecture = "x86";
                }
                else if (String.Compare(architecture, "x86", StringComparison.OrdinalIgnoreCase) != 0 && String.Compare(architecture, "x64", StringComparison.OrdinalIgnoreCase) != 0 && String.Compare(architecture, "ia64", StringComparison.OrdinalIgnoreCase) != 0)
                {
                    // Only SmsQueryException and SmsException are caught below, so this
                    // ArgumentException reaches the caller even though it is thrown inside the
                    // try.
                    throw new ArgumentException(Resources.Error_InvalidParameter, "architecture");
                }

                // The path must contain a backslash: the directory is everything before the last
                // one, so C:\export\boot.wim gives C:\export. With none, Substring throws and the
                // exception reaches the caller.
                string directoryName = exportImagePath.Substring(0, exportImagePath.LastIndexOf("\\"));

                DirectoryInfo dirInfo = new DirectoryInfo(directoryName);
                if ( !dirInfo.Exists )
                {
                    // The target directory is created before the export so the provider has a
                    // folder to write into.
                    dirInfo = Directory.CreateDirectory(directoryName);
                    if ( dirInfo == null )
                    {
                        return null;
                    }
                }
                LogLine(IntegrationKitUtilities.LogFile, "Directory for WIM file: " + dirInfo.FullName, IntegrationKitUtilities.DebugEnabled);

                Dictionary<string, object> parameters = new Dictionary<string, object>();

                parameters.Add("Architecture", architecture);
                parameters.Add("ImageIndex", imageIndex);
                parameters.Add("ExportImagePath", exportImagePath);

                LogLine(IntegrationKitUtilities.LogFile, "Architecture:    " + architecture, IntegrationKitUtilities.DebugEnabled);
                LogLine(IntegrationKitUtilities.LogFile, "ImageIndex:      " + imageIndex, IntegrationKitUtilities.DebugEnabled);
                LogLine(IntegrationKitUtilities.LogFile, "ExportImagePath: " + dirInfo.FullName, IntegrationKitUtilities.DebugEnabled);

                // Calls the static ExportDefaultBootImage method on the SMS_BootImage class with
                // the architecture, index and target path as parameters.
                IResultObject result = connection.ExecuteMethod("SMS_BootImage", "ExportDefaultBootImage", parameters);

                if (result == null)
                {
                    LogLine(IntegrationKitUtilities.LogFile, "Error occurred when exporting boot image", IntegrationKitUtilities.DebugEnabled);
                    return null;
                }

                // verify file exists
                if (!File.Exists(exportImagePath))
                {
                    LogLine(IntegrationKitUtilities.LogFile, "Error occurred when exporting boot image. File not found: " + exportImagePath, IntegrationKitUtilities.DebugEnabled);
                    return null;
                }

                // get file handle
                FileInfo fileInfo = new FileInfo(exportImagePath);
                if (fileInfo == null)
                {
                    LogLine(IntegrationKitUtilities.LogFile, "Error getting FileInfo data on WIM file: " + exportImagePath, IntegrationKitUtilities.DebugEnabled);
                    return null;
                }
                return fileInfo;
            }
            catch (SmsQueryException e)
            {
                LogLine(IntegrationKitUtilities.LogFile, "Failed to export the boot image. Error: " + e.Message + "\n" + e.Details + "\n" + e.Data + "\n" + e.InnerException, IntegrationKitUtilities.DebugEnabled);
                LogException(IntegrationKitUtilities.LogFile, e);
                return null;
            }
            catch (SmsException e)
            {
                LogLine(IntegrationKitUtilities.LogFile, "Failed to export the boot image. Error: " + e.Message, IntegrationKitUtilities.DebugEnabled);
                LogException(IntegrationKitUtilities.LogFile, e);
                return null;
            }
        }

        /// <summary>
        /// Saves the package instance and then asks the server to refresh its source files. Returns
        /// 0 on success and 1 when an SmsException occurs; other exceptions reach the caller.
        /// </summary>
        public static int RefreshImagePackage(WqlConnectionManager connection, string imagePackageId)
        {
            if (connection == null)
            {
                throw new ArgumentException(Resources.Error_InvalidParameter, "connection");
            }

            if (String.IsNullOrEmpty(imagePackageId))
            {
                throw new ArgumentException(Resources.Error_InvalidParameter, "imagePackageId");
            }

            try
            {
                IResultObject imagePackage = connection.GetInstance("SMS_BootImagePackage.PackageID='" + imagePackageId + "'");

                imagePackage.AutoCommit = true;
                // The instance is committed with Put before RefreshPkgSource runs.
                imagePackage.Put();

                imagePackage.ExecuteMethod("RefreshPkgSource", null);
            }
            catch (SmsException e)
            {
                LogLine(IntegrationKitUtilities.LogFile, "Exception during RefreshImagePackage(): " + e.Message, IntegrationKitUtilities.DebugEnabled);
                LogException(IntegrationKitUtilities.LogFile, e);
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Imports a driver from the INF file named name inside the folder path, or reuses a driver
        /// that GetMatchingDriver finds for that file, then enables it, adds a display name and
        /// saves it. The argument checks sit inside the try, so invalid arguments are logged and
        /// give null rather than an exception.
        /// </summary>
        public static IResultObject ImportInfDriver(WqlConnectionManager connection, string path, string name, string driverName)
        {
            try
            {
                if (String.IsNullOrEmpty(path))
                {
                    throw new ArgumentException(Resources.Error_InvalidParameter, "path");
                }

                if (String.IsNullOrEmpty(name))
                {
                    throw new ArgumentException(Resources.Error_InvalidParameter, "name");
                }

                if (connection == null)
                {
                    throw new ArgumentException(Resources.Error_InvalidParameter, "connection");
                }

                // The INF file is located by joining path and name with a single backslash, so
                // path should not end with one.
                if (!File.Exists(path + "\\" + name))
                {
                    throw new ArgumentException(Resources.Error_InvalidParameter + " " + path + "\\" + name, "path\\name");
                }

                LogLine(IntegrationKitUtilities.LogFile, "Now in ImportInfDriver():", IntegrationKitUtilities.DebugEnabled);

                Dictionary<string, object> parameters = new Dictionary<string, object>();

                parameters.Add("DriverPath", path);
                parameters.Add("INFFile", name);

                IResultObject result = null;
                IResultObject newDriver = null;

                FileInfo driverInf = new FileInfo(path + "\\" + name);

                if (driverInf == null)
                {
                    LogLine(IntegrationKitUtilities.LogFile, "Could not get INF file info. Cannot continue", IntegrationKitUtilities.DebugEnabled);
                    return null;
                }

                // A driver already known for this INF is reused; it is still enabled, given
                // another localized entry and saved below.
                newDriver = GetMatchingDriver(connection, driverInf);

                if (newDriver == null)
                {
                    try
                    {
                        // CreateFromINF returns an object whose Driver property holds the new
                        // driver; CreateInstance wraps that embedded object so it can be edited
                        // and saved.
                        result = connection.ExecuteMethod("SMS_Driver", "CreateFromINF", parameters);

                        if (result == null)
                        {
                            LogLine(IntegrationKitUtilities.LogFile, "Error occurred during CreateFromINF", IntegrationKitUtilities.DebugEnabled);
                            return null;
                        }

                        newDriver = connection.CreateInstance(result["Driver"].ObjectValue);

                        if (newDriver == null)
                        {
                            LogLine(IntegrationKitUtilities.LogFile, "Error occurred during CreateInstance(result[\"Driver\".ObjectValue", IntegrationKitUtilities.DebugEnabled);
                            return null;
                        }
                    }
                    catch (SmsQueryException e1)
                    {
                        // Each extended status code is only turned into a log message; in every
                        // case the method returns null from this block.
                        result = null;

                        long result1 = e1.ExtendStatusErrorCode;

                        if (result1 == 13)
                        {
                            LogLine(IntegrationKitUtilities.LogFile, "The driver specified was invalid", IntegrationKitUtilities.DebugEnabled);
                        }

                        if (result1 == 1633)
                        {
                            LogLine(IntegrationKitUtilities.LogFile, "The driver does not support any platforms supported by Configuration Manager", IntegrationKitUtilities.DebugEnabled);
                        }

                        if (result1 == 2)
                        {
                            LogLine(IntegrationKitUtilities.LogFile, "The SMS Provider cannot access the network share", IntegrationKitUtilities.DebugEnabled);
                        }

                        // For this code the drivers with the same INF file name are listed in the
                        // log as candidates, but none of them is returned.
                        if (result1 == 183)
                        {
                            LogLine(IntegrationKitUtilities.LogFile, "Driver already exists...but could not retrieve the existing driver. Trying again to get a driver to return.", IntegrationKitUtilities.DebugEnabled);

                            // The INF name is escaped for a WQL string literal the same way as
                            // image paths: backslashes doubled and quotes preceded by a backslash.
                            string queryString = "Select * From SMS_Driver Where DriverINFFile='" + name.Replace("\\", "\\\\").Replace("'", "\\'") + "'";
                            LogLine(IntegrationKitUtilities.LogFile, "Running query: " + queryString, IntegrationKitUtilities.DebugEnabled);


                            IResultObject matchingDrivers = ExecuteNullableQuery(connection, queryString);

                            if (matchingDrivers != null)
                            {
                                LogLine(IntegrationKitUtilities.LogFile, "Query returned an object: " + matchingDrivers.GetType().FullName, IntegrationKitUtilities.DebugEnabled);
                                foreach (IResultObject matchingDriver in matchingDrivers)
                                {
                                    LogLine(IntegrationKitUtilities.LogFile, "Potential matching driver: " + GetROStringProperty(matchingDriver, "LocalizedDisplayName"), IntegrationKitUtilities.DebugEnabled);
                                }

                            }
                        }
                        return null;
                    }
                }

                newDriver["IsEnabled"].BooleanValue = true;

                // The new localized entry is appended to the existing list, so repeated imports of
                // the same driver add further entries rather than replacing one.
                List<IResultObject> localizedInfo = newDriver.GetArrayItems("LocalizedInformation");
                IResultObject localizedProperty = connection.CreateEmbeddedObjectInstance("SMS_CI_LocalizedProperties");

                LogLine(IntegrationKitUtilities.LogFile, "Calling GetDriverName()", IntegrationKitUtilities.DebugEnabled);

                // A caller-supplied name wins; otherwise the name is derived from the driver
                // object by GetDriverName.
                if (!String.IsNullOrEmpty(driverName))
                {
                    localizedProperty["DisplayName"].StringValue = driverName;
                }
                else
                {
                    localizedProperty["DisplayName"].StringValue = GetDriverName(newDriver);
                }

                // The entry uses a fixed locale ID and an empty description.
                localizedProperty["LocaleID"].IntegerValue = 0x0409;
                localizedProperty["Description"].StringValue = "";

                LogLine(IntegrationKitUtilities.LogFile, "DisplayName" + localizedProperty["DisplayName"].StringValue, IntegrationKitUtilities.DebugEnabled);

                localizedInfo.Add(localizedProperty);
                newDriver.SetArrayItems("LocalizedInformation", localizedInfo);
                LogLine(IntegrationKitUtilities.LogFile, "Saving changes to driver", IntegrationKitUtilities.DebugEnabled);

                newDriver.AutoCommit = true;

                // Put saves the driver and Get reloads it from the server, so the returned object
                // reflects what was stored.
                newDriver.Put();

                newDriver.Get();

                return newDriver;
            }
            catch (SmsQueryException e2)
            {
                // Query failures outside the creation step land here, and the extended status code
                // is logged along with the details and stack trace.
                LogLine(IntegrationKitUtilities.LogFile, "Exception occurred in ImportInfDriver() : " + e2.ExtendStatusErrorCode + "\n" + e2.Details + "\n" + e2.Data + "\n" + e2.TargetSite + "\n" + e2.InnerException + "\n" + e2.Message + "\n" + e2.StackTrace, IntegrationKitUtilities.DebugEnabled);
                LogException(IntegrationKitUtilities.LogFile, e2);
                return null;
            }
            catch (Exception e)
            {
                LogLine(IntegrationKitUtilities.LogFile, "Exception occured in ImportInfDriver().\n" + e.Message, IntegrationKitUtilities.DebugEnabled);
                LogException(IntegrationKitUtilities.LogFile, e);
                return null;
            }
        }
    }
}
