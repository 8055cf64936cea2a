namespace Calranex.Integration.ProfilesManager.View.VIC
{
    using System.Windows;

    /// <summary>
    /// Dialog of an entry of a vHBA's SAN boot table; its view model closes it.
    /// </summary>
    public partial class VicVHbaBootTableEntryView : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VicVHbaBootTableEntryView"/> class.
        /// </summary>
        public VicVHbaBootTableEntryView()
        {
            // Loads the XAML markup; the window's bindings to its view model exist only after this
            // call.
            InitializeComponent();
        }
    }
}
