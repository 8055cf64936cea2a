namespace Calranex.Integration.UI.Common.ViewModel
{
    /// <summary>
    /// Visibility of a part of a view, handed to the view as its name
    /// (the names are those of WPF's <c>System.Windows.Visibility</c>).
    /// </summary>
    public enum Visibility
    {
        /// <summary>
        /// The view receives the member name, so renaming a member changes what the view sees.
        /// </summary>
        Visible,
        Hidden,
        Collapsed
    }
}
