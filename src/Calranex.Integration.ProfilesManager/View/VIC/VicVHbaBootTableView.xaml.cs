namespace Calranex.Integration.ProfilesManager.View.VIC
{
    using System.Windows;

    /// <summary>
    /// Dialog of the SAN boot table of a vHBA; Close closes it through its view model.
    /// </summary>
    public partial class VicVHbaBootTableView : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VicVHbaBootTableView"/> class.
        /// </summary>
        public VicVHbaBootTableView()
        {
            // Loads the XAML markup; the window's bindings to its view model exist only after this
            // call.
            InitializeComponent();
        }
    }
}
