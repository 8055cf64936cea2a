// Stand-in for the maker's IMC client SDK (namespace Calranex.Imc), written from its callers in this product:
// the managed-object classes (element = class id, attribute = property name with a lower-case first letter).
using System.Collections.Generic;

namespace Calranex.Imc
{

    /// <summary>The aaaLdap object.</summary>
    public class AaaLdap : ManagedObject
    {
        public const string ClassId = "aaaLdap";

        public AaaLdap() : base(ClassId)
        {
        }

        public string AdminState { get { return GetValue("adminState"); } set { SetValue("adminState", value); } }

        public string Basedn { get { return GetValue("basedn"); } set { SetValue("basedn", value); } }

        public string Domain { get { return GetValue("domain"); } set { SetValue("domain", value); } }

        public string Filter { get { return GetValue("filter"); } set { SetValue("filter", value); } }

        public string Attribute { get { return GetValue("attribute"); } set { SetValue("attribute", value); } }

        public string Encryption { get { return GetValue("encryption"); } set { SetValue("encryption", value); } }

        public string LocateDirectoryUsingDNS { get { return GetValue("locateDirectoryUsingDNS"); } set { SetValue("locateDirectoryUsingDNS", value); } }

        public string DnsDomainSource { get { return GetValue("dnsDomainSource"); } set { SetValue("dnsDomainSource", value); } }

        public string DnsSearchDomain { get { return GetValue("dnsSearchDomain"); } set { SetValue("dnsSearchDomain", value); } }

        public string DnsSearchForest { get { return GetValue("dnsSearchForest"); } set { SetValue("dnsSearchForest", value); } }

        public string LdapServer1 { get { return GetValue("ldapServer1"); } set { SetValue("ldapServer1", value); } }

        public string LdapServer2 { get { return GetValue("ldapServer2"); } set { SetValue("ldapServer2", value); } }

        public string LdapServer3 { get { return GetValue("ldapServer3"); } set { SetValue("ldapServer3", value); } }

        public string LdapServer4 { get { return GetValue("ldapServer4"); } set { SetValue("ldapServer4", value); } }

        public string LdapServer5 { get { return GetValue("ldapServer5"); } set { SetValue("ldapServer5", value); } }

        public string LdapServer6 { get { return GetValue("ldapServer6"); } set { SetValue("ldapServer6", value); } }

        public string BindMethod { get { return GetValue("bindMethod"); } set { SetValue("bindMethod", value); } }

        public string BindDn { get { return GetValue("bindDn"); } set { SetValue("bindDn", value); } }

        public string Password { get { return GetValue("password"); } set { SetValue("password", value); } }

        public string GroupAuth { get { return GetValue("groupAuth"); } set { SetValue("groupAuth", value); } }

        public string GroupAttribute { get { return GetValue("groupAttribute"); } set { SetValue("groupAttribute", value); } }

        public uint Timeout { get { return GetUInt("timeout"); } set { SetUInt("timeout", value); } }

        public uint LdapServerPort1 { get { return GetUInt("ldapServerPort1"); } set { SetUInt("ldapServerPort1", value); } }

        public uint LdapServerPort2 { get { return GetUInt("ldapServerPort2"); } set { SetUInt("ldapServerPort2", value); } }

        public uint LdapServerPort3 { get { return GetUInt("ldapServerPort3"); } set { SetUInt("ldapServerPort3", value); } }

        public uint LdapServerPort4 { get { return GetUInt("ldapServerPort4"); } set { SetUInt("ldapServerPort4", value); } }

        public uint LdapServerPort5 { get { return GetUInt("ldapServerPort5"); } set { SetUInt("ldapServerPort5", value); } }

        public uint LdapServerPort6 { get { return GetUInt("ldapServerPort6"); } set { SetUInt("ldapServerPort6", value); } }
    }

    /// <summary>The aaaLdapRoleGroup object.</summary>
    public class AaaLdapRoleGroup : ManagedObject
    {
        public const string ClassId = "aaaLdapRoleGroup";

        public static readonly PropertyMeta RoleMeta = PropertyMeta.Set("", "admin", "user", "read-only");

        public AaaLdapRoleGroup() : base(ClassId)
        {
        }

        public string Name { get { return GetValue("name"); } set { SetValue("name", value); } }

        public string Role { get { return GetValue("role"); } set { SetValue("role", value); } }

        public string Domain { get { return GetValue("domain"); } set { SetValue("domain", value); } }

        public uint Id { get { return GetUInt("id"); } set { SetUInt("id", value); } }
    }

    /// <summary>The aaaUser object.</summary>
    public class AaaUser : ManagedObject
    {
        public const string ClassId = "aaaUser";

        public static readonly PropertyMeta PrivMeta = PropertyMeta.Set("", "admin", "user", "read-only");
        public static readonly PropertyMeta PwdMeta = new PropertyMeta(new UcsPropertyRestriction { Pattern = @"[^\s]+", MinLength = 1, MaxLength = 20 });

        public AaaUser() : base(ClassId)
        {
        }

        public string Name { get { return GetValue("name"); } set { SetValue("name", value); } }

        public string AccountStatus { get { return GetValue("accountStatus"); } set { SetValue("accountStatus", value); } }

        public string Priv { get { return GetValue("priv"); } set { SetValue("priv", value); } }

        public string Pwd { get { return GetValue("pwd"); } set { SetValue("pwd", value); } }

        public uint Id { get { return GetUInt("id"); } set { SetUInt("id", value); } }
    }

    /// <summary>The aaaUserEp object.</summary>
    public class AaaUserEp : ManagedObject
    {
        public const string ClassId = "aaaUserEp";

        public AaaUserEp() : base(ClassId)
        {
        }
    }

    /// <summary>The adaptorEthCompQueueProfile object.</summary>
    public class AdaptorEthCompQueueProfile : ManagedObject
    {
        public const string ClassId = "adaptorEthCompQueueProfile";

        public static readonly PropertyMeta CountMeta = PropertyMeta.Ranges("1-2000");

        public AdaptorEthCompQueueProfile() : base(ClassId)
        {
        }
    }

    /// <summary>The adaptorEthGenProfile object.</summary>
    public class AdaptorEthGenProfile : ManagedObject
    {
        public const string ClassId = "adaptorEthGenProfile";

