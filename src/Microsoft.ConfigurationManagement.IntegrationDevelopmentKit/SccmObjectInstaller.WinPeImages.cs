/*
 * Private helpers that modify WinPE images and WIM files by running WAIK command-line tools, and
 * that register console custom-action menu XML. Each image operation calls GetWaikVersion and
 * picks a tool by version: peimg for 6.0 and dism for 6.1. It then builds an argument string, runs
 * it through RunCommandLine.RunExe with a fixed timeout, and treats exit code 0 as success. WIM
 * queries go through GetWimInfo, which runs imagex /info and parses the XML block in its output,
 * then read IMAGE nodes by INDEX. The menu path runs AddCustomActionMenu → CreateCustomActionDir →
 * GetExtensionsDir, which finds the Extensions folder from ConfigMgr registry values.
 */
using System;
using System.IO;
using System.Linq;
using System.Data.SqlClient;
using Microsoft.ConfigurationManagement.ManagementProvider;
using System.Management;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace Microsoft.ConfigurationManagement.IntegrationDevelopmentKit
{
    public partial class SccmObjectInstaller
    {
        #region Private methods

        /// <summary>
        /// Returns the path to the specified WAIK package
        /// </summary>
        /// <param name="packageName">Name of the WAIK package to find</param>
        /// <param name="archType">Architecture to look in</param>
        /// <returns></returns>
        private string GetWaik3PackagePath(string packageName, string archType)
        {
            // Every check returns null after logging, so callers must handle a null path rather
            // than an exception.
            string waikPath = GetWaikPath();

            if (string.IsNullOrEmpty(waikPath))
            {
                WriteLog("GetWaik3PackagePath: Could not get the path to the WAIK utilities.");
                return null;
            }

            // The name is checked before the architecture so an empty name is reported as a name
            // problem.
            if (string.IsNullOrEmpty(packageName))
            {
                WriteLog("GetWaik3PackagePath: package name was not specified!");
                return null;
            }

            // The architecture string becomes a folder name in the path built below, so only
            // values accepted by IsWaikArchStringValid get that far.
            if (!IsWaikArchStringValid(archType))
            {
                WriteLog("GetWaik3PackagePath: architecture type specified (" + archType + ") was not valid.");
                return null;
            }

            // Make sure there is not any text left in the specified package name that is old
            packageName = packageName.Replace("-Package", "");
            // Strips older-style decorations so both forms resolve to the same file.
            // "WAIK30-WinPE-Scripting-Package" loses "-Package" and then "WAIK30-", leaving
            // "WinPE-Scripting", which maps to
            // <waik>\Tools\PETools\x86\WinPE_FPs\WinPE-Scripting.cab for archType "x86".
            packageName = packageName.Replace("WAIK30-", "");

            // Only the file name is derived from packageName; the folder layout under the WAIK
            // root is fixed, and the .cab extension is always appended.
            string fullPackagePath = Path.Combine(waikPath,
                "Tools" + Path.DirectorySeparatorChar +
                "PETools" + Path.DirectorySeparatorChar +
                archType + Path.DirectorySeparatorChar +
                "WinPE_FPs" + Path.DirectorySeparatorChar + packageName + ".cab");

            // The existence check means callers only ever get a path to a real file, or null.
            if (!File.Exists(fullPackagePath))
            {
                WriteLog("GetWaik3PackagePath: Package file name specified (" + fullPackagePath + ") could not be found!");
                return null;
            }

            return fullPackagePath;
        }

        /// <summary>
        /// Installs a named WinPE optional package into an image that is already mounted at
        /// mountPath. It returns Success, Error or InvalidParameter. The command depends on the
        /// WAIK version, and a few package names are rejected or skipped before any tool runs.
        /// </summary>
        private InstallerReturnValue InstallPackageToWinPe(string archType, string mountPath, string packageName)
        {
            // Despite its name, this variable only tests whether a WAIK install path can be found;
            // the value itself is not used afterwards.
            string reinstallCmdLine = GetWaikPath();

            if (string.IsNullOrEmpty(reinstallCmdLine))
            {
                WriteLog("InstallPackageToWinPe: Could not get the path to the WAIK utilities.");
                return InstallerReturnValue.Error;
            }

            // The mount directory has to exist before any tool runs, because both peimg and dism
            // work against the mounted folder.
            if (string.IsNullOrEmpty(mountPath) || !Directory.Exists(mountPath))
            {
                WriteLog("InstallPackageToWinPe: mountPath directory (" + mountPath + ") does not exist");
                return InstallerReturnValue.InvalidParameter;
            }

            // packageName is placed into the argument string without quotes, so a quote, space or
            // tab would split or break the command line. Such names are refused here.
            if (string.IsNullOrEmpty(packageName) || packageName.IndexOfAny(new char[] { '"', ' ', '\t' }) >= 0)
            {
                WriteLog("InstallPackageToWinPe: packageName parameter was invalid");
                return InstallerReturnValue.InvalidParameter;
            }

            int retVal = 0;
            // The mount path is quoted once here and reused in both branches. For example,
            // C:\Mount Dir becomes "C:\Mount Dir", so a space in the path stays inside a single
            // argument.
            mountPath = "\"" + mountPath + "\"";

            // Only Major and Minor are compared below; any other pair, such as 5.x or 6.2, falls
            // to the unsupported branch.
            Version waikVersion = GetWaikVersion();

            string executablePath = string.Empty;
            string argList = string.Empty;

            string workingDir = string.Empty;
            // For version 6.0 the peimg tool takes the package by name, so the argument is
            // "/install=WinPE-Scripting-Package "C:\mount"".
            if (waikVersion.Major == 6 && waikVersion.Minor == 0)
            {
                // Names that carry the WAIK30 prefix are treated as 6.1-only packages and refused
                // on 6.0.
                if (packageName.Contains("WAIK30"))
                {
                    WriteLog("InstallPackageToWinPe: package specified (" + packageName + ") is not supported by this version of WAIK.");
                    return InstallerReturnValue.InvalidParameter;
                }
                executablePath = GetPeImgPath();
                workingDir = GetFileParentDirectory(executablePath);

                // Note, spaces between each switch and argument
                // and double quotes around the mount path in case it contains a space
                argList = "/install=" + packageName + " " + mountPath;
            }
            else if (waikVersion.Major == 6 && waikVersion.Minor == 1)
            {
                // On 6.1, any name that starts with winpe-xml (in any case) counts as already
                // present in the image. The method returns Success without running dism, so
                // callers can keep one package list for both versions.
                if (packageName.ToLowerInvariant().StartsWith("winpe-xml"))
                {
                    WriteLog("InstallPackageToWinPe: package specified (" + packageName + ") is pre-installed by this version of WAIK and reinstall will not be attempted.");
                    return InstallerReturnValue.Success;
                }

                executablePath = GetDismPath(archType);
                workingDir = GetFileParentDirectory(executablePath);
                // For 6.1, dism needs the full .cab path rather than the package name, so
                // GetWaik3PackagePath resolves it from the name and the architecture.
                string fullPackagePath = GetWaik3PackagePath(packageName, archType);
                fullPackagePath = "\"" + fullPackagePath + "\"";

                // Produces, for example, /image:"C:\mount" /Add-Package
                // /PackagePath:"C:\WAIK\Tools\PETools\x86\WinPE_FPs\WinPE-Scripting.cab".
                argList =
                   "/image:" + mountPath +
                   " /Add-Package /PackagePath:" + fullPackagePath;
            }
            else
            {
                WriteLog("WAIK version is not supported");
                return InstallerReturnValue.Error;
            }

            // The tool path comes from a helper, so the method confirms the file exists before
            // starting a process with it.
            if (!File.Exists(executablePath))
            {
                WriteLog("InstallPackageToWinPe: Could not find the WAIK utility at : " + executablePath);
                return InstallerReturnValue.Error;
            }

            string errorOutput = string.Empty;
            // Each package install gets 60 seconds; the tool's result is judged only by the exit
            // code that RunExe returns.
            int timeOutSeconds = 60;

            WriteLog("argument string : " + argList);

            // The output text captured by RunExe is logged whatever the result, so tool messages
            // show up in the log even on success.
            retVal = RunCommandLine.RunExe(executablePath, workingDir, argList, timeOutSeconds, out errorOutput);
            WriteLog(errorOutput);
            
            WriteLog("InstallPackageToWinPe: Return value from running the command line = " + retVal);
            // Any nonzero exit code is reported as Error; unlike PrepWinPeImage, no exit code is
            // treated as a soft success here.
            if (0 != retVal)
            {
                return InstallerReturnValue.Error;
            }

            return InstallerReturnValue.Success;
        }

        /// <summary>
        /// Calls the correct procesure for the utility included in the architecture to use
        /// </summary>
        /// <param name="mountPath">Path to mounted image</param>
        /// <param name="scratchSize">Scratch space size</param>
        /// <returns></returns>
        private InstallerReturnValue ChangeWinPeScratchSpace(string mountPath, string scratchSize)
        {

            // Callers that give no architecture get the x86 tool. The architecture only matters in
            // the 6.1 branch, where it selects the dism binary.
            return ChangeWinPeScratchSpace(mountPath, scratchSize, "x86");
        }

        /// <summary>
        /// Function calls appropriate utility based on version of WAIK.
        /// </summary>
        /// <param name="mountPath"></param>
        /// <param name="scratchSize"></param>
        /// <param name="archType">Architecture to run the scratchspace command on</param>
        /// <returns></returns>
        private InstallerReturnValue ChangeWinPeScratchSpace(string mountPath, string scratchSize, string archType)
        {
            // Sets the scratch space size of a mounted WinPE image. The size must be one of the
            // listed megabyte values, and the work goes to peimg or dism depending on the WAIK
            // version.
            string waikDir = GetWaikPath();

            if (string.IsNullOrEmpty(waikDir))
            {
                WriteLog("ChangeWinPeScratchSpace: Could not get the path to the WAIK utilities.");
                return InstallerReturnValue.Error;
            }

            if (string.IsNullOrEmpty(scratchSize))
            {
                WriteLog("ChangeWinPeScratchSpace: scratchSize parameter was null");
                return InstallerReturnValue.InvalidParameter;
            }

            if (string.IsNullOrEmpty(mountPath) || !Directory.Exists(mountPath))
            {
                WriteLog("ChangeWinPeScratchSpace: mountPath directory (" + mountPath + ") does not exist");
                return InstallerReturnValue.InvalidParameter;
            }

            if (!IsWaikArchStringValid(archType))
            {
                WriteLog("ChangeWinPeScratchSpace: Architecture type specified (" + archType + ") was invalid.");
                return InstallerReturnValue.InvalidParameter;
            }

            // Only these exact strings pass. "256" is accepted, but "0256", " 256" or "1024" are
            // refused with InvalidParameter, so callers must pass the bare number.
            if (string.Compare(scratchSize, "32") == 0 ||
                string.Compare(scratchSize, "64") == 0 ||
                string.Compare(scratchSize, "128") == 0 ||
                string.Compare(scratchSize, "256") == 0 ||
                string.Compare(scratchSize, "512") == 0)
            {
                WriteLog("Scratchspace size " + scratchSize + " is valid");
            }
            else
            {
                WriteLog("Scratchspace size " + scratchSize + " was invalid");
                return InstallerReturnValue.InvalidParameter;
            }

            // The mount path is quoted only after the Directory.Exists check above, which needs
            // the unquoted form.
            mountPath = "\"" + mountPath + "\"";

            Version waikVersion = GetWaikVersion();

            string executablePath = string.Empty;
            string argString = string.Empty;
            string workingDir = string.Empty;

            // winpeimg utility from WAIK v1.0
            if (waikVersion.Major == 6 && waikVersion.Minor == 0)
            {
                // On 6.0, a WAIK build lower than this version is refused before peimg runs.
                // Version.CompareTo compares all four parts in order, so 6.0.6000.x counts as
                // lower.
                Version waikRequiredVersion = new Version("6.0.6001.18000");
                if (waikVersion.CompareTo(waikRequiredVersion) < 0)
                {
                    WriteLog("ChangeWinPeScratchSpace: Current WAIK version is " + waikVersion.ToString() + " but is required to be at least " + waikRequiredVersion.ToString() + ". Not setting scratchspace.");
                    return InstallerReturnValue.Error;
                }
                executablePath = GetPeImgPath();
                workingDir = GetFileParentDirectory(executablePath);
                argString = @"/scratchspace=" + scratchSize + " " + mountPath;
            }
            //dism utility from WAIK v2.0
            else if (waikVersion.Major == 6 && waikVersion.Minor == 1)
            {
                // For 6.1, the command looks like /image:"C:\mount" /Set-ScratchSpace:128, with
                // the dism binary picked by archType.
                executablePath = GetDismPath(archType);
                workingDir = GetFileParentDirectory(executablePath);
                argString = @"/image:" + mountPath + " /Set-ScratchSpace:" + scratchSize;
            }
            else
            {
                WriteLog("ChangeWinPeScratchSpace: WAIK version is not supported");
                return InstallerReturnValue.Error;
            }

            int retVal = 0;
            string errorOutput = string.Empty;
            int timeOutSeconds = 60;
            WriteLog("ChangeWinPeScratchSpace: Running command line : " + executablePath);
            WriteLog("argument string : " + argString);

            // Uses the same 60-second timeout and the same rule as package installs: exit code 0
            // is success and anything else is Error.
            retVal = RunCommandLine.RunExe(executablePath, workingDir, argString, timeOutSeconds, out errorOutput);
            WriteLog(errorOutput);

            WriteLog("ChangeWinPeScratchSpace: Return value from running the command line = " + retVal);
            if (0 != retVal)
            {
                return InstallerReturnValue.Error;
            }

            return InstallerReturnValue.Success;
        }

        /// <summary>
        /// Runs the 'prep' process against a mounted .wim file to ensure it is in a correct state to be mounted
        /// like a standard boot image. This is a requirement for adding custom WinPE content to the .wim
        /// Note this is only run for WAIK v1.0
        /// </summary>
        /// <param name="mountPath"></param>
        /// <returns></returns>
        private InstallerReturnValue PrepWinPeImage(string mountPath)
        {
            // For 6.0 this runs peimg /prep on the mounted image; for 6.1 it returns Success
            // without doing anything. Any other version is an Error.
            string waikDir = GetWaikPath();

            if (string.IsNullOrEmpty(waikDir))
            {
                WriteLog("PrepWinPeImage: Could not get the path to the WAIK utilities.");
                return InstallerReturnValue.Error;
            }

            if (string.IsNullOrEmpty(mountPath) || !Directory.Exists(mountPath))
            {
                WriteLog("PrepWinPeImage: mountPath directory (" + mountPath + ") does not exist");
                return InstallerReturnValue.InvalidParameter;
            }

            int retVal = 0;

            Version waikVersion = GetWaikVersion();

            string executablePath = string.Empty;
            string argString = string.Empty;
            string workingDir = string.Empty;


            // For WAIK v1.0
            if (waikVersion.Major == 6 && waikVersion.Minor == 0)
            {
                // Only the 6.0 branch reaches the command run below; the other branches return
                // early.
                executablePath = GetPeImgPath();
                workingDir = GetFileParentDirectory(executablePath);

                // Here the mount path is quoted inline rather than beforehand, giving /prep /f
                // "C:\mount". The /f switch is passed along to peimg with the path.
                argString = @"/prep /f """ + mountPath + @"""";
            }
            // For WAIK v2.0
            else if (waikVersion.Major == 6 && waikVersion.Minor == 1)
            {   // This is no longer required for WAIK v2.0
                // Because this is a no-op on 6.1, callers can run the prep step unconditionally
                // before adding content.
                return InstallerReturnValue.Success;
            }
            else
            {
                WriteLog("PrepWinPeImage: WAIK version is not supported");
                return InstallerReturnValue.Error;
            }

            WriteLog("PrepWinPeImage: Running : " + executablePath);
            string errorOutput = string.Empty;
            // Prep gets a longer 90-second timeout than the other tool runs.
            int timeOutSeconds = 90;
            WriteLog("argument string : " + argString);

            retVal = RunCommandLine.RunExe(executablePath, workingDir, argString, timeOutSeconds, out errorOutput);
            WriteLog(errorOutput);

            // Exit code 2 is treated as "already prepped" and the method carries on to Success, so
            // running prep twice on the same image does not fail the install.
            if (retVal == 2)
            {
                WriteLog("PrepWinPeImage: This WinPE image has already run the 'Prep' process. Continuing...");
            }
            else if (0 != retVal)
            {
                WriteLog("PrepWinPeImage: Error [" + retVal + "] occurred running the command line");
                return InstallerReturnValue.Error;
            }
            else
            {
                WriteLog("PrepWinPeImage: Successfully ran 'prep' on the WinPE image");
            }

            return InstallerReturnValue.Success;
        }

        private XmlDocument GetWimInfo(string wimFile)
        {
            // Defaults to "x86". The architecture value is checked but does not decide which
            // imagex binary runs.
            return GetWimInfo(wimFile, "x86");
        }

        /// <summary>
        /// Runs imagex /info on a WIM file and returns the XML description it prints, or null on
        /// any failure. GetWimArchitecture, GetWimVersion and GetWimSystemRoot all depend on this.
        /// </summary>
        private XmlDocument GetWimInfo(string wimFile, string architecture)
        {
            WriteLog("GetWimInfo(): starting...");

            string waikDir = GetWaikPath();

            if (string.IsNullOrEmpty(waikDir))
            {
                WriteLog("GetWimInfo: Could not get the path to the WAIK utilities.");
                return null;
            }

            if (string.IsNullOrEmpty(wimFile))
            {
                WriteLog("GetWimInfo: wimFile parameter was null");
                return null;
            }

            if (!File.Exists(wimFile))
            {
                WriteLog("GetWimInfo: Path to the WAIK utilities does not exist.");
                return null;
            }

            // An invalid architecture is replaced with x86 rather than failing the call.
            if (!IsWaikArchStringValid(architecture))
            {
                // Default to x86, because we can access with WOW and we need at least one architecture
                WriteLog("GetWimArchitecture: Value of architecture parameter was invalid. Using 'x86' by default.");
                architecture = "x86";
            }
            
            // The imagex binary is picked from the host CPU architecture returned by
            // IntegrationKitUtilities, together with the WAIK folder.
            string executablePath = GetImagexPath(IntegrationKitUtilities.GetCPUArchitecture(), waikDir);

            if (string.IsNullOrEmpty(executablePath))
            {
                return null;
            }

            int iReturn = 0;

            string workingDir = GetFileParentDirectory(executablePath);

            string args = string.Empty;

            // Note the quotes added to the wim file path in case it has spaces
            args = @"/info """ + wimFile + @"""";

            // The document stays empty unless imagex exits with 0 and its XML block loads.
            XmlDocument xmlWimFile = new XmlDocument();
            string xmlFromWim = string.Empty;
            string standardOutput = string.Empty;
            int timeOutValueSeconds = 30;
            WriteLog("Running : " + executablePath);
            WriteLog("argument string : " + args);

            iReturn = RunCommandLine.RunExe(executablePath, workingDir, args, timeOutValueSeconds, out standardOutput);
            WriteLog("GetWimInfo: Return value from running the command line = " + iReturn);

            // A nonzero exit code skips parsing and falls through to return null.
            if (iReturn == 0)
            {
                // imagex prints text around the XML, so only lines from the first one that
                // contains <WIM> up to the one that contains </WIM> are kept.
                bool startCreatingString = false;
                // Splitting on '\n' leaves a trailing '\r' on Windows line endings; the Trim below
                // removes it along with the indentation.
                string[] allLines = standardOutput.Split('\n');

                // Lines are joined with no separator. Text content that wraps across lines loses
                // the whitespace at the line break, but element markup is not affected.
                foreach (string outputLine in allLines)
                {
                    if (outputLine.Contains("<WIM>"))
                    {
                        startCreatingString = true;
                    }

                    if (startCreatingString)
                    {
                        // A line that holds both <WIM> and </WIM> is still added before the loop
                        // breaks, because the start check and the append run before the end check.
                        xmlFromWim += outputLine.Trim();
                    }

                    if (outputLine.Contains("</WIM>"))
                    {
                        break;
                    }
                }

                WriteLog("GetWimInfo: Output XML from WIM file: \n" + xmlFromWim);

                try
                {
                    // If no <WIM> line was found, the string is empty and LoadXml throws; the
                    // catch turns that into a null return.
                    xmlWimFile.LoadXml(xmlFromWim);
                }
                catch (Exception threw)
                {
                    WriteLog("GetWimInfo: Exception occurred trying to load the XML string into the XmlDocument./n" + threw.Message);
                    return null;
                }

                return xmlWimFile;
            }

            return null;
        }

        /// <summary>
        /// Reads the ARCH value of one image in a WIM and turns it into a WAIK architecture folder
        /// name. It returns null if the info, the node or the value cannot be found, or if the code
        /// is not recognised.
        /// </summary>
        private string GetWimArchitecture(string wimFile, int index)
        {
            if (string.IsNullOrEmpty(wimFile))
            {
                WriteLog("GetWimArchitecture: wimFile parameter was null or empty");
                return null;
            }

            // Uses the single-argument GetWimInfo overload, so the x86 default applies.
            XmlDocument xmlWim = GetWimInfo(wimFile);

            if (null == xmlWim)
            {
                WriteLog("GetWimArchitecture: Could not get XML info from WIM file");
                return null;
            }

            // For user friendlyness. Index of 1 is the first available and we do not want to require users to enter 0
            if (index == 0)
            {
                // Only 0 is moved to 1; a negative index passes through, matches no IMAGE node,
                // and the method returns null.
                index = 1;
            }

            // Builds, for index 2, the XPath //IMAGE[@INDEX='2']/WINDOWS/ARCH, so the image is
            // matched by its INDEX attribute rather than by its position in the document.
            XmlNode imageNode = IntegrationKitUtilities.GetXmlNode(xmlWim, "//IMAGE[@INDEX='" + index + "']/WINDOWS/ARCH");

            if (null == imageNode)
            {
                WriteLog("GetWimArchitecture: Could not get architecture for image with an index of [" + index + "]");
                return null;
            }

            // The "." XPath reads the ARCH node's own value.
            string architecture = IntegrationKitUtilities.GetXmlNodeValue(imageNode, ".");

            if (string.IsNullOrEmpty(architecture))
            {
                WriteLog("GetWimArchitecture: Could not get the value within the 'ARCH' node of the image");
                return null;
            }

            // Only the three codes below are mapped; any other value returns null, so callers see
            // an unknown architecture the same way as a missing one.
            switch (architecture)
            {
                case "0":
                    WriteLog("GetWimArchitecture: ARCH = 0. Converting to 'x86'");
                    architecture = "x86";
                    break;
                case "9":
                    WriteLog("GetWimArchitecture: ARCH = 9. Converting to 'amd64'");
                    architecture = "amd64";
                    break;
                case "6":
                    WriteLog("GetWimArchitecture: ARCH = 6. Converting to 'ia64'");
                    architecture = "ia64";
                    break;
                default:
                    WriteLog("GetWimArchitecture: ARCH = '" + architecture + "'. This is an invalid value.");
                    architecture = null;
                    break;
            }

            return architecture;
        }

        /// <summary>
        /// Returns true only when the image's Windows version has Major 6 and Minor 1. Invalid
        /// input, an unreadable version or any other version all give false.
        /// </summary>
        private bool IsWin7Wim(string wimFile, int index)
        {
            if (!File.Exists(wimFile))
            {
                WriteLog("GetWimVersion: WIM file specified (" + wimFile + ") is invalid.");
                return false;
            }

            // Unlike GetWimArchitecture, index 0 is refused here rather than moved to 1.
            if (index < 1)
            {
                WriteLog("GetWimVersion: image index specified was < 1 (value specified = " + index + ").");
                return false;
            }

            // GetWimVersion repeats these checks and returns null on failure; the null test below
            // keeps that case on the false path.
            Version wimVersion = GetWimVersion(wimFile, index);

            // Based on wim version numbers:
            // Win7 = 6.1
            // Win xp = 5.2
            // Win Vista = 6.0
            if (wimVersion != null && wimVersion.Major == 6 && wimVersion.Minor == 1)
            {
                // Build and service-pack parts are ignored, so any 6.1.x.y version counts.
                WriteLog("GetWimVersion: image index specified is a Win7 image (version " + wimVersion.ToString() + ")");
                return true;
            }

            WriteLog("GetWimVersion: image index specified is a not Win7 image (version " + (wimVersion != null ? wimVersion.ToString() : "unknown") + ")");
            return false;
        }

        private Version GetWimVersion(string wimFile)
        {
            // Defaults to the first image in the WIM.
            return GetWimVersion(wimFile, 1);
        }

        /// <summary>
        /// Gets the version of Windows the image is from.
        /// </summary>
        /// <param name="wimFile"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private Version GetWimVersion(string wimFile, int index)
        {
            // Builds a four-part Version from an image's VERSION/MAJOR, MINOR, BUILD and SPBUILD
            // values. It returns null for a missing file, an index below 1, unreadable info or an
            // unknown index.
            if (!File.Exists(wimFile))
            {
                WriteLog("GetWimVersion: WIM file specified (" + wimFile + ") is invalid.");
                return null;
            }

            if (index < 1)
            {
                WriteLog("GetWimVersion: image index specified was < 1 (value specified = " + index + ").");
                return null;
            }

            // Each call runs imagex again, so IsWin7Wim and the other helpers each start their own
            // process.
            XmlDocument xmlWim = GetWimInfo(wimFile);

            Version wimVersion;

            if (null == xmlWim)
            {
                WriteLog("GetWimVersion: Could not get the info from the WIM file: " + wimFile);
                return null;
            }

            // The index is matched against the IMAGE element's INDEX attribute, the same way
            // GetWimArchitecture matches it.
            XmlNode imageNode = IntegrationKitUtilities.GetXmlNode(xmlWim, "//IMAGE[@INDEX='" + index + "']");

            if (null == imageNode)
            {
                WriteLog("GetWimVersion: Could not find information for image index " + index);
                return null;
            }

            // The ".//" form finds VERSION anywhere under the IMAGE node, not only as a direct
            // child.
            string major = IntegrationKitUtilities.GetXmlNodeValue(imageNode, ".//VERSION/MAJOR");
            string minor = IntegrationKitUtilities.GetXmlNodeValue(imageNode, ".//VERSION/MINOR");
            string build = IntegrationKitUtilities.GetXmlNodeValue(imageNode, ".//VERSION/BUILD");
            string spBuild = IntegrationKitUtilities.GetXmlNodeValue(imageNode, ".//VERSION/SPBUILD");

            // retVal is only a discard target for TryParse. Any part that does not parse as an
            // Int32 is replaced with "0", so a missing part still yields a version.
            int retVal = 0;
            if (!Int32.TryParse(major, out retVal))
            {
                major = "0";
            }
            if (!Int32.TryParse(minor, out retVal))
            {
                minor = "0";
            }
            if (!Int32.TryParse(build, out retVal))
            {
                build = "0";
            }
            if (!Int32.TryParse(spBuild, out retVal))
            {
                spBuild = "0";
            }

            // For example, MAJOR 6, MINOR 1, BUILD 7600 and an empty SPBUILD produce "6.1.7600.0",
            // which IsWin7Wim then treats as 6.1.
            wimVersion = new Version(major + "." + minor + "." + build + "." + spBuild);

            return wimVersion;
        }

        private string GetWimSystemRoot(string wimFile)
        {
            // Defaults to the first image in the WIM.
            return GetWimSystemRoot(wimFile, 1);
        }

        /// <summary>
        /// Calls the 'imagex.exe' utility to get the system root of a WIM file
        /// </summary>
        /// <param name="wimFile">Path to the wim file</param>
        /// <param name="index">Index of the image to check</param>
        /// <returns></returns>
        private string GetWimSystemRoot(string wimFile, int index)
        {
            // Returns the SYSTEMROOT text of one image from the imagex XML, or null if the tool,
            // the file, the index, the node or the value is missing.
            WriteLog("GetWimSystemRoot(): starting...");

            string waikDir = GetWaikPath();

            if (string.IsNullOrEmpty(waikDir))
            {
                WriteLog("GetWimSystemRoot: Could not get the path to the WAIK utilities.");
                return null;
            }

            if (string.IsNullOrEmpty(wimFile))
            {
                WriteLog("GetWimSystemRoot: wimFile parameter was null");
                return null;
            }

            if (!File.Exists(wimFile))
            {
                WriteLog("GetWimSystemRoot: Path to the WIM file does not exist.");
                return null;
            }

            if (index < 1)
            {
                WriteLog("GetWimSystemRoot: image index specified was < 1 (value specified = " + index + ").");
                return null;
            }

            // Uses the x86 default overload of GetWimInfo, like the version and architecture
            // helpers.
            XmlDocument xmlWimFile = GetWimInfo(wimFile);

            if (null == xmlWimFile)
            {
                WriteLog("GetWimSystemRoot: Could not get XML info from WIM file!");
                return null;
            }


            // The image is found by its INDEX attribute; an index beyond the images in the file
            // gives null here.
            XmlNode imageNode = IntegrationKitUtilities.GetXmlNode(xmlWimFile, "//IMAGE[@INDEX='" + index + "']");

            if (null == imageNode)
            {
                WriteLog("GetWimSystemRoot: Could not get the IMAGE (index=" + index + ") node from the WIM file XML info output!");
                return null;
            }

            // SYSTEMROOT is searched for anywhere below the IMAGE node, and an empty value is
            // treated as failure.
            string systemRoot = IntegrationKitUtilities.GetXmlNodeValue(imageNode, ".//SYSTEMROOT");

            if (string.IsNullOrEmpty(systemRoot))
            {
                WriteLog("GetWimSystemRoot: SYSTEMROOT was empty in WIM file XML info!");
                return null;
            }

            return systemRoot;
        }

        /// <summary>
        /// Returns the complete path to the Extensions directory
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private DirectoryInfo GetExtensionsDir(XmlNode node)
        {
            // The node is only validated here; the directory depends solely on registry values. A
            // comment node returns null without logging, so comments in the input XML are skipped
            // quietly.
            if (!IntegrationKitUtilities.IsValidXmlElement(node))
            {
                if (node.NodeType == XmlNodeType.Comment)
                {
                    return null;
                }
                WriteLog("node parameter passed in to ProcessCustomAction was not a valid XML element. Cannot continue.");
                return null;
            }
	
            // The UI install directory is tried first, and the fixed XmlStorage\Extensions suffix
            // is appended to it.
            string configMgrInstallDir = IntegrationKitUtilities.GetConfigMgrRegistryStringValue("Setup", "UI Installation Directory");
            if (string.IsNullOrEmpty(configMgrInstallDir))
            {
                // As a fallback, the site install directory is used, which needs the extra AdminUI
                // folder in the path.
                configMgrInstallDir = IntegrationKitUtilities.GetConfigMgrRegistryStringValue("Identification", "Installation Directory");
                if (string.IsNullOrEmpty(configMgrInstallDir))
                {
                    WriteLog("Error! ConfigMgr Local Install Dir property value was not found in the registry.");
                    return null;
                }

                // The trailing separator matters, because callers append "Actions\\" directly to
                // FullName without adding a separator of their own.
                configMgrInstallDir += "\\AdminUI\\XmlStorage\\Extensions\\";
            }
            else
            {
	            // Same suffix without AdminUI, because the UI install directory already points at
	            // the console folder.
	            configMgrInstallDir += "\\XmlStorage\\Extensions\\";
            }

            if (!Directory.Exists(configMgrInstallDir))
            {
                WriteLog("Error! Could not find base Extensions directory at: " + configMgrInstallDir);
                return null;
            }

            // The folder is checked for existence above and never created, so a machine without
            // the console install yields null.
            DirectoryInfo extendDir = new DirectoryInfo(configMgrInstallDir);

            return extendDir;
        }

        /// <summary>
        /// Creates the directory to store the new custom action's files
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private DirectoryInfo CreateCustomActionDir(XmlNode node)
        {
            // Makes sure that Extensions\Actions\<NodeGuid> exists and returns it. It creates
            // Actions and the GUID folder when they are missing, and reuses them when they are
            // present.
            if (!IntegrationKitUtilities.IsValidXmlElement(node))
            {
                if (node.NodeType == XmlNodeType.Comment)
                {
                    return null;
                }
                WriteLog("node parameter passed in to CreateCustomActionDir was not a valid XML element. Cannot continue.");
                return null;
            }

            // GetExtensionsDir checks the node again and resolves the base folder from the
            // registry.
            DirectoryInfo extendDir = GetExtensionsDir(node);

            if (null == extendDir)
            {
                WriteLog("Error! Could not get the path to the Extensions directory.");
                return null;
            }

            // Relies on FullName ending in a separator, as GetExtensionsDir sets up, to form
            // ...\Extensions\Actions\.
            String actionsDir = extendDir.FullName + "Actions\\";

            DirectoryInfo actionsDirInfo = null;
            // Actions is created only when missing. The DirectoryInfo returned here is only tested
            // for null and is not used later.
            if (!Directory.Exists(actionsDir))
            {
                actionsDirInfo = Directory.CreateDirectory(actionsDir);
                if (null == actionsDirInfo)
                {
                    WriteLog("Error! Could not find base Extensions directory at: " + actionsDir);
                    return null;
                }

             }

            // The folder name is the NodeGuid text found anywhere under the node, and it is used
            // as given, without changing its format.
            DirectoryInfo actionsDirInfo2 = null;
            string actionsDirGuid = IntegrationKitUtilities.GetXmlNodeValue(node, ".//NodeGuid");
            // Creating the folder can throw, for example on access denied or an invalid name; that
            // is logged and turned into null.
            if (!Directory.Exists(actionsDir + actionsDirGuid))
            {
                try
                {
                    actionsDirInfo2 = Directory.CreateDirectory(actionsDir + actionsDirGuid);
                }
                catch (Exception threw)
                {
                    WriteLog("Exception occurred while trying to create the custom action directory: " + actionsDir + actionsDirGuid + "\n" + threw.Data);
                    return null;
                }
            }
            else
            {
                // An existing GUID folder is reused as is, so running the install again does not
                // fail and keeps any files already in it.
                actionsDirInfo2 = new DirectoryInfo(actionsDir + actionsDirGuid);
            }

            return actionsDirInfo2;
        }

        /// <summary>
        /// Gets the path to the custom action direcory associated with the 
        /// specified action actions
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private DirectoryInfo GetCustomActionDir(XmlNode node)
        {
            // Lookup-only counterpart of CreateCustomActionDir: it builds the same
            // Extensions\Actions\<NodeGuid> path but returns null instead of creating it.
            if (!IntegrationKitUtilities.IsValidXmlElement(node))
            {
                if (node.NodeType == XmlNodeType.Comment)
                {
                    return null;
                }
                WriteLog("node parameter passed in to GetCustomActionDir was not a valid XML element. Cannot continue.");
                return null;
            }

            DirectoryInfo extendDir = GetExtensionsDir(node);

            if (null == extendDir)
            {
                WriteLog("Error! Could not get the path to the Extensions directory.");
                return null;
            }

            DirectoryInfo currentDir = null;

            // Reads NodeGuid with the same XPath as CreateCustomActionDir, so both methods resolve
            // the same folder for a given node.
            string actionsDirGuid = IntegrationKitUtilities.GetXmlNodeValue(node, ".//NodeGuid");

            string actionDir = extendDir.FullName + "Actions\\" + actionsDirGuid;

            // Missing folders are logged and give null; nothing is created here.
            if (!Directory.Exists(actionDir))
            {
                WriteLog("Custom action directory not found : " + actionDir);
                return null;
            }

            currentDir = new DirectoryInfo(actionDir);

            return currentDir;
        }

        /// <summary>
        /// Adds the custom action menu item to the administrative console.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private InstallerReturnValue AddCustomActionMenu(XmlNode node)
        {
            // Writes or merges an ActionDescription element into a menu XML file in each action
            // node's GUID folder. The first failure stops the whole call.
            if (null == node)
            {
				WriteLog("Xml node passed in to AddCustomActionMenu was null. Cannot continue.");
				return InstallerReturnValue.InvalidParameter;
            }

            // Each matched Nodes element is one target folder; the method only stops here when the
            // helper returns null.
            XmlNodeList actionNodes = IntegrationKitUtilities.GetXmlNodeList(node, ".//ActionXmlInfo/Nodes");

            if (null == actionNodes)
            {
                WriteLog("Custom action XML did not contain info about the custom action nodes (ActionXmlInfo). Cannot continue.");
                return InstallerReturnValue.InvalidParameter;
            }

            // The description and file name are read from the outer node on each pass, while the
            // target folder comes from each action node's own NodeGuid.
            foreach (XmlNode actionNode in actionNodes)
            {
                // The description is checked before any folder is created, so a bad input leaves
                // no new directories behind.
                XmlNode actionDescNode = IntegrationKitUtilities.GetXmlNode(node, ".//ActionXmlContent/ActionDescription");
                if (null == actionDescNode)
                {
                    WriteLog("Custom action XML did not contain info about the custom action XML file (ActionXmlContent). Cannot continue.");
                    return InstallerReturnValue.Error;
                }
                // Creates or reuses Extensions\Actions\<NodeGuid> for this action node.
                DirectoryInfo actionDir = CreateCustomActionDir(actionNode);

                if (null == actionDir)
                {
                    WriteLog("Could not create the custom action directory. Cannot continue.");
                    return InstallerReturnValue.Error;
                }

                // The same FileName value is used for every folder.
                string xmlFileName = IntegrationKitUtilities.GetXmlNodeValue(node, ".//FileName");

                if (string.IsNullOrEmpty(xmlFileName))
                {
                    WriteLog("File name for new custom action XML file not found. Cannot continue.");
                    return InstallerReturnValue.Error;
                }

                // FullName of the GUID folder has no trailing separator, so one is added here.
                string fileName = actionDir.FullName + "\\" + xmlFileName;

                //  If the menu item XML file doesn't exist, create that file.
                if (!File.Exists(fileName))
                {
                    WriteLog("Custom action menu XML file (" + fileName + ") does not exist. Creating a new file");
                    // A new file gets an XML declaration followed by the description element's
                    // markup, written as text rather than through XmlDocument.Save.
                    string actionXml = "<?xml version=\"1.0\" encoding=\"utf-8\" ?>" + actionDescNode.OuterXml.ToString();

                    if (!IntegrationKitUtilities.ExportTextFileNoDialog(fileName, actionXml))
                    {
                        WriteLog("Could not create the custom action form XML file (" + fileName + "). Cannot continue.");
                        return InstallerReturnValue.Error;
                    }

                    // Nothing is left to merge for a file that was just written, so the loop moves
                    // to the next action node.
                    continue;
                }

                // If the XML file exists, we will check if our menu item already exists in that file. 
                // If that it exists, we will replace that element, 
                // if is doesn't exist, that we will add it, below any existing ones.

                WriteLog("Custom action menu XML file (" + fileName + ") found. Checking current contents.");
                // From here on, the existing file is loaded, changed in memory and saved back once
                // at the end of this pass.
                XmlDocument currentXmlDoc = new XmlDocument();

                try
                {
                    // A file that cannot be parsed returns Exception rather than Error, so callers
                    // can tell a corrupt file from a missing value.
                    currentXmlDoc.Load(fileName);
                }
                catch (Exception threw)
                {
                    WriteLog("Exception occurred while trying to create open the custom action XML: " + fileName + "\n" + threw.Data);
                    return InstallerReturnValue.Exception;
                }

                // The XPath is relative to the document, so it matches a root element named
                // ActionDescription.
                XmlNodeList currentActionMenuDescs = IntegrationKitUtilities.GetXmlNodeList(currentXmlDoc, "./ActionDescription");

                // Existing XML file has no menu nodes, insert our XML into the file content and move on.
                if (null == currentActionMenuDescs)
                {
                    WriteLog("Custom action XML file exists but did not contain any ActionDescription nodes. Replacing content of the file.");
                    string actionXml = "<?xml version=\"1.0\" encoding=\"utf-8\" ?>" + actionDescNode.OuterXml.ToString();

                    if (!IntegrationKitUtilities.ExportTextFileNoDialog(fileName, actionXml))
                    {
                        WriteLog("Could not create the custom action form XML file (" + fileName + "). Cannot continue.");
                        return InstallerReturnValue.Error;
                    }

                    continue;
                }

                WriteLog("Custom action XML file exists and has ActionDescription nodes. Checking to see if this action exists.");

                // DisplayName is the merge key; it is placed inside single quotes in the XPath
                // below.
                string displayName = IntegrationKitUtilities.GetXmlAttribute(actionDescNode, "DisplayName");

                if (string.IsNullOrEmpty(displayName))
                {
                    WriteLog("Display name for new action not found. Cannot continue.");
                    return InstallerReturnValue.Error;
                }

                // Looks for an existing top-level ActionDescription with the same DisplayName; the
                // match is case-sensitive.
                XmlNode currentActionMenuDesc = IntegrationKitUtilities.GetXmlNode(currentXmlDoc, "./ActionDescription[@DisplayName='" + displayName + "']");
                // The menu item specified does not exist, add it
                if (null == currentActionMenuDesc)
                {
                    WriteLog("Current action menu XML file does not contain this action. Adding it.");
                    // ImportNode with deep=true copies the whole subtree into currentXmlDoc, which
                    // AppendChild requires for a node from another document.
                    XmlNode actionDescNodeImport = currentXmlDoc.ImportNode(actionDescNode, true);
                    currentXmlDoc.AppendChild(actionDescNodeImport);
                }
                //The menu item specified does exist, check the class attribute for 'Group'
                else
                {
                    WriteLog("Current action menu XML file already contains this action. Checking any child nodes.");
                    // If the existing entry is a group (Class = Group, in any case), the merge
                    // goes one level down into its ActionGroups instead of replacing the group, so
                    // other items in the group are kept.
                    if (string.Compare(IntegrationKitUtilities.GetXmlAttribute(currentActionMenuDesc, "Class"), "Group", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        // Get the description of the child menuitem we are trying to import
                        XmlNode childMenuItemDesc = IntegrationKitUtilities.GetXmlNode(actionDescNode, "./ActionGroups/ActionDescription");
                        // A group merge needs the incoming description to carry its own
                        // ActionGroups/ActionDescription child.
                        if (null == childMenuItemDesc)
                        {
                            WriteLog("Found existing ActionDescription with class=Group, but child 'ActionDescription' element not found in XML. Cannot continue.");
                            return InstallerReturnValue.Error;
                        }

                        // The child's DisplayName is the key for finding a match inside the
                        // existing group.
                        string childDisplayName = IntegrationKitUtilities.GetXmlAttribute(childMenuItemDesc, "DisplayName");

                        if (string.IsNullOrEmpty(childDisplayName))
                        {
                            WriteLog("Display name for new action not found. Cannot continue.");
                            return InstallerReturnValue.Error;
                        }

                        // The existing group must already have an ActionGroups element to receive
                        // the child.
                        XmlNode rootMenuItem = IntegrationKitUtilities.GetXmlNode(currentActionMenuDesc, "./ActionGroups");

                        if (null == rootMenuItem)
                        {
                            WriteLog("Found existing ActionDescription with class=Group, but 'ActionGroups' element not found in XML. Cannot continue.");
                            return InstallerReturnValue.Error;
                        }

                        //  Find any child node menu items which match the display name we are trying to import
                        XmlNode currentChildMenuItem = IntegrationKitUtilities.GetXmlNode(rootMenuItem, "./ActionDescription[@DisplayName='" + childDisplayName + "']");

                        // A child with a new name is added at the end of the group; one with a
                        // matching name is replaced in place, so its order is kept.
                        if (null == currentChildMenuItem)
                        {
                            WriteLog("Current action menu XML file does not contain the child action. Adding the child node.");
                            // The imported copy belongs to currentXmlDoc, which the append into
                            // the group requires.
                            XmlNode childMenuItemDescImport = currentXmlDoc.ImportNode(childMenuItemDesc, true);
                            rootMenuItem.AppendChild(childMenuItemDescImport);
                        }
                        else
                        {
                            WriteLog("Current action menu XML file already contains this action. Replacing the content.");
                            // Replacing rather than appending means running the install twice
                            // leaves one entry per DisplayName.
                            XmlNode childMenuItemDescImport = currentXmlDoc.ImportNode(childMenuItemDesc, true);

                            if (null == childMenuItemDescImport)
                            {
                                WriteLog("An error occurred when importing the new action menu element into the existing child action. Cannot continue.");
                                return InstallerReturnValue.Error;
                            }

                            // ReplaceChild puts the new node where the old one was, so menu order
                            // does not change.
                            rootMenuItem.ReplaceChild(childMenuItemDescImport, currentChildMenuItem);
                        }
                    }
                    else
                    {
                        WriteLog("Current action menu XML file already contains this action. Replacing the content.");
                        // For a non-group entry with the same name, the whole incoming element
                        // replaces the existing one.
                        XmlNode moveToReplacementLocation = currentXmlDoc.ImportNode(actionDescNode, true);

                        if (null == moveToReplacementLocation)
                        {
                            WriteLog("An error occurred when importing the new action menu element into the existing child action. Cannot continue.");
                            return InstallerReturnValue.Error;

                        }

                        // The replacement goes through the existing element's parent, so its
                        // position among its siblings is kept.
                        currentActionMenuDesc.ParentNode.ReplaceChild(moveToReplacementLocation, currentActionMenuDesc);
                    }
                }
                // Saved once after each merge, so the next action node that shares this file name
                // starts from the updated content.
                currentXmlDoc.Save(fileName);
            }

            // Success is reached only when every action node was written or merged without an
            // early return.
            return InstallerReturnValue.Success;
        }

        #endregion
    }
}
