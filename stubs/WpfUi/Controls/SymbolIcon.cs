// Stand-in for the WPF-UI library (Wpf.Ui), written from the Strategy Monitor's callers; not the library's own code.
using System.Windows;
using System.Windows.Media;

namespace Wpf.Ui.Controls;

/// <summary>The icon names the Strategy Monitor uses.</summary>
public enum SymbolRegular
{
    Home24,
    BoardChart24,
    Settings24,
    Info24,
}

/// <summary>
/// Shows <see cref="Symbol"/> as a glyph of the Windows icon font; a name without a known glyph is
/// shown as text.
/// </summary>
public class SymbolIcon : System.Windows.Controls.TextBlock
{
    public static readonly DependencyProperty SymbolProperty = DependencyProperty.Register(
        nameof(Symbol), typeof(SymbolRegular), typeof(SymbolIcon),
        new PropertyMetadata(SymbolRegular.Home24, (d, _) => ((SymbolIcon)d).ShowSymbol()));

    private static readonly FontFamily IconFont = new("Segoe Fluent Icons, Segoe MDL2 Assets");

    private static readonly Dictionary<SymbolRegular, string> Glyphs = new()
    {
        [SymbolRegular.Home24] = "\uE80F",
        [SymbolRegular.BoardChart24] = "\uE9D2",
        [SymbolRegular.Settings24] = "\uE713",
        [SymbolRegular.Info24] = "\uE946",
    };

    public SymbolIcon()
    {
        VerticalAlignment = VerticalAlignment.Center;
        ShowSymbol();
    }

    public SymbolIcon(SymbolRegular symbol)
        : this()
    {
        Symbol = symbol;
    }

    public SymbolRegular Symbol
    {
        get => (SymbolRegular)GetValue(SymbolProperty);
        set => SetValue(SymbolProperty, value);
    }

    private void ShowSymbol()
    {
        if (Glyphs.TryGetValue(Symbol, out var glyph))
        {
            FontFamily = IconFont;
            Text = glyph;
        }
        else
        {
            ClearValue(FontFamilyProperty);
            Text = Symbol.ToString();
        }
    }
}
