/*
 * Integration tests run the kit's installer as a separate Mono process against a freshly built
 * site folder. They then check what it left behind: the site's queryable objects, the console's
 * action and form files, the dialog help file and the boot image. KitSite builds that folder,
 * imports its registry values, captures a Windows PE image and connects a WqlConnectionManager to
 * it. InstalledKit installs Install.xml once for the class fixture that IntegrationKitTests
 * shares. Every KitSite sets the process-wide CONFIGMGR_STUB_DIR to its own Root, so tests that
 * build their own site set it back to the shared site's Root when they finish.
 * IntegrationKitHelperTests call the kit's utility methods directly, and one of them uses its own
 * store folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Xml;
using Microsoft.ConfigurationManagement.IntegrationDevelopmentKit;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Xunit;

namespace Calranex.Integration.Tests
{
    /// <summary>
    /// A site server as the integration kit's installer finds it: the stand-in site of this machine (store in a temp folder),
    /// the registry values the engine reads (Mono's file registry), the site's installation folder holding the kit's content,
    /// the console folder, a WAIK with the imagex, dism and peimg stand-ins and a Windows PE image, and the MOF compiler
    /// where the engine looks for it under Mono (/wbem).
    /// </summary>
    public sealed class KitSite : IDisposable
    {
        /// <summary>
        /// Source folder for everything copied into a site: reg.exe, cmd.exe, imagex, dism, peimg,
        /// the installer executable and the Components folder with its content and configuration
        /// files.
        /// </summary>
        private static readonly string TestDir = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// True only when this instance created /wbem, so Dispose removes the folder only if it was
        /// not there before.
        /// </summary>
        private readonly bool createdWbem;
        /// <summary>
        /// Set from whether "/" plus the host name existed at construction; Dispose deletes that
        /// folder only when it was absent then and is present afterwards.
        /// </summary>
        private readonly bool createdShare;

        /// <summary>
        /// Defaults to a 6.1 WAIK, which services images with dism rather than peimg.
        /// </summary>
        public KitSite() : this("6.1.7600.16385")
        {
        }

        /// <param name="waikVersion">The WAIK's version (its ComponentStudio key): 6.1 services images with dism, 6.0 with peimg.</param>
        public KitSite(string waikVersion)
        {
            // The first eight hex digits of a new GUID keep sites apart, for example
            // "calranex-kit-1a2b3c4d", so the shared site and the per-test fresh sites never share
            // files.
            Root = Path.Combine(Path.GetTempPath(), "calranex-kit-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            // The host name is used as the registry's Site Server, in the store file name
            // (lowercased plus ".site.xml") and in the "/" plus host folder that Dispose may
            // remove.
            Server = Dns.GetHostName();
            // Work must exist before any Run call, because Run uses it as the working directory of
            // every child process.
            Work = Directory.CreateDirectory(Path.Combine(Root, "work")).FullName;
            foreach (string program in new[] { "reg.exe", "cmd.exe" })
            {
                // No overwrite is needed because Work was just created empty.
                File.Copy(Path.Combine(TestDir, program), Path.Combine(Work, program));
            }
            // The content goes under root/site/Calranex because "Installation Directory" points at
            // root\site, so configuration paths relative to ConfigMgrLocalInstallDir such as
            // \Calranex\Mof resolve into this copy.
            CopyDirectory(Path.Combine(TestDir, "Components", "Content"), Path.Combine(Root, "site", "Calranex"));
            // Both console storage folders must already exist: Other holds the help file, and
            // Extensions is where the Actions and Forms files are written.
            Directory.CreateDirectory(Path.Combine(Root, "AdminUI", "XmlStorage", "Other"));
            Directory.CreateDirectory(Path.Combine(Root, "AdminUI", "XmlStorage", "Extensions"));
            // The help file starts with one unrelated entry, so tests can check that installing
            // keeps it and that uninstalling restores exactly this text.
            File.WriteAllText(HelpFile, "<AllDialogsHelpInfo><HelpInfo><DialogID>Microsoft.ConfigurationManagement.AdminConsole.OsdCommon.DriverDialog</DialogID><HelpID>1000</HelpID></HelpInfo></AllDialogsHelpInfo>");

            // This is the WAIK layout the boot image build reads: imagex under x86, dism under
            // x86\Servicing, peimg and the amd64 feature-pack cabs under PETools.
            string waik = Path.Combine(Root, "waik", "Tools");
            Directory.CreateDirectory(Path.Combine(waik, "Servicing"));
            Directory.CreateDirectory(Path.Combine(waik, "x86", "Servicing"));
            Directory.CreateDirectory(Path.Combine(waik, "PETools", "amd64", "WinPE_FPs"));
            File.Copy(Path.Combine(TestDir, "imagex.exe"), Path.Combine(waik, "x86", "imagex.exe"));
            File.Copy(Path.Combine(TestDir, "dism.exe"), Path.Combine(waik, "x86", "Servicing", "dism.exe"));
            File.Copy(Path.Combine(TestDir, "peimg.exe"), Path.Combine(waik, "PETools", "peimg.exe"));
            foreach (string package in new[] { "WinPE-Scripting", "WinPE-WMI" })
            {
                // Each cab holds only its own name; the boot image test expects a matching .mum
                // entry per cab in the built image.
                File.WriteAllText(Path.Combine(waik, "PETools", "amd64", "WinPE_FPs", package + ".cab"), package);
            }
            // A minimal PE tree holding only a SYSTEM hive in .reg text form; the boot image test
            // later reads this hive back after the kit's registry entries are merged in.
            string pe = Path.Combine(Root, "pe");
            Directory.CreateDirectory(Path.Combine(pe, "Windows", "system32", "config"));
            File.WriteAllText(Path.Combine(pe, "Windows", "system32", "config", "SYSTEM"), "Windows Registry Editor Version 5.00\r\n");
            // The image is captured as winpe.wim under the name that the boot image test looks for
            // in wim.xml; a nonzero exit code fails the constructor and so the whole fixture.
            Assert.Equal(0, Run(Path.Combine(waik, "x86", "imagex.exe"), "/capture \"" + pe + "\" \"" + Path.Combine(waik, "PETools", "amd64", "winpe.wim") + "\" \"Microsoft Windows PE (amd64)\" /arch:amd64"));

            // .reg strings need escaped backslashes, so slashes become backslashes and each
            // backslash is then doubled, for example "/tmp/calranex-kit-ab" becomes
            // \\tmp\\calranex-kit-ab in the file.
            string win = Root.Replace('/', '\\').Replace("\\", "\\\\");
            // Site code CAL is what later shows up as site_CAL in the MOF and SMS_CAL in the boot
            // image path; the ComponentStudio key name is the WAIK version, which is the only
            // value the boot image theory varies.
            File.WriteAllText(Path.Combine(Root, "site.reg"), "Windows Registry Editor Version 5.00\r\n\r\n" +
                "[HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\SMS\\Identification]\r\n\"Site Server\"=\"" + Server + "\"\r\n\"Site Code\"=\"CAL\"\r\n" +
                "\"Installation Directory\"=\"" + win + "\\\\site\"\r\n\r\n" +
                "[HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\SMS\\Setup]\r\n\"UI Installation Directory\"=\"" + win + "\\\\AdminUI\"\r\n\r\n" +
                "[HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\ComponentStudio\\" + waikVersion + "]\r\n\"ServicingPath\"=\"" + win + "\\\\waik\\\\Tools\\\\Servicing\"\r\n");
            // reg.exe runs under Mono with MONO_REGISTRY_PATH set to root/registry, so these
            // values land in this site's own file registry and not in any other site's.
            Assert.Equal(0, Run(Path.Combine(Work, "reg.exe"), "import \"" + Path.Combine(Root, "site.reg") + "\""));

            // mofcomp.exe is looked for at /wbem; an existing copy is left alone, and Dispose
            // deletes the folder only when this instance made it.
            createdWbem = !File.Exists("/wbem/mofcomp.exe");
            if (createdWbem)
            {
                Directory.CreateDirectory("/wbem");
                foreach (string file in new[] { "mofcomp.exe", "Microsoft.ConfigurationManagement.ManagementProvider.dll" })
                {
                    // Overwrite is allowed because a partly filled /wbem may be left from an
                    // earlier run that could not clean up.
                    File.Copy(Path.Combine(TestDir, file), Path.Combine("/wbem", file), true);
                }
            }
            createdShare = !Directory.Exists("/" + Server);
            // This process needs the same variable as the child processes, and it must be set
            // before Connect so the connection reaches this site's store.
            Environment.SetEnvironmentVariable("CONFIGMGR_STUB_DIR", Root);
            // An empty named-values dictionary is passed; the connection is kept open for the
            // lifetime of the site and used by Query and by the tests.
            Connection = new WqlConnectionManager(new SmsNamedValuesDictionary());
            Connection.Connect(Server);
        }

        public string Root { get; private set; }

        public string Server { get; private set; }

        /// <summary>The installer's current directory (reg.exe, cmd.exe, its record of installed components).</summary>
        public string Work { get; private set; }

        public WqlConnectionManager Connection { get; private set; }

        public string HelpFile
        {
            // Seeded in the constructor and rewritten by installs; tests reload it to compare
            // HelpID entries.
            get { return Path.Combine(Root, "AdminUI", "XmlStorage", "Other", "dialogshelpinfo.xml"); }
        }

        public string Extensions
        {
            // Root of the Actions and Forms files; after an uninstall no .xml file may remain
            // anywhere below it.
            get { return Path.Combine(Root, "AdminUI", "XmlStorage", "Extensions"); }
        }

        /// <summary>Runs examples/Installer's components action on a configuration file of Components/; returns its output.</summary>
        public string Install(string configuration, int expectedExitCode = 0)
        {
            string output;
            // Path.Combine returns its second argument unchanged when that argument is absolute,
            // so tests can pass configuration files they wrote under Root, such as TwoMofs.xml, as
            // well as names inside Components.
            int exitCode = Run(Path.Combine(TestDir, "Calranex.Integration.Installer.exe"),
                "components \"" + Path.Combine(TestDir, "Components", configuration) + "\" \"" + Root + "\"", out output);
            // The combined stdout and stderr text is the assertion message, so a failing install
            // shows the installer's own output.
            Assert.True(exitCode == expectedExitCode, output);
            return output;
        }

        public List<IResultObject> Query(string wql)
        {
            // The results are copied into a list so callers can count them, run Assert.Single and
            // search them more than once without running the query again.
            List<IResultObject> found = new List<IResultObject>();
            foreach (IResultObject item in Connection.QueryProcessor.ExecuteQuery(wql))
            {
                found.Add(item);
            }
            return found;
        }

        /// <summary>The site's objects as text (class and properties), to compare whole sites.</summary>
        public List<string> Objects()
        {
            XmlDocument store = new XmlDocument();
            // The store file is named after the lowercased host name, for example
            // "myhost.site.xml"; each Instance becomes "Class:InnerXml", sorted so that creation
            // order does not affect a before-and-after comparison.
            store.Load(Path.Combine(Root, Server.ToLowerInvariant() + ".site.xml"));
            return store.SelectNodes("/Site/Instance").Cast<XmlElement>().Select(i => i.GetAttribute("Class") + ":" + i.InnerXml).OrderBy(s => s).ToList();
        }

        private int Run(string program, string arguments)
        {
            string output;
            // Used by the constructor, which only needs the exit code.
            return Run(program, arguments, out output);
        }

        private int Run(string program, string arguments, out string output)
        {
            // Every program is run through mono; only the program path is quoted here, so callers
            // must quote any path in their arguments themselves.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + program + "\" " + arguments)
            {
                WorkingDirectory = Work, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            };
            // MONO_IOMAP=all makes Mono map Windows-style backslash paths and mismatched letter
            // case onto the Unix file system, which the installer's Windows paths rely on.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(Root, "registry");
            start.EnvironmentVariables["CONFIGMGR_STUB_DIR"] = Root;
            // Setting TMPDIR to Root keeps the child processes' temporary files inside Root, so
            // Dispose deletes them with the site.
            start.EnvironmentVariables["TMPDIR"] = Root;
            using (Process process = Process.Start(start))
            {
                // stderr is read asynchronously while stdout is read to its end; reading both
                // pipes in turn could hang if the child filled the unread one. stderr text is
                // appended after stdout.
                string error = process.StandardError.ReadToEndAsync().Result;
                output = process.StandardOutput.ReadToEnd() + error;
                // Both streams have ended by this point; waiting for exit ensures that ExitCode is
                // available.
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        private static void CopyDirectory(string source, string target)
        {
            // A recursive copy: files first, then each subfolder into a target folder of the same
            // name. It is used only on a freshly created target, so File.Copy never meets an
            // existing file.
            Directory.CreateDirectory(target);
            foreach (string file in Directory.GetFiles(source))
            {
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)));
            }
            foreach (string directory in Directory.GetDirectories(source))
            {
                CopyDirectory(directory, Path.Combine(target, Path.GetFileName(directory)));
            }
        }

        public void Dispose()
        {
            try
            {
                // Root is deleted first, then /wbem and the host-name folder, each only if this
                // instance created it; an IOException during cleanup does not fail the test.
                Directory.Delete(Root, true);
                if (createdWbem)
                {
                    Directory.Delete("/wbem", true);
                }
                if (createdShare && Directory.Exists("/" + Server))
                {
                    Directory.Delete("/" + Server, true);
                }
            }
            catch (IOException)
            {
            }
        }
    }

    /// <summary>The kit's objects after examples/Installer ran Components/Install.xml on a site.</summary>
    public sealed class InstalledKit : IDisposable
    {
        /// <summary>
        /// xUnit creates one instance for the whole IntegrationKitTests class, so Install.xml runs
        /// once and every test reads the result of that single install.
        /// </summary>
        public InstalledKit()
        {
            Site = new KitSite();
            Site.Install("Install.xml");
        }

        public KitSite Site { get; private set; }

        public void Dispose()
        {
            // Runs after all tests in the class and removes the site folder and anything this site
            // created outside it.
            Site.Dispose();
        }
    }

    /// <summary>
    /// Tests share one installed site; the ones that install more on it (TwoMofs.xml,
    /// RootPackage.xml) only add objects, while uninstalling and other destructive checks use a
    /// KitSite of their own.
    /// </summary>
    public class IntegrationKitTests : IClassFixture<InstalledKit>
    {
        /// <summary>
        /// The two console node folders under Extensions/Actions that the install must each give a
        /// Calranex.Actions.xml.
        /// </summary>
        private const string ConsoleNode1 = "3fd01cd1-9e01-461e-92cd-94866b8d1f39";
        private const string ConsoleNode2 = "e76478a4-e8d4-4f32-a2d1-3b8c6dbd9bf4";
        private readonly KitSite site;

        public IntegrationKitTests(InstalledKit kit)
        {
            site = kit.Site;
            // xUnit builds a new instance for each test, so every test starts with
            // CONFIGMGR_STUB_DIR pointing at the shared site even if an earlier test built a fresh
            // KitSite.
            Environment.SetEnvironmentVariable("CONFIGMGR_STUB_DIR", site.Root);
        }

        private IResultObject Single(string wql)
        {
            // Fails the test unless the query returns exactly one object, and returns that object.
            return Assert.Single(site.Query(wql));
        }

        private int FolderOf(string instanceKey)
        {
            // Looks up the single container item for an object's key and returns its folder's
            // ContainerNodeID; an object in no folder, or in two, fails the lookup.
            return Single("Select * From SMS_ObjectContainerItem Where InstanceKey = '" + instanceKey + "'")["ContainerNodeID"].IntegerValue;
        }

        [Fact]
        public void TheInstallCompilesTheProductsMofWithTheSiteCodeIntoTheSite()
        {
            // IsQueryValid succeeding shows that the MOF classes were compiled into the site's
            // namespace.
            Assert.True(site.Connection.IsQueryValid("Select * From SMS_CalranexConfigurationProfile"));
            Assert.True(site.Connection.IsQueryValid("Select * From SMS_Calranex_UCS_Credentials"));
            // The checks run on the copy under the site's installation folder, so the install
            // rewrites this file in place and swaps the placeholder for the site code.
            string mof = File.ReadAllText(Path.Combine(site.Root, "site", "Calranex", "Mof", "CalranexIntegration.mof"));
            Assert.Contains("site_CAL", mof);
            Assert.DoesNotContain("REPLACESITECODE", mof);

            // a configuration with two MOF files compiles both
            File.WriteAllText(Path.Combine(site.Root, "site", "Calranex", "Mof", "Second.mof"), @"#pragma namespace(""\\\\.\\root\\sms\\site_CAL"") class SMS_CalranexSecondMof { [key] string Name; };");
            string mofEntry = "<ImportMofFile FileName=\"{0}\" Action=\"Create\"><Path IsRelative=\"true\" RelativeTo=\"ConfigMgrLocalInstallDir\">\\Calranex\\Mof</Path></ImportMofFile>";
            // Both entries share one template and differ only in FileName; the product MOF is
            // imported again on the shared site, which must not break the classes checked above.
            File.WriteAllText(Path.Combine(site.Root, "TwoMofs.xml"), "<InstallConfiguration>" + string.Format(mofEntry, "CalranexIntegration.mof") + string.Format(mofEntry, "Second.mof") + "</InstallConfiguration>");
            site.Install(Path.Combine(site.Root, "TwoMofs.xml"));
            Assert.True(site.Connection.IsQueryValid("Select * From SMS_CalranexSecondMof"));
        }

        [Fact]
        public void TheInstallAddsTheHelpEntriesOfBothDialogs()
        {
            XmlDocument help = new XmlDocument();
            help.Load(site.HelpFile);
            // The seeded entry keeps its HelpID, and the kit's two dialogs are added beside it.
            Assert.Equal("1000", help.SelectSingleNode("//HelpInfo[DialogID='Microsoft.ConfigurationManagement.AdminConsole.OsdCommon.DriverDialog']/HelpID").InnerText);
            Assert.Equal("4100", help.SelectSingleNode("//HelpInfo[DialogID='Calranex.Integration.ProfilesManager.ProfilesManager']/HelpID").InnerText);
            Assert.Equal("4200", help.SelectSingleNode("//HelpInfo[DialogID='Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.ArrayBuilderDialog']/HelpID").InnerText);
        }

        [Fact]
        public void TheInstallCreatesTheConsoleFoldersNestedAsConfigured()
        {
            List<IResultObject> folders = site.Query("Select * From SMS_ObjectContainerNode");
            // Four folders: the "Calranex" folder of ObjectType 2, "Calranex Tools" inside it, and
            // two more "Calranex" folders of ObjectTypes 23 and 25. The later installs on this
            // shared site add no folders.
            Assert.Equal(4, folders.Count);
            IResultObject packages = folders.Single(f => f["Name"].StringValue == "Calranex" && f["ObjectType"].IntegerValue == 2);
            IResultObject tools = folders.Single(f => f["Name"].StringValue == "Calranex Tools");
            Assert.Equal(packages["ContainerNodeID"].IntegerValue, tools["ParentContainerNodeID"].IntegerValue);
            // The types are sorted before comparing, so the check does not depend on the order in
            // which the folders were created.
            Assert.Equal(new[] { 23, 25 }, folders.Where(f => f["Name"].StringValue == "Calranex" && f["ObjectType"].IntegerValue != 2).Select(f => f["ObjectType"].IntegerValue).OrderBy(t => t));
        }

        [Fact]
        public void TheInstallCreatesTheSoftwarePackageInItsFolder()
        {
            IResultObject package = Single("Select * From SMS_Package Where Name = 'Calranex Server Tools'");
            Assert.Equal("Calranex", package["Manufacturer"].StringValue);
            Assert.Equal("1.0", package["Version"].StringValue);
            // The source path is stored with Windows backslashes; turning them into slashes lets
            // the test process check that the folder exists.
            Assert.True(Directory.Exists(package["PkgSourcePath"].StringValue.Replace('\\', '/')));
            Assert.Equal(Single("Select * From SMS_ObjectContainerNode Where Name = 'Calranex Tools'")["ContainerNodeID"].IntegerValue, FolderOf(package["PackageID"].StringValue));

            // a package without a folder stays in the root and the kit's record holds it as a package
            File.WriteAllText(Path.Combine(site.Root, "RootPackage.xml"), "<InstallConfiguration><Packages><SWDPackage ID=\"PackageRootTools\" Action=\"Create\"><Name>Calranex Root Tools</Name><Version>1.0</Version>" +
                "<PkgSourcePath IsRelative=\"true\" RelativeTo=\"ConfigMgrLocalInstallDir\">\\Calranex\\Tools</PkgSourcePath></SWDPackage></Packages></InstallConfiguration>");
            site.Install(Path.Combine(site.Root, "RootPackage.xml"));
            XmlDocument record = new XmlDocument();
            record.Load(Path.Combine(site.Work, "_ComponentsInstalled.xml"));
            Assert.NotNull(record.SelectSingleNode("//Package[@ID='PackageRootTools']"));
        }

        [Fact]
        public void TheInstallImportsTheInfAndOemDriversIntoTheirCategoryDriverPackageAndFolder()
        {
            IResultObject category = Single("Select * From SMS_CategoryInstance Where LocalizedCategoryInstanceName = 'Calranex Rack Servers'");
            IResultObject driverPackage = Single("Select * From SMS_DriverPackage Where Name = 'Calranex Drivers x64'");
            // Drivers go to the ObjectType 25 folder and the driver package to the ObjectType 23
            // folder; exactly one folder of each type must exist.
            int driverFolder = Single("Select * From SMS_ObjectContainerNode Where ObjectType = 25")["ContainerNodeID"].IntegerValue;
            Assert.Equal(Single("Select * From SMS_ObjectContainerNode Where ObjectType = 23")["ContainerNodeID"].IntegerValue, FolderOf(driverPackage["PackageID"].StringValue));

            IResultObject nic = Single("Select * From SMS_Driver Where DriverINFFile = 'calnic.inf'");
            // The OEM driver is found by its txtsetup.oem file; its display name must come from
            // that file.
            IResultObject raid = Single("Select * From SMS_Driver Where DriverINFFile = 'txtsetup.oem'");
            Assert.Equal("Calranex RAID Controller", raid["LocalizedDisplayName"].StringValue);
            foreach (IResultObject driver in new[] { nic, raid })
            {
                Assert.True(driver["IsEnabled"].BooleanValue);
                Assert.Equal(new[] { category["CategoryInstance_UniqueID"].StringValue }, driver["CategoryInstance_UniqueIDs"].StringArrayValue);
                Assert.Equal(driverFolder, FolderOf(driver["CI_UniqueID"].StringValue));
                // Traces each driver to its package: CI_ID to ContentID through SMS_CIToContent,
                // then ContentID to PackageID through SMS_PackageToContent. Single also requires
                // exactly one content row per driver.
                int contentId = Single("Select * From SMS_CIToContent Where CI_ID = " + driver["CI_ID"].IntegerValue)["ContentID"].IntegerValue;
                Assert.Equal(driverPackage["PackageID"].StringValue, Single("Select * From SMS_PackageToContent Where ContentID = " + contentId)["PackageID"].StringValue);
            }
        }

        [Fact]
        public void TheInstallPutsBothConsoleActionsInOneFileUnderEachNodeAndWritesTheirForms()
        {
            // Assert.Equal compares sequences in order, so each node's file must list Profiles
            // Manager before Array Builder under one group named Calranex.
            foreach (string node in new[] { ConsoleNode1, ConsoleNode2 })
            {
                XmlDocument actions = new XmlDocument();
                actions.Load(Path.Combine(site.Extensions, "Actions", node, "Calranex.Actions.xml"));
                Assert.Equal("Calranex", actions.DocumentElement.GetAttribute("DisplayName"));
                Assert.Equal(new[] { "Calranex Profiles Manager", "Calranex Array Builder" },
                    actions.SelectNodes("/ActionDescription/ActionGroups/ActionDescription/@DisplayName").Cast<XmlNode>().Select(a => a.Value));
            }
            XmlDocument form = new XmlDocument();
            form.Load(Path.Combine(site.Extensions, "Forms", "CalranexArrayBuilder.xml"));
            Assert.Equal("SmsFormData", form.DocumentElement.LocalName);
            // The first child of SmsFormData carries the form's Id.
            Assert.Equal("CalranexArrayBuilder", ((XmlElement)form.DocumentElement.FirstChild).GetAttribute("Id"));
            Assert.True(File.Exists(Path.Combine(site.Extensions, "Forms", "CalranexProfilesManager.xml")));
        }

        [Fact]
        public void TheUninstallOfTheSameFileLeavesTheSiteAndTheConsoleAsTheyWere()
        {
            // Uninstalling would remove what other tests check, so this test builds its own site
            // and snapshots it before anything is installed.
            using (KitSite fresh = new KitSite())
            {
                List<string> before = fresh.Objects();
                string help = File.ReadAllText(fresh.HelpFile);
                fresh.Install("Install.xml");
                // Installing twice and then uninstalling once must still restore the snapshot, so
                // a repeated install must not leave objects that the uninstall misses.
                fresh.Install("Install.xml");
                Assert.NotEmpty(fresh.Objects());

                fresh.Install("Uninstall.xml");
                Assert.Equal(before, fresh.Objects());
                XmlDocument helpAfter = new XmlDocument();
                helpAfter.Load(fresh.HelpFile);
                // The seeded help text has no whitespace, and the file is loaded without
                // preserving whitespace, so OuterXml matches it only if the uninstall removed both
                // added entries and kept the original one; indentation added by the installer does
                // not matter.
                Assert.Equal(help, helpAfter.OuterXml);
                // Only .xml files must be gone; empty folders left under Extensions do not fail
                // the test.
                Assert.Empty(Directory.GetFiles(fresh.Extensions, "*.xml", SearchOption.AllDirectories));
            }
            // The fresh site pointed the process variable at its own Root; this points it back to
            // the shared site.
            Environment.SetEnvironmentVariable("CONFIGMGR_STUB_DIR", site.Root);
        }

        [Fact]
        public void HelpEntriesAreUpdatedAndRemoved()
        {
            using (KitSite fresh = new KitSite())
            {
                // Both kit dialogs are seeded with their installed IDs and the unrelated
                // DriverDialog entry is left out, so the count check below sees only the kit's
                // entries.
                File.WriteAllText(fresh.HelpFile, "<AllDialogsHelpInfo>" +
                    "<HelpInfo><DialogID>Calranex.Integration.ProfilesManager.ProfilesManager</DialogID><HelpID>4100</HelpID></HelpInfo>" +
                    "<HelpInfo><DialogID>Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.ArrayBuilderDialog</DialogID><HelpID>4200</HelpID></HelpInfo>" +
                    "</AllDialogsHelpInfo>");
                fresh.Install("HelpInfo.xml");
                XmlDocument help = new XmlDocument();
                help.Load(fresh.HelpFile);
                Assert.Equal("4101", Assert.Single(help.SelectNodes("//HelpInfo[DialogID='Calranex.Integration.ProfilesManager.ProfilesManager']/HelpID").Cast<XmlNode>()).InnerText);
                Assert.Empty(help.SelectNodes("//HelpInfo[DialogID='Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.ArrayBuilderDialog']"));
                // Two elements means a single HelpInfo (DialogID and HelpID) is left: the Profiles
                // Manager entry was updated in place rather than duplicated, and the Array Builder
                // entry was removed.
                Assert.Equal(2, help.SelectNodes("//HelpInfo/*").Count);
            }
            Environment.SetEnvironmentVariable("CONFIGMGR_STUB_DIR", site.Root);
        }

        /// <summary>
        /// The WAIK version selects the ComponentStudio registry key; per the KitSite constructor,
        /// 6.1 images are serviced with dism and 6.0 images with peimg.
        /// </summary>
        [Theory]
        [InlineData("6.1.7600.16385")]
        [InlineData("6.0.6001.18000")]
        public void TheBootImageIsMadeFromTheWaikImageWithTheKitsFilesRegistryAndDriverInjected(string waikVersion)
        {
            using (KitSite fresh = new KitSite(waikVersion))
            {
                fresh.Install("BootImage.xml");
                // Queries go to the fresh site's connection through the static overload, not to
                // the fixture's site.
                IResultObject image = Single(fresh, "Select * From SMS_BootImagePackage Where Name = 'Calranex Boot Image (x64)'");
                // The path is a UNC path to the SMS_ share named with site code CAL on this host.
                Assert.Equal("\\\\" + fresh.Server + "\\SMS_CAL\\OSD\\boot\\Calranex\\x64\\boot.wim", image["ImagePath"].StringValue);
                Assert.True(image["EnableLabShell"].BooleanValue);
                Assert.Equal(258, image["PackageType"].IntegerValue);
                Assert.True(image["SourceVersion"].IntegerValue > 0);
                IResultObject nic = Single(fresh, "Select * From SMS_Driver Where DriverINFFile = 'calnic.inf'");
                // The NIC driver must be referenced by this boot image through exactly one
                // SMS_BootImagePackage_DriverRef row.
                Assert.Equal(image["PackageID"].StringValue, Single(fresh, "Select * From SMS_BootImagePackage_DriverRef Where CI_ID = " + nic["CI_ID"].IntegerValue)["PkgID"].StringValue);
                // The boot image must sit in the single folder of ObjectType 19.
                Assert.Equal(Single(fresh, "Select * From SMS_ObjectContainerNode Where ObjectType = 19")["ContainerNodeID"].IntegerValue,
                    Single(fresh, "Select * From SMS_ObjectContainerItem Where InstanceKey = '" + image["PackageID"].StringValue + "'")["ContainerNodeID"].IntegerValue);

                string wim = Path.Combine(fresh.Root, "site", "OSD", "boot", "Calranex", "x64", "boot.wim");
                // The boot.wim built with the copied imagex is read as a zip archive: wim.xml
                // holds the image metadata, and image 1's files sit under "1/".
                using (ZipArchive archive = ZipFile.OpenRead(wim))
                {
                    Func<string, string> read = name => new StreamReader(archive.GetEntry("1/Windows/" + name).Open()).ReadToEnd();
                    Assert.Contains("<NAME>Microsoft Windows PE (amd64)</NAME>", new StreamReader(archive.GetEntry("wim.xml").Open()).ReadToEnd());
                    Assert.Contains("Calranex WinPE tools", read("system32/Calranex/calranex.cmd"));
                    // The SYSTEM hive is .reg text, so the kit's merged keys and values can be
                    // checked with Contains; dword 00000080 is 128.
                    string systemHive = read("system32/config/SYSTEM");
                    Assert.Contains("[ControlSet001\\Services\\CalNic\\Parameters]", systemHive);
                    Assert.Contains("\"WinPECacheThreshold\"=dword:00000080", systemHive);
                    Assert.NotNull(archive.GetEntry("1/Windows/system32/DriverStore/FileRepository/calnic.inf/calnic.inf"));
                    Assert.NotNull(archive.GetEntry("1/Windows/servicing/Packages/WinPE-Scripting.mum"));
                    Assert.NotNull(archive.GetEntry("1/Windows/servicing/Packages/WinPE-WMI.mum"));
                    // Both versions must add the feature packages; only a 6.0 WAIK leaves
                    // servicing/prep.done in the image, and 6.1 must not.
                    Assert.Equal(waikVersion.StartsWith("6.0"), archive.GetEntry("1/Windows/servicing/prep.done") != null);
                }
                // The intermediate temp.wim next to boot.wim must be removed once the build has
                // finished.
                Assert.False(File.Exists(Path.Combine(fresh.Root, "site", "OSD", "boot", "Calranex", "x64", "temp.wim")));
            }
            Environment.SetEnvironmentVariable("CONFIGMGR_STUB_DIR", site.Root);
        }

        /// <summary>
        /// Like the instance Single, but queries the given site's connection.
        /// </summary>
        private static IResultObject Single(KitSite other, string wql)
        {
            return Assert.Single(other.Query(wql));
        }
    }
    /// <summary>The kit's helpers other parts call: XML and operator helpers (Array Builder), programs and batch files, task sequences.</summary>
    public class IntegrationKitHelperTests
    {
        [Fact]
        public void OperatorNamesTurnIntoDistinctTextsAndBack()
        {
            // All 22 operator names; every name must map to a text unique ignoring case, and that
            // text must map back to exactly the same name.
            string[] names = { "BeginsWith", "Between", "Contains", "EndsWith", "Equals", "GreaterThan", "LessThan", "NotEquals", "OneOf", "Matches",
                "AllOf", "NoneOf", "GreaterEquals", "LessEquals", "NotBeginsWith", "NotEndsWith", "NotContains", "NotMatches", "IsNull", "AtLeast", "Exactly", "Other" };
            List<string> texts = names.Select(IntegrationKitUtilities.GetLocalizedOperator).ToList();
            Assert.Equal(names.Length, texts.Distinct(StringComparer.OrdinalIgnoreCase).Count());
            Assert.Equal(names, texts.Select(IntegrationKitUtilities.ConvertLocalizedOperatorToEnumString));
            // "atleast" differs from "AtLeast" only in case, so the lookup ignores case. Unknown
            // input gives null one way and an empty string the other.
            Assert.Equal("at least", IntegrationKitUtilities.GetLocalizedOperator("atleast"));
            Assert.Null(IntegrationKitUtilities.GetLocalizedOperator("Unknown"));
            Assert.Equal(string.Empty, IntegrationKitUtilities.ConvertLocalizedOperatorToEnumString("unknown"));
        }

        [Fact]
        public void XmlHelpersReadAndWriteRuleXml()
        {
            XmlDocument rule = new XmlDocument();
            rule.LoadXml("<Rule Name=\"r\"><Array Level=\"1\"><Disk Slot=\"1\" /><Disk Slot=\"2\" /></Array><Description /></Rule>");
            XmlNode array = IntegrationKitUtilities.GetXmlNode(rule, "//Array");
            Assert.Equal("1", IntegrationKitUtilities.GetXmlAttribute(array, "Level"));
            // Missing attributes give null, and so does an element with no attributes at all, such
            // as Description.
            Assert.Null(IntegrationKitUtilities.GetXmlAttribute(array, "Size"));
            Assert.Null(IntegrationKitUtilities.GetXmlAttribute(IntegrationKitUtilities.GetXmlNode(rule, "//Description"), "Text"));
            Assert.Equal(2, IntegrationKitUtilities.GetXmlNodeList(array, "./Disk").Count);
            // A query with no matches gives null rather than an empty node list; the same holds
            // for GetXmlNodeValue on an empty element.
            Assert.Null(IntegrationKitUtilities.GetXmlNodeList(rule, "//Controller"));
            Assert.Null(IntegrationKitUtilities.GetXmlNodeValue(rule.DocumentElement, "./Description"));

            // SetXmlAttribute overwrites an existing attribute and appends a missing one after the
            // existing ones, as the expected Level-then-Size order shows.
            IntegrationKitUtilities.SetXmlAttribute(array, "Level", "5");
            IntegrationKitUtilities.SetXmlAttribute(array, "Size", "100");
            IntegrationKitUtilities.SetXmlAttribute(IntegrationKitUtilities.GetXmlNode(rule, "//Description"), "Text", "data");
            Assert.Equal("<Array Level=\"5\" Size=\"100\"><Disk Slot=\"1\" /><Disk Slot=\"2\" /></Array>", IntegrationKitUtilities.GetXmlNode(rule.DocumentElement, "./Array").OuterXml);
            // The node value is the element's child markup, not its text.
            Assert.Equal("<Disk Slot=\"1\" /><Disk Slot=\"2\" />", IntegrationKitUtilities.GetXmlNodeValue(rule.DocumentElement, "./Array"));
            // FormatXml indents nested elements by two spaces; carriage returns are removed so the
            // check passes with either newline style.
            Assert.Contains("\n  <Array", IntegrationKitUtilities.FormatXml(rule).Replace("\r", ""));
            // The expected text is built with the same DateTime's "zzz" offset, so the check holds
            // in any time zone: local time to the second, then the offset.
            Assert.Equal("2011-03-14T09:26:53" + new DateTime(2011, 3, 14, 9, 26, 53).ToString("zzz"), IntegrationKitUtilities.GetXsdDateTime(new DateTime(2011, 3, 14, 9, 26, 53)));
        }

        [Fact]
        public void ProgramsAndBatchFilesRunWithTheirOutputAndExitCode()
        {
            string testDir = AppDomain.CurrentDomain.BaseDirectory;
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "calranex-run-" + Guid.NewGuid().ToString("N").Substring(0, 8))).FullName;
            string current = Directory.GetCurrentDirectory();
            try
            {
                string output;
                // Reading a missing wim makes imagex exit with 1, and the wim's name appears in
                // the part of the output after the "StdError" marker.
                Assert.Equal(1, RunCommandLine.RunExe(Path.Combine(testDir, "imagex.exe"), dir, "/info \"missing.wim\"", 30, out output));
                Assert.Contains("missing.wim", output.Substring(output.IndexOf("StdError", StringComparison.Ordinal)));
                // A program path that does not exist raises ArgumentException rather than
                // returning an exit code.
                Assert.Throws<ArgumentException>(() => RunCommandLine.RunExe(Path.Combine(dir, "none.exe"), dir, "", 30, out output));

                // The command interpreter is taken from the system folder: the current directory under Mono
                File.WriteAllText(Path.Combine(dir, "raid.bat"), "@echo off\r\necho Configuring %1 on %2\r\nexit /b 3\r\n");
                Directory.SetCurrentDirectory(testDir);
                // "exit /b 3" sets the batch file's exit code to 3, and %1 and %2 take RAID5 and
                // FCH1234 from the argument string.
                Assert.Equal(3, RunCommandLine.RunBat(Path.Combine(dir, "raid.bat"), dir, "RAID5 FCH1234", 30, out output));
                Assert.Contains("Configuring RAID5 on FCH1234", output);
            }
            finally
            {
                // The current directory is restored and the temporary folder removed even when an
                // assertion fails.
                Directory.SetCurrentDirectory(current);
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ATaskSequenceMadeFromXmlGetsAGroupAStepAndAConditionAndIsReadBackFromItsPackage()
        {
            string storeDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "calranex-ts-" + Guid.NewGuid().ToString("N").Substring(0, 8))).FullName;
            // The store folder's name doubles as the server name, for example
            // "calranex-ts-1a2b3c4d", and the variable is set before Connect so the connection
            // reaches that folder.
            string server = Path.GetFileName(storeDir);
            Environment.SetEnvironmentVariable("CONFIGMGR_STUB_DIR", storeDir);
            try
            {
                WqlConnectionManager connection = new WqlConnectionManager(new SmsNamedValuesDictionary());
                connection.Connect(server);
                XmlDocument xml = new XmlDocument();
                xml.LoadXml("<SmsTaskSequencePackage><SequenceData><sequence version=\"3.00\"><group name=\"Prepare\" description=\"\">" +
                    "<step type=\"SMS_TaskSequence_RunCommandLineAction\" name=\"Inventory\" description=\"\"><action>inventory.cmd</action>" +
                    "<defaultVarList><variable name=\"CommandLine\" property=\"CommandLine\">inventory.cmd</variable></defaultVarList></step>" +
                    "</group></sequence></SequenceData></SmsTaskSequencePackage>");
                // Builds an SMS_TaskSequence from the SequenceData element; the imported "Prepare"
                // group becomes its first step.
                IResultObject sequence = IntegrationKitUtilities.CreateTaskSequenceFromXml(connection, xml);
                Assert.Equal("SMS_TaskSequence", sequence.ObjectClass);

                // A RAID step under a condition, in a group of its own, after the imported group
                IntegrationKitUtilities utilities = new IntegrationKitUtilities();
                // The embedded sequence only holds the new command-line step: AddCommandLineAction
                // adds it to the sequence's Steps, and it is taken back out at index 0.
                IResultObject raid = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence");
                Assert.NotNull(utilities.AddCommandLineAction(connection, raid, "Configure RAID", "Array Builder rule", "raid.cmd RAID5", true, false));
                IResultObject step = raid.GetArrayItems("Steps")[0];
                // Arguments come in the order variable, value, operator, while the stored operand
                // reads back as Variable, Operator and Value.
                Assert.NotNull(utilities.AddVariableCondition(connection, step, "_SMSTSMake", "Calranex", "equals"));
                List<IResultObject> steps = sequence.GetArrayItems("Steps");
                // The group returned for the step is appended after the imported group, and the
                // list is written back with SetArrayItems so the sequence holds it.
                steps.AddRange(IntegrationKitUtilities.AddStepToGroup(connection, step, "Calranex", "Calranex servers", true, false));
                sequence.SetArrayItems("Steps", steps);

                IResultObject package = IntegrationKitUtilities.CreateTaskSequencePackage(connection);
                package["Name"].StringValue = "Deploy Calranex";
                // The returned package is the one used for all reading back below.
                IResultObject saved = IntegrationKitUtilities.AddTaskSequenceToPackage(connection, package, sequence);
                Assert.Equal("Deploy Calranex", saved["Name"].StringValue);

                IResultObject readBack = IntegrationKitUtilities.GetTaskSequenceFromTSPackage(connection, saved);
                List<IResultObject> groups = readBack.GetArrayItems("Steps");
                // The order is preserved: the imported group first, then the Calranex group
                // holding only the RAID step with its command line and single condition operand.
                Assert.Equal(new[] { "Prepare", "Calranex" }, groups.Select(g => g["Name"].StringValue));
                IResultObject readStep = Assert.Single(groups[1].GetArrayItems("Steps"));
                Assert.Equal("raid.cmd RAID5", readStep["CommandLine"].StringValue);
                IResultObject condition = Assert.Single(readStep.GetSingleItem("Condition").GetArrayItems("Operands"));
                Assert.Equal(new[] { "_SMSTSMake", "equals", "Calranex" }, new[] { condition["Variable"].StringValue, condition["Operator"].StringValue, condition["Value"].StringValue });
                Assert.Equal("inventory.cmd", groups[0].GetArrayItems("Steps")[0]["CommandLine"].StringValue);

                XmlDocument exported = IntegrationKitUtilities.ExportTaskSequenceXml(connection, saved);
                // The export nests the condition under the step as condition/expression, with the
                // variable name in a variable element whose name attribute is Variable.
                Assert.Equal("_SMSTSMake", exported.SelectSingleNode("//group[@name='Calranex']/step[@name='Configure RAID']/condition/expression/variable[@name='Variable']").InnerText);
            }
            finally
            {
                // Removes the store folder, then the folder named after the server if it exists,
                // even when an assertion fails.
                Directory.Delete(storeDir, true);
                if (Directory.Exists("/" + server))
                {
                    Directory.Delete("/" + server, true);
                }
            }
        }
    }
}
