using System;
using System.Collections.Generic;
using System.IO;

namespace Calranex.Integration.Installer
{
    /// <summary>
    /// Runs the install actions of the integration pack, as the product's installer does:
    ///   Calranex.Integration.Installer mof &lt;MOF folder&gt; &lt;site code&gt; [&lt;log configuration file&gt;]
    ///   Calranex.Integration.Installer components &lt;install configuration file&gt; [&lt;log folder&gt;]
    /// Each action is one entry of <see cref="Actions"/> (name → method taking the remaining arguments, returning the exit code).
    /// </summary>
    public static partial class Program
    {
        /// <summary>
        /// The install actions by name.
        /// </summary>
        private static readonly Dictionary<string, Func<string[], int>> Actions = new Dictionary<string, Func<string[], int>>(StringComparer.OrdinalIgnoreCase)
        {
            { "mof", InstallMofFiles },
            { "components", InstallComponents }
        };

        public static int Main(string[] args)
        {
            Func<string[], int> action;
            if (args.Length == 0 || !Actions.TryGetValue(args[0], out action))
            {
                Console.Error.WriteLine("Usage: Calranex.Integration.Installer <action> <arguments>");
                Console.Error.WriteLine("  mof <MOF folder> <site code> [<log configuration file>]   installs the product's classes into the site");
                Console.Error.WriteLine("  components <install configuration file> [<log folder>]   installs or removes the kit's site objects and console files");
                return 2;
            }
            string[] rest = new string[args.Length - 1];
            Array.Copy(args, 1, rest, 0, rest.Length);
            return action(rest);
        }

        /// <summary>
        /// Installs the MOF files of a folder into the site (InstallHelper.InstallMOFFiles).
        /// </summary>
        private static int InstallMofFiles(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("mof needs <MOF folder> <site code>");
                return 2;
            }
            string appConfigPath = args.Length > 2 ? args[2]
                : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Calranex.Integration.InstallHelper.dll.Config");
            string error = new InstallHelper.InstallHelper(appConfigPath, args[1]).InstallMOFFiles(args[0], args[1]);
            if (!string.IsNullOrEmpty(error))
            {
                Console.Error.WriteLine(error);
                return 1;
            }
            Console.WriteLine("Installed the MOF files of " + args[0] + " into site " + args[1]);
            return 0;
        }
    }
}
