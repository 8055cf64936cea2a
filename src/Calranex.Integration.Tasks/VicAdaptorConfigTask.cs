using System;
using System.Linq;
using System.Collections.Generic;
using Calranex.Imc;
using System.Xml;
using System.IO;
using Calranex.Integration.Common;
using Calranex.Integration.ConfigurationManager;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Calranex.Integration.Types;
using Calranex.Integration.XMLAPIUtils;
using Calranex.Integration.Tasks.Properties;

/// <summary>
/// Represents a VIC Adapter configuration task, that handles IMC login and applies VIC Adapter config profile
/// </summary>
namespace Calranex.Integration.Tasks
{
    /// <summary>
    /// HostName, CIMCIP, GARVILIACredential and ConfigurationProfile are read here but never
    /// assigned, so they must be filled in before RunConfigurationTask is called.
    /// </summary>
    public class VicAdaptorConfigurationTask : CalranexUCSTask
    {        
        /// <summary>
        /// Parsed profile for the current run; it is reloaded at the start of every run and
        /// searched by XPath for adaptorUnit nodes.
        /// </summary>
        private XmlDocument _profileXml;
        /// <summary>
        /// Set to true by LogError and by the catch in ConfigureAdaptorHostGenProfile, and never
        /// set back to false in this class, so once one request fails the finally block reports
        /// Failed even though the remaining adapters and children were still processed.
        /// </summary>
        private bool isError;
        /// <summary>
        /// Gives access to the pool store over the WQL connection passed to the constructor; used
        /// to read a pool, take free items from it and save used items back.
        /// </summary>
        private ConfigMgrWrapper wrapper;
        /// <summary>
        /// The four pool fields hold state for one adapter at a time: they are replaced for every
        /// discovered adapter, filled by FillPoolsLists, consumed while children are configured,
        /// and saved at the end of DoForAdaptorUnit, so those steps must run in that order.
        /// </summary>
        private VicAdaptorPool _vnicMacPool;
        private VicAdaptorPool _vhbaMacPool;
        private VicAdaptorPool _wwnnPool;
        private VicAdaptorPool _wwpnPool;
        
        /// <summary>
        /// A caller may put an already logged-in handle here; RunConfigurationTask only logs in,
        /// replacing this handle, when IsSessionValid reports false, and with KeepSessionActive the
        /// handle is left open for reuse.
        /// </summary>
        public ImcHandle SessionHandle = new ImcHandle();
        #region Properties

        /// <summary>
        /// Gets or sets the flag to determine whether IMC session to be destroyed at the task end
        /// </summary>
        public bool KeepSessionActive
        {
            get;
            set;
        }

        #endregion
        
        #region Constructor
        /// <summary>
        /// The connection is handed only to the wrapper, which performs all pool reads and writes
        /// for this task.
        /// </summary>
        public VicAdaptorConfigurationTask(WqlConnectionManager connection)
        {
            this.TaskType = "VIC Adapter Configuration";
            wrapper = new ConfigMgrWrapper(connection); 
            // Must be created before FillPoolsLists runs, because that method locks on it.
            lockobj = new object();
        }
        #endregion
        #region Overriden Methods
        
