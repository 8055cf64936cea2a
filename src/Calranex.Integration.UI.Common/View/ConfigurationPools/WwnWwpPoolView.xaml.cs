using System.Windows;

namespace Calranex.Integration.UI.Common.View.ConfigurationPools
{
    /// <summary>
    /// Dialog that adds a WWN block (first value and size) to a pool.
    /// The caller sets the block's view model as DataContext and hooks its close handler to <see cref="Window.Close"/>.
    /// </summary>
    public partial class WwnWwpPoolView : Window
    {
        public WwnWwpPoolView()
        {
            // Builds the controls from the XAML. Bindings resolve against the DataContext the
            // caller sets.
            InitializeComponent();
        }
    }
}
