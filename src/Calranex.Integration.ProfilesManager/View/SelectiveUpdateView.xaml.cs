namespace Calranex.Integration.ProfilesManager.View
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using Calranex.Integration.Types;
    using Calranex.Integration.UI.Common.ViewModel;

    /// <summary>
    /// Lets the user choose the components of the HUU image that the profile updates.
    /// It works on a copy of the list, so that Cancel leaves the caller's choice as it was.
    /// </summary>
    public partial class SelectiveUpdateView : Window
    {
        /// <summary>
        /// Starts empty, so SelectAll and the handlers work before ComponentList is set.
        /// </summary>
        private List<CheckedListItem<DeviceComponent>> components = new List<CheckedListItem<DeviceComponent>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectiveUpdateView"/> class.
        /// </summary>
        public SelectiveUpdateView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The components and whether each is to be updated.
        /// </summary>
        public List<CheckedListItem<DeviceComponent>> ComponentList
        {
            get
            {
                return this.components;
            }
            set
            {
                // Each item is copied, not just the list, so ticks made here never reach the
                // caller's items. A null list becomes empty. The caller must read ComponentList
                // back after OK.
                this.components = value == null ? new List<CheckedListItem<DeviceComponent>>()
                    : value.Select(x => new CheckedListItem<DeviceComponent>(x.Item, x.IsChecked)).ToList();
                this.componentList.ItemsSource = this.components;
                this.allCheck.IsChecked = this.SelectAll;
            }
        }

        /// <summary>
        /// True when every component is chosen.
        /// </summary>
        public bool SelectAll
        {
            // An empty list gives true.
            get { return this.components.All(x => x.IsChecked); }
        }

        private void AllCheck_Click(object sender, RoutedEventArgs e)
        {
            bool check = this.allCheck.IsChecked == true;
            this.components.ForEach(x => x.IsChecked = check);
        }

        private void ComponentCheck_Click(object sender, RoutedEventArgs e)
        {
            // Keeps the all box in step after any single tick.
            this.allCheck.IsChecked = this.SelectAll;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // OK only closes the dialog; the caller reads ComponentList.
            this.DialogResult = true;
        }
    }
}
