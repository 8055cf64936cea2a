namespace Calranex.Integration.ProfilesManager.View.BIOS
{
    using System.Windows;

    /// <summary>
    /// Dialog of a precision boot device; its view model closes it.
    /// </summary>
    public partial class AddBootDeviceView : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AddBootDeviceView"/> class.
        /// </summary>
        public AddBootDeviceView()
        {
            // No DataContext is set here, so the opener must supply the view model.
            InitializeComponent();
        }
    }
}
