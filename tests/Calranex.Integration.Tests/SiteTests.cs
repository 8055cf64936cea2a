/*
 * Integration tests that drive ConfigMgrWrapper against a site server whose store lives in a
 * temporary folder, covering discovery import, IMC records, machine variables, configuration
 * profiles, pools and tasks, drivers, the installer and the utility context. SiteFixture builds
 * the store, connects, compiles the product's MOF with the connected site code and server name
 * substituted, and hands out the wrapper. SiteTests shares that single fixture across all its
 * tests, so each test uses its own serial, IP address and names to keep its records apart from the
 * others. Import is the common entry point that puts a discovered server into the site and returns
 * the resource id that later assertions look up.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Calranex.Integration.ConfigurationManager;
using Calranex.Integration.GARVILIA.Utility;
using Calranex.Integration.Types;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Xunit;

namespace Calranex.Integration.Tests
{
    /// <summary>
    /// A stand-in site server of its own (store in a temp folder, DDM inbox under /&lt;server&gt;) with the product's classes installed.
    /// </summary>
    public class SiteFixture : IDisposable
    {
        /// <summary>
        /// Order matters here: the store directory and CONFIGMGR_STUB_DIR must exist before
        /// Connect, because the connection created afterwards is what reports ConnectedSiteCode,
        /// and the MOF cannot be rewritten until that site code is known.
        /// </summary>
        public SiteFixture()
        {
            // Eight hex characters of a new GUID keep parallel or repeated runs from sharing a
            // store.
            StoreDir = Path.Combine(Path.GetTempPath(), "calranex-site-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(StoreDir);
            Environment.SetEnvironmentVariable("CONFIGMGR_STUB_DIR", StoreDir);
            // The server name is the folder's own name, for example calranex-site-1a2b3c4d.
            // Dispose and the DDM inbox path in the tests rely on "/" plus this name.
            ServerName = Path.GetFileName(StoreDir);
            Connection = Connect(ServerName);
            SiteCode = Connection.NamedValueDictionary["ConnectedSiteCode"].ToString();
            // The product's MOF, as mofcomp compiles it on this site server
            string mof = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MOF", "CalranexIntegration.mof"))
                .Replace("REPLACESITECODE", SiteCode).Replace("\\\\\\\\.\\\\", "\\\\\\\\" + ServerName + "\\\\");
            string mofPath = Path.Combine(StoreDir, "site.mof");
            File.WriteAllText(mofPath, mof);
            // A non-zero result from the compiler fails fixture construction, so no test runs
            // against a site that lacks the product's classes.
            Assert.Equal(0, MofCompiler.Compile(mofPath, TextWriter.Null));
            Wrapper = new ConfigMgrWrapper(Connection);
        }

        public string StoreDir { get; private set; }

        public string ServerName { get; private set; }

        public string SiteCode { get; private set; }

        public WqlConnectionManager Connection { get; private set; }

        public ConfigMgrWrapper Wrapper { get; private set; }

        /// <summary>
        /// Opens a fresh connection to any named server. The tests use it to reach a second,
        /// unrelated server and the local machine, while the fixture's own Connection stays on
        /// ServerName.
        /// </summary>
        public WqlConnectionManager Connect(string server)
        {
            WqlConnectionManager connection = new WqlConnectionManager(new SmsNamedValuesDictionary());
            connection.Connect(server);
            return connection;
        }

        /// <summary>
        /// Imports a server into the site as discovery does, its controller at the given address and port with the
        /// stand-in's credentials, and two MACs made of its serial unless others are given; returns its resource id.
        /// </summary>
        public string Import(string serial, string model, string ip, string port = "443", params string[] macs)
        {
            // The default MACs take the last two characters of the serial. FCH1001A1 gives
            // 00:25:B5:A1:00:0, and the appended 1 and 2 yield 00:25:B5:A1:00:01 and
            // 00:25:B5:A1:00:02. A serial shorter than two characters makes Substring throw.
            string mac = "00:25:B5:" + serial.Substring(serial.Length - 2) + ":00:0";
            macs = macs.Length > 0 ? macs : new[] { mac + "1", mac + "2" };
            // The server's netbios name is the serial, while Name carries host-plus-serial. The
            // first MAC also becomes the controller's MAC. An import that returns false fails the
            // calling test at once.
            Assert.True(Wrapper.ImportMachineEntry(new CalranexUCSServerInformation
            {
                SerialTag = serial, SMBIOSGUID = Guid.NewGuid().ToString().ToUpperInvariant(), MACAddresses = macs.ToList(), FormFactor = "Rack",
                Model = model, Name = "host-" + serial, UserName = "admin", Password = "password", IsSecure = true, Port = port,
                GARVILIAInformation = new GARVILIAInterface { IPAddress = ip, SubnetMask = "255.255.255.0", MACAddress = macs[0] }
            }));
            // Looked up by serial because that is the netbios name the import records, as the
            // query in the first test confirms.
            return Wrapper.GetResourceIDFromNetbiosName(serial);
        }

        /// <summary>
        /// DirectoryNotFoundException is an IOException, so an inbox or -other directory that was
        /// never created is swallowed here. The -other path belongs to the second server opened in
        /// the utility-context test.
        /// </summary>
        public virtual void Dispose()
        {
            try
            {
                Directory.Delete(StoreDir, true);
                Directory.Delete("/" + ServerName, true);
                Directory.Delete("/" + ServerName + "-other", true);
            }
            catch (IOException)
            {
            }
        }
    }

    /// <summary>
    /// xUnit builds one SiteFixture for the whole class and passes that same instance to each
    /// test's constructor, so site state accumulates across tests in whatever order they run.
    /// </summary>
    public class SiteTests : IClassFixture<SiteFixture>
    {
        private readonly SiteFixture site;
        private readonly ConfigMgrWrapper wrapper;

        public SiteTests(SiteFixture site)
        {
            this.site = site;
            wrapper = site.Wrapper;
        }

        /// <summary>
        /// Materialises the WQL result as a list so tests can call Single, Empty and similar checks
        /// on it.
        /// </summary>
        private List<IResultObject> Query(string wql)
        {
            return site.Connection.QueryProcessor.ExecuteQuery(wql).Cast<IResultObject>().ToList();
        }

        #region Jobs

        [Fact]
        public void ImportingADiscoveredServerCreatesItsSystemImcRecordAndCollections()
        {
            // The IP address is the controller's address, stored on the IMC record.
            string resourceId = site.Import("FCH1001A1", "UCSC-C220-M3S", "127.0.0.21");

            Assert.False(string.IsNullOrEmpty(resourceId));
            IResultObject system = Query("Select * From SMS_R_System Where NetbiosName='FCH1001A1'").Single();
            // The MACs recorded on the system are the two derived from serial FCH1001A1 by Import.
            Assert.Equal(new[] { "00:25:B5:A1:00:01", "00:25:B5:A1:00:02" }, system["MACAddresses"].StringArrayValue);
            Dictionary<string, string> imc = wrapper.GetGARVILIAPropertyList(resourceId);
            Assert.Equal("FCH1001A1", imc["SerialNumber"]);
            Assert.Equal("127.0.0.21", imc["IPAddress"]);
            Assert.Equal("Rack", imc["FormFactor"]);
            string rackCollection = wrapper.GetCollectionID("All Calranex UCS Rack Mount Servers");
            // The model collection is named by the middle part of the model string: UCSC-C220-M3S
            // belongs to the C220 collection. Its member map goes from resource id to serial.
            string modelCollection = wrapper.GetCollectionID("All Calranex UCS C220 Servers");
            Assert.Contains(resourceId, wrapper.GetCollectionMemberIDs(rackCollection).Keys);
            Assert.Equal("FCH1001A1", wrapper.GetCollectionMemberIDs(modelCollection)[resourceId]);
            // The DDM inbox must be empty once the import returns, meaning every discovery record
            // written for it has already been consumed.
            Assert.Empty(Directory.GetFiles(Path.Combine("/" + site.ServerName, "SMS_" + site.SiteCode, "inboxes", "ddm.box"), "*.ddr"));
        }

        [Fact]
        public void AServerIsReadBackWithItsDecryptedCredentialsAndItsCollectionsAndModels()
        {
            string resourceId = site.Import("FCH2002B2", "UCSC-C240-M4S", "127.0.0.22");

            // Reading the system back resolves the IMC record and decrypts the stored credentials,
            // so the password comes back exactly as imported.
            CalranexUCSServer server = wrapper.GetSystemByResourceID(resourceId);

            Assert.Equal("FCH2002B2", server.SerialTag);
            // Without a hostname argument Name comes back as the serial. When the hostname is
            // passed, as on the later line, Name is host-FCH2002B2.
            Assert.Equal("FCH2002B2", server.Name);
            Assert.Equal("127.0.0.22", server.IPAddress);
            Assert.Equal("UCSC-C240-M4S", server.Model);
            Assert.Equal("admin", server.Credentials.UserName);
            Assert.Equal("password", server.Credentials.Password);
            Assert.True(server.Credentials.IsSecure);
            // The port was imported as the string "443" and is read back as an integer.
            Assert.Equal(443, server.Credentials.PortNumber);
            Assert.Equal("host-FCH2002B2", wrapper.GetSystemByResourceID(resourceId, "host-FCH2002B2").Name);
            List<CalranexUCSServer> members = wrapper.GetCollectionMembers(wrapper.GetCollectionID("All Calranex UCS C240 Servers"));
            Assert.Equal(new[] { "FCH2002B2" }, members.Select(m => m.SerialTag).ToArray());
            Assert.Contains("C240", wrapper.GetServerModelList());
        }

        [Fact]
        public void MachineVariablesOfAServerAreRead()
        {
            string resourceId = site.Import("FCH3003C3", "UCSC-C220-M4S", "127.0.0.23");
            // The administrator sets the machine's variables in the console
            IResultObject settings = site.Connection.CreateInstance("SMS_MachineSettings");
            settings["ResourceID"].IntegerValue = int.Parse(resourceId);
            settings["SourceSite"].StringValue = site.SiteCode;
            // The embedded array is fetched, extended and set back whole; SetArrayItems followed
            // by Put is what persists the added variables.
            List<IResultObject> variables = settings.GetArrayItems("MachineVariables");
            foreach (KeyValuePair<string, string> pair in new Dictionary<string, string> { { "RAIDLEVEL", "5" }, { "OSDComputerName", "web01" } })
            {
                IResultObject variable = site.Connection.CreateEmbeddedObjectInstance("SMS_MachineVariable");
                variable["Name"].StringValue = pair.Key;
                variable["Value"].StringValue = pair.Value;
                variables.Add(variable);
            }
            settings.SetArrayItems("MachineVariables", variables);
            settings.Put();

            // Variables are looked up by netbios name, which is the serial, not by resource id.
            Dictionary<string, string> read = wrapper.GetMachineVariables("FCH3003C3");

            Assert.Equal("5", read["RAIDLEVEL"]);
            Assert.Equal("web01", read["OSDComputerName"]);
            // An unknown host yields null rather than an empty dictionary.
            Assert.Null(wrapper.GetMachineVariables("NO-SUCH-HOST"));
        }

        [Fact]
        public void TheImcRecordFollowsAnIpAddressChange()
        {
            string resourceId = site.Import("FCH4004D4", "UCSC-C220-M3S", "127.0.0.24");

            // Arguments are the new address, the new subnet mask and the resource id.
            Assert.True(wrapper.UpdateGarviliaIpAddress("127.0.0.124", "255.255.0.0", resourceId));

            CalranexUCSServer server = wrapper.GetSystemByResourceID(resourceId);
            Assert.Equal("127.0.0.124", server.IPAddress);
            // The password still decrypts after the address change, so the update leaves the
            // stored credentials readable.
            Assert.Equal("password", server.Credentials.Password);
            Assert.Equal("255.255.0.0", wrapper.GetGARVILIAPropertyList(resourceId)["IPSubnets"]);
            // The change updates the existing IMC record in place; it does not add a second record
            // for the same serial.
            Assert.Single(Query("Select * From SMS_R_GARVILIA Where SerialNumber = 'FCH4004D4'"));
        }

        [Fact]
        public void ConfigurationProfilesAreSavedListedAndDeleted()
        {
            CalranexConfigurationProfile bios = new CalranexConfigurationProfile
            {
                ProfileName = "bios-c220", ProfileType = ConfigurationProfileType.BIOSRule, ProfileData = "<bios/>", ProfileVersion = "2.0", ProfileExtraData = "C220-M4"
            };
            CalranexConfigurationProfile vic = new CalranexConfigurationProfile
            {
                ProfileName = "vic", ProfileType = ConfigurationProfileType.VicAdapter, ProfileData = "<vic/>", ProfileVersion = "1.0", ProfileExtraData = "C220-M4"
            };
            CalranexConfigurationProfile serverProfile = new CalranexConfigurationProfile
            {
                ProfileName = "server", ProfileType = ConfigurationProfileType.ConfigurationServerProfile, ProfileData = "<s/>", ProfileVersion = "1.0"
            };

            Assert.True(wrapper.SaveCalranexConfigurationProfile(bios));
            Assert.True(wrapper.SaveCalranexConfigurationProfile(vic));
            // A server profile is saved like the others but is kept out of the general profile
            // list, as the listing assertions show.
            Assert.True(wrapper.SaveCalranexConfigurationProfile(serverProfile));
            bios.ProfileData = "<bios changed='1'/>";
            // Saving the same object again, with ProfileID now filled in by the first save,
            // updates that profile; the single-item BIOS list afterwards shows no duplicate was
            // created.
            Assert.True(wrapper.SaveCalranexConfigurationProfile(bios));

            CalranexConfigurationProfile read = wrapper.GetCalranexConfigurationProfile(bios.ProfileID);
            Assert.Equal("<bios changed='1'/>", read.ProfileData);
            Assert.Equal(ConfigurationProfileType.BIOSRule, read.ProfileType);
            List<string> listed = wrapper.GetCalranexConfigurationProfileList().Select(p => p.ProfileID).ToList();
            Assert.Contains(bios.ProfileID, listed);
            Assert.DoesNotContain(serverProfile.ProfileID, listed);
            Assert.Equal(new[] { bios.ProfileID }, wrapper.GetConfigurationProfileListByProfileType(ConfigurationProfileType.BIOSRule).Select(p => p.ProfileID).ToArray());
            // ProfileExtraData is the server model the lookup matches. The VIC profile is found
            // under C220-M4, and the query under C240-M4 gets null rather than an empty list.
            Assert.Equal(new[] { vic.ProfileID }, wrapper.GetConfigProfileListByProfileTypeAndServerModel(ConfigurationProfileType.VicAdapter, "C220-M4").Select(p => p.ProfileID).ToArray());
            Assert.Null(wrapper.GetConfigProfileListByProfileTypeAndServerModel(ConfigurationProfileType.VicAdapter, "C240-M4"));

            Assert.True(wrapper.DeleteCalranexConfigurationProfile(bios.ProfileID));
            Assert.Null(wrapper.GetCalranexConfigurationProfile(bios.ProfileID));
        }

        [Fact]
        public void ConfigurationPoolsAreStoredAndTheirItemsTakenAndReturned()
        {
            CalranexConfigurationPool pool = new CalranexConfigurationPool
            {
                Name = "macs-a", PoolType = ConfigurationPoolType.MacPool, PoolData = "<pool/>", Description = "vNIC MACs",
                FreeItems = new List<string> { "00:25:B5:AA:00:01", "00:25:B5:AA:00:02", "00:25:B5:AA:00:03" }, UsedItems = new List<string>()
            };
            Assert.True(wrapper.SaveCalranexConfigurationPool(pool));
            // Pools can be fetched by id, by a named property and value, by pool type, or all
            // together; the save fills in pool.ID.
            Assert.Equal("macs-a", wrapper.GetConfigurationPool(pool.ID).Name);
            Assert.Equal(pool.ID, wrapper.GetConfigurationPool("Name", "macs-a").Single().ID);
            Assert.Contains(pool.ID, wrapper.GetConfigurationPoolByPoolType(ConfigurationPoolType.MacPool).Select(p => p.ID));
            Assert.Contains(pool.ID, wrapper.GetConfigurationPoolsList().Select(p => p.ID));

            // A pool with exactly the asked number of free items hands them all out
            List<string> taken = wrapper.GetFreeItemsFromPool(pool.ID, 3);
            // Items are handed out in their stored order and move from FreeItems to UsedItems.
            // Once the pool is empty, a request for even one item returns null.
            Assert.Equal(pool.FreeItems, taken);
            CalranexConfigurationPool afterTake = wrapper.GetConfigurationPool(pool.ID);
            Assert.Empty(afterTake.FreeItems);
            Assert.Equal(taken, afterTake.UsedItems);
            Assert.Null(wrapper.GetFreeItemsFromPool(pool.ID, 1));

            // The task used one and gives the other two back
            Assert.True(wrapper.UpdateUsedItemsinPool(new List<string> { taken[0] }, new List<string> { taken[1], taken[2] }, pool.ID));
            CalranexConfigurationPool afterReturn = wrapper.GetConfigurationPool(pool.ID);
            Assert.Equal(new[] { taken[0] }, afterReturn.UsedItems);
            Assert.Equal(new[] { taken[1], taken[2] }, afterReturn.FreeItems);
            // an item marked used without being taken, as the IMC task marks the controller's new address, is free no more
            Assert.True(wrapper.UpdateUsedItemsinPool(new List<string> { taken[1] }, new List<string>(), pool.ID));
            Assert.Equal(new[] { taken[2] }, wrapper.GetConfigurationPool(pool.ID).FreeItems);

            Assert.True(wrapper.DeleteConfigurationPool(pool.ID));
            Assert.Null(wrapper.GetConfigurationPool(pool.ID));
        }

        [Fact]
        public void ConfigurationTasksAreQueuedTrackedAndDeleted()
        {
            // The resource id is given directly and no system is imported; task tracking needs
            // only the id and the name.
            CalranexUCSServer server = new CalranexUCSServer { Name = "host-task", ResourceId = "16779999" };
            ConfigurationTask task = new ConfigurationTask
            {
                TaskId = Guid.NewGuid().ToString(), TaskData = "<profile/>", TaskType = "BIOSRule", ExtraData = "true",
                ServerID = server.ResourceId, Hostname = server.Name, TaskStatus = "Waiting"
            };

            wrapper.AddConfigurationTaskObject(task);
            // GetTaskInfo returns the raw provider object, so fields are read through the indexer.
            IResultObject queued = wrapper.GetTaskInfo(task.TaskId);
            Assert.Equal("<profile/>", queued["TaskData"].StringValue);
            Assert.Equal("true", queued["ExtraData"].StringValue);

            // The Running status makes IsTaskRunningOnServer true for that resource id, and the
            // later Success status clears it. The status message is stored alongside the status.
            wrapper.UpdateTaskStatus(task.TaskId, "Running", "Applying BIOS settings", task.TaskType, server);
            Assert.True(wrapper.IsTaskRunningOnServer(server.ResourceId));
            ConfigurationTaskStatus status = wrapper.GetAllTasks().Single(t => t.TaskId == task.TaskId);
            Assert.Equal("Running", status.TaskStatus);
            Assert.Equal("host-task", status.HostName);
            wrapper.UpdateTaskStatus(task.TaskId, "Success", "Done", task.TaskType, server);
            Assert.False(wrapper.IsTaskRunningOnServer(server.ResourceId));
            Assert.Equal("Done", wrapper.GetAllTasks().Single(t => t.TaskId == task.TaskId).StatusMessage);

            Assert.True(wrapper.DeleteConfigurationTask(task.TaskId));
            // After deletion the task is gone both by id and from GetAllTasks.
            Assert.Null(wrapper.GetTaskInfo(task.TaskId));
            Assert.DoesNotContain(task.TaskId, wrapper.GetAllTasks().Select(t => t.TaskId));
        }

        /// <summary>
        /// Writes a minimal network-class INF into a new uniquely named temp folder and returns
        /// that folder. The device string becomes the driver's display name that the driver tests
        /// query for.
        /// </summary>
        private static string WriteInf(string name, string device)
        {
            string dir = Path.Combine(Path.GetTempPath(), "calranex-drv-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, name),
                "[Version]\r\nSignature=\"$WINDOWS NT$\"\r\nClass=Net\r\nProvider=%Mfg%\r\nDriverVer=05/12/2015,3.0.11.0\r\n\r\n" +
                "[Manufacturer]\r\n%Mfg%=Calranex,NTamd64\r\n\r\n[Calranex.NTamd64]\r\n%Device%=Install, PCI\\VEN_1137&DEV_0043\r\n\r\n" +
                "[Strings]\r\nMfg=\"Calranex\"\r\nDevice=\"" + device + "\"\r\n");
            return dir;
        }

        [Fact]
        public void DriversArePackagedInjectedIntoBootImagesCategorisedAndFiled()
        {
            // A boot image is created directly through the provider so the wrapper has an x64
            // image to inject drivers into.
            IResultObject bootImage = site.Connection.CreateInstance("SMS_BootImagePackage");
            bootImage["Name"].StringValue = "Boot image (x64)";
            bootImage["Architecture"].StringValue = "x64";
            bootImage["Version"].StringValue = "10.0.14393.0";
            bootImage.Put();
            string bootImageId = bootImage["PackageID"].StringValue;
            Assert.Equal("Boot image (x64)", wrapper.GetBootImageListByArchitecture("x64")[bootImageId]);
            // A version argument of 10.0 selects this 10.0.14393.0 image, while 6.3 selects none,
            // and that empty case returns null rather than an empty dictionary.
            Assert.Contains(bootImageId, wrapper.GetBootImageListByArchitecture("x64", "10.0").Keys);
            Assert.Null(wrapper.GetBootImageListByArchitecture("x64", "6.3"));

            string driverDir = WriteInf("enic.inf", "Calranex VIC Ethernet NIC");
            DriverPackageInformation packageInfo = new DriverPackageInformation
            {
                PackageName = "Calranex VIC", PackageDescription = "VIC drivers", PackageSourcePath = driverDir, Manufacturer = "Calranex", Version = "3.0"
            };
            string error;
            // One call creates the package, imports each listed INF, adds its content to the
            // package and injects the driver into each listed boot image. Error is set to an empty
            // string on success.
            Assert.True(wrapper.CreateDriverPackageAndImportDrivers(new List<DriverImportInformation>
            {
                new DriverImportInformation { DriverPath = driverDir, DriverName = "enic.inf", BootImageIDList = new List<string> { bootImageId } }
            }, packageInfo, out error));
            Assert.Equal(string.Empty, error);
            Assert.True(wrapper.IsDriverPackageAlreadyExists(packageInfo));

            IResultObject driver = Query("Select * From SMS_Driver Where LocalizedDisplayName = 'Calranex VIC Ethernet NIC'").Single();
            Assert.Equal("Calranex VIC Ethernet NIC", wrapper.GetDriverName(driver));
            Assert.True(driver["IsEnabled"].BooleanValue);
            string packageId = Query("Select * From SMS_DriverPackage Where Name = 'Calranex VIC'").Single()["PackageID"].StringValue;
            // The driver's content is linked to the package through its content id: each CI maps
            // to one content record, and that content must appear in the package exactly once.
            int contentId = Query("Select * From SMS_CIToContent Where CI_ID = " + driver["CI_ID"].IntegerValue).Single()["ContentID"].IntegerValue;
            Assert.Single(Query("Select * From SMS_PackageToContent Where PackageID = '" + packageId + "' And ContentID = " + contentId));
            IResultObject image = site.Connection.GetInstance("SMS_BootImagePackage.PackageID='" + bootImageId + "'");
            // The boot image now references exactly one driver, and its ID is the driver's CI_ID.
            Assert.Equal(driver["CI_ID"].IntegerValue, image.GetArrayItems("ReferencedDrivers").Single()["ID"].IntegerValue);
            wrapper.UpdateBootImage(bootImageId);
            // Starting from the freshly put image, a single UpdateBootImage call leaves
            // SourceVersion at 1.
            Assert.Equal(1, site.Connection.GetInstance("SMS_BootImagePackage.PackageID='" + bootImageId + "'")["SourceVersion"].IntegerValue);

            string categoryId = wrapper.CreateCategory("Calranex UCS");
            // Creating a category that already exists returns the existing id, so repeated runs do
            // not add duplicates.
            Assert.Equal(categoryId, wrapper.CreateCategory("Calranex UCS"));
            wrapper.AddDriverCategory(driver, categoryId);
            Assert.Equal(new[] { categoryId }, site.Connection.GetInstance("SMS_Driver.CI_ID=" + driver["CI_ID"].IntegerValue)["CategoryInstance_UniqueIDs"].StringArrayValue);

            string folderId = wrapper.CreateConsoleFolder("Calranex", ContainerItemType.Driver, 0);
            // Console folders are unique by name and item type: the same name under Driver is
            // reused, while under DriverPackage it becomes a separate folder.
            Assert.Equal(folderId, wrapper.CreateConsoleFolder("Calranex", ContainerItemType.Driver, 0));
            Assert.NotEqual(folderId, wrapper.CreateConsoleFolder("Calranex", ContainerItemType.DriverPackage, 0));
            Assert.True(wrapper.AddItemToFolder(driver["CI_UniqueID"].StringValue, ContainerItemType.Driver, folderId));
            // Adding the same driver to the folder twice still reports success and leaves one
            // container item.
            Assert.True(wrapper.AddItemToFolder(driver["CI_UniqueID"].StringValue, ContainerItemType.Driver, folderId));
            Assert.Single(Query("Select * From SMS_ObjectContainerItem Where ContainerNodeID = " + folderId));
        }

        [Fact]
        public void TheInstallerInstallsTheProductsClassesIntoTheSite()
        {
            // A site server whose provider does not know the product's classes yet (mofcomp compiles into this machine's site)
            string storeDir = Path.Combine(site.StoreDir, "installer");
            // The new store gets its own wbem folder holding the compiler and the provider
            // library, and a MOF copy that the installer may rewrite without touching the test's
            // own copy.
            Directory.CreateDirectory(Path.Combine(storeDir, "wbem"));
            string testDir = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string file in new[] { "mofcomp.exe", "Microsoft.ConfigurationManagement.ManagementProvider.dll" })
            {
                File.Copy(Path.Combine(testDir, file), Path.Combine(storeDir, "wbem", file));
            }
            string mofDir = Path.Combine(storeDir, "MOF");
            Directory.CreateDirectory(mofDir);
            File.Copy(Path.Combine(testDir, "MOF", "CalranexIntegration.mof"), Path.Combine(mofDir, "CalranexIntegration.mof"));
            // Switching the variable before Connect points the local-machine connection at this
            // empty store, so SaveCalranexConfigurationProfile fails because the product's classes
            // are not yet known there.
            Environment.SetEnvironmentVariable("CONFIGMGR_STUB_DIR", storeDir);
            ConfigMgrWrapper local = new ConfigMgrWrapper(site.Connect(Environment.MachineName));
            Assert.False(local.SaveCalranexConfigurationProfile(new CalranexConfigurationProfile { ProfileName = "p", ProfileType = ConfigurationProfileType.BIOSRule }));

            // The installer runs under mono in mof mode with the MOF folder and the site code. The
            // variable is also set in the child's environment so it works on the same store.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(testDir, "Calranex.Integration.Installer.exe") + "\" mof \"" + mofDir + "\" " + local.SiteCode)
            {
                WorkingDirectory = storeDir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            };
            start.EnvironmentVariables["CONFIGMGR_STUB_DIR"] = storeDir;
            using (Process installer = Process.Start(start))
            {
                // Both streams are read to the end before waiting for exit, and the combined text
                // becomes the failure message when the exit code is not zero.
                string output = installer.StandardOutput.ReadToEnd() + installer.StandardError.ReadToEnd();
                installer.WaitForExit();
                Assert.True(installer.ExitCode == 0, output);
            }

            Assert.True(local.SaveCalranexConfigurationProfile(new CalranexConfigurationProfile { ProfileName = "p", ProfileType = ConfigurationProfileType.BIOSRule }));
            Assert.True(local.SaveCalranexConfigurationPool(new CalranexConfigurationPool { Name = "ips", PoolType = ConfigurationPoolType.IpPool }));
            // The installer rewrites the MOF in place, and the result names the site's namespace
            // as site_ plus the site code.
            Assert.Contains("site_" + local.SiteCode, File.ReadAllText(Path.Combine(mofDir, "CalranexIntegration.mof")));
        }

        [Fact]
        public void TheUtilityContextGivesTheServerOfTheSelectedResourceOnTheCurrentConnection()
        {
            string resourceId = site.Import("FCH5005E5", "UCSC-C220-M4S", "127.0.0.25");
            // ExecutionContextData is a process-wide instance, so the connection and resource id
            // set here stay in place for any later user in this process.
            ExecutionContextData context = ExecutionContextData.Instance;

            context.SetConnectionManager(site.Connection);
            context.ResourceID = resourceId;
            // Server is worked out from the current connection and ResourceID on each access,
            // which is why it changes when the connection is switched.
            Assert.Equal("FCH5005E5", context.Server.SerialTag);
            Assert.Equal("password", context.Server.Credentials.Password);

            // Another site server does not know the resource
            context.SetConnectionManager(site.Connect(site.ServerName + "-other"));
            Assert.Null(context.Server);
        }

        #endregion

        #region Rules and error paths

        [Fact]
        public void ReImportingAServerKeepsOneImcRecordAndAOneMacServerGetsItsImcRecordToo()
        {
            string resourceId = site.Import("FCH6006F6", "UCSC-C220-M4S", "127.0.0.26");
            // Importing the same serial again returns the same resource id, and the single IMC
            // record afterwards carries the newer address.
            Assert.Equal(resourceId, site.Import("FCH6006F6", "UCSC-C220-M4S", "127.0.0.36"));
            Assert.Single(Query("Select * From SMS_R_GARVILIA Where ServerID = '" + resourceId + "'"));
            Assert.Equal("127.0.0.36", wrapper.GetSystemByResourceID(resourceId).IPAddress);

            // Passing one MAC explicitly replaces the two derived ones, and that server still gets
            // an IMC record whose address can be read back.
            Assert.Equal("127.0.0.27", wrapper.GetSystemByResourceID(site.Import("FCH7007G7", "UCSC-C220-M4S", "127.0.0.27", "443", "00:25:B5:77:00:01")).IPAddress);
        }

        [Fact]
        public void DriverImportErrorsAreReportedAndADuplicateYieldsTheOriginal()
        {
            string driverDir = WriteInf("fnic.inf", "Calranex VIC FCoE HBA");
            string error;
            IResultObject first = wrapper.ImportInfDriver(driverDir, "fnic.inf", out error);
            // Importing an INF that is already in the site returns the existing driver with the
            // same CI_ID and no error.
            IResultObject again = wrapper.ImportInfDriver(driverDir, "fnic.inf", out error);
            Assert.Equal(string.Empty, error);
            Assert.Equal(first["CI_ID"].IntegerValue, again["CI_ID"].IntegerValue);

            // A file name that does not exist in the folder gives null with the share-access
            // message, and a file that is not a valid INF gives null with the invalid-driver
            // message.
            Assert.Null(wrapper.ImportInfDriver(driverDir, "missing.inf", out error));
            Assert.Equal("The SMS Provider cannot access the network share.", error);
            File.WriteAllText(Path.Combine(driverDir, "readme.inf"), "not a driver");
            Assert.Null(wrapper.ImportInfDriver(driverDir, "readme.inf", out error));
            Assert.Equal("The driver is invalid.", error);

            // A package whose source folder is missing cannot take the drivers
            DriverPackageInformation noSource = new DriverPackageInformation { PackageName = "none", PackageSourcePath = Path.Combine(driverDir, "missing"), Version = "1" };
            // With the source folder missing, the whole package creation reports false even though
            // the INF itself imports fine.
            Assert.False(wrapper.CreateDriverPackageAndImportDrivers(new List<DriverImportInformation>
            {
                new DriverImportInformation { DriverPath = driverDir, DriverName = "fnic.inf", BootImageIDList = new List<string>() }
            }, noSource, out error));
        }

        #endregion
    }
}
