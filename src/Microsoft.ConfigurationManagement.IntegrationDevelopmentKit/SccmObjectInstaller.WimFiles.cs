using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Diagnostics;



namespace Microsoft.ConfigurationManagement.IntegrationDevelopmentKit
{
    public partial class SccmObjectInstaller
    {
        /// <summary>
        /// This method is used to update the registry hives in the WIM of a boot image
        /// </summary>
        /// <param name="bootImageNode">The Boot image object</param>
        /// <param name="mountPath">The path where the WIM file is mounted</param>
        /// <returns>InstallerReturnValue</returns>
        private InstallerReturnValue UpdateRegistryInWim(XmlNode bootImageNode, string mountPath)
        {
            WriteLog("UpdateRegistryInWim: Updating the registry hives in the WIM");

            // Cache the node list to save some time
            if (bootImageNode == null)
            {
                WriteLog("UpdateRegistryInWim: bootImageNode was null");
                return InstallerReturnValue.InvalidParameter;
            }
            // The ".//" prefix matches RegistryUpdate elements at any depth below the boot image
            // node, not just direct children.
            XmlNodeList updateRegNodes = IntegrationKitUtilities.GetXmlNodeList(bootImageNode, ".//RegistryUpdate");

            if ((updateRegNodes == null) || (updateRegNodes.Count == 0))
            {
                WriteLog("UpdateRegistryInWim: No updateRegNodes to process");
                return InstallerReturnValue.Success;
            }
            WriteLog("UpdateRegistryInWim: There are [" + updateRegNodes.Count + "] registry updates to process.");

            // The registry command line tool used to load, import and unload the hives
            string regCommandLine = Path.Combine(Environment.SystemDirectory, "reg.exe");

            // Process each registry update
            for (int install_index = 0; install_index < updateRegNodes.Count; install_index++)
            {
                XmlNode regNode = updateRegNodes[install_index];
                // The registry hive that needs to be modified
                string hiveName = IntegrationKitUtilities.GetXmlAttribute(regNode, "HiveName");
                if (String.IsNullOrEmpty(hiveName))
                {
                    WriteLog("UpdateRegistryInWim: Hive name was null");
                    return InstallerReturnValue.InvalidParameter;
                }

                // hiveName is quoted into every load and unload command, so a quote in it is
                // refused before anything is run.
                if (!IsSafeCommandLineValue(hiveName))
                {
                    WriteLog("UpdateRegistryInWim: Hive name contains an invalid character");
                    return InstallerReturnValue.InvalidParameter;
                }

                // A RegistryUpdate element with no children is an error rather than being skipped.
                if (!regNode.HasChildNodes)
                {
                    WriteLog("UpdateRegistryInWim: Error! There are no child nodes to process.");
                    return InstallerReturnValue.InvalidParameter;
                }

                // Each child of a RegistryUpdate node names one .reg file through its text.
                // Processing stops at the first failure, and imports done in earlier passes stay
                // in the image.
                for (int i = 0; i < regNode.ChildNodes.Count; i++)
                {
                    // Mount the selected registry hives for editing
                    WriteLog("UpdateRegistryInWim: Running regedit to mount the hive for editing: " + hiveName);
                    string reg_output = string.Empty;

                    // Whatever hiveName says, the file loaded is always the SYSTEM hive of the
                    // mounted image. For example, mountPath C:\Mount gives
                    // C:\Mount\Windows\system32\config\SYSTEM. hiveName only chooses the registry
                    // key it is loaded under, with "\hiv" appended.
                    string systemHive = Path.Combine(mountPath, "Windows" + Path.DirectorySeparatorChar +
                                                 "system32" + Path.DirectorySeparatorChar +
                                                 "config" + Path.DirectorySeparatorChar + "SYSTEM");

                    if (!System.IO.File.Exists(systemHive))
                    {
                        WriteLog("UpdateRegistryInWim: Unable to find the system hive at: " + systemHive);
                        return InstallerReturnValue.Error;
                    }

                    // The hive is loaded, imported into and unloaded once per child node, so each
                    // .reg file gets its own load and unload cycle. The same key name is reused on
                    // every pass, which works because the previous pass unloaded it.
                    int reg_return_val = RunCommandLine.RunExe(regCommandLine, "", "load \"" + hiveName + "\\hiv\" \"" + systemHive + "\"", 5000, out reg_output);
                    WriteLog(reg_output);

                    if (reg_return_val != 0)
                    {
                        WriteLog("UpdateRegistryInWim: n error occurred mounting the hive : " + hiveName);
                        return InstallerReturnValue.InvalidParameter;
                    }

                    // hive mounted
                    WriteLog("UpdateRegistryInWim: Successfully mounted the hive.");

                    // Get the source file path for the registry import
                    string importSourceFile = IntegrationKitUtilities.GetXmlNodeValue(regNode.ChildNodes[i], ".");
                    // The child's text is resolved relative to that child node. An empty result is
                    // treated as a path that could not be resolved.
                    importSourceFile = this.ParseRelativePath(importSourceFile, regNode.ChildNodes[i]);

                    if (String.IsNullOrEmpty(importSourceFile))
                    {
                        WriteLog("UpdateRegistryInWim: Invalid source file or error when parsing: " + importSourceFile);
                        // The hive is unloaded before each early return that follows a successful
                        // load, so it is not left attached under hiveName\hiv when the method
                        // gives up. The exit code of this unload is not checked.
                        RunCommandLine.RunExe(regCommandLine, "", "unload \"" + hiveName + "\\hiv\"", 5000, out reg_output);
                        return InstallerReturnValue.Error;
                    }
                    if (!System.IO.File.Exists(importSourceFile))
                    {
                        WriteLog("UpdateRegistryInWim: Source file not found: " + importSourceFile);
                        RunCommandLine.RunExe(regCommandLine, "", "unload \"" + hiveName + "\\hiv\"", 5000, out reg_output);
                        return InstallerReturnValue.Error;
                    }


                    // Import the source file into the mounted registry hive
                    WriteLog("UpdateRegistryInWim: Running regedit to import the registry info from file: " + importSourceFile);
                    reg_output = string.Empty;
                    // reg import writes to the key paths named inside the .reg file, and this
                    // command does not name the loaded hive. For the data to land in the image,
                    // the file's paths must sit under hiveName\hiv.
                    reg_return_val = RunCommandLine.RunExe(regCommandLine, "", "import \"" + importSourceFile+ "\"", 5000, out reg_output);
                    WriteLog(reg_output);

                    if (reg_return_val != 0)
                    {
                        WriteLog("UpdateRegistryInWim: An error occurred importing the registry file");
                        RunCommandLine.RunExe(regCommandLine, "", "unload \"" + hiveName + "\\hiv\"", 5000, out reg_output);
                        return InstallerReturnValue.InvalidParameter;
                    }

                    WriteLog("UpdateRegistryInWim: Closing the registry hive: " + hiveName);
                    reg_output = string.Empty;
                    // If the unload fails, the method returns at once and any remaining child
                    // nodes are not processed.
                    reg_return_val = RunCommandLine.RunExe(regCommandLine, "", "unload \"" + hiveName + "\\hiv\"", 5000, out reg_output);
                    WriteLog(reg_output);

                    if (reg_return_val != 0)
                    {
                        WriteLog("UpdateRegistryInWim: An error occurred unmounting the hive");
                        return InstallerReturnValue.InvalidParameter;
                    }
                }
            }//End registry updates

            WriteLog("UpdateRegistryInWim: Done with registry imports");
            return InstallerReturnValue.Success;
        }