        public static readonly PropertyMeta VlanMeta = new PropertyMeta(new UcsPropertyRestriction { ValueSet = new List<string> { "NONE" }.AsReadOnly(), Range = new List<string> { "1-4094" }.AsReadOnly() });
        public static readonly PropertyMeta VlanModeMeta = PropertyMeta.Set("ACCESS", "TRUNK");
        public static readonly PropertyMeta RateLimitMeta = new PropertyMeta(new UcsPropertyRestriction { ValueSet = new List<string> { "OFF" }.AsReadOnly(), Range = new List<string> { "1-10000" }.AsReadOnly() });

        public AdaptorEthGenProfile() : base(ClassId)
        {
        }

        public string UplinkFailover { get { return GetValue("uplinkFailover"); } set { SetValue("uplinkFailover", value); } }

        public string UplinkFailbackTimeout { get { return GetValue("uplinkFailbackTimeout"); } set { SetValue("uplinkFailbackTimeout", value); } }

        public string RateLimit { get { return GetValue("rateLimit"); } set { SetValue("rateLimit", value); } }

        public string Vlan { get { return GetValue("vlan"); } set { SetValue("vlan", value); } }

        public string VlanMode { get { return GetValue("vlanMode"); } set { SetValue("vlanMode", value); } }

        public string Order { get { return GetValue("order"); } set { SetValue("order", value); } }

        public string TrustedClassOfService { get { return GetValue("trustedClassOfService"); } set { SetValue("trustedClassOfService", value); } }
    }

    /// <summary>The adaptorEthInterruptProfile object.</summary>
    public class AdaptorEthInterruptProfile : ManagedObject
    {
        public const string ClassId = "adaptorEthInterruptProfile";

        public static readonly PropertyMeta CountMeta = PropertyMeta.Ranges("1-514");
        public static readonly PropertyMeta CoalescingTimeMeta = PropertyMeta.Ranges("0-65535");
        public static readonly PropertyMeta CoalescingTypeMeta = PropertyMeta.Set("MIN", "IDLE");
        public static readonly PropertyMeta ModeMeta = PropertyMeta.Set("MSIx", "MSI", "INTx");

        public AdaptorEthInterruptProfile() : base(ClassId)
        {
        }
    }

    /// <summary>The adaptorEthRecvQueueProfile object.</summary>
    public class AdaptorEthRecvQueueProfile : ManagedObject
    {
        public const string ClassId = "adaptorEthRecvQueueProfile";

        public static readonly PropertyMeta CountMeta = PropertyMeta.Ranges("1-256");
        public static readonly PropertyMeta RingSizeMeta = PropertyMeta.Ranges("64-4096");

        public AdaptorEthRecvQueueProfile() : base(ClassId)
        {
        }
    }

    /// <summary>The adaptorEthUSNICProfile object.</summary>
    public class AdaptorEthUSNICProfile : ManagedObject
    {
        public const string ClassId = "adaptorEthUSNICProfile";

        public static readonly PropertyMeta UsnicCountMeta = PropertyMeta.Ranges("0-225");
        public static readonly PropertyMeta TransmitQueueCountMeta = PropertyMeta.Ranges("1-256");
        public static readonly PropertyMeta ReceiveQueueCountMeta = PropertyMeta.Ranges("1-256");
        public static readonly PropertyMeta CompletionQueueCountMeta = PropertyMeta.Ranges("1-512");
        public static readonly PropertyMeta TransmitQueueRingSizeMeta = PropertyMeta.Ranges("64-4096");
        public static readonly PropertyMeta ReceiveQueueRingSizeMeta = PropertyMeta.Ranges("64-4096");
        public static readonly PropertyMeta InterruptCountMeta = PropertyMeta.Ranges("1-514");
        public static readonly PropertyMeta CoalescingTimeMeta = PropertyMeta.Ranges("0-65535");
        public static readonly PropertyMeta CoalescingTypeMeta = PropertyMeta.Set("MIN", "IDLE");
        public static readonly PropertyMeta ClassOfServiceMeta = new PropertyMeta(new UcsPropertyRestriction { Pattern = @"[0-6]" });

        public AdaptorEthUSNICProfile() : base(ClassId)
        {
        }
    }

    /// <summary>The adaptorEthWorkQueueProfile object.</summary>
    public class AdaptorEthWorkQueueProfile : ManagedObject
    {
        public const string ClassId = "adaptorEthWorkQueueProfile";

        public static readonly PropertyMeta CountMeta = PropertyMeta.Ranges("1-256");
        public static readonly PropertyMeta RingSizeMeta = PropertyMeta.Ranges("64-4096");

        public AdaptorEthWorkQueueProfile() : base(ClassId)
        {
        }
    }

    /// <summary>The adaptorExtEthIf object.</summary>
    public class AdaptorExtEthIf : ManagedObject
    {
        public const string ClassId = "adaptorExtEthIf";

        public AdaptorExtEthIf() : base(ClassId)
        {
        }

        public string Mac { get { return GetValue("mac"); } set { SetValue("mac", value); } }
    }

    /// <summary>The adaptorFcBootTable object.</summary>
    public class AdaptorFcBootTable : ManagedObject
    {
        public const string ClassId = "adaptorFcBootTable";

        public static readonly PropertyMeta TargetWwpnMeta = new PropertyMeta(new UcsPropertyRestriction { Pattern = @"([0-9a-fA-F]{2}:){7}[0-9a-fA-F]{2}" });
        public static readonly PropertyMeta BootLunMeta = PropertyMeta.Ranges("0-255");

        public AdaptorFcBootTable() : base(ClassId)
        {
        }

        public string TargetWwpn { get { return GetValue("targetWwpn"); } set { SetValue("targetWwpn", value); } }

        public uint BootLun { get { return GetUInt("bootLun"); } set { SetUInt("bootLun", value); } }

        public uint Index { get { return GetUInt("index"); } set { SetUInt("index", value); } }
    }

    /// <summary>The adaptorFcGenProfile object.</summary>
    public class AdaptorFcGenProfile : ManagedObject
    {
        public const string ClassId = "adaptorFcGenProfile";

        public AdaptorFcGenProfile() : base(ClassId)
        {
        }

