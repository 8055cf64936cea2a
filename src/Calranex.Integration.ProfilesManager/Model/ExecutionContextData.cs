/*
 * Keeps one process-wide context holding the WQL connection supplied by the caller, a
 * ConfigMgrWrapper built lazily from it, and the connected site code. Its constructor initializes
 * the shared logger from a fixed path, and SetConnectionManager must run before CMWrapper or
 * SiteCode return anything useful.
 */
using Calranex.Integration.Common;
using Calranex.Integration.ConfigurationManager;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace Calranex.Integration.ProfileManager.Model
{
    public sealed class ExecutionContextData
    {
        private static readonly ExecutionContextData instance = new ExecutionContextData();

        public static ExecutionContextData Instance
        {
            get
            {
                return instance;
            }
        }

        private WqlConnectionManager wqlConnection;
        private ConfigMgrWrapper cmWrapper;

        public WqlConnectionManager ConnectionManager
        {
            get
            {
                return wqlConnection;
            }
        }
        private ExecutionContextData()
        {
            string path =  @"C:\Program Files (x86)\Microsoft Configuration Manager\AdminConsole\XmlStorage\Extensions\Calranex\Calranex.Integration.ServerConfigurationUtility.config";
            // This is the common log file. Which is also used in other UI Apps. i.e.,Server Config Utility
            GARVILIAApplicationLogger.IntializeLogger(path);
        }
        public void SetConnectionManager(WqlConnectionManager connection)
        {
            this.wqlConnection = connection;
            // Clearing the cache makes the next CMWrapper read wrap the new connection rather than
            // the previous one.
            cmWrapper = null;       
        }

        public ConfigMgrWrapper CMWrapper
        {
            get
            {
                if (cmWrapper == null)
                {
                    // If no connection has been set yet, the wrapper is built with null.
                    cmWrapper = new ConfigMgrWrapper(wqlConnection);
                }
                return cmWrapper;
            }
        }

        public string SiteCode
        {
            get
            {
                // Any exception, such as no connection or no ConnectedSiteCode entry, gives an
                // empty string.
                try
                {
                    return ConnectionManager.NamedValueDictionary["ConnectedSiteCode"].ToString();
                }
                catch
                {
                    return string.Empty;
                }
            }
        }
    }
}
