/*
 * Looks up one server's record through a ConfigMgrWrapper built over a shared WqlConnectionManager
 * and hands the result to subscribers of FetchServerInfoCompleted. The constructor fixes the
 * server ID and connection, and GetServerInfo, whose object parameter fits a thread-pool work
 * item, does the lookup on whatever thread calls it.
 */
using Calranex.Integration.ConfigurationManager;
using Calranex.Integration.Types;
using System.Collections.Generic;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Calranex.Integration.Common;
namespace Calranex.Integration.Threads
{
    /// <summary>
    /// This Class is used to Get the Server Information from SCCM
    /// </summary>
    public class FetchServerInformation
    {
        # region Delegates
        public delegate void OperationCompletedDelegate(CalranexUCSServer serverInfo);
        # endregion

        # region Events
        public event OperationCompletedDelegate FetchServerInfoCompleted;
        #endregion
        
        WqlConnectionManager Connection;
        string ServerID;
        string NetbiosName;

        #region Constructor
        public FetchServerInformation(KeyValuePair<string,string> serverInfo,WqlConnectionManager connection)
        {
            // The pair's Key is used as the resource ID for the lookup, while its Value is only
            // kept in NetbiosName.
            this.ServerID = serverInfo.Key;
            this.NetbiosName = serverInfo.Value;
            this.Connection = connection;
        }
        #endregion

        #region Public Methods
        public void GetServerInfo(object threadContext)
        {
            GARVILIAApplicationLogger.Instance.LogInfo(ServerID, "Getting the IMC details for the server");
            ConfigMgrWrapper _configMgr = new ConfigMgrWrapper(this.Connection);
            CalranexUCSServer serverInfo = _configMgr.GetSystemByResourceID(ServerID);
            // Subscribers run on the calling thread after the lookup returns; with none attached
            // the result is dropped.
            if(FetchServerInfoCompleted!=null)
            {
                FetchServerInfoCompleted(serverInfo);
            }
        }
        #endregion
    }
}
