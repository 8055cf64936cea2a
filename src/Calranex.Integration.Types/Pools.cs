using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Calranex.Integration.Types
{
    /// <summary>
    /// Kinds of configuration pool; the name is what the site stores.
    /// </summary>
    public enum ConfigurationPoolType
    {
        /// <summary>
        /// Undefined comes first, so it is the value of an unset field. Because the names are
        /// stored, renaming a member stops rows already saved from matching.
        /// </summary>
        Undefined,
        GenericPool,
        MacPool,
        UuIdPool,
        IpPool,
        WwnPool,
        WwnnPool,
        WwpnPool
    }

    /// <summary>
    /// A pool of MAC, WWNN, WWPN or IP values kept in the site.
    /// </summary>
    public class CalranexConfigurationPool
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string ExtraData { get; set; }

        public string PoolData { get; set; }

        public ConfigurationPoolType PoolType { get; set; }

        public List<string> UsedItems { get; set; }

        public List<string> FreeItems { get; set; }
    }

    /// <summary>
    /// Items a VIC adapter task takes from a pool.
    /// </summary>
    public class VicAdaptorPool
    {
        public string PoolId { get; set; }

        public bool IsAuto { get; set; }

        public List<string> UsedItems { get; set; }

        public List<string> FreeItems { get; set; }
    }

    /// <summary>
    /// A block of a pool: its first value and size.
    /// </summary>
    public class CommonPoolBlock
    {
        public string From { get; set; }

        public string To { get; set; }

        public string Size { get; set; }
    }

    /// <summary>
    /// A block of an IP address pool.
    /// </summary>
    public class IpPoolBlock : CommonPoolBlock
    {
        public string SubnetMask { get; set; }

        public string DefaultGateway { get; set; }

        public string PrimaryDns { get; set; }

        public string SecondaryDns { get; set; }
    }

    public class CommonPool
    {
        /// <summary>
        /// ObservableCollection raises a change for each add and remove, so bound views follow the
        /// block list.
        /// </summary>
        public ObservableCollection<CommonPoolBlock> PoolBlocks { get; set; }
    }

    public class MacWwnWwpPool
    {
        public ObservableCollection<CommonPoolBlock> PoolBlocks { get; set; }
    }

    public class IpAddressPool
    {
        /// <summary>
        /// IP blocks carry their network settings with each block.
        /// </summary>
        public ObservableCollection<IpPoolBlock> PoolBlocks { get; set; }
    }
}
