using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Xml;
using Calranex.Integration.Common;
using Calranex.Integration.ConfigurationManager;
using Calranex.Integration.Types;
using Calranex.Integration.UI.Common.Properties;
using Calranex.Integration.UI.Common.ViewModel;
using Calranex.Integration.UI.Common.ViewModel.ConfigurationPools;
using Xunit;

namespace Calranex.Integration.Tests
{
    /// <summary>
    /// The jobs of the shared console view models: pool editors, the firmware image download and server selection.
    /// WPF does not run on Mono, so the view models' steps that open a view or a WPF message box (AddBlock, DeleteBlock,
    /// CloseWorkspace, SaveWorkspace) are done here as those methods do them once the view is closed.
    /// </summary>
    public class UiCommonTests : IClassFixture<SiteFixture>
    {
        private readonly SiteFixture site;

        public UiCommonTests(SiteFixture site)
        {
            this.site = site;
        }

        [Fact]
        public void MacPoolIsCreatedSavedOpenedAndModified()
        {
            ObservableCollection<string> names = new ObservableCollection<string> { "Lab" };
            MacPoolViewModel pool = new MacPoolViewModel(names, site.Connection);
            pool.Name = "Lab";
            pool.Description = "MACs of the lab rack";
            Assert.Equal(string.Format(Resources.PoolAlreadyExists, "Lab"), pool["Name"]);
            Assert.Equal(Resources.AddAtleastOneBlockToSavePool, pool["BlockList"]);
            Assert.False(pool.IsOkToSave());
            pool.Name = "Rack";

            MacPoolBlockViewModel block = new MacPoolBlockViewModel(pool.BlockList);
            Assert.Equal("00:25:B5:00:00:00", block.From);
            block.Size = "1000";
            AddBlock(close => block.CloseButtonHandler = () => close(), block.SaveCommand, () => block.IsValid && block.IsSaveCLick, block.GetMacBlock, pool.BlockList);
            Assert.Equal("00:25:B5:00:03:E7", pool.BlockList[0].To);

            block = new MacPoolBlockViewModel(pool.BlockList);
            Assert.Equal("From Mac Address already exists in current pool.", block["From"]);
            block.From = "00:25:B4:FF:FF:FF";
            Assert.Null(block["Size"]);
            block.Size = "2";
            Assert.Equal("Mac Addresses already exists in current pool.", block["Size"]);
            block.From = "00:25:B6:00:00:00";
            block.Size = "1001";
            Assert.Equal("Value out of range. Value must be between 1-1000.", block["Size"]);
            block.Size = "";
            Assert.Equal(string.Format(Resources.CannotBeEmpty, "Size"), block["Size"]);
            block.From = "";
            Assert.Equal(string.Format(Resources.CannotBeEmpty, "From"), block["From"]);
            block.From = "00:25:B5:00:00";
            Assert.Equal("Not a valid value.", block["From"]);
            Assert.False(block.IsValid);
            Assert.True(pool.IsOkToSave());

            CalranexConfigurationPool saved = Save(pool.ConfigPool, ConfigurationPoolType.MacPool);
            Assert.Equal("Rack", saved.Name);
            Assert.Equal("1000", saved.ExtraData);
            Assert.Equal(1000, saved.FreeItems.Count);
            Assert.Equal("00:25:B5:00:00:00", saved.FreeItems.First());
            Assert.Equal("00:25:B5:00:03:E7", saved.FreeItems.Last());

            MacPoolViewModel edit = new MacPoolViewModel(saved, new ObservableCollection<string> { "Lab", "Rack" }, site.Connection);
            Assert.Equal("Rack", edit.Name);
            Assert.Equal(string.Empty, edit["Name"]);
            Assert.Single(edit.BlockList);
            block = new MacPoolBlockViewModel(edit.BlockList);
            block.From = "00:25:B5:00:10:00";
            block.Size = "16";
            AddBlock(close => block.CloseButtonHandler = () => close(), block.SaveCommand, () => block.IsValid && block.IsSaveCLick, block.GetMacBlock, edit.BlockList);
            edit.Description = "MACs of the lab rack and its spares";

            CalranexConfigurationPool modified = Save(edit.ConfigPool, ConfigurationPoolType.MacPool);
            Assert.Equal(saved.ID, modified.ID);
            Assert.Equal("MACs of the lab rack and its spares", modified.Description);
            Assert.Equal("1016", modified.ExtraData);
            Assert.Contains("00:25:B5:00:10:0F", modified.FreeItems);
        }

