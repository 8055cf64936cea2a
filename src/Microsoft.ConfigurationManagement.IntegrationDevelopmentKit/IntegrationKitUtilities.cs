using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Cryptography;
using Microsoft.Win32;
using Microsoft.ConfigurationManagement.IntegrationDevelopmentKit.Properties;

using Microsoft.ConfigurationManagement.AdminConsole;

namespace Microsoft.ConfigurationManagement.IntegrationDevelopmentKit
{
    /// <summary>
    /// General purpose helper methods
    /// </summary>
    public partial class IntegrationKitUtilities
    {
        /// <summary>
        /// Retrieves the selected item or text of a combobox whether it's editable or not
        /// </summary>
        /// <param name="myControl">A handle to a combobox form cotrol</param>
        /// <returns>The selected item or text of the combobox</returns>
        public static string GetComboBoxControlValue(ComboBox myControl)
        {
            string tempString = String.Empty;

            // For DropDown and DropDownList a selected list item wins over highlighted text, and
            // Text is the last resort. For Simple style there is no item check: highlighted text
            // wins, otherwise the whole Text.
            if (myControl.DropDownStyle == ComboBoxStyle.DropDownList || 
                myControl.DropDownStyle == ComboBoxStyle.DropDown)
            {
                //  DropDown and DropDownList

                if(myControl.SelectedItem != null)
                    tempString = myControl.SelectedItem.ToString(); 
                else if(!String.IsNullOrEmpty(myControl.SelectedText))
                    tempString = myControl.SelectedText;
                else
                    tempString = myControl.Text;
            }
            else
            {
                //editable CB
                //  Simple
                if (!String.IsNullOrEmpty(myControl.SelectedText))
                    tempString = myControl.SelectedText;
                else
                    tempString = myControl.Text;
            }

            return tempString;
        }