        public string Mac { get { return GetValue("mac"); } set { SetValue("mac", value); } }

        public string Order { get { return GetValue("order"); } set { SetValue("order", value); } }

        public string ClassOfService { get { return GetValue("classOfService"); } set { SetValue("classOfService", value); } }

        public string RateLimit { get { return GetValue("rateLimit"); } set { SetValue("rateLimit", value); } }

        public string Vlan { get { return GetValue("vlan"); } set { SetValue("vlan", value); } }

        public string PersistentLunBind { get { return GetValue("persistentLunBind"); } set { SetValue("persistentLunBind", value); } }

        public uint MaxDataFieldSize { get { return GetUInt("maxDataFieldSize"); } set { SetUInt("maxDataFieldSize", value); } }
    }

    /// <summary>The adaptorGenProfile object.</summary>
    public class AdaptorGenProfile : ManagedObject
    {
        public const string ClassId = "adaptorGenProfile";

        public static readonly PropertyMeta NumOfVMFexIfsMeta = PropertyMeta.Ranges("0-112");

        public AdaptorGenProfile() : base(ClassId)
        {
        }

        public string FipMode { get { return GetValue("fipMode"); } set { SetValue("fipMode", value); } }

        public string VntagMode { get { return GetValue("vntagMode"); } set { SetValue("vntagMode", value); } }

        public uint NumOfVMFexIfs { get { return GetUInt("numOfVMFexIfs"); } set { SetUInt("numOfVMFexIfs", value); } }
    }

    /// <summary>The adaptorHostEthIf object.</summary>
    public class AdaptorHostEthIf : ManagedObject
    {
        public const string ClassId = "adaptorHostEthIf";

        public static readonly PropertyMeta NameMeta = new PropertyMeta(new UcsPropertyRestriction { Pattern = @"[a-zA-Z0-9\-\._:]+", MinLength = 1, MaxLength = 32 });
        public static readonly PropertyMeta MtuMeta = PropertyMeta.Ranges("1500-9000");
        public static readonly PropertyMeta MacMeta = new PropertyMeta(new UcsPropertyRestriction { Pattern = @"([0-9a-fA-F]{2}:){5}[0-9a-fA-F]{2}", ValueSet = new List<string> { "AUTO" }.AsReadOnly() });
        public static readonly PropertyMeta ChannelNumberMeta = PropertyMeta.Ranges("1-1000");
        public static readonly PropertyMeta PortProfileMeta = new PropertyMeta(new UcsPropertyRestriction { Pattern = @"[a-zA-Z0-9_\-\.:]*", MinLength = 0, MaxLength = 80 });
        public static readonly PropertyMeta UplinkPortMeta = new PropertyMeta(new UcsPropertyRestriction { Pattern = @"[0-1]", ValueSet = new List<string> { "0", "1" }.AsReadOnly() });
        public static readonly PropertyMeta ClassOfServiceMeta = new PropertyMeta(new UcsPropertyRestriction { Pattern = @"[0-6]" });

        public AdaptorHostEthIf() : base(ClassId)
        {
        }

        public string Mac { get { return GetValue("mac"); } set { SetValue("mac", value); } }

        public string PxeBoot { get { return GetValue("pxeBoot"); } set { SetValue("pxeBoot", value); } }

        public string UplinkPort { get { return GetValue("uplinkPort"); } set { SetValue("uplinkPort", value); } }

        public string ClassOfService { get { return GetValue("classOfService"); } set { SetValue("classOfService", value); } }

        public string ChannelNumber { get { return GetValue("channelNumber"); } set { SetValue("channelNumber", value); } }

        public string PortProfile { get { return GetValue("portProfile"); } set { SetValue("portProfile", value); } }

        public uint Mtu { get { return GetUInt("mtu"); } set { SetUInt("mtu", value); } }
    }

    /// <summary>The adaptorHostFcIf object.</summary>
    public class AdaptorHostFcIf : ManagedObject
    {
        public const string ClassId = "adaptorHostFcIf";

        public static readonly PropertyMeta WwnnMeta = new PropertyMeta(new UcsPropertyRestriction { Pattern = @"([0-9a-fA-F]{2}:){7}[0-9a-fA-F]{2}" });
        public static readonly PropertyMeta WwpnMeta = new PropertyMeta(new UcsPropertyRestriction { Pattern = @"([0-9a-fA-F]{2}:){7}[0-9a-fA-F]{2}" });

        public AdaptorHostFcIf() : base(ClassId)
        {
        }

        public string Name { get { return GetValue("name"); } set { SetValue("name", value); } }

        public string Wwnn { get { return GetValue("wwnn"); } set { SetValue("wwnn", value); } }

        public string Wwpn { get { return GetValue("wwpn"); } set { SetValue("wwpn", value); } }

        public string UplinkPort { get { return GetValue("uplinkPort"); } set { SetValue("uplinkPort", value); } }

        public string SanBoot { get { return GetValue("sanBoot"); } set { SetValue("sanBoot", value); } }

        public string ChannelNumber { get { return GetValue("channelNumber"); } set { SetValue("channelNumber", value); } }

        public string PortProfile { get { return GetValue("portProfile"); } set { SetValue("portProfile", value); } }

        public string AdminPersistentBindings { get { return GetValue("adminPersistentBindings"); } set { SetValue("adminPersistentBindings", value); } }
    }

    /// <summary>The adaptorUnit object.</summary>
    public class AdaptorUnit : ManagedObject
    {
        public const string ClassId = "adaptorUnit";

        public static readonly PropertyMeta PciSlotMeta = new PropertyMeta(new UcsPropertyRestriction { Pattern = @"[a-zA-Z0-9]+", MinLength = 1, MaxLength = 8 });
        public static readonly PropertyMeta DescriptionMeta = new PropertyMeta(new UcsPropertyRestriction { Pattern = @".*", MinLength = 0, MaxLength = 63 });

        public AdaptorUnit() : base(ClassId)
        {
        }

        public string PciSlot { get { return GetValue("pciSlot"); } set { SetValue("pciSlot", value); } }

        public string Id { get { return GetValue("id"); } set { SetValue("id", value); } }

        public string AdminState { get { return GetValue("adminState"); } set { SetValue("adminState", value); } }

