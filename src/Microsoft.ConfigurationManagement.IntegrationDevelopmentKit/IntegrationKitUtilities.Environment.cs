/*
 * Gives Configuration Manager integration code three kinds of support: Win32 registry calls
 * declared through P/Invoke with their status codes and limits, helpers that read and write typed
 * properties on IResultObject instances, and lookups that find packages by name or ID through WQL.
 * All helpers share the static log writer and debug flag, which every catch block hands to
 * LogException. Many helpers check their arguments and throw before entering a try block. After
 * that point, each failure is logged and turned into a default result (null, false, 0 or
 * DateTime.MinValue) instead of being thrown. The package lookups build a query text for each
 * package type, run it through ExecuteNullableQuery and then pick a row from the results. The XML
 * helpers store a document as its outer XML string and parse it back.
 */
namespace Microsoft.ConfigurationManagement.IntegrationDevelopmentKit
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Resources;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml;
    using Microsoft.ConfigurationManagement.AdminConsole;
    using Microsoft.ConfigurationManagement.AdminConsole.Schema;
    using Microsoft.ConfigurationManagement.DialogFramework;
    using Microsoft.ConfigurationManagement.ManagementProvider;
    using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
    using Microsoft.ConfigurationManagement.IntegrationDevelopmentKit.Properties;
    using System.Runtime.InteropServices;

    using nuint = System.UIntPtr;
    
    public partial class IntegrationKitUtilities
    {
        /// <summary>
        /// Win32 registry calls return these status codes directly rather than through the
        /// last-error value. ERROR_SUCCESS is 0. ERROR_NO_MORE_ITEMS (259) ends a RegEnumKeyEx loop
        /// once the index passes the last subkey. ERROR_MORE_DATA (234) means the buffer was too
        /// small and the size argument now holds the size needed.
        /// </summary>
        public const int ERROR_SUCCESS = 0;
        public const int ERROR_NO_MORE_ITEMS = 259;
        public const int ERROR_MORE_DATA = 234;

        /// <summary>
        /// OR this into samDesired to open the 64-bit registry view, even from a 32-bit process.
        /// </summary>
        public const UInt32 KEY_WOW64_64KEY = 0x0100;

        /// <summary>
        /// OR this into samDesired to open the 32-bit (WOW64) registry view, even from a 64-bit
        /// process.
        /// </summary>
        public const UInt32 KEY_WOW64_32KEY = 0x0200;

        /// <summary>
        /// Maximum length, in characters, of a registry key name, usable to size the name buffer
        /// and NameSize for RegEnumKeyEx.
        /// </summary>
        public const UInt32 MAX_REGISTRY_KEY_LENGTH = 255;

        /// <summary>
        /// Maximum length, in characters, of a registry value name.
        /// </summary>
        public const UInt32 MAX_REGISTRY_VALUE_LENGTH = 16383;
        /// <summary>
        /// Classic Windows path length limit in characters, including the terminating null.
        /// </summary>
        public const UInt32 MAX_PATH = 260;

        /// <summary>
        /// The integration content item is supported on WinPE and full OS.
        /// </summary>
        public const string SUPPORTED_OS_WINPE_AND_FULL_OS = "WinPEandFullOS";

        /// <summary>
        /// The integration content item is supported on WinPE.
        /// </summary>
        public const string SUPPORTED_OS_WINPE = "WinPE";

        /// <summary>
        /// The integration content item is supported on full OS.
        /// </summary>
        public const string SUPPORTED_OS_FULL_OS = "FullOS";

        /// <summary>
        /// Shared by every static helper below: LogException receives this writer, so assigning
        /// LogFile changes logging for all later calls in the process. It stays null until
        /// assigned.
        /// </summary>
        private static StreamWriter logFile = null;
        /// <summary>
        /// Passed to LogException only by the property-manager and XML helpers. The GetRO* helpers
        /// and GetNumberOfChildObjects use the two-argument LogException call without it.
        /// </summary>
        private static bool debugEnabled = false;

#region Environment API's
        /// <summary>
        /// Enumerates one subkey per call, so callers pass Index 0, 1, 2 and so on until the call
        /// returns ERROR_NO_MORE_ITEMS. NameSize goes in as the buffer capacity and comes back as
        /// the name length, so it must be set again before each call. No CharSet is given, so
        /// strings are marshaled as ANSI. LastWriteTime receives the key's FILETIME as a 64-bit
        /// value.
        /// </summary>
        [DllImport("advapi32.dll")]
        public static extern int RegEnumKeyEx( // notice we use StringBuilder, not string
            nuint hKey,
            int Index,
            StringBuilder SubkeyName,
            ref int NameSize,
            int Reserved,
            StringBuilder KeyClass,
            ref int ClassSize,
            out long LastWriteTime);

        /// <summary>
        /// Reports counts for an open key: lpcSubKeys receives the number of subkeys and lpcValues
        /// the number of values, held in an IntPtr. The other pointer arguments are optional
        /// outputs.
        /// </summary>
        [DllImport("advapi32.dll")]
        public static extern int RegQueryInfoKey(
            nuint hKey,
            byte[] lpClass,
            IntPtr? lpcbClass,
            // must be null
            IntPtr? lpReserved,
            out uint lpcSubKeys,
            // can be null
            IntPtr? lpcbMaxSubKeyLen,
            // can be null
            IntPtr? lpcbMaxClassLen,
            out IntPtr lpcValues,
            // can be null
            IntPtr? lpcbMaxValueNameLen,
            // can be null
            IntPtr? lpcbMaxValueLen,
            // can be null
            IntPtr? lpcbSecurityDescriptor,
            IntPtr? lpftLastWriteTime);

        /// <summary>
        /// Creates the subkey, or opens it if it already exists. Disposition receives one of the
        /// CreationDisposition values to say which of the two happened. hkResult receives a handle
        /// that must later go to RegCloseKey. Success is the return value ERROR_SUCCESS, not a
        /// last-error check.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern int RegCreateKeyEx(
            nuint hKey,
            string Subkey,
            UInt32 Reserved,
            StringBuilder Class,
            UInt32 Options,
            RegistryKeyAccess samDesired,
            IntPtr SecurityAttributes,
            ref nuint hkResult,
            ref UInt32 Disposition);

        /// <summary>
        /// Deletes a subkey of hKey. The Win32 function fails for a key that still has subkeys, so
        /// a tree has to be removed from its leaves upward.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern int RegDeleteKey(
            nuint hKey,
            string Subkey);

        /// <summary>
        /// Opens an existing subkey without creating it. On success hkResult holds a handle that
        /// must be closed with RegCloseKey; on failure the return value carries the Win32 error.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern int RegOpenKeyEx(
            nuint hKey,
            string Subkey,
            UInt32 Options,
            RegistryKeyAccess samDesired,
            ref nuint hkResult);

        /// <summary>
        /// Binds RegQueryValueEx with a StringBuilder buffer for string data. DataSize is in bytes,
        /// both in and out. On ERROR_MORE_DATA it comes back holding the size required, so the
        /// caller can grow the buffer and retry. Type receives the value's actual registry type.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "RegQueryValueEx", SetLastError = true)]
        public static extern int RegQueryStringValueEx(
            nuint hKey,
            string ValueName,
            IntPtr Reserved,
            ref RegistryKeyType Type,
            StringBuilder Data,
            ref int DataSize);

        /// <summary>
        /// A second binding of RegQueryValueEx through EntryPoint that marshals Data as a 32-bit
        /// integer for DWORD values. DataSize is therefore 4 bytes.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "RegQueryValueEx", SetLastError = true)]
        public static extern int RegQueryDwordValueEx(
            nuint hKey,
            string ValueName,
            IntPtr Reserved,
            ref RegistryKeyType Type,
            ref UInt32 Data,
            ref int DataSize);

        /// <summary>
        /// Writes a value from raw bytes, with bData as the byte count of Data. String values must
        /// therefore be encoded to bytes by the caller, and the byte length passed rather than the
        /// character count.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern int RegSetValueEx(
            nuint hKey,
            string ValueName,
            UInt32 Reserved,
            RegistryKeyType Type,
            byte[] Data,
            UInt32 bData);

        /// <summary>
        /// Removes one named value from the open key and leaves the key itself in place.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern int RegDeleteValue(
            nuint hKey,
            string ValueName);

        /// <summary>
        /// Releases a handle obtained from RegOpenKeyEx or RegCreateKeyEx. Each such handle needs
        /// exactly one call.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern int RegCloseKey(nuint hKey);

