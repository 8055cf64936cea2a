/*
 * Declares two enums nested in SccmObjectInstaller: one naming the kinds of objects the installer
 * handles, the other the outcome codes that SetStatusMessage stores as a status value.
 */
using System;

namespace Microsoft.ConfigurationManagement.IntegrationDevelopmentKit
{
    public partial class SccmObjectInstaller
    {
        /// <summary>
        /// Values are explicit and consecutive from None = 0, which is also what an unset NodeType
        /// holds.
        /// </summary>
        public enum NodeType
        {
            None = 0,
            Folder = 1,
            Collection = 2,
            Package = 3,
            Program = 4,
            Advertisement = 5,
            Driver = 6,
            DriverPackage = 7,
            DriverCategory = 8,
            BootImagePackage = 9,
            OSInstallPackage = 10,
            OSImagePackage = 11,
            TaskSequence = 12,
            TaskSequencePackage = 13,
            DcmBaseline = 14,
            DcmConfigurationItem = 15,
            SoftwareUpdate = 16,
            Report = 17,
            Query = 18
        };

        /// <summary>
        /// Without explicit values, Success is 0 and the default, and reordering members renumbers
        /// them.
        /// </summary>
        public enum InstallerReturnValue
        {
            Success,
            Error,
            NoDataFound,
            InvalidParameter,
            ConnectionInvalid,
            Exception,
            Other
        };
    }
}
