/*
 * Hosts the task service over WCF with one basic HTTP endpoint at the configured address. It
 * writes the start message to the log and the console, then blocks the main thread until Ctrl+C
 * signals a shared event, and closes the host after that. It returns 1 when the host cannot be
 * opened and 0 after a stop.
 */
using System;
using System.ServiceModel;
using System.Threading;
using Calranex.Imc;
using Calranex.Integration.Common;
using Calranex.Integration.TasksLibrary.Properties;

namespace Calranex.Integration.TasksLibrary
{
    /// <summary>
    /// The start of the task service: hosts <see cref="ImcTaskService"/> on the address of the setting
    /// "ServiceAddress" until it is stopped (Ctrl+C).
    /// </summary>
    public static class Program
    {
        private const string SERVICEADDRESSSETTING = "ServiceAddress";
        private const string SITESERVERSETTING = "SiteServer";

        public static int Main(string[] args)
        {
            // The logger is set up first, from the application's configuration file, so that a
            // failure to open the host below can be logged.
            GARVILIAApplicationLogger.IntializeLogger(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
            // The controllers answer with self-signed certificates, for the XML API and the web calls alike
            ServerCertificateHandling.InvalidCertificateAction = InvalidCertificateHandling.Continue;
            // The address is turned into a Uri before the try block below, so it has to be an
            // absolute URI.
            string address = System.Configuration.ConfigurationManager.AppSettings[SERVICEADDRESSSETTING];
            // The site server is used here only in the start message.
            string siteServer = System.Configuration.ConfigurationManager.AppSettings[SITESERVERSETTING];
            using (ManualResetEvent stopped = new ManualResetEvent(false))
            {
                ServiceHost host = new ServiceHost(typeof(ImcTaskService), new Uri(address));
                try
                {
                    // An empty relative address puts the endpoint at the base address itself.
                    host.AddServiceEndpoint(typeof(IImcTaskService), new BasicHttpBinding(), string.Empty);
                    host.Open();
                }
                catch (Exception ex)
                {
                    GARVILIAApplicationLogger.Instance.LogError("Unable to start the task service", ex);
                    Console.Error.WriteLine(Resources.ServiceNotStarted, ex.Message);
                    return 1;
                }

                GARVILIAApplicationLogger.Instance.LogInfo(string.Format(Resources.ServiceStarted, address, siteServer));
                Console.WriteLine(Resources.ServiceStarted, address, siteServer);
                Console.CancelKeyPress += (sender, e) =>
                {
                    // Cancelling the event keeps Ctrl+C from ending the process. The handler runs
                    // on another thread and only signals, so the shutdown steps after WaitOne
                    // still run.
                    e.Cancel = true;
                    stopped.Set();
                };
                stopped.WaitOne();

                // Close lets the host finish its calls in progress before it shuts down.
                host.Close();
                GARVILIAApplicationLogger.Instance.LogInfo(Resources.ServiceStopped);
                Console.WriteLine(Resources.ServiceStopped);
            }
            return 0;
        }
    }
}
