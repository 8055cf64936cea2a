namespace Calranex.Integration.ProfilesManager.View.VIC
{
    using System.Windows;

    /// <summary>
    /// Dialog of the properties of a vNIC; Save closes it through its view model.
    /// </summary>
    public partial class VicPropertiesView : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VicPropertiesView"/> class.
        /// </summary>
        public VicPropertiesView()
        {
            // Loads the XAML markup; the window's bindings to its view model exist only after this
            // call.
            InitializeComponent();
        }
    }
}
