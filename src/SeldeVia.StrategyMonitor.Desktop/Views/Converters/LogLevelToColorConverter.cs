/*
 * Converts a LogLevel into one of five shared, frozen background brushes for message display.
 * Every unrecognised input gets the information brush, and conversion back is not supported.
 */
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

using Microsoft.Extensions.Logging;

namespace SeldeVia.StrategyMonitor.Desktop.Views.Converters;

/// <summary>
/// <see cref="LogLevel"/> 對應到提示訊息底色的轉換器。
/// 規格:
/// <code>
/// Debug    → #CCCCCC
/// Info     → #E3F2FD
/// Warning  → #FFF3CD
/// Error    → #FFCDD2
/// Critical → #F8BBD0
/// </code>
/// </summary>
[ValueConversion(typeof(LogLevel), typeof(Brush))]
public sealed class LogLevelToColorConverter : IValueConverter
{
    private static readonly Brush DebugBrush     = new SolidColorBrush(Color.FromRgb(0xCC, 0xCC, 0xCC));
    private static readonly Brush InfoBrush      = new SolidColorBrush(Color.FromRgb(0xE3, 0xF2, 0xFD));
    private static readonly Brush WarningBrush   = new SolidColorBrush(Color.FromRgb(0xFF, 0xF3, 0xCD));
    private static readonly Brush ErrorBrush     = new SolidColorBrush(Color.FromRgb(0xFF, 0xCD, 0xD2));
    private static readonly Brush CriticalBrush  = new SolidColorBrush(Color.FromRgb(0xF8, 0xBB, 0xD0));

    static LogLevelToColorConverter()
    {
        // Freezing makes the shared static brushes immutable, which lets them be used from any
        // thread and by every binding without copies.
        DebugBrush.Freeze();
        InfoBrush.Freeze();
        WarningBrush.Freeze();
        ErrorBrush.Freeze();
        CriticalBrush.Freeze();
    }

    /// <summary>
    /// Trace shares the Debug brush. LogLevel.None, undefined enum values, null and non-LogLevel
    /// inputs all fall back to the information brush, so the converter never returns null.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        value is LogLevel level
            ? level switch
            {
                LogLevel.Trace       => DebugBrush,
                LogLevel.Debug       => DebugBrush,
                LogLevel.Information => InfoBrush,
                LogLevel.Warning     => WarningBrush,
                LogLevel.Error       => ErrorBrush,
                LogLevel.Critical    => CriticalBrush,
                _                    => InfoBrush,
            }
            : InfoBrush;

    /// <summary>
    /// Binding.DoNothing tells WPF to leave the source unchanged, so a two-way binding cannot write
    /// a brush back.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        Binding.DoNothing;
}
