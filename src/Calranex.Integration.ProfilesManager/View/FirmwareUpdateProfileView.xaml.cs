namespace Calranex.Integration.ProfilesManager.View
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using Calranex.Integration.ProfilesManager.ViewModel;
    using Calranex.Integration.Types;
    using Calranex.Integration.UI.Common.ViewModel;

    /// <summary>
    /// Window of the firmware update profile wizard: shows the view of the current page over its view model,
    /// closes when the view model asks, and lets the view model confirm or refuse the closing.
    /// </summary>
    public partial class FirmwareUpdateProfileView : Window
    {
        /// <summary>
        /// One view per wizard step. Going back to a step reuses its view, so the view keeps what
        /// was entered in it.
        /// </summary>
        private readonly Dictionary<CompleteStep, FrameworkElement> pageViews = new Dictionary<CompleteStep, FrameworkElement>();

        /// <summary>
        /// Initializes a new instance of the <see cref="FirmwareUpdateProfileView"/> class.
        /// </summary>
        /// <param name="fwProfile">The profile to edit, or null for a new one.</param>
        public FirmwareUpdateProfileView(FirmwareUpdateProfile fwProfile)
        {
            InitializeComponent();
            this.FirmwareUpdateProfileVM = new FirmwareUpdateProfileViewModel(fwProfile);
            this.FirmwareUpdateProfileVM.CloseButtonHandler += this.Close;
            this.FirmwareUpdateProfileVM.PropertyChanged += this.ViewModel_PropertyChanged;
            // FormClosing can cancel the close, so the window may stay open.
            this.Closing += new CancelEventHandler(this.FirmwareUpdateProfileVM.FormClosing);
            this.DataContext = this.FirmwareUpdateProfileVM;
            this.ShowCurrentPage();
        }

        /// <summary>
        /// The wizard's view model; it holds the profile once the wizard is finished.
        /// </summary>
        public FirmwareUpdateProfileViewModel FirmwareUpdateProfileVM { get; private set; }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentPage")
            {
                // Marshals to the UI thread, so a page change raised on another thread still swaps
                // the view.
                this.Dispatcher.Invoke(new Action(this.ShowCurrentPage));
            }
        }

        private void ShowCurrentPage()
        {
            CompleteStep page = this.FirmwareUpdateProfileVM.CurrentPage;
            // With no current page, the view shown before stays.
            if (page == null)
            {
                return;
            }
            FrameworkElement pageView;
            if (!this.pageViews.TryGetValue(page, out pageView))
            {
                // ViewType must be a FrameworkElement with a parameterless constructor; otherwise
                // this throws.
                pageView = (FrameworkElement)Activator.CreateInstance(page.ViewType);
                pageView.DataContext = page.ViewModel;
                this.pageViews.Add(page, pageView);
            }
            this.pageHost.Content = pageView;
        }
    }
}
