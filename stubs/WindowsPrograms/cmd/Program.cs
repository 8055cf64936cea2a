// Stand-in for cmd.exe: "cmd /c file.bat args" (or "cmd /c ""file.bat" args"") runs a batch file line by line. It knows the commands a batch file of this
// product's kind uses (@echo off, echo, rem, set, mkdir/md, copy, del, exit /b n, %1..%9, %name%); any other line runs
// the program it names with the rest of the line as arguments. The exit code is that of the last command or of exit /b.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using WindowsPrograms;

namespace Cmd
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 2 || String.Compare(args[0], "/c", StringComparison.OrdinalIgnoreCase) != 0)
            {
                Console.Error.WriteLine("Usage: cmd /c file.bat [arguments]");
                return 1;
            }
            // "cmd /c ""file" args"", the quoting of a path with spaces, arrives here as one argument: the file is its longest leading part that exists
            if (args.Length == 2 && !File.Exists(Shared.LocalPath(args[1])))
            {
                string[] words = args[1].Split(' ');
                for (int n = words.Length - 1; n > 0; n--)
                {
                    if (File.Exists(Shared.LocalPath(String.Join(" ", words, 0, n))))
                    {
                        var split = new List<string> { args[0], String.Join(" ", words, 0, n) };
                        split.AddRange(new ArraySegment<string>(words, n, words.Length - n));
                        args = split.ToArray();
                        break;
                    }
                }
            }
            string batch = Shared.LocalPath(args[1]);
            // cmd /c also runs programs and built-in commands directly, but here the first word
            // must name an existing batch file.
            if (!File.Exists(batch))
            {
                Console.Error.WriteLine("'" + args[1] + "' is not recognized as an internal or external command, operable program or batch file.");
                return 9009;
            }
            bool echo = true;
            int exitCode = 0;
            var variables = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string raw in File.ReadAllLines(batch))
            {
                string line = Regex.Replace(raw.Trim(), @"%(\d)", m => { int n = m.Groups[1].Value[0] - '0'; return n == 0 ? args[1] : (n + 1 < args.Length ? args[n + 1] : string.Empty); });
                line = Regex.Replace(line, @"%(\w+)%", m => variables.ContainsKey(m.Groups[1].Value) ? variables[m.Groups[1].Value] : (Environment.GetEnvironmentVariable(m.Groups[1].Value) ?? string.Empty));
                bool quiet = line.StartsWith("@");
                line = line.TrimStart('@');
                if (line.Length == 0 || line.StartsWith("::") || Regex.IsMatch(line, @"^rem(\s|$)", RegexOptions.IgnoreCase)) continue;
                if (echo && !quiet) Console.WriteLine("> " + line);
                string[] words = line.Split(new[] { ' ' }, 2);
                string command = words[0].ToLowerInvariant();
                string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
                switch (command)
                {
                    // echo with no text writes an empty line here, where cmd reports whether
                    // echoing is on or off.
                    case "echo":
                        if (rest.ToLowerInvariant() == "off") echo = false;
                        else if (rest.ToLowerInvariant() == "on") echo = true;
                        else Console.WriteLine(rest);
                        exitCode = 0;
                        break;
                    case "set":
                        // Unlike cmd, which puts set variables into the environment that the
                        // programs it starts inherit, these stay in a dictionary read only by the
                        // %name% expansion and are not passed to programs started by Run.
                        variables[rest.Substring(0, rest.IndexOf('='))] = rest.Substring(rest.IndexOf('=') + 1);
                        exitCode = 0;
                        break;
                    case "md":
                    case "mkdir":
                        Directory.CreateDirectory(Shared.LocalPath(rest));
                        exitCode = 0;
                        break;
                    case "copy":
                        string[] files = SplitArguments(rest);
                        string target = Shared.LocalPath(files[files.Length - 1]);
                        if (Directory.Exists(target)) target = Path.Combine(target, Path.GetFileName(Shared.LocalPath(files[files.Length - 2])));
                        File.Copy(Shared.LocalPath(files[files.Length - 2]), target, true);
                        Console.WriteLine("        1 file(s) copied.");
                        exitCode = 0;
                        break;
                    case "del":
                        // Only the last argument is deleted and wildcards are not expanded, unlike
                        // del, which takes several names and patterns.
                        File.Delete(Shared.LocalPath(SplitArguments(rest)[SplitArguments(rest).Length - 1]));
                        exitCode = 0;
                        break;
                    case "exit":
                        Match code = Regex.Match(rest, @"(\d+)");
                        return code.Success ? Int32.Parse(code.Value) : exitCode;
                    default:
                        exitCode = Run(words[0].Trim('"'), rest);
                        break;
                }
            }
            return exitCode;
        }

        private static string[] SplitArguments(string text)
        {
            var parts = new List<string>();
            foreach (Match m in Regex.Matches(text, "\"([^\"]*)\"|(\\S+)"))
            {
                parts.Add(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value);
            }
            return parts.ToArray();
        }

        private static int Run(string program, string arguments)
        {
            var start = new ProcessStartInfo(Shared.LocalPath(program), arguments) { UseShellExecute = false };
            using (Process process = Process.Start(start))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }
    }
}