        /// <summary>
        /// Determines if a unique value already exists in column 0 of a data grid
        /// </summary>
        /// <param name="varName">The value to check for existence</param>
        /// <param name="dataGrid">The handle to the GridView control</param>
        /// <returns>bool true if the value exists, otherwise false</returns>
        public static bool GridValueExists(string varName, DataGridView dataGrid)
        {
            // A null value or null grid returns false rather than throwing.
            if(varName != null && 
               dataGrid != null
               )
            {
                // Only rows 0 to Count-2 are examined, so the final row is always skipped. A grid
                // with exactly one row returns false without comparing anything.
                if(dataGrid.Rows.Count > 0)
                {
                    List<string> dataRow = new List<string>();
                    
                    //examine column 0 only
                    for(int i = 0; i < (dataGrid.Rows.Count - 1); i++)
                    {
                        try
                        {
                            // An empty cell in column 0 ends the scan with false, even if a later
                            // row would have matched.
                            if(dataGrid.Rows[i].Cells[0].Value != null)
                            {
                                string cellvalue = dataGrid.Rows[i].Cells[0].Value.ToString().Trim();
                                if(cellvalue != null)
                                {
                                    // Both sides are trimmed and compared ordinally, so " Abc "
                                    // matches "Abc" but "abc" does not.
                                    if(String.Compare(cellvalue, varName.Trim(), StringComparison.Ordinal) == 0) return true;
                                    dataRow.Add(cellvalue);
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
                        catch(ArgumentException)
                        {
                            // An ArgumentException while reading the cell is reported as a match,
                            // so the caller treats the value as already present. Any other
                            // exception is logged and reported as no match.
                            return true;
                        }
                        catch(Exception e)
                        {
                            LogException(LogFile, e);
                            return false;
                        }
                    }                    
                
                    return false; //no match found
                }
                else
                {
                    //no rows yet
                    return false;
                }                
            }

            return false;
        }

        /// <summary>
        /// Gets the assembly Version 
        /// </summary>
        /// <param name="type">the assembly class type</param>
        /// <returns>The assembly version string</returns>
        public static string GetAssemblyVersion(Type type)
        {
            Assembly assembly = Assembly.GetAssembly(type);
            if(assembly != null)
            {
                AssemblyName assemblyName = assembly.GetName();            
                // This is the assembly version from its name, which can differ from the file
                // version. The method returns null only when no assembly is found.
                return assemblyName.Version.ToString();
            }

            return null;       
        }

        /// <summary>
        /// Gets the assembly Created (creation date)
        /// </summary>
        /// <param name="type">the assembly class type</param>
        /// <returns>The assembly creation date string</returns>
        public static string GetAssemblyDate(Type type)
        {
            Assembly assembly = Assembly.GetAssembly(type);
            if(assembly != null)
            {
                FileInfo file = new FileInfo(assembly.Location);
                if(file == null) return Resources.Text_Unknown;
                // This is the file's last write time, so copying or touching the file changes the
                // result. It is formatted with the current culture's short date pattern, so the
                // text differs between locales.
                return file.LastWriteTime.Date.ToShortDateString();

            }

            return Resources.Text_Unknown;
        }

        /// <summary>
        /// Converts a string of the type 'T' to a value of Enum type 'T'
        /// </summary>
        /// <typeparam name="T">The Enum datatype to convert to</typeparam>
        /// <param name="name">the string name of the Enum value to convert</param>
        /// <returns>The converted Enum value or the default value if not found</returns>
        public static T StringToEnum<T>(string name)
        {
            //if the value exists, convert it
            return Enum.IsDefined(typeof(T), name) ? (T)Enum.Parse(typeof(T), name) : default(T);
        }
        
        /// <summary>
        /// Converts enumerated IL Operator into Localied string (user culture)
        /// </summary>
        /// <param name="theOperator">The Operatoe string to convert</param>
        /// <returns>The localized string or null if not found</returns>
        public static string GetLocalizedOperator( ConstraintOperator theOperator)
        {
            // ConstraintOperator.Equals maps to Operator_EqualsTo, and any member not listed gives
            // null. Keep this list in step with the string overload and with
            // ConvertLocalizedOperatorToEnumString.
            switch(theOperator)
            {
                case ConstraintOperator.BeginsWith:         return Resources.Operator_BeginsWith;
                case ConstraintOperator.Between:            return Resources.Operator_Between;
                case ConstraintOperator.Contains:           return Resources.Operator_Contains;
                case ConstraintOperator.EndsWith:           return Resources.Operator_EndsWith;
                case ConstraintOperator.Equals:             return Resources.Operator_EqualsTo;
                case ConstraintOperator.GreaterThan:        return Resources.Operator_GreaterThan;
                case ConstraintOperator.LessThan:           return Resources.Operator_LessThan;
                case ConstraintOperator.NotEquals:          return Resources.Operator_NotEquals;
                case ConstraintOperator.OneOf:              return Resources.Operator_OneOf;
                case ConstraintOperator.Matches:            return Resources.Operator_Matches;
                case ConstraintOperator.AllOf:              return Resources.Operator_AllOf;
                case ConstraintOperator.NoneOf:             return Resources.Operator_NoneOf;
                case ConstraintOperator.GreaterEquals:      return Resources.Operator_GreaterEquals;
                case ConstraintOperator.LessEquals:         return Resources.Operator_LessEquals;
                case ConstraintOperator.NotBeginsWith:      return Resources.Operator_NotBeginsWith;
                case ConstraintOperator.NotEndsWith:        return Resources.Operator_NotEndsWith;
                case ConstraintOperator.NotContains:        return Resources.Operator_NotContains;
                case ConstraintOperator.NotMatches:         return Resources.Operator_NotMatches;
                case ConstraintOperator.IsNull:             return Resources.Operator_IsNull;
                case ConstraintOperator.AtLeast:            return Resources.Operator_AtLeast;
                case ConstraintOperator.Exactly:            return Resources.Operator_Exactly;
                case ConstraintOperator.Other:              return Resources.Operator_Other;
            }
            return null;
        }

        /// <summary>
        /// Converts IL Operator (English) string into Localied string (user culture)
        /// </summary>
        /// <param name="theOperator">The Operator string to convert (English)</param>
        /// <returns>The localized string or null if not found</returns>
        public static string GetLocalizedOperator( string theOperator)
        {
            // ToUpperInvariant makes the match case-insensitive, so "beginsWith" and "BEGINSWITH"
            // both match. A null argument throws before any case is tried.
            switch(theOperator.ToUpperInvariant())
            {
                case "BEGINSWITH":     return Resources.Operator_BeginsWith;
                case "BETWEEN":        return Resources.Operator_Between;
                case "CONTAINS":      return Resources.Operator_Contains;
                case "ENDSWITH":       return Resources.Operator_EndsWith;
                case "EQUALS":          return Resources.Operator_EqualsTo;
                case "GREATERTHAN":    return Resources.Operator_GreaterThan;
                case "LESSTHAN":       return Resources.Operator_LessThan;
                case "NOTEQUALS":      return Resources.Operator_NotEquals;
                case "ONEOF":           return Resources.Operator_OneOf;
                case "MATCHES":        return Resources.Operator_Matches;
                case "ALLOF":           return Resources.Operator_AllOf;
                case "NONEOF":          return Resources.Operator_NoneOf;
                case "GREATEREQUALS":   return Resources.Operator_GreaterEquals;
                case "LESSEQUALS":      return Resources.Operator_LessEquals;
                case "NOTBEGINSWITH":   return Resources.Operator_NotBeginsWith;
                case "NOTENDSWITH":     return Resources.Operator_NotEndsWith;
                case "NOTCONTAINS":     return Resources.Operator_NotContains;
                case "NOTMATCHES":      return Resources.Operator_NotMatches;
                case "ISNULL":          return Resources.Operator_IsNull;
                case "ATLEAST":         return Resources.Operator_AtLeast;
                case "EXACTLY":         return Resources.Operator_Exactly;
                case "OTHER":           return Resources.Operator_Other;
            }
            return null;
        }

        /// <summary>
        /// Converts Localized IL Operator (user culture) into English rule string
        /// </summary>
        /// <param name="theOperator">The Localized Operator to convert</param>
        /// <returns>The converted string or empty if not found</returns>
        public static string ConvertLocalizedOperatorToEnumString(string theOperator)
        {
            // The result is the English ConstraintOperator member name, the reverse of
            // GetLocalizedOperator, and stays empty when nothing matches.
            string tempString = String.Empty;
            
            // The branches run in order and the first match wins, so if two resources share the
            // same localized text, the earlier operator is returned. The comparison ignores case
            // ordinally, not by culture.
            if(String.Compare(theOperator, Resources.Operator_BeginsWith, StringComparison.OrdinalIgnoreCase) == 0)
            {
                // These literals must match the ConstraintOperator member names exactly if the
                // result is later parsed as that enum.
                tempString = "BeginsWith";
            }
            else if(String.Compare(theOperator, Resources.Operator_Between, StringComparison.OrdinalIgnoreCase) == 0)
            {
                tempString = "Between";
            }
            else if(String.Compare(theOperator, Resources.Operator_Contains, StringComparison.OrdinalIgnoreCase) == 0)
            {
                tempString = "Contains";
            }
            else if(String.Compare(theOperator, Resources.Operator_EndsWith, StringComparison.OrdinalIgnoreCase) == 0)
            {
                tempString = "EndsWith";
            }
            else if(String.Compare(theOperator, Resources.Operator_EqualsTo, StringComparison.OrdinalIgnoreCase) == 0)
            {
                tempString = "Equals";
            }
            else if(String.Compare(theOperator, Resources.Operator_GreaterThan, StringComparison.OrdinalIgnoreCase) == 0)
            {
                tempString = "GreaterThan";
            }
            else if(String.Compare(theOperator, Resources.Operator_LessThan, StringComparison.OrdinalIgnoreCase) == 0)
            {
                tempString = "LessThan";
            }
            else if(String.Compare(theOperator, Resources.Operator_NotEquals, StringComparison.OrdinalIgnoreCase) == 0)
            {
                tempString = "NotEquals";
            }
            else if(String.Compare(theOperator, Resources.Operator_OneOf, StringComparison.OrdinalIgnoreCase) == 0)
            {
                tempString = "OneOf";
            }
            else if(String.Compare(theOperator, Resources.Operator_Matches, StringComparison.OrdinalIgnoreCase) == 0)
            {
                tempString = "Matches";
            }
            else if(String.Compare(theOperator, Resources.Operator_AllOf, StringComparison.OrdinalIgnoreCase) == 0)
            {
                tempString = "AllOf";
            }
            else if(String.Compare(theOperator, Resources.Operator_NoneOf, StringComparison.OrdinalIgnoreCase) == 0)
            {
                tempString = "NoneOf";
            }
            else if(String.Compare(theOperator, Resources.Operator_GreaterEquals, StringComparison.OrdinalIgnoreCase) == 0)
            {
                tempString = "GreaterEquals";
            }
            else if(String.Compare(theOperator, Resources.Operator_LessEquals, StringComparison.OrdinalIgnoreCase) == 0)
            {
                tempString = "LessEquals";
            }
            else if(String.Compare(theOperator, Resources.Operator_NotBeginsWith, StringComparison.OrdinalIgnoreCase) == 0)
            {
                tempString = "NotBeginsWith";
            }
            else if(String.Compare(theOperator, Resources.Operator_NotEndsWith, StringComparison.OrdinalIgnoreCase) == 0)
            {
                tempString = "NotEndsWith";
            }
            else if(String.Compare(theOperator, Resources.Operator_NotContains, StringComparison.OrdinalIgnoreCase) == 0)
            {
                tempString = "NotContains";
            }
            else if(String.Compare(theOperator, Resources.Operator_NotMatches, StringComparison.OrdinalIgnoreCase) == 0)
            {
                tempString = "NotMatches";
            }
            else if(String.Compare(theOperator, Resources.Operator_IsNull, StringComparison.OrdinalIgnoreCase) == 0)
            {
                tempString = "IsNull";
            }
            else if(String.Compare(theOperator, Resources.Operator_AtLeast, StringComparison.OrdinalIgnoreCase) == 0)
            {
                tempString = "AtLeast";
            }
            else if(String.Compare(theOperator, Resources.Operator_Exactly, StringComparison.OrdinalIgnoreCase) == 0)
            {
                tempString = "Exactly";
            }
            else if(String.Compare(theOperator, Resources.Operator_Other, StringComparison.OrdinalIgnoreCase) == 0)
            {
                tempString = "Other";
            }

            return tempString;
        }

        /// <summary>
        /// Copies a whole directory calling the copy file recusrively
        /// </summary>
        /// <param name="Src">Source directory</param>
        /// <param name="Dst">Destination directory</param>
        public static void CopyDirectory(String Src, String Dst) 
        {
            // Dst must be non-empty. The trailing separator is added so that plain concatenation
            // with a file name lands inside Dst: "C:\out" plus "a.txt" gives "C:\out\a.txt" rather
            // than "C:\outa.txt".
            if (Dst[Dst.Length - 1] != Path.DirectorySeparatorChar)
                Dst += Path.DirectorySeparatorChar;
            
            if (!Directory.Exists(Dst))
                Directory.CreateDirectory(Dst);

            // Entries come back as full paths, so only the last segment is reused for the
            // destination name.
            String[] Files = Directory.GetFileSystemEntries(Src);
            foreach (string Element in Files)
            {
               // Sub directories
                if (Directory.Exists(Element))
                {
                    // Recurses once per nesting level, and each call creates its own destination
                    // folder.
                    CopyDirectory(Element, Dst + Path.GetFileName(Element));
                 } else { // files in directory
                    // Existing files in the destination are overwritten. Files already there but
                    // absent from Src are left in place.
                    File.Copy(Element, Dst + Path.GetFileName(Element), true);
                 }
            }
      }

        /// <summary>
        /// Computes the SHA1 hash value of a file and outputs it as a base64 encoded string
        /// </summary>
        /// <param name="fileName">The full path to the file</param>
        /// <returns>The base64 encoded string of the hash</returns>
        public static string GenerateSHA1Hash(string fileName)
        {
            // A null or empty name is rejected before any file access.
            ArgumentNotNullOrEmpty(fileName, "fileName");

            try
            {
                SHA1 sha1 = SHA1.Create();
                FileStream fileStream = null;

                // Checked before opening so that a missing file reports FileNotFoundException with
                // the path. A file removed between this check and the open still fails in
                // OpenRead.
                if(!File.Exists(fileName))
                {
                    throw new FileNotFoundException("File not found", fileName);
                }

                try
                {
                    fileStream = File.OpenRead(fileName);
                }
                catch(IOException)
                {
                    throw;
                }

                string theHash;
                try
                {
                    // A SHA-1 digest is 20 bytes, so the result is always 28 Base64 characters
                    // ending in one '='.
                    theHash = Convert.ToBase64String(sha1.ComputeHash(fileStream));
                }
                finally
                {
                    // Both the stream and the hasher are disposed whether or not hashing succeeds.
                    fileStream.Dispose();
                    sha1.Dispose();
                }

                return theHash;
            }
            catch
            {
                throw ;
            }
        }

        /// <summary>
        /// Helper function to determine if the machine is 64-bit capable (AMD64/EM64T architecture)
        /// </summary>
        /// <returns>True if the machine is capable, otherwise false</returns>
        public static bool Is64BitMachine()
        {
            //fetch the native cpu arch string
            string nativeCpuArch = System.Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE");

            //fetch the WOW64 PSEUDO registry if it's available
            string pseudoCpuArch = System.Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432");

            //look for any sign of 64-bit CPU
            if(String.Compare(nativeCpuArch, "amd64", StringComparison.OrdinalIgnoreCase) == 0 || 
                String.Compare(pseudoCpuArch, "amd64", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // PROCESSOR_ARCHITEW6432 is set only for a 32-bit process running under WOW64 and
                // holds the native architecture, while PROCESSOR_ARCHITECTURE then reads x86.
                // Checking both reports the machine rather than the process. A missing variable is
                // null and never compares equal.
                return true;
            }

            if(String.Compare(nativeCpuArch, "ia64", StringComparison.OrdinalIgnoreCase) == 0 ||
                String.Compare(pseudoCpuArch, "ia64", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;                
            }            

            return false;
        }

        /// <summary>
        /// Determines if we are running under a WOW64 process
        /// </summary>
        /// <returns>True if we are running in WOW, otherwise false</returns>
        public static bool IsWow64()
        {
            //fetch the native cpu arch string
            string nativeCpuArch = System.Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE");

            //fetch the WOW64 PSEUDO registry if it's available
            string pseudoCpuArch = System.Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432");

            if(String.Compare(nativeCpuArch, "x86", StringComparison.OrdinalIgnoreCase) == 0 && 
                !String.IsNullOrEmpty(pseudoCpuArch)) //if we have a pseudo registry, then we are running under WOW64
            {
                // True only when the process itself reports x86 and the WOW64 variable is present
                // with any value. A 64-bit process on a 64-bit machine returns false.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Obtains the CPU NT Architecture
        /// </summary>
        /// <returns>The CPU NT Architecture string: x86, amd64 or ia64</returns>
        public static string GetCPUArchitecture()
        {
            //assume 32-bit CPU
            string cpuArch = "x86";

            //fetch the native cpu arch string
            string nativeCpuArch = System.Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE");

            //fetch the WOW64 PSEUDO registry if it's available
            string pseudoCpuArch = System.Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432");

            //look for any sign of 64-bit CPU
            if(String.Compare(nativeCpuArch, "amd64", StringComparison.OrdinalIgnoreCase) == 0 || 
                String.Compare(pseudoCpuArch, "amd64", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // amd64 is tested first, so it wins whichever variable carries it.
                return "amd64";
            }

            if(String.Compare(nativeCpuArch, "ia64", StringComparison.OrdinalIgnoreCase) == 0 || 
               String.Compare(pseudoCpuArch, "ia64", StringComparison.OrdinalIgnoreCase) == 0 ||
               String.Compare(nativeCpuArch, "em64t", StringComparison.OrdinalIgnoreCase) == 0 ||
               String.Compare(nativeCpuArch, "em64t", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return "ia64";                
            }            

            if(String.Compare(nativeCpuArch, "x86", StringComparison.OrdinalIgnoreCase) == 0 && 
               String.IsNullOrEmpty(pseudoCpuArch)) //if we don't have a pseudo registry, then we are running natively
            {
                return "x86";
            }

            // Any other or missing value falls back to x86.
            return cpuArch;
        }

        /// <summary>
        /// Implementation of call to: GetRegistryStringValue with switches between .NET/WOW/32/64 on x86/amd64/ia64 CPU architectures
        /// </summary>
        /// <param name="root">The main registry key</param>
        /// <param name="keyName">The regirty key</param>
        /// <param name="valueName">The registry value name</param>
        /// <returns>The value of the key otherwise null</returns>
        public static string GetSafeRegistryStringValue(string root, string keyName, string valueName)
        {
            // Both root and keyName must be non-empty; valueName is passed through unchecked. The
            // method returns either a non-empty string or null, never an empty string.
            if(String.IsNullOrEmpty(root))  throw new ArgumentNullException("root");
            if(String.IsNullOrEmpty(keyName))  throw new ArgumentNullException("keyName");

            string returnString = String.Empty;
            UIntPtr realroot;

            //setup the root key enumeration
            switch(root.ToUpperInvariant())
            {
                case "HKEY_LOCAL_MACHINE":
                    realroot = HKLM;
                    break;
                case "HKEY_CLASSES_ROOT":
                    realroot = HKCR;
                    break;
                // "HKEY_CURRENT_USERS" is accepted as an alias for the current-user hive.
                case "HKEY_CURRENT_USER":
                case "HKEY_CURRENT_USERS":
                    realroot = HKCU;
                    break;
                case "HKEY_USERS":
                    realroot = HKU;
                    break;
                default:
                    // An unrecognised root maps to HKLM only for the native calls; the .NET call
                    // still uses the root text as passed.
                    realroot = HKLM; //default to HKLM
                    break;
            }

            try
            {
                //first attempt using .NET
                LogLine(LogFile, "GetSafeRegistryStringValue: Trying standard .NET call to registry key: " + root + "\\" + keyName + "\\" + valueName, DebugEnabled);
                // The cast throws if the stored value is not a string type, such as a DWORD, which
                // sends the lookup to the catch block. An empty string value is handled exactly
                // like a missing one.
                returnString = (string)Microsoft.Win32.Registry.GetValue(root + "\\" + keyName, valueName, null);
                if(String.IsNullOrEmpty(returnString)) //not found
                {
                    LogLine(LogFile, "GetSafeRegistryStringValue: Registry key not found.", DebugEnabled);
                    //.NET may have failed
                    if(Is64BitMachine())
                    {
                        //try the native 64bit way - TRY WOW6464 FIRST
                        string returnString3 = String.Empty;
                        LogLine(LogFile, "GetSafeRegistryStringValue: Trying to get registry key in forced WOW6464 and WOW6432 modes", DebugEnabled);
                        int ret = GetRegistryStringValue(realroot, keyName, valueName, false, ref returnString3);
                        // The native call can return 0 and still leave the string empty, so both a
                        // nonzero code and an empty result count as failure. The call with false
                        // is tried first, the call with true second.
                        if(ret != 0 || String.IsNullOrEmpty(returnString3)) //attempt to access the 64-bit with WOW6432 and not WOW6464 - which returns NULL with ret 0 (*2)
                        {
                            // Cleared so that nothing left from the first attempt can be mistaken
                            // for a result of the second.
                            returnString3 = String.Empty;
                            LogLine(LogFile, "GetSafeRegistryStringValue: Could not access the registry key in WOW6432 mode", DebugEnabled);
                            ret = GetRegistryStringValue(realroot, keyName, valueName, true, ref returnString3);
                            if(ret != 0 || String.IsNullOrEmpty(returnString3)) //attempt to access the 64-bit with WOW6432 - which returns NULL with ret 0 (*2)
                            {
                                LogLine(LogFile, "GetSafeRegistryStringValue: Could not access the registry key in any 32-bit or 64-bit modes:" + root + "\\" + keyName + "\\" + valueName, DebugEnabled);
                                //That's all we can do - at least .NET and the Kernel both failed - report the error
                                return null;
                            }
                        }
                        // Only reached when one of the native attempts produced a non-empty
                        // string.
                        returnString = returnString3;
                    }
                    else //32-bit .NET works for 32-bit native
                    {
                        //.NET should have suffice here - fail
                        LogLine(LogFile, "GetSafeRegistryStringValue: Could not access the registry key (32-bit machine):" + root + "\\" + keyName + "\\" + valueName, DebugEnabled);
                         //That's all we can do - at least .NET and the Kernel both failed - report the error
                        return null;
                    }
                }
                else
                {
                     LogLine(LogFile, "GetSafeRegistryStringValue: Value returned = '" + returnString + "'", DebugEnabled);
                }
            }
            catch(Exception)
            {
                //Exception thrown because we are between 32-bit and 64 bit mode - try a switch
                LogLine(LogFile, "GetSafeRegistryStringValue: Exception occurred trying to access the following registry key (32-bit machine):" + root + "\\" + keyName + "\\" + valueName, DebugEnabled);
                // This repeats the same two native attempts as the not-found path. On a 32-bit
                // machine there is no further attempt and null is returned.
                if(Is64BitMachine())
                {
                    //try the native 64bit way - TRY WOW6464 FIRST
                    string returnString3 = String.Empty;
                    LogLine(LogFile, "GetSafeRegistryStringValue: Trying to get registry key in forced WOW6464 and WOW6432 modes", DebugEnabled);
                    
                    int ret = GetRegistryStringValue(realroot, keyName, valueName, false, ref returnString3);
                    if(ret != 0 || String.IsNullOrEmpty(returnString3)) //attempt to access the 64-bit with WOW6432 and not WOW6464 - which returns NULL with ret 0
                    {
                        returnString3 = String.Empty;
                        LogLine(LogFile, "GetSafeRegistryStringValue: Could not access the registry key in WOW6432 mode", DebugEnabled);
                        ret = GetRegistryStringValue(realroot, keyName, valueName, true, ref returnString3);
                        if(ret != 0 || String.IsNullOrEmpty(returnString3)) //attempt to access the 64-bit with WOW6432 - which returns NULL with ret 0
                        {
                            LogLine(LogFile, "GetSafeRegistryStringValue: Could not access the registry key in any 32-bit or 64-bit modes:" + root + "\\" + keyName + "\\" + valueName, DebugEnabled);
                            //That's all we can do - at least .NET and the Kernel both failed - report the error
                            return null;
                        }
                    }
                    returnString = returnString3;
                }
                else  //machine is 32-bit and we still can't access for some unknown reason
                {                    
                    //That's all we can do - at least .NET and the Kernel both failed - report the error
                    return null;
                }
            }

            return returnString;
        }

        /// <summary>
        /// Implementation of call to: GetRegistryStringValue with switches between .NET/WOW/32/64 on x86/amd64/ia64 CPU architectures
        /// </summary>
        /// <param name="root">The main registry key</param>
        /// <param name="keyName">The regirty key</param>
        /// <param name="valueName">The registry value name</param>
        /// <returns>The value of the key otherwise -1</returns>
        public static int GetSafeRegistryDwordValue(string root, string keyName, string valueName)
        {
            // Both root and keyName must be non-empty; valueName is passed through unchecked. The
            // result is either a non-negative value or -1.
            if(String.IsNullOrEmpty(root))  throw new ArgumentNullException("root");
            if(String.IsNullOrEmpty(keyName))  throw new ArgumentNullException("keyName");

            Int32 returnNum = 0;
            UIntPtr realroot;

            //setup the root key enumeration
            switch(root.ToUpperInvariant())
            {
                case "HKEY_LOCAL_MACHINE":
                    realroot = HKLM;
                    break;
                case "HKEY_CLASSES_ROOT":
                    realroot = HKCR;
                    break;
                case "HKEY_CURRENT_USER":
                case "HKEY_CURRENT_USERS":
                    realroot = HKCU;
                    break;
                case "HKEY_USERS":
                    realroot = HKU;
                    break;
                default:
                    realroot = HKLM; //default to HKLM
                    break;
            }

            try
            {
                //first attempt using .NET
                LogLine(LogFile, "GetSafeRegistryDwordValue: Trying standard .NET call to registry key: " + root + "\\" + keyName + "\\" + valueName, DebugEnabled);
                // Registry.GetValue returns null when the key itself is missing, and unboxing null
                // to Int32 throws, so a missing key lands in the catch block. A missing value
                // under an existing key returns the -1 default instead. A value stored as any type
                // other than a DWORD also throws on the unbox.
                returnNum = (Int32)Microsoft.Win32.Registry.GetValue(String.Concat(root, "\\", keyName), valueName, -1);
                // A DWORD of 0x80000000 or more reads back as a negative Int32 (0xFFFFFFFF becomes
                // -1), so such values are treated as not found and sent to the native fallback. A
                // result of -1 therefore cannot be told apart from a stored 0xFFFFFFFF.
                if(returnNum < 0) //not found
                {
                    LogLine(LogFile, "GetSafeRegistryDwordValue: Registry key not found.", DebugEnabled);
                    //.NET may have failed
                    if(Is64BitMachine())
                    {
                        //try the native 64bit way - TRY WOW6464 FIRST
                        returnNum = -1; //reset to error again
                        LogLine(LogFile, "GetSafeRegistryDwordValue: Trying to get registry key in forced WOW6464 and WOW6432 modes", DebugEnabled);
                        // returnNum was set to -1 just before this call, so a native call that
                        // leaves it untouched still reads as a failure.
                        int ret = GetRegistryDwordValue(realroot, keyName, valueName, false, ref returnNum);
                        // Failure means a nonzero return code or a negative value; the call with
                        // false is tried first and the call with true second.
                        if(ret != 0 || returnNum < 0) //attempt to access the 64-bit with WOW6432 and not WOW6464 - which returns NULL with ret 0 (*2)
                        {
                            returnNum = -1; //reset to error again
                            LogLine(LogFile, "GetSafeRegistryDwordValue: Could not access the registry key in WOW6432 mode:" + root + "\\" + keyName + "\\" + valueName, DebugEnabled);
                            ret = GetRegistryDwordValue(realroot, keyName, valueName, true, ref returnNum);
                            if(ret != 0 || returnNum < 0) //attempt to access the 64-bit with WOW6432 - which returns NULL with ret 0 (*2)
                            {
                                LogLine(LogFile, "GetSafeRegistryDwordValue: Could not access the registry key in any 64-bit modes:" + root + "\\" + keyName + "\\" + valueName, DebugEnabled);
                                //That's all we can do - at least .NET and the Kernel both failed - report the error
                                return -1;
                            }
                        }
                    }
                    else //32-bit .NET works for 32-bit native
                    {
                        //.NET should have suffice here - fail
                        LogLine(LogFile, "GetSafeRegistryDwordValue: Could not access the registry key (32-bit machine):" + root + "\\" + keyName + "\\" + valueName, DebugEnabled);
                         //That's all we can do - at least .NET and the Kernel both failed - report the error
                        return -1;
                    }
                }
                else
                {
                     LogLine(LogFile, "GetSafeRegistryDwordValue: Value returned = '" + returnNum + "'", DebugEnabled);
                }
            }
            catch(Exception)
            {
                //Exception thrown because we are between 32-bit and 64 bit mode - try a switch
                LogLine(LogFile, "GetSafeRegistryDwordValue: Exception occurred trying to access the following registry key (32-bit machine):" + root + "\\" + keyName + "\\" + valueName, DebugEnabled);
                if(Is64BitMachine())
                {
                    //try the native 64bit way - TRY WOW6464 FIRST
                    returnNum = -1; //reset to error again
                    LogLine(LogFile, "GetSafeRegistryDwordValue: Trying to get registry key in forced WOW6464 and WOW6432 modes", DebugEnabled);
                    int ret = GetRegistryDwordValue(realroot, keyName, valueName, false, ref returnNum);
                    if(ret != 0 || returnNum < 0) //attempt to access the 64-bit with WOW6432 and not WOW6464 - which returns NULL with ret 0 (*2)
                    {
                        returnNum = -1; //reset to error again
                        LogLine(LogFile, "GetSafeRegistryDwordValue: Could not access the registry key in WOW6432 mode:" + root + "\\" + keyName + "\\" + valueName, DebugEnabled);
                        ret = GetRegistryDwordValue(realroot, keyName, valueName, true, ref returnNum);
                        if(ret != 0 || returnNum < 0) //attempt to access the 64-bit with WOW6432 - which returns NULL with ret 0 (*2)
                        {
                            LogLine(LogFile, "GetSafeRegistryDwordValue: Could not access the registry key in any 64-bit modes:" + root + "\\" + keyName + "\\" + valueName, DebugEnabled);
                            //That's all we can do - at least .NET and the Kernel both failed - report the error
                            return -1;
                        }
                    }
                }
                else  //machine is 32-bit and we still can't access for some unknown reason
                {                    
                    //That's all we can do - at least .NET and the Kernel both failed - report the error
                    return -1;
                }
            }

            // On the native success path returnNum already holds the value written back through
            // ref, so no copy is needed as in the string variant.
            return returnNum;
        }

    } //class
} //namespace
