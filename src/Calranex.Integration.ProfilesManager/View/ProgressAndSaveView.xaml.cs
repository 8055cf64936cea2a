namespace Calranex.Integration.ProfilesManager.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Second page of the firmware update profile wizard: download progress, components and the profile name.
    /// </summary>
    public partial class ProgressAndSaveView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressAndSaveView"/> class.
        /// </summary>
        public ProgressAndSaveView()
        {
            // No DataContext is set here; the wizard window gives it the page's view model.
            InitializeComponent();
        }
    }
}
