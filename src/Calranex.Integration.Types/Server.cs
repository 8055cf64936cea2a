using System.Collections.Generic;
using System.Security;

namespace Calranex.Integration.Types
{
    /// <summary>
    /// Credentials of a server's Integrated Management Controller.
    /// </summary>
    public class GARVILIACredentials
    {
        /// <summary>
        /// Leaves PortNumber at 0 and IsSecure false. The 443/80 fallback only happens in the other
        /// constructor.
        /// </summary>
        public GARVILIACredentials()
        {
        }

        /// <summary>
        /// A null, empty or non-numeric port falls back to 443 when secure and 80 otherwise. For
        /// example, ("", true) gives 443 and "8443" gives 8443. A parsed value is kept without a
        /// range check, so "0" stays 0.
        /// </summary>
        public GARVILIACredentials(string userName, string password, bool isSecure, string port)
        {
            UserName = userName;
            Password = password;
            IsSecure = isSecure;
            int portNumber;
            PortNumber = int.TryParse(port, out portNumber) ? portNumber : (isSecure ? 443 : 80);
        }

        public string UserName { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// The password as a read-only secure string.
        /// </summary>
        public SecureString SecurePassword
        {
            get
            {
                // A new SecureString, built from Password, is made on every read, and the caller
                // owns it and should dispose it. A null password gives an empty one.
                SecureString secure = new SecureString();
                foreach (char c in Password ?? string.Empty)
                {
                    secure.AppendChar(c);
                }
                // Read-only, so callers cannot append to it.
                secure.MakeReadOnly();
                return secure;
            }
        }

        /// <summary>
        /// True when the controller is reached over https.
        /// </summary>
        public bool IsSecure { get; set; }

        public int PortNumber { get; set; }
    }

    /// <summary>
    /// A Calranex server as the site knows it.
    /// </summary>
    public class CalranexUCSServer : NotifyPropertyChanged
    {
        private bool _isSelected;

        public string SerialTag { get; set; }

        public string IPAddress { get; set; }

        public string Name { get; set; }

        public string Model { get; set; }

        public string ResourceId { get; set; }

        public GARVILIACredentials Credentials { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                // IsSelected is the only property here that raises a change notification.
                OnPropertyChanged("IsSelected");
            }
        }
    }

    /// <summary>
    /// Network settings of a controller's management interface.
    /// </summary>
    public class GARVILIAInterface
    {
        public string IPAddress { get; set; }

        public string SubnetMask { get; set; }

        public string MACAddress { get; set; }

        public string Gateway { get; set; }
    }

    /// <summary>
    /// What a discovered server's controller reports, as imported into the site.
    /// </summary>
    public class CalranexUCSServerInformation
    {
        public string SerialTag { get; set; }

        public string SMBIOSGUID { get; set; }

        public List<string> MACAddresses { get; set; }

        public string FormFactor { get; set; }

        public string Manufacturer { get; set; }

        public string Model { get; set; }

        public string Name { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public bool IsSecure { get; set; }

        /// <summary>
        /// Kept as text, in the string form the credentials constructor takes for its port.
        /// </summary>
        public string Port { get; set; }

        public GARVILIAInterface GARVILIAInformation { get; set; }
    }
}
