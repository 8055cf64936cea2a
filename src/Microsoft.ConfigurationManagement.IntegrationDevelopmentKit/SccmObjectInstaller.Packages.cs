/*
 * Applies install, update and removal steps that are described in XML. The steps cover help-text
 * entries in the admin console's dialogshelpinfo.xml file, console folders, software distribution
 * packages and drivers. Each routine takes an XML node or node list plus an action of Create,
 * Update or Delete, checks its input and returns an InstallerReturnValue instead of throwing.
 * Folders, packages and drivers go through the shared Configuration Manager connection. Created
 * folders and drivers are recorded through WriteXmlLog, and AddPackageToFolder reads that record
 * back through GetObjectInstanceIdFromXml. Most failures on the Delete paths are logged and still
 * report Success, so one object that cannot be removed does not stop the others.
 */
using System;
using System.Xml;
using System.Resources;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using System.IO;
using Microsoft.ConfigurationManagement.AdminConsole.TaskSequenceEditor;
using Microsoft.ConfigurationManagement.AdminConsole.OSD;
using Microsoft.ConfigurationManagement.AdminConsole.DialogFramework;

namespace Microsoft.ConfigurationManagement.IntegrationDevelopmentKit
{
    public partial class SccmObjectInstaller
    {
        // Install or update help texts in the dialogshelpinfo.xml file
        private InstallerReturnValue UpdateDialogsHelpInfo(XmlNodeList helpUpdates)
        {
            // The outer try turns any exception thrown while processing into an Error result, such
            // as a failed save or a RemoveChild on a node that is not a direct child. Updates that
            // were saved before the exception stay on disk.
            try
            { 

                WriteLog(Properties.Resources.Installer_Section_MOF);

                // An empty list is rejected just like null, so callers get InvalidParameter rather
                // than a Success that did nothing.
                if (null == helpUpdates || (0 == helpUpdates.Count))
                {
                    WriteLog("helpUpdates parameter passed in to UpdateDialogsHelpInfo was null. Cannot continue.");
                    return InstallerReturnValue.InvalidParameter;
                }

                WriteLog("Found " + helpUpdates.Count + " changes to process.");

                // Each update runs on its own from start to finish: locate the file, back it up,
                // load it, change it and save it. Because the file is reloaded on every pass, an
                // update sees what earlier updates in the list already wrote. A failing update
                // returns at once and leaves the rest unprocessed.
                for (int i = 0; i < helpUpdates.Count; i++)
                {
                    WriteLog("Now processing update " + (i + 1) + " of " + helpUpdates.Count);

                    string className = IntegrationKitUtilities.GetXmlAttribute(helpUpdates[i], "ClassName");
                    string helpId = IntegrationKitUtilities.GetXmlAttribute(helpUpdates[i], "HelpId");
                    string actionToUse = IntegrationKitUtilities.GetXmlAttribute(helpUpdates[i], "Action");

                    // All three attributes are required. The first missing one ends the whole run
                    // with InvalidParameter, even if earlier updates have already been written to
                    // the file.
                    if (string.IsNullOrEmpty(className))
                    {
                        WriteLog("ClassName parameter in XML was null. Cannot continue.");
                        return InstallerReturnValue.InvalidParameter;
                    }
                    if (string.IsNullOrEmpty(helpId))
                    {
                        WriteLog("HelpId parameter in XML was null. Cannot continue.");
                        return InstallerReturnValue.InvalidParameter;
                    }
                    if (string.IsNullOrEmpty(actionToUse))
                    {
                        WriteLog("Action parameter in XML was null. Cannot continue.");
                        return InstallerReturnValue.InvalidParameter;
                    }
                    WriteLog("Action to perform: " + actionToUse);

                    // First, locate the AdminUI help XML file
                    // it will be in: {AdminUIInstallDir}\XmlStorage\Other\dialogshelpinfo.xml
                    string helpDir = IntegrationKitUtilities.GetConfigMgrRegistryStringValue("Setup", "UI Installation Directory");

                    // If that's not found, try the Configuration Manager 2007 location
                    if (string.IsNullOrEmpty(helpDir))
                    {
                        // When the "Setup" value is missing, the "Identification" installation
                        // directory is read and "\AdminUI" is appended. For example, an
                        // installation directory of C:\CM gives
                        // C:\CM\AdminUI\XmlStorage\Other\dialogshelpinfo.xml below.
                        helpDir = IntegrationKitUtilities.GetConfigMgrRegistryStringValue("Identification", "Installation Directory");
                        if (string.IsNullOrEmpty(helpDir))
                        {
                            WriteLog("Error! Admin UI directory was not found in the registry.");
                            return InstallerReturnValue.Error;
                        }
                        helpDir += "\\AdminUI";
                    }

                    // cmAdminUIDir holds the full path of the XML file, not a directory. The same
                    // value is used for the existence check, the backup, the load and every save.
                    string cmAdminUIDir = helpDir + "\\XmlStorage\\Other\\dialogshelpinfo.xml";

                    // Make sure it exists
                    if (!File.Exists(cmAdminUIDir))
                    {
                        WriteLog("Could not find the dialogshelpinfo.xml file! : " + cmAdminUIDir);
                        return InstallerReturnValue.Error;
                    }

                    // Backup the dialogshelpinfo.xml file
                    WriteLog("backing up the XML file: " + cmAdminUIDir);
                    // File.Copy is called without overwrite, so it throws once a .bak file already
                    // exists. That exception is only logged, and the existing backup is kept
                    // instead of being replaced by the current file.
                    try
                    {
                        File.Copy(cmAdminUIDir, cmAdminUIDir + ".bak");
                    }
                    catch (Exception bakException)
                    {
                        WriteLog("ERROR (non-fatal): Exception while backing up the dialogshelpinfo.xml file.\n" + bakException.StackTrace);
                        // Non-fatal error, so fall through
                    }

                    // Load the XML file...
                    WriteLog("Loading the XML file: " + cmAdminUIDir);
                    XmlDocument xmlCmAdminUIInfo = new XmlDocument();
                    // A file that cannot be read or parsed stops the run with Error. Nothing has
                    // been changed by this update yet, so the file is left as it was.
                    try
                    {
                        xmlCmAdminUIInfo.Load(cmAdminUIDir);
                    }
                    catch (Exception loadError)
                    {
                        WriteLog("ERROR: Could not load the dialogshelpinfo.xml file into an XMLDocument!\n" + loadError.StackTrace);
                        return InstallerReturnValue.Error;
                    }

                    WriteLog("Action to perform: " + actionToUse);
                    // Action matching ignores case. Any value other than Create, Delete or Update
                    // reaches the final else and returns Error without a log entry.
                    if (0 == string.Compare(actionToUse, "Create", StringComparison.OrdinalIgnoreCase))
                    {
                        WriteLog("Attempting to create a new element in the XML file");

                        // First, verify that this node doesn't already exist
                        XmlNode helpInfoNode = IntegrationKitUtilities.GetXmlNode(xmlCmAdminUIInfo, "//HelpInfo[DialogID='" + className + "']");
                        // The XPath matches a HelpInfo element whose DialogID child text equals
                        // the ClassName attribute. An existing entry counts as already installed
                        // and is skipped, so running the same Create twice leaves one entry, not
                        // two.
                        if (null != helpInfoNode)
                        {
                            // It already exists - nothing to do
                            WriteLog("Cannot create a new node - the node for this DialogId already exists. (non-fatal)");
                            // return success, because this is expected in repair installs
                            continue;
                        }

                        // Get a reference to the AllDialogsHelpInfo node
                        XmlNode allDialogsNode = IntegrationKitUtilities.GetXmlNode(xmlCmAdminUIInfo, "//AllDialogsHelpInfo");
                        // New entries must go under AllDialogsHelpInfo. A file without that
                        // element cannot be extended, so the run fails instead of appending the
                        // entry elsewhere.
                        if (null == allDialogsNode)
                        {
                            WriteLog("ERROR: Cannot locate the AllDialogsHelpInfo node! Cannot append new node!");
                            return InstallerReturnValue.Error;
                        }

                        // Now add the new node!
                        XmlElement newHelpIdNode = xmlCmAdminUIInfo.CreateElement("HelpInfo");
                        // The new entry has the shape HelpInfo containing DialogID (the class
                        // name) followed by HelpID (the help ID). Setting InnerText escapes any
                        // XML special characters in the values.
                        XmlElement dialogIdProperty = xmlCmAdminUIInfo.CreateElement("DialogID");
                        XmlElement dialogHelpIdProperty = xmlCmAdminUIInfo.CreateElement("HelpID");

                        dialogHelpIdProperty.InnerText = helpId;
                        dialogIdProperty.InnerText = className;

                        newHelpIdNode.AppendChild(dialogIdProperty);
                        newHelpIdNode.AppendChild(dialogHelpIdProperty);

                        // add the child node into the parent node
                        allDialogsNode.AppendChild(newHelpIdNode);

                        // Save the modified document
                        FileStream dialogsHelpOutput = new FileStream(cmAdminUIDir, FileMode.Truncate, FileAccess.Write, FileShare.ReadWrite, 8, true);
                        // FileMode.Truncate opens the existing file and empties it, and the whole
                        // document is then rewritten from OuterXml. The file was checked to exist
                        // above, so Truncate does not hit a missing file. Close flushes the writer
                        // and closes the underlying FileStream. Whitespace that XmlDocument.Load
                        // dropped is not restored.
                        StreamWriter sw = new StreamWriter(dialogsHelpOutput);

                        sw.Write(xmlCmAdminUIInfo.OuterXml);
                        sw.Close();

                        // Each successful branch saves the file on its own. A list of three Create
                        // updates therefore writes the file three times, once per update.
                        continue;
                    }
                    else if (0 == string.Compare(actionToUse, "Delete", StringComparison.OrdinalIgnoreCase))
                    {
                        // Unlike Update, a Delete for an entry that is not there counts as done,
                        // and processing moves on to the next update.
                        WriteLog("Attempting to delete an element in the XML file - //HelpInfo[DialogID='" + className + "']");

                        XmlNode helpNode = IntegrationKitUtilities.GetXmlNode(xmlCmAdminUIInfo, "//HelpInfo[DialogID='" + className + "']");

                        if (null == helpNode)
                        {
                            WriteLog("Cannot delete the node - the node for this DialogId does not exist. (non-fatal)");
                            // return success, because this is expected in repair installs
                            continue;
                        }

                        // Get a reference to the AllDialogsHelpInfo node
                        XmlNode allDialogsNode = IntegrationKitUtilities.GetXmlNode(xmlCmAdminUIInfo, "//AllDialogsHelpInfo");
                        if (null == allDialogsNode)
                        {
                            WriteLog("ERROR: Cannot locate the AllDialogsHelpInfo node! Cannot delete child node!");
                            return InstallerReturnValue.Error;
                        }

                        // RemoveChild only removes a direct child of AllDialogsHelpInfo. A
                        // matching HelpInfo nested deeper makes it throw, and the outer catch
                        // turns that into Error.
                        allDialogsNode.RemoveChild(helpNode);

                        // Save the modified document
                        FileStream dialogsHelpOutput = new FileStream(cmAdminUIDir, FileMode.Truncate, FileAccess.Write, FileShare.ReadWrite, 8, true);
                        StreamWriter sw = new StreamWriter(dialogsHelpOutput);

                        sw.Write(xmlCmAdminUIInfo.OuterXml);
                        sw.Close();

                        continue;
                    }
                    else if (0 == string.Compare(actionToUse, "Update", StringComparison.OrdinalIgnoreCase))
                    {
                        WriteLog("Attempting to modify an existing element in the XML file - //HelpInfo[DialogID='" + className + "']");
                        XmlNode helpNode = IntegrationKitUtilities.GetXmlNode(xmlCmAdminUIInfo, "//HelpInfo[DialogID='" + className + "']");

                        // Unlike Delete, Update treats a missing entry as a failure and stops the
                        // run with Error, because there is no HelpID to change.
                        if (null == helpNode)
                        {
                            WriteLog("Cannot edit the node - the node for this DialogId does not exist.");
                            return InstallerReturnValue.Error;
                        }

                        // Only the HelpID text of the existing entry is replaced; DialogID stays
                        // as it is. The entry must already have a HelpID child, otherwise the
                        // assignment throws and the outer catch returns Error.
                        XmlNode helpIDNode = IntegrationKitUtilities.GetXmlNode(helpNode, @"./HelpID");
                        helpIDNode.InnerText = helpId;

                        // Save the modified document
                        FileStream dialogsHelpOutput = new FileStream(cmAdminUIDir, FileMode.Truncate, FileAccess.Write, FileShare.ReadWrite, 8, true);
                        StreamWriter sw = new StreamWriter(dialogsHelpOutput);

                        sw.Write(xmlCmAdminUIInfo.OuterXml);
                        sw.Close();

                        continue;
                    }
                    else
                    {
                        return InstallerReturnValue.Error;
                    }
                }
                // Reached only after every update in the list was applied or skipped as already
                // done.
                return InstallerReturnValue.Success;
            }
            catch
            {

                WriteLog("Exception occurred in UpdateDialogsHelpInfo ");
                WriteLog(" ");
                return InstallerReturnValue.Error;
            }
        }
        // Process Folders
        private InstallerReturnValue ProcessFolder(XmlNode node, String action)
        {
            // Comment nodes in the folder list count as Success, so XML comments can sit among
            // folder definitions. Any other non-element node is rejected with InvalidParameter.
            if (false == IntegrationKitUtilities.IsValidXmlElement(node))
            {
                if(XmlNodeType.Comment == node.NodeType)
                {
                    // a comment
                    return InstallerReturnValue.Success;
                }
                WriteLog("node parameter passed in to ProcessFolder was not a valid XML element. Cannot continue.");
                return InstallerReturnValue.InvalidParameter;
            }

            // The connection is checked before any folder data is read, so a missing connection is
            // reported ahead of bad XML content.
            if (null == Connection)
            {
                WriteLog("Connection to Configuration Manager server is not valid. Cannot continue.");
                return InstallerReturnValue.ConnectionInvalid;
            }

            // The ID attribute is the key under which a created folder is recorded in the tracking
            // log. The other values come from child elements anywhere below the node, and only
            // Name and ObjectType are required.
            String name = IntegrationKitUtilities.GetXmlAttribute(node, "ID");
            string folderName = IntegrationKitUtilities.GetXmlNodeValue(node, ".//Name");
            string objectType = IntegrationKitUtilities.GetXmlNodeValue(node, ".//ObjectType");
            string parentFolder = IntegrationKitUtilities.GetXmlNodeValue(node, ".//ParentFolder");
            string folderSearch = IntegrationKitUtilities.GetXmlNodeValue(node, ".//SearchString");
            string newParentFolder = IntegrationKitUtilities.GetXmlNodeValue(node, ".//NewParentFolder");

            IntegrationKitUtilities.ContainerItemType containerType;
            int? parentFolderNodeID;

            if(String.IsNullOrEmpty(folderName))
            {
                return InstallerReturnValue.InvalidParameter;
            }

            if(String.IsNullOrEmpty(objectType))
            {
                return InstallerReturnValue.InvalidParameter;
            }

            try
            {
                // Enum.Parse is called with ignoreCase set to true, so "package" maps to
                // ContainerItemType.Package. Unknown names throw and are reported as
                // InvalidParameter.
                containerType = (IntegrationKitUtilities.ContainerItemType)Enum.Parse(typeof(IntegrationKitUtilities.ContainerItemType), objectType, true);
            }
            catch
            {
                WriteLog("Invalid objectType parameter specified during ProcessFolders: " + objectType);
                return InstallerReturnValue.InvalidParameter;
            }

            // A parent folder that GetParentFolderID cannot resolve falls back to node ID 0, the
            // root level, instead of failing.
            parentFolderNodeID = GetParentFolderID(parentFolder, containerType);
            if(false == parentFolderNodeID.HasValue)
            {
                parentFolderNodeID = 0; // folder at root level
            }

            WriteLog("Folder Name: " + folderName + " / Container Type: " + containerType);
            WriteLog("Action to perform: " + action);

            IResultObject consoleFolder = null;

            if(0 == String.Compare(action, "Create", StringComparison.OrdinalIgnoreCase))
            {
                // Create passes the resolved parent node ID and the optional SearchString. A null
                // result is reported as InvalidParameter.
                consoleFolder = IntegrationKitUtilities.CreateConsoleFolder(Connection, folderName, containerType, parentFolderNodeID.Value, folderSearch);
                if(null == consoleFolder)
                {
                    WriteLog("An error occurred while creating the folder.");
                    return InstallerReturnValue.InvalidParameter;
                }
                // Need to update in case we got an existing one
                folderName = IntegrationKitUtilities.GetROStringProperty(consoleFolder, "Name");
                // The logged name and ContainerNodeID come from the returned server object, not
                // from the XML values.
                int? containerNodeId = IntegrationKitUtilities.GetROIntegerProperty(consoleFolder, "ContainerNodeID");
                WriteLog("Successfully created the folder: " + folderName + " / ID = " + containerNodeId.Value);

                // Save the folder info for performing updates and deletions
                WriteXmlLog(NodeType.Folder, consoleFolder, name);
            }
            else if(0 == String.Compare(action, "Delete", StringComparison.OrdinalIgnoreCase))
            {
                // Delete the folder of this name
                WriteLog("Finding the folder on the Config Mgr server");
                // Delete looks the folder up by name, container type and the raw ParentFolder
                // text. It does not use the resolved parent node ID that Create uses.
                IResultObject folderObject = IntegrationKitUtilities.GetFolderByName(connection, folderName, containerType, parentFolder);
                if(null == folderObject)
                {
                    WriteLog("Could not locate the folder on the Config Mgr server. No need to delete.");
                    // A folder that cannot be found counts as already removed.
                    return InstallerReturnValue.Success;
                }
                int? containerNodeId = IntegrationKitUtilities.GetROIntegerProperty(folderObject, "ContainerNodeID");
                // If the folder object has no ContainerNodeID, nothing is deleted and the method
                // still ends in Success.
                if (containerNodeId.HasValue)
                {
                    WriteLog("Located the folder: " + folderName + " / ID = " + containerNodeId.Value);
                    WriteLog("Attempting to delete the folder.");
                    // A failed delete is logged but returns Success, so one folder that cannot be
                    // removed does not block removing the other objects.
                    if (false == IntegrationKitUtilities.DeleteConsoleFolder(connection, containerNodeId.Value))
                    {
                        WriteLog("Error deleting the folder. Skipping.");
                        return InstallerReturnValue.Success;
                    }
                    WriteLog("Deleted the folder : " + folderName);
                }
            }
            else if(0 == String.Compare(action, "Update", StringComparison.OrdinalIgnoreCase))
            {
                // Folders are left as they are on update
            }
            else
            {
                // For an unknown action the log shows the element name rather than the action
                // text, and InvalidParameter is returned.
                WriteLog("Invalid XML element name specified in ProcessFolders: " + node.Name);
                return InstallerReturnValue.InvalidParameter;
            }

            // Everything ok
            return InstallerReturnValue.Success;
        }

