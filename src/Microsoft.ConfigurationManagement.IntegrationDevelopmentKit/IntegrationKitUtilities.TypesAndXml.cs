using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.ComponentModel;
using System.Globalization;
using Microsoft.ConfigurationManagement.IntegrationDevelopmentKit.Properties;

///<summary>
/// Utility class for shared functions an properties.
///</summary>

namespace Microsoft.ConfigurationManagement.IntegrationDevelopmentKit
{
    public partial class IntegrationKitUtilities
    {
        public static UIntPtr HKCR = new UIntPtr(0x80000000u); // Registry entry HKEY_CLASSES_ROOT
        public static UIntPtr HKCU = new UIntPtr(0x80000001u); // Registry entry HKEY_CURRENT_USER
        public static UIntPtr HKLM = new UIntPtr(0x80000002u); // Registry entry HKEY_LOCAL_MACHINE
        public static UIntPtr HKU = new UIntPtr(0x80000003u); // Registry entry HKEY_USERS

        #region Registry Components

        ///<summary>
        /// Registry Key Access (Bitmask)
        ///</summary>
        [Flags]
        public enum RegistryKeyAccess : uint
        {
            /// <summary>
            /// No Access Rights
            /// </summary>
            None = 0,
            /// <summary>
            /// Query Value Rights
            /// </summary>
            QueryValue = 0x0001,
            /// <summary>
            /// Set Value Rights
            /// </summary>
            SetValue = 0x0002,
            /// <summary>
            /// Create SubKey Rights
            /// </summary>
            CreateSubKey = 0x0004,
            /// <summary>
            /// Enumerate SubKey Rights
            /// </summary>
            EnumerateSubKeys = 0x0008,
            /// <summary>
            /// Notify Rights
            /// </summary>
            Notify = 0x0010,
            /// <summary>
            /// Create Link Rights
            /// </summary>
            CreateLink = 0x0020,
            /// <summary>
            /// WOW64 64-Bit Selector
            /// </summary>
            KEY_WOW64_64KEY = 0x0100,
            /// <summary>
            /// WOW64 32-Bit Selector
            /// </summary>
            KEY_WOW64_32KEY = 0x0200,
            /// <summary>
            /// KEY_WOW64_RES
            /// </summary>
            KEY_WOW64_RES = 0x0300,
            /// <summary>
            /// All Access Rights
            /// </summary>
            AllAccess = 0xF003F,
        }

        /// <summary>
        /// Registry Key Type
        /// </summary>
        [Flags]
        public enum RegistryKeyType : uint
        {
            /// <summary>
            /// None
            /// </summary>
            None = 0,
            /// <summary>
            /// String Value
            /// </summary>
            String = 1,
            /// <summary>
            /// DWORD Value
            /// </summary>
            Dword = 4
        }

        /// <summary>
        /// Registry Type
        /// </summary>
        public enum RegistryType
        {
            /// <summary>
            /// ERROR
            /// </summary>
            NONE = 0,
            /// <summary>
            /// REG_BINARY
            /// </summary>
            REG_BINARY = 1,
            /// <summary>
            /// REG_DWORD
            /// </summary>
            REG_DWORD = 2,
            /// <summary>
            /// REG_EXPAND_SZ
            /// </summary>
            REG_EXPAND_SZ = 3,
            /// <summary>
            /// REG_MULTI_SZ
            /// </summary>
            REG_MULTI_SZ = 4,
            /// <summary>
            /// REG_NONE
            /// </summary>
            REG_NONE = 5,
            /// <summary>
            /// REG_QWORD
            /// </summary>
            REG_QWORD = 6,
            /// <summary>
            /// REG_SZ
            /// </summary>
            REG_SZ = 7,
        }
        #endregion

        #region ConfigMgr Components

        /// <summary>
        /// Site Type
        /// </summary>
        public enum SiteType
        {
            /// <summary>
            /// ERROR
            /// </summary>
            ERROR = 0,
            /// <summary>
            /// SITETYPE_SECONDARY
            /// </summary>
            SECONDARY = 1,
            /// <summary>
            /// SITETYPE_PRIMARY
            /// </summary>
            PRIMARY = 2,
        }

        /// <summary>
        /// TaskSequence Reference
        /// </summary>
        public class SMS_TaskSequence_Reference
        {
            /// <summary>
            /// Package
            /// </summary>
            public string Package;
            /// <summary>
            /// Program
            /// </summary>
            public string Program;
        }

