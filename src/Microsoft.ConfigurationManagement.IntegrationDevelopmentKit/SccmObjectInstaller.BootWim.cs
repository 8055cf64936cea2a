using System;
using System.Xml;
using System.IO;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using System.Collections.Generic;
using System.Diagnostics;

namespace Microsoft.ConfigurationManagement.IntegrationDevelopmentKit
{
    public partial class SccmObjectInstaller
    {
        #region boot images

        /// <summary>
        /// Shared by both creation paths. The order matters: the target folder and any old target
        /// file are handled first, then the copy, the mount, the edits, the committing unmount, the
        /// export, and only then the site object. Returns InvalidParameter for a bad node or a null
        /// source, ConnectionInvalid without a Connection, Error when any file, tool or site step
        /// fails, and Success once the package is committed and its folder step succeeds.
        /// </summary>
        private InstallerReturnValue CreateBootWim(XmlNode bootImageNode, FileInfo sourceWim)
        {
            // A comment node returns Success, so a caller walking a node list passes over XML
            // comments. Any other node that is not a valid element stops the method with
            // InvalidParameter.
            if (!IntegrationKitUtilities.IsValidXmlElement(bootImageNode))
            {
                if (bootImageNode.NodeType == XmlNodeType.Comment)
                {
                    WriteLog("Node was a comment - skipping.\n");
                    return InstallerReturnValue.Success;
                }
                else
                {
                    WriteLog("CreateBootWim: node parameter passed in to ProcessBootImagePackage was not a valid XML element. Cannot continue.");
                    return InstallerReturnValue.InvalidParameter;
                }
            }

            if (sourceWim == null)
            {
                WriteLog("CreateBootWim: Source WIM file parameter was invalid.)");
                return InstallerReturnValue.InvalidParameter;
            }

            WriteLog("CreateBootWim: Source WIM file : " + sourceWim.FullName);

            // Checked before any file work, so nothing is copied or mounted when the package could
            // not be created afterwards.
            if (Connection == null)
            {
                WriteLog("Connection to SCCM server is not valid. Cannot continue.");
                return InstallerReturnValue.ConnectionInvalid;
            }

            // The WAIK path is only checked and logged here, as a precondition for the mount,
            // package and export tools used further down.
            string waikPath = GetWaikPath();
            if (string.IsNullOrEmpty(waikPath))
            {
                WriteLog("CreateBootWim: Error! Could not get the path to the WAIK utilities.");
                return InstallerReturnValue.Error;
            }
            WriteLog("CreateBootWim: path to WAIK: " + waikPath);

            // localInstallPath and uncMatchStr are used as a pair, in both directions. Example:
            // serverName "SRV" and siteCode "ABC" give "\\SRV\SMS_ABC", which maps to a local
            // directory such as "D:\SMS".
            string localInstallPath = IntegrationKitUtilities.GetConfigMgrRegistryStringValue("Identification", "Installation Directory");
            string uncMatchStr = "\\\\" + serverName + "\\SMS_" + siteCode;

            //  Get the values from the bootImage node

            string imageVersion = IntegrationKitUtilities.GetXmlNodeValue(bootImageNode, ".//Version");

            // The architecture is normalised before use: "x64" in any case becomes "amd64", and
            // any value that IsWaikArchStringValid rejects, including an empty one, becomes "x86".
            string imageArch = IntegrationKitUtilities.GetXmlNodeValue(bootImageNode, ".//Architecture");
    
            if (string.Compare(imageArch,"x64",StringComparison.OrdinalIgnoreCase) == 0)
                imageArch = "amd64";
            else if (!IsWaikArchStringValid(imageArch))
                imageArch = "x86";


            // ImageIndex selects the image inside the WIM for the mount, the export and the
            // package. Text that does not parse, such as "" or "abc", becomes 1, while "2" stays
            // 2.
            string strIndex = IntegrationKitUtilities.GetXmlNodeValue(bootImageNode, ".//ImageIndex");

            int waimImageIndex = 0;
            if (!int.TryParse(strIndex, out waimImageIndex))
                waimImageIndex = 1;


            string newWimPath = IntegrationKitUtilities.GetXmlNodeValue(bootImageNode, ".//ImageImportPath");

            XmlNode impPathNode = IntegrationKitUtilities.GetXmlNode(bootImageNode, ".//ImageImportPath");

            // ParseRelativePath resolves the ImageImportPath text using impPathNode as context. An
            // empty result aborts before any directory or file is touched.
            newWimPath = ParseRelativePath(newWimPath, impPathNode);

            if (string.IsNullOrEmpty(newWimPath))
            {
                WriteLog("CreateBootWim: Error! newWimPath was null after parsing relative path!\n");
                return InstallerReturnValue.Error;
            }
            else if (newWimPath.StartsWith(uncMatchStr, StringComparison.OrdinalIgnoreCase))
            {
                // Only a path beginning with the site share is rewritten. Example:
                // "\\SRV\SMS_ABC\OSD\boot\x.wim" with localInstallPath "D:\SMS" becomes
                // "D:\SMS\OSD\boot\x.wim", so file operations run against the local disk.
                WriteLog("CreateBootWim: Converting the UNC path to a local path");
                newWimPath = newWimPath.Replace(uncMatchStr, localInstallPath);
            }


            WriteLog("CreateBootWim: Path to new WIM file after copy: " + newWimPath);

            // make sure the mount and WIM file paths are created
            int lastBackslashIndex = newWimPath.LastIndexOf("\\");
            // Keeps everything before the last backslash. Example: "D:\SMS\OSD\boot.wim" gives
            // "D:\SMS\OSD". The path must contain a backslash; otherwise LastIndexOf returns -1
            // and Substring throws ArgumentOutOfRangeException, which no handler here catches.
            string importPath = newWimPath.Substring(0, lastBackslashIndex);

            if (!Directory.Exists(importPath))
            {
                try
                {
                    Directory.CreateDirectory(importPath);
                }
                catch (Exception e)
                {
                    WriteLog("CreateBootWim: Exception occurred while creating the directory for the WIM file." + e.StackTrace);
                    return InstallerReturnValue.Error;
                }
            }

            // An existing target is renamed to "<name>.old" so the export below writes to a free
            // name. Example: boot.wim becomes boot.wim.old, and MoveOldWimFile first removes any
            // earlier .old file.
            if (File.Exists(newWimPath))
            {
                if (MoveOldWimFile(newWimPath, newWimPath + ".old") != InstallerReturnValue.Success)
                {
                    WriteLog("CreateBootWim: An error occurred while renaming the old WIM file: " + newWimPath);
                    return InstallerReturnValue.Error;
                }
            }

            // temp.wim sits in the same folder as the final WIM, and its own folder later yields
            // the mount path. A leftover temp.wim is deleted first; if it is locked, DeleteWimFile
            // tries to unmount the neighbouring "temp" folder.
            string tempFilePath = Path.Combine(importPath, "temp.wim");

            if (File.Exists(tempFilePath))
            {
                if (DeleteWimFile(tempFilePath) != InstallerReturnValue.Success)
                {
                    WriteLog("CreateBootWim: An error occurred while deleting the old temp.wim file: " + tempFilePath);
                    return InstallerReturnValue.Error;
                }
            }

            //  Copy the winpe.wim to temp.wim

            FileInfo tempWimFile;
            try
            {
                WriteLog("CreateBootWim: Copying WAIK boot.wim to new file.");
                WriteLog("CreateBootWim: Source: " + sourceWim.FullName);
                WriteLog("CreateBootWim: Dest  : " + tempFilePath);
                // The copy is overwritten if present. Only the copy is mounted and changed, so the
                // source WIM stays as it was.
                tempWimFile = sourceWim.CopyTo(tempFilePath, true);
                if (tempWimFile == null)
                {
                    WriteLog("CreateBootWim: Error! Could not copy the WIM file.");
                    return InstallerReturnValue.Error;
                }
                else
                {
                    WriteLog("CreateBootWim: WIM file copied successfully to " + tempWimFile.FullName);
                }
            }
            catch (Exception e)
            {
                WriteLog("CreateBootWim: Exception occurred while copying the WIM file.\n\n" + e.Message + "\n" + e.StackTrace + "\n" + e.InnerException + "\n" + e.Data);
                return InstallerReturnValue.Error;
            }

            // The mount folder is "<import folder>\temp", the same place DeleteWimFile and
            // MoveOldWimFile unmount when a file is locked.
            string mountPath = Path.Combine(tempWimFile.DirectoryName, "temp");

            WriteLog("CreateBootWim: Mount path : " + mountPath);

            // The system root is read from the WIM information of the copy before mounting. It is
            // then joined to the mount path to check that the mount produced the expected Windows
            // tree.
            string sysRoot = GetWimSystemRoot(tempWimFile.FullName);
            if (string.IsNullOrEmpty(sysRoot))
            {
                WriteLog("CreateBootWim: Error! Could not locate system directory from WIM info");
                return InstallerReturnValue.Error;
            }

            string sysRootPath = Path.Combine(mountPath, sysRoot);

            WriteLog("CreateBootWim: Windows system dir in mount path : " + sysRootPath);


            WriteLog("CreateBootWim: Mounting the WIM file: " + tempWimFile.FullName);

            //   Do the WAIK mount

            var returnCode = MountWimFile(tempWimFile.FullName, mountPath, waimImageIndex);
            // MountWimFile reports through an int code; any value other than 0 counts as failure.
            if (returnCode != 0)
            {
                WriteLog("CreateBootWim: Error [" + returnCode + "] occurred while trying to mount the WIM file "+tempWimFile.FullName);
                return InstallerReturnValue.Error;
            }

            // A successful mount that lacks the system directory is treated as the wrong image or
            // index.
            if (!Directory.Exists(sysRootPath))
            {
                WriteLog("CreateBootWim: Error! Windows system directory (" + sysRootPath + ") was not found in mounted image");
                return InstallerReturnValue.Error;
            }

            WriteLog("CreateBootWim: Windows System dir found in mounted image.");

            // AddPackage nodes are applied in document order. A missing list skips this block, but
            // an empty package name stops the whole method.
            XmlNodeList pkgNodeList = IntegrationKitUtilities.GetXmlNodeList(bootImageNode, ".//AddPackage");
            if (pkgNodeList != null)
            {
                WriteLog("CreateBootWim: Adding [" + pkgNodeList.Count + "] packages to WinPE.");
                foreach (XmlNode pkgnode in pkgNodeList)
                {
                    string pkgName = pkgnode.InnerText;
                    if (string.IsNullOrEmpty(pkgName))
                    {
                        WriteLog("CreateBootWim: Error! WinPE package name specified in XML was empty!");

                        return InstallerReturnValue.Error;
                    }
                    WriteLog("CreateBootWim: Adding the " + pkgName + " package to WinPE.");

                    // The normalised architecture is passed in. On failure the image is unmounted
                    // with false, which discards the changes, so temp.wim stays as it was copied.
                    returnCode = InstallPackageToWinPe(imageArch, mountPath, pkgName);

                    if (returnCode != 0)
                    {
                        WriteLog("CreateBootWim: Error [" + returnCode + "]occurred while trying to install the package into WinPE: " + pkgName);
                        UnMountWimFile(mountPath, false);
                        return InstallerReturnValue.Error;
                    }

                    WriteLog("CreateBootWim: Package added successfully.");
                }
            }

            // ScratchSpace is optional and passed through as text. When present, it is applied
            // after the packages, and a failure also discards the mount.
            string scratchSpace = IntegrationKitUtilities.GetXmlNodeValue(bootImageNode, ".//ScratchSpace");
            if (!string.IsNullOrEmpty(scratchSpace))
            {
                WriteLog("CreateBootWim: Updating scratch space in WinPE to this setting: " + scratchSpace);

                returnCode = ChangeWinPeScratchSpace(mountPath, scratchSpace, imageArch);
                if (returnCode != 0)
                {
                    WriteLog("CreateBootWim: Error [" + returnCode + "] occurred while trying to update scratch space in WinPE");
                    UnMountWimFile(mountPath, false);
                    return InstallerReturnValue.Error;
                }

                WriteLog("CreateBootWim: Scratch space updated successfully.");
            }


            WriteLog("CreateBootWim: Running 'Prep' on WinPE");

            // Prep runs after every package and the scratch-space change, just before the image is
            // committed.
            returnCode = PrepWinPeImage(mountPath);
            if (returnCode != 0)
            {
                WriteLog("CreateBootWim: Error [" + returnCode + "] occurred while trying issue a 'prep' command to WinPE");
                UnMountWimFile(mountPath, false);
                return InstallerReturnValue.Error;
            }

            WriteLog("CreateBootWim: Unmounting WinPE Image");

            // Passing true commits all changes into temp.wim. After this point the image is no
            // longer mounted, so the later failure paths return without unmounting.
            returnCode = UnMountWimFile(mountPath, true);
            if (returnCode != 0)
            {
                WriteLog("CreateBootWim: Error [" + returnCode + "] occurred while trying unmount the WinPE image");
                return InstallerReturnValue.Error;
            }

            WriteLog("CreateBootWim: Exporting WinPE Image");

            // Copies image waimImageIndex from temp.wim to the final path. The File.Exists check
            // below catches a tool that returns 0 without writing the file.
            returnCode = ExportWimFile(tempFilePath, newWimPath, waimImageIndex);
            if (returnCode != 0)
            {
                WriteLog("CreateBootWim: Error occurred while trying export WinPE image");
                return InstallerReturnValue.Error;
            }

            if (!File.Exists(newWimPath))
            {
                WriteLog("CreateBootWim: Error! New WIM file does not exist after export: " + newWimPath);
                return InstallerReturnValue.Error;
            }

            //  Change the path back to the UNC path before the package is created
            newWimPath = newWimPath.Replace(localInstallPath, uncMatchStr);

            // xmlID is only used as the key passed to WriteXmlLog with the committed package.
            string xmlID = IntegrationKitUtilities.GetXmlAttribute(bootImageNode, "ID");

            string displayName = IntegrationKitUtilities.GetXmlNodeValue(bootImageNode, ".//Name");

            string displayDesc = IntegrationKitUtilities.GetXmlNodeValue(bootImageNode, ".//Description");

            bool enableLabShell = false;

            string bgBitmapPath = IntegrationKitUtilities.GetXmlNodeValue(bootImageNode, ".//BackgroundBitmapPath");

            string tryEnableLabShell = IntegrationKitUtilities.GetXmlNodeValue(bootImageNode, ".//EnableLabShell");

            // EnableLabShell defaults to false. Example: "true" or "True" gives true, while "yes"
            // fails TryParse and stays false.
            if (!string.IsNullOrEmpty(tryEnableLabShell) && !bool.TryParse(tryEnableLabShell, out enableLabShell))
                enableLabShell = false;

            // Both literals are written unchanged into PkgSourceFlag and PackageType and logged
            // below.
            int sourceFlag = 2;

            int pkgType = 258;

            WriteLog("CreateBootWim: Creating a new blank instance of SMS_BootImagePackage");

            // If no object comes back, the method stops before setting any property, and the
            // exported WIM stays on disk.
            IResultObject newBootImagePkg = IntegrationKitUtilities.CreateNewBootImage(Connection, displayName);
            if (newBootImagePkg == null)
            {
                WriteLog("CreateBootWim: ImportBootWim failed to return a valid boot image object. Cannot continue.");
                return InstallerReturnValue.Error;
            }

            // These assignments change only the local object; nothing is stored on the site until
            // Put.
            newBootImagePkg["Name"].StringValue = displayName;
            newBootImagePkg["Description"].StringValue = displayDesc;
            // ImagePath receives the UNC form. Example: "D:\SMS\OSD\boot.wim" becomes
            // "\\SRV\SMS_ABC\OSD\boot.wim". Replace changes every occurrence of localInstallPath,
            // not only a leading one.
            newBootImagePkg["ImagePath"].StringValue = newWimPath;
            newBootImagePkg["ImageIndex"].IntegerValue = waimImageIndex;
            newBootImagePkg["PkgSourceFlag"].IntegerValue = sourceFlag;
            newBootImagePkg["PackageType"].IntegerValue = pkgType;
            newBootImagePkg["EnableLabShell"].BooleanValue = enableLabShell;
            newBootImagePkg["Version"].StringValue = imageVersion;

            // BackgroundBitmapPath is assigned only when the XML gives one; otherwise the property
            // stays as CreateNewBootImage left it.
            if (!string.IsNullOrEmpty(bgBitmapPath))
            {
                newBootImagePkg["BackgroundBitmapPath"].StringValue = bgBitmapPath;
            }


            WriteLog("CreateBootWim: SMS_BootImagePackage properties:");
            WriteLog("CreateBootWim: Name                 : " + displayName);
            WriteLog("CreateBootWim: Description          : " + displayDesc);
            WriteLog("CreateBootWim: ImagePath            : " + newWimPath);
            WriteLog("CreateBootWim: ImageIndex           : " + waimImageIndex);
            WriteLog("CreateBootWim: PkgSourceFlag        : " + sourceFlag);
            WriteLog("CreateBootWim: PackageType          : " + pkgType);
            WriteLog("CreateBootWim: EnableLabShell       : " + enableLabShell);
            WriteLog("CreateBootWim: BackgroundBitmapPath : " + bgBitmapPath);

            WriteLog("CreateBootWim: committing the package object using Put()");

            // Put stores the package on the site. temp.wim is deleted only afterwards, and a
            // failed delete is only logged, so a leftover copy never undoes a created package.
            newBootImagePkg.Put();
         
            if (DeleteWimFile(tempWimFile.FullName) != InstallerReturnValue.Success)
            {
                WriteLog("CreateBootWim: An error occurred deleting the temp.wim file. This is not fatal and the install will continue.");
            }


            WriteXmlLog(NodeType.BootImagePackage, newBootImagePkg, xmlID);

            WriteLog("CreateBootWim: Creating any necessary console folder node for the boot image.");

            // Any result other than Success from the folder step becomes Error, even though the
            // package already exists on the site at this point.
            InstallerReturnValue folderTaskResult = ProcessFolderTaskForObject(bootImageNode, newBootImagePkg, IntegrationKitUtilities.ContainerItemType.BootImagePackage);
            if (folderTaskResult != InstallerReturnValue.Success)
                return InstallerReturnValue.Error;

            WriteLog("CreateBootWim: Completed processing the boot image.");
            return InstallerReturnValue.Success;
        }