        [Fact]
        public void WwnnAndWwpnPoolsAreCreatedSavedAndModified()
        {
            foreach (ConfigurationPoolType type in new[] { ConfigurationPoolType.WwnnPool, ConfigurationPoolType.WwpnPool })
            {
                string kind = type == ConfigurationPoolType.WwnnPool ? "WWNN" : "WWPN";
                WwnWwpViewModel pool = new WwnWwpViewModel(type, new ObservableCollection<string> { "Fabric A" }, site.Connection);
                pool.Name = "Fabric A";
                pool.Description = kind + " of fabric A";
                Assert.Equal(string.Format(Resources.PoolAlreadyExists, "Fabric A"), pool["Name"]);
                Assert.Equal(Resources.AddAtleastOneBlockToSavePool, pool["BlockList"]);
                pool.Name = "Fabric B";

                WwnWwpPoolBlockViewModel block = new WwnWwpPoolBlockViewModel(type, pool.BlockList);
                Assert.Equal(type == ConfigurationPoolType.WwnnPool ? Resources.CreateWWNPoolBlock : Resources.CreateWWPPoolBlock, block.PoolHeader);
                block.Size = "1000";
                AddBlock(close => block.CloseButtonHandler = () => close(), block.SaveCommand, () => block.IsValid && block.isSaveClick, block.GetWwnWwpBlock, pool.BlockList);

                block = new WwnWwpPoolBlockViewModel(type, pool.BlockList);
                Assert.Equal(string.Format("From {0} already exists in current pool.", kind), block["From"]);
                block.From = "20:00:00:25:B4:FF:FF:FF";
                block.Size = "2";
                Assert.Equal(string.Format("{0} already exists in current pool.", kind), block["Size"]);
                block.From = "20:00:00:25:B5";
                Assert.Equal("Not a valid value.", block["From"]);
                Assert.True(pool.IsOkToSave());

                CalranexConfigurationPool saved = Save(pool.ConfigPool, type);
                Assert.Equal(1000, saved.FreeItems.Count);
                Assert.Equal("20:00:00:25:B5:00:03:E7", saved.FreeItems.Last());

                WwnWwpViewModel edit = new WwnWwpViewModel(saved, new ObservableCollection<string> { "Fabric A", "Fabric B" }, site.Connection);
                Assert.Equal(string.Empty, edit["Name"]);
                block = new WwnWwpPoolBlockViewModel(type, edit.BlockList);
                block.From = "20:00:00:25:B5:01:00:00";
                block.Size = "4";
                AddBlock(close => block.CloseButtonHandler = () => close(), block.SaveCommand, () => block.IsValid && block.isSaveClick, block.GetWwnWwpBlock, edit.BlockList);
                CalranexConfigurationPool modified = Save(edit.ConfigPool, type);
                Assert.Equal(saved.ID, modified.ID);
                Assert.Equal("1004", modified.ExtraData);
                Assert.Contains("20:00:00:25:B5:01:00:03", modified.FreeItems);
            }
        }

        [Fact]
        public void IpPoolIsCreatedAndSavedWithItsType()
        {
            IpAddressPoolViewModel pool = new IpAddressPoolViewModel(new ObservableCollection<string>(), site.Connection);
            pool.Name = "Deployment";
            pool.Description = "Addresses for deployed hosts";

            IpBlockViewModel block = new IpBlockViewModel(pool.BlockList);
            Assert.Equal(string.Format(Resources.CannotBeEmpty, "From"), block["From"]);
            block.From = "10.1.1.10";
            block.Size = "20";
            block.SubnetMask = "255.255.255.0";
            block.DefaultGateway = "10.1.1.1";
            block.PrimaryDns = "10.1.1.2";
            block.SecondaryDns = "10.1.1.3";
            AddBlock(close => block.CloseButtonHandler = () => close(), block.SaveCommand, () => block.IsValid && block.IsSaveClicked, block.GetIpBlock, pool.BlockList);
            Assert.Equal("10.1.1.29", pool.BlockList[0].To);

            block = new IpBlockViewModel(pool.BlockList);
            block.From = "10.1.1.25";
            block.Size = "10";
            Assert.Equal("Ip Address range is overlapping with other ip blocks", block["From"]);
            block.Size = "1001";
            Assert.Equal("Should be less than 1000", block["Size"]);
            block.SubnetMask = "255.255.0";
            Assert.Equal(Resources.EnterAValidIPAddress, block["SubnetMask"]);
            block.DefaultGateway = "127.0.0.1";
            Assert.NotEmpty(block["DefaultGateway"]);
            Assert.False(block.IsValid);
            Assert.True(pool.IsOkToSave());

            CalranexConfigurationPool saved = Save(pool.ConfigPool, ConfigurationPoolType.IpPool);
            Assert.Equal("20", saved.ExtraData);
            Assert.Equal(20, saved.FreeItems.Count);
            Assert.Equal("10.1.1.10", saved.FreeItems.First());
            Assert.Equal("10.1.1.29", saved.FreeItems.Last());
            IpAddressPool data = Utilities.DeSerialize<IpAddressPool>(new StringReader(saved.PoolData));
            Assert.Equal("255.255.255.0", data.PoolBlocks.Single().SubnetMask);
        }

