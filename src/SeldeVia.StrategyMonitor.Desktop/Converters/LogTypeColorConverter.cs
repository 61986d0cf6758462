/*
 * Maps a LogType to a WPF brush: information shows light green, warnings yellow and errors light
 * coral.
 */
using SeldeVia.StrategyMonitor.Desktop.Models;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace SeldeVia.StrategyMonitor.Desktop.Converters;

public class LogTypeColorConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A null or non-LogType value falls back to white, the same as unlisted enum members.
        if (value is not LogType logType)
        {
            return Brushes.White;
        }

        // Brushes members are shared static instances, so no new brush is created per call.
        return logType switch
        {
            LogType.Information => Brushes.LightGreen,
            LogType.Warning => Brushes.Yellow,
            LogType.Error => Brushes.LightCoral,
            _ => Brushes.White,
        };
    }

    /// <summary>
    /// Conversion is one-way, so a TwoWay binding throws when the target pushes a value back.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