        /// <summary>
        /// Takes the boot WIM that ships with the WAIK for the node's architecture and passes it to
        /// CreateBootWim. The node and connection checks match those in CreateBootWim.
        /// </summary>
        private InstallerReturnValue CreateBootWimFromWaik(XmlNode bootImageNode)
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

            if (Connection == null)
            {
                WriteLog("Connection to SCCM server is not valid. Cannot continue.");
                return InstallerReturnValue.ConnectionInvalid;
            }

            string arch = IntegrationKitUtilities.GetXmlNodeValue(bootImageNode, ".//Architecture");

            // Normalised here because GetWaikBootWim needs the architecture before CreateBootWim
            // runs. CreateBootWim then normalises the same XML value again on its own.
            if (string.Compare(arch, "x64", StringComparison.OrdinalIgnoreCase) == 0)
                arch = "amd64";
            else if (!IsWaikArchStringValid(arch))
                arch = "x86";


            // hard code file paths for 'Source'
            FileInfo sourceWim = GetWaikBootWim(arch);

            // A null sourceWim makes CreateBootWim return InvalidParameter.
            return CreateBootWim(bootImageNode, sourceWim);
        }

        // DeleteWimFile - Delete the WIM File, performs final error checking too.
        // various methods call this to delete a file
        private InstallerReturnValue DeleteWimFile(string wimPath)
        {
            // A missing file counts as Success, so callers can invoke this whether or not the file
            // exists.
            if (File.Exists(wimPath))
            {
                WriteLog("DeleteWimFile: Found the existing WIM file to delete (" + wimPath + ").");
                try
                {
                    File.Delete(wimPath);
                    WriteLog("DeleteWimFile: Successfully deleted the existing .wim file");
                    return InstallerReturnValue.Success;
                }
                catch (UnauthorizedAccessException usa)
                {
                    // Access denied ends the attempt with Error, without an unmount or a retry.
                    WriteError("DeleteWimFile: Security error trying to remove the old WIM file.\n\n" + usa.Message + "\n" + usa.Data + "\n" + usa.InnerException);
                    return InstallerReturnValue.Error;
                }
                catch (IOException ie)
                {
                    WriteLog("DeleteWimFile: Exception occurred while trying to delete the WIM file. This may mean the WIM is mounted. Trying to unmount.");
                    // An IOException is taken as a sign the WIM is mounted. The mount folder is
                    // inferred as "temp" beside the file (e.g. "D:\SMS\OSD\temp.wim" gives
                    // "D:\SMS\OSD\temp"), it is unmounted with changes discarded, and the delete
                    // is retried once.
                    string parentDir = GetFileParentDirectory(wimPath);
                    string mountPath = Path.Combine(parentDir, "temp");
                    InstallerReturnValue returnVal = UnMountWimFile(mountPath, false);
                    if (returnVal != InstallerReturnValue.Success)
                    {
                        WriteLog("DeleteWimFile: Unmount was not successful. Exception info: \n" + ie.StackTrace);
                        return InstallerReturnValue.Error;
                    }

                    // try again after WIM unmount
                    try
                    {
                        File.Delete(wimPath);
                        WriteLog("DeleteWimFile: Successfully deleted the existing .wim file");
                        return InstallerReturnValue.Success;
                    }
                    catch (Exception e)
                    {
                        WriteLog("DeleteWimFile: An exception still occurred trying to move the WIM file. Cannot continue. Exception info: \n" + e.StackTrace);
                        return InstallerReturnValue.Error;
                    }
                }
            }
            else
            {
                WriteLog("Did not find existing WIM file to delete: " + wimPath);
                return InstallerReturnValue.Success;
            }
        }

