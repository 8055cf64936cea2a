// Stand-in for the maker's IMC client SDK (namespace Calranex.Imc), written from its callers in this product:
// the BIOS token classes (biosVf*) with the values each token takes.
using System.Collections.Generic;

namespace Calranex.Imc
{

    /// <summary>The BIOS token object biosVfASPMSupport.</summary>
    public class BiosVfASPMSupport : ManagedObject
    {
        public const string ClassId = "biosVfASPMSupport";

        public static readonly PropertyMeta VpASPMSupportMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");

        public BiosVfASPMSupport() : base(ClassId)
        {
        }

        public string VpASPMSupport { get { return GetValue("vpASPMSupport"); } set { SetValue("vpASPMSupport", value); } }
    }

    /// <summary>The BIOS token object biosVfAdjacentCacheLinePrefetch.</summary>
    public class BiosVfAdjacentCacheLinePrefetch : ManagedObject
    {
        public const string ClassId = "biosVfAdjacentCacheLinePrefetch";

        public static readonly PropertyMeta VpAdjacentCacheLinePrefetchMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");

        public BiosVfAdjacentCacheLinePrefetch() : base(ClassId)
        {
        }

        public string VpAdjacentCacheLinePrefetch { get { return GetValue("vpAdjacentCacheLinePrefetch"); } set { SetValue("vpAdjacentCacheLinePrefetch", value); } }
    }

    /// <summary>The BIOS token object biosVfAltitude.</summary>
    public class BiosVfAltitude : ManagedObject
    {
        public const string ClassId = "biosVfAltitude";

        public static readonly PropertyMeta VpAltitudeMeta = PropertyMeta.Set("300-m", "900-m", "1500-m", "3000-m", "auto", "platform-default");

        public BiosVfAltitude() : base(ClassId)
        {
        }

        public string VpAltitude { get { return GetValue("vpAltitude"); } set { SetValue("vpAltitude", value); } }
    }

    /// <summary>The BIOS token object biosVfAssertNMIOnPERR.</summary>
    public class BiosVfAssertNMIOnPERR : ManagedObject
    {
        public const string ClassId = "biosVfAssertNMIOnPERR";

        public static readonly PropertyMeta VpAssertNMIOnPERRMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");

        public BiosVfAssertNMIOnPERR() : base(ClassId)
        {
        }

        public string VpAssertNMIOnPERR { get { return GetValue("vpAssertNMIOnPERR"); } set { SetValue("vpAssertNMIOnPERR", value); } }
    }

    /// <summary>The BIOS token object biosVfAssertNMIOnSERR.</summary>
    public class BiosVfAssertNMIOnSERR : ManagedObject
    {
        public const string ClassId = "biosVfAssertNMIOnSERR";

        public static readonly PropertyMeta VpAssertNMIOnSERRMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");

        public BiosVfAssertNMIOnSERR() : base(ClassId)
        {
        }

        public string VpAssertNMIOnSERR { get { return GetValue("vpAssertNMIOnSERR"); } set { SetValue("vpAssertNMIOnSERR", value); } }
    }

    /// <summary>The BIOS token object biosVfBootOptionRetry.</summary>
    public class BiosVfBootOptionRetry : ManagedObject
    {
        public const string ClassId = "biosVfBootOptionRetry";

        public static readonly PropertyMeta VpBootOptionRetryMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");

        public BiosVfBootOptionRetry() : base(ClassId)
        {
        }

        public string VpBootOptionRetry { get { return GetValue("vpBootOptionRetry"); } set { SetValue("vpBootOptionRetry", value); } }
    }

    /// <summary>The BIOS token object biosVfCDNSupport.</summary>
    public class BiosVfCDNSupport : ManagedObject
    {
        public const string ClassId = "biosVfCDNSupport";

        public static readonly PropertyMeta VpCDNSupportMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");

        public BiosVfCDNSupport() : base(ClassId)
        {
        }

        public string VpCDNSupport { get { return GetValue("vpCDNSupport"); } set { SetValue("vpCDNSupport", value); } }
    }

    /// <summary>The BIOS token object biosVfCPUEnergyPerformance.</summary>
    public class BiosVfCPUEnergyPerformance : ManagedObject
    {
        public const string ClassId = "biosVfCPUEnergyPerformance";

        public static readonly PropertyMeta VpCPUEnergyPerformanceMeta = PropertyMeta.Set("performance", "balanced-performance", "balanced-energy", "energy-efficient", "platform-default");

        public BiosVfCPUEnergyPerformance() : base(ClassId)
        {
        }

        public string VpCPUEnergyPerformance { get { return GetValue("vpCPUEnergyPerformance"); } set { SetValue("vpCPUEnergyPerformance", value); } }
    }

    /// <summary>The BIOS token object biosVfCPUFrequencyFloor.</summary>
    public class BiosVfCPUFrequencyFloor : ManagedObject
    {
        public const string ClassId = "biosVfCPUFrequencyFloor";

        public static readonly PropertyMeta VpCPUFrequencyFloorMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");

        public BiosVfCPUFrequencyFloor() : base(ClassId)
        {
        }

        public string VpCPUFrequencyFloor { get { return GetValue("vpCPUFrequencyFloor"); } set { SetValue("vpCPUFrequencyFloor", value); } }
    }

    /// <summary>The BIOS token object biosVfCPUPerformance.</summary>
    public class BiosVfCPUPerformance : ManagedObject
    {
        public const string ClassId = "biosVfCPUPerformance";

        public static readonly PropertyMeta VpCPUPerformanceMeta = PropertyMeta.Set("enterprise", "high-throughput", "hpc", "custom", "platform-default");

        public BiosVfCPUPerformance() : base(ClassId)
        {
        }

        public string VpCPUPerformance { get { return GetValue("vpCPUPerformance"); } set { SetValue("vpCPUPerformance", value); } }
    }

    /// <summary>The BIOS token object biosVfCPUPowerManagement.</summary>
    public class BiosVfCPUPowerManagement : ManagedObject
    {
        public const string ClassId = "biosVfCPUPowerManagement";

        public static readonly PropertyMeta VpCPUPowerManagementMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");

        public BiosVfCPUPowerManagement() : base(ClassId)
        {
        }

        public string VpCPUPowerManagement { get { return GetValue("vpCPUPowerManagement"); } set { SetValue("vpCPUPowerManagement", value); } }
    }

    /// <summary>The BIOS token object biosVfCkeLowPolicy.</summary>
    public class BiosVfCkeLowPolicy : ManagedObject
    {
        public const string ClassId = "biosVfCkeLowPolicy";

