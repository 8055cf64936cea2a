/*
 * Backs a dialog that collects an account name and password, optional proxy settings and a server
 * platform, then fetches an XML description of available downloads and the image list for one
 * component. Field checks run through the IDataErrorInfo indexer, which also caches each field's
 * latest message in a matching errMsg field. OkCommand runs GetCCOImageList, which shows the first
 * cached message, or a missing-platform message, in a message box and stops there; otherwise it
 * fetches XmlResponse using the credentials, PlatformID and Proxy, fills DownloadList and calls
 * CloseButtonHandler. The two proxy switches control which proxy fields are validated and whether
 * Proxy carries credentials.
 */
using Calranex.Integration.Common;
using Calranex.Integration.Types;
using Calranex.Integration.UI.Common.Command;
using Calranex.Integration.UI.Common.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using System.Windows.Forms;
namespace Calranex.Integration.UI.Common.ViewModel
{
    public class DownloadViewModel : NotifyPropertyChanged, IDataErrorInfo
    {
        #region Private Properties
        private string _userName;
        private string _password;
        private bool _IsProxyAuthentication;
        private bool _IsProxyConfiguration;
        private string _ProxyUserName;
        private string _ProxyPassword;
        private string _ProxyHostName;
        private string _ProxyPort;
        private string _platformSelected;
        private Visibility _platformListVisibility;
        private ICommand _OkCommand;
        private string _headerText;
        /// <summary>
        /// Holds the result of the most recent indexer call; Error returns it, so Error reflects
        /// whichever field was validated last rather than the form as a whole.
        /// </summary>
        private string validationResult;
        /// <summary>
        /// Per-field messages cached by the indexer; a field that was never queried keeps null here
        /// and so never blocks GetCCOImageList.
        /// </summary>
        string errMsgUserName,  errMsgPassword, errMsgProxyHostName, errMsgProxyUserName, errMsgProxyPassword, errMsgProxyPort;
        private System.Windows.Input.Cursor _CursorState;
        private ObservableCollection<string> _platformList;
        #endregion Private Properties

        #region Public Properties
        /// <summary>
        /// Raw response from the download-info request; it is null after a failed fetch.
        /// </summary>
        public XmlDocument XmlResponse { get; set; }

        public string HeaderText
        {
            get
            {
                return _headerText;
            }
            set
            {
                _headerText = value;
                OnPropertyChanged("HeaderText");
            }
        }

        /// <summary>
        /// Lazily takes Utilities.PlatformList and, while nothing is selected, selects the first
        /// entry; it reads element 0, so it expects a non-empty list.
        /// </summary>
        public ObservableCollection<string> PlatformList
        {
            get
            {
                if (_platformList == null)
                {
                    _platformList = Utilities.PlatformList;
                }

                if (_platformList != null && string.IsNullOrEmpty(PlatformSelected))
                {
                    PlatformSelected = _platformList[0];
                }
                return _platformList;
            }
        }
        
        public string PlatformSelected
        {
            get
            {
                return _platformSelected;
            }
            set
            {
                _platformSelected = value;
                OnPropertyChanged("PlatformSelected");
            }
        }
        
        /// <summary>
        /// Bound to the dialog's cursor; GetCCOImageList switches it to Wait during the fetch and
        /// back to Arrow afterwards.
        /// </summary>
        public System.Windows.Input.Cursor CursorState
        {
            get { return _CursorState; }
            set
            {
                _CursorState = value;
                OnPropertyChanged("CursorState");
            }
        }
        
        /// <summary>
        /// Exposes a Visibility as a string for binding; a string that Enum.TryParse cannot read
        /// leaves the field at default(Visibility), which is Visible.
        /// </summary>
        public string PlatformListVisibility
        {
            get { return _platformListVisibility.ToString(); }
            set {
                Enum.TryParse(value, out _platformListVisibility);
                OnPropertyChanged("PlatformListVisibility");
            }
        }
        
        public string ComponentName { get; set; }

        public List<CcoImageDetails> DownloadList { get; set; }
        
        /// <summary>
        /// Builds a new WebProxy on each read, or returns null when proxy configuration is off; an
        /// empty or non-numeric port parses to 0, and credentials are attached only when proxy
        /// authentication is on.
        /// </summary>
        public System.Net.WebProxy Proxy
        {
            get
            {
                if (IsProxyConfiguration)
                {
                    int port = 0;
                    int.TryParse(ProxyPort, out port);
                    System.Net.WebProxy proxy = new System.Net.WebProxy(ProxyHostName, port);
                    if (IsProxyAuthentication)
                    {
                        proxy.Credentials = new System.Net.NetworkCredential(ProxyUserName, ProxyPassword);
                    }
                    return proxy;
                }
                return null;
            }
        }
        
