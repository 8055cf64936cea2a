using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;

using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Microsoft.ConfigurationManagement.IntegrationDevelopmentKit.Properties;

namespace Microsoft.ConfigurationManagement.IntegrationDevelopmentKit
{
    public partial class IntegrationKitUtilities
    {
        /// <summary>
        /// Remove driver from Boot Image
        /// </summary>
        /// <param name="connection">WqlConnectionManager</param>
        /// <param name="driverId">ID of the driver to remove</param>
        /// <param name="bootImagePackageId">PackageId of the boot image</param>
        public static bool DeleteDriverFromBootImagePackage(WqlConnectionManager connection, int driverId, string bootImagePackageId)
        {
            try
            {
                //Get instance of boot image object
                IResultObject bootImage = connection.GetInstance(@"SMS_BootImagePackage.packageId='" + EscapeWqlString(bootImagePackageId) + @"'");

                // Get list of driver references from the boot image        
                List<IResultObject> driverReferences = bootImage.GetArrayItems("ReferencedDrivers");

                //Iterate through driver references from the boot image to find the driver to remove
                foreach (IResultObject driverReference in driverReferences)
                {
                    if (driverReference["ID"].IntegerValue == driverId)
                    {
                        //remove the reference to the driver from the boot image
                        driverReferences.Remove(driverReference);
                        // The break is required, not only a shortcut: removing from the list while
                        // the foreach is still enumerating it would throw on the next step. Only
                        // the first reference with a matching ID is removed. If none matches, the
                        // unchanged list is still written back and the package is still refreshed.
                        break;
                    }
                }

                //set the list of remaining driver references
                bootImage.SetArrayItems("ReferencedDrivers", driverReferences);

                //commit the changes to the boot image
                bootImage.AutoCommit = true;
                // Put saves the reduced reference list before RefreshPkgSource runs on the
                // package.
                bootImage.Put();
                bootImage.ExecuteMethod("RefreshPkgSource", null);

                return true;
            }
            catch (Microsoft.ConfigurationManagement.ManagementProvider.SmsQueryException driverDeleteQueryException)
            {
                // Only SMS exceptions are caught and turned into false; any other exception type
                // reaches the caller.
                LogLine(LogFile, "Exception occurred during DeleteDriverFromBootImagePackage. ExtendStatusErrorCode : " + driverDeleteQueryException.ExtendStatusErrorCode, DebugEnabled);
                LogException(LogFile, driverDeleteQueryException);
            }
            catch (Microsoft.ConfigurationManagement.ManagementProvider.SmsException driverDeleteException)
            {
                LogLine(LogFile, "Exception occurred during DeleteDriverFromBootImagePackage. " + driverDeleteException.Message, DebugEnabled);
                LogException(LogFile, driverDeleteException);
            }
            return false;
        }

        /// <summary>
        /// Queries SMS_BootImagePackage_DriverRefs WMI table to fetch list of referenced boot images
        /// </summary>
        /// <param name="connection">WqlConnectionManager</param>
        /// <param name="driverId">ID of the driver</param>
        /// <returns>list of referenced boot image packageIDs</returns>
        public static List<string> GetBootImagesContainingDriver(WqlConnectionManager connection, int driverId)
        {        
            //Args check
            ArgumentNotNull(connection, "connection");
            // Zero is rejected as well as negative IDs, because the check requires a value of at
            // least 1.
            ArgumentGreaterThanZero(driverId, "driverId");
        
            //initialize boot image list
            List<string> bootImages = new List<string>();

            //get the boot images that are referencing the driver
            string selectQuery = "Select * FROM SMS_BootImagePackage_DriverRef where CI_ID = " + driverId;
            IResultObject results = null;
        
            try
            {
                results = ExecuteNullableQuery(connection, selectQuery);
            }
            catch
            {
                //log error
                LogLine(LogFile, "Select * FROM SMS_BootImagePackage_DriverRef where CI_ID = " + driverId + "' caused an exception", DebugEnabled);
                // A null return means the query failed. An empty list means no boot image
                // referenced the driver. Callers must tell the two apart.
                return null;
            }

            if (results == null)
            {
                //log error
                LogLine(LogFile, "Select * FROM SMS_BootImagePackage_DriverRef where CI_ID = " + driverId + "' failed to get an object", DebugEnabled);
                return null;
            }

            string bootImageID = String.Empty;
        
            //collect all Boot-images that are referencing this driver
            if (GetNumberOfChildObjects(results) > 0)
            {
                foreach (IResultObject result in results)
                {
                    bootImageID = GetROStringProperty(result, "PkgID");
                    // Empty PkgIDs are skipped, and duplicates are not removed.
                    if (!string.IsNullOrEmpty(bootImageID))
                    {
                        bootImages.Add(bootImageID);
                        LogLine(LogFile, "Added PackageID '" + bootImageID + "' to the list", DebugEnabled);                    
                    }
                }
            }
            else
            {
                bootImageID = GetROStringProperty(results, "PkgID");
                if(!string.IsNullOrEmpty(bootImageID))
                {
                    bootImages.Add(bootImageID);
                    LogLine(LogFile, "Added PackageID '" + bootImageID + "' to the list", DebugEnabled);
                }
            }

            return bootImages;
        }

