using System.Collections.ObjectModel;

namespace Calranex.Integration.Types
{
    /// <summary>
    /// An LDAP role group of an IMC admin profile.
    /// </summary>
    public class LdapRoleGroup
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Domain { get; set; }

        public string Role { get; set; }
    }

    /// <summary>
    /// A local user of an IMC admin profile.
    /// </summary>
    public class LocalUser
    {
        public int Id { get; set; }

        public bool AccountStatus { get; set; }

        public string UserName { get; set; }

        public string Role { get; set; }

        public string Password { get; set; }

        public string PasswordEntered { get; set; }
    }

    /// <summary>
    /// An SNMP v3 user of an IMC admin profile.
    /// </summary>
    public class SnmpUser
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string SecurityLevel { get; set; }

        public string AuthType { get; set; }

        public string AuthPassword { get; set; }

        public string PrivacyType { get; set; }

        public string PrivacyPassword { get; set; }

        public string AuthPasswordEntered { get; set; }

        public string PrivacyPasswordEntered { get; set; }
    }

    /// <summary>
    /// An SNMP trap destination of an IMC admin profile.
    /// </summary>
    public class SnmpTrap
    {
        public int Id { get; set; }

        public bool AdminState { get; set; }

        public string SnmpVersion { get; set; }

        public string TrapType { get; set; }

        public string User { get; set; }

        public string HostName { get; set; }

        public string Port { get; set; }

        public ObservableCollection<string> UserList { get; set; }
    }

    /// <summary>
    /// A VIC adapter of a VIC profile.
    /// </summary>
    public class VicAdaptorConfig
    {
        public string PciSlot { get; set; }

        public string ProductName { get; set; }

        public string UniqueID { get; set; }

        public string FipMode { get; set; }
    }

    /// <summary>
    /// A vNIC of a VIC adapter.
    /// </summary>
    public class vNICsConfig
    {
        public string Name { get; set; }

        public string MTU { get; set; }

        public string usNIC { get; set; }

        public string UplinkPort { get; set; }

        public string CoS { get; set; }

        public string VLAN { get; set; }

        public string VlanMode { get; set; }

        public string PXEBoot { get; set; }

        public string ChannelNumber { get; set; }

        public string PortProfile { get; set; }

        public string UplinkFailover { get; set; }
    }

    /// <summary>
    /// A VM-FEX interface of a VIC adapter.
    /// </summary>
    public class VmFexConfig
    {
        public string Name { get; set; }

        public string MTU { get; set; }

        public string CoS { get; set; }

        public string VLAN { get; set; }

        public string VlanMode { get; set; }

        public string UplinkFailover { get; set; }
    }

    /// <summary>
    /// A vHBA of a VIC adapter.
    /// </summary>
    public class vHBAsConfig
    {
        public string Name { get; set; }

        public string Wwpn { get; set; }

        public string Wwnn { get; set; }

        public string Uplink { get; set; }

        public string Boot { get; set; }

        public string ChannelNumber { get; set; }

        public string PortProfile { get; set; }
    }

    /// <summary>
    /// An entry of a vHBA boot table.
    /// </summary>
    public class BootTableConfig
    {
        public string Index { get; set; }

        public string Wwpn { get; set; }

        public string LUN { get; set; }
    }

    /// <summary>
    /// A device of the legacy BIOS boot order.
    /// </summary>
    public class BootOrderDetails
    {
        public string DisplayText { get; set; }

        public string DeviceRN { get; set; }

        public string DeviceName { get; set; }

        public string Image { get; set; }

        public string Status { get; set; }

        public int Order { get; set; }
    }

    /// <summary>
    /// A device of the precision boot order.
    /// </summary>
    public class PrecisionBootDeviceinfo : NotifyPropertyChanged
    {
        /// <summary>
        /// Only ImagePath and Order raise change notifications, so a binding to Name or Type does
        /// not update when they change.
        /// </summary>
        private string _imagePath;
        private int _order;

        public string Name { get; set; }

        public string Type { get; set; }

        public string ImagePath
        {
            get { return _imagePath; }
            set
            {
                _imagePath = value;
                // The notification is raised even when the new value equals the old one.
                OnPropertyChanged("ImagePath");
            }
        }

        public int Order
        {
            get { return _order; }
            set
            {
                _order = value;
                OnPropertyChanged("Order");
            }
        }
    }

    /// <summary>
    /// Types of precision boot device; the lower-case names are the ones the BIOS task reads, LOCALHDD the controller's.
    /// </summary>
    public enum EnumPrecisionBootDevice
    {
        /// <summary>
        /// Members without a value count up from zero, so HDD is 0 and nvme is 9.
        /// </summary>
        HDD,
        ISCSI,
        PchStorage,
        PXE,
        SAN,
        SDCARD,
        UefiShell,
        USB,
        Vmedia,
        nvme,
        /// <summary>
        /// Each alias shares the value of its upper-case member, so parsing either spelling gives
        /// the same value. nvme has no alias.
        /// </summary>
        hdd = HDD,
        iscsi = ISCSI,
        pxe = PXE,
        san = SAN,
        sd = SDCARD,
        uefishell = UefiShell,
        usb = USB,
        vmedia = Vmedia,
        /// <summary>
        /// Since LOCALHDD is 0, a member added after it without a value would get 1 and clash with
        /// ISCSI. ToString on a shared value may return any of the names that share it.
        /// </summary>
        LOCALHDD = HDD
    }
}
