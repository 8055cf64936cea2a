using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using Microsoft.ConfigurationManagement.AdminConsole.OsdCommon;
using Microsoft.ConfigurationManagement.AdminConsole.TaskSequenceEditor;
using System.Text;

namespace Microsoft.ConfigurationManagement.IntegrationDevelopmentKit
{
    /// <summary>
    /// Provides functions to use when accessing and manipulating task sequences in SCCM 2012 R2
    /// </summary>
    public partial class IntegrationKitUtilities
    {
        #region Utility Methods

        /// <summary>
        /// Gets the subkey names of the supplied registry name and provides the resulting list of subkeys in the
        /// supplied list reference
        /// </summary>
        /// <param name="hive">The registry hive in which to search (UIntPtr)</param>
        /// <param name="keyName">The registry key for which to search</param>
        /// <param name="is64Bit">Predicate which determines whether to search the 32-bit or 64-bit registry view.</param>
        /// <param name="subkeys">A list which will contain the subkeys, if found</param>
        /// <returns>
        /// 1. System.Int32 - Result code of the operation. O for successful, or a nonzero error code defined in Winerror.h if failed.
        /// 2. A list of string(s) containing the subkey names of the supplied registry key is provided in the supplied reference list.
        /// </returns>
        public static int GetRegistrySubKeys(UIntPtr hive, string keyName, bool is64Bit, out List<string> subkeys)
        {
            // Validate arguments passed to the method
            if (hive == UIntPtr.Zero)
            {
                throw new ArgumentNullException("hiveName");
            }
            if (String.IsNullOrEmpty(keyName))
            {
                throw new ArgumentNullException("keyName");
            }

            subkeys = new List<string>();

            UIntPtr hKey = UIntPtr.Zero;
            LogLine(LogFile, "GetRegistrySubKeys: Searching for key: " + keyName, DebugEnabled);
            LogLine(LogFile, "GetRegistrySubKeys: Is64bit = " + is64Bit, DebugEnabled);

            try
            {
                // Define the registry access type
                RegistryKeyAccess accessType = RegistryKeyAccess.AllAccess;
                if (is64Bit)
                {
                    LogLine(LogFile, "GetRegistrySubKeys: Access type is RegistryKeyAccess.AllAccess | RegistryKeyAccess.KEY_WOW64_64KEY", DebugEnabled);
                    accessType = RegistryKeyAccess.AllAccess | RegistryKeyAccess.KEY_WOW64_64KEY;
                }
                else
                {
                    LogLine(LogFile, "GetRegistrySubKeys: Access type is RegistryKeyAccess.AllAccess | RegistryKeyAccess.KEY_WOW64_32KEY", DebugEnabled);
                    accessType = RegistryKeyAccess.AllAccess | RegistryKeyAccess.KEY_WOW64_32KEY;
                }

                // First open the registry key
                int RetCode = RegOpenKeyEx(hive, keyName, 0, accessType, ref hKey);
                LogLine(LogFile, "GetRegistrySubKeys: RegOpenKeyEx Result code = " + RetCode, DebugEnabled);
                if (RetCode != 0)
                {
                    // error occurred or key not found
                    LogLine(LogFile, "GetRegistrySubKeys: Registry key not found!", DebugEnabled);
                    return RetCode;
                }

                int Index = 0;
                StringBuilder SubKey; // Required by RegEnumKeyEx
                StringBuilder Class; // Required by RegEnumKeyEx
                int SubKeyLength = 0; // Required by RegEnumKeyEx
                int ClassLength = 0; // Required by RegEnumKeyEx
                long LastWriteTime; // Required by RegEnumKeyEx
                string KeyToAdd = string.Empty;

                if (hKey != UIntPtr.Zero)
                {
                    LogLine(LogFile, "GetRegistrySubKeys: Querying for subkeys", DebugEnabled);

                    Index = 0;
                    SubKey = new StringBuilder(255);
                    Class = new StringBuilder(255);
                    SubKeyLength = 255;
                    ClassLength = 260;

                    // First query with index 0 to see if we have more than one subkey
                    RetCode = RegEnumKeyEx(hKey, Index, SubKey, ref SubKeyLength, 0, Class, ref ClassLength, out LastWriteTime);
                    if (RetCode == ERROR_SUCCESS)
                    {
                        // Success, the first subkey was found, add it
                        LogLine(LogFile, "GetRegistrySubKeys: RegEnumKeyEx return code is ERROR_SUCCESS (" + RetCode + ")", DebugEnabled);
                        LogLine(LogFile, "GetRegistrySubKeys: First subkey found.", DebugEnabled);
                        if (SubKeyLength > 0)
                        {
                            KeyToAdd = SubKey.ToString();
                            LogLine(LogFile, "GetRegistrySubKeys: Adding subkey to list : " + KeyToAdd, DebugEnabled);
                            subkeys.Add(KeyToAdd);

                            // Debug
                            LogLine(LogFile, "GetRegistrySubKeys: Subkeys list contains " + subkeys.Count + " values.", DebugEnabled);
                        }
                        else
                        {
                            LogLine(LogFile, "GetRegistrySubKeys: ERROR - Subkey found but length returned was 0", DebugEnabled);
                        }

                        // Query for the item at the next index
                        SubKeyLength = 255;
                        ClassLength = 260;
                        Index++;
                        RetCode = RegEnumKeyEx(hKey, Index, SubKey, ref SubKeyLength, 0, Class, ref ClassLength, out LastWriteTime);
                    }

                    // Loop through with inner function until end of subkeys
                    while (RetCode == ERROR_SUCCESS || RetCode == ERROR_MORE_DATA)
                    {
                        LogLine(LogFile, "GetRegistrySubKeys: RegEnumKeyEx return code is ERROR_SUCCESS or ERROR_MORE_DATA (" + RetCode + ")", DebugEnabled);
                        LogLine(LogFile, "GetRegistrySubKeys: Current Index: " + Index, DebugEnabled);

                        // Add the subkey to the list
                        if (SubKeyLength > 0)
                        {
                            KeyToAdd = SubKey.ToString();
                            LogLine(LogFile, "GetRegistrySubKeys: Adding subkey to list : " + KeyToAdd, DebugEnabled);
                            subkeys.Add(KeyToAdd);

                            // Debug
                            LogLine(LogFile, "GetRegistrySubKeys: Subkeys list contains " + subkeys.Count + " values.", DebugEnabled);
                        }
                        else
                        {
                            LogLine(LogFile, "GetRegistrySubKeys: Subkey found but length returned was 0", DebugEnabled);
                        }

                        // Query for the item at the next index to see if once exists
                        // Reset the subkeylength and increment the index
                        SubKeyLength = 255;
                        ClassLength = 260;
                        Index++;

                        LogLine(LogFile, "GetRegistrySubKeys: Querying for additional subkeys", DebugEnabled);

                        RetCode = RegEnumKeyEx(hKey, Index, SubKey, ref SubKeyLength, 0, Class, ref ClassLength, out LastWriteTime);
                    }

                    // Did it return the correct value? -- Report status
                    if (RetCode == ERROR_NO_MORE_ITEMS)
                    {
                        LogLine(LogFile, "GetRegistrySubKeys: Return code was ERROR_NO_MORE_ITEMS (" + RetCode + ")", DebugEnabled);
                    }
                    else
                    {
                        LogLine(LogFile, "GetRegistrySubKeys: ERROR: Return code at end of loop = " + RetCode, DebugEnabled);
                    }
                    LogLine(LogFile, "GetRegistrySubKeys: Done reading subkeys", DebugEnabled);


                    // Check for Subkeys == zero
                    if (subkeys != null && subkeys.Count > 0)
                    {
                        LogLine(LogFile, "GetRegistrySubKeys: Final count of subkeys = " + subkeys.Count, DebugEnabled);
                        return ERROR_SUCCESS;
                    }
                    else
                    {
                        LogLine(LogFile, "GetRegistrySubKeys: No subkeys found for the target registry key!", DebugEnabled);
                        return 1; // Unknown error
                    }
                }
                else
                {
                    LogLine(LogFile, "GetRegistrySubKeys: ERROR - Handle to registry key is invalid!", DebugEnabled);
                    return 1; // Unknown error
                }

            }
            catch (Exception ex)
            {
                LogLine(LogFile, "GetRegistrySubKeys: Exception occurred trying to access the registry subkeys for: " + keyName, DebugEnabled);
                LogLine(LogFile, "GetRegistrySubKeys: Exception info: " + ex.StackTrace + "\n" + ex.InnerException, DebugEnabled);
                return 1; // Unknown error
            }
            finally
            {
                if (hKey != UIntPtr.Zero)
                {
                    RegCloseKey(hKey);
                }
            }
        }