        /// <summary>
        /// This function is used to copy files from the machine into the mounted WIM directory
        /// </summary>
        /// <param name="bootImageNode">Node that contains the files that need to be copied into the WIM</param>
        /// <param name="mountPath">Path where the WIM file is mounted (where we paste the files that need to get copied)</param>
        /// <returns></returns>
        private InstallerReturnValue CopyFilesIntoWim(XmlNode bootImageNode, string mountPath)
        {
            if (bootImageNode == null)
            {
                WriteLog("CopyFilesIntoWim: bootImageNode was null");
                return InstallerReturnValue.InvalidParameter;
            }

            // mountPath must already exist; this method does not create it.
            if (string.IsNullOrEmpty(mountPath) || !Directory.Exists(mountPath))
            {
                WriteLog("CopyFilesIntoWim: mountPath parameter specified (" + mountPath + ") was invalid.");
                return InstallerReturnValue.InvalidParameter;
            }

            // Cache the node list to save some time
            XmlNodeList copyFilesNodes = IntegrationKitUtilities.GetXmlNodeList(bootImageNode, ".//CopyFileToWim");

            if ((copyFilesNodes == null) || (copyFilesNodes.Count == 0))
            {
                WriteLog("No copyFilesNodes to process");
                return InstallerReturnValue.Success;
            }

            WriteLog("Copying files into WIM");

            // Entries are processed in document order, and the first failure returns immediately.
            // Files copied by earlier entries stay in the mount.
            for (int i = 0; i < copyFilesNodes.Count; i++)
            {
                XmlNode copyFilesNode = copyFilesNodes[i];
                
                // Check to see if it is a directory, otherwise a file will be
                // copied from the specified path
                string directoryString = IntegrationKitUtilities.GetXmlAttribute(copyFilesNode, "IsDirectory");

                string configMgrDirectory = IntegrationKitUtilities.GetXmlNodeValue(copyFilesNode, "./CopyFromPath");
                string destDirectory = IntegrationKitUtilities.GetXmlNodeValue(copyFilesNode, "./CopyToWimPath");

                // The CopyFromPath text is resolved relative to its own node, through the same
                // ParseRelativePath used for the registry update files.
                configMgrDirectory = ParseRelativePath(configMgrDirectory, IntegrationKitUtilities.GetXmlNode(copyFilesNode, "./CopyFromPath"));
                WriteLog("configMgrDirectory is set to: " + configMgrDirectory);

                // If it is empty, copy to root of WIM
                if (string.IsNullOrEmpty(destDirectory))
                {
                    destDirectory = mountPath;
                }
                else
                {
                    // A relative CopyToWimPath is taken inside the mount; for example,
                    // Windows\System32 under C:\Mount gives C:\Mount\Windows\System32. A rooted
                    // CopyToWimPath is returned unchanged by Path.Combine and replaces mountPath.
                    destDirectory = Path.Combine(mountPath, destDirectory);
                }

                WriteLog("Destination path is set to: " + destDirectory);

                // Only an IsDirectory value equal to "true", in any case, copies a directory. A
                // missing or different value copies a single file.
                if (String.Compare(directoryString, "true", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // Copy the entire directory
                    if (!Directory.Exists(configMgrDirectory))
                    {
                        WriteLog("The source directory to be copied was not found: " + configMgrDirectory);
                        return InstallerReturnValue.Error;
                    }
                    IntegrationKitUtilities.CopyDirectory(configMgrDirectory, destDirectory);
                    WriteLog("Copied all files from '" + configMgrDirectory + "' into WIM");

                }
                else
                {
                    // Copy the specified file
                    if (!File.Exists(configMgrDirectory))
                    {
                        WriteLog("The source file to be copied was not found: " + configMgrDirectory);
                        return InstallerReturnValue.Error;
                    }

                    // Get the source directory and file
                    FileInfo fileInfo = new FileInfo(configMgrDirectory);
                    if (fileInfo == null)
                    {
                        WriteLog("Error creating Fileinfo object for file: " + configMgrDirectory);
                        return InstallerReturnValue.Error;
                    }

                    try
                    {
                        // The file keeps its own name in destDirectory and overwrites any file of
                        // that name already in the image. destDirectory is not created here. If it
                        // is missing, File.Copy throws, and the catch returns Error.
                        File.Copy(configMgrDirectory, Path.Combine(destDirectory, fileInfo.Name), true);
                        WriteLog("Copied file '" + fileInfo.Name + "' into WIM");
                    }
                    catch (Exception e)
                    {
                        WriteLog("Exception encountered while copying file: " + configMgrDirectory + "\n\n" + e.Message);
                        return InstallerReturnValue.Error;
                    }
                }
            }
            WriteLog("Finished copying files into WIM");
            return InstallerReturnValue.Success;
        }

        /// <summary>
        /// This function is used to install WinPE packages into the WIM
        /// </summary>
        /// <param name="bootImageNode">The boot image object</param>
        /// <param name="mountPath">The path where the WIM is mounted (where the files will be pasted)</param>
        /// <returns></returns>
        private InstallerReturnValue InstallWinPePackagesIntoWim(XmlNode bootImageNode, string mountPath)
        {
            // Any exception here, including one rethrown by GetWaikPath, is turned into
            // InstallerReturnValue.Exception rather than propagated.
            try
            {        
                if (bootImageNode == null)
                {
                    WriteLog("bootImageNode was null");
                    return InstallerReturnValue.InvalidParameter;
                }

                // Cache the nodelist
                XmlNodeList addPackageNodes = IntegrationKitUtilities.GetXmlNodeList(bootImageNode, ".//AddPackage");

                if ((addPackageNodes == null) || (addPackageNodes.Count == 0))
                {
                    WriteLog("No AddPackage nodes to process");
                    return InstallerReturnValue.Success;
                }

                // Get WAIK path info
                string waikPath = GetWaikPath();
                if (string.IsNullOrEmpty(waikPath))
                {
                    WriteLog("Could not locate WAIK path");
                    return InstallerReturnValue.Error;
                }

                DirectoryInfo diWaikDir = new DirectoryInfo(waikPath);
                if (diWaikDir == null)
                {
                    WriteLog("Could not get directory info from WAIK path. Does directory exist?");
                    return InstallerReturnValue.Error;
                }

                // mountPath is checked once, before the loop, because it is quoted into every
                // peimg command.
                if (!IsSafeCommandLineValue(mountPath))
                {
                    WriteLog("The mount path contains an invalid character");
                    return InstallerReturnValue.InvalidParameter;
                }

                // Install each of the listed WinPE packages
                for (int i = 0; i < addPackageNodes.Count; i++)
                {
                    XmlNode addPackageNode = addPackageNodes[i];
                    
                    // The winpe package
                    string packageName = IntegrationKitUtilities.GetXmlNodeValue(addPackageNode, ".");

                    WriteLog("Adding WinPE Package: " + packageName);

                    // The package name goes after /install= without surrounding quotes, so a space
                    // would split it into separate arguments. That is why spaces are refused here
                    // as well as quotes. A null name passes both tests.
                    if (!IsSafeCommandLineValue(packageName) || (packageName != null && packageName.IndexOf(' ') >= 0))
                    {
                        WriteLog("The package name contains an invalid character");
                        return InstallerReturnValue.InvalidParameter;
                    }
           
                    // Ensure that we are pointing to the path of the tools directory 
                    waikPath = Path.Combine(diWaikDir.FullName, ("Tools" + Path.DirectorySeparatorChar + "PETools"));

                    string cmd_prompt_exe_path = Path.Combine(waikPath, "peimg.exe");

                    // For example, package Pkg and mountPath C:\Mount give /install=Pkg
                    // "C:\Mount\Windows". peimg is pointed at the Windows folder of the mounted
                    // image.
                    string argument_text = "/install=" + packageName + " \"" + mountPath + Path.DirectorySeparatorChar + "Windows\"";

                    // Run the command line
                    string cmdOutput = string.Empty;                    
                    WriteLog("Running PEIMG.EXE command line:");                    

                    // PETools is the working directory. The first failing package stops the loop,
                    // and packages installed earlier remain in the image.
                    int ret_value = RunCommandLine.RunExe(cmd_prompt_exe_path, waikPath, argument_text, 300, out cmdOutput);
                    WriteLog(cmdOutput);

                    if (ret_value != 0)
                    {
                        WriteLog("Error returned from running peimg.exe: " + ret_value.ToString());
                        return InstallerReturnValue.Error;
                    }
                    
                    WriteLog("Successfully added package");                    
                }
                return InstallerReturnValue.Success;
            }
            catch (Exception exc)
            {
                WriteError("Exception occurred while trying to install WinPE packages." + exc.Message);
                return InstallerReturnValue.Exception;
            }
        }

        /// <summary>
        /// This function is used to mount the WIM file
        /// </summary>
        /// <param name="p_sWimFile">WIM file name</param>
        /// <param name="p_sTempPath">The path where the WIM is mounted</param>
        /// <returns></returns>
        private InstallerReturnValue MountWimFile(string p_sWimFile, string p_sTempPath)
        {
            // Index 1 is the first image. WIM image indices start at 1, which is why the
            // three-argument overload rejects values below 1.
            return MountWimFile(p_sWimFile, p_sTempPath, 1);
        }
        
        /// <summary>
        /// This function is used to mount the WIM file
        /// </summary>
        /// <param name="p_sWimFile">WIM file name</param>
        /// <param name="p_sTempPath">The path where the WIM is mounted</param>
        /// <returns></returns>
        private InstallerReturnValue MountWimFile(string p_sWimFile, string p_sTempPath, int p_iImageIndex)
        {            
            // Input Validation
            if (string.IsNullOrEmpty(p_sWimFile))
            {
                WriteLog("MountWimFile: wimFile parameter specified was null");
                return InstallerReturnValue.InvalidParameter;
            }

            if (!File.Exists(p_sWimFile))
            {
                WriteLog("MountWimFile: Could not find the WIM file at : " + p_sWimFile);
                return InstallerReturnValue.Error;
            }

            if (string.IsNullOrEmpty(p_sTempPath))
            {
                WriteLog("MountWimFile: wimFile parameter specified (" + p_sTempPath + ") was null");
                return InstallerReturnValue.InvalidParameter;
            }

            if (p_iImageIndex < 1)
            {
                WriteLog("MountWimFile: imageIndex parameter specified (" + p_iImageIndex + ") was invalid");
                return InstallerReturnValue.InvalidParameter;
            }

            // Get WAIK path info
            string waikPathExe = GetWaikPath();
            if (string.IsNullOrEmpty(waikPathExe))
            {
                WriteLog("Could not get the path to the WAIK utilities.");
                return InstallerReturnValue.Error;
            }

            // Check if this is a UNC path. We want to convert these to a local path
            if (p_sTempPath.StartsWith(@"\"))
            {
                // Get the ConfigMgr install path as it will have the local path (installation directory). I need this as the mount utility (IMAGEX) will not work with UNC paths.
                string sInstallDir = IntegrationKitUtilities.GetConfigMgrRegistryStringValue("Identification", "Installation Directory");

                string patternPath = @"\\" + serverName + @"\SMS_" + siteCode;
                WriteLog("Converting UNC path to local path");
                p_sTempPath = p_sTempPath.Replace(patternPath, sInstallDir);

                WriteLog("Local path to boot image: " + p_sTempPath);
            }

            // A missing mount folder is created here rather than treated as an error. If creating
            // it fails, the method returns Error with the stack trace logged.
            if (!Directory.Exists(p_sTempPath))
            {
                try
                {
                    Directory.CreateDirectory(p_sTempPath);
                }
                catch (Exception exc)
                {
                    WriteLog("MountWimFile: An exception occurred while trying to create the temporary mount directory:\n" + exc.StackTrace);
                    return InstallerReturnValue.Error;
                }
            }

            // Locate the WAIK\Tools\ImageX.exe application
            // Use the same architecture as the source image
            string command_file_path = GetImagexPath(GetWimArchitecture(p_sWimFile, p_iImageIndex), waikPathExe);

            // Run the command line tools to mount the WIM file
            if (string.IsNullOrEmpty(command_file_path))
            {
                return InstallerReturnValue.Error;
            }

            string importDir = GetFileParentDirectory(command_file_path);

            // Example : imagex.exe /mountrw "G:\Temp\winpe.wim" 1 "C:\Mount_temp"
            string argument_text = "/mountrw \"" + p_sWimFile + "\" " + p_iImageIndex + " \"" + p_sTempPath + "\"";

            WriteLog("MountWimFile: Running : " + command_file_path);
            WriteLog("argument string : " + argument_text);

            int ret_value = 0;
            string imagexOutput = string.Empty;

            ret_value = RunCommandLine.RunExe(command_file_path, importDir, argument_text, 30000, out imagexOutput);
            WriteLog(imagexOutput);

            if (ret_value != 0)
            {
                WriteLog("MountWimFile: Error mounting the file. The return code was '" + ret_value + "'");
                return InstallerReturnValue.Error;
            }
            else
            {
                WriteLog("MountWimFile: Successfully mounted the file.");
            }
            
            return InstallerReturnValue.Success;
        }

        /// <summary>
        /// This function is used to un-mount the WIM file
        /// </summary>
        /// <param name="p_sTempPath">The path to the mounted WimFile</param>
        /// <param name="commit">Indicates if the changes should be committed</param>
        /// <returns></returns>
        private InstallerReturnValue UnMountWimFile(string p_sTempPath, bool commit)
        {
            int ret_value = 0;

            // The existence check runs on the path as given, before the UNC-to-local rewrite
            // below. The UNC form itself must therefore be reachable from this process.
            if (!Directory.Exists(p_sTempPath))
            {
                WriteLog("Could not get the path to the mounted WIM file.");
                return InstallerReturnValue.Error;
            }

            // We dont really know where the wim is mounted to. It could contain a UNC path.
            if (p_sTempPath.StartsWith(@"\"))
            {
                // Get the ConfigMgr install path as it will have the local path (installation directory). I need this as the mount utility (IMAGEX) will not work with UNC paths.
                string sInstallDir = IntegrationKitUtilities.GetConfigMgrRegistryStringValue("Identification", "Installation Directory");

                string patternPath = @"\\" + serverName + @"\SMS_" + siteCode;
                WriteLog("Replacing path in WIM directory value (to be able to access the WIM via local path)");
                p_sTempPath = p_sTempPath.Replace(patternPath, sInstallDir);
                WriteLog("tempPath: " + p_sTempPath);                
            }

            // Get WAIK path info
            string waikPath = GetWaikPath();
            if (string.IsNullOrEmpty(waikPath))
            {
                WriteLog("Could not get the path to the WAIK utilities.");
                return InstallerReturnValue.Error;
            }

            // Locate the WAIK\Tools\ImageX.exe application
            string command_file_path = GetImagexPath();
            if (string.IsNullOrEmpty(command_file_path))
            {
                return InstallerReturnValue.Error;
            }
            

            string importDir = GetFileParentDirectory(command_file_path);

            string arg_string = String.Empty;

            // Without /commit, imagex discards the changes made in the mount directory. With it,
            // they are written back into the WIM before unmounting.
            if (commit)
            {
                arg_string = "/unmount /commit \"" + p_sTempPath + "\"";
            }
            else
            {
                arg_string = "/unmount \"" + p_sTempPath + "\"";
            }

            string imagexOutput = string.Empty;

            ret_value = RunCommandLine.RunExe(command_file_path, importDir, arg_string, 30000, out imagexOutput);
            WriteLog(imagexOutput);

            if (ret_value != 0)
            {
                return InstallerReturnValue.Error;
            }

            return InstallerReturnValue.Success;
        }

        /// <summary>
        /// This function is used to validate the architecture type
        /// </summary>
        /// <param name="archType">The architecture type to validate</param>
        /// <returns></returns>
        private bool IsWaikArchStringValid(string archType)
        {
            // Only x86, amd64 and ia64 are accepted, ignoring case. Null or empty compares unequal
            // and returns false.
            if (String.Compare(archType, "x86", StringComparison.OrdinalIgnoreCase) == 0 ||
                String.Compare(archType, "amd64", StringComparison.OrdinalIgnoreCase) == 0 ||
                String.Compare(archType, "ia64", StringComparison.OrdinalIgnoreCase) == 0)
            {
                WriteLog("IsArchStringValid: Architecture type specified (" + archType + ") was valid.");
                return true;
            }

            WriteLog("IsArchStringValid: Architecture type specified (" + archType + ") was not valid.");
            return false;
        }
        /// <summary>
        /// This function is used to get the path to ImageX from the WAIK installation
        /// </summary>
        /// <returns></returns>
        private string GetImagexPath()
        {
            return this.GetImagexPath(IntegrationKitUtilities.GetCPUArchitecture(), GetWaikPath());            
        }

        /// <summary>
        /// This function is used to get the path to ImageX from the WAIK installation
        /// </summary>
        /// <param name="archType">The architecture type of the machine</param>
        /// <param name="waikPath">The WAIK installation path</param>
        /// <returns></returns>
        private string GetImagexPath(string archType, string waikPath)
        {
            // Returns null on an unrecognized architecture, an empty WAIK path or a missing
            // imagex.exe, and callers treat null as failure. The path is waikPath\Tools\<tools
            // folder>\imagex.exe, with the folder name coming from GetWaikToolsArchitecture.
            if (!IsWaikArchStringValid(archType))
            {
                return null;
            }

            if (string.IsNullOrEmpty(waikPath))
            {
                WriteLog("GetImagexPath: Path to the WAIK utilities passed in was null.");                
                return null;
            }            

            string waikToolsArch = GetWaikToolsArchitecture(archType);

            string imagexPath = Path.Combine(waikPath, ("Tools" + Path.DirectorySeparatorChar + waikToolsArch + Path.DirectorySeparatorChar + "imagex.exe"));

            if (!File.Exists(imagexPath))
            {
                WriteLog("GetImagexPath: Could not find the imagex.exe utility at : " + imagexPath);                
                return null;
            }
            return imagexPath;
        }

        /// <summary>
        /// This function is used to get the path to DISM from the WAIK installation
        /// </summary>
        /// <returns></returns>
        private string GetDismPath()
        {
            return this.GetDismPath(IntegrationKitUtilities.GetCPUArchitecture());        
        }        
        /// <summary>
        /// This function is used to get the path to DISM from the WAIK installation
        /// </summary>
        /// <param name="archType">The architecture type of the machine</param>
        /// <returns></returns>
        private string GetDismPath(string archType)
        {
            if (!IsWaikArchStringValid(archType))
            {
                return null;
            }

            // Get WAIK path info
            string waikPathExe = GetWaikPath();
            if (string.IsNullOrEmpty(waikPathExe))
            {
                WriteLog("GetDismPath: Could not get the path to the WAIK utilities.");
                return null;
            }
            string waikToolsArch = GetWaikToolsArchitecture(archType);

            // dism.exe lives under Tools\<tools folder>\Servicing, one folder deeper than imagex.
            string dismPath = Path.Combine(waikPathExe, ("Tools" + Path.DirectorySeparatorChar + waikToolsArch + Path.DirectorySeparatorChar + "Servicing" + Path.DirectorySeparatorChar + "dism.exe"));
            
            // Verify the file exists
            if (!File.Exists(dismPath))
            {
                WriteLog("GetDismPath: Could not find the dism.exe utility at : " + dismPath);
                return null;
            }
            WriteLog("GetDismPath: Found the dism.exe utility at : " + dismPath);
            return dismPath;
        }

        private string GetPeImgPath()
        {
            // Get WAIK path info
            string waikPathExe = GetWaikPath();
            if (string.IsNullOrEmpty(waikPathExe))
            {
                WriteLog("GetPeImgPath: Could not get the path to the WAIK utilities.");
                return null;
            }

            // peimg.exe sits under Tools\PETools with no architecture folder, so this lookup takes
            // no architecture.
            string waikPath = Path.Combine(waikPathExe, ("Tools" + Path.DirectorySeparatorChar + "PETools" + Path.DirectorySeparatorChar + "peimg.exe"));

            // Verify the file exists
            if (!File.Exists(waikPath))
            {
                WriteLog("GetPeImgPath: Could not find the peimg.exe utility at : " + waikPath);
                return null;
            }
            WriteLog("GetPeImgPath: Found the peimg.exe.exe utility at : " + waikPath);
            return waikPath;
        }

        /// <summary>
        /// This function is used to get the path to WAIK installation
        /// </summary>
        /// <returns></returns>
        private string GetWaikPath()
        {
            try
            {
                WriteLog("Getting the WAIK installation path");
                
                bool useX64 = false;
                // Registry.LocalMachine opens the registry view of the current process, and the
                // first subkey found there is used. Any failure along this path sets useX64, which
                // falls back to IntegrationKitUtilities with its flag set to true; the log calls
                // this 64-bit mode.
                RegistryKey componentKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\ComponentStudio");

                string servicingPath = string.Empty;
                
                if (componentKey != null)
                {
                    string[] sSubKeyNames = componentKey.GetSubKeyNames();
                    
                    if ((sSubKeyNames == null) || (sSubKeyNames.Length < 1))
                    {
                        WriteLog(@"GetWaikPath(): Failed to read the ComponentStudio subkeys");
                        useX64 = true;
                    }
                    else
                    {
                        WriteLog(@"Found the ComponentStudio subkeys: " + string.Concat(sSubKeyNames));
                        string targetKey = string.Empty;
                        foreach (string subKey in sSubKeyNames)
                        {                            
                            targetKey = subKey;
                            break;
                        }
                        WriteLog(@"Found the target key: " + targetKey);

                        // Open the key returned
                        if (string.IsNullOrEmpty(targetKey))
                        {
                            WriteLog(@"GetWaikPath(): Failed to read the registry key under ComponentStudio");
                            useX64 = true;
                        }
                        else
                        {
                            // Now read the value of the target key
                            string sRegKeyValueName = @"HKEY_LOCAL_MACHINE\Software\Microsoft\ComponentStudio\" + targetKey;
                            WriteLog("Looking for path in: " + sRegKeyValueName);
                            servicingPath = (string)Registry.GetValue(sRegKeyValueName, "ServicingPath", null);

                            if (string.IsNullOrEmpty(servicingPath))
                            {
                                WriteLog("GetWaikPath(): Failed to read the registry key");
                                useX64 = true;
                            }
                        }
                    }
                }
                else
                {
                    useX64 = true;
                }

                if (useX64)
                {
                    WriteLog("GetWaikPath(): Failed to read the WAIK registry key. Trying 64-bit mode");
                    
                    List<string> sSubKeyNames = new List<string>();
                    // The fallback takes the last subkey, while the first lookup takes the first.
                    // A non-zero return means the key could not be read, and null is returned.
                    if (IntegrationKitUtilities.GetRegistrySubKeys(IntegrationKitUtilities.HKLM, @"Software\Microsoft\ComponentStudio", true, out sSubKeyNames) != 0)
                    {
                        WriteLog(@"GetWaikPath(): Failed to read the subkeys for HKLM\Software\Microsoft\ComponentStudio");
                        return null;
                    }

                    // Found something
                    if ((sSubKeyNames != null) && (sSubKeyNames.Count > 0))
                    {
                        // The chances are that the last subkey is the latest, so get what is in the last element of the subkey. In WAIK 2.0 there is no other 
                        string sSubKey = sSubKeyNames[sSubKeyNames.Count - 1];

                        if (string.IsNullOrEmpty(sSubKey))
                        {
                            WriteLog(@"GetWaikPath(): Subkey value was blank!");
                            return null;
                        }

                        WriteLog(@"GetWaikPath(): subkey[" + (sSubKeyNames.Count - 1) + "] = " + sSubKey);
                        WriteLog(@"GetWaikPath(): Now reading the value for 'ServicingPath"" from the subkey");
                        if (IntegrationKitUtilities.GetRegistryStringValue(IntegrationKitUtilities.HKLM, @"Software\Microsoft\ComponentStudio\" + (sSubKey), "ServicingPath", true, ref servicingPath) != 0)
                        {
                            WriteLog(@"GetWaikPath(): Failed to read the ""ServicingPath"" value from the subkey ""HKLM\Software\Microsoft\ComponentStudio\" + (sSubKey));
                            return null;
                        }
                    }
                    else
                    {
                        WriteLog(@"GetWaikPath(): Failed to read the keys value for " + servicingPath);
                        return null;
                    }
                }

                if (!string.IsNullOrEmpty(servicingPath))
                {
                    // Check to see we can the path
                    if (!Directory.Exists(servicingPath))
                    {
                        WriteLog(@"GetWaikPath(): waikPath directory (" + servicingPath + ") does not exist");
                        return null;
                    }


                    WriteLog("Found the servicing path: " + servicingPath);

                    // "ServicingPath" is C:\Program Files\Windows AIK\Tools\Servicing/
                    // We want C:\Program Files\Windows AIK
                    int i = servicingPath.LastIndexOf(@"\Tools");
                    // If servicingPath contains no "\Tools", LastIndexOf returns -1 and Substring
                    // throws. The catch below logs that and rethrows.
                    string waikPath = servicingPath.Substring(0, i);                    
                    
                    WriteLog("Path to WAIK tools: '" + waikPath + "'");
                    // GetWaikVersion is called only for logging, but it parses a registry key name
                    // as a Version. Any exception it throws propagates out of this method.
                    WriteLog("WAIK version: " + GetWaikVersion().ToString());

                    return waikPath;
                }
                else
                {
                    WriteLog("GetWaikPath(): Failed to get the WAIK path");
                    return null;
                }
            }
            catch (Exception e)
            {
                string errorMessage = @"Exception occurred in GetWaikPath():";
                errorMessage += e.Data;
                errorMessage += "\n";
                errorMessage += e.InnerException;
                errorMessage += "\n";
                errorMessage += e.Message;
                errorMessage += "\n";
                errorMessage += e.Source;
                errorMessage += "\n";
                errorMessage += e.StackTrace;
                errorMessage += "\n";
                errorMessage += e.TargetSite;

                WriteLog(errorMessage);
                // The exception is logged and rethrown. MountWimFile, UnMountWimFile,
                // ExportWimFile, GetDismPath and GetPeImgPath have no catch of their own and
                // receive it. InstallWinPePackagesIntoWim catches it and returns Exception.
                throw;
            }
        }

        /// <summary>
        /// This function is used to get the WAIK version
        /// </summary>
        /// <returns></returns>
        private Version GetWaikVersion()
        {
            try
            {
                WriteLog("GetWaikVersion(): Starting...");
                
                bool useX64 = false;
                string waikVersion = @"";
                // This is the same two-step lookup as GetWaikPath: the first subkey in the process
                // view, otherwise the last subkey through the fallback. Only the key name is used;
                // no values are read.
                RegistryKey componentKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\ComponentStudio");

                string waikUninstallPath = string.Empty;
                
                if (componentKey != null)
                {
                    string[] sSubKeyNames = componentKey.GetSubKeyNames();
                    
                    if ((sSubKeyNames == null) || (sSubKeyNames.Length < 1))
                    {
                        WriteLog(@"GetWaikVersion(): Failed to read the ComponentStudio subkeys");
                        useX64 = true;
                    }
                    else
                    {
                        WriteLog(@"GetWaikVersion(): Found the ComponentStudio subkeys: " + string.Concat(sSubKeyNames));
                        foreach (string subKey in sSubKeyNames)
                        {                            
                            waikVersion = subKey;
                            break;
                        }
                        WriteLog(@"GetWaikVersion(): Found the target key: " + waikVersion);

                        // Open the key returned
                        if (string.IsNullOrEmpty(waikVersion))
                        {
                            WriteLog(@"GetWaikVersion(): Failed to read the registry key under ComponentStudio");
                            useX64 = true;
                        }
                    }
                }
                else
                {
                    WriteLog("GetWaikVersion(): Failed to read the base ComponentStudio registry key");
                    useX64 = true;
                }
                
                if (useX64)
                {
                    WriteLog("GetWaikVersion(): Failed to read the WAIK registry key. Trying 64-bit mode");

                    List<string> sSubKeyNames = new List<string>();
                    if (IntegrationKitUtilities.GetRegistrySubKeys(IntegrationKitUtilities.HKLM, @"Software\Microsoft\ComponentStudio", true, out sSubKeyNames) != 0)
                    {
                        WriteLog(@"GetWaikVersion(): Failed to read the subkeys for HKLM\Software\Microsoft\ComponentStudio");
                        return null;
                    }

                    // Found something
                    if ((sSubKeyNames != null) && (sSubKeyNames.Count > 0))
                    {
                        // The chances are that the last subkey is the latest, so get what is in the last element of the subkey. In WAIK 2.0 there is no other
                        waikVersion = sSubKeyNames[sSubKeyNames.Count - 1];
                        if (string.IsNullOrEmpty(waikVersion))
                        {
                            WriteLog(@"GetWaikVersion(): Subkey value was blank!");
                            return null;
                        }

                        WriteLog(@"GetWaikVersion(): subkey[" + (sSubKeyNames.Count - 1) + "] = " + waikVersion);                        
                    }
                    else
                    {
                        WriteLog(@"GetWaikVersion(): Failed to read the keys value for " + waikUninstallPath);
                        return null;
                    }
                }

                
                if (string.IsNullOrEmpty(waikVersion))
                {
                    WriteLog("GetWaikVersion(): ERROR - Failed to read the registry key");
                    return null;
                }
                else
                {
                    WriteLog(@"GetWaikVersion(): WAIK version found: '" + waikVersion + "'");
                    // The subkey name itself is taken as the version, so it must parse as two to
                    // four numeric parts such as "1.0". Otherwise the Version constructor throws,
                    // and the catch rethrows it.
                    Version waikVer = new Version(waikVersion);
                    return waikVer;
                }
            }
            catch (Exception e)
            {
                WriteLog("Exception occurred in GetWaikVersion():" + e.StackTrace);
                throw;
            }

        }

        /// <summary>
        /// This function is used to get the parent directory path for the file
        /// </summary>
        /// <param name="filePath">The path to the file</param>
        /// <returns></returns>
        private string GetFileParentDirectory(string filePath)
        {
            // Get the source directory and file information
            string parentDir = string.Empty;
            FileInfo fileInfo = new FileInfo(filePath);
            if (fileInfo == null)
            {
                WriteLog("GetFileParentDirectory:  file specified does not currently exist. Trying to get directory name via string search");

                int loc = filePath.LastIndexOf("\\");

                if (loc == -1)
                {
                    WriteLog("GetFileParentDirectory:  file name specified does not contain a path structure. Can't find the parent directory.");
                    return null;
                }

                parentDir = filePath.Substring(0, loc);
            }
            else
            {
                // The parent folder becomes the working directory for the tool that is run.
                // DirectoryName comes from the path string, so the file does not have to exist.
                parentDir = fileInfo.DirectoryName;
            }

            return parentDir;

        }



        /// <summary>
        /// This function is used to export a new WIM file from a mounted WIM file
        /// </summary>
        /// <param name="src_file">The path to the WIM file that was mounted</param>
        /// <param name="dest_file">The path to the new WIM file that will be created</param>
        /// <param name="imageIndex">The image index</param>
        /// <returns></returns>
        private InstallerReturnValue ExportWimFile(string src_file, string dest_file, int imageIndex)
        {
            int ret_value = 0;
            string arg_string;

            // Get WAIK path info
            string waikPathExe = GetWaikPath();
            if (string.IsNullOrEmpty(waikPathExe))
            {
                WriteLog("ExportWimFile: Could not get the path to the WAIK utilities.");
                return InstallerReturnValue.Error;
            }


            if (string.IsNullOrEmpty(src_file) || !File.Exists(src_file))
            {
                WriteLog("ExportWimFile: source file parameter specified (" + src_file + ") was invalid.");
                return InstallerReturnValue.Error;
            }

            if (string.IsNullOrEmpty(dest_file) || !IsSafeCommandLineValue(dest_file))
            {
                WriteLog("ExportWimFile: destination file parameter specified (" + dest_file + ") was invalid.");
                return InstallerReturnValue.Error;
            }

            // Check dest_file and ensure that we are not over writing an existing file      
            if (File.Exists(dest_file))
            {
                // An existing destination is moved to dest_file + ".old" first, for example
                // boot.wim to boot.wim.old. The export then writes a new file instead of adding an
                // image to the existing one. If the move fails, nothing is exported.
                if (MoveOldWimFile(dest_file, (dest_file + ".old")) != InstallerReturnValue.Success)
                {
                    WriteLog("ExportWimFile: Destination WIM file (" + dest_file + ")exists and an error occurred trying to rename it.");
                    return InstallerReturnValue.Error;
                }
            }

            if (imageIndex < 1)
            {
                WriteLog("ExportWimFile: image index parameter specified (" + imageIndex + ") was invalid.");
                return InstallerReturnValue.Error;
            }

            
            // Example imagex.exe /export "G:\Temp\winpe.wim" 1 "G:\Temp\SampleImage.wim" "Sample Image" /boot
            string command_file_path = GetImagexPath(GetWimArchitecture(src_file, imageIndex), waikPathExe);
            if (string.IsNullOrEmpty(command_file_path))
            {
                return InstallerReturnValue.Error;
            }
            
            XmlDocument xmlDocWIMInfo = GetWimInfo(src_file);

            if (xmlDocWIMInfo == null)
            {
                WriteLog("ExportWimFile: Could not get the info from the WIM file: " + src_file);
                return InstallerReturnValue.Error;
            }

            WriteLog("ExportWimFile: Getting the image name from the WIM file");
            // This looks up the IMAGE element whose INDEX attribute equals imageIndex in the XML
            // returned by GetWimInfo. If there is no match, the method returns Error.
            XmlNode wimImageNode = IntegrationKitUtilities.GetXmlNode(xmlDocWIMInfo, @"//IMAGE[@INDEX='"+ imageIndex + "']");
            if (wimImageNode == null)
            {
                WriteLog("ExportWimFile: Could not get the info for image from the WIM file: " + src_file);
                return InstallerReturnValue.Error;
            }
            
            // create an imagename variable, which holds the name of the wim index
            string imageName = IntegrationKitUtilities.GetXmlNodeValue(wimImageNode, ".//NAME");
            WriteLog("ExportWimFile: Image name is: " + imageName);
            string wimImageDescription = imageName;

            // The name is checked because it is quoted into the argument string.
            if (!IsSafeCommandLineValue(wimImageDescription))
            {
                WriteLog("ExportWimFile: Image name contains an invalid character");
                return InstallerReturnValue.Error;
            }

            // Quotes are added only now, after the File.Exists checks above, which would fail on
            // quoted paths. From here on, src_file and dest_file hold the quoted forms.
            src_file = "\"" + src_file + "\"";
            wimImageDescription = "\"" + wimImageDescription + "\"";
            dest_file = "\"" + dest_file + "\"";

            // An example is /export "C:\src.wim" 1 "C:\dest.wim" "Image Name" /boot. The source
            // image's NAME becomes the exported image's name, and /boot marks the exported image
            // as bootable.
            arg_string = @"/export " + src_file + " " + imageIndex + " " + dest_file + " " + wimImageDescription + " /boot";

            // Run the command line utility to edit the WIM
            string imagexOutput = string.Empty;
            string importDir = this.GetFileParentDirectory(command_file_path);
            int timeout_in_seconds = 120;

            WriteLog("ExportWimFile: Running : " + command_file_path);
            WriteLog("ExportWimFile: argument string : " + arg_string);

            ret_value = RunCommandLine.RunExe(command_file_path, importDir, arg_string, timeout_in_seconds, out imagexOutput);
            WriteLog(imagexOutput);
            
            if (ret_value != 0)
            {
                WriteLog("ExportWimFile: Error [" + ret_value + "] occurred exporting the WIM file");
                return InstallerReturnValue.Error;
            }
            else
            {
                WriteLog("ExportWimFile: Successfully exported the WIM file");
            }

            return InstallerReturnValue.Success;
        }

        /// <summary>
        /// This function is used to check that a value can be placed in a command line argument
        /// </summary>
        /// <param name="value">The value to check</param>
        /// <returns></returns>
        private static bool IsSafeCommandLineValue(string value)
        {
            // Values are placed inside double quotes on the command line, so only an embedded
            // double quote is rejected, because it would close the quoted argument early. A null
            // value passes, so callers check for null or empty separately where that matters.
            return value == null || value.IndexOf('"') < 0;
        }
    }
}