        /// <summary>
        /// TaskSequence Package Struct
        /// </summary>
        public class SMS_TaskSequencePackage
        {
            /// <summary>
            /// ActionInProgress
            /// </summary>
            public int ActionInProgress;
            /// <summary>
            /// AlternateContentProviders
            /// </summary>
            public string AlternateContentProviders;
            /// <summary>
            /// BootImageID
            /// </summary>
            public string BootImageID;
            /// <summary>
            /// Category
            /// </summary>
            public string Category;
            /// <summary>
            /// CustomProgressMsg
            /// </summary>
            public string CustomProgressMsg;
            /// <summary>
            /// DependentProgram
            /// </summary>
            public string DependentProgram;
            /// <summary>
            /// Description
            /// </summary>
            public string Description;
            /// <summary>
            /// Duration
            /// </summary>
            public int Duration;
            /// <summary>
            /// ExtendedData
            /// </summary>
            public byte[] ExtendedData;
            /// <summary>
            /// ExtendedDataSize
            /// </summary>
            public int ExtendedDataSize;
            /// <summary>
            /// ForcedDisconnectDelay
            /// </summary>
            public int ForcedDisconnectDelay;
            /// <summary>
            /// ForcedDisconnectEnabled
            /// </summary>
            public bool ForcedDisconnectEnabled;
            /// <summary>
            /// ForcedDisconnectNumRetries
            /// </summary>
            public int ForcedDisconnectNumRetries;
            /// <summary>
            /// Icon
            /// </summary>
            public byte[] Icon;
            /// <summary>
            /// IconSize
            /// </summary>
            public int IconSize;
            /// <summary>
            /// IgnoreAddressSchedule
            /// </summary>
            public bool IgnoreAddressSchedule;
            /// <summary>
            /// ISVData
            /// </summary>
            public byte[] ISVData;
            /// <summary>
            /// ISVDataSize
            /// </summary>
            public int ISVDataSize;
            /// <summary>
            /// Language
            /// </summary>
            public string Language;
            /// <summary>
            /// LastRefreshTime
            /// </summary>
            public DateTime LastRefreshTime;
            /// <summary>
            /// Manufacturer
            /// </summary>
            public string Manufacturer;
            /// <summary>
            /// MIFFilename
            /// </summary>
            public string MIFFilename;
            /// <summary>
            /// MIFName
            /// </summary>
            public string MIFName;
            /// <summary>
            /// MIFPublisher
            /// </summary>
            public string MIFPublisher;
            /// <summary>
            /// MIFVersion
            /// </summary>
            public string MIFVersion;
            /// <summary>
            /// Name
            /// </summary>
            public string Name;
            /// <summary>
            /// PackageID
            /// </summary>
            public string PackageID;
            /// <summary>
            /// PackageType
            /// </summary>
            public int PackageType;
            /// <summary>
            /// PkgFlags
            /// </summary>
            public int PkgFlags;
            /// <summary>
            /// PkgSourceFlag
            /// </summary>
            public int PkgSourceFlag;
            /// <summary>
            /// PkgSourcePath
            /// </summary>
            public string PkgSourcePath;
            /// <summary>
            /// PreferredAddressType
            /// </summary>
            public string PreferredAddressType;
            /// <summary>
            /// Priority
            /// </summary>
            public int Priority;
            /// <summary>
            /// ProgramFlags
            /// </summary>
            public int ProgramFlags;
            /// <summary>
            /// References
            /// </summary>
            public SMS_TaskSequence_Reference[] References;
            /// <summary>
            /// RefreshPkgSourceFlag
            /// </summary>
            public bool RefreshPkgSourceFlag;
            /// <summary>
            /// RefreshSchedule
            /// </summary>
            public ScheduleToken[] RefreshSchedule;
            /// <summary>
            /// Reserved
            /// </summary>
            public string Reserved;
            /// <summary>
            /// Sequence
            /// </summary>
            public string Sequence;
            /// <summary>
            /// ShareName
            /// </summary>
            public string ShareName;
            /// <summary>
            /// ShareType
            /// </summary>
            public int ShareType;
            /// <summary>
            /// SourceDate
            /// </summary>
            public DateTime SourceDate;
            /// <summary>
            /// SourceSite
            /// </summary>
            public string SourceSite;
            /// <summary>
            /// SourceVersion
            /// </summary>
            public int SourceVersion;
            /// <summary>
            /// StoredPkgPath
            /// </summary>
            public string StoredPkgPath;
            /// <summary>
            /// StoredPkgVersion
            /// </summary>
            public int StoredPkgVersion;
            /// <summary>
            /// SupportedOperatingSystems
            /// </summary>
            public OSDetails[] SupportedOperatingSystems;
            /// <summary>
            /// TaskSequenceFlags
            /// </summary>
            public int TaskSequenceFlags;
            /// <summary>
            /// Type
            /// </summary>
            public int Type;
            /// <summary>
            /// Version
            /// </summary>
            public string Version;
        }

        /// <summary>
        /// Schedule Token Class
        /// </summary>
        public class ScheduleToken
        {
            /// <summary>
            /// DayDuration
            /// </summary>
            public int DayDuration;

            /// <summary>
            /// HourDuration
            /// </summary>
            public int HourDuration;

            /// <summary>
            /// IsGMT
            /// </summary>
            public bool IsGMT;

            /// <summary>
            /// MinuteDuration
            /// </summary>
            public int MinuteDuration;

            /// <summary>
            /// StartTime
            /// </summary>
            public DateTime StartTime;
        }

        /// <summary>
        /// OS Class
        /// </summary>
        public class OSDetails
        {
            /// <summary>
            /// MaxVersion
            /// </summary>
            public string MaxVersion;
            /// <summary>
            /// MinVersion
            /// </summary>
            public string MinVersion;
            /// <summary>
            /// Name
            /// </summary>
            public string Name;
            /// <summary>
            /// Platform
            /// </summary>
            public string Platform;
        }

        /// <summary>
        /// Package Flags
        /// </summary>
        public enum PackageFlag
        {
            /// <summary>
            /// ERROR
            /// </summary>
            ERROR = 0,
            /// <summary>
            /// DO_NOT_DOWNLOAD
            /// </summary>
            DO_NOT_DOWNLOAD = 24,
            /// <summary>
            /// PERSIST_IN_CACHE
            /// </summary>
            PERSIST_IN_CACHE = 25,
            /// <summary>
            /// USE_BINARY_DELTA_REP
            /// </summary>
            USE_BINARY_DELTA_REP = 26,
            /// <summary>
            /// NO_PACKAGE
            /// </summary>
            NO_PACKAGE = 28,
            /// <summary>
            /// USE_SPECIAL_MIF
            /// </summary>
            USE_SPECIAL_MIF = 29,
            /// <summary>
            /// DISTRIBUTE_ON_DEMAND
            /// </summary>
            DISTRIBUTE_ON_DEMAND = 30
        }