        public string Description { get { return GetValue("description"); } set { SetValue("description", value); } }
    }

    /// <summary>The biosSettings object.</summary>
    public class BiosSettings : ManagedObject
    {
        public const string ClassId = "biosSettings";

        public BiosSettings() : base(ClassId)
        {
        }
    }

    /// <summary>The commIpmiLan object.</summary>
    public class CommIpmiLan : ManagedObject
    {
        public const string ClassId = "commIpmiLan";

        public CommIpmiLan() : base(ClassId)
        {
        }

        public string AdminState { get { return GetValue("adminState"); } set { SetValue("adminState", value); } }

        public string Priv { get { return GetValue("priv"); } set { SetValue("priv", value); } }

        public string Key { get { return GetValue("key"); } set { SetValue("key", value); } }
    }

    /// <summary>The commKvm object.</summary>
    public class CommKvm : ManagedObject
    {
        public const string ClassId = "commKvm";

        public CommKvm() : base(ClassId)
        {
        }

        public string AdminState { get { return GetValue("adminState"); } set { SetValue("adminState", value); } }

        public string LocalVideoState { get { return GetValue("localVideoState"); } set { SetValue("localVideoState", value); } }

        public string EncryptionState { get { return GetValue("encryptionState"); } set { SetValue("encryptionState", value); } }

        public uint Port { get { return GetUInt("port"); } set { SetUInt("port", value); } }

        public uint TotalSessions { get { return GetUInt("totalSessions"); } set { SetUInt("totalSessions", value); } }
    }

    /// <summary>The commNtpProvider object.</summary>
    public class CommNtpProvider : ManagedObject
    {
        public const string ClassId = "commNtpProvider";

        public CommNtpProvider() : base(ClassId)
        {
        }

        public string NtpEnable { get { return GetValue("ntpEnable"); } set { SetValue("ntpEnable", value); } }

        public string NtpServer1 { get { return GetValue("ntpServer1"); } set { SetValue("ntpServer1", value); } }

        public string NtpServer2 { get { return GetValue("ntpServer2"); } set { SetValue("ntpServer2", value); } }

        public string NtpServer3 { get { return GetValue("ntpServer3"); } set { SetValue("ntpServer3", value); } }

        public string NtpServer4 { get { return GetValue("ntpServer4"); } set { SetValue("ntpServer4", value); } }
    }

    /// <summary>The commSnmp object.</summary>
    public class CommSnmp : ManagedObject
    {
        public const string ClassId = "commSnmp";

        public CommSnmp() : base(ClassId)
        {
        }

        public string AdminState { get { return GetValue("adminState"); } set { SetValue("adminState", value); } }

        public string Community { get { return GetValue("community"); } set { SetValue("community", value); } }

        public string TrapCommunity { get { return GetValue("trapCommunity"); } set { SetValue("trapCommunity", value); } }

        public string Com2Sec { get { return GetValue("com2Sec"); } set { SetValue("com2Sec", value); } }

        public string SysContact { get { return GetValue("sysContact"); } set { SetValue("sysContact", value); } }

        public string SysLocation { get { return GetValue("sysLocation"); } set { SetValue("sysLocation", value); } }

        public uint Port { get { return GetUInt("port"); } set { SetUInt("port", value); } }
    }

    /// <summary>The commSnmpTrap object.</summary>
    public class CommSnmpTrap : ManagedObject
    {
        public const string ClassId = "commSnmpTrap";

        public static readonly PropertyMeta VersionMeta = PropertyMeta.Set("v2c", "v3");
        public static readonly PropertyMeta NotificationTypeMeta = PropertyMeta.Set("traps", "informs");
        public static readonly PropertyMeta PortMeta = PropertyMeta.Ranges("1-65535");

        public CommSnmpTrap() : base(ClassId)
        {
        }

        public string AdminState { get { return GetValue("adminState"); } set { SetValue("adminState", value); } }

        public string NotificationType { get { return GetValue("notificationType"); } set { SetValue("notificationType", value); } }

        public string Hostname { get { return GetValue("hostname"); } set { SetValue("hostname", value); } }

        public string User { get { return GetValue("user"); } set { SetValue("user", value); } }

        public string Version { get { return GetValue("version"); } set { SetValue("version", value); } }

        public uint Id { get { return GetUInt("id"); } set { SetUInt("id", value); } }

        public uint Port { get { return GetUInt("port"); } set { SetUInt("port", value); } }
    }

    /// <summary>The commSnmpUser object.</summary>
    public class CommSnmpUser : ManagedObject
    {
        public const string ClassId = "commSnmpUser";

        public static readonly PropertyMeta SecurityLevelMeta = PropertyMeta.Set("", "authnopriv", "authpriv", "noauthnopriv");
        public static readonly PropertyMeta AuthMeta = PropertyMeta.Set("", "MD5", "SHA");
        public static readonly PropertyMeta PrivacyMeta = PropertyMeta.Set("", "DES", "AES");
        public static readonly PropertyMeta AuthPwdMeta = new PropertyMeta(new UcsPropertyRestriction { Pattern = @"[^\s]+", MinLength = 8, MaxLength = 64 });
        public static readonly PropertyMeta PrivacyPwdMeta = new PropertyMeta(new UcsPropertyRestriction { Pattern = @"[^\s]+", MinLength = 8, MaxLength = 64 });

        public CommSnmpUser() : base(ClassId)
        {
        }

        public string Name { get { return GetValue("name"); } set { SetValue("name", value); } }

        public string SecurityLevel { get { return GetValue("securityLevel"); } set { SetValue("securityLevel", value); } }

        public string Auth { get { return GetValue("auth"); } set { SetValue("auth", value); } }

        public string AuthPwd { get { return GetValue("authPwd"); } set { SetValue("authPwd", value); } }

        public string Privacy { get { return GetValue("privacy"); } set { SetValue("privacy", value); } }

        public string PrivacyPwd { get { return GetValue("privacyPwd"); } set { SetValue("privacyPwd", value); } }

        public uint Id { get { return GetUInt("id"); } set { SetUInt("id", value); } }
    }

    /// <summary>The commSsh object.</summary>
    public class CommSsh : ManagedObject
    {
        public const string ClassId = "commSsh";

        public CommSsh() : base(ClassId)
        {
        }

