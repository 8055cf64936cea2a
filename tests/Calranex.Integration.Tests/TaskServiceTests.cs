/*
 * Integration tests that run the task service as its own mono process and drive it over WCF. The
 * fixture writes a free loopback address, the site server name and a log path into the
 * executable's appSettings, starts the process, and waits for a first output line that names the
 * address before it opens a channel. Each test then imports a server for a controller, queues
 * configuration tasks through ConfigMgrWrapper and calls StartTask or CancelTask. It polls the
 * site's task statuses until they leave the busy states, then checks the controller's objects, the
 * site's pools and the service log. xUnit shares one fixture, and so one service process and site,
 * across every test in the class, so each test uses its own controller numbers, serials and pool
 * names.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using Calranex.Integration.Common;
using Calranex.Integration.ConfigurationManager;
using Calranex.Integration.TasksLibrary;
using Calranex.Integration.Types;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Xunit;

namespace Calranex.Integration.Tests
{
    /// <summary>
    /// The task service as it is run: its program, started with a configuration that names a stand-in site of its own,
    /// and a WCF client. The controllers are stand-ins on port 443 (the web calls carry no port).
    /// </summary>
    public sealed class TaskServiceFixture : SiteFixture
    {
        /// <summary>
        /// The child service process, which Dispose kills if it is still running.
        /// </summary>
        private readonly Process service;
        /// <summary>
        /// Owns the channel behind Service; Dispose aborts it before it stops the process.
        /// </summary>
        private readonly ChannelFactory<IImcTaskService> factory;

        /// <summary>
        /// The order matters: the address must be known before the config is written, and the
        /// config must be saved before the process starts, because the service reads its settings
        /// at startup.
        /// </summary>
        public TaskServiceFixture()
        {
            // The service's configuration: a free port, this site server and a log of its own
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Calranex.Integration.TasksLibrary.exe");
            // Port 0 makes the OS pick a free port. The listener is stopped straight away so the
            // port is unbound again when the service starts and claims it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Address = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/ImcTaskService";
            probe.Stop();
            LogFile = Path.Combine(StoreDir, "service.log");
            XmlDocument config = new XmlDocument();
            config.Load(exe + ".config");
            // Each pair overwrites the value attribute of the appSettings add element with the
            // matching key. If the config has no such key, SelectSingleNode returns null and
            // SetAttribute throws, so the fixture fails before the service starts.
            foreach (KeyValuePair<string, string> setting in new Dictionary<string, string> { { "ServiceAddress", Address }, { "SiteServer", ServerName }, { "LogFilePath", LogFile } })
            {
                ((XmlElement)config.SelectSingleNode("/configuration/appSettings/add[@key='" + setting.Key + "']")).SetAttribute("value", setting.Value);
            }
            // This saves over the executable's own config in the output directory, so the file
            // keeps these values after the run.
            config.Save(exe + ".config");

            // The path is quoted so a base directory with spaces stays one argument to mono.
            // Standard output must be redirected so the readiness line below can be read.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\"")
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, RedirectStandardInput = true
            };
            // The service process gets the fixture's store directory, the same one that holds the
            // log, through this variable.
            start.EnvironmentVariables["CONFIGMGR_STUB_DIR"] = StoreDir;
            service = Process.Start(start);
            // The empty handler together with BeginErrorReadLine keeps draining standard error, so
            // the child cannot block on a full error pipe while the fixture waits on standard
            // output.
            service.ErrorDataReceived += (sender, e) => { };
            service.BeginErrorReadLine();
            // ReadLine blocks until the service writes a line or closes its output. It returns
            // null if the process exits first, and that case falls into the throw below.
            string started = service.StandardOutput.ReadLine();
            if (started == null || !started.Contains(Address))
            {
                throw new InvalidOperationException("The task service did not start: " + started);
            }
            // Service is a proxy over this factory. Each call is a synchronous request to Address
            // using a default BasicHttpBinding.
            factory = new ChannelFactory<IImcTaskService>(new BasicHttpBinding(), new EndpointAddress(Address));
            Service = factory.CreateChannel();
        }

        public string Address { get; private set; }

        public string LogFile { get; private set; }

        public IImcTaskService Service { get; private set; }

        /// <summary>
        /// Aborting drops the channel without a closing exchange. The kill waits at most 10 seconds
        /// for exit, and only then is the base fixture disposed.
        /// </summary>
        public override void Dispose()
        {
            factory.Abort();
            if (!service.HasExited)
            {
                service.Kill();
                service.WaitForExit(10000);
            }
            base.Dispose();
        }
    }

    /// <summary>
    /// Tests are grouped by task type. Every test goes through the same path: Import, then Queue,
    /// then Run or StartTask, then checks against the controller and the site.
    /// </summary>
    public class TaskServiceTests : IClassFixture<TaskServiceFixture>
    {
        /// <summary>
        /// The rack unit whose powerCycles attribute shows whether a deployment reset the server.
        /// </summary>
        private const string RackUnit = "sys/rack-unit-1";
        private readonly TaskServiceFixture site;
        private readonly ConfigMgrWrapper wrapper;

        /// <summary>
        /// xUnit builds one TaskServiceFixture for the whole class and passes it to every test
        /// instance.
        /// </summary>
        public TaskServiceTests(TaskServiceFixture site)
        {
            this.site = site;
            wrapper = site.Wrapper;
        }

        #region Helpers

        /// <summary>Imports the server of a controller into the site, as discovery does; returns its resource id.</summary>
        private string Import(Controller controller, string serial)
        {
            // Every server is imported as model UCSC-C240-M3S, which is the model the firmware
            // profile below names.
            return site.Import(serial, "UCSC-C240-M3S", controller.Address);
        }

        /// <summary>Queues a configuration task for a server in the site, as the console does.</summary>
        private string Queue(string resourceId, string taskType, ConfigurationProfileType profileType, string profileData, string version = "1.0", string extraData = null)
        {
            // The profile name comes from the task type, for example "BIOS Configuration profile".
            // The version is what picks the BIOS boot-order path further down.
            CalranexConfigurationProfile profile = new CalranexConfigurationProfile
            {
                ProfileName = taskType + " profile", ProfileType = profileType, ProfileData = profileData, ProfileVersion = version
            };
            // The server record is fetched by resource id, so Import must run first. extraData
            // carries task-specific input: "true" for the BIOS reboot flag, or a comma-separated
            // list of sub-task ids for a deployment.
            ConfigurationTask task = Utilities.GetCalranexUcsTaskObject(wrapper.GetSystemByResourceID(resourceId), profile, taskType, extraData, null);
            wrapper.AddConfigurationTaskObject(task);
            return task.TaskId;
        }

        private ConfigurationTaskStatus Status(string taskId)
        {
            // A null list is treated as empty. The result is null while the site holds no status
            // for the id, which is the case for a queued task that was never started or was
            // refused.
            return (wrapper.GetAllTasks() ?? new List<ConfigurationTaskStatus>()).FirstOrDefault(x => x.TaskId == taskId);
        }

        /// <summary>Waits until the site holds a status of the task other than the given ones, and its last message.</summary>
        private ConfigurationTaskStatus WaitFor(string taskId, params string[] busy)
        {
            // When no states are given, the method waits past every busy state, including both
            // spellings of in-progress. Passing states replaces this list: WaitFor(id, "None")
            // returns as soon as the status is anything else, such as Running.
            busy = busy.Length > 0 ? busy : new[] { "None", "Waiting", "Running", "InProgress", "INPROGRESS", "ClaimedForConfiguration" };
            // Polls every 300 ms for at most 3 minutes. After the deadline it returns whatever
            // status it has, even a busy one, and the caller's status assertion then fails.
            DateTime end = DateTime.UtcNow.AddMinutes(3);
            ConfigurationTaskStatus status = Status(taskId);
            while ((status == null || busy.Contains(status.TaskStatus)) && DateTime.UtcNow < end)
            {
                Thread.Sleep(300);
                status = Status(taskId);
            }
            // The status is read once more after the pause, so the returned message is the task's
            // last one rather than the one seen when the loop ended.
            Assert.NotNull(status);
            // a task writes its last message just after its last status
            Thread.Sleep(1000);
            return Status(taskId);
        }

        /// <summary>Starts a queued task through the service and waits for its end.</summary>
        private ConfigurationTaskStatus Run(string taskId)
        {
            // StartTask only reports whether the task was accepted. The outcome is read from the
            // site's status by WaitFor, not from this response.
            TaskResponse response = site.Service.StartTask(taskId);
            Assert.True(response.Success, response.Message);
            Assert.Equal(taskId, response.TaskId);
            return WaitFor(taskId);
        }

        /// <summary>An attribute of an object of the controller's tree, which must hold the object.</summary>
        private static string Attribute(Controller controller, string dn, string name)
        {
            // Using Assert.True with a message means a missing object fails with its dn named,
            // rather than with a NullReferenceException on the next line.
            XmlElement mo = controller.Mo(dn);
            Assert.True(mo != null, "The controller has no " + dn);
            return mo.GetAttribute(name);
        }

        private static XDocument Profile(string name)
        {
            // Profiles are read from the TaskServiceData folder in the test output directory.
            return XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TaskServiceData", name));
        }

        private static XElement Node(XDocument profile, string dn)
        {
            // Single throws if no element, or more than one element, carries the dn.
            return profile.Descendants().Single(x => (string)x.Attribute("dn") == dn);
        }

        private CalranexConfigurationPool Pool(string name, ConfigurationPoolType type, params string[] items)
        {
            // Every item starts free and the used list starts empty. The assertion requires the
            // wrapper to report a successful save.
            CalranexConfigurationPool pool = new CalranexConfigurationPool
            {
                Name = name, PoolType = type, PoolData = "<pool/>", FreeItems = items.ToList(), UsedItems = new List<string>()
            };
            Assert.True(wrapper.SaveCalranexConfigurationPool(pool));
            return pool;
        }

        /// <summary>The VIC profile with its non-AUTO pools pointed at new pools of the site.</summary>
        private string VicProfile(out CalranexConfigurationPool macPool, out CalranexConfigurationPool wwnnPool)
        {
            // The random six-character tag keeps pool names distinct, because VicProfile runs more
            // than once against the same site. Single requires exactly one vNICPool element and
            // one WWNPool element in the profile.
            XDocument vic = Profile("VicProfile.xml");
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6);
            macPool = Pool("vnic-macs-" + tag, ConfigurationPoolType.MacPool, "00:25:B5:AA:10:01", "00:25:B5:AA:10:02", "00:25:B5:AA:10:03");
            wwnnPool = Pool("wwnns-" + tag, ConfigurationPoolType.WwnnPool, "20:00:00:25:B5:AA:20:01", "20:00:00:25:B5:AA:20:02");
            vic.Descendants("vNICPool").Single().SetAttributeValue("poolID", macPool.ID);
            vic.Descendants("WWNPool").Single().SetAttributeValue("poolID", wwnnPool.ID);
            return vic.ToString();
        }

        /// <summary>The IMC profile with its passwords encrypted by the site code, as the profile editor saves them.</summary>
        private XDocument ImcProfile()
        {
            // The passwords are encrypted with the site code. The IMC test later finds the plain
            // values on the controller, so the service must decrypt them with the same code.
            XDocument imc = Profile("GarviliaProfile.xml");
            Node(imc, "sys/user-ext/user-2").SetAttributeValue("pwd", Utilities.Encrypt("operator-secret", site.SiteCode));
            XElement snmpUser = Node(imc, "sys/svc-ext/snmp-svc/snmpv3-user-1");
            snmpUser.SetAttributeValue("authPwd", Utilities.Encrypt("auth-secret", site.SiteCode));
            snmpUser.SetAttributeValue("privacyPwd", Utilities.Encrypt("privacy-secret", site.SiteCode));
            return imc;
        }

        /// <summary>
        /// The share password is encrypted the same way. The firmware test expects the plain value
        /// and a translated share path to reach the controller's updater.
        /// </summary>
        private static string FirmwareProfile(string siteCode)
        {
            return Utilities.Serialize(new FirmwareUpdateProfile
            {
                ProfileName = "HUU 2.0(3d)", ServerModel = "UCSC-C240-M3S", SharePath = @"\\fileserver\firmware\huu\ucs-c240-huu-2.0.3d.iso",
                UserName = "deploy", Password = Utilities.Encrypt("share-secret", siteCode), UpdateComponent = "all", HuuVersion = "2.0(3d)"
            });
        }

        #endregion

        [Fact]
        public void ImcSettingsProfileIsAppliedAndTheControllerTakesAnAddressOfThePool()
        {
            // Each test uses a different first constructor argument so that its controllers do not
            // clash. Here the second controller's address is where the first one is expected to
            // move.
            using (Controller controller = new Controller(151, 443))
            using (Controller moved = new Controller(170, 443))
            {
                // the controller, once moved, answers on its new address
                string newAddress = moved.Address;
                string resourceId = Import(controller, "FCH5001A1");
                // The pool holds two free addresses. The first is newAddress, and the second is
                // the same address with ".170" replaced by ".171". The test expects the first free
                // item to be the one taken.
                CalranexConfigurationPool ips = Pool("imc-ips", ConfigurationPoolType.IpPool, newAddress, moved.Address.Replace(".170", ".171"));
                XDocument imc = ImcProfile();
                // The profile's single ipAddressPool element is pointed at the new site pool by
                // its ID, and it is given the external address, mask, gateway and DNS servers.
                XElement pool = imc.Descendants("ipAddressPool").Single();
                pool.SetAttributeValue("id", ips.ID);
                pool.SetAttributeValue("extIp", newAddress);
                pool.SetAttributeValue("extMask", "255.255.0.0");
                pool.SetAttributeValue("extGw", "127.9.0.254");
                pool.SetAttributeValue("dnsPreferred", "127.0.0.53");
                pool.SetAttributeValue("dnsAlternate", "127.0.0.54");
                string taskId = Queue(resourceId, "Calranex IMC Configuration", ConfigurationProfileType.GarviliaAdmin, imc.ToString());

                ConfigurationTaskStatus status = Run(taskId);

                // Each task type reports success in its own word: "OK" for IMC, "COMPLETED" for
                // BIOS, "PostConfigurationSucceeded" for RAID, "Success" for firmware and
                // deployment, and "Succeed" for VIC.
                Assert.Equal("OK", status.TaskStatus);
                Assert.Equal("Completed applying the Calranex IMC settings on the server", status.StatusMessage);
                Assert.Equal("Calranex IMC Configuration", status.TaskType);
                XmlElement user = controller.Mo("sys/user-ext/user-2");
                // The controller holds the plain password, not the encrypted value from the
                // profile.
                Assert.Equal(new[] { "operator", "operator-secret", "user", "active" }, new[] { "name", "pwd", "priv", "accountStatus" }.Select(user.GetAttribute));
                Assert.Equal("2222", Attribute(controller, "sys/svc-ext/ssh-svc", "port"));
                Assert.Equal("user", Attribute(controller, "sys/svc-ext/ipmi-lan-svc", "priv"));
                Assert.Equal("ntp1.example.com", Attribute(controller, "sys/svc-ext/ntp-svc", "ntpServer1"));
                Assert.Equal("calranex", Attribute(controller, "sys/svc-ext/snmp-svc", "community"));
                Assert.Equal("auth-secret", Attribute(controller, "sys/svc-ext/snmp-svc/snmpv3-user-1", "authPwd"));
                Assert.Equal("nms.example.com", Attribute(controller, "sys/svc-ext/snmp-svc/snmp-trap-1", "hostname"));
                Assert.Equal("syslog.example.com", Attribute(controller, "sys/svc-ext/syslog/client-server-1", "hostname"));
                Assert.Equal("mgmt-profile", Attribute(controller, "sys/rack-unit-1/mgmt/if-1", "portProfile"));
                Assert.Equal("3", Attribute(controller, "sys/rack-unit-1/mgmt/if-1/ip-block", "failCount"));
                Assert.Equal("dc=example,dc=com", Attribute(controller, "sys/ldap-ext", "basedn"));
                Assert.Equal("imc-admins", Attribute(controller, "sys/ldap-ext/rolegroup-1", "name"));
                Assert.Equal("2069", Attribute(controller, "sys/svc-ext/kvm-svc", "port"));

                // the controller was moved to the pool's address, and the site follows it
                Assert.Equal(newAddress, Attribute(controller, "sys/rack-unit-1/mgmt/if-1", "extIp"));
                // The site's server record takes the new address, and the site pool lists it as
                // used.
                Assert.Equal(newAddress, wrapper.GetSystemByResourceID(resourceId).IPAddress);
                Assert.Contains(newAddress, wrapper.GetConfigurationPool(ips.ID).UsedItems);
            }
        }

        [Fact]
        public void BiosProfileIsAppliedWithItsLegacyOrPrecisionBootOrder()
        {
            using (Controller controller = new Controller(152, 443))
            {
                string resourceId = Import(controller, "FCH5002B2");
                string bios = Profile("BiosProfile.xml").ToString();

                // a 1.0 profile sets the tokens and the legacy boot order, rebooting on update as the task asks
                ConfigurationTaskStatus status = Run(Queue(resourceId, "BIOS Configuration", ConfigurationProfileType.BIOSRule, bios, "1.0", "true"));

                // The "true" passed as extraData to this first run shows up as rebootOnUpdate
                // "yes" on the boot policy.
                Assert.Equal("COMPLETED", status.TaskStatus);
                Assert.Equal("Disabled", Attribute(controller, "sys/rack-unit-1/bios/bios-settings/Intel-HyperThreading-Tech", "vpIntelHyperThreadingTech"));
                Assert.Equal("Enabled", Attribute(controller, "sys/rack-unit-1/bios/bios-settings/CDN-Support", "vpCDNSupport"));
                Assert.Equal("AHCI", Attribute(controller, "sys/rack-unit-1/bios/bios-settings/Pch-Sata-Mode", "vpSataModeSelect"));
                Assert.Equal("yes", Attribute(controller, "sys/rack-unit-1/boot-policy", "rebootOnUpdate"));
                // With a 1.0 profile, the legacy boot devices get orders 1, 2 and 3 in this
                // sequence.
                Assert.Equal(new[] { "1", "2", "3" }, new[] { "lan-read-only", "storage-read-write", "vm-read-only" }
                    .Select(x => Attribute(controller, "sys/rack-unit-1/boot-policy/" + x, "order")));

                // a 2.0 profile sets the precision boot order, its devices spelled as the Profiles Manager writes them, and secure boot
                status = Run(Queue(resourceId, "BIOS Configuration", ConfigurationProfileType.BIOSRule, bios, "2.0"));

                // The second run uses the same XML; only the version "2.0" differs, and there is
                // no reboot flag.
                Assert.Equal("COMPLETED", status.TaskStatus);
                XmlElement precision = controller.Mo("sys/rack-unit-1/boot-precision");
                // The children are sorted by their numeric order attribute, and int.Parse throws
                // if one has none. The result is compared as "rn:order" pairs.
                Assert.Equal(new[] { "vm-CDROM:1", "pchstorage-NVMe:2", "hdd-HDD:3", "pxe-PXE:4" }, precision.ChildNodes.OfType<XmlElement>()
                    .OrderBy(x => int.Parse(x.GetAttribute("order"))).Select(x => x.GetAttribute("rn") + ":" + x.GetAttribute("order")));
                Assert.Equal("Uefi", precision.GetAttribute("configuredBootMode"));
                Assert.Equal("enabled", Attribute(controller, "sys/rack-unit-1/boot-policy/boot-security", "secureBoot"));
            }
        }

        [Fact]
        public void RaidProfileIsAppliedThroughTheWebInterfaceByTheMachinesVariable()
        {
            using (Controller controller = new Controller(153, 443))
            {
                // a controller whose disks hold no virtual drive yet
                XmlElement storage = controller.Mo("sys/rack-unit-1/board/storage-SAS-SLOT-HBA");
                // Removing the existing virtual drive and marking pd-1 and pd-2 Unconfigured Good
                // changes the controller before import, so the rule has free disks to build on.
                storage.RemoveChild(controller.Mo("sys/rack-unit-1/board/storage-SAS-SLOT-HBA/vd-0"));
                foreach (string disk in new[] { "pd-1", "pd-2" })
                {
                    controller.Mo("sys/rack-unit-1/board/storage-SAS-SLOT-HBA/" + disk).SetAttribute("pdStatus", "Unconfigured Good");
                }
                string resourceId = Import(controller, "FCH5003C3");
                // the administrator sets the machine's variable that the rule's condition reads
                IResultObject settings = site.Connection.CreateInstance("SMS_MachineSettings");
                settings["ResourceID"].IntegerValue = int.Parse(resourceId);
                settings["SourceSite"].StringValue = site.SiteCode;
                IResultObject variable = site.Connection.CreateEmbeddedObjectInstance("SMS_MachineVariable");
                variable["Name"].StringValue = "RAIDLEVEL";
                variable["Value"].StringValue = "1";
                settings.SetArrayItems("MachineVariables", new List<IResultObject> { variable });
                settings.Put();
                string taskId = Queue(resourceId, "RAID Configuration", ConfigurationProfileType.RAIDRule, Profile("RaidProfile.xml").ToString());

                ConfigurationTaskStatus status = Run(taskId);

                Assert.Equal("PostConfigurationSucceeded", status.TaskStatus);
                // Single requires exactly one virtual drive after the run. Its drives are the two
                // freed disks, and pd-6 is left unconfigured.
                XmlElement vd = storage.ChildNodes.OfType<XmlElement>().Single(x => x.Name == "storageVirtualDrive");
                Assert.Equal("1", vd.GetAttribute("raidLevel"));
                Assert.Equal("[1.2]", vd.GetAttribute("drives"));
                Assert.Equal("VirtualDisk_0", vd.GetAttribute("name"));
                Assert.Equal("100000 MB", vd.GetAttribute("size"));
                Assert.Equal("Initialized", vd.GetAttribute("initialization"));
                Assert.Equal("Unconfigured Good", Attribute(controller, "sys/rack-unit-1/board/storage-SAS-SLOT-HBA/pd-6", "pdStatus"));
            }
        }

        [Fact]
        public void FirmwareIsUpdatedFromAHostUpgradeUtilityImageOnAShare()
        {
            using (Controller controller = new Controller(154, 443))
            {
                string resourceId = Import(controller, "FCH5004D4");
                string taskId = Queue(resourceId, "Firmware Update", ConfigurationProfileType.FirmwareUpgradeRule, FirmwareProfile(site.SiteCode));

                ConfigurationTaskStatus status = Run(taskId);

                Assert.Equal("Success", status.TaskStatus);
                // The expected message ends with a space, and the exact comparison requires it.
                Assert.Equal("Completed applying the Firmware Update profile for the server. ", status.StatusMessage);
                XmlElement updater = controller.Mo("sys/huu/firmwareUpdater");
                // The UNC share path arrives split into host and path with forward slashes, as a
                // cifs mapping, and the password arrives decrypted.
                Assert.Equal(new[] { "cifs", "fileserver", "/firmware/huu/ucs-c240-huu-2.0.3d.iso", "deploy", "share-secret", "all" },
                    new[] { "mapType", "remoteIp", "remoteShare", "username", "password", "updateComponent" }.Select(updater.GetAttribute));
                // the components the update reported are in the service's log
                string log = File.ReadAllText(site.LogFile);
                // The log file is shared by every test in the class, so these checks pass on any
                // line the service wrote during the run.
                Assert.Contains("Component Name: CIMC", log);
                Assert.Contains("New version: C240M3.2.0.3", log);
            }
        }

        [Fact]
        public void VicAdapterIsConfiguredWithAddressesFromThePoolsOfTheSite()
        {
            using (Controller controller = new Controller(155, 443))
            {
                string resourceId = Import(controller, "FCH5005E5");
                CalranexConfigurationPool macPool, wwnnPool;
                // VicProfile also creates the site pools whose IDs the profile carries.
                string taskId = Queue(resourceId, "VIC Adapter Configuration", ConfigurationProfileType.VicAdapter, VicProfile(out macPool, out wwnnPool));

                ConfigurationTaskStatus status = Run(taskId);

                Assert.Equal("Succeed", status.TaskStatus);
                string adaptor = "sys/rack-unit-1/adaptor-1/";
                Assert.Equal("Provisioned by Configuration Manager", Attribute(controller, "sys/rack-unit-1/adaptor-1", "description"));
                Assert.Equal("Disabled", Attribute(controller, adaptor + "general", "fipMode"));
                // MACs are handed out in the pool's listed order: the first goes to eth0 and the
                // second to eth1. Values set to AUTO in the profile stay AUTO.
                Assert.Equal(new[] { "00:25:B5:AA:10:01", "9000" }, new[] { "mac", "mtu" }.Select(controller.Mo(adaptor + "host-eth-eth0").GetAttribute));
                Assert.Equal("100", Attribute(controller, adaptor + "host-eth-eth0/general", "vlan"));
                Assert.Equal("00:25:B5:AA:10:02", Attribute(controller, adaptor + "host-eth-eth1", "mac"));
                Assert.Equal(new[] { "20:00:00:25:B5:AA:20:01", "AUTO" }, new[] { "wwnn", "wwpn" }.Select(controller.Mo(adaptor + "host-fc-fc0").GetAttribute));
                Assert.Equal("AUTO", Attribute(controller, adaptor + "host-fc-fc0/general", "mac"));
                Assert.Equal(new[] { "1", "20:00:00:25:B5:AA:00:01" }, new[] { "index", "targetWwpn" }.Select(controller.Mo(adaptor + "host-fc-fc0/fcboot-table-entry-1").GetAttribute));

                // the pools of the site keep what the adapter took
                CalranexConfigurationPool macs = wrapper.GetConfigurationPool(macPool.ID);
                // UsedItems is sorted before the comparison, and the third MAC remains free.
                Assert.Equal(new[] { "00:25:B5:AA:10:01", "00:25:B5:AA:10:02" }, macs.UsedItems.OrderBy(x => x));
                Assert.Equal(new[] { "00:25:B5:AA:10:03" }, macs.FreeItems);
                Assert.Equal(new[] { "20:00:00:25:B5:AA:20:01" }, wrapper.GetConfigurationPool(wwnnPool.ID).UsedItems);

                // an adapter in a slot the profile names neither by number nor as ANY fails its rule
                XDocument otherSlot = XDocument.Parse(VicProfile(out macPool, out wwnnPool));
                // A second VicProfile call creates fresh pools and reassigns the out variables.
                // Only the slot is changed, to 2.
                otherSlot.Descendants("adaptorUnit").Single().SetAttributeValue("pciSlot", "2");
                Assert.Equal("Failed", Run(Queue(resourceId, "VIC Adapter Configuration", ConfigurationProfileType.VicAdapter, otherSlot.ToString())).TaskStatus);
                // The reason for the failure is read from the shared service log.
                Assert.Contains("Rule Matching fails for PCI Slot 1", File.ReadAllText(site.LogFile));
            }
        }

        [Fact]
        public void OsDeploymentRunsItsSubTasksThenBootsFromTheNetworkOrVirtualMediaAndStopsAtAFailedStep()
        {
            // The first controller takes a fully successful deployment. The second one takes two
            // failing deployments and then a successful one.
            using (Controller controller = new Controller(156, 443))
            using (Controller failing = new Controller(157, 443))
            {
                string resourceId = Import(controller, "FCH5006F6");
                CalranexConfigurationPool macPool, wwnnPool;
                // The three tasks are only queued here; the deployment starts them itself, using
                // the ids joined with commas in its extraData.
                string biosId = Queue(resourceId, "BIOS Configuration", ConfigurationProfileType.BIOSRule, Profile("BiosProfile.xml").ToString());
                string imcId = Queue(resourceId, "Calranex IMC Configuration", ConfigurationProfileType.GarviliaAdmin, ImcProfile().ToString());
                string vicId = Queue(resourceId, "VIC Adapter Configuration", ConfigurationProfileType.VicAdapter, VicProfile(out macPool, out wwnnPool));
                // PXE boot: the deployment's profile names no boot image share
                string osdId = Queue(resourceId, "Hardware Provisioning and OS Deployment", ConfigurationProfileType.Undefined, string.Empty, "1.0", string.Join(",", biosId, imcId, vicId));

                ConfigurationTaskStatus status = Run(osdId);

                Assert.Equal("Success", status.TaskStatus);
                Assert.Equal("Reboot of the server completed", status.StatusMessage);
                // Each sub-task gets its own status, in its own task type's success word.
                Assert.Equal(new[] { "COMPLETED", "OK", "Succeed" }, new[] { biosId, imcId, vicId }.Select(x => Status(x).TaskStatus));
                Assert.Equal("Disabled", Attribute(controller, "sys/rack-unit-1/bios/bios-settings/Intel-HyperThreading-Tech", "vpIntelHyperThreadingTech"));
                Assert.Equal("2222", Attribute(controller, "sys/svc-ext/ssh-svc", "port"));
                Assert.Equal("9000", Attribute(controller, "sys/rack-unit-1/adaptor-1/host-eth-eth0", "mtu"));
                // The PXE path puts the network device first in the boot order and resets the
                // server exactly once.
                Assert.Equal("1", Attribute(controller, "sys/rack-unit-1/boot-policy/lan-read-only", "order"));
                Assert.Equal("1", Attribute(controller, RackUnit, "powerCycles"));

                // a virtual-media deployment: its profile names the boot image's share; a failed BIOS step stops it
                // before the image is mounted and the server reset
                string failingId = Import(failing, "FCH5007G7");
                // Serialized share details used as the deployment's profile data; their presence
                // selects the virtual-media path.
                string bootImage = Utilities.Serialize(new ShareInformation
                {
                    SharePath = @"\\fileserver\deploy\boot.iso", ShareName = @"\\fileserver\deploy", FileName = "boot.iso", UserName = "deploy", Password = "secret"
                });
                // A BIOS profile that holds only a boot mode element, which this test expects the
                // BIOS step to fail on.
                string brokenBiosId = Queue(failingId, "BIOS Configuration", ConfigurationProfileType.BIOSRule, "<BIOS-Config><BootMode configuredBootMode=\"Legacy\" /></BIOS-Config>");
                osdId = Queue(failingId, "Hardware Provisioning and OS Deployment", ConfigurationProfileType.Undefined, bootImage, "1.0", brokenBiosId);

                status = Run(osdId);

                // Both the deployment and the failed sub-task end InCompleteWithErrors.
                // GetAttribute returns an empty string when powerCycles is absent, so an empty
                // value means there was no reset.
                Assert.Equal("InCompleteWithErrors", status.TaskStatus);
                Assert.Equal("Failed to apply the BIOS Configuration Profile on the system", status.StatusMessage);
                Assert.Equal("InCompleteWithErrors", Status(brokenBiosId).TaskStatus);
                Assert.Null(failing.Mo("sys/svc-ext/vmedia-svc/vmmap-sccm"));
                Assert.Equal(string.Empty, Attribute(failing, RackUnit, "powerCycles"));

                // so does a failed RAID step, before the steps after it
                string brokenRaidId = Queue(failingId, "RAID Configuration", ConfigurationProfileType.RAIDRule, "<ArrayConfigurationRule />");
                string nextBiosId = Queue(failingId, "BIOS Configuration", ConfigurationProfileType.BIOSRule, Profile("BiosProfile.xml").ToString());

                status = Run(Queue(failingId, "Hardware Provisioning and OS Deployment", ConfigurationProfileType.Undefined, bootImage, "1.0", brokenRaidId + "," + nextBiosId));

                Assert.Equal("InCompleteWithErrors", status.TaskStatus);
                Assert.Equal("Failed to Configure RAID profile on the system", status.StatusMessage);
                // The next BIOS task is never started, so the site holds no status for it.
                Assert.Equal("PostConfigurationFailed", Status(brokenRaidId).TaskStatus);
                Assert.Null(Status(nextBiosId));
                Assert.Equal(string.Empty, Attribute(failing, RackUnit, "powerCycles"));

                // With no extraData there are no sub-tasks, so the deployment goes straight to
                // mounting the image and rebooting.
                status = Run(Queue(failingId, "Hardware Provisioning and OS Deployment", ConfigurationProfileType.Undefined, bootImage));

                Assert.Equal("Success", status.TaskStatus);
                // The share arrives with forward slashes, the file name separate, and the
                // credentials as mount options.
                Assert.Equal(new[] { "//fileserver/deploy", "boot.iso", "username=deploy,password=secret", "OK" }, new[] { "remoteShare", "remoteFile", "mountOptions", "mappingStatus" }
                    .Select(x => Attribute(failing, "sys/svc-ext/vmedia-svc/vmmap-sccm", x)));
                Assert.Equal("1", Attribute(failing, "sys/rack-unit-1/boot-policy/vm-read-only", "order"));
                Assert.Equal("1", Attribute(failing, RackUnit, "powerCycles"));
            }
        }

        [Fact]
        public void ARunningTaskKeepsItsServerBusyUntilItIsCancelled()
        {
            using (Controller controller = new Controller(158, 443))
            {
                // The firmware task is used because, as the next comment says, it stays Running
                // until the controller's first status poll.
                string resourceId = Import(controller, "FCH5008H8");
                string firmwareId = Queue(resourceId, "Firmware Update", ConfigurationProfileType.FirmwareUpgradeRule, FirmwareProfile(site.SiteCode));
                string biosId = Queue(resourceId, "BIOS Configuration", ConfigurationProfileType.BIOSRule, Profile("BiosProfile.xml").ToString());
                Assert.True(site.Service.StartTask(firmwareId).Success);
                // the update waits for the controller's first status poll
                Assert.Equal("Running", WaitFor(firmwareId, "None").TaskStatus);

                // The refusal names the refused task's id, not the id of the running one.
                TaskResponse refused = site.Service.StartTask(biosId);
                Assert.False(refused.Success);
                Assert.Equal("A configuration task is already running on the server of the task " + biosId, refused.Message);

                // CancelTask returns after the status is written: the status read right after it
                // already shows the cancellation, with no wait.
                TaskResponse cancelled = site.Service.CancelTask(firmwareId);

                Assert.True(cancelled.Success, cancelled.Message);
                ConfigurationTaskStatus status = Status(firmwareId);
                Assert.Equal("InCompleteWithErrors", status.TaskStatus);
                Assert.Equal("The task was cancelled", status.StatusMessage);
                // A second cancel fails because the task is no longer running. The BIOS task that
                // was refused earlier can then run on the freed server.
                Assert.False(site.Service.CancelTask(firmwareId).Success);
                Assert.Equal("COMPLETED", Run(biosId).TaskStatus);
            }
        }

        [Fact]
        public void UnknownTasksAndServersBusyWithATaskInProgressGetTheFailureAnswer()
        {
            // An unknown id is echoed back in TaskId along with the failure message.
            TaskResponse response = site.Service.StartTask("no-such-task");

            Assert.False(response.Success);
            Assert.Equal("no-such-task", response.TaskId);
            Assert.Equal("The site holds no configuration task with the ID no-such-task", response.Message);
            response = site.Service.CancelTask("no-such-task");
            Assert.False(response.Success);
            Assert.Equal("The task no-such-task is not running", response.Message);

            // an IMC settings task that reports itself in progress keeps its server busy
            using (Controller controller = new Controller(159, 443))
            {
                string resourceId = Import(controller, "FCH5009J9");
                CalranexUCSServer server = wrapper.GetSystemByResourceID(resourceId);
                // A status written straight to the site under a random id, with no queued task
                // behind it, is enough to mark the server busy.
                wrapper.UpdateTaskStatus(Guid.NewGuid().ToString(), "InProgress", "Configuring SSH settings on Calranex IMC", "Calranex IMC Configuration", server);
                string biosId = Queue(resourceId, "BIOS Configuration", ConfigurationProfileType.BIOSRule, Profile("BiosProfile.xml").ToString());

                response = site.Service.StartTask(biosId);

                Assert.False(response.Success);
                Assert.Equal("A configuration task is already running on the server of the task " + biosId, response.Message);
                // The refusal writes no status for the refused task.
                Assert.Null(Status(biosId));
            }
        }
    }
}
