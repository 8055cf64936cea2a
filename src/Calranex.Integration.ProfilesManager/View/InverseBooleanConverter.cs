namespace Calranex.Integration.ProfilesManager.View
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// Binds the second of two radio buttons to a view model's boolean: true shows as false and back.
    /// </summary>
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or any non-bool value converts to true, in both directions.
            return !(value is bool && (bool)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool && (bool)value);
        }
    }
}
