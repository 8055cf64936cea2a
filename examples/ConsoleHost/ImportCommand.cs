using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Calranex.Integration.ConfigurationManager;
using Calranex.Integration.Threads;
using Calranex.Integration.Types;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace Calranex.Integration.Examples.ConsoleHost
{
    /// <summary>
    /// import &lt;site server&gt; &lt;user&gt; &lt;password&gt; &lt;controller address&gt;...: puts servers into the site the way the
    /// discovery screens do, through the discovery threads: for each controller, authentication, hardware inventory,
    /// import into the site and reading the server back. Prints what was read back or the error the worker reported.
    /// </summary>
    internal static class ImportCommand
    {
        #region Methods
        internal static int Run(string[] args)
        {
            if (args.Length < 4)
            {
                Console.Error.WriteLine("usage: ConsoleHost import <site server> <user> <password> <controller address>...");
                return 2;
            }

            WqlConnectionManager connection = Program.Connect(args[0]);
            if (connection == null)
            {
                return 1;
            }

            // The controllers answer https on the default port.
            GARVILIACredentials credentials = new GARVILIACredentials(args[1], args[2], true, "443");
            int result = 0;
            foreach (string address in args.Skip(3))
            {
                CalranexUCSServer server;
                string error = ImportServer(connection, address, credentials, out server);
                if (string.IsNullOrEmpty(error))
                {
                    Console.WriteLine("{0}: resource id {1}, serial {2}, model {3}, IMC address {4}", address, server.ResourceId, server.SerialTag, server.Model, server.IPAddress);
                }
                else
                {
                    Console.WriteLine("{0}: {1}", address, error);
                    result = 1;
                }
            }

            return result;
        }

        /// <summary>
        /// Runs the workers one after the other for one controller; returns the error text of the one that failed.
        /// </summary>
        private static string ImportServer(WqlConnectionManager connection, string address, GARVILIACredentials credentials, out CalranexUCSServer server)
        {
            server = null;
            string error = null;
            CalranexUCSServerInformation information = null;
            ManualResetEvent done = new ManualResetEvent(false), completed = new ManualResetEvent(false);
            ServerInformationCollector collector = new ServerInformationCollector(address, credentials, done);
            collector.AuthenticateGARVILIACompleted += (ip, serverInformation, errorString) => { information = serverInformation; error = errorString; completed.Set(); };
            collector.InventoryCompleted += (serverName, inventory, errorString) => { error = errorString; completed.Set(); };
            RunWorker(collector.AuthenticateGARVILIA, done, completed);
            if (information == null)
            {
                return error;
            }

            collector.ServerName = information.SerialTag;
            RunWorker(collector.GetHardwareInventory, done, completed);
            if (!string.IsNullOrEmpty(error))
            {
                return error;
            }

            ImportCalranexServerThreadPool import = new ImportCalranexServerThreadPool(information, done, connection);
            import.ImportServerCompleted += (serial, errorString) => { error = errorString; completed.Set(); };
            RunWorker(import.ImportServer, done, completed);
            if (!string.IsNullOrEmpty(error))
            {
                return error;
            }

            string resourceId = new ConfigMgrWrapper(connection).GetResourceIDFromNetbiosName(information.SerialTag);
            FetchServerInformation fetch = new FetchServerInformation(new KeyValuePair<string, string>(resourceId, information.SerialTag), connection);
            CalranexUCSServer readBack = null;
            fetch.FetchServerInfoCompleted += serverInfo => { readBack = serverInfo; completed.Set(); };
            ThreadPool.QueueUserWorkItem(fetch.GetServerInfo);
            completed.WaitOne();
            completed.Reset();
            server = readBack;
            return server == null ? "The server was not found in the site" : null;
        }

        /// <summary>
        /// Queues a worker on the thread pool and waits on its done event, then on its completion event (raised after it).
        /// </summary>
        private static void RunWorker(WaitCallback work, ManualResetEvent done, ManualResetEvent completed)
        {
            ThreadPool.QueueUserWorkItem(work);
            done.WaitOne();
            completed.WaitOne();
            done.Reset();
            completed.Reset();
        }
        #endregion
    }
}