        /// <summary>
        /// Program Flags
        /// </summary>
        public enum ProgramFlag
        {
            /// <summary>
            /// AUTHORIZED_DYNAMIC_INSTALL
            /// </summary>
            AUTHORIZED_DYNAMIC_INSTALL = 0,
            /// <summary>
            /// USECUSTOMPROGRESSMSG
            /// </summary>
            USECUSTOMPROGRESSMSG = 1,
            /// <summary>
            /// DEFAULT_PROGRAM
            /// </summary>
            DEFAULT_PROGRAM = 4,
            /// <summary>
            /// DISABLEMOMALERTONRUNNING
            /// </summary>
            DISABLEMOMALERTONRUNNING = 5,
            /// <summary>
            /// MOMALERTONFAIL
            /// </summary>
            MOMALERTONFAIL = 6,
            /// <summary>
            /// RUN_DEPENDANT_ALWAYS
            /// </summary>
            RUN_DEPENDANT_ALWAYS = 7,
            /// <summary>
            /// WINDOWS_CE
            /// </summary>
            WINDOWS_CE = 8,
            /// <summary>
            /// COUNTDOWN
            /// </summary>
            COUNTDOWN = 10,
            /// <summary>
            /// DISABLED
            /// </summary>
            DISABLED = 12,
            /// <summary>
            /// UNATTENDED
            /// </summary>
            UNATTENDED = 13,
            /// <summary>
            /// USERCONTEXT
            /// </summary>
            USERCONTEXT = 14,
            /// <summary>
            /// ADMINRIGHTS
            /// </summary>
            ADMINRIGHTS = 15,
            /// <summary>
            /// EVERYUSER
            /// </summary>
            EVERYUSER = 16,
            /// <summary>
            /// NOUSERLOGGEDIN
            /// </summary>
            NOUSERLOGGEDIN = 17,
            /// <summary>
            /// OKTOQUIT
            /// </summary>
            OKTOQUIT = 18,
            /// <summary>
            /// OKTOREBOOT
            /// </summary>
            OKTOREBOOT = 19,
            /// <summary>
            /// USEUNCPATH
            /// </summary>
            USEUNCPATH = 20,
            /// <summary>
            /// PERSISTCONNECTION
            /// </summary>
            PERSISTCONNECTION = 21,
            /// <summary>
            /// RUNMINIMIZED
            /// </summary>
            RUNMINIMIZED = 22,
            /// <summary>
            /// RUNMAXIMIZED
            /// </summary>
            RUNMAXIMIZED = 23,
            /// <summary>
            /// HIDEWINDOW
            /// </summary>
            HIDEWINDOW = 24,
            /// <summary>
            /// OKTOLOGOFF
            /// </summary>
            OKTOLOGOFF = 25,
            /// <summary>
            /// RUNACCOUNT
            /// </summary>
            RUNACCOUNT = 26,
            /// <summary>
            /// ANY_PLATFORM
            /// </summary>
            ANY_PLATFORM = 27,
            /// <summary>
            /// STILL_RUNNING
            /// </summary>
            STILL_RUNNING = 28,
            /// <summary>
            /// SUPPORT_UNINSTALL
            /// </summary>
            SUPPORT_UNINSTALL = 29
        }

        /// <summary>
        /// Package Type Codes
        /// </summary>
        public enum PackageType
        {
            /// <summary>
            /// SWDPackage
            /// </summary>
            SWDPackage = 0,
            /// <summary>
            /// DriverPackage
            /// </summary>
            DriverPackage = 3,
            /// <summary>
            /// TaskSequencePackage
            /// </summary>
            TaskSequencePackage = 4,
            /// <summary>
            /// SoftwareUpdatePackage
            /// </summary>
            SoftwareUpdatePackage = 5,
            /// <summary>
            /// DeviceSettingPackage
            /// </summary>
            DeviceSettingPackage = 6,
            /// <summary>
            /// SMS_OSImagePackage
            /// </summary>
            OSImagePackage = 257,
            /// <summary>
            /// BootImagePackage
            /// </summary>
            BootImagePackage = 258,
            /// <summary>
            /// SMS_OSInstallPackage
            /// </summary>
            OSInstallPackage = 259, 
        }
		
        /// <summary>
        /// Advertisement Flag Enum
        /// </summary>
        [Flags]
        public enum AdvertisementFlag
        {
            /// <summary>
            /// ERROR
            /// </summary>
            ERROR = 0,
            /// <summary>
            /// DOWNLOAD_IMMEDIATE
            /// </summary>
            IMMEDIATE = 0x00000005,
            /// <summary>
            /// RUN_ON_SYSTEM_STARTUP
            /// </summary>
            ONSYSTEMSTARTUP = 0x00000008,
            /// <summary>
            /// RUN_ON_USER_LOGON
            /// </summary>
            ONUSERLOGON = 0x00000009,
            /// <summary>
            /// RUN_ON_USER_LOGOFF
            /// </summary>
            ONUSERLOGOFF = 0x0000000A,
            /// <summary>
            /// WINDOWS_CE
            /// </summary>
            WINDOWS_CE = 0x0000000F,
            /// <summary>
            /// DONOT_FALLBACK
            /// </summary>
            DONOT_FALLBACK = 0x00000011,
            /// <summary>
            /// ENABLE_TS_FROM_CD_AND_PXE
            /// </summary>
            ENABLE_TS_FROM_CD_AND_PXE = 0x00000012,
            /// <summary>
            /// OVERRIDE_SERVICE_WINDOWS
            /// </summary>
            OVERRIDE_SERVICE_WINDOWS = 0x00000014,
            /// <summary>
            /// REBOOT_OUTSIDE_OF_SERVICE_WINDOWS
            /// </summary>
            REBOOT_OUTSIDE_OF_SERVICE_WINDOWS = 0x00000015,
            /// <summary>
            /// WAKE_ON_LAN_ENABLED
            /// </summary>
            WAKE_ON_LAN_ENABLED = 0x00000016,
            /// <summary>
            /// SHOW_PROGRESS
            /// </summary>
            SHOW_PROGRESS = 0x00000017,
            /// <summary>
            /// NO_DISPLAY
            /// </summary>
            NO_DISPLAY = 0x00000019,
            /// <summary>
            /// ONSLOWNET
            /// </summary>
            ONSLOWNET = 0x0000001A
        }

        /// <summary>
        /// Device Flags
        /// </summary>
        public enum DeviceFlag
        {
            /// <summary>
            /// ERROR
            /// </summary>
            ERROR = 0,
            /// <summary>
            /// ALWAYS_ASSIGN
            /// </summary>
            AlwaysAssign = 24,
            /// <summary>
            /// ASSIGN_WHEN_HIGH_SPEED
            /// </summary>
            AssignWhenHighSpeed = 25,
            /// <summary>
            /// ASSIGN_WHEN_DOCKED
            /// </summary>
            AssignWhenDocked = 26
        }

        /// <summary>
        /// Software Update Schedule Switch
        /// </summary>
        public enum SoftwareUpdateScheduleType
        {
            /// <summary>
            /// None
            /// </summary>
            None,
            /// <summary>
            /// Reboot
            /// </summary>
            Reboot,
            /// <summary>
            /// Recurrence
            /// </summary>
            Recurrence,
            /// <summary>
            /// Mandatory
            /// </summary>
            Mandatory,
            /// <summary>
            /// UserDefined
            /// </summary>
            UserDefined,
        }

        /// <summary>
        /// Site Status
        /// </summary>
        public enum SiteStatus
        {
            /// <summary>
            /// ERROR
            /// </summary>
            ERROR = 0,
            /// <summary>
            /// SITESTATUS_ACTIVE
            /// </summary>
            ACTIVE = 1,
            /// <summary>
            /// SITESTATUS_PENDING
            /// </summary>
            PENDING = 2,
            /// <summary>
            /// SITESTATUS_FAILED
            /// </summary>
            FAILED = 3,
            /// <summary>
            /// SITESTATUS_DELETED
            /// </summary>
            DELETED = 4,
            /// <summary>
            /// SITESTATUS_UPGRADE
            /// </summary>
            UPGRADE = 5,
        }

