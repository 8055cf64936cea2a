// Stand-in for reg.exe: "reg load KEY file" mounts a hive file (kept as .reg text, see Shared.cs) under KEY, "reg import
// file.reg" writes the keys of a .reg file into the loaded hive they fall under (other keys go to this machine's registry),
// "reg unload KEY" releases it. Loaded hives are listed in reg-loaded-hives.txt in the temp folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using WindowsPrograms;

namespace Reg
{
    internal static class Program
    {
        private static readonly string LoadedHives = Path.Combine(Path.GetTempPath(), "reg-loaded-hives.txt");

        private static int Main(string[] args)
        {
            try
            {
                string command = args.Length > 0 ? args[0].ToLowerInvariant() : string.Empty;
                Dictionary<string, string> hives = ReadLoadedHives();
                switch (command)
                {
                    case "load":
                        // Any root key is accepted here and the registry itself is never touched,
                        // while reg.exe load only takes keys under HKLM or HKU.
                        string hiveFile = Shared.LocalPath(args[2]);
                        if (!File.Exists(hiveFile)) throw new FileNotFoundException("The hive file was not found: " + hiveFile);
                        hives[KeyName(args[1])] = Path.GetFullPath(hiveFile);
                        break;
                    case "unload":
                        if (!hives.Remove(KeyName(args[1]))) throw new ArgumentException("The key is not a loaded hive: " + args[1]);
                        break;
                    case "import":
                        Import(Shared.LocalPath(args[1]), hives);
                        break;
                    default:
                        Console.Error.WriteLine("ERROR: Invalid syntax.");
                        return 1;
                }
                File.WriteAllLines(LoadedHives, hives.Select(h => h.Key + "|" + h.Value).ToArray());
                Console.WriteLine(Shared.Done);
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("ERROR: " + e.Message);
                return 1;
            }
        }

        /// <summary>
        /// A key name with its root written the short way (HKLM\...)
        /// </summary>
        private static string KeyName(string key)
        {
            key = key.Trim().Trim('"').TrimEnd('\\');
            string[] longRoots = { "HKEY_LOCAL_MACHINE", "HKEY_CURRENT_USER", "HKEY_USERS", "HKEY_CLASSES_ROOT" };
            string[] shortRoots = { "HKLM", "HKCU", "HKU", "HKCR" };
            for (int i = 0; i < longRoots.Length; i++)
            {
                if (key.StartsWith(longRoots[i], StringComparison.OrdinalIgnoreCase))
                {
                    return shortRoots[i] + key.Substring(longRoots[i].Length);
                }
            }
            return key;
        }

        private static Dictionary<string, string> ReadLoadedHives()
        {
            var hives = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (File.Exists(LoadedHives))
            {
                foreach (string line in File.ReadAllLines(LoadedHives).Where(l => l.Contains("|")))
                {
                    hives[line.Substring(0, line.IndexOf('|'))] = line.Substring(line.IndexOf('|') + 1);
                }
            }
            return hives;
        }

        private static void Import(string regFile, Dictionary<string, string> hives)
        {
            if (!File.Exists(regFile)) throw new FileNotFoundException("The file was not found: " + regFile);
            foreach (var key in Shared.ReadReg(regFile))
            {
                string name = KeyName(key.Key);
                var hive = hives.FirstOrDefault(h => name.StartsWith(h.Key + "\\", StringComparison.OrdinalIgnoreCase)
                                                    || String.Compare(name, h.Key, StringComparison.OrdinalIgnoreCase) == 0);
                if (hive.Key != null)
                {
                    string relative = name.Substring(hive.Key.Length).TrimStart('\\');
                    foreach (var value in key.Value)
                    {
                        Shared.SetHiveValue(hive.Value, relative, value.Key, value.Value);
                    }
                    continue;
                }
                RegistryKey root = name.StartsWith("HKCU", StringComparison.OrdinalIgnoreCase) ? Registry.CurrentUser
                                 : name.StartsWith("HKU", StringComparison.OrdinalIgnoreCase) ? Registry.Users
                                 : name.StartsWith("HKCR", StringComparison.OrdinalIgnoreCase) ? Registry.ClassesRoot : Registry.LocalMachine;
                using (RegistryKey target = root.CreateSubKey(name.Substring(name.IndexOf('\\') + 1)))
                {
                    foreach (var value in key.Value)
                    {
                        // Only dword: values get a typed write here; every other value, hex: data
                        // included, is stored as a string with its outer quotes trimmed, while
                        // reg.exe import also writes binary, expandable-string and multi-string
                        // values with their types.
                        if (value.Value.StartsWith("dword:", StringComparison.OrdinalIgnoreCase))
                            target.SetValue(value.Key, Convert.ToInt32(value.Value.Substring(6), 16), RegistryValueKind.DWord);
                        else
                            target.SetValue(value.Key, value.Value.Trim('"').Replace("\\\\", "\\").Replace("\\\"", "\""));
                    }
                }
            }
        }
    }
}
