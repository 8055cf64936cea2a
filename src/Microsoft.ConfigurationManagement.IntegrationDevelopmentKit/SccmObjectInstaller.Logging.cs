using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Globalization;

namespace Microsoft.ConfigurationManagement.IntegrationDevelopmentKit
{
    public partial class SccmObjectInstaller
    {
        /// <summary>
        /// Appends a timestamped line to the in-memory LogString and to the log file. Every
        /// exception is swallowed, so a logging failure never stops the install.
        /// </summary>
        private void WriteLog(string message)
        {
            try
            {
                string LOGFILENAME_Fullpath=string.Empty;
                //if no folder is given, just use the install folder
                if (string.IsNullOrEmpty(LogDir))
                {
                    // A bare file name is resolved against the process's current directory.
                    LOGFILENAME_Fullpath = LOGFILENAME;
                }
                else
                {
                    DirectoryInfo d = new DirectoryInfo(LogDir);
                    // For example, LogDir "C:\Logs" gives "C:\Logs\" followed by LOGFILENAME.
                    // DirectoryInfo.FullName also turns a relative LogDir into an absolute path.
                    LOGFILENAME_Fullpath = d.FullName + @"\" + LOGFILENAME;
                }

                // format the string that gets printed to the log
                message = string.Format(CultureInfo.CurrentCulture, "{0} :: {1}", DateTime.Now.ToString(), message);
                // The in-memory copy is added before the file write, so it keeps the line even
                // when the write below fails.
                LogString.AppendLine(message);
                SaveLogToFile(LOGFILENAME_Fullpath, message + "\n", FileMode.Append);
            }
            catch
            {
                // do nothing.. just squash the errors
                // sounds like we ran into permissions problems (errors like cant create the log file or cant write to the log file)
            }
        }

        /// <summary>
        /// In memory the error sits between two banner lines. In the file it is padded with blank
        /// lines instead. Every exception is swallowed.
        /// </summary>
        private void WriteError(string message)
        {
            try
            {
                string LOGFILENAME_Fullpath = string.Empty;
                //if no folder is given, just use the install folder
                if (string.IsNullOrEmpty(LogDir))
                {
                    LOGFILENAME_Fullpath = LOGFILENAME;
                }
                else
                {
                    DirectoryInfo d = new DirectoryInfo(LogDir);
                    LOGFILENAME_Fullpath = d.FullName + Path.DirectorySeparatorChar + LOGFILENAME;
                }


                string newmessage = string.Format(CultureInfo.CurrentCulture, "{0} :: {1}\n", DateTime.Now.ToString(), message);

                LogString.AppendLine("================================================================================[ ERROR ]=================");
                LogString.AppendLine(newmessage);
                LogString.AppendLine("================================================================================[ ERROR ]=================");

                // actually write out to the log file
                SaveLogToFile(LOGFILENAME_Fullpath, "\n\n" + newmessage + "\n\n", FileMode.Append);
            }
            catch
            {
                // do nothing.. just squash the errors.. like we cant write to the log file.. etc
            }
        }

        /// <summary>
        /// Copies the secondary log into LogString and appends it to the main log file. Failures go
        /// through WriteError rather than being thrown.
        /// </summary>
        private void DumpSecondaryLog()
        {
            try
            {

                string LOGFILENAME_Fullpath = string.Empty;
                //if no folder is given, just use the install folder
                if (string.IsNullOrEmpty(LogDir))
                {
                    LOGFILENAME_Fullpath = LOGFILENAME;
                }
                else
                {
                    DirectoryInfo d = new DirectoryInfo(LogDir);
                    LOGFILENAME_Fullpath = d.FullName + Path.DirectorySeparatorChar + LOGFILENAME;
                }

                // LogFile is flushed and closed before the secondary file is read. After this it
                // stays closed.
                if (LogFile != null)
                {
                    // make sure everything is flushed
                    LogFile.Flush();
                    LogFile.Close();
                }

                // read in our second log file
                FileStream ostrm = new FileStream(SccmObjectInstaller.SECONDARYLOGFILE, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 8, true);
                StreamReader reader = new StreamReader(ostrm);

                // The secondary file was opened with FileShare.ReadWrite, so the read succeeds
                // while another handle still has it open for writing.
                string text = reader.ReadToEnd();
                LogString.AppendLine("=====================================================");
                LogString.AppendLine(" Secondary Log info (from integration kit methods)");
                LogString.AppendLine(" ");
                LogString.Append(text);
                LogString.AppendLine(" ");
                LogString.AppendLine("=====================================================");

                // actually write out to the log file
                SaveLogToFile(LOGFILENAME_Fullpath, "\n\n" + text + "\n\n", FileMode.Append);

                ostrm.Close();
                reader.Close();
            }
            catch (Exception e)
            {
                this.WriteError(e.Message);
            }
        }

        /// <summary>
        /// Returns without writing when fileName is null or empty. Only IOException is caught here;
        /// any other exception goes to the caller.
        /// </summary>
        private void SaveLogToFile(string fileName, string textString, System.IO.FileMode mode)
        {
            string LOGFILENAME_Fullpath= String.Empty;
            // write to the log file
            try
            {
                if (string.IsNullOrEmpty(fileName))
                    return;

                //if no folder is given, just use the install folder
                if (string.IsNullOrEmpty(LogDir))
                {
                    LOGFILENAME_Fullpath = LOGFILENAME;
                }
                else
                {
                    DirectoryInfo d = new DirectoryInfo(LogDir);
                    // This path is used only in the message box below. The stream opens fileName
                    // exactly as passed in.
                    LOGFILENAME_Fullpath = d.FullName + Path.DirectorySeparatorChar + fileName;
                }

                // FileShare.ReadWrite lets other handles keep the log open while this write
                // appends.
                FileStream ostrm = new FileStream(fileName, mode, FileAccess.Write, FileShare.ReadWrite, 8, true);
                StreamWriter writer = new StreamWriter(ostrm);
                writer.Write(textString);
                writer.Close();
            }
            catch (IOException)
            {
                MessageBox.Show("Unable to open log file : " + LOGFILENAME_Fullpath);
                return;
            }
        }

        /// <summary>
        /// Builds a new InstallerStatus and replaces Status as a whole, so no field from the
        /// previous status carries over.
        /// </summary>
        private void SetStatusMessage(string section, string statusMessage, InstallerReturnValue statusType, int pctComplete)
        {
            InstallerStatus commandStatus = new InstallerStatus();
            commandStatus.CurrentSection = section;
            commandStatus.PercentComplete = pctComplete;
            commandStatus.StatusMessage = statusMessage;
            commandStatus.StatusValue = statusType;

            this.Status = commandStatus;
        }
    }
}
