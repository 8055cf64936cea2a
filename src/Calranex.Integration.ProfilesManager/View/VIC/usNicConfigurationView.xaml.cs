namespace Calranex.Integration.ProfilesManager.View.VIC
{
    using System.Windows;

    /// <summary>
    /// Dialog of the usNIC settings of a vNIC; Apply closes it through its view model.
    /// </summary>
    public partial class usNicConfigurationView : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="usNicConfigurationView"/> class.
        /// </summary>
        public usNicConfigurationView()
        {
            // Loads the XAML markup; the window's bindings to its view model exist only after this
            // call.
            InitializeComponent();
        }
    }
}
