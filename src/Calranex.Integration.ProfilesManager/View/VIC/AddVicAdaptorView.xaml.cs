namespace Calranex.Integration.ProfilesManager.View.VIC
{
    using System.Windows;
    using Calranex.Integration.ProfilesManager.ViewModel.VIC;

    /// <summary>
    /// Dialog that adds or modifies a VIC adapter; it closes itself once the adapter is written to the profile.
    /// </summary>
    public partial class AddVicAdaptorView : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AddVicAdaptorView"/> class.
        /// </summary>
        public AddVicAdaptorView()
        {
            InitializeComponent();
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            AddVicAdaptorViewModel viewModel = this.DataContext as AddVicAdaptorViewModel;
            // The dialog closes with true only when the command could run. With no view model, the
            // click does nothing.
            if (viewModel != null && viewModel.cmdAddVicAdaptor.CanExecute(null))
            {
                viewModel.cmdAddVicAdaptor.Execute(null);
                this.DialogResult = true;
            }
            else if (viewModel != null)
            {
                // Shows why the adapter cannot be added.
                viewModel.cmdAddVicAdaptor.Execute(null);
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // The cancel command runs first. The dialog then closes even without a view model.
            AddVicAdaptorViewModel viewModel = this.DataContext as AddVicAdaptorViewModel;
            if (viewModel != null)
            {
                ((System.Windows.Input.ICommand)viewModel.cmdCancel).Execute(null);
            }
            this.DialogResult = false;
        }
    }
}
