/*
 * Describes a RAID controller and the virtual disks to create on it as plain data records with no
 * logic. A controller holds its physical disks, its global hot spares and its virtual disks as
 * lists of the disk and virtual disk types below. A virtual disk in turn lists its own physical
 * disks and dedicated hot spares, and names its controller by PCISlot.
 */
using System.Collections.Generic;

namespace Calranex.Integration.Types
{
    /// <summary>
    /// Controller information read for a RAID configuration.
    /// </summary>
    public class RaidControllerInformation
    {
        public string PCISlot { get; set; }

        public string ControllerName { get; set; }

        public string DefaultWritePolicy { get; set; }

        public bool HasForeignConfig { get; set; }

        public List<PhysicalDiskInformation> PhysicalDisks { get; set; }

        public List<PhysicalDiskInformation> GlobalHotSparesList { get; set; }

        public List<RAIDVirtualDiskInformation> VirtualDisks { get; set; }
    }

    /// <summary>
    /// A physical disk of a RAID controller.
    /// </summary>
    public class PhysicalDiskInformation
    {
        public int DiskID { get; set; }

        public int DiskSize { get; set; }

        public bool HasForeignConfig { get; set; }
    }

    /// <summary>
    /// A virtual disk to create on a RAID controller.
    /// </summary>
    public class RAIDVirtualDiskInformation
    {
        public string PCISlot { get; set; }

        public string VDID { get; set; }

        public string RAIDLevel { get; set; }

        /// <summary>
        /// Span length, span depth, size and RAID level are strings, so no range or number format
        /// is checked here.
        /// </summary>
        public string SpanLength { get; set; }

        public string SpanDepth { get; set; }

        public string VolumeName { get; set; }

        public string WritePolicy { get; set; }

        public string Size { get; set; }

        public bool IsBootable { get; set; }

        public List<PhysicalDiskInformation> PhysicalDisks { get; set; }

        public List<PhysicalDiskInformation> DedicatedHotSparelist { get; set; }
    }
}
