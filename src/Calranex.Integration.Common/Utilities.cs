/*
 * Gathers static helpers shared across the integration code. They cover IP, CSV and UNC input
 * validation, XML and binary serialization, zip and ISO inspection, running external programs,
 * registry lookups, password-based text encryption, and querying a software locator web service,
 * then filtering and downloading the images it lists. The validators build on each other:
 * ValidateIPCombination and ValidateIpRange call ValidateIPAddress, and every validator returns an
 * empty string for good input or a message for the first rule that failed. Locator data flows from
 * GetDownloadInfoFromCCO's XmlDocument into GetImageListByComponent, whose CcoImageDetails entries
 * are then handed to Download. Shared state is limited to lookup tables built on first access and
 * the strOutput/strError fields that RunExe's reader threads fill.
 */
using System;
using System.IO;
using System.Xml;
using System.Net;
using System.Diagnostics;
using Microsoft.Win32;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Net.NetworkInformation;

using Calranex.Integration.Types;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

using System.Collections.ObjectModel;

using System.Linq;
using System.Linq.Expressions;
using System.Threading;


using System.Diagnostics.CodeAnalysis;

using Calranex.Imc;
using Ionic.Zip;
using System.Diagnostics.Eventing.Reader;
using DiscUtils;
using DiscUtils.Iso9660;
using DiscUtils.Streams;
using System.Globalization;

namespace Calranex.Integration.Common
{
    /// <summary>
    /// Static because it declares the CloneObject extension method, which C# only allows in a
    /// non-generic static class.
    /// </summary>
    public static class Utilities
    {
        #region declarations

        /// <summary>
        /// Separator for splitting dotted IP addresses and version strings, and for joining version
        /// parts back together in ConcatVersion.
        /// </summary>
        private const char DOT_CHAR = '.';
        private const char COMMA_CHAR = ',';

        /// <summary>
        /// File name that ValidateZipFile looks for inside a driver zip. It is compared with
        /// Equals, so the match is case-sensitive and ignores the folder the entry sits in.
        /// </summary>
        private const string DRIVERFILENAME = "DriverPackageInfo.xml";
        /// <summary>
        /// Release page read from the ISO by ValidateHUUISO to find the server model line.
        /// </summary>
        private const string HUURELEASEFILE = "index.html";
        /// <summary>
        /// Fallback table-of-contents name used when no root file of the ISO starts with "\TOC".
        /// </summary>
        private const string TOCXML = "TOC.XML";

        /// <summary>
        /// Values of the "name" attribute on property elements in the locator response.
        /// GetImageListByComponent switches on them to fill the matching CcoImageDetails member;
        /// any other name is ignored.
        /// </summary>
        private const string IDAC_TAG_VERSION = "version";
        private const string IDAC_TAG_IMAGE_NAME = "imageName";
        private const string IDAC_TAG_URL = "url";
        private const string IDAC_TAG_IP_URL = "IPurl";
        private const string IDAC_TAG_SIZE = "size";
        private const string IDAC_TAG_CHECKSUM = "checksum";
        private const string IDAC_TAG_FILE_DESCRIPTION = "fileDescription";

        /// <summary>
        /// GetImageListByComponent compares FileDescription with this text, ignoring case, to apply
        /// the 1.5.200 minimum version.
        /// </summary>
        public const string HUUDESCRIPTION = "Calranex UCS Host Upgrade Utility";
        /// <summary>
        /// Description that triggers the separate 2.2.100 minimum version check in
        /// GetImageListByComponent.
        /// </summary>
        public const string ESERIESHUUDESCRIPTION = "Host Upgrade Utility for upgrading the E-series firmwares including GARVILIA, BIOS, LOM (Broadcom), LSI controller, PCI-e card.";

        public const string W2008R2DESCRIPTION = "UCS SCU Windows 2008-R2-x64 Driver package for UCS C-Series Servers";
        public const string W2012DESCRIPTION = "UCS SCU Windows 2012 Driver package for UCS C-Series Servers";
        public const string W2012R2DESCRIPTION = "UCS SCU Windows 2012-R2-x64 Driver package for UCS C-Series Servers";

        /// <summary>
        /// Filled by ReadOutput and ReadError on RunExe's reader threads and then appended to
        /// RunExe's output. Being static, they keep the text of the most recent run until another
        /// reader overwrites them.
        /// </summary>
        internal static string strOutput = string.Empty;
        internal static string strError = string.Empty;

        /// <summary>
        /// Hex digit counts taken from PhysicalAddress text: 12 digits are 6 bytes for a MAC, and
        /// 16 digits are the full 8 bytes of a long for WWN/WWP values.
        /// </summary>
        const int MacLength = 12;
        const int WwnWwpLength = 16;

        /// <summary>
        /// Backing list for PlatformList. It stays null until the first get fills it.
        /// </summary>
        private static List<string> _platformList = null;
        #endregion

        #region Public Methods

        #region Ip Validations

        /// <summary>
        /// Stays null until ServerMDFIdMapping is first read.
        /// </summary>
        private static Dictionary<string, string> _ServerMDFIdMapping = null;

        /// <summary>
        /// Built on first read and cached, so every caller gets the same dictionary instance and
        /// sees any changes another caller makes to it. Its 12 keys are the same platform names
        /// that PlatformList returns.
        /// </summary>
        public static Dictionary<string, string> ServerMDFIdMapping
        {
            get
            {
                if (_ServerMDFIdMapping == null)
                {
                    _ServerMDFIdMapping = new Dictionary<string, string>();
                    _ServerMDFIdMapping["C460"] = "283862074";
                    _ServerMDFIdMapping["C260"] = "283862072";
                    _ServerMDFIdMapping["C220"] = "284296253";
                    _ServerMDFIdMapping["C240"] = "284296254";
                    _ServerMDFIdMapping["C22"] = "284444317";
                    _ServerMDFIdMapping["C24"] = "284444319";
                    _ServerMDFIdMapping["C420"] = "284512335";
                    _ServerMDFIdMapping["E160D"] = "284479266";
                    _ServerMDFIdMapping["E160DP"] = "284479267";
                    _ServerMDFIdMapping["E140D"] = "284479264";
                    _ServerMDFIdMapping["E140DP"] = "284479265";
                    _ServerMDFIdMapping["E140S"] = "284479227";
                }
                return _ServerMDFIdMapping;
            }
        }

        private static Dictionary<string, string> _CodeNameToPlatformMapping = null;
        
        /// <summary>
        /// Used by ValidateHUUISO to turn the second underscore-separated part of a TOC file name
        /// into a model name. Keys are upper-case and lookups use the default case-sensitive
        /// comparer.
        /// </summary>
        public static Dictionary<string, string> CodeNameToPlatformMapping
        {
            get
            {
                if (_CodeNameToPlatformMapping == null)
                {
                    _CodeNameToPlatformMapping = new Dictionary<string, string>();
                    _CodeNameToPlatformMapping["SANLUIS1"] = "C220";
                    _CodeNameToPlatformMapping["SANLUIS2"] = "C240";
                    _CodeNameToPlatformMapping["ALAMEDA"] = "C2x";
                    _CodeNameToPlatformMapping["IMPERIAL"] = "C460M4";
                    _CodeNameToPlatformMapping["DELNORTE1"] = "C220M4";
                    _CodeNameToPlatformMapping["DELNORTE2"] = "C240M4";
                }
                return _CodeNameToPlatformMapping;
            }
        }

        /// <summary>
        /// Each get wraps the cached list in a new ObservableCollection. Callers can add or remove
        /// items without touching the cache, but a binding gets a fresh instance on every read.
        /// </summary>
        public static ObservableCollection<string> PlatformList
        {
            get
            {
                if (_platformList == null)
                {
                    _platformList = new List<string>();
                    _platformList.Add("C22");
                    _platformList.Add("C24");
                    _platformList.Add("C220");
                    _platformList.Add("C240");
                    _platformList.Add("C260");
                    _platformList.Add("C420");
                    _platformList.Add("C460");
                    _platformList.Add("E140D");
                    _platformList.Add("E140DP");
                    _platformList.Add("E140S");
                    _platformList.Add("E160D");
                    _platformList.Add("E160DP");
                }
                return new ObservableCollection<string>(_platformList);
            }
        }

        public static string ValidateIPAddress(string ipAddressText)
        {
            string errorString = string.Empty;
            if (string.IsNullOrEmpty(ipAddressText))
            {
                errorString = Properties.Resources.ErrorWrongFormatIpAddress;
            }
            else if (ipAddressText.Equals("0.0.0.0"))
            {
                errorString = Properties.Resources.ErrorWrongFormatIpAddress;
            }
            else if (string.Compare(ipAddressText, "255.255.255.255", true) == 0)
            {
                errorString = Properties.Resources.ErrorWrongFormatIpAddress;
            }
            else
            {
                ipAddressText = ipAddressText.Trim();

                // Empty entries are dropped, so "10..1.2" yields three parts and fails the count
                // of four.
                string[] ipParts = ipAddressText.Split(new char[] { DOT_CHAR }, StringSplitOptions.RemoveEmptyEntries);
                if (ipParts != null && ipParts.Length == 4)
                {
                    //0.0.0.0 - 255.255.255.255 are not valid addresses
                    //127 Reserved for loopback
                    //169 Reserved for Link-Local / Zeroconfiguration/ auto-configuration.

                    int firstOctet;
                    // A failed parse leaves firstOctet at 0, so a non-numeric first part such as
                    // "a.1.2.3" is rejected by the zero check below.
                    int.TryParse(ipParts[0], out firstOctet);

                    int lastOctet;
                    // A failed parse leaves 0 here too, so a non-numeric last part is rejected as
                    // a zero host octet.
                    int.TryParse(ipParts[3], out lastOctet);

                    if (firstOctet == 0 || firstOctet > 223 || firstOctet == 127 || firstOctet == 169
                        || lastOctet == 0 || lastOctet == 255)
                    {
                        errorString = Properties.Resources.ErrorWrongFormatIpAddress;
                    }
                    else
                    {
                        IPAddress ipAddress = null;
                        if (!IPAddress.TryParse(ipAddressText, out ipAddress))
                        {
                            errorString = Properties.Resources.ErrorWrongFormatIpAddress;
                        }
                    }
                }
                else
                {
                    errorString = Properties.Resources.ErrorWrongFormatIpAddress;
                }
            }

            return errorString;
        }

