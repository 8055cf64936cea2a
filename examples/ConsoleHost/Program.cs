using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace Calranex.Integration.Examples.ConsoleHost
{
    /// <summary>
    /// Does the Configuration Manager console's part for the pack's console extensions: each command opens one of them or starts one of its jobs.
    /// </summary>
    internal static class Program
    {
        #region Commands
        /// <summary>
        /// The commands by name, with the usage line each one prints.
        /// </summary>
        private static readonly Dictionary<string, KeyValuePair<string, Func<string[], int>>> Commands =
            new Dictionary<string, KeyValuePair<string, Func<string[], int>>>(StringComparer.OrdinalIgnoreCase)
        {
            { "arraybuilder", new KeyValuePair<string, Func<string[], int>>("arraybuilder [rule.xml]   edit a RAID configuration rule in the Array Builder dialog", ArrayBuilderCommand.Run) },
            { "profiles", new KeyValuePair<string, Func<string[], int>>("profiles <site server> <resource id>   open the Profiles Manager for a device", ProfilesCommand.Run) },
            { "import", new KeyValuePair<string, Func<string[], int>>("import <site server> <user> <password> <controller address>...   import servers into the site through their controllers", ImportCommand.Run) },
            { "kvm", new KeyValuePair<string, Func<string[], int>>("kvm <site server> <resource id> [64]   launch a server's KVM console (64: with the 64-bit Java)", KvmCommand.Run) },
        };
        #endregion

        #region Methods
        [STAThread]
        private static int Main(string[] args)
        {
            KeyValuePair<string, Func<string[], int>> command;
            if (args.Length == 0 || !Commands.TryGetValue(args[0], out command))
            {
                Console.Error.WriteLine("usage: ConsoleHost <command> [arguments]");
                foreach (KeyValuePair<string, Func<string[], int>> entry in Commands.Values)
                {
                    Console.Error.WriteLine("  " + entry.Key);
                }

                return 2;
            }

            return command.Value(args.Skip(1).ToArray());
        }

        /// <summary>
        /// Connects to the SMS provider of a site server as the console does; null, with the reason written, when it cannot.
        /// </summary>
        internal static WqlConnectionManager Connect(string siteServer)
        {
            WqlConnectionManager connection = new WqlConnectionManager();
            if (!connection.Connect(siteServer))
            {
                Console.Error.WriteLine("Unable to connect to the site server " + siteServer);
                return null;
            }

            return connection;
        }
        #endregion
    }
}
