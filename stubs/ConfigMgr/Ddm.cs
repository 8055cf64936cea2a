// Stand-in for the site's Discovery Data Manager: text DDR files dropped into the site's inbox
// \\<site server>\SMS_<site code>\inboxes\ddm.box (on this machine: //<server>/SMS_<site>/inboxes/ddm.box) become
// SMS_R_<architecture> objects, with the DDR's property names written without spaces. The inbox is read the next time
// the site is queried. A System DDR adds to the SMS_R_System object of the same key (array values are merged); other
// architectures replace the object of the same key properties. Unreadable files go to ddm.box/BADDDR.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Microsoft.ConfigurationManagement.ManagementProvider
{
    internal static class Ddm
    {
        /// <summary>Property flag of a key property (SMSResGen ADDPROP_KEY).</summary>
        private const int KeyFlag = 8;

        /// <summary>The inbox path as the site's users compute it.</summary>
        public static string InboxPath(string serverName, string siteCode)
        {
            return Path.Combine(string.Format("{0}{0}", Path.DirectorySeparatorChar), serverName, "SMS_" + siteCode, "inboxes", "ddm.box");
        }

        /// <summary>Makes the site server's inbox exist (where this machine lets it).</summary>
        public static void CreateInbox(string serverName, string siteCode)
        {
            try
            {
                Directory.CreateDirectory(InboxPath(serverName, siteCode));
            }
            catch (Exception)
            {
                // No share for this server here: discovery data cannot be dropped, as on a site whose share is unreachable.
            }
        }

        /// <summary>Turns every DDR file of the inbox into site objects and removes the file; true when there was one.</summary>
        public static bool ProcessInbox(SiteStore site)
        {
            string inbox = InboxPath(site.ServerName, site.SiteCode);
            if (!Directory.Exists(inbox))
            {
                return false;
            }
            bool processed = false;
            foreach (string file in Directory.GetFiles(inbox, "*.ddr").OrderBy(f => File.GetLastWriteTimeUtc(f)))
            {
                try
                {
                    Apply(site, File.ReadAllLines(file));
                    File.Delete(file);
                }
                catch (Exception)
                {
                    string bad = Path.Combine(inbox, "BADDDR");
                    Directory.CreateDirectory(bad);
                    File.Copy(file, Path.Combine(bad, Path.GetFileName(file)), true);
                    File.Delete(file);
                }
                processed = true;
            }
            return processed;
        }

        private sealed class DdrProperty
        {
            public string Name;
            public int Flags;
            public int Type;
            public List<string> Values = new List<string>();
            public bool IsArray;
        }

        private static string Inner(string line)
        {
            int start = line.IndexOf('<');
            int end = line.LastIndexOf('>');
            if (start < 0 || end < start)
            {
                throw new FormatException("Not a DDR value: " + line);
            }
            return line.Substring(start + 1, end - start - 1);
        }

        private static void Apply(SiteStore site, string[] lines)
        {
            string architecture = null;
            List<DdrProperty> properties = new List<DdrProperty>();
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("Architecture<", StringComparison.OrdinalIgnoreCase))
                {
                    architecture = Inner(line);
                }
                else if (line == "BEGIN_PROPERTY")
                {
                    string[] header = Inner(lines[++i].Trim()).Split(new[] { "><" }, StringSplitOptions.None);
                    DdrProperty property = new DdrProperty
                    {
                        Flags = int.Parse(header[0], CultureInfo.InvariantCulture),
                        Name = header[1],
                        Type = int.Parse(header[2], CultureInfo.InvariantCulture)
                    };
                    for (i++; lines[i].Trim() != "END_PROPERTY"; i++)
                    {
                        string valueLine = lines[i].Trim();
                        if (valueLine == "BEGIN_ARRAY_VALUES" || valueLine == "END_ARRAY_VALUES")
                        {
                            property.IsArray = true;
                            continue;
                        }
                        property.Values.Add(Inner(valueLine));
                    }
                    properties.Add(property);
                }
            }
            if (string.IsNullOrEmpty(architecture))
            {
                throw new FormatException("DDR without architecture");
            }

            string className = "SMS_R_" + architecture;
            if (site.FindClass(className) == null)
            {
                site.DefineClass(new SiteClass { Name = className, Key = "ResourceId", Generate = SiteKeyKind.ResourceId, Counter = "ResourceId", Source = "ddm" });
            }
            SiteInstance discovered = new SiteInstance(className);
            foreach (DdrProperty property in properties)
            {
                SiteValueType type = property.Type == 8 ? SiteValueType.Integer : SiteValueType.String;
                List<object> values = property.Values.Select(v => type == SiteValueType.Integer ? (object)long.Parse(v, CultureInfo.InvariantCulture) : v).ToList();
                discovered.Set(property.Name.Replace(" ", string.Empty), property.IsArray ? (object)values : values.FirstOrDefault(), type, property.IsArray);
            }
            List<string> keys = properties.Where(p => (p.Flags & KeyFlag) != 0 && !p.IsArray).Select(p => p.Name.Replace(" ", string.Empty)).ToList();
            SiteInstance existing = keys.Count == 0 ? null : site.Stored(className).FirstOrDefault(s =>
                keys.All(k => string.Equals(s.GetString(k), discovered.GetString(k), StringComparison.OrdinalIgnoreCase)));

            if (existing == null)
            {
                if (!discovered.Properties.ContainsKey("Name") && keys.Count > 0)
                {
                    discovered.Set("Name", discovered.GetString(keys[0]), SiteValueType.String);
                }
                site.Add(discovered);
            }
            else if (className == "SMS_R_System")
            {
                foreach (SiteProperty property in discovered.Properties.Values)
                {
                    List<object> current = existing[property.Name] as List<object>;
                    if (property.IsArray && current != null)
                    {
                        current.AddRange(((List<object>)property.Value).Where(v => !current.Any(c => string.Equals(SiteValues.ToStringValue(c), SiteValues.ToStringValue(v), StringComparison.OrdinalIgnoreCase))));
                    }
                    else
                    {
                        existing.Properties[property.Name] = property.Clone();
                    }
                }
            }
            else
            {
                object resourceId = existing["ResourceId"];
                existing.Properties.Clear();
                foreach (SiteProperty property in discovered.Properties.Values)
                {
                    existing.Properties[property.Name] = property.Clone();
                }
                existing.Set("ResourceId", resourceId, SiteValueType.Integer);
            }
        }
    }
}
