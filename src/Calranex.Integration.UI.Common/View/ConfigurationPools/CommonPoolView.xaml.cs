using System.Windows;

namespace Calranex.Integration.UI.Common.View.ConfigurationPools
{
    /// <summary>
    /// Editor window of a configuration pool (MAC, WWNN, WWPN or IP): its name, description and blocks.
    /// The caller sets the pool's view model as DataContext and hooks its close handler to <see cref="Window.Close"/>.
    /// </summary>
    public partial class CommonPoolView : Window
    {
        public CommonPoolView()
        {
            // InitializeComponent builds the controls from the XAML. Bindings resolve once the
            // caller sets DataContext.
            InitializeComponent();
        }
    }
}
