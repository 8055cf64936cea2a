/*
 * Runs an external program, or a batch file through cmd.exe, as a child process and returns its
 * exit code, with a text log of what happened in the out string. RunExe checks its arguments,
 * throwing when the program or working directory is missing, and logs the defaults it applies. It
 * then starts the process with output and error redirected, collects both streams asynchronously,
 * and waits within the timeout, killing the process if the wait runs out. Standard error is added
 * to the log only on a non-zero exit code. RunBat repeats the checks and hands the batch file to
 * RunExe via "cmd.exe /c".
 */
using System;
using System.IO;
using System.Diagnostics;

namespace Microsoft.ConfigurationManagement.IntegrationDevelopmentKit
{
    public class RunCommandLine
    {
        public static int RunExe(string exeName, string workingDirectory, string argsLine, int timeoutSeconds, out string stdOutput)
        {
            stdOutput = string.Empty;

            if (String.IsNullOrEmpty(exeName))
            {
                throw new ArgumentException("RunExe: Parameter 'exeName' was null when calling RunExe");
            }

            if (String.IsNullOrEmpty(argsLine))
            {
                stdOutput += "\n\nRunExe: 'argsLine' parameter was null. Running command line without arguments.\n";
            }

            // An empty directory falls back to this process's current directory, so relative paths
            // in argsLine resolve there.
            if (String.IsNullOrEmpty(workingDirectory))
            {
                workingDirectory = System.IO.Directory.GetCurrentDirectory();
                stdOutput += "\n\nRunExe: 'workingDirectory' parameter was null. Setting the working directory to the current directory, which is " + workingDirectory + "\n";
            }

            if (!System.IO.Directory.Exists(workingDirectory))
            {
                throw new ArgumentException("RunExe: 'workingDirectory' specified (" + workingDirectory + ") does not exist.");
            }

            if (timeoutSeconds < 0)
            {
                stdOutput += "\n\nRunExe: 'timeoutSeconds' parameter was invalid. Setting timeout to 0 (no timeout).\n";
                // Zero is later turned into an unbounded wait, so a negative value means the
                // caller waits until the program ends.
                timeoutSeconds = 0;
            }

            if (!System.IO.File.Exists(exeName))
            {
                throw new ArgumentException("RunExe: File name to run (" + exeName + ") was not found. Cannot continue.");
            }

            // Backslash paths are mapped by MONO_IOMAP for file calls but not when a process is started, and a program
            // named without a folder is not looked for in the current directory there
            if (Path.DirectorySeparatorChar != '\\')
            {
                // GetFullPath resolves against this process's current directory, not
                // workingDirectory, so "tools\run.exe" with current directory /home/u becomes
                // /home/u/tools/run.exe.
                exeName = Path.GetFullPath(exeName.Replace('\\', Path.DirectorySeparatorChar));
                workingDirectory = workingDirectory.Replace('\\', Path.DirectorySeparatorChar);
            }

            bool showProcessWindow = false;

            Process processToLaunch = new Process();
            string stdErr = string.Empty;
            System.Text.StringBuilder outBuilder = new System.Text.StringBuilder();
            System.Text.StringBuilder errBuilder = new System.Text.StringBuilder();

            try
            {
                processToLaunch.StartInfo.FileName = exeName;
                processToLaunch.StartInfo.Arguments = argsLine;
                processToLaunch.StartInfo.WorkingDirectory = workingDirectory;
                if (showProcessWindow == true)
                {
                    processToLaunch.StartInfo.UseShellExecute = true;
                    processToLaunch.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
                    processToLaunch.StartInfo.CreateNoWindow = true;
                }
                else
                {
                    // Redirecting standard output and error requires UseShellExecute to be false.
                    processToLaunch.StartInfo.UseShellExecute = false;
                    processToLaunch.StartInfo.CreateNoWindow = true;
                    processToLaunch.StartInfo.RedirectStandardOutput = true; //needed to hide stdoutput
                    processToLaunch.StartInfo.RedirectStandardError = true; //needed to hide stderr
                }
                stdOutput = "\n\nRunExe: Running command line: " + processToLaunch.StartInfo.FileName + " " + processToLaunch.StartInfo.Arguments + "\n";

                processToLaunch.Start();
                stdOutput += "\nRunExe: Process started.\n\n";
                // Setting working-set limits on a process that has already exited throws, and such
                // a throw lands in the catch below and returns -1.
                if (!processToLaunch.HasExited)
                {
                    processToLaunch.MaxWorkingSet = new IntPtr(41943040); //=40Mb
                    processToLaunch.MinWorkingSet = new IntPtr(20971520); //=20Mb
                }

                if (!showProcessWindow)
                {
                    // These handlers run on thread-pool threads, so each builder is locked while a
                    // line is appended; a null Data marks the end of that stream. They are
                    // attached before the Begin...ReadLine calls so that no early line is missed.
                    processToLaunch.OutputDataReceived += (s, e) => { if (e.Data != null) lock (outBuilder) outBuilder.AppendLine(e.Data); };
                    processToLaunch.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (errBuilder) errBuilder.AppendLine(e.Data); };
                    processToLaunch.BeginOutputReadLine();
                    processToLaunch.BeginErrorReadLine();
                }

                // The timeout is converted to milliseconds, so 30 becomes 30000, while 0 becomes
                // -1, which waits without limit.
                bool exited = processToLaunch.WaitForExit(timeoutSeconds > 0 ? timeoutSeconds * 1000 : -1);
                if (!exited || !processToLaunch.HasExited)
                {
                    stdOutput += "\nRunExe: Program exceeded the extended timeout allowed. Killing the process.\n";
                    // After a kill, whatever was captured so far is still added to the log below.
                    processToLaunch.Kill();
                }
                else if (!showProcessWindow)
                {
                    // After a timed wait succeeds, the parameterless WaitForExit also waits for
                    // the asynchronous readers to reach end of stream, so the builders hold all
                    // output before they are read.
                    processToLaunch.WaitForExit();
                }

                if (!showProcessWindow)
                {
                    // The locks stop a late handler from appending while the builder is being
                    // read.
                    lock (outBuilder) stdOutput += outBuilder.ToString();
                    lock (errBuilder) stdErr += errBuilder.ToString();
                }

                var exitCode = processToLaunch.ExitCode;
                stdOutput += "\n\nRunExe: Process ended with exit code [" + exitCode.ToString() + "]\n";
                // On exit code 0, the captured standard error is dropped from the log.
                if (exitCode != 0)
                {
                    stdOutput += "\nRunExe: Non-zero exit code. Adding StdError output from process: \n" + stdErr + "\n";
                }
                if (processToLaunch != null) processToLaunch.Close();
                return exitCode;
            }
            catch (Exception ex)
            {
                // Failures after the checks, such as a start error, are reported in the log and as
                // -1 rather than thrown. A program that itself exits with -1 returns the same
                // value.
                stdOutput += "\n\nRunExe: An error occurred running " + exeName + ".\n\n" + ex.StackTrace + "\n\n" + ex.Message + "\n\n" + ex.Data + "\n\n";
                return -1;
            }
            finally
            {
                // The finally block runs on both the normal and the error return, so the process
                // handle is released either way.
                if (processToLaunch != null) processToLaunch.Close();
            }
        }

