using System.IO;

namespace Calranex.Integration.Common
{
    /// <summary>
    /// Opens access to a network share for the given account. The share is reached as a folder of the file system
    /// (on this platform a share is mounted before use), so access succeeds when the folder can be seen.
    /// </summary>
    public class UncAccessValidation
    {
        private const int ERROR_BAD_NET_NAME = 67;

        public UncAccessValidation(string shareName, string user, string domain, string password)
        {
            // Access is judged only by whether the share folder can be seen. A null, empty or
            // unreachable shareName yields 67.
            if (!string.IsNullOrEmpty(shareName) && Directory.Exists(shareName))
            {
                LastError = 0;
                LastErrorMessage = string.Empty;
            }
            else
            {
                // 67 and this message follow the system's "network name cannot be found" error.
                LastError = ERROR_BAD_NET_NAME;
                LastErrorMessage = string.Format("The network name {0} cannot be found.", shareName);
            }
        }

        /// <summary>
        /// 0 when the share is reachable, else the system error code.
        /// </summary>
        public int LastError { get; private set; }

        public string LastErrorMessage { get; private set; }

        /// <summary>
        /// Closes the access opened by the constructor.
        /// </summary>
        public void NetUseDelete()
        {
        }
    }
}
