/*
 * Runs two kinds of thread-pool work against one address and credential set: AuthenticateGARVILIA
 * pings the address and, if it answers, fetches system information through XMLAPIUtils, while
 * GetHardwareInventory fetches inventory for ServerName. Each method signals the shared
 * ManualResetEvent when its work ends and then raises its own completion event with the result and
 * an error string. ServerName must be set before GetHardwareInventory runs, since it is passed to
 * the inventory call and reported in the event.
 */
using System;
using System.Threading;
using Calranex.Integration.Common;
using Calranex.Integration.Threads.Properties;
using Calranex.Integration.Types;
using Calranex.Integration.XMLAPIUtils;
namespace Calranex.Integration.Threads
{
    /// <summary>
    /// Delegates to handle the AuthenticateGARVILIA and GetHardwareInventory status
    /// </summary>
    public class ServerInformationCollector
    {
        #region Delegates
        public delegate void AuthenticateGARVILIACompletedDelegate(string garviliaIPAddress, CalranexUCSServerInformation serverInformation, string errorString);
        public delegate void InventoryCompletedDelegate(string serverName, HardwareInventoryDetails hwInventoryDetails, string errorString);
        #endregion


        #region Events
        public event AuthenticateGARVILIACompletedDelegate AuthenticateGARVILIACompleted;
        public event InventoryCompletedDelegate InventoryCompleted;
        #endregion

        #region Properties
        /// <summary>
        /// Not set by the constructor; a caller assigns it before queuing GetHardwareInventory.
        /// </summary>
        public string ServerName { get; set; }

        #endregion
        private string CIMCIPAddress;
        private GARVILIACredentials GARVILIACredInfo;

        #region constructor
        public ServerInformationCollector(string garviliaIPaddress, GARVILIACredentials garviliaCred, ManualResetEvent doneEvent)
        {
            this.CIMCIPAddress = garviliaIPaddress;
            this.GARVILIACredInfo = garviliaCred;
            this._doneEvent = doneEvent;
        }
        #endregion


        private ManualResetEvent _doneEvent;

        #region Public Methods
        /// <summary>
        /// To Authenticate the GARVILIA
        /// </summary>
        /// <param name="threadContext"></param>
        public void AuthenticateGARVILIA(Object threadContext)
        {
            GARVILIAApplicationLogger.Instance.LogInfo(CIMCIPAddress,"Starting the Authentication of GARVILIA");
            string errorString = string.Empty;
            // Stays null when the ping fails, so subscribers then get a null record together with
            // the unreachable message.
            CalranexUCSServerInformation primaryServerInformation=null;


            // When the ping fails no XML API call is made, and the error text comes from the
            // resource string instead of the call.
            if (Utilities.PingServer(CIMCIPAddress) == true)
            {

            primaryServerInformation = XMLAPIUtils.XMLAPIUtils.GetCalranexSystemInformation(CIMCIPAddress, this.GARVILIACredInfo, out errorString);

            GARVILIAApplicationLogger.Instance.LogInfo(CIMCIPAddress, "Authetication complete and the result is ", errorString);           
                
            }
            else
            {
                errorString = Resources.IPAddressIsNotReachable;
            }
            // Signalled on both the reachable and unreachable paths and before the event fires, so
            // a waiter is released whether or not authentication worked.
            _doneEvent.Set();

            if(AuthenticateGARVILIACompleted!=null)
            {
                AuthenticateGARVILIACompleted(CIMCIPAddress,primaryServerInformation,errorString);
            }
           
    }


        /// <summary>
        /// To Get the Hardware Inventory
        /// </summary>
        /// <param name="threadContext"></param>
        public void GetHardwareInventory(Object threadContext)
        {

            string errorString = string.Empty;

            // Unlike AuthenticateGARVILIA, this call is made with no reachability check, and
            // errorString holds whatever the call sets.
            HardwareInventoryDetails hwInventoryDetails = XMLAPIUtils.XMLAPIUtils.GetHardwareInventory(this.ServerName,this.CIMCIPAddress, this.GARVILIACredInfo, out errorString);

            GARVILIAApplicationLogger.Instance.LogInfo(ServerName, "GetHW Invetory complete and the result is ", errorString);

            _doneEvent.Set();

            if(InventoryCompleted!=null)
            {

                InventoryCompleted(ServerName, hwInventoryDetails, errorString);
            
            }
           
            
        }
        #endregion

    }
}
