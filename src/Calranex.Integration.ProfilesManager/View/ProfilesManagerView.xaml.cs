namespace Calranex.Integration.ProfilesManager.View
{
    using System.Windows.Controls;

    /// <summary>
    /// The Profiles Manager's list of configuration profiles, hosted in the console dialog.
    /// </summary>
    public partial class ProfilesManagerView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProfilesManagerView"/> class.
        /// </summary>
        public ProfilesManagerView()
        {
            // No DataContext is set here; it comes from outside this class.
            InitializeComponent();
        }
    }
}
