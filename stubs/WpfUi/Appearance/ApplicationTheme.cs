// Stand-in for the WPF-UI library (Wpf.Ui), written from the Strategy Monitor's callers; not the library's own code.
namespace Wpf.Ui.Appearance;

public enum ApplicationTheme
{
    Unknown,
    Dark,
    Light,
    HighContrast,
}
