/*
 * Runs the Profiles Manager's view models against the site supplied by SiteFixture and checks the
 * profile XML they write, the records they save through the site wrapper, and the validation
 * messages their IDataErrorInfo indexers return. xUnit shares one fixture across the class, so
 * profiles and pools saved by one test stay in the site for later tests. Tests that need an empty
 * site therefore delete every profile first, and the others look profiles up by name. Tests whose
 * view models read the default BIOS profile or the Array Builder's capability file first create a
 * ConsoleFolder to put those files in place. The helpers at the end save profiles, read attributes
 * and load the expected messages from the product's own resources.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Xml;
using Calranex.Integration.Common;
using Calranex.Integration.ProfileManager.Model;
using Calranex.Integration.ProfilesManager.View;
using Calranex.Integration.ProfilesManager.ViewModel;
using Calranex.Integration.ProfilesManager.ViewModel.BIOS;
using Calranex.Integration.ProfilesManager.ViewModel.GARVILIA;
using Calranex.Integration.ProfilesManager.ViewModel.VIC;
using Calranex.Integration.Types;
using Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder;
using Xunit;
using static Calranex.Integration.Tests.ArrayBuilderTests;

namespace Calranex.Integration.Tests
{
    /// <summary>
    /// The Profiles Manager's view models on a stand-in site, as its views drive them. The views are WPF, which Mono cannot
    /// load: what a view or a view-model method does with WPF objects (dialogs, message boxes) is not run here.
    /// </summary>
    public class ProfilesManagerTests : IClassFixture<SiteFixture>
    {
        /// <summary>
        /// One fixture instance serves every test in the class, so this state carries over from
        /// test to test.
        /// </summary>
        private readonly SiteFixture site;

        public ProfilesManagerTests(SiteFixture site)
        {
            this.site = site;
            // xUnit builds a new instance for each test, so every test starts with the fixture's
            // connection registered on the shared ExecutionContextData singleton before any view
            // model is created.
            ExecutionContextData.Instance.SetConnectionManager(site.Connection);
        }

        #region Jobs

        [Fact]
        public void OpeningForADeviceWithoutProfilesSavesTheSampleRaidProfile()
        {
            // Clears every stored profile because earlier tests on the shared site may have saved
            // some. The null-conditional call skips the clearing when the list call returns null.
            site.Wrapper.GetCalranexConfigurationProfileList()?.ForEach(p => site.Wrapper.DeleteCalranexConfigurationProfile(p.ProfileID));

            // With no profiles stored, constructing the manager for this resource id creates one
            // RAID rule profile, lists it and saves it to the site.
            ProfileManagerViewModel manager = new ProfileManagerViewModel("16777220");

            CalranexConfigurationProfile sample = Assert.Single(manager.ConfigurationProfiles);
            Assert.Equal(ConfigurationProfileType.RAIDRule, sample.ProfileType);
            Assert.Equal("2.0", sample.ProfileVersion);
            // The manager hands its own command instance to each listed profile, so a row's edit
            // action runs the manager's command.
            Assert.Same(manager.EditProfile, sample.EditProfile);
            CalranexConfigurationProfile saved = Assert.Single(site.Wrapper.GetCalranexConfigurationProfileList());
            Assert.Equal(sample.ProfileName, saved.ProfileName);
            XmlDocument rule = new XmlDocument();
            rule.LoadXml(saved.ProfileData);
            // The profile name is stored twice, once on the profile record and once as the rule's
            // RuleName element, and both must agree.
            Assert.Equal(sample.ProfileName, rule.SelectSingleNode("/ArrayConfigurationFile/ArrayConfigurationRule/RuleName").InnerText);

            // The next opening lists it and seeds nothing more
            Assert.Single(new ProfileManagerViewModel("16777220").ConfigurationProfiles);
        }

        [Fact]
        public void TheSiteProfilesAreListedWithTheirCommands()
        {
            // Profiles from earlier tests may also be listed, so the assertions below find these
            // two by name rather than by position or count.
            SaveProfile("Listed BIOS", ConfigurationProfileType.BIOSRule, "<BIOS-Config />");
            SaveProfile("Listed VIC", ConfigurationProfileType.VicAdapter, "<VIC-CONFIG />");

            ProfileManagerViewModel manager = new ProfileManagerViewModel("16777220");

            CalranexConfigurationProfile vic = manager.ConfigurationProfiles.Single(p => p.ProfileName == "Listed VIC");
            Assert.Equal(ConfigurationProfileType.VicAdapter, vic.ProfileType);
            Assert.Same(manager.DeleteProfile, vic.DeleteProfile);
            Assert.Contains(manager.ConfigurationProfiles, p => p.ProfileName == "Listed BIOS" && p.ProfileType == ConfigurationProfileType.BIOSRule);
            // With no selection, editing is disabled. Setting SelectedProfileIndex to the VIC
            // profile's position enables both edit and delete.
            Assert.False(manager.EnableEditButton);
            manager.SelectedProfileIndex = manager.ConfigurationProfiles.IndexOf(vic);
            Assert.True(manager.EnableEditButton && manager.EnableDeleteButton);
        }

        [Fact]
        public void NewProfilesStartFromTheDefaultsOrFromTheReferenceServer()
        {
            // The Controller is disposed at the end of the block, and ImportServer hands its
            // address and port to the imported server.
            using (new ConsoleFolder())
            using (Controller controller = new Controller(31))
            {
                // From the defaults
                BiosConfigurationViewModel bios = new BiosConfigurationViewModel(string.Empty);
                // An empty string makes each view model load its default profile. The default
                // legacy boot order is HDD, PXE, EFI, CDROM, FDD.
                Assert.Equal(new[] { "HDD", "PXE", "EFI", "CDROM", "FDD" }, bios.BootOrderList.Select(d => d.DisplayText));
                Assert.Equal("platform-default", bios.IntelVT);
                Assert.False(bios.IsPrecisionBootOrder);
                VicConfigurationViewModel vic = new VicConfigurationViewModel(string.Empty);
                Assert.Equal("ANY", Assert.Single(vic.VicAdaptors).PciSlot);
                Assert.Equal(new[] { "fc0", "fc1" }, vic.vHBAs.Select(v => v.Name));
                GarviliaConfigurationViewModel imc = new GarviliaConfigurationViewModel(string.Empty);
                // The default Garvilia profile has fifteen local user slots, whether or not they
                // are filled.
                Assert.Equal(15, imc.LocalUsers.Count);
                Assert.Contains(imc.Settings, s => s.SectionName == "commSsh" && s.Name == "port");

                // From the server the Profiles Manager was opened for
                string resourceId = ImportServer(controller, "FCH3101R1");
                // ReferenceSystemProfile.Read returns the imported server's configuration of the
                // given type as profile XML, which the view model then loads in place of the
                // defaults.
                bios = new BiosConfigurationViewModel(ReferenceSystemProfile.Read(ConfigurationProfileType.BIOSRule, resourceId));
                Assert.Equal("Enabled", bios.IntelHyperThreadingTechnology);
                Assert.True(bios.IsPrecisionBootOrder);
                // BootDevices holds the precision boot devices, while BootOrderList holds the
                // legacy order shown in the list.
                Assert.Equal(new[] { "HDD", "PXE", "CDROM" }, bios.BootDevices.Select(d => d.Name));
                // The server's legacy order lacks EFI and FDD: they are taken from the default profile, after the others
                Assert.Equal(new[] { "HDD", "CDROM", "PXE", "EFI", "FDD" }, bios.BootOrderList.Select(d => d.DisplayText));
                imc = new GarviliaConfigurationViewModel(ReferenceSystemProfile.Read(ConfigurationProfileType.GarviliaAdmin, resourceId));
                // PasswordEntered reads No because the imported admin user carries no password in
                // the profile.
                Assert.Contains(imc.LocalUsers, u => u.UserName == "admin" && u.PasswordEntered == "No");
                Assert.Equal("22", imc.Settings.Single(s => s.SectionName == "commSsh" && s.Name == "port").Value);
                vic = new VicConfigurationViewModel(ReferenceSystemProfile.Read(ConfigurationProfileType.VicAdapter, resourceId));
                Assert.NotEmpty(vic.VicAdaptors);
                Assert.Contains(vic.vHBAs, v => v.Name == "fc1" && v.Wwpn == "AUTO");
                // A resource id with no imported server gives an empty string, which the view
                // models treat as "start from the defaults".
                Assert.Equal(string.Empty, ReferenceSystemProfile.Read(ConfigurationProfileType.BIOSRule, "16999999"));
            }
        }

        [Fact]
        public void BiosTokensLegacyBootOrderAndBootModeAreWrittenToTheProfile()
        {
            using (new ConsoleFolder())
            {
                // Each property setter on the view model writes straight into ProfileXml, so the
                // assertions read the document right after each change.
                BiosConfigurationViewModel bios = new BiosConfigurationViewModel(string.Empty);
                bios.IntelVT = "disabled";
                Assert.Equal("disabled", Attr(bios.ProfileXml, "//biosVfIntelVirtualizationTechnology", "vpIntelVirtualizationTechnology"));
                // PlatformRecommended is looked up from the product resources, so the check holds
                // in whatever language those resources use.
                Assert.DoesNotContain(Resource("PlatformRecommended"), bios.CPUPerformanceList);

                // Legacy boot order: PXE up, then removed and added back at the end
                bios.SelectedBootOrderDevice = bios.BootOrderList[1];
                Assert.True(bios.IsMoveUpEnabled);
                bios.MoveUpCommand.Execute(null);
                Assert.Equal("1", Attr(bios.ProfileXml, "//lsbootDef/lsbootLan", "order"));
                Assert.Equal("2", Attr(bios.ProfileXml, "//lsbootDef/lsbootStorage", "order"));
                // Removing PXE marks its element deleted rather than dropping it, and renumbers
                // the rest: HDD 1, EFI 2, CDROM 3, FDD 4.
                bios.RemoveCommand.Execute(null);
                Assert.Equal("deleted", Attr(bios.ProfileXml, "//lsbootDef/lsbootLan", "status"));
                Assert.Equal("1", Attr(bios.ProfileXml, "//lsbootDef/lsbootStorage", "order"));
                bios.SelectedDevice = bios.DeviceList.Single(d => d.DisplayText == "PXE");
                // Re-adding PXE appends it after the four remaining devices, so it gets order 5
                // and its status is cleared.
                bios.AddCommand.Execute(null);
                Assert.Equal(new[] { "HDD", "EFI", "CDROM", "FDD", "PXE" }, bios.BootOrderList.Select(d => d.DisplayText));
                Assert.Equal(string.Empty, Attr(bios.ProfileXml, "//lsbootDef/lsbootLan", "status"));
                Assert.Equal("5", Attr(bios.ProfileXml, "//lsbootDef/lsbootLan", "order"));

                // Boot mode and secure boot
                bios.IsUefiBootMode = true;
                bios.IsUefiSecureBoot = true;
                Assert.Equal("Uefi", Attr(bios.ProfileXml, "//lsbootDevPrecision", "configuredBootMode"));
                Assert.Equal("enable", Attr(bios.ProfileXml, "//lsbootBootSecurity", "secureBoot"));
                bios.IsLegacyBootMode = true;
                Assert.Equal("disable", Attr(bios.ProfileXml, "//lsbootBootSecurity", "secureBoot"));
                // Turning on precision boot order writes Precision as the configured boot mode on
                // the BootMode element.
                bios.IsPrecisionBootOrder = true;
                Assert.Equal("Precision", Attr(bios.ProfileXml, "//BootMode", "configuredBootMode"));

                // The name must differ from the other BIOS profiles'
                CalranexConfigurationProfile other = SaveProfile("Web BIOS", ConfigurationProfileType.BIOSRule, bios.ProfileXml.OuterXml);
                bios.ProfileName = "Web BIOS";
                // Reading the IDataErrorInfo indexer for ProfileName returns the formatted
                // ProfileAlreadyExists message, and ErrorMessage reports the same text.
                Assert.Equal(string.Format(Resource("ProfileAlreadyExists"), "Web BIOS"), bios["ProfileName"]);
                Assert.Equal(bios["ProfileName"], bios.ErrorMessage);
                // A view model carrying the stored profile's own ProfileId may keep that name,
                // because the duplicate check skips the profile being edited.
                BiosConfigurationViewModel same = new BiosConfigurationViewModel(other.ProfileData) { ProfileId = other.ProfileID, ProfileName = "Web BIOS" };
                Assert.Equal(string.Empty, same["ProfileName"]);
                // A name made only of whitespace is refused as well.
                bios.ProfileName = " ";
                Assert.NotEmpty(bios["ProfileName"]);
            }
        }

        [Fact]
        public void PrecisionBootDevicesAreAddedMovedEnabledAndModified()
        {
            // A different serial from the earlier import keeps this test's server apart from the
            // first one on the shared site.
            using (new ConsoleFolder())
            using (Controller controller = new Controller(32))
            {
                BiosConfigurationViewModel bios = new BiosConfigurationViewModel(ReferenceSystemProfile.Read(ConfigurationProfileType.BIOSRule, ImportServer(controller, "FCH3202R2")));
                // The dialog view models below edit this node in place, so their changes show up
                // in the BIOS profile without being copied back.
                XmlNode precision = bios.PrecisionBootOrderNode;

                // A SAN device added last (the add dialog's view model writes it)
                AddBootDeviceViewModel add = new AddBootDeviceViewModel(precision, EnumPrecisionBootDevice.SAN, bios.BootDevices) { MaxOrder = 4 };
                add.Order = "4";
                add.Name = "HDD";
                // The name is checked against the devices in bios.BootDevices, so HDD is refused
                // as already present.
                Assert.Contains("Already Exists", ((System.ComponentModel.IDataErrorInfo)add)["Name"]);
                add.Name = "SanBoot";
                add.Slot = "1";
                add.LUN = "3";
                Assert.True(string.IsNullOrEmpty(((System.ComponentModel.IDataErrorInfo)add)["Name"]));
                // For a SAN device the dialog shows the slot and LUN fields but hides the port.
                Assert.True(add.HasSlot && add.HasLun && !add.HasPort);
                add.AddDeviceCmd.Execute(null);
                // Running the add command creates an lsbootSan element whose dn is built from the
                // device name, with the chosen order and LUN and a created status.
                XmlElement san = (XmlElement)precision.SelectSingleNode("lsbootSan[@name='SanBoot']");
                Assert.Equal("sys/rack-unit-1/boot-precision/san-SanBoot", san.GetAttribute("dn"));
                Assert.Equal("4", san.GetAttribute("order"));
                Assert.Equal("created", san.GetAttribute("status"));
                Assert.Equal("3", san.GetAttribute("lun"));

                // Moved up, disabled
                bios.BootDevices = add.LstPrecisionBootDevices;
                List<string> changed = new List<string>();
                bios.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
                bios.SelectedPrecisionBootDevice = bios.BootDevices.Single(d => d.Name == "SanBoot");
                Assert.Contains("SelectedPrecisionBootDevice", changed);
                // Moving up swaps orders with the device above: SanBoot goes from 4 to 3 and the
                // virtual media device from 3 to 4.
                bios.MoveUpCmd.Execute(null);
                Assert.Equal("3", san.GetAttribute("order"));
                Assert.Equal("4", Attr(precision, "lsbootVMedia", "order"));
                // The toggle writes Disabled into the element's state and switches the row to the
                // disabled icon.
                bios.EnableDisableCmd.Execute(null);
                Assert.Equal("Disabled", san.GetAttribute("state"));
                Assert.EndsWith("disabled.png", bios.SelectedPrecisionBootDevice.ImagePath);

                // The controller's virtual media device modified to first place, as the modify dialog does
                PrecisionBootDeviceinfo cdrom = bios.BootDevices.Single(d => d.Name == "CDROM");
                // The modify form takes the existing lsbootVMedia node and the device type parsed
                // case-insensitively from the row's Type text.
                AddBootDeviceViewModel modify = new AddBootDeviceViewModel(precision, precision.SelectSingleNode("lsbootVMedia"), bios.BootDevices,
                    (EnumPrecisionBootDevice)Enum.Parse(typeof(EnumPrecisionBootDevice), cdrom.Type, true), "Modify") { MaxOrder = 4 };
                // The dialog shows the subtype in display form, while the XML keeps the lowercase
                // hyphenated value checked at the end of this test.
                Assert.Equal("KVM MAPPED DVD", modify.SubType);
                modify.Order = "1";
                modify.AddDeviceCmd.Execute(null);
                // Putting CDROM first shifts the others down, giving CDROM 1, HDD 2, PXE 3,
                // SanBoot 4. Sorting the order attribute as text works because every order is a
                // single digit.
                Assert.Equal(new[] { "CDROM", "HDD", "PXE", "SanBoot" }, precision.ChildNodes.Cast<XmlElement>().OrderBy(e => e.GetAttribute("order")).Select(e => e.GetAttribute("name")));
                Assert.Equal("kvm-mapped-dvd", Attr(precision, "lsbootVMedia", "subtype"));
            }
        }

        [Fact]
        public void VicAdaptersInterfacesAndPoolsAreEditedInTheProfile()
        {
            // Both adapters come from the default resource profile, so this test needs no
            // ConsoleFolder.
            VicConfigurationViewModel vic = new VicConfigurationViewModel(TwoAdapterProfile());
            Assert.Equal(new[] { "1", "2" }, vic.VicAdaptors.Select(a => a.PciSlot));
            Assert.True(vic.canDeleteVicAdaptor);
            // Text and fipMode change only the first adapter (slot 1), which is the one selected
            // after loading. Slot 2 keeps fipMode enabled.
            vic.Text = "Rack adapter";
            vic.fipMode = false;
            XmlElement unit = (XmlElement)vic.ProfileXml.SelectSingleNode("//adaptorUnit[@pciSlot='1']");
            Assert.Equal("Rack adapter", unit.GetAttribute("description"));
            Assert.Equal("disabled", Attr(unit, "adaptorGenProfile", "fipMode"));
            Assert.Equal("enabled", Attr(vic.ProfileXml, "//adaptorUnit[@pciSlot='2']/adaptorGenProfile", "fipMode"));
            AddVicAdaptorViewModel modifyAdaptor = new AddVicAdaptorViewModel(vic.ProfileXml, unit);
            // Cancelling the adapter dialog discards the slot change, so the list still shows
            // slots 1 and 2.
            modifyAdaptor.pcislot = "5";
            ((System.Windows.Input.ICommand)modifyAdaptor.cmdCancel).Execute(null);
            Assert.Equal(new[] { "1", "2" }, vic.VicAdaptors.Select(a => a.PciSlot));
            VicAdaptorConfig adaptor = vic.VicAdaptors.Single(a => a.PciSlot == "1");

            // vNIC properties: a static MAC, the PCI order checked against the other interfaces
            VicPropertyViewModel vNic = new VicPropertyViewModel(vic.ProfileXml, "show", "eth1", adaptor);
            vNic.IsMacAuto = false;
            vNic.MAC = "00:25:B5:0A:00:01";
            Assert.Equal("00:25:B5:0A:00:01", vNic.MAC);
            vNic.PciOrder = "2";
            Assert.Equal("PCI Order already used.", ((System.ComponentModel.IDataErrorInfo)vNic)["PciOrder"]);
            vNic.PciOrder = "7";
            Assert.True(vNic.IsValidated);
            // Add mode uses eth0 as its template. The name field is shown, and a name already used
            // on the adapter makes the form invalid.
            VicPropertyViewModel newNic = new VicPropertyViewModel(vic.ProfileXml, "add", "eth0", adaptor);
            Assert.True(newNic.IsNameVisible);
            newNic.Name = "eth1";
            Assert.False(newNic.IsValidated);
            newNic.Name = "eth2";
            Assert.True(newNic.IsValidated);

            // usNIC settings of a vNIC
            usNicViewModel usNic = new usNicViewModel("eth0", vic.ProfileXml, adaptor);
            // A usNIC count this large fails validation, so 4 is set in its place.
            usNic.usnicCount = "999999";
            Assert.False(usNic.IsValidated);
            usNic.usnicCount = "4";

            // Pools: the MAC pools of the site, chosen for the vNICs of the adapter
            CalranexConfigurationPool pool = new CalranexConfigurationPool { Name = "Rack MACs", PoolType = ConfigurationPoolType.MacPool, PoolData = string.Empty, Description = string.Empty, ExtraData = "2", FreeItems = new List<string> { "00:25:B5:00:00:01", "00:25:B5:00:00:02" }, UsedItems = new List<string>() };
            site.Wrapper.SaveCalranexConfigurationPool(pool);
            VicConfigurationViewModel pooled = new VicConfigurationViewModel(vic.ProfileXml.OuterXml);
            Assert.NotEmpty(pooled.VicAdaptors);
            Assert.Contains(pooled.MacPoolsList, p => p.Name == "Rack MACs");
            pooled.SelectedvNicMacPool = pooled.MacPoolsList.Single(p => p.Name == "Rack MACs");
            // Choosing a pool switches the vNIC MACs to automatic, and the test finds slot 1's
            // vNICPool poolID still empty.
            Assert.True(pooled.IsvNicMacAuto);
            Assert.Equal(string.Empty, Attr(pooled.ProfileXml, "//adaptorUnit[@pciSlot='1']/PoolInfo/vNICPool", "poolID"));

            // Reset to defaults gives the default profile back
            ((System.Windows.Input.ICommand)vic.ResetToDefaultsCmd).Execute(null);
            Assert.Equal("ANY", Assert.Single(vic.VicAdaptors).PciSlot);
            Assert.Equal(string.Empty, vic.Text);
            Assert.Equal(2, vic.vHBAs.Count);
        }

        [Fact]
        public void VhbasAreAddedClonedAndShownInTheirOwnAdapter()
        {
            VicConfigurationViewModel vic = new VicConfigurationViewModel(TwoAdapterProfile());
            VicAdaptorConfig slot2 = vic.VicAdaptors.Single(a => a.PciSlot == "2");
            XmlDocument profile = vic.ProfileXml;

            // The document is passed by ref. The new vHBA starts from fc0 and is invalid until it
            // has a name unused on slot 2, where fc0 and fc1 already exist.
            VicVHbaPropertyViewModel added = new VicVHbaPropertyViewModel(ref profile, "add", "fc0", new List<string>(), slot2);
            Assert.False(added.IsValidated);
            added.Name = "fc1";
            Assert.False(added.IsValidated);
            added.Name = "fc2";
            added.IsPciOrderAny = false;
            // Order 3 is taken on the adapter, so saving fails. Order 4 is free, so the save
            // succeeds.
            added.PciOrder = "3";
            Assert.False(added.SaveProperties());
            added.PciOrder = "4";
            added.SanBoot = true;
            Assert.True(added.SaveProperties());
            // The new element is written under slot 2 only, as its third vHBA after fc0 and fc1.
            // Its rn is host-fc- followed by the name.
            XmlNode slot2Unit = profile.SelectSingleNode("//adaptorUnit[@pciSlot='2']");
            XmlElement fc2 = (XmlElement)slot2Unit.SelectSingleNode("adaptorHostFcIf[@name='fc2']");
            Assert.Equal("created", fc2.GetAttribute("status"));
            Assert.Equal("host-fc-fc2", fc2.GetAttribute("rn"));
            Assert.Equal("enabled", fc2.GetAttribute("sanBoot"));
            Assert.Equal("4", Attr(fc2, "adaptorFcGenProfile", "order"));
            Assert.Same(fc2, slot2Unit.SelectNodes("adaptorHostFcIf")[2]);
            Assert.Null(profile.SelectSingleNode("//adaptorUnit[@pciSlot='1']/adaptorHostFcIf[@name='fc2']"));

            // Show mode locks the name. Saving updates slot 2's fc1 in place, leaving slot 1's fc1
            // and the element count unchanged.
            VicVHbaPropertyViewModel shown = new VicVHbaPropertyViewModel(ref profile, "show", "fc1", new List<string>(), slot2);
            Assert.False(shown.IsNameEnabled);
            shown.uplinkPort = "0";
            Assert.True(shown.SaveProperties());
            Assert.Equal("0", Attr(slot2Unit, "adaptorHostFcIf[@name='fc1']", "uplinkPort"));
            Assert.Equal("1", Attr(profile, "//adaptorUnit[@pciSlot='1']/adaptorHostFcIf[@name='fc1']", "uplinkPort"));
            Assert.Equal(3, slot2Unit.SelectNodes("adaptorHostFcIf").Count);

            // Clone mode copies fc2's settings, including SanBoot, but clears the name so a new
            // one must be given.
            VicVHbaPropertyViewModel cloned = new VicVHbaPropertyViewModel(ref profile, "clone", "fc2", new List<string>(), slot2);
            Assert.Equal(string.Empty, cloned.Name);
            Assert.True(cloned.SanBoot);
            cloned.Name = "fc3";
            cloned.PciOrder = "5";
            Assert.True(cloned.SaveProperties());
            // vHBAs lists the interfaces of the selected adapter, which now include the cloned
            // fc3.
            vic.selectedVicAdaptor = slot2;
            Assert.Equal(new[] { "fc0", "fc1", "fc2", "fc3" }, vic.vHBAs.Select(v => v.Name));

            // A boot table entry of a vHBA checks its values
            XmlNode entry = profile.CreateElement("adaptorFcBootTable");
            foreach (string name in new[] { "index", "targetWwpn", "bootLun", "rn" })
            {
                entry.Attributes.Append(profile.CreateAttribute(name));
            }
            Type entryType = typeof(VicPropertyViewModel).Assembly.GetType("Calranex.Integration.ProfilesManager.ViewModel.VIC.VicVHbaBootTableEntryViewModel");
            System.ComponentModel.IDataErrorInfo entryModel = (System.ComponentModel.IDataErrorInfo)Activator.CreateInstance(entryType, new object[] { entry, "Add" });
            entryType.GetProperty("TargetWwpn").SetValue(entryModel, "not a wwpn");
            Assert.NotNull(entryModel["TargetWwpn"]);
            // A WWPN of eight colon-separated hex pairs gives a null error, while free text gives
            // a message.
            entryType.GetProperty("TargetWwpn").SetValue(entryModel, "20:00:00:25:B5:00:00:01");
            Assert.Null(entryModel["TargetWwpn"]);
        }

        [Fact]
        public void ImcAdminItemsAndSettingsAreWrittenAsTheConfigurationTaskReadsThem()
        {
            GarviliaConfigurationViewModel imc = new GarviliaConfigurationViewModel(string.Empty);

            // A local user, saved from its dialog
            imc.SelectedLocalUser = imc.LocalUsers.Single(u => u.Id == 2);
            LocalUserViewModel user = imc.CreateLocalUserWorkspace();
            user.UserName = "operator";
            user.Role = "user";
            user.AccountStatus = true;
            user.NewPassword = "Op3rator!pw";
            user.ConfirmNewPassword = "Op3rator!pw";
            Assert.True(user.IsValid, "user");
            user.Save();
            imc.WriteLocalUser(imc.SelectedLocalUser);
            XmlElement aaaUser = (XmlElement)imc.ProfileXml.SelectSingleNode("//aaaUser[@id='2']");
            Assert.Equal("operator", aaaUser.GetAttribute("name"));
            Assert.Equal("user", aaaUser.GetAttribute("priv"));
            Assert.Equal("active", aaaUser.GetAttribute("accountStatus"));
            // The password is stored encrypted with the site code, so only decrypting with the
            // same code gives the typed text back.
            Assert.Equal("Op3rator!pw", Utilities.Decrypt(aaaUser.GetAttribute("pwd"), site.SiteCode));
            Assert.Equal("Yes", imc.LocalUsers.Single(u => u.Id == 2).PasswordEntered);

            // A new SNMP user with authentication and privacy, and a trap of an empty slot for it
            imc.SelectedSnmpUser = imc.SnmpUsers.Single(u => u.Id == 1);
            SnmpUserViewModel snmpUser = imc.CreateSnmpUserWorkspace();
            // A new SNMP user starts with no authentication and no privacy.
            Assert.Equal("noauthnopriv", snmpUser.SecurityLevel);
            snmpUser.Name = "monitor";
            snmpUser.SecurityLevel = "authpriv";
            snmpUser.AuthPassword = snmpUser.ConfirmAuthPassword = "authpass1";
            snmpUser.PrivacyPassword = snmpUser.ConfirmPrivacyPassword = "privpass1";
            // With PrivacyType false the user is written with AES privacy, and authentication
            // defaults to MD5.
            snmpUser.PrivacyType = false;
            // The failure message joins every field's error, so a failing run shows which field
            // was refused.
            Assert.True(snmpUser.IsValid, "snmp user " + snmpUser["Name"] + snmpUser["SecurityLevel"] + snmpUser["AuthPassword"] + snmpUser["ConfirmAuthPassword"] + snmpUser["PrivacyPassword"] + snmpUser["ConfirmPrivacyPassword"]);
            snmpUser.Save();
            imc.WriteSnmpUser(imc.SelectedSnmpUser);
            XmlElement commSnmpUser = (XmlElement)imc.ProfileXml.SelectSingleNode("//commSnmpUser[@id='1']");
            Assert.Equal("authpriv", commSnmpUser.GetAttribute("securityLevel"));
            Assert.Equal("MD5", commSnmpUser.GetAttribute("auth"));
            Assert.Equal("AES", commSnmpUser.GetAttribute("privacy"));
            Assert.Equal("privpass1", Utilities.Decrypt(commSnmpUser.GetAttribute("privacyPwd"), site.SiteCode));

            imc.SelectedSnmpTrap = imc.SnmpTraps.Single(t => t.Id == 1);
            SnmpTrapViewModel trap = imc.CreateSnmpTrapWorkspace();
            // A new trap starts as v2c with TrapType true, which is written as the traps
            // notification type.
            Assert.Equal("v2c", trap.SnmpVersion);
            Assert.True(trap.TrapType);
            trap.AdminState = true;
            trap.SnmpVersion = "v3";
            // Switching the trap to v3 fills in the SNMP user saved above.
            Assert.Equal("monitor", trap.User);
            // An address with an octet of 500 makes the trap invalid.
            trap.HostName = "10.0.0.500";
            trap.Port = "162";
            Assert.False(trap.IsValid);
            trap.HostName = "10.0.0.50";
            Assert.True(trap.IsValid, "trap " + trap["HostName"] + trap["Port"] + trap["SnmpVersion"]);
            trap.Save();
            imc.WriteSnmpTrap(imc.SelectedSnmpTrap);
            XmlElement commSnmpTrap = (XmlElement)imc.ProfileXml.SelectSingleNode("//commSnmpTrap[@id='1']");
            Assert.Equal("enabled", commSnmpTrap.GetAttribute("adminState"));
            Assert.Equal("v3", commSnmpTrap.GetAttribute("version"));
            Assert.Equal("traps", commSnmpTrap.GetAttribute("notificationType"));
            Assert.Equal("monitor", commSnmpTrap.GetAttribute("user"));
            Assert.Equal("10.0.0.50", commSnmpTrap.GetAttribute("hostname"));

            // A second trap to the same address is refused
            imc.SelectedSnmpTrap = imc.SnmpTraps.Single(t => t.Id == 2);
            SnmpTrapViewModel second = imc.CreateSnmpTrapWorkspace();
            second.AdminState = true;
            second.HostName = "10.0.0.50";
            second.Port = "162";
            // Trap 2 cannot use the host address trap 1 already sends to.
            Assert.Equal(string.Format(Resource("IpAddressAlreadyExists"), "10.0.0.50"), second["HostName"]);

            // An LDAP role group
            imc.SelectedLdapRoleGroup = imc.LdapRoleGroups.Single(g => g.Id == 1);
            LdapRoleGroupViewModel group = imc.CreateLdapRoleGroupWorkspace();
            group.GroupName = "Operators";
            group.GroupDomain = "corp.example";
            group.Role = "admin";
            Assert.True(group.IsValid, "group");
            group.Save();
            imc.WriteLdapRoleGroup(imc.SelectedLdapRoleGroup);
            Assert.Equal("corp.example", Attr(imc.ProfileXml, "//aaaLdapRoleGroup[@id='1']", "domain"));

            // Settings: a value is written, an empty one leaves the server's setting alone
            imc.Settings.Single(s => s.SectionName == "commSsh" && s.Name == "port").Value = "2222";
            imc.Settings.Single(s => s.SectionName == "commSsh" && s.Name == "adminState").Value = "enabled";
            imc.Settings.Single(s => s.SectionName == "commSyslogClient primary" && s.Name == "hostname").Value = "10.0.0.9";
            XmlDocument saved = new XmlDocument();
            // GetProfileData writes only the settings that have values, so the untouched
            // sessionTimeout attribute stays absent.
            saved.LoadXml(imc.GetProfileData());
            Assert.Equal("2222", Attr(saved, "//commSsh", "port"));
            Assert.Null(saved.SelectSingleNode("//commSsh/@sessionTimeout"));
            Assert.Equal("10.0.0.9", Attr(saved, "//commSyslogClient[@name='primary']", "hostname"));

            // Read back, the profile lists what was saved
            GarviliaConfigurationViewModel reopened = new GarviliaConfigurationViewModel(saved.OuterXml);
            Assert.Equal("Op3rator!pw", reopened.LocalUsers.Single(u => u.Id == 2).Password);
            Assert.Equal("monitor", reopened.SnmpUsers.Single(u => u.Id == 1).Name);
            Assert.Equal("2222", reopened.Settings.Single(s => s.SectionName == "commSsh" && s.Name == "port").Value);
        }

        [Fact]
        public void ImcAdminItemDialogsRefuseInvalidValuesAndTheNameMustBeFree()
        {
            GarviliaConfigurationViewModel imc = new GarviliaConfigurationViewModel(string.Empty);
            imc.SelectedLocalUser = imc.LocalUsers.Single(u => u.Id == 1);
            // Slot 1 is named admin and written first, so slot 3 can be refused the same name.
            LocalUserViewModel admin = imc.CreateLocalUserWorkspace();
            admin.UserName = "admin";
            admin.NewPassword = admin.ConfirmNewPassword = "Adm1n!pass";
            admin.Save();
            imc.WriteLocalUser(imc.SelectedLocalUser);

            imc.SelectedLocalUser = imc.LocalUsers.Single(u => u.Id == 3);
            LocalUserViewModel user = imc.CreateLocalUserWorkspace();
            user.UserName = "admin";
            user.NewPassword = "Us3r!pass";
            user.ConfirmNewPassword = "other";
            // Both the duplicate name and the mismatched confirmation report an error, and either
            // one makes IsValid false.
            Assert.Equal(string.Format(Resource("UserWithNameAlreadyExists"), "admin"), user["UserName"]);
            Assert.Equal(string.Format(Resource("PasswordDidNotMatch"), "NewPassword", "ConfirmNewPassword"), user["ConfirmNewPassword"]);
            Assert.False(user.IsValid);
            Assert.Contains("admin", imc.LocalUsers.Select(u => u.UserName));

            imc.SelectedSnmpUser = imc.SnmpUsers.Single(u => u.Id == 2);
            SnmpUserViewModel snmpUser = imc.CreateSnmpUserWorkspace();
            snmpUser.Name = "probe";
            snmpUser.SecurityLevel = "authnopriv";
            snmpUser.AuthPassword = "authpass1";
            // With authnopriv, an authentication confirmation that differs from the password makes
            // the SNMP user invalid.
            snmpUser.ConfirmAuthPassword = "authpass2";
            Assert.False(snmpUser.IsValid);

            // The name check compares against stored profiles, so the current data is saved under
            // the name that is then tried.
            SaveProfile("Datacenter IMC", ConfigurationProfileType.GarviliaAdmin, imc.GetProfileData());
            imc.ProfileName = "Datacenter IMC";
            Assert.Equal(string.Format(Resource("ProfileAlreadyExists"), "Datacenter IMC"), imc["ProfileName"]);
            imc.ProfileName = "Branch IMC";
            Assert.Equal(string.Empty, imc["ProfileName"]);
        }

        [Fact]
        public void FirmwareProfileSavePageTakesTheHuuVersionAndAFreeName()
        {
            SaveProfile("HUU 2.0", ConfigurationProfileType.FirmwareUpgradeRule, "<FirmwareUpdateProfile />");
            // The page is created through reflection, with non-public constructors allowed, and
            // read and written only through its property names.
            Type pageType = typeof(ProfileManagerViewModel).Assembly.GetType("Calranex.Integration.ProfilesManager.ViewModel.ProgressAndSaveViewModel");
            object page = Activator.CreateInstance(pageType, true);
            Action<string, object> set = (name, value) => pageType.GetProperty(name).SetValue(page, value);
            Func<string, object> get = name => pageType.GetProperty(name).GetValue(page);
            List<string> changed = new List<string>();
            ((System.ComponentModel.INotifyPropertyChanged)page).PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            set("ComponentList", new List<UI.Common.ViewModel.CheckedListItem<DeviceComponent>>
            {
                new UI.Common.ViewModel.CheckedListItem<DeviceComponent>(new DeviceComponent { Name = "BIOS", Version = "C240M3.2.0.3" }, true),
                new UI.Common.ViewModel.CheckedListItem<DeviceComponent>(new DeviceComponent { Name = "GARVILIA", Version = "2.0(3d)" }, true)
            });
            // Setting ComponentList fills HuuVersion from the GARVILIA component's version and
            // raises its change notification. With both components checked, UpdateList reads All.
            Assert.Equal("2.0(3d)", get("HuuVersion"));
            Assert.Contains("HuuVersion", changed);
            Assert.Equal("All", get("UpdateList"));

            System.ComponentModel.IDataErrorInfo errors = (System.ComponentModel.IDataErrorInfo)page;
            set("EnableProfileName", true);
            set("ProfileName", "H");
            // A single-character name is accepted. A name that matches a stored firmware profile
            // is refused, and IsValidToMoveNext stays false while that error stands.
            Assert.Equal(string.Empty, errors["ProfileName"]);
            set("ProfileName", "HUU 2.0");
            Assert.Equal(string.Format(Resource("ProfileAlreadyExists"), "HUU 2.0"), errors["ProfileName"]);
            Assert.False((bool)pageType.GetMethod("IsValidToMoveNext").Invoke(page, null));
            set("ProfileName", "HUU 2.0 for C240");
            Assert.Equal(string.Empty, errors["ProfileName"]);
            Assert.True((bool)pageType.GetMethod("IsValidToMoveNext").Invoke(page, null));
        }

        [Fact]
        public void RaidProfileIsEditedInTheArrayBuilderAndSaved()
        {
            using (new ConsoleFolder())
            {
                // All profiles are deleted so the manager seeds a fresh sample, whose data becomes
                // a second RAID profile under another rule name.
                site.Wrapper.GetCalranexConfigurationProfileList()?.ForEach(p => site.Wrapper.DeleteCalranexConfigurationProfile(p.ProfileID));
                ProfileManagerViewModel manager = new ProfileManagerViewModel("16777220");
                // The text replacement depends on the sample's rule name, which is checked below
                // as the name the dialog shows.
                SaveProfile("Database RAID", ConfigurationProfileType.RAIDRule, manager.ConfigurationProfiles[0].ProfileData.Replace("Sample RAID 1 Configuration", "Database RAID"));
                manager = new ProfileManagerViewModel("16777220");
                CalranexConfigurationProfile sample = manager.ConfigurationProfiles.Single(p => p.ProfileName != "Database RAID");
                // Both the selected profile and its index are set, as the list view would set
                // them.
                manager.SelectedProfile = sample;
                manager.SelectedProfileIndex = manager.ConfigurationProfiles.IndexOf(sample);
                List<string> changed = new List<string>();
                sample.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

                List<string> otherNames = null;
                string shownRule = null;
                // RunOnUiThread comes from ArrayBuilderTests. Execute does not return while the
                // dialog is open, so a timer started just before polls every 50 ms for the visible
                // dialog and drives it.
                RunOnUiThread(() =>
                {
                    System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
                    timer.Tick += (sender, e) =>
                    {
                        ArrayBuilderDialog dialog = Application.OpenForms.OfType<ArrayBuilderDialog>().FirstOrDefault(f => f.Visible);
                        if (dialog == null)
                        {
                            return;
                        }
                        timer.Stop();
                        // The dialog's list of taken names holds only the other RAID profile, not
                        // the one being edited.
                        otherNames = dialog.RaidProfileNameList;
                        shownRule = dialog.RuleName;
                        // The name box and the OK handler are reached through reflection on their
                        // private members.
                        TextBox name = (TextBox)typeof(ArrayBuilderDialog).GetField("textBoxRuleName", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
                        name.Text = "Database RAID";
                        typeof(ArrayBuilderDialog).GetMethod("buttonOK_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dialog, new object[] { dialog, EventArgs.Empty });
                        // OK with a taken name keeps the dialog open. The second OK, with a free
                        // name, closes it and saves the profile.
                        Assert.True(dialog.Visible, "a taken name is refused");
                        name.Text = "Web RAID 1";
                        typeof(ArrayBuilderDialog).GetMethod("buttonOK_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dialog, new object[] { dialog, EventArgs.Empty });
                    };
                    timer.Start();
                    manager.EditProfile.Execute(null);
                    timer.Dispose();
                });

                Assert.Equal("Sample RAID 1 Configuration", shownRule);
                Assert.Equal(new[] { "Database RAID" }, otherNames);
                // The listed profile raises ProfileName when the dialog's new name is applied.
                Assert.Contains("ProfileName", changed);
                CalranexConfigurationProfile saved = site.Wrapper.GetCalranexConfigurationProfileList().Single(p => p.ProfileID == sample.ProfileID);
                Assert.Equal("Web RAID 1", saved.ProfileName);
                // The version is 1.0 after the Array Builder saves, while the seeded sample had
                // 2.0.
                Assert.Equal("1.0", saved.ProfileVersion);
                XmlDocument rule = new XmlDocument();
                rule.LoadXml(saved.ProfileData);
                Assert.Equal("Web RAID 1", rule.SelectSingleNode("//ArrayConfigurationRule/RuleName").InnerText);
                // The saved rule carries vendor info and the RAID level of the sample's array.
                Assert.Equal("Calranex", rule.SelectSingleNode("/ArrayConfigurationFile/VendorInfo/Name").InnerText);
                Assert.Equal("1", Attr(rule, "//Array", "RaidLevel"));
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Saves a version 2.0 profile through the site wrapper and fails the test if the save is
        /// refused. Callers use the returned object's ProfileID and ProfileData.
        /// </summary>
        private CalranexConfigurationProfile SaveProfile(string name, ConfigurationProfileType type, string data)
        {
            CalranexConfigurationProfile profile = new CalranexConfigurationProfile { ProfileName = name, ProfileType = type, ProfileData = data, ProfileVersion = "2.0", ProfileExtraData = string.Empty };
            Assert.True(site.Wrapper.SaveCalranexConfigurationProfile(profile));
            return profile;
        }

        /// <summary>A server discovered with its controller at the stand-in's address and port.</summary>
        private string ImportServer(Controller controller, string serial)
        {
            // The model is the same for every import, and only the serial changes.
            return site.Import(serial, "UCSC-C240-M3S", controller.Address, controller.Port.ToString());
        }

        /// <summary>The default VIC profile with its adapter in slot 1 and a copy of it in slot 2.</summary>
        private static string TwoAdapterProfile()
        {
            XmlDocument profile = new XmlDocument();
            profile.LoadXml(Resource("VIC_Config"));
            XmlElement first = (XmlElement)profile.SelectSingleNode("//adaptorUnit");
            first.SetAttribute("pciSlot", "1");
            XmlElement second = (XmlElement)first.CloneNode(true);
            second.SetAttribute("pciSlot", "2");
            // The copy gets its own uniqueIndex as well as its own slot, so the two adapters
            // differ in both.
            second.SetAttribute("uniqueIndex", "2");
            first.ParentNode.AppendChild(second);
            return profile.OuterXml;
        }

        /// <summary>
        /// Fails with the XPath as the message when no element matches. An attribute that is absent
        /// reads as an empty string, as XmlElement.GetAttribute returns.
        /// </summary>
        private static string Attr(XmlNode context, string xpath, string name)
        {
            XmlElement element = (XmlElement)context.SelectSingleNode(xpath);
            Assert.True(element != null, xpath);
            return element.GetAttribute(name);
        }

        private static string Resource(string name)
        {
            // Expected messages come from the product's resource set, so the tests compare against
            // the same text the view models format.
            return new ResourceManager("Calranex.Integration.ProfilesManager.Properties.Resources", typeof(ProfileManagerViewModel).Assembly).GetString(name);
        }

        /// <summary>
        /// The console's extension folder beside the running program (<c>../XmlStorage/Extensions/Calranex/IMC</c>), where the
        /// Profiles Manager reads the default BIOS profile and the Array Builder's capability file: the product's data files
        /// are put there for the test and removed afterwards.
        /// </summary>
        private sealed class ConsoleFolder : IDisposable
        {
            /// <summary>
            /// Root of the storage folder, one level above the running program's folder.
            /// </summary>
            private readonly string root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "..", "XmlStorage"));
            /// <summary>
            /// Records whether this instance made the root, so Dispose deletes only a folder it
            /// created. Files copied into an existing folder stay after the test.
            /// </summary>
            private readonly bool created;

            public ConsoleFolder()
            {
                created = !Directory.Exists(root);
                DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                // Walks up from the test output folder until it reaches the one that holds the
                // Profiles Manager project under src.
                while (!Directory.Exists(Path.Combine(dir.FullName, "src", "Calranex.Integration.ProfilesManager")))
                {
                    dir = dir.Parent;
                }
                string source = Path.Combine(dir.FullName, "src", "Calranex.Integration.ProfilesManager", "XmlStorage", "Extensions", "Calranex", "IMC");
                string target = Path.Combine(root, "Extensions", "Calranex", "IMC");
                Directory.CreateDirectory(target);
                foreach (string file in Directory.GetFiles(source))
                {
                    // Copies every data file with overwrite on, so a file left by an earlier run
                    // is replaced.
                    File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
                }
            }

            public void Dispose()
            {
                if (created)
                {
                    Directory.Delete(root, true);
                }
            }
        }

        #endregion
    }
}