        public string AdminState { get { return GetValue("adminState"); } set { SetValue("adminState", value); } }

        public uint Port { get { return GetUInt("port"); } set { SetUInt("port", value); } }

        public uint SessionTimeout { get { return GetUInt("sessionTimeout"); } set { SetUInt("sessionTimeout", value); } }
    }

    /// <summary>The commSvcEp object.</summary>
    public class CommSvcEp : ManagedObject
    {
        public const string ClassId = "commSvcEp";

        public CommSvcEp() : base(ClassId)
        {
        }
    }

    /// <summary>The commSyslog object.</summary>
    public class CommSyslog : ManagedObject
    {
        public const string ClassId = "commSyslog";

        public CommSyslog() : base(ClassId)
        {
        }

        public string LocalSeverity { get { return GetValue("localSeverity"); } set { SetValue("localSeverity", value); } }

        public string RemoteSeverity { get { return GetValue("remoteSeverity"); } set { SetValue("remoteSeverity", value); } }
    }

    /// <summary>The commSyslogClient object.</summary>
    public class CommSyslogClient : ManagedObject
    {
        public const string ClassId = "commSyslogClient";

        public CommSyslogClient() : base(ClassId)
        {
        }

        public string AdminState { get { return GetValue("adminState"); } set { SetValue("adminState", value); } }

        public string Hostname { get { return GetValue("hostname"); } set { SetValue("hostname", value); } }

        public string Name { get { return GetValue("name"); } set { SetValue("name", value); } }

        public uint Port { get { return GetUInt("port"); } set { SetUInt("port", value); } }
    }

    /// <summary>The commVMediaMap object.</summary>
    public class CommVMediaMap : ManagedObject
    {
        public const string ClassId = "commVMediaMap";

        public CommVMediaMap() : base(ClassId)
        {
        }

        public string Map { get { return GetValue("map"); } set { SetValue("map", value); } }

        public string RemoteFile { get { return GetValue("remoteFile"); } set { SetValue("remoteFile", value); } }

        public string RemoteShare { get { return GetValue("remoteShare"); } set { SetValue("remoteShare", value); } }

        public string VolumeName { get { return GetValue("volumeName"); } set { SetValue("volumeName", value); } }

        public string MountOptions { get { return GetValue("mountOptions"); } set { SetValue("mountOptions", value); } }

        public string MappingStatus { get { return GetValue("mappingStatus"); } set { SetValue("mappingStatus", value); } }
    }

    /// <summary>The computeRackUnit object.</summary>
    public class ComputeRackUnit : ManagedObject
    {
        public const string ClassId = "computeRackUnit";

        public ComputeRackUnit() : base(ClassId)
        {
        }

        public string Serial { get { return GetValue("serial"); } set { SetValue("serial", value); } }

        public string Vendor { get { return GetValue("vendor"); } set { SetValue("vendor", value); } }

        public string Model { get { return GetValue("model"); } set { SetValue("model", value); } }

        public string Name { get { return GetValue("name"); } set { SetValue("name", value); } }

        public string Uuid { get { return GetValue("uuid"); } set { SetValue("uuid", value); } }

        public string AdminPower { get { return GetValue("adminPower"); } set { SetValue("adminPower", value); } }

        public string OperPower { get { return GetValue("operPower"); } set { SetValue("operPower", value); } }

        public string MemorySpeed { get { return GetValue("memorySpeed"); } set { SetValue("memorySpeed", value); } }

        public string TotalMemory { get { return GetValue("totalMemory"); } set { SetValue("totalMemory", value); } }

        public string AvailableMemory { get { return GetValue("availableMemory"); } set { SetValue("availableMemory", value); } }
    }

    /// <summary>The equipmentPsu object.</summary>
    public class EquipmentPsu : ManagedObject
    {
        public const string ClassId = "equipmentPsu";

        public EquipmentPsu() : base(ClassId)
        {
        }

        public string Id { get { return GetValue("id"); } set { SetValue("id", value); } }

        public string Presence { get { return GetValue("presence"); } set { SetValue("presence", value); } }

        public string Model { get { return GetValue("model"); } set { SetValue("model", value); } }

        public string Vendor { get { return GetValue("vendor"); } set { SetValue("vendor", value); } }

        public string Serial { get { return GetValue("serial"); } set { SetValue("serial", value); } }

        public string MaxOutput { get { return GetValue("maxOutput"); } set { SetValue("maxOutput", value); } }
    }

    /// <summary>The equipmentTpm object.</summary>
    public class EquipmentTpm : ManagedObject
    {
        public const string ClassId = "equipmentTpm";

        public EquipmentTpm() : base(ClassId)
        {
        }

        public string Presence { get { return GetValue("presence"); } set { SetValue("presence", value); } }
    }

    /// <summary>The huuController object.</summary>
    public class HuuController : ManagedObject
    {
        public const string ClassId = "huuController";

        public HuuController() : base(ClassId)
        {
        }

        public string Description { get { return GetValue("description"); } set { SetValue("description", value); } }
    }

    /// <summary>The huuFirmwareUpdateStatus object.</summary>
    public class HuuFirmwareUpdateStatus : ManagedObject
    {
        public const string ClassId = "huuFirmwareUpdateStatus";

        public HuuFirmwareUpdateStatus() : base(ClassId)
        {
        }

        public string OverallStatus { get { return GetValue("overallStatus"); } set { SetValue("overallStatus", value); } }

        public string UpdateEndTime { get { return GetValue("updateEndTime"); } set { SetValue("updateEndTime", value); } }
    }

    /// <summary>The huuFirmwareUpdater object.</summary>
    public class HuuFirmwareUpdater : ManagedObject
    {
        public const string ClassId = "huuFirmwareUpdater";

        public HuuFirmwareUpdater() : base(ClassId)
        {
        }

        public string MapType { get { return GetValue("mapType"); } set { SetValue("mapType", value); } }

        public string Password { get { return GetValue("password"); } set { SetValue("password", value); } }

        public string RemoteShare { get { return GetValue("remoteShare"); } set { SetValue("remoteShare", value); } }

        public string RemoteIp { get { return GetValue("remoteIp"); } set { SetValue("remoteIp", value); } }