        /// <summary>
        /// Package Source Flag
        /// </summary>
        public enum PackageSourceFlag
        {
            /// <summary>
            /// STORE_NEEDS_SPECIFYING
            /// </summary>
            StorageNeedsSpecifying = 0,
            /// <summary>
            /// STORE_NO_SOURCE
            /// </summary>
            StorageNoSource = 1,
            /// <summary>
            /// STORE_DIRECT
            /// </summary>
            StorageDirect = 2,
            /// <summary>
            /// STORE_COMPRESS
            /// </summary>
            StorageCompress = 3,
            /// <summary>
            /// STORE_LOCAL
            /// </summary>
            StorageLocal = 4,
        }

        /// <summary>
        /// Day of Week Offset Week Order Enum
        /// </summary>
        public enum WeekOrder
        {
            /// <summary>
            /// LAST
            /// </summary>
            LAST = 0,
            /// <summary>
            /// FIRST
            /// </summary>
            FIRST = 1,
            /// <summary>
            /// SECOND
            /// </summary>
            SECOND = 2,
            /// <summary>
            /// THIRD
            /// </summary>
            THIRD = 3,
            /// <summary>
            /// FOURTH
            /// </summary>
            FOURTH = 4
        }

        /// <summary>
        /// Day of Week Offset Day Enum
        /// </summary>
        public enum DayOfWeek
        {
            /// <summary>
            /// ERROR
            /// </summary>
            ERROR = 0,
            /// <summary>
            /// SUNDAY
            /// </summary>
            SUNDAY = 1,
            /// <summary>
            /// MONDAY
            /// </summary>
            MONDAY = 2,
            /// <summary>
            /// TUESDAY
            /// </summary>
            TUESDAY = 3,
            /// <summary>
            /// WEDNESDAY
            /// </summary>
            WEDNESDAY = 4,
            /// <summary>
            /// THURSDAY
            /// </summary>
            THURSDAY = 5,
            /// <summary>
            /// FRIDAY
            /// </summary>
            FRIDAY = 6,
            /// <summary>
            /// SATURDAY
            /// </summary>
            SATURDAY = 7
        }

        /// <summary>
        /// Action In progress status
        /// </summary>
        public enum ActionInProgress
        {
            /// <summary>
            /// No action is being performed.
            /// </summary>
            NONE = 0,

            /// <summary>
            /// An object on the server is being updated
            /// </summary>
            UPDATE = 1,

            /// <summary>
            /// An object on the server is being added.
            /// </summary>
            ADD = 2,

            /// <summary>
            /// The object on the server is being deleted.
            /// </summary>
            DELETE = 3
        }

        /// <summary>
        /// Collection Status Codes
        /// </summary>
        public enum CollectionStatus
        {
            /// <summary>
            /// NONE
            /// </summary>
            NONE = 0,
            /// <summary>
            /// READY
            /// </summary>
            READY = 1,
            /// <summary>
            /// REFRESHING
            /// </summary>
            REFRESHING = 2,
            /// <summary>
            /// SAVING
            /// </summary>
            SAVING = 3,
            /// <summary>
            /// EVALUATING
            /// </summary>
            EVALUATING = 4,
            /// <summary>
            /// AWAITING_REFRESH
            /// </summary>
            AWAITING_REFRESH = 5,
            /// <summary>
            /// DELETING
            /// </summary>
            DELETING = 6,
            /// <summary>
            /// APPENDING_MEMBER
            /// </summary>
            APPENDING_MEMBER = 7,
            /// <summary>
            /// QUERYING
            /// </summary>
            QUERYING = 8,
        }

        /// <summary>
        /// WQL Query Constraint Operators
        /// </summary>
        [FlagsAttribute]
        public enum ConstraintOperator
        {
            /// <summary>
            /// No Constraint
            /// </summary>
            None = 0x0,
            /// <summary>
            /// EQUAL Constraint
            /// </summary>
            Equals = 0x1,
            /// <summary>
            /// NOT_EQUAL Constraint
            /// </summary>
            NotEquals = 0x2,
            /// <summary>
            /// ONE_OF Constraint
            /// </summary>
            OneOf = 0x3,
            /// <summary>
            /// GREATER_THAN Constraint
            /// </summary>
            GreaterThan = 0x4,
            /// <summary>
            /// LESS_THAN Constraint
            /// </summary>
            LessThan = 0x5,
            /// <summary>
            /// BETWEEN Constraint
            /// </summary>
            Between = 0x6,
            /// <summary>
            /// BEGINS_WITH Constraint
            /// </summary>
            BeginsWith = 0x7,
            /// <summary>
            /// ENDS_WITH Constraint
            /// </summary>
            EndsWith = 0x8,
            /// <summary>
            /// CONTAINS Constraint
            /// </summary>
            Contains = 0x9,
            /// <summary>
            /// LIKE Constraint
            /// </summary>
            Matches = 0xA,
            /// <summary>
            /// ALL_OF Constraint
            /// </summary>
            AllOf = 0xB,
            /// <summary>
            /// NONE_OF Constraint
            /// </summary>
            NoneOf = 0xC,
            /// <summary>
            /// GREATER_EQUALS Constraint
            /// </summary>
            GreaterEquals = 0xD,
            /// <summary>
            /// LESS_EQUALS Constraint
            /// </summary>
            LessEquals = 0xE,
            /// <summary>
            /// NOT_BEGINS_WITH Constraint
            /// </summary>
            NotBeginsWith = 0xF,
            /// <summary>
            /// NOT_ENDS_WITH Constraint
            /// </summary>
            NotEndsWith = 0x10,
            /// <summary>
            /// NOT_CONTAINS Constraint
            /// </summary>
            NotContains = 0x11,
            /// <summary>
            /// NOT_LIKE Constraint
            /// </summary>
            NotMatches = 0x12,
            /// <summary>
            /// IS_NULL Constraint
            /// </summary>
            IsNull = 0x13,
            /// <summary>
            /// AT_LEAST_X_OF Constraint
            /// </summary>
            AtLeast = 0x14,
            /// <summary>
            /// EXACTLY_X_OF Constraint
            /// </summary>
            Exactly = 0x15,
            /// <summary>
            /// OTHER
            /// </summary>
            Other = 0x16
        }

