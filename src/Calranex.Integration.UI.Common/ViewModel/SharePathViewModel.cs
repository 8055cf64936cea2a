using Calranex.Integration.Types;
using Calranex.Integration.UI.Common.Properties;

namespace Calranex.Integration.UI.Common.ViewModel
{
    /// <summary>
    /// View model of the network share fields of a page: the path of a file on a share (one to read, or one to
    /// write when <see cref="IsSaveFile"/> is set) and the account that reaches the share.
    /// </summary>
    public class SharePathViewModel : NotifyPropertyChanged
    {
        private const char PATH_SEPARATOR = '\\';

        private bool _isShareControlEnabled;
        private bool _isSaveFile;
        private string _networkFileName = string.Empty;
        private string _userName = string.Empty;
        private string _uncPassword = string.Empty;

        #region Properties

        /// <summary>
        /// True when the share fields can be edited.
        /// </summary>
        public bool IsShareControlEnabled
        {
            get { return _isShareControlEnabled; }
            set
            {
                _isShareControlEnabled = value;
                OnPropertyChanged("IsShareControlEnabled");
            }
        }

        /// <summary>
        /// True when the file is to be written to the share, false when it is read from it.
        /// </summary>
        public bool IsSaveFile
        {
            get { return _isSaveFile; }
            set
            {
                _isSaveFile = value;
                OnPropertyChanged("IsSaveFile");
            }
        }

        /// <summary>
        /// The network path of the file, \\server\share\folder\file.
        /// </summary>
        public string NetworkFileName
        {
            get { return _networkFileName; }
            set
            {
                // Null is stored as empty and spaces are trimmed, so ErrorMessage and
                // SharePathInformation never see null.
                _networkFileName = value == null ? string.Empty : value.Trim();
                OnPropertyChanged("NetworkFileName");
                // ErrorMessage is derived from this value, so it is raised with it.
                OnPropertyChanged("ErrorMessage");
            }
        }

        /// <summary>
        /// The account that reaches the share, user or domain\user.
        /// </summary>
        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value == null ? string.Empty : value.Trim();
                OnPropertyChanged("UserName");
            }
        }

        public string UncPassword
        {
            get { return _uncPassword; }
            set
            {
                // Not trimmed, because spaces can be part of a password.
                _uncPassword = value;
                OnPropertyChanged("UncPassword");
            }
        }

        /// <summary>
        /// Empty when <see cref="NetworkFileName"/> is a network path of a file, else the message to show.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                if (string.IsNullOrEmpty(NetworkFileName))
                {
                    return string.Format(Resources.CannotBeEmpty, "Network path");
                }
                // Example: \\server\share\file gives server, share and file, three parts.
                // \\server\share gives two parts and is rejected. An empty part means a doubled or
                // trailing separator.
                string[] parts = NetworkFileName.TrimStart(PATH_SEPARATOR).Split(PATH_SEPARATOR);
                // The two leading separators are checked on the untrimmed name, so a path starting
                // with one backslash fails.
                if (!NetworkFileName.StartsWith(@"\\") || parts.Length < 3 || System.Array.IndexOf(parts, string.Empty) >= 0)
                {
                    return Resources.EnterAValidNetworkPath;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// The share, file and account as the tasks and utilities take them.
        /// </summary>
        public ShareInformation SharePathInformation
        {
            get
            {
                // Example: \\srv\share\dir\a.txt gives ShareName \\srv\share\dir, which keeps the
                // folders, and FileName a.txt.
                int fileIndex = NetworkFileName.LastIndexOf(PATH_SEPARATOR);
                int domainIndex = UserName.IndexOf(PATH_SEPARATOR);
                return new ShareInformation
                {
                    SharePath = NetworkFileName,
                    ShareName = fileIndex > 0 ? NetworkFileName.Substring(0, fileIndex) : NetworkFileName,
                    FileName = NetworkFileName.Substring(fileIndex + 1),
                    UserName = UserName,
                    Domain = domainIndex > 0 ? UserName.Substring(0, domainIndex) : string.Empty,
                    User = UserName.Substring(domainIndex + 1),
                    Password = UncPassword
                };
            }
        }

        #endregion
    }
}