        public static int RunBat(string fileName, string workingDirectory, string argsLine, int timeoutSeconds, out string stdOutput)
        {
            // Appending to a null string treats it as empty, so the notes below build up from
            // nothing.
            stdOutput = null;
            if (String.IsNullOrEmpty(fileName))
            {
                throw new ArgumentException("Parameter 'fileName' was null when calling RunBat");
            }

            if (String.IsNullOrEmpty(argsLine))
            {
                stdOutput += "\n'argsLine' parameter was null. Running command line without arguments";
            }

            if (String.IsNullOrEmpty(workingDirectory))
            {
                workingDirectory = System.IO.Directory.GetCurrentDirectory();
                stdOutput += "\n'workingDirectory' parameter was null. Setting the working directory to the current directory, which is " + workingDirectory;
            }

            if (!System.IO.Directory.Exists(workingDirectory))
            {
                throw new ArgumentException("'workingDirectory' specified (" + workingDirectory + ") does not exist. ");
            }

            if (timeoutSeconds < 0)
            {
                stdOutput += "\n'timeoutSeconds' parameter was invalid. Setting timeout to 0 (no timeout)";
                timeoutSeconds = 0;
            }

            if (!System.IO.File.Exists(fileName))
            {
                throw new ArgumentException("Batch file to run (" + fileName + ") was not found. Cannot continue.");
            }

            try
            {
                // The interpreter is taken from the system directory rather than searched for on
                // the path.
                string commandInterpreter = Path.Combine(Environment.SystemDirectory, "cmd.exe");
                // The out argument replaces the notes gathered above with RunExe's log. For C:\a
                // b\x.bat with argsLine "-v", the arguments are /c ""C:\a b\x.bat" -v", and the
                // outer quotes are removed by cmd, leaving the path quoted.
                return (RunExe(commandInterpreter, workingDirectory, "/c \"\"" + fileName + "\" " + argsLine + "\"", timeoutSeconds, out stdOutput));
            }
            catch (Exception)
            {
                // This is reached when RunExe throws, for example if cmd.exe does not exist. The
                // batch file is then reported as failed with -1.
                stdOutput += "An error occurred running " + fileName + ".\nOutput from the process is below:\n" + stdOutput;
                return -1;
            }
        }
    }
}
