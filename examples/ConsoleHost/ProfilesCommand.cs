using System;
using System.IO;
using Microsoft.ConfigurationManagement.AdminConsole;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace Calranex.Integration.Examples.ConsoleHost
{
    /// <summary>
    /// profiles &lt;site server&gt; &lt;resource id&gt;: opens the Profiles Manager for a device the way the console does:
    /// a connection to the site, page data with the device's SMS_R_System object, Initialize and ShowDialog.
    /// The dialog hosts WPF views, which need Windows; elsewhere the command says why it cannot open it.
    /// </summary>
    internal static class ProfilesCommand
    {
        #region Methods
        internal static int Run(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: ConsoleHost profiles <site server> <resource id>");
                return 2;
            }

            WqlConnectionManager connection = Program.Connect(args[0]);
            if (connection == null)
            {
                return 1;
            }

            IResultObject device;
            try
            {
                device = connection.GetInstance(string.Format("SMS_R_System.ResourceID='{0}'", args[1]));
            }
            catch (SmsException)
            {
                Console.Error.WriteLine("No device with resource id " + args[1] + " on the site server " + args[0]);
                return 1;
            }

            try
            {
                return ShowProfilesManager(connection, device);
            }
            catch (Exception ex) when (ex is TypeLoadException || ex is FileNotFoundException)
            {
                Console.Error.WriteLine("The Profiles Manager hosts WPF views, which this runtime cannot load: " + ex.Message);
                return 1;
            }
        }

        private static int ShowProfilesManager(WqlConnectionManager connection, IResultObject device)
        {
            using (ProfilesManager.ProfilesManager dialog = new ProfilesManager.ProfilesManager())
            {
                dialog.Initialize(typeof(ProfilesManager.ProfilesManager).Assembly, new SmsFormData(), new SmsPageData(connection, device));
                dialog.ShowDialog();
            }

            return 0;
        }
        #endregion
    }
}
