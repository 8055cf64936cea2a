/*
 * Installs WMI MOF files by writing a site code into each .mof file in a directory and then
 * compiling it with mofcomp.exe from the system wbem folder. The result comes back as a message
 * string. The constructors set up the shared logger from a config path, and InstallMOFFiles sets
 * it up again from a config file one level above the MOF directory before it does any work. Each
 * file goes through site-code replacement, then a lookup of the compiler, then a compile run. A
 * failure records a message and the loop moves on to the next file. A private helper appends an
 * escaped credentials instance to a MOF file.
 */
using System;
using System.IO;
using Calranex.Integration.Common;

namespace Calranex.Integration.InstallHelper
{
    public class InstallHelper
    {
        #region Constants
        /// <summary>
        /// Placeholder token that is searched for in each MOF file and replaced in place with the
        /// site code.
        /// </summary>
        private const string REPLACESITECODE = "REPLACESITECODE";
        #endregion

        #region PrivateVariables
        private string SiteCode;
        #endregion
        /// <summary>
        /// Chains to the path constructor, so the logger is set up before the site code is stored.
        /// </summary>
        public InstallHelper(string appConfigPath, string siteCode)
            : this(appConfigPath)
        {
            SiteCode = siteCode;
        }

        public InstallHelper(string appConfigPath)
        {
            GARVILIAApplicationLogger.IntializeLogger(appConfigPath);
        }

        /// <summary>
        /// Skips logger setup, which is safe for InstallMOFFiles because it sets up the logger
        /// itself before logging.
        /// </summary>
        public InstallHelper()
        { }