#endregion

        /// <summary>
        /// Plain accessor over the static logFile field, so a writer set here is used by every
        /// helper's catch block from then on.
        /// </summary>
        public static StreamWriter LogFile
        {
            get
            {
                return logFile;
            }

            set
            {
                logFile = value;
            }
        }

        /// <summary>
        /// Plain accessor over debugEnabled. Only the GetPropertyManager* and XML helpers forward
        /// this flag to LogException.
        /// </summary>
        public static bool DebugEnabled
        {
            get
            {
                return debugEnabled;
            }

            set
            {
                debugEnabled = value;
            }
        }

        /// <summary>
        /// Provides a simple wrapper around getting a string property out of a property manager
        /// and checking for null at the same time.
        /// </summary>
        /// <param name="propertyManager">Property manager object.</param>
        /// <param name="propertyName">Name of property to get from property manager.</param>
        /// <returns>String value of specified property or null if null.</returns>
        public static string GetPropertyManagerStringProperty(IResultObject propertyManager, string propertyName)
        {
            try
            {
                // Short-circuit order matters here: a null name never reaches the indexer, and a
                // null ObjectValue stops the check before StringValue is read. The indexer may be
                // evaluated up to three times.
                if ((propertyName == null) || (propertyManager[propertyName].ObjectValue == null) || (propertyManager[propertyName].StringValue == null))
                {
                    return null;
                }

                return propertyManager[propertyName].StringValue;
            }
            catch (Exception ex)
            {
                // Any failure, including the NullReferenceException from a null propertyManager,
                // is shown in a modal message box and then logged. The caller only ever sees null.
                MessageBox.Show(ex.Message);
                LogException(logFile, ex, debugEnabled);
                return null;
            }
        }

        /// <summary>
        /// Provides a simple wrapper around getting a boolean property out of a property manager.
        /// </summary>
        /// <param name="propertyManager">Property manager object.</param>
        /// <param name="propertyName">Name of property to get from property manager.</param>
        /// <returns>Boolean value of specified property or false.</returns>
        public static bool GetPropertyManagerBooleanProperty(IResultObject propertyManager, string propertyName)
        {
            try
            {
                // Only ObjectValue is checked for null here; a property that is present is
                // converted through BooleanValue.
                if ((propertyName == null) || (propertyManager[propertyName].ObjectValue == null))
                {
                    return false;
                }

                return propertyManager[propertyName].BooleanValue;
            }
            catch (Exception ex)
            {
                // As in the string getter, a failure shows a message box, is logged and yields
                // false. A false result can therefore mean a real false, a missing property or an
                // error.
                MessageBox.Show(ex.Message);
                LogException(logFile, ex, debugEnabled);
                return false;
            }
        }

        /// <summary>
        /// Provides a simple wrapper around getting a integer property out of a property manager.
        /// </summary>
        /// <param name="propertyManager">Property manager object.</param>
        /// <param name="propertyName">Name of property to get from property manager.</param>
        /// <returns>Integer value of specified property or null.</returns>
        public static int? GetPropertyManagerIntegerProperty(IResultObject propertyManager, string propertyName)
        {
            try
            {
                if ((propertyName == null) || (propertyManager[propertyName].ObjectValue == null))
                {
                    return null;
                }

                // The int converts implicitly to int?, so a null result means only a null name, a
                // null value or a failure.
                return propertyManager[propertyName].IntegerValue;
            }
            catch (Exception ex)
            {
                // Unlike the string and boolean getters, a failure here is only logged, with no
                // message box.
                LogException(logFile, ex, debugEnabled);
                return null;
            }
        }

        /// <summary>
        /// Stores the whole document as its OuterXml string in the named property. It returns false
        /// without writing when propertyManager is null, the name is null or empty, or doc is null,
        /// and also when the assignment throws. GetXmlFromPropertyManager reads the same text back.
        /// </summary>
        public static bool SaveXmlToPropertyManager(IResultObject propertyManager, string propertyName, XmlDocument doc)
        {
            try
            {
                if (propertyManager != null)
                {
                    if (!string.IsNullOrEmpty(propertyName))
                    {
                        if (doc != null)
                        {
                            // No Put or save call follows here, so committing the changed object
                            // is left to the caller.
                            propertyManager[propertyName].StringValue = doc.OuterXml;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogException(logFile, ex, debugEnabled);
                return false;
            }
        }

        /// <summary>
        /// Reads the property text through GetPropertyManagerStringProperty and parses it into a
        /// new XmlDocument. It returns null when the property is missing, and also when the text is
        /// not well-formed XML, because the exception from LoadXml is logged and swallowed. An
        /// empty string is not treated as missing: it fails to parse and so also yields null.
        /// </summary>
        public static XmlDocument GetXmlFromPropertyManager(IResultObject propertyManager, string propertyName)
        {
            XmlDocument doc;
            string propertyManagerString;

            try
            {
                doc = new XmlDocument();
                // A read error is handled inside the string getter, which shows a message box and
                // returns null. Here it therefore looks the same as a missing property.
                propertyManagerString = GetPropertyManagerStringProperty(propertyManager, propertyName);
                if (propertyManagerString != null)
                {
                    doc.LoadXml(propertyManagerString);
                    return doc;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                LogException(logFile, ex, debugEnabled);
                return null;
            }
        }

        /// <summary>
        /// Gets number of child objects an IResultObject has.
        /// </summary>
        /// <param name="parent">IResultObject to get child objects.</param>
        /// <returns>The number of child objects the IResultObject has.</returns>
        public static int GetNumberOfChildObjects(IResultObject parent)
        {
            // Null is rejected before the try block, so this ArgumentNullException reaches the
            // caller instead of being logged.
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            try
            {
                int numberOfChildObjects;
                IResultObject childObjects;
                childObjects = parent;
                numberOfChildObjects = 0;
                if (childObjects != null)
                {
                    // Counts by walking the enumerator one item at a time; for a result holding 3
                    // objects the loop runs 3 times and the method returns 3.
                    foreach (IResultObject childObject in childObjects)
                    {
                        numberOfChildObjects = numberOfChildObjects + 1;
                    }

                    return numberOfChildObjects;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                // An error partway through enumeration is logged and reported as 0, the same
                // result as an empty parent.
                LogException(LogFile, ex);
                return 0;
            }
        }

        /// <summary>
        /// Fetches the object, then reads every property through the accessor that matches its data
        /// type. Array and embedded-object properties are first expanded with GetArrayItems. Each
        /// read sits in its own empty catch, so one unreadable property does not stop the rest.
        /// </summary>
        private void PrintAllObjectProperties(IResultObject itemObject)
        {
            try
            {
                if (itemObject == null)
                {
                    throw new ArgumentException("itemObject", Microsoft.ConfigurationManagement.IntegrationDevelopmentKit.Properties.Resources.Error_InvalidParameter);
                }

                try
                {
                    // Refreshes the object. Implementations that do not support Get throw
                    // NotImplementedException, which is ignored so the current property values are
                    // used instead.
                    itemObject.Get();
                }
                catch (NotImplementedException)
                {
                }
                  
                foreach (string propertyName in itemObject.PropertyNames)
                {
                    // Array properties, and properties whose type name compares equal to
                    // IResultObject ignoring case, are loaded through GetArrayItems before their
                    // value is read.
                    if (itemObject.Properties[propertyName].IsArray || string.Compare(itemObject.Properties[propertyName].GetType().ToString(), "IResultObject", true, CultureInfo.InvariantCulture) == 0)
                    {
                        itemObject.GetArrayItems(propertyName);
                    }

                    ManagementClassPropertyDescription.TypeOfData propertyDataTypeValue = itemObject.Properties[propertyName].DataType;
#pragma warning disable 219
                    string propertyDataTypeString = Enum.GetName(typeof(ManagementClassPropertyDescription.TypeOfData), propertyDataTypeValue);
#pragma warning restore 219
            
                    string stringValue = string.Empty;
                    try
                    {
                        // Only the string, integer/long, boolean and date-time types are read. Any
                        // other type falls through the switch untouched.
                        switch (propertyDataTypeValue)
                        {
                            case ManagementClassPropertyDescription.TypeOfData.TypeString:
                                stringValue = itemObject.Properties[propertyName].StringValue;
                                break;

                            case ManagementClassPropertyDescription.TypeOfData.TypeInteger:
                            case ManagementClassPropertyDescription.TypeOfData.TypeInvariantInteger:
                            case ManagementClassPropertyDescription.TypeOfData.TypeInvariantLong:
                            case ManagementClassPropertyDescription.TypeOfData.TypeLong:
                                string test = itemObject.Properties[propertyName].IntegerValue.ToString();
                                break;

                            case ManagementClassPropertyDescription.TypeOfData.TypeBoolean:
                                string testBoolean = itemObject.Properties[propertyName].BooleanValue.ToString();
                                break;

                            case ManagementClassPropertyDescription.TypeOfData.TypeDateTime:
                                DateTime testDateTime = itemObject.Properties[propertyName].DateTimeValue;
                                testDateTime.ToString();
                                break;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                // This also catches the ArgumentException for a null itemObject, because it is
                // raised inside the try; it ends up logged rather than thrown.
                LogException(LogFile, ex);
            }
        }

        /// <summary>
        /// Gets the named property from the connection manager.
        /// </summary>
        /// <param name="objectName">WqlConnectionManager object.</param>
        /// <param name="propertyName">Name of property to get from connection manager.</param>
        /// <returns>String value of named property.</returns>
        public static string GetROStringProperty(IResultObject objectName, string propertyName)
        {
            // Both argument checks run before the try, so a null object or a null or empty name
            // throws to the caller instead of returning null.
            if (objectName == null)
            {
                throw new ArgumentException(Microsoft.ConfigurationManagement.IntegrationDevelopmentKit.Properties.Resources.Error_InvalidParameter, "objectName"); 
            }

            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentException(Microsoft.ConfigurationManagement.IntegrationDevelopmentKit.Properties.Resources.Error_InvalidParameter, "propertyName"); 
            }

            try
            {
                try
                {
                    // The same refresh as elsewhere: Get reloads the object, and
                    // NotImplementedException is ignored so objects without Get support are read
                    // as they stand.
                    objectName.Get();
                }
                catch (NotImplementedException)
                {
                }

                // The name is looked up in PropertyList first, so an unknown name returns null
                // without touching Properties.
                if (objectName.PropertyList.ContainsKey(propertyName))
                {
                    // The property's DataType is turned into text and compared with String,
                    // ignoring case. A property of any other type yields null, so this method
                    // never converts non-string values.
                    if (string.Compare(objectName.Properties[propertyName].DataType.ToString(), "String", true, CultureInfo.InvariantCulture) == 0)
                    {
                        return objectName.Properties[propertyName].StringValue;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            catch (SmsQueryException wqlException)
            {
                LogException(LogFile, wqlException);
                return null;
            }
            catch (Exception ex)
            {
                LogException(LogFile, ex);
                return null;
            }
        }

        /// <summary>
        /// Gets the named property from the IResultObject.
        /// </summary>
        /// <param name="objectName">IResultObject.</param>
        /// <param name="propertyName">Name of property to get from IResultObject.</param>
        /// <returns>DateTime value of named property.</returns>
        public static DateTime GetRODateTimeProperty(IResultObject objectName, string propertyName)
        {
            // The same argument checks as GetROStringProperty, also thrown outside the try block.
            if (objectName == null)
            {
                throw new ArgumentException("objectName", Microsoft.ConfigurationManagement.IntegrationDevelopmentKit.Properties.Resources.Error_InvalidParameter);
            }

            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentException("propertyName", Microsoft.ConfigurationManagement.IntegrationDevelopmentKit.Properties.Resources.Error_InvalidParameter);
            }

            try
            {
                try
                {
                    objectName.Get();
                }
                catch (NotImplementedException)
                {
                }

                if (objectName.PropertyList.ContainsKey(propertyName))
                {
                    // DateTime.MinValue is the sentinel for a missing property, a type other than
                    // DateTime, or a failure, so callers compare against it rather than testing
                    // for null.
                    if (string.Compare(objectName.Properties[propertyName].DataType.ToString(), "DateTime", true, CultureInfo.InvariantCulture) == 0)
                    {
                        return objectName.Properties[propertyName].DateTimeValue;
                    }
                    else
                    {
                        return DateTime.MinValue;
                    }
                }
                else
                {
                    return DateTime.MinValue;
                }
            }
            catch (Exception ex)
            {
                LogException(LogFile, ex);
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Gets the named property from the IResultObject.
        /// </summary>
        /// <param name="objectName">IResultObject.</param>
        /// <param name="propertyName">Name of property to get from IResultObject.</param>
        /// <returns>Integer value of named property.</returns>
        public static int? GetROIntegerProperty(IResultObject objectName, string propertyName)
        {
            if (objectName == null)
            {
                throw new ArgumentException("objectName", Microsoft.ConfigurationManagement.IntegrationDevelopmentKit.Properties.Resources.Error_InvalidParameter);
            }

            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentException("propertyName", Microsoft.ConfigurationManagement.IntegrationDevelopmentKit.Properties.Resources.Error_InvalidParameter);
            }

            try
            {
                try
                {
                    objectName.Get();
                }
                catch (NotImplementedException)
                {
                }

                if (objectName.PropertyList.ContainsKey(propertyName))
                {
                    // Four type names are accepted, ignoring case: Integer, InvariantInteger, Long
                    // and InvariantLong. Values of the Long types are still read through
                    // IntegerValue.
                    if ((string.Compare(objectName.Properties[propertyName].DataType.ToString(), "Integer", true, CultureInfo.InvariantCulture) == 0)
                        || (string.Compare(objectName.Properties[propertyName].DataType.ToString(), "InvariantInteger", true, CultureInfo.InvariantCulture) == 0)
                        || (string.Compare(objectName.Properties[propertyName].DataType.ToString(), "Long", true, CultureInfo.InvariantCulture) == 0)
                        || (string.Compare(objectName.Properties[propertyName].DataType.ToString(), "InvariantLong", true, CultureInfo.InvariantCulture) == 0))
                    {
                        return objectName.Properties[propertyName].IntegerValue;
                    }
                    else
                    {
                        // A property of any other type, like a missing property, gives null rather
                        // than an exception.
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                LogException(LogFile, ex);
                return null;
            }
        }

        /// <summary>
        /// Gets the named property from the IResultObject.
        /// </summary>
        /// <param name="objectName">IResultObject.</param>
        /// <param name="propertyName">Name of property to get from IResultObject.</param>
        /// <returns>Boolean value of named property.</returns>
        public static bool GetROBooleanProperty(IResultObject objectName, string propertyName)
        {
            if (objectName == null)
            {
                throw new ArgumentException("objectName", Microsoft.ConfigurationManagement.IntegrationDevelopmentKit.Properties.Resources.Error_InvalidParameter);
            }

            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentException("propertyName", Microsoft.ConfigurationManagement.IntegrationDevelopmentKit.Properties.Resources.Error_InvalidParameter);
            }

            try
            {
                try
                {
                    objectName.Get();
                }
                catch (NotImplementedException)
                {
                }

                if (objectName.PropertyList.ContainsKey(propertyName))
                {
                    // Returns the stored value only for a Boolean-typed property. False is also
                    // the answer for a missing property, another type or an error.
                    if (string.Compare(objectName.Properties[propertyName].DataType.ToString(), "Boolean", true, CultureInfo.InvariantCulture) == 0)
                    {
                        return objectName.Properties[propertyName].BooleanValue;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogException(LogFile, ex);
                return false;
            }
        }

        /// <summary>
        /// Maps a container item type to the property that identifies its instances, and reads that
        /// property as a string through GetROStringProperty. For example, an object of type Package
        /// returns its PackageID and a ConfigurationBaseline returns its CI_UniqueID. Types with no
        /// mapping return string.Empty. Null comes from a failure or from a key property that is
        /// missing or not string-typed.
        /// </summary>
        public static string GetObjectInstanceID(IResultObject itemObject, ContainerItemType objectType)
        {
            if (itemObject == null)
            {
                throw new ArgumentException("itemObject", Microsoft.ConfigurationManagement.IntegrationDevelopmentKit.Properties.Resources.Error_InvalidParameter);
            }

            // Rejects enum values below zero. Values above the known members are not checked here
            // and reach the default case.
            if (objectType < 0)
            {
                throw new ArgumentException("objectType", Microsoft.ConfigurationManagement.IntegrationDevelopmentKit.Properties.Resources.Error_InvalidParameter);
            }

            try
            {
                try
                {
                    // The object is refreshed here, and GetROStringProperty calls Get again before
                    // reading the key property.
                    itemObject.Get();
                }
                catch (NotImplementedException)
                {
                }

                string instanceID = string.Empty;
                switch (objectType)
                {
                    case ContainerItemType.Advertisement:
                        instanceID = GetROStringProperty(itemObject, "AdvertisementID");
                        break;

                    // These four configuration-item kinds share the CI_UniqueID key.
                    case ContainerItemType.Driver:
                    case ContainerItemType.SoftwareUpdate:
                    case ContainerItemType.ConfigurationBaseline:
                    case ContainerItemType.ConfigurationItem:
                        instanceID = GetROStringProperty(itemObject, "CI_UniqueID");
                        break;

                    // Every package-like container type is identified by PackageID.
                    case ContainerItemType.BootImagePackage:
                    case ContainerItemType.DeviceSettingPackage:
                    case ContainerItemType.DriverPackage:
                    case ContainerItemType.ImagePackage:
                    case ContainerItemType.Package:
                    case ContainerItemType.TaskSequencePackage:
                        instanceID = GetROStringProperty(itemObject, "PackageID");
                        break;

                    case ContainerItemType.Query:
                        instanceID = GetROStringProperty(itemObject, "QueryID");
                        break;

                    case ContainerItemType.Report:
                        instanceID = GetROStringProperty(itemObject, "ReportID");
                        break;

                    case ContainerItemType.StateMigration:
                        instanceID = GetROStringProperty(itemObject, "MigrationID");
                        break;

                    case ContainerItemType.MeteredProductRule:
                        instanceID = GetROStringProperty(itemObject, "RuleID");
                        break;
                    // Unlisted types keep the initial string.Empty.
                    default:
                        break;
                }

                return instanceID;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Gets a package by its name.
        /// </summary>
        /// <param name="connection">Connection to the database.</param>
        /// <param name="itemName">Item name.</param>
        /// <param name="objectType">Package type.</param>
        /// <param name="version">Version of the package.  If null or empty, then does not check version.</param>
        /// <returns>IResultObject representing the package or null.</returns>
        public static IResultObject GetPackageByName(WqlConnectionManager connection, string itemName, PackageType objectType, string version)
        {
            // The argument checks throw ArgumentNullException before the try, including for a
            // negative objectType. Every later failure returns null.
            if (connection == null)
            {
                throw new ArgumentNullException("connection", Microsoft.ConfigurationManagement.IntegrationDevelopmentKit.Properties.Resources.Error_InvalidParameter);
            }

            if (string.IsNullOrEmpty(itemName))
            {
                throw new ArgumentNullException("itemName", Microsoft.ConfigurationManagement.IntegrationDevelopmentKit.Properties.Resources.Error_InvalidParameter);
            }

            if (objectType < 0)
            {
                throw new ArgumentNullException("objectType", Microsoft.ConfigurationManagement.IntegrationDevelopmentKit.Properties.Resources.Error_InvalidParameter);
            }

            try
            {
                string query = string.Empty;

                // The name is passed through FixWmiQueryString before it is placed inside the
                // quoted LIKE pattern.
                itemName = FixWmiQueryString(itemName);
                // Each package type maps to its own WMI class. Names are matched with LIKE, so a
                // query can return several rows and the loops below choose among them.
                switch (objectType)
                {
                    case PackageType.BootImagePackage:
                        query = "Select * From SMS_BootImagePackage Where Name LIKE '" + itemName + "'";
                        break;

                    case PackageType.DeviceSettingPackage:
                        query = "Select * From SMS_DeviceSettingPackage  Where Name LIKE '" + itemName + "'";
                        break;

                    case PackageType.DriverPackage:
                        query = "Select * From SMS_DriverPackage Where Name LIKE '" + itemName + "'";
                        break;

                    case PackageType.OSImagePackage:
                        query = "Select * From SMS_ImagePackage Where Name LIKE '" + itemName + "'";
                        break;

                    case PackageType.OSInstallPackage:
                        query = "Select * From SMS_OperatingSystemInstallPackage Where Name LIKE '" + itemName + "'";
                        break;

                    case PackageType.SoftwareUpdatePackage:
                        query = "Select * From SMS_SoftwareUpdatesPackage Where Name LIKE '" + itemName + "'";
                        break;

                    case PackageType.SWDPackage:
                        query = "Select * From SMS_Package Where Name LIKE '" + itemName + "'";
                        break;

                    case PackageType.TaskSequencePackage:
                        query = "Select * From SMS_TaskSequencePackage Where Name LIKE '" + itemName + "'";
                        break;

                    default:
                        break;
                }

                // A package type without a case leaves the query empty and returns null without
                // querying.
                if (string.IsNullOrEmpty(query))
                {
                    return null;
                }

                // Runs the WQL text built above against the connection.
                IResultObject packageObjects = ExecuteNullableQuery(connection, query);
                if (packageObjects == null)
                {
                    // Failed getting package
                    return null;
                }

                // With no version given, the first non-null row that has a non-empty PackageID
                // wins. Rows are taken in the order the query returns them.
                if (string.IsNullOrEmpty(version))
                {
                    // Version not specified by caller, so just browse through the package objects until we find one
                    // with a packageID.
                    foreach (IResultObject packageObject in packageObjects)
                    {
                        if (packageObject != null)
                        {
                            string packageID = GetROStringProperty(packageObject, "PackageID");

                            if (!string.IsNullOrEmpty(packageID))
                            {
                                // packageID is required
                                return packageObject;
                            }
                        }
                    }
                }
                else
                {
                    // Version specified, so browse through the packages until we find one that matches both the packageID
                    // and the version.
                    foreach (IResultObject packageObject in packageObjects)
                    {
                        // A row matches when its PackageID is non-empty and its Version equals the
                        // requested one ignoring case; for example "1.0" matches "1.0" but not
                        // "1.00".
                        string packageID = GetROStringProperty(packageObject, "PackageID");
                        string packageVersion = GetROStringProperty(packageObject, "Version");

                        if ((packageObject != null)
                            && !string.IsNullOrEmpty(packageID) 
                            && !string.IsNullOrEmpty(packageVersion)
                            && (string.Compare(packageVersion, version, true, CultureInfo.InvariantCulture) == 0))
                        {
                            //// packageID is required
                            return packageObject;
                        }
                    }
                }

                // Reached when no row qualifies, including when the result set is empty.
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Follows the same query-then-pick flow as GetPackageByName, but matches PackageID by
        /// equality and returns the first row without further checks.
        /// </summary>
        public static IResultObject GetPackageById(WqlConnectionManager connection, string itemId, PackageType objectType)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection", Microsoft.ConfigurationManagement.IntegrationDevelopmentKit.Properties.Resources.Error_InvalidParameter);
            }

            if (string.IsNullOrEmpty(itemId))
            {
                throw new ArgumentNullException("itemId", Microsoft.ConfigurationManagement.IntegrationDevelopmentKit.Properties.Resources.Error_InvalidParameter);
            }

            if (objectType < 0)
            {
                throw new ArgumentNullException("objectType", Microsoft.ConfigurationManagement.IntegrationDevelopmentKit.Properties.Resources.Error_InvalidParameter);
            }

            try
            {
                string query = string.Empty;

                // Escapes the ID for the single-quoted WQL literal, doubling backslashes first and
                // then putting a backslash before each quote. The order matters: A\B'C becomes
                // A\\B'C and then A\\B\'C. Escaping quotes first would get its new backslash
                // doubled, leaving the quote unescaped.
                itemId = itemId.Replace("\\", "\\\\").Replace("'", "\\'");
                switch (objectType)
                {
                    case PackageType.BootImagePackage:
                        query = "Select * From SMS_BootImagePackage Where PackageID='" + itemId + "'";
                        break;

                    case PackageType.DeviceSettingPackage:
                        query = "Select * From SMS_DeviceSettingPackage  Where PackageID='" + itemId + "'";
                        break;

                    case PackageType.DriverPackage:
                        query = "Select * From SMS_DriverPackage Where PackageID='" + itemId + "'";
                        break;

                    case PackageType.OSImagePackage:
                        query = "Select * From SMS_ImagePackage Where PackageID='" + itemId + "'";
                        break;

                    case PackageType.OSInstallPackage:
                        query = "Select * From SMS_OperatingSystemInstallPackage  Where PackageID='" + itemId + "'";
                        break;

                    case PackageType.SoftwareUpdatePackage:
                        query = "Select * From SMS_SoftwareUpdatesPackage Where PackageID='" + itemId + "'";
                        break;

                    case PackageType.SWDPackage:
                        query = "Select * From SMS_Package Where PackageID='" + itemId + "'";
                        break;

                    case PackageType.TaskSequencePackage:
                        query = "Select * From SMS_TaskSequencePackage   Where PackageID='" + itemId + "'";
                        break;

                    default:
                        break;
                }

                if (string.IsNullOrEmpty(query))
                {
                    return null;
                }

                IResultObject packageObjects = ExecuteNullableQuery(connection, query);
                if (packageObjects == null)
                {
                    // Failed getting package
                    return null;
                }

                // Returns the first row the enumerator yields, or falls through to null when the
                // query matched nothing.
                foreach (IResultObject packageObject in packageObjects)
                {
                    return packageObject;
                }

                return null;
            }
            catch
            {
                return null;
            }
        }

#region Registry Definitions
        /// <summary>
        /// Members take the values 0 to 8 in declaration order. They are positions for the
        /// predefined hives, not the HKEY handle values that the Reg* functions take.
        /// </summary>
        public enum KeyRoot
        {
            HKEY_CLASSES_ROOT,
            HKEY_CURRENT_USER,
            HKEY_LOCAL_MACHINE,
            HKEY_USERS,
            HKEY_PERFORMANCE_DATA,
            HKEY_PERFORMANCE_TEXT,
            HKEY_PERFORMANCE_NLSTEXT,
            HKEY_CURRENT_CONFIG,
            HKEY_DYN_DATA,
        }

        /// <summary>
        /// Matches the codes RegCreateKeyEx writes into its Disposition argument: 1 when a new key
        /// was created, 2 when an existing key was opened.
        /// </summary>
        public enum CreationDisposition
        {
            REG_CREATED_NEW_KEY = 0x00000001,
            REG_OPENED_EXISTING_KEY = 0x00000002
        }
        #endregion
    }
}
