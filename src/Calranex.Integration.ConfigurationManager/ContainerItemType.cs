namespace Calranex.Integration.ConfigurationManager
{
    /// <summary>
    /// Types that can be associated with a Container Item.
    /// </summary>
    public enum ContainerItemType
    {
        /// <summary>
        /// The container item is not a known type.
        /// </summary>
        None,

        /// <summary>
        /// The container item represents a package.
        /// </summary>
        Package = 2,

        /// <summary>
        /// The container item represents an advertisement.
        /// </summary>
        Advertisement = 3,

        /// <summary>
        /// The container item represents a query.
        /// </summary>
        Query = 7,

        /// <summary>
        /// The container item represents a report.
        /// </summary>
        Report = 8,

        /// <summary>
        /// The container item represents a metered product rule.
        /// </summary>
        MeteredProductRule = 9,

        /// <summary>
        /// The container item represents a DCM setting or grouping.
        /// </summary>
        ConfigurationItem = 11,

        /// <summary>
        /// The container item represents an OS installation package.
        /// </summary>
        OperatingSystemInstallPackage = 14,

        /// <summary>
        /// The container item represents a state migration configuration.
        /// </summary>
        StateMigration = 17,

        /// <summary>
        /// The container item represents an image package.
        /// </summary>
        ImagePackage = 18,

        /// <summary>
        /// The container item represents a boot image package.
        /// </summary>
        BootImagePackage = 19,

        /// <summary>
        /// The container item represents a task sequence package.
        /// </summary>
        TaskSequencePackage = 20,

        /// <summary>
        /// The container item represents a device setting package.
        /// </summary>
        DeviceSettingPackage = 21,

        /// <summary>
        /// The container item represents a driver package.
        /// </summary>
        DriverPackage = 23,

        /// <summary>
        /// The container item represents a driver.
        /// </summary>
        Driver = 25,

        /// <summary>
        /// The container item represents a software update.
        /// </summary>
        SoftwareUpdate = 1011,

        /// <summary>
        /// The container item represents a configuration baseline.
        /// </summary>
        ConfigurationBaseline = 2011
    }
}
