/*
 * Runs the XMLAPIUtils and RAIDConfiguration calls against a ControllerServer that serves an XML
 * tree loaded from inventory.xml beside the tests. Each test starts its own Controller on a
 * separate host of a loopback network picked at random for the run. It then changes the tree
 * through Mo to set up a case, makes the calls, and reads the tree back to see what they changed.
 * Disposing a Controller stops its server, which is why every test wraps one in using. Steps that
 * wait by design run as long-running tasks on separate controllers and are awaited together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Xml;
using Calranex.Imc;
using Calranex.ImcController;
using Calranex.Integration.Types;
using Calranex.Integration.XMLAPIUtils;
using Microsoft.Win32;
using Xunit;

namespace Calranex.Integration.Tests
{
    /// <summary>
    /// A controller stand-in with the sample inventory, started for one test on a loopback address.
    /// </summary>
    internal sealed class Controller : IDisposable
    {
        /// <summary>The loopback network of this test run (several runs may share the machine).</summary>
        private static readonly string Network = "127.9." + new Random().Next(2, 250) + ".";

        /// <summary>A controller at a host number of this run's loopback network.</summary>
        public Controller(int host, int port = 0) : this(Network + host, port)
        {
        }

        public Controller(string address, int port = 0)
        {
            // When no port is given, a listener bound to port 0 lets the system choose a free
            // port. That port is read and the listener released, so the server can bind the same
            // port.
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Parse(address), 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Address = address;
            Port = port;
            // Start is called here, so a Controller is live as soon as it has been constructed.
            Server = new ControllerServer(address, port, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "inventory.xml"));
            Server.Start();
        }

        public string Address { get; private set; }

        public int Port { get; private set; }

        public ControllerServer Server { get; private set; }

        /// <summary>
        /// Builds credentials for user admin with the given password and this controller's port as
        /// text. Passing another password is how tests provoke a refused login.
        /// </summary>
        public GARVILIACredentials Credentials(string password = "password")
        {
            return new GARVILIACredentials("admin", password, true, Port.ToString());
        }

        /// <summary>The server record the site keeps for this controller.</summary>
        public CalranexUCSServer Record()
        {
            // The serial and model match the values the identity test reads from the inventory,
            // and the credentials carry this controller's port.
            return new CalranexUCSServer { SerialTag = "FCH1234V5XY", IPAddress = Address, Model = "UCSC-C240-M3S", Credentials = Credentials() };
        }

        /// <summary>The object of a dn in the controller's tree.</summary>
        public XmlElement Mo(string dn)
        {
            // The lookup runs under the lock the tree exposes for shared access. Find gives null
            // for a dn that is absent, which tests use to confirm a removal.
            lock (Server.Tree.SyncRoot)
            {
                return Server.Tree.Find(dn);
            }
        }

        public void Dispose()
        {
            // Stopping the server ends this controller's use of its address and port.
            Server.Stop();
        }
    }

    public class ControllerTests
    {
        [Fact]
        public void ServerIdentityIsReadFromTheController()
        {
            using (Controller controller = new Controller(1))
            {
                string error;
                // One call reads the whole identity: serial, model, form factor, MACs, management
                // address and mask, SMBIOS GUID, and the port taken from the credentials.
                CalranexUCSServerInformation info = XMLAPIUtils.XMLAPIUtils.GetCalranexSystemInformation(controller.Address, controller.Credentials(), out error);

                Assert.Equal(string.Empty, error);
                Assert.Equal("FCH1234V5XY", info.SerialTag);
                Assert.Equal("UCSC-C240-M3S", info.Model);
                Assert.Equal("Rack", info.FormFactor);
                Assert.Equal(new[] { "00:25:B5:10:00:11", "00:25:B5:10:00:12" }, info.MACAddresses);
                Assert.Equal(controller.Address, info.GARVILIAInformation.IPAddress);
                Assert.Equal("255.255.255.0", info.GARVILIAInformation.SubnetMask);
                Assert.Equal("4C4C4544-0042-3510-8052-B4C04F563132", info.SMBIOSGUID);
                Assert.Equal(controller.Port.ToString(), info.Port);

                // A wrong password gives a null result, with the login message placed in error.
                info = XMLAPIUtils.XMLAPIUtils.GetCalranexSystemInformation(controller.Address, controller.Credentials("wrong"), out error);
                Assert.Null(info);
                Assert.Equal("Unable to login to Calranex IMC", error);
            }
        }

        [Fact]
        public void ModelNamesAndMacAddressesFollowTheSeriesRules()
        {
            using (Controller controller = new Controller(2))
            {
                // without LOM ports the adapter's external ports give the MACs
                XmlElement lom = controller.Mo("sys/rack-unit-1/network-adapter-L");
                lom.ParentNode.RemoveChild(lom);
                // A model value changed in the tree is not passed through as it stands; the
                // expected string shows how it is rewritten.
                controller.Mo("sys/rack-unit-1").SetAttribute("model", "UCSC-C220-M4S");
                string error;
                CalranexUCSServerInformation info = XMLAPIUtils.XMLAPIUtils.GetCalranexSystemInformation(controller.Address, controller.Credentials(), out error);
                Assert.Equal("UCSC-C220M4-M4S", info.Model);
                Assert.Equal(new[] { "00:25:B5:10:00:21", "00:25:B5:10:00:22" }, info.MACAddresses);

                // For this model value, the expected result follows the unit's name attribute,
                // which is set alongside it.
                controller.Mo("sys/rack-unit-1").SetAttribute("model", "C260-BASE-2646");
                controller.Mo("sys/rack-unit-1").SetAttribute("name", "UCS C260 M2");
                Assert.Equal("UCSC-C260-M2", XMLAPIUtils.XMLAPIUtils.GetCalranexSystemInformation(controller.Address, controller.Credentials(), out error).Model);

                // A model of this form is kept unchanged and reported with form factor Blade
                // instead of Rack.
                controller.Mo("sys/rack-unit-1").SetAttribute("model", "UCS-E140S-M1");
                info = XMLAPIUtils.XMLAPIUtils.GetCalranexSystemInformation(controller.Address, controller.Credentials(), out error);
                Assert.Equal("UCS-E140S-M1", info.Model);
                Assert.Equal("Blade", info.FormFactor);
            }
        }

        [Fact]
        public void HardwareInventoryIsCollected()
        {
            using (Controller controller = new Controller(3))
            {
                string error;
                // With the unchanged inventory, the test expects two CPUs, two power supplies,
                // three PCI entries, one NIC, one storage controller, four DIMMs and a TPM shown
                // as equipped. MemorySummary is text made of "Label : value" lines.
                HardwareInventoryDetails inventory = XMLAPIUtils.XMLAPIUtils.GetHardwareInventory("server1", controller.Address, controller.Credentials(), out error);

                Assert.Equal(string.Empty, error);
                Assert.Equal(2, inventory.CPUInformation.Count);
                Assert.Contains("E5-2650", inventory.CPUInformation[0].SummaryText);
                Assert.Equal(2, inventory.PowerSupplyInformation.Count);
                Assert.Equal(3, inventory.PCIInformation.Count);
                Assert.Single(inventory.NICInformation);
                Assert.Contains("LSI MegaRAID", inventory.StorageInformation.Single().SummaryText);
                Assert.Contains("Memory Speed : 1600 MHz", inventory.MemorySummary);
                Assert.Contains("Overall DIMM Status : Good", inventory.MemorySummary);
                Assert.Equal(4, inventory.MemoryInformation.Count);
                Assert.Equal("DIMM_A1", inventory.MemoryInformation[0].Location);
                Assert.Equal("equipped", inventory.TpmInformation.Presence);
            }
        }

        [Fact]
        public void InventoryOfOlderFirmwareAndMissingUnits()
        {
            using (Controller controller = new Controller(4))
            {
                // before 2.0(1a) memory comes from the rack unit and its DIMMs; a missing PSU is left out
                controller.Mo("sys/rack-unit-1/mgmt/fw-system").SetAttribute("version", "1.5(4)");
                controller.Mo("sys/rack-unit-1/psu-2").SetAttribute("presence", "missing");
                string error;
                HardwareInventoryDetails inventory = XMLAPIUtils.XMLAPIUtils.GetHardwareInventory("server1", controller.Address, controller.Credentials(), out error);
                // On this firmware path the summary begins with the total, and four DIMMs are
                // still listed.
                Assert.StartsWith("Total Memory : 65536 MB", inventory.MemorySummary);
                Assert.Equal(4, inventory.MemoryInformation.Count);
                Assert.Single(inventory.PowerSupplyInformation);

                // A refused login makes GetHardwareInventory return null with the message Unable
                // to Login. That wording differs from the message GetCalranexSystemInformation
                // gives.
                Assert.Null(XMLAPIUtils.XMLAPIUtils.GetHardwareInventory("server1", controller.Address, controller.Credentials("wrong"), out error));
                Assert.Equal("Unable to Login", error);
            }
        }

        [Fact]
        public void PowerStateAndPowerCycleChangeTheRackUnit()
        {
            using (Controller controller = new Controller(5))
            {
                // One handle serves every call here. ChangePowerState with down is expected to
                // leave the rack unit's operPower set to off.
                ImcHandle handle = XMLAPIUtils.XMLAPIUtils.Login(controller.Address, controller.Credentials());
                Assert.True(XMLAPIUtils.XMLAPIUtils.ChangePowerState(handle, "down"));
                Assert.Equal("off", controller.Mo("sys/rack-unit-1").GetAttribute("operPower"));

                // Cycling from off ends with the unit on and the server's powerCycles counter at
                // 1.
                Assert.True(XMLAPIUtils.XMLAPIUtils.PowerCycleServer(handle));
                Assert.Equal("on", controller.Mo("sys/rack-unit-1").GetAttribute("operPower"));
                Assert.Equal("1", controller.Mo("sys/rack-unit-1").GetAttribute("powerCycles"));

                // a closed session is refused by the controller
                handle.Logout(null);
                // The unchanged counter shows that the refused call never reached the rack unit.
                Assert.False(XMLAPIUtils.XMLAPIUtils.PowerCycleServer(handle));
                Assert.Equal("1", controller.Mo("sys/rack-unit-1").GetAttribute("powerCycles"));
            }
        }

        [Fact]
        public void FirstBootDeviceIsSet()
        {
            using (Controller controller = new Controller(6))
            {
                ImcHandle handle = XMLAPIUtils.XMLAPIUtils.Login(controller.Address, controller.Credentials());
                // Choosing LAN gives lan-read-only order 1 and pushes storage-read-write to 2. The
                // other devices keep their relative order behind the new first device.
                Assert.True(XMLAPIUtils.XMLAPIUtils.SetFirstBootDevice(handle, XMLAPIUtils.XMLAPIUtils.DEVICE_LAN));
                Assert.Equal("1", controller.Mo("sys/rack-unit-1/boot-policy/lan-read-only").GetAttribute("order"));
                Assert.Equal("2", controller.Mo("sys/rack-unit-1/boot-policy/storage-read-write").GetAttribute("order"));

                // Virtual media is expected to become first and read-only, moving LAN, the
                // previous first device, to 2.
                Assert.True(XMLAPIUtils.XMLAPIUtils.SetFirstBootDevice(handle, XMLAPIUtils.XMLAPIUtils.DEVICE_VMEDIA));
                Assert.Equal("1", controller.Mo("sys/rack-unit-1/boot-policy/vm-read-only").GetAttribute("order"));
                Assert.Equal("read-only", controller.Mo("sys/rack-unit-1/boot-policy/vm-read-only").GetAttribute("access"));
                Assert.Equal("2", controller.Mo("sys/rack-unit-1/boot-policy/lan-read-only").GetAttribute("order"));

                // another device sends nothing to configure, which the controller refuses
                Assert.False(XMLAPIUtils.XMLAPIUtils.SetFirstBootDevice(handle, "efi-read-only"));
                handle.Logout(null);
            }
        }

        [Fact]
        public void CurrentSettingsAreExportedAsProfiles()
        {
            using (Controller controller = new Controller(7))
            {
                XmlDocument bios = new XmlDocument();
                // The BIOS profile lists each token under biosSettings with its dn, the status
                // modified and its current value.
                bios.LoadXml(XMLAPIUtils.XMLAPIUtils.GetBIOSConfigurationProfileData(controller.Record()));
                XmlElement token = (XmlElement)bios.SelectSingleNode("/BIOS-Config/biosSettings/biosVfIntelHyperThreadingTech");
                Assert.Equal("sys/rack-unit-1/bios/bios-settings/Intel-HyperThreading-Tech", token.GetAttribute("dn"));
                Assert.Equal("modified", token.GetAttribute("status"));
                Assert.Equal("Enabled", token.GetAttribute("vpIntelHyperThreadingTech"));
                // The boot order lands under lsbootDef. lsbootBootSecurity is a direct child of
                // the root and must not appear under lsbootDef.
                Assert.Equal("2", ((XmlElement)bios.SelectSingleNode("/BIOS-Config/lsbootDef/lsbootVirtualMedia")).GetAttribute("order"));
                Assert.Equal("disable", ((XmlElement)bios.SelectSingleNode("/BIOS-Config/lsbootBootSecurity")).GetAttribute("secureBoot"));
                Assert.Null(bios.SelectSingleNode("/BIOS-Config/lsbootDef/lsbootBootSecurity"));
                // Precision boot mode is reported, and the precision hard disk entry carries
                // status created, subtype LOCALHDD and its full dn.
                Assert.Equal("Precision", ((XmlElement)bios.SelectSingleNode("//BootMode")).GetAttribute("configuredBootMode"));
                XmlElement hdd = (XmlElement)bios.SelectSingleNode("/BIOS-Config/lsbootDevPrecision/lsbootHdd");
                Assert.Equal("created", hdd.GetAttribute("status"));
                Assert.Equal("LOCALHDD", hdd.GetAttribute("subtype"));
                Assert.Equal("sys/rack-unit-1/boot-precision/hdd-HDD", hdd.GetAttribute("dn"));

                XmlDocument imc = new XmlDocument();
                // The IMC profile gives each user a full dn without rn and leaves the password
                // attribute out.
                imc.LoadXml(XMLAPIUtils.XMLAPIUtils.GetGarviliaConfigurationProfileData(controller.Record()));
                XmlElement user = (XmlElement)imc.SelectSingleNode("/GARVILIA-Config/aaaUser[@name='admin']");
                Assert.Equal("sys/user-ext/user-1", user.GetAttribute("dn"));
                Assert.False(user.HasAttribute("rn"));
                Assert.False(user.HasAttribute("pwd"));
                // Further sections are checked: the SSH port, a syslog client dn, an LDAP role
                // group, the management interface with this controller's address, and an address
                // pool.
                Assert.Equal("22", ((XmlElement)imc.SelectSingleNode("/GARVILIA-Config/commSsh")).GetAttribute("port"));
                Assert.Equal("sys/svc-ext/syslog/client-server-1", ((XmlElement)imc.SelectSingleNode("/GARVILIA-Config/commSyslog/commSyslogClient")).GetAttribute("dn"));
                Assert.NotNull(imc.SelectSingleNode("/GARVILIA-Config/aaaLdap/aaaLdapRoleGroup"));
                Assert.Equal(controller.Address, ((XmlElement)imc.SelectSingleNode("/GARVILIA-Config/mgmtIf")).GetAttribute("extIp"));
                Assert.NotNull(imc.SelectSingleNode("/GARVILIA-Config/ipAddressPool"));
                // No attribute anywhere in the profile may hold an empty value. The XPath selects
                // every attribute whose text is empty, and that set must be empty.
                Assert.Empty(imc.SelectNodes("//@*[.='']").Cast<XmlNode>());

                XmlDocument vic = new XmlDocument();
                // The adapter profile marks the unit modified, with a reset-to-default admin state
                // and a GUID as uniqueIndex.
                vic.LoadXml(XMLAPIUtils.XMLAPIUtils.GetVicAdaptorConfigurationProfileData(controller.Record()));
                XmlElement adaptor = (XmlElement)vic.SelectSingleNode("/VIC-CONFIG/adaptorUnit");
                Assert.Equal("modified", adaptor.GetAttribute("status"));
                Assert.Equal("adaptor-reset-default", adaptor.GetAttribute("adminState"));
                Assert.True(Guid.TryParse(adaptor.GetAttribute("uniqueIndex"), out Guid index));
                // Host interfaces are matched by name and carry AUTO for MAC and WWPN, with no dn
                // and no channelNumber.
                XmlElement eth0 = (XmlElement)adaptor.SelectSingleNode("adaptorHostEthIf[@name='eth0']");
                Assert.Equal("modified", eth0.GetAttribute("status"));
                Assert.Equal("AUTO", eth0.GetAttribute("mac"));
                Assert.False(eth0.HasAttribute("dn"));
                Assert.False(eth0.HasAttribute("channelNumber"));
                Assert.Equal("AUTO", ((XmlElement)adaptor.SelectSingleNode("adaptorHostFcIf[@name='fc1']")).GetAttribute("wwpn"));
                Assert.Equal("enabled", ((XmlElement)adaptor.SelectSingleNode("adaptorGenProfile")).GetAttribute("fipMode"));
                // The pool information records an automatic vNIC pool.
                Assert.NotNull(adaptor.SelectSingleNode("PoolInfo/vNICPool[@isAuto='true']"));
            }
        }

        [Fact]
        public void ExportsFollowFirmwareAndPowerState()
        {
            using (Controller controller = new Controller(8))
            {
                // before precision boot the profile gets legacy mode and the sample precision and security nodes
                controller.Mo("sys/rack-unit-1/mgmt/fw-system").SetAttribute("version", "1.5(4)");
                XmlDocument bios = new XmlDocument();
                bios.LoadXml(XMLAPIUtils.XMLAPIUtils.GetBIOSConfigurationProfileData(controller.Record()));
                // In those nodes the expected values are configuredBootMode None on the precision
                // node and secureBoot disable on the security node.
                Assert.Equal("Legacy", ((XmlElement)bios.SelectSingleNode("//BootMode")).GetAttribute("configuredBootMode"));
                Assert.NotNull(bios.SelectSingleNode("/BIOS-Config/lsbootDevPrecision[@configuredBootMode='None']"));
                Assert.NotNull(bios.SelectSingleNode("/BIOS-Config/lsbootBootSecurity[@secureBoot='disable']"));

                // a server that is off gives no adapter settings; a refused login gives no profile
                controller.Mo("sys/rack-unit-1").SetAttribute("operPower", "off");
                // For a unit that is powered off, the adapter profile is expected as an empty
                // string, not null.
                Assert.Equal(string.Empty, XMLAPIUtils.XMLAPIUtils.GetVicAdaptorConfigurationProfileData(controller.Record()));
                // A fresh record whose password is wrong makes the IMC profile come back as an
                // empty string.
                CalranexUCSServer wrong = controller.Record();
                wrong.Credentials = controller.Credentials("wrong");
                Assert.Equal(string.Empty, XMLAPIUtils.XMLAPIUtils.GetGarviliaConfigurationProfileData(wrong));
            }
        }
    }

    public class VirtualMediaTests
    {
        private static ShareInformation Share(string fileName)
        {
            // Every share points at the same UNC folder with user deploy and only the file name
            // varies. An empty file name gives a mapping that the controller refuses.
            return new ShareInformation
            {
                SharePath = @"\\fileserver\deploy\" + fileName, ShareName = @"\\fileserver\deploy", FileName = fileName, UserName = "deploy", Password = "secret"
            };
        }

        [Fact]
        public void IsoShareIsMountedAndUnmounted()
        {
            using (Controller controller = new Controller(9))
            using (Controller other = new Controller(11))
            {
                // a mapping the controller cannot make fails the mount (each mount waits 20 s by design, so this one runs alongside)
                Task<bool> refused = Task.Factory.StartNew(() =>
                {
                    // The second controller gets its own login, so the refused mount runs against
                    // a separate server.
                    ImcHandle otherHandle = XMLAPIUtils.XMLAPIUtils.Login(other.Address, other.Credentials());
                    return XMLAPIUtils.XMLAPIUtils.MountVirtualMedia(otherHandle, Share(string.Empty));
                }, TaskCreationOptions.LongRunning);

                ImcHandle handle = XMLAPIUtils.XMLAPIUtils.Login(controller.Address, controller.Credentials());
                // The mapping named sccm holds the UNC share with forward slashes, the file name
                // separately, cifs as the map type, and the credentials as mount options.
                Assert.True(XMLAPIUtils.XMLAPIUtils.MountVirtualMedia(handle, Share("boot.iso")));
                XmlElement map = controller.Mo("sys/svc-ext/vmedia-svc/vmmap-sccm");
                Assert.Equal("//fileserver/deploy", map.GetAttribute("remoteShare"));
                Assert.Equal("boot.iso", map.GetAttribute("remoteFile"));
                Assert.Equal("cifs", map.GetAttribute("map"));
                Assert.Equal("username=deploy,password=secret", map.GetAttribute("mountOptions"));

                // Unmounting deletes the mapping, so Mo returns null for its dn.
                Assert.True(XMLAPIUtils.XMLAPIUtils.UnMountVirtualMedia(handle));
                Assert.Null(controller.Mo("sys/svc-ext/vmedia-svc/vmmap-sccm"));
                handle.Logout(null);
                // Reading Result waits for the refused mount, which the test expects to report
                // false.
                Assert.False(refused.Result);
            }
        }
    }

    public class RaidTests
    {
        /// <summary>
        /// Runs one RAID step on its own controller (each step waits 30 s by design, so the steps run side by side).
        /// </summary>
        private static Task<bool> Step(int host, Func<RAIDConfiguration, RaidControllerInformation, bool> step, Action<Controller> check)
        {
            return Task.Factory.StartNew(() =>
            {
                // Each step has its own host number but the fixed port 443. The controllers can
                // bind the same port because their loopback addresses differ.
                using (Controller controller = new Controller(host, 443))
                {
                    // the program's session login makes the controller's certificate acceptable for the web calls
                    XMLAPIUtils.XMLAPIUtils.Login(controller.Address, controller.Credentials()).Logout(null);
                    RAIDConfiguration raid = new RAIDConfiguration(controller.Address, controller.Credentials());
                    // The step gets the single RAID controller the inventory reports. The session
                    // is logged off before the check reads the tree, and all of this happens
                    // before the controller is disposed.
                    bool result = step(raid, raid.GetControllerInformation().Single());
                    raid.LogOff();
                    check(controller);
                    return result;
                }
            }, TaskCreationOptions.LongRunning);
        }

        private static string DiskState(Controller controller, int disk)
        {
            // A physical disk is found by its number under the storage controller in slot
            // SLOT-HBA, and its state is the pdStatus attribute.
            return controller.Mo("sys/rack-unit-1/board/storage-SAS-SLOT-HBA/pd-" + disk).GetAttribute("pdStatus");
        }

        [Fact]
        public void RaidIsConfiguredThroughTheWebInterface()
        {
            using (Controller controller = new Controller(101, 443))
            {
                XMLAPIUtils.XMLAPIUtils.Login(controller.Address, controller.Credentials()).Logout(null);
                RAIDConfiguration raid = new RAIDConfiguration(controller.Address, controller.Credentials());
                // A successful web session is reported through IsLoginSucessful.
                Assert.True(raid.IsLoginSucessful);
                RaidControllerInformation info = raid.GetControllerInformation().Single();
                Assert.Equal("SLOT-HBA", info.PCISlot);
                Assert.Equal("LSI MegaRAID SAS 9271-8i", info.ControllerName);
                Assert.Equal("Write Back", info.DefaultWritePolicy);
                Assert.True(info.HasForeignConfig);
                // Disk IDs run 1 to 6 in list order. So PhysicalDisks[4] is disk 5 and
                // PhysicalDisks[5] is disk 6, the disk holding foreign configuration.
                Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, info.PhysicalDisks.Select(x => x.DiskID));
                Assert.Equal(571250, info.PhysicalDisks[4].DiskSize);
                Assert.True(info.PhysicalDisks[5].HasForeignConfig);
                Assert.Contains("RAID_60", raid.GetSupportedRaidLevels(info.PCISlot));
                // Clearing the foreign configuration is expected to return disk 6 to Unconfigured
                // Good.
                raid.ClearForeignConfiguration(info);
                Assert.Equal("Unconfigured Good", DiskState(controller, 6));
                raid.LogOff();
                // A wrong password shows up as IsLoginSucessful false, not as an exception.
                Assert.False(new RAIDConfiguration(controller.Address, controller.Credentials("wrong")).IsLoginSucessful);
            }

            // Describes virtual disk 0 with PhysicalDisks[2], which is disk 3, as its dedicated
            // hot spare. The same description serves several steps.
            Func<RaidControllerInformation, RAIDVirtualDiskInformation> vd0 = c => new RAIDVirtualDiskInformation
            {
                PCISlot = c.PCISlot, VDID = "0", DedicatedHotSparelist = new List<PhysicalDiskInformation> { c.PhysicalDisks[2] }
            };
            // Each step runs on its own controller. Results are compared in array order, not host
            // order, so 108 sits fourth.
            Task<bool>[] steps =
            {
                Step(102, (r, c) => r.ResetController(c), x => Assert.Null(x.Mo("sys/rack-unit-1/board/storage-SAS-SLOT-HBA/vd-0"))),
                Step(103, (r, c) =>
                {
                    // Disk 6 holds foreign configuration, so that configuration is cleared before
                    // the disk is used.
                    r.ClearForeignConfiguration(c);
                    // Skip(2).Take(4) picks disks 3 to 6. RAID 10 with span length 2 and depth 2
                    // groups them as [3.4][5.6], which is the drives attribute checked on the new
                    // vd-1.
                    return r.CreateVirtualDisk(new RAIDVirtualDiskInformation
                    {
                        PCISlot = c.PCISlot, RAIDLevel = "10", SpanLength = "2", SpanDepth = "2", VolumeName = "VirtualDisk_1", WritePolicy = "Write Through",
                        PhysicalDisks = c.PhysicalDisks.Skip(2).Take(4).ToList()
                    });
                }, x =>
                {
                    XmlElement vd = x.Mo("sys/rack-unit-1/board/storage-SAS-SLOT-HBA/vd-1");
                    Assert.Equal("[3.4][5.6]", vd.GetAttribute("drives"));
                    Assert.Equal("570296 MB", vd.GetAttribute("size"));
                    Assert.Equal("Write Through", vd.GetAttribute("writePolicy"));
                }),
                Step(104, (r, c) => r.SetBootable(vd0(c)), x => Assert.Equal("true", x.Mo("sys/rack-unit-1/board/storage-SAS-SLOT-HBA/vd-0").GetAttribute("bootDrive"))),
                Step(108, (r, c) => r.InitializeVD(vd0(c)),
                    x => Assert.Equal("Initialized", x.Mo("sys/rack-unit-1/board/storage-SAS-SLOT-HBA/vd-0").GetAttribute("initialization"))),
                Step(105, (r, c) => r.CreateDedicatedHotSpare(vd0(c)), x => Assert.Equal("Dedicated Hot Spare", DiskState(x, 3))),
                Step(106, (r, c) =>
                {
                    // PhysicalDisks[3] is disk 4, which the check expects to become a global hot
                    // spare.
                    c.GlobalHotSparesList = new List<PhysicalDiskInformation> { c.PhysicalDisks[3] };
                    return r.CreateGlobalHotSpare(c);
                }, x => Assert.Equal("Global Hot Spare", DiskState(x, 4))),
                // the controller refuses a disk that is in use, and the step fails without retrying
                Step(107, (r, c) => r.CreateVirtualDisk(new RAIDVirtualDiskInformation
                {
                    PCISlot = c.PCISlot, RAIDLevel = "1", VolumeName = "VirtualDisk_1", WritePolicy = "Write Back", PhysicalDisks = c.PhysicalDisks.Take(2).ToList()
                }), x => Assert.Null(x.Mo("sys/rack-unit-1/board/storage-SAS-SLOT-HBA/vd-1"))),
            };
            // WaitAll rethrows a failed assertion from any check. Both every step's check and its
            // returned result are therefore verified here.
            Task.WaitAll(steps);
            Assert.Equal(new[] { true, true, true, true, true, true, false }, steps.Select(x => x.Result));
        }
    }

    public class KvmTests
    {
        [Fact]
        public void KvmConsoleIsLaunchedWithJavaWebStart()
        {
            using (Controller controller = new Controller(10))
            {
                const string JavaWebStart = @"SOFTWARE\JavaSoft\Java Web Start";
                // The variable is set only when absent, so a path already given by the environment
                // is kept.
                if (Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH") == null)
                {
                    // this run's own registry (Mono keeps it in files)
                    Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "registry-" + Guid.NewGuid().ToString("N")));
                }
                // Launch files are named after the controller address. Leftovers from earlier runs
                // would break the Single lookup below.
                foreach (string old in Directory.GetFiles(Path.GetTempPath(), controller.Address + "-*.jnlp*"))
                {
                    File.Delete(old);
                }
                // The 64-bit LocalMachine view is where the Java Web Start key is looked up. With
                // no key, the call answers with a message that begins "You need Java installed".
                RegistryKey machine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                Assert.Null(machine.OpenSubKey(JavaWebStart));
                Assert.StartsWith("You need Java installed", XMLAPIUtils.XMLAPIUtils.LaunchKVMConsole("server1", controller.Address, controller.Credentials(), true));

                // Java Web Start as its installer registers it: the stand-in javaws.exe lies beside the tests
                using (RegistryKey javaws = machine.CreateSubKey(JavaWebStart))
                using (RegistryKey version = javaws.CreateSubKey("11.0"))
                {
                    // CurrentVersion names the subkey whose Home value gives the folder holding
                    // javaws.exe.
                    javaws.SetValue("CurrentVersion", "11.0");
                    version.SetValue("Home", AppDomain.CurrentDomain.BaseDirectory);
                }
                try
                {
                    // A wrong password returns Login failed. A good login returns an empty string
                    // and produces the launch files.
                    Assert.Equal("Login failed", XMLAPIUtils.XMLAPIUtils.LaunchKVMConsole("server1", controller.Address, controller.Credentials("wrong"), true));
                    Assert.Equal(string.Empty, XMLAPIUtils.XMLAPIUtils.LaunchKVMConsole("server1", controller.Address, controller.Credentials(), true));
                }
                finally
                {
                    // The JavaSoft tree is removed even when an assertion fails, so later runs
                    // again start without Java.
                    machine.DeleteSubKeyTree(@"SOFTWARE\JavaSoft");
                }
                string launched = Directory.GetFiles(Path.GetTempPath(), controller.Address + "-*.jnlp.launched").Single();
                string launch = File.ReadAllText(launched);
                // The launched record must start with the controller's https URL and port,
                // followed by the console class.
                Assert.StartsWith(string.Format("https://{0}:{1}/ com.calranex.kvm.Console", controller.Address, controller.Port), launch);
                File.Delete(launched);
                // Both the launched record and its jnlp are deleted. The jnlp name is the record
                // name with .launched removed.
                File.Delete(launched.Substring(0, launched.Length - ".launched".Length));
            }
        }
    }
}
