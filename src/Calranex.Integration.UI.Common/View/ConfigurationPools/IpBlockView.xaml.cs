using System.Windows;

namespace Calranex.Integration.UI.Common.View.ConfigurationPools
{
    /// <summary>
    /// Dialog that adds an IP block (first address, size, subnet mask, gateway and DNS servers) to an IP pool.
    /// The caller sets the block's view model as DataContext and hooks its close handler to <see cref="Window.Close"/>.
    /// </summary>
    public partial class IpBlockView : Window
    {
        public IpBlockView()
        {
            // Builds the controls from the XAML. The fields bind to whatever DataContext the
            // caller sets afterwards.
            InitializeComponent();
        }
    }
}
