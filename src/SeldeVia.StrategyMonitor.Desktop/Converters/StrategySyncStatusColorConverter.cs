using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace SeldeVia.StrategyMonitor.Desktop.Converters;

public class StrategySyncStatusColorConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Throws NullReferenceException on a null value. The labels must match the text written by
        // StrategyModel.UpdateStatus and MainViewModel exactly.
        return value.ToString() switch
        {
            "未同步" => Brushes.WhiteSmoke,
            "不一致" => Brushes.LightCoral,
            "已同步" => Brushes.LightGreen,
            "找不到檔案" => Brushes.Yellow,
            _ => Brushes.White,
        };
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