        public string Username { get { return GetValue("username"); } set { SetValue("username", value); } }

        public string VerifyUpdate { get { return GetValue("verifyUpdate"); } set { SetValue("verifyUpdate", value); } }

        public string UpdateComponent { get { return GetValue("updateComponent"); } set { SetValue("updateComponent", value); } }

        public string StopOnError { get { return GetValue("stopOnError"); } set { SetValue("stopOnError", value); } }

        public string AdminState { get { return GetValue("adminState"); } set { SetValue("adminState", value); } }

        public uint TimeOut { get { return GetUInt("timeOut"); } set { SetUInt("timeOut", value); } }
    }

    /// <summary>The huuUpdateComponentStatus object.</summary>
    public class HuuUpdateComponentStatus : ManagedObject
    {
        public const string ClassId = "huuUpdateComponentStatus";

        public HuuUpdateComponentStatus() : base(ClassId)
        {
        }

        public string UpdateStatus { get { return GetValue("updateStatus"); } set { SetValue("updateStatus", value); } }

        public string ErrorDescription { get { return GetValue("errorDescription"); } set { SetValue("errorDescription", value); } }

        public string Component { get { return GetValue("component"); } set { SetValue("component", value); } }

        public string Description { get { return GetValue("description"); } set { SetValue("description", value); } }

        public string RunningVersion { get { return GetValue("runningVersion"); } set { SetValue("runningVersion", value); } }

        public string NewVersion { get { return GetValue("newVersion"); } set { SetValue("newVersion", value); } }
    }

    /// <summary>The ipBlocking object.</summary>
    public class IpBlocking : ManagedObject
    {
        public const string ClassId = "ipBlocking";

        public IpBlocking() : base(ClassId)
        {
        }

        public string Enable { get { return GetValue("enable"); } set { SetValue("enable", value); } }

        public uint FailCount { get { return GetUInt("failCount"); } set { SetUInt("failCount", value); } }

        public uint FailWindow { get { return GetUInt("failWindow"); } set { SetUInt("failWindow", value); } }

        public uint PenaltyTime { get { return GetUInt("penaltyTime"); } set { SetUInt("penaltyTime", value); } }
    }

    /// <summary>The lsbootBootSecurity object.</summary>
    public class LsbootBootSecurity : ManagedObject
    {
        public const string ClassId = "lsbootBootSecurity";

        public LsbootBootSecurity() : base(ClassId)
        {
        }

        public string SecureBoot { get { return GetValue("secureBoot"); } set { SetValue("secureBoot", value); } }
    }

    /// <summary>The lsbootDef object.</summary>
    public class LsbootDef : ManagedObject
    {
        public const string ClassId = "lsbootDef";

        public LsbootDef() : base(ClassId)
        {
        }
    }

    /// <summary>The lsbootDevPrecision object.</summary>
    public class LsbootDevPrecision : ManagedObject
    {
        public const string ClassId = "lsbootDevPrecision";

        public LsbootDevPrecision() : base(ClassId)
        {
        }

        public string RebootOnUpdate { get { return GetValue("rebootOnUpdate"); } set { SetValue("rebootOnUpdate", value); } }

        public string Reapply { get { return GetValue("reapply"); } set { SetValue("reapply", value); } }

        public string ConfiguredBootMode { get { return GetValue("configuredBootMode"); } set { SetValue("configuredBootMode", value); } }
    }

    /// <summary>The lsbootEfi object.</summary>
    public class LsbootEfi : ManagedObject
    {
        public const string ClassId = "lsbootEfi";

        public static readonly ClassMeta Meta = new ClassMeta("efi-read-only");

        public LsbootEfi() : base(ClassId)
        {
        }
    }

    /// <summary>The lsbootHdd object.</summary>
    public class LsbootHdd : ManagedObject
    {
        public const string ClassId = "lsbootHdd";

        public static readonly PropertyMeta NameMeta = new PropertyMeta(new UcsPropertyRestriction { Pattern = @"[a-zA-Z0-9_\-\.]+", MinLength = 1, MaxLength = 30 });
        public static readonly PropertyMeta SlotMeta = new PropertyMeta(new UcsPropertyRestriction { Pattern = @"[a-zA-Z0-9]+", MinLength = 1, MaxLength = 10 });
        public static readonly PropertyMeta StateMeta = PropertyMeta.Set("Enabled", "Disabled");

        public LsbootHdd() : base(ClassId)
        {
        }

        public string Name { get { return GetValue("name"); } set { SetValue("name", value); } }

        public string Type { get { return GetValue("type"); } set { SetValue("type", value); } }

        public string Subtype { get { return GetValue("subtype"); } set { SetValue("subtype", value); } }

        public string Slot { get { return GetValue("slot"); } set { SetValue("slot", value); } }

        public string State { get { return GetValue("state"); } set { SetValue("state", value); } }

        public uint Order { get { return GetUInt("order"); } set { SetUInt("order", value); } }
    }

    /// <summary>The lsbootIscsi object.</summary>
    public class LsbootIscsi : ManagedObject
    {
        public const string ClassId = "lsbootIscsi";

        public static readonly PropertyMeta PortMeta = PropertyMeta.Ranges("0-255");
        public static readonly PropertyMeta SlotMeta = new PropertyMeta(new UcsPropertyRestriction { Pattern = @"[a-zA-Z0-9]+", MinLength = 1, MaxLength = 10 });

        public LsbootIscsi() : base(ClassId)
        {
        }

        public string Name { get { return GetValue("name"); } set { SetValue("name", value); } }

        public string Type { get { return GetValue("type"); } set { SetValue("type", value); } }

        public string Subtype { get { return GetValue("subtype"); } set { SetValue("subtype", value); } }

        public string Slot { get { return GetValue("slot"); } set { SetValue("slot", value); } }

        public string Port { get { return GetValue("port"); } set { SetValue("port", value); } }

        public string State { get { return GetValue("state"); } set { SetValue("state", value); } }

        public uint Order { get { return GetUInt("order"); } set { SetUInt("order", value); } }
    }

    /// <summary>The lsbootLan object.</summary>
    public class LsbootLan : ManagedObject
    {
        public const string ClassId = "lsbootLan";

        public static readonly ClassMeta Meta = new ClassMeta("lan-read-only");

