using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Calranex.Integration.Common;

namespace Calranex.Integration.ConfigurationManager
{
    /// <summary>
    /// Discovery Data Record (DDR) writer. Collects the properties of one discovered resource and writes them in the text
    /// DDR form that the site's Discovery Data Manager reads from its ddm.box inbox.
    /// </summary>
    public class DDRFile
    {
        #region Enums
        /// <summary>
        /// Property flags of a DDR property.
        /// </summary>
        [Flags]
        public enum DDRPropertyFlagsEnum
        {
            ADDPROP_KEY = 0x8,
            ADDPROP_ARRAY = 0x10,
            ADDPROP_NAME = 0x44
        }
        #endregion

        #region Constants
        /// <summary>
        /// Type code of a string property.
        /// </summary>
        private const int DDR_TYPE_STRING = 11;
        #endregion

        #region PrivateVariables
        private readonly string architecture;
        private readonly string agentName;
        private readonly string siteCode;
        private readonly StringBuilder properties = new StringBuilder();
        #endregion

        /// <summary>
        /// Starts a new DDR.
        /// </summary>
        /// <param name="architecture">Resource architecture (e.g. System)</param>
        /// <param name="agentName">Name of the discovery agent</param>
        /// <param name="siteCode">Site code of the site the DDR is meant for</param>
        public DDRFile(string architecture, string agentName, string siteCode)
        {
            this.architecture = architecture;
            this.agentName = agentName;
            this.siteCode = siteCode;
        }

        /// <summary>
        /// Adds a string property.
        /// </summary>
        public void DDRAddString(string name, string value, int width, DDRPropertyFlagsEnum flags)
        {
            AppendHeader(name, width, flags);
            properties.AppendLine("<" + Fit(value, width) + ">");
            properties.AppendLine("END_PROPERTY");
        }

        /// <summary>
        /// Adds a string array property.
        /// </summary>
        public void DDRAddStringArray(string name, string[] values, int width, DDRPropertyFlagsEnum flags)
        {
            // The array flag is always added, so callers may pass the same flags they would for a
            // single string.
            AppendHeader(name, width, flags | DDRPropertyFlagsEnum.ADDPROP_ARRAY);
            properties.AppendLine("BEGIN_ARRAY_VALUES");
            // A null array still writes an empty BEGIN_ARRAY_VALUES/END_ARRAY_VALUES pair.
            foreach (string value in values ?? new string[0])
            {
                properties.AppendLine("<" + Fit(value, width) + ">");
            }
            properties.AppendLine("END_ARRAY_VALUES");
            properties.AppendLine("END_PROPERTY");
        }

        /// <summary>
        /// Writes the DDR file.
        /// </summary>
        /// <param name="fullPath">Path of the file, usually in the site's ddm.box inbox</param>
        public void DDRWrite(string fullPath)
        {
            StringBuilder ddr = new StringBuilder();
            ddr.AppendLine("Architecture<" + architecture + ">");
            // The timestamp is local time in a fixed invariant-culture format, so it does not
            // depend on the machine's culture.
            ddr.AppendLine("AgentInfo<" + agentName + "><" + siteCode + "><" + DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + ">");
            // Properties are never cleared, so a second write repeats every property added so far.
            ddr.Append(properties);
            ddr.AppendLine("FEOF");
            // Written under another name first, so that the inbox never shows a half-written DDR
            string tempPath = fullPath + ".tmp";
            File.WriteAllText(tempPath, ddr.ToString());
            // File.Move fails when the target exists, so an earlier DDR with the same name is
            // removed first.
            if (File.Exists(fullPath))
            {
                File.Delete(fullPath);
            }
            File.Move(tempPath, fullPath);
            GARVILIAApplicationLogger.Instance.LogInfo("Wrote DDR file", fullPath);
        }

        private void AppendHeader(string name, int width, DDRPropertyFlagsEnum flags)
        {
            properties.AppendLine("BEGIN_PROPERTY");
            // Flags are written as their integer value. For example, KEY plus ARRAY (0x8 | 0x10)
            // with width 64 gives "<24><Name><11><64>".
            properties.AppendLine(string.Format(CultureInfo.InvariantCulture, "<{0}><{1}><{2}><{3}>", (int)flags, name, DDR_TYPE_STRING, width));
        }

        /// <summary>
        /// Values are never cut to the width. Null becomes "&lt;&gt;" and line breaks become
        /// spaces.
        /// </summary>
        private static string Fit(string value, int width)
        {
            // One value per line; the width only goes into the property header
            return (value ?? string.Empty).Replace("\r", " ").Replace("\n", " ");
        }
    }
}
