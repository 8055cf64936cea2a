using System;
using System.Collections.Generic;
using System.Net;

namespace Calranex.Integration.Types
{
    /// <summary>
    /// An image offered by the maker's software site.
    /// </summary>
    public class CcoImageDetails
    {
        public string Version { get; set; }

        public string ImageName { get; set; }

        public string Url { get; set; }

        public string IpUrl { get; set; }

        public uint Size { get; set; }

        public string ChecksumMd5 { get; set; }

        public string FileDescription { get; set; }

        public WebProxy Proxy { get; set; }

        public NetworkCredential Credentials { get; set; }
    }

    /// <summary>
    /// Orders images newest version first.
    /// </summary>
    public class CcoImageVersionComparer : IComparer<CcoImageDetails>
    {
        /// <summary>
        /// The arguments are swapped to sort newest first. Versions compare by number, so "4.10"
        /// comes before "4.2". Each Version needs two to four numeric parts: "4.1(2a)" throws
        /// FormatException, "4" throws ArgumentException and null throws ArgumentNullException.
        /// </summary>
        public int Compare(CcoImageDetails x, CcoImageDetails y)
        {
            return new Version(y.Version).CompareTo(new Version(x.Version));
        }
    }

    /// <summary>
    /// A file on a network share and the account that reaches it.
    /// </summary>
    public class ShareInformation
    {
        public string ShareName { get; set; }

        public string SharePath { get; set; }

        public string FileName { get; set; }

        public string User { get; set; }

        public string UserName { get; set; }

        public string Domain { get; set; }

        public string Password { get; set; }
    }

    /// <summary>
    /// Table of contents of a Host Upgrade Utility image.
    /// </summary>
    public class TOC
    {
        public List<DeviceComponent> ComponentList { get; set; }
    }

    /// <summary>
    /// A component that a Host Upgrade Utility image updates.
    /// </summary>
    public class DeviceComponent
    {
        public string Name { get; set; }

        public string Version { get; set; }
    }

    /// <summary>
    /// Components are the same when their names are.
    /// </summary>
    public class DeviceComponentComparer : IEqualityComparer<DeviceComponent>
    {
        public bool Equals(DeviceComponent x, DeviceComponent y)
        {
            // Names compare ignoring case, and two null names are equal.
            return string.Equals(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
        }

        public int GetHashCode(DeviceComponent obj)
        {
            // The hash must agree with Equals, so names are upper-cased first: "bios" and "BIOS"
            // hash alike, and a null name hashes as an empty one.
            return (obj.Name ?? string.Empty).ToUpperInvariant().GetHashCode();
        }
    }

    /// <summary>
    /// Contents of the DriverPackageInfo.xml file of a driver zip.
    /// </summary>
    public class DriverPackageInformation
    {
        public string PackageName { get; set; }

        public string PackageDescription { get; set; }

        public string PackageSourcePath { get; set; }

        public string Manufacturer { get; set; }

        public string Version { get; set; }
    }

    /// <summary>
    /// A driver to import and the boot images it goes into.
    /// </summary>
    public class DriverImportInformation
    {
        public string DriverPath { get; set; }

        public string DriverName { get; set; }

        public List<string> BootImageIDList { get; set; }
    }
}