        public static readonly PropertyMeta VpCkeLowPolicyMeta = PropertyMeta.Set("auto", "disabled", "fast", "slow", "platform-default");

        public BiosVfCkeLowPolicy() : base(ClassId)
        {
        }

        public string VpCkeLowPolicy { get { return GetValue("vpCkeLowPolicy"); } set { SetValue("vpCkeLowPolicy", value); } }
    }

    /// <summary>The BIOS token object biosVfConsoleRedirection.</summary>
    public class BiosVfConsoleRedirection : ManagedObject
    {
        public const string ClassId = "biosVfConsoleRedirection";

        public static readonly PropertyMeta VpBaudRateMeta = PropertyMeta.Set("9600", "19200", "38400", "57600", "115200", "platform-default");
        public static readonly PropertyMeta VpConsoleRedirectionMeta = PropertyMeta.Set("disabled", "COM_0", "COM_1", "platform-default");
        public static readonly PropertyMeta VpFlowControlMeta = PropertyMeta.Set("None", "RTS-CTS", "platform-default");
        public static readonly PropertyMeta VpTerminalTypeMeta = PropertyMeta.Set("PC-ANSI", "VT100", "VT100+", "VT-UTF8", "platform-default");
        public static readonly PropertyMeta VpPuttyKeyPadMeta = PropertyMeta.Set("ESCN", "VT100", "VT400", "XTERMR6", "SCO", "LINUX", "platform-default");
        public static readonly PropertyMeta VpRedirectionAfterPOSTMeta = PropertyMeta.Set("Always Enable", "Bootloader", "platform-default");
        public static readonly PropertyMeta VpLegacyOSRedirectionMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");

        public BiosVfConsoleRedirection() : base(ClassId)
        {
        }

        public string VpBaudRate { get { return GetValue("vpBaudRate"); } set { SetValue("vpBaudRate", value); } }

        public string VpConsoleRedirection { get { return GetValue("vpConsoleRedirection"); } set { SetValue("vpConsoleRedirection", value); } }

        public string VpFlowControl { get { return GetValue("vpFlowControl"); } set { SetValue("vpFlowControl", value); } }

        public string VpTerminalType { get { return GetValue("vpTerminalType"); } set { SetValue("vpTerminalType", value); } }

        public string VpPuttyKeyPad { get { return GetValue("vpPuttyKeyPad"); } set { SetValue("vpPuttyKeyPad", value); } }

        public string VpRedirectionAfterPOST { get { return GetValue("vpRedirectionAfterPOST"); } set { SetValue("vpRedirectionAfterPOST", value); } }

        public string VpLegacyOSRedirection { get { return GetValue("vpLegacyOSRedirection"); } set { SetValue("vpLegacyOSRedirection", value); } }
    }

    /// <summary>The BIOS token object biosVfCoreMultiProcessing.</summary>
    public class BiosVfCoreMultiProcessing : ManagedObject
    {
        public const string ClassId = "biosVfCoreMultiProcessing";

        public static readonly PropertyMeta VpCoreMultiProcessingMeta = PropertyMeta.Set("all", "1", "2", "4", "6", "8", "10", "12", "platform-default");

        public BiosVfCoreMultiProcessing() : base(ClassId)
        {
        }

        public string VpCoreMultiProcessing { get { return GetValue("vpCoreMultiProcessing"); } set { SetValue("vpCoreMultiProcessing", value); } }
    }

    /// <summary>The BIOS token object biosVfDCUPrefetch.</summary>
    public class BiosVfDCUPrefetch : ManagedObject
    {
        public const string ClassId = "biosVfDCUPrefetch";

        public static readonly PropertyMeta VpStreamerPrefetchMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");
        public static readonly PropertyMeta VpIPPrefetchMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");

        public BiosVfDCUPrefetch() : base(ClassId)
        {
        }

        public string VpStreamerPrefetch { get { return GetValue("vpStreamerPrefetch"); } set { SetValue("vpStreamerPrefetch", value); } }

        public string VpIPPrefetch { get { return GetValue("vpIPPrefetch"); } set { SetValue("vpIPPrefetch", value); } }
    }

    /// <summary>The BIOS token object biosVfDRAMClockThrottling.</summary>
    public class BiosVfDRAMClockThrottling : ManagedObject
    {
        public const string ClassId = "biosVfDRAMClockThrottling";

        public static readonly PropertyMeta VpDRAMClockThrottlingMeta = PropertyMeta.Set("Auto", "Balanced", "Energy Efficient", "Performance", "platform-default");

        public BiosVfDRAMClockThrottling() : base(ClassId)
        {
        }

        public string VpDRAMClockThrottling { get { return GetValue("vpDRAMClockThrottling"); } set { SetValue("vpDRAMClockThrottling", value); } }
    }

    /// <summary>The BIOS token object biosVfDemandScrub.</summary>
    public class BiosVfDemandScrub : ManagedObject
    {
        public const string ClassId = "biosVfDemandScrub";

        public static readonly PropertyMeta VpDemandScrubMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");

        public BiosVfDemandScrub() : base(ClassId)
        {
        }

        public string VpDemandScrub { get { return GetValue("vpDemandScrub"); } set { SetValue("vpDemandScrub", value); } }
    }

    /// <summary>The BIOS token object biosVfDirectCacheAccess.</summary>
    public class BiosVfDirectCacheAccess : ManagedObject
    {
        public const string ClassId = "biosVfDirectCacheAccess";

        public static readonly PropertyMeta VpDirectCacheAccessMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");

        public BiosVfDirectCacheAccess() : base(ClassId)
        {
        }

        public string VpDirectCacheAccess { get { return GetValue("vpDirectCacheAccess"); } set { SetValue("vpDirectCacheAccess", value); } }
    }

    /// <summary>The BIOS token object biosVfDramRefreshRate.</summary>
    public class BiosVfDramRefreshRate : ManagedObject
    {
        public const string ClassId = "biosVfDramRefreshRate";

        public static readonly PropertyMeta VpDramRefreshRateMeta = PropertyMeta.Set("1x", "2x", "3x", "4x", "Auto", "platform-default");

        public BiosVfDramRefreshRate() : base(ClassId)
        {
        }

        public string VpDramRefreshRate { get { return GetValue("vpDramRefreshRate"); } set { SetValue("vpDramRefreshRate", value); } }
    }

    /// <summary>The BIOS token object biosVfEnhancedIntelSpeedStepTech.</summary>
    public class BiosVfEnhancedIntelSpeedStepTech : ManagedObject
    {
        public const string ClassId = "biosVfEnhancedIntelSpeedStepTech";