        // Create an SWD package
        private InstallerReturnValue ProcessSWDPackage(XmlNode packageNode, String action)
        {
            // Same rule as for folders: comment nodes are skipped with Success and other
            // non-element nodes are rejected.
            if (false == IntegrationKitUtilities.IsValidXmlElement(packageNode))
            {
                if(XmlNodeType.Comment == packageNode.NodeType)
                {
                    // a comment
                    WriteLog("Node was a comment - skipping.\n");
                    return InstallerReturnValue.Success;
                }
                WriteLog("node parameter passed in to ProcessFolder was not a valid XML element. Cannot continue.");
                return InstallerReturnValue.InvalidParameter;
            }

            if (null == Connection)
            {
                WriteLog("Connection to SCCM server is not valid. Cannot continue.");
                return InstallerReturnValue.ConnectionInvalid;
            }

            String name = IntegrationKitUtilities.GetXmlAttribute(packageNode, "ID");

            IResultObject newPackage = null;

            string packageName = IntegrationKitUtilities.GetXmlNodeValue(packageNode, ".//Name");
            string packageManufacturer = IntegrationKitUtilities.GetXmlNodeValue(packageNode, ".//Manufacturer");
            string packageDescription = IntegrationKitUtilities.GetXmlNodeValue(packageNode, ".//Description");
            string packageVersion = IntegrationKitUtilities.GetXmlNodeValue(packageNode, ".//Version");

            // Both the PkgSourcePath node and its text are handed to ParseRelativePath. This check
            // runs before the action is examined, so Update and Delete also fail with Error when
            // the path comes back empty.
            XmlNode nodeUsedForPath = IntegrationKitUtilities.GetXmlNode(packageNode, ".//PkgSourcePath");
            string packageSourcePath = IntegrationKitUtilities.GetXmlNodeValue(packageNode, ".//PkgSourcePath");
            packageSourcePath = ParseRelativePath(packageSourcePath, nodeUsedForPath);
            if (string.IsNullOrEmpty(packageSourcePath))
            {
                WriteLog("Error! packageSourcePath was null after parsing relative path!");
                return InstallerReturnValue.Error;
            }

            if (0 == String.Compare(action, "Create", StringComparison.OrdinalIgnoreCase))
            {
                // Create the package
                WriteLog("Adding package '" + packageName + "' to Configuration Manager");

                // Only Create requires the source directory to exist, because it is passed to
                // CreatePackage as the package source.
                if (!Directory.Exists(packageSourcePath))
                {
                    WriteLog("Error: Could not locate the packageSourcePath directory: " + packageSourcePath);
                    return InstallerReturnValue.Error;
                }

                // Exceptions from CreatePackage are written through WriteError with message, stack
                // trace, data and inner exception. They are then handled like a null result below,
                // so both cases end in Error.
                try {
                    newPackage = integrationUtils.CreatePackage(connection, packageName, packageDescription, packageSourcePath, packageManufacturer, packageVersion);
                }
                catch(Exception e) {
                    newPackage = null;
                    String exceptionString = e.Message + "\n" + e.StackTrace + "\n" + e.Data + "\n" + e.InnerException;
                    WriteError(exceptionString);
                }

                if (null == newPackage)
                {
                    WriteLog("Error! CreatePackage() did not return a valid object.");
                    return InstallerReturnValue.Error;
                }
                WriteLog("Package created successfully.");

                // After creation the package is placed in a console folder by
                // ProcessFolderTaskForObject. If that fails, Error is returned even though the
                // package already exists on the server.
                if (InstallerReturnValue.Success != ProcessFolderTaskForObject(packageNode, newPackage, IntegrationKitUtilities.ContainerItemType.Package))
                {
                    return InstallerReturnValue.Error;
                }
            }
            else if(0 == String.Compare(action, "Update", StringComparison.OrdinalIgnoreCase))
            {
                // Update leaves any existing package untouched and reports Success.
                return InstallerReturnValue.Success;
            }
            else if(0 == String.Compare(action, "Delete", StringComparison.OrdinalIgnoreCase))
            {
                // Delete the package
                     
                WriteLog("Package to delete: " + packageName);
                // The lookup uses the name, the SWDPackage type and the Version value from the
                // XML. A missing package counts as already removed.
                IResultObject packageObject = IntegrationKitUtilities.GetPackageByName(connection, packageName, IntegrationKitUtilities.PackageType.SWDPackage, packageVersion);
                if(null == packageObject)
                {
                    WriteLog("Could not locate package to delete. Skipping.");
                    return InstallerReturnValue.Success;
                }

                // Each failure from here on (no PackageID, failed delete) is logged and returns
                // Success, so an uninstall keeps going past a package it cannot remove.
                string packageId = IntegrationKitUtilities.GetROStringProperty(packageObject, "PackageID");
                if(String.IsNullOrEmpty(packageId))
                {
                    WriteLog("Error! Could not get package ID from the driver package. Skipping.");
                    return InstallerReturnValue.Success;
                }

                WriteLog("Located package to delete. PackageID = " + packageId);
                if (false == integrationUtils.DeletePackage(connection, packageId))
                {
                    WriteLog("Error! DeletePackage() returned an error. Skipping.");
                    return InstallerReturnValue.Success;
                }
                WriteLog("Package deleted successfully.");
                return InstallerReturnValue.Success;
                
            }
            else
            {
                WriteLog("Error! Invalid action used in ProcessSWDPackage(): " + action);
                return InstallerReturnValue.InvalidParameter;
            }

            // Reached only by a successful Create; every other branch returns earlier.
            return InstallerReturnValue.Success;
        }