        /// <summary>
        /// Renames currentWimPath to newWimPath. It returns Success when the source is missing, and
        /// Error only when the rename still fails after an unmount attempt.
        /// </summary>
        private InstallerReturnValue MoveOldWimFile(string currentWimPath, string newWimPath)
        {
            InstallerReturnValue result;

            if (File.Exists(currentWimPath))
            {
                WriteLog("MoveOldWimFile: Found an existing WIM file.");
                WriteLog("MoveOldWimFile: Renaming : " + currentWimPath);
                WriteLog("MoveOldWimFile:       To : " + newWimPath); 
                try
                {
                    if (File.Exists(newWimPath))
                    {
                        WriteLog("MoveOldWimFile: Found an existing WIM file with the same name as the target backup name. Will try to delete it.");
                        // if the wim is locked, the file will be renamed as "alt_<filename>.wim"
                        try
                        {
                            // DeleteWimFile reports failure through its return value, which is not
                            // checked here. If the backup file still exists, File.Move below
                            // throws IOException, and the outer handler unmounts and retries.
                            DeleteWimFile(newWimPath);
                        }
                        catch (UnauthorizedAccessException usa)
                        {
                            WriteError("MoveOldWimFile: Security error trying to remove the old WIM file: " + currentWimPath+ "\n" + usa.Message + "\n" + usa.Data + "\n" + usa.InnerException);
                            newWimPath = "alt_" + newWimPath;
                        }
                    }
                    
                    File.Move(currentWimPath, newWimPath);
                    WriteLog("MoveOldWimFile: Successfully renamed the existing .wim file to " + newWimPath);
                    result = InstallerReturnValue.Success;
                }
                catch (IOException ie)
                {
                    WriteLog("MoveOldWimFile: Exception occurred while trying to rename the WIM file. This may mean it's mounted. Trying to unmount.");
                    // The mount folder is derived from the target's directory. For the ".old"
                    // rename in CreateBootWim, the source and target share that directory.
                    string parentDir = GetFileParentDirectory(newWimPath);
                    string mountPath = Path.Combine(parentDir, "temp");
                    InstallerReturnValue returnVal = UnMountWimFile(mountPath, false);
                    if (returnVal != InstallerReturnValue.Success)
                    {
                        WriteLog("MoveOldWimFile: Unmount was not successful. Exception info: \n" + ie.StackTrace);
                        result = InstallerReturnValue.Error;
                    }
                    else
                    {
                        // try again after WIM unmount
                        try
                        {
                            // A single retry after the unmount; a second failure returns Error
                            // directly.
                            File.Move(currentWimPath, newWimPath);
                        }
                        catch (Exception e)
                        {
                            WriteLog("MoveOldWimFile: An exception still occurred trying to move the WIM file. Cannot continue. Exception info: \n" + e.StackTrace);
                            return InstallerReturnValue.Error;
                        }
                        WriteLog("MoveOldWimFile: Successfully renamed the existing .wim file to " + newWimPath);
                        result = InstallerReturnValue.Success;
                    }
                }
            }
            else
            {
                WriteLog("Did not find existing WIM file to move: " + currentWimPath);
                return InstallerReturnValue.Success;
            }
            return result;
        }

