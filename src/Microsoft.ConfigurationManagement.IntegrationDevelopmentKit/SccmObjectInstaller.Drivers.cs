/*
 * Reads XML nodes that describe driver packages, driver categories, a driver's links to
 * categories, driver packages and boot images, and boot image packages, and carries out their
 * actions through IntegrationKitUtilities against the Configuration Manager connection. Action
 * names are compared case-insensitively, and a missing Action on a task under a driver defaults to
 * Create. Results go to WriteLog and to an XML installation log (WriteXmlLog,
 * InstalledComponentsXml). The driver task methods later read that log through
 * LookupObjectFromXmlLog to turn an ID used in the input XML into a display name. So a package or
 * category has to be processed before the drivers that refer to it if the lookup is to find it.
 * Each method reports its outcome as an InstallerReturnValue rather than throwing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace Microsoft.ConfigurationManagement.IntegrationDevelopmentKit
{
    public partial class SccmObjectInstaller
    {
        #region Drivers and Driver Packages

        /// <summary>
        /// Handles one driver package node. It validates the node and the connection, reads the
        /// package fields, resolves the source path, and then dispatches on the action. Create
        /// builds the source folder and the server package, logs it and files it into a folder.
        /// Delete finds the package by name and version and removes it. Any exception thrown inside
        /// the try block becomes Error.
        /// </summary>
        private InstallerReturnValue ProcessDriverPackage(XmlNode packageNode, String action)
        {

            // A non-element node is not always an error: an XML comment returns Success, so a
            // caller walking child nodes can keep going. Any other non-element node is reported as
            // InvalidParameter.
            if (!IntegrationKitUtilities.IsValidXmlElement(packageNode))
            {
                if (packageNode.NodeType == XmlNodeType.Comment)
                {
                    WriteLog("Node was a comment - skipping.\n");
                    return InstallerReturnValue.Success;
                }
                else
                {
                    WriteLog("node parameter passed in to ProcessDriverPackage was not a valid XML element. Cannot continue.");
                    return InstallerReturnValue.InvalidParameter;
                }
            }

            // The connection is checked before any XML is read, so neither Create nor Delete
            // starts without a server connection.
            if (this.Connection == null)
            {
                WriteLog("Connection to SCCM server is not valid. Cannot continue.");
                return InstallerReturnValue.ConnectionInvalid;
            }

            try
            {

                // first extract Node ID attribute (if any)
                string ID = IntegrationKitUtilities.GetXmlAttribute(packageNode, "ID");

                // Stays null unless the Create branch produces a package. It is the object written
                // to the XML log.
                IResultObject packageObject = null;

                // extract the package properties
                string packageName = IntegrationKitUtilities.GetXmlNodeValue(packageNode, ".//Name");
                // The XPath ".//" prefix matches a descendant at any depth, not only a direct
                // child. If several descendants match, the helper decides which one is used.
                string manufacturerName = IntegrationKitUtilities.GetXmlNodeValue(packageNode, ".//Manufacturer");
                string packageDescription = IntegrationKitUtilities.GetXmlNodeValue(packageNode, ".//Description");
                string packageVersion = IntegrationKitUtilities.GetXmlNodeValue(packageNode, ".//Version");
                WriteLog("Package Name    : " + packageName);
                WriteLog("Package Version : " + packageVersion);

                #region PkgSourcePath

                //the source path as read in from the XML file
                string packageSourcePath = IntegrationKitUtilities.GetXmlNodeValue(packageNode, ".//PkgSourcePath");

                //get package path (and check for relative pathing syntax)
                XmlNode pkgSourcePathNode = IntegrationKitUtilities.GetXmlNode(packageNode, "./PkgSourcePath");

                //if value read in included special relative pathing syntax, resolve that now
                packageSourcePath = ParseRelativePath(packageSourcePath, pkgSourcePathNode);

                // ParseRelativePath is given both the raw text and the PkgSourcePath node (found
                // as a direct child). The node is passed so the special relative-path syntax can
                // be resolved, and the result replaces the raw value.
                WriteLog("Package Path    : " + packageSourcePath);
                // An empty or missing resolved path stops processing here, before any directory or
                // server work, whatever the action.
                if (String.IsNullOrEmpty(packageSourcePath))
                {
                    WriteLog("Error! packageSourcePath was null after parsing relative path!\n");
                    
                    return InstallerReturnValue.Error;
                }

                #endregion

                // StringComparison.OrdinalIgnoreCase means "create" and "CREATE" both match. A
                // null action compares as less than every string, never equals 0, and so falls
                // through to the invalid-action branch.
                if (String.Compare(action, "Create", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    WriteLog("Creating driver package: " + packageName);
                    // The source directory is created, with any missing parent directories, before
                    // the package is created against it. Directory.CreateDirectory reports an I/O
                    // or permission failure by throwing, and the outer catch turns that into
                    // Error.
                    if (!Directory.Exists(packageSourcePath))
                    {
                        if (Directory.CreateDirectory(packageSourcePath) == null)
                        {
                            WriteLog("Error! CreateDriverPackage() could not create the packageSourcepath directory: " + packageSourcePath);
                            return InstallerReturnValue.Error;
                        }
                    }
                    //Create the Driver Package with the name from the XML file. (Can rename afterwards)
                    try
                    {
                        // Exceptions from CreateDriverPackage are logged in full through
                        // WriteError and turned into a null result. A thrown error and a null
                        // return therefore end in the same Error path just below.
                        packageObject = IntegrationKitUtilities.CreateDriverPackage(Connection, packageName, packageDescription, packageSourcePath, manufacturerName, packageVersion);
                    }
                    catch (Exception err)
                    {
                        packageObject = null;
                        String exceptionContents = err.Message + "\n" + err.StackTrace + "\n" + err.Data + "\n" + err.InnerException;
                        WriteError(exceptionContents);
                    }

                    if (packageObject == null)
                    {
                        WriteLog("Error! CreateDriverPackage() did not return a valid object.");
                        return InstallerReturnValue.Error;
                    }

                    WriteLog("Package created successfully.");

                    #region support class for adding to XML log

                    // Records the new package in the XML log under the node's ID attribute. Driver
                    // nodes later look up their DriverPackage tasks by that ID to get the package
                    // Name.
                    WriteXmlLog(NodeType.DriverPackage, packageObject, ID);

                    #endregion XML Log
                    
                    //Move Objects to defined folder
                    if (ProcessFolderTaskForObject(packageNode, packageObject, IntegrationKitUtilities.ContainerItemType.DriverPackage) != InstallerReturnValue.Success)
                        return InstallerReturnValue.Error;
                }
                else if (String.Compare(action, "Update", StringComparison.OrdinalIgnoreCase) == 0)
                {
                }
                else if (String.Compare(action, "Delete", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // Delete is lenient. If the package is not found, has no PackageID, or the
                    // delete fails, the method logs it and still returns Success. Deleting a
                    // package that is already gone therefore does not fail the run.
                    WriteLog("Deleting driver package. Name= " + packageName + " - Version: " + packageVersion);
                    // Matches on both name and version, so a package with the same name but a
                    // different version is not selected.
                    IResultObject packageToDelete = IntegrationKitUtilities.GetPackageByName(connection, packageName, IntegrationKitUtilities.PackageType.DriverPackage, packageVersion);

                    if (packageToDelete == null)
                    {
                        WriteLog("Could not locate the driver package to delete. Skipping.");
                        return InstallerReturnValue.Success;
                    }
                    else
                    {
                        WriteLog("GetPackageByName returned a package object.");
                    }

                    // DeleteDriverPackage takes the string PackageID, not the result object, so
                    // the ID is pulled out first.
                    string packageID = IntegrationKitUtilities.GetROStringProperty(packageToDelete, "PackageID");
                    if (String.IsNullOrEmpty(packageID))
                    {
                        WriteLog("Error! Could not get package ID from the driver package. Skipping");
                        return InstallerReturnValue.Success;
                    }

                    WriteLog("Package ID to delete: " + packageID);

                    bool deleted = IntegrationKitUtilities.DeleteDriverPackage(connection, packageID);
                    if (deleted == false)
                    {
                        WriteLog("Error! DeleteDriverPackage() returned an error. Skipping");
                        return InstallerReturnValue.Success;
                    }

                    WriteLog("Package deleted successfully.");
                    return InstallerReturnValue.Success;
                }
                else
                {
                    WriteLog("ERROR: Invalid action type used in DriverPackage: " + action);
                    return InstallerReturnValue.Error;
                }

                // Only the Create and Update branches reach this point. Delete and unknown actions
                // return earlier.
                WriteXmlLog(NodeType.DriverPackage, packageObject, ID);
                return InstallerReturnValue.Success;
            }
            catch (Exception err)
            {
                // Only the exception message is logged here, unlike the detailed dump in the inner
                // catch around CreateDriverPackage.
                WriteLog("ERROR: Exception occurred while processing the driver package.\n" + err.Message);
                return InstallerReturnValue.Error;
            }
        }


        /// <summary>
        /// Processes a driver category XML node.
        /// </summary>
        /// <param name="driverCategoryNode">XmlNode of the driver category element</param>
        /// <param name="action">Action to perform (Create or Delete)</param>
        /// <returns>InstallerReturnValue indicating status</returns>
        private InstallerReturnValue ProcessDriverCategory(XmlNode driverCategoryNode, String action)
        {
            // Only null is rejected. There is no element-type check, so the comment-skipping done
            // for packages does not apply here.
            if (driverCategoryNode == null)
            {
                WriteLog("driverCategoriesNode parameter passed in to ProcessDriverCategories was null. Cannot continue.");
                return InstallerReturnValue.InvalidParameter;
            }
            try
            {
                // Unlike package nodes, a category carries its ID and CategoryName as attributes
                // rather than as child elements.
                string ID = IntegrationKitUtilities.GetXmlAttribute(driverCategoryNode, "ID");
                string categoryName = IntegrationKitUtilities.GetXmlAttribute(driverCategoryNode, "CategoryName");

                WriteLog("Processing Category Name: " + categoryName);

                // Create makes no server call in this method. It only appends a record of the
                // category to the installation log, so later lookups of NodeType.DriverCategory
                // can find it.
                if (String.Compare(action, "Create", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    #region counter code

                    // The log must already contain an InstallationLog element. If it doesn't, the
                    // method returns NoDataFound, not Error, and nothing is appended.
                    XmlNode installedComponentsNode = IntegrationKitUtilities.GetXmlNode(InstalledComponentsXml, "//InstallationLog");

                    if (installedComponentsNode == null)
                    {
                        WriteLog("InstalledComponentsXml not found");
                        return InstallerReturnValue.NoDataFound;
                    }
                    // Enum.GetName gives the member name, so the record appended below has the
                    // form <DriverCategory
                    // ID="..."><CategoryName>name</CategoryName></DriverCategory>. The
                    // CategoryName child is what ProcessCategoryTaskForDriver reads back with
                    // "./CategoryName".
                    string name = Enum.GetName(typeof(NodeType), NodeType.DriverCategory);

                    XmlElement addedElement = InstalledComponentsXml.CreateElement(name);
                    addedElement.SetAttribute("ID", ID);

                    XmlElement name1Element = InstalledComponentsXml.CreateElement("CategoryName");
                    name1Element.InnerText = categoryName;
                    addedElement.AppendChild(name1Element);

                    installedComponentsNode.AppendChild(addedElement);

                    #endregion

                }
                else if (String.Compare(action, "Delete", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // A failed delete is only logged, and the method still returns Success. Any
                    // action other than Create or Delete, including null, does nothing and also
                    // returns Success.
                    bool deleted = IntegrationKitUtilities.DeleteDriverCategory(connection, categoryName);
                    if (deleted == false)
                    {
                        WriteLog("Did not successfully delete the category: " + categoryName);
                    }
                    else
                    {
                        WriteLog("Successfully deleted the category: " + categoryName);
                    }

                }

                return InstallerReturnValue.Success;
            }
            catch
            {
                // The bare catch discards the exception, so only this generic message reaches the
                // log.
                WriteLog("ERROR: Exception occurred while processing the driver category");
                return InstallerReturnValue.Error;
            }
        }

        /// <summary>
        /// Adds a category tag to a driver.
        /// </summary>
        /// <param name="driverNode">XmlNode of driver element</param>
        /// <param name="driver">IResultObject of driver object</param>
        /// <returns>InstallerReturnValue indicating status</returns>
        private InstallerReturnValue ProcessCategoryTaskForDriver(XmlNode driverNode, IResultObject driver)
        {
            // "./Category" selects direct children only. A driver with no Category children
            // returns Success without doing any work.
            XmlNodeList categoryTaskList = IntegrationKitUtilities.GetXmlNodeList(driverNode, "./Category");

            if (categoryTaskList == null || categoryTaskList .Count == 0 )
                return InstallerReturnValue.Success;

            WriteLog("A total of " + categoryTaskList.Count + " categories were listed for this driver.");

            //Go through the list of driver categories in this node
            for (int i = 0; i < categoryTaskList.Count; i++)
            {
                // The loop stops at the first hard failure: an empty category name, a failed add,
                // or an unknown action. Categories handled in earlier iterations stay applied.
                XmlNode categoryNode = categoryTaskList[i];

                //check the action specified (if any)
                string action = IntegrationKitUtilities.GetXmlAttribute(categoryNode, "Action");
                // A Category task with no Action attribute is treated as Create. The same default
                // applies to the driver-package and boot-image tasks below.
                if (String.IsNullOrEmpty(action))
                    action = "Create";

                //get the category this driver is being added to
                string driverCategoryDisplayName = IntegrationKitUtilities.GetXmlAttribute(categoryNode, "CategoryName");
                // An empty CategoryName is fatal for the whole method. By contrast, a logged
                // record without a name, a few lines below, only skips that one category.
                if (String.IsNullOrEmpty(driverCategoryDisplayName))
                {
                    WriteLog("ERROR: Category ID listed for the driver was null.");
                    return InstallerReturnValue.InvalidParameter;
                }
                // The CategoryName attribute is used as the lookup key into the XML log. If a
                // record is found, the display name is refreshed from its CategoryName child. If
                // not, the attribute value itself is kept and used to address a category that
                // already exists on the server.
                XmlNode categoryInXml = LookupObjectFromXmlLog(NodeType.DriverCategory, driverCategoryDisplayName);
                if (categoryInXml == null)
                {
                    WriteLog("Category ID listed for the driver was not a named category in this XML.");
                    WriteLog("Will try to look up an existing category in Configuration Manager");
                }
                else
                {
                    // we found the category in the XML log, so refresh the displayname from the XML file
                    driverCategoryDisplayName = IntegrationKitUtilities.GetXmlNodeValue(categoryInXml, "./CategoryName");
                    if (String.IsNullOrEmpty(driverCategoryDisplayName))
                    {
                        WriteLog("Category ID listed for the driver was found but could not extract the name. Skipping.");
                        continue;
                    }

                }

                //Adding a driver to a category
                if (String.Compare(action, "Create", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    WriteLog("Attempting to add driver to category (display name) : " + driverCategoryDisplayName);
                    // The returned object replaces the local driver reference, so each later
                    // category in this loop is added to the updated driver object. Because the
                    // parameter is passed by value, the caller's reference is not changed.
                    driver = IntegrationKitUtilities.AddDriverToCategory(Connection, driver, driverCategoryDisplayName);
                    if (driver == null)
                    {
                        WriteLog("Error occurred trying to add the driver to the category.");
                        return InstallerReturnValue.Error;
                    }

                    WriteLog("Successfully added driver to category.");
                    
                }
                else if (String.Compare(action, "Delete", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // Delete here calls DeleteDriverCategory with the category display name only;
                    // the driver object is not passed. A failed delete is logged and the loop
                    // moves on.
                    WriteLog("Attempting to delete category: " + driverCategoryDisplayName);
                    
                    bool deleted = IntegrationKitUtilities.DeleteDriverCategory(connection, driverCategoryDisplayName);
                    if (deleted == false)
                    {
                        WriteLog("Could not delete the category (maybe already deleted?)");
                    }
                    else
                    {
                        WriteLog("Successfully deleted the category.");
                    }
                    
                    continue;
                }
                else if (String.Compare(action, "Update", StringComparison.OrdinalIgnoreCase) == 0)
                {
                }
                else
                {
                    // An unknown action ends the method with InvalidParameter. Categories already
                    // handled in this loop keep their changes.
                    WriteLog("Error! Invalid action type specified for Category node under Driver");
                    return InstallerReturnValue.InvalidParameter;
                }
            }

            return InstallerReturnValue.Success;
        }

        /// <summary>
        /// For each DriverPackage child of a driver node, the method maps its PackageID to a
        /// package Name through the XML log, finds that package on the server, and adds the driver
        /// to it or removes it. Unlike categories, a PackageID with no record in the log is
        /// skipped, with no fallback to looking up existing server packages. Lookup failures skip
        /// just that task, while a failed add or an unknown action ends the method.
        /// </summary>
        private InstallerReturnValue ProcessDriverPackageTasksForDriver(XmlNode driverNode, IResultObject driver)
        {
            XmlNodeList packageTaskList = IntegrationKitUtilities.GetXmlNodeList(driverNode, "./DriverPackage");

            if (packageTaskList == null || packageTaskList .Count == 0 )
                return InstallerReturnValue.Success;

            //Go through the list of driver packages listed in this node, and for each one, get any possible existing instance 
            //of a driver package and link it via the XML log
            for (int i = 0; i < packageTaskList.Count; i++)
            {
                //check the action specified (if any)
                string action = IntegrationKitUtilities.GetXmlAttribute(packageTaskList[i], "Action");
                if (String.IsNullOrEmpty(action))
                    action = "Create";

                //get the Driver Package this driver is being added to
                string packageID = IntegrationKitUtilities.GetXmlAttribute(packageTaskList[i], "PackageID");
                // The PackageID attribute must match the ID under which ProcessDriverPackage
                // logged the package; otherwise this task is skipped.
                XmlNode packageInXML = LookupObjectFromXmlLog(NodeType.DriverPackage, packageID);
                if (packageInXML == null)
                {
                    WriteLog("Driver Package Xml Name (ID) listed for the driver was not a named package in this XML. Skipping.");
                    continue;
                }
                // The logged record's Name child is the display name that GetPackageByName
                // searches by.
                string packageDisplayName = IntegrationKitUtilities.GetXmlNodeValue(packageInXML, "./Name");
                if (String.IsNullOrEmpty(packageDisplayName))
                {
                    WriteLog("Unabl;e to determine display name of the driver package. Skipping.");
                    continue;
                }

                // No version is passed here, unlike the Delete path in ProcessDriverPackage, so
                // the match is by name and package type alone.
                IResultObject packageObject = IntegrationKitUtilities.GetPackageByName(Connection, packageDisplayName, IntegrationKitUtilities.PackageType.DriverPackage, null);
                if (packageObject == null)
                {
                    WriteLog("GetPackageByName returned null. Driver Package could not be found (not fatal). Skipping this package.");
                    continue;
                }

                WriteLog("Driver Package was found.");

                // Only the first item of the returned result's enumeration is used, and any
                // further matches are ignored.
                IResultObject targetPackage = null;
                //Just get the next one in the collection... there should only be one.
                foreach (IResultObject package in packageObject)
                {
                    targetPackage = package;
                    break;
                }
                //Adding a driver to a driver package
                if (String.Compare(action, "Create", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    WriteLog("Attempting to add driver to driver package : " + packageID);
                    // The package object returned by the add replaces targetPackage and is logged
                    // again under the same packageID, so the log's record reflects the package
                    // after the driver was added.
                    targetPackage = IntegrationKitUtilities.AddDriverToDriverPackage(Connection, driver, targetPackage );
                    if (targetPackage == null)
                    {
                        WriteLog("Error occurred trying to add the driver to the driver package.");
                        return InstallerReturnValue.Error;
                    }
                    WriteLog("Added driver to package. ");
                    WriteXmlLog(NodeType.DriverPackage, targetPackage, packageID);
                }
                else if (String.Compare(action, "Delete", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    WriteLog("Attempting to delete driver from driver package : " + packageID);

                    // A failed removal is not fatal; it is logged and the loop moves to the next
                    // task.
                    bool deleted = IntegrationKitUtilities.DeleteDriverFromDriverPackage(connection, driver, targetPackage);
                    if (deleted == false)
                    {
                        WriteLog("Could not successfully remove driver from package. Skipping.");
                    }
                    else
                    {
                        WriteLog("Removed driver from package. ");
                    }

                    continue;
                }
                else if (String.Compare(action, "Update", StringComparison.OrdinalIgnoreCase) == 0)
                {
                }
                else
                {
                    // An unknown action stops processing of the remaining DriverPackage tasks and
                    // returns InvalidParameter.
                    WriteLog("Error! Invalid action type specified for DriverPackage node under Driver");
                    return InstallerReturnValue.InvalidParameter;
                }
            }
            return InstallerReturnValue.Success;
        }

        /// <summary>
        /// Links a driver to the boot image packages named by its BootImage children. The
        /// BootImageID is resolved through the XML log when a record exists. Otherwise the ID
        /// itself is used as the display name, so boot images that already exist on the server can
        /// be targeted. The server calls take the driver's integer CI_ID and the package's string
        /// PackageID.
        /// </summary>
        private InstallerReturnValue ProcessBootImageTasksForDriver(XmlNode driverNode, IResultObject driver)
        {
            XmlNodeList bootImageTaskList = IntegrationKitUtilities.GetXmlNodeList(driverNode, "./BootImage");

            if (bootImageTaskList == null || bootImageTaskList.Count == 0)
                return InstallerReturnValue.Success;

            //Go through the list of boot image packages listed in this node, and for each one, get any possible existing instance 
            //of a boot image package and link it via the XML log
            for (int i = 0; i < bootImageTaskList.Count; i++)
            {
                //check the action specified (if any)
                string action = IntegrationKitUtilities.GetXmlAttribute(bootImageTaskList[i], "Action");
                if (String.IsNullOrEmpty(action))
                    action = "Create";

                // Every path below either overwrites this value before the package lookup or skips
                // the iteration.
                string bootImagePackageDisplayName = string.Empty;

                //get the boot image ID
                string packageID = IntegrationKitUtilities.GetXmlAttribute(bootImageTaskList[i], "BootImageID");
                WriteLog("Attempting to add driver to boot image package : " + packageID);
                // A missing BootImageID only skips this task, unlike the empty category name,
                // which is fatal.
                if (String.IsNullOrEmpty(packageID))
                {
                    WriteLog("ERROR: Package name in XML (BootImageID) was empty!");
                    continue;
                }
                
                // The lookup uses NodeType.BootImagePackage, so only records logged as boot image
                // packages match.
                XmlNode packageInXML = LookupObjectFromXmlLog(NodeType.BootImagePackage, packageID);
                if (packageInXML == null)
                {
                    WriteLog("Boot Image Package Xml Name (ID) listed for the driver was not a named package in this XML.");
                    WriteLog("Will try to find an existing boot image package in Configuration Manager");
                    bootImagePackageDisplayName = packageID;
                }
                else
                {
                    bootImagePackageDisplayName = IntegrationKitUtilities.GetXmlNodeValue(packageInXML, "./Name");
                    if (String.IsNullOrEmpty(bootImagePackageDisplayName))
                    {
                        WriteLog("Unable to determine display name of the boot image package. Skipping.");
                        continue;
                    }
                }
                 
                // The lookup is by display name and PackageType.BootImagePackage, with no version
                // filter.
                IResultObject packageObject = IntegrationKitUtilities.GetPackageByName(Connection, bootImagePackageDisplayName, IntegrationKitUtilities.PackageType.BootImagePackage, null);
                if (packageObject == null)
                {
                    WriteLog("GetPackageByName returned null. Boot Image Package could not be found (not fatal). Skipping this package.");
                    continue;
                }

                WriteLog("Boot Image Package was found.\n");
                
                // As with driver packages, only the first item of the returned enumeration is
                // used.
                IResultObject bootImagePackage = null;
                //Just get the next one in the collection... there should only be one.
                foreach (IResultObject package in packageObject)
                {
                    bootImagePackage = package;
                    break;
                }

                // The driver must carry a CI_ID. GetROIntegerProperty returns a nullable value
                // here, and .Value throws if it has none. Because this method has no catch, such
                // an exception reaches the caller.
                int driverCI_ID = IntegrationKitUtilities.GetROIntegerProperty(driver, "CI_ID").Value;
                string packageid = IntegrationKitUtilities.GetROStringProperty(bootImagePackage, "PackageID");

                //Adding a driver to a boot image package
                if (String.Compare(action, "Create", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    bootImagePackage = IntegrationKitUtilities.AddDriverToBootImagePackage(Connection, driverCI_ID, packageid);
                    
                    if (bootImagePackage == null)
                    {
                        WriteLog("Error occurred trying to add the driver to the boot image package.");
                        return InstallerReturnValue.Error;
                    }

                    WriteLog("Added driver to boot image package. ");
                    // The log entry is keyed by the BootImageID taken from the XML. A server boot
                    // image that was referred to by name therefore gets a log record under that
                    // name.
                    WriteXmlLog(NodeType.BootImagePackage, bootImagePackage, packageID);//directly insert installed ID of boot image
                }
                else if (String.Compare(action, "Delete", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // Removal is keyed by the same CI_ID and PackageID pair used for the add. A
                    // failure is logged and the task is skipped.
                    bool deleted = IntegrationKitUtilities.DeleteDriverFromBootImagePackage(connection, driverCI_ID, packageid);
                    if (deleted == false)
                    {
                        WriteLog("Unable to remove driver from boot image package. Skipping.");
                    }
                    else
                    {
                        WriteLog("Removed driver from boot image package. ");
                    }

                    continue;
                }
                else if (String.Compare(action, "Update", StringComparison.OrdinalIgnoreCase) == 0)
                {
                }
                else
                {
                    WriteLog("Error! Invalid action type specified for Boot Image Package node under Driver");
                    return InstallerReturnValue.InvalidParameter;
                }
            }
            return InstallerReturnValue.Success;
        }

        
        #endregion Drivers and Driver Packages

        
        #region Shared Methods - Objects and Distribution Points

        /// <summary>
        /// Processes the SWDPackage\Folder node to create folders as needed to place packages and prog mgmt objects into logical groups.
        /// </summary>
        /// <param name="packageNode">XmlNode of the package element</param>
        /// <param name="packageObject">IResultObject of the installed package</param>
        /// <param name="itemType">Container item type of the object</param>
        /// <returns>InstallerReturnValue indicating status</returns>
        private InstallerReturnValue ProcessFolderTaskForObject(XmlNode packageNode, IResultObject packageObject, IntegrationKitUtilities.ContainerItemType itemType)
        {
            // Only a direct Folder child is considered; a Folder element nested deeper is ignored.
            XmlNode folderNode = IntegrationKitUtilities.GetXmlNode(packageNode, "./Folder");

            //get the package XML name from the package node
            string packageXmlName = IntegrationKitUtilities.GetXmlAttribute(packageNode, "ID");

            //Is there a Folder defined? Create the folder (if needed) and move the program there
            //if no folder node defined, do nothing.
            if (folderNode != null)
            {
                //get the package installed instance ID from the resultObject
                string packageInstanceID = IntegrationKitUtilities.GetObjectInstanceID(packageObject, itemType);

                // The Folder's Action attribute has no default. If it is missing, the null value
                // matches no branch and the method returns Error, for example for <Folder> with no
                // Action. Delete and Update are accepted but do nothing.
                string action = IntegrationKitUtilities.GetXmlAttribute(folderNode, "Action");
                if (String.Compare(action, "Create", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    WriteLog("Now adding the object (type : " + itemType + ") to a folder.");
                    // The installed instance ID, derived from the result object and item type, is
                    // what AddPackageToFolder receives. The node and folder node are passed along
                    // for the folder details.
                    if (AddPackageToFolder(packageInstanceID, packageNode, itemType, folderNode) != InstallerReturnValue.Success)
                        return InstallerReturnValue.Error;
                }
                else if (String.Compare(action, "Delete", StringComparison.OrdinalIgnoreCase) == 0)
                {
                }
                else if (String.Compare(action, "Update", StringComparison.OrdinalIgnoreCase) == 0)
                {
                }
                else
                {
                    WriteLog("Error! Invalid action type specified for Folder under SWDPackage : " + action);
                    return InstallerReturnValue.Error;
                }
            }
            else
            {
                WriteLog("No folder was specified for this package. It will be placed in the root.");
                // When there is no Folder child, the object is logged here instead.
                // itemType.ToString() gives the member name, for example "DriverPackage", which
                // StringToEnum turns into the NodeType for the log entry.
                WriteXmlLog(IntegrationKitUtilities.StringToEnum<NodeType>(itemType.ToString()), packageObject, packageXmlName);
            }

            return InstallerReturnValue.Success;
        }

        #endregion Shared Methods - Objects and Distribution Points

        #region Boot Image Packages

        /// <summary>
        /// Handles a boot image package node. It applies the same comment-skipping and connection
        /// checks as driver packages, normalizes the architecture and image index, and then
        /// dispatches on the action. Both create actions call CreateBootWim with the node and a
        /// source .wim file. CreateFromWaik takes the file from the WAIK tools folder for the
        /// architecture; CreateFromExistingWim takes the file named by PkgSourcePath. The remaining
        /// known actions are accepted and return Success, and any other action returns
        /// InvalidParameter.
        /// </summary>
        private InstallerReturnValue ProcessBootImagePackage(XmlNode bootImageNode, String action)
        {

            if (!IntegrationKitUtilities.IsValidXmlElement(bootImageNode))
            {
                if (bootImageNode.NodeType == XmlNodeType.Comment)
                {
                    WriteLog("Node was a comment - skipping.\n");
                    return InstallerReturnValue.Success;
                }
                else
                {
                    WriteLog("node parameter passed in to ProcessBootImagePackage was not a valid XML element. Cannot continue.");
                    return InstallerReturnValue.InvalidParameter;
                }
            }

            if (this.Connection == null)
            {
                WriteLog("Connection to SCCM server is not valid. Cannot continue.");
                return InstallerReturnValue.ConnectionInvalid;
            }

            // first extract Node ID attribute (if any)
            IntegrationKitUtilities.GetXmlAttribute(bootImageNode, "ID");

            string packageName = IntegrationKitUtilities.GetXmlNodeValue(bootImageNode, ".//Name");
            IntegrationKitUtilities.GetXmlNodeValue(bootImageNode, ".//Description");

            #region Architecture Node

            // "x64" in any letter case becomes "amd64". A value that IsWaikArchStringValid accepts
            // is kept as it is. Anything else becomes "x86".
            string bootImageArchitecture = IntegrationKitUtilities.GetXmlNodeValue(bootImageNode, ".//Architecture");
            if (String.Compare(bootImageArchitecture, "x64", StringComparison.OrdinalIgnoreCase) == 0)
                bootImageArchitecture = "amd64";
            else if (IsWaikArchStringValid(bootImageArchitecture) == false)
            {
                bootImageArchitecture = "x86";
            }

            #endregion Architecture Node

            #region ImageIndex
            // A missing or non-numeric ImageIndex falls back to 1, so "abc" gives 1 and "3" gives
            // 3. In this method the index is only logged; CreateBootWim receives the node itself.
            string indexString = IntegrationKitUtilities.GetXmlNodeValue(bootImageNode, ".//ImageIndex");
            int imageIndex = 0;
            if (!Int32.TryParse(indexString, out imageIndex))
            {
                imageIndex = 1;//Use default index number
            }

            #endregion ImageIndex

            WriteLog("Boot image package:     " + packageName);
            WriteLog("Boot image architecture:" + bootImageArchitecture);
            WriteLog("Boot image index number:" + imageIndex);
            WriteLog("Action to perform:" + action);

            #region Process Boot Image Package - Create, update, delete

            // The source image comes from the WAIK tools for the normalized architecture.
            // GetWaikBootWim returns null when the architecture is rejected or the file is absent.
            if (String.Compare(action, "CreateFromWaik", StringComparison.OrdinalIgnoreCase) == 0)
            {
                //find the boot.wim file from the WAIK. Do architecture checking based on source OS that is based on
                //the architecture specified in the node
                if (CreateBootWim(bootImageNode, GetWaikBootWim(bootImageArchitecture)) != InstallerReturnValue.Success)
                {
                    return InstallerReturnValue.Error;
                }

                WriteLog("ProcessBootImagePackages: CreateBootWimFromWaik completed successfully.");
            }
            else if (String.Compare(action, "CreateFromExistingWim", StringComparison.OrdinalIgnoreCase) == 0)
            {
                //use the source path field to find a fully-qualified path to the boot.wim file, using the resource dir as the start path, if necessary
                if (CreateBootWim(bootImageNode, GetExistingBootWim(bootImageNode)) != InstallerReturnValue.Success)
                {
                    // A failure from CreateBootWim is reported as Error, the same as for the
                    // WAIK-based create.
                    return InstallerReturnValue.Error;
                }

                WriteLog("ProcessBootImagePackages: CreateFromExistingWim completed successfully.");
            }
            else if (String.Compare(action, "Delete", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Delete is accepted but only logged, and the method still returns Success.
                WriteLog("Deleting boot images not yet implemented. Skipping.");
            }
            else if (String.Compare(action, "ExportDefault", StringComparison.OrdinalIgnoreCase) == 0)
            {
            }
            else if (String.Compare(action, "RefreshDPs", StringComparison.OrdinalIgnoreCase) == 0)
            {
            }
            else if (String.Compare(action, "Update", StringComparison.OrdinalIgnoreCase) == 0)
            {
            }
            else
            {
                // Unknown actions, and a null action (which never compares equal), end up here as
                // InvalidParameter.
                WriteLog("node element passed to ProcessBootImagePackages was invalid. Cannot continue.");
                return InstallerReturnValue.InvalidParameter;
            }

            #endregion Process Boot Image Package - Create, update, delete

            return InstallerReturnValue.Success;
        }

        /// <summary>
        /// Chooses the tools architecture from the host CPU and the image architecture. It returns
        /// "amd64" only for an amd64 host with an amd64 image, or an ia64 host with an ia64 image.
        /// Every other valid pair gives "x86": for example, an amd64 host with an x86 image gives
        /// "x86", and an x86 host with an amd64 image also gives "x86". An architecture that
        /// IsWaikArchStringValid rejects gives null.
        /// </summary>
        private string GetWaikToolsArchitecture(string imageArchitecture)
        {
            //need to determine x86 or x64 for file paths

            if (this.IsWaikArchStringValid(imageArchitecture) == false)
            {
                WriteLog("GetWaikToolsArchitecture: archType parameter (" + imageArchitecture + ") was invalid.");
                return null;
            }

            // The CPU string from the helper is compared without regard to case.
            string cpuArch = IntegrationKitUtilities.GetCPUArchitecture();

            if (String.Compare(cpuArch, "amd64", StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (String.Compare(imageArchitecture, "amd64", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return "amd64";
                }
            }
            else if (String.Compare(cpuArch, "ia64", StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (String.Compare(imageArchitecture, "ia64", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return "amd64";
                }
            }

            return "x86";
        }

        /// <summary>
        /// Looks for the .wim file from the WAIK tools
        /// </summary>
        /// <param name="archType"></param>
        /// <returns></returns>
        private FileInfo GetWaikBootWim(string archType)
        {
            // The architecture string becomes a folder name in the path below, so it is validated
            // first. A rejected value returns null.
            if (this.IsWaikArchStringValid(archType) == false)
            {
                WriteLog("GetWaikBootWim: archType parameter (" + archType + " was invalid.");
                return null;
            }
            
            string waikPath = GetWaikPath();
            if (String.IsNullOrEmpty(waikPath))
            {
                WriteLog("GetWaikBootWim: Could not find path to WAIK.");
                return null;
            }
            // With archType "amd64" this builds <waikPath>\Tools\PETools\amd64\winpe.wim, using
            // the platform's directory separator.
            string path = Path.Combine(waikPath, "Tools" + Path.DirectorySeparatorChar + "PETools" + Path.DirectorySeparatorChar
                + archType + Path.DirectorySeparatorChar + "winpe.wim");

            FileInfo fileInfo = new FileInfo(path);

            // A missing winpe.wim returns null, so callers get null for a bad architecture, for no
            // WAIK path, or for a missing file.
            if ((File.Exists(path) == false) || (fileInfo == null))
            {
                WriteLog("GetWaikBootWim: Could not get file info for the winpe.wim file ( " + path + ")");
                return null;
            }

            WriteLog("GetWaikBootWim: Found the winpe.wim file ( " + fileInfo.FullName + ")");

            return fileInfo;
        }

       /// <summary>
       ///  Looks for an existing .wim file named in the PkgSourcePath of the boot image node
       /// </summary>
       /// <param name="bootImageNode"></param>
       /// <returns></returns>
        private FileInfo GetExistingBootWim(XmlNode bootImageNode)
        {
            //get the new image path - could be a partial path or relative path from .//PkgSourcePath
            string packagePath = IntegrationKitUtilities.GetXmlNodeValue(bootImageNode, ".//PkgSourcePath");
            // Here ".//" finds PkgSourcePath at any depth, whereas ProcessDriverPackage looks only
            // for a direct child.
            XmlNode pkgSourcePathNode = IntegrationKitUtilities.GetXmlNode(bootImageNode, ".//PkgSourcePath");
            packagePath = ParseRelativePath(packagePath, pkgSourcePathNode);

            // An empty path after resolution returns null, and the caller passes that result on to
            // CreateBootWim.
            if (String.IsNullOrEmpty(packagePath))
            {
                WriteLog("ProcessBootImagePackages: Error! existingImage was null after parsing relative path!\n");
                return null;
            }

            WriteLog("ProcessBootImagePackages: Path to boot image being copied: " + packagePath);

            // The resolved path must name the .wim file itself. FileInfo.Exists is false for a
            // directory, so a folder path returns null here.
            FileInfo sourceFileInfo = new FileInfo(packagePath);
            if (sourceFileInfo == null || !sourceFileInfo.Exists)
            {
                WriteLog("ProcessBootImagePackages: Error! Existing WIM image does not exist : " + packagePath);
                return null;
            }

            // This normalization differs from ProcessBootImagePackage. An invalid architecture is
            // inferred from the path: a path containing "x64" gives "amd64", and anything else
            // gives "x86". Contains is case-sensitive, so "X64" in the path does not count.
            string imageArch = IntegrationKitUtilities.GetXmlNodeValue(bootImageNode, ".//Architecture");
            if (String.Compare(imageArch, "x64", StringComparison.OrdinalIgnoreCase) == 0)
                imageArch = "amd64";
            else if (IsWaikArchStringValid(imageArch) == false)
            {
                if (packagePath.Contains("x64"))
                    imageArch = "amd64";
                else
                    imageArch = "x86";
            }

            // The index is parsed the same way as in ProcessBootImagePackage. A missing or
            // non-numeric value means index 1, and that index is the one whose architecture is
            // checked below.
            string indexString = IntegrationKitUtilities.GetXmlNodeValue(bootImageNode, ".//ImageIndex");
            int imageIndex = 0;
            if (!Int32.TryParse(indexString, out imageIndex))
            {
                imageIndex = 1;//Use default index number
            }

            // The architecture GetWimArchitecture returns for the chosen index is compared
            // case-insensitively with the normalized name. For example, an Architecture of "x64"
            // becomes "amd64", and a .wim whose index 1 reports x86 is rejected with null.
            if (String.Compare(imageArch, GetWimArchitecture(sourceFileInfo.FullName, imageIndex), StringComparison.OrdinalIgnoreCase) != 0)
            {
                WriteLog("ProcessBootImagePackages: Error! Existing WIM image not the same CPU architecture as target WIM : " + imageArch);
                return null;
            }

            // Returned only after the path, existence and architecture checks above have all
            // passed.
            return sourceFileInfo;
        }

        #endregion Boot Image Packages

   }
}
