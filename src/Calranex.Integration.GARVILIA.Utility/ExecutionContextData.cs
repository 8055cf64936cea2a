/*
 * Keeps process-wide state in one shared instance: a WQL connection, a ConfigMgrWrapper built from
 * it only when first needed, a resource ID and a JRE bitness flag. Call SetConnectionManager
 * before reading CMWrapper or Server, because the wrapper takes whatever connection is set when it
 * is first built.
 */
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Calranex.Integration.ConfigurationManager;
using Calranex.Integration.Common;
using Calranex.Integration.Types;
namespace Calranex.Integration.GARVILIA.Utility
{
    public sealed class ExecutionContextData
    {
        WqlConnectionManager wqlConnection;
        ConfigMgrWrapper cmWrapper;
        static readonly ExecutionContextData instance = new ExecutionContextData();
        private ExecutionContextData() { }
        public static ExecutionContextData Instance { get { return instance; } }
        public WqlConnectionManager ConnectionManager { get { return wqlConnection; } }
        public void SetConnectionManager(WqlConnectionManager connection)
        {
            wqlConnection = connection;
            // Dropping the cached wrapper makes CMWrapper build a new one over the new connection
            // on its next read.
            cmWrapper = null;
        }
        public ConfigMgrWrapper CMWrapper
        {
            get
            {
                if (cmWrapper == null)
                {
                    cmWrapper = new ConfigMgrWrapper(wqlConnection);
                }
                return cmWrapper;
            }
        }

        public string ResourceID { get; set; }

        /// <summary>
        /// Each read runs a new lookup with the current ResourceID, and the result is not cached.
        /// </summary>
        public CalranexUCSServer Server { get { return CMWrapper.GetSystemByResourceID(ResourceID); } }

        public bool Is64BitJRE { get; set; }
    }
}
