using System;
using Microsoft.ConfigurationManagement.IntegrationDevelopmentKit;

namespace Calranex.Integration.Installer
{
    public static partial class Program
    {
        /// <summary>
        /// Installs (or, with Action="Delete" in the file, removes) the objects an install configuration file describes
        /// (SccmObjectInstaller.InstallComponentsFromXmlFile); the installer's return code is the exit code.
        /// </summary>
        private static int InstallComponents(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("components needs <install configuration file>");
                return 2;
            }
            string log;
            int result = new SccmObjectInstaller().InstallComponentsFromXmlFile(args[0], args.Length > 1 ? args[1] : null, out log);
            Console.WriteLine(log);
            return result;
        }
    }
}
