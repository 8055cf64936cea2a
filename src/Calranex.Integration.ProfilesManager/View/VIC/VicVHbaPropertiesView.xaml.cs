namespace Calranex.Integration.ProfilesManager.View.VIC
{
    using System.Windows;

    /// <summary>
    /// Dialog of the properties of a vHBA; Save closes it through its view model.
    /// </summary>
    public partial class VicVHbaPropertiesView : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VicVHbaPropertiesView"/> class.
        /// </summary>
        public VicVHbaPropertiesView()
        {
            // Loads the XAML markup; the window's bindings to its view model exist only after this
            // call.
            InitializeComponent();
        }
    }
}
