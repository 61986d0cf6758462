// Stand-in for the WPF-UI library (Wpf.Ui), written from the Strategy Monitor's callers; not the library's own code.
namespace Wpf.Ui.Abstractions;

/// <summary>Gives <see cref="Controls.NavigationView"/> the page to show for a page type.</summary>
public interface INavigationViewPageProvider
{
    /// <returns>The page, or <see langword="null"/> when the type is not known.</returns>
    object? GetPage(Type pageType);
}
