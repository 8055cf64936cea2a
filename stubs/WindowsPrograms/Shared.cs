// Stand-in helpers shared by the stand-ins of the Windows programs (imagex, dism, peimg, reg, cmd) that the integration
// kit runs. Paths may come with Windows separators; a registry hive file is kept as the text of a .reg file whose key
// names are relative to the hive root.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace WindowsPrograms
{
    /// <summary>
    /// Path, argument and hive-file helpers of the Windows program stand-ins
    /// </summary>
    internal static class Shared
    {
        public const string Done = "The operation completed successfully.";

        /// <summary>
        /// Turns a path written with backslashes into a path of this machine
        /// </summary>
        public static string LocalPath(string path)
        {
            if (path == null) return null;
            path = path.Trim().Trim('"');
            if (Path.DirectorySeparatorChar != '\\')
            {
                path = path.Replace('\\', Path.DirectorySeparatorChar);
            }
            return path;
        }

        /// <summary>
        /// The value of a switch written as /name:value or /name=value (case-insensitive), or null
        /// </summary>
        public static string Switch(string[] args, string name)
        {
            foreach (string arg in args)
            {
                if (arg.Length > name.Length + 1 && arg.StartsWith("/" + name, StringComparison.OrdinalIgnoreCase)
                    && (arg[name.Length + 1] == ':' || arg[name.Length + 1] == '='))
                {
                    return arg.Substring(name.Length + 2).Trim('"');
                }
            }
            return null;
        }

        public static bool HasSwitch(string[] args, string name)
        {
            foreach (string arg in args)
            {
                if (String.Compare(arg, "/" + name, StringComparison.OrdinalIgnoreCase) == 0) return true;
            }
            return false;
        }

        /// <summary>
        /// Reads a hive (or .reg) file: key path -> (value name -> value text as written in the file)
        /// </summary>
        public static SortedDictionary<string, SortedDictionary<string, string>> ReadReg(string file)
        {
            var keys = new SortedDictionary<string, SortedDictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            if (!File.Exists(file)) return keys;
            SortedDictionary<string, string> current = null;
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    string key = line.Substring(1, line.Length - 2);
                    if (!keys.TryGetValue(key, out current))
                    {
                        current = new SortedDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        keys[key] = current;
                    }
                }
                else if (current != null && line.Contains("="))
                {
                    int eq = line.StartsWith("\"") ? line.IndexOf("\"=", 1) + 1 : line.IndexOf('=');
                    string name = line.Substring(0, eq).Trim().Trim('"');
                    current[name == "@" ? "" : name] = line.Substring(eq + 1).Trim();
                }
            }
            return keys;
        }

        public static void WriteReg(string file, SortedDictionary<string, SortedDictionary<string, string>> keys)
        {
            var text = new StringBuilder("Windows Registry Editor Version 5.00\r\n");
            foreach (var key in keys)
            {
                text.Append("\r\n[").Append(key.Key).Append("]\r\n");
                foreach (var value in key.Value)
                {
                    text.Append(value.Key.Length == 0 ? "@" : "\"" + value.Key + "\"").Append('=').Append(value.Value).Append("\r\n");
                }
            }
            File.WriteAllText(file, text.ToString());
        }

        /// <summary>
        /// Sets one value in a hive file
        /// </summary>
        public static void SetHiveValue(string hiveFile, string key, string name, string valueText)
        {
            var keys = ReadReg(hiveFile);
            SortedDictionary<string, string> values;
            if (!keys.TryGetValue(key, out values))
            {
                values = new SortedDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                keys[key] = values;
            }
            values[name] = valueText;
            WriteReg(hiveFile, keys);
        }

        /// <summary>
        /// Adds a driver (the .inf and the files beside it) to the driver store of a mounted image
        /// </summary>
        public static string AddDriver(string imageDir, string infFile)
        {
            if (!File.Exists(infFile)) throw new FileNotFoundException("The driver was not found.", infFile);
            string store = FindPath(imageDir, @"Windows\System32\DriverStore\FileRepository");
            string target = Path.Combine(store, Path.GetFileName(infFile).ToLowerInvariant());
            Directory.CreateDirectory(target);
            foreach (string file in Directory.GetFiles(Path.GetDirectoryName(Path.GetFullPath(infFile))))
            {
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
            }
            return target;
        }

        /// <summary>
        /// Records a Windows PE package as installed in a mounted image
        /// </summary>
        public static void AddPackage(string imageDir, string packageName)
        {
            string packages = FindPath(imageDir, @"Windows\servicing\Packages");
            Directory.CreateDirectory(packages);
            File.WriteAllText(Path.Combine(packages, packageName + ".mum"), packageName + "\r\n");
        }

        /// <summary>
        /// The SYSTEM hive of a mounted image
        /// </summary>
        public static string SystemHive(string imageDir)
        {
            return FindPath(imageDir, @"Windows\System32\config\SYSTEM");
        }

        /// <summary>
        /// Finds a path in a case-insensitive way below a folder (Windows images are case-insensitive)
        /// </summary>
        public static string FindPath(string root, string relative)
        {
            string current = root;
            foreach (string part in relative.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string next = Path.Combine(current, part);
                if (Directory.Exists(current) && !File.Exists(next) && !Directory.Exists(next))
                {
                    foreach (string entry in Directory.GetFileSystemEntries(current))
                    {
                        if (String.Compare(Path.GetFileName(entry), part, StringComparison.OrdinalIgnoreCase) == 0) { next = entry; break; }
                    }
                }
                current = next;
            }
            return current;
        }
    }
}