        /// <summary>
        /// Gets the result of retrieving the specified string registry value and provides the resulting value in the supplied string reference.
        /// </summary>
        /// <param name="hive">The registry hive in which to search (UIntPtr)</param>
        /// <param name="keyName">The registry key for which to search</param>
        /// <param name="valueName">The name of the registry value for which to search</param>
        /// <param name="is64Bit">Predicate which determines whether to search the 32-bit or 64-bit registry view.</param>
        /// <param name="stringResult">A Reference to a string which will contain the text value of the registry query, if found.</param>
        /// <returns>
        /// 1. System.Int32 - Result code of the operation. O for successful, or a nonzero error code defined in Winerror.h if failed.
        /// 2. A string containing the result of GetRegistryStringValue is provideds in the reference string of the method signature.
        /// </returns>
        public static int GetRegistryStringValue(UIntPtr hive, string keyName, string valueName, bool is64Bit, ref string stringResult)
        {

            UIntPtr hKey = UIntPtr.Zero;
            LogLine(LogFile, "GetRegistryStringValue: Searching for key: " + keyName, DebugEnabled);
            LogLine(LogFile, "GetRegistryStringValue: Is64bit = " + is64Bit, DebugEnabled);

            try
            {
                // Define the registry access type
                RegistryKeyAccess accessType = RegistryKeyAccess.AllAccess;
                if (is64Bit)
                {
                    LogLine(LogFile, "GetRegistryStringValue: Access type is RegistryKeyAccess.AllAccess | RegistryKeyAccess.KEY_WOW64_64KEY", DebugEnabled);
                    accessType = RegistryKeyAccess.AllAccess | RegistryKeyAccess.KEY_WOW64_64KEY;
                }
                else
                {
                    LogLine(LogFile, "GetRegistryStringValue: Access type is RegistryKeyAccess.AllAccess | RegistryKeyAccess.KEY_WOW64_32KEY", DebugEnabled);
                    accessType = RegistryKeyAccess.AllAccess | RegistryKeyAccess.KEY_WOW64_32KEY;
                }

                // Open the registry key
                int RetCode = RegOpenKeyEx(hive, keyName, 0, accessType, ref hKey);
                LogLine(LogFile, "GetRegistryStringValue: RegOpenKeyEx Result code = " + RetCode, DebugEnabled);
                if (RetCode == ERROR_SUCCESS || RetCode == 2)
                {
                    if (hKey != UIntPtr.Zero)
                    {
                        LogLine(LogFile, "GetRegistryStringValue: Querying for value of '" + valueName + "'", DebugEnabled);

                        StringBuilder Data = new StringBuilder(16383);
                        int dataAllocated = 16383;
                        RegistryKeyType keyType = RegistryKeyType.String;

                        RetCode = RegQueryStringValueEx(hKey, valueName, IntPtr.Zero, ref keyType, Data, ref dataAllocated);

                        if (RetCode != 0)
                        {
                            LogLine(LogFile, "GetRegistryStringValue: ERROR - RegQueryValueEx return code was : " + RetCode, DebugEnabled);
                            return RetCode;
                        }
                        else
                        {
                            // success
                            stringResult = Data.ToString();
                            LogLine(LogFile, "GetRegistryStringValue: Value found : '" + stringResult + "'", DebugEnabled);
                            return ERROR_SUCCESS;
                        }
                    }
                    else
                    {
                        return 1; // Unknown error
                    }
                }
                else
                {
                    LogLine(LogFile, "GetRegistryStringValue: Registry key not found!", DebugEnabled);
                    return RetCode;
                }
            }
            catch (Exception ex)
            {
                LogLine(LogFile, "GetRegistryStringValue: Exception occurred trying to access the registry key: " + keyName + @"\" + valueName, DebugEnabled);
                LogLine(LogFile, "GetRegistryStringValue: Exception info: " + ex.StackTrace + "\n" + ex.InnerException, DebugEnabled);
                return 1; // Unknown error
            }
            finally
            {
                if (hKey != UIntPtr.Zero)
                {
                    RegCloseKey(hKey);
                }
            }
        }

        /// <summary>
        /// Gets the result of retrieving the specified dword registry value and provides the resulting value in the supplied int reference.
        /// </summary>
        /// <param name="hive">The registry hive in which to search (UIntPtr)</param>
        /// <param name="keyName">The registry key for which to search</param>
        /// <param name="valueName">The name of the registry value for which to search</param>
        /// <param name="is64Bit">Predicate which determines whether to search the 32-bit or 64-bit registry view.</param>
        /// <param name="dwordResult">A Reference to an int which will contain result of the registry query, if found.</param>
        /// <returns>
        /// 1. System.Int32 - Result code of the operation. O for successful, or a nonzero error code defined in Winerror.h if failed.
        /// 2. A dword containing the result of GetRegistryDwordValue is provided in the int reference of the method signature.
        /// </returns>
        public static int GetRegistryDwordValue(UIntPtr hive, string keyName, string valueName, bool is64Bit, ref int dwordResult)
        {
            UIntPtr hKey = UIntPtr.Zero;
            LogLine(LogFile, "GetRegistryDwordValue: Searching for key: " + keyName, DebugEnabled);
            LogLine(LogFile, "GetRegistryDwordValue: Is64bit = " + is64Bit, DebugEnabled);

            try
            {
                // Define the registry access type
                RegistryKeyAccess accessType = RegistryKeyAccess.AllAccess;
                if (is64Bit)
                {
                    LogLine(LogFile, "GetRegistryDwordValue: Access type is RegistryKeyAccess.AllAccess | RegistryKeyAccess.KEY_WOW64_64KEY", DebugEnabled);
                    accessType = RegistryKeyAccess.AllAccess | RegistryKeyAccess.KEY_WOW64_64KEY;
                }
                else
                {
                    LogLine(LogFile, "GetRegistryDwordValue: Access type is RegistryKeyAccess.AllAccess | RegistryKeyAccess.KEY_WOW64_32KEY", DebugEnabled);
                    accessType = RegistryKeyAccess.AllAccess | RegistryKeyAccess.KEY_WOW64_32KEY;
                }

                // Open the registry key
                int RetCode = RegOpenKeyEx(hive, keyName, 0, accessType, ref hKey);
                LogLine(LogFile, "GetRegistryDwordValue: RegOpenKeyEx Result code = " + RetCode, DebugEnabled);
                if (RetCode == ERROR_SUCCESS || RetCode == 2)
                {
                    if (hKey != UIntPtr.Zero)
                    {
                        LogLine(LogFile, "GetRegistryDwordValue: Querying for value of '" + valueName + "'", DebugEnabled);

                        UInt32 dword = 0;
                        int dataAllocated = sizeof(UInt32);
                        RegistryKeyType keyType = RegistryKeyType.String;
                        RetCode = RegQueryDwordValueEx(hKey, valueName, IntPtr.Zero, ref keyType, ref dword, ref dataAllocated);

                        if (RetCode != 0)
                        {
                            LogLine(LogFile, "GetRegistryDwordValue: ERROR - RegQueryValueEx return code was : " + RetCode, DebugEnabled);
                            return RetCode;
                        }
                        else
                        {
                            // success
                            dwordResult = (int)dword;
                            LogLine(LogFile, "GetRegistryDwordValue: Value found : '" + dwordResult + "'", DebugEnabled);
                            return ERROR_SUCCESS;
                        }
                    }
                    else
                    {
                        return 1; // Unknown error
                    }
                }
                else
                {
                    LogLine(LogFile, "GetRegistryDwordValue: Registry key not found!", DebugEnabled);
                    return RetCode;
                }
            }
            catch (Exception ex)
            {
                LogLine(LogFile, "GetRegistryDwordValue: Exception occurred trying to access the registry key: " + keyName + @"\" + valueName, DebugEnabled);
                LogLine(LogFile, "GetRegistryDwordValue: Exception info: " + ex.StackTrace + "\n" + ex.InnerException, DebugEnabled);
                return 1; // Unknown error
            }
            finally
            {
                if (hKey != UIntPtr.Zero)
                {
                    RegCloseKey(hKey);
                }
            }
        }

        /// <summary>
        /// Creates an empty task sequence
        /// </summary>
        /// <param name="connection">A valid SCCM connection manager instance</param>
        /// <returns>
        /// A Task Sequence instance.
        /// </returns>
        public static IResultObject CreateTaskSequence(WqlConnectionManager connection)
        {
            try
            {
                if (connection == null)
                {
                    throw new ArgumentNullException("connection");
                }

                IResultObject retVal = connection.CreateInstance("SMS_TaskSequence");

                if (null == retVal || string.Compare(retVal.ObjectClass, "SMS_TaskSequence", StringComparison.OrdinalIgnoreCase) != 0)
                {
                    throw new Exception(Microsoft.ConfigurationManagement.IntegrationDevelopmentKit.Properties.Resources.Exception_CreatingSMS_TaskSequence_Instance);
                }

                return retVal;
            }
            catch (Exception ex)
            {
                throw new Exception(Microsoft.ConfigurationManagement.IntegrationDevelopmentKit.Properties.Resources.Exception_CreatingSMS_TaskSequence_Instance, ex.InnerException);
            }
        }

        /// <summary>
        /// Creates a task sequence from an XML input [XmlDocument]
        /// </summary>
        /// <param name="connection">A valid SCCM connection manager instance</param>
        /// <param name="xmlImport">A valid XmlDocument containing task sequence information</param>
        /// <returns>
        /// 1. A Task Sequence SMS_TaskSequence instance;
        /// 2. null if no items were returned from the import.
        /// </returns>
        public static IResultObject CreateTaskSequenceFromXml(WqlConnectionManager connection, XmlDocument xmlImport)
        {
            try
            {
                if (connection == null)
                {
                    throw new ArgumentNullException("connection");
                }

                if (xmlImport == null)
                {
                    throw new ArgumentNullException("xmlImport");
                }

                // Check whether we have a valid sequence
                XmlNode xmlSequence = GetXmlNode(xmlImport, "//sequence");
                if (xmlSequence == null)
                {
                    // Fail
                    MessageBox.Show(Microsoft.ConfigurationManagement.IntegrationDevelopmentKit.Properties.Resources.Error_TaskSequenceXmlInvalid);
                    IntegrationKitUtilities.LogLine(LogFile, Microsoft.ConfigurationManagement.IntegrationDevelopmentKit.Properties.Resources.Error_TaskSequenceXmlInvalid, DebugEnabled);
                    return null;
                }

                // Extract and verify it's a sequence check passed - convert to text
                string xmlSequenceText = xmlSequence.OuterXml;
                if (string.IsNullOrEmpty(xmlSequenceText))
                {
                    // Fail
                    MessageBox.Show(Microsoft.ConfigurationManagement.IntegrationDevelopmentKit.Properties.Resources.Error_FailedToImportTaskSequenceXml);
                    IntegrationKitUtilities.LogLine(LogFile, Microsoft.ConfigurationManagement.IntegrationDevelopmentKit.Properties.Resources.Error_FailedToImportTaskSequenceXml, DebugEnabled);
                    return null;
                }

                // Retrieve the resulting object
                IResultObject TaskSequenceLoadFromXmlResult = null;

                // Construct arguments for calling the LoadFromXml method of SMS_TaskSequence object
                Dictionary<string, object> mTaskSeqInArgs = new Dictionary<string, object>();
                mTaskSeqInArgs.Add("Xml", xmlSequenceText);

                // Execute the method on the provider
                IResultObject returnData = connection.ExecuteMethod("SMS_TaskSequence", "LoadFromXml", mTaskSeqInArgs);
                if (null == returnData || string.Compare(returnData.ObjectClass, "__PARAMETERS", StringComparison.OrdinalIgnoreCase) != 0)
                {
                    //Failed
                    MessageBox.Show(Microsoft.ConfigurationManagement.IntegrationDevelopmentKit.Properties.Resources.Error_FailedToImportTaskSequenceXml);
                    IntegrationKitUtilities.LogLine(LogFile,Microsoft.ConfigurationManagement.IntegrationDevelopmentKit.Properties.Resources.Error_FailedToImportTaskSequenceXml, DebugEnabled);
                    return null;
                }

                // Get the created Task Sequence instance
                TaskSequenceLoadFromXmlResult = returnData.GetSingleItem("ReturnValue");
                if (null == TaskSequenceLoadFromXmlResult || string.Compare(TaskSequenceLoadFromXmlResult.ObjectClass, "SMS_TaskSequence", StringComparison.OrdinalIgnoreCase) != 0)
                {
                    //Failed
                    MessageBox.Show(Microsoft.ConfigurationManagement.IntegrationDevelopmentKit.Properties.Resources.Error_FailedToImportTaskSequenceXml);
                    IntegrationKitUtilities.LogLine(LogFile, Microsoft.ConfigurationManagement.IntegrationDevelopmentKit.Properties.Resources.Error_FailedToImportTaskSequenceXml, DebugEnabled);
                    return null;
                }

                // Return
                return TaskSequenceLoadFromXmlResult;

            }
            catch (Exception ex)
            {
                MessageBox.Show(Microsoft.ConfigurationManagement.IntegrationDevelopmentKit.Properties.Resources.Error_FailedToImportTaskSequenceXml);
                LogException(LogFile, ex);
                return null;
            }
        }

        /// <summary>
        /// Creates a TaskSequencePackage object from the provided WqlConnectionManager
        /// </summary>
        /// <param name="connection">A valid SCCM connection manager instance</param>
        /// <returns>
        /// 1. null for a failure to create an instance of SMS_TaskSequencePackage
        /// 2. A new instance of SMS_TaskSequencePackage with name set to "New task sequence package"
        /// </returns>
        public static IResultObject CreateTaskSequencePackage(WqlConnectionManager connection)
        {
            try
            {
                #region Validate input

                if (connection == null)
                {
                    throw new ArgumentNullException("connection");
                }

                #endregion

                IResultObject retVal = connection.CreateInstance("SMS_TaskSequencePackage");

                if (null == retVal || string.Compare(retVal.ObjectClass, "SMS_TaskSequencePackage", StringComparison.OrdinalIgnoreCase) != 0)
                {
                    MessageBox.Show("CreateTaskSequencePackage: Unable to create an instance of SMS_TaskSequencePackage.");
                    return null;
                }

                retVal["Name"].StringValue = "New task sequence package";

                return retVal;
            }
            catch (SmsException ex)
            {
                IntegrationKitUtilities.LogLine(LogFile, "Failed to create Task Sequence: " + ex.Message, DebugEnabled);
                IntegrationKitUtilities.LogException(LogFile, ex);
                return null;
            }
        }

        /// <summary>
        /// Adds a task sequence object to a provided task sequence package object and 
        /// returns a new task sequence package object.
        /// </summary>
        /// <param name="connection">A valid SCCM connection manager instance</param>
        /// <param name="taskSequencePackage">A task sequence package object</param>
        /// <param name="taskSequence">A task sequence object</param>
        /// <returns>
        /// 1. Null if failed to add the task sequence to the taskSequencePackage object
        /// 2. An unsaved SMS_TaskSequencePackage instance from which can be used to create a new SMS package
        /// </returns>
        public static IResultObject AddTaskSequenceToPackage(WqlConnectionManager connection, IResultObject taskSequencePackage, IResultObject taskSequence)
        {
            try
            {
                //Dictionary to hold the input parameters used to call the method
                Dictionary<string, object> TaskSeqPackInArgs = new Dictionary<string, object>();

                //Initialize the input arguments with the given Task Sequence and Task Sequence Package
                TaskSeqPackInArgs.Add("TaskSequence", taskSequence);
                TaskSeqPackInArgs.Add("TaskSequencePackage", taskSequencePackage);

                //Execute the SetSequence to set the ManifestSchemaVersion in TS package
                IResultObject mSettaskSeqManiRes = connection.ExecuteMethod("SMS_TaskSequencePackage", "SetSequence", TaskSeqPackInArgs);
                // Dispose of the task sequence
                    taskSequence.Dispose();
                if (mSettaskSeqManiRes == null || mSettaskSeqManiRes["ReturnValue"].IntegerValue != 0)
                {
                    MessageBox.Show("CreateTaskSequencePackage: Setting the sequence in the package returned null.");
                    return null;
                }

                // Extract and retrieve the saved task sequence package object from the returnvalue
                string taskSequencePackagePath = string.Empty;
                if (mSettaskSeqManiRes["SavedTaskSequencePackagePath"].ObjectValue != null)
                {
                    taskSequencePackagePath = mSettaskSeqManiRes["SavedTaskSequencePackagePath"].StringValue;
                }
                if (string.IsNullOrEmpty(taskSequencePackagePath))
                {
                    MessageBox.Show("CreateTaskSequencePackage: Setting the sequence in the package returned null.");
                    return null;
                }

                IResultObject taskSequencePackageInstance = connection.GetInstance(taskSequencePackagePath);

                if (taskSequencePackageInstance == null || string.Compare(taskSequencePackageInstance.ObjectClass, "SMS_TaskSequencePackage", StringComparison.OrdinalIgnoreCase) != 0)
                {
                    return null;
                }

                return taskSequencePackageInstance;
            }
            catch (Exception ex)
            {
                LogException(LogFile, ex);
                return null;
            }
        }

        /// <summary>
        /// Gets the TaskSequence object currently open in the provided TaskSequenceEditorDialog editor
        /// and also provides a reference to the TaskSequencePackage object from which the task sequence
        /// originated by reference.
        /// </summary>
        /// <param name="conn">A valid SCCM connection manager instance</param>
        /// <param name="editor">A TaskSequenceEditorDialog which has an open task sequence for editing</param>
        /// <param name="parentNode">The parent node of the task sequence which is being edited.</param>
        /// <param name="taskSequencePackage">A reference to a TaskSequencePackage which will contain the TaskSequencePackage of the open task sequence</param>
        /// <returns></returns>
        public static IResultObject GetTaskSequenceOpenInEditor(WqlConnectionManager conn, TaskSequenceEditorDialog editor, SmsTreeNode parentNode, out IResultObject taskSequencePackage)
        {
            #region Validate arguments

            ArgumentNotNull(editor, "editor");
            ArgumentNotNull(conn, "conn");
            ArgumentNotNull(parentNode, "parentNode");

            #endregion

            try
            {
                // Get the name of the task sequence from the editor Name field
                String taskSequenceName = editor.Text.Trim();

                #region Get packages with same name

                // Retrieve all tasksequencepackages (Default)
                List<IResultObject> allTaskSeqPackages = new List<IResultObject>();
                allTaskSeqPackages = GetAllPackagesByType(conn, IntegrationKitUtilities.PackageType.TaskSequencePackage);

                // Declare the task sequence which will be returned
                IResultObject retVal = null;
                IResultObject retValTS = null;

                // See if any exist
                if (allTaskSeqPackages != null)
                {
                    string tLargestName = string.Empty;
                    // Cycle through retrieved packages to identify any that match the desired criteria
                    foreach (IResultObject taskSeqPackage in allTaskSeqPackages)
                    {
                        //Get the Task Sequence Name
                        string tName = GetROStringProperty(taskSeqPackage, "Name");
                        // see if we have a Name with our Task Sequence
                        if (string.IsNullOrEmpty(tName) == false)
                        {
                            if (taskSequenceName.StartsWith(tName, StringComparison.CurrentCultureIgnoreCase))
                            {
                                // Show the package is logically a child of the clicked folder and related samely
                                if (TaskSequencesAreEqual(taskSeqPackage, parentNode))
                                {
                                    if (retVal == null)
                                    {
                                        retVal = taskSeqPackage;
                                        tLargestName = tName;
                                    }
                                    else
                                    {
                                        if (tName.Length > tLargestName.Length)
                                        {
                                            retVal = taskSeqPackage;
                                            tLargestName = tName;
                                        }
                                        else if (tName.Length == tLargestName.Length)
                                        {
                                            //Warn if the name lengths are the same
                                            MessageBox.Show(Microsoft.ConfigurationManagement.IntegrationDevelopmentKit.Properties.Resources.Error_MultipleTaskSequencesByThisName);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // We found a task sequence package with the same name
                    if (retVal != null)
                    {
                        taskSequencePackage = retVal;

                        //Get the task sequence from the package
                        retValTS = GetTaskSequenceFromTSPackage(conn, taskSequencePackage);
                        return retValTS;
                    }
                    else
                    {
                        taskSequencePackage = null;
                        return null;
                    }
                }
                else
                {
                    // No packages with this name found - return null
                    taskSequencePackage = null;
                    return null;
                }
                #endregion Get packages with same name
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                taskSequencePackage = null;
                return null;
            }
        }

        /// <summary>
        /// Create a task sequence group class instance which will remain in memory for modification, 
        /// but not commited to database until using the SaveTaskSequence method
        /// </summary>
        /// <param name="connection">A valid SCCM connection manager instance</param>
        /// <param name="groupName">Name of the group</param>
        /// <param name="groupDesc">Description of the group</param>
        /// <param name="enabled">Predicate setting whether to enable the group</param>
        /// <param name="continueOnError">Predicate specifying whether to continue if the group has
        /// an error occurrance while executing.</param>
        /// <returns>
        /// 1. Null for exception
        /// 2. SMS_TaskSequence_Group instance
        /// </returns>
        public static IResultObject CreateTaskSequenceGroup(WqlConnectionManager connection, string groupName, string groupDesc, bool enabled, bool continueOnError)
        {
            try
            {
                // Get sequence group class instance
                IResultObject newGroup = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_Group");

                // Set properties on group class object
                newGroup["Name"].StringValue = groupName;
                newGroup["Description"].StringValue = groupDesc;
                newGroup["Enabled"].BooleanValue = enabled;
                newGroup["ContinueOnError"].BooleanValue = continueOnError;

                return newGroup;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Exception occurred while trying to create the group!\n" + ex.Message);
                LogException(LogFile, ex);
                return null;
            }
        }

        /// <summary>
        /// Get a join expression object to "wrap" one or more expressions using a "Join" type of
        /// ( ALL / ANY / NONE ).
        /// </summary>
        /// <param name="connection">A valid SCCM connection manager instance</param>
        /// <param name="ro">Task Sequence object (SMS_TaskSequence)</param>
        /// <param name="joinType">Join type. valid values = [Any/All/None]</param>
        /// <param name="firstExpression">First expression, Valid range = [0 - n] Where n = total task sequences - 1</param>
        /// <param name="lastExpression">Last expression, Valid range = [1 - n + 1] Where n = total task sequences</param>
        /// <returns>a modified Task Sequence object (SMS_TaskSequence) instance, or null.</returns>
        public static IResultObject JoinTaskSequenceConditionExpressions(WqlConnectionManager connection, IResultObject ro, string joinType, int firstExpression, int lastExpression)
        {
            try
            {
                IResultObject conditionRO = null;

                //First check if ro has condition entry. If ro["condition"] is null, Nothing to be done, return ro.
                if (ro["Condition"].ObjectValue == null)
                {
                    return ro;
                }

                //Proceed to change the join of the conditional expression
                conditionRO = ro.GetSingleItem("Condition");
                List<IResultObject> operands = conditionRO.GetArrayItems("Operands");

                //check firstExpression and lastExpression
                if (operands.Count >= lastExpression + 1)
                {
                    //Proceed
                    //create a join expression, then move operands from firstexpression to lastexpression into the childexpresions in the join expression

                    IResultObject joinNode = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_ConditionOperator");

                    //Create list containing objects to be moved
                    List<IResultObject> operandsToMove = operands.GetRange(firstExpression, (lastExpression + 1 - firstExpression));

                    // delete the first few operands
                    operands.RemoveRange(firstExpression, (lastExpression + 1 - firstExpression));
                    //now set the first few operands's children to the list
                    joinNode.SetArrayItems("Operands", operandsToMove);
                    //set operatortype
                    joinNode["OperatorType"].StringValue = joinType;
                    //add the joinnode to the operands list
                    operands.Add(joinNode);
                    conditionRO.SetArrayItems("Operands", operands);
                    ro.SetSingleItem("Condition", conditionRO);
                }
                else
                {
                    //Cannot proceed
                    System.Windows.Forms.MessageBox.Show("Error during JoinTaskSequenceConditionExpressions: last expression > number of operands");
                }
                return ro;
            }

            catch (Exception ex)
            {
                LogException(LogFile, ex);
                return null;
            }
        }

        /// <summary>
        /// Simplifies the save process. Takes a task sequence and task sequence package, then 
        /// applies the task sequence to the package, and saves the package.
        /// The taskSequence object passed in needs to be a package that has been revised via SaveTaskSequence
        /// (and has the updated manifest schema version in the modified TS)
        /// </summary>
        /// <param name="connection">A valid SCCM connection manager instance</param>
        /// <param name="taskSequence">For existing packge, modified SMS_TaskSequence object (from SaveTaskSequence); for new packge, SMS_TaskSequence object (from CreateTaskSequence)</param>
        /// <param name="taskSequencePackage">For existing packge, original SMS_TaskSequencePackage object (from GetTaskSequence); 
        ///                                                          for new packge, empty SMS_TaskSequencePackage object (from CreateTS)</param>
        /// <returns>
        /// 1. Null for saving failure
        /// 2. Original SCCM 'WMI' TS package (type T.S. Package) for saving success
        /// </returns>
        public static IResultObject SaveTaskSequenceToPackage(WqlConnectionManager connection, IResultObject taskSequence, IResultObject taskSequencePackage)
        {
            try
            {
                #region Apply to WMI TS-Package

                //Dictionary to hold the input parameters used to call the method
                Dictionary<string, object> TaskSeqPackInArgs = new Dictionary<string, object>();

                //Initialize the input arguments with the given Task Sequence and Task Sequence Package
                TaskSeqPackInArgs.Add("TaskSequence", taskSequence);
                TaskSeqPackInArgs.Add("TaskSequencePackage", taskSequencePackage);

                //Execute the SetSequence to set the ManifestSchemaVersion in TS package
                IResultObject mSettaskSeqManiRes = connection.ExecuteMethod("SMS_TaskSequencePackage", "SetSequence", TaskSeqPackInArgs);

                // Validate it worked
                if (mSettaskSeqManiRes == null || mSettaskSeqManiRes["ReturnValue"].IntegerValue != 0)
                {
                    MessageBox.Show("Error applying changes to task sequence! Error occurred at SetSequence.\n\n");
                    return null;
                }
                else
                {
                    return taskSequencePackage;
                }

                #endregion Apply to WMI TS-Package
            }
            catch (SmsException ex)
            {
                MessageBox.Show("Failed to save Task Sequence to package: " + ex.Message);
                LogException(LogFile, ex);
                return null;
            }
        }

        /// <summary>
        /// Exports the task sequence Sequence portion from the provided TaskSequencePackage to
        /// an XML document.
        /// </summary>
        /// <param name="connection">A valid SCCM connection manager instance</param>
        /// <param name="taskSequencePackage">TSPackage containing a 'sequence' for export</param>
        /// <returns>
        /// 1. Null for error
        /// 2. XMLDocument containing XML Sequence data for TaskSequencePackage
        /// </returns>
        public static XmlDocument ExportTaskSequenceXml(WqlConnectionManager connection, IResultObject taskSequencePackage)
        {
            try
            {
                #region Validate input

                if (connection == null)
                {
                    throw new ArgumentNullException("connection");
                }

                if (taskSequencePackage == null)
                {
                    throw new ArgumentNullException("taskSequencePackage");
                }

                #endregion Validate input

                #region Create a doc from the taskSequencePackage

                XmlDocument xmlTS = new XmlDocument();
                string sequenceText = GetROStringProperty(taskSequencePackage, "Sequence");

                if (string.IsNullOrEmpty(sequenceText))
                {
                    throw new ArgumentNullException("SMS_TaskSequencePackage.Sequence", "Property 'Sequence' was null.");
                }

                xmlTS.LoadXml(sequenceText);

                // Get only sequence node split out
                XmlNode xmlSequence = GetXmlNode(xmlTS, "//sequence");
                if (xmlSequence == null)
                {
                    MessageBox.Show(Microsoft.ConfigurationManagement.IntegrationDevelopmentKit.Properties.Resources.Error_FailedToExportTaskSequenceXml);
                    LogLine(LogFile, Microsoft.ConfigurationManagement.IntegrationDevelopmentKit.Properties.Resources.Error_FailedToExportTaskSequenceXml, DebugEnabled);
                    return null;
                }

                // return the Xml document of the object
                return xmlTS;

                #endregion Create a doc from the taskSequencePackage
            }
            catch (Exception ex)
            {
                MessageBox.Show(Microsoft.ConfigurationManagement.IntegrationDevelopmentKit.Properties.Resources.Error_FailedToExportTaskSequenceXml);
                LogException(LogFile, ex);
                return null;
            }
        }

        /// <summary>
        /// Identifies whether the supplied SCCM Provider result object (Task Sequence package) is
        /// the first of its kind to be found when searching for Task Sequence object's kind to be
        /// of type, namespace, or assembly name matching the supplied class name.
        /// </summary>
        /// <param name="connection">A valid SCCM connection manager instance</param>
        /// <param name="tsPackage">SCCM Provider result object (Task Sequence package) to search</param>
        /// <param name="actionClassFullName">Action class full name by which to search.</param>
        /// <param name="actionClassEndsWith">The (string) name of the task sequence action object by which to search.</param>
        /// <returns>
        /// 1. true - if the task sequence package is the only task sequence of its kind to be found
        /// 2. false - if a task sequence of its kind exists, or if an exception occurrs, or if a null task sequence package is supplied
        /// </returns>
        public static bool IsFirstActionTypeInSequence(WqlConnectionManager connection, IResultObject tsPackage, string actionClassFullName, string actionClassEndsWith)
        {
            if (string.IsNullOrEmpty(actionClassFullName) && string.IsNullOrEmpty(actionClassEndsWith))
            {
                throw new ArgumentException("Neither 'actionClass' string value was supplied");
            }
            if (tsPackage == null || string.Compare(tsPackage.ObjectClass, "SMS_TaskSequencePackage", StringComparison.OrdinalIgnoreCase) != 0)
            {
                MessageBox.Show(Microsoft.ConfigurationManagement.IntegrationDevelopmentKit.Properties.Resources.Error_TaskSequenceNameNotFound);
                return false;
            }
            int? valThatTellsQuantityOfActionTypePresentInTaskSequence = GetNumberOfTaskSequenceStepsOfType(connection, tsPackage, actionClassFullName, actionClassEndsWith);
            if (valThatTellsQuantityOfActionTypePresentInTaskSequence == null)
            {
                return false;
            }
            else if (valThatTellsQuantityOfActionTypePresentInTaskSequence == 0)// The step doesnt exist in the task sequence
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        public void EnumerateTaskSequencePackages(WqlConnectionManager connection)
        {
            try
            {
                IResultObject objCollection = ExecuteNullableQuery(
                    connection,
                    "select * from SMS_TaskSequencePackage");

                foreach (IResultObject objResult in objCollection)
                {
                    // Need to obtain the entire object - enumeration only returns the path
                    objResult.Get();

                    LogLine(LogFile, objResult["Name"].StringValue, DebugEnabled);
                    LogLine(LogFile, objResult["Sequence"].StringValue, DebugEnabled);
                }
            }
            catch (Exception ex)
            {
                LogException(LogFile, ex);
            }
        }
        #endregion
    }
}