        [Fact]
        public void FirmwareImagesAreListedAndDownloadedFromTheSoftwareSite()
        {
            string folder = NewFolder();
            byte[] image = new byte[3 * 1024 * 1024 + 17];
            new Random(7).NextBytes(image);
            File.WriteAllBytes(Path.Combine(folder, "ucs-c240-huu-2.0.3d.iso"), image);
            File.WriteAllBytes(Path.Combine(folder, "ucs-c240-huu-1.5.7a.iso"), new byte[10]);
            File.WriteAllBytes(Path.Combine(folder, "ucs-c240-huu-1.4.1a.iso"), new byte[10]);
            File.WriteAllBytes(Path.Combine(folder, "ucs-c240-drivers.iso"), new byte[10]);
            File.WriteAllBytes(Path.Combine(folder, "ucs-e160d-huu-2.3.1.iso"), new byte[10]);
            string c240 = Utilities.ServerMDFIdMapping["C240"];
            File.WriteAllText(Path.Combine(folder, "catalog.xml"),
                "<catalog>" +
                "<image mdfId='" + c240 + "' file='ucs-c240-huu-1.5.7a.iso' version='1.5(7a)' fileDescription='Calranex UCS Host Upgrade Utility' />" +
                "<image mdfId='" + c240 + "' file='ucs-c240-huu-2.0.3d.iso' version='2.0(3d)' fileDescription='Calranex UCS Host Upgrade Utility' />" +
                "<image mdfId='" + c240 + "' file='ucs-c240-huu-1.4.1a.iso' version='1.4(1a)' fileDescription='Calranex UCS Host Upgrade Utility' />" +
                "<image mdfId='" + c240 + "' file='ucs-c240-drivers.iso' version='2.0(3d)' fileDescription='" + Utilities.W2012DESCRIPTION + "' />" +
                "<image mdfId='" + Utilities.ServerMDFIdMapping["E160D"] + "' file='ucs-e160d-huu-2.3.1.iso' version='2.3(1)' fileDescription='Calranex UCS Host Upgrade Utility' />" +
                "</catalog>");

            string prefix = "http://127.0.0.1:" + FreePort() + "/";
            SoftwareSite.SoftwareSite softwareSite = new SoftwareSite.SoftwareSite(prefix, "cco-user", "cco-secret", folder);
            softwareSite.Start();
            string config = Path.Combine(folder, "program.config");
            File.WriteAllText(config, "<configuration><appSettings><add key='SoftwareSiteLocatorUrl' value='" + softwareSite.LocatorUrl + "' /></appSettings></configuration>");
            AppDomain program = AppDomain.CreateDomain("program", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            try
            {
                DownloadProgram download = (DownloadProgram)program.CreateInstanceAndUnwrap(typeof(DownloadProgram).Assembly.FullName, typeof(DownloadProgram).FullName);

                string[] images = download.GetImageList("cco-user", "cco-secret", "C240");
                Assert.Equal(new[] { "ucs-c240-huu-2.0.3d.iso", "ucs-c240-huu-1.5.7a.iso" }, images);
                Assert.Equal(Md5(image), download.ImageChecksum);

                string target = Path.Combine(folder, "downloaded.iso");
                int[] progress = download.Download(target);
                Assert.Equal(image, File.ReadAllBytes(target));
                Assert.Equal(100, progress.Last());
                Assert.True(progress.Length > 1);

                images = download.GetImageList("cco-user", "wrong", "C240");
                Assert.Null(images);
                Assert.Contains("401", download.Error);
            }
            finally
            {
                AppDomain.Unload(program);
                softwareSite.Stop();
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ServersAreSelectedOnTheWizardPage()
        {
            ServerSelectionViewModel page = new ServerSelectionViewModel();
            Assert.False(page.IsValidToMoveNext());
            Assert.Equal("Select a server to continue", page.ErrorMessage);

            page.ServerList = new ObservableCollection<CalranexUCSServer>(
                new[] { "FCH1", "FCH2", "FCH3" }.Select(serial => new CalranexUCSServer { SerialTag = serial }));
            foreach (CalranexUCSServer server in page.ServerList)
            {
                server.PropertyChanged += page.CheckBox_CheckedChanged;
            }
            page.ErrorMessage = string.Empty;
            Assert.False(page.IsValidToMoveNext());
            Assert.Equal("Select a server to continue", page.ErrorMessage);

            page.SelectAll = true;
            Assert.Equal(3, page.SelectedServers.Count);
            Assert.True(page.IsValidToMoveNext());

            page.ServerList[1].IsSelected = false;
            Assert.False(page.SelectAll);
            Assert.Equal(new[] { "FCH1", "FCH3" }, page.SelectedServers.Select(s => s.SerialTag).ToArray());
            page.ServerList[1].IsSelected = true;
            Assert.True(page.SelectAll);

            page.SelectAll = false;
            page.ServerList[2].IsSelected = true;
            Assert.Equal(new[] { "FCH3" }, page.SelectedServers.Select(s => s.SerialTag).ToArray());
            Assert.True(page.IsValidToMoveNext());

            Assert.True(page.IsValidToMoveBack());
            Assert.Null(page.SelectedServers);
            Assert.False(page.IsValidToMoveNext());
        }

        /// <summary>
        /// What a pool view model's AddBlock does after its block dialog is closed by Save: the block joins the pool when
        /// the dialog's view model accepted it.
        /// </summary>
        private static void AddBlock<TBlock>(Action<Action> hookClose, System.Windows.Input.ICommand save, Func<bool> accepted,
            Func<TBlock> block, ObservableCollection<TBlock> blockList)
        {
            bool closed = false;
            hookClose(() => closed = true);
            save.Execute(null);
            Assert.True(closed);
            Assert.True(accepted());
            blockList.Add(block());
        }

        /// <summary>
        /// What BasePoolViewModel.SaveWorkspace does with a valid pool; then the pool as the site returns it.
        /// </summary>
        private CalranexConfigurationPool Save(CalranexConfigurationPool pool, ConfigurationPoolType type)
        {
            ConfigMgrWrapper wrapper = new ConfigMgrWrapper(site.Connection);
            Assert.True(wrapper.SaveCalranexConfigurationPool(pool));
            return wrapper.GetConfigurationPoolByPoolType(type).Single(p => p.Name == pool.Name);
        }

        private static string Md5(byte[] data)
        {
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", string.Empty).ToLowerInvariant();
            }
        }

        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "uicommon-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// The calling program of the download, in an application domain of its own so that its appSettings point the
        /// locator URL at the stand-in site. It calls the utilities as DownloadViewModel and the firmware profile do.
        /// </summary>
        public class DownloadProgram : MarshalByRefObject
        {
            private CcoImageDetails _image;

            public string Error { get; private set; }

            public string ImageChecksum
            {
                get { return _image.ChecksumMd5; }
            }

            public string[] GetImageList(string user, string password, string platform)
            {
                NetworkCredential cred = new NetworkCredential(user, password);
                string error;
                XmlDocument response = Utilities.GetDownloadInfoFromCCO(cred, Utilities.ServerMDFIdMapping[platform], null, out error);
                Error = error;
                if (response == null)
                {
                    return null;
                }
                List<CcoImageDetails> list = Utilities.GetImageListByComponent(response, null, cred, "Calranex UCS Host Upgrade Utility");
                _image = list[0];
                return list.Select(i => i.ImageName).ToArray();
            }

            public int[] Download(string localPath)
            {
                List<int> progress = new List<int>();
                Utilities.Download(_image, localPath, (percent, imageName) => progress.Add(percent));
                return progress.ToArray();
            }
        }
    }
}
