namespace Calranex.Integration.ProfilesManager.View
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Calranex.Integration.Common;
    using Calranex.Integration.ProfileManager.Model;
    using Calranex.Integration.Types;
    using ControllerCalls = Calranex.Integration.XMLAPIUtils.XMLAPIUtils;

    /// <summary>
    /// Asks for the type of a new profile and, for the types a server can give, reads the profile
    /// from the server the Profiles Manager was opened for (the reference system).
    /// </summary>
    public partial class CreateNewProfileView : Window
    {
        /// <summary>
        /// Null or empty turns off reading from the server for every type.
        /// </summary>
        private readonly string serverId;

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateNewProfileView"/> class.
        /// </summary>
        /// <param name="profileTypes">Display names of the profile types and their types.</param>
        /// <param name="serverId">Resource id of the reference server.</param>
        public CreateNewProfileView(Dictionary<string, ConfigurationProfileType> profileTypes, string serverId)
        {
            InitializeComponent();
            this.serverId = serverId;
            this.profileTypeCombo.ItemsSource = profileTypes;
            this.profileTypeCombo.SelectedIndex = 0;
        }

        /// <summary>
        /// The type chosen; Reserved when none is.
        /// </summary>
        public ConfigurationProfileType SelectedProfileType
        {
            get
            {
                // A SelectedValue that is not a ConfigurationProfileType, including null when
                // nothing is selected, maps to Reserved.
                return this.profileTypeCombo.SelectedValue is ConfigurationProfileType
                    ? (ConfigurationProfileType)this.profileTypeCombo.SelectedValue
                    : ConfigurationProfileType.Reserved;
            }
        }

        /// <summary>
        /// True when the profile data was read from the reference server.
        /// </summary>
        public bool IsProfileFromReferenceSystem { get; private set; }

        /// <summary>
        /// The profile XML read from the reference server.
        /// </summary>
        public string ProfileData { get; private set; }

        /// <summary>
        /// These three types must match the cases of ReferenceSystemProfile.Read; a type added in
        /// one place must be added in the other.
        /// </summary>
        private static bool CanReadFromServer(ConfigurationProfileType profileType)
        {
            return profileType == ConfigurationProfileType.BIOSRule
                || profileType == ConfigurationProfileType.GarviliaAdmin
                || profileType == ConfigurationProfileType.VicAdapter;
        }

        private void ProfileTypeCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reading also needs a server id, whatever the type.
            bool canRead = CanReadFromServer(this.SelectedProfileType) && !string.IsNullOrEmpty(this.serverId);
            this.referenceSystemCheck.IsEnabled = canRead;
            if (!canRead)
            {
                // Unchecking keeps a hidden, stale choice from making OK read from the server.
                this.referenceSystemCheck.IsChecked = false;
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable; null counts as not checked.
            if (this.referenceSystemCheck.IsChecked == true)
            {
                this.statusText.Text = "Reading the settings from the server...";
                // The finally block restores the cursor on success, on an early return and on an
                // exception.
                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    string profileData = ReferenceSystemProfile.Read(this.SelectedProfileType, this.serverId);
                    // An empty result keeps the dialog open with a message, so the user can retry
                    // or uncheck the box.
                    if (string.IsNullOrEmpty(profileData))
                    {
                        this.statusText.Text = "Unable to read the settings from the server. Check that the server is reachable and powered on.";
                        return;
                    }
                    this.ProfileData = profileData;
                    this.IsProfileFromReferenceSystem = true;
                }
                catch (Exception ex)
                {
                    GARVILIAApplicationLogger.Instance.LogError("Exception while reading the profile from the reference server", ex);
                    this.statusText.Text = "Unable to read the settings from the server.";
                    return;
                }
                finally
                {
                    Mouse.OverrideCursor = null;
                }
            }
            // Without the check box, ProfileData stays null and IsProfileFromReferenceSystem stays
            // false.
            this.DialogResult = true;
        }
    }

    /// <summary>
    /// Reads a new profile's data from the server the Profiles Manager was opened for (the reference system).
    /// </summary>
    public static class ReferenceSystemProfile
    {
        /// <summary>
        /// Reads the profile data of the given type from the server; an empty string when the server gives none.
        /// </summary>
        /// <param name="profileType">BIOS, IMC admin or VIC adapter profile type.</param>
        /// <param name="serverId">Resource id of the reference server in the site.</param>
        /// <returns>Profile XML.</returns>
        public static string Read(ConfigurationProfileType profileType, string serverId)
        {
            // An unknown resource id gives an empty string. The dialog reports that as an
            // unreachable server.
            CalranexUCSServer server = ExecutionContextData.Instance.CMWrapper.GetSystemByResourceID(serverId);
            if (server == null)
            {
                return string.Empty;
            }
            switch (profileType)
            {
                case ConfigurationProfileType.BIOSRule:
                    return ControllerCalls.GetBIOSConfigurationProfileData(server);
                case ConfigurationProfileType.GarviliaAdmin:
                    return ControllerCalls.GetGarviliaConfigurationProfileData(server);
                case ConfigurationProfileType.VicAdapter:
                    return ControllerCalls.GetVicAdaptorConfigurationProfileData(server);
                // Any other type gives an empty string.
                default:
                    return string.Empty;
            }
        }
    }
}