        public LsbootLan() : base(ClassId)
        {
        }

        public string Order { get { return GetValue("order"); } set { SetValue("order", value); } }
    }

    /// <summary>The lsbootPchStorage object.</summary>
    public class LsbootPchStorage : ManagedObject
    {
        public const string ClassId = "lsbootPchStorage";

        public static readonly PropertyMeta LunMeta = PropertyMeta.Ranges("0-255");

        public LsbootPchStorage() : base(ClassId)
        {
        }

        public string Name { get { return GetValue("name"); } set { SetValue("name", value); } }

        public string Type { get { return GetValue("type"); } set { SetValue("type", value); } }

        public string Lun { get { return GetValue("lun"); } set { SetValue("lun", value); } }

        public string State { get { return GetValue("state"); } set { SetValue("state", value); } }

        public uint Order { get { return GetUInt("order"); } set { SetUInt("order", value); } }
    }

    /// <summary>The lsbootPxe object.</summary>
    public class LsbootPxe : ManagedObject
    {
        public const string ClassId = "lsbootPxe";

        public static readonly PropertyMeta PortMeta = PropertyMeta.Ranges("0-255");
        public static readonly PropertyMeta SlotMeta = new PropertyMeta(new UcsPropertyRestriction { Pattern = @"[a-zA-Z0-9]+", MinLength = 1, MaxLength = 10 });

        public LsbootPxe() : base(ClassId)
        {
        }

        public string Name { get { return GetValue("name"); } set { SetValue("name", value); } }

        public string Type { get { return GetValue("type"); } set { SetValue("type", value); } }

        public string Subtype { get { return GetValue("subtype"); } set { SetValue("subtype", value); } }

        public string Slot { get { return GetValue("slot"); } set { SetValue("slot", value); } }

        public string Port { get { return GetValue("port"); } set { SetValue("port", value); } }

        public string State { get { return GetValue("state"); } set { SetValue("state", value); } }

        public uint Order { get { return GetUInt("order"); } set { SetUInt("order", value); } }
    }

    /// <summary>The lsbootSan object.</summary>
    public class LsbootSan : ManagedObject
    {
        public const string ClassId = "lsbootSan";

        public static readonly PropertyMeta SlotMeta = new PropertyMeta(new UcsPropertyRestriction { Pattern = @"[a-zA-Z0-9]+", MinLength = 1, MaxLength = 10 });
        public static readonly PropertyMeta LunMeta = PropertyMeta.Ranges("0-255");

        public LsbootSan() : base(ClassId)
        {
        }

        public string Name { get { return GetValue("name"); } set { SetValue("name", value); } }

        public string Type { get { return GetValue("type"); } set { SetValue("type", value); } }

        public string Subtype { get { return GetValue("subtype"); } set { SetValue("subtype", value); } }

        public string Slot { get { return GetValue("slot"); } set { SetValue("slot", value); } }

        public string Lun { get { return GetValue("lun"); } set { SetValue("lun", value); } }

        public string State { get { return GetValue("state"); } set { SetValue("state", value); } }

        public uint Order { get { return GetUInt("order"); } set { SetUInt("order", value); } }
    }

    /// <summary>The lsbootSd object.</summary>
    public class LsbootSd : ManagedObject
    {
        public const string ClassId = "lsbootSd";

        public LsbootSd() : base(ClassId)
        {
        }

        public string Name { get { return GetValue("name"); } set { SetValue("name", value); } }

        public string Type { get { return GetValue("type"); } set { SetValue("type", value); } }

        public string Subtype { get { return GetValue("subtype"); } set { SetValue("subtype", value); } }

        public string State { get { return GetValue("state"); } set { SetValue("state", value); } }

        public uint Order { get { return GetUInt("order"); } set { SetUInt("order", value); } }
    }

    /// <summary>The lsbootStorage object.</summary>
    public class LsbootStorage : ManagedObject
    {
        public const string ClassId = "lsbootStorage";

        public static readonly ClassMeta Meta = new ClassMeta("storage-read-write");

        public LsbootStorage() : base(ClassId)
        {
        }
    }

    /// <summary>The lsbootUefiShell object.</summary>
    public class LsbootUefiShell : ManagedObject
    {
        public const string ClassId = "lsbootUefiShell";

        public LsbootUefiShell() : base(ClassId)
        {
        }

        public string Name { get { return GetValue("name"); } set { SetValue("name", value); } }

        public string Type { get { return GetValue("type"); } set { SetValue("type", value); } }

        public string State { get { return GetValue("state"); } set { SetValue("state", value); } }

        public uint Order { get { return GetUInt("order"); } set { SetUInt("order", value); } }
    }

    /// <summary>The lsbootUsb object.</summary>
    public class LsbootUsb : ManagedObject
    {
        public const string ClassId = "lsbootUsb";

        public static readonly PropertyMeta SubtypeMeta = PropertyMeta.Set("usb-cd", "usb-fdd", "usb-hdd");

        public LsbootUsb() : base(ClassId)
        {
        }

        public string Name { get { return GetValue("name"); } set { SetValue("name", value); } }

        public string Type { get { return GetValue("type"); } set { SetValue("type", value); } }

        public string Subtype { get { return GetValue("subtype"); } set { SetValue("subtype", value); } }

        public string State { get { return GetValue("state"); } set { SetValue("state", value); } }

        public uint Order { get { return GetUInt("order"); } set { SetUInt("order", value); } }
    }

    /// <summary>The lsbootVMedia object.</summary>
    public class LsbootVMedia : ManagedObject
    {
        public const string ClassId = "lsbootVMedia";

        public static readonly PropertyMeta SubtypeMeta = PropertyMeta.Set("garvilia-mapped-dvd", "garvilia-mapped-hdd", "kvm-mapped-dvd", "kvm-mapped-fdd", "kvm-mapped-hdd");

        public LsbootVMedia() : base(ClassId)
        {
        }

        public string Name { get { return GetValue("name"); } set { SetValue("name", value); } }

        public string Type { get { return GetValue("type"); } set { SetValue("type", value); } }

        public string Subtype { get { return GetValue("subtype"); } set { SetValue("subtype", value); } }

        public string Access { get { return GetValue("access"); } set { SetValue("access", value); } }