        public static readonly PropertyMeta VpEnhancedIntelSpeedStepTechMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");

        public BiosVfEnhancedIntelSpeedStepTech() : base(ClassId)
        {
        }

        public string VpEnhancedIntelSpeedStepTech { get { return GetValue("vpEnhancedIntelSpeedStepTech"); } set { SetValue("vpEnhancedIntelSpeedStepTech", value); } }
    }

    /// <summary>The BIOS token object biosVfExecuteDisableBit.</summary>
    public class BiosVfExecuteDisableBit : ManagedObject
    {
        public const string ClassId = "biosVfExecuteDisableBit";

        public static readonly PropertyMeta VpExecuteDisableBitMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");

        public BiosVfExecuteDisableBit() : base(ClassId)
        {
        }

        public string VpExecuteDisableBit { get { return GetValue("vpExecuteDisableBit"); } set { SetValue("vpExecuteDisableBit", value); } }
    }

    /// <summary>The BIOS token object biosVfExtendedAPIC.</summary>
    public class BiosVfExtendedAPIC : ManagedObject
    {
        public const string ClassId = "biosVfExtendedAPIC";

        public static readonly PropertyMeta VpExtendedAPICMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");

        public BiosVfExtendedAPIC() : base(ClassId)
        {
        }

        public string VpExtendedAPIC { get { return GetValue("vpExtendedAPIC"); } set { SetValue("vpExtendedAPIC", value); } }
    }

    /// <summary>The BIOS token object biosVfFRB2Enable.</summary>
    public class BiosVfFRB2Enable : ManagedObject
    {
        public const string ClassId = "biosVfFRB2Enable";

        public static readonly PropertyMeta VpFRB2EnableMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");

        public BiosVfFRB2Enable() : base(ClassId)
        {
        }

        public string VpFRB2Enable { get { return GetValue("vpFRB2Enable"); } set { SetValue("vpFRB2Enable", value); } }
    }

    /// <summary>The BIOS token object biosVfHardwarePrefetch.</summary>
    public class BiosVfHardwarePrefetch : ManagedObject
    {
        public const string ClassId = "biosVfHardwarePrefetch";

        public static readonly PropertyMeta VpHardwarePrefetchMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");

        public BiosVfHardwarePrefetch() : base(ClassId)
        {
        }

        public string VpHardwarePrefetch { get { return GetValue("vpHardwarePrefetch"); } set { SetValue("vpHardwarePrefetch", value); } }
    }

    /// <summary>The BIOS token object biosVfIOHResource.</summary>
    public class BiosVfIOHResource : ManagedObject
    {
        public const string ClassId = "biosVfIOHResource";

        public static readonly PropertyMeta VpIOHResourceMeta = PropertyMeta.Set("IOH0 24k IOH1 40k", "IOH0 32k IOH1 32k", "IOH0 40k IOH1 24k", "platform-default");

        public BiosVfIOHResource() : base(ClassId)
        {
        }

        public string VpIOHResource { get { return GetValue("vpIOHResource"); } set { SetValue("vpIOHResource", value); } }
    }

    /// <summary>The BIOS token object biosVfIntelHyperThreadingTech.</summary>
    public class BiosVfIntelHyperThreadingTech : ManagedObject
    {
        public const string ClassId = "biosVfIntelHyperThreadingTech";

        public static readonly PropertyMeta VpIntelHyperThreadingTechMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");

        public BiosVfIntelHyperThreadingTech() : base(ClassId)
        {
        }

        public string VpIntelHyperThreadingTech { get { return GetValue("vpIntelHyperThreadingTech"); } set { SetValue("vpIntelHyperThreadingTech", value); } }
    }

    /// <summary>The BIOS token object biosVfIntelTurboBoostTech.</summary>
    public class BiosVfIntelTurboBoostTech : ManagedObject
    {
        public const string ClassId = "biosVfIntelTurboBoostTech";

        public static readonly PropertyMeta VpIntelTurboBoostTechMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");

        public BiosVfIntelTurboBoostTech() : base(ClassId)
        {
        }

        public string VpIntelTurboBoostTech { get { return GetValue("vpIntelTurboBoostTech"); } set { SetValue("vpIntelTurboBoostTech", value); } }
    }

    /// <summary>The BIOS token object biosVfIntelVTForDirectedIO.</summary>
    public class BiosVfIntelVTForDirectedIO : ManagedObject
    {
        public const string ClassId = "biosVfIntelVTForDirectedIO";

        public static readonly PropertyMeta VpIntelVTDATSSupportMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");
        public static readonly PropertyMeta VpIntelVTDCoherencySupportMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");
        public static readonly PropertyMeta VpIntelVTDInterruptRemappingMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");
        public static readonly PropertyMeta VpIntelVTDPassThroughDMASupportMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");
        public static readonly PropertyMeta VpIntelVTForDirectedIOMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");

        public BiosVfIntelVTForDirectedIO() : base(ClassId)
        {
        }

        public string VpIntelVTDATSSupport { get { return GetValue("vpIntelVTDATSSupport"); } set { SetValue("vpIntelVTDATSSupport", value); } }

        public string VpIntelVTDCoherencySupport { get { return GetValue("vpIntelVTDCoherencySupport"); } set { SetValue("vpIntelVTDCoherencySupport", value); } }

        public string VpIntelVTDInterruptRemapping { get { return GetValue("vpIntelVTDInterruptRemapping"); } set { SetValue("vpIntelVTDInterruptRemapping", value); } }

        public string VpIntelVTDPassThroughDMASupport { get { return GetValue("vpIntelVTDPassThroughDMASupport"); } set { SetValue("vpIntelVTDPassThroughDMASupport", value); } }

        public string VpIntelVTForDirectedIO { get { return GetValue("vpIntelVTForDirectedIO"); } set { SetValue("vpIntelVTForDirectedIO", value); } }
    }

    /// <summary>The BIOS token object biosVfIntelVirtualizationTechnology.</summary>
    public class BiosVfIntelVirtualizationTechnology : ManagedObject
    {
        public const string ClassId = "biosVfIntelVirtualizationTechnology";

        public static readonly PropertyMeta VpIntelVirtualizationTechnologyMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");

        public BiosVfIntelVirtualizationTechnology() : base(ClassId)
        {
        }

        public string VpIntelVirtualizationTechnology { get { return GetValue("vpIntelVirtualizationTechnology"); } set { SetValue("vpIntelVirtualizationTechnology", value); } }
    }

