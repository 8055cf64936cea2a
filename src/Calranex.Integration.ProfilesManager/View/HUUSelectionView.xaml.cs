namespace Calranex.Integration.ProfilesManager.View
{
    using System.Windows;
    using System.Windows.Controls;
    using Calranex.Integration.ProfilesManager.ViewModel;

    /// <summary>
    /// First page of the firmware update profile wizard: where the HUU image is, or where it is downloaded to.
    /// </summary>
    public partial class HUUSelectionView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HUUSelectionView"/> class.
        /// </summary>
        public HUUSelectionView()
        {
            InitializeComponent();
            // The password is pushed when the view model arrives, since there is no binding. That
            // raises PasswordChanged, which writes the same value back.
            this.DataContextChanged += (sender, e) =>
            {
                HUUSelectionViewModel viewModel = e.NewValue as HUUSelectionViewModel;
                if (viewModel != null)
                {
                    this.sharePasswordBox.Password = viewModel.SharePathVM.UncPassword ?? string.Empty;
                }
            };
        }

        /// <summary>
        /// A password box has no binding: the password is handed to the share's view model here.
        /// </summary>
        private void SharePasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // When the DataContext is not this view model, the typed password is dropped.
            HUUSelectionViewModel viewModel = this.DataContext as HUUSelectionViewModel;
            if (viewModel != null)
            {
                viewModel.SharePathVM.UncPassword = this.sharePasswordBox.Password;
            }
        }
    }
}
