namespace Calranex.Integration.ProfilesManager.View.BIOS
{
    using System.Windows;
    using Calranex.Integration.ProfilesManager.ViewModel.BIOS;
    using Calranex.Integration.Types;

    /// <summary>
    /// Editor of a BIOS configuration profile. On Save it writes the edited XML, the name and the version
    /// back into the profile, which its caller then saves in the site.
    /// </summary>
    public partial class BiosConfigProfileView : Window
    {
        /// <summary>
        /// Every saved profile is stamped with this version, whatever version it had when loaded.
        /// </summary>
        private const string VERSION = "2.0";
        private readonly CalranexConfigurationProfile profile;
        private readonly BiosConfigurationViewModel viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="BiosConfigProfileView"/> class.
        /// </summary>
        /// <param name="profile">The profile to edit.</param>
        public BiosConfigProfileView(CalranexConfigurationProfile profile)
        {
            InitializeComponent();
            this.profile = profile;
            this.viewModel = new BiosConfigurationViewModel(profile.ProfileData);
            this.viewModel.ProfileId = profile.ProfileID;
            // A profile with no name is edited as an empty name.
            this.viewModel.ProfileName = profile.ProfileName ?? string.Empty;
            this.DataContext = this.viewModel;
            // The legacy radio is set here as the inverse of IsPrecisionBootOrder.
            this.legacyBootOrderRadio.IsChecked = !this.viewModel.IsPrecisionBootOrder;
        }

        /// <summary>
        /// True when the user saved valid settings.
        /// </summary>
        public bool IsOKToSave { get; private set; }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // The name error is checked first. The other error message is looked at only when the
            // name passes, so at most one message is shown.
            string error = this.viewModel["ProfileName"];
            if (string.IsNullOrEmpty(error))
            {
                error = this.viewModel.ErrorMessage;
            }
            // Settings that give no XML are refused with a generic message even when no error is
            // reported. The profile is left untouched on every refusal.
            if (!string.IsNullOrEmpty(error) || this.viewModel.ProfileXml == null)
            {
                MessageBox.Show(string.IsNullOrEmpty(error) ? "The BIOS settings could not be read." : error,
                    Properties.Resources.CalranexUCSProfilesManagerHeader, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // The profile is written only after validation passes, so the caller's object changes
            // only on a successful Save.
            this.profile.ProfileData = this.viewModel.ProfileXml.OuterXml;
            this.profile.ProfileName = this.viewModel.ProfileName;
            this.profile.ProfileVersion = VERSION;
            this.IsOKToSave = true;
            // Closes the dialog; ShowDialog then returns true.
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // No keeps the window open with the edits in place.
            if (MessageBox.Show(Properties.Resources.AreYouSureWantToCancelChangesAndExit, Properties.Resources.CalranexUCSProfilesManagerHeader,
                MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                this.IsOKToSave = false;
                this.DialogResult = false;
            }
        }
    }
}