    /// <summary>The BIOS token object biosVfLOMPortOptionROM.</summary>
    public class BiosVfLOMPortOptionROM : ManagedObject
    {
        public const string ClassId = "biosVfLOMPortOptionROM";

        public static readonly PropertyMeta VpLOMPortsAllStateMeta = PropertyMeta.Set("Disabled", "Enabled", "Legacy Only", "UEFI Only", "platform-default");
        public static readonly PropertyMeta VpLOMPort0StateMeta = PropertyMeta.Set("Disabled", "Enabled", "Legacy Only", "UEFI Only", "platform-default");
        public static readonly PropertyMeta VpLOMPort1StateMeta = PropertyMeta.Set("Disabled", "Enabled", "Legacy Only", "UEFI Only", "platform-default");
        public static readonly PropertyMeta VpLOMPort2StateMeta = PropertyMeta.Set("Disabled", "Enabled", "Legacy Only", "UEFI Only", "platform-default");
        public static readonly PropertyMeta VpLOMPort3StateMeta = PropertyMeta.Set("Disabled", "Enabled", "Legacy Only", "UEFI Only", "platform-default");

        public BiosVfLOMPortOptionROM() : base(ClassId)
        {
        }

        public string VpLOMPortsAllState { get { return GetValue("vpLOMPortsAllState"); } set { SetValue("vpLOMPortsAllState", value); } }

        public string VpLOMPort0State { get { return GetValue("vpLOMPort0State"); } set { SetValue("vpLOMPort0State", value); } }

        public string VpLOMPort1State { get { return GetValue("vpLOMPort1State"); } set { SetValue("vpLOMPort1State", value); } }

        public string VpLOMPort2State { get { return GetValue("vpLOMPort2State"); } set { SetValue("vpLOMPort2State", value); } }

        public string VpLOMPort3State { get { return GetValue("vpLOMPort3State"); } set { SetValue("vpLOMPort3State", value); } }
    }

    /// <summary>The BIOS token object biosVfLegacyUSBSupport.</summary>
    public class BiosVfLegacyUSBSupport : ManagedObject
    {
        public const string ClassId = "biosVfLegacyUSBSupport";

        public static readonly PropertyMeta VpLegacyUSBSupportMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");

        public BiosVfLegacyUSBSupport() : base(ClassId)
        {
        }

        public string VpLegacyUSBSupport { get { return GetValue("vpLegacyUSBSupport"); } set { SetValue("vpLegacyUSBSupport", value); } }
    }

    /// <summary>The BIOS token object biosVfLvDIMMSupport.</summary>
    public class BiosVfLvDIMMSupport : ManagedObject
    {
        public const string ClassId = "biosVfLvDIMMSupport";

        public static readonly PropertyMeta VpLvDDRModeMeta = PropertyMeta.Set("performance-mode", "power-saving-mode", "platform-default");

        public BiosVfLvDIMMSupport() : base(ClassId)
        {
        }

        public string VpLvDDRMode { get { return GetValue("vpLvDDRMode"); } set { SetValue("vpLvDDRMode", value); } }
    }

    /// <summary>The BIOS token object biosVfMMCFGBase.</summary>
    public class BiosVfMMCFGBase : ManagedObject
    {
        public const string ClassId = "biosVfMMCFGBase";

        public static readonly PropertyMeta VpMMCFGBaseMeta = PropertyMeta.Set("1 GB", "2 GB", "2.5 GB", "3 GB", "Auto", "platform-default");

        public BiosVfMMCFGBase() : base(ClassId)
        {
        }

        public string VpMMCFGBase { get { return GetValue("vpMMCFGBase"); } set { SetValue("vpMMCFGBase", value); } }
    }

    /// <summary>The BIOS token object biosVfMemoryInterleave.</summary>
    public class BiosVfMemoryInterleave : ManagedObject
    {
        public const string ClassId = "biosVfMemoryInterleave";

        public static readonly PropertyMeta VpChannelInterLeaveMeta = PropertyMeta.Set("auto", "1-way", "2-way", "3-way", "4-way", "platform-default");
        public static readonly PropertyMeta VpRankInterLeaveMeta = PropertyMeta.Set("auto", "1-way", "2-way", "4-way", "8-way", "platform-default");

        public BiosVfMemoryInterleave() : base(ClassId)
        {
        }

        public string VpChannelInterLeave { get { return GetValue("vpChannelInterLeave"); } set { SetValue("vpChannelInterLeave", value); } }

        public string VpMemoryInterLeave { get { return GetValue("vpMemoryInterLeave"); } set { SetValue("vpMemoryInterLeave", value); } }

        public string VpRankInterLeave { get { return GetValue("vpRankInterLeave"); } set { SetValue("vpRankInterLeave", value); } }
    }

    /// <summary>The BIOS token object biosVfMemoryMappedIOAbove4GB.</summary>
    public class BiosVfMemoryMappedIOAbove4GB : ManagedObject
    {
        public const string ClassId = "biosVfMemoryMappedIOAbove4GB";

        public static readonly PropertyMeta VpMemoryMappedIOAbove4GBMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");

        public BiosVfMemoryMappedIOAbove4GB() : base(ClassId)
        {
        }

        public string VpMemoryMappedIOAbove4GB { get { return GetValue("vpMemoryMappedIOAbove4GB"); } set { SetValue("vpMemoryMappedIOAbove4GB", value); } }
    }

    /// <summary>The BIOS token object biosVfMirroringMode.</summary>
    public class BiosVfMirroringMode : ManagedObject
    {
        public const string ClassId = "biosVfMirroringMode";

        public static readonly PropertyMeta VpMirroringModeMeta = PropertyMeta.Set("inter-socket", "intra-socket", "platform-default");

        public BiosVfMirroringMode() : base(ClassId)
        {
        }

        public string VpMirroringMode { get { return GetValue("vpMirroringMode"); } set { SetValue("vpMirroringMode", value); } }
    }

    /// <summary>The BIOS token object biosVfNUMAOptimized.</summary>
    public class BiosVfNUMAOptimized : ManagedObject
    {
        public const string ClassId = "biosVfNUMAOptimized";

        public static readonly PropertyMeta VpNUMAOptimizedMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");

        public BiosVfNUMAOptimized() : base(ClassId)
        {
        }

        public string VpNUMAOptimized { get { return GetValue("vpNUMAOptimized"); } set { SetValue("vpNUMAOptimized", value); } }
    }

