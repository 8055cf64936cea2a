using System;
using System.Xml;
using Microsoft.ConfigurationManagement.AdminConsole;
using Microsoft.ConfigurationManagement.AdminConsole.Schema;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using System.ComponentModel;
using System.IO;
using System.Data.SqlClient;
using Microsoft.ConfigurationManagement.AdminConsole.TSEditor.Resources;
using System.Diagnostics;
using System.Xml.XPath;
using System.Text.RegularExpressions;
using System.Resources;
using Microsoft.ConfigurationManagement.AdminConsole.WinForms;
using System.Windows.Forms;
using Microsoft.ConfigurationManagement.Common;
using Microsoft.ConfigurationManagement.IntegrationDevelopmentKit.Properties;
using Microsoft.ConfigurationManagement.DialogFramework;

namespace Microsoft.ConfigurationManagement.IntegrationDevelopmentKit
{
    /// <summary>
    /// This class does the boring work of consuming the XML data and allows the rest of
    /// the program to issue SMS commands without having to worry about the implementation
    /// specifics.
    /// </summary>
    public partial class SccmObjectInstaller
    {
        #region Private member functions

        /// <summary>
        /// For each ActionXmlInfo/Nodes entry, this removes the matching action, or for a group
        /// only the matching child action, from the custom action XML file. The file is deleted
        /// once no actions remain. An absent file or action is skipped rather than treated as an
        /// error, so removing twice still returns Success. The first failure returns at once and
        /// stops the remaining entries.
        /// </summary>
        private InstallerReturnValue RemoveCustomActionMenu(XmlNode node)
        {
            if (node == null)
            {
                WriteLog("Xml node passed in to AddCustomActionMenu was null. Cannot continue.");
                return InstallerReturnValue.InvalidParameter;
            }

            // First we need to determine which XML nodes need to be added.
            // If the caller specified nodes to be added, then delete these nodes,
            // otherwise remove all nodes found in the XML file.
            XmlNodeList childNodes = IntegrationKitUtilities.GetXmlNodeList(node, ".//ActionXmlInfo/Nodes");
            if (childNodes == null)
            {
                WriteLog("Custom action XML did not contain info about the custom action nodes (ActionXmlInfo). Cannot continue.");
                return InstallerReturnValue.InvalidParameter;
            }

            // Start iterating through each 
            foreach (XmlNode currentNode in childNodes)
            {
                // Get the content element since we need to check for None/Group/Standard types.
                XmlNode actionContentNode = IntegrationKitUtilities.GetXmlNode(node, ".//ActionXmlContent/ActionDescription");
                if (actionContentNode == null)
                {
                    WriteLog("Custom action XML did not contain info about the custom action XML file (ActionXmlContent). Cannot continue.");
                    return InstallerReturnValue.Error;
                }

                // Get the CustomActions directory. Create it if it doesn't exist.
                DirectoryInfo customActionDir = GetCustomActionDir(currentNode);
                if (customActionDir == null)
                {
                    WriteLog("Error! Could not get the path to the custom action XML directory.");
                    return InstallerReturnValue.Error;
                }

                // Now get the name of the XML file we need to remove the specified nodes from.
                string xmlFileName = IntegrationKitUtilities.GetXmlNodeValue(node, ".//FileName");
                if (xmlFileName == null)
                {
                    WriteLog("Could not get the file name of the action XML file. Cannot continue.");
                    return InstallerReturnValue.Error;
                }

                // Create a path to the file.
                string customActionFilePath = customActionDir + "\\" + xmlFileName;

                // The custom action file doesn't have to exist! We may be adding new nodes to it.
                if (File.Exists(customActionFilePath) == false)
                {
                    WriteLog("Custom actions XML file (" + customActionFilePath + ") does not exist. Skipping.");
                    continue;
                }

                // See if the specified nodes are already in the XML file.
                XmlDocument customActionDoc = new XmlDocument();

                try
                {
                    WriteLog("Loading the custom actions XML file (" + customActionFilePath + ").");
                    customActionDoc.Load(customActionFilePath);
                }
                catch (Exception ex)
                {
                    WriteLog("Exception occurred while trying to create open the custom action XML: " + customActionFilePath + "\n" + ex.Data);
                    return InstallerReturnValue.Exception;
                }

                // See if the nodes to process currently exist.
                XmlNodeList actionDescNodes = IntegrationKitUtilities.GetXmlNodeList(customActionDoc, "/ActionDescription");
                // A null node list is taken to mean the file holds no actions, so the whole file
                // goes.
                if (actionDescNodes == null)
                {
                    // The document has no action description nodes, so remove the file since we are removing
                    // all actions.
                    try
                    {
                        WriteLog("The file does not have any actions. Removing the file");
                        File.Delete(customActionFilePath);
                        // continue sits inside the try, so the rest of the body is skipped only
                        // when the delete succeeds. A failed delete returns Exception and abandons
                        // the remaining entries.
                        continue;
                    }
                    catch (Exception ex)
                    {
                        WriteLog("Exception occurred trying to delete the file: " + customActionFilePath + "\n" + ex.Data);
                        return InstallerReturnValue.Exception;
                    }
                }

                // There are existing ActionDescription nodes. Now getting the nodes to process.
                WriteLog("Custom action XML file exists and has ActionDescription nodes. Checking to see if this action exists.");
                string actionContentNodeName = IntegrationKitUtilities.GetXmlAttribute(actionContentNode, "DisplayName");
                if (string.IsNullOrEmpty(actionContentNodeName))
                {
                    WriteLog("Could not get the display name of the custom action to be removed. Cannot continue.");
                    return InstallerReturnValue.Error;
                }

                // Compose an expression for our node.
                XmlNode actionCommentNode = IntegrationKitUtilities.GetXmlNode(customActionDoc, "/ActionDescription[@DisplayName='" + actionContentNodeName + "']");
                if (actionCommentNode == null)
                {
                    WriteLog("The action does not currently exist in this XML file. No action needed.");
                    // Continue processing the nested action loop.
                    continue;
                }

                // Is this a group? If so, get the ActionGroup element. Singular items will have no child nodes.
                if (string.Compare(IntegrationKitUtilities.GetXmlAttribute(actionCommentNode, "Class"), "Group", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    // Get the child ActionDescription
                    XmlNode childActionContentNode = IntegrationKitUtilities.GetXmlNode(actionContentNode, "./ActionGroups/ActionDescription");
                    if (childActionContentNode == null)
                    {
                        WriteLog("This was a group but could not get the XML element for the child ActionDescription node. Cannot continue.");
                        return InstallerReturnValue.Error;
                    }

                    string childActionContentNodeName = IntegrationKitUtilities.GetXmlAttribute(childActionContentNode, "DisplayName");
                    if (string.IsNullOrEmpty(childActionContentNodeName))
                    {
                        WriteLog("Could not get the display name of the custom action child node to be removed. Cannot continue.");
                        return InstallerReturnValue.Error;
                    }

                    // This is a group, so examine the nested ActionGroup node for existing child nodes
                    XmlNode actionGroupsCommentNode = IntegrationKitUtilities.GetXmlNode(actionCommentNode, "./ActionGroups");
                    if (actionGroupsCommentNode == null)
                    {
                        WriteLog("This was a group but could not get the XML element for the ActionGroups node. Cannot continue.");
                        return InstallerReturnValue.Error;
                    }

                    // Now compose an expression for our child node
                    XmlNode childActionCommentNode = IntegrationKitUtilities.GetXmlNode(actionGroupsCommentNode, "./ActionDescription[@DisplayName='" + childActionContentNodeName + "']");
                    if (childActionCommentNode == null)
                    {
                        WriteLog("The action does not currently exist in this XML file. No action needed.");
                        // Continue processing the nested action loop.
                        continue;
                    }

                    // This child action node exists. Remove it.
                    WriteLog("Removing the action from the group.");
                    actionGroupsCommentNode.RemoveChild(childActionCommentNode);
                    // The file is saved right after the child is removed and before the group is
                    // checked. If deleting the file later fails, the child's removal is still on
                    // disk.
                    customActionDoc.Save(customActionFilePath);

                    // Now get the new child node list to see if there are no more child nodes
                    if (actionGroupsCommentNode.HasChildNodes == false)
                    {
                        // This was the only child node in the file. This group is no longer valid,
                        // so remove the group.
                        if (actionDescNodes.Count == 1)
                        {
                            // This was the only node in the XML file, so remove the file
                            try
                            {
                                WriteLog("The file does not have any remaining actions. Removing the file");
                                File.Delete(customActionFilePath);
                                continue;
                            }
                            catch (Exception ex)
                            {
                                WriteLog("Exception occurred trying to delete the file: " + customActionFilePath + "\n" + ex.Data);
                                return InstallerReturnValue.Exception;
                            }
                        }

                        // There are other nodes in the XML file so just remove this node from the file.
                        customActionDoc.RemoveChild(actionCommentNode);
                        customActionDoc.Save(customActionFilePath);
                    }
                }
                else
                {
                    // Singular item. Check to see if this is the only node in the XML file. If so, just
                    // delete the file else remove this action and save the file.
                    if (actionDescNodes.Count == 1)
                    {
                        // This was the only node in the XML file, so remove the file
                        try
                        {
                            WriteLog("The file does not have any remaining actions after removing this one. Removing the file");
                            File.Delete(customActionFilePath);
                            continue;
                        }
                        catch (Exception ex)
                        {
                            WriteLog("Exception occurred trying to delete the file: " + customActionFilePath + "\n" + ex.Data);
                            return InstallerReturnValue.Exception;
                        }
                    }
                    else
                    {
                        WriteLog("Removing the action.");
                        customActionDoc.RemoveChild(actionCommentNode);
                        customActionDoc.Save(customActionFilePath);
                    }
                }
            }   // end childNodes loop

            return InstallerReturnValue.Success;
        }

        /// <summary>
        /// This writes the form content into the Forms folder under Extensions, wrapped in an
        /// SmsFormData root, and replaces any existing file of the same name.
        /// </summary>
        private InstallerReturnValue AddCustomActionForm(XmlNode node)
        {
            if (IntegrationKitUtilities.IsValidXmlElement(node) == false)
            {
                WriteLog("node parameter passed in to ProcessCustomAction was not a valid XML element. Cannot continue.");
                return InstallerReturnValue.InvalidParameter;
            }

            DirectoryInfo extensionDir = GetExtensionsDir(node);
            if (extensionDir == null)
            {
                WriteLog("Error! Could not get the path to the Extensions directory.");
                return InstallerReturnValue.Error;
            }

            string formPath = extensionDir.FullName + @"Forms\";
            if (!string.IsNullOrEmpty(formPath))
            {
                // Create the directory if it doesn't exist.
                if (Directory.Exists(formPath) == false)
                {
                    Directory.CreateDirectory(formPath);
                    if (formPath == null)
                    {
                        WriteLog("Error! Could not find base Extensions directory at: " + formPath);
                        return InstallerReturnValue.Error;
                    }
                }
            }

            // Now get the XML element representing the content to add to the file.
            XmlNode formContentNode = IntegrationKitUtilities.GetXmlNode(node, ".//ActionFormContent/Form");
            if (formContentNode == null)
            {
                WriteLog("Could not get content XML for form. Cannot continue.");
                return InstallerReturnValue.Error;
            }

            // Now get the target XML filename
            string formXmlFilename = IntegrationKitUtilities.GetXmlNodeValue(node, ".//ActionFormInfo/FileName");
            if (string.IsNullOrEmpty(formXmlFilename))
            {
                WriteLog("Error! Could not get the target XML filename for the form XML.");
                return InstallerReturnValue.Error;
            }

            // Now delete the existing XML file if it exists.
            if (File.Exists(formPath + "\\" + formXmlFilename))
            {
                try
                {
                    File.Delete(formPath + "\\" + formXmlFilename);
                }
                catch (Exception ex)
                {
                    WriteLog("Exception occurred trying to delete the file: " + formPath + "\\" + formXmlFilename + "\n" + ex.Data);
                    return InstallerReturnValue.Exception;
                }
            }

            // The result looks like "<SmsFormData FormatVersion="1.0" xmlns="..."><Form
            // .../></SmsFormData>". The Form element's OuterXml is pasted in as text, with
            // whatever namespace declarations it carries.
            string formXml = @"<SmsFormData FormatVersion=""1.0"" xmlns=""http://schemas.microsoft.com/SystemsManagementServer/2005/03/ConsoleFramework"">";
            formXml += formContentNode.OuterXml.ToString();
            formXml += "</SmsFormData>";

            if (IntegrationKitUtilities.ExportTextFileNoDialog(formPath + "\\" + formXmlFilename, formXml) == false)
            {
                WriteLog("Could not create the custom action form XML file (" + formPath + "\\" + formXmlFilename + "). Cannot continue.");
                return InstallerReturnValue.Error;
            }

            return InstallerReturnValue.Success;
        }

        /// <summary>
        /// A missing form file counts as success, but a missing Forms directory is an Error. That
        /// Error makes a Delete in ProcessCustomAction fail after the menu entries are already
        /// removed.
        /// </summary>
        private InstallerReturnValue RemoveCustomActionForm(XmlNode node)
        {
            if (IntegrationKitUtilities.IsValidXmlElement(node) == false)
            {
                WriteLog("node parameter passed in to ProcessCustomAction was not a valid XML element. Cannot continue.");
                return InstallerReturnValue.InvalidParameter;
            }

            DirectoryInfo extensionDir = GetExtensionsDir(node);
            if (extensionDir == null)
            {
                WriteLog("Error! Could not get the path to the Extensions directory.");
                return InstallerReturnValue.Error;
            }

            string formPath = extensionDir.FullName + @"Forms\";
            // Unlike the add path, the directory is not created here.
            if (Directory.Exists(formPath) == false)
            {
                WriteLog("Error! Could not find base Extensions directory at: " + formPath);
                return InstallerReturnValue.Error;
            }

            // Now get the target XML filename
            string formXmlFilename = IntegrationKitUtilities.GetXmlNodeValue(node, ".//ActionFormInfo/FileName");
            if (string.IsNullOrEmpty(formXmlFilename))
            {
                WriteLog("Error! Could not get the target XML filename for the form XML.");
                return InstallerReturnValue.Error;
            }

            // Now delete the existing XML file if it exists.
            if (File.Exists(formPath + "\\" + formXmlFilename))
            {
                try
                {
                    File.Delete(formPath + "\\" + formXmlFilename);
                }
                catch (Exception ex)
                {
                    WriteLog("Exception occurred trying to delete the file: " + formPath + "\\" + formXmlFilename + "\n" + ex.Data);
                    return InstallerReturnValue.Exception;
                }
            }

            return InstallerReturnValue.Success;
        }

        /// <summary>
        /// The action name is matched without regard to case. Create adds the menu data and then
        /// the form. Delete removes them in the same order. An unknown action returns
        /// InvalidParameter.
        /// </summary>
        private InstallerReturnValue ProcessCustomAction(XmlNode node, string action)
        {
            if (IntegrationKitUtilities.IsValidXmlElement(node) == false)
            {
                // Comment nodes return Success so that a caller walking the child nodes is not
                // stopped by them.
                if (node.NodeType == XmlNodeType.Comment)
                {
                    // Not an element but a comment. Just skip it.
                    return InstallerReturnValue.Success;
                }

                WriteLog("node parameter passed in to ProcessCustomAction was not a valid XML element. Cannot continue.");
                return InstallerReturnValue.InvalidParameter;
            }

            string itemID = IntegrationKitUtilities.GetXmlAttribute(node, "ID");

            if (string.Compare(action, "Create", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Add the custom action XML elements to the Extensions\ActionDescriptions directory
                InstallerReturnValue ret = AddCustomActionMenu(node);
                // Every non-Success result is reported as Error. Steps already done are not
                // undone, so a failed form step leaves the menu entries in place.
                if (ret != InstallerReturnValue.Success)
                {
                    WriteLog("AddCustomActionMenu returned an error. Cannot continue.");
                    return InstallerReturnValue.Error;
                }

                WriteLog("Successfully added the custom action menu XML data.");

                // Add the custom action form XML 
                ret = AddCustomActionForm(node);
                if (ret != InstallerReturnValue.Success)
                {
                    WriteLog("AddCustomActionMenu returned an error. Cannot continue.");
                    return InstallerReturnValue.Error;
                }

                WriteLog("Successfully added the custom action form XML data.");
            }
            else if (string.Compare(action, "Delete", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Remove custom action form XML elements from the task sequence XML file
                InstallerReturnValue ret = RemoveCustomActionMenu(node);
                if (ret != InstallerReturnValue.Success)
                {
                    WriteLog("RemoveCustomActionMenu returned an error. Cannot continue.");
                    return InstallerReturnValue.Error;
                }

                WriteLog("Successfully removed the custom action menu XML data.");

                // Remove the custom action form XML (if existing)
                ret = RemoveCustomActionForm(node);
                if (ret != InstallerReturnValue.Success)
                {
                    WriteLog("RemoveCustomActionForm returned an error. Cannot continue.");
                    return InstallerReturnValue.Error;
                }

                WriteLog("Successfully removed the custom action menu XML data.");
            }
            else if (string.Compare(action, "Update", StringComparison.OrdinalIgnoreCase) == 0)
            {
            }
            else
            {
                WriteLog("Invalid XML element name specified in ProcessCustomAction: " + node.Name);
                return InstallerReturnValue.InvalidParameter;
            }

            return InstallerReturnValue.Success;
        }

        /// <summary>
        /// filePath comes back unchanged unless IsRelative parses as true and RelativeTo is set.
        /// null means a known base could not be resolved or an exception occurred, so callers must
        /// check for null. A null pathNode throws.
        /// </summary>
        private string ParseRelativePath(string filePath, XmlNode pathNode)
        {
            // Check params
            if (pathNode == null)
            {
                throw new ArgumentException(Resources.Error_InvalidParameter, "pathNode");
            }

            // Is this a relative path?
            string isRelative = IntegrationKitUtilities.GetXmlAttribute(pathNode, "IsRelative");
            if (string.IsNullOrEmpty(isRelative))
            {
                return (filePath);
            }

            bool isPathRelative;
            // bool.TryParse accepts only "true" or "false", ignoring case and surrounding
            // whitespace. Values like "1" or "yes" are treated as not relative.
            if (bool.TryParse(isRelative, out isPathRelative) == false)
            {
                return (filePath);
            }

            if (isPathRelative == false)
            {
                return (filePath);
            }

            // Get the 'RelativeTo' attribute
            string relToAttrib = IntegrationKitUtilities.GetXmlAttribute(pathNode, "RelativeTo");
            if (string.IsNullOrEmpty(relToAttrib))
            {
                return (filePath);
            }

            // Look it up
            try
            {
                string pathToParse = string.Empty;
                WriteLog("Path to file is relative to: '" + relToAttrib + "'");

                // Remove the leading backslash;
                if (filePath.StartsWith(@"\"))
                {
                    filePath = filePath.Substring(1);
                }

                // The switch compares strings ordinally, so RelativeTo must match a case label
                // exactly, including case.
                switch (relToAttrib)
                {
                    // Example: WaikRootDir=<WaikRootDirectory>
                    case "WaikRootDir":
                        pathToParse = GetWaikPath();
                        if (string.IsNullOrEmpty(pathToParse))
                        {
                            WriteLog("Error! WAIK directory not found!");
                            return null;
                        }
                        pathToParse += @"\";
                        break;

                    // Example: ConfigMgrLocalInstallDir=\CdLatest\SMSSETUP\TOOLS
                    case "ConfigMgrLocalInstallDir":
                        pathToParse = IntegrationKitUtilities.GetConfigMgrRegistryStringValue("Identification", "Installation Directory");
                        if (string.IsNullOrEmpty(pathToParse))
                        {
                            WriteLog("Error! ConfigMgrLocalInstallDir property value was not found in the registry.");
                            return (null);
                        }
                        pathToParse += @"\";
                        break;

                    // Example: AdminUILocalInstallDir=\CdLatest\AdminUI
                    case "AdminUILocalInstallDir":
                        // When the Identification value exists, "\AdminUI\" is appended to it. The
                        // Setup fallback is used as is with only a trailing backslash.
                        pathToParse = IntegrationKitUtilities.GetConfigMgrRegistryStringValue("Identification", "Installation Directory");
                        if (string.IsNullOrEmpty(pathToParse))
                        {
                            // If this is 2007, then try setup's value
                            WriteLog("'Installation Directory' value was not found in the registry. Trying 'UI Installation Directory'");
                            pathToParse = IntegrationKitUtilities.GetConfigMgrRegistryStringValue("Setup", "UI Installation Directory");
                            if (string.IsNullOrEmpty(pathToParse))
                            {
                                WriteLog("Error! 'UI Installation Directory' value was not found in the registry.");
                                return (null);
                            }
                            pathToParse += @"\";
                        }
                        else
                        {
                            // 2012 Installation directory does not include 'AdminUI'
                            pathToParse += @"\AdminUI\";
                        }
                        break;

                    // Example: SiteUncShare=\\smsserver\SMS_RTM\
                    case "SiteUncShare":
                        // siteCode and serverName are not locals. They are members of this class,
                        // so resolving SiteUncShare changes them for any later code that reads
                        // them.
                        siteCode = IntegrationKitUtilities.GetConfigMgrRegistryStringValue("Identification", "Site Code");
                        serverName = IntegrationKitUtilities.GetConfigMgrRegistryStringValue("Identification", "Site Server");
                        if (string.IsNullOrEmpty(siteCode) || string.IsNullOrEmpty(serverName))
                        {
                            WriteLog("Error! 'Site Code' and/or 'Server' property values were not found in the registry. Cannot determine value for 'SiteUncShare'");
                            return (null);
                        }

                        // For example, server "srv" and site code "ABC" with filePath "\Sources\x"
                        // give "\\srv\SMS_ABC\Sources\x", because the leading backslash was
                        // already stripped.
                        pathToParse = @"\\" + serverName + @"\SMS_" + siteCode + @"\";
                        break;

                    // Example: SystemDir=\System32
                    case "SystemDir":
                        pathToParse = Environment.SystemDirectory;
                        if (string.IsNullOrEmpty(pathToParse))
                        {
                            WriteLog("Error! Could not determine value for 'SystemDir'.");
                            return (null);
                        }
                        break;

                    // Example: SystemDrive=C:
                    case "SystemDrive":
                        pathToParse = Environment.GetEnvironmentVariable("SystemDrive");
                        if (string.IsNullOrEmpty(pathToParse))
                        {
                            WriteLog("Error! Could not determine value for 'SystemDrive'.");
                            return (null);
                        }
                        break;

                    // Example: SystemRoot=C:\Windows
                    case "SystemRoot":
                        pathToParse = Environment.GetEnvironmentVariable("SystemRoot");
                        if (string.IsNullOrEmpty(pathToParse))
                        {
                            WriteLog("Error! Could not determine value for 'SystemRoot'.");
                            return (null);
                        }
                        break;

                    // Example: ProgramFiles=C:\Program Files (x86)
                    case "ProgramFiles":
                        pathToParse = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                        if (string.IsNullOrEmpty(pathToParse))
                        {
                            WriteLog("Error! Could not determine value for 'ProgramFiles'.");
                            return (null);
                        }
                        break;

                    case "Temp":
                        pathToParse = Environment.GetEnvironmentVariable("TEMP");
                        if (string.IsNullOrEmpty(pathToParse))
                        {
                            WriteLog("Error! Could not determine value for 'Temp'.");
                            return (null);
                        }
                        break;
                }

                // An unrecognized RelativeTo value leaves pathToParse empty, so the caller gets
                // filePath with its leading backslash already stripped.
                if (string.IsNullOrEmpty(pathToParse))
                {
                    // Relative path was not translated. Just use it.
                    WriteLog("ParseRelativePath() is returning : " + filePath);
                    return filePath;
                }

                WriteLog("Relative path was translated to '" + pathToParse + filePath + "'");
                return (pathToParse + filePath);
            }
            catch
            {
                WriteLog("Error! Exception occurred while parsing the relative path.");
            }

            return (null);
        }

        /// <summary>
        /// This reads the provider ID of an object recorded in the install log by its ID attribute.
        /// It returns null when the type has no ID element mapped, when no entry exists, or when
        /// anything throws.
        /// </summary>
        private string GetObjectInstanceIdFromXml(string itemID, NodeType objectType)
        {
            if (string.IsNullOrEmpty(itemID))
            {
                throw new ArgumentException(Resources.Error_InvalidParameter, "itemID");
            }

            // Negative values are rejected. A value that is not a defined member gives a null name
            // from Enum.GetName and falls to the default case.
            if ((int)objectType < 0)
            {
                throw new ArgumentException(Resources.Error_InvalidParameter, "objectType");
            }

            try
            {
                // Create our XML query string
                string xmlTypeName = Enum.GetName(typeof(NodeType), objectType);
                string instanceId = string.Empty;
                // For example, NodeType Package with itemID "Pkg1" gives
                // "//Package[@ID='Pkg1']/PackageID".
                string xmlQueryString = @"//" + xmlTypeName + @"[@ID='" + itemID + "']";

                switch (xmlTypeName)
                {
                    case "Folder":
                        {
                            xmlQueryString += @"/ContainerNodeID";
                        }
                        break;

                    case "Advertisement":
                        {
                            xmlQueryString += @"/AdvertisementID";
                        }
                        break;

                    case "Driver":
                    case "SoftwareUpdate":
                    case "DcmBaseline":
                    case "DcmConfigurationItem":
                        {
                            xmlQueryString += @"/CI_UniqueID";
                        }
                        break;

                    case "OSImagePackage":
                    case "DriverPackage":
                    case "BootImagePackage":
                    case "Package":
                    // This label matches only if NodeType has a member with exactly this name.
                    case "SMS_TaskSequencePackage":
                        {
                            xmlQueryString += @"/PackageID";
                        }
                        break;

                    case "Query":
                        {
                            xmlQueryString += @"/QueryID";
                        }
                        break;

                    case "Report":
                        {
                            xmlQueryString += @"/ReportID";
                        }
                        break;

                    case "DriverCategory":
                        {
                            xmlQueryString += @"/CategoryInstance_UniqueID";
                        }
                        break;

                    case "Collection":
                        {
                            xmlQueryString += @"/CollectionID";
                        }
                        break;

                    case "TaskSequence":
                        {
                            // Since we are logging the package and not the sequence, the collection object will
                            // never be stored as a TaskSequence object. Tasksequence objects will be stored in
                            // TSPackage objects.
                            xmlQueryString = null;
                        }
                        break;

                    default:
                        {
                            // This is an unknown type
                            xmlQueryString = null;
                        }
                        break;
                }

                // Any exception from the lookup is turned into null by the catch below.
                instanceId = IntegrationKitUtilities.GetXmlNodeValue(InstalledComponentsXml, xmlQueryString);

                if (string.IsNullOrEmpty(instanceId))
                {
                    // Couldn't find the instance id of the parent object
                    return null;
                }

                return instanceId;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The install log from this run is checked first, treating the name as an entry ID. Only
        /// if no entry is found is ConfigMgr searched, treating the same string as a folder name.
        /// An empty name returns null without a lookup.
        /// </summary>
        private int? GetParentFolderID(string parentFolderName, IntegrationKitUtilities.ContainerItemType containerNodeType)
        {
            int? returnFolderId = null;

            if (string.IsNullOrEmpty(parentFolderName) == false)
            {
                // The enum value is concatenated as its member name, giving for example
                // "//Folder[@ID='Drivers']".
                string xmlQueryString = @"//" + NodeType.Folder + @"[@ID='" + parentFolderName + "']";
                WriteLog("Looking up parent folder in the Install Log XML: " + xmlQueryString);
                XmlNode folderNode = IntegrationKitUtilities.GetXmlNode(InstalledComponentsXml, xmlQueryString); ;
                if (folderNode == null)
                {
                    // This folder name is an invalid ID in the XML. Check the config manager database
                    WriteLog("Parent folder specified was not found in the XML log from this installation: " + parentFolderName);
                    IResultObject folder = IntegrationKitUtilities.GetFolderByName(Connection, parentFolderName, containerNodeType, null);
                    if (folder == null)
                    {
                        // This driver does not specify a valid parent folder ID.
                        WriteLog("Parent folder specified was not found during ProcessFolders: " + parentFolderName);
                        returnFolderId = null;
                    }

                    // Check to see if this folder exists in the DB
                    returnFolderId = folder == null ? null : IntegrationKitUtilities.GetROIntegerProperty(folder, "ContainerNodeID");
                    if (returnFolderId == null)
                    {
                        WriteLog("Folder ID for parent driver name " + parentFolderName + " was not found!");
                        returnFolderId = null;
                    }
                }
                else
                {
                    WriteLog("Parent folder found in the XML log from this installation");

                    // This folder name is a valid ID in the XML. Get the container id out of the XML.
                    string containerNodeId = IntegrationKitUtilities.GetXmlNodeValue(folderNode, "ContainerNodeID");
                    if (string.IsNullOrEmpty(containerNodeId))
                    {
                        WriteLog("Error! Parent folder node did not contain a folder ID!");
                        returnFolderId = null;
                    }

                    int containerId = 0;
                    // int.TryParse fails on null or empty input, so a missing ContainerNodeID also
                    // ends in null.
                    if (int.TryParse(containerNodeId, out containerId) == false)
                    {
                        WriteLog("Error! Parent folder node had a folder ID but it could not be parsed as an integer!");
                        returnFolderId = null;
                    }
                    else
                    {
                        WriteLog("Parent folder node has a folder ID of " + containerId);
                        returnFolderId = containerId;
                    }
                }
            }

            return returnFolderId;
        }

        /// <summary>
        /// The result is a detached TopElement owned by InstalledComponentsXml, with one child per
        /// property named after it and carrying a Type attribute. null means the object had no
        /// properties or an exception occurred.
        /// </summary>
        private XmlNode CreateXmlFromObject(IResultObject itemObject)
        {
            try
            {
                if (itemObject == null)
                {
                    throw new ArgumentException("itemObject", Resources.Error_InvalidParameter);
                }

                // The element is created by InstalledComponentsXml so that WriteXmlLog can append
                // its children straight into that document. AppendChild throws when a node belongs
                // to a different XmlDocument.
                XmlElement topNode = InstalledComponentsXml.CreateElement("TopElement");

                // We need to convert the object to XML with all of its property data
                itemObject.AutoCommit = true;
                itemObject.AutoRefresh = true;
                // The object is refreshed from the provider before its property values are read.
                itemObject.Get();

                foreach (string propertyName in itemObject.PropertyNames)
                {
                    XmlElement propertyElement = InstalledComponentsXml.CreateElement(propertyName);

                    // Check for object collections. We don't want to embed huge blocks of data as that can
                    // make the XML unparseable from the .Net XML reader. Limit the length of any data and end
                    // with "etc". Hopefully the type name will be enough for identification purposes.
                    // For example, when dealing with collections, we need to store the actual collection
                    // object IDs so we can later manually move embedded collection members into the proper
                    // folders during re-install.
                    if ((itemObject[propertyName].IsArray == true) || (string.Compare(itemObject[propertyName].GetType().ToString(),
                        "IResultObject", StringComparison.OrdinalIgnoreCase) == 0))
                    {
                        propertyElement.InnerText = "[CONTAINS EMBEDDED ARRAY OF ITEMS]";
                    }

                    // Switch on the property type
                    ManagementClassPropertyDescription.TypeOfData objectType = itemObject[propertyName].DataType;
                    string objectTypeName = Enum.GetName(typeof(ManagementClassPropertyDescription.TypeOfData), objectType);
                    // A failure converting one property is swallowed so the remaining properties
                    // are still logged. The element is still given its Type attribute and
                    // appended, possibly with no text.
                    try
                    {
                        switch (objectType)
                        {
                            // String data
                            case ManagementClassPropertyDescription.TypeOfData.eString:
                                {
                                    string stringValue = itemObject[propertyName].StringValue;
                                    if ((string.IsNullOrEmpty(stringValue) == false) && (stringValue.Contains("<")))
                                    {
                                        propertyElement.InnerText = "<![CDATA[" + stringValue + "]]>";
                                    }
                                    else
                                    {
                                        propertyElement.InnerText = stringValue;
                                    }
                                }
                                break;

                            // Integer data
                            case ManagementClassPropertyDescription.TypeOfData.eDuration:
                            case ManagementClassPropertyDescription.TypeOfData.eInt32:
                            case ManagementClassPropertyDescription.TypeOfData.eInt64:
                            case ManagementClassPropertyDescription.TypeOfData.eUInt32:
                                {
                                    propertyElement.InnerText = itemObject[propertyName].IntegerValue.ToString();
                                }
                                break;

                            // Boolean data
                            case ManagementClassPropertyDescription.TypeOfData.eBool:
                                {
                                    propertyElement.InnerText = itemObject[propertyName].BooleanValue.ToString();
                                }
                                break;

                            // DateTime data
                            case ManagementClassPropertyDescription.TypeOfData.eDateTime:
                                {
                                    // DateTime.ToString uses the current culture, so the same
                                    // value is written differently on machines with different
                                    // regional settings.
                                    propertyElement.InnerText = itemObject[propertyName].DateTimeValue.ToString();
                                }
                                break;

                            default:
                                {
                                    WriteLog("\n\n-----------------------------------------------------------------\n\n");
                                    WriteLog("  Unknown data type in object property: " + objectType.ToString());
                                    WriteLog("  Property name: '" + propertyName + "' ");
                                    WriteLog("\n\n---------------------------------------------------------------------\n\n");
                                }
                                break;
                        }   // end switch
                    }
                    catch (Exception)
                    {
                    }

                    // Append the type
                    propertyElement.SetAttribute("Type", objectTypeName);

                    // Append the snippet to the TopElement
                    topNode.AppendChild(propertyElement);
                }

                // The XML tree is built on the heap and is still functional at this point. When it leaves the
                // method, it will go out of scope and the XML tree will be deleted from the heap.
                // Returning the root node so the caller can do whatever it needs with this data.
                XmlNode returnNode = topNode;
                // An object with no properties gives null, the same result as an exception.
                if (returnNode.HasChildNodes == false)
                {
                    // Something went wrong
                    return null;
                }

                return returnNode;
            }
            catch (SmsQueryException ex)
            {
                WriteLog("Exception occurred in CreateXmlFromObject() : " + ex.ExtendStatusErrorCode + "\n" +
                    ex.Details + "\n" + ex.Data + "\n" + ex.TargetSite + "\n" + ex.InnerException + "\n" + ex.Message + "\n" + ex.StackTrace);
                return null;
            }
            catch (Exception ex)
            {
                WriteLog("Exception occured in CreateXmlFromObject().\n" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// This records the object under InstallationLog as an element named after its NodeType and
        /// keyed by its ID attribute, replacing an earlier entry with the same type and ID. Any
        /// missing input just logs and returns without changing the document.
        /// </summary>
        private void WriteXmlLog(NodeType nodeType, IResultObject nodeObject, string objectID)
        {
            // Find the insertion point
            XmlNode installLoggingNode = IntegrationKitUtilities.GetXmlNode(InstalledComponentsXml, @"//" + "InstallationLog");
            if (installLoggingNode == null)
            {
                WriteLog("InstalledComponentsXml not found");
                return;
            }

            if (string.IsNullOrEmpty(objectID))
            {
                WriteLog("objectID was null");
                return;
            }

            if (nodeObject == null)
            {
                WriteLog("nodeObject was null");
                return;
            }

            string typeName = Enum.GetName(typeof(NodeType), nodeType);
            XmlElement newElement = InstalledComponentsXml.CreateElement(typeName);
            // Lookups in this file find logged objects by this ID attribute.
            newElement.SetAttribute("ID", objectID);

            XmlNode newNode = newElement;
            XmlNode folderDataNodes = CreateXmlFromObject(nodeObject);
            if (folderDataNodes == null)
            {
                WriteLog("The node returned from CreateXmlFromObject() was invalid. \n\n");
                return;
            }

            if (folderDataNodes.HasChildNodes == false)
            {
                WriteLog("The node returned from CreateXmlFromObject() was invalid. It had no child nodes\n\n");
                return;
            }

            // AppendChild moves a node out of its old parent, so the child list shrinks on every
            // pass and the first child is always the next one to move. A foreach over ChildNodes
            // would skip every other node as the list changes under it.
            while (folderDataNodes.ChildNodes.Count > 0)
            {
                newNode.AppendChild(folderDataNodes.ChildNodes[0]);
            }

            // See if this node already exists. If so, update it.
            string xPathQueryString = @"//" + typeName + @"[@ID='" + objectID + "']";
            XmlNode existingFolderNode = IntegrationKitUtilities.GetXmlNode(installLoggingNode, xPathQueryString);
            if (existingFolderNode == null)
            {
                // Node does not exist yet. Append it
                installLoggingNode.AppendChild(newElement);
            }
            else
            {
                // Node already exists. Update it
                installLoggingNode.ReplaceChild(newNode, existingFolderNode);
            }
        }

        /// <summary>
        /// This returns the element WriteXmlLog stored for this type and ID, or null when there is
        /// none.
        /// </summary>
        private XmlNode LookupObjectFromXmlLog(NodeType nodeType, string objectID)
        {
            XmlNode installLoggingNode = IntegrationKitUtilities.GetXmlNode(InstalledComponentsXml, @"//" + "InstallationLog");
            if (installLoggingNode == null)
            {
                WriteLog("Error! LookupObjectFromXmlLog(): InstalledComponentsXml object was null!");
                return null;
            }

            string typeName = Enum.GetName(typeof(NodeType), nodeType);

            // See if this node exists.
            string xPathQueryString = @"//" + typeName + @"[@ID='" + objectID + "']";
            XmlNode existingFolderNode = IntegrationKitUtilities.GetXmlNode(installLoggingNode, xPathQueryString);
            if (existingFolderNode == null)
            {
                // Node does not exist.
                WriteLog(@"//" + typeName + @"[@ID='" + objectID + "']" + "  was not found in the installed components list");
                return null;
            }

            WriteLog("Found the Xml node in the installed components list. Returning.");
            return existingFolderNode;
        }
        #endregion
    }
}