        /// <summary>
        /// Returns string.Empty only for a path that starts with two backslashes, has at least a
        /// server and a share part, and exists as a directory. Null, empty, or any text not
        /// starting with "\\" falls through to "Specify an UNC path".
        /// </summary>
        public static String ValidateUncShare(string uncAddress)
        {
            string errorString = string.Empty;

            if (!string.IsNullOrEmpty(uncAddress))
            {
                if (uncAddress[0].Equals('\\'))
                {
                    if (uncAddress.Length > 1 && uncAddress[1].Equals('\\'))
                    {
                        // The two-backslash test runs on the untrimmed text, so a leading space
                        // makes the path fail that test before this trim is reached.
                        uncAddress = uncAddress.Trim();

                        String[] uncParts = uncAddress.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                        // Example: "\\server" splits to ["server"] and is rejected, while
                        // "\\server\share" gives two parts and goes on to the existence check.
                        if (uncParts.Length < 2)
                        {
                            errorString = "UNC path specified is not valid";
                            return errorString;
                        }
                        // Directory.Exists reaches out to the network share and returns false both
                        // when the path is absent and when it cannot be accessed.
                        if (!Directory.Exists(uncAddress))
                        {
                            errorString = "UNC path specified doesn't exist";
                        }
                        return errorString;
                    }
                }
            }
            errorString = "Specify an UNC path";
            return errorString;

        }
        public static string ValidateToAddress(string toAddress, string fromAddress)
        {
            string errorString = string.Empty;

            int iEndAddress = 0;

            if (!Int32.TryParse(toAddress, out iEndAddress))
            {
                errorString = Properties.Resources.EnterAValidValueForTheEndAddress;
            }

            // Only the upper bound is checked here. A negative end such as "-3" still parses and
            // is caught by the start-greater-than-end comparison below.
            if (iEndAddress > 255)
            {
                errorString = Properties.Resources.EnterAValidValueForTheEndAddress;
            }

            if (string.IsNullOrEmpty(fromAddress))
            {
                errorString = Properties.Resources.IPAddressRangeSpecifiedIsInvalid;
            }
            else
            {
                fromAddress = fromAddress.Trim();

                string[] IpRange = fromAddress.Split(new char[] { DOT_CHAR }, StringSplitOptions.RemoveEmptyEntries);
                if (IpRange != null && IpRange.Length == 4)
                {
                    int iStartAddress = 0;
                    if (!Int32.TryParse(IpRange[3], out iStartAddress))
                    {
                        errorString = Properties.Resources.EnterAValidValueForTheEndAddress;
                    }

                    if (iStartAddress > iEndAddress)
                    {
                        errorString = Properties.Resources.IPAddressRangeSpecifiedIsInvalid;
                    }
                }
                else
                {
                    errorString = Properties.Resources.IPAddressRangeSpecifiedIsInvalid;
                }
            }

            return errorString;
        }

        /// <summary>
        /// Expects "start-end" text. Index 1 requires at least one hyphen, and
        /// ValidateIPCombination only calls this for text containing "-". Both ends must pass
        /// ValidateIPAddress first.
        /// </summary>
        public static string ValidateIpRange(string sIpRangeHyphenSeparated)
        {
            string errorString = string.Empty;

            string[] ipArray = sIpRangeHyphenSeparated.Split('-');

            if (string.IsNullOrEmpty(ValidateIPAddress(ipArray[0])) && string.IsNullOrEmpty(ValidateIPAddress(ipArray[1])))
            {
                // The ordering error is kept unless the host-count check below replaces it with
                // its own message.
                if (!CompareIPs.IsLessOrEqual(ipArray[0], ipArray[1]))
                {
                    errorString = Properties.Resources.EndIpSmaller;
                }


                // The range is rebuilt from the two validated ends only, so any text after a
                // second hyphen plays no part in the host count.
                IpAddressRange range = new IpAddressRange(IpAddressType.IpAddressRange, ipArray[0] + "-" + ipArray[1]);
                if (range.NumberOfHosts == 0)
                {
                    errorString = Properties.Resources.ErrorIpBeyondSubnet;
                }
            }
            else
            {
                errorString = Properties.Resources.ErrorWrongFormatIpAddress;
            }

            return errorString;
        }

        /// <summary>
        /// Validates the IP combination given as text. Return the dictionary containing the valid IP address
        /// </summary>
        /// <param name="ipCombinationText"></param>
        /// <param name="validationResult"></param>
        /// <returns></returns>
        public static Dictionary<string, object> ValidateIPCombination(string ipCombinationText, out string validationResult)
        {
            // Stays null until the first host is added, so any failure returns null and the caller
            // must read validationResult to learn why.
            Dictionary<string, object> dictResolvedIpAddresses = null;

            validationResult = string.Empty;

            try
            {
                if (!ipCombinationText.EndsWith("-") && !ipCombinationText.EndsWith(",") && !ipCombinationText.EndsWith("."))
                {
                    bool IsValidAddress = true;

                    // Each comma-separated element is checked as a range if it contains a hyphen,
                    // otherwise as a single address. The first failing element stops the loop and
                    // leaves its message in validationResult.
                    if (ipCombinationText.Contains(COMMA_CHAR))
                    {
                        string[] ipArray = ipCombinationText.Split(COMMA_CHAR);
                        for (int i = 0; i < ipArray.Length; i++)
                        {
                            if (ipArray[i].Contains("-"))
                            {
                                validationResult = ValidateIpRange(ipArray[i]);
                            }
                            else
                            {
                                validationResult = ValidateIPAddress(ipArray[i]);
                            }

                            if (!string.IsNullOrEmpty(validationResult))
                            {
                                IsValidAddress = false;
                                break;
                            }
                        }
                    }
                    else if (ipCombinationText.Contains("-"))
                    {
                        string validationRes = ValidateIpRange(ipCombinationText);
                        if (!string.IsNullOrEmpty(validationRes))
                        {
                            IsValidAddress = false;
                            validationResult = validationRes;
                        }
                    }
                    else
                    {
                        validationResult = ValidateIPAddress(ipCombinationText);
                    }

                    // The decision rests on validationResult alone, so any non-blank message from
                    // the branches above stops expansion.
                    IsValidAddress = string.IsNullOrWhiteSpace(validationResult);
                    if (IsValidAddress)
                    {
                        // The whole original text is expanded by IpAddressRange as a multi-range.
                        // A reported host count of 0 or above 254 is refused.
                        IpAddressRange range = new IpAddressRange(IpAddressType.MultiIpAddressRange, ipCombinationText);
                        int numOfHosts = (int)range.NumberOfHosts;
                        if (numOfHosts == 0 || numOfHosts > 254)
                        {
                            validationResult = Properties.Resources.ErrorIpBeyond254;
                        }
                        else
                        {
                            foreach (string ipAddr in range.Hosts)
                            {
                                if (dictResolvedIpAddresses == null)
                                {
                                    dictResolvedIpAddresses = new Dictionary<string, object>();
                                }
                                // Keys act as a set of addresses with null values, so an address
                                // listed twice appears once.
                                dictResolvedIpAddresses[ipAddr] = null;
                            }
                        }
                    }
                }
                else
                {
                    validationResult = Properties.Resources.ErrorWrongFormatIpAddress;
                }
            }
            catch (Exception exc)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception in method:", exc);
                // Any exception, including one raised while adding hosts, gives the generic format
                // message. The return value may then be null or hold the hosts added before the
                // failure.
                validationResult = Properties.Resources.ErrorWrongFormatIpAddress;
            }

            return dictResolvedIpAddresses;
        }


        /// <summary>
        /// Validates the network address and subnet mask. Return the dictionary containing the valid IP address
        /// </summary>
        /// <param name="networkAddress"></param>
        /// <param name="subnetMask"></param>
        /// <param name="validationResult"></param>
        /// <returns></returns>
        public static Dictionary<string, object> ValidateSubnetMaskCombination(string networkAddress, string subnetMask, out string validationResult)
        {
            // The subnet mask is not validated on its own. It is joined to the network address as
            // "address-mask" and interpreted by IpAddressRange with the SubnetMask type.
            Dictionary<string, object> dictResolvedIpAddresses = null;

            validationResult = string.Empty;

            try
            {
                // Only a valid network address leads to expansion. Otherwise the returned
                // dictionary stays null and the message explains why.
                validationResult = ValidateIPAddress(networkAddress);
                if (string.IsNullOrEmpty(validationResult))
                {
                    IpAddressRange range = new IpAddressRange(IpAddressType.SubnetMask, networkAddress + "-" + subnetMask);
                    int numOfHosts = (int)range.NumberOfHosts;
                    // Limited to between 1 and 254 hosts, the same limit that
                    // ValidateIPCombination applies.
                    if (numOfHosts == 0 || numOfHosts > 254)
                    {
                        validationResult = Properties.Resources.ErrorIpBeyond254;
                    }
                    else
                    {
                        foreach (string ipAddr in range.Hosts)
                        {
                            if (dictResolvedIpAddresses == null)
                            {
                                dictResolvedIpAddresses = new Dictionary<string, object>();
                            }
                            dictResolvedIpAddresses[ipAddr] = null;
                        }
                    }
                }                
            }
            catch (Exception exc)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception in method:", exc);
                validationResult = Properties.Resources.ErrorWrongFormatIpAddress;
            }