    /// <summary>The BIOS token object biosVfOSBootWatchdogTimer.</summary>
    public class BiosVfOSBootWatchdogTimer : ManagedObject
    {
        public const string ClassId = "biosVfOSBootWatchdogTimer";

        public static readonly PropertyMeta VpOSBootWatchdogTimerMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");

        public BiosVfOSBootWatchdogTimer() : base(ClassId)
        {
        }

        public string VpOSBootWatchdogTimer { get { return GetValue("vpOSBootWatchdogTimer"); } set { SetValue("vpOSBootWatchdogTimer", value); } }
    }

    /// <summary>The BIOS token object biosVfOSBootWatchdogTimerPolicy.</summary>
    public class BiosVfOSBootWatchdogTimerPolicy : ManagedObject
    {
        public const string ClassId = "biosVfOSBootWatchdogTimerPolicy";

        public static readonly PropertyMeta VpOSBootWatchdogTimerPolicyMeta = PropertyMeta.Set("do-nothing", "power-down", "reset", "platform-default");

        public BiosVfOSBootWatchdogTimerPolicy() : base(ClassId)
        {
        }

        public string VpOSBootWatchdogTimerPolicy { get { return GetValue("vpOSBootWatchdogTimerPolicy"); } set { SetValue("vpOSBootWatchdogTimerPolicy", value); } }
    }

    /// <summary>The BIOS token object biosVfOSBootWatchdogTimerTimeout.</summary>
    public class BiosVfOSBootWatchdogTimerTimeout : ManagedObject
    {
        public const string ClassId = "biosVfOSBootWatchdogTimerTimeout";

        public static readonly PropertyMeta VpOSBootWatchdogTimerTimeoutMeta = PropertyMeta.Set("5-minutes", "10-minutes", "15-minutes", "20-minutes", "platform-default");

        public BiosVfOSBootWatchdogTimerTimeout() : base(ClassId)
        {
        }

        public string VpOSBootWatchdogTimerTimeout { get { return GetValue("vpOSBootWatchdogTimerTimeout"); } set { SetValue("vpOSBootWatchdogTimerTimeout", value); } }
    }

    /// <summary>The BIOS token object biosVfOnboardNIC.</summary>
    public class BiosVfOnboardNIC : ManagedObject
    {
        public const string ClassId = "biosVfOnboardNIC";

        public static readonly PropertyMeta VpOnboardGbitLOMMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");
        public static readonly PropertyMeta VpOnboard10GbitLOMMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");

        public BiosVfOnboardNIC() : base(ClassId)
        {
        }

        public string VpOnboardGbitLOM { get { return GetValue("vpOnboardGbitLOM"); } set { SetValue("vpOnboardGbitLOM", value); } }

        public string VpOnboard10GbitLOM { get { return GetValue("vpOnboard10GbitLOM"); } set { SetValue("vpOnboard10GbitLOM", value); } }
    }

    /// <summary>The BIOS token object biosVfOnboardStorage.</summary>
    public class BiosVfOnboardStorage : ManagedObject
    {
        public const string ClassId = "biosVfOnboardStorage";

        public static readonly PropertyMeta VpOnboardSCUStorageSupportMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");

        public BiosVfOnboardStorage() : base(ClassId)
        {
        }

        public string VpOnboardSCUStorageSupport { get { return GetValue("vpOnboardSCUStorageSupport"); } set { SetValue("vpOnboardSCUStorageSupport", value); } }
    }

    /// <summary>The BIOS token object biosVfOnboardStorageSWStack.</summary>
    public class BiosVfOnboardStorageSWStack : ManagedObject
    {
        public const string ClassId = "biosVfOnboardStorageSWStack";

        public static readonly PropertyMeta VpOnboardSCUStorageSWStackMeta = PropertyMeta.Set("Intel RSTe", "LSI SW RAID", "platform-default");

        public BiosVfOnboardStorageSWStack() : base(ClassId)
        {
        }

        public string VpOnboardSCUStorageSWStack { get { return GetValue("vpOnboardSCUStorageSWStack"); } set { SetValue("vpOnboardSCUStorageSWStack", value); } }
    }

    /// <summary>The BIOS token object biosVfOutOfBandMgmtPort.</summary>
    public class BiosVfOutOfBandMgmtPort : ManagedObject
    {
        public const string ClassId = "biosVfOutOfBandMgmtPort";

        public static readonly PropertyMeta VpOutOfBandMgmtPortMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");

        public BiosVfOutOfBandMgmtPort() : base(ClassId)
        {
        }

        public string VpOutOfBandMgmtPort { get { return GetValue("vpOutOfBandMgmtPort"); } set { SetValue("vpOutOfBandMgmtPort", value); } }
    }

    /// <summary>The BIOS token object biosVfPCIOptionROMs.</summary>
    public class BiosVfPCIOptionROMs : ManagedObject
    {
        public const string ClassId = "biosVfPCIOptionROMs";

        public static readonly PropertyMeta VpPCIOptionROMsMeta = PropertyMeta.Set("Disabled", "Enabled", "Legacy Only", "UEFI Only", "platform-default");

        public BiosVfPCIOptionROMs() : base(ClassId)
        {
        }

        public string VpPCIOptionROMs { get { return GetValue("vpPCIOptionROMs"); } set { SetValue("vpPCIOptionROMs", value); } }
    }

    /// <summary>The BIOS token object biosVfPCISlotOptionROMEnable.</summary>
    public class BiosVfPCISlotOptionROMEnable : ManagedObject
    {
        public const string ClassId = "biosVfPCISlotOptionROMEnable";

