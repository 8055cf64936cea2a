// Stand-in for the Configuration Manager console's custom dialog framework (Microsoft.ConfigurationManagement.AdminConsole):
// the base form of a console extension's dialog and the form and page data the console hands to it.
using System.Reflection;
using System.Windows.Forms;
using Microsoft.ConfigurationManagement.ManagementProvider;

namespace Microsoft.ConfigurationManagement.AdminConsole
{
    /// <summary>
    /// The property sheet (form) data of the console view that opens a dialog.
    /// </summary>
    public class SmsFormData
    {
    }

    /// <summary>
    /// The page data of the console view that opens a dialog: its connection to the site and the selected object.
    /// </summary>
    public class SmsPageData
    {
        public SmsPageData(ConnectionManagerBase connectionManager, IResultObject propertyManager)
        {
            ConnectionManager = connectionManager;
            PropertyManager = propertyManager;
        }

        /// <summary>The console's connection to the SMS provider.</summary>
        public ConnectionManagerBase ConnectionManager { get; private set; }

        /// <summary>The object selected in the console (for a device, its SMS_R_System instance).</summary>
        public IResultObject PropertyManager { get; private set; }
    }

    /// <summary>
    /// Base form of a dialog that a console extension opens; the console calls <see cref="Initialize"/> and then shows it.
    /// </summary>
    public class SmsCustomDialog : Form
    {
        /// <summary>The title the console shows for the dialog.</summary>
        public string Title { get; set; }

        /// <summary>
        /// Hands the console's data to the dialog before it is shown.
        /// </summary>
        /// <returns>True when the dialog can be shown.</returns>
        public virtual bool Initialize(Assembly assembly, SmsFormData propertySheet, SmsPageData pageData)
        {
            return true;
        }
    }
}