        /// <summary>
        /// Drives the whole task: login, profile parsing, adapter discovery, slot matching, pool
        /// reservation and per-adapter configuration. Each adapter is handled independently, so a
        /// pool shortage or missing rule for one adapter is reported and the loop moves on to the
        /// next. Status starts as Running and is settled only in the finally block.
        /// </summary>
        public override void RunConfigurationTask(object data)
        {
            Status = TaskStatus.Running;
            GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Starting the Vic Adapter Configuration task for the server");
            GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Applying the VIC Adapter Configuration profile: ", ConfigurationProfile.ProfileName);
            StatusMessage = Resources.ApplyVicConfigStart;
            try
            {
                // Logs in only when the current handle is not usable, so a session supplied by the
                // caller is reused as is.
                if (SessionHandle.IsSessionValid()==false)
                {
                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Logging in to IMC.");
                    StatusMessage = Resources.LoggingInToGARVILIANow;
                    SessionHandle = XMLAPIUtils.XMLAPIUtils.Login(CIMCIP, GARVILIACredential);
                }
                // A login that returns null ends in SetFailedStatus and the early return below;
                // the finally block still runs and sets the final status.
                if (SessionHandle != null)
                {
                    try
                    {
                        GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Successfully logged in server : " + CIMCIP);

                        # region Load VIC Adapter Profile
                        // A profile that is not well-formed XML makes LoadXml throw; the return
                        // passes through the finally block, which logs out and sets the final
                        // Status.
                        try
                        {
                            GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Fetched VIC Adapter profile data.", ConfigurationProfile.ProfileData);                            
                            _profileXml = new XmlDocument();
                            _profileXml.LoadXml(this.ConfigurationProfile.ProfileData);                            
                        }
                        catch (Exception e)
                        {
                            GARVILIAApplicationLogger.Instance.LogError(HostName, "Unable to load the profile data", e);
                            SetFailedStatus("Unable to load the Calranex IMC configuration profile.");
                            return;
                        }
                        #endregion

                        #region Assign VIC Adapter Configuration Profile
                        
                        if (_profileXml != null)
                        {
                            bool isAutoApplied = false;
                            StatusMessage = Resources.ApplyVicConfigStart;
                            GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Fetching all VIC Adapters of the Server ");
                            // Reads every adaptorUnit object of the server from IMC; each returned
                            // AdaptorUnit carries the PciSlot used for matching and the Dn used as
                            // the target of later requests.
                            var response  = MethodFactory.ConfigResolveClass(SessionHandle, "adaptorUnit", "false");
                            int intAdaptorCount = response.OutConfigs.GetChild<AdaptorUnit>().Count();
                            // With zero adapters nothing is configured and the task is marked
                            // failed.
                            if (intAdaptorCount > 0)
                            {
                                GARVILIAApplicationLogger.Instance.LogInfo(HostName, string.Format("VIC Adapters Fetched for the Server {0} : {1}", CIMCIP, intAdaptorCount));
                                // The loop keeps going after a failed adapter, so one run can
                                // configure some adapters and report failure for others.
                                foreach (AdaptorUnit adaptor in response.OutConfigs.GetChild<AdaptorUnit>())
                                {
                                    // An exact match is looked up anywhere in the profile by its
                                    // pciSlot attribute; if several nodes share a slot, only the
                                    // first in document order is used. For example, an adapter in
                                    // slot "2" uses the node with pciSlot="2".
                                    XmlNode adaptorNode = _profileXml.SelectSingleNode(string.Format("//adaptorUnit[@pciSlot='{0}']", adaptor.PciSlot));
                                    // Fresh pools for each adapter keep the previous adapter's
                                    // reserved and used items from carrying over.
                                    _vnicMacPool = new VicAdaptorPool();
                                    _vhbaMacPool = new VicAdaptorPool();
                                    _wwnnPool = new VicAdaptorPool();
                                    _wwpnPool = new VicAdaptorPool();

                                    if (adaptorNode != null)
                                    {
                                        // FillPoolsLists needs a PoolInfo child with vNICPool,
                                        // vHBAPool, WWNPool and WWPPool elements under the matched
                                        // adaptorUnit node.
                                        XmlNode adaptorUnitPoolInfoNode = adaptorNode.SelectSingleNode("PoolInfo");
                                        // Settings are sent only when every non-auto pool can
                                        // supply enough free items for this adapter.
                                        if (this.FillPoolsLists(adaptorUnitPoolInfoNode,adaptorNode) == true)
                                        {
                                            GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Applying VIC Adapter Settings for PCI Slot : " + adaptor.PciSlot);

                                            //Applying the settings for the current VIC Adapter
                                            DoForAdaptorUnit(adaptorNode, adaptor);
                                        }else{
                                            // Marks the task failed but does not stop the loop;
                                            // later adapters are still tried.
                                            SetFailedStatus("Error : Not enough pool items found for this server to apply the VIC Adapter Configuration Profile.");
                                            GARVILIAApplicationLogger.Instance.LogError(HostName, " Error : Not enough pool items found for this server to apply the VIC Adapter Configuration Profile.");
                                        }
                                    }
                                    else
                                    {
                                        // The ANY rule is used only when no exact slot rule
                                        // matched and ANY has not yet been applied successfully.
                                        // If filling pools for ANY fails, isAutoApplied stays
                                        // false, so the next unmatched adapter tries ANY again.
                                        if (isAutoApplied == false && _profileXml.SelectSingleNode(string.Format("//adaptorUnit[@pciSlot='{0}']", "ANY")) != null)
                                        {
                                            GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Applying VIC Adapter Settings(ANY) at PCI Slot : " + adaptor.PciSlot);
                                            adaptorNode = _profileXml.SelectSingleNode(string.Format("//adaptorUnit[@pciSlot='{0}']", "ANY"));

                                            XmlNode adaptorUnitPoolInfoNode = adaptorNode.SelectSingleNode("PoolInfo");
                                            if (this.FillPoolsLists(adaptorUnitPoolInfoNode,adaptorNode) == true)
                                            {
                                                if (adaptorNode != null)
                                                {
                                                    DoForAdaptorUnit(adaptorNode, adaptor);
                                                }
                                                isAutoApplied = true; // Set This to true not to apply for second Adapter found with attribute any.
                                            }else{
                                                SetFailedStatus("Error : Not enough pool items found for this server to apply the VIC Adapter Configuration Profile.");
                                                GARVILIAApplicationLogger.Instance.LogError(HostName, " Error : Not enough pool items found for this server to apply the VIC Adapter Configuration Profile.");
                                            }
                                        }
                                        else
                                        {
                                            //To avoid the applying of (ANY) defined setting in the Second Iteration of for Loop, or when the profile defines none. 
                                            SetFailedStatus(string.Format("Error : Rule Matching fails for PCI Slot {0}. No Vic Adapter found for this PCI Slot in VIC Adapter Profile." , adaptor.PciSlot));
                                            GARVILIAApplicationLogger.Instance.LogError(HostName, string.Format("Error : Rule Matching fails for PCI Slot {0}. No Vic Adapter found for this PCI Slot in VIC Adapter Profile.", adaptor.PciSlot));
                                        }
                                    }                                                                        
                                }
                            }
                            else
                            {
                                // Raised when the server reports no adaptorUnit objects at all.
                                SetFailedStatus("Error : No Vic Adapter found for this server to apply the VIC Adapter Configuration Profile.");
                                GARVILIAApplicationLogger.Instance.LogError(HostName, "Error :  No Vic Adapter found in this server to apply the VIC Adapter Configuration Profile.");
                            }
                        }
                        #endregion
                    }
                    catch (Exception e)
                    {
                        // Catches exceptions from pool reading, XPath queries or configuration
                        // requests that escape the helpers, and reports the task as failed.
                        GARVILIAApplicationLogger.Instance.LogError(HostName, "Exception in method" + e.Message, e);
                        SetFailedStatus(Resources.FailedToApplyTheVICAdaptorConfigurationSettings);
                    }
                }
                else
                {
                    // Login produced no handle, so no adapter work is attempted.
                    SetFailedStatus(Resources.FailedToLoginToGARVILIA);
                    return;
                }
            }
            catch (Exception e)
            {
                // Outer safety net for failures in login or in the logging around it.
                GARVILIAApplicationLogger.Instance.LogError(HostName, "Exception in method" + e.Message, e);
                SetFailedStatus(Resources.FailedToApplyTheVICAdaptorConfigurationSettings);
            }
            finally
            {
                // Logs out only when the caller did not ask to keep the session and the handle is
                // still valid; with KeepSessionActive the same handle can be reused by another
                // task.
                if ((this.KeepSessionActive==false)&&(SessionHandle != null) && SessionHandle.IsSessionValid())
                {
                    SessionHandle.Logout();                            
                }
                // Success needs both Status still at Running, which every failure path tries to
                // change through SetFailedStatus, and no failed request recorded in isError; any
                // other combination ends as Failed with a generic message that replaces any
                // earlier StatusMessage.
                if (this.Status == TaskStatus.Running && this.isError == false)
                {
                    this.Status = TaskStatus.Succeed;
                    StatusMessage = "Successfully applied all settings for VIC Adapter.";
                }
                else
                {
                    this.Status = TaskStatus.Failed;
                    StatusMessage = "Error occurred while applying VIC Adapter profile. Refer through the log for more details.";
                }
            }
        }
        readonly object lockobj;        
        /// <summary>
        /// Reserves pool items for one adapter before any settings are sent and returns false as
        /// soon as one non-auto pool cannot supply enough items. Counts come from the profile: one
        /// vNIC MAC per adaptorHostEthIf child, and one vHBA MAC, one WWNN and one WWPN per
        /// adaptorHostFcIf child. For example, 2 vNICs and 3 vHBAs ask for 2 items from the vNIC
        /// pool and 3 items from each of the other three pools.
        /// </summary>
        private bool FillPoolsLists(XmlNode adaptorUnitPoolInfoNode , XmlNode adaptorNode)
        {
            // The lock is per instance, so it only serializes calls made on this same task object.
            lock (lockobj)
            {
                GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Processing for the Pools for current Adapter.");
                bool returnFlag = true;
                #region "Check for VNICPool"
                // Each pool element must carry an isAuto attribute, and a poolID attribute when
                // isAuto is "false".
                XmlNode vNicPoolNode = adaptorUnitPoolInfoNode.SelectSingleNode("vNICPool");
                // Counts only direct adaptorHostEthIf children of the adapter node, which matches
                // the vNICs that DoForAdaptorUnit configures.
                int vnicCount = adaptorNode.SelectNodes("adaptorHostEthIf").Count;
                // The comparison is exact and case-sensitive: only the text "false" selects a real
                // pool, and any other value, such as "False", is treated as auto.
                if (vNicPoolNode.Attributes["isAuto"].Value.Equals("false"))
                {
                    _vnicMacPool.IsAuto = false;
                    _vnicMacPool.PoolId = vNicPoolNode.Attributes["poolID"].Value;
                    // The pool is read first so its free count can be checked before any items are
                    // taken.
                    CalranexConfigurationPool vnicMacPool = wrapper.GetConfigurationPool(_vnicMacPool.PoolId);
                    //Get Free items from vNIC-Mac free pool
                    if (vnicMacPool.FreeItems.Count >= vnicCount)
                    {
                        GARVILIAApplicationLogger.Instance.LogInfo(HostName, string.Format("Getting {0} Mac Addresses from the vNIC-Mac Pool (ID : {1})", vnicCount, _vnicMacPool.PoolId));
                        // Takes exactly vnicCount items. A count of zero with a non-auto pool
                        // gives an empty or null list, which the check below turns into a false
                        // result.
                        _vnicMacPool.FreeItems = wrapper.GetFreeItemsFromPool(vnicMacPool.ID, vnicCount);
                        _vnicMacPool.UsedItems = new List<string>();
                        // An empty or null result after a successful count check still counts as a
                        // shortage.
                        if (_vnicMacPool.FreeItems == null || _vnicMacPool.FreeItems.Count <= 0)
                        {
                            return false;   
                        }
                    }
                    else
                    {
                        GARVILIAApplicationLogger.Instance.LogError(HostName, string.Format("{0} Mac Addresses not found free in the vNIC-Mac Pool (ID : {1})", vnicCount, _vnicMacPool.PoolId));
                        return false;
                    }
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Mac is assigned to AUTO for vNICs");
                    _vnicMacPool.IsAuto = true;
                }

                #endregion

                #region "Check for VHBAPool"
                // Same steps as the vNIC pool, using adaptorHostFcIf children to size the vHBA MAC
                // request.
                XmlNode vHbaPoolNode = adaptorUnitPoolInfoNode.SelectSingleNode("vHBAPool");
                // This vHBA count also sizes the WWNN and WWPN requests below, since every vHBA
                // gets one of each.
                int vHBACount = adaptorNode.SelectNodes("adaptorHostFcIf").Count;
                if (vHbaPoolNode.Attributes["isAuto"].Value.Equals("false"))
                {
                    _vhbaMacPool.IsAuto = false;
                    _vhbaMacPool.PoolId = vHbaPoolNode.Attributes["poolID"].Value;
                    CalranexConfigurationPool vhbaMacPool = wrapper.GetConfigurationPool(_vhbaMacPool.PoolId);
                    //Get Free items from vHBA-Mac free pool
                    if (vhbaMacPool.FreeItems.Count >= vHBACount)
                    {
                        GARVILIAApplicationLogger.Instance.LogInfo(HostName, string.Format("Getting {0} Mac Addresses from the vHBA-Mac Pool (ID : {1})", vHBACount, _vhbaMacPool.PoolId));
                        _vhbaMacPool.FreeItems = wrapper.GetFreeItemsFromPool(vhbaMacPool.ID, vHBACount);
                        _vhbaMacPool.UsedItems = new List<string>();
                        if (_vhbaMacPool.FreeItems == null || _vhbaMacPool.FreeItems.Count <= 0)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        GARVILIAApplicationLogger.Instance.LogError(HostName, string.Format("{0} Mac Addresses not found free in the vHBA-Mac Pool (ID : {1})", vHBACount, _vhbaMacPool.PoolId));
                        return false;
                    }
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Mac is assigned to AUTO for vHBAs");
                    _vhbaMacPool.IsAuto = true;
                }
                #endregion

                #region "Check for WWNNPool"
                // WWNN values come from the element named WWNPool, one per vHBA.
                XmlNode WWNNPoolNode = adaptorUnitPoolInfoNode.SelectSingleNode("WWNPool");
                if (WWNNPoolNode.Attributes["isAuto"].Value.Equals("false"))
                {
                    _wwnnPool.IsAuto = false;
                    _wwnnPool.PoolId = WWNNPoolNode.Attributes["poolID"].Value;
                    CalranexConfigurationPool wwnnPool = wrapper.GetConfigurationPool(_wwnnPool.PoolId);
                    //Get Free items from WWNN free pool
                    if (wwnnPool.FreeItems.Count >= vHBACount)
                    {
                        GARVILIAApplicationLogger.Instance.LogInfo(HostName, string.Format("Getting {0} WWNNs from the WWNN-Pool (ID : {1})", vHBACount, _wwnnPool.PoolId));
                        // WWNNs are taken in the same quantity as vHBA MACs, so every vHBA that is
                        // created can consume one of each.
                        _wwnnPool.FreeItems = wrapper.GetFreeItemsFromPool(wwnnPool.ID, vHBACount);
                        _wwnnPool.UsedItems = new List<string>();
                        if (_wwnnPool.FreeItems == null || _wwnnPool.FreeItems.Count <= 0)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        GARVILIAApplicationLogger.Instance.LogError(HostName, string.Format("{0} WWNNs not found free in the WWNN-Pool (ID : {1})", vHBACount, _wwnnPool.PoolId));
                        return false;
                    }
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, "WWNN is assigned to AUTO");
                    _wwnnPool.IsAuto = true;
                }
                #endregion

                #region "Check for WWPPool"
                // WWPN values come from the element named WWPPool, again one per vHBA.
                XmlNode WWPNPoolNode = adaptorUnitPoolInfoNode.SelectSingleNode("WWPPool");
                if (WWPNPoolNode.Attributes["isAuto"].Value.Equals("false"))
                {
                    _wwpnPool.IsAuto = false;
                    _wwpnPool.PoolId = WWPNPoolNode.Attributes["poolID"].Value;
                    CalranexConfigurationPool wwpnPool = wrapper.GetConfigurationPool(_wwpnPool.PoolId);
                    //Get Free items from WWPN free pool
                    if (wwpnPool.FreeItems.Count >= vHBACount)
                    {
                        GARVILIAApplicationLogger.Instance.LogInfo(HostName, string.Format("Getting {0} WWPNs from the WWPN-Pool (ID : {1})", vHBACount, _wwpnPool.PoolId));
                        _wwpnPool.FreeItems = wrapper.GetFreeItemsFromPool(wwpnPool.ID, vHBACount);
                        _wwpnPool.UsedItems = new List<string>();
                        if (_wwpnPool.FreeItems == null || _wwpnPool.FreeItems.Count <= 0)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        GARVILIAApplicationLogger.Instance.LogError(HostName, string.Format("{0} WWPNs not found free in the WWPN-Pool (ID : {1})", vHBACount, _wwpnPool.PoolId));
                        return false;
                    }
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, "WWPN is assigned to AUTO");
                    _wwpnPool.IsAuto = true;
                }
                #endregion
                // Reaching this point means all four pools are either auto or hold enough reserved
                // free items; returnFlag is not changed anywhere above.
                return returnFlag;
            }            
        }        
        #endregion
        
        #region "Private Methods"

        /// <summary>
        /// Thid method creates VIc Adapter Settings 
        /// </summary>
        /// <param name="adaptorUnitNode">AdaptorUnit Node from the config profile from Server Policy</param>
        /// <param name="adaptorUnit">Discovered VIC Adapter DN</param>
        private void DoForAdaptorUnit(XmlNode adaptorUnitNode, AdaptorUnit adaptorUnit)
        {
            //Applying the settings of the adaptor.
            ConfigConfig configAdaptorUnit = new ConfigConfig();
            // Only attributes present on the profile node are copied; id and dn are taken from the
            // discovered adapter rather than the profile, so the request always targets the real
            // adapter even when the rule is the ANY rule.
            AdaptorUnit modifiedAdaptorUnit = new AdaptorUnit();
            foreach (XmlAttribute attribute in adaptorUnitNode.Attributes)
            {
                switch (attribute.Name)
                {
                    case "id":
                        modifiedAdaptorUnit.Id = adaptorUnit.Id;
                        break;
                    case "status":
                        modifiedAdaptorUnit.Status = attribute.Value;
                        break;
                    case "adminState":
                        modifiedAdaptorUnit.AdminState = attribute.Value;
                        break;
                    case "description":
                        modifiedAdaptorUnit.Description = attribute.Value;
                        break;
                    case "dn":
                        modifiedAdaptorUnit.Dn = adaptorUnit.Dn;
                        break;
                }
            }
            // The adapter object is sent on its own first, before any of its children are
            // configured.
            configAdaptorUnit.AddChild(modifiedAdaptorUnit);
            GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Applying Settings for the VIC Adapter : " + modifiedAdaptorUnit.Dn);
            GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Applying the settings:", configAdaptorUnit.ToXml());
            // A failed adapter update is logged and flagged through LogError, but child
            // configuration still goes ahead.
            var configOutResult1 = MethodFactory.ConfigConfMo(SessionHandle, adaptorUnit.Dn, configAdaptorUnit,"false");
            if (configOutResult1.ErrorCode == 0)
            {
                GARVILIAApplicationLogger.Instance.LogDebug(HostName, "Result of Configuration:", configOutResult1.OutConfig.ToXml());
            }
            else
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName, "Error while applying the Vic Adapter settings.");
                LogError(configOutResult1);
            }
            // Children are handled in document order, so an adaptorGenProfile node placed before
            // the vNIC and vHBA nodes is applied first. Every child other than PoolInfo needs an
            // rn attribute, which is joined to the adapter Dn.
            foreach (XmlNode childXmlNode in adaptorUnitNode.ChildNodes)
            {
                if (!childXmlNode.Name.Equals("PoolInfo", StringComparison.OrdinalIgnoreCase))
                {   
                    //Make Distinguished Name of the child Managed Object
                    string childDn = Utils.MakeDn(adaptorUnit.Dn, childXmlNode.Attributes["rn"].Value);
                    // Children whose DN comes back empty are skipped.
                    if(!string.IsNullOrEmpty(childDn))
                    {
                        ConfigureAdaptorHostGenProfile(childXmlNode, childDn);
                    }
                }
            }

            //Sync Pool Database with the latest free and used items. 
            GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Process to sync Pool data with Database related to all the Pools" );
            // Saves the free and used lists of each non-auto pool through the wrapper once all
            // children of this adapter have been processed; auto pools reserved nothing, so they
            // are skipped.
            try
            {
                if (_vnicMacPool.IsAuto == false)
                {
                    wrapper.UpdateUsedItemsinPool(_vnicMacPool);
                }
                if (_vhbaMacPool.IsAuto == false)
                {
                    wrapper.UpdateUsedItemsinPool(_vhbaMacPool);
                }
                if (_wwnnPool.IsAuto == false)
                {
                    wrapper.UpdateUsedItemsinPool(_wwnnPool);
                }
                if (_wwpnPool.IsAuto == false)
                {
                    wrapper.UpdateUsedItemsinPool(_wwpnPool);
                }
            }
            catch (Exception exp)
            {
                // A failed save is only logged and does not set isError, so the task can still
                // report success when the pool store was not updated.
                GARVILIAApplicationLogger.Instance.LogError(HostName, "Error while updating the Pool data to WMI " + exp.Message);
                GARVILIAApplicationLogger.Instance.LogError(HostName, exp.StackTrace);
            }

            // This message is replaced in the finally block of RunConfigurationTask once the whole
            // run ends.
            StatusMessage = string.Format("Successfully applied the Vic Adapter (ID: {0}) settings defined in the profile.", modifiedAdaptorUnit.Id);
            GARVILIAApplicationLogger.Instance.LogInfo(HostName, string.Format("Successfully applied the Vic Adapter (ID: {0}) settings defined in the profile.", modifiedAdaptorUnit.Id));
        }

        /// <summary>
        /// Deletec all the child nodes from parameter ChildNode
        /// </summary>
        /// <param name="xmlNode">Input Parameter needes to 
        /// be without any child nodes.</param>
        /// <returns>XmlNode without any child nodes</returns>
        private XmlNode CreatNewNode(XmlNode xmlNode)
        {
            // Clone on an XmlNode copies the whole subtree, so the caller's node keeps its
            // children and only the copy is stripped.
            XmlNode newNode = xmlNode.Clone();
            XmlNodeList childrenNodes = newNode.ChildNodes;
            // Removes from the last child to the first because ChildNodes is a live list that
            // shrinks with every removal; the result keeps the element's attributes but has no
            // children.
            for (int nodeIr = childrenNodes.Count - 1; nodeIr >= 0; nodeIr--)
            {
                XmlNode node = childrenNodes[nodeIr];
                node.ParentNode.RemoveChild(node);
            }
            return newNode;
        }

        /// <summary>
        /// Turns one child node of an adaptorUnit into IMC objects and sends them, choosing the
        /// object type from the node name; nodes with any other name send nothing. Pool items are
        /// read from the shared pool fields and moved to the used list only after the request
        /// succeeds. Any exception sets isError and is logged, and the caller then moves on to the
        /// next child.
        /// </summary>
        private void ConfigureAdaptorHostGenProfile(XmlNode childNode, string childDn)
        {
            try
            {
                ConfigConfig configMo = new ConfigConfig();
                // Local to this call, so it is true only while this call is handling an
                // adaptorGenProfile node whose vntagMode is "enabled"; it is then passed to the
                // child builders.
                bool isVntagModeEnabled = false;
                switch (childNode.Name)
                {


                    #region "Configure AdaptorGenProfile"
                    // General adapter settings: FIP mode, VNTAG mode and status are copied from
                    // the profile, and the object is sent to the child DN.
                    case "adaptorGenProfile":
                        {
                            GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Applying Settings for the VIC Adapter's General Tab Attributes. ");
                            configMo = new ConfigConfig();
                            AdaptorGenProfile genProfile = new AdaptorGenProfile();
                            foreach (XmlAttribute portAttribute in childNode.Attributes)
                            {
                                switch (portAttribute.Name)
                                {
                                    case "fipMode":
                                        genProfile.FipMode = portAttribute.Value;
                                        break;
                                    case "vntagMode":
                                        genProfile.VntagMode = portAttribute.Value;
                                        //VNTAG settings applied if VNTAG mode is enabled.
                                        if (genProfile.VntagMode.Equals("enabled", StringComparison.OrdinalIgnoreCase))
                                        {
                                            // numOfVMFexIfs is read only when VNTAG is enabled and
                                            // must then exist on the node; GetNumericValue turns
                                            // text that is not a number into 0.
                                            genProfile.NumOfVMFexIfs = GetNumericValue(childNode.Attributes["numOfVMFexIfs"].Value);
                                            isVntagModeEnabled = true;
                                        }
                                        break;
                                    case "status":
                                        genProfile.Status = portAttribute.Value;
                                        break;
                                    // Rn receives the full child DN rather than the profile's
                                    // relative name.
                                    case "rn":
                                        genProfile.Rn = childDn;
                                        break;
                                }
                            }
                            configMo.AddChild(genProfile);
                            GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Applying the settings:", configMo.ToXml());
                            // The last argument differs from the adapter-level request, which
                            // passes "false".
                            ConfigConfMo configOutResult = MethodFactory.ConfigConfMo(SessionHandle, childDn, configMo, "true");
                            if (configOutResult.ErrorCode == 0)
                            {
                                GARVILIAApplicationLogger.Instance.LogDebug(HostName, "Result of Configuration:", configOutResult.OutConfig.ToXml());
                            }
                            else
                            {
                                GARVILIAApplicationLogger.Instance.LogError(HostName, "Error while applying the VIC Adapter General settings.");
                                LogError(configOutResult);
                            }
                            break;                            
                        }
                    #endregion
                    #region "Configure AdaptorHostEth"
                    // A vNIC: its attributes are copied, its MAC comes from the vNIC pool, its
                    // child profiles are attached, and its usNIC profile is sent in a second,
                    // separate request.
                    case "adaptorHostEthIf":
                        {
                            GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Applying Settings for the VIC Adapter's vNIC : " + childNode.Attributes["name"].Value);
                            configMo = new ConfigConfig();
                            AdaptorHostEthIf hostEthIf = new
                            AdaptorHostEthIf();
                            foreach (XmlAttribute portAttribute in childNode.Attributes)
                            {
                                switch (portAttribute.Name)
                                {
                                    case "mtu":
                                        hostEthIf.Mtu = GetNumericValue(portAttribute.Value);
                                        break;
                                    case "status":
                                        hostEthIf.Status = portAttribute.Value;
                                        break;
                                    case "mac":
                                        // The MAC is set only when the profile node carries a mac
                                        // attribute; its value in the profile is ignored and
                                        // replaced by "AUTO" or a pool item.
                                        if (_vnicMacPool.IsAuto == true)
                                        {
                                            hostEthIf.Mac = "AUTO";
                                        }
                                        else
                                        {
                                            // Takes the first free MAC without removing it; it is
                                            // removed only after a successful request. For
                                            // example, with free items [A, B], eth0 gets A and on
                                            // success the list becomes [B], so eth1 gets B; if
                                            // eth0 fails, A stays free and eth1 is offered A
                                            // again.
                                            hostEthIf.Mac = _vnicMacPool.FreeItems.Take(1).FirstOrDefault<string>();
                                        }
                                        GARVILIAApplicationLogger.Instance.LogInfo(HostName, "vNIC Mac ID Assigned : " + hostEthIf.Mac);
                                        break;
                                    case "pxeBoot":
                                        hostEthIf.PxeBoot = portAttribute.Value;
                                        break;
                                    case "uplinkPort":
                                        hostEthIf.UplinkPort = portAttribute.Value;
                                        break;
                                    case "classOfService":
                                        hostEthIf.ClassOfService = portAttribute.Value;
                                        break;
                                    case "channelNumber":
                                        hostEthIf.ChannelNumber = portAttribute.Value;
                                        break;
                                    case "portProfile":
                                        hostEthIf.PortProfile = portAttribute.Value;
                                        break;
                                    case "dn":
                                        hostEthIf.Dn = childDn;
                                        break;
                                }
                            }
                            foreach (XmlNode childXmlNode in childNode.ChildNodes)
                            {
                                // GetvNICsChildMOs returns null for the usNIC profile, so it is
                                // left out of this request and sent separately below.
                                ManagedObject childMo = this.GetvNICsChildMOs(childXmlNode, isVntagModeEnabled);
                                if (childMo != null)
                                {
                                    hostEthIf.AddChild(childMo);
                                }
                            }
                            configMo.AddChild(hostEthIf);
                            GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Applying the settings:", configMo.ToXml());
                            // The vNIC and all its non-usNIC children go to IMC in one request
                            // addressed to the child DN.
                            ConfigConfMo configOutResult = MethodFactory.ConfigConfMo(SessionHandle, childDn, configMo, "true", DumpXML);
                            if (configOutResult.ErrorCode == 0)
                            {
                                // Only non-auto pools record the MAC as used; if several vNICs
                                // were assigned the same MAC, List.Remove drops just one
                                // occurrence.
                                if (_vnicMacPool.IsAuto == false)
                                {
                                    _vnicMacPool.FreeItems.Remove(hostEthIf.Mac);
                                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, "vNIC Mac ID deleted from free List : " + hostEthIf.Mac);
                                    _vnicMacPool.UsedItems.Add(hostEthIf.Mac);
                                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, "vNIC Mac ID added to used List : " + hostEthIf.Mac);
                                }
                                GARVILIAApplicationLogger.Instance.LogDebug(HostName, "Result of Configuration:", configOutResult.OutConfig.ToXml());                                
                            }
                            else
                            {
                                GARVILIAApplicationLogger.Instance.LogError(HostName, "Error while applying the vNICs settings.");
                                LogError(configOutResult);
                            }

                            // The usNIC profile is sent after the vNIC request whether or not that
                            // request succeeded.
                            XmlNode adaptorEthUSNicNode = childNode.SelectSingleNode("adaptorEthUSNICProfile");
                            if (adaptorEthUSNicNode != null)
                            {
                                GARVILIAApplicationLogger.Instance.LogInfo(HostName, string.Format("Applying Settings for the VIC Adapter's vNIC({0})'s usNIC  : ", childNode.Attributes["name"].Value));

                                // The usNIC DN is built by appending its rn to the vNIC DN, so it
                                // needs an rn attribute in the profile.
                                childDn = childDn + "/" + adaptorEthUSNicNode.Attributes["rn"].Value;
                                
                                XmlReader reader = XmlReader.Create(new StringReader(adaptorEthUSNicNode.OuterXml));                                
                                ConfigConfig inConfig2 = new ConfigConfig();                               
                                // The usNIC XML is parsed as is into IMC objects, so its
                                // attributes reach IMC without the per-attribute filtering used
                                // for other children.
                                inConfig2.LoadFromXml(reader, SessionHandle);
                                // make all the objects in the configMo as marked as Dirty
                                this.MarkMOsDirty(ref inConfig2);

                                GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Applying the settings:", configMo.ToXml());                                
                                // The usNIC object and its direct children are marked dirty first,
                                // so they are sent as changes.
                                configOutResult = MethodFactory.ConfigConfMo(SessionHandle, childDn, inConfig2, "false", DumpXML);

                                if (configOutResult.ErrorCode == 0)
                                {
                                    GARVILIAApplicationLogger.Instance.LogDebug(HostName, "Result of Configuration:", configOutResult.OutConfig.ToXml());
                                }
                                else
                                {
                                    GARVILIAApplicationLogger.Instance.LogError(HostName, "Error while applying the VIC Adapter settings.");
                                    LogError(configOutResult);
                                }

                            }

                            break;
                        }
                    #endregion
                    #region "Configure AdaptorHostFCIf"
                    // A vHBA: attributes are copied, WWNN and WWPN come from their pools, and the
                    // vHBA MAC is chosen inside GetvHBAsChildMOs for the adaptorFcGenProfile
                    // child. Boot table entries can only be added once the vHBA exists, so they
                    // are sent afterwards, one request per entry.
                    case "adaptorHostFcIf":
                        {
                            GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Applying Settings for the VIC Adapter's vHBA : " + childNode.Attributes["name"]);
                            configMo = new ConfigConfig();
                            AdaptorHostFcIf hostFcIf = new AdaptorHostFcIf();
                            string strMac = string.Empty;
                            foreach (XmlAttribute fcifAttribute in childNode.Attributes)
                            {
                                switch (fcifAttribute.Name)
                                {
                                    case "name":
                                        hostFcIf.Name = fcifAttribute.Value;
                                        break;
                                    case "status":
                                        hostFcIf.Status = fcifAttribute.Value;
                                        break;
                                    case "wwnn":
                                        // Like the vNIC MAC, the first free item is used and stays
                                        // in the free list until the request succeeds; the
                                        // profile's own wwnn or wwpn value is ignored.
                                        hostFcIf.Wwnn = _wwnnPool.IsAuto == true ? "AUTO" : _wwnnPool.FreeItems.Take(1).FirstOrDefault<string>();
                                        GARVILIAApplicationLogger.Instance.LogInfo(HostName, "WWNN Assigned : " + hostFcIf.Wwnn);
                                        break;
                                    case "wwpn":
                                        hostFcIf.Wwpn = _wwpnPool.IsAuto == true ? "AUTO" : _wwpnPool.FreeItems.Take(1).FirstOrDefault<string>();
                                        GARVILIAApplicationLogger.Instance.LogInfo(HostName, "WWPN Assigned : " + hostFcIf.Wwpn);
                                        break;
                                    case "uplinkPort":
                                        hostFcIf.UplinkPort = fcifAttribute.Value;
                                        break;
                                    case "sanBoot":
                                        hostFcIf.SanBoot = fcifAttribute.Value;
                                        break;
                                    case "channelNumber":
                                        hostFcIf.ChannelNumber = fcifAttribute.Value;
                                        break;
                                    case "portProfile":
                                        hostFcIf.PortProfile = fcifAttribute.Value;
                                        break;
                                    case "adminPersistentBindings":
                                        hostFcIf.AdminPersistentBindings = fcifAttribute.Value;
                                        break;
                                    case "dn":
                                        hostFcIf.Dn = childDn;
                                        break;
                                }
                            }
                            foreach (XmlNode childXmlNode in childNode.ChildNodes)
                            {
                                // Skip boot table to be added at this stage
                                if (childXmlNode.Name.Equals("adaptorFcBootTable"))
                                    continue;

                                // The adaptorFcGenProfile child is where a vHBA MAC is picked from
                                // the vHBA pool.
                                ManagedObject childMo = this.GetvHBAsChildMOs(childXmlNode, isVntagModeEnabled);
                                if (childMo != null)
                                {
                                    hostFcIf.AddChild(childMo);
                                }
                            }
                            // The MAC chosen for the general profile is read back here so the same
                            // value can be moved to the used list after success; without such a
                            // child, strMac stays empty.
                            AdaptorFcGenProfile FcIfGenProfile = hostFcIf.GetChild<AdaptorFcGenProfile>().FirstOrDefault();
                            if (FcIfGenProfile != null)
                            {
                                strMac = FcIfGenProfile.Mac;
                            }
                            configMo.AddChild(hostFcIf);
                            GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Applying the settings:", configMo.ToXml());
                            // Sends the vHBA with every child except boot tables.
                            ConfigConfMo configOutResult = MethodFactory.ConfigConfMo(SessionHandle, childDn, configMo, "true", DumpXML);
                            if (configOutResult.ErrorCode == 0)
                            {
                                // Pool items are moved to the used list only after IMC accepted
                                // the vHBA, so a failed vHBA leaves its WWNN, WWPN and MAC free
                                // for the next vHBA.
                                if (_vhbaMacPool.IsAuto == false)
                                {
                                    _vhbaMacPool.FreeItems.Remove(strMac);
                                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, "vHBA Mac ID deleted from free List : " + strMac);
                                    _vhbaMacPool.UsedItems.Add(strMac);
                                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, "vHBA Mac ID added to used List : " + strMac);
                                }
                                if (_wwnnPool.IsAuto == false)
                                {
                                    _wwnnPool.FreeItems.Remove(hostFcIf.Wwnn);
                                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, "WWNN deleted from free List : " + hostFcIf.Wwnn);
                                    _wwnnPool.UsedItems.Add(hostFcIf.Wwnn);
                                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, "WWNN added to used List : " + hostFcIf.Wwnn);
                                }
                                if (_wwpnPool.IsAuto == false)
                                {
                                    _wwpnPool.FreeItems.Remove(hostFcIf.Wwpn);
                                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, "WWPN deleted from free List : " + hostFcIf.Wwpn);
                                    _wwpnPool.UsedItems.Add(hostFcIf.Wwpn);
                                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, "WWPN added to used List : " + hostFcIf.Wwpn);
                                }

                                GARVILIAApplicationLogger.Instance.LogDebug(HostName, "Result of Configuration:", configOutResult.OutConfig.ToXml());
                                // Sccessfully created the VHBA. Now specify the adaptorFcBootTable (if any) by applying the configuration again
                                foreach (XmlNode childXmlNode in childNode.ChildNodes)
                                {
                                    // Every child is rebuilt on this second pass, which also picks
                                    // and logs a vHBA MAC again for the general profile, but only
                                    // boot table objects are sent.
                                    ManagedObject childMo = this.GetvHBAsChildMOs(childXmlNode, isVntagModeEnabled);

                                    if (childMo != null && childXmlNode.Name.Equals("adaptorFcBootTable"))
                                    {
                                        // The boot table DN is the vHBA DN plus the entry's rn, so
                                        // each entry is sent on its own to its own address; an
                                        // entry also needs an index attribute for the log line
                                        // below.
                                        childMo.Dn = childDn + "/" + childMo.Rn;

                                        ConfigConfig configMo1 = new ConfigConfig();
                                        configMo1.AddChild(childMo);

                                        GARVILIAApplicationLogger.Instance.LogInfo(HostName, string.Format("Applying Settings for the VIC Adapter's vHBA({0})'s Boot Table : ID = {1}", childNode.Attributes["name"].Value, childXmlNode.Attributes["index"].Value));                      
                                        GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Applying the settings:", configMo1.ToXml());
                                        // A failed boot entry is flagged through LogError, and the
                                        // remaining entries are still sent.
                                        ConfigConfMo configOutResult1 = MethodFactory.ConfigConfMo(SessionHandle, childMo.Dn, configMo1, "true", DumpXML);
                                        if (configOutResult1.ErrorCode == 0)
                                        {
                                            GARVILIAApplicationLogger.Instance.LogDebug(HostName, "Result of Configuration:", configOutResult1.OutConfig.ToXml());
                                        }
                                        else
                                        {
                                            GARVILIAApplicationLogger.Instance.LogError(HostName, "Error while applying the Boot Table settings.");
                                            LogError(configOutResult1);
                                        }    
                                    }
                                }
                            }
                            else
                            {
                                GARVILIAApplicationLogger.Instance.LogError(HostName, "Error while applying the vHBA settings.");
                                LogError(configOutResult);
                            }
                            break;
                        }
                        #endregion
                }
            }
            catch (Exception e)
            {
                // Any exception while building or sending this child fails the task at the end but
                // does not stop the other children or adapters.
                this.isError = true;
                GARVILIAApplicationLogger.Instance.LogError(HostName, "Error while updating the Pool data to WMI " + e.Message);
                GARVILIAApplicationLogger.Instance.LogError(HostName, e);
            }
        }

        private static void DumpXML(string xmlString)
        {
            string s = xmlString.Substring(16);
        }        

        /// <summary>
        /// Gets the child managed objects for adaptorEthIf xml node
        /// </summary>
        /// <param name="Childnode"></param>
        /// <param name="vntagmode"></param>
        private ManagedObject GetvNICsChildMOs(XmlNode Childnode, bool vntagmode)
        {
            // Builds the object for one vNIC child. An adaptorEthGenProfile node is copied
            // attribute by attribute with VNTAG filtering, the usNIC profile returns null so the
            // caller handles it apart, and any other node is parsed as is from its XML. With
            // vntagmode true, uplinkFailover and uplinkFailbackTimeout are kept and rateLimit,
            // vlan and vlanMode are dropped; with it false, the reverse.
            ManagedObject portProfile = null;
            if (Childnode.Name.Equals("adaptorEthGenProfile"))
            {
                #region "Port Profiles"
                {
                    AdaptorEthGenProfile ethGenProfilePort = new AdaptorEthGenProfile();
                    foreach (XmlAttribute portAttribute in Childnode.Attributes)
                    {
                        switch (portAttribute.Name)
                        {
                            case "uplinkFailover":
                                // The continue skips to the next attribute of the foreach, so the
                                // skipped attribute is never copied.
                                if (!vntagmode) continue;
                                ethGenProfilePort.UplinkFailover = portAttribute.Value;
                                break;
                            case "uplinkFailbackTimeout":
                                if (!vntagmode) continue;
                                ethGenProfilePort.UplinkFailbackTimeout = portAttribute.Value;
                                break;
                            case "rateLimit":
                                if (vntagmode) continue;
                                ethGenProfilePort.RateLimit = portAttribute.Value;
                                break;
                            case "vlan":
                                if (vntagmode) continue;
                                ethGenProfilePort.Vlan = portAttribute.Value;
                                break;
                            case "vlanMode":
                                if (vntagmode) continue;
                                ethGenProfilePort.VlanMode = portAttribute.Value;
                                break;
                            // order, trustedClassOfService and rn are copied in both modes.
                            case "order":
                                ethGenProfilePort.Order = portAttribute.Value;
                                break;
                            case "trustedClassOfService":
                                ethGenProfilePort.TrustedClassOfService = portAttribute.Value;
                                break;
                            case "rn":
                                ethGenProfilePort.Rn = portAttribute.Value;
                                break;

                        }
                    }
                    portProfile = ethGenProfilePort;
                }
                #endregion                
            }
            else if (Childnode.Name.Equals("adaptorEthUSNICProfile"))
            {
                #region "USNic Profiles"
                {
                    // Returning null keeps the usNIC profile out of the vNIC request;
                    // ConfigureAdaptorHostGenProfile sends it afterwards with its own DN.
                    portProfile = null;
                }
                #endregion                
            }
            else
            {
                #region "Other Profiles"
                {
                    // Any other child node is parsed into IMC objects, and the first top-level
                    // object is used and marked dirty so that it is sent as a change.
                    XmlReader reader = XmlReader.Create(new StringReader(Childnode.OuterXml));                    
                    ConfigConfig inConfig = new ConfigConfig();
                    inConfig.LoadFromXml(reader, SessionHandle);
                    portProfile = inConfig.GetChild<ManagedObject>().FirstOrDefault();
                    portProfile.MarkDirty();
                }
                #endregion                
            }
            return portProfile;
        }

        /// <summary>
        /// Gets the child managed objects for adaptorFCIf xml node
        /// </summary>
        /// <param name="childNode"></param>
        /// <param name="vntagMode"></param>
        private ManagedObject GetvHBAsChildMOs(XmlNode childNode, bool vntagMode)
        {
            // Builds the object for one vHBA child. adaptorFcGenProfile is copied with its MAC
            // taken from the vHBA pool, adaptorFcBootTable is built as an entry to create, and any
            // other node is parsed from its XML and marked dirty.
            ManagedObject portProfile = null;
            if (childNode.Name.Equals("adaptorFcGenProfile"))
            {
                #region "Port Profiles"
                AdaptorFcGenProfile fcGenProfilePort = new AdaptorFcGenProfile();
                foreach (XmlAttribute portAttribute in childNode.Attributes)
                {
                    switch (portAttribute.Name)
                    {
                        case "rn":
                            fcGenProfilePort.Rn = portAttribute.Value;
                            break;
                        case "mac":
                            // A mac attribute in the profile triggers MAC assignment but its value
                            // is not used; the first free pool item, or "AUTO" for an auto pool,
                            // is used instead, and it stays in the free list until the caller
                            // records it as used.
                            fcGenProfilePort.Mac = _vhbaMacPool.IsAuto == true ? "AUTO" : _vhbaMacPool.FreeItems.Take(1).FirstOrDefault<string>();
                            GARVILIAApplicationLogger.Instance.LogInfo(HostName, "vHBA Mac ID Assigned : " + fcGenProfilePort.Mac);
                            break;
                        case "order":
                            fcGenProfilePort.Order = portAttribute.Value;
                            break;
                        case "classOfService":
                            // In VNTAG mode classOfService and rateLimit are skipped; vlan,
                            // persistentLunBind, order and maxDataFieldSize are copied in both
                            // modes.
                            if (vntagMode) continue;
                            fcGenProfilePort.ClassOfService = portAttribute.Value;
                            break;
                        case "rateLimit":
                            if (vntagMode) continue;
                            fcGenProfilePort.RateLimit = portAttribute.Value;
                            break;
                        case "vlan":
                            fcGenProfilePort.Vlan = portAttribute.Value;
                            break;
                        case "persistentLunBind":
                            fcGenProfilePort.PersistentLunBind = portAttribute.Value;
                            break;
                        case "maxDataFieldSize":
                            // Text that is not a valid unsigned number becomes 0.
                            fcGenProfilePort.MaxDataFieldSize = GetNumericValue(portAttribute.Value);
                            break;
                    }
                }
                portProfile = fcGenProfilePort;
                #endregion                
            }
            else if (childNode.Name.Equals("adaptorFcBootTable"))
            {
                // Only rn, bootLun, index and targetWwpn are copied; the Dn is set later by the
                // caller from the vHBA DN and this rn.
                AdaptorFcBootTable adaptorFcBootTable = new AdaptorFcBootTable();
                foreach (XmlAttribute attribute in childNode.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "rn":
                            adaptorFcBootTable.Rn = attribute.Value;
                            break;
                        case "bootLun":
                            adaptorFcBootTable.BootLun = GetNumericValue(attribute.Value);
                            break;
                        case "index":
                            adaptorFcBootTable.Index = GetNumericValue(attribute.Value);
                            break;
                        case "targetWwpn":
                            adaptorFcBootTable.TargetWwpn = attribute.Value;
                            break;
                    }
                }
                // The status is always "created", so every boot entry in the profile is sent as a
                // new entry.
                adaptorFcBootTable.Status = "created";
                portProfile = adaptorFcBootTable;
            }
            else
            {
                #region "Other Profiles"
                {
                    // Same generic parsing as for vNIC children: the first parsed object is used
                    // and marked dirty so that it is sent as a change.
                    XmlReader reader = XmlReader.Create(new StringReader(childNode.OuterXml));                   
                    ConfigConfig inConfig = new ConfigConfig();
                    inConfig.LoadFromXml(reader, SessionHandle);
                    portProfile = inConfig.GetChild<ManagedObject>().FirstOrDefault();
                    portProfile.MarkDirty();
                }
                #endregion                
            }
            return portProfile;
        }
        
        /// <summary>
        /// Converts profile text to an unsigned number for fields such as mtu, bootLun, index and
        /// maxDataFieldSize.
        /// </summary>
        private static UInt32 GetNumericValue(string numberString)
        {
            UInt32 returnNumber;
            // The result of TryParse is ignored, so null, empty, negative or too-large text all
            // yield 0; for example "9000" gives 9000 and "-1" gives 0.
            UInt32.TryParse(numberString, out returnNumber);
            return returnNumber;
        }

        /// <summary>
        /// This method set the IsDirty flag to true for all the mos on which Configuration are going to
        /// applied.
        /// </summary>
        /// <param name="inConfig"></param>
        private void MarkMOsDirty(ref ConfigConfig inConfig)
        {
            // Make all the child objects as dirtyq
            try
            {
                // Marks only two levels, the top-level objects and their direct children; objects
                // nested deeper keep their original dirty state.
                foreach (var inputMo in inConfig.GetChild<ManagedObject>())
                {
                    inputMo.MarkDirty();

                    foreach (var childLvl1 in inputMo.GetChild<ManagedObject>())
                    {
                        childLvl1.MarkDirty();
                    }

                }
            }
            catch (Exception e)
            {
                // Exceptions are only logged, so the caller still sends whatever was marked before
                // the failure.
                GARVILIAApplicationLogger.Instance.LogError("Exception in method:", e);
            }

        }

        private void LogError(ConfigConfMo configMo)
        {
            // Sets isError before logging, so any failed request makes the task end as Failed
            // while processing continues.
            this.isError = true;
            GARVILIAApplicationLogger.Instance.LogError(HostName, "Error code: " + configMo.ErrorCode);
            GARVILIAApplicationLogger.Instance.LogError(HostName, "Error Message: " + configMo.ErrorDescr);
        }
        #endregion
    }
}