        public static readonly PropertyMeta VpSlot1StateMeta = PropertyMeta.Set("Disabled", "Enabled", "Legacy Only", "UEFI Only", "platform-default");
        public static readonly PropertyMeta VpSlot2StateMeta = PropertyMeta.Set("Disabled", "Enabled", "Legacy Only", "UEFI Only", "platform-default");
        public static readonly PropertyMeta VpSlot3StateMeta = PropertyMeta.Set("Disabled", "Enabled", "Legacy Only", "UEFI Only", "platform-default");
        public static readonly PropertyMeta VpSlot4StateMeta = PropertyMeta.Set("Disabled", "Enabled", "Legacy Only", "UEFI Only", "platform-default");
        public static readonly PropertyMeta VpSlot5StateMeta = PropertyMeta.Set("Disabled", "Enabled", "Legacy Only", "UEFI Only", "platform-default");
        public static readonly PropertyMeta VpSlot6StateMeta = PropertyMeta.Set("Disabled", "Enabled", "Legacy Only", "UEFI Only", "platform-default");
        public static readonly PropertyMeta VpSlot7StateMeta = PropertyMeta.Set("Disabled", "Enabled", "Legacy Only", "UEFI Only", "platform-default");
        public static readonly PropertyMeta VpSlot8StateMeta = PropertyMeta.Set("Disabled", "Enabled", "Legacy Only", "UEFI Only", "platform-default");
        public static readonly PropertyMeta VpSlot9StateMeta = PropertyMeta.Set("Disabled", "Enabled", "Legacy Only", "UEFI Only", "platform-default");
        public static readonly PropertyMeta VpSlot10StateMeta = PropertyMeta.Set("Disabled", "Enabled", "Legacy Only", "UEFI Only", "platform-default");
        public static readonly PropertyMeta VpSlot1LinkSpeedMeta = PropertyMeta.Set("Auto", "GEN1", "GEN2", "GEN3", "Disabled", "platform-default");
        public static readonly PropertyMeta VpSlot2LinkSpeedMeta = PropertyMeta.Set("Auto", "GEN1", "GEN2", "GEN3", "Disabled", "platform-default");
        public static readonly PropertyMeta VpSlot3LinkSpeedMeta = PropertyMeta.Set("Auto", "GEN1", "GEN2", "GEN3", "Disabled", "platform-default");
        public static readonly PropertyMeta VpSlot4LinkSpeedMeta = PropertyMeta.Set("Auto", "GEN1", "GEN2", "GEN3", "Disabled", "platform-default");
        public static readonly PropertyMeta VpSlot5LinkSpeedMeta = PropertyMeta.Set("Auto", "GEN1", "GEN2", "GEN3", "Disabled", "platform-default");
        public static readonly PropertyMeta VpSlot6LinkSpeedMeta = PropertyMeta.Set("Auto", "GEN1", "GEN2", "GEN3", "Disabled", "platform-default");
        public static readonly PropertyMeta VpSlot7LinkSpeedMeta = PropertyMeta.Set("Auto", "GEN1", "GEN2", "GEN3", "Disabled", "platform-default");
        public static readonly PropertyMeta VpSlot8LinkSpeedMeta = PropertyMeta.Set("Auto", "GEN1", "GEN2", "GEN3", "Disabled", "platform-default");
        public static readonly PropertyMeta VpSlot9LinkSpeedMeta = PropertyMeta.Set("Auto", "GEN1", "GEN2", "GEN3", "Disabled", "platform-default");
        public static readonly PropertyMeta VpSlot10LinkSpeedMeta = PropertyMeta.Set("Auto", "GEN1", "GEN2", "GEN3", "Disabled", "platform-default");
        public static readonly PropertyMeta VpSlotMezzStateMeta = PropertyMeta.Set("Disabled", "Enabled", "Legacy Only", "UEFI Only", "platform-default");
        public static readonly PropertyMeta VpSlotSASStateMeta = PropertyMeta.Set("Disabled", "Enabled", "Legacy Only", "UEFI Only", "platform-default");

        public BiosVfPCISlotOptionROMEnable() : base(ClassId)
        {
        }

        public string VpSlot1State { get { return GetValue("vpSlot1State"); } set { SetValue("vpSlot1State", value); } }

        public string VpSlot2State { get { return GetValue("vpSlot2State"); } set { SetValue("vpSlot2State", value); } }

        public string VpSlot3State { get { return GetValue("vpSlot3State"); } set { SetValue("vpSlot3State", value); } }

        public string VpSlot4State { get { return GetValue("vpSlot4State"); } set { SetValue("vpSlot4State", value); } }

        public string VpSlot5State { get { return GetValue("vpSlot5State"); } set { SetValue("vpSlot5State", value); } }

        public string VpSlot6State { get { return GetValue("vpSlot6State"); } set { SetValue("vpSlot6State", value); } }

        public string VpSlot7State { get { return GetValue("vpSlot7State"); } set { SetValue("vpSlot7State", value); } }

        public string VpSlot8State { get { return GetValue("vpSlot8State"); } set { SetValue("vpSlot8State", value); } }

        public string VpSlot9State { get { return GetValue("vpSlot9State"); } set { SetValue("vpSlot9State", value); } }

        public string VpSlot10State { get { return GetValue("vpSlot10State"); } set { SetValue("vpSlot10State", value); } }

        public string VpSlot1LinkSpeed { get { return GetValue("vpSlot1LinkSpeed"); } set { SetValue("vpSlot1LinkSpeed", value); } }

        public string VpSlot2LinkSpeed { get { return GetValue("vpSlot2LinkSpeed"); } set { SetValue("vpSlot2LinkSpeed", value); } }

        public string VpSlot3LinkSpeed { get { return GetValue("vpSlot3LinkSpeed"); } set { SetValue("vpSlot3LinkSpeed", value); } }

        public string VpSlot4LinkSpeed { get { return GetValue("vpSlot4LinkSpeed"); } set { SetValue("vpSlot4LinkSpeed", value); } }

        public string VpSlot5LinkSpeed { get { return GetValue("vpSlot5LinkSpeed"); } set { SetValue("vpSlot5LinkSpeed", value); } }

        public string VpSlot6LinkSpeed { get { return GetValue("vpSlot6LinkSpeed"); } set { SetValue("vpSlot6LinkSpeed", value); } }

        public string VpSlot7LinkSpeed { get { return GetValue("vpSlot7LinkSpeed"); } set { SetValue("vpSlot7LinkSpeed", value); } }

        public string VpSlot8LinkSpeed { get { return GetValue("vpSlot8LinkSpeed"); } set { SetValue("vpSlot8LinkSpeed", value); } }

        public string VpSlot9LinkSpeed { get { return GetValue("vpSlot9LinkSpeed"); } set { SetValue("vpSlot9LinkSpeed", value); } }

        public string VpSlot10LinkSpeed { get { return GetValue("vpSlot10LinkSpeed"); } set { SetValue("vpSlot10LinkSpeed", value); } }

        public string VpSlotMezzState { get { return GetValue("vpSlotMezzState"); } set { SetValue("vpSlotMezzState", value); } }

        public string VpSlotSASState { get { return GetValue("vpSlotSASState"); } set { SetValue("vpSlotSASState", value); } }
    }

    /// <summary>The BIOS token object biosVfPOSTErrorPause.</summary>
    public class BiosVfPOSTErrorPause : ManagedObject
    {
        public const string ClassId = "biosVfPOSTErrorPause";

        public static readonly PropertyMeta VpPOSTErrorPauseMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");