        // Add the Package to a Folder
        private InstallerReturnValue AddPackageToFolder(string objectID, XmlNode objectNode, IntegrationKitUtilities.ContainerItemType containerType, XmlNode folderNode)
        {
            IResultObject newConsoleFolderItem;

            // objectID is the server ID of the object being filed. Without it there is nothing to
            // link to a folder, so the method stops with Error.
            if (String.IsNullOrEmpty(objectID))
            {
                WriteLog("Error! Package ID returned null from new package\n");
                return InstallerReturnValue.Error;
            }

            // OK, we have a package ID. Now process the "Folder" node to locate the name of the folder
            String name = IntegrationKitUtilities.GetXmlAttribute(objectNode, "ID");

            string folderName = String.Empty;
            string parentFolderName = String.Empty;

            // The folder name and its parent's name come from attributes on the folder node. A
            // missing parent name is allowed and passed on as it is.
            folderName = IntegrationKitUtilities.GetXmlAttribute(folderNode, "FolderName");
            parentFolderName = IntegrationKitUtilities.GetXmlAttribute(folderNode, "ParentContainerNode");

            if(String.IsNullOrEmpty(folderName))
            {
                WriteLog("Error! folder name in the 'AddToFolder' node was null!\n");
                return InstallerReturnValue.InvalidParameter;
            }

            WriteLog("Adding package to folder '" + folderName + "'");
            WriteLog("Folder parent name : '" + parentFolderName + "'");

            
            IResultObject folder = null; 
            int? folderContainerNodeId = null;

            // The tracking log from this installation is checked first. ProcessFolder records
            // created folders there under the Folder node's ID attribute, while the key used here
            // is the FolderName attribute. A value that is found is parsed as the integer
            // container node ID below.
            string objectIdOfFolder = GetObjectInstanceIdFromXml(folderName, NodeType.Folder);

            if (String.IsNullOrEmpty(objectIdOfFolder))
            {

                WriteLog("The folder was not installed as part of this installation. Looking for the folder name in the SCCM database.");
                // Otherwise the folder is searched for on the server by name, container type and
                // parent name. If it is not there, the object stays at the root and this still
                // counts as Success.
                folder = IntegrationKitUtilities.GetFolderByName(Connection, folderName, containerType, parentFolderName);
                if (null == folder)
                {
                    WriteLog("Folder name was not found in Config Manager. The package will be left in the root node.");
                    return InstallerReturnValue.Success;
                }

                folderContainerNodeId = IntegrationKitUtilities.GetROIntegerProperty(folder, "ContainerNodeID");
                if(false == folderContainerNodeId.HasValue)
                {
                    WriteLog("An error occurred while parsing the folder node ID. The value was null");
                    return InstallerReturnValue.InvalidParameter;
                }
            }
            else
            {
                int folderID = 0;
                // A tracked value that is not an integer, such as "abc", returns InvalidParameter;
                // "42" becomes folder node ID 42.
                if(false == int.TryParse(objectIdOfFolder, out folderID))
                {
                    WriteLog("An error occurred while parsing the folder node ID: " + objectIdOfFolder);
                    return InstallerReturnValue.InvalidParameter;
                }
                folderContainerNodeId = folderID;
            }

            WriteLog("Now writing the object to folder node ID: " + folderContainerNodeId.Value);

            // Creates the console folder item that links objectID to the folder node for the given
            // container type. A null result means no link was made.
            newConsoleFolderItem = IntegrationKitUtilities.CreateConsoleFolderItem(Connection, objectID, containerType, folderContainerNodeId.Value);
            if(null == newConsoleFolderItem)
            {
                WriteLog("CreateConsoleFolderItem() returned a null value");
                return InstallerReturnValue.Error;
            }
            WriteLog("Successfully saved the package in the folder.");

            //update tracking file
            WriteXmlLog(NodeType.Folder, newConsoleFolderItem, folderName);

            return InstallerReturnValue.Success;
        }