        /// <summary>
        /// Maps the selected platform through Utilities.ServerMDFIdMapping; an unmapped selection
        /// gives an empty string, which GetCCOImageList rejects.
        /// </summary>
        public string PlatformID
        {
            get
            {
                if (!Utilities.ServerMDFIdMapping.ContainsKey(PlatformSelected))
                {
                    return string.Empty;
                }
                return Utilities.ServerMDFIdMapping[PlatformSelected];
            }
        }
        
        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                _userName = value;
                OnPropertyChanged("UserName");
            }
        }

        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                _password = value;
                OnPropertyChanged("Password");
            }
        }
        
        public bool IsProxyAuthentication
        {
            get
            {
                return _IsProxyAuthentication;
            }
            // Re-notifying the proxy credential fields makes the bound validation query them
            // again, so their errors appear or clear as authentication is toggled.
            set
            {
                _IsProxyAuthentication = value;
                OnPropertyChanged("IsProxyAuthentication");
                OnPropertyChanged("ProxyUserName");
                OnPropertyChanged("ProxyPassword");
            }
        }

        public string ProxyUserName
        {
            get
            {
                return _ProxyUserName;
            }
            set
            {
                _ProxyUserName = value;
                OnPropertyChanged("ProxyUserName");
            }
        }

        public string ProxyPassword
        {
            get
            {
                return _ProxyPassword;
            }
            set
            {
                _ProxyPassword = value;
                OnPropertyChanged("ProxyPassword");
            }
        }
        
        public bool IsProxyConfiguration
        {
            get
            {
                return _IsProxyConfiguration;
            }
            // Turning configuration off also turns authentication off, which re-notifies the
            // credential fields; host and port are re-notified so their validation reruns under
            // the new setting.
            set
            {
                _IsProxyConfiguration = value;
                if (value == false)
                {
                    IsProxyAuthentication = false;
                }
                OnPropertyChanged("IsProxyConfiguration");
                OnPropertyChanged("ProxyHostName");
                OnPropertyChanged("ProxyPort");
            }
        }

        public string ProxyHostName
        {
            get
            {
                return _ProxyHostName;
            }
            set
            {
                _ProxyHostName = value;
                OnPropertyChanged("ProxyHostName");
            }
        }

        public string ProxyPort
        {
            get
            {
                return _ProxyPort;
            }
            set
            {
                _ProxyPort = value;
                OnPropertyChanged("ProxyPort");
            }
        }

        public string Error
        {
            get { return validationResult; }
        }

        /// <summary>
        /// Each call first resets validationResult to empty, so a proxy field whose switch is off
        /// reports no error and its cached message is cleared.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                validationResult = string.Empty;

                switch (columnName)
                {
                    case "UserName":
                        validationResult = (!string.IsNullOrWhiteSpace(UserName)) ? string.Empty : Resources.EnterAValidUsername;
                        errMsgUserName = validationResult;
                        break;

                    case "Password":
                        validationResult = (!string.IsNullOrWhiteSpace(Password)) ? string.Empty : Resources.EnterAValidPassword;
                        errMsgPassword = validationResult;
                        break;
                    case "ProxyPort":
                        if (IsProxyConfiguration)
                        {
                            bool isProxyPortValid = false;
                            // Leading zeros are trimmed before matching, so '0080' is tested as
                            // '80'; an empty or whitespace port fails with PortRangeError.
                            if (!string.IsNullOrWhiteSpace(ProxyPort))
                            {
                                isProxyPortValid = Regex.IsMatch(this.ProxyPort.TrimStart('0'), Resources.RegExPortNumber);
                            }
                            
                            validationResult = isProxyPortValid ? string.Empty : Resources.PortRangeError;
                        }
                        errMsgProxyPort = validationResult;
                        break;
                        
                    case "ProxyHostName":
                        if (IsProxyConfiguration)
                        {
                            // A host passes if it matches the host-name pattern, or if it matches
                            // the IP pattern while matching neither invalid-range pattern; an
                            // empty host is rejected.
                            if (!string.IsNullOrWhiteSpace(ProxyHostName))
                            {
                                bool isValidIP = Regex.IsMatch(ProxyHostName.Trim(), Resources.RegExIPAddress);
                                bool isNotValidIPRange = Regex.IsMatch(ProxyHostName.Trim(), Resources.RegExInvalidIpAddressRange);
                                bool isNotValidIPRange255 = Regex.IsMatch(ProxyHostName.Trim(), Resources.RegExInvalidIpAddress255);
                                bool isValidProxyHostName = Regex.IsMatch(this.ProxyHostName.Trim(), Resources.RegExProxyHostName);
                                validationResult = (isValidProxyHostName || (isValidIP && !isNotValidIPRange && !isNotValidIPRange255)) ? string.Empty : Resources.ErrorWrongFormatUrl;
                            }
                            else
                            {
                                validationResult = Resources.ErrorWrongFormatUrl;
                            }
                        }
                        errMsgProxyHostName = validationResult;
                        break;
                    case "ProxyPassword":
                        if (IsProxyAuthentication)
                        {
                            validationResult = (!string.IsNullOrWhiteSpace(ProxyPassword)) ? string.Empty : Resources.ErrorProxyPassword;
                        }
                        errMsgProxyPassword = validationResult;
                        break;
                    case "ProxyUserName":
                        if (IsProxyAuthentication)
                        {
                            validationResult = (!string.IsNullOrWhiteSpace(ProxyUserName)) ? string.Empty : Resources.ErrorProxyUserName;
                        }
                        errMsgProxyUserName = validationResult;
                        break;
                    default:
                        break;
                }
                return validationResult;
            }
        }
        #endregion Public Properties

        #region Methods
        /// <summary>
        /// Host-supplied callback that closes the dialog; GetCCOImageList calls it after a
        /// successful fetch, so it must be assigned before OkCommand runs.
        /// </summary>
        public delegate void CloseButtonHandlerDelegate();
        public CloseButtonHandlerDelegate CloseButtonHandler;
        #endregion Methods

        #region Command

        public ICommand OkCommand
        {
            get
            {
                if (_OkCommand == null)
                {
                    // Created once and always enabled; problems are reported inside
                    // GetCCOImageList rather than by disabling the command.
                    _OkCommand = new CustomCommand(() => { this.GetCCOImageList(); }, true);
                }
                return _OkCommand;
            }
        }
        #endregion Command

        #region Members
        /// <summary>
        /// Reports only the first problem found, checking Error, then the cached field messages in
        /// a fixed order, then PlatformID; a validation failure returns before the cursor changes.
        /// </summary>
        private void GetCCOImageList()
        {
            String s = String.Empty;
            if (!string.IsNullOrEmpty(Error))
            {
                s = Error;
            }
            else if (!string.IsNullOrEmpty(errMsgUserName))
            {
                s = errMsgUserName;
            }
            else if (!string.IsNullOrEmpty(errMsgPassword))
            {
                s = errMsgPassword;
            }
            else if (!string.IsNullOrEmpty(errMsgProxyHostName))
            {
                s = errMsgProxyHostName;
            }
            else if (!string.IsNullOrEmpty(errMsgProxyPort))
            {
                s = errMsgProxyPort;
            }
            else if (!string.IsNullOrEmpty(errMsgProxyUserName))
            {
                s = errMsgProxyUserName;
            }
            else if (!string.IsNullOrEmpty(errMsgProxyPassword))
            {
                s = errMsgProxyPassword;
            }
            else if (string.IsNullOrEmpty(PlatformID))
            {
                s = "Select a valid platform to continue";
            }


            if (!string.IsNullOrEmpty(s))
            {
                System.Windows.Forms.MessageBox.Show(s, Resources.DownloadDetails, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            try
            {
                // The wait cursor and a cleared DownloadList come first, so a failed fetch leaves
                // no list from an earlier run; the finally block restores the arrow on every exit
                // from the try, including the early return below.
                CursorState = System.Windows.Input.Cursors.Wait;
                DownloadList = null;
                string errorMsg = string.Empty;
                // The same credential object is passed to both the download-info request and the
                // image-list request.
                NetworkCredential cred = new NetworkCredential(UserName, Password);
                this.XmlResponse = Utilities.GetDownloadInfoFromCCO(cred, PlatformID, Proxy, out errorMsg);
                if (this.XmlResponse == null)
                {
                    // A null response whose error text contains '401', the HTTP status for
                    // unauthorized, is reported as bad credentials; any other failure gets a
                    // generic message, and in both cases the dialog stays open.
                    if (errorMsg.Contains("401"))
                    {
                        s = "Failed to get the download details as credentials provided for calranex.com are invalid";
                    }
                    else
                    {
                        s = "Failed to get the download details from calranex.com";
                    }
                    System.Windows.Forms.MessageBox.Show(s, Resources.DownloadDetails, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                string componentName = ComponentName;
                // When the platform name contains 'E1', a fixed component description replaces
                // ComponentName when the image list is filtered.
                if (PlatformSelected.Contains("E1"))
                {
                    componentName = "Host Upgrade Utility for upgrading the E-series firmwares including GARVILIA, BIOS, LOM (Broadcom), LSI controller, PCI-e card.";
                }
                DownloadList = Utilities.GetImageListByComponent(this.XmlResponse, Proxy, cred, componentName);
                // Reached only after DownloadList is set, so the host can read the list once the
                // dialog closes.
                CloseButtonHandler();
            }
            catch (Exception ex)
            {
                // Exceptions are only logged: no message is shown, the dialog stays open and
                // DownloadList may remain null.
                GARVILIAApplicationLogger.Instance.LogError(String.Format("Exception in method:"), ex);
            }
            finally
            {
                CursorState = System.Windows.Input.Cursors.Arrow;
            }
        }
        #endregion Members
    }
}