        public BiosVfPOSTErrorPause() : base(ClassId)
        {
        }

        public string VpPOSTErrorPause { get { return GetValue("vpPOSTErrorPause"); } set { SetValue("vpPOSTErrorPause", value); } }
    }

    /// <summary>The BIOS token object biosVfPStateCoordType.</summary>
    public class BiosVfPStateCoordType : ManagedObject
    {
        public const string ClassId = "biosVfPStateCoordType";

        public static readonly PropertyMeta VpPStateCoordTypeMeta = PropertyMeta.Set("HW ALL", "SW ALL", "SW ANY", "platform-default");

        public BiosVfPStateCoordType() : base(ClassId)
        {
        }

        public string VpPStateCoordType { get { return GetValue("vpPStateCoordType"); } set { SetValue("vpPStateCoordType", value); } }
    }

    /// <summary>The BIOS token object biosVfPackageCStateLimit.</summary>
    public class BiosVfPackageCStateLimit : ManagedObject
    {
        public const string ClassId = "biosVfPackageCStateLimit";

        public static readonly PropertyMeta VpPackageCStateLimitMeta = PropertyMeta.Set("C0 state", "C1 state", "C3 state", "C6 state", "C7 state", "No Limit", "platform-default");

        public BiosVfPackageCStateLimit() : base(ClassId)
        {
        }

        public string VpPackageCStateLimit { get { return GetValue("vpPackageCStateLimit"); } set { SetValue("vpPackageCStateLimit", value); } }
    }

    /// <summary>The BIOS token object biosVfPatrolScrub.</summary>
    public class BiosVfPatrolScrub : ManagedObject
    {
        public const string ClassId = "biosVfPatrolScrub";

        public static readonly PropertyMeta VpPatrolScrubMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");

        public BiosVfPatrolScrub() : base(ClassId)
        {
        }

        public string VpPatrolScrub { get { return GetValue("vpPatrolScrub"); } set { SetValue("vpPatrolScrub", value); } }
    }

    /// <summary>The BIOS token object biosVfPatrolScrubDuration.</summary>
    public class BiosVfPatrolScrubDuration : ManagedObject
    {
        public const string ClassId = "biosVfPatrolScrubDuration";

        public BiosVfPatrolScrubDuration() : base(ClassId)
        {
        }

        public string VpPatrolScrubDuration { get { return GetValue("vpPatrolScrubDuration"); } set { SetValue("vpPatrolScrubDuration", value); } }
    }

    /// <summary>The BIOS token object biosVfPchUsb30Mode.</summary>
    public class BiosVfPchUsb30Mode : ManagedObject
    {
        public const string ClassId = "biosVfPchUsb30Mode";

        public static readonly PropertyMeta VpPchUsb30ModeMeta = PropertyMeta.Set("Auto", "Disabled", "Enabled", "platform-default");

        public BiosVfPchUsb30Mode() : base(ClassId)
        {
        }

        public string VpPchUsb30Mode { get { return GetValue("vpPchUsb30Mode"); } set { SetValue("vpPchUsb30Mode", value); } }
    }

    /// <summary>The BIOS token object biosVfProcessorC1E.</summary>
    public class BiosVfProcessorC1E : ManagedObject
    {
        public const string ClassId = "biosVfProcessorC1E";

        public static readonly PropertyMeta VpProcessorC1EMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");

        public BiosVfProcessorC1E() : base(ClassId)
        {
        }

        public string VpProcessorC1E { get { return GetValue("vpProcessorC1E"); } set { SetValue("vpProcessorC1E", value); } }
    }

    /// <summary>The BIOS token object biosVfProcessorC3Report.</summary>
    public class BiosVfProcessorC3Report : ManagedObject
    {
        public const string ClassId = "biosVfProcessorC3Report";

        public static readonly PropertyMeta VpProcessorC3ReportMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");

        public BiosVfProcessorC3Report() : base(ClassId)
        {
        }

        public string VpProcessorC3Report { get { return GetValue("vpProcessorC3Report"); } set { SetValue("vpProcessorC3Report", value); } }
    }

    /// <summary>The BIOS token object biosVfProcessorC6Report.</summary>
    public class BiosVfProcessorC6Report : ManagedObject
    {
        public const string ClassId = "biosVfProcessorC6Report";

        public static readonly PropertyMeta VpProcessorC6ReportMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");

        public BiosVfProcessorC6Report() : base(ClassId)
        {
        }

        public string VpProcessorC6Report { get { return GetValue("vpProcessorC6Report"); } set { SetValue("vpProcessorC6Report", value); } }
    }

    /// <summary>The BIOS token object biosVfProcessorCState.</summary>
    public class BiosVfProcessorCState : ManagedObject
    {
        public const string ClassId = "biosVfProcessorCState";

        public static readonly PropertyMeta VpProcessorCStateMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");

        public BiosVfProcessorCState() : base(ClassId)
        {
        }

        public string VpProcessorCState { get { return GetValue("vpProcessorCState"); } set { SetValue("vpProcessorCState", value); } }
    }

    /// <summary>The BIOS token object biosVfQPIConfig.</summary>
    public class BiosVfQPIConfig : ManagedObject
    {
        public const string ClassId = "biosVfQPIConfig";

        public static readonly PropertyMeta VpQPILinkFrequencyMeta = PropertyMeta.Set("auto", "6.4-gt/s", "7.2-gt/s", "8.0-gt/s", "platform-default");

        public BiosVfQPIConfig() : base(ClassId)
        {
        }

        public string VpQPILinkFrequency { get { return GetValue("vpQPILinkFrequency"); } set { SetValue("vpQPILinkFrequency", value); } }
    }

    /// <summary>The BIOS token object biosVfSataModeSelect.</summary>
    public class BiosVfSataModeSelect : ManagedObject
    {
        public const string ClassId = "biosVfSataModeSelect";

        public static readonly PropertyMeta VpSataModeSelectMeta = PropertyMeta.Set("AHCI", "Disabled", "LSI SW RAID", "platform-default");

        public BiosVfSataModeSelect() : base(ClassId)
        {
        }

        public string VpSataModeSelect { get { return GetValue("vpSataModeSelect"); } set { SetValue("vpSataModeSelect", value); } }
    }

    /// <summary>The BIOS token object biosVfSelectMemoryRASConfiguration.</summary>
    public class BiosVfSelectMemoryRASConfiguration : ManagedObject
    {
        public const string ClassId = "biosVfSelectMemoryRASConfiguration";