        /// <summary>
        /// Container Item Types
        /// </summary>
        public enum ContainerItemType
        {
            /// <summary>
            /// NONE
            /// </summary>
            None = 0,
            /// <summary>
            /// PACKAGE
            /// </summary>
            Package = 2,
            /// <summary>
            /// ADVERTISEMENT
            /// </summary>
            Advertisement = 3,
            /// <summary>
            /// QUERY_LIBRARY_INFO
            /// </summary>
            Query = 7,
            /// <summary>
            /// REPORT_LIBRARY_INFO
            /// </summary>
            Report = 8,
            /// <summary>
            /// METERED_PRODUCT_RULE
            /// </summary>
            MeteredProductRule = 9,
            /// <summary>
            /// DCM_DESIRED_CONFIGURATION
            /// </summary>
            ConfigurationItem = 11,
            /// <summary>
            /// SMS_OSInstallPackage
            /// </summary>
            OperatingSystemInstallPackage = 14,
            /// <summary>
            /// State Migration
            /// </summary>
            StateMigration = 17,
            /// <summary>
            /// SMS_ImagePackage
            /// </summary>
            ImagePackage = 18,
            /// <summary>
            /// SMS_BootImagePackage
            /// </summary>
            BootImagePackage = 19,
            /// <summary>
            /// SMS_TaskSequencePackage
            /// </summary>
            TaskSequencePackage = 20,
            /// <summary>
            /// SMS_DeviceSettingPackage
            /// </summary>
            DeviceSettingPackage = 21,
            /// <summary>
            /// SMS_DriverPackage
            /// </summary>
            DriverPackage = 23,
            /// <summary>
            /// SMS_Driver
            /// </summary>
            Driver = 25,
            /// <summary>
            /// SMS_SoftwareUpdate
            /// </summary>
            SoftwareUpdate = 1011,
            /// <summary>
            /// SMS_ConfigurationBaseline
            /// </summary>
            ConfigurationBaseline = 2011,
        }

        #endregion

        #region XML Components
        ///<summary>
        /// Get the value of an XMLAttribute
        ///</summary>
        ///<param name="node">The node that holds the Attribute we want the value of</param>
        ///<param name="propertyName">The name of the Attribute we want the value of</param>
        ///<returns>The value of the Attribute <paramref name="propertyName"/></returns>
        public static string GetXmlAttribute(XmlNode node, string propertyName)
        {
            // Returns null when the node has no attributes, when the named attribute is absent, or
            // after a NullReferenceException has been logged. The ArgumentNullExceptions thrown
            // below are not caught by this handler and reach the caller.
            try
            {
                if (node == null)
                {
                    throw new ArgumentNullException("node", Resources.Error_InvalidParameter);
                }

                if (string.IsNullOrEmpty(propertyName))
                {
                    throw new ArgumentNullException("propertyName", Resources.Error_InvalidParameter);
                }

                if (node.Attributes != null && node.Attributes.Count > 0)
                {
                    // XML names are case-sensitive, so "name" does not find an attribute called
                    // "Name".
                    XmlNode currentAttribute = node.Attributes.GetNamedItem(propertyName);
                    if (currentAttribute == null)
                    {
                        return null;
                    }
                    // For an attribute, InnerText is its value with entity references expanded:
                    // a="x &amp; y" yields x & y.
                    return currentAttribute.InnerText;
                }
                else
                {
                    return null;
                }
            }
            catch (NullReferenceException e)
            {
                LogException(LogFile, e);
                return null;
            }
        }

        ///<summary>
        /// Adds or Set the value of an XMLAttribute
        ///</summary>
        ///<param name="node">The node that holds the Attribute we want to add or set the value</param>
        ///<param name="propertyName">The name of the Attribute we want to add or set the value</param>
        ///<param name="propertyValue">The value for the Attribute <paramref name="propertyName"/></param>
        ///<returns>The node with the attribute added or value set.</returns>
        public static XmlNode SetXmlAttribute(XmlNode node, string propertyName, string propertyValue)
        {
            // Returns the node it was given, changed in place, or null after logging a
            // NullReferenceException. The null case arises in the creation branches when node has
            // no attribute collection (a text node, say) or no OwnerDocument (an XmlDocument). A
            // null node or a null or empty propertyName throws ArgumentNullException, which the
            // catch below does not handle.
            try
            {
                if (node == null)
                {
                    throw new ArgumentNullException("node", Resources.Error_InvalidParameter);
                }

                if (string.IsNullOrEmpty(propertyName))
                {
                    throw new ArgumentNullException("propertyName", Resources.Error_InvalidParameter);
                }

                if (node.Attributes != null && node.Attributes.Count > 0)
                {
                    XmlNode currentAttribute = node.Attributes.GetNamedItem(propertyName);
                    if (currentAttribute == null)
                    {
                        // The attribute has to come from the node's own OwnerDocument; one created
                        // by another document cannot be appended to this node.
                        XmlAttribute newAttribute = node.OwnerDocument.CreateAttribute(propertyName);
                        node.Attributes.Append(newAttribute);

                        node.Attributes[propertyName].Value = propertyValue;
                        return node;
                    }
                    else
                    {
                        node.Attributes[propertyName].Value = propertyValue;
                        return node;
                    }
                }
                else
                {
                    // Reached both when the attribute collection is empty and when Attributes is
                    // null. In the second case Append raises the NullReferenceException handled
                    // below.
                    XmlAttribute newAttribute = node.OwnerDocument.CreateAttribute(propertyName);
                    node.Attributes.Append(newAttribute);
                    node.Attributes[propertyName].Value = propertyValue;
                    return node;
                }
            }
            catch (NullReferenceException e)
            {
                LogException(LogFile, e);
                return null;
            }
        }

        ///<summary>
        /// Gets the XML node specified with the given query
        ///</summary>
        ///<param name="doc">The DOC that holds the query result</param>
        ///<param name="query">The query string to locate the right node</param>
        ///<returns>The Single node that matched the query</returns>
        public static XmlNode GetXmlNode(XmlDocument doc, string query)
        {
            // Only null is rejected. An empty or malformed query reaches SelectSingleNode, which
            // throws an XPathException. When several nodes match, the first in document order is
            // returned; no match returns null.
            if (doc == null)
            {
                throw new ArgumentException(Resources.Error_InvalidParameter, "doc");
            }

            if (query == null)
            {
                throw new ArgumentException(Resources.Error_InvalidParameter, "query");
            }

            return doc.SelectSingleNode(query);
        }

