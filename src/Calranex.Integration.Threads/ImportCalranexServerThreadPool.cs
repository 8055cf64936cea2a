/*
 * Imports one server record through a ConfigMgrWrapper and reports the outcome as a serial tag
 * plus error text. Each instance carries one CalranexUCSServerInformation, a shared
 * WqlConnectionManager and a ManualResetEvent that a coordinating thread can wait on, and
 * ImportServer has the signature of a thread-pool work item. The wait handle is signalled as soon
 * as the import call returns and before ImportServerCompleted is raised, so a waiter may resume
 * while the callback is still running.
 */
using System;
using Calranex.Integration.ConfigurationManager;
using Calranex.Integration.Types;
using System.Threading;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Calranex.Integration.Common;
namespace Calranex.Integration.Threads
{
    /// <summary>
    /// This Class is used to Import the Server from thread pool to SCCM
    /// </summary>
    public class ImportCalranexServerThreadPool
    {
        # region Delegates
        public delegate void ImportServerCompletedDelegate(string serialNumber, string errorString);
        #endregion

        #region Events
        public event ImportServerCompletedDelegate ImportServerCompleted;
        #endregion

        Calranex.Integration.Types.CalranexUCSServerInformation ServerInformation;
        ManualResetEvent _doneEvent;        
        WqlConnectionManager Connection;

        #region Constructor
        public ImportCalranexServerThreadPool(Calranex.Integration.Types.CalranexUCSServerInformation serverInformation,
                                           ManualResetEvent doneEvent, WqlConnectionManager connection)
        {
            this.ServerInformation = serverInformation;
            this._doneEvent = doneEvent;
            this.Connection = connection;
        }
        #endregion

        #region Public Methods
        public void ImportServer(Object threadContext)
        {
            GARVILIAApplicationLogger.Instance.LogInfo(ServerInformation.SerialTag, "Calling Import Machine entry for the system");
            ConfigMgrWrapper _configMgr = new ConfigMgrWrapper(this.Connection);
            bool importStatus = _configMgr.ImportMachineEntry(ServerInformation);
            // Set runs whether or not the import succeeded and even with no subscribers, so a
            // waiter is released in every case where ImportMachineEntry returns.
            _doneEvent.Set();
            if (ImportServerCompleted != null)
            {
                if (importStatus)
                {
                    GARVILIAApplicationLogger.Instance.LogInfo(ServerInformation.SerialTag, "Import Machine entry returned success");

                    // An empty error string marks success; the failure branch passes a non-empty
                    // message with the same serial tag.
                    ImportServerCompleted(ServerInformation.SerialTag, string.Empty);
                
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogError(ServerInformation.SerialTag, "Import Machine entry returned a failure");

                    ImportServerCompleted(ServerInformation.SerialTag, "Failed to Import the server");
                }
            }
        }
        #endregion

    }
}