        public string State { get { return GetValue("state"); } set { SetValue("state", value); } }

        public uint Order { get { return GetUInt("order"); } set { SetUInt("order", value); } }
    }

    /// <summary>The lsbootVirtualMedia object.</summary>
    public class LsbootVirtualMedia : ManagedObject
    {
        public const string ClassId = "lsbootVirtualMedia";

        public LsbootVirtualMedia() : base(ClassId)
        {
        }

        public string Order { get { return GetValue("order"); } set { SetValue("order", value); } }

        public string Access { get { return GetValue("access"); } set { SetValue("access", value); } }
    }

    /// <summary>The memoryArray object.</summary>
    public class MemoryArray : ManagedObject
    {
        public const string ClassId = "memoryArray";

        public MemoryArray() : base(ClassId)
        {
        }

        public string FailedMemory { get { return GetValue("failedMemory"); } set { SetValue("failedMemory", value); } }

        public string IgnoredMemory { get { return GetValue("ignoredMemory"); } set { SetValue("ignoredMemory", value); } }

        public string CurrCapacity { get { return GetValue("currCapacity"); } set { SetValue("currCapacity", value); } }

        public string NumOfIgnoredDimms { get { return GetValue("numOfIgnoredDimms"); } set { SetValue("numOfIgnoredDimms", value); } }

        public string RedundantMemory { get { return GetValue("redundantMemory"); } set { SetValue("redundantMemory", value); } }

        public string NumOfFailedDimms { get { return GetValue("numOfFailedDimms"); } set { SetValue("numOfFailedDimms", value); } }

        public string MemoryRASPossible { get { return GetValue("memoryRASPossible"); } set { SetValue("memoryRASPossible", value); } }

        public string MemoryConfiguration { get { return GetValue("memoryConfiguration"); } set { SetValue("memoryConfiguration", value); } }

        public string OverallDIMMStatus { get { return GetValue("overallDIMMStatus"); } set { SetValue("overallDIMMStatus", value); } }

        public string DimmBlackList { get { return GetValue("dimmBlackList"); } set { SetValue("dimmBlackList", value); } }
    }

    /// <summary>The memoryUnit object.</summary>
    public class MemoryUnit : ManagedObject
    {
        public const string ClassId = "memoryUnit";

        public MemoryUnit() : base(ClassId)
        {
        }

        public string Location { get { return GetValue("location"); } set { SetValue("location", value); } }
    }

    /// <summary>The mgmtIf object.</summary>
    public class MgmtIf : ManagedObject
    {
        public const string ClassId = "mgmtIf";

        public static readonly PropertyMeta ExtMaskMeta = new PropertyMeta(new UcsPropertyRestriction { Pattern = @"(([0-9]{1,3})\.){3}[0-9]{1,3}", MinLength = 7, MaxLength = 15 });

        public MgmtIf() : base(ClassId)
        {
        }

        public string ExtGw { get { return GetValue("extGw"); } set { SetValue("extGw", value); } }

        public string ExtIp { get { return GetValue("extIp"); } set { SetValue("extIp", value); } }

        public string ExtMask { get { return GetValue("extMask"); } set { SetValue("extMask", value); } }

        public string Mac { get { return GetValue("mac"); } set { SetValue("mac", value); } }

        public string PortProfile { get { return GetValue("portProfile"); } set { SetValue("portProfile", value); } }
    }

    /// <summary>The networkAdapterEthIf object.</summary>
    public class NetworkAdapterEthIf : ManagedObject
    {
        public const string ClassId = "networkAdapterEthIf";

        public NetworkAdapterEthIf() : base(ClassId)
        {
        }

        public string Mac { get { return GetValue("mac"); } set { SetValue("mac", value); } }
    }

    /// <summary>The networkAdapterUnit object.</summary>
    public class NetworkAdapterUnit : ManagedObject
    {
        public const string ClassId = "networkAdapterUnit";

        public NetworkAdapterUnit() : base(ClassId)
        {
        }

        public string Slot { get { return GetValue("slot"); } set { SetValue("slot", value); } }

        public string Model { get { return GetValue("model"); } set { SetValue("model", value); } }

        public string Presence { get { return GetValue("presence"); } set { SetValue("presence", value); } }

        public string NumIntf { get { return GetValue("numIntf"); } set { SetValue("numIntf", value); } }
    }

    /// <summary>The pidCatalogPCIAdapter object.</summary>
    public class PidCatalogPCIAdapter : ManagedObject
    {
        public const string ClassId = "pidCatalogPCIAdapter";

        public PidCatalogPCIAdapter() : base(ClassId)
        {
        }

        public string Slot { get { return GetValue("slot"); } set { SetValue("slot", value); } }

        public string Description { get { return GetValue("description"); } set { SetValue("description", value); } }

        public string Pid { get { return GetValue("pid"); } set { SetValue("pid", value); } }
    }

    /// <summary>The processorUnit object.</summary>
    public class ProcessorUnit : ManagedObject
    {
        public const string ClassId = "processorUnit";

        public ProcessorUnit() : base(ClassId)
        {
        }

        public string SocketDesignation { get { return GetValue("socketDesignation"); } set { SetValue("socketDesignation", value); } }

        public string Presence { get { return GetValue("presence"); } set { SetValue("presence", value); } }

        public string Model { get { return GetValue("model"); } set { SetValue("model", value); } }

        public string Cores { get { return GetValue("cores"); } set { SetValue("cores", value); } }

        public string Threads { get { return GetValue("threads"); } set { SetValue("threads", value); } }

        public string Speed { get { return GetValue("speed"); } set { SetValue("speed", value); } }
    }

    /// <summary>The storageController object.</summary>
    public class StorageController : ManagedObject
    {
        public const string ClassId = "storageController";

        public StorageController() : base(ClassId)
        {
        }

        public string PciSlot { get { return GetValue("pciSlot"); } set { SetValue("pciSlot", value); } }

        public string Model { get { return GetValue("model"); } set { SetValue("model", value); } }

        public string Vendor { get { return GetValue("vendor"); } set { SetValue("vendor", value); } }

        public string Type { get { return GetValue("type"); } set { SetValue("type", value); } }

        public string Presence { get { return GetValue("presence"); } set { SetValue("presence", value); } }
    }

}