        /// <summary>
        /// Creates a new folder in the ConfigMgr console.
        /// </summary>
        /// <param name="connection">Initialized WqlConnectionManager object.</param>
        /// <param name="folderName">Name of the new folder.</param>
        /// <param name="objectType">Object type for the new folder. Must be a valid ContainerItemType constant.</param>
        /// <param name="parentFolderID">Zero if the new folder should go directly under 
        /// root level, otherwise this is the ContainerNodeID of the parent folder.</param>
        /// <param name="searchXML">null if you want to create an ordinary folder, otherwise the XML 
        /// string you pass here will be a search query for passing in 
        /// criterea for all members of a search folder.</param>
        /// <returns>The new folder object</returns>
        public static IResultObject CreateConsoleFolder(WqlConnectionManager connection, string folderName, ContainerItemType objectType, int parentFolderID, string searchXML)
        {
            if (connection == null)
            {
                throw new ArgumentException("connection", Resources.Error_InvalidParameter);
            }
            if (string.IsNullOrEmpty(folderName))
            {
                throw new ArgumentException("folderName", Resources.Error_InvalidParameter);
            }
            // Only negative values are rejected. A non-negative value outside the defined
            // ContainerItemType members still passes.
            if (objectType < 0) //invalid object type
            {
                throw new ArgumentException("objectType", Resources.Error_InvalidParameter);
            }

            try
            {
                string parentFolderName = string.Empty;
                // Only need to check for existing folders if we have something other than "root".
                if (parentFolderID > 0)
                {
                    // First we need the folder name of the parentID.
                    parentFolderName = GetConsoleFolderName(connection, parentFolderID);
                }
                IResultObject existingFolder = null;
                // Check to see if there is already a folder with this objectType that has the same name and is in the same parent folder.
                LogLine(LogFile, "CreateConsoleFolder: Getting folder by name: '" + folderName + "'", DebugEnabled);
                // When parentFolderID is zero or negative, or the parent's name lookup returned
                // null, the parent name is empty. The duplicate check then looks only at
                // root-level folders. An existing match is returned as is, so repeated calls do
                // not create duplicates.
                existingFolder = GetFolderByName(connection, folderName, objectType, parentFolderName);
                if (null != existingFolder)
                {
                    LogLine(LogFile, "CreateConsoleFolder: Folder already exists. Returning existing object.", DebugEnabled);
                    return existingFolder;
                }

                // The requested folder does not exist. Create a new instance.
                LogLine(LogFile, "CreateConsoleFolder: GetFolderByName() returned null. Creating a new instance.", DebugEnabled);
                IResultObject newFolder = connection.CreateInstance("SMS_ObjectContainerNode");
                if (null == newFolder)
                {
                    LogLine(LogFile, "CreateConsoleFolder: CreateInstance(\"SMS_ObjectContainerNode\") failed to create an object.", DebugEnabled);
                    return null;
                }

                newFolder["Name"].StringValue = folderName;
                newFolder["ObjectType"].IntegerValue = (int)objectType;
                // A negative parentFolderID is stored as 0, placing the folder at root level.
                if (parentFolderID > 0)
                {
                    newFolder["ParentContainerNodeID"].IntegerValue = parentFolderID;
                    LogLine(LogFile, "CreateConsoleFolder: ParentContainerNodeID :" + parentFolderID, DebugEnabled);
                }
                else
                {
                    newFolder["ParentContainerNodeID"].IntegerValue = 0;
                    LogLine(LogFile, "CreateConsoleFolder: ParentContainerNodeID : 0", DebugEnabled);
                }
                if (!string.IsNullOrEmpty(searchXML))
                {
                    newFolder["SearchFolder"].BooleanValue = true;
                    newFolder["SearchString"].StringValue = searchXML;
                    newFolder["FolderFlags"].IntegerValue = 0;
                }
                else
                {
                    newFolder["SearchFolder"].BooleanValue = false;
                    newFolder["SearchString"].StringValue = "";
                    newFolder["FolderFlags"].IntegerValue = 0;
                }
                LogLine(LogFile, "CreateConsoleFolder: Set the folder object properties. Now calling Put()", DebugEnabled);
                newFolder.Put();
                // Get reloads the instance after Put, so values set by the provider on save, such
                // as ContainerNodeID, can be read from the returned object.
                newFolder.Get();
                return newFolder;
            }
            catch (SmsQueryException wmiEx)
            {
                LogLine(LogFile,
                    "WMI Exception occurred in GetFolderByName() : " +
                      wmiEx.ExtendStatusErrorCode + "\n" +
                      wmiEx.Details + "\n" +
                      wmiEx.Data + "\n" +
                      wmiEx.TargetSite + "\n" +
                      wmiEx.InnerException + "\n" +
                      wmiEx.Message + "\n" +
                      wmiEx.StackTrace, DebugEnabled);
                LogException(LogFile, wmiEx);
                // Failures after the argument checks return null. Invalid arguments still throw
                // before the try block.
                return null;
            }
            catch (Exception generalEx)
            {
                LogLine(LogFile, "WMI Exception occured in GetFolderByName().\n" + generalEx.Message, DebugEnabled);
                LogException(LogFile, generalEx);
                return null;
            }
        }

