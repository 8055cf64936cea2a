using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;

namespace Calranex.Integration.Common
{
    /// <summary>
    /// Writes the integration pack's log. The log file and level come from the appSettings
    /// (<c>LogFilePath</c>, <c>LogLevel</c>) of the configuration file given to <see cref="IntializeLogger"/>;
    /// without one, INFO and above go to Calranex.Integration.log in the temp folder.
    /// </summary>
    public sealed class GARVILIAApplicationLogger
    {
        #region declarations

        /// <summary>
        /// Only the file name; the folder is added from the temp path in the field below and again
        /// in IntializeLogger.
        /// </summary>
        private const string DEFAULTLOGFILE = "Calranex.Integration.log";

        private static readonly GARVILIAApplicationLogger _instance = new GARVILIAApplicationLogger();
        private static readonly object _lock = new object();

        /// <summary>
        /// These defaults apply until IntializeLogger runs, so lines logged before that go to the
        /// temp folder at INFO.
        /// </summary>
        private string _logFilePath = Path.Combine(Path.GetTempPath(), DEFAULTLOGFILE);
        private LogLevels _logLevel = LogLevels.INFO;

        #endregion

        private GARVILIAApplicationLogger()
        {
        }

        /// <summary>
        /// The one logger of the process.
        /// </summary>
        public static GARVILIAApplicationLogger Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Reads the log file path and level from an app.config style file.
        /// </summary>
        /// <param name="configFilePath">Path of the configuration file.</param>
        public static void IntializeLogger(string configFilePath)
        {
            // Each call starts again from the defaults. A missing file, a missing key or any read
            // error resets path and level to temp-folder INFO rather than keeping earlier
            // settings.
            string logFilePath = Path.Combine(Path.GetTempPath(), DEFAULTLOGFILE);
            LogLevels logLevel = LogLevels.INFO;
            try
            {
                if (!string.IsNullOrEmpty(configFilePath) && File.Exists(configFilePath))
                {
                    XmlDocument config = new XmlDocument();
                    config.Load(configFilePath);
                    XmlNode pathNode = config.SelectSingleNode("/configuration/appSettings/add[@key='LogFilePath']/@value");
                    XmlNode levelNode = config.SelectSingleNode("/configuration/appSettings/add[@key='LogLevel']/@value");
                    if (pathNode != null && !string.IsNullOrEmpty(pathNode.Value))
                    {
                        // Environment variables such as %ProgramData% are expanded first. A path
                        // that is still relative is taken from the config file's folder, not the
                        // working directory: "logs\a.log" beside C:\cfg\app.config becomes
                        // C:\cfg\logs\a.log.
                        logFilePath = Environment.ExpandEnvironmentVariables(pathNode.Value);
                        if (!Path.IsPathRooted(logFilePath))
                        {
                            logFilePath = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(configFilePath)), logFilePath);
                        }
                    }
                    if (levelNode != null)
                    {
                        // Case-insensitive, so "debug" works. A value that does not parse sets
                        // logLevel to the enum's zero value, not INFO.
                        Enum.TryParse(levelNode.Value, true, out logLevel);
                    }
                }
            }
            catch (Exception)
            {
            }
            // The path switch takes the same lock as the append in Write, so no line is written
            // while the target is changing.
            lock (_lock)
            {
                _instance._logFilePath = logFilePath;
                _instance._logLevel = logLevel;
            }
        }

        public void LogInfo(string context, params object[] parts)
        {
            Write(LogLevels.INFO, context, parts);
        }

        public void LogDebug(string context, params object[] parts)
        {
            Write(LogLevels.DEBUG, context, parts);
        }

        public void LogError(string context, params object[] parts)
        {
            Write(LogLevels.ERROR, context, parts);
        }

        /// <summary>
        /// Appends one line when the level is enabled: ERROR always, INFO unless the level is ERROR, DEBUG only at DEBUG.
        /// </summary>
        private void Write(LogLevels level, string context, object[] parts)
        {
            // ERROR always passes, INFO is dropped only at ERROR, and DEBUG passes only at DEBUG.
            if ((level == LogLevels.INFO && _logLevel == LogLevels.ERROR) || (level == LogLevels.DEBUG && _logLevel != LogLevels.DEBUG))
            {
                return;
            }
            StringBuilder line = new StringBuilder();
            // The line looks like "yyyy-MM-dd HH:mm:ss.fff [threadId] LEVEL context", in local
            // time.
            line.AppendFormat("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2} {3}", DateTime.Now, Thread.CurrentThread.ManagedThreadId, level, context);
            if (parts != null)
            {
                foreach (object part in parts)
                {
                    // Each part is appended after a space through its ToString; a null part adds
                    // nothing after that space.
                    line.Append(" ").Append(part);
                }
            }
            try
            {
                lock (_lock)
                {
                    // The file is opened and closed for each line. Any I/O failure is swallowed,
                    // so logging never throws to callers.
                    File.AppendAllText(_logFilePath, line.ToString() + Environment.NewLine);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
