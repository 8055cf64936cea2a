/*
 * Runs the thread-pool workers of the discovery screens against local controllers and the shared
 * site fixture. A collector logs in to a controller and returns its server information, an import
 * worker writes that information into the site, and a fetch worker reads the server back by
 * resource ID. Each worker is queued on the thread pool and reports through an event. The helpers
 * wait on the done event the worker was built with, then on a second event that the test's own
 * handler sets once it has copied the results into locals.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Calranex.Integration.Threads;
using Calranex.Integration.Types;
using Xunit;

namespace Calranex.Integration.Tests
{
    public class ThreadsTests : IClassFixture<SiteFixture>
    {
        /// <summary>
        /// One fixture instance serves every test of this class, so servers imported by one test
        /// remain in the site for the others.
        /// </summary>
        private readonly SiteFixture site;

        public ThreadsTests(SiteFixture site)
        {
            this.site = site;
        }

        /// <summary>Queues a worker method on the thread pool as the discovery screens do and waits for its completion event.</summary>
        private static void Run(WaitCallback work, ManualResetEvent doneEvent, ManualResetEvent completed)
        {
            // QueueUserWorkItem returns false when the item cannot be queued; each wait gives up
            // after one minute, and the assertion then fails the test instead of letting it hang.
            Assert.True(ThreadPool.QueueUserWorkItem(work));
            Assert.True(doneEvent.WaitOne(TimeSpan.FromMinutes(1)));
            // Waiting on both events means the handler has already stored its values before the
            // caller reads them.
            Assert.True(completed.WaitOne(TimeSpan.FromMinutes(1)));
        }

        private static CalranexUCSServerInformation Authenticate(string address, GARVILIACredentials credentials, out string error)
        {
            // The done event goes to the collector's constructor; completed is set only by the
            // handler below, after result and message are stored.
            ManualResetEvent done = new ManualResetEvent(false), completed = new ManualResetEvent(false);
            ServerInformationCollector collector = new ServerInformationCollector(address, credentials, done);
            CalranexUCSServerInformation result = null;
            string message = null;
            collector.AuthenticateGARVILIACompleted += (ip, info, errorString) => { result = info; message = errorString; completed.Set(); };
            Run(collector.AuthenticateGARVILIA, done, completed);
            error = message;
            return result;
        }

        private string Import(CalranexUCSServerInformation info)
        {
            ManualResetEvent done = new ManualResetEvent(false), completed = new ManualResetEvent(false);
            ImportCalranexServerThreadPool import = new ImportCalranexServerThreadPool(info, done, site.Connection);
            string error = null;
            import.ImportServerCompleted += (serial, errorString) => { error = errorString; completed.Set(); };
            Run(import.ImportServer, done, completed);
            // Success is reported as an empty string, not null.
            Assert.Equal(string.Empty, error);
            // The serial tag is used as the NetBIOS name to look up the imported server, which
            // yields the resource ID the fetch needs.
            return site.Wrapper.GetResourceIDFromNetbiosName(info.SerialTag);
        }

        [Fact]
        public void TwoControllersAreDiscoveredImportedAndReadBack()
        {
            using (Controller first = new Controller("127.9.1.1"))
            using (Controller second = new Controller("127.9.1.2"))
            {
                // Overrides the serial and model the second controller reports; after the loop,
                // the site's model list is expected to hold two entries.
                second.Mo("sys/rack-unit-1").SetAttribute("serial", "FCH9999Z1AB");
                second.Mo("sys/rack-unit-1").SetAttribute("model", "UCSC-C220-M3S");
                foreach (Controller controller in new[] { first, second })
                {
                    string error;
                    CalranexUCSServerInformation info = Authenticate(controller.Address, controller.Credentials(), out error);
                    Assert.Equal(string.Empty, error);
                    Assert.Equal(controller.Address, info.GARVILIAInformation.IPAddress);

                    string resourceId = Import(info);
                    Assert.False(string.IsNullOrEmpty(resourceId));

                    // The fetch is keyed by the pair of resource ID and serial tag that the import
                    // produced.
                    FetchServerInformation fetch = new FetchServerInformation(new KeyValuePair<string, string>(resourceId, info.SerialTag), site.Connection);
                    CalranexUCSServer server = null;
                    fetch.FetchServerInfoCompleted += s => server = s;
                    Assert.True(ThreadPool.QueueUserWorkItem(fetch.GetServerInfo));
                    // This worker is not given a done event, so the test polls the variable the
                    // handler sets, for up to one minute.
                    SpinWait.SpinUntil(() => server != null, TimeSpan.FromMinutes(1));
                    Assert.Equal(info.SerialTag, server.SerialTag);
                    Assert.Equal(controller.Address, server.IPAddress);
                    // The credentials read back must keep the password that was stored at import.
                    Assert.Equal("password", server.Credentials.Password);
                }
                Assert.Equal(2, site.Wrapper.GetServerModelList().Count);
            }
        }

        [Fact]
        public void HardwareInventoryIsCollected()
        {
            using (Controller controller = new Controller("127.9.1.3"))
            {
                ManualResetEvent done = new ManualResetEvent(false), completed = new ManualResetEvent(false);
                ServerInformationCollector collector = new ServerInformationCollector(controller.Address, controller.Credentials(), done) { ServerName = "rack-1" };
                HardwareInventoryDetails details = null;
                string name = null, error = null;
                collector.InventoryCompleted += (serverName, inventory, errorString) => { name = serverName; details = inventory; error = errorString; completed.Set(); };
                Run(collector.GetHardwareInventory, done, completed);
                Assert.Equal("rack-1", name);
                Assert.Equal(string.Empty, error);
                Assert.NotEmpty(details.CPUInformation);
                Assert.NotEmpty(details.StorageInformation);
            }
        }

        [Fact]
        public void AControllerThatDoesNotAnswerOrRefusesTheLoginIsReported()
        {
            string error;
            // the unspecified address cannot be pinged: nothing answers there
            Assert.Null(Authenticate("0.0.0.0", new GARVILIACredentials("admin", "password", true, "443"), out error));
            Assert.Equal("The IP address is not reachable.", error);

            using (Controller controller = new Controller("127.9.1.4"))
            {
                // The overload with an argument gives the controller a password it refuses, so the
                // login fails after the address answers.
                Assert.Null(Authenticate(controller.Address, controller.Credentials("wrong"), out error));
                Assert.Equal("Unable to login to Calranex IMC", error);
            }
        }
    }
}
