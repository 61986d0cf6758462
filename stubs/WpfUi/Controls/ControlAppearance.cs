// Stand-in for the WPF-UI library (Wpf.Ui), written from the Strategy Monitor's callers; not the library's own code.
namespace Wpf.Ui.Controls;

/// <summary>Colour role of a <see cref="Button"/> or <see cref="Snackbar"/> (see Themes/Generic.xaml).</summary>
public enum ControlAppearance
{
    Primary,
    Secondary,
    Danger,
    Success,
    Caution,
    Transparent,
}