        ///<summary>
        /// Gets the XML node specified with the given query
        ///</summary>
        ///<param name="node">The node that holds the query result</param>
        ///<param name="query">The query string to locate the right node</param>
        ///<returns>The value of the Single node that matched the query as a string</returns>
        public static string GetXmlNodeValue(XmlNode node, string query)
        {
            if (node == null)
            {
                throw new ArgumentException(Resources.Error_InvalidParameter, "node");
            }

            if (query == null)
            {
                throw new ArgumentException(Resources.Error_InvalidParameter, "query");
            }

            // Returns InnerXml, which is the markup of the matched node's children, not its text.
            // An element holding a & b returns a &amp; b, and child elements come back as tags. A
            // missing node and an empty node both give null, so callers cannot tell them apart.
            XmlNode value = node.SelectSingleNode(query);
            if (value == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(value.InnerXml))
            {
                return null;
            }
            else
            {
                return value.InnerXml;
            }
        }

        ///<summary>
        /// Gets the XML node specified with the given query
        ///</summary>
        ///<param name="node">The node that holds the query result</param>
        ///<param name="query">The query string to locate the right node</param>
        ///<returns>The Single node that matched the query</returns>
        public static XmlNode GetXmlNode(XmlNode node, string query)
        {
            // A relative query is evaluated with node as the context. A query starting with '/'
            // searches from the document root whatever node is passed.
            if (node == null)
            {
                throw new ArgumentException(Resources.Error_InvalidParameter, "node");
            }

            if (query == null)
            {
                throw new ArgumentException(Resources.Error_InvalidParameter, "query");
            }

            return node.SelectSingleNode(query);
        }

        ///<summary>
        /// Gets the XMLNodeList object that contains all nodes for the given query
        ///</summary>
        ///<param name="doc">The doc that holds the query to retrieve the nodelist</param>
        ///<param name="query">The query string to locate the right nodelist</param>
        ///<returns>The XMLNodeList that matched the query</returns>
        public static XmlNodeList GetXmlNodeList(XmlDocument doc, string query)
        {
            if (doc == null)
            {
                throw new ArgumentException(Resources.Error_InvalidParameter, "doc");
            }

            if (query == null)
            {
                throw new ArgumentException(Resources.Error_InvalidParameter, "query");
            }

            XmlNodeList nodelist = doc.SelectNodes(query);
            // An empty result is turned into null rather than an empty list, so callers must test
            // for null before iterating.
            if (nodelist == null || nodelist.Count == 0)
            {
                return null;
            }

            return nodelist;
        }

        ///<summary>
        /// Gets the XMLNodeList object that contains all nodes for the given query
        ///</summary>
        ///<param name="node">The node that holds the query to retrieve the nodelist</param>
        ///<param name="query">The query string to locate the right nodelist</param>
        ///<returns>The XMLNodeList that matched the query</returns>
        public static XmlNodeList GetXmlNodeList(XmlNode node, string query)
        {
            if (node == null)
            {
                throw new ArgumentException(Resources.Error_InvalidParameter, "node");
            }

            if (query == null)
            {
                throw new ArgumentException(Resources.Error_InvalidParameter, "query");
            }

            XmlNodeList nodelist = node.SelectNodes(query);
            // As in the XmlDocument overload, no matches give null, not an empty list.
            if (nodelist == null || nodelist.Count == 0)
            {
                return null;
            }

            return nodelist;
        }