        /// <summary>
        /// Takes a source WIM named by the node itself rather than the WAIK one, then builds the
        /// package through CreateBootWim.
        /// </summary>
        private InstallerReturnValue CreateBootWimFromExistingWim(XmlNode bootImageNode)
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

            if (Connection == null)
            {
                WriteLog("Connection to SCCM server is not valid. Cannot continue.");
                return InstallerReturnValue.ConnectionInvalid;
            }

            // extract the attributes
            string arch = IntegrationKitUtilities.GetXmlNodeValue(bootImageNode, ".//Architecture");

            if (string.Compare(arch, "x64", StringComparison.OrdinalIgnoreCase) == 0)
                arch = "amd64";
            else if (!IsWaikArchStringValid(arch))
                arch = "x86";


            // get the source path
            FileInfo sourceWim = GetExistingBootWim(bootImageNode);

            // GetExistingBootWim reads the source from the node. A null result makes CreateBootWim
            // return InvalidParameter.
            return CreateBootWim(bootImageNode, sourceWim);
        }

        /// <summary>
        /// Changes the WIM of an existing boot image package in place rather than creating a new
        /// one. Only an element named BootImagePackage_InjectChanges, in any case, is accepted.
        /// </summary>
        private InstallerReturnValue ProcessBootImageInjection(XmlNode bootImageNode)
        {
            // sanity checks
            if (bootImageNode == null)
            {
                WriteLog("ProcessBootImageInjection: bootImageNode element passed in was null. Cannot continue.");
                return InstallerReturnValue.InvalidParameter;
            }

            if (string.Compare(bootImageNode.Name, "BootImagePackage_InjectChanges", StringComparison.OrdinalIgnoreCase) != 0)
            {
                WriteLog("ProcessBootImageInjection: node element passed in was invalid. Cannot continue.");
                return InstallerReturnValue.InvalidParameter;
            }

            // determine which boot image package we're updating, and get info about it.
            string xmlID = IntegrationKitUtilities.GetXmlAttribute(bootImageNode, "ID");
            string pkgToModify = IntegrationKitUtilities.GetXmlNodeValue(bootImageNode, ".//PackageToModify");

            IResultObject bootImagePkg = null; // target package that will get modified
            string objectInstanceID = GetObjectInstanceIdFromXml(pkgToModify, NodeType.BootImagePackage); // try to find instance ID in the sccm installer log
            // There are two lookup routes. A found instance ID leads to a direct GetInstance by
            // PackageID; otherwise the package is searched for by name.
            if (string.IsNullOrEmpty(objectInstanceID))
            {
                WriteLog("ProcessBootImageInjection: Unable to locate boot image package by ID in the current installer XML: " + pkgToModify);

                // When the XML log has an entry for PackageToModify, its Name replaces the value
                // for the name search. Otherwise the PackageToModify text is used as the name
                // directly.
                XmlNode pkgParentNode = LookupObjectFromXmlLog(NodeType.BootImagePackage, pkgToModify);
                if (pkgParentNode != null)
                {

                    WriteLog("ProcessBootImageInjection: Found the boot image info in the installer XML. Getting the display name.");
                    pkgToModify = IntegrationKitUtilities.GetXmlNodeValue(pkgParentNode, "Name");
                }
                // XML didn't have an entry for it, but it may still exist in config mgr. Search for it now.

                IResultObject bootImgList = IntegrationKitUtilities.GetPackageByName(Connection, pkgToModify, IntegrationKitUtilities.PackageType.BootImagePackage, null);

                if (bootImgList == null)
                {
                    WriteLog("ProcessBootImageInjection: Unable to locate boot image package by name in Config Manager either. Cannot continue.");
                    return InstallerReturnValue.InvalidParameter;
                }

                // Only the first package returned by the name query is used; any others with the
                // same name are ignored.
                foreach (IResultObject bootImgPkg in bootImgList)
                {
                    bootImagePkg = bootImgPkg;
                    break;
                }
            }
            else
            {
                // Escapes the ID for the quoted key. Backslashes are doubled first so the ones
                // added before quotes are not doubled again. Example: "AB'C" becomes "AB\'C", and
                // "A\B" becomes "A\\B".
                string escapedInstanceID = objectInstanceID.Replace("\\", "\\\\").Replace("'", "\\'");
                bootImagePkg = Connection.GetInstance("SMS_BootImagePackage.PackageID='" + escapedInstanceID + "'");
                if (bootImagePkg == null)
                {
                    WriteLog("ProcessBootImageInjection: Unable to locate boot image package by PackageID: " + objectInstanceID);
                    return InstallerReturnValue.InvalidParameter;
                }
            }


            WriteLog("ProcessBootImageInjection: Found the boot image package");

            // verify & extract ImagePath from the target object
            string unc_wimPath = IntegrationKitUtilities.GetROStringProperty(bootImagePkg, "ImagePath");
            // The package's ImagePath is the only link to the WIM file, so without it there is
            // nothing to mount.
            if (string.IsNullOrEmpty(unc_wimPath))
            {
                WriteLog("ProcessBootImageInjection: The target package properties did not have a value for ImagePath. Cannot continue.");
                return InstallerReturnValue.InvalidParameter;
            }
            
            WriteLog("ProcessBootImageInjection: UNC path to the boot image: " + unc_wimPath);

            string localInstallPath = IntegrationKitUtilities.GetConfigMgrRegistryStringValue("Identification", "Installation Directory");
            string uncMatchStr = "\\\\" + serverName + "\\SMS_" + siteCode;

            WriteLog("ProcessBootImageInjection: Converting the UNC path to a local path");
            // Unlike CreateBootWim, there is no prefix check here. A path outside the site share
            // is used unchanged.
            string wimPath = unc_wimPath.Replace(uncMatchStr, localInstallPath);

            WriteLog("ProcessBootImageInjection: Local path to the boot image: " + wimPath);

            // automagically create a mount directory based on the .wim path
            FileInfo wimFileInfo = new FileInfo(wimPath);
            // create the 'temp' directory if it doesn't exist
            string mountPath = Path.Combine(wimFileInfo.DirectoryName, "temp");
            // The mount directory is created on demand beside the WIM. It is removed again only
            // after a successful commit.
            if (!Directory.Exists(mountPath))
            {
                Directory.CreateDirectory(mountPath);
            }

            WriteLog("ProcessBootImageInjection: Boot image will be mounted to: " + mountPath);

            // assumption made that this WIM has one mountable image inside it
            int imgIndex = 1;

            // The architecture comes from the WIM itself, at index 1, rather than from the XML. It
            // is read before mounting and passed to the driver import.
            string wimArch = GetWimArchitecture(wimFileInfo.FullName, imgIndex);

            // mount the boot image
            if (MountWimFile(wimPath, mountPath, imgIndex) != 0)
            {
                WriteLog("ProcessBootImageInjection: Could not mount the WIM image. Cannot continue.");
                return InstallerReturnValue.Error;
            }
            WriteLog("ProcessBootImageInjection: Mounted the boot image.");

            // copy any external files into the wim
            if (CopyFilesIntoWim(bootImageNode, mountPath) != InstallerReturnValue.Success)
            {
                // Each edit step unmounts with false when it fails, which discards every change
                // made so far in this mount. The package's WIM is then left as it was before the
                // call.
                UnMountWimFile(mountPath, false);
                return InstallerReturnValue.Error;
            }

            // make changes to the registry if anything was specified
            if (UpdateRegistryInWim(bootImageNode, mountPath) != InstallerReturnValue.Success)
            {
                UnMountWimFile(mountPath, false);
                return InstallerReturnValue.Error;
            }

            // check for drivers to inject into the wim
            if (ImportDriversIntoWim(bootImageNode, mountPath, wimArch) != InstallerReturnValue.Success)
            {
                UnMountWimFile(mountPath, false);
                return InstallerReturnValue.Error;
            }

            // unmount the boot image & commit the changes back to the image being modified
            if (UnMountWimFile(mountPath, true) != 0)
            {
                // A failed commit leaves the mount folder in place; DeleteWimFile or
                // MoveOldWimFile would try to unmount it on a later run.
                WriteLog("ProcessBootImageInjection: Could not unmount and commit the WIM image. Cannot continue.");
                return InstallerReturnValue.Error;
            }

            // delete the mount point if it exists
            if (Directory.Exists(mountPath))
            {
                WriteLog("ProcessBootImageInjection: Removing the temporary mount directory.");
                // The folder is deleted recursively, which is done only after the committing
                // unmount has succeeded.
                Directory.Delete(mountPath, true);
            }

            // refresh the image package in config mgr
            objectInstanceID = IntegrationKitUtilities.GetROStringProperty(bootImagePkg, "PackageID");
            // PackageID is read again from the package object. Without one, no refresh is
            // requested, but the change is still written to the XML log.
            if (!string.IsNullOrEmpty(objectInstanceID))
            {
                WriteLog("ProcessBootImageInjection: Refreshing the image package in ConfigMgr.");
                IntegrationKitUtilities.RefreshImagePackage(connection, objectInstanceID);
            }

            // Records the modified package under this node's ID in the installer XML log.
            WriteXmlLog(NodeType.BootImagePackage, bootImagePkg, xmlID);

            return InstallerReturnValue.Success;
        }

        /// <summary>
        /// Overload that assumes the x86 architecture for the driver tool.
        /// </summary>
        private InstallerReturnValue ImportDriversIntoWim(XmlNode bootImageNode,string tempPath)
        {
            return ImportDriversIntoWim(bootImageNode, tempPath, "x86");
        }

        /// <summary>
        /// Injects each ImportDriver entry into the image mounted at tempPath, using PEImg for WAIK
        /// 6.0 or DISM for WAIK 6.1. Checks run in this order: node, mount folder, driver list,
        /// architecture, then WAIK path. Any failure returns at once.
        /// </summary>
        private InstallerReturnValue ImportDriversIntoWim(XmlNode bootImageNode, string tempPath, string archType)
        {
            if (bootImageNode == null)
            {
                WriteLog("ImportDriversIntoWim: bootImageNode parameter was null");
                return InstallerReturnValue.InvalidParameter;
            }

            if (string.IsNullOrEmpty(tempPath) || !Directory.Exists(tempPath))
            {
                WriteLog("ImportDriversIntoWim: tempPath parameter (" + tempPath + ") was invalid.");
                return InstallerReturnValue.InvalidParameter;
            }

            XmlNodeList driverList = IntegrationKitUtilities.GetXmlNodeList(bootImageNode, ".//ImportDriver");

            // No drivers means Success before the architecture and WAIK checks, so an invalid
            // archType does no harm when there is nothing to import.
            if (driverList == null || driverList.Count == 0)
            {
                WriteLog("ImportDriversIntoWim: No importDriverNodes to process");
                return InstallerReturnValue.Success;
            }

            if (!IsWaikArchStringValid(archType))
            {
                WriteLog("ImportDriversIntoWim: architecture type specified (" + archType + ") was invalid.");
                return InstallerReturnValue.InvalidParameter;
            }

            string waikPath = GetWaikPath();

            if (string.IsNullOrEmpty(waikPath))
            {
                WriteLog("ImportDriversIntoWim: Path to WAIK utilities not found");
                return InstallerReturnValue.Error;
            }

            // The version is read once and then decides the tool and argument form for every
            // driver.
            Version waikVersion = GetWaikVersion();


            WriteLog("ImportDriversIntoWim: Importing " + driverList.Count + " drivers into the WIM file.");

            // Drivers are added one at a time. If one fails, the ones already added stay in the
            // mounted image until the caller's unmount discards or commits them.
            for (int i = 0; i < driverList.Count; i++)
            {
                WriteLog("ImportDriversIntoWim: Importing driver [" + i + "] of [" + driverList.Count + "]");

                XmlNode driverNode = IntegrationKitUtilities.GetXmlNode(driverList[i], "./DriverSourcePath");
                string sourceFile = IntegrationKitUtilities.GetXmlNodeValue(driverList[i], "./DriverSourcePath");
                WriteLog("ImportDriversIntoWim: Source file from XML: " + sourceFile);

                // DriverSourcePath is resolved with its own node as context, and the result must
                // name an existing file.
                sourceFile = ParseRelativePath(sourceFile, driverNode);
                WriteLog("ImportDriversIntoWim: Source file after parsing: " + sourceFile);

                if (string.IsNullOrEmpty(sourceFile))
                {
                    WriteLog("ImportDriversIntoWim: Invalid source file or error when parsing: " + sourceFile);
                    return InstallerReturnValue.Error;
                }

                if (!File.Exists(sourceFile))
                {
                    WriteLog("ImportDriversIntoWim: Source file not found: " + sourceFile);
                    return InstallerReturnValue.Error;
                }

                string destPath = IntegrationKitUtilities.GetXmlNodeValue(driverList[i], "./CopyToWimPath");
                if (string.IsNullOrEmpty(destPath))
                {
                    destPath = tempPath;
                }
                else
                {
                    // CopyToWimPath is relative to the mount root. Example: "Windows\INF" becomes
                    // "<mount>\Windows\INF". destPath is only checked for existence; the tool
                    // arguments below use the mount root.
                    destPath = Path.Combine(tempPath, destPath);
                }

                WriteLog("ImportDriversIntoWim: Destination path is set to: " + destPath);

                if (!Directory.Exists(destPath))
                {
                    WriteLog("DImportDriversIntoWim: estination directory not found: " + destPath);
                    return InstallerReturnValue.Error;
                }

                // The paths are wrapped in double quotes so that a path containing spaces reaches
                // the tool as one argument.
                sourceFile = "\"" + sourceFile + "\"";
                string quotedTempPath = "\"" + tempPath + "\"";
                string exe_str = string.Empty;
                string arg_str = string.Empty;
                string pkgmgr_dir = string.Empty;

                if (waikVersion.Major == 6 && waikVersion.Minor == 0)
                {
                    // WAIK 6.0 uses PEImg with "/inf=<driver> <mount>", and the working directory
                    // is the folder holding the tool.
                    exe_str = GetPeImgPath();
                    pkgmgr_dir = GetFileParentDirectory(exe_str);
                    arg_str = "/inf=" + sourceFile + " " + quotedTempPath;

                }
                else if (waikVersion.Major == 6 && waikVersion.Minor == 1)
                {
                    // WAIK 6.1 uses DISM for the given architecture, adding the driver to the
                    // image at the mount root. /ForceUnsigned lets unsigned drivers be added.
                    exe_str = GetDismPath(archType);
                    pkgmgr_dir = GetFileParentDirectory(exe_str);
                    arg_str = "/image:" + quotedTempPath + " /Add-Driver /driver:" + sourceFile + " /ForceUnsigned";
                }
                else
                {
                    // Every other major/minor version combination stops the import with Error.
                    WriteLog("ImportDriversIntoWim: WAIK version is not supported");
                    return InstallerReturnValue.Error;
                }

                if (!File.Exists(exe_str))
                {
                    WriteLog("ImportDriversIntoWim: Could not find the WAIK utility at : " + exe_str);
                    return InstallerReturnValue.Error;
                }

                string temp_output = string.Empty;

                // The fourth argument is the fixed value 30000, and the tool output is captured.
                // The output is logged whether or not the tool succeeded, and any exit code other
                // than 0 ends the import with Error.
                int returnVal = RunCommandLine.RunExe(exe_str, pkgmgr_dir, arg_str, 30000, out temp_output);
                WriteLog(temp_output);
                if (returnVal != 0)
                {
                    return InstallerReturnValue.Error;
                }
            }


            // Reached only when every driver's tool returned 0.
            return InstallerReturnValue.Success;
        }

        #endregion
    }
}