            return dictResolvedIpAddresses;
        }
        #endregion Ip Validations




        public static Dictionary<string, object> ValidateCSVFileInPut(string fileName, out string validationResult)
        {
            validationResult = string.Empty;
            // Keys are trimmed addresses and values are null, so duplicates across lines collapse
            // into one entry.
            Dictionary<string, object> unresolvedIPAddresses = null;

            try
            {
                if (string.IsNullOrEmpty(fileName))
                {
                    validationResult = "Specify an IP Address CSV file";
                    return unresolvedIPAddresses;
                }

                if (!File.Exists(fileName))
                {
                    validationResult = "CSV file doesn't exist. Select a valid CSV file";
                }
                else
                {
                    using (StreamReader sr = new StreamReader(fileName))
                    {
                        String inputLine;
                        while ((inputLine = sr.ReadLine()) != null)
                        {                      
                            string[] ips = inputLine.Split(new char[] { COMMA_CHAR }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (var ipAddr in ips)
                            {
                                if (!string.IsNullOrEmpty(ValidateIPAddress(ipAddr)))
                                {
                                    validationResult = "CSV file contains invalid IP addresses. Select a valid CSV file";
                                    // Returning inside the using block still disposes the reader.
                                    // A single bad entry discards every address gathered so far.
                                    return null;
                                }
                                else
                                {
                                    if (unresolvedIPAddresses == null)
                                    {
                                        unresolvedIPAddresses = new Dictionary<string, object>();
                                    }
                                    unresolvedIPAddresses[ipAddr.Trim()] = null;
                                }
                            }
                        }
                    }                    
                    // A file that is empty or holds only commas leaves the dictionary null and is
                    // reported the same way as a file with bad addresses.
                    if (unresolvedIPAddresses == null)
                    {
                        validationResult = "CSV file contains invalid IP addresses. Select a valid CSV file";
                    }
                }
            }
            catch (Exception exc)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception in method", exc);
                validationResult = "Selected CSV file is not valid";
            }

            return unresolvedIPAddresses;
        }

        public static Dictionary<string, object> GenerateAddressListFromRange(string FromAddress, string ToAddress)
        {
            Dictionary<string, object> resolvedAddresses = null;

            if (!string.IsNullOrEmpty(FromAddress) && !string.IsNullOrEmpty(ToAddress))
            {
                string[] IpRange = FromAddress.Split(new char[] { DOT_CHAR }, StringSplitOptions.RemoveEmptyEntries);

                int iStartAddress = 0;
                int iEndAddress = 0;

                if (IpRange != null && IpRange.Length == 4 && Int32.TryParse(IpRange[3], out iStartAddress) && Int32.TryParse(ToAddress, out iEndAddress) && iStartAddress <= iEndAddress)
                {
                    //generate all the addresses range from the IP Address range
                    for (int octet = iStartAddress; octet <= iEndAddress; octet++)
                    {
                        // The dictionary is created lazily inside the loop, so null, not an empty
                        // dictionary, signals that no address was produced.
                        if (resolvedAddresses == null)
                        {
                            resolvedAddresses = new Dictionary<string, object>();
                        }

                        string ip = string.Format("{0}.{1}.{2}.{3}", IpRange[0], IpRange[1], IpRange[2], octet);
                        resolvedAddresses[ip] = null;
                    }
                }
            }

            return resolvedAddresses;
        }

        /// <summary>
        /// Serializes the given object.
        /// </summary>
        /// <param name="objConfiguration">The configuration to serialize.</param>
        public static void Serialize<T>(string filename, T objConfiguration)
        {
            // The writer is opened before serialization starts, so the target file is created or
            // truncated even if serialization then throws. The exception is logged and rethrown to
            // the caller.
            using (System.IO.StreamWriter writer = new System.IO.StreamWriter(filename))
            {
                try
                {
                    // Uses the runtime type rather than T, so a derived object is written with its
                    // own members. A null object throws from GetType before anything is written.
                    XmlSerializer objSerializer = new XmlSerializer(objConfiguration.GetType());
                    objSerializer.Serialize(writer, objConfiguration);
                }
                catch (Exception exc)
                {
                    GARVILIAApplicationLogger.Instance.LogError("Exception while serializing data.", exc);
                    throw;
                }
            }
        }

        /// <summary>
        /// Serializes the given object.
        /// </summary>
        /// <param name="objConfiguration">The configuration to serialize.</param>
        public static string Serialize<T>(T objConfiguration)
        {
            // XmlSerializer writing to a StringWriter declares encoding="utf-16" in the XML
            // header, because StringWriter reports UTF-16 as its encoding.
            using (System.IO.StringWriter writer = new System.IO.StringWriter())
            {
                try
                {
                    XmlSerializer objSerializer = new XmlSerializer(objConfiguration.GetType());
                    objSerializer.Serialize(writer, objConfiguration);
                }
                catch (Exception exc)
                {
                    GARVILIAApplicationLogger.Instance.LogError("Exception while serializing data.", exc);
                    throw;
                }
                return writer.ToString();
            }
        }

        /// <summary>
        /// De Serializes the file and returns the object.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static T DeSerialize<T>(string filename)
        {
            // Opens the file by path and closes it when done. Any read or XML error is logged and
            // rethrown.
            Object retVal = null;
            using (StreamReader reader = new StreamReader(filename))
            {
                try
                {
                    XmlSerializer ser = new XmlSerializer(typeof(T));

                    // Read the current configuration.
                    retVal = (T)ser.Deserialize(reader);
                }
                catch (Exception exc)
                {
                    GARVILIAApplicationLogger.Instance.LogError("Exception while deserializing data.", exc);
                    throw;
                }
            }
            return (T)retVal;
        }

        /// <summary>
        /// DeSerializes the stream and returns the object.
        /// </summary>
        /// <param name="streamReader"></param>
        /// <returns></returns>
        public static T DeSerialize<T>(StreamReader streamReader)
        {
            // Takes ownership of the passed reader: the using block disposes it, which also closes
            // the stream under it, so callers must not use either object afterwards.
            Object retVal = null;
            using (StreamReader reader = streamReader)
            {
                try
                {
                    XmlSerializer ser = new XmlSerializer(typeof(T));

                    // Read the current configuration.
                    retVal = (T)ser.Deserialize(reader);
                }
                catch (Exception exc)
                {
                    GARVILIAApplicationLogger.Instance.LogError("Exception while deserializing data.", exc);
                    throw;
                }
            }
            return (T)retVal;
        }

        /// <summary>
        /// DeSerializes the string and returns the object.
        /// </summary>
        /// <param name="strReader"></param>
        /// <returns></returns>
        public static T DeSerialize<T>(StringReader strReader)
        {
            // The passed StringReader is disposed here as well, so it cannot be read again after
            // the call.
            Object retVal = null;
            using (StringReader reader = strReader)
            {
                try
                {
                    XmlSerializer ser = new XmlSerializer(typeof(T));

                    // Read the current configuration.
                    retVal = (T)ser.Deserialize(reader);
                }
                catch (Exception exc)
                {
                    GARVILIAApplicationLogger.Instance.LogError("Exception while deserializing data.", exc);
                    throw;
                }
            }
            return (T)retVal;
        }

        /// <summary>
        /// Extracts the given zip file to the given path.
        /// </summary>
        /// <param name="zipFilePath"></param>
        /// <param name="extractPath"></param>
        /// <returns></returns>
        public static bool ExtractZipFile(string zipFilePath, string extractPath)
        {
            // Existing files at the target are overwritten without prompting. On any failure the
            // error is logged and false is returned, and files already extracted remain on disk.
            bool isSuccess = true;
            try
            {
                using (ZipFile zip1 = new ZipFile(zipFilePath))
                {
                    zip1.ExtractAll(extractPath, ExtractExistingFileAction.OverwriteSilently);
                }
            }
            catch (Exception exc)
            {
                isSuccess = false;
                GARVILIAApplicationLogger.Instance.LogError("Exception while extracting the zip file", exc);
            }

            return isSuccess;
        }

        /// <summary>
        /// Replaces the string in the given file.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="searchString"></param>
        /// <param name="replacementString"></param>
        /// <returns></returns>
        public static bool ReplaceStringInFile(string fileName, string searchString, string replacementString)
        {
            // Returns false when the text is absent, in which case the file is left unchanged, or
            // on any exception. A null search string makes Contains throw, and an empty one makes
            // Replace throw, so both end in the catch and return false.
            bool isSuccess = true;
            try
            {
                string replacedText = string.Empty;
                string text = File.ReadAllText(fileName);
                if (text.Contains(searchString))
                {
                    // Every occurrence is replaced, not just the first.
                    replacedText = text.Replace(searchString, replacementString);
                    // An empty result is never written. For example, a file containing only the
                    // search string, replaced with "", stays unchanged while the method still
                    // returns true.
                    if (!string.IsNullOrEmpty(replacedText))
                    {
                        File.WriteAllText(fileName, replacedText);

                    }
                }
                else
                {
                    isSuccess = false;
                    GARVILIAApplicationLogger.Instance.LogError("File doesn't contain the search string.", searchString);
                }
            }
            catch (Exception exc)
            {
                isSuccess = false;
                GARVILIAApplicationLogger.Instance.LogError("Exception while replacing the string in the file", exc);
            }
            return isSuccess;
        }

        /// <summary>
        /// Thread entry point for RunExe. ReadToEnd blocks until the child process closes its
        /// standard output, then stores the whole text in strOutput.
        /// </summary>
        public static void ReadOutput(Object stream)
        {
            StreamReader sOut = (StreamReader)stream;
            strOutput = sOut.ReadToEnd();
        }

        /// <summary>
        /// Same as ReadOutput for standard error, storing the text in strError.
        /// </summary>
        public static void ReadError(Object stream)
        {
            StreamReader sErr = (StreamReader)stream;
            strError = sErr.ReadToEnd();
        }

        /// <summary>
        /// Runs an executable hidden, with its output redirected, and returns its exit code, or -1
        /// if anything fails after the argument checks. Bad arguments throw ArgumentException
        /// before any process is created. stdOutput collects a readable log of the run followed by
        /// the captured output.
        /// </summary>
        public static int RunExe(string exeName, string workingDirectory, string argsLine, int timeoutSeconds, out string stdOutput)
        {
            stdOutput = string.Empty;
            if (string.IsNullOrEmpty(exeName))
            {
                throw new ArgumentException(@"RunExe: Parameter 'exeName' was null when calling RunExe");
            }

            if (string.IsNullOrEmpty(argsLine))
            {
                stdOutput += "\n\nRunExe: 'argsLine' parameter was null. Running command line without arguments.\n";
            }

            if (string.IsNullOrEmpty(workingDirectory))
            {
                workingDirectory = Directory.GetCurrentDirectory();
                stdOutput += "\n\nRunExe: 'workingDirectory' parameter was null. Setting the working directory to the current directory, which is " + workingDirectory + "\n";

            }

            if (!Directory.Exists(workingDirectory))
            {
                throw new ArgumentException("RunExe: 'workingDirectory' specified (" + workingDirectory + ") does not exist.");
            }

            // A negative timeout becomes 0, which the wait below treats as waiting with no limit.
            if (timeoutSeconds < 0)
            {
                stdOutput += "\n\nRunExe: 'timeoutSeconds' parameter was invalid. Setting timeout to 0 (no timeout).\n";
                timeoutSeconds = 0;
            }

            // A relative exeName is resolved against the process's current directory, not
            // workingDirectory, and no search of the PATH is made.
            if (!File.Exists(exeName))
            {
                throw new ArgumentException("RunExe: File name to run (" + exeName + ") was not found. Cannot continue.");
            }

            // Fixed at false, so the redirected branch is the one that runs.
            bool bWindowedMode = false;

            int iExitCode = 0;

            Process process = new Process();

            // Reading both pipes on their own threads keeps either pipe buffer from filling and
            // stalling the child while this thread waits for it to exit.
            Thread outputThread = new Thread(new ParameterizedThreadStart(ReadOutput));
            Thread errorThread = new Thread(new ParameterizedThreadStart(ReadError));
            try
            {
                process.StartInfo.FileName = exeName;
                process.StartInfo.Arguments = argsLine;
                process.StartInfo.WorkingDirectory = workingDirectory;

                if (bWindowedMode)
                {
                    // shown, 
                    process.StartInfo.UseShellExecute = true;
                    process.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                    process.StartInfo.CreateNoWindow = true;
                }
                else //hidden
                {
                    // For hidden mode we HAVE to use UseShellExecute = false, so we can redirect
                    // StandardOutput and StandardError. The output is then read into the above member vars
                    // by the reader threads.
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.RedirectStandardError = true;
                }

                stdOutput = "\n\nRunExe: Running command line: " + process.StartInfo.FileName + " " + process.StartInfo.Arguments + "\n";
                
                process.Start();
                
                stdOutput += "\nRunExe: Process started.\n\n";

                // Working-set limits can only be set on a running process, so they are skipped if
                // it has already exited. 40 << 20 is 41,943,040 bytes (40 MiB) and 20 << 20 is 20
                // MiB.
                if (!process.HasExited)
                {
                    //the size of the memory in bytes that the associated process can consume. 
                    //specifies the minimum number of bytes of physical memory that the associated process requires when it runs

                    process.MaxWorkingSet = (IntPtr)(40 << 20);
                    process.MinWorkingSet = (IntPtr)(20 << 20);
                }
                if (!bWindowedMode)
                {
                    // The StandardOutput and StandardError streams exist only after Start, so the
                    // reader threads must be started here and not earlier.
                    outputThread.Start(process.StandardOutput);
                    errorThread.Start(process.StandardError);
                }
                // The timeout is converted to milliseconds, so 30 seconds becomes 30000. Zero
                // waits indefinitely.
                bool isExited = timeoutSeconds > 0 ? process.WaitForExit(timeoutSeconds * 1000) : process.WaitForExit(Timeout.Infinite);
                // The readers are joined only after a normal exit. After a timeout the static
                // fields are read without waiting for the reader threads.
                if (isExited && !bWindowedMode)
                {
                    outputThread.Join();
                    errorThread.Join();
                }

                stdOutput += strOutput;

                // Reached on timeout. Standard error is added before the process is killed.
                if (!isExited || !process.HasExited)
                {
                    stdOutput += strError;
                    stdOutput += "\nProgram exceeded the extended timeout allowed. Killing the process.";
                    process.Kill();
                }
                iExitCode = process.ExitCode;

                stdOutput += "\n\nRunExe: Process ended with exit code [" + iExitCode.ToString() + "]\n";

                //a non-zero exit code indicates a problem that we need to look at.
                if (iExitCode != 0)
                {
                    // Standard error is appended in full only for non-zero exit codes, so warnings
                    // printed by a program that exits with 0 are not included.
                    stdOutput += "\nRunExe: Non-zero exit code. Adding StdError output from process: \n" + strError + "\n";
                }

                return iExitCode;

            }
            catch (Exception exc)
            {
                // The stack trace, message and Data of any exception after the argument checks,
                // including a failure to start, are added to the log, and -1 is returned.
                stdOutput += "\n\nRunExe: An error occurred running " + exeName + ".\n\n" + exc.StackTrace + "\n\n" + exc.Message + "\n\n" + exc.Data + "\n\n";

                return -1;
            }
            finally
            {
                if (process != null)
                {
                    // Close releases the Process object's handles. It does not stop a child that
                    // is still running.
                    process.Close();
                }
            }
        }

        public static String GetCMSiteCode()
        {
            String retVal = String.Empty;
            try
            {
                GARVILIAApplicationLogger.Instance.LogInfo("Getting the site code from the registry");
               
                // Registry.LocalMachine uses the default view for the process's bitness, so a
                // 32-bit process on a 64-bit system reads the redirected 32-bit branch.
                RegistryKey rk = Registry.LocalMachine;
                RegistryKey subKey = rk.OpenSubKey("SOFTWARE\\Microsoft\\SMS\\Identification");
                if (subKey != null)
                {
                    // GetValue returns null when "Site Code" is missing, and the ToString call
                    // then throws. The catch logs the error and the method returns an empty
                    // string.
                    retVal = subKey.GetValue("Site Code").ToString();
                    GARVILIAApplicationLogger.Instance.LogInfo("Site code from the registry:", retVal);
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogError(string.Empty, "Site code registry is null");
                }
            }
            catch (Exception exc)
            {
                GARVILIAApplicationLogger.Instance.LogError("Excpetion while getting the Site code value from registry", exc);
            }
            return retVal;
        }
        /// <summary>
        /// Encrypts UTF-16 text with a key and IV derived from enckey and returns Base64. It
        /// returns an empty string on failure, for example when plainText is null. Even empty
        /// plaintext produces one 16-byte padded block, which is 24 Base64 characters, so an empty
        /// result always means failure.
        /// </summary>
        public static String Encrypt(String plainText, String enckey)
        {
            try
            {
                byte[] plainTextBytes = Encoding.Unicode.GetBytes(plainText);
                // Decrypt uses the same salt bytes. Changing them in only one method makes
                // existing ciphertext undecryptable.
                byte[] Salt = Encoding.ASCII.GetBytes("<SALT_PLACEHOLDER>");

                var pdb = new PasswordDeriveBytes(enckey, Salt);
                var ms = new MemoryStream();
                var aes = Rijndael.Create();
                // The key (32 bytes) and then the IV (16 bytes) are taken in sequence from one
                // derivation stream. Decrypt must request them in the same order and sizes to get
                // the same values.
                aes.Key = pdb.GetBytes(32);
                aes.IV = pdb.GetBytes(16);
                var cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write);
                cs.Write(plainTextBytes, 0, plainTextBytes.Length);
                // Closing the CryptoStream flushes the final padded block. MemoryStream.ToArray
                // still works after the stream is closed.
                cs.Close();
                byte[] encryptedData = ms.ToArray();
                return Convert.ToBase64String(encryptedData);
            }
            catch (Exception exc)
            {
                GARVILIAApplicationLogger.Instance.LogError("Excpetion while encrypting the plain text", exc);
                return string.Empty;
            }
        }

        public static String Decrypt(String cipherText, String Password)
        {
            try
            {
                // Invalid Base64, a wrong password or corrupt data surface as exceptions that are
                // logged and turned into an empty string, which is indistinguishable from
                // decrypting an empty plaintext.
                byte[] cipherBytes = Convert.FromBase64String(cipherText);
                byte[] Salt = Encoding.ASCII.GetBytes("<SALT_PLACEHOLDER>");

                PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, Salt);
                MemoryStream ms = new MemoryStream();
                Rijndael aes = Rijndael.Create();
                aes.Key = pdb.GetBytes(32);
                aes.IV = pdb.GetBytes(16);

                CryptoStream cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write);
                cs.Write(cipherBytes, 0, cipherBytes.Length);
                cs.Close();

                byte[] decryptedBytes = ms.ToArray();
                // Decodes with UTF-16 to match the encoding that Encrypt uses.
                return Encoding.Unicode.GetString(decryptedBytes);
            }
            catch (Exception exc)
            {
                GARVILIAApplicationLogger.Instance.LogError("Excpetion while decrypting the secure text", exc);
                return string.Empty;
            }
        }

        public static XmlDocument GetDownloadInfoFromCCO(NetworkCredential credentials, string serverID, WebProxy proxy, out string errorString)
        {
            // Returns the parsed response, or null with errorString set to the exception message
            // on any network, HTTP or XML failure.
            XmlDocument ccoResponse = new XmlDocument();
            errorString = string.Empty;
            try
            {
                // This ServicePointManager setting is process-wide, so it also applies to every
                // later web request in the application.
                ServicePointManager.Expect100Continue = false;

                // Setup request to IDA CCO web service
                string locatorRequest =
                    string.Format(
                        "inputXML=<?xml version=\"1.0\" encoding=\"UTF-8\"?><locator><input><mdfConcept id=\"{0}\" name=\"Calranex UCS Request\"></mdfConcept></input></locator>", serverID);

                // The endpoint comes from the "SoftwareSiteLocatorUrl" app setting, with a
                // built-in default used when that setting is absent.
                WebRequest request = WebRequest.Create(System.Configuration.ConfigurationManager.AppSettings["SoftwareSiteLocatorUrl"] ?? "https://software.vendor.example/cgi-bin/front.x/ida/locator/locator.pl");
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                // Sixty-second limit on the response, in milliseconds.
                request.Timeout = 60000;
                request.Credentials = credentials;
                if (proxy != null)
                {
                    request.Proxy = proxy;
                }
                byte[] reqEncoded =  System.Text.Encoding.UTF8.GetBytes(locatorRequest);
                // ContentLength must be set before GetRequestStream is called. The form value is
                // the UTF-8 byte length of the whole body.
                request.ContentLength = reqEncoded.Length;
                using (System.IO.Stream reqStream = request.GetRequestStream())
                {
                    reqStream.Write(reqEncoded, 0, reqEncoded.Length);
                }
                using (WebResponse webResponse = request.GetResponse())
                {
                    System.IO.Stream respStream = webResponse.GetResponseStream();
                    using (StreamReader reader = new StreamReader(respStream))
                    {
                        //  parse the XML
                        ccoResponse.Load(reader);
                    }
                }
            }
            catch (Exception exc)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception in method: " + exc.Message, exc);
                errorString = exc.Message;
                ccoResponse = null;
            }

            return ccoResponse;
        }

        public static List<CcoImageDetails> GetImageListByComponent(XmlDocument ccoResponse, WebProxy proxy, NetworkCredential credentials,
                                                                    string componentName)
        {
            // Returns null both when nothing matches componentName and on any error. With no match
            // the list is never created, so the Sort call below throws and the catch returns null.
            List<CcoImageDetails> imageList = null;
            try
            {
                // Find all the properties containing the image version
                string xPath = string.Format("//property[@value='{0}']", componentName);

                // Build list of available HUU images based upon version, keeping version numbers as text
                XmlNodeList huuImageDescriptorNodes = ccoResponse.SelectNodes(xPath);

                // Each match is a property whose value equals componentName. Its parent's property
                // children describe one image and are read into a new CcoImageDetails.
                foreach (XmlNode currentDescriptorNode in huuImageDescriptorNodes)
                {
                    CcoImageDetails huuImageDetails = new CcoImageDetails();

                    // Parse the elements in this image
                    XmlNodeList propertyNode = currentDescriptorNode.ParentNode.SelectNodes("property");

                    foreach (XmlNode node in propertyNode)
                    {
                        XmlAttribute xmlName = node.Attributes["name"];
                        XmlAttribute xmlValue = node.Attributes["value"];

                        if (xmlName != null && xmlValue != null)
                        {
                            switch (xmlName.Value)
                            {
                                // The locator's version text is normalised by GetVersionString.
                                // For example, "1.5(2)" becomes "1.5.200".
                                case IDAC_TAG_VERSION:
                                    // Convert version output to X.X.X
                                    huuImageDetails.Version = GetVersionString(xmlValue.Value);
                                    break;

                                case IDAC_TAG_IMAGE_NAME:
                                    huuImageDetails.ImageName = xmlValue.Value;
                                    break;

                                case IDAC_TAG_URL:
                                    huuImageDetails.Url = xmlValue.Value;
                                    break;

                                case IDAC_TAG_IP_URL:
                                    huuImageDetails.IpUrl = xmlValue.Value;
                                    break;

                                case IDAC_TAG_SIZE:
                                    // A size that is not a valid unsigned 32-bit number throws
                                    // here, and the whole list is discarded by the catch.
                                    huuImageDetails.Size = XmlConvert.ToUInt32(xmlValue.Value);;
                                    break;

                                case IDAC_TAG_CHECKSUM:
                                    XmlAttribute xmlType = node.Attributes["type"];
                                    // Only checksums whose type attribute is exactly "md5" are
                                    // kept. Others leave ChecksumMd5 unset.
                                    if (xmlType != null && xmlType.Value.Equals("md5"))
                                    {
                                        huuImageDetails.ChecksumMd5 = xmlValue.Value;
                                    }
                                    break;

                                case IDAC_TAG_FILE_DESCRIPTION:
                                    huuImageDetails.FileDescription = xmlValue.Value;
                                    break;

                                default:
                                    break;
                            }
                        }
                    }

                    if (imageList == null)
                    {
                        imageList = new List<CcoImageDetails>();
                    }
                   
                    //see if the images are greater than minimum version
                    if (string.Compare(huuImageDetails.FileDescription, HUUDESCRIPTION, true) == 0)
                    {
                        
                        // For this description the version must parse. A null or malformed result
                        // from GetVersionString makes the Version constructor throw and empties
                        // the whole result through the catch. Example: "1.5.200" passes the
                        // 1.5.200 minimum exactly, while "1.5.100" is skipped.
                        Version ver = new Version(huuImageDetails.Version);
                        if (ver.CompareTo(new Version("1.5.200")) >= 0)
                        {
                            huuImageDetails.Proxy = proxy;
                            huuImageDetails.Credentials = credentials;
                            imageList.Add(huuImageDetails);
                        }
                    }
                    //ESERIES
                    else if (string.Compare(huuImageDetails.FileDescription, ESERIESHUUDESCRIPTION, true)== 0)
                    {
                        
                        // The E-series minimum is 2.2.100. Images with any other description skip
                        // version filtering and are always added.
                        Version ver = new Version(huuImageDetails.Version);
                        if (ver.CompareTo(new Version("2.2.100")) >= 0)
                        {
                            huuImageDetails.Proxy = proxy;
                            huuImageDetails.Credentials = credentials;
                            imageList.Add(huuImageDetails);
                        }
                    }
                    else
                    {
                        // Proxy and credentials are copied onto every kept image so that Download
                        // can reuse them later.
                        huuImageDetails.Proxy = proxy;
                        huuImageDetails.Credentials = credentials;
                        imageList.Add(huuImageDetails);
                    }
                }

                // sort the image list (so entry 1 is our preferred download)
                imageList.Sort(new CcoImageVersionComparer());
            }
            catch (Exception exc)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception in method: " + exc.Message, exc);
                imageList = null;
            }
            return imageList;
        }

        //Download the zip file
        public delegate void DownloadProgressDelegate(int percProgress, string imageName);
        /// <summary>
        /// Streams the image URL to localPath in 2 MB chunks, overwriting any existing file, and
        /// calls progressDelegate whenever the whole-number percentage rises. Example: with Size
        /// 10,000,000, the first 2,097,152 bytes give 20, so the delegate receives 20. Any failure
        /// is wrapped in ApplicationException, and a partly written file is left in place.
        /// </summary>
        public static void Download(CcoImageDetails huuImageDetails, string localPath, DownloadProgressDelegate progressDelegate)
        {
            long fileSize = Convert.ToInt64(huuImageDetails.Size);

            GARVILIAApplicationLogger.Instance.LogInfo(
                string.Format("Attempting to download file (Uri={0}, LocalPath={1})",
                              huuImageDetails.Url, localPath));
            int byteSize = 0;
            int bytesRead = 0;
            try
            {
                using (var webClient = new WebClient() {Credentials = huuImageDetails.Credentials})
                {
                    if (huuImageDetails.Proxy != null)
                    {
                        webClient.Proxy = huuImageDetails.Proxy;
                    }
                    // download the file
                    using (System.IO.Stream inStream = webClient.OpenRead(new Uri(huuImageDetails.Url)))
                    using (System.IO.Stream outStream = new FileStream(localPath, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        byte[] downloadBuffer = new byte[1024*1024*2]; //2MB
                        int percProgress = 0;
                        while ((byteSize = inStream.Read(downloadBuffer, 0, downloadBuffer.Length)) > 0)
                        {
                            bytesRead += byteSize;
                            outStream.Write(downloadBuffer, 0, byteSize);
                            // The percentage is based on the Size reported by the locator, not on
                            // the response length.
                            int perc = (int) ((double) bytesRead/fileSize*100);
                            if (perc > percProgress)
                            {
                                GARVILIAApplicationLogger.Instance.LogInfo(
                                    string.Format("Downloading (BytesRead={0}, Perc={1})...", bytesRead, percProgress));
                                percProgress = perc;

                                if (progressDelegate != null)
                                {
                                    progressDelegate.Invoke(percProgress, huuImageDetails.ImageName);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                throw new ApplicationException(
                    string.Format("Error downloading file (Exception={0})", exc.Message), exc);
            }
        }

       

        /// <summary>
        /// Joins the parts with dots and trims the trailing separators. For example,
        /// ["1","5","200"] gives "1.5.200", and ["1","2",""] gives "1.2".
        /// </summary>
        private static string ConcatVersion(string[] verSplit)
        {
            string retV = string.Empty;
            foreach (string item in verSplit)
            {
                retV = retV + item + DOT_CHAR;
            }
            retV = retV.TrimEnd(DOT_CHAR);
            return retV;
        }
        /// <summary>
        /// Turns text like "2.0(3a)" into a dotted version with a three-character third part.
        /// Parentheses become dots ("2.0.3a."), the trailing dot is trimmed, "3a" is converted to
        /// "365", and the result is "2.0.365". Null input returns an empty string from the catch,
        /// and input with fewer than three parts, such as "1.5", throws on index 2 and returns the
        /// dot-replaced text "1.5".
        /// </summary>
        private static string GetVersionString(string version)
        {
            string retVersion = string.Empty;
            try
            {
                retVersion = version.Replace('(', DOT_CHAR);
                retVersion = retVersion.Replace(')', DOT_CHAR);

                if (retVersion.EndsWith("."))
                {
                    retVersion = retVersion.TrimEnd(DOT_CHAR);
                }

                string[] verSplit = retVersion.Split(DOT_CHAR);

                int num = 0;
                //We are expecting the input to have max 4 .(dot) values. Return null for invalid input
                if (verSplit.Length >= 5)
                    return null;

                // A third part that is not purely numeric has its first letter replaced by its
                // character code. The part is upper-cased first, so letters become codes 65 to 90.
                bool result = Int32.TryParse(verSplit[2], out num);
                //if conversion is not successful, result is false
                if (!result)
                {
                    verSplit[2] = ConvertToNumber(verSplit[2].ToUpper());
                }

                //If the version is not in XXX format then append remaining places with 0
                if (verSplit[2].Length != 3)
                {
                    // The third part is forced to exactly three characters: "2" becomes "200",
                    // "12" becomes "120", and a longer part is cut, so "10A", converted to "1065",
                    // becomes "106".
                    char[] verStrArr = new char[3];
                    for (int i = 0; i < 3; i++)
                    {
                        if (i <= (verSplit[2].Length - 1))
                            verStrArr[i] = verSplit[2][i];
                        else
                            verStrArr[i] = '0';
                    }
                    verSplit[2] = new string(verStrArr);
                }
                retVersion = ConcatVersion(verSplit);
            }
            catch (Exception exc)
            {
                GARVILIAApplicationLogger.Instance.LogError("Error while getting version string ", exc);
            }
            return retVersion;
        }

        /// <summary>
        /// Only the first letter found is converted, but every occurrence of that letter is
        /// replaced with its decimal code. For example, "2B" becomes "266" and "AA" becomes "6565".
        /// Letters other than the first one found are left untouched.
        /// </summary>
        private static string ConvertToNumber(string value)
        {
            for (int i = 0; i < value.Length; i++)
            {
                if (Char.IsLetter(value[i]))
                {
                    int asciiVal = Convert.ToInt32(value[i]);
                    value = value.Replace(value[i].ToString(), asciiVal.ToString());
                    break;
                }
            }
            return value;
        }

        /// <summary>
        /// Returns string.Empty when the zip holds exactly one DriverPackageInfo.xml that
        /// deserializes and suits the SP1 setting. driverInfo is assigned whenever deserialization
        /// succeeds, even when an error message is returned. More than one matching entry makes
        /// SingleOrDefault throw, which ends in the generic invalid-zip message.
        /// </summary>
        public static string ValidateZipFile(string zipFilePath, bool isSP1, ref DriverPackageInformation driverInfo)
        {
            string errorString = string.Empty;
            try
            {
                string tempPath = Path.GetTempPath();

                using (ZipFile zip1 = new ZipFile(zipFilePath))
                {
                    ZipEntry entry = zip1.Entries.SingleOrDefault(e => Path.GetFileName(e.FileName).Equals(DRIVERFILENAME));

                    //Check for the presence of the driver info file
                    if (entry != null)
                    {
                        entry.Extract(tempPath, ExtractExistingFileAction.OverwriteSilently);

                        // Extract recreates the entry's folder path under the temp directory, so
                        // combining with the full entry name finds the extracted file. Only the
                        // file is deleted afterwards, not its folders.
                        string driverInfoFile = Path.Combine(tempPath, entry.FileName);

                        if (File.Exists(driverInfoFile))
                        {
                            //Verify if the information in the driver info file is in valid format
                            driverInfo = DeSerialize<DriverPackageInformation>(driverInfoFile);

                            if (driverInfo != null)
                            {
                                //Windows 2012 packages are not supported when SP1 is not present
                                if (!isSP1 && driverInfo.PackageName.Contains("2012"))
                                {
                                    errorString = Properties.Resources.UnsupportedZip;
                                }
                            }
                            else
                            {
                                GARVILIAApplicationLogger.Instance.LogError("Unable to deserialize driver information file");

                                errorString = Properties.Resources.SelectedZipFileIsInvalid1;
                            }

                            File.Delete(driverInfoFile);
                        }
                        else
                        {
                            GARVILIAApplicationLogger.Instance.LogError("Unable to extract the driver information file");

                            errorString = Properties.Resources.SelectedZipFileIsInvalid1;
                        }
                    }
                    else
                    {
                        GARVILIAApplicationLogger.Instance.LogError("Unable to find the driver information file");

                        errorString = Properties.Resources.SelectedZipFileIsInvalid1;
                    }
                }
            }
            catch (Exception exc)
            {
                errorString = "Specified zip file is not valid";
                GARVILIAApplicationLogger.Instance.LogError("Exception while extracting the zip file", exc);
            }

            return errorString;
        }

        /// <summary>
        /// Pings the Server and returns true if server is pingable.
        /// </summary>
        /// <param name="sServerName">Name of the server.</param>
        /// <returns></returns>
        public static bool PingServer(string sServerName)
        {
            // Waits up to 3 seconds for one echo reply. Unresolvable names, null input and other
            // exceptions all yield false.
            try
            {
                Ping p = new Ping();
                PingReply r;
                r = p.Send(sServerName, 3000);
                if (r != null && r.Status == IPStatus.Success)
                {
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Ensures that the specified version of JRE exists in the target system.
        /// </summary>
        /// <param name="is64Bit">if true then target OS is 64 bit</param>
        /// <returns></returns>
        public static bool IsJREVersionValid(bool is64Bit)
        {
            // Reads CurrentVersion under the Java Runtime Environment key in the chosen registry
            // view and accepts 1.6 or later. For example, "1.8" passes and "1.5" fails. Text the
            // Version constructor cannot parse, such as a value with an underscore, throws, is
            // logged, and yields false.
            bool bRetVal = false;
            try
            {
                RegistryKey registry;
                if (is64Bit)
                {
                    registry = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                }
                else
                {
                    registry = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                }
                RegistryKey jreKey = registry.OpenSubKey("SOFTWARE\\JavaSoft\\Java Runtime Environment");
                if (jreKey != null)
                {
                    object currentJRE = jreKey.GetValue("CurrentVersion");
                    if (currentJRE != null)
                    {
                        GARVILIAApplicationLogger.Instance.LogInfo("JRE Version is ", currentJRE.ToString());
                        Version requiredVersion = new Version("1.6");

                        //This returns a value <= 0 if the installed version is equal to or greater than the required version.
                        if (requiredVersion.CompareTo(new Version(currentJRE.ToString())) <= 0)
                        {
                            bRetVal = true;
                        }
                    }
                    else
                    {
                        GARVILIAApplicationLogger.Instance.LogError("Current version key doesn't exist in the registry");
                    }
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogError("JAVA key doesn't exist in the registry");
                }
            }
            catch (Exception exc)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while getting the javaws.exe path", exc);
            }
            return bRetVal;
        }

        /// <summary>
        /// Gets the Java installation path from the registry.
        /// </summary>
        /// <param name="is64Bit">if true then target OS is 64 bit</param>
        /// <returns></returns>
        public static string GetJavaWSPath(bool is64Bit)
        {
            // Follows CurrentVersion under the Java Web Start key to the subkey named after it,
            // reads its Home value, and returns Home\javaws.exe if that file exists. A missing
            // value makes ToString throw, which is logged, and any failure returns an empty
            // string.
            string retVal = string.Empty;
            string JAVAPath = string.Empty;
            try
            {
                RegistryKey registry;
                if (is64Bit)
                {
                    registry = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                }
                else
                {
                    registry = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                }
                RegistryKey jreKey = registry.OpenSubKey("SOFTWARE\\JavaSoft\\Java Web Start");
                if (jreKey != null)
                {
                    string currentJRE = jreKey.GetValue("CurrentVersion").ToString();
                    if (!string.IsNullOrEmpty(currentJRE))
                    {
                        RegistryKey currVersionKey = jreKey.OpenSubKey(currentJRE);
                        if (currVersionKey != null)
                        {
                            JAVAPath = currVersionKey.GetValue("Home").ToString();
                            if (Directory.Exists(JAVAPath))
                            {
                                retVal = Path.Combine(JAVAPath, "javaws.exe");
                                if (!File.Exists(retVal))
                                {
                                    retVal = string.Empty;
                                    GARVILIAApplicationLogger.Instance.LogError("javaws.exe doesn't exist in the path" + JAVAPath);
                                }
                                else
                                {
                                    GARVILIAApplicationLogger.Instance.LogInfo("javaws.exe is found under " + retVal);
                                }
                            }
                            else
                            {
                                GARVILIAApplicationLogger.Instance.LogError("JAVA path mentioned in the registry doesn't exist");
                            }
                        }
                        else
                        {
                            GARVILIAApplicationLogger.Instance.LogError("Current version key doesn't exist in the registry");
                        }
                    }
                    else
                    {
                        GARVILIAApplicationLogger.Instance.LogError("Current version value is empty");
                    }
                }
                else
                {
                    GARVILIAApplicationLogger.Instance.LogError("JAVA key doesn't exist in the registry");
                }
            }
            catch (Exception exc)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while getting the javaws.exe path", exc);
            }
            return retVal;
        }

        /// <summary>
        /// Validates HUU iso
        /// </summary>
        /// <param name="shareInfo">share information of the HUU ISO</param>
        /// <param name="serverModel">server model read from the HUU ISO</param>
        /// <param name="componentList">list of Components from the HUU ISO</param>
        /// <returns>bool</returns>
        public static bool ValidateHUUISO(ShareInformation shareInfo, out string serverModel, out List<DeviceComponent> componentList)
        {
            // Returns true when the ISO has a table-of-contents file. serverModel and
            // componentList can still be empty or null in that case. The share connection is set
            // up through UncAccessValidation and is always removed in the finally block.
            bool retVal = false;
            serverModel = string.Empty;
            componentList = null;

            UncAccessValidation uncAccessValidation = new UncAccessValidation(shareInfo.ShareName, shareInfo.User, shareInfo.Domain, shareInfo.Password);
            try
            {
                // The ISO is opened only when the share connection reports LastError 0. Otherwise
                // the method returns false without logging.
                if (uncAccessValidation.LastError == 0)
                {
                    GARVILIAApplicationLogger.Instance.LogInfo("Opening the ISO File now..");

                    using (FileStream fileStream = System.IO.File.Open(shareInfo.SharePath, FileMode.Open, FileAccess.Read))
                    {
                        // The second argument asks CDReader to read Joliet names when the image
                        // has them.
                        CDReader cdReader = new CDReader(fileStream, true);

                        GARVILIAApplicationLogger.Instance.LogInfo("Checking for table of content in the ISO File now..");

                        // Table of content sitting in ISO
                        // Id  Version     Build                 Component
                        // BIOS:
                        // C220       2.0.2c   B.200.2.0.2c.0629121956(USB)   BIOS

                        string tocFilePath = string.Empty;
                        //Check for *_SANLUIS1.xml
                        var tocFile = cdReader.GetFiles(@"");
                        if (tocFile != null || tocFile.Length >= 1)
                        {
                            // Prefers the first root file whose name starts with "\TOC", such as
                            // "\TOC_SANLUIS1.xml", and falls back to TOC.XML.
                            tocFilePath = tocFile.FirstOrDefault(x => x.StartsWith(@"\TOC"));
                            if (string.IsNullOrEmpty(tocFilePath))
                            {
                                tocFilePath = TOCXML;
                            }
                        }
                        retVal = cdReader.FileExists(tocFilePath);
                        if (retVal)
                        {
                            GARVILIAApplicationLogger.Instance.LogInfo("Got the table of content now getting version of the HUU..");

                            using (SparseStream fs = cdReader.OpenFile(tocFilePath, FileMode.Open, FileAccess.Read))
                            {
                                // DeSerialize disposes the StreamReader and therefore fs as well.
                                // Distinct with DeviceComponentComparer removes components that
                                // the comparer treats as equal.
                                TOC tocInfo = Utilities.DeSerialize<TOC>(new StreamReader(fs));
                                componentList = tocInfo.ComponentList.Distinct(new DeviceComponentComparer()).ToList();
                            }

                            //Get the platform
                            GARVILIAApplicationLogger.Instance.LogInfo("Getting the Model Information from the ISO");

                            if (cdReader.FileExists(HUURELEASEFILE))
                            {
                                using(SparseStream fs = cdReader.OpenFile(HUURELEASEFILE, FileMode.Open, FileAccess.Read))
                                {
                                    if (fs != null)
                                    {
                                        using (StreamReader reader = new StreamReader(fs))
                                        {
                                            while (!reader.EndOfStream)
                                            {
                                                string line = reader.ReadLine();
                                                if (line.Contains("appSubTitle"))
                                                {
                                                    System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
                                                    // The matched line must be well-formed XML on its
                                                    // own. If it is not, LoadXml throws, but retVal is
                                                    // already true, so the method still returns true
                                                    // with the components read and no model.
                                                    xmldoc.LoadXml(line);
                                                    serverModel = xmldoc.InnerText;                                                   
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    GARVILIAApplicationLogger.Instance.LogError("Unable to get the version of HUU..");
                                }                                
                            }
                            else
                            {
                                if (string.Compare(tocFilePath, TOCXML, true) != 0)
                                {
                                    // Example: "\TOC_SANLUIS1.xml" loses ".xml", splits on '_'
                                    // into ["\TOC","SANLUIS1"], and the second part maps to
                                    // "C220". The ".xml" removal is case-sensitive.
                                    string[] platform = tocFilePath.Replace(".xml", "").Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
                                    if (platform != null && platform.Length >= 2)
                                    {
                                        // TryGetValue sets serverModel to null when the code name
                                        // is unknown.
                                        CodeNameToPlatformMapping.TryGetValue(platform[1], out serverModel);
                                    }
                                }
                            }                            
                        }
                        else
                        {
                            GARVILIAApplicationLogger.Instance.LogError("Table of content in the ISO is not present..");
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception in method :" + exc.Message, exc);
            }
            finally
            {
                uncAccessValidation.NetUseDelete();
            }
            return retVal;
        }

        /// <summary>
        /// Gets the list of components from the huu.
        /// </summary>
        /// <param name="huuIsoPath">The huu iso path.</param>
        /// <returns>list of components</returns>
        public static List<DeviceComponent> GetDeviceComponentListFromHUU(string huuIsoPath)
        {
            // Uses the same TOC lookup as ValidateHUUISO but on a local path and without a share
            // connection. It returns null when no TOC is found or on any error.
            List<DeviceComponent> componentList = null;
            try
            {
                GARVILIAApplicationLogger.Instance.LogInfo("Opening the ISO File now..");

                using (FileStream fileStream = System.IO.File.Open(huuIsoPath, FileMode.Open, FileAccess.Read))
                {
                    CDReader cdReader = new CDReader(fileStream, true);
                    // Table of content sitting in ISO
                    // Id  Version     Build                 Component
                    // BIOS:
                    // C220       2.0.2c   B.200.2.0.2c.0629121956(USB)   BIOS

                    string tocFilePath = string.Empty;
                    //Check for *_SANLUIS1.xml
                    var tocFile = cdReader.GetFiles(@"");
                    if (tocFile != null || tocFile.Length >= 1)
                    {
                        tocFilePath = tocFile.FirstOrDefault(x => x.StartsWith(@"\TOC"));
                        if (string.IsNullOrEmpty(tocFilePath))
                        {
                            tocFilePath = TOCXML;
                        }
                    }
                    
                    GARVILIAApplicationLogger.Instance.LogInfo("Checking for table of content in the ISO File now..");
                    if (cdReader.FileExists(tocFilePath))
                    {
                        GARVILIAApplicationLogger.Instance.LogInfo("Got the table of content now getting version of the HUU..");

                        using (SparseStream fs = cdReader.OpenFile(tocFilePath, FileMode.Open, FileAccess.Read))
                        {
                            TOC tocInfo = Utilities.DeSerialize<TOC>(new StreamReader(fs));
                            componentList = tocInfo.ComponentList.Distinct(new DeviceComponentComparer()).ToList();
                        }
                    }
                    else
                    {
                        GARVILIAApplicationLogger.Instance.LogError("Table of content in the ISO is not present..");
                    }
                }
            }
            catch (Exception exc)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception in method :" + exc.Message, exc);
            }
            return componentList;
        }

        /// <summary>
        /// Launches the GARVILIA WEB UI.
        /// </summary>
        /// <param name="serialTag">Serial Tag.</param>
        /// <param name="urlAddress">Url Address.</param>
        public static string LaunchGARVILIAWebUI(string serialTag, string urlAddress)
        {
            string errorString = string.Empty;
            try
            {
                GARVILIAApplicationLogger.Instance.LogInfo(serialTag, "Launching GARVILIA Web UI for ", urlAddress);
                // Passing a URL to Process.Start opens it through the shell's default handler,
                // normally the default browser. A failure returns the resource error message.
                Process.Start(urlAddress);
            }
            catch (Exception exc)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception in method", exc);
                errorString = Properties.Resources.UnableToLaunchTheCalranexIMCWebUI;
            }
            return errorString;
        }
        public static long retIpTag(string Ip)
        {
            string tmp = Ip.Trim();
            string[] arry = tmp.Split('.');
            string ipTag = string.Empty;
            for (int index = 0; index < arry.Length; index++)
            {
                if (arry[index].Trim().Length == 1)
                {
                    ipTag = ipTag + "00" + arry[index].Trim();
                }
                else if (arry[index].Trim().Length == 2)
                {
                    ipTag = ipTag + "0" + arry[index].Trim();
                }
                else if (arry[index].Trim().Length == 3)
                {
                    ipTag = ipTag + arry[index].Trim();
                }
            }
            return Convert.ToInt64(ipTag);
        }

        public static bool ValidatePropertyValue(UcsPropertyRestriction restriction, string input, out string error)
        {
            // Checks run in this order: empty input, length limits, value set, pattern, then
            // numeric ranges. A value-set hit returns true at once. A pattern, when present,
            // decides the result on its own and skips the ranges.
            error = null;
            if (string.IsNullOrEmpty(input))
            {
                error = "Value is Empty";
                return false;
            }
            // MinLength and MaxLength are nullable, so a limit that is absent is skipped.
            if (restriction.MinLength != null && input.Length < restriction.MinLength)
            {
                error = string.Format("Length of input value is less than {0}", restriction.MinLength.Value);
                return false;
            }
            if (restriction.MaxLength != null && input.Length > restriction.MaxLength)
            {
                error = string.Format("Length of input value is greater than {0}", restriction.MaxLength.Value);
                return false;
            }
            if (restriction.ValueSet != null && restriction.ValueSet.Count > 0)
            {
                // Exact, case-sensitive match. Example: with the set {"on","off"} and no pattern
                // or range, "maybe" falls through to the final check and returns "Not a valid
                // value."
                foreach (string s in restriction.ValueSet)
                {                    
                        if (s.Equals(input))
                        {
                            return true;
                        }                   
                }
            }
            if (!string.IsNullOrEmpty(restriction.Pattern))
            {
                
                    // The pattern is wrapped as "^(...)$", so alternations like "a|b" must match
                    // the whole input rather than just part of it.
                    Match val = System.Text.RegularExpressions.Regex.Match(input, "^(" + restriction.Pattern + ")$");
                    if (val.Success)
                    {
                        return true;
                    }
                
                error = "Not a valid value.";
                return false;
            }

            bool bRangeFormatValidated = false;
            if (restriction.Range != null && restriction.Range.Count > 0)
            {
                ulong value;
                // A non-numeric input against a range restriction returns false straight away and
                // leaves error null.
                if (ulong.TryParse(input, out value))
                {
                    bRangeFormatValidated = true;
                    foreach (string s in restriction.Range)
                    {
                        // Range entries must look like "min-max" with digits only, and both ends
                        // are inclusive. With ["1-10","20-30"], an input of "25" matches the
                        // second entry. Malformed entries never match.
                        Regex r = new Regex("^(?<min>[0-9]{1,})\\-(?<max>[0-9]{1,})$");
                        var val = r.Match(s);
                        ulong min, max;
                        if (val.Success && ulong.TryParse(val.Groups["min"].Value, out min) && ulong.TryParse(val.Groups["max"].Value, out max) && (min <= value && value <= max))
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            // Reached when some restriction existed but none accepted the input. Only an input
            // with no value set, pattern or range at all gets true.
            if (bRangeFormatValidated
                || (restriction.ValueSet != null && restriction.ValueSet.Count > 0
                || !string.IsNullOrEmpty(restriction.Pattern)))
            {
                if (string.IsNullOrEmpty(error))
                {
                    error = "Not a valid value.";
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// Here Pattern holds a numeric "min-max" range, not a regular expression. For example,
        /// "1-4094" accepts "100" and rejects "5000" with "Value is out of Range". An empty Pattern
        /// returns false and leaves error unchanged.
        /// </summary>
        public static bool ValidatePropertyValue(string Pattern, string input, ref string error)
        {
            if (string.IsNullOrEmpty(input))
            {
                error = "Value is Empty";
                return false;
            }
            if (!string.IsNullOrEmpty(Pattern))
            {
                ulong value;
                if (ulong.TryParse(input, out value))
                {
                    Regex r = new Regex("^(?<min>[0-9]{1,})\\-(?<max>[0-9]{1,})$");
                    var val = r.Match(Pattern);
                    ulong min, max;
                    if (val.Success && ulong.TryParse(val.Groups["min"].Value, out min) && ulong.TryParse(val.Groups["max"].Value, out max) && (min <= value && value <= max))
                    {
                        return true;
                    }
                }
                error = "Value is out of Range";
            }
            return false;
        }
        public static string ConvertLongToMacWwnWwpValue(long MacWwnWwp, ConfigurationPoolType pooltype)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // BitConverter writes the long in machine byte order, which is low byte first on
                // little-endian hardware. Reversing the hex pairs below restores the usual
                // most-significant-first text.
                byte[] buffer = BitConverter.GetBytes(MacWwnWwp);
                PhysicalAddress physicalAddress = new PhysicalAddress(buffer);
                string physicaladdressstring = pooltype == ConfigurationPoolType.MacPool
                                                   ? physicalAddress.ToString().Substring(0, MacLength)
                                                   : physicalAddress.ToString().Substring(0, WwnWwpLength);

                // Example: 0x001122334455 gives bytes 55 44 33 22 11 00 00 00, so the hex text is
                // "5544332211000000". The first 12 digits are kept for a MAC, and inserting each
                // pair at the front yields ":00:11:22:33:44:55". The leading colon is then dropped
                // to give "00:11:22:33:44:55".
                for (int i = 0; i < physicaladdressstring.Length; i++, i++)
                {
                    sb.Insert(0, physicaladdressstring.Substring(i, 2));
                    sb.Insert(0, ":");
                }
                return sb.ToString().Substring(1, sb.ToString().Length - 1);
            }
            catch (Exception exc)
            {
                GARVILIAApplicationLogger.Instance.LogError("Error while converting long to MacWwnWwp", exc);
                return null;
            }
        }
        public static long ConvertMacWwnWwpValueToLong(string MacWwnWwp)
        {
            try
            {
                // Inverse of ConvertLongToMacWwnWwpValue. "00:11:22:33:44:55" becomes hex
                // 001122334455, which is 73588229205. Sixteen hex digits with the top bit set
                // parse as a negative long. A failure returns 0, the same value as an all-zero
                // address.
                string physicaladdressstring = MacWwnWwp.Replace(":", string.Empty);
                long value = long.Parse(physicaladdressstring, System.Globalization.NumberStyles.HexNumber, NumberFormatInfo.CurrentInfo);
                return value;
            }
            catch (Exception exc)
            {
                GARVILIAApplicationLogger.Instance.LogError("Error while converting MacWwnWwp to long ", exc);
                return 0;
            }
        }

        /// <summary>
        /// Gets the IP block from IP pool.
        /// </summary>
        /// <param name="ipAddr">The IP addr.</param>
        /// <param name="ipPool">The IP pool.</param>
        /// <returns></returns>
        public static IpPoolBlock GetIpBlockFromIpPool(string ipAddr, IpAddressPool ipPool)
        {
            // Returns the first block whose From-To range contains the address, or null when there
            // are no blocks or no match.
            IpPoolBlock ipBlock = null;
            if (ipPool.PoolBlocks != null)
            {
                //filtering the Block Info where given IP addr is present
                ipBlock = ipPool.PoolBlocks.Where(x => DoesIPExists(ipAddr, x.From, x.To)).FirstOrDefault();
            }
            return ipBlock;
        }

        public static bool DoesIPExists(string ipAddr, string p1, string p2)
        {
            // Expands the whole range into its host list on every call, so the cost grows with the
            // size of the range. The match is an exact string comparison against the Hosts
            // entries.
            IpAddressRange ipRng = new IpAddressRange(IpAddressType.IpAddressRange, string.Format("{0}-{1}", p1, p2));
            return ipRng.Hosts != null && ipRng.Hosts.Contains(ipAddr);
        }


        /// <summary>
        /// Performs Deep copy of given object.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sourceObj"></param>
        /// <returns>new object</returns>
        public static T DeepCopy<T>(T sourceObj)
        {
            try
            {
                // Round-trips the object through BinaryFormatter, so the whole object graph must
                // be serializable. The copy shares no references with the source.
                var ms = new MemoryStream();
                var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                formatter.Serialize(ms, sourceObj);
                ms.Position = 0;
                // The resolver is attached only around Deserialize so that the Types assembly can
                // be located from the install directory while the copy is rebuilt.
                AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
                T copy = (T)formatter.Deserialize(ms);
                AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
                return copy;
            }
            catch (Exception exc)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception in method: ", exc);
                throw exc;
            }
        }

       

        private static System.Reflection.Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                // Only the Types assembly is loaded from the directory returned by
                // GetApplicationPath. Every other request, and any load failure, is answered with
                // the executing assembly.
                if (args.Name.Contains("Calranex.Integration.Types"))
                {
                    string path = System.IO.Path.Combine(Utilities.GetApplicationPath(), "Calranex.Integration.Types.dll");
                    GARVILIAApplicationLogger.Instance.LogDebug(string.Empty, "Loading the Types dll from ", path);


                    System.Reflection.Assembly asm = System.Reflection.Assembly.LoadFrom(path);
                    if (asm != null)
                    {
                        return asm;
                    }
                }
            }
            catch (Exception exc)
            {
                GARVILIAApplicationLogger.Instance.LogDebug(string.Empty, "Exception while resolving assembly", exc.Message, exc.StackTrace);
            }

            return System.Reflection.Assembly.GetExecutingAssembly();
        }

        /// <summary>
        /// Makes a shallow copy through the protected MemberwiseClone, found on the runtime type by
        /// reflection. Reference-type fields in the copy point to the same objects as the original,
        /// and a null input returns null.
        /// </summary>
        public static T CloneObject<T> (this T obj) where T : class
        {
            if (obj == null)
            {
                return null;
            }

            var method = obj.GetType().GetMethod("MemberwiseClone", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);

            if (method != null)
            {
                return method.Invoke(obj, null) as T;
            }
            return null;
        }


        /// <summary>
        /// Gets the ucs task object.
        /// </summary>
        /// <param name="serverInfo">The server info.</param>
        /// <param name="calranexConfigurationProfile">The calranex configuration profile.</param>
        /// <param name="profileType"></param>
        /// <param name="extraData"></param>
        /// <param name="scheduleID"></param>
        /// <returns>config task object</returns>
        public static ConfigurationTask GetCalranexUcsTaskObject(CalranexUCSServer serverInfo, CalranexConfigurationProfile calranexConfigurationProfile, string profileType, string extraData, string scheduleID)
        {
            // Wraps a profile as a task: a new GUID as id, the profile serialized to XML as
            // TaskData, and an empty status. An exception is logged, and the task filled up to
            // that point is returned rather than null.
            ConfigurationTask configTask = null;
            try
            {
                configTask = new ConfigurationTask();
                configTask.TaskId =  Guid.NewGuid().ToString(); 
                configTask.TaskData = Serialize<CalranexConfigurationProfile>(calranexConfigurationProfile);
                configTask.TaskType = profileType;
                configTask.ExtraData = extraData;
                configTask.ServerID = serverInfo.ResourceId;
                configTask.Hostname = serverInfo.Name;
                configTask.TaskStatus = string.Empty;
            }
            catch (Exception exc)
            {
                GARVILIAApplicationLogger.Instance.LogError("Error while getting Ucs Task Object ", exc);
            }
            return configTask;
        }

        /// <summary>
        /// Gets the installation directory of the application from the registry.
        /// </summary>
        /// <returns>installation directory or an empty string</returns>
        public static string GetApplicationPath()
        {
            // Always reads the 32-bit registry view. A missing key returns "", and a missing
            // InstallDirectory value makes ToString throw, which the empty catch turns into "" as
            // well.
            try
            {
                RegistryKey registry = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                RegistryKey installKey = registry.OpenSubKey("SOFTWARE\\Calranex\\IMC Integration Pack for Configuration Manager");
                if (installKey != null)
                {
                    object installDirectory = installKey.GetValue("InstallDirectory");
                    return installDirectory.ToString();
                }
            }
            catch (Exception)
            {
            }
            return "";
        }

        #endregion
    }
}