        /// <summary>
        /// Retrieves an XSD format date string from a DateTime object
        /// </summary>
        /// <param name="date">DateTime object</param>
        /// <returns>XSD format string</returns>
        public static string GetXsdDateTime(DateTime date)
        {
            // 'T' is not a format letter and is copied literally, zzz appends the offset as
            // +hh:mm, and fractional seconds are dropped. InvariantCulture keeps the Gregorian
            // calendar and ':' as the separator. In a custom format ':' means the culture's time
            // separator, so a user culture could otherwise change both.
            return date.ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Validates an XML file using a schema file
        /// </summary>
        /// <param name="xmlFile">XML file name</param>
        /// <param name="schemaFile">XML schema file name</param>
        /// <returns>True if the XML is valid per the schema</returns>
        public static bool IsValidSchema(string xmlFile, string schemaFile)
        {
            // A missing schema file returns false without opening xmlFile. Validation failures and
            // XML parse errors are logged and return false. Other exceptions, such as I/O errors
            // while reading xmlFile, reach the caller.
            if (File.Exists(schemaFile))
            {
                XmlTextReader xmlSchemaTextReader = new XmlTextReader(xmlFile);
                // With no resolver, this reader fetches no external DTDs or entities named in
                // xmlFile.
                xmlSchemaTextReader.XmlResolver = null;
                XmlReaderSettings xmlReaderSettings = new XmlReaderSettings();
                // The handler throws on the first reported event, which ends the read loop, so
                // only that first problem is logged.
                xmlReaderSettings.ValidationEventHandler += new System.Xml.Schema.ValidationEventHandler(ValidationCallBack);
                xmlReaderSettings.ValidationType = ValidationType.Schema;
                xmlReaderSettings.IgnoreWhitespace = true;

                try
                {
                    // A null target namespace means the namespace declared inside the schema file
                    // is used.
                    xmlReaderSettings.Schemas.Add(null, schemaFile);
                }
                catch (FileNotFoundException e)
                {
                    LogException(LogFile, e);
                    return false;
                }
                catch (UnauthorizedAccessException e)
                {
                    LogException(LogFile, e);
                    return false;
                }

                XmlReader xmlReader = XmlReader.Create(xmlSchemaTextReader, xmlReaderSettings);

                try
                {
                    // Validation happens only as nodes are read, so the whole document must be
                    // consumed; stopping early would leave later content unchecked.
                    while (xmlReader.Read())
                    {
                    }
                }
                catch (System.Xml.XmlException e)
                {
                    LogException(LogFile, e);
                    return false;
                }
                catch (System.Data.InvalidExpressionException e)
                {
                    LogException(LogFile, e);
                    return false;
                }
                finally
                {
                    // Runs on every path out of the read loop, including exceptions not caught
                    // above.
                    xmlReader.Close();
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// XML Schema validation CallBack Method
        /// </summary>
        /// <param name="sender">Sending Object</param>
        /// <param name="arg">CallBack Arguments</param>
        static void ValidationCallBack(object sender, System.Xml.Schema.ValidationEventArgs arg)
        {
            // Throwing turns a validation event into an exception that unwinds out of
            // xmlReader.Read(). IsValidSchema catches exactly this type, so changing it here lets
            // validation errors escape that method. The event severity is not checked, so any
            // event that is reported fails validation.
            throw new System.Data.InvalidExpressionException(arg.Message);
        }

        /// <summary>
        /// Formats the incoming XML with Line Feeds
        /// </summary>
        /// <param name="doc">XML document</param>
        /// <returns>LF Formatted XML</returns>
        public static string FormatXml(XmlDocument doc)
        {
            if (doc == null)
            {
                throw new ArgumentException(Resources.Error_InvalidParameter, "doc");
            }

            // Line breaks come from the StringWriter's NewLine, which is Environment.NewLine (CR
            // LF on Windows), not a bare LF. XmlTextWriter's default indentation is two spaces per
            // level.
            using (StringWriter stringWriter = new StringWriter(System.Globalization.CultureInfo.CurrentCulture))
            {
                using (XmlTextWriter xmlTextWriter = new XmlTextWriter(stringWriter))
                {
                    xmlTextWriter.Formatting = Formatting.Indented;
                    doc.WriteTo(xmlTextWriter);
                    return stringWriter.ToString();
                }
            }
        }

        /// <summary>
        /// Copies the XML of one node into another node given the two xpath queries.
        /// </summary>
        /// <param name="sourceDoc">The source XmlDocument from which the node will be selected</param>
        /// <param name="destDoc">The destination XmlDocument where the node will be inserted into</param>
        /// <param name="sourceQuery">The XPath query which specifies the node to be selected from the source</param>
        /// <param name="destQuery">The XPath query which specifies the node into which the source will be copied.</param>
        /// <returns>An Xml Document which has the contents of the source node copied into the destination node.</returns>
        public static XmlDocument CopyXmlNodeToXmlNode(XmlDocument sourceDoc, XmlDocument destDoc, string sourceQuery, string destQuery)
        {
            // Every null or empty argument and every unmatched query returns null without raising,
            // so a null result does not say which input failed.
            if (sourceDoc == null)
            {
                return null;
            }

            if (destDoc == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(sourceQuery))
            {
                return null;
            }

            if (string.IsNullOrEmpty(destQuery))
            {
                return null;
            }

            try
            {
                XmlNode sourceNode = GetXmlNode(sourceDoc, sourceQuery);
                XmlNode destNode = GetXmlNode(destDoc, destQuery);

                if (sourceNode == null)
                {
                    return null;
                }

                if (destNode == null)
                {
                    return null;
                }

                // Get the node to copy and import it into the destination document.
                XmlNode copyNode = destDoc.ImportNode(sourceNode, true);
                // ImportNode with deep set to true is needed because a node owned by sourceDoc
                // cannot be inserted into destDoc; ReplaceChild throws for a node from another
                // document. The copy takes destNode's place outright, so destNode's own name,
                // attributes and children are lost rather than merged. destDoc is changed in
                // place, and the same instance is returned. If destQuery selects the document node
                // itself, ParentNode is null and the catch below handles the failure.
                destNode.ParentNode.ReplaceChild(copyNode, destNode);

                return destDoc;
            }
            catch (Exception ex)
            {
                // Any exception, including an invalid XPath in either query, is shown in a modal
                // message box that blocks until it is dismissed, and the method then returns null.
                MessageBox.Show("Exception encountered while copying XML node.\n" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Converts the INF File Path which is passed to an XMLDocument buffer
        /// </summary>
        /// <param name="infFilePath">Full Path to the INF File</param>
        /// <returns>XML Format String of the INF Contents</returns>
        public static string ConvertInfToXml(string infFilePath)
        {
            // Output is an INF element holding one Section element per header line, each holding
            // Key elements with Name and Value attributes, all in file order. Nothing is merged,
            // so a repeated section header produces a second Section and a repeated key produces a
            // second Key.
            if (!File.Exists(infFilePath))
            {
                throw new FileNotFoundException("ERROR: INF file does not exist", infFilePath);
            }

            // The second argument lets a byte order mark choose the encoding; without one the
            // reader uses UTF-8.
            StreamReader infSR = new StreamReader(infFilePath, true);
            XmlDocument doc = new XmlDocument();

            string line;
            XmlElement root = doc.CreateElement("INF");
            root.SetAttribute("Name", infFilePath);
            doc.AppendChild(root);
            XmlElement section = null;

            // Each physical line is handled on its own; nothing joins a line with the one after
            // it.
            while ((line = infSR.ReadLine()) != null)
            {
                // CleanLine strips whitespace and trailing comments first, so the tests below see
                // [Version] for a line such as   [Version]   ; header.
                line = CleanLine(line);

                if (line != null)
                {
                    // A header is a cleaned line that starts with [ and ends with ]. RemoveQuotes
                    // strips one bracket at each end to give the section name.
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        section = doc.CreateElement("Section");
                        section.SetAttribute("Name", RemoveQuotes(line.Trim()));
                        root.AppendChild(section);
                    }
                    else
                    {
                        // Key lines that come before the first section header have no parent
                        // element and are dropped.
                        if (section != null)
                        {
                            if (!line.StartsWith(";"))
                            {
                                // Needs at least one character before the first '='. Lines with no
                                // '=' at all, such as plain file lists, and lines that start with
                                // '=' produce no element.
                                if (line.IndexOf("=") > 0)
                                {
                                    XmlElement key = doc.CreateElement("Key");
                                    // The key name is everything before the first '=', trimmed,
                                    // and it keeps any quotes or % markers. Only the value is
                                    // passed through RemoveQuotes. Later '=' signs stay in the
                                    // value.
                                    key.SetAttribute("Name", line.Substring(0, line.IndexOf("=")).Trim());
                                    line = line.Substring(line.IndexOf("=") + 1);

                                    // When "PCI\" occurs after the first character of the value,
                                    // everything before its first occurrence is cut off. For
                                    // example, DriverInstall,PCI\VEN_xxxx&DEV_yyyy is stored as
                                    // PCI\VEN_xxxx&DEV_yyyy. A value that begins with "PCI\" is
                                    // left whole, and the match is case-sensitive.
                                    if (line.IndexOf("PCI\\") > 0)  // Hopefully the only impacted section needing special treatment
                                    {
                                        line = line.Substring(line.IndexOf("PCI\\"));
                                    }

                                    // At most one quote, bracket or % is removed from each end:
                                    // "Foo Bar" becomes Foo Bar and %DevDesc% becomes DevDesc. The
                                    // token is not looked up anywhere.
                                    key.SetAttribute("Value", RemoveQuotes(line));
                                    section.AppendChild(key);
                                }
                            }
                        }
                    }
                }
            }
            infSR.Close();

            // OuterXml is one unindented line with no XML declaration, since none was added to
            // doc.
            return doc.OuterXml.ToString();
        }

        /// <summary>
        /// Removes Quotation Marks from the beginning and end of a string
        /// </summary>
        /// <param name="myString">String to quote</param>
        /// <returns>Quoted String</returns>
        public static string RemoveQuotes(string myString)
        {
            // Trims whitespace, then removes at most one character from each end if it is a double
            // quote, [ or %. The ends are checked independently and need not match: "abc] gives
            // abc, and [abc gives abc. Whitespace just inside the removed characters stays, so "
            // abc " gives a value with a leading and trailing space. A lone " becomes an empty
            // string, and null input throws on Trim.
            string myTrimmedString = myString.Trim();

            if (myTrimmedString.StartsWith("\"") || myTrimmedString.StartsWith("[") || myTrimmedString.StartsWith("%"))
            {
                myTrimmedString = myTrimmedString.Substring(1);
            }

            if (myTrimmedString.EndsWith("\"") || myTrimmedString.EndsWith("]") || myTrimmedString.EndsWith("%"))
            {
                myTrimmedString = myTrimmedString.Substring(0, myTrimmedString.Length - 1);
            }

            return myTrimmedString;
        }

        /// <summary>
        /// Cleans the current line of an INF file, removes quotation marks and comments
        /// </summary>
        /// <param name="INFLine">INF Line Input</param>
        /// <returns>INF Line without comments and quotation marks</returns>
        public static string CleanLine(string INFLine)
        {
            // Scans the line one character at a time and carries state across characters. InQuotes
            // flips on each double quote, InSquareBrackets tracks an unquoted [ ] span, and
            // InClass counts % characters since the last separating '='. Quotes, brackets, percent
            // signs and '=' are always copied, so only whitespace and comments are removed here. A
            // null INFLine throws on Length.
            string newLine = null;

            bool InQuotes = false;
            bool InSquareBrackets = false;
            int InClass = 0;

            // Maps each character that needs special handling to its case number in the switch
            // below. Every other character is copied unchanged.
            Dictionary<string, int> myDictionary = new Dictionary<string, int>(8)
                {
                    { "\"", 0 },
                    { "]", 1 },
                    { "[", 2 },
                    { "=", 3 },
                    { " ", 4 },
                    { "\t", 5 },
                    { ";", 6 },
                    { "%", 7 }
                };

            for (int i = 0; i < INFLine.Length; ++i)
            {
                int result;

                if (myDictionary.TryGetValue(INFLine.Substring(i, 1), out result))
                {
                    switch (result)
                    {
                        // Quote toggling ignores brackets, so a double quote inside [ ] still
                        // flips InQuotes. An unbalanced quote leaves the rest of the line in
                        // quoted mode, where spaces, tabs and semicolons are all kept.
                        case 0:
                            InQuotes = !InQuotes;
                            newLine += INFLine.Substring(i, 1);
                            break;
                        // Brackets change state only outside quotes; a bracket inside quotes is
                        // kept as plain text.
                        case 1:
                            if (!InQuotes)
                            {
                                InSquareBrackets = false;
                            }
                            newLine += INFLine.Substring(i, 1);
                            break;
                        case 2:
                            if (!InQuotes)
                            {
                                InSquareBrackets = true;
                            }
                            newLine += INFLine.Substring(i, 1);
                            break;
                        // Only an '=' outside quotes and brackets resets InClass, which makes
                        // spaces after it be dropped again until the next %.
                        case 3:
                            if (!InQuotes && !InSquareBrackets)
                            {
                                InClass = 0;
                                newLine += INFLine.Substring(i, 1);
                            }
                            else
                            {
                                newLine += INFLine.Substring(i, 1);
                            }
                            break;
                        // A space is kept inside quotes or brackets, or after a % seen since the
                        // last separating '='. Anywhere else it is dropped. So Key = Some Value
                        // becomes Key=SomeValue, while %Desc% = "Foo Bar" becomes %Desc% ="Foo
                        // Bar": the first space follows two % signs and survives, the one after
                        // '=' is dropped, and the quoted one is kept.
                        case 4:
                            if (!InQuotes && !InSquareBrackets && InClass == 0)
                            {
                                break;
                            }
                            else
                            {
                                if (!InQuotes && !InSquareBrackets)
                                {
                                    if (InClass > 0)
                                    {
                                        newLine += INFLine.Substring(i, 1);
                                    }
                                }
                                else
                                {
                                    newLine += INFLine.Substring(i, 1);
                                }
                            }
                            break;
                        // Tabs are dropped everywhere outside quotes, including inside brackets
                        // and after a %, unlike spaces.
                        case 5:
                            {
                                if (!InQuotes)
                                {
                                    break;
                                }
                                else
                                {
                                    newLine += INFLine.Substring(i, 1);
                                }
                                break;
                            }
                        // An unquoted ';' starts a comment. The rest of the line is discarded and
                        // whatever was collected so far is returned. That is null when nothing was
                        // kept before the semicolon, for example a line holding only whitespace
                        // and a comment, so such lines are skipped like blank ones.
                        case 6:
                            if (!InQuotes)
                            {
                                return newLine;
                            }
                            else
                            {
                                newLine += INFLine.Substring(i, 1);
                            }
                            break;
                        // Every % increments InClass, inside quotes or not, and nothing but an
                        // unquoted, unbracketed '=' sets it back to 0. After any %, spaces are
                        // kept up to the next such '='.
                        case 7:
                            InClass++;
                            newLine += INFLine.Substring(i, 1);
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    newLine += INFLine.Substring(i, 1);
                }
            }

            // A line that held only whitespace ends here as null instead of an empty string, and
            // ConvertInfToXml skips it.
            if (newLine == null)
            {
                return null;
            }

            if (newLine.Length == 0)
            {
                return null;
            }

            return newLine;
        }

        #endregion
    }
}