        /// <summary>
        /// Gets proper name for folder when given a NodeID
        /// </summary>
        /// <param name="connection">Initialized WqlConnectionManager object.</param>
        /// <param name="nodeID">ID of the node in question.</param>
        /// <returns>Name of the folder with the ID that was passed in.</returns>
        public static string GetConsoleFolderName(WqlConnectionManager connection, int nodeID)
        {
            if (connection == null)
            {
                throw new ArgumentException("connection", Resources.Error_InvalidParameter);
            }
            // Zero is accepted. Null is returned for a missing folder, an empty name, or any
            // exception.
            if (nodeID < 0)
            {
                throw new ArgumentException("nodeID", Resources.Error_InvalidParameter);
            }

            try
            {
                IResultObject folder = connection.GetInstance("SMS_ObjectContainerNode.ContainerNodeID=" + nodeID);
                if (null == folder)
                {
                    return null;
                }
                string folderName = GetROStringProperty(folder, "Name");
                if (string.IsNullOrEmpty(folderName))
                {
                    return null;
                }
                return folderName;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the ConfigMgr folder object by name.
        /// </summary>
        /// <param name="connection">Initialized WqlConnectionManager object.</param>
        /// <param name="folderName">Name of the folder.</param>
        /// <param name="objectType">Object type</param>
        /// <param name="parentFolderName">Parent folder name where this folder is located. Pass null or string.Empty if folder resides at ConfigMgr root.</param>
        /// <returns>An IResultObject for the folder node if it is found. NULL if not found.</returns>
        public static IResultObject GetFolderByName(WqlConnectionManager connection, string folderName, ContainerItemType objectType, string parentFolderName)
        {
            if (connection == null)
            {
                throw new ArgumentException("connection", Resources.Error_InvalidParameter);
            }
            if (string.IsNullOrEmpty(folderName))
            {
                throw new ArgumentException("folderName", Resources.Error_InvalidParameter);
            }
            if (objectType < 0)
            {
                throw new ArgumentException("objectType", Resources.Error_InvalidParameter);
            }

            try
            {
                // The LIKE filter only narrows the candidates by name and type. Each returned
                // folder is checked again by FoldersAreEqual for an exact case-insensitive name
                // and for the parent folder.
                string selectQuery = "SELECT * FROM SMS_ObjectContainerNode WHERE Name LIKE '"
                    + FixWmiQueryString(folderName) + "' AND ObjectType=" + (int)objectType;
                if (!connection.IsQueryValid(selectQuery))
                {
                    // An invalid query is thrown here only so that the general catch below turns
                    // it into a null return.
                    throw new ArgumentException();
                }
                IResultObject folders = ExecuteNullableQuery(connection, selectQuery);
                if (null == folders)
                {
                    Console.WriteLine("Could not get folder by using name query. Name LIKE '" + FixWmiQueryString(folderName) + "'\n");
                    return null;
                }
                foreach (IResultObject rFolder in folders)
                {
                    if (FoldersAreEqual(connection, folderName, objectType, parentFolderName, rFolder))
                    {
                        // The first matching folder is returned. This matters when parents in
                        // different branches share a name.
                        return rFolder;
                    }
                }
                return null;
            }
            catch (SmsQueryException wmiEx)
            {
                LogException(LogFile, wmiEx);
                return null;
            }
            catch (Exception generalEx)
            {
                LogException(LogFile, generalEx);
                return null;
            }
        }

        /// <summary>
        /// Gets the ConfigMgr folder object by its ID.
        /// </summary>
        /// <param name="connection">Initialized WqlConnectionManager object.</param>
        /// <param name="folderId">ID of the folder.</param>
        /// <returns>An IResultObject for the folder node if it is found. NULL if not found.</returns>
        public static IResultObject GetFolderById(WqlConnectionManager connection, int folderId)
        {
            if (connection == null)
            {
                throw new ArgumentException("connection", Resources.Error_InvalidParameter);
            }
            if (folderId < 0)
            {
                throw new ArgumentException("folderId", Resources.Error_InvalidParameter);
            }

            try
            {
                // Null means either not found or a failed lookup; the two are not distinguished.
                IResultObject folder = connection.GetInstance("SMS_ObjectContainerNode.ContainerNodeID=" + folderId);
                if (null == folder)
                {
                    return null;
                }
                return folder;
            }
            catch (Exception generalEx)
            {
                LogException(LogFile, generalEx);
                return null;
            }
        }

        /// <summary>
        /// Gets the containerID for a given packageID
        /// </summary>
        /// <param name="connection">Initialized WqlConnectionManager object.</param>
        /// <param name="packageId">The packageID to search for.</param>
        /// <returns>The matching containerID. If not found, default(int?) will be returned.</returns>
        public static int? GetFolderIdForPackage(WqlConnectionManager connection, string packageId)
        {
            if (connection == null)
            {
                throw new ArgumentException("connection", Resources.Error_InvalidParameter);
            }
            if (string.IsNullOrEmpty(packageId))
            {
                throw new ArgumentException("packageId", Resources.Error_InvalidParameter);
            }

            try
            {
                string selectQuery = "SELECT * FROM SMS_ObjectContainerItem WHERE InstanceKey = '" + EscapeWqlString(packageId) + "'";
                if (!connection.IsQueryValid(selectQuery))
                {
                    throw new ArgumentException();
                }
                IResultObject folders = ExecuteNullableQuery(connection, selectQuery);
                if (null == folders)
                {
                    Console.WriteLine("Could not get the package's containing folder by using the package ID.");
                    Console.WriteLine("Query was:  \"" + "SELECT * FROM SMS_ObjectContainerNode WHERE InstanceKey = '" + packageId + "'" + "\"");
                    return default(int?);
                }
                // The first item with a readable ContainerNodeID wins. The same instance key filed
                // under several object types yields only one ID.
                foreach (IResultObject rFolder in folders)
                {
                    int? containerId = GetROIntegerProperty(rFolder, "ContainerNodeID");
                    if (containerId.HasValue)
                    {
                        return containerId.Value;
                    }
                }
                Console.WriteLine("No matching folder found.\n");
                // Null is returned both when no folder holds the package and when the lookup
                // failed.
                return default(int?);
            }
            catch (SmsQueryException wmiEx)
            {
                LogException(LogFile, wmiEx);
                return default(int?);
            }
            catch (Exception generalEx)
            {
                LogException(LogFile, generalEx);
                return default(int?);
            }
        }

        /// <summary>
        /// Compares a given set of data against the properties of the SMS_ObjectContainerNode object.
        /// </summary>
        /// <param name="connection">Initialized WqlConnectionManager object.</param>
        /// <param name="folderName">Folder name to match.</param>
        /// <param name="objectType">Object type to match. Must be a valid ContainerItemType constant.</param>
        /// <param name="parentFolderName">Parent folder name to match.</param>
        /// <param name="compareFolder">Object to test for a match.</param>
        public static bool FoldersAreEqual(WqlConnectionManager connection, string folderName, ContainerItemType objectType, string parentFolderName, IResultObject compareFolder)
        {
            int? parentFolderID = default(int?);
            if (string.IsNullOrEmpty(parentFolderName))
            {
                // An empty parent name means root, so the candidate must have
                // ParentContainerNodeID 0.
                parentFolderID = 0;
            }
            else
            {
                int? compareParentID = GetROIntegerProperty(compareFolder, "ParentContainerNodeID");
                // The parent is matched by its display name, not by its ID. A folder whose parent
                // has the same name in another branch also matches. A root-level folder (parent 0)
                // never matches a non-empty parentFolderName, and a parent whose name cannot be
                // read compares as unequal.
                if (!compareParentID.HasValue || compareParentID.Value == 0 ||
                    string.Compare(GetConsoleFolderName(connection, compareParentID.Value), parentFolderName, StringComparison.CurrentCultureIgnoreCase) != 0)
                {
                    return false;
                }
                // After this point parentFolderID always has a value, so the check below compares
                // it with the candidate's own parent ID.
                parentFolderID = compareParentID;
            }

            string compareFolderName = GetROStringProperty(compareFolder, "Name");
            int? compareFolderType = GetROIntegerProperty(compareFolder, "ObjectType");
            // A null candidate name compares as unequal to the non-empty folderName.
            if (string.Compare(compareFolderName, folderName, StringComparison.CurrentCultureIgnoreCase) != 0 ||
                !compareFolderType.HasValue ||
                compareFolderType.Value != (int)objectType)
            {
                return false;
            }

            if (parentFolderID.HasValue)
            {
                int? compareFolderParentFolderID = GetROIntegerProperty(compareFolder, "ParentContainerNodeID");
                if (parentFolderID.Value == compareFolderParentFolderID &&
                    null != compareFolderParentFolderID)
                {
                    return true;
                }
            }
            else
            {
                int? compareFolderParentFolderID = GetROIntegerProperty(compareFolder, "ParentContainerNodeID");
                if (compareFolderParentFolderID.HasValue &&
                    compareFolderParentFolderID.Value == 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Creates an object association with a specified ConfigMgr administrator console folder.
        /// </summary>
        /// <param name="connection">Initialized WqlConnectionManager object.</param>
        /// <param name="objectID">ID of the object to be placed into a folder within ConfigMgr admin console.</param>
        /// <param name="objectType">Object type to create. Must be a valid ContainerItemType constant.</param>
        /// <param name="folderID">Folder ID in which to place the object. Pass 0 if you want to place it into root-level of ConfigMgr admin console.</param>
        /// <returns>An object containing the initialized WMI instance of SMS_ObjectContainerItem or null on failure.</returns>
        public static IResultObject CreateConsoleFolderItem(WqlConnectionManager connection, string objectID, ContainerItemType objectType, int folderID)
        {
            LogLine(LogFile, "Now in CreateConsoleFolderItem()", DebugEnabled);
            if (connection == null)
            {
                LogLine(LogFile, "connection parameter passed in to CreateConsoleFolderitem was null", DebugEnabled);
                throw new ArgumentException("connection", Resources.Error_InvalidParameter);
            }
            if (string.IsNullOrEmpty(objectID))
            {
                LogLine(LogFile, "objectID parameter passed in to CreateConsoleFolderitem was null", DebugEnabled);
                throw new ArgumentException("objectID", Resources.Error_InvalidParameter);
            }
            if (objectType < 0)
            {
                LogLine(LogFile, "objectType parameter passed in to CreateConsoleFolderitem was invalid: [" + objectType.ToString() + "]", DebugEnabled);
                throw new ArgumentException("objectType", Resources.Error_InvalidParameter);
            }
            // A negative folder ID is treated as 0, which is root level.
            if (folderID < 0)
            {
                folderID = 0;
            }

            LogLine(LogFile, "ObjectID: " + objectID, DebugEnabled);
            LogLine(LogFile,
                "ObjectType = " + objectType +
                    "(enum) / " + (int)objectType + " (int)", DebugEnabled);
            try
            {

                IResultObject existingFolderItem = null;
                string queryText = "Select * From SMS_ObjectContainerItem Where InstanceKey='" + objectID + "'";
                if (connection.IsQueryValid(queryText))
                {
                    queryText = connection.EscapeQueryString(queryText, ConnectionManagerBase.EscapeQuoteType.DoubleQuote);
                    LogLine(LogFile, "Query is valid - querying SMS_ObjectContainerNode for: \n" + queryText, DebugEnabled);
                    existingFolderItem = ExecuteNullableQuery(connection, queryText);
                }
                else
                {
                    LogLine(LogFile, "Error: SMS_ObjectContainerNode query was not valid: \n" + queryText, DebugEnabled);
                    return null;
                }
                if (null != existingFolderItem)
                {
                    // Only the first returned row is used, even if the query returns several.
                    int? memberID = default(int?);
                    //foreach is required because query used is supposed to return a list...
                    //but our query here is guaranteed to only return a single result...
                    foreach (IResultObject folderItem in existingFolderItem)
                    {
                        folderItem.AutoRefresh = true;
                        memberID = GetROIntegerProperty(folderItem, "MemberID");
                        break;
                    }
                    // If the first row has no readable MemberID, the code falls through and
                    // creates a new association instead of failing.
                    if (!memberID.HasValue)
                    {
                        LogLine(LogFile, "Unable to get memberID from folder item object. Resetting the object so a new one will be created.", DebugEnabled);
                        existingFolderItem = null;
                    }
                    else
                    {
                        // The item is reopened by its MemberID key so that the Put below updates
                        // the existing association. An object that is already in a folder is
                        // therefore moved to folderID rather than getting a second entry.
                        existingFolderItem = connection.GetInstance("SMS_ObjectContainerItem.MemberID=" + memberID.Value);
                        if (null == existingFolderItem)
                        {
                            LogLine(LogFile, "Folder item object was still null after GetInstance.", DebugEnabled);
                            return null;
                        }
                        LogLine(LogFile, "Existing folder item object instance opened for editing.", DebugEnabled);
                    }
                }
                if (null == existingFolderItem)
                {
                    existingFolderItem = connection.CreateInstance("SMS_ObjectContainerItem");
                    if (null == existingFolderItem)
                    {
                        LogLine(LogFile, "Folder item object was still null after CreateInstance.", DebugEnabled);
                        return null;
                    }
                    LogLine(LogFile, "New folder item object instance created.", DebugEnabled);
                }
                LogLine(LogFile, "Updating properties.", DebugEnabled);
                LogLine(LogFile, "InstanceKey     : " + objectID, DebugEnabled);
                LogLine(LogFile, "ObjectType      : " + (int)objectType, DebugEnabled);
                LogLine(LogFile, "ContainerNodeID : " + folderID, DebugEnabled);
                existingFolderItem["InstanceKey"].StringValue = objectID;
                existingFolderItem["ObjectType"].IntegerValue = (int)objectType;
                existingFolderItem["ContainerNodeID"].IntegerValue = folderID;
                existingFolderItem.Put();
                return existingFolderItem;
            }
            catch (SmsQueryException wmiEx)
            {
                LogLine(LogFile,
                    "Exception occurred in CreateConsoleFolderItem() : " +
                      wmiEx.ExtendStatusErrorCode + "\n" +
                      wmiEx.Details + "\n" +
                      wmiEx.Data + "\n" +
                      wmiEx.TargetSite + "\n" +
                      wmiEx.InnerException + "\n" +
                      wmiEx.Message + "\n" +
                      wmiEx.StackTrace, DebugEnabled);
                LogException(LogFile, wmiEx);
                return null;
            }
            catch (Exception generalEx)
            {
                LogLine(LogFile, "Exception occured in CreateConsoleFolderItem().\n" + generalEx.Message, DebugEnabled);
                LogException(LogFile, generalEx);
                return null;
            }
        }

        /// <summary>
        /// Creates an object association with a specified ConfigMgr administrator console folder.
        /// </summary>
        /// <param name="connection">Initialized WqlConnectionManager object.</param>
        /// <param name="objectName">Name of the object that matches up with what's shown in the ConfigMgr admin console.</param>
        /// <param name="objectType">Object type. Must be a valid ContainerItemType constant.</param>
        /// <param name="folderName">Name of the folder.</param>
        /// <returns>An object containing the initialized WMI instance of SMS_ObjectContainerItem or null on failure.</returns>
        public static IResultObject CreateConsoleFolderItem(WqlConnectionManager connection, string objectName, ContainerItemType objectType, string folderName)
        {
            if (connection == null)
            {
                throw new ArgumentException("connection", Resources.Error_InvalidParameter);
            }
            if (string.IsNullOrEmpty(objectName))
            {
                throw new ArgumentException("objectName", Resources.Error_InvalidParameter);
            }
            if (objectType < 0)
            {
                throw new ArgumentException("objectType", Resources.Error_InvalidParameter);
            }

            try
            {
                IResultObject obj = GetContainerItemByName(connection, objectName, objectType);
                if (null == obj)
                {
                    return null;
                }
                string objectID = GetObjectInstanceID(obj, objectType);
                if (string.IsNullOrEmpty(objectID))
                {
                    return null;
                }
                // The folder is looked up at root level only. An empty folderName makes
                // GetFolderByName throw ArgumentException, which the bare catch below turns into
                // null.
                IResultObject folder = GetFolderByName(connection, folderName, objectType, null);
                if (null == folder)
                {
                    return null;
                }
                int? folderID = GetROIntegerProperty(folder, "ContainerNodeID");
                if (!folderID.HasValue)
                {
                    return null;
                }
                // Unlike the objectID overload, this always creates a new association and never
                // checks for an existing one.
                IResultObject FolderItem = connection.CreateInstance("SMS_ObjectContainerItem");
                if (null == FolderItem)
                {
                    return null;
                }
                FolderItem["InstanceKey"].StringValue = objectID;
                FolderItem["ObjectType"].IntegerValue = (int)objectType;
                FolderItem["ContainerNodeID"].IntegerValue = folderID.Value;
                FolderItem.Put();
                return FolderItem;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Deletes a folder within ConfigMgr console.
        /// </summary>
        /// <param name="connection">Initialized WqlConnectionManager object.</param>
        /// <param name="nodeID">ID of the folder to delete.</param>
        /// <returns>A boolean value determining success or failure.</returns>
        public static bool DeleteConsoleFolder(WqlConnectionManager connection, int nodeID)
        {
            if (connection == null)
            {
                throw new ArgumentException("connection", Resources.Error_InvalidParameter);
            }
            if (nodeID < 0)
            {
                throw new ArgumentException("nodeID", Resources.Error_InvalidParameter);
            }

            try
            {
                IResultObject folder = connection.GetInstance("SMS_ObjectContainerNode.ContainerNodeID=" + nodeID);
                if (null == folder)
                {
                    //folder not found - fail silently
                    LogLine(LogFile, "Folder not found.", DebugEnabled);
                    // A missing folder returns false rather than throwing, so callers cannot tell
                    // it from a non-empty folder.
                    return false;
                }
                //only delete the folder if it's empty and log when it is not empty
                string selectQuery = "SELECT * From SMS_ObjectContainerItem " +
                                     " WHERE ContainerNodeID = '" + nodeID +
                                     "'";
                LogLine(LogFile, "Checking for folder contents: (SELECT * From SMS_ObjectContainerItem " +
                                 " WHERE ContainerNodeID = '" + nodeID +
                                 "')", DebugEnabled);
                IResultObject folderContents = ExecuteNullableQuery(connection, selectQuery);
                // A null query result counts as an empty folder, so the folder is deleted. Only
                // SMS_ObjectContainerItem rows are counted here; child folders are not looked at.
                if ((null == folderContents) || (GetNumberOfChildObjects(folderContents) == 0))
                {
                    LogLine(LogFile, "Deleting folder.", DebugEnabled);
                    folder.Delete();
                    return true;
                }
                LogLine(LogFile, "Folder not empty. Not deleting.", DebugEnabled);
                // Else : folder not deleteable - fail silently.
                return false;
            }
            catch
            {
                // Any exception during lookup or delete is reported only as false.
                return false;
            }
        }

        /// <summary>
        /// Deletes a folder within ConfigMgr console.
        /// </summary>
        /// <param name="connection">Initialized WqlConnectionManager object.</param>
        /// <param name="folderName">Folder name to delete.</param>
        /// <param name="objectType">Object type to match. Must be a valid ContainerItemType constant.</param>
        /// <param name="parentFolderName">Parent folder name to match.</param>
        /// <returns>A boolean value determining success or failure.</returns>
        public static bool DeleteConsoleFolder(WqlConnectionManager connection, string folderName, ContainerItemType objectType, string parentFolderName)
        {
            if (connection == null)
            {
                throw new ArgumentException("connection", Resources.Error_InvalidParameter);
            }
            if (string.IsNullOrEmpty(folderName))
            {
                throw new ArgumentException("folderName", Resources.Error_InvalidParameter);
            }
            if (objectType < 0)
            {
                throw new ArgumentException("objectType", Resources.Error_InvalidParameter);
            }

            try
            {
                IResultObject folder = GetFolderByName(connection, folderName, objectType, parentFolderName);
                if (null == folder)
                {
                    return false;
                }
                int? folderID = GetROIntegerProperty(folder, "ContainerNodeID");
                if (folderID.HasValue)
                {
                    // This delegates to the ID overload, so the empty-folder rule applies here
                    // too.
                    if (!DeleteConsoleFolder(connection, folderID.Value))
                    {
                        return false;
                    }
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        // Escapes backslashes and single quotes so a value can be placed inside a quoted WQL literal.
        private static string EscapeWqlString(string value)
        {
            if (value == null)
            {
                return null;
            }
            // Backslashes must be doubled before quotes are escaped. For example, a'b becomes
            // a\'b. Done the other way round, it becomes a\\'b, and the quote would end the
            // literal. A null value stays null.
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        // Verify that a file is a valid filename that we can store locally.
        public static bool IsValidFileName(string fileName)
        {
            // The name must be 1 to 255 characters with no path separators, wildcards, quotes,
            // pipe or line breaks. An empty string fails, and a null argument makes IsMatch throw
            // ArgumentNullException.
            Regex expression = new Regex(@"^[^/\\:*?""<>|\r\n]{1,255}$");
            return expression.IsMatch(fileName);
        }

        // Verify that a file or folder is a valid network path.
        public static bool IsValidNetworkPath(string path)
        {
            // The lookahead limits the whole path to 5 to 503 characters. The path must be two
            // backslashes, a server name of 1 to 255 characters with no spaces, and at least one
            // segment of 1 to 244 characters, with an optional trailing backslash. For example,
            // \\srv\share passes and \\srv fails.
            Regex expression = new Regex(@"^(?=^.{5,503}$)\\\\[^\\/""\[\]; |=,+*?<>]{1,255}(\\[^\\/:*?""<>|]{1,244})+[\\]?$");
            return expression.IsMatch(path);
        }

        // Verify that a user name is a domain name qualified account
        public static bool IsValidDomainUserName(string name)
        {
            Regex expression = new Regex(@"^[^\]\\"" /\[:;|=,+*?<>]{1,15}\\[^\]\\""/\[:;|=,+*?<>]{1,20}(?<=[^\s])$");
            return expression.IsMatch(name);
        }

        // Verify that a variable name is valid
        public static bool IsValidVariableName(string name)
        {
            // The name must be 1 to 255 ASCII characters, start with a letter or digit, and
            // continue with letters, digits, underscores or hyphens. x-1 passes; _x and names with
            // non-ASCII letters fail.
            Regex expression = new Regex(@"^(?=^.{1,255}$)([A-Za-z0-9][A-Za-z0-9_-]*)$");
            return expression.IsMatch(name);
        }


        /************************** REGION :  ARGUMENTS CHECK **************************/
        #region ArgumentCheck

        /// <summary> Check that value is not null </summary>
        /// <param name="value"> value to check for null </param>
        /// <param name="parameterName"> user passed in paramter to check for </param>
        public static void ArgumentNotNull(object value, string parameterName)
        {
            if (value == null)
            {
                throw new ArgumentNullException(parameterName);
            }
        }

        /// <summary> Check that value is not null or empty </summary>
        /// <param name="value"> value to check for null or empty</param>
        /// <param name="parameterName"> user passed in paramter to check for </param>
        public static void ArgumentNotNullOrEmpty(string value, string parameterName)
        {
            // A null value gives ArgumentNullException, while an empty string gives
            // ArgumentException. Callers catching one type will not see the other.
            if (value == null)
            {
                throw new ArgumentNullException(parameterName);
            }
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException(String.Format("'{0}' cannot be empty.", parameterName), parameterName);
            }
        }

        /// <summary> Check that value is great than 0 </summary>
        /// <param name="value"> value to check for </param>
        /// <param name="parameterName"> user passed in paramter to check for </param>
        public static void ArgumentGreaterThanZero(int value, string parameterName)
        {
            if (value < 1)
            {
                throw new ArgumentException(String.Format("'{0}' must be greater than 0.", parameterName), parameterName);
            }
        }

        /// <summary> Check that value is not negative </summary>
        /// <param name="value"> value to check for  </param>
        /// <param name="parameterName"> user passed in paramter to check for </param>
        public static void ArgumentNotNegative(int value, string parameterName)
        {
            // Zero passes here, unlike ArgumentGreaterThanZero.
            if (value < 0)
            {
                throw new ArgumentException(String.Format("'{0}' must be greater than or equal to zero.", parameterName), parameterName);
            }
        }


        /// <summary> Check that value is not null or count == 0 </summary>
        /// <param name="value"> value to check for  </param>
        /// <param name="parameterName"> user passed in paramter to check for </param>
        public static void ArgumentNodeListCountGreaterThanZero(XmlNodeList value, string parameterName)
        {
            if (value == null)
            {
                throw new ArgumentNullException(parameterName);
            }
            // An empty but non-null list is rejected with ArgumentException rather than
            // ArgumentNullException.
            if (value.Count < 1)
            {
                throw new ArgumentException(String.Format("'{0}' count must be greater than 0.", parameterName), parameterName);
            }
        }

        /// <summary> Check that node is an element node </summary>
        /// <param name="node"> node type to check for </param>
        public static bool IsValidXmlElement(XmlNode node)
        {
            if (node == null)
            {
                return false;
            }
            // Text, comment, attribute and other non-element nodes all return false.
            if (node.NodeType == XmlNodeType.Element)
            {
                return true;
            }
            return false;
        }

        #endregion ArgumentCheck

    }
}
