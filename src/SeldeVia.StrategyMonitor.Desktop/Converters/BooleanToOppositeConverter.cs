/*
 * Turns a bound boolean into its negation for WPF bindings; it works one way only.
 */
using System.Globalization;
using System.Windows.Data;

namespace SeldeVia.StrategyMonitor.Desktop.Converters;

internal class BooleanToOppositeConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A null or non-boolean value yields false, the same result as true.
        return value is bool boolean && !boolean;
    }
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
