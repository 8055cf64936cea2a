using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder;

namespace Calranex.Integration.Examples.ConsoleHost
{
    /// <summary>
    /// arraybuilder [rule.xml]: opens the Array Builder dialog the way the Profiles Manager does for a RAID profile.
    /// On OK it prints the rule name and version and writes the rule XML to rule.xml (or to the output without a file).
    /// The rule names of the other rule files in rule.xml's folder stand for the other RAID profiles.
    /// </summary>
    internal static class ArrayBuilderCommand
    {
        #region Methods
        internal static int Run(string[] args)
        {
            string ruleFile = args.Length > 0 ? Path.GetFullPath(args[0]) : null;

            // The vendor capability file, where the Profiles Manager reads it.
            string configFile = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "..", "XmlStorage", "Extensions", "Calranex", "IMC", "Calranex.ArrayBuilderConfigFile.XML");
            XmlDocument configInfo = new XmlDocument();
            configInfo.Load(configFile);

            Application.EnableVisualStyles();
            using (ArrayBuilderDialog dialog = new ArrayBuilderDialog())
            {
                dialog.XmlConfigInfo = configInfo;
                dialog.StringContent = ruleFile != null && File.Exists(ruleFile) ? File.ReadAllText(ruleFile) : string.Empty;
                dialog.TextWasChanged = false;
                dialog.RaidProfileNameList = GetOtherRuleNames(ruleFile);

                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    Console.WriteLine("Cancelled.");
                    return 1;
                }

                string ruleXml = dialog.StringContent;
                Console.WriteLine("Rule name: " + dialog.RuleName);
                Console.WriteLine("Version: " + dialog.Version);
                if (ruleFile == null)
                {
                    Console.WriteLine(ruleXml);
                }
                else
                {
                    File.WriteAllText(ruleFile, ruleXml);
                    Console.WriteLine("Written to " + ruleFile);
                }
            }

            return 0;
        }

        private static List<string> GetOtherRuleNames(string ruleFile)
        {
            List<string> names = new List<string>();
            if (ruleFile == null)
            {
                return names;
            }

            foreach (string file in Directory.GetFiles(Path.GetDirectoryName(ruleFile), "*.xml"))
            {
                if (string.Equals(Path.GetFullPath(file), ruleFile, StringComparison.Ordinal))
                {
                    continue;
                }

                try
                {
                    XmlDocument rule = new XmlDocument();
                    rule.Load(file);
                    XmlNode ruleName = rule.SelectSingleNode("/ArrayConfigurationFile/ArrayConfigurationRule/RuleName");
                    if (ruleName != null)
                    {
                        names.Add(ruleName.InnerText);
                    }
                }
                catch (XmlException)
                {
                }
            }

            return names;
        }
        #endregion
    }
}
