using System;

namespace Microsoft.ConfigurationManagement.IntegrationDevelopmentKit
{
    /// <summary>
    /// Progress record of a running SccmObjectInstaller (polled by a setup UI through SccmObjectInstaller.Status)
    /// </summary>
    public class InstallerStatus
    {
        #region Properties
        /// <summary>
        /// The section of the configuration file being processed
        /// </summary>
        public string CurrentSection { get; set; }

        /// <summary>
        /// Percentage of the section already processed
        /// </summary>
        public int PercentComplete { get; set; }

        /// <summary>
        /// The last status message
        /// </summary>
        public string StatusMessage { get; set; }

        /// <summary>
        /// The result of the last step
        /// </summary>
        public SccmObjectInstaller.InstallerReturnValue StatusValue { get; set; }
        #endregion
    }
}
