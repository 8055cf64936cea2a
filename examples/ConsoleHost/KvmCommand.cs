using System;
using Calranex.Integration.GARVILIA.Utility;
using Calranex.Integration.Types;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace Calranex.Integration.Examples.ConsoleHost
{
    /// <summary>
    /// kvm &lt;site server&gt; &lt;resource id&gt; [64]: launches a server's KVM console the way the console's action does:
    /// the IMC utility's execution context gets the connection, the resource id and the JRE kind, and its server's
    /// controller address and credentials go to XMLAPIUtils.LaunchKVMConsole. Prints the status it returns.
    /// </summary>
    internal static class KvmCommand
    {
        #region Methods
        internal static int Run(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: ConsoleHost kvm <site server> <resource id> [64]");
                return 2;
            }

            WqlConnectionManager connection = Program.Connect(args[0]);
            if (connection == null)
            {
                return 1;
            }

            ExecutionContextData context = ExecutionContextData.Instance;
            context.SetConnectionManager(connection);
            context.ResourceID = args[1];
            context.Is64BitJRE = args.Length > 2 && args[2] == "64";
            CalranexUCSServer server = context.Server;
            if (server == null)
            {
                Console.Error.WriteLine("No Calranex server with resource id " + args[1] + " on the site server " + args[0]);
                return 1;
            }

            string status = XMLAPIUtils.XMLAPIUtils.LaunchKVMConsole(server.Name, server.IPAddress, server.Credentials, context.Is64BitJRE);
            Console.WriteLine(string.IsNullOrEmpty(status) ? "Launched the KVM console of " + server.IPAddress : status);
            return string.IsNullOrEmpty(status) ? 0 : 1;
        }
        #endregion
    }
}
