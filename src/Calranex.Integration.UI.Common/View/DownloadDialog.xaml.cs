using System.ComponentModel;
using System.Windows;

using Calranex.Integration.UI.Common.ViewModel;

namespace Calranex.Integration.UI.Common
{
    /// <summary>
    /// Dialog that asks for the software site credentials, the proxy and the platform, and gets the list of images.
    /// </summary>
    public partial class DownloadDialog : Window
    {
        private readonly DownloadViewModel _viewModel;

        /// <summary>
        /// Creates the dialog over the given view model; the view model closes it, as accepted, once the list is fetched.
        /// </summary>
        public DownloadDialog(DownloadViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = viewModel;
            viewModel.CloseButtonHandler += Accept;
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
            // Unhooks on close so the view model does not call Accept on a window that has closed.
            // Setting DialogResult then would throw.
            Closed += (sender, e) =>
            {
                viewModel.CloseButtonHandler -= Accept;
                viewModel.PropertyChanged -= ViewModel_PropertyChanged;
            };
            // PasswordBox.Password cannot be bound, so both boxes are filled by hand, with null
            // becoming empty.
            PasswordBox.Password = viewModel.Password ?? string.Empty;
            ProxyPasswordBox.Password = viewModel.ProxyPassword ?? string.Empty;
            // Asks for both passwords' validation once at start. Later changes are asked in
            // ViewModel_PropertyChanged.
            string error = viewModel["Password"] + viewModel["ProxyPassword"];
        }

        /// <summary>
        /// The list is fetched: the dialog closes as accepted.
        /// </summary>
        private void Accept()
        {
            // Closes the window and makes ShowDialog return true. This is valid only while the
            // window is shown through ShowDialog.
            DialogResult = true;
        }

        /// <summary>
        /// Password boxes have no binding: the view model's validation of the two passwords is asked here,
        /// as the bindings ask it for the other fields.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Password" || e.PropertyName == "ProxyPassword")
            {
                string error = _viewModel[e.PropertyName];
            }
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Written back on every change, because there is no binding to do it.
            _viewModel.Password = PasswordBox.Password;
        }

        private void ProxyPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            _viewModel.ProxyPassword = ProxyPasswordBox.Password;
        }
    }
}
