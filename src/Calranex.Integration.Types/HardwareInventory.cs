using System.Collections.Generic;
using Calranex.Imc;

namespace Calranex.Integration.Types
{
    /// <summary>
    /// The hardware inventory of a server, as its controller reports it.
    /// </summary>
    public class HardwareInventoryDetails
    {
        public string ServerName { get; set; }

        public List<IHardwareInventory> CPUInformation { get; set; }

        public List<IHardwareInventory> PowerSupplyInformation { get; set; }

        public List<IHardwareInventory> PCIInformation { get; set; }

        public List<IHardwareInventory> NICInformation { get; set; }

        public List<IHardwareInventory> StorageInformation { get; set; }

        public string MemorySummary { get; set; }

        /// <summary>
        /// Memory units are not IHardwareInventory items, so they have no SummaryText from that
        /// interface.
        /// </summary>
        public List<MemoryUnit> MemoryInformation { get; set; }

        public EquipmentTpm TpmInformation { get; set; }
    }

    /// <summary>
    /// One item of a hardware inventory.
    /// </summary>
    public interface IHardwareInventory
    {
        /// <summary>
        /// A one-line description of the item; empty when the item is not present.
        /// </summary>
        string SummaryText { get; }
    }

    /// <summary>
    /// A processor.
    /// </summary>
    public class CpuUnit : IHardwareInventory
    {
        public ProcessorUnit ProcUnit { get; set; }

        public string SummaryText
        {
            get
            {
                // The presence check comes first, so the format never reads a null unit. Example:
                // socket "CPU1", 8 cores, 16 threads and speed 2400 give "CPU1: <model>, 8 cores,
                // 16 threads, 2400 MHz".
                return IsPresent(ProcUnit, ProcUnit == null ? null : ProcUnit.Presence)
                    ? string.Format("{0}: {1}, {2} cores, {3} threads, {4} MHz", ProcUnit.SocketDesignation, ProcUnit.Model, ProcUnit.Cores, ProcUnit.Threads, ProcUnit.Speed)
                    : string.Empty;
            }
        }

        /// <summary>
        /// True when the controller reports the item and does not report it missing.
        /// </summary>
        internal static bool IsPresent(object unit, string presence)
        {
            // A null unit is always absent. A null presence counts as present, and any presence
            // containing "missing" in any case, such as "Missing", counts as absent.
            return unit != null && (presence == null || !presence.ToLowerInvariant().Contains("missing"));
        }
    }

    /// <summary>
    /// A power supply.
    /// </summary>
    public class PowerSupplyUnit : IHardwareInventory
    {
        public EquipmentPsu PSUnit { get; set; }

        public string SummaryText
        {
            get
            {
                // Power supplies follow the same presence rule as processors.
                return CpuUnit.IsPresent(PSUnit, PSUnit == null ? null : PSUnit.Presence)
                    ? string.Format("PSU {0}: {1} ({2}), {3} W, serial {4}", PSUnit.Id, PSUnit.Model, PSUnit.Vendor, PSUnit.MaxOutput, PSUnit.Serial)
                    : string.Empty;
            }
        }
    }

    /// <summary>
    /// A PCI adapter.
    /// </summary>
    public class PCIAdapter : IHardwareInventory
    {
        public PidCatalogPCIAdapter PCIUnit { get; set; }

        public string SummaryText
        {
            get
            {
                // PCI adapters carry no presence, so only a null unit gives an empty summary.
                return PCIUnit != null
                    ? string.Format("Slot {0}: {1} ({2})", PCIUnit.Slot, PCIUnit.Description, PCIUnit.Pid)
                    : string.Empty;
            }
        }
    }

    /// <summary>
    /// A network adapter.
    /// </summary>
    public class NetworkAdapter : IHardwareInventory
    {
        public NetworkAdapterUnit NWUnit { get; set; }

        public string SummaryText
        {
            get
            {
                return CpuUnit.IsPresent(NWUnit, NWUnit == null ? null : NWUnit.Presence)
                    ? string.Format("Slot {0}: {1}, {2} interfaces", NWUnit.Slot, NWUnit.Model, NWUnit.NumIntf)
                    : string.Empty;
            }
        }
    }

    /// <summary>
    /// A storage controller.
    /// </summary>
    public class StorageAdapter : IHardwareInventory
    {
        public StorageController StorageInfo { get; set; }

        public string SummaryText
        {
            get
            {
                return CpuUnit.IsPresent(StorageInfo, StorageInfo == null ? null : StorageInfo.Presence)
                    ? string.Format("Slot {0}: {1} ({2}), {3}", StorageInfo.PciSlot, StorageInfo.Model, StorageInfo.Vendor, StorageInfo.Type)
                    : string.Empty;
            }
        }
    }
}