        /// <summary>
        /// Imports a driver, leaves it alone or removes it, depending on action. Create actions
        /// also run the node's category, driver package, folder and boot image tasks against the
        /// new driver.
        /// </summary>
        private InstallerReturnValue ProcessDriver(XmlNode driverNode, String action)
        {
            if (null == driverNode)
            {
                WriteLog("driverNode parameter passed in to ProcessDriver was null. Cannot continue.");
                return InstallerReturnValue.InvalidParameter;
            }

            // A driver node must have children, because the path and file names are read from
            // child elements.
            if (false == driverNode.HasChildNodes)
            {
                WriteLog("driverNode parameter passed in had no child nodes. Cannot continue.");
                return InstallerReturnValue.InvalidParameter;
            }

            if (string.IsNullOrEmpty(action))
            {
                WriteLog("action parameter passed in was null. Cannot continue.");
                return InstallerReturnValue.InvalidParameter;
            }

            // ID is the key under which an imported driver is written to the tracking log.
            String name = IntegrationKitUtilities.GetXmlAttribute(driverNode, "ID");
            XmlNode nodeUsedForPath = IntegrationKitUtilities.GetXmlNode(driverNode, "./DriverPath");
            string driverSourcePath = IntegrationKitUtilities.GetXmlNodeValue(driverNode, "./DriverPath");
            driverSourcePath = ParseRelativePath(driverSourcePath, nodeUsedForPath);
            string driverName = string.Empty;
            string driverFileName = string.Empty;
            IResultObject newDriver = null;
            IResultObject resultObject = null;

            // Only a leading backslash is checked, so \\server\share\drivers passes and C:\drivers
            // is rejected. The check applies to every action, including Delete.
            if (false == driverSourcePath.StartsWith(@"\"))
            {
                WriteLog("Error! Driver path must be in UNC format. Local directories are not permitted");
                return InstallerReturnValue.Error;
            }

            // Comparing only the first six characters lets both CreateFromInf and CreateFromOem
            // enter this branch. Update and Delete are exactly six characters long, so for them
            // the substring is the whole word.
            if (0 == String.Compare(action.Substring(0, 6), "Create", StringComparison.OrdinalIgnoreCase))  // remove the "From" part
            {
                // add the driver to the package...
                WriteLog("Creating the driver.");

                // Check the action at a higher resolution
                if (0 == String.Compare(action, "CreateFromInf", StringComparison.OrdinalIgnoreCase))
                {
                    // The INFFile element must be present and the file must exist under
                    // DriverPath. For example, \\server\drivers with net.inf is checked as
                    // \\server\drivers\net.inf. DriverName is read but not checked.
                    driverFileName = IntegrationKitUtilities.GetXmlNodeValue(driverNode, "INFFile");
                    if (string.IsNullOrEmpty(driverFileName))
                    {
                        WriteLog("ERROR: INF file name was blank in XML!");
                        return InstallerReturnValue.InvalidParameter;
                    }
                    driverName = IntegrationKitUtilities.GetXmlNodeValue(driverNode, "DriverName");
                    WriteLog("Importing a driver (INF) via : " + driverFileName);
                    WriteLog("Path to file: " + driverSourcePath);
                    if (!File.Exists(driverSourcePath + Path.DirectorySeparatorChar + driverFileName))
                    {
                        WriteLog("ERROR: INF file does not exist: " + driverSourcePath + Path.DirectorySeparatorChar + driverFileName);
                        return InstallerReturnValue.InvalidParameter;
                    }
                    newDriver = IntegrationKitUtilities.ImportInfDriver(Connection, driverSourcePath, driverFileName, driverName);
                }
                else if (0 == String.Compare(action, "CreateFromOem", StringComparison.OrdinalIgnoreCase))
                {
                    // Same flow as the INF import, but the file name is read from the OEMFile
                    // element and ImportOemDriver is called.
                    driverFileName = IntegrationKitUtilities.GetXmlNodeValue(driverNode, "OEMFile");
                    if (string.IsNullOrEmpty(driverFileName))
                    {
                        WriteLog("ERROR: OEM file name was blank in XML!");
                        return InstallerReturnValue.InvalidParameter;
                    }
                    driverName = IntegrationKitUtilities.GetXmlNodeValue(driverNode, "DriverName");
                    WriteLog("Importing a driver (OEM) via : " + driverFileName);
                    WriteLog("Path to file: " + driverSourcePath);
                    if (!File.Exists(driverSourcePath + Path.DirectorySeparatorChar + driverFileName))
                    {
                        WriteLog("ERROR: OEM file does not exist: " + driverSourcePath + Path.DirectorySeparatorChar + driverFileName);
                        return InstallerReturnValue.InvalidParameter;
                    }
                    newDriver = IntegrationKitUtilities.ImportOemDriver(Connection, driverSourcePath, driverFileName, driverName);
                }
                // Any other Create action, such as "CreateFromZip", leaves newDriver null and ends
                // here with Error, as does a failed import.
                if (null == newDriver)
                {
                    WriteLog("Import Driver returned a null value!");
                    return InstallerReturnValue.Error;
                }

                // The logged name is the display name the server assigned, not the DriverName from
                // the XML.
                driverName = IntegrationKitUtilities.GetROStringProperty(newDriver, "LocalizedDisplayName");
                WriteLog("Driver successfully imported : " + driverName);

                // Update tracking file
                WriteXmlLog(NodeType.Driver, newDriver, name);

                // The driver is recorded in the tracking log before the follow-up tasks, so it
                // stays recorded if one of them fails. The tasks run in this order: category,
                // driver package, folder, boot image. The first one that does not return Success
                // stops the method with Error, and the later tasks are not run.
                resultObject = newDriver;

                // Call the individual "DriverNodes" functions
                if (InstallerReturnValue.Success != ProcessCategoryTaskForDriver(driverNode, resultObject))
                {
                    return InstallerReturnValue.Error;
                }
                if (InstallerReturnValue.Success != ProcessDriverPackageTasksForDriver(driverNode, resultObject))
                {
                    return InstallerReturnValue.Error;
                }
                if (InstallerReturnValue.Success != ProcessFolderTaskForObject(driverNode, resultObject, IntegrationKitUtilities.ContainerItemType.Driver))
                {
                    return InstallerReturnValue.Error;
                }
                if (InstallerReturnValue.Success != ProcessBootImageTasksForDriver(driverNode, resultObject))
                {
                    return InstallerReturnValue.Error;
                }
            }
            else if (0 == String.Compare(action, "Update", StringComparison.OrdinalIgnoreCase))
            {
                // We aren't purging the driver when doing updates the normal (slow) way
                // If you need a forced update, ie update without a version number change, you must delete first (either manually or through the automated uninstaller)
                return InstallerReturnValue.Success;
            }
            else if (0 == String.Compare(action, "Delete", StringComparison.OrdinalIgnoreCase))
            {
                WriteLog("Removing the driver.");
                
                // The file to match comes from INFFile, or from OEMFile when INFFile is empty. If
                // both are empty there is nothing to match, and Success is returned.
                driverFileName = IntegrationKitUtilities.GetXmlNodeValue(driverNode, "INFFile");
                if (string.IsNullOrEmpty(driverFileName))
                {
                    WriteLog("INFFile was null. Trying OEMFile");
                    driverFileName = IntegrationKitUtilities.GetXmlNodeValue(driverNode, "OEMFile");
                }
                if (String.IsNullOrEmpty(driverFileName))
                {
                    WriteLog("OEMFile was null. Cannot continue");
                    return InstallerReturnValue.Success;
                }
                WriteLog("INFFile/OEMFile value: " + driverFileName);

                // The full file path is DriverPath combined with the file name. GetMatchingDriver
                // uses it to find the driver that was imported from that file.
                FileInfo fileToUse = new FileInfo(Path.Combine(driverSourcePath, driverFileName));
                if (null == fileToUse)
                {
                    WriteLog("Could not get INF file info. Cannot continue");
                    return InstallerReturnValue.Success;
                }

                // To find out whether we have already previously installed a driver via an INF, we need to do these processes against the provider:
                // 1. Get the list of drivers from the SMS_Driver Namespace
                // The properties you need to verify are CINFFile + ContentSourcePath
                // This will equal the INF path in a manual import

                IResultObject matchingDriver = IntegrationKitUtilities.GetMatchingDriver(connection, fileToUse);

                if (null == matchingDriver)
                {
                    WriteLog("Unable to find matching driver. Skipping.");
                    return InstallerReturnValue.Success;
                }
                // we those properties are identical with the INF file we are trying to delete, we need to enumerate and delete all of the CI_ID values from the SMS_Driver and SMS_DriverContent tables
                WriteLog("Matching driver returned to ProcessDriver().");

                // The driver's CI_ID identifies it for DeleteDriver. No match, no CI_ID or a
                // failed delete are all logged and return Success, so removing the other objects
                // continues.
                int? ciId = IntegrationKitUtilities.GetROIntegerProperty(matchingDriver, "CI_ID");

                if (!ciId.HasValue)
                {
                    WriteLog("Unable to find driver CI_ID. Skipping.");
                    return InstallerReturnValue.Success;
                } else
                {
                    WriteLog("Attempting to delete driver " + ciId.Value.ToString());
                    if (false == IntegrationKitUtilities.DeleteDriver(connection, ciId.Value))
                    {
                        WriteLog("Error while trying to delete the driver. Skipping.");
                        return InstallerReturnValue.Success;
                    }
                    WriteLog("Successfully deleted the driver.");
                    return InstallerReturnValue.Success;
                }

            }

            // Reached after a successful Create, and also for any action that is not a Create
            // action, Update or Delete, which therefore also reports Success.
            return InstallerReturnValue.Success;
        }
    }



}
