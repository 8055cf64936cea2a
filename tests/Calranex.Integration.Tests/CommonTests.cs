/*
 * Exercises the static helpers of Utilities directly, with no controller involved: address, range
 * and subnet checks, site-code encryption, MAC and WWN conversion, property restriction checks,
 * reading an upgrade ISO's table of contents, driver zip handling, running external programs and
 * filtering an image list out of an XML reply. The files a test needs are written into a new temp
 * folder from NewFolder, so tests running side by side never share files. The validators report
 * success as an empty string or a non-null result, and failure as a non-empty message or null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Calranex.Imc;
using Calranex.Integration.Common;
using Calranex.Integration.Types;
using DiscUtils.Iso9660;
using Ionic.Zip;
using Xunit;

namespace Calranex.Integration.Tests
{
    public class CommonTests
    {
        [Fact]
        public void IpAddressesRangesAndSubnetsAreValidated()
        {
            // Success is string.Empty and failure is a message; an empty input, a loopback address
            // and an address ending in .255 are all expected to be rejected.
            Assert.Equal(string.Empty, Utilities.ValidateIPAddress("10.1.2.3"));
            Assert.NotEmpty(Utilities.ValidateIPAddress(""));
            Assert.NotEmpty(Utilities.ValidateIPAddress("127.0.0.1"));
            Assert.NotEmpty(Utilities.ValidateIPAddress("10.1.2.255"));
            // A range must run upward: 3-9 passes and 9-3 fails. A range that moves from 10.1.2.x
            // into 10.1.3.x is also expected to fail.
            Assert.Equal(string.Empty, Utilities.ValidateIpRange("10.1.2.3-10.1.2.9"));
            Assert.NotEmpty(Utilities.ValidateIpRange("10.1.2.9-10.1.2.3"));
            Assert.NotEmpty(Utilities.ValidateIpRange("10.1.2.3-10.1.3.9"));
            // The first argument is a last octet to end at, counted from the given start. 20 after
            // .3 passes, while 2 lies below .3 and fails, as does an empty value.
            Assert.Equal(string.Empty, Utilities.ValidateToAddress("20", "10.1.2.3"));
            Assert.NotEmpty(Utilities.ValidateToAddress("2", "10.1.2.3"));
            Assert.NotEmpty(Utilities.ValidateToAddress("", "10.1.2.3"));

            string error;
            Dictionary<string, object> ips = Utilities.ValidateIPCombination("10.1.2.3,10.1.2.10-10.1.2.12", out error);
            Assert.Equal(string.Empty, error);
            Assert.Equal(new[] { "10.1.2.3", "10.1.2.10", "10.1.2.11", "10.1.2.12" }, ips.Keys.ToArray());
            // A trailing comma leaves an empty entry, and the whole combination then fails with
            // null and a message in error.
            Assert.Null(Utilities.ValidateIPCombination("10.1.2.3,", out error));
            Assert.NotEmpty(error);

            ips = Utilities.ValidateSubnetMaskCombination("192.168.5.1", "255.255.255.252", out error);
            Assert.Equal(new[] { "192.168.5.1", "192.168.5.2" }, ips.Keys.ToArray());
            Assert.Null(Utilities.ValidateSubnetMaskCombination("192.168.0.1", "255.255.0.0", out error));
            Assert.NotEmpty(error);

            Assert.Equal(3, Utilities.GenerateAddressListFromRange("10.0.0.7", "9").Count);
            Assert.Null(Utilities.GenerateAddressListFromRange("10.0.0.7", "3"));
            Assert.Null(Utilities.GenerateAddressListFromRange("", "3"));
        }

        [Fact]
        public void PasswordsAreEncryptedWithTheSiteCode()
        {
            // Encrypt must change the text, and Decrypt must reverse it only with the same site
            // code. Another code yields something other than the password, and input that is not
            // Base64 decodes to an empty string instead of throwing.
            string secret = Utilities.Encrypt("password", "CAL");
            Assert.NotEqual("password", secret);
            Assert.Equal("password", Utilities.Decrypt(secret, "CAL"));
            Assert.NotEqual("password", Utilities.Decrypt(secret, "XYZ"));
            Assert.Equal(string.Empty, Utilities.Decrypt("not base64!", "CAL"));
        }

        [Fact]
        public void MacAndWwnValuesConvertToNumbers()
        {
            // The colon-separated hex groups are read as one number, so 00:25:B5:00:00:0F is
            // 0x0025B500000F. Adding one carries the low byte from 0F to 10.
            long mac = Utilities.ConvertMacWwnWwpValueToLong("00:25:B5:00:00:0F");
            Assert.Equal(0x0025B500000FL, mac);
            // The pool type decides the output shape: a MAC pool prints six groups, while the WWNN
            // pool keeps all eight groups of the 64-bit value.
            Assert.Equal("00:25:B5:00:00:10", Utilities.ConvertLongToMacWwnWwpValue(mac + 1, ConfigurationPoolType.MacPool));
            long wwn = Utilities.ConvertMacWwnWwpValueToLong("20:00:00:25:B5:00:00:01");
            Assert.Equal("20:00:00:25:B5:00:00:02", Utilities.ConvertLongToMacWwnWwpValue(wwn + 1, ConfigurationPoolType.WwnnPool));
        }

        [Fact]
        public void PropertyValuesAreCheckedAgainstRestrictions()
        {
            string error;
            UcsPropertyRestriction valueSet = new UcsPropertyRestriction { ValueSet = new List<string> { "enabled", "disabled" }.AsReadOnly() };
            // A ValueSet restriction accepts only the listed values and reports the fixed text
            // checked below.
            Assert.True(Utilities.ValidatePropertyValue(valueSet, "enabled", out error));
            Assert.False(Utilities.ValidatePropertyValue(valueSet, "maybe", out error));
            Assert.Equal("Not a valid value.", error);

            // Pattern and MaxLength apply together: abc matches and fits, abcdef matches but
            // exceeds five characters, and an empty value fails with its own message.
            UcsPropertyRestriction pattern = new UcsPropertyRestriction { Pattern = "[a-z]+", MaxLength = 5 };
            Assert.True(Utilities.ValidatePropertyValue(pattern, "abc", out error));
            Assert.False(Utilities.ValidatePropertyValue(pattern, "abcdef", out error));
            Assert.False(Utilities.ValidatePropertyValue(pattern, "", out error));
            Assert.Equal("Value is Empty", error);

            // A Range entry is a low-high pair: 100 lies inside 1-4094, 5000 lies outside it, and
            // text that is not a number fails too.
            UcsPropertyRestriction range = new UcsPropertyRestriction { Range = new List<string> { "1-4094" }.AsReadOnly() };
            Assert.True(Utilities.ValidatePropertyValue(range, "100", out error));
            Assert.False(Utilities.ValidatePropertyValue(range, "5000", out error));
            Assert.False(Utilities.ValidatePropertyValue(range, "abc", out error));
        }

        [Fact]
        public void HuuImageTableOfContentsIsRead()
        {
            string dir = NewFolder();
            string iso = Path.Combine(dir, "huu.iso");
            // The table of contents lists BIOS twice, differing only in case. The checks below
            // expect the second entry to be dropped, which leaves two components.
            TOC toc = new TOC { ComponentList = new List<DeviceComponent> { new DeviceComponent { Name = "BIOS", Version = "2.0.3" }, new DeviceComponent { Name = "IMC", Version = "2.0(3d)" }, new DeviceComponent { Name = "bios", Version = "2.0.3" } } };
            // Joliet names keep the file names' case inside the image. The image holds the
            // serialized TOC and an index page whose appSubTitle span carries the model.
            CDBuilder builder = new CDBuilder { UseJoliet = true };
            builder.AddFile("TOC_SANLUIS1.XML", Encoding.UTF8.GetBytes(Utilities.Serialize(toc)));
            builder.AddFile("index.html", Encoding.UTF8.GetBytes("<html>\n<span id=\"appSubTitle\">UCS C220 M4</span>\n</html>\n"));
            builder.Build(iso);

            string model;
            List<DeviceComponent> components;
            // ValidateHUUISO reads the model from the index page span and the components from the
            // TOC file. It fails when ShareName names a folder that does not exist, even though
            // SharePath still points at the built ISO.
            Assert.True(Utilities.ValidateHUUISO(new ShareInformation { ShareName = dir, SharePath = iso }, out model, out components));
            Assert.Equal("UCS C220 M4", model);
            Assert.Equal(new[] { "BIOS", "IMC" }, components.Select(c => c.Name).ToArray());
            Assert.Equal(2, Utilities.GetDeviceComponentListFromHUU(iso).Count);
            Assert.False(Utilities.ValidateHUUISO(new ShareInformation { ShareName = Path.Combine(dir, "missing"), SharePath = iso }, out model, out components));
        }

        [Fact]
        public void DriverZipsAreValidatedAndExtracted()
        {
            string dir = NewFolder();
            string zipPath = Path.Combine(dir, "drivers.zip");
            DriverPackageInformation info = new DriverPackageInformation { PackageName = "Windows 2012 drivers", Version = "1.0", Manufacturer = "Calranex" };
            // The zip holds DriverPackageInfo.xml, which ValidateZipFile reads back into read. It
            // also holds one driver file in nested folders, used to show that extraction keeps the
            // folder layout.
            using (ZipFile zip = new ZipFile())
            {
                zip.AddEntry("DriverPackageInfo.xml", Utilities.Serialize(info));
                zip.AddEntry("drivers/net/net.inf", "[Version]");
                zip.Save(zipPath);
            }
            DriverPackageInformation read = null;
            // With the flag true, the package info is filled in and no message is returned; with
            // the flag false, the same file yields a message.
            Assert.Equal(string.Empty, Utilities.ValidateZipFile(zipPath, true, ref read));
            Assert.Equal("Calranex", read.Manufacturer);
            Assert.NotEmpty(Utilities.ValidateZipFile(zipPath, false, ref read));

            Assert.True(Utilities.ExtractZipFile(zipPath, Path.Combine(dir, "out")));
            Assert.True(File.Exists(Path.Combine(dir, "out", "drivers", "net", "net.inf")));
            // A file that is not a zip makes ExtractZipFile return false instead of throwing.
            File.WriteAllText(Path.Combine(dir, "broken.zip"), "not a zip");
            Assert.False(Utilities.ExtractZipFile(Path.Combine(dir, "broken.zip"), Path.Combine(dir, "out")));
        }

        [Fact]
        public void ProgramsRunWithTheirOutputAndExitCode()
        {
            string output;
            // The shell sleeps before printing, so the text only arrives if RunExe waits for the
            // process to end within its limit of 30.
            Assert.Equal(0, Utilities.RunExe("/bin/sh", null, "-c \"sleep 0.5; echo compiled\"", 30, out output));
            Assert.Contains("compiled", output);
            // Text written to standard error is expected in output as well, and the shell's exit
            // code 3 is returned. This call also passes a working folder instead of null.
            Assert.Equal(3, Utilities.RunExe("/bin/sh", Path.GetTempPath(), "-c \"sleep 0.5; echo failed >&2; exit 3\"", 30, out output));
            Assert.Contains("failed", output);
        }

        [Fact]
        public void ImageListIsReadFromTheLocatorReply()
        {
            XmlDocument reply = new XmlDocument();
            // Four images are offered: three carry the HUU description and one is a drivers zip.
            // Filtering by description is expected to yield 2.0(9a) first and then 2.0(3c), with
            // 1.4(7a) and the zip left out.
            reply.LoadXml("<locator><image>" + Image("2.0(3c)", "huu-2.0.3c.iso", Utilities.HUUDESCRIPTION) + "</image>"
                + "<image>" + Image("2.0(9a)", "huu-2.0.9a.iso", Utilities.HUUDESCRIPTION) + "</image>"
                + "<image>" + Image("1.4(7a)", "huu-1.4.7a.iso", Utilities.HUUDESCRIPTION) + "</image>"
                + "<image>" + Image("2.0(9a)", "drivers.zip", "Drivers") + "</image></locator>");
            List<CcoImageDetails> images = Utilities.GetImageListByComponent(reply, null, null, Utilities.HUUDESCRIPTION);
            Assert.Equal(new[] { "huu-2.0.9a.iso", "huu-2.0.3c.iso" }, images.Select(i => i.ImageName).ToArray());
            // Size comes from the size property, read as an unsigned number.
            Assert.Equal(1234u, images[0].Size);
        }

        private static string Image(string version, string name, string description)
        {
            // Builds the property elements of one image. The URL points at loopback and reuses the
            // image name.
            return string.Format("<property name=\"version\" value=\"{0}\"/><property name=\"imageName\" value=\"{1}\"/><property name=\"size\" value=\"1234\"/>"
                + "<property name=\"url\" value=\"http://127.0.0.1/{1}\"/><property name=\"fileDescription\" value=\"{2}\"/>", version, name, description);
        }

        private static string NewFolder()
        {
            // A GUID folder under a shared calranex-tests root, one per call, keeps parallel tests
            // from writing into each other's files.
            string dir = Path.Combine(Path.GetTempPath(), "calranex-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