        /// <summary>
        /// Installs the MOF files in the specified directory.
        /// </summary>
        /// <param name="mofFileDirectory">The directory path files.</param>
        /// <param name="siteCode">sitecode.</param>
        /// <returns>
        /// Empty String if Successful else Error.
        /// </returns>
        public string InstallMOFFiles(string mofFileDirectory, string siteCode)
        {
            // Only failures assign this value, and a later successful file does not clear it. The
            // caller therefore gets the last error message, or an empty string when every file
            // compiles or no files are found.
            string retVal = string.Empty;
            try
            {
                // For example, C:\Setup\Mofs gives
                // C:\Setup\Mofs\..\Calranex.Integration.InstallHelper.dll.Config, which is the
                // config file in the parent folder.
                string baseCalranexInfoLogPath = Path.Combine(mofFileDirectory, "..",
                                                           "Calranex.Integration.InstallHelper.dll.Config");
                GARVILIAApplicationLogger.IntializeLogger(baseCalranexInfoLogPath);
                GARVILIAApplicationLogger.Instance.LogInfo("Installing MOF Files now...");
                DirectoryInfo mofDirInfo = new DirectoryInfo(mofFileDirectory);
                if (mofDirInfo != null)
                {
                    // Matches only files directly in this folder. An empty match skips the loop
                    // and returns an empty string.
                    FileInfo[] mofFileInfos = mofDirInfo.GetFiles("*.mof");
                    foreach (FileInfo mofFileInfo in mofFileInfos)
                    {

                        string mofFileFullName = mofFileInfo.FullName;

                        ///Install Each of the Mof Files
                        GARVILIAApplicationLogger.Instance.LogInfo("Installing MOF File: ", mofFileFullName);
                        if (File.Exists(mofFileFullName))
                        {
                            // A null or empty site code fails every file with the same message,
                            // and nothing is compiled.
                            if (!string.IsNullOrEmpty(siteCode))
                            {
                                // NUL characters become spaces before trimming, so "ABC\0\0"
                                // becomes "ABC" in the end. The file is rewritten before
                                // compiling, and when the replacement fails that file is not
                                // compiled.
                                if (!Utilities.ReplaceStringInFile(mofFileFullName, REPLACESITECODE, siteCode.Replace('\0',' ').Trim()))
                                {
                                    retVal = "Unable to Replace Sitecode information in MOF File";
                                }
                                else
                                {
                                    ///Run the MofComp.exe to compile the MOF File
                                    string systemDir = Environment.GetFolderPath(Environment.SpecialFolder.System);
                                    // GetFullPath normalizes the combined path, for example to
                                    // C:\Windows\system32\wbem.
                                    string wbemDir = Path.GetFullPath(Path.Combine(systemDir, "wbem"));
                                    if (Directory.Exists(wbemDir))
                                    {
                                        string mofCompPath = Path.Combine(wbemDir, "mofcomp.exe");
                                        if (File.Exists(mofCompPath))
                                        {
                                            GARVILIAApplicationLogger.Instance.LogInfo("Found MofComp utiltiy at: ", mofCompPath);
                                            // Quotes the path so that a path containing spaces
                                            // reaches mofcomp as a single argument.
                                            string mofCompParams = "\"" + mofFileFullName + "\"";
                                            string stdOut = string.Empty;

                                            GARVILIAApplicationLogger.Instance.LogInfo("Running MofComp.exe to compile the MOF file");
                                            // Runs with the wbem folder as the working directory,
                                            // and the captured standard output is logged right
                                            // after.
                                            int exitCode = Utilities.RunExe(mofCompPath, wbemDir, mofCompParams,
                                                                            10000, out stdOut);
                                            GARVILIAApplicationLogger.Instance.LogInfo(stdOut);
                                            // A nonzero exit code marks only this file as failed,
                                            // and the remaining files are still compiled.
                                            if (exitCode != 0)
                                            {
                                                retVal = "Error while compiling the MOF files";
                                                GARVILIAApplicationLogger.Instance.LogError(string.Empty, retVal);
                                            }
                                            else
                                            {
                                                GARVILIAApplicationLogger.Instance.LogInfo("Successfully compiled the MOF File", mofFileFullName);
                                            }
                                        }
                                        else
                                        {
                                            retVal = "MOFCOMP utility doesn't exist for compiling MOF files";
                                            GARVILIAApplicationLogger.Instance.LogError(string.Empty, retVal);
                                        }
                                    }
                                    else
                                    {
                                        retVal = "WBEM directory doesn't exist for compiling MOF files";
                                        GARVILIAApplicationLogger.Instance.LogError(string.Empty, retVal);
                                    }
                                }
                            }
                            else
                            {
                                retVal = "Unable to get the Site Code cannot proceed with installtion";
                                GARVILIAApplicationLogger.Instance.LogError(string.Empty, retVal);
                            }
                        }
                        else
                        {
                            retVal = "MOF File doesn't exist for compiling";
                            GARVILIAApplicationLogger.Instance.LogError(string.Empty, retVal);
                        }
                    }
                }
                else
                {
                    retVal = "MOF Files doesn't exist for compiling";
                    GARVILIAApplicationLogger.Instance.LogError(string.Empty, retVal);
                }
            }
            catch (Exception e)
            {
                // An exception stops the remaining files from being processed, and its message
                // becomes the return value.
                retVal = e.Message;
                GARVILIAApplicationLogger.Instance.LogError("Exception while compiling MOF Files", e);
            }
            return retVal;
        }

        /// <summary>
        /// Called from Installer Class. Updates the Mof File to SMS_Calranex_UCS_Credentials with password
        /// </summary>
        /// <param name="mofFileFullName">Full Name of the MOF File.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password</param>
        private void UpdateInstanceInformation(string mofFileFullName, string userName, string password)
        {
            try
            {
                string text = File.ReadAllText(mofFileFullName);
                // Backslashes are doubled before quotes are escaped, because the reverse order
                // would double the backslash added for each quote. For example, pa"ss becomes
                // pa\"ss rather than pa\\"ss. The doubled braces produce literal braces in the
                // format string, and ResourceID is always 1.
                string instanceInfo =
                    string.Format(
                        "instance of SMS_Calranex_UCS_Credentials {{ Password = \"{0}\";ResourceID = 1;Username = \"{1}\"; }};",
                        password.Replace("\\", "\\\\").Replace("\"", "\\\""), userName.Replace("\\", "\\\\").Replace("\"", "\\\""));
                // Appends the instance after a newline and keeps the existing content, so each
                // call adds another instance.
                File.WriteAllText(mofFileFullName, text + "\n" + instanceInfo);
            }
            catch (Exception e)
            {
                // Failures are only logged, so a caller cannot tell whether the file was updated.
                GARVILIAApplicationLogger.Instance.LogError("Exception while updating MOF File", e);
            }
        }
    }
}
