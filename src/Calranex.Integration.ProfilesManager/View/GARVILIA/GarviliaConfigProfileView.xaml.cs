namespace Calranex.Integration.ProfilesManager.View.GARVILIA
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Calranex.Integration.ProfilesManager.ViewModel.GARVILIA;
    using Calranex.Integration.Types;

    /// <summary>
    /// Editor of a Calranex IMC admin configuration profile. On Save it writes the edited XML, the name and the version
    /// back into the profile, which its caller then saves in the site.
    /// </summary>
    public partial class GarviliaConfigProfileView : Window
    {
        /// <summary>
        /// Every saved profile is stamped with this version, whatever version it had when loaded.
        /// </summary>
        private const string VERSION = "2.0";
        private readonly CalranexConfigurationProfile profile;
        private readonly GarviliaConfigurationViewModel viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="GarviliaConfigProfileView"/> class.
        /// </summary>
        /// <param name="profile">The profile to edit.</param>
        public GarviliaConfigProfileView(CalranexConfigurationProfile profile)
        {
            InitializeComponent();
            this.profile = profile;
            this.viewModel = new GarviliaConfigurationViewModel(profile.ProfileData);
            this.viewModel.ProfileId = profile.ProfileID;
            this.viewModel.ProfileName = profile.ProfileName ?? string.Empty;
            this.DataContext = this.viewModel;
        }

        /// <summary>
        /// True when the user saved valid settings.
        /// </summary>
        public bool IsOKToSave { get; private set; }

        private void Grid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The grid's Tag carries the edit command. A grid with no command in its Tag ignores
            // the double-click.
            ICommand edit = ((DataGrid)sender).Tag as ICommand;
            if (edit != null)
            {
                edit.Execute(null);
            }
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // Only the name is validated before saving.
            string error = this.viewModel["ProfileName"];
            if (!string.IsNullOrEmpty(error))
            {
                MessageBox.Show(error, Properties.Resources.CalranexUCSProfilesManagerHeader, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // The profile is written only after the name passes, so the caller's object changes
            // only on a successful Save.
            this.profile.ProfileData = this.viewModel.GetProfileData();
            this.profile.ProfileName = this.viewModel.ProfileName;
            this.profile.ProfileVersion = VERSION;
            this.IsOKToSave = true;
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
