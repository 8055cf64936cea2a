namespace Calranex.Integration.ProfilesManager.View.VIC
{
    using System.Windows;
    using Calranex.Integration.ProfilesManager.ViewModel.VIC;
    using Calranex.Integration.Types;

    /// <summary>
    /// Editor of a VIC adapter configuration profile. On Save it writes the edited XML, the name and the version
    /// back into the profile, which its caller then saves in the site.
    /// </summary>
    public partial class VicConfigProfileView : Window
    {
        /// <summary>
        /// Every saved profile is stamped with this version, whatever version it had when loaded.
        /// </summary>
        private const string VERSION = "2.0";
        private readonly CalranexConfigurationProfile profile;
        private readonly VicConfigurationViewModel viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="VicConfigProfileView"/> class.
        /// </summary>
        /// <param name="profile">The profile to edit.</param>
        public VicConfigProfileView(CalranexConfigurationProfile profile)
        {
            InitializeComponent();
            this.profile = profile;
            this.viewModel = new VicConfigurationViewModel(profile.ProfileData);
            this.viewModel.ProfileId = profile.ProfileID;
            this.viewModel.ProfileName = profile.ProfileName ?? string.Empty;
            this.DataContext = this.viewModel;
        }

        /// <summary>
        /// True when the user saved valid settings.
        /// </summary>
        public bool IsOKToSave { get; private set; }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // The message box uses the VIC create title, not the Profiles Manager header.
            if (!this.viewModel.IsValidated)
            {
                MessageBox.Show(this.viewModel.ErrorMessage, Properties.Resources.CreateVICAdaptorConfigurationProfile,
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // ProfileXml is read only after IsValidated is true. The profile changes only on a
            // successful Save.
            this.profile.ProfileData = this.viewModel.ProfileXml.OuterXml;
            this.profile.ProfileName = this.viewModel.ProfileName;
            this.profile.ProfileVersion = VERSION;
            this.IsOKToSave = true;
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // No keeps the window open with the edits in place.
            if (MessageBox.Show(Properties.Resources.AreYouSureWantToCancelChangesAndExit, Properties.Resources.CreateVICAdaptorConfigurationProfile,
                MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                this.IsOKToSave = false;
                this.DialogResult = false;
            }
        }
    }
}
