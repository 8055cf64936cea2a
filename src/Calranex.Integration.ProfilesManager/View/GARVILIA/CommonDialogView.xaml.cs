namespace Calranex.Integration.ProfilesManager.View.GARVILIA
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Item dialog of the IMC admin profile; its view model (CommonDialogViewModel) closes it.
    /// </summary>
    public partial class CommonDialogView : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CommonDialogView"/> class.
        /// </summary>
        public CommonDialogView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A password box has no binding: it shows the value of the view model property named by its Tag.
        /// </summary>
        private void PasswordBox_Loaded(object sender, RoutedEventArgs e)
        {
            PasswordBox box = (PasswordBox)sender;
            // Tag must name a readable property of the DataContext; otherwise this throws. A value
            // that is not a string shows as empty.
            object value = box.DataContext.GetType().GetProperty((string)box.Tag).GetValue(box.DataContext, null);
            box.Password = value as string ?? string.Empty;
        }

        /// <summary>
        /// A password box has no binding: its password goes to the view model property named by its Tag.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox box = (PasswordBox)sender;
            // The named property must be writable and take a string. Setting Password in the
            // Loaded handler also raises this and writes the same value back.
            box.DataContext.GetType().GetProperty((string)box.Tag).SetValue(box.DataContext, box.Password, null);
        }
    }
}
