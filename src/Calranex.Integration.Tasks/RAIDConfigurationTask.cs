/*
 * Configures the RAID controllers of one server from an XML array-rule profile, driven by
 * RunConfigurationTask. LoadProfileData parses the profile. CompareMatchingConfig matches each
 * controller reported by RAIDConfiguration to the first fitting Controller rule, and records the
 * match by writing a Configure attribute and a TargetController child into the shared
 * ArrayRulesXml document. CreateRaidConfigDetails reads those marks, picks one VariableCondition
 * per rule from machine variables read through ConfigMgrWrapper, and turns its disk-group rules
 * into RaidControllerInformation objects. ConfigureRAID applies them; a failing step calls
 * SetFailedStatus, whose taskfailed flag decides the final status. The stages must run in this
 * order, because each reads fields the previous one filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Xml;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using System.Collections;
using Microsoft.ConfigurationManagement.ManagementProvider;
using System.Xml.XPath;

using Calranex.Integration.Common;
using Calranex.Integration.Types;
using Calranex.Integration.ConfigurationManager;
using Calranex.Integration.XMLAPIUtils;
using Calranex.Integration.Tasks.Properties;

namespace Calranex.Integration.Tasks
{
    /// <summary>
    /// Per-run state lives in fields rather than parameters: the parsed profile, the rule node
    /// list, the detected and chosen controllers and the failure flag. Nothing in the class clears
    /// ControllersToConfigure or resets taskfailed to false, so a second run on the same instance
    /// would start with the first run's results.
    /// </summary>
    public class RAIDConfigurationTask : CalranexUCSTask
    {
        /// <summary>
        /// Created in RunConfigurationTask and used later by IsMatchingVariableCondition to read
        /// the host's machine variables, so it must be set before CreateRaidConfigDetails runs.
        /// </summary>
        private ConfigMgrWrapper cmWrapper;
        /// <summary>
        /// Controllers reported by RAIDConfiguration.GetControllerInformation.
        /// CompareMatchingConfig walks this list in order, and CreateRaidConfigDetails looks
        /// controllers up in it by PCISlot.
        /// </summary>
        private IList<RaidControllerInformation> DetectedControllersList;
        /// <summary>
        /// Every Controller element of the profile in document order, filled by LoadProfileData.
        /// These nodes belong to the document stored in ArrayRulesXml, so attributes and children
        /// that CompareMatchingConfig adds through them show up in later XPath queries on
        /// ArrayRulesXml.
        /// </summary>
        private XmlNodeList controllerRuleNodeList;
        /// <summary>
        /// Built by CreateRaidConfigDetails with one entry per TargetController and consumed by
        /// ConfigureRAID; stays null when no controller rule was selected.
        /// </summary>
        private IList<RaidControllerInformation> ControllersToConfigure;
        private RAIDConfiguration RAIDConfig;
        /// <summary>
        /// Set to true by SetFailedStatus and by the catch in ConfigureRAID, and never set back to
        /// false; the finally block of RunConfigurationTask reads it to choose the final status.
        /// </summary>
        private bool taskfailed;


        /// <summary>
        /// Replaced by the document LoadProfileData returns. CompareMatchingConfig writes match
        /// marks into it and CreateRaidConfigDetails reads them back.
        /// </summary>
        private XmlDocument ArrayRulesXml = new XmlDocument();
        /// <summary>
        /// ActionOnFailure value from the ArrayConfigurationRule node. CompareMatchingConfig
        /// compares it, ignoring case, against FailOnFirst, FailOnAny and FailOnNone.
        /// </summary>
        private string sFailType = string.Empty;


        private readonly WqlConnectionManager wqlConnection;

        /// <summary>
        /// True when the server model string contains "UCS-E", an ordinal case-sensitive match. It
        /// is passed to RAIDConfiguration, and ConfigureRAID uses it to refuse dedicated hot spares
        /// and to skip virtual disk initialization.
        /// </summary>
        private bool IsESeriesServer
        {
            get
            {
                return CalranexServer.Model.Contains("UCS-E");
            }
        }

        #region Constructors

        public RAIDConfigurationTask(WqlConnectionManager connection)
        {
            TaskType = "RAID Configuration";
            wqlConnection = connection;
        }
        #endregion

        /// <summary>
        /// Runs the stages in fixed order: load the profile, read controllers, match rules, build
        /// configuration details, apply them. Every early return still passes through the finally
        /// block, which logs off RAIDConfig and sets the final Status from taskfailed.
        /// </summary>
        public override void RunConfigurationTask(object data)
        {
            try
            {
                string errString;
                
                // Marks the task as claimed before any work; the finally block later replaces this
                // with a succeeded or failed status.
                Status = TaskStatus.ClaimedForConfiguration;
                StatusMessage = "Configuring RAID";
                // Must exist before CreateRaidConfigDetails, because variable conditions are
                // evaluated against machine variables read through this wrapper.
                cmWrapper = new ConfigMgrWrapper(wqlConnection);

                if (cmWrapper == null)
                {
                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Unable to connect to ConfigMgr database");

                    SetFailedStatus("Unable to Connect to Configuration Manager server");
                    return;
                }
                GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Starting the configuration.");
                // Besides returning the parsed document, LoadProfileData fills sFailType and
                // controllerRuleNodeList, which CompareMatchingConfig needs. A null result means
                // one of four things: the XML did not parse, or it lacked the
                // ArrayConfigurationRule node, its ActionOnFailure attribute, or Controller nodes.
                // Only the parse failure puts text into errString.
                ArrayRulesXml = LoadProfileData(ConfigurationProfile.ProfileData, out errString);
                if (ArrayRulesXml == null)
                {
                    // errString is empty for the missing-node cases, so this error line then
                    // carries no detail.
                    GARVILIAApplicationLogger.Instance.LogError(HostName, " " + errString);
                    SetFailedStatus("Configuring RAID failed");

                    return;
                }

                GARVILIAApplicationLogger.Instance.LogInfo(HostName, StatusMessage);

                // Built from CIMCIP and GARVILIACredential, with IsESeriesServer copied in through
                // the object initializer.
                RAIDConfig = new RAIDConfiguration(CIMCIP, GARVILIACredential) { IsESeriesServer = IsESeriesServer };


                if (RAIDConfig == null )
                {
                    GARVILIAApplicationLogger.Instance.LogError(HostName, "Failed to login to GARVILIA" );
                    SetFailedStatus("Configuring RAID failed");
                    return;
                }

                // Every later stage works from this list, so a null or empty result ends the task
                // here.
                DetectedControllersList = RAIDConfig.GetControllerInformation();

                if (DetectedControllersList == null || DetectedControllersList.Count == 0)
                {

                    GARVILIAApplicationLogger.Instance.LogError(HostName, "Unable to get the list of controllers on the system");
                    SetFailedStatus("Configuring RAID failed");
                    return;
                }
                GARVILIAApplicationLogger.Instance.LogInfo(HostName, " Found " + DetectedControllersList.Count + " controller(s) on the system");
                

                //Check any controllers detected if any matching rule
                StatusMessage = Resources.sCompareRaidControllerWithRules;
                GARVILIAApplicationLogger.Instance.LogInfo(HostName, StatusMessage);
                // The returned list is only tested for null. The matches themselves reach
                // CreateRaidConfigDetails through the Configure attributes and TargetController
                // elements that CompareMatchingConfig writes into ArrayRulesXml.
                IList<RaidControllerInformation> matchedControllers =
                    CompareMatchingConfig(out errString);

                if (matchedControllers == null)
                {
                    SetFailedStatus(errString);
                    return;
                }
                GARVILIAApplicationLogger.Instance.LogInfo(HostName, " Completed comparing rules against the controllers detected on the system");

                StatusMessage = Resources.sCreateRaidConfigDetails;
                GARVILIAApplicationLogger.Instance.LogInfo(HostName, StatusMessage);

                // A false result or a non-empty errString fails the task; on success
                // ControllersToConfigure holds one entry per target controller.
                bool status = CreateRaidConfigDetails(out errString);

                if (!status || !string.IsNullOrEmpty(errString))
                {
                    SetFailedStatus(errString);
                    return;
                }

                GARVILIAApplicationLogger.Instance.LogInfo(HostName, " Completed creating the configurations details for the controllers detected on the system");


                // ConfigureRAID reports its own failures through SetFailedStatus or taskfailed, so
                // nothing is checked after it returns.
                ConfigureRAID();

            }
            catch (Exception er)
            {

                // Any exception not handled inside the stages ends up here; the task is marked
                // failed and the finally block still runs.
                string outputString = "Exception occurred details: " + er.Message;
                GARVILIAApplicationLogger.Instance.LogError(HostName, outputString, er);
                SetFailedStatus("Configuring RAID Failed");
                return;
            }
            finally
            {
                // Logging off happens on every exit path, including early returns and exceptions,
                // as long as the RAIDConfiguration object was created.
                if (RAIDConfig != null)
                {
                    RAIDConfig.LogOff();
                }

                // On failure StatusMessage is overwritten with this fixed text, so the specific
                // failure reason remains only in the log entry written by SetFailedStatus.
                if (taskfailed)
                {
                    Status = TaskStatus.PostConfigurationFailed;
                    StatusMessage = "Completed RAID Configuration";
                }
                else
                {
                    Status = TaskStatus.PostConfigurationSucceeded;
                }
            }
            return;
        }
        public CalranexConfigurationProfile RAIDProfile { get; set; }

        //Go thru the valid rule and create the configuration details

        private bool CreateRaidConfigDetails(out string errString)
        {
            // Turns each selected controller rule into RaidControllerInformation objects in
            // ControllersToConfigure. errString stays empty on success. Every failure path sets it
            // and returns false, and exceptions are caught at the end and reported the same way.
            errString = string.Empty;
            try
            {
                // Selects only rules that CompareMatchingConfig marked with Configure='True';
                // unmarked rules are never configured.
                XmlNodeList oValidControllerRuleNodeList = ArrayRulesXml.SelectNodes("//Controller[@Configure='True']");


                if (oValidControllerRuleNodeList == null)
                {
                    errString = Resources.sErrorNoController;
                    return false;
                }

                // Counts every TargetController in the document across all rules; the count is
                // used only for the log line below.
                XmlNodeList oRAIDControllerList = ArrayRulesXml.SelectNodes("//TargetController");

                if (oRAIDControllerList == null)
                {
                    errString = Resources.sErrorNoTargetController;
                    return false;
                }
                
                //loop through each controller rule
                GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Found " + oRAIDControllerList.Count + " controllers to be configured");

                // Rules are processed in document order. Within a rule, every TargetController
                // gets the same disk layout, taken from the one chosen VariableCondition.
                for (int ruleIndex = 0; ruleIndex < oValidControllerRuleNodeList.Count; ruleIndex++)
                {

                    //Each rule has its target controllers, and with the variable conditions built into the rule, it
                    //can have more than one virtual disk.
                    #region Find the variable condition node to use for this rule
                    XmlNodeList varConditionNodeList = oValidControllerRuleNodeList[ruleIndex].SelectNodes(".//VariableCondition");

                    if (varConditionNodeList == null)
                    {
                        errString = Resources.sErrorNoVariableConditionReturned;
                        return false;
                    }

                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Found " + varConditionNodeList.Count + " variable condition rules in this controller rule");

                    //This is the Variable Node that will be used for configuration. If this remains -1 after evaluations then we did not find a usuable config
                    int varConditionMatchRuleToApply = -1;

                    for (int varConditionIndex = 0; varConditionIndex < varConditionNodeList.Count; varConditionIndex++)
                    {
                        // VariableConditions are tried in document order and the first that
                        // qualifies wins. One without a VariableName is taken at once as the
                        // default, so a default placed ahead of other conditions hides them.
                        string sVariableName = GetNodeAttributeValue(varConditionNodeList[varConditionIndex], "VariableName");

                        //The last node in the list will usually be the default variable condition (nothing is specified).
                        //If thats the case, then that node will be used.

                        if (string.IsNullOrEmpty(sVariableName))
                        {
                            GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Reached the default variable condition. This variable condition will be used for configuration");
                            varConditionMatchRuleToApply = varConditionIndex;
                            break;
                        }

                        //Look for a variable condition matching the task sequence variable    
                        string sVariableValue = GetNodeAttributeValue(varConditionNodeList[varConditionIndex], "VariableValue");
                        string sComparisonOperator = GetNodeAttributeValue(varConditionNodeList[varConditionIndex], "ComparisonOperator");

                        // Example: VariableName=RaidType, ComparisonOperator=Equals,
                        // VariableValue=R5 matches only when the host's machine variable RaidType
                        // is exactly R5. Otherwise the search moves on to the next condition.
                        if (IsMatchingVariableCondition(sVariableName, sVariableValue, sComparisonOperator))
                        {
                            GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Matched a condition. This variable condition will be used for configuration");
                            varConditionMatchRuleToApply = varConditionIndex;
                            break;
                        }


                    }// varConditionNodeList
                    #endregion

                    #region Go through the controller rules
                    // Direct TargetController children, that is, the elements
                    // CompareMatchingConfig appended, one per detected controller matched to this
                    // rule.
                    XmlNodeList oRuleControllers = oValidControllerRuleNodeList[ruleIndex].SelectNodes("./TargetController");
                    if (oRuleControllers == null)
                    {
                        errString = Resources.sErrorNoControllerReturned;
                        return false;
                    }
                    
                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Found " + oRuleControllers.Count + " target controllers to configure with this controller rule");

                    for (int oRuleControllerIndex = 0; oRuleControllerIndex < oRuleControllers.Count; oRuleControllerIndex++)
                    {
                        #region Go thru each controller

                        // A fresh configuration object per target controller. It is filled from
                        // the detected controller and the chosen rule, then added to
                        // ControllersToConfigure at the end of this iteration.
                        RaidControllerInformation RAIDControllerConfiguration = new RaidControllerInformation();

                        GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Getting controller ID to configure");
                        //get the PCISlot value from the controller
                        string sControllerID = GetNodeAttributeValue(oRuleControllers[oRuleControllerIndex], "PCISlot");
                        // PCISlot values are compared with ==, which is exact and case-sensitive.
                        // The TargetController value was copied from this same list by
                        // CompareMatchingConfig.
                        var SelectedControllerInfo = DetectedControllersList.FirstOrDefault(x => x.PCISlot == sControllerID);
                        if (SelectedControllerInfo == null)
                        {
                            errString = "Controller ID '" + sControllerID + "' not found in detected controller list.";
                            return false;
                        }

                        GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Getting list of disks on the detected controller.");
                        
                        var oDetectedControllerDisks = SelectedControllerInfo.PhysicalDisks;

                        // A matched controller with no detected disks fails the whole task,
                        // whatever its rule asks for.
                        if(oDetectedControllerDisks == null || oDetectedControllerDisks.Count == 0)
                        {
                            errString = "No physical disks detected on controller number [" + sControllerID + "].";
                            return false;
                        }

                        GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Detected controller number [" + sControllerID + 
                            "] has [" + oDetectedControllerDisks.Count + "] disks attached.");
                        GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Getting list of disks specified in the controller configuration rule.");

                        // Cursor into the detected disk list for this controller. Disk-group rules
                        // consume disks from index 0 upward, while global hot spares are taken
                        // from the end of the list.
                        int diskID = 0;

                        RAIDControllerConfiguration.PCISlot             = sControllerID;
                        RAIDControllerConfiguration.HasForeignConfig    = SelectedControllerInfo.HasForeignConfig;
                        // The full detected disk list is kept on the configuration, including
                        // disks later chosen as global hot spares.
                        RAIDControllerConfiguration.PhysicalDisks       = SelectedControllerInfo.PhysicalDisks;

                        // Global hot spares come from the chosen VariableCondition, so each target
                        // controller of the rule gets the same count. Only the number of Disk
                        // nodes matters; their attributes are not read.
                        XmlNodeList oGlobalHotSpareDisks = varConditionNodeList[varConditionMatchRuleToApply].SelectNodes(".//GlobalHotSpares/Disks/Disk");

                        if (oGlobalHotSpareDisks == null)
                        {
                            GARVILIAApplicationLogger.Instance.LogInfo(HostName, "No global hot spares found on controller [" + ruleIndex + "].");
                        }
                        else
                        {
                            GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Found " + oGlobalHotSpareDisks.Count + " global hot spares to create on this controller");
                            
                            // Spares are counted back from the last detected disk. Example: 8
                            // detected disks and 2 hot spare nodes give indices 7 and 6, so the
                            // last two detected disks become global hot spares.
                            for (int iGHS = 0; iGHS < oGlobalHotSpareDisks.Count; iGHS++)
                            {
                                int iNonGlobalHSId = oDetectedControllerDisks.Count - 1 - iGHS;
                                
                                GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Adding disk ID " + iNonGlobalHSId.ToString() + " as a global hot spare");

                                if (iNonGlobalHSId > oDetectedControllerDisks.Count - 1)
                                {
                                    errString = "Attempting to read a disk (index " + iNonGlobalHSId +
                                        " beyond the upper limit of the oDetectedControllerDisks node list (limit=" + 
                                        (oDetectedControllerDisks.Count - 1).ToString() + "). This occurred while setting global hot spares";
                                    return false;
                                }

                                var LastDisk = oDetectedControllerDisks[iNonGlobalHSId].DiskID;

                                GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Disk index " + iNonGlobalHSId + " corresponds to detected disk ID " + LastDisk);

                                // The list is created only when a spare is added, so a controller
                                // without spares keeps GlobalHotSparesList null, which makes
                                // ConfigureRAID skip global spare creation.
                                if (RAIDControllerConfiguration.GlobalHotSparesList == null)
                                {
                                    RAIDControllerConfiguration.GlobalHotSparesList = new List<PhysicalDiskInformation>();
                                }
                                RAIDControllerConfiguration.GlobalHotSparesList.Add(oDetectedControllerDisks[iNonGlobalHSId]);
                            }

                        }

                        //Calculate the remaining maximum disk ID which will be used as a condition for later looping


                        int CurrentMaxDisk;

                        // CurrentMaxDisk is the number of disks left for disk groups once the tail
                        // spares are reserved. With 8 disks and 2 spares it is 6, so groups may
                        // use indices 0 to 5.
                        if (oGlobalHotSpareDisks != null)
                        {
                            CurrentMaxDisk = oDetectedControllerDisks.Count - oGlobalHotSpareDisks.Count;

                            GARVILIAApplicationLogger.Instance.LogInfo(HostName, "There are " + oDetectedControllerDisks.Count + " total detected disks on the controller");
                            GARVILIAApplicationLogger.Instance.LogInfo(HostName, "There are already " + oGlobalHotSpareDisks.Count + " global hot spare disks");
                            GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Subtracting that number from the total disks, so total non GHS disks = " + CurrentMaxDisk);
                        }
                        else
                        {
                            CurrentMaxDisk = oDetectedControllerDisks.Count;
                            GARVILIAApplicationLogger.Instance.LogInfo(HostName, "There are " + oDetectedControllerDisks.Count + " total detected disks on the controller");
                            GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Maxdisks now set to : " + CurrentMaxDisk);
                        }

                        // Disk groups are read in document order, and each one continues from
                        // where the diskID cursor stopped after the previous group.
                        XmlNodeList oRaidArrayRule = varConditionNodeList[varConditionMatchRuleToApply].SelectNodes(".//Array");
                        if (oRaidArrayRule == null)
                        {
                            errString = "No arrays (disk groups) found in controller number [" + ruleIndex + "].";
                            return false;
                        }

                        GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Found " + oRaidArrayRule.Count + " disk groups for this controller");

                        // Created per target controller, so controllers sharing a rule do not
                        // share one virtual disk list.
                        var RaidVirualDisks = new List<RAIDVirtualDiskInformation>();


                        for (int iArrayCount = 0; iArrayCount < oRaidArrayRule.Count; iArrayCount++)
                        {
                            string sRaidLevel = GetNodeAttributeValue(oRaidArrayRule[iArrayCount], "RaidLevel");

                            // A group with RaidLevel None consumes no disks and adds no virtual
                            // disk. Its index still counts toward iArrayCount, so later groups
                            // keep their position-based VDID and VolumeName.
                            if (string.Compare(sRaidLevel, "None", true) == 0)
                            {
                                GARVILIAApplicationLogger.Instance.LogInfo(HostName, "RAID Level is None hence skipping it");
                                continue;
                            }

                            //First try finding who are the disks associated with the array
                            XmlNodeList oArrayDisksList = oRaidArrayRule[iArrayCount].SelectNodes(".//Disk");

                            if (oArrayDisksList == null)
                            {
                                errString = "No disks found for this array (disk group) rule [" + iArrayCount + "] on controller [" + sControllerID + "].";
                                return false;
                            }

                            GARVILIAApplicationLogger.Instance.LogInfo(HostName, "The rule for Controller [" + sControllerID + "], Disk Group [" + iArrayCount + "] has [" + oArrayDisksList.Count + "] disks specified.");


                            // One virtual disk per non-None group. Its disk lists are created on
                            // first use, so a group whose disks have neither Standard nor HotSpare
                            // usage keeps both lists null.
                            var sRAIDVDInformation = new RAIDVirtualDiskInformation();


                            // Compares the group's disk count with all non-spare disks, not with
                            // those still left after earlier groups; running out partway through
                            // is caught per disk below.
                            if (oArrayDisksList.Count > CurrentMaxDisk)
                            {
                                errString = "The array rule specifies the use of " + oArrayDisksList.Count + " disks, but only " + CurrentMaxDisk +
                                    " disks are available on the controller (after any global hot spares). Failing the task.";
                                return false;
                            }

                            // Disks are assigned by position. The Number attribute is examined
                            // only for the AllRemaining keyword, and the actual disk comes from
                            // the diskID cursor. Example with 6 usable disks: a group of 3
                            // Standard disks takes indices 0 to 2. A next group of 2 Standard plus
                            // 1 HotSpare takes 3 and 4 as members and 5 as its dedicated spare.
                            for (int disk = 0; disk < oArrayDisksList.Count; disk++)
                            {
                                #region loop through all the disks in the array
                                string sDiskUsage = GetNodeAttributeValue(oArrayDisksList[disk], "Usage");
                                string sDiskIDConfiguration = GetNodeAttributeValue(oArrayDisksList[disk], "Number");

                                GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Currently on array disk ID      : " + disk);
                                GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Currently on (detected) disk ID : " + diskID);
                                GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Disk usage (per config rule)    : " + sDiskUsage);
                                GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Disk number (within this array) : " + sDiskIDConfiguration);

                                // AllRemaining adds every disk from the cursor up to
                                // CurrentMaxDisk minus one as a standard member, then leaves the
                                // disk loop, so Disk nodes listed after it in the same group are
                                // ignored. Example: with the cursor at 2 and CurrentMaxDisk 6,
                                // indices 2 to 5 are added.
                                if (string.Compare(sDiskIDConfiguration, "AllRemaining", true) == 0)
                                {
                                    //Get the rest of the disk Ids and add it to the list
                                    if (diskID > oDetectedControllerDisks.Count - 1)
                                    {
                                        //Configuration has consumed the entire list of physical disks, and there's nothing left to configure
                                        GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Found the 'All Remaining' disk configuration rule, but there are no remaining physical disks to process. Ignoring the 'All Remaining' configuration.");
                                        // Moves on to the group's next Disk node without consuming
                                        // anything.
                                        continue;
                                    }

                                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Found the 'All Remaining' disk node");
                                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Currently on physical disk number: " + diskID);
                                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Looping from disk ID " + diskID + " to disk ID " + CurrentMaxDisk);

                                    for (; diskID < CurrentMaxDisk; )
                                    {
                                        GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Currently on physical disk number: " + diskID);
                                        GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Adding a standard disk to the array. Disk ID = " + diskID);

                                        if (sRAIDVDInformation.PhysicalDisks == null)
                                        {
                                            sRAIDVDInformation.PhysicalDisks = new List<PhysicalDiskInformation>();
                                        }

                                        sRAIDVDInformation.PhysicalDisks.Add(oDetectedControllerDisks[diskID]);
                                        diskID++;
                                    }
                                    break;
                                }

                                // Fails once the cursor reaches the reserved spare area or the end
                                // of the usable disks, for example a seventh disk when only 6 are
                                // usable.
                                if (diskID > CurrentMaxDisk - 1)
                                {
                                    errString = "The array rule specifies the use of " + oArrayDisksList.Count + " disks, but no disks are available on the controller (after any global hot spares). Failing the task.";
                                    return false;
                                }

                                // Usage values are compared ignoring case. A value other than
                                // Standard or HotSpare still advances the cursor below, so that
                                // disk is skipped and left unused.
                                if (string.Compare(sDiskUsage, "Standard", true) == 0)
                                {
                                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Adding a standard disk to the array. (Disk ID = " + diskID + ")");

                                    if (sRAIDVDInformation.PhysicalDisks == null)
                                    {
                                        sRAIDVDInformation.PhysicalDisks = new List<PhysicalDiskInformation>();
                                    }
                                    sRAIDVDInformation.PhysicalDisks.Add(oDetectedControllerDisks[diskID]);
                                }
                                else if (string.Compare(sDiskUsage, "HotSpare", true) == 0)
                                {
                                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Adding a hot spare disk to the array. (Disk ID = " + diskID + ")");
                                    if (sRAIDVDInformation.DedicatedHotSparelist == null)
                                    {
                                        sRAIDVDInformation.DedicatedHotSparelist = new List<PhysicalDiskInformation>();
                                    }
                                    sRAIDVDInformation.DedicatedHotSparelist.Add(oDetectedControllerDisks[diskID]);
                                }

                                // The cursor advances for every non-AllRemaining disk node,
                                // whatever its usage.
                                diskID++;
                                #endregion loop through all the disks in the array
                            }

                            sRaidLevel = GetNodeAttributeValue(oRaidArrayRule[iArrayCount], "RaidLevel");
                            string SpanLength   = GetNodeAttributeValue(oRaidArrayRule[iArrayCount], "SpanLength");
                            // A SpanLength of "0" leaves the property unset; any other value,
                            // including null from a missing attribute, is assigned as given.
                            if (string.Compare(SpanLength, "0", true) != 0)
                            {
                                sRAIDVDInformation.SpanLength = SpanLength;
                            }

                            // SpanDepth follows the same rule as SpanLength: "0" leaves it unset
                            // and anything else is copied.
                            string SpanDepth    = GetNodeAttributeValue(oRaidArrayRule[iArrayCount], "SpanDepth");
                            if (string.Compare(SpanDepth, "0", true) != 0)
                            {
                                sRAIDVDInformation.SpanDepth = SpanDepth;
                            }

                            // Only the first LogicalDrive of the group is used; a group without
                            // one fails the task.
                            XmlNode oArrayLogicalDrive  = oRaidArrayRule[iArrayCount].SelectSingleNode(".//LogicalDrive");
                            if (oArrayLogicalDrive == null)
                            {
                                errString = "No logical drives (virtual disks) found on controller [" + ruleIndex + "], array [" + iArrayCount + "].";
                                return false;
                            }
                            string sDisksSize   = GetNodeAttributeValue(oArrayLogicalDrive, "Size");
                            string sSizeType    = GetNodeAttributeValue(oArrayLogicalDrive, "Type");

                            GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Virtual Disk Size      [" + sDisksSize + "]");
                            GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Virtual Disk Size Type [" + sSizeType + "]");


                            // VDID and VolumeName come from the group's position among all Array
                            // nodes. For example, the third group yields VDID "2" and
                            // VirtualDisk_2.
                            sRAIDVDInformation.VDID                     = iArrayCount.ToString();
                            sRAIDVDInformation.RAIDLevel                = sRaidLevel;
                            sRAIDVDInformation.PCISlot                  = SelectedControllerInfo.PCISlot;
                            // The write policy is not read from the rule; the controller's default
                            // is used for every virtual disk.
                            sRAIDVDInformation.WritePolicy              = SelectedControllerInfo.DefaultWritePolicy;
                            sRAIDVDInformation.VolumeName               = string.Format("VirtualDisk_{0}", iArrayCount);


                            string sIsBootable                = GetNodeAttributeValue(oRaidArrayRule[iArrayCount], "IsBootable");
                            bool sResult = false;
                            // bool.TryParse accepts True or False in any letter case; a missing or
                            // other value leaves the disk non-bootable.
                            bool.TryParse(sIsBootable, out sResult);
                            sRAIDVDInformation.IsBootable         = sResult  ;

                            // Size is stored in MB as a string. "Maximum" leaves Size unset. GB
                            // values are multiplied by 1000, so Size "100" with Type "GB" becomes
                            // "100000". MB values are copied unchanged, and any other Type also
                            // leaves Size unset. A non-integer size makes Convert.ToInt32 throw,
                            // which the outer catch turns into a failure.
                            if (string.Compare(sDisksSize, "Maximum", true) != 0)
                            {
                                if (string.Compare(sSizeType, "GB", true) == 0)
                                {
                                    sRAIDVDInformation.Size = Convert.ToInt32(sDisksSize) * 1000 + "";
                                }
                                else if (string.Compare(sSizeType, "MB", true) == 0)
                                {
                                    sRAIDVDInformation.Size = sDisksSize; 
                                }
                            }

                            GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Done configuring this disk group / array");


                            // The virtual disk is added even if it received no disks, for example
                            // when AllRemaining found nothing left.
                            RaidVirualDisks.Add(sRAIDVDInformation);
                        }
                        // VirtualDisks may be empty when every group was None; ConfigureRAID then
                        // fails the task for this controller.
                        RAIDControllerConfiguration.VirtualDisks = RaidVirualDisks;

                        // Created lazily; it accumulates entries across all rules and all their
                        // target controllers.
                        if (ControllersToConfigure == null)
                        {
                            ControllersToConfigure = new List<RaidControllerInformation>();
                        }

                        ControllersToConfigure.Add(RAIDControllerConfiguration);
                        #endregion
                    }
                    #endregion
                }

            }

            catch (Exception ex)
            {
                // Exceptions from XPath, attribute reads or number conversion are logged and
                // reported through errString with a false result.
                GARVILIAApplicationLogger.Instance.LogError(HostName, "Exception", ex);
                errString = ex.Message;
                return false;
            }
            return true;
        }

        //Get the node attribute value
        private string GetNodeAttributeValue(XmlNode node, string propertyName)
        {
            // Returns the InnerText of the named attribute, or null when the node has no
            // attributes or lacks that one. The attribute lookup by name is case-sensitive.
            try
            {
                // The ArgumentNullExceptions thrown here are not caught by the
                // NullReferenceException handler below, so they reach the caller's own try block.
                if (node == null)
                    throw new ArgumentNullException("node", Resources.sErrorInvalidParameter);
                if (string.IsNullOrEmpty(propertyName))
                    throw new ArgumentNullException("propertyName", Resources.sErrorInvalidParameter);

                if (node.Attributes != null && node.Attributes.Count > 0)
                {
                    XmlNode attribute = node.Attributes.GetNamedItem(propertyName);

                    if (attribute == null)
                    {
                        return null;
                    }

                    return attribute.InnerText;
                }
                else
                    return null;
            }
            catch (NullReferenceException ex)
            {
                // Only a NullReferenceException is absorbed here and turned into a null result.
                GARVILIAApplicationLogger.Instance.LogError(HostName, "Exception " + ex.Message, ex);
                return null;
            }

        }

        //Compare the Requirements in the XML node for the Raid Controller configuration.

        private IList<RaidControllerInformation> CompareMatchingConfig( out string errString)
        {
            // Stays null until the first match; a null return at the end tells
            // RunConfigurationTask to fail.
            IList<RaidControllerInformation> oMatchedControllerList = null;

            errString = string.Empty;
            // Counts detected controllers that matched a rule. Each controller adds at most one,
            // because the rule loop stops at the first match.
            int iMatchCount = 0;
            bool bruleMatched = false;

            try
            {

                // Relies on DetectedControllersList and controllerRuleNodeList already being
                // filled by RunConfigurationTask and LoadProfileData.
                GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Got the list of detected controllers. [" + DetectedControllersList.Count + "] controller(s) detected.");

                #region Matching controller actions
                //Loop through every controller

                for (int detectedControllerCount = 0; detectedControllerCount < DetectedControllersList.Count; detectedControllerCount++)
                {
                    //for a controller, check how many controller rules match

                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Running a comparison against a rule.");

                    string selectedControllerId = DetectedControllersList[detectedControllerCount].PCISlot;
                    // The detected disk count is what Any rules compare NumberOfDisks against.
                    int iDiskCount = DetectedControllersList[detectedControllerCount].PhysicalDisks.Count;

                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Controller ID = " + selectedControllerId);
                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Total disks on the controller = " + iDiskCount);

                    // Reset for each controller, so a match on an earlier controller does not
                    // carry over.
                    bruleMatched = false;

                    // Rules are tried in document order and the first match wins. A broad rule
                    // such as AllRemaining therefore hides every rule after it for the controllers
                    // it reaches. One rule may match several controllers.
                    for (int iCount = 0; iCount < controllerRuleNodeList.Count; iCount++)
                    {
                        // All four attributes are read for every rule, but each match type uses
                        // only its own: Any uses NumberOfDisks and DiskMatch, and Slot uses
                        // SlotNumber.
                        string sMatchType = GetNodeAttributeValue(controllerRuleNodeList[iCount], "ControllerMatch");
                        string sSlotNumber = GetNodeAttributeValue(controllerRuleNodeList[iCount], "SlotNumber");
                        string sNumDisks = GetNodeAttributeValue(controllerRuleNodeList[iCount], "NumberOfDisks");
                        string sDiskMatch = GetNodeAttributeValue(controllerRuleNodeList[iCount], "DiskMatch");

                        GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Controller Match type = " + sMatchType);
                        GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Slot number = " + sSlotNumber);
                        GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Number of disks = " + sNumDisks);
                        GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Disk match = " + sDiskMatch);


                        // Any rules match on disk count. NumberOfDisks must be at least 1: a
                        // missing or zero value aborts the whole comparison with an error, and a
                        // non-numeric value throws and is handled by the catch below.
                        if (string.Compare(sMatchType, "Any", true) == 0)
                        {
                            int iNumDisks = 0;

                            if (!string.IsNullOrEmpty(sNumDisks))
                            {
                                iNumDisks = Convert.ToInt32(sNumDisks);
                            }

                            if (iNumDisks < 1)
                            {
                                errString = Resources.sErrorRuleNotallowed;
                                return null;
                            }

                            // Example: a controller with 6 disks always matches NumberOfDisks=6.
                            // It matches NumberOfDisks=4 only with DiskMatch=EqualOrGreater, and
                            // never matches NumberOfDisks=8.
                            if (iDiskCount == iNumDisks)
                            {
                                GARVILIAApplicationLogger.Instance.LogInfo(HostName, "The controller has " + iDiskCount + " disks, which matches the rule requirement of " + iNumDisks);
                                bruleMatched = true;
                            }
                            else if (iDiskCount > iNumDisks)
                            {
                                if (string.Compare(sDiskMatch, "EqualOrGreater", true) == 0)
                                {
                                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, "The controller has " + iDiskCount + " disks, which matches the rule requirement of >= " + iNumDisks);
                                    bruleMatched = true;
                                }
                                else
                                {
                                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, "The controller has " + iDiskCount + " disks, which does not match the rule requirement of " + iNumDisks);
                                    bruleMatched = false;
                                }
                            }
                            else
                            {
                                GARVILIAApplicationLogger.Instance.LogInfo(HostName, "The controller has " + iDiskCount + " disks, which does not match the rule requirement of " + iNumDisks);
                                bruleMatched = false;
                            }
                        }
                        else if (string.Compare(sMatchType, "Slot", true) == 0)
                        {
                            //a specific slot from UCSM is provided.

                            //if it's embedded, return true if the controller is in SLOT-MEZZ or SLOT-0, else false
                            if (string.IsNullOrEmpty(sSlotNumber) || string.Compare(sSlotNumber, "Embedded", true) == 0)
                            {
                                // Embedded rules, with SlotNumber empty or Embedded, accept
                                // controllers whose PCISlot is SLOT-0, SLOT-MEZZ or SAS, compared
                                // ignoring case.
                                if (string.Compare(selectedControllerId, "SLOT-0", true) == 0 || 
                                    string.Compare(selectedControllerId, "SLOT-MEZZ", true) == 0 ||
                                    string.Compare(selectedControllerId, "SAS", true) == 0)
                                {
                                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, "The controller matches the embedded controller rule");
                                    bruleMatched = true;
                                }
                                else
                                {
                                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, "The controller doesn't match the embedded controller rule");
                                    bruleMatched = false;
                                }
                            }
                            else
                            {
                                // The number is prefixed before comparing, so SlotNumber=2 matches
                                // a controller reported as SLOT-2 or Slot-2, because the
                                // comparison ignores case.
                                sSlotNumber = "Slot-" + sSlotNumber;

                                if (string.Compare(sSlotNumber, selectedControllerId, true) == 0)
                                {
                                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, "The controller matches the rule (slot number = " + sSlotNumber + ")");
                                    bruleMatched = true;
                                }
                                else
                                {
                                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, "The rule is set to match a controller in slot '" + sSlotNumber + "' but the controller is in slot " + selectedControllerId);
                                    bruleMatched = false;
                                }
                            }
                        }
                        else if (string.Compare(sMatchType, "AllRemaining", true) == 0)
                        {
                            // AllRemaining matches unconditionally; it acts as a catch-all only
                            // because earlier rules were tried first.
                            GARVILIAApplicationLogger.Instance.LogInfo(HostName, "The rule is set to match all remaining controllers detected");
                            bruleMatched = true;
                        }

                        // A missing ControllerMatch, or a match type other than Any, Slot or
                        // AllRemaining, never sets bruleMatched, so such a rule is passed over.
                        if (bruleMatched)
                        {
                            #region controller rule matched
                            GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Marking the controller in the rule list as selected and setting the detected controller ID.");
                            //Set the controller configuration attribute on the rule node telling that this has been selected

                            XmlAttribute oControllerAttribute = ArrayRulesXml.CreateAttribute("Configure");
                            // Marks the rule node itself; CreateRaidConfigDetails later selects
                            // rules by Configure='True'.
                            oControllerAttribute.Value = "True";
                            controllerRuleNodeList[iCount].Attributes.Append(oControllerAttribute);

                            //Save the controller ID which the rule is going to apply on
                            XmlNode oTargetControllerNode = ArrayRulesXml.CreateElement("TargetController");

                            XmlAttribute oTargetControllerID = ArrayRulesXml.CreateAttribute("PCISlot");
                            oTargetControllerID.Value = DetectedControllersList[detectedControllerCount].PCISlot;
                            oTargetControllerNode.Attributes.Append(oTargetControllerID);

                            // One TargetController child carrying the controller's PCISlot is
                            // appended per matched controller, so a rule matched by three
                            // controllers ends up with three such children.
                            controllerRuleNodeList[iCount].AppendChild(oTargetControllerNode);


                            GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Marking the controller on the detected controller list as selected.");

                            if (oMatchedControllerList == null)
                            {
                                oMatchedControllerList = new List<RaidControllerInformation>();
                            }
                            //Add the controller information to the matched controller list
                            oMatchedControllerList.Add(DetectedControllersList[detectedControllerCount]);

                            iMatchCount++;

                            // Stops trying further rules for this controller once one has matched.
                            break;
                            #endregion

                        }
                    }//for each rule

                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Finished comparing rules against this controller.");

                    // Policy for an unmatched controller: FailOnFirst fails only for the first
                    // detected controller (index 0), and FailOnAny fails for any controller. Other
                    // values let the loop continue with the next controller.
                    if (!bruleMatched)
                    {
                        //Check Failed status based on rules
                        if ((detectedControllerCount == 0) && (string.Compare(sFailType, "FailOnFirst", true) == 0))
                        {
                            errString = Resources.sRaidProfileCompareMatching1;
                            GARVILIAApplicationLogger.Instance.LogInfo(HostName, errString);
                            return null;
                        }

                        if (string.Compare(sFailType, "FailOnAny", true) == 0)
                        {
                            errString = "The task was set to fail if any controller could not be configured, and controller #" + detectedControllerCount + " did not match a rule. Failing the task.";
                            GARVILIAApplicationLogger.Instance.LogInfo(HostName, errString);
                            return null;
                        }
                    }

                }

                #endregion
                // FailOnNone picks a specific message when nothing matched. With any other policy,
                // an empty result still reaches the null return below with the fallback message.
                if (iMatchCount == 0)
                {

                    //Check Failed status based on rules
                    if (string.Compare(sFailType, "FailOnNone", true) == 0)
                    {
                        errString = Resources.sRaidProfileCompareMatching2;
                        GARVILIAApplicationLogger.Instance.LogInfo(HostName, errString);
                        return null;
                    }
                }
                else if (iMatchCount == 1)
                {
                    //one controller detected
                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, "One controller (out of " + DetectedControllersList.Count + " total controllers detected) was matched to a configuration rule.");
                }
                else if (iMatchCount > 1)
                {
                    //More than one controller detected
                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, iMatchCount + " controllers (out of " + DetectedControllersList.Count + " total controllers detected) were matched to configuration rules.");
                }

            }
            catch (Exception ex)
            {
                // After an exception errString holds its message, and any controllers matched
                // before it are still returned; the caller tests the result only for null.
                GARVILIAApplicationLogger.Instance.LogError(HostName, "Exception", ex);
                errString = ex.Message;
            }
            //Sucess Full controller list is returned

            if (oMatchedControllerList == null)
            {
                // A null list always fails the task, so zero matches end the task whatever
                // ActionOnFailure says.
                errString = Resources.sRaidProfileCompareMatching3;
            }

            return oMatchedControllerList;
        }
        

        //Resets each controller and creates the configured virtual disks and hot spares

        private void ConfigureRAID()
        {
            // Applies ControllersToConfigure in list order. A failed step calls SetFailedStatus
            // and returns, so later controllers are left untouched while earlier ones keep what
            // was already applied.
            try
            {

                if (ControllersToConfigure == null)
                {
                    SetFailedStatus(Resources.sErrorNoController);
                    return;
                }


                foreach (var oController in ControllersToConfigure)
                {
                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Configuring the controller " + oController.PCISlot + " now.");


                    // A controller with no virtual disks fails the whole task before its reset,
                    // for example when all its disk groups had RaidLevel None.
                    if (oController.VirtualDisks == null || oController.VirtualDisks.Count == 0)
                    {
                        GARVILIAApplicationLogger.Instance.LogInfo(HostName, "No virtual disks to configure hence failing the task");
                        SetFailedStatus(Resources.sErrorNoController);
                        return;
                    }

                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Resetting the controller " + oController.PCISlot);
                    StatusMessage = Resources.sRAIDControllerReset;
                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, StatusMessage);
                    // The reset comes first for each controller; no creation step runs unless it
                    // succeeds.
                    if (!RAIDConfig.ResetController(oController))
                    {
                        SetFailedStatus(string.Format(Resources.sErrorFailedToReset, oController.PCISlot));
                        return;
                    }

                    

                    // HasForeignConfig was copied from the detected controller in
                    // CreateRaidConfigDetails; the result of the clear call is not checked.
                    if (oController.HasForeignConfig)
                    {
                        GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Controller has Foreign configuration so clearing it before proceeding");

                        RAIDConfig.ClearForeignConfiguration(oController);
                    }


                    // For each virtual disk the order is: create, mark bootable, add dedicated
                    // spares, then initialize.
                    foreach (var oVirtualDisk in oController.VirtualDisks)
                    {
                        StatusMessage = Resources.sCreateVirtualDisk;
                        GARVILIAApplicationLogger.Instance.LogInfo(HostName, StatusMessage);

                        // Bootable and dedicated-spare failures report the same virtual-disk
                        // failure message as a failed creation.
                        if (!RAIDConfig.CreateVirtualDisk(oVirtualDisk))
                        {
                            SetFailedStatus(Resources.sErrorCreateVirtualDiskFailed);
                            return;
                        }

                        if (oVirtualDisk.IsBootable)
                        {
                            StatusMessage = "Setting the virtual disk bootable now";
                            GARVILIAApplicationLogger.Instance.LogInfo(HostName, StatusMessage);
                            if (!RAIDConfig.SetBootable(oVirtualDisk))
                            {
                                SetFailedStatus(Resources.sErrorCreateVirtualDiskFailed);
                                return;
                            }
                        }

                        // DedicatedHotSparelist is non-null only when the group had at least one
                        // HotSpare disk.
                        if (oVirtualDisk.DedicatedHotSparelist != null)
                        {

                            //E Series servers dont support dedicated hotspares, logging proper information
                            //in case customer wants to configure them due to configuration xml error.

                            if (!IsESeriesServer)
                            {
                                StatusMessage = "Creating the dedicated hotspare for the virtual disk";
                                GARVILIAApplicationLogger.Instance.LogInfo(HostName, StatusMessage);


                                if (!RAIDConfig.CreateDedicatedHotSpare(oVirtualDisk))
                                {
                                    SetFailedStatus(Resources.sErrorCreateVirtualDiskFailed);
                                    return;
                                }
                            }
                            else
                            {
                                // On an E-series server, any dedicated spare in the rule fails the
                                // task instead of being ignored.
                                SetFailedStatus(Resources.CreatingDedicatedHotSparesIsNotSupportedIn);
                                return;
                            }
                      }
                        // Initialization is skipped on E-series servers, and its result is not
                        // checked.
                        if (!IsESeriesServer)
                        {
                            StatusMessage = "Intializing the virtual disk now";
                            GARVILIAApplicationLogger.Instance.LogInfo(HostName, StatusMessage);
                            RAIDConfig.InitializeVD(oVirtualDisk);
                        }
                    }



                    // Global hot spares are created once per controller, after all of its virtual
                    // disks.
                    if (oController.GlobalHotSparesList != null)
                    {
                        StatusMessage = Resources.sCreateGlobalHotspare;
                        GARVILIAApplicationLogger.Instance.LogInfo(HostName, StatusMessage);
                        if (!RAIDConfig.CreateGlobalHotSpare(oController))
                        {
                            SetFailedStatus(Resources.sErrorCreateGlobalHotspareFailed);
                            return;

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception here sets taskfailed directly, without changing StatusMessage.
                GARVILIAApplicationLogger.Instance.LogError(HostName, "Exception while configuring RAID" + ex.Message, ex);
                taskfailed = true;
            }
        }

        /// <summary>
        /// Shared failure path: logs the message as an error, exposes it through StatusMessage, and
        /// sets taskfailed so the finally block in RunConfigurationTask reports failure. It does
        /// not stop execution; every caller returns right after it.
        /// </summary>
        private void SetFailedStatus(string message)
        {
            GARVILIAApplicationLogger.Instance.LogError(HostName, message);
            StatusMessage = message;
            taskfailed = true;
        }

        //Loads the profile selected
        private XmlDocument LoadProfileData(string profileData, out string errString)
        {
            // Parses the profile and, as side effects, fills sFailType and controllerRuleNodeList
            // for CompareMatchingConfig. The null returns below leave errString empty; only an
            // exception, such as malformed XML rejected by LoadXml, sets it.
            errString = string.Empty;
            try
            {
                XmlDocument tempXmlDocument = new XmlDocument();
                tempXmlDocument.LoadXml(profileData);

                // The first ArrayConfigurationRule element anywhere in the document supplies
                // ActionOnFailure.
                XmlNode arrayConfigConstraintsNode = tempXmlDocument.SelectSingleNode("//ArrayConfigurationRule");

                if (arrayConfigConstraintsNode == null)
                {
                    return null;
                }

                sFailType = GetNodeAttributeValue(arrayConfigConstraintsNode, "ActionOnFailure");

                if (string.IsNullOrEmpty(sFailType))
                {
                    return null;
                }

                // Selects Controller elements anywhere in the document, not only those under the
                // ArrayConfigurationRule node.
                controllerRuleNodeList = tempXmlDocument.SelectNodes("//Controller");

                if (controllerRuleNodeList == null)
                {
                    return null;
                }

                return tempXmlDocument;

            }
            catch (Exception ex)
            {
                errString = ex.Message;
                GARVILIAApplicationLogger.Instance.LogError(HostName, "Exception" + ex.Message, ex);
                return null;
            }


        }

        //Evaluate the response as if the condition is true.
        private bool IsMatchingVariableCondition(string varName, string varValue, string comparison)
        {
            // Decides whether one VariableCondition holds by comparing VariableValue from the rule
            // with the host's machine variable of the same name. An empty name or operator gives
            // false before any lookup.
            if (string.IsNullOrEmpty(varName) || string.IsNullOrEmpty(comparison))
            {
                GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Variable Name or Comparision operator is empty can't continue");
                return false;
            }

            bool bMatch = false;
            bool bError = false;
            bool varValueNumeric;

            int varValueInt = 0;
            int tsVarValueInt = 0;

            // IsNumeric(null) returns true, because Convert.ToInt32 maps a null string to 0; a
            // missing VariableValue therefore counts as the number 0 in the numeric comparisons.
            varValueNumeric = IsNumeric(varValue);

            try
            {
                if (varValueNumeric)
                {
                    varValueInt = Convert.ToInt32(varValue);
                }

            }
            catch (Exception ex)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName, "IsMatchingVariableCondition:Exception while parsing the string value", ex);
            }

            GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Variable name     : '" + varName + "'");
            GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Variable value    : '" + varValue + "'");
            GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Comparison type   : '" + comparison + "'");

            string tsVarValue = string.Empty;

            try
            {
                // GetMachineVariables(HostName) is called once for every condition evaluated. A
                // lookup that finds nothing or throws leaves tsVarValue null or empty, which is
                // treated as an unset variable.
                cmWrapper.GetMachineVariables(HostName).TryGetValue(varName, out tsVarValue);
            }
            catch (Exception ex)
            {
                GARVILIAApplicationLogger.Instance.LogError(HostName, "Exception while getting the machine variable", ex);
                tsVarValue = null;
            }


            // An unset or empty machine variable matches only the IsNull operator; every other
            // operator returns false.
            if (string.IsNullOrEmpty(tsVarValue))
            {
                //Task sequence variable not found
                if (string.Compare("IsNull", comparison, true) == 0)
                {
                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Task sequence variable '" + varName + "' was null (expected null).");
                    bMatch = true;
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Task sequence variable '" + varName + "' was not found");
                    bMatch = false;
                }
            }
            else
            {
                GARVILIAApplicationLogger.Instance.LogInfo(HostName, "TS Variable value : '" + tsVarValue + "'");

                // Parsing accepts surrounding whitespace and a sign but not decimals or values
                // outside the int range, so "3.5" and "99999999999" are treated as text.
                bool tsVarValueNumeric = IsNumeric(tsVarValue);
                if (tsVarValueNumeric)
                {
                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Variable value is numeric. Converting string value to int.");

                    try
                    {
                        tsVarValueInt = Convert.ToInt32(tsVarValue);
                    }
                    catch (Exception ex)
                    {
                        GARVILIAApplicationLogger.Instance.LogError(HostName, "IsMatchingVariableCondition:Exception while parsing the string value", ex);
                    }
                }

                // Operator names are matched ignoring case. For the four ordering operators both
                // values must be whole numbers; if either is not, bError skips the switch and the
                // result is false.
                if ((String.Compare("GreaterThan", comparison, true)) == 0 ||
                    (String.Compare("GreaterEquals", comparison, true)) == 0 ||
                    (String.Compare("LessThan", comparison, true)) == 0 ||
                    (String.Compare("LessEquals", comparison, true)) == 0)
                {

                    GARVILIAApplicationLogger.Instance.LogInfo(HostName, "This is a numeric comparison type.");

                    //Make sure that the testing variable is numeric as well.
                    if (!varValueNumeric)
                    {
                        GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Variable value '" + varValue +
                            "' was not numeric, so cannot perform numeric evaluation.");
                        bMatch = false;
                        bError = true;
                    }

                    if (!tsVarValueNumeric)
                    {
                        GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Task Sequence Variable value '" + tsVarValue +
                            "' was not numeric, so cannot perform numeric evaluation.");
                        bMatch = false;
                        bError = true;
                    }

                }

                if (bError == false)
                {
                    // Equals and NotEquals compare the raw strings case-sensitively even when both
                    // are numeric, so "05" does not equal "5". The ordering operators compare the
                    // parsed ints, so "05" GreaterEquals "5" is true.
                    switch (comparison.ToUpper())
                    {
                        case "EQUALS":
                            {
                                if (string.Compare(varValue, tsVarValue, false) == 0)
                                {
                                    bMatch = true;
                                }
                                else
                                {
                                    bMatch = false;
                                }
                                break;
                            }
                        case "NOTEQUALS":
                            {
                                if (string.Compare(varValue, tsVarValue, false) != 0)
                                {
                                    bMatch = true;
                                }
                                else
                                {
                                    bMatch = false;
                                }
                                break;
                            }
                        // The machine variable is on the left of each ordering test, so
                        // GreaterThan with VariableValue 4 matches a machine value of 5.
                        case "GREATERTHAN":
                            {
                                if (tsVarValueInt > varValueInt)
                                {
                                    bMatch = true;
                                }
                                else
                                {
                                    bMatch = false;
                                }
                                break;
                            }
                        case "GREATEREQUALS":
                            {
                                if (tsVarValueInt >= varValueInt)
                                {
                                    bMatch = true;
                                }
                                else
                                {
                                    bMatch = false;
                                }
                                break;
                            }
                        case "LESSTHAN":
                            {
                                if (tsVarValueInt < varValueInt)
                                {
                                    bMatch = true;
                                }
                                else
                                {
                                    bMatch = false;
                                }
                                break;
                            }
                        case "LESSEQUALS":
                            {
                                if (tsVarValueInt <= varValueInt)
                                {
                                    bMatch = true;
                                }
                                else
                                {
                                    bMatch = false;
                                }
                                break;
                            }
                        // The text operators pass the rule value to StartsWith, EndsWith or
                        // Contains. A missing VariableValue makes them throw
                        // ArgumentNullException, which is not caught here and fails
                        // CreateRaidConfigDetails.
                        case "BEGINSWITH":
                            {
                                if (tsVarValue.StartsWith(varValue))
                                {
                                    bMatch = true;
                                }
                                else
                                {
                                    bMatch = false;
                                }
                                break;
                            }
                        case "NOTBEGINSWITH":
                            {
                                if (!tsVarValue.StartsWith(varValue))
                                {
                                    bMatch = true;
                                }
                                else
                                {
                                    bMatch = false;
                                }
                                break;
                            }
                        case "ENDSWITH":
                            {
                                if (tsVarValue.EndsWith(varValue))
                                {
                                    bMatch = true;
                                }
                                else
                                {
                                    bMatch = false;
                                }
                                break;
                            }
                        case "NOTENDSWITH":
                            {
                                if (!tsVarValue.EndsWith(varValue))
                                {
                                    bMatch = true;
                                }
                                else
                                {
                                    bMatch = false;
                                }
                                break;
                            }
                        case "CONTAINS":
                            {
                                if (tsVarValue.Contains(varValue))
                                {
                                    bMatch = true;
                                }
                                else
                                {
                                    bMatch = false;
                                }
                                break;
                            }
                        case "NOTCONTAINS":
                            {
                                if (!tsVarValue.Contains(varValue))
                                {
                                    bMatch = true;
                                }
                                else
                                {
                                    bMatch = false;
                                }
                                break;
                            }
                        // The unset case was handled before the switch, so reaching here means the
                        // variable has a value.
                        case "ISNULL":
                            {
                                //The variable has a value, so it is not null
                                bMatch = false;
                                break;
                            }
                        // Unknown operators never match.
                        default:
                            {
                                bMatch = false;
                                break;
                            }
                    }
                }
            }

            GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Variable condition evaluation returned " + bMatch.ToString());

            return bMatch;
        }

        //convert a number into integer
        private bool IsNumeric(string varValue)
        {
            // Tests whether the string parses by attempting Convert.ToInt32 and catching the
            // failure. Format and overflow errors both give false, and each failure is logged at
            // info level.
            try
            {
                int i = Convert.ToInt32(varValue);
                return true;
            }
            catch (Exception ex)
            {
                GARVILIAApplicationLogger.Instance.LogInfo(HostName, "Exception in getting value.", ex);
                return false;

            }
        }

    }

}
