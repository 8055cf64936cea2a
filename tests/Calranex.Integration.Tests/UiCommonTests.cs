/*
 * Runs the shared console view models and their utilities with no window open. The MAC, WWNN/WWPN
 * and IP pool editors are fed names and blocks, their indexer errors are read field by field, and
 * the pool their ConfigPool builds is passed back into the edit constructor to be changed again.
 * The firmware test serves a catalog and image files from a temporary folder over local HTTP, then
 * lists and downloads them in a second AppDomain whose config file points at that site; results
 * come back through domain data. The wizard test drives select-all and the per-server check
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using Calranex.Integration.Common;
using Calranex.Integration.Types;
using Calranex.Integration.UI.Common.Properties;
using Calranex.Integration.UI.Common.ViewModel;
using Calranex.Integration.UI.Common.ViewModel.ConfigurationPools;
using Xunit;

namespace Calranex.Integration.Tests
{
    /// <summary>
    /// The jobs of the shared console view models: pool editors, the firmware image download and server selection.
    /// WPF does not run on Mono: the view models' methods that open a view or a WPF message box (AddBlock, DeleteBlock,
    /// CloseWorkspace, SaveWorkspace) and the download dialog's view model are not run here; the tests take the blocks
    /// their dialogs saved and the pool a save hands to the site, and call the utilities the download calls.
    /// </summary>
    public class UiCommonTests
    {
        [Fact]
        public void MacPoolIsCreatedSavedOpenedAndModified()
        {
            // "Lab" is already taken, so the first name given below must raise the duplicate-name
            // error before the pool is renamed.
            ObservableCollection<string> names = new ObservableCollection<string> { "Lab" };
            MacPoolViewModel pool = new MacPoolViewModel(names, null);
            pool.Name = "Lab";
            pool.Description = "MACs of the lab rack";
            // The indexer returns the validation message for the named property; "BlockList" is
            // checked as if it were a field, so an empty block list alone stops a save.
            Assert.Equal(string.Format(Resources.PoolAlreadyExists, "Lab"), pool["Name"]);
            Assert.Equal(Resources.AddAtleastOneBlockToSavePool, pool["BlockList"]);
            Assert.False(pool.IsOkToSave());
            pool.Name = "Rack";

            // A new block takes the pool's current block list so it can test its own range against
            // the blocks already there; on an empty list it starts at the address asserted next.
            MacPoolBlockViewModel block = new MacPoolBlockViewModel(pool.BlockList);
            Assert.Equal("00:25:B5:00:00:00", block.From);
            block.Size = "1000";
            // An empty close handler is set because there is no dialog window to close when
            // SaveBlock runs.
            block.CloseButtonHandler = delegate { };
            block.SaveBlock(null);
            // The test adds the saved block to the pool itself, as the dialog's caller does.
            pool.BlockList.Add(block.GetMacBlock());
            // The last address is From plus Size minus one: 1000 addresses end at offset 999,
            // which is 0x3E7 in the last bytes.
            Assert.Equal("00:25:B5:00:03:E7", pool.BlockList[0].To);

            block = new MacPoolBlockViewModel(pool.BlockList);
            // A second block again starts at the default address, which the first block now holds.
            Assert.Equal("From Mac Address already exists in current pool.", block["From"]);
            block.From = "00:25:B4:FF:FF:FF";
            // This From alone clashes with nothing, so the Size field reports no error (null, not
            // an empty string).
            Assert.Null(block["Size"]);
            block.Size = "2";
            // Two addresses from 00:25:B4:FF:FF:FF run to 00:25:B5:00:00:00, which carries into
            // the first block.
            Assert.Equal("Mac Addresses already exists in current pool.", block["Size"]);
            block.From = "00:25:B6:00:00:00";
            // Size 1001 is one past the allowed maximum of 1000; the range check is separate from
            // the overlap check.
            block.Size = "1001";
            Assert.Equal("Value out of range. Value must be between 1-1000.", block["Size"]);
            block.Size = "";
            Assert.Equal(string.Format(Resources.CannotBeEmpty, "Size"), block["Size"]);
            block.From = "";
            Assert.Equal(string.Format(Resources.CannotBeEmpty, "From"), block["From"]);
            // Only five octets, so the format check fails before any range check.
            block.From = "00:25:B5:00:00";
            Assert.Equal("Not a valid value.", block["From"]);
            Assert.False(block.IsValid);
            // The invalid block was never added to the list, so the pool still counts one good
            // block and a valid name.
            Assert.True(pool.IsOkToSave());

            CalranexConfigurationPool saved = pool.ConfigPool;
            Assert.Equal("Rack", saved.Name);
            Assert.Equal(ConfigurationPoolType.MacPool, saved.PoolType);
            // ExtraData holds the total number of addresses in the pool as text.
            Assert.Equal("1000", saved.ExtraData);
            // FreeItems lists every address of every block in ascending order, here 00:00:00
            // through 03:E7.
            Assert.Equal(1000, saved.FreeItems.Count);
            Assert.Equal("00:25:B5:00:00:00", saved.FreeItems.First());
            Assert.Equal("00:25:B5:00:03:E7", saved.FreeItems.Last());

            // The edit constructor rebuilds names and blocks from the saved pool; the name list
            // now holds "Rack" too.
            MacPoolViewModel edit = new MacPoolViewModel(saved, new ObservableCollection<string> { "Lab", "Rack" }, null);
            Assert.Equal("Rack", edit.Name);
            // The pool's own name is in the list, yet no duplicate error appears, and the message
            // is the empty string.
            Assert.Equal(string.Empty, edit["Name"]);
            Assert.Single(edit.BlockList);
            block = new MacPoolBlockViewModel(edit.BlockList);
            // 00:10:00 lies well past the first block's end at 00:03:E7, so the blocks don't
            // overlap.
            block.From = "00:25:B5:00:10:00";
            block.Size = "16";
            block.CloseButtonHandler = delegate { };
            block.SaveBlock(null);
            edit.BlockList.Add(block.GetMacBlock());
            edit.Description = "MACs of the lab rack and its spares";

            CalranexConfigurationPool modified = edit.ConfigPool;
            Assert.Equal("MACs of the lab rack and its spares", modified.Description);
            // The count grows to 1000 + 16 = 1016.
            Assert.Equal("1016", modified.ExtraData);
            // The new block's last address is 0x1000 + 15 = 0x100F.
            Assert.Contains("00:25:B5:00:10:0F", modified.FreeItems);
        }

        [Fact]
        public void WwnnAndWwpnPoolsAreCreatedSavedAndModified()
        {
            // The same script runs for both kinds of name; kind fills the type-specific words in
            // the messages.
            foreach (ConfigurationPoolType type in new[] { ConfigurationPoolType.WwnnPool, ConfigurationPoolType.WwpnPool })
            {
                string kind = type == ConfigurationPoolType.WwnnPool ? "WWNN" : "WWPN";
                WwnWwpViewModel pool = new WwnWwpViewModel(type, new ObservableCollection<string> { "Fabric A" }, null);
                pool.Name = "Fabric A";
                pool.Description = kind + " of fabric A";
                Assert.Equal(string.Format(Resources.PoolAlreadyExists, "Fabric A"), pool["Name"]);
                Assert.Equal(Resources.AddAtleastOneBlockToSavePool, pool["BlockList"]);
                pool.Name = "Fabric B";

                WwnWwpPoolBlockViewModel block = new WwnWwpPoolBlockViewModel(type, pool.BlockList);
                // The dialog header text depends on the pool type passed in.
                Assert.Equal(type == ConfigurationPoolType.WwnnPool ? Resources.CreateWWNPoolBlock : Resources.CreateWWPPoolBlock, block.PoolHeader);
                block.Size = "1000";
                block.CloseButtonHandler = delegate { };
                block.SaveBlock(null);
                pool.BlockList.Add(block.GetWwnWwpBlock());

                block = new WwnWwpPoolBlockViewModel(type, pool.BlockList);
                // Like the MAC block, a fresh block starts at its default address, which the saved
                // block now covers.
                Assert.Equal(string.Format("From {0} already exists in current pool.", kind), block["From"]);
                block.From = "20:00:00:25:B4:FF:FF:FF";
                // Two names from ...:B4:FF:FF:FF reach ...:B5:00:00:00, the first saved name.
                block.Size = "2";
                Assert.Equal(string.Format("{0} already exists in current pool.", kind), block["Size"]);
                // Seven bytes instead of eight, so the format check fails.
                block.From = "20:00:00:25:B5";
                Assert.Equal("Not a valid value.", block["From"]);
                Assert.True(pool.IsOkToSave());

                CalranexConfigurationPool saved = pool.ConfigPool;
                Assert.Equal(type, saved.PoolType);
                Assert.Equal(1000, saved.FreeItems.Count);
                // 1000 names starting at offset zero end at offset 999, 0x3E7, in the low bytes.
                Assert.Equal("20:00:00:25:B5:00:03:E7", saved.FreeItems.Last());

                WwnWwpViewModel edit = new WwnWwpViewModel(saved, new ObservableCollection<string> { "Fabric A", "Fabric B" }, null);
                Assert.Equal(string.Empty, edit["Name"]);
                block = new WwnWwpPoolBlockViewModel(type, edit.BlockList);
                block.From = "20:00:00:25:B5:01:00:00";
                // Four names from ...:01:00:00 end at ...:01:00:03, and the total becomes 1004.
                block.Size = "4";
                block.CloseButtonHandler = delegate { };
                block.SaveBlock(null);
                edit.BlockList.Add(block.GetWwnWwpBlock());
                CalranexConfigurationPool modified = edit.ConfigPool;
                Assert.Equal("1004", modified.ExtraData);
                Assert.Contains("20:00:00:25:B5:01:00:03", modified.FreeItems);
            }
        }

        [Fact]
        public void IpPoolIsCreatedAndSavedWithItsType()
        {
            // An empty name list, so no name can clash.
            IpAddressPoolViewModel pool = new IpAddressPoolViewModel(new ObservableCollection<string>(), null);
            pool.Name = "Deployment";
            pool.Description = "Addresses for deployed hosts";

            IpBlockViewModel block = new IpBlockViewModel(pool.BlockList);
            // A new IP block reports an empty From before anything is typed.
            Assert.Equal(string.Format(Resources.CannotBeEmpty, "From"), block["From"]);
            block.From = "10.1.1.10";
            block.Size = "20";
            block.SubnetMask = "255.255.255.0";
            block.DefaultGateway = "10.1.1.1";
            block.PrimaryDns = "10.1.1.2";
            block.SecondaryDns = "10.1.1.3";
            Assert.True(block.IsValid);
            pool.BlockList.Add(block.GetIpBlock());
            // Twenty addresses from .10 end at .29.
            Assert.Equal("10.1.1.29", pool.BlockList[0].To);

            block = new IpBlockViewModel(pool.BlockList);
            block.From = "10.1.1.25";
            block.Size = "10";
            // .25 through .34 overlaps the saved .10 to .29; the overlap is reported on From, not
            // on Size.
            Assert.Equal("Ip Address range is overlapping with other ip blocks", block["From"]);
            block.Size = "1001";
            Assert.Equal("Should be less than 1000", block["Size"]);
            // Three octets make the mask fail the address format check.
            block.SubnetMask = "255.255.0";
            Assert.Equal(Resources.EnterAValidIPAddress, block["SubnetMask"]);
            block.DefaultGateway = "127.0.0.1";
            // A loopback gateway is rejected; only the presence of a message is checked, not its
            // text.
            Assert.NotEmpty(block["DefaultGateway"]);
            Assert.False(block.IsValid);
            // As with the MAC pool, the rejected block was never added, so the pool can still be
            // saved.
            Assert.True(pool.IsOkToSave());

            CalranexConfigurationPool saved = pool.ConfigPool;
            Assert.Equal(ConfigurationPoolType.IpPool, saved.PoolType);
            Assert.Equal("20", saved.ExtraData);
            Assert.Equal(20, saved.FreeItems.Count);
            Assert.Equal("10.1.1.10", saved.FreeItems.First());
            Assert.Equal("10.1.1.29", saved.FreeItems.Last());
            // PoolData carries the whole pool serialized, so per-block settings such as the mask
            // survive a save and can be read back with the program's own deserializer.
            IpAddressPool data = Utilities.DeSerialize<IpAddressPool>(new StringReader(saved.PoolData));
            Assert.Equal("255.255.255.0", data.PoolBlocks.Single().SubnetMask);

            // so does the common pool editor, made for a type or for none
            Assert.Equal(ConfigurationPoolType.UuIdPool, new CommonPoolViewModel(ConfigurationPoolType.UuIdPool).ConfigPool.PoolType);
            // The parameterless editor also builds a pool, keeping whatever name was set on it.
            Assert.Equal("Spare", new CommonPoolViewModel { Name = "Spare" }.ConfigPool.Name);
        }

        [Fact]
        public void FirmwareImagesAreListedAndDownloadedFromTheSoftwareSite()
        {
            string folder = NewFolder();
            // A seeded Random fills the image with the same bytes on every run; the size is large
            // enough that the assertion below expecting more than one progress report can hold.
            byte[] image = new byte[3 * 1024 * 1024 + 17];
            new Random(7).NextBytes(image);
            File.WriteAllBytes(Path.Combine(folder, "ucs-c240-huu-2.0.3d.iso"), image);
            File.WriteAllBytes(Path.Combine(folder, "ucs-c240-huu-1.5.7a.iso"), new byte[10]);
            File.WriteAllBytes(Path.Combine(folder, "ucs-c240-huu-1.4.1a.iso"), new byte[10]);
            File.WriteAllBytes(Path.Combine(folder, "ucs-c240-drivers.iso"), new byte[10]);
            File.WriteAllBytes(Path.Combine(folder, "ucs-e160d-huu-2.3.1.iso"), new byte[10]);
            // The catalog's server ids come from the same mapping the program reads, so the C240
            // lookup can match them.
            string c240 = Utilities.ServerMDFIdMapping["C240"];
            // Of five entries, the ones the C240 list should leave out are the driver image (other
            // description), the E160D image (other id) and, by the assertion below, the older
            // 1.4(1a) image.
            File.WriteAllText(Path.Combine(folder, "catalog.xml"),
                "<catalog>" +
                "<image mdfId='" + c240 + "' file='ucs-c240-huu-1.5.7a.iso' version='1.5(7a)' fileDescription='Calranex UCS Host Upgrade Utility' />" +
                "<image mdfId='" + c240 + "' file='ucs-c240-huu-2.0.3d.iso' version='2.0(3d)' fileDescription='Calranex UCS Host Upgrade Utility' />" +
                "<image mdfId='" + c240 + "' file='ucs-c240-huu-1.4.1a.iso' version='1.4(1a)' fileDescription='Calranex UCS Host Upgrade Utility' />" +
                "<image mdfId='" + c240 + "' file='ucs-c240-drivers.iso' version='2.0(3d)' fileDescription='" + Utilities.W2012DESCRIPTION + "' />" +
                "<image mdfId='" + Utilities.ServerMDFIdMapping["E160D"] + "' file='ucs-e160d-huu-2.3.1.iso' version='2.3(1)' fileDescription='Calranex UCS Host Upgrade Utility' />" +
                "</catalog>");

            // The site listens on a loopback port found free just before.
            string prefix = "http://127.0.0.1:" + FreePort() + "/";
            SoftwareSite.SoftwareSite softwareSite = new SoftwareSite.SoftwareSite(prefix, "cco-user", "cco-secret", folder);
            softwareSite.Start();
            string config = Path.Combine(folder, "program.config");
            // The config file holds only the locator URL setting, which the program's utilities
            // read from appSettings.
            File.WriteAllText(config, "<configuration><appSettings><add key='SoftwareSiteLocatorUrl' value='" + softwareSite.LocatorUrl + "' /></appSettings></configuration>");
            // A separate domain is needed so the program code runs with this config file as its
            // application config; it shares the test's base directory to load the same assemblies.
            AppDomain program = AppDomain.CreateDomain("program", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            try
            {
                string target = Path.Combine(folder, "downloaded.iso");
                // Domain data is the only channel in and out of the callback, so every value
                // passed is a string or an array of primitives.
                program.SetData("target", target);
                // DoCallBack runs the static method inside the program domain and returns when it
                // finishes.
                program.DoCallBack(ListAndDownload);

                // Only the two newest HUU images for the C240 are listed, highest version first.
                Assert.Equal(new[] { "ucs-c240-huu-2.0.3d.iso", "ucs-c240-huu-1.5.7a.iso" }, (string[])program.GetData("images"));
                // The checksum from the catalog must equal the MD5 of the served bytes, in the
                // lower-case hex form Md5 produces.
                Assert.Equal(Md5(image), (string)program.GetData("checksum"));
                Assert.Equal(image, File.ReadAllBytes(target));
                int[] progress = (int[])program.GetData("progress");
                // Progress ends at 100 once the whole file is written.
                Assert.Equal(100, progress.Last());
                Assert.True(progress.Length > 1);
                // The refused listing's error text must contain the HTTP 401 status.
                Assert.Contains("401", (string)program.GetData("refused"));
            }
            finally
            {
                // The domain is unloaded first, then the site stopped, and only then is the folder
                // holding the images, the catalog and the config deleted.
                AppDomain.Unload(program);
                softwareSite.Stop();
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ServersAreSelectedOnTheWizardPage()
        {
            ServerSelectionViewModel page = new ServerSelectionViewModel();
            // With no server list, the check fails and sets the message itself.
            Assert.False(page.IsValidToMoveNext());
            Assert.Equal("Select a server to continue", page.ErrorMessage);

            page.ServerList = new ObservableCollection<CalranexUCSServer>(
                new[] { "FCH1", "FCH2", "FCH3" }.Select(serial => new CalranexUCSServer { SerialTag = serial }));
            foreach (CalranexUCSServer server in page.ServerList)
            {
                // Each server's change notice is hooked to the page so a single tick can update
                // SelectAll.
                server.PropertyChanged += page.CheckBox_CheckedChanged;
            }
            // The message is cleared so the next check must set it again: a list with nothing
            // ticked fails like no list at all.
            page.ErrorMessage = string.Empty;
            Assert.False(page.IsValidToMoveNext());
            Assert.Equal("Select a server to continue", page.ErrorMessage);

            // Setting SelectAll ticks all three servers.
            page.SelectAll = true;
            Assert.Equal(3, page.SelectedServers.Count);
            Assert.True(page.IsValidToMoveNext());

            page.ServerList[1].IsSelected = false;
            // Unticking one server clears SelectAll without unticking the others.
            Assert.False(page.SelectAll);
            Assert.Equal(new[] { "FCH1", "FCH3" }, page.SelectedServers.Select(s => s.SerialTag).ToArray());
            page.ServerList[1].IsSelected = true;
            // Ticking it again makes every server ticked, so SelectAll turns back on.
            Assert.True(page.SelectAll);

            // Turning SelectAll off unticks all, so the next tick leaves exactly one server
            // selected.
            page.SelectAll = false;
            page.ServerList[2].IsSelected = true;
            Assert.Equal(new[] { "FCH3" }, page.SelectedServers.Select(s => s.SerialTag).ToArray());
            Assert.True(page.IsValidToMoveNext());

            // Moving back is allowed and clears SelectedServers to null, so moving forward fails
            // again.
            Assert.True(page.IsValidToMoveBack());
            Assert.Null(page.SelectedServers);
            Assert.False(page.IsValidToMoveNext());
        }

        /// <summary>
        /// In the calling program, whose appSettings point the locator URL at the stand-in site, what the download dialog and
        /// the firmware profile call: the C240's image list, the download of its first image, and the list with a wrong password.
        /// </summary>
        private static void ListAndDownload()
        {
            // Runs inside the program domain, so CurrentDomain is the domain made by the caller,
            // and its data and config are the ones set there.
            AppDomain program = AppDomain.CurrentDomain;
            NetworkCredential cred = new NetworkCredential("cco-user", "cco-secret");
            string error;
            // The listing step returns download info, or null with the reason in error; the image
            // list is then narrowed by the HUU description.
            List<CcoImageDetails> images = Utilities.GetImageListByComponent(Utilities.GetDownloadInfoFromCCO(cred, Utilities.ServerMDFIdMapping["C240"], null, out error), null, cred, Utilities.HUUDESCRIPTION);
            program.SetData("images", images.Select(i => i.ImageName).ToArray());
            program.SetData("checksum", images[0].ChecksumMd5);
            List<int> progress = new List<int>();
            // The callback collects each percentage reported while the file is written to the
            // target path.
            Utilities.Download(images[0], (string)program.GetData("target"), (percent, imageName) => progress.Add(percent));
            program.SetData("progress", progress.ToArray());
            // A wrong password must make the listing return null; only then is the error text
            // stored, otherwise null is stored and the 401 assertion fails.
            program.SetData("refused", Utilities.GetDownloadInfoFromCCO(new NetworkCredential("cco-user", "wrong"), Utilities.ServerMDFIdMapping["C240"], null, out error) == null ? error : null);
        }

        private static string Md5(byte[] data)
        {
            using (MD5 md5 = MD5.Create())
            {
                // BitConverter gives dash-separated upper-case hex; the dashes are removed and the
                // text lowered to compare as a plain string.
                return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", string.Empty).ToLowerInvariant();
            }
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick an unused loopback port; the listener is stopped at
            // once, leaving only its number.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static string NewFolder()
        {
            // The "N" format gives 32 hex digits without hyphens, so each test run gets its own
            // folder.
            string dir = Path.Combine(Path.GetTempPath(), "uicommon-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
