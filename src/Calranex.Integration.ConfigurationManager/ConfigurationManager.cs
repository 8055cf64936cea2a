/*
 * Connects to a Configuration Manager site provider through WQL and uses that one connection to
 * register servers, build collections, import drivers and read or write custom profile, pool and
 * task records. ImportMachineEntry drives the main flow: it imports a machine record, writes DDR
 * files into the site server's inbox, waits for the resulting GARVILIA record and then creates
 * rack or blade collections. Site code and site server name are read lazily from the connection's
 * named values and cached; they feed both the DDR inbox path and the password encryption in the
 * DDR. Most public methods check the connection for null, catch provider exceptions, log them and
 * return null, false or an empty string instead of throwing, so callers must test return values.
 * Three static lock objects serialize collection creation, pool item allocation and task record
 * writes among all instances in one process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Calranex.Integration.Types;
using Calranex.Integration.Common;
using System.Management;
using Calranex.Integration.ConfigurationManager.Properties;
using System.IO;
using System.Xml;
using System.Threading;
using System.Collections.ObjectModel;

namespace Calranex.Integration.ConfigurationManager
{
    /// <summary>
    /// Holds a single WQL connection for its whole life. The connection is fixed at construction
    /// and never replaced, so a failed connect leaves an instance whose methods only log and report
    /// failure.
    /// </summary>
    public class ConfigMgrWrapper
    {
        //Member Variables
        private readonly WqlConnectionManager wqlConnection;

        /// <summary>
        /// Backing field for SiteServerName. It starts as null and stays null or empty until the
        /// named value lookup returns something.
        /// </summary>
        private string _siteServerName;
        /// <summary>
        /// Lazily read site server name. An empty result is not treated as cached, so a failed
        /// lookup is retried on every later read. GetDDRInboxPath depends on this value to build
        /// the UNC inbox path.
        /// </summary>
        public string SiteServerName
        {
            get
            {
                if (string.IsNullOrEmpty(_siteServerName))
                {
                    // GetNamedPropertyValue returns an empty string on any failure, which keeps
                    // the getter from throwing and leaves the field unset for the next attempt.
                    _siteServerName = GetNamedPropertyValue("ServerName");
                }
                return _siteServerName;
            }
        }

        /// <summary>
        /// Lazily read site code, used in DDR headers, in the inbox share name and as the second
        /// argument to Utilities.Encrypt and Utilities.Decrypt for stored passwords.
        /// </summary>
        public string SiteCode
        {
            get
            {
                if (string.IsNullOrEmpty(_siteCode))
                {
                    // Same lazy pattern as SiteServerName: only a non-empty value is effectively
                    // cached, since IsNullOrEmpty is checked on each read.
                    _siteCode = GetNamedPropertyValue("ConnectedSiteCode");
                }
                return _siteCode;
            }
        }

        /// <summary>
        /// Starts as string.Empty rather than null; both count as unset because the getter tests
        /// with IsNullOrEmpty.
        /// </summary>
        private string _siteCode = string.Empty;
        /// <summary>
        /// Maximum number of polls for the GARVILIA record in CreateCalranexCollections. With
        /// SLEEPTIME of 10000 ms the wait can reach 20 × 10 s = 200 s, plus query time, while
        /// lockObj is held.
        /// </summary>
        private const int MAXRETRY = 20;
        /// <summary>
        /// Sleep between polls, in milliseconds, passed to Thread.Sleep.
        /// </summary>
        private const int SLEEPTIME = 10000;
        /// <summary>
        /// Compared with SmsQueryException.ErrorCode in Connect. The unchecked cast is needed
        /// because the hex literal is larger than int.MaxValue and so becomes a negative int.
        /// </summary>
        private const int WBEM_E_LOCAL_CREDENTIALS = unchecked((int)0x80041064);
        /// <summary>
        /// Static, so it serializes CreateCalranexCollections across every instance in the process,
        /// not just this object.
        /// </summary>
        private static object lockObj = new object();
        /// <summary>
        /// Shared by GetFreeItemsFromPool and both UpdateUsedItemsinPool overloads so a pool is
        /// never read and written by two of them at once within this process.
        /// </summary>
        private static object getFreeItemsLock = new object();
        /// <summary>
        /// Shared by UpdateTaskStatus and AddConfigurationTaskObject so their
        /// read-then-create-or-update sequences do not interleave.
        /// </summary>
        private static object updateTaskStatusLock = new object();

        /// <summary>
        /// Codes read from SmsQueryException.ExtendStatusErrorCode in ImportInfDriver. A code not
        /// listed here matches no switch case, so errorString is left empty and no message is
        /// logged for it.
        /// </summary>
        private enum DriverImportStatusCode : long
        {
            /// <summary>
            /// no error
            /// </summary>
            Success = 0,
            /// <summary>
            /// The SMS Provider cannot access the network share.
            /// </summary>
            CannotAccessNetworkshare = 2,
            /// <summary>
            /// The driver is invalid.
            /// </summary>
            InvalidDriver = 13,
            /// <summary>
            /// The driver has already been imported.
            /// </summary>
            DuplicateDriver = 183,
            /// <summary>
            /// The driver is valid but does not support any platforms supported by Configuration Manager.
            /// </summary>
            UnsupportedDriver = 1633,
        }
        
        //Constructor
        public ConfigMgrWrapper(WqlConnectionManager connection)
        {
            // Stores the given connection as is. If it is null, every later method takes its null
            // branch, logs and returns a failure value.
            wqlConnection = connection;
        }

        /// <summary>
        /// Constructor. Creates a connection manager and connects to the specified host
        /// </summary>
        /// <param name="cmServerName">Name of the computer hosting CM server</param>
        /// <param name="userName">Username</param>
        /// <param name="password">Password</param>
        public ConfigMgrWrapper(string cmServerName, string userName, string password)
        {
            // Connect returns null on failure instead of throwing, so this constructor always
            // completes and the null is detected later by each method.
            wqlConnection = Connect(cmServerName, userName, password);
        }

        /// <summary>
        /// Default Constructor
        /// </summary>
        public ConfigMgrWrapper()
        {
            // Connects to the local machine using the current process credentials.
            wqlConnection = Connect();
        }

        //Constructor with server name
        public ConfigMgrWrapper(string cmServerName)
        {
            // Empty user name and password make Connect use the single-argument Connect call, that
            // is, the current credentials.
            wqlConnection = Connect(cmServerName, string.Empty, string.Empty);
        }

        #region Config Manager specific methods
        /// <summary>
        /// Default connect to local host
        /// </summary>
        private WqlConnectionManager Connect()
        {
            // An empty server name selects the Environment.MachineName branch in the
            // three-argument overload.
            return Connect(string.Empty, string.Empty, string.Empty);
        }

        /// <summary>
        /// Connect to a particular host
        /// </summary>
        /// <param name="cmServerName">Computer name of the cm server</param>
        /// <param name="userName">Domain\user</param>
        /// <param name="password">password</param>
        public WqlConnectionManager Connect(string cmServerName, string userName, string password)
        {
            // Stays null if the WqlConnectionManager constructor throws; every catch block below
            // returns null directly, so a non-null result means Connect completed without an
            // exception.
            WqlConnectionManager connection = null;

            try
            {
                // Each connection gets its own named values dictionary; nothing is shared between
                // instances.
                SmsNamedValuesDictionary namedValues = new SmsNamedValuesDictionary();
                connection = new WqlConnectionManager(namedValues);

                if (string.IsNullOrEmpty(cmServerName))
                {
                    // Uses the local machine name rather than an empty string, so the provider is
                    // always given an explicit host.
                    connection.Connect(Environment.MachineName);
                    GARVILIAApplicationLogger.Instance.LogInfo("Connected to local host");
                }
                else
                {
                    // Credentials are used only when at least one of the two is non-empty; with a
                    // user name but an empty password, both are still passed to the three-argument
                    // Connect.
                    if (string.IsNullOrEmpty(userName) && string.IsNullOrEmpty(password))
                    {
                        GARVILIAApplicationLogger.Instance.LogInfo("Username and password is null..");
                        connection.Connect(cmServerName);
                    }
                    else
                    {
                        connection.Connect(cmServerName, userName, password);
                    }
                }
            }
            catch (SmsQueryException qEx)
            {
                // On this specific error a second, credential-free attempt is made against the
                // same server name with a fresh manager; any other SmsQueryException code falls
                // through to the log and null return below.
                if ((int)qEx.ErrorCode == WBEM_E_LOCAL_CREDENTIALS)
                {
                    try
                    {
                        //Connect Locally as a work arround
                        SmsNamedValuesDictionary namedValues = new SmsNamedValuesDictionary();
                        // A new manager is built because the first one may be left in a failed
                        // state after the exception.
                        connection = new WqlConnectionManager(namedValues);
                        connection.Connect(cmServerName);
                        return connection;
                    }
                    catch (Exception lEx)
                    {
                        GARVILIAApplicationLogger.Instance.LogError("Failed to connect locally - Error ", lEx);
                        // Failure of the retry is final; the caller receives null and the original
                        // error is not logged separately.
                        return null;
                    }
                }
                GARVILIAApplicationLogger.Instance.LogError("Failed to connect - Error ", qEx);
                return null;
            }
            catch (SmsException sEx)
            {
                // SmsQueryException is caught above, so this handler only sees other provider
                // exceptions.
                GARVILIAApplicationLogger.Instance.LogError("Failed to connect - Error ", sEx);
                return null;
            }
            catch (Exception ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Failed to authenticate: Error ", ex);
                return null;
            }

            // Reached only when none of the Connect calls threw.
            return connection;
        }

        /// <summary>
        /// Escapes a value that is placed inside a quoted WQL string or object path
        /// </summary>
        /// <param name="value">Value to escape</param>
        /// <returns>Escaped value</returns>
        private static string EscapeWqlValue(string value)
        {
            // Null passes through unchanged; string.Format later renders it as an empty string
            // inside the quotes.
            if (value == null)
            {
                return null;
            }
            // Backslashes are doubled first; if quotes were escaped first, the backslashes added
            // for them would be doubled again. Example: O'Neil\x becomes O\'Neil\\x, so the value
            // cannot close the surrounding quotes early.
            return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\"", "\\\"");
        }

        /// <summary>
        /// Import Machine entry to Configuration Manager
        /// </summary>
        /// <param name="serverInformation">HostServer Information</param>
        /// <returns></returns>
        public bool ImportMachineEntry(CalranexUCSServerInformation serverInformation)
        {
            // Starts as true and is set to false on a null connection, a DDR error string or any
            // exception. Collection creation failures inside CreateCalranexCollections are only
            // logged and do not change it.
            bool result = true;
            if (wqlConnection != null)
            {
                try
                {
                    // Inputs for the SMS_Site.ImportMachineEntry static method, keyed by the
                    // method's parameter names.
                    Dictionary<string, object> inboundVariables = new Dictionary<string, object>();
                    inboundVariables.Add("NetbiosName", serverInformation.SerialTag);
                    inboundVariables.Add("SMBIOSGUID", serverInformation.SMBIOSGUID);
                    // Only the first MAC address goes into the import; an empty list throws here
                    // and the catch below turns that into a false result.
                    inboundVariables.Add("MACAddress", serverInformation.MACAddresses[0]);
                    // With false, an existing record for the same machine is not overwritten by
                    // this import.
                    inboundVariables.Add("OverwriteExistingRecord", false);

                    IResultObject outboundParams = wqlConnection.ExecuteMethod("SMS_Site", "ImportMachineEntry", inboundVariables);
                    // The new resource ID links the machine record to the GARVILIA DDR written by
                    // CreateCIMCDDR, which stores it as ServerID.
                    string resourceID = outboundParams["ResourceId"].StringValue;

                    // The extra MAC DDR is written only when there is more than one address; with
                    // exactly one, errorString is empty and the flow goes straight on to the
                    // GARVILIA DDR and collections.
                    string errorString = serverInformation.MACAddresses.Count > 1 ? UpdateSystemMACAddressUsingDDR(serverInformation.SMBIOSGUID, serverInformation.SerialTag, serverInformation.MACAddresses.ToArray()) : string.Empty;
                    // If no error has occured then only proceed with collection and GARVILIA class creation since these two are dependent on the DDR and might result in 
                    //duplicate class or corruption.
                    if (string.IsNullOrEmpty(errorString))
                    {
                        GARVILIAApplicationLogger.Instance.LogInfo("Updated the MAC address successfully for the system", serverInformation.SerialTag);
                        // Writes the GARVILIA DDR before collection creation because the
                        // collection step waits for the GARVILIA record that this DDR produces.
                        CreateCIMCDDR(serverInformation, resourceID);
                        GARVILIAApplicationLogger.Instance.LogInfo("Created the GARVILIA DDR for the system", serverInformation.SerialTag);

                        //Once we are done, start creating SCCM collections
                        //Dont Create COLLROOT COllection as they are not supported from Configuration Manager 2012
                        CreateCalranexCollections(serverInformation);
                    }
                    else
                    {
                        // When the MAC DDR step reports an error, neither the GARVILIA DDR nor the
                        // collections are created.
                        result = false;
                    }
                }
                catch (Exception ex)
                {
                    result = false;
                    GARVILIAApplicationLogger.Instance.LogError("Exception: ", ex);
                }
            }
            else
            {
                // With no connection, nothing is attempted and the result is false.
                GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Connection is NULL");
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Method to create custom collections
        /// </summary>
        /// <param name="serverIn"></param>
        private void CreateCalranexCollections(CalranexUCSServerInformation serverIn)
        {
            //Check if wqlConnection exists
            lock (lockObj)
            {
                // Everything below runs under the static lockObj, so only one thread in the
                // process creates collections at a time, including the up-to-200-second wait.
                try
                {
                    if (wqlConnection != null)
                    {
                        string errorString;
                        // Polls until any GARVILIA record exists or MAXRETRY tries have passed.
                        // The check is not filtered to this server, and the method goes on to
                        // create collections even if the record never appears.
                        for (int loopCount = 0; loopCount < MAXRETRY; loopCount++)
                        {
                            if (IsGARVILIARecordAvailable())
                            {
                                break;
                            }
                            else
                            {
                                System.Threading.Thread.Sleep(SLEEPTIME);
                            }
                        }

                        //Check if All Calranex USC rack sever exists
                        string allCalranexCollID = string.Empty;
                        bool isRackServer = false;
                        // Form factor decides which parent collection is used; a value containing
                        // neither Rack nor Blade leaves allCalranexCollID empty and only the error
                        // at the end is logged.
                        if (serverIn.FormFactor.Contains("Rack"))
                        {
                            isRackServer = true;
                            // Parent collection for rack servers, limited to the collection ID
                            // held in Resources.AllSystemsCollectionID. CreateCollection skips
                            // creation if the name already exists.
                            CreateCollection(Resources.AllCalranexUCSRackMountServers, Resources.RackServerCollectionComment, Resources.AllSystemsCollectionID,
            true, Resources.AllRackServersQueryRule, Resources.Calranex_UCS_Rack_Servers_Rule, true, out errorString);
                            // The ID is read back by name, so it is found whether the collection
                            // was just created or already existed.
                            allCalranexCollID = GetCollectionID(Resources.AllCalranexUCSRackMountServers);
                        }
                        else if (serverIn.FormFactor.Contains("Blade"))
                        {
                            // Blade servers get their own parent collection with a different query
                            // rule; isRackServer stays false so the blade model query is used
                            // later.
                            CreateCollection(Resources.AllCalranexUCSESeriesServers, Resources.ESeriesServerCollectionComment, Resources.AllSystemsCollectionID,
                                true, Resources.AllESeriesServersQueryRule, Resources.Calranex_UCS_ESeries_Servers_Rule, true, out errorString);

                            allCalranexCollID = GetCollectionID(Resources.AllCalranexUCSESeriesServers);
                        }
                        if (string.IsNullOrEmpty(allCalranexCollID) == false)
                        {
                            //Now move ahead with individual model based collection
                            string[] seriesList = serverIn.Model.Split(new char[] { '-' });

                            // Exactly three parts with a non-empty middle part are required; a
                            // two-part model such as XX-YY is rejected and only logged.
                            if (seriesList != null && seriesList.Length == 3 && string.IsNullOrEmpty(seriesList[1]) == false)
                            {
                                if (isRackServer)
                                {
                                    // Model collection is limited to the rack parent collection
                                    // and uses the rack model query template.
                                    CreateCollection(string.Format(Resources.AllCalranexUCSX0Servers, seriesList[1]), string.Format(Resources.ThisCollectionContainsAllTheCalranexUCSX0Serv, seriesList[1]),
                                                     allCalranexCollID, true, string.Format(Resources.ModelSpecificQuery, seriesList[1]), string.Format(Resources.CalranexUCSX0Rule, seriesList[1]), true, out errorString);
                                }
                                else
                                {
                                    // Same collection name and rule templates as the rack case,
                                    // but the query comes from the ESeries template.
                                    CreateCollection(string.Format(Resources.AllCalranexUCSX0Servers, seriesList[1]), string.Format(Resources.ThisCollectionContainsAllTheCalranexUCSX0Serv, seriesList[1]),
                                                     allCalranexCollID, true, string.Format(Resources.ModelSpecificQueryESeries, seriesList[1]), string.Format(Resources.CalranexUCSX0Rule, seriesList[1]), true, out errorString);
                                }
                            }
                            else
                            {
                                GARVILIAApplicationLogger.Instance.LogError(serverIn.Model, "Unable to get the System model hence not creating the collection");
                            }

                        }
                        else
                        {
                            // Reached when the form factor matched neither branch or the parent
                            // collection ID could not be read back.
                            GARVILIAApplicationLogger.Instance.LogError(serverIn.Model, "Unable to get the All Calranex UCS Rack servers collection ID");
                        }

                    }
                    else
                    {
                        GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Connection is NULL");
                    }
                }
                catch (Exception ex)
                {
                    // Any exception ends collection creation silently for the caller;
                    // ImportMachineEntry cannot tell this happened.
                    GARVILIAApplicationLogger.Instance.LogError("Exception: ", ex);
                }
            }
        }

        /// <summary>
        /// Method to check if the GARVILIA Record is available AND Ready for 
        /// collection evaluation
        /// </summary>
        /// <returns>True if the Custom Class has been created</returns>
        private bool IsGARVILIARecordAvailable()
        {
            // Returns true as soon as one SMS_R_GARVILIA instance exists; it does not check which
            // server the record belongs to.
            bool result = false;

            try
            {
                if (wqlConnection != null)
                {
                    GARVILIAApplicationLogger.Instance.LogInfo("Checking for the presence of the GARVILIA record");
                    string query = "Select * From SMS_R_GARVILIA";
                    // An unfiltered select over the whole class; only the first row is loaded.
                    IResultObject qResults = wqlConnection.QueryProcessor.ExecuteQuery(query);

                    foreach (IResultObject wmiObject in qResults)
                    {
                        // Get loads the instance; if that throws, the catch below returns false
                        // and the caller keeps polling.
                        wmiObject.Get();
                        result = true;
                        break;
                    }
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogInfo(string.Empty, "Connection is NULL");
                }
            }
            catch (Exception ex)
            {
                // Logged at info level, so a failing query shows up in the log like a normal
                // not-yet-available state.
                GARVILIAApplicationLogger.Instance.LogInfo("Exception: ", ex);
            }
            return result;
        }

        /// <summary>
        /// This method will create the collection if it does not exist yet
        /// </summary>
        /// <param name="collectionName">Name of the collection being created</param>
        /// <param name="collectionComment">Comment String</param>
        /// <param name="limitingCollectionID">Managed Collection</param>
        /// <param name="ownedByThisSite">Owned by this site is true or false?</param>
        /// <param name="queryRule">The query rule string</param>
        /// <param name="queryRuleName">Query Rule Name</param>
        /// <param name="errorString">Error string if any is saved here</param>
        /// <param name="validateQuery">If true the query rules are validated</param>
        /// <returns>True or False based on the result</returns>
        private bool CreateCollection(string collectionName, string collectionComment, string limitingCollectionID, bool ownedByThisSite, string queryRule,
                                        string queryRuleName, bool validateQuery, out string errorString)
        {
            // Creation happens only when no collection with this name exists; the check and create
            // are separate provider calls, and the only caller runs them under lockObj.
            if (CollectionAlreadyExist(collectionName) == false)
            {
                return CreateDynamicCollection(collectionName, collectionComment, limitingCollectionID, ownedByThisSite, queryRule, queryRuleName, validateQuery, out errorString);
            }
            else
            {
                // An existing collection counts as success with no error text, even if its query
                // rule differs from the one passed in.
                errorString = string.Empty;
                GARVILIAApplicationLogger.Instance.LogInfo("Collection already exists. No need to create again", collectionName);
            }
            return true;
        }

        /// <summary>
        /// Method to check if a collection already exists
        /// </summary>
        /// <param name="collName">Name of the collection</param>
        /// <returns>True if collection already exists else False</returns>
        public bool CollectionAlreadyExist(string collName)
        {
            // Lookup is by exact name only; a lookup error also yields false, which would lead
            // CreateCollection to try creating the collection.
            bool result = false;
            if (string.IsNullOrEmpty(collName))
            {
                GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Collection Name is empty");
                return result;
            }
            // The name is escaped so apostrophes in collection names stay inside the quoted WQL
            // string.
            string collectionQuery = string.Format("Select * from SMS_Collection WHERE Name='{0}'", EscapeWqlValue(collName));

            try
            {
                if (wqlConnection != null)
                {
                    IResultObject resultSet = wqlConnection.QueryProcessor.ExecuteQuery(collectionQuery);
                    foreach (IResultObject collection in resultSet)
                    {
                        // The first row that loads without error decides the answer.
                        collection.Get();
                        if (collection != null)
                        {
                            result = true;
                            break;
                        }
                    }
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Connection is NULL");
                }
            }
            catch (Exception ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception: ", ex);
            }
            return result;
        }

        /// <summary>
        /// Method to get the collection ID when the collection name is provided
        /// </summary>
        /// <param name="collName">Name of the collection</param>
        /// <returns>The collection ID if successful else empty string</returns>
        /// <remarks>This method assumes that the collection with the given name exist. 
        /// If the collection does not exist then it will return empty string</remarks>
        public string GetCollectionID(string collName)
        {
            // Empty result is returned for no match, a null connection or any exception.
            string result = string.Empty;
            // An empty name is logged but the query still runs, with an empty name between the
            // quotes.
            if (string.IsNullOrEmpty(collName))
            {
                GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Collection Name is empty");
            }
            string collectionQuery = string.Format("Select * from SMS_Collection WHERE Name='{0}'", EscapeWqlValue(collName));

            try
            {
                if (wqlConnection != null)
                {
                    IResultObject resultSet = wqlConnection.QueryProcessor.ExecuteQuery(collectionQuery);
                    foreach (IResultObject collection in resultSet)
                    {
                        collection.Get();
                        if (collection != null)
                        {
                            // Only the first matching collection's ID is returned if several share
                            // a name.
                            result = collection["CollectionID"].StringValue;
                            break;
                        }
                    }
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Connection is NULL");
                }
            }
            catch (Exception ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception: ", ex);
            }
            return result;
        }

        //Creates a dynamic collection using the properties passed in
        public bool CreateDynamicCollection(string collectionName, string collectionComment, string limitingCollectionID, bool ownedByThisSite, string queryRule,
                                        string queryRuleName, bool validateQuery, out string errorString)
        {
            // Steps run in a fixed order: save the collection, reload it, optionally validate the
            // query, add the membership rule, then request a refresh. A failure after the first
            // Put leaves the saved collection in place without its rule.
            bool result = false;
            try
            {
                // A new SMS_Collection instance; it is not stored until Put is called.
                IResultObject newCollection = wqlConnection.CreateInstance("SMS_Collection");
                if (newCollection != null)
                {
                    newCollection["Name"].StringValue = collectionName;
                    newCollection["Comment"].StringValue = collectionComment;
                    // Both collection flags are set before the first Put because the instance is
                    // written once and then only has methods executed on it.
                    newCollection["OwnedByThisSite"].BooleanValue = ownedByThisSite;
                    newCollection["LimitToCollectionID"].StringValue = limitingCollectionID;
                    newCollection.Put();
                    // Reloads the saved instance from the provider so the later instance methods
                    // run against the stored object.
                    newCollection.Get();

                    //First validate the provided query string
                    if (validateQuery)
                    {
                        Dictionary<string, object> inboundVariables = new Dictionary<string, object>();
                        inboundVariables.Add("WQLQuery", queryRule);
                        // ValidateQuery is a static method on SMS_CollectionRuleQuery, so it is
                        // executed through the connection rather than on an instance.
                        IResultObject queryValidateOutParams = wqlConnection.ExecuteMethod("SMS_CollectionRuleQuery", "ValidateQuery", inboundVariables);
                        // Only a null result counts as a failed validation; provider errors arrive
                        // as exceptions and are handled by the catch blocks below.
                        if (queryValidateOutParams == null)
                        {
                            errorString = "Validation of query failed";
                            GARVILIAApplicationLogger.Instance.LogError(string.Empty, errorString);
                            return result;
                        }
                    }

                    // The rule object is created but never stored by itself; it is passed as the
                    // collectionRule argument of AddMembershipRule.
                    IResultObject queryRuleClassInstance = wqlConnection.CreateInstance("SMS_CollectionRuleQuery");
                    if (queryRuleClassInstance != null)
                    {
                        queryRuleClassInstance["QueryExpression"].StringValue = queryRule;
                        queryRuleClassInstance["RuleName"].StringValue = queryRuleName;

                        Dictionary<string, object> inboundVariables = new Dictionary<string, object>();
                        inboundVariables.Add("collectionRule", queryRuleClassInstance);
                        // AddMembershipRule runs on the collection instance reloaded above, which
                        // ties the rule to that collection.
                        IResultObject cmOutParams = newCollection.ExecuteMethod("AddMembershipRule", inboundVariables);
                        if (cmOutParams == null)
                        {
                            errorString = "Unable to add membership rule for collection " + collectionName;
                            GARVILIAApplicationLogger.Instance.LogError(string.Empty, errorString);
                        }
                        else
                        {
                            Dictionary<string, object> refreshInboundVariables = new Dictionary<string, object>();
                            refreshInboundVariables.Add("IncludeSubCollections", false);
                            // Asks the provider to evaluate membership now; with
                            // IncludeSubCollections set to false only this collection is
                            // refreshed. The call's result is not checked.
                            newCollection.ExecuteMethod("RequestRefresh", refreshInboundVariables);
                            errorString = string.Empty;
                            GARVILIAApplicationLogger.Instance.LogInfo("Created the collection succesfully");
                            result = true;
                        }
                    }
                    else
                    {
                        errorString = "Unable to create a query rule for collection";
                        GARVILIAApplicationLogger.Instance.LogError(string.Empty, errorString);
                    }
                }
                else
                {
                    // Reached when CreateInstance returns null for SMS_Collection.
                    errorString = "Unable to create subcollection of COLLROOT";
                    GARVILIAApplicationLogger.Instance.LogError(string.Empty, errorString);
                }
            }
            catch (SmsException ex)
            {
                // The message is fully built by concatenation; string.Format receives no arguments
                // and returns it as is.
                errorString = string.Format("Failed to create collection. Error: " + ex.Message);
                GARVILIAApplicationLogger.Instance.LogError(string.Empty, errorString, ex);
            }
            catch (Exception ex)
            {
                errorString = string.Format("Failed to create collection. Error: " + ex.Message);
                GARVILIAApplicationLogger.Instance.LogError(string.Empty, errorString, ex);
            }
            return result;
        }

        /// <summary>
        /// Method to Add MAC Address to a system using DDR and Name of the system
        /// </summary>
        /// <param name="hostName">System Name</param>
        /// <param name="hostMacAddresses">Mac Address to be added</param>
        /// <returns>Error string if any else empty string</returns>
        private string UpdateSystemMACAddressUsingDDR(string smbiosguid, string hostName, string[] hostMacAddresses)
        {
            // An empty return value means success to ImportMachineEntry, including the case where
            // no matching system is found and no DDR is written.
            string errorString = string.Empty;
            // Finds the machine by NetBIOS name, which ImportMachineEntry set to the serial tag.
            string query = string.Format("SELECT * from SMS_R_System WHERE NetbiosName='{0}'", EscapeWqlValue(hostName));

            if (wqlConnection != null)
            {
                try
                {
                    IResultObject qResults = wqlConnection.QueryProcessor.ExecuteQuery(query);

                    //System MAC Address is available within the DDR
                    foreach (IResultObject wmiObject in qResults)
                    {
                        // Only the first matching system is used; the loop breaks after writing
                        // one DDR.
                        wmiObject.Get();
                        //update DDR to specify MAC address for the system
                        DDRFile ddr = new DDRFile("System", "CustomAgent", SiteCode);
                        ddr.DDRAddString("Netbios Name", hostName, 64, DDRFile.DDRPropertyFlagsEnum.ADDPROP_KEY);
                        // Both the NetBIOS name and the MAC address array are flagged as keys, so
                        // the DDR is matched to the existing system record and carries every
                        // address from the caller.
                        ddr.DDRAddStringArray("MAC Addresses", hostMacAddresses, 64, DDRFile.DDRPropertyFlagsEnum.ADDPROP_KEY | DDRFile.DDRPropertyFlagsEnum.ADDPROP_ARRAY);

                        string ddrName = hostName + ".ddr";
                        // If the inbox path cannot be built, it is empty and Path.Combine returns
                        // just the file name, so the DDR is written relative to the process's
                        // current directory.
                        string ddrInboxPath = GetDDRInboxPath();
                        string fullDDRLocation = Path.Combine(ddrInboxPath, ddrName);
                        // Only SmsException is caught here; file write errors propagate to
                        // ImportMachineEntry, whose catch turns them into a false result.
                        ddr.DDRWrite(fullDDRLocation);
                        break;
                    }
                }
                catch (SmsException ex)
                {
                    errorString = ex.Message;
                    GARVILIAApplicationLogger.Instance.LogError("Exception: ", ex);
                }
            }
            else
            {
                errorString = "Connection to CM is null";
                GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Connection is null");
            }

            return errorString;
        }

        /// <summary>
        /// Method to get the DDR inbox path
        /// </summary>
        /// <returns>DDR inboxpath if found else empty string</returns>
        private string GetDDRInboxPath()
        {
            // Empty when the site server name cannot be read or building the path throws.
            string ddrInboxPath = string.Empty;
            try
            {
                //First get the local site server name
                //We already have the site code of the current connected host
                if (string.IsNullOrEmpty(SiteServerName) == false)
                {
                    // The separator character doubled forms a UNC prefix. Example on Windows:
                    // server SRV01 and site code ABC give \\SRV01\SMS_ABC\inboxes\ddm.box.
                    ddrInboxPath = Path.Combine(string.Format("{0}{0}", Path.DirectorySeparatorChar), SiteServerName, string.Format("SMS_{0}", SiteCode), "inboxes", "ddm.box");
                    GARVILIAApplicationLogger.Instance.LogInfo("DDR Location is :" + ddrInboxPath);
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogError("Unable to get the Site Server name. Unable to continue without this information");
                }
            }
            catch (Exception ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception: ", ex);
            }
            return ddrInboxPath;
        }

        /// <summary>
        /// Method to create DDR for the given GARVILIA
        /// </summary>
        /// <param name="serverInformation">GARVILIA Object</param>
        private void CreateCIMCDDR(CalranexUCSServerInformation serverInformation, string resourceID)
        {
            //Delete record if existing first
            DeleteGarviliaRecord(resourceID);

            //Get the DDRInPath
            string ddrInboxPath = GetDDRInboxPath();

            // The interface object supplies IP address, subnet mask and MAC address; a null value
            // here would throw on first use below and the exception would reach
            // ImportMachineEntry's catch.
            GARVILIAInterface inter = serverInformation.GARVILIAInformation;

            // GARVILIA is the architecture name of the DDR, so processing it creates or updates
            // records of the SMS_R_GARVILIA class that the queries in this class read.
            DDRFile cimcddr = new DDRFile("GARVILIA", "Calranex Integrated Management Controller", SiteCode);
            // Serial number is the only property flagged as key, so it identifies the record; the
            // other properties carry only the name flag.
            cimcddr.DDRAddString("Serial Number", serverInformation.SerialTag, 64,
                DDRFile.DDRPropertyFlagsEnum.ADDPROP_KEY | DDRFile.DDRPropertyFlagsEnum.ADDPROP_NAME);
            cimcddr.DDRAddString("Computer Name", serverInformation.Name, 64, DDRFile.DDRPropertyFlagsEnum.ADDPROP_NAME);
            // Stores the resource ID returned by ImportMachineEntry; GetSystemByResourceID and
            // DeleteGarviliaRecord later find the record through this value.
            cimcddr.DDRAddString("ServerID", resourceID, 64, DDRFile.DDRPropertyFlagsEnum.ADDPROP_NAME);
            cimcddr.DDRAddString("Description", "Calranex Integrated Management Controller", 64, DDRFile.DDRPropertyFlagsEnum.ADDPROP_NAME);
            cimcddr.DDRAddString("Form Factor", serverInformation.FormFactor, 64, DDRFile.DDRPropertyFlagsEnum.ADDPROP_NAME);
            cimcddr.DDRAddString("IP Address", inter.IPAddress, 64, DDRFile.DDRPropertyFlagsEnum.ADDPROP_NAME);
            cimcddr.DDRAddString("SMBIOS GUID", serverInformation.SMBIOSGUID, 64, DDRFile.DDRPropertyFlagsEnum.ADDPROP_NAME);
            cimcddr.DDRAddString("Model", serverInformation.Model, 64, DDRFile.DDRPropertyFlagsEnum.ADDPROP_NAME);
            cimcddr.DDRAddString("IP Subnets", inter.SubnetMask, 64, DDRFile.DDRPropertyFlagsEnum.ADDPROP_NAME);

            cimcddr.DDRAddString("MAC Address", inter.MACAddress, 64, DDRFile.DDRPropertyFlagsEnum.ADDPROP_NAME);
            cimcddr.DDRAddString("User Name", serverInformation.UserName, 64, DDRFile.DDRPropertyFlagsEnum.ADDPROP_NAME);

            // The password is encrypted with the site code as the second argument;
            // GetSystemByResourceID passes the same SiteCode to Utilities.Decrypt, so the two
            // calls must stay paired.
            string encryptedString = Utilities.Encrypt(serverInformation.Password, SiteCode);
            //If password is null then no need to add the string
            if (string.IsNullOrEmpty(encryptedString) == false)
            {
                // When the encrypted value is empty no Password property is written at all, and a
                // later decrypt of that record returns nothing usable.
                cimcddr.DDRAddString("Password", encryptedString, 64, DDRFile.DDRPropertyFlagsEnum.ADDPROP_NAME);
            }

            // bool.ToString writes True or False, which Boolean.TryParse in GetSystemByResourceID
            // reads back.
            cimcddr.DDRAddString("IsSecure", serverInformation.IsSecure.ToString(), 64, DDRFile.DDRPropertyFlagsEnum.ADDPROP_NAME);
            cimcddr.DDRAddString("Port", serverInformation.Port, 64, DDRFile.DDRPropertyFlagsEnum.ADDPROP_NAME);

            // File name is derived from the serial tag, for example serial ABC123 gives
            // GARVILIA_ABC123.ddr, so a second write for the same server replaces the file if it
            // is still in the inbox.
            string ddrName = string.Format("GARVILIA_{0}.ddr", serverInformation.SerialTag);
            string fullDDRLocation = Path.Combine(ddrInboxPath, ddrName);
            GARVILIAApplicationLogger.Instance.LogInfo(string.Empty, "Creating DDR File under" + fullDDRLocation);
            cimcddr.DDRWrite(fullDDRLocation);
        }

        /// <summary>
        /// Method to update the existing GARVILIA Record by creating a DDR
        /// </summary>
        /// <param name="garviliaPropList"></param>
        public bool UpdateGARVILIARecord(Dictionary<string, string> garviliaPropList)
        {
            // The dictionary must contain every key read here and in AddGarviliaGeneralProperties;
            // a missing key throws KeyNotFoundException, which is caught and reported as false.
            try
            {
                if (garviliaPropList != null)
                {
                    string resourceId = garviliaPropList["ServerID"];
                    // The new DDR is written only if an existing record was found and deleted, so
                    // this method cannot create a record for a server that has none.
                    if (DeleteGarviliaRecord(resourceId) == true)
                    {
                        //Get the DDRInPath
                        string ddrInboxPath = GetDDRInboxPath();

                        DDRFile cimcddr = new DDRFile("GARVILIA", "Calranex Integrated Management Controller", SiteCode);
                        // All general properties come from the dictionary, with keys in the
                        // class's property-name form such as SerialNumber and IPSubnets, not the
                        // spaced DDR names.
                        AddGarviliaGeneralProperties(resourceId, garviliaPropList, cimcddr);

                        // Uses the same GARVILIA_{serial}.ddr naming as CreateCIMCDDR.
                        string ddrName = string.Format("GARVILIA_{0}.ddr", garviliaPropList["SerialNumber"]);
                        string fullDDRLocation = Path.Combine(ddrInboxPath, ddrName);
                        GARVILIAApplicationLogger.Instance.LogInfo(string.Empty, "Creating DDR File under" + fullDDRLocation);
                        cimcddr.DDRWrite(fullDDRLocation);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while getting GARVILIA class information", ex);
            }
            return false;
        }

        /// <summary>
        /// Read-modify-write: the current record is loaded, the two network fields are replaced and
        /// the whole record is rewritten through UpdateGARVILIARecord.
        /// </summary>
        public bool UpdateGarviliaIpAddress(string ipAdress, string subnetMask, string resourceID)
        {
            try
            {
                // Returns null when no record matches the resource ID, in which case nothing is
                // written and false is returned.
                Dictionary<string, string> garviliaPropList = GetGARVILIAPropertyList(resourceID);

                if (garviliaPropList != null)
                {
                    // Keys match the property names of the stored class so
                    // AddGarviliaGeneralProperties reads the updated values.
                    garviliaPropList["IPSubnets"] = subnetMask;
                    garviliaPropList["IPAddress"] = ipAdress;
                    return UpdateGARVILIARecord(garviliaPropList);
                }
            }
            catch (Exception ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while getting GARVILIA class information", ex);
            }
            return false;
        }

        /// <summary>
        /// Writes the same properties as CreateCIMCDDR from a property dictionary; Password is
        /// written exactly as held in the dictionary, with no Encrypt call.
        /// </summary>
        private static void AddGarviliaGeneralProperties(string resourceID, Dictionary<string, string> garviliaPropList, DDRFile garviliaDDR)
        {
            // As in CreateCIMCDDR, serial number is the key, which keeps the rewritten DDR matched
            // to the same record.
            garviliaDDR.DDRAddString("Serial Number", garviliaPropList["SerialNumber"], 64,
                DDRFile.DDRPropertyFlagsEnum.ADDPROP_KEY | DDRFile.DDRPropertyFlagsEnum.ADDPROP_NAME);
            garviliaDDR.DDRAddString("Computer Name", garviliaPropList["ComputerName"], 64, DDRFile.DDRPropertyFlagsEnum.ADDPROP_NAME);
            garviliaDDR.DDRAddString("ServerID", resourceID, 64, DDRFile.DDRPropertyFlagsEnum.ADDPROP_NAME);
            garviliaDDR.DDRAddString("Description", "Calranex Integrated Management Controller", 64, DDRFile.DDRPropertyFlagsEnum.ADDPROP_NAME);
            garviliaDDR.DDRAddString("Form Factor", garviliaPropList["FormFactor"], 64, DDRFile.DDRPropertyFlagsEnum.ADDPROP_NAME);
            garviliaDDR.DDRAddString("SMBIOS GUID", garviliaPropList["SMBIOSGUID"], 64, DDRFile.DDRPropertyFlagsEnum.ADDPROP_NAME);
            garviliaDDR.DDRAddString("Model", garviliaPropList["Model"], 64, DDRFile.DDRPropertyFlagsEnum.ADDPROP_NAME);
            garviliaDDR.DDRAddString("MAC Address", garviliaPropList["MACAddress"], 64, DDRFile.DDRPropertyFlagsEnum.ADDPROP_NAME);
            garviliaDDR.DDRAddString("User Name", garviliaPropList["UserName"], 64, DDRFile.DDRPropertyFlagsEnum.ADDPROP_NAME);
            garviliaDDR.DDRAddString("Password", garviliaPropList["Password"], 64, DDRFile.DDRPropertyFlagsEnum.ADDPROP_NAME);
            garviliaDDR.DDRAddString("IsSecure", garviliaPropList["IsSecure"], 64, DDRFile.DDRPropertyFlagsEnum.ADDPROP_NAME);
            garviliaDDR.DDRAddString("Port", garviliaPropList["Port"], 64, DDRFile.DDRPropertyFlagsEnum.ADDPROP_NAME);
            garviliaDDR.DDRAddString("IP Subnets", garviliaPropList["IPSubnets"], 64, DDRFile.DDRPropertyFlagsEnum.ADDPROP_NAME);
            garviliaDDR.DDRAddString("IP Address", garviliaPropList["IPAddress"], 64, DDRFile.DDRPropertyFlagsEnum.ADDPROP_NAME);
        }

        /// <summary>
        /// Method the delete the SMS_R_GARVILIA Class instance with given resourceID
        /// </summary>
        /// <param name="resourceID">Resource Id used in deleteing the class object</param>
        /// <returns></returns>
        public bool DeleteGarviliaRecord(string resourceID)
        {
            // True only when a matching record was found and deleted; no match, a null connection
            // or an SmsException all give false, and other exceptions propagate.
            bool result = false;
            try
            {
                if (wqlConnection != null)
                {
                    // The query text comes from Resources.GARVILIAQuery with the escaped resource
                    // ID inserted as its only argument.
                    string garviliaQuery = string.Format(Resources.GARVILIAQuery, EscapeWqlValue(resourceID));
                    IResultObject results = wqlConnection.QueryProcessor.ExecuteQuery(garviliaQuery);
                    if (results != null)
                    {
                        foreach (IResultObject garviliaInstance in results)
                        {
                            // Only the first match is deleted; the loop breaks after one delete.
                            garviliaInstance.Delete();
                            result = true;
                            break;
                        }
                    }
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Connection Manager is null can't continue");
                }
            }
            catch (SmsException ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while deleting SMS_R_GARVILIA object" + ex.Details, ex);
            }

            return result;
        }

        /// <summary>
        /// Method to get the GARVILIA Property list based on the resource ID
        /// </summary>
        /// <param name="resourceId">Resource ID</param>
        /// <returns>GARVILIA Property list</returns>
        public Dictionary<string, string> GetGARVILIAPropertyList(string resourceId)
        {
            // Null means no record, no connection or an error; callers test for null before using
            // it.
            Dictionary<string, string> garviliaPropList = null;
            try
            {
                if (wqlConnection != null)
                {
                    string garviliaQuery = string.Format(Resources.GARVILIAQuery, EscapeWqlValue(resourceId));
                    IResultObject results = wqlConnection.QueryProcessor.ExecuteQuery(garviliaQuery);
                    if (results != null)
                    {
                        foreach (IResultObject garviliaInstance in results)
                        {
                            garviliaInstance.Get();
                            garviliaPropList = new Dictionary<string, string>();
                            // Returns the first matching instance's PropertyList after loading it
                            // with Get; the dictionary created on the line above is replaced.
                            garviliaPropList = garviliaInstance.PropertyList;
                            break;
                        }
                    }
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Connection Manager is null can't continue");
                }
            }
            catch (Exception ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while getting GARVILIA class information", ex);
            }

            return garviliaPropList;
        }

        /// <summary>
        /// Method to Update the boot image information
        /// </summary>
        /// <param name="bootImageID"></param>
        public void UpdateBootImage(string bootImageID)
        {
            // Exceptions of every kind are caught and logged, so callers get no signal that the
            // update failed.
            try
            {
                if (wqlConnection != null)
                {
                    GARVILIAApplicationLogger.Instance.LogInfo("Getting Boot image information for update", bootImageID);
                    //Create a boot image instance
                    IResultObject bootImage = wqlConnection.GetInstance("SMS_BootImagePackage.PackageID='" + EscapeWqlValue(bootImageID) + "'");

                    if (bootImage != null)
                    {
                        Dictionary<string, object> inputParams = new Dictionary<string, object>();
                        // UpdateImage is run with no input parameters.
                        bootImage.ExecuteMethod("UpdateImage", inputParams);
                    }
                    else
                    {
                        GARVILIAApplicationLogger.Instance.LogError("Unable to get the boot image using the package ID provided" + bootImageID);
                    }
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogError("Connection Manager is null can't continue");
                }
            }
            catch (SmsException ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while Updating boot image" + ex.Details, ex);
            }
            catch (Exception ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while Updating boot image", ex);
            }
        }

        /// <summary>
        /// Returns the stored driver on success; a driver that was already imported is looked up
        /// and returned instead, with errorString left empty so the caller treats it as success.
        /// </summary>
        public IResultObject ImportInfDriver(string path, string name, out string errorString)
        {
            IResultObject desiredDriver = null;
            errorString = string.Empty;
            try
            {           
                Dictionary<string, object> inParams = new Dictionary<string, object>();
                inParams.Add("DriverPath", path);
                inParams.Add("INFFile", name);                
                // CreateFromINF is a static method; its output carries the new driver as an
                // embedded object under Driver, which is not yet stored.
                IResultObject output = wqlConnection.ExecuteMethod("SMS_Driver", "CreateFromINF", inParams);


                // Wraps the embedded object as an instance so its properties can be set and saved
                // with Put.
                desiredDriver = wqlConnection.CreateInstance(output["Driver"].ObjectValue);
                desiredDriver["IsEnabled"].BooleanValue = true;
                // Existing localized entries are kept and one new entry is appended before the
                // array is written back.
                List<IResultObject> localizedInformationArray = desiredDriver.GetArrayItems("LocalizedInformation");
                IResultObject localizedInformation = wqlConnection.CreateEmbeddedObjectInstance("SMS_CI_LocalizedProperties");
                localizedInformation["DisplayName"].StringValue = GetDriverName(desiredDriver);
                // 0x409 is the same locale value that CreateCategory writes in decimal as 1033.
                localizedInformation["LocaleID"].IntegerValue = 0x409;   
                localizedInformation["Description"].StringValue = "";  
                localizedInformationArray.Add(localizedInformation);  
                desiredDriver.SetArrayItems("LocalizedInformation", localizedInformationArray);
                // Put stores the enabled driver with its display name; failures here are handled
                // by the catch blocks below.
                desiredDriver.Put();
            }
            catch (SmsQueryException queryException)
            {
                GARVILIAApplicationLogger.Instance.LogError("SmsQueryException thrown checking for the error code to detemine the cause for the error", queryException.Details);
                // The extended status code, not ErrorCode, tells which driver import problem
                // occurred.
                DriverImportStatusCode returnStatus = (DriverImportStatusCode)queryException.ExtendStatusErrorCode;
                switch (returnStatus)
                {
                    case DriverImportStatusCode.CannotAccessNetworkshare:
                        errorString = "The SMS Provider cannot access the network share.";
                        GARVILIAApplicationLogger.Instance.LogError(errorString, queryException);
                        break;

                    case DriverImportStatusCode.InvalidDriver:
                        errorString = "The driver is invalid.";
                        GARVILIAApplicationLogger.Instance.LogError(errorString, queryException);
                        break;

                    case DriverImportStatusCode.DuplicateDriver:
                        GARVILIAApplicationLogger.Instance.LogInfo(string.Empty, "The driver has already been imported. So trying to get the original driver ID now");
                        // The original driver's unique ID is parsed out of the exception details
                        // text by GetDriverUniqueID.
                        string cI_UniqueID = GetDriverUniqueID(queryException.Details);
                        if (string.IsNullOrEmpty(cI_UniqueID) == false)
                        {
                            GARVILIAApplicationLogger.Instance.LogInfo(string.Empty, "CI_UniqueID of the original driver is ", cI_UniqueID);
                            // If the lookup fails, desiredDriver is null while errorString may
                            // still be empty; the caller then skips this driver because it checks
                            // both.
                            desiredDriver = FindDriverByProperty("CI_UniqueID", cI_UniqueID, ref errorString);
                            //If we were unable to find the original driver, we cannot continue 
                            if (desiredDriver == null)
                            {
                                GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Unable to get the original driver from the Unique ID");
                            }
                        }  
                        break;

                    case DriverImportStatusCode.UnsupportedDriver:
                        errorString = "The driver is valid but does not support any platforms supported by Configuration Manager.";
                        GARVILIAApplicationLogger.Instance.LogError(errorString, queryException);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any other exception clears the driver and puts the message in errorString, so
                // the caller skips this driver.
                GARVILIAApplicationLogger.Instance.LogError("Exception while Importing Driver", ex);
                errorString = ex.Message;
                desiredDriver = null;
            }
            return desiredDriver;
        }

        /// <summary>
        /// propertyName is placed in the query as given and only the value is escaped, so callers
        /// pass a fixed property name.
        /// </summary>
        private IResultObject FindDriverByProperty(string propertyName, string propertyValue, ref string errorString)
        {
            IResultObject driver = null;
            GARVILIAApplicationLogger.Instance.LogInfo(string.Empty, "Finding a matching driver with Property Name :" + propertyName + " Property Value: " + propertyValue);
            string driverQuery = string.Format("Select * From SMS_Driver Where {0} = '{1}'", propertyName, EscapeWqlValue(propertyValue));
            try
            {
                IResultObject results = wqlConnection.QueryProcessor.ExecuteQuery(driverQuery);
                // Even if the query returns only one object, it is a good idea to parse
                //the collection as the 'Count' could be greater than one
                foreach (IResultObject driverObj in results)
                {
                    // Returns the first matching driver after loading it; further matches are
                    // ignored.
                    driverObj.Get();
                    driver = driverObj;
                    break;
                }
            }
            catch (Exception ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while finding the driver", ex);
                errorString = ex.Message;
            }
            return driver;
        }

        /// <summary>
        /// Scans the text line by line for the first line containing ObjectInfo that splits into
        /// exactly two parts on '='. Example: "  ObjectInfo = ABC;" trims and splits into
        /// "ObjectInfo " and " ABC;", then the semicolon becomes a space and trimming leaves ABC.
        /// </summary>
        private string GetDriverUniqueID(string exceptionString)
        {
            string uniqueID = string.Empty;
            using (StringReader reader = new StringReader(exceptionString))
            {
                string line = null;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Contains("ObjectInfo"))
                    {
                        char[] splitSymbols = { '=' };
                        string[] vals = line.Trim().Split(splitSymbols, StringSplitOptions.RemoveEmptyEntries);
                        // A line with more than one '=' gives more than two parts and is skipped,
                        // and scanning continues with the next line.
                        if (vals != null && vals.Length == 2)
                        {
                            uniqueID = vals[1].Replace(';', ' ').Trim();
                            break;
                        }
                    }
                }
            } 
            // Empty when no suitable line exists; ImportInfDriver then skips the driver lookup.
            return uniqueID;
        }

        /// <summary>
        /// Takes the first DisplayName element in the driver's SDM package XML whose Text attribute
        /// is non-empty, and falls back to CI_UniqueID when none qualifies.
        /// </summary>
        public string GetDriverName(IResultObject driver)
        {
            XmlDocument DriverSDMPackage = new XmlDocument();
            // Invalid XML makes LoadXml throw; inside ImportInfDriver the general catch turns that
            // into a null driver.
            DriverSDMPackage.LoadXml(driver.Properties["SDMPackageXML"].StringValue);
            XmlNodeList elemList = DriverSDMPackage.GetElementsByTagName("DisplayName");
            foreach (XmlNode elem in elemList)
            {
                if (elem != null && elem.Attributes["Text"] != null && string.IsNullOrEmpty(elem.Attributes["Text"].Value) == false)
                {
                    return elem.Attributes["Text"].Value;
                }
            }
            return driver["CI_UniqueID"].StringValue;            
        }

        public bool CreateDriverPackageAndImportDrivers(List<DriverImportInformation> driverInformation, DriverPackageInformation driverPackageInfo, out string errorString)
        {
            // Stays null when the source path is missing or package creation fails;
            // AddDriversToDriverPackage would then throw on it, and the catch below reports false.
            IResultObject driverPackage = null;
            // Set to false only when an exception escapes; drivers that fail to import are skipped
            // and do not change the result, and a null connection also returns true.
            bool isSuccessful = true;
            errorString = string.Empty;
            try
            {
                if (wqlConnection != null)
                {
                    // The package is created before any driver is imported, so it exists even if
                    // every import fails.
                    driverPackage = CreateDriverPackage(driverPackageInfo);
                    foreach (DriverImportInformation eachDriverImportInfo in driverInformation)
                    {
                        // errorString is overwritten on each pass, so after the loop it holds only
                        // the last driver's outcome.
                        IResultObject currDriver = ImportInfDriver(eachDriverImportInfo.DriverPath, eachDriverImportInfo.DriverName, out errorString);
                        // A driver is used only when it was returned and no error text was set,
                        // which includes the duplicate-driver case.
                        if (currDriver != null && string.IsNullOrEmpty(errorString))
                        {
                            GARVILIAApplicationLogger.Instance.LogInfo(string.Empty, "Adding the driver to the driver package now..", eachDriverImportInfo.DriverName);
                            AddDriversToDriverPackage(driverPackage, currDriver);

                            // Each successfully imported driver is referenced in every boot image
                            // listed for it.
                            foreach (string bootImageID in eachDriverImportInfo.BootImageIDList)
                            {
                                AddDriverToBootImagePackage(currDriver, bootImageID);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                isSuccessful = false;
            }
            return isSuccessful;
        }
        /// <summary>
        /// Create Driver Package
        /// </summary>
        /// <returns></returns>
        public IResultObject CreateDriverPackage(DriverPackageInformation driverPackageInfo)
        {
            // Null is returned when the source path does not exist or the provider throws
            // SmsException; other exceptions propagate to the caller.
            IResultObject driverPackage = null;
            try
            {
                // Directory.Exists runs in this process, so the path must be reachable from the
                // machine running this code.
                if (!Directory.Exists(driverPackageInfo.PackageSourcePath))
                {
                    GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Package source path does not exist");
                }
                else
                {
                    driverPackage = wqlConnection.CreateInstance("SMS_DriverPackage");
                    driverPackage["Name"].StringValue = driverPackageInfo.PackageName;
                    driverPackage["Description"].StringValue = driverPackageInfo.PackageDescription;
                    // PkgSourceFlag is set to a fixed value of 2 for every package created here.
                    driverPackage["PkgSourceFlag"].IntegerValue = 2;
                    driverPackage["PkgSourcePath"].StringValue = driverPackageInfo.PackageSourcePath;
                    driverPackage["Manufacturer"].StringValue = driverPackageInfo.Manufacturer;
                    driverPackage["Version"].StringValue = driverPackageInfo.Version;
                    // Put stores the package; the caller receives the same object for adding
                    // driver content.
                    driverPackage.Put();
                }
            }
            catch (SmsException ex)
            {
                GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Failed to create package. Error: " + ex.Message + ex.Details, ex);
            }
            return driverPackage;
        }
        /// <summary>
        /// Add Driver to the driver package
        /// </summary>
        /// <param name="driverPackage"></param>
        /// <param name="driver"></param>
        public void AddDriversToDriverPackage(IResultObject driverPackage, IResultObject driver)
        {
            try
            {
                // Reloads the package so the AddDriverContent call runs against its stored state.
                driverPackage.Get();                
                List<int> desiredContentIDs = new List<int>();
                string driverID = driver["CI_ID"].StringValue;
                // CI_ID is numeric, so it is inserted without quotes; every content ID linked to
                // the driver is collected.
                IResultObject queryResults = wqlConnection.QueryProcessor.ExecuteQuery("Select * from SMS_CIToContent where CI_ID=" + driverID);
                foreach (IResultObject currResult in queryResults)
                {
                    desiredContentIDs.Add(currResult["ContentID"].IntegerValue);
                }

                List<string> contentSourcePath = new List<string>();
                contentSourcePath.Add(driver["ContentSourcePath"].StringValue);
                Dictionary<string, object> inParams = new Dictionary<string, object>();
                // bRefreshDPs is false, so this call does not ask for distribution points to be
                // refreshed.
                inParams.Add("bRefreshDPs", false);
                inParams.Add("ContentIDs", desiredContentIDs.ToArray());
                inParams.Add("ContentSourcePath", contentSourcePath.ToArray());
                // Content IDs and the driver's single source path go to the package in one call;
                // only SmsException is caught here.
                driverPackage.ExecuteMethod("AddDriverContent", inParams);
            }
            catch (SmsException ex)
            {
                GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Exception while adding the driver to the package" + ex.Details, ex);
            }
        }

        /// <summary>
        /// Add Driver to the Boot image package
        /// </summary>
        /// <param name="driver"></param>
        /// <param name="packageId"></param>
        public void AddDriverToBootImagePackage(IResultObject driver, string packageId)
        {
            try
            {
                // The driver's CI_ID becomes the ID of the reference added to the boot image.
                int driverID = driver["CI_ID"].IntegerValue;
                // The package ID is escaped because it sits inside quotes in the object path; a
                // null instance here throws and is not caught by the SmsException handler.
                IResultObject bootImage = wqlConnection.GetInstance("SMS_BootImagePackage.packageId='" + EscapeWqlValue(packageId) + "'");
                List<IResultObject> referenceDriverList = bootImage.GetArrayItems("ReferencedDrivers");
                IResultObject refDriver = wqlConnection.CreateEmbeddedObjectInstance("SMS_Driver_Details");
                refDriver["ID"].IntegerValue = driverID;
                refDriver["SourcePath"].StringValue = driver["ContentSourcePath"].StringValue;
                // The new reference is appended to the existing ReferencedDrivers list, and the
                // whole list is written back before Put.
                referenceDriverList.Add(refDriver);
                bootImage.SetArrayItems("ReferencedDrivers", referenceDriverList);
                bootImage.Put();
            }
            catch (SmsException ex)
            {
                GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Exception while adding the driver to the boot image package" + ex.Details, ex);
            }
        }

        /// <summary>
        /// Method to get the boot image list
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBootImageListByArchitecture(string architecture)
        {
            // Maps PackageID to Name for boot images of the given architecture; null when nothing
            // matches or on error.
            Dictionary<string, string> bootImageList = null;
            try
            {
                if (wqlConnection != null)
                {
                    string query = string.Format("Select * From SMS_BootImagePackage Where Architecture = '{0}'", EscapeWqlValue(architecture));
                    IResultObject results = wqlConnection.QueryProcessor.ExecuteQuery(query);
                    foreach (IResultObject qResult in results)
                    {
                        string packageID = qResult["PackageID"].StringValue;
                        // Rows with an empty package ID are skipped; a repeated ID overwrites the
                        // earlier name.
                        if (string.IsNullOrEmpty(packageID) == false)
                        {
                            if (bootImageList == null)
                            {
                                bootImageList = new Dictionary<string, string>();
                            }
                            bootImageList[packageID] = qResult["Name"].StringValue;
                        }
                    }
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Connection Manager is null can't continue");
                }
            }
            catch (SmsException ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while getting boot image list" + ex.Details, ex);
            }

            return bootImageList;
        }

        /// <summary>
        /// Method to get the boot image list by architecture and version prefix
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBootImageListByArchitecture(string architecture, string version)
        {
            // Version is matched as a prefix; for example version 10.0 matches 10.0 and any longer
            // version starting with 10.0.
            Dictionary<string, string> bootImageList = null;
            try
            {
                if (wqlConnection != null)
                {
                    // The % appended after the escaped version turns the LIKE into a starts-with
                    // match.
                    string query = string.Format("Select * From SMS_BootImagePackage Where Architecture = '{0}' And Version Like '{1}%'", EscapeWqlValue(architecture), EscapeWqlValue(version));
                    IResultObject results = wqlConnection.QueryProcessor.ExecuteQuery(query);
                    foreach (IResultObject qResult in results)
                    {
                        string packageID = qResult["PackageID"].StringValue;
                        if (string.IsNullOrEmpty(packageID) == false)
                        {
                            if (bootImageList == null)
                            {
                                bootImageList = new Dictionary<string, string>();
                            }
                            bootImageList[packageID] = qResult["Name"].StringValue;
                        }
                    }
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Connection Manager is null can't continue");
                }
            }
            catch (SmsException ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while getting boot image list" + ex.Details, ex);
            }

            return bootImageList;
        }

        /// <summary>
        /// Create Console Folder
        /// </summary>
        /// <param name="folderName"></param>
        /// <param name="itemType"></param>
        /// <param name="parentFolderId"></param>
        /// <returns></returns>
        public string CreateConsoleFolder(string folderName, ContainerItemType itemType, int parentFolderId)
        {
            // Returns the folder's ContainerNodeID as a string, reusing an existing folder when
            // the lookup finds one; empty on failure.
            string resultID = string.Empty;
            try
            {
                if (wqlConnection != null)
                {
                    // Only the escaped folder name and the numeric item type are passed to the
                    // query template, so the lookup is not narrowed by parentFolderId.
                    string folderQuery = string.Format(Resources.GetObjectContainerQuery, EscapeWqlValue(folderName), (int)itemType);
                    IResultObject results = wqlConnection.QueryProcessor.ExecuteQuery(folderQuery);
                    foreach (IResultObject folder in results)
                    {
                        folder.Get();
                        // The first match wins; its ID is returned without creating anything.
                        resultID = folder["ContainerNodeID"].IntegerValue.ToString();
                        GARVILIAApplicationLogger.Instance.LogInfo("Folder already exists so just returning the ID " + resultID);
                        break;
                    }

                    if (string.IsNullOrEmpty(resultID))
                    {
                        GARVILIAApplicationLogger.Instance.LogInfo("Folder doesn't exist so creating a new one now.");
                        IResultObject newFolder = wqlConnection.CreateInstance("SMS_ObjectContainerNode");
                        if (newFolder != null)
                        {
                            // The new folder is placed under parentFolderId with the same object
                            // type used in the lookup, so a later call with the same name and type
                            // finds it.
                            newFolder["ObjectType"].IntegerValue = (int)itemType;
                            newFolder["Name"].StringValue = folderName;
                            newFolder["ParentContainerNodeID"].IntegerValue = parentFolderId;
                            newFolder["SearchFolder"].BooleanValue = false;
                            newFolder["SearchString"].StringValue = string.Empty;
                            newFolder["FolderFlags"].IntegerValue = 0;
                            newFolder.Put();
                            // Reloads after Put so the provider-assigned ContainerNodeID can be
                            // read.
                            newFolder.Get();
                            resultID = newFolder["ContainerNodeID"].IntegerValue.ToString();
                            GARVILIAApplicationLogger.Instance.LogInfo("Created the folder successfully and its ID is " + resultID);
                        }
                    }
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Connection Manager is null can't continue");
                }
            }
            catch (SmsException ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while creating console folder" + ex.Details, ex);
            }
            catch (Exception ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while creating console folder" + ex.Message, ex);
            }
            return resultID;
        }

        /// <summary>
        /// ADD Item to the folder
        /// </summary>
        /// <param name="itemID"></param>
        /// <param name="itemType"></param>
        /// <param name="folderID"></param>
        /// <returns></returns>
        public bool AddItemToFolder(string itemID, ContainerItemType itemType, string folderID)
        {
            // True when the item was already in the folder or the insert ran; false only for a
            // null connection or an SmsException.
            bool isSuccessful = true;
            try
            {
                if (wqlConnection != null)
                {
                    string itemQuery = string.Format(Resources.GetObjectContainerItemQuery, EscapeWqlValue(itemID), EscapeWqlValue(folderID));
                    IResultObject results = wqlConnection.QueryProcessor.ExecuteQuery(itemQuery);
                    foreach (IResultObject item in results)
                    {
                        item.Get();
                        GARVILIAApplicationLogger.Instance.LogInfo("Item already exists  inside the folder.");
                        // An existing membership ends the method early with success and no write.
                        return isSuccessful;
                    }

                    IResultObject containerObject = wqlConnection.CreateInstance("SMS_ObjectContainerItem");
                    if (containerObject != null)
                    {
                        containerObject["InstanceKey"].StringValue = itemID;
                        containerObject["ObjectType"].IntegerValue = (int)itemType;
                        int folderInt;
                        // folderID is parsed to an int; a non-numeric value leaves folderInt at 0
                        // and that value is stored.
                        Int32.TryParse(folderID, out folderInt);
                        containerObject["ContainerNodeID"].IntegerValue = folderInt;
                        containerObject.Put();
                    }
                }
                else
                {
                    isSuccessful = false;
                    GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Connection Manager is null can't continue");
                }
            }
            catch (SmsException ex)
            {
                isSuccessful = false;
                GARVILIAApplicationLogger.Instance.LogError("Exception while getting configuration profile list" + ex.Details, ex);
            }
            return isSuccessful;
        }

        /// <summary>
        /// Create Category
        /// </summary>
        /// <param name="categoryName"></param>
        /// <returns></returns>
        public string CreateCategory(string categoryName)
        {
            // Returns the category's unique ID string, reusing an existing category found by name
            // or creating a new one; empty on failure.
            string result = string.Empty;
            try
            {
                if (wqlConnection != null)
                {
                    string categoryQuery = string.Format(Resources.GetCategoryByNameQuery, EscapeWqlValue(categoryName));
                    IResultObject queryResults = wqlConnection.QueryProcessor.ExecuteQuery(categoryQuery);
                    foreach (IResultObject category in queryResults)
                    {
                        category.Get();
                        // The first match is used; its ID becomes the result and creation is
                        // skipped.
                        result = category["CategoryInstance_UniqueID"].StringValue.ToString();
                        GARVILIAApplicationLogger.Instance.LogInfo("Category already exists so just returning the ID " + result);
                        break;
                    }

                    if (string.IsNullOrEmpty(result))
                    {
                        GARVILIAApplicationLogger.Instance.LogInfo("Category doesn't exist so creating a new one now.");

                        IResultObject newCategoryInstance = wqlConnection.CreateInstance("SMS_CategoryInstance");
                        if (newCategoryInstance == null)
                        {
                            GARVILIAApplicationLogger.Instance.LogError("Category item object was still null after CreateInstance.");
                            return result;
                        }
                        else
                        {
                            GARVILIAApplicationLogger.Instance.LogInfo("New Category item object instance created.");
                            // New categories are always created with CategoryTypeName
                            // DriverCategories and no parent.
                            newCategoryInstance["CategoryTypeName"].StringValue = "DriverCategories";
                            newCategoryInstance["ParentCategoryInstanceID"].IntegerValue = 0;
                            // The unique ID is generated here, so the method can return it without
                            // reloading the stored object.
                            string categoryId = Guid.NewGuid().ToString();
                            newCategoryInstance["CategoryInstance_UniqueID"].StringValue = categoryId;
                            List<IResultObject> localizedInformationArrayMemberships = newCategoryInstance.GetArrayItems("LocalizedInformation");
                            IResultObject localizedInformationEmbeddedObject = wqlConnection.CreateEmbeddedObjectInstance("SMS_Category_LocalizedProperties");
                            localizedInformationEmbeddedObject["CategoryInstanceName"].StringValue = categoryName;
                            // 1033 is the same locale value written in hex as 0x409 in
                            // ImportInfDriver.
                            localizedInformationEmbeddedObject["LocaleID"].IntegerValue = 1033;
                            localizedInformationArrayMemberships.Add(localizedInformationEmbeddedObject);
                            newCategoryInstance.SetArrayItems("LocalizedInformation", localizedInformationArrayMemberships);
                            newCategoryInstance.Put();
                            // The result is set only after Put returns; an exception from Put
                            // leaves the result empty.
                            result = categoryId;
                            GARVILIAApplicationLogger.Instance.LogInfo("Created the category successfully and its ID is " + result);
                        }
                    }
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Connection Manager is null can't continue");
                }
            }
            catch (SmsException ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception in method" + ex.Details, ex);
            }
            catch (Exception ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception in method" + ex.Message, ex);
            }
            return result;
        }

        /// <summary>
        /// Add the driver to the category
        /// </summary>
        /// <param name="driver"></param>
        /// <param name="categoryID"></param>
        public void AddDriverCategory(IResultObject driver, string categoryID)
        {
            // Adds the category ID to the driver's category list only if it is not already there,
            // so repeated calls do not create duplicates.
            try
            {
                if (wqlConnection != null)
                {
                    // A copy of the current IDs is built first; if the property returns null, the
                    // List constructor throws ArgumentNullException, which is not caught here.
                    List<string> categoryIds = new List<string>(driver["CategoryInstance_UniqueIDs"].StringArrayValue);
                    if (!categoryIds.Contains(categoryID))
                    {
                        categoryIds.Add(categoryID);
                        driver["CategoryInstance_UniqueIDs"].StringArrayValue = categoryIds.ToArray();
                        // Put stores the driver with the extended ID array.
                        driver.Put();
                    }
                    else
                    {
                        GARVILIAApplicationLogger.Instance.LogInfo("Category already exists for the driver");
                    }
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Connection Manager is null can't continue");
                }
            }
            catch (SmsException ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Failed to add the category" + ex.Message, ex);
            }
        }

        /// <summary>
        /// Save CalranexConfigurationProfile
        /// </summary>
        /// <param name="profile"></param>
        /// <returns></returns>
        public bool SaveCalranexConfigurationProfile(CalranexConfigurationProfile profile)
        {
            // Result is true unless there is no connection or an SmsException; when an existing
            // ProfileID matches nothing, no write happens and true is still returned.
            bool result = true;
            try
            {
                if (wqlConnection != null)
                {
                    IResultObject obj = null;
                    // An empty ProfileID means a new record; the generated GUID is written both to
                    // the instance and back onto the caller's profile object.
                    if (string.IsNullOrEmpty(profile.ProfileID))
                    {
                        obj = wqlConnection.CreateInstance("SMS_CalranexConfigurationProfile");
                        string guid = Guid.NewGuid().ToString();
                        obj["ProfileID"].StringValue = guid;
                        profile.ProfileID = guid;
                    }
                    else
                    {
                        // An existing ProfileID is looked up with a query, and only its first
                        // match is updated.
                        string objQuery = string.Format("Select * From SMS_CalranexConfigurationProfile Where ProfileID = '{0}'", EscapeWqlValue(profile.ProfileID));
                        IResultObject objList = wqlConnection.QueryProcessor.ExecuteQuery(objQuery);
                        if (objList != null)
                        {
                            foreach (IResultObject queryObj in objList)
                            {
                                queryObj.Get();
                                obj = queryObj;
                                break;
                            }
                        }
                    }
                    if (obj != null)
                    {
                        obj["ProfileName"].StringValue = profile.ProfileName;
                        obj["ProfileData"].StringValue = profile.ProfileData;
                        // The enum is stored by name, which Enum.TryParse reads back in the get
                        // methods.
                        obj["ProfileType"].StringValue = profile.ProfileType.ToString();
                        obj["ProfileVersion"].StringValue = profile.ProfileVersion;
                        obj["ProfileExtraData"].StringValue = profile.ProfileExtraData;
                        obj.Put();
                    }
                }
                else
                {
                    result = false;
                    GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Connection Manager is null can't continue");
                }
            }
            catch (SmsException ex)
            {
                result = false;
                GARVILIAApplicationLogger.Instance.LogError("Exception while getting configuration profile list" + ex.Details, ex);
            }
            return result;
        }

        /// <summary>
        /// Get CalranexConfigurationProfile
        /// </summary>
        /// <param name="profileID"></param>
        /// <returns></returns>
        public CalranexConfigurationProfile GetCalranexConfigurationProfile(string profileID)
        {
            // Null is returned for no connection or an SmsException; a missing record surfaces as
            // whatever GetInstance returns.
            CalranexConfigurationProfile configProfile = null;
            try
            {
                if (wqlConnection != null)
                {
                    // Looks up the instance directly by its key path with the escaped profile ID.
                    IResultObject configProfileObj = wqlConnection.GetInstance(String.Format("SMS_CalranexConfigurationProfile.ProfileID='{0}'", EscapeWqlValue(profileID)));
                    ConfigurationProfileType configProfileType;
                    // A stored type that does not parse as a ConfigurationProfileType name becomes
                    // Undefined.
                    if (!Enum.TryParse<ConfigurationProfileType>(configProfileObj["ProfileType"].StringValue, out configProfileType))
                    {
                        configProfileType = ConfigurationProfileType.Undefined;
                    }
                    configProfile = new CalranexConfigurationProfile
                    {
                        ProfileData = configProfileObj["ProfileData"].StringValue,
                        ProfileID = configProfileObj["ProfileID"].StringValue,
                        ProfileName = configProfileObj["ProfileName"].StringValue,
                        ProfileType = configProfileType,
                        ProfileVersion = configProfileObj["ProfileVersion"].StringValue,
                        ProfileExtraData = configProfileObj["ProfileExtraData"].StringValue
                    };
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Connection Manager is null can't continue");
                }
            }
            catch (SmsException ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while getting configuration profile list" + ex.Details, ex);
            }
            return configProfile;
        }

        /// <summary>
        /// Delete CalranexConfigurationProfile
        /// </summary>
        /// <param name="profileID"></param>
        /// <returns></returns>
        public bool DeleteCalranexConfigurationProfile(string profileID)
        {
            // Returns true whenever the connection exists and no SmsException occurs, including
            // when no profile with that ID was found.
            bool result = false;
            try
            {
                if (wqlConnection != null)
                {
                    IResultObject obj = wqlConnection.GetInstance(String.Format("SMS_CalranexConfigurationProfile.ProfileID='{0}'", EscapeWqlValue(profileID)));
                    if (obj != null)
                    {
                        obj.Delete();
                    }
                    result = true;
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Connection Manager is null can't continue");
                }
            }
            catch (SmsException ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while getting configuration profile list" + ex.Details, ex);
            }

            return result;
        }

        /// <summary>
        /// Get CalranexConfigurationProfile List
        /// </summary>
        /// <returns></returns>
        public List<CalranexConfigurationProfile> GetCalranexConfigurationProfileList()
        {
            // Null when the class has no instances or on error; the list is created on the first
            // instance, so if every instance is a server profile the result is an empty list, not
            // null.
            List<CalranexConfigurationProfile> profileList = null;
            try
            {
                if (wqlConnection != null)
                {
                    string query = "Select * from SMS_CalranexConfigurationProfile";
                    IResultObject results = wqlConnection.QueryProcessor.ExecuteQuery(query);
                    foreach (IResultObject profileObj in results)
                    {
                        profileObj.Get();
                        if (profileList == null)
                        {
                            profileList = new List<CalranexConfigurationProfile>();
                        }
                        ConfigurationProfileType configProfileType;
                        // Unparsable types become Undefined and are kept, since only
                        // ConfigurationServerProfile is filtered out.
                        if (!Enum.TryParse<ConfigurationProfileType>(profileObj["ProfileType"].StringValue, out configProfileType))
                        {
                            configProfileType = ConfigurationProfileType.Undefined;
                        }

                        //Server profiles are not real profiles so they are kept out of the profile editor
                        if (configProfileType != ConfigurationProfileType.ConfigurationServerProfile)
                        {
                            CalranexConfigurationProfile configProfile = new CalranexConfigurationProfile
                            {
                                ProfileData = profileObj["ProfileData"].StringValue,
                                ProfileID = profileObj["ProfileID"].StringValue,
                                ProfileName = profileObj["ProfileName"].StringValue,
                                ProfileType = configProfileType,
                                ProfileVersion = profileObj["ProfileVersion"].StringValue,
                                ProfileExtraData = profileObj["ProfileExtraData"].StringValue
                            };
                            profileList.Add(configProfile);
                        }
                    }
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Connection Manager is null can't continue");
                }
            }
            catch (SmsException ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while getting configuration profile list" + ex.Details, ex);
            }
            return profileList;
        }

        /// <summary>
        /// Get CalranexConfigurationProfile List by Profile Type
        /// </summary>
        /// <returns></returns>
        public List<CalranexConfigurationProfile> GetConfigurationProfileListByProfileType(ConfigurationProfileType configProfileType)
        {
            // ProfileType of each result is set from the argument rather than read back, since the
            // query already filters on it.
            List<CalranexConfigurationProfile> profileList = null;
            try
            {
                if (wqlConnection != null)
                {
                    // The enum name goes in double quotes; it comes from ToString on an enum
                    // value, so it is not escaped.
                    string query = string.Format("Select * from SMS_CalranexConfigurationProfile where ProfileType = \"{0}\"", configProfileType.ToString());
                    IResultObject results = wqlConnection.QueryProcessor.ExecuteQuery(query);
                    foreach (IResultObject profileObj in results)
                    {
                        profileObj.Get();
                        if (profileList == null)
                        {
                            profileList = new List<CalranexConfigurationProfile>();
                        }
                        CalranexConfigurationProfile configProfile = new CalranexConfigurationProfile
                        {
                            ProfileData = profileObj["ProfileData"].StringValue,
                            ProfileID = profileObj["ProfileID"].StringValue,
                            ProfileName = profileObj["ProfileName"].StringValue,
                            ProfileType = configProfileType,
                            ProfileVersion = profileObj["ProfileVersion"].StringValue,
                            ProfileExtraData = profileObj["ProfileExtraData"].StringValue
                        };
                        profileList.Add(configProfile);
                    }
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Connection Manager is null can't continue");
                }
            }
            catch (SmsException ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while getting configuration profile list" + ex.Details, ex);
            }
            return profileList;
        }

        /// <summary>
        /// Get CalranexConfigurationProfile List by Profile Type and Server Model
        /// </summary>
        /// <returns></returns>
        public List<CalranexConfigurationProfile> GetConfigProfileListByProfileTypeAndServerModel(ConfigurationProfileType configProfileType, string serverModel)
        {
            // Filters on both profile type and ProfileExtraData, which holds the server model;
            // null when nothing matches.
            List<CalranexConfigurationProfile> profileList = null;
            try
            {
                if (wqlConnection != null)
                {
                    // The model value is escaped because it comes from the caller and sits inside
                    // double quotes.
                    string query = string.Format("Select * from SMS_CalranexConfigurationProfile where ProfileType = \"{0}\" AND ProfileExtraData = \"{1}\"",
                            configProfileType.ToString(), EscapeWqlValue(serverModel));
                    IResultObject results = wqlConnection.QueryProcessor.ExecuteQuery(query);
                    foreach (IResultObject profileObj in results)
                    {
                        profileObj.Get();
                        if (profileList == null)
                        {
                            profileList = new List<CalranexConfigurationProfile>();
                        }
                        CalranexConfigurationProfile configProfile = new CalranexConfigurationProfile
                        {
                            ProfileData = profileObj["ProfileData"].StringValue,
                            ProfileID = profileObj["ProfileID"].StringValue,
                            ProfileName = profileObj["ProfileName"].StringValue,
                            ProfileType = configProfileType,
                            ProfileVersion = profileObj["ProfileVersion"].StringValue,
                            ProfileExtraData = profileObj["ProfileExtraData"].StringValue
                        };
                        profileList.Add(configProfile);
                    }
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Connection Manager is null can't continue");
                }
            }
            catch (SmsException ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while getting configuration profile list" + ex.Details, ex);
            }
            return profileList;
        }

        /// <summary>
        /// Returns its argument unchanged; the decryption used for stored passwords is
        /// Utilities.Decrypt.
        /// </summary>
        public string Decrypt(string p)
        {
            return p;
        }

        public CalranexUCSServer GetSystemByResourceID(string resourceID)
        {
            // Builds a server object from the first GARVILIA record for the resource ID plus the
            // NetBIOS name from the SMS_R_System instance; null when no record, no connection or
            // an error.
            CalranexUCSServer server = null;
            try
            {
                if (wqlConnection != null)
                {
                    string garviliaQuery = string.Format(Resources.GARVILIAQuery, EscapeWqlValue(resourceID));
                    IResultObject results = wqlConnection.QueryProcessor.ExecuteQuery(garviliaQuery);
                    // The system instance is fetched before the loop; if it is null, reading
                    // NetbiosName throws and the general catch returns null.
                    IResultObject systemObject = wqlConnection.GetInstance(string.Format("SMS_R_System.ResourceID='{0}'", EscapeWqlValue(resourceID)));
                    foreach (IResultObject garviliaInstance in results)
                    {
                        garviliaInstance.Get();
                        if (garviliaInstance != null)
                        {
                            // Reverses the encryption done in CreateCIMCDDR using the same
                            // SiteCode; an empty result is only logged, and the server is still
                            // built with that empty password.
                            string password = Utilities.Decrypt(garviliaInstance["Password"].StringValue, SiteCode);
                            if (string.IsNullOrEmpty(password))
                            {
                                GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Unable to Decrypt the password from th instance of the GARVILIA class");
                            }

                            string isSecure = garviliaInstance["IsSecure"].StringValue;
                            Boolean issec = false;
                            // TryParse accepts the True or False text written by CreateCIMCDDR;
                            // any other value leaves issec false.
                            Boolean.TryParse(isSecure, out issec);

                            server = new CalranexUCSServer
                            {
                                SerialTag = garviliaInstance["SerialNumber"].StringValue,
                                IPAddress = garviliaInstance["IPAddress"].StringValue,
                                Name = systemObject["NetbiosName"].StringValue,
                                Model = garviliaInstance["Model"].StringValue,
                                Credentials = new GARVILIACredentials(garviliaInstance["UserName"].StringValue, password, issec, garviliaInstance["Port"].StringValue),
                                ResourceId = resourceID
                            };
                            break;
                        }
                        else
                        {
                            GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Unable to get the instance of the GARVILIA class");
                            break;
                        }
                    }
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Connection Manager is null can't continue");
                }
            }
            catch (SmsException ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while getting system object" + ex.Details, ex);
            }
            catch (Exception ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while getting system object", ex);
            }
            return server;
        }

        /// <summary>
        /// Method to get the members of the collection
        /// </summary>
        /// <param name="collectionID">Collection ID of the collection</param>
        /// <returns>List of CalranexUCSServers</returns>
        public List<CalranexUCSServer> GetCollectionMembers(string collectionID)
        {
            // Resolves every member of the collection to a server object; members without a
            // GARVILIA record yield null and are left out. Null when no member resolves or on
            // error.
            List<CalranexUCSServer> calranexServers = null;
            try
            {
                if (wqlConnection != null)
                {
                    string query = string.Format(@"SELECT * FROM SMS_FullCollectionMembership WHERE CollectionID = '{0}'", EscapeWqlValue(collectionID));
                    IResultObject queryResult = wqlConnection.QueryProcessor.ExecuteQuery(query);
                    foreach (IResultObject collectionMember in queryResult)
                    {
                        //Get the GARVILIA object for the system
                        CalranexUCSServer server = GetSystemByResourceID(collectionMember["ResourceID"].StringValue);
                        if (server != null)
                        {
                            if (calranexServers == null)
                            {
                                calranexServers = new List<CalranexUCSServer>();
                            }
                            calranexServers.Add(server);
                        }
                    }
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Connection Manager is null can't continue");
                }
            }
            catch (Exception ex)
            {
                calranexServers = null;
                GARVILIAApplicationLogger.Instance.LogError("Excpetion while getting the members of the collection", ex);
            }
            return calranexServers;
        }

        /// <summary>
        /// Method to get the Calranex UCS Server object using the resource ID
        /// </summary>
        /// <param name="resourceID"></param>
        /// <returns></returns>
        public CalranexUCSServer GetSystemByResourceID(string resourceID, string netbiosName)
        {
            // Same as the single-argument overload but takes the NetBIOS name from the caller,
            // saving the SMS_R_System lookup; GetCollectionMemberIDs supplies such ID and name
            // pairs.
            CalranexUCSServer server = null;
            try
            {
                if (wqlConnection != null)
                {
                    string garviliaQuery = string.Format(Resources.GARVILIAQuery, EscapeWqlValue(resourceID));
                    IResultObject results = wqlConnection.QueryProcessor.ExecuteQuery(garviliaQuery);
                    foreach (IResultObject garviliaInstance in results)
                    {
                        garviliaInstance.Get();
                        if (garviliaInstance != null)
                        {
                            // Uses the same SiteCode decryption as the other overload; an empty
                            // result is logged but does not stop the object from being built.
                            string password = Utilities.Decrypt(garviliaInstance["Password"].StringValue, SiteCode);

                            if (string.IsNullOrEmpty(password))
                            {

                                GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Unable to Decrypt the password from th instance of the GARVILIA class");
                            }

                            string isSecure = garviliaInstance["IsSecure"].StringValue;
                            Boolean issec = false;
                            Boolean.TryParse(isSecure, out issec);

                            server = new CalranexUCSServer
                            {
                                SerialTag = garviliaInstance["SerialNumber"].StringValue,
                                IPAddress = garviliaInstance["IPAddress"].StringValue,
                                Name = netbiosName,
                                Model = garviliaInstance["Model"].StringValue,
                                Credentials = new GARVILIACredentials(garviliaInstance["UserName"].StringValue, password, issec, garviliaInstance["Port"].StringValue),
                                ResourceId = resourceID
                            };
                            break;
                        }
                        else
                        {
                            GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Unable to get the instance of the GARVILIA class");
                            break;
                        }
                    }
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Connection Manager is null can't continue");
                }
            }
            catch (SmsException ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while getting system object" + ex.Details, ex);
            }
            catch (Exception ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while getting system object", ex);
            }
            return server;
        }

        /// <summary>
        /// Using the collection ID get the SMS_FullCollectionMembership objects which are all Calranex UCS Servers
        /// </summary>
        /// <param name="collectionID">ID of the collection</param>
        /// <returns>Dictionary of resource IDs and names</returns>
        public Dictionary<string, string> GetCollectionMemberIDs(string collectionID)
        {
            // Maps ResourceID to member Name for a collection; null when it has no members or on
            // error.
            Dictionary<string, string> NetBiosIDs = null;
            try
            {
                if (wqlConnection != null)
                {
                    string query = string.Format(@"SELECT * FROM SMS_FullCollectionMembership WHERE CollectionID = '{0}'", EscapeWqlValue(collectionID));
                    IResultObject queryResult = wqlConnection.QueryProcessor.ExecuteQuery(query);
                    foreach (IResultObject wmiObject in queryResult)
                    {
                        string netBiosId = wmiObject["ResourceID"].StringValue;
                        if (NetBiosIDs == null)
                        {
                            NetBiosIDs = new Dictionary<string, string>();
                        }
                        // A repeated resource ID overwrites the earlier name.
                        NetBiosIDs[netBiosId] = wmiObject["Name"].StringValue;
                    }
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Connection Manager is null can't continue");
                }

            }
            catch (Exception ex)
            {
                NetBiosIDs = null;
                GARVILIAApplicationLogger.Instance.LogError("Excpetion while getting the members of the collection", ex);
            }
            return NetBiosIDs;
        }

        /// <summary>
        /// Method to get all the machine variables Name and values
        /// </summary>
        /// <param name="netBiosName">NetBios name of the resource</param>
        /// <returns></returns>
        public Dictionary<string, string> GetMachineVariables(string netBiosName)
        {
            // Returns an empty dictionary when the machine has no settings, and null when the
            // resource ID cannot be found or any exception occurs.
            Dictionary<string, string> variableList = new Dictionary<string, string>();
            try
            {
                // The NetBIOS name is first resolved to a resource ID because the settings class
                // is keyed by ResourceID.
                string resourceId = GetResourceIDFromNetbiosName(netBiosName);
                if (string.IsNullOrEmpty(resourceId) == false)
                {
                    string query = string.Format(@"Select * From SMS_MachineSettings Where ResourceID = '{0}'", EscapeWqlValue(resourceId));
                    IResultObject query_Results = wqlConnection.QueryProcessor.ExecuteQuery(query);
                    foreach (IResultObject machineSetting in query_Results)
                    {
                        // Loads the instance before reading MachineVariables from it.
                        machineSetting.Get();
                        List<IResultObject> variableListObj = machineSetting.GetArrayItems("MachineVariables");
                        foreach (IResultObject resultObj in variableListObj)
                        {
                            string variableName = resultObj.Properties["Name"].StringValue;
                            string variableValue = resultObj.Properties["Value"].StringValue;
                            // Dictionary.Add throws on a repeated variable name; the catch below
                            // then returns null instead of a partial list.
                            variableList.Add(variableName, variableValue);
                        }
                    }
                }
                else
                {
                    variableList = null;
                    GARVILIAApplicationLogger.Instance.LogError("Unable to get the resource ID of the machine from the netbiosname");
                }
            }
            catch (Exception ex)
            {
                variableList = null;
                GARVILIAApplicationLogger.Instance.LogError("Excpetion while getting the machine variables for the system: " + netBiosName, ex);
            }
            return variableList;
        }

        /// <summary>
        /// Method to get the Resource ID from the NetBiosName
        /// </summary>
        /// <param name="netBiosName">NetBios name of the machine</param>
        /// <returns>ResourceID</returns>
        public string GetResourceIDFromNetbiosName(string netBiosName)
        {
            // Every matching system is visited without a break, so when several share a NetBIOS
            // name the last one's ResourceId is returned; empty when none match.
            string resultResourceID = string.Empty;
            try
            {
                if (wqlConnection != null)
                {
                    string systemQuery = string.Format("Select * From SMS_R_System Where NetbiosName='{0}'", EscapeWqlValue(netBiosName));
                    IResultObject results = wqlConnection.QueryProcessor.ExecuteQuery(systemQuery);
                    foreach (IResultObject result in results)
                    {
                        result.Get();
                        if (result != null)
                        {
                            resultResourceID = result["ResourceId"].StringValue;
                        }
                        else
                        {
                            GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Unable to get the instance of the SMS_R_System class");
                        }
                    }
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Connection Manager is null can't continue");
                }
            }
            catch (SmsException ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while getting system object" + ex.Details, ex);
            }
            return resultResourceID;
        }

        /// <summary>
        /// GetNamedPropertyValue
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        private string GetNamedPropertyValue(string propertyName)
        {
            // Reads a value from the connection's named value dictionary; a missing key is logged
            // and a present but null value returns empty without a log.
            string propertyVal = string.Empty;
            try
            {
                if (wqlConnection != null)
                {
                    object val = null;
                    if (!wqlConnection.NamedValueDictionary.TryGetValue(propertyName, out val))
                    {
                        GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Unable to retrieve the Property: " + propertyName);
                    }
                    else if (val != null)
                    {
                        // The value is converted with ToString, so non-string values come back in
                        // their default text form.
                        propertyVal = val.ToString();
                        GARVILIAApplicationLogger.Instance.LogInfo(string.Empty, "Property Name: ", propertyName, "Property Value: ", propertyVal);
                    }
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Unable to retrieve the Property as the connection is null!");
                }
            }
            catch (Exception ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception in getting NamedPropertyValue from connectionmanager: ", ex);
            }
            return propertyVal;
        }

        /// <summary>
        /// Runs a joined status message query with fixed filter values and writes each row to the
        /// console; SmsException is logged to the console and rethrown.
        /// </summary>
        public void ReadErrorStatusMessage()
        {
            try
            {
                string query = "SELECT b.Component, b.MachineName," +
                    "        b.MessageType, b.MessageID," +
                    "        c.insstrvalue, d.attributevalue" +
                    " FROM SMS_StatusMessage b" +
                    "      JOIN SMS_StatMsgInsStrings c ON b.RecordID = c.RecordID" +
                    "      JOIN SMS_StatMsgAttributes d ON c.RecordID = d.RecordID" +
                    " WHERE b.Component = \"MyApplication\"" +
                    " AND   d.AttributeID = 400 AND   d.AttributeValue = \"MyPackageID\" ";

                IResultObject results = wqlConnection.QueryProcessor.ExecuteQuery(query);
                foreach (IResultObject result in results)
                {
                    // In a joined query each row exposes the joined classes by their aliases b, c
                    // and d, each as an embedded object.
                    ManagementBaseObject objInst = (ManagementBaseObject)result["b"].ObjectValue;
                    ManagementBaseObject insStrings = (ManagementBaseObject)result["c"].ObjectValue;
                    ManagementBaseObject attributes = (ManagementBaseObject)result["d"].ObjectValue;
                    Console.WriteLine("Message: " + insStrings["insstrvalue"]);

                    Console.WriteLine("Component: " + objInst["Component"]);
                    Console.WriteLine("Machine: " + objInst["MachineName"]);
                    Console.WriteLine("MessageID: " + objInst["MessageID"]);
                    Console.WriteLine(attributes["attributevalue"]);
                    Console.WriteLine();
                }
            }
            catch (SmsException e)
            {
                Console.WriteLine("Failed to read status message: {0}", e.Message);
                throw;
            }
        }

        public bool IsDriverPackageAlreadyExists(DriverPackageInformation driverPackInfo)
        {            
            // False for null input, no connection, no match or any exception; a match requires
            // both the package name and the version.
            bool driverPackageExists = false;
            if (driverPackInfo == null)
            {
                return driverPackageExists;
            }
            // Both values are escaped because they sit inside single quotes.
            string driverPackageQuery = string.Format("Select * from SMS_DriverPackage WHERE Name='{0}' AND Version='{1}'", EscapeWqlValue(driverPackInfo.PackageName), EscapeWqlValue(driverPackInfo.Version));            
            try
            {
                if (wqlConnection != null)
                {
                    IResultObject resultSet = wqlConnection.QueryProcessor.ExecuteQuery(driverPackageQuery);
                    foreach (IResultObject driverPackage in resultSet)
                    {
                        driverPackage.Get();
                        if (driverPackage != null)
                        {
                            GARVILIAApplicationLogger.Instance.LogInfo("Driver package already exists in Configuration manager.");
                            // Logs the existing package's source path so the log shows where the
                            // matched package lives.
                            GARVILIAApplicationLogger.Instance.LogInfo("Driver Package Name: " + driverPackInfo.PackageName + " Driver Package Source Path: " + driverPackage["PkgSourcePath"].StringValue);
                            driverPackageExists = true;
                            break;
                        }
                    }
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Connection is NULL");
                }
            }
            catch (Exception ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception: ", ex);
            }
            return driverPackageExists;
        }
        
        public ObservableCollection<string> GetServerModelList()
        {
            // Used as a set: only its keys matter, and each distinct model part appears once.
            Dictionary<string, object> serverModelList = new Dictionary<string, object>();
            string getServerModelsQuery = string.Format("Select * From SMS_R_GARVILIA");            
            try
            {
                if (wqlConnection != null)
                {
                    IResultObject queryResults = wqlConnection.QueryProcessor.ExecuteQuery(getServerModelsQuery);
                    
                    // Every GARVILIA record is read; a record whose Model is null throws on Split
                    // and the catch keeps whatever was collected so far.
                    foreach (IResultObject result in queryResults)
                    {
                        result.Get();
                        if (result != null)
                        {
                            string serverModel = result["Model"].StringValue;
                            //split the serverModel on - e.g. C200-M3 it becomes C200 and M3
                            string[] serverModelValues = serverModel.Split(new char[] {'-'});
                            //now get the value "M3" and add it to the servemodel list            
                            if (serverModelValues != null && serverModelValues.Length >= 2)
                            {
                                // At least two parts are needed here, unlike
                                // CreateCalranexCollections, which requires exactly three; both
                                // use the part at index 1. Example: AAA-BBB-CCC gives BBB.
                                string modelAbstraction = serverModelValues[1];
                                serverModelList[modelAbstraction] = new object();
                            }
                        }
                    }

                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Connection is NULL");
                }
            }
            catch (Exception ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception: ", ex);
            }
            // Null rather than an empty collection when no model was found.
            if (serverModelList.Count > 0)
            {
                return new ObservableCollection<string>(serverModelList.Keys);
            }            
            return null;
        }
        #endregion

        #region Config Manager Configuration Pool related methods
        /// <summary>
        /// GetConfigurationPool
        /// </summary>
        /// <param name="poolID"></param>
        /// <returns></returns>
        public CalranexConfigurationPool GetConfigurationPool(string poolID)
        {
            // Returns the first pool whose ID matches, or null when the lookup yields no list.
            List<CalranexConfigurationPool> configPools = GetConfigurationPool("ID", poolID);
            if (configPools != null)
            {
                return configPools[0];
            }
            return null;            
        }

        /// <summary>
        /// GetConfigurationPoolByPoolType
        /// </summary>
        /// <param name="configPoolType"></param>
        /// <returns></returns>
        public List<CalranexConfigurationPool> GetConfigurationPoolByPoolType(ConfigurationPoolType configPoolType)
        {
            // The enum name is the stored PoolType text, matching how
            // SaveCalranexConfigurationPool writes it.
            return GetConfigurationPool("PoolType", configPoolType.ToString());
        }
        
        /// <summary>
        /// Get a specific pool based on the property name and value
        /// </summary>
        /// <param name="propertyName">Name of the property</param>
        /// <param name="propertyValue">Value which needs to be matched</param>
        /// <returns>A matching pool</returns>
        public List<CalranexConfigurationPool> GetConfigurationPool(string propertyName, string propertyValue)
        {
            // propertyName goes into the query as given and only the value is escaped, so callers
            // pass a fixed property name such as ID or PoolType.
            List<CalranexConfigurationPool> calranexConfigPools = null;
            try
            {
                if (wqlConnection != null)
                {
                    string query = string.Format("Select * from SMS_CalranexConfigurationPool where {0} = \"{1}\"", propertyName, EscapeWqlValue(propertyValue));
                    IResultObject results = wqlConnection.QueryProcessor.ExecuteQuery(query);
                    foreach (IResultObject poolObj in results)
                    {
                        poolObj.Get();
                        if (calranexConfigPools == null)
                        {
                            calranexConfigPools = new List<CalranexConfigurationPool>();
                        }

                        ConfigurationPoolType configPoolType = ConfigurationPoolType.Undefined;
                        // When the stored text does not parse, TryParse leaves the enum's zero
                        // value in configPoolType.
                        Enum.TryParse<ConfigurationPoolType>(poolObj["PoolType"].StringValue, out configPoolType);

                        // Null arrays become empty lists in the result, so callers such as
                        // GetFreeItemsFromPool can read Count without null checks.
                        string[] usedItems = poolObj["UsedItems"].StringArrayValue;
                        string[] freeItems = poolObj["FreeItems"].StringArrayValue;

                        CalranexConfigurationPool configPool = new CalranexConfigurationPool
                        {
                            PoolData = poolObj["PoolData"].StringValue,
                            ID = poolObj["ID"].StringValue,
                            Name = poolObj["Name"].StringValue,
                            PoolType = configPoolType,
                            Description = poolObj["Description"].StringValue,
                            ExtraData = poolObj["ExtraData"].StringValue,
                            UsedItems = ((usedItems != null) ? new List<string>(usedItems) : new List<string>()),
                            FreeItems = ((freeItems != null) ? new List<string>(freeItems) : new List<string>())
                        };
                        calranexConfigPools.Add(configPool);
                    }
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Connection Manager is null can't continue");
                }
            }
            catch (SmsException ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while getting configuration Pool list" + ex.Details, ex);
            }
            return calranexConfigPools;
        }

        /// <summary>
        /// GetConfigurationPoolsList
        /// </summary>
        /// <returns></returns>
        public List<CalranexConfigurationPool> GetConfigurationPoolsList()
        {
            // Same mapping as the filtered overload, applied to every pool; null when there are
            // none.
            List<CalranexConfigurationPool> calranexConfigPools = null;
            try
            {
                if (wqlConnection != null)
                {
                    string query = "Select * from SMS_CalranexConfigurationPool";
                    IResultObject results = wqlConnection.QueryProcessor.ExecuteQuery(query);
                    foreach (IResultObject poolObj in results)
                    {
                        poolObj.Get();
                        if (calranexConfigPools == null)
                        {
                            calranexConfigPools = new List<CalranexConfigurationPool>();
                        }

                        ConfigurationPoolType configPoolType = ConfigurationPoolType.Undefined;
                        Enum.TryParse<ConfigurationPoolType>(poolObj["PoolType"].StringValue, out configPoolType);

                        string[] usedItems = poolObj["UsedItems"].StringArrayValue;
                        string[] freeItems = poolObj["FreeItems"].StringArrayValue;

                        CalranexConfigurationPool configPool = new CalranexConfigurationPool
                        {
                            PoolData = poolObj["PoolData"].StringValue,
                            ID = poolObj["ID"].StringValue,
                            Name = poolObj["Name"].StringValue,
                            PoolType = configPoolType,
                            Description = poolObj["Description"].StringValue,
                            ExtraData = poolObj["ExtraData"].StringValue,
                            UsedItems = ((usedItems != null) ? new List<string>(usedItems) : new List<string>()),
                            FreeItems = ((freeItems != null) ? new List<string>(freeItems) : new List<string>())
                        };
                        calranexConfigPools.Add(configPool);
                    }
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Connection Manager is null can't continue");
                }
            }
            catch (SmsException ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while getting configuration Pool list" + ex.Details, ex);
            }
            return calranexConfigPools;
        }

        /// <summary>
        /// SaveCalranexConfigurationPool
        /// </summary>
        /// <param name="configPool"></param>
        /// <returns></returns>
        public bool SaveCalranexConfigurationPool(CalranexConfigurationPool configPool)
        {
            // New pools get a generated GUID written both to the instance and back onto the
            // caller's object; an unknown existing ID means nothing is written but true is still
            // returned.
            bool result = true;
            try
            {
                if (wqlConnection != null)
                {
                    IResultObject obj = null;
                    if (string.IsNullOrEmpty(configPool.ID))
                    {
                        obj = wqlConnection.CreateInstance("SMS_CalranexConfigurationPool");
                        string guid = Guid.NewGuid().ToString();
                        obj["ID"].StringValue = guid;
                        configPool.ID = guid;
                    }
                    else
                    {
                        // Loads the stored instance by ID so only the listed properties are
                        // replaced.
                        obj = GetConfigurationPoolObject(configPool.ID);
                    }
                    if (obj != null)
                    {
                        obj["Name"].StringValue = configPool.Name;
                        obj["PoolData"].StringValue = configPool.PoolData;
                        obj["PoolType"].StringValue = configPool.PoolType.ToString();
                        obj["Description"].StringValue = configPool.Description;
                        obj["ExtraData"].StringValue = configPool.ExtraData;
                        // An empty or null list is stored as an empty array, so pools saved here
                        // never hold null item arrays.
                        if (configPool.UsedItems != null && configPool.UsedItems.Count > 0)
                        {
                            obj["UsedItems"].StringArrayValue = configPool.UsedItems.ToArray();
                        }
                        else
                        {
                            obj["UsedItems"].StringArrayValue = new string[0];
                        }

                        if (configPool.FreeItems != null && configPool.FreeItems.Count > 0)
                        {
                            obj["FreeItems"].StringArrayValue = configPool.FreeItems.ToArray();
                        }
                        else
                        {
                            obj["FreeItems"].StringArrayValue = new string[0];
                        }

                        // One Put stores all fields together.
                        obj.Put();
                    }
                }
                else
                {
                    result = false;
                    GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Connection Manager is null can't continue");
                }
            }
            catch (SmsException ex)
            {
                result = false;
                GARVILIAApplicationLogger.Instance.LogError("Exception while saving configuration pool" + ex.Details, ex);
            }
            return result;
        }

        /// <summary>
        /// DeleteConfigurationPool
        /// </summary>
        /// <param name="poolID"></param>
        /// <returns></returns>
        public bool DeleteConfigurationPool(string poolID)
        {
            // Returns true when the connection exists and no SmsException occurs, even if no pool
            // with that ID was found.
            bool result = false;
            try
            {
                if (wqlConnection != null)
                {
                    IResultObject obj = GetConfigurationPoolObject(poolID);
                    if (obj != null)
                    {
                        obj.Delete();
                    }
                    result = true;
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Connection Manager is null can't continue");
                }
            }
            catch (SmsException ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while getting configuration Pool Object" + ex.Details, ex);
            }

            return result;
        }

        /// <summary>
        /// GetConfigurationPoolObject
        /// </summary>
        /// <param name="poolID"></param>
        /// <returns></returns>
        private IResultObject GetConfigurationPoolObject(string poolID)
        {
            // No connection check here; a null connection throws, and the callers' catch blocks
            // handle it.
            IResultObject result = null;
            string objQuery = string.Format("Select * From SMS_CalranexConfigurationPool Where ID = '{0}'", EscapeWqlValue(poolID));
            IResultObject objList = wqlConnection.QueryProcessor.ExecuteQuery(objQuery);
            if (objList != null)
            {
                // First match only; null when no pool has that ID.
                foreach (IResultObject queryObj in objList)
                {
                    queryObj.Get();
                    result = queryObj;
                    break;
                }
            }
            return result;
        }

        public List<string> GetFreeItemsFromPool(string poolID, int itemsCount)
        {
            // Moves the first itemsCount free items to the used list and saves the pool, all under
            // getFreeItemsLock. Example: free [a,b,c] with 2 gives [a,b], used gains a and b, free
            // becomes [c]. Null when too few items are free, the save fails or an exception
            // occurs.
            List<string> resultList = null;
            bool lockTaken = false;
            try
            {
                // Monitor.Enter with lockTaken lets the finally block release the lock only if it
                // was actually acquired.
                Monitor.Enter(getFreeItemsLock, ref lockTaken);
                CalranexConfigurationPool configPool = GetConfigurationPool(poolID);
                // If fewer items are free than requested, nothing changes and null is returned; a
                // count of 0 returns an empty list and still saves the pool.
                if (configPool != null && configPool.FreeItems.Count >= itemsCount)
                {
                    // Take is deferred, so it is enumerated into resultList and into UsedItems
                    // before RemoveRange changes FreeItems; reversing these steps would hand out
                    // the items after the removed ones.
                    IEnumerable<string> freeIPs = configPool.FreeItems.Take(itemsCount);
                    resultList = new List<string>(freeIPs);
                    if (configPool.UsedItems == null)
                    {
                        configPool.UsedItems = new List<string>();
                    }
                    configPool.UsedItems.AddRange(freeIPs);
                    // A negative itemsCount passes the Count check but makes RemoveRange throw,
                    // which the catch turns into a null result.
                    configPool.FreeItems.RemoveRange(0, itemsCount);
                    if (!SaveCalranexConfigurationPool(configPool))
                    {
                        // When the save fails the caller gets null, although the in-memory pool
                        // object already shows the items as used.
                        resultList = null;
                    }
                }
            }
            catch (SmsException ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while getting configuration Pool Object" + ex.Details, ex);
            }
            catch (Exception ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while getting configuration Pool Object", ex);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(getFreeItemsLock);
                }
            }
            return resultList;
        }

        public bool UpdateUsedItemsinPool(VicAdaptorPool pool)
        {
            // Reconciles the stored pool with the caller's lists under the same lock as
            // GetFreeItemsFromPool: used becomes stored used plus pool used minus pool free, and
            // free becomes stored free plus pool free minus pool used. Always returns true,
            // whatever happened.
            bool lockTaken = false;
            try
            {
                Monitor.Enter(getFreeItemsLock, ref lockTaken);
                IResultObject configPoolObj = null;
                configPoolObj = GetConfigurationPoolObject(pool.PoolId);
                if (configPoolObj != null)
                {
                    string[] usedItems = configPoolObj["UsedItems"].StringArrayValue;
                    if (usedItems != null)
                    {
                        // Example: stored used [a] with pool used [b] and pool free [a] gives
                        // [a,b] minus [a], so used becomes [b]; Union also drops duplicate
                        // entries.
                        configPoolObj["UsedItems"].StringArrayValue = usedItems.Union(pool.UsedItems).Except(pool.FreeItems).ToArray();
                    }

                    string[] freeItems = configPoolObj["FreeItems"].StringArrayValue;
                    if (freeItems != null)
                    {
                        // Continuing the example, stored free [b,c] with pool free [a] and pool
                        // used [b] gives [b,c,a] minus [b], so free becomes [c,a].
                        configPoolObj["FreeItems"].StringArrayValue = freeItems.Union(pool.FreeItems).Except(pool.UsedItems).ToArray();
                    }
                    // A null stored array is left as it was, since only non-null arrays are
                    // recomputed before the Put.
                    configPoolObj.Put();
                }
            }
            catch (SmsException ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while getting configuration Pool Object" + ex.Details, ex);
            }
            catch (Exception ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while getting configuration Pool Object", ex);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(getFreeItemsLock);
                }
            }
            return true;
        }

        public bool UpdateUsedItemsinPool(List<string> usedItems, List<string> freeItems, string poolId)
        {
            // Wraps the two lists and the pool ID into one object so both overloads share the same
            // locked update.
            VicAdaptorPool vicAdaptorPool = new VicAdaptorPool
            {
                FreeItems = freeItems,
                UsedItems = usedItems,
                PoolId = poolId
            };
            return UpdateUsedItemsinPool(vicAdaptorPool);
        }

        #endregion

        #region Config Manager Task Status related methods

        /// <summary>
        /// Get Task Info If the Task Id is not in DataBase return null
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        public IResultObject GetTaskInfo(string taskId)
        {            
            // Reads from the configuration task class, not the task status class; returns the
            // first match after loading it, or null.
            try
            {
                if (wqlConnection != null)
                {
                    string query = string.Format("Select * from SMS_CalranexImcConfigurationTask where {0} = \"{1}\"", "TaskID", EscapeWqlValue(taskId));
                    IResultObject results = wqlConnection.QueryProcessor.ExecuteQuery(query);
                    foreach (IResultObject taskObj in results)
                    {
                        taskObj.Get();
                        return taskObj;
                    }
                }
            }
            catch (SmsException ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("SMS Exception while getting Task Info Object :" + ex.Details, ex);
            }
            catch (Exception ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while getting Task Info Object ", ex);
            }
            return null;
        }

        /// <summary>
        /// Update Task Status if the Task Id is not present Create a new task Id
        /// </summary>
        /// <param name="taskId">Task Id</param>
        /// <param name="status">Task Status</param>
        /// <param name="statusMessage">Task Status mesaage if any</param>
        /// <param name="taskType">Type of task</param>
        /// <param name="serverInfo">System on which its executed</param>
        public void UpdateTaskStatus(string taskId, string status, string statusMessage, string taskType, CalranexUCSServer serverInfo)
        {
            //Depending on if the user is manual or automatic and UI has been opened or not
            //Multiple versions and instance of SMS_CalranexImcTaskStatus can be created. 
            //Check for existing record if already present then update it else create
            //lets lock for every instance of update
            try
            {
                // The message is copied before the lock and written unchanged.
                string statusMessage_ = statusMessage;

                if (!string.IsNullOrEmpty(taskId))
                {
                    bool lockTaken = false;
                    try
                    {
                        // The existence check and the create or update happen under
                        // updateTaskStatusLock so two threads in this process cannot both create a
                        // record for the same task ID.
                        Monitor.Enter(updateTaskStatusLock, ref lockTaken);
                        IResultObject taskStatusObj = null;
                        taskStatusObj = GetTaskStatusObject(taskId);
                        if (taskStatusObj == null)
                        {
                            // A new record gets its task type, host, server and start time only
                            // once; later calls for the same ID update just status, message and
                            // end time.
                            taskStatusObj = wqlConnection.CreateInstance("SMS_CalranexImcTaskStatus");
                            taskStatusObj["TaskID"].StringValue = taskId;
                            taskStatusObj["TaskType"].StringValue = taskType;
                            taskStatusObj["HostName"].StringValue = serverInfo.Name;
                            // ServerID holds the server's ResourceId, which IsTaskRunningOnServer
                            // later filters on.
                            taskStatusObj["ServerID"].StringValue = serverInfo.ResourceId;
                            // Time is UTC in the current culture's rendering of this pattern;
                            // GetAllTasks reads it back with DateTime.Parse, so writer and reader
                            // need compatible cultures.
                            taskStatusObj["StartTaskTime"].StringValue = DateTime.UtcNow.ToString("M/d/yyyy h:m:s tt");
                        }
                        taskStatusObj["TaskStatus"].StringValue = status;
                        taskStatusObj["StatusMessage"].StringValue = statusMessage_;
                        // Enum.Parse throws ArgumentException when status does not name a
                        // TaskStatus member; that happens before Put, so nothing is saved and the
                        // general catch logs it.
                        TaskStatus taskStatus = (TaskStatus)Enum.Parse(typeof(TaskStatus), status);
                        // The end time is refreshed on every update, so it always shows the time
                        // of the latest status change.
                        taskStatusObj["EndTaskTime"].StringValue = DateTime.UtcNow.ToString("M/d/yyyy h:m:s tt");
                        taskStatusObj.Put();
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(updateTaskStatusLock);
                        }
                    }
                }
            }
            catch (SmsException ex)
            {
                string exceptionMsg = "SMS Exception while Updating Task Status " + ex.Details;
                GARVILIAApplicationLogger.Instance.LogError(exceptionMsg, ex);
            }
            catch (Exception ex)
            {
                string exceptionMsg = "Exception while updating Task Status  ";
                GARVILIAApplicationLogger.Instance.LogError(exceptionMsg, ex);
            }
        }

        /// <summary>
        /// GetTaskStatusObject
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        private IResultObject GetTaskStatusObject(string taskId)
        {
            // Returns the first status record for the task ID after loading it, or null;
            // exceptions are logged and also yield null.
            IResultObject result = null;
            try
            {
                string query = string.Format("Select * From SMS_CalranexImcTaskStatus Where TaskID = '{0}'", EscapeWqlValue(taskId));
                IResultObject results = wqlConnection.QueryProcessor.ExecuteQuery(query);
                if (results != null)
                {
                    foreach (IResultObject statusObject in results)
                    {
                        statusObject.Get();
                        result = statusObject;
                        break;
                    }
                }
            }
            catch (SmsException ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("SMS Exception while getting Task Status Object :" + ex.Details, ex);
            }
            catch (Exception ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while getting Task Status Object ", ex);
            }
            return result;
        }


        /// <summary>
        /// Add configuration task
        /// </summary>
        /// <param name="task"></param>
        public void AddConfigurationTaskObject(ConfigurationTask task)
        {
            //Depending on if the user is manual or automatic and UI has been opened or not
            //Multiple versions and instance of SMS_CalranexImcTaskStatus can be created. 
            //Check for existing record if already present then update it else create
            //lets lock for every instance of update
            try
            {
                // Upserts by task ID under the same lock as UpdateTaskStatus; a task with an empty
                // ID is ignored without a log.
                if (!string.IsNullOrEmpty(task.TaskId))
                {
                    bool lockTaken = false;
                    try
                    {
                        Monitor.Enter(updateTaskStatusLock, ref lockTaken);
                        IResultObject taskObj = null;
                        // An existing record is updated in place; otherwise a new one is created
                        // with the task ID set once.
                        taskObj = GetConfigurationTaskObject(task.TaskId);
                        if (taskObj == null)
                        {
                            taskObj = wqlConnection.CreateInstance("SMS_CalranexImcConfigurationTask");
                            taskObj["TaskID"].StringValue = task.TaskId;
                        }
                        // Every field is overwritten on each call, including with null values from
                        // the task object.
                        taskObj["HostName"].StringValue = task.Hostname;
                        taskObj["ServerID"].StringValue = task.ServerID;
                        taskObj["TaskData"].StringValue = task.TaskData;
                        taskObj["TaskStatus"].StringValue = task.TaskStatus;
                        taskObj["TaskType"].StringValue = task.TaskType;
                        taskObj["ExtraData"].StringValue = task.ExtraData;
                        taskObj.Put();
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(updateTaskStatusLock);
                        }
                    }
                }
            }
            catch (SmsException ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("SMS Exception while Adding Configuration Task Object :" + ex.Details, ex);
            }
            catch (Exception ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while Adding Configuration Task Object ", ex);
            }
        }

        /// <summary>
        /// GetConfigurationTaskObject
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        private IResultObject GetConfigurationTaskObject(string taskId)
        {
            // Same lookup pattern as GetTaskStatusObject, against the configuration task class.
            IResultObject result = null;
            try
            {
                string query = string.Format("Select * From SMS_CalranexImcConfigurationTask Where TaskID = '{0}'", EscapeWqlValue(taskId));
                IResultObject results = wqlConnection.QueryProcessor.ExecuteQuery(query);
                if (results != null)
                {
                    foreach (IResultObject statusObject in results)
                    {
                        statusObject.Get();
                        result = statusObject;
                        break;
                    }
                }
            }
            catch (SmsException ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("SMS Exception while getting Configuration Task Object :" + ex.Details, ex);
            }
            catch (Exception ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while getting Configuration Task Object ", ex);
            }
            return result;
        }

        /// <summary>
        /// Get List of All tasks
        /// </summary>
        /// <returns>Returns null if no records are found</returns>
        public List<ConfigurationTaskStatus> GetAllTasks()
        {
            // A non-null query result always yields a list, empty when there are no records; tasks
            // are returned newest start time first.
            List<ConfigurationTaskStatus> tasksList = null;
            try
            {
                string query = "Select * from SMS_CalranexImcTaskStatus";
                IResultObject results = wqlConnection.QueryProcessor.ExecuteQuery(query);
                if (results != null)
                {
                    tasksList = new List<ConfigurationTaskStatus>();
                    foreach (IResultObject statusObj in results)
                    {
                        statusObj.Get();
                        ConfigurationTaskStatus taskStatus = new ConfigurationTaskStatus
                        {
                            HostName = statusObj["HostName"].StringValue,
                            ServerID = statusObj["ServerID"].StringValue,
                            TaskType = statusObj["TaskType"].StringValue,
                            TaskId = statusObj["TaskID"].StringValue,
                            TaskStatus = statusObj["TaskStatus"].StringValue,
                            StatusMessage = statusObj["StatusMessage"].StringValue,
                            ErrorDetails = statusObj["ErrorDetails"].StringValue,
                            ExtraData = statusObj["ExtraData"].StringValue,
                            StartDateTime = DateTime.Parse(statusObj["StartTaskTime"].StringValue),
                            EndDateTime = DateTime.Parse(statusObj["EndTaskTime"].StringValue)
                        };

                        if (tasksList == null)
                        {
                            tasksList = new List<ConfigurationTaskStatus>();
                        }

                        tasksList.Add(taskStatus);
                    }
                    // Sorting happens only after every record has been read successfully.
                    tasksList = tasksList.OrderByDescending(task => task.StartDateTime).ToList();
                }
            }
            catch (SmsException ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("SMS Exception while getting List of all Tasks :" + ex.Details, ex);
            }
            catch (Exception ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while getting List of all Tasks ", ex);
            }
            return tasksList;
        }

        /// <summary>
        /// Delete Task based on Task Id
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        public bool DeleteConfigurationTask(string taskId)
        {
            // Deletes both the configuration task and its status record for the same ID; true when
            // either delete ran.
            bool result = false;
            try
            {
                IResultObject obj = GetConfigurationTaskObject(taskId);
                if (obj != null)
                {
                    foreach (IResultObject confTask in obj)
                    {
                        confTask.Delete();
                        result = true;
                        break;
                    }
                }

                // The status record is looked up even when no configuration task was found.
                obj = GetTaskStatusObject(taskId);
                if (obj != null)
                {
                    foreach (IResultObject taskStatus in obj)
                    {
                        taskStatus.Delete();
                        result = true;
                        break;
                    }
                }      
            }
            catch(SmsException ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while deleting SMS_CalranexImcConfigurationTask object" + ex.Details, ex);
            }
            return result;
        }

        /// <summary>
        /// Check to see if there is already a task in "RUNNING" or "WAITING" 
        /// state in SCCM for this specific server.
        /// </summary>
        /// <param name="ServerId">machine net bios name for which the check has to be made</param>
        /// <returns>true if there is even one existing task</returns>
        public bool IsTaskRunningOnServer(string ServerId)
        {
            // True when any status record for this ServerID is in one of the four listed states;
            // ServerID holds the ResourceId that UpdateTaskStatus stored.
            string query;
            IResultObject results;
            try
            {
                // The states are compared as literal text, so a status stored with different
                // spelling or case is treated as not running.
                query = string.Format("Select * From SMS_CalranexImcTaskStatus Where ServerID = '{0}' and (TaskStatus = 'Running' or TaskStatus = 'Waiting' or TaskStatus = 'InProgress' or TaskStatus = 'ClaimedForConfiguration')", EscapeWqlValue(ServerId));
                results = wqlConnection.QueryProcessor.ExecuteQuery(query);
                if (results != null)
                {
                    int i = 0;
                    // Rows are only counted; their contents are not read.
                    foreach (IResultObject taskObj in results)
                    {
                        i++;
                    }
                    if (i > 0)
                    {
                        return true;
                    }
                }
            }
            catch (SmsException ex)
            {
                // A provider error is logged and the method reports false, the same as no running
                // task.
                GARVILIAApplicationLogger.Instance.LogError("Exception while checking for any running or waiting tasks in SMS_CalranexImcTaskStatus object" + ex.Details, ex);
            }
            return false;
        }

        #endregion
    }
}