        public static readonly PropertyMeta VpSelectMemoryRASConfigurationMeta = PropertyMeta.Set("maximum-performance", "mirroring", "lockstep", "sparing", "platform-default");

        public BiosVfSelectMemoryRASConfiguration() : base(ClassId)
        {
        }

        public string VpSelectMemoryRASConfiguration { get { return GetValue("vpSelectMemoryRASConfiguration"); } set { SetValue("vpSelectMemoryRASConfiguration", value); } }
    }

    /// <summary>The BIOS token object biosVfSerialPortAEnable.</summary>
    public class BiosVfSerialPortAEnable : ManagedObject
    {
        public const string ClassId = "biosVfSerialPortAEnable";

        public static readonly PropertyMeta VpSerialPortAEnableMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");

        public BiosVfSerialPortAEnable() : base(ClassId)
        {
        }

        public string VpSerialPortAEnable { get { return GetValue("vpSerialPortAEnable"); } set { SetValue("vpSerialPortAEnable", value); } }
    }

    /// <summary>The BIOS token object biosVfSparingMode.</summary>
    public class BiosVfSparingMode : ManagedObject
    {
        public const string ClassId = "biosVfSparingMode";

        public static readonly PropertyMeta VpSparingModeMeta = PropertyMeta.Set("dimm-sparing", "rank-sparing", "platform-default");

        public BiosVfSparingMode() : base(ClassId)
        {
        }

        public string VpSparingMode { get { return GetValue("vpSparingMode"); } set { SetValue("vpSparingMode", value); } }
    }

    /// <summary>The BIOS token object biosVfSrIov.</summary>
    public class BiosVfSrIov : ManagedObject
    {
        public const string ClassId = "biosVfSrIov";

        public static readonly PropertyMeta VpSrIovMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");

        public BiosVfSrIov() : base(ClassId)
        {
        }

        public string VpSrIov { get { return GetValue("vpSrIov"); } set { SetValue("vpSrIov", value); } }
    }

    /// <summary>The BIOS token object biosVfTPMSupport.</summary>
    public class BiosVfTPMSupport : ManagedObject
    {
        public const string ClassId = "biosVfTPMSupport";

        public static readonly PropertyMeta VpTPMSupportMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");

        public BiosVfTPMSupport() : base(ClassId)
        {
        }

        public string VpTPMSupport { get { return GetValue("vpTPMSupport"); } set { SetValue("vpTPMSupport", value); } }
    }

    /// <summary>The BIOS token object biosVfUCSMBootOrderRuleControl.</summary>
    public class BiosVfUCSMBootOrderRuleControl : ManagedObject
    {
        public const string ClassId = "biosVfUCSMBootOrderRuleControl";

        public static readonly PropertyMeta VpUCSMBootOrderRuleMeta = PropertyMeta.Set("Loose", "Strict", "platform-default");

        public BiosVfUCSMBootOrderRuleControl() : base(ClassId)
        {
        }

        public string VpUCSMBootOrderRule { get { return GetValue("vpUCSMBootOrderRule"); } set { SetValue("vpUCSMBootOrderRule", value); } }
    }

    /// <summary>The BIOS token object biosVfUSBBootConfig.</summary>
    public class BiosVfUSBBootConfig : ManagedObject
    {
        public const string ClassId = "biosVfUSBBootConfig";

        public static readonly PropertyMeta VpMakeDeviceNonBootableMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");

        public BiosVfUSBBootConfig() : base(ClassId)
        {
        }

        public string VpMakeDeviceNonBootable { get { return GetValue("vpMakeDeviceNonBootable"); } set { SetValue("vpMakeDeviceNonBootable", value); } }
    }

    /// <summary>The BIOS token object biosVfUSBEmulation.</summary>
    public class BiosVfUSBEmulation : ManagedObject
    {
        public const string ClassId = "biosVfUSBEmulation";

        public static readonly PropertyMeta VpUSBEmul6064Meta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");

        public BiosVfUSBEmulation() : base(ClassId)
        {
        }

        public string VpUSBEmul6064 { get { return GetValue("vpUSBEmul6064"); } set { SetValue("vpUSBEmul6064", value); } }
    }

    /// <summary>The BIOS token object biosVfUSBPortsConfig.</summary>
    public class BiosVfUSBPortsConfig : ManagedObject
    {
        public const string ClassId = "biosVfUSBPortsConfig";

        public static readonly PropertyMeta VpAllUsbDevicesMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");
        public static readonly PropertyMeta VpUsbPortRearMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");
        public static readonly PropertyMeta VpUsbPortFrontMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");
        public static readonly PropertyMeta VpUsbPortInternalMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");
        public static readonly PropertyMeta VpUsbPortKVMMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");
        public static readonly PropertyMeta VpUsbPortVMediaMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");
        public static readonly PropertyMeta VpUsbPortSDCardMeta = PropertyMeta.Set("Disabled", "Enabled", "platform-default");

        public BiosVfUSBPortsConfig() : base(ClassId)
        {
        }

        public string VpAllUsbDevices { get { return GetValue("vpAllUsbDevices"); } set { SetValue("vpAllUsbDevices", value); } }

        public string VpUsbPortRear { get { return GetValue("vpUsbPortRear"); } set { SetValue("vpUsbPortRear", value); } }

        public string VpUsbPortFront { get { return GetValue("vpUsbPortFront"); } set { SetValue("vpUsbPortFront", value); } }

        public string VpUsbPortInternal { get { return GetValue("vpUsbPortInternal"); } set { SetValue("vpUsbPortInternal", value); } }

        public string VpUsbPortKVM { get { return GetValue("vpUsbPortKVM"); } set { SetValue("vpUsbPortKVM", value); } }

        public string VpUsbPortVMedia { get { return GetValue("vpUsbPortVMedia"); } set { SetValue("vpUsbPortVMedia", value); } }

        public string VpUsbPortSDCard { get { return GetValue("vpUsbPortSDCard"); } set { SetValue("vpUsbPortSDCard", value); } }
    }

    /// <summary>The BIOS token object biosVfVgaPriority.</summary>
    public class BiosVfVgaPriority : ManagedObject
    {
        public const string ClassId = "biosVfVgaPriority";

        public static readonly PropertyMeta VpVgaPriorityMeta = PropertyMeta.Set("Onboard", "Offboard", "Onboard VGA Disabled", "platform-default");

        public BiosVfVgaPriority() : base(ClassId)
        {
        }

        public string VpVgaPriority { get { return GetValue("vpVgaPriority"); } set { SetValue("vpVgaPriority", value); } }
    }

}
