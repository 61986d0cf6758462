// Stand-in for the WPF-UI library (Wpf.Ui), written from the Strategy Monitor's callers; not the library's own code.
namespace Wpf.Ui.Abstractions.Controls;

/// <summary>A page that exposes the view model it shows.</summary>
public interface INavigableView<out T>
{
    T ViewModel { get; }
}
