// Stand-in for the WPF-UI library (Wpf.Ui), written from the Strategy Monitor's callers; not the library's own code.
using System.Collections;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;
using System.Windows.Navigation;
using Wpf.Ui.Abstractions;

namespace Wpf.Ui.Controls;

/// <summary>
/// A left pane listing <see cref="MenuItemsSource"/> (and <see cref="FooterMenuItemsSource"/> at its
/// bottom) beside a frame (PART_Frame in Themes/Generic.xaml). Clicking a <see cref="NavigationViewItem"/>
/// shows the page that the page provider resolves for its <see cref="NavigationViewItem.TargetPageType"/>.
/// </summary>
[TemplatePart(Name = "PART_Frame", Type = typeof(System.Windows.Controls.Frame))]
public class NavigationView : System.Windows.Controls.Control
{
    public static readonly DependencyProperty MenuItemsSourceProperty = DependencyProperty.Register(
        nameof(MenuItemsSource), typeof(IEnumerable), typeof(NavigationView), new PropertyMetadata(null));

    public static readonly DependencyProperty FooterMenuItemsSourceProperty = DependencyProperty.Register(
        nameof(FooterMenuItemsSource), typeof(IEnumerable), typeof(NavigationView), new PropertyMetadata(null));

    public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
        nameof(Header), typeof(object), typeof(NavigationView), new PropertyMetadata(null));

    public static readonly DependencyProperty AutoSuggestBoxProperty = DependencyProperty.Register(
        nameof(AutoSuggestBox), typeof(AutoSuggestBox), typeof(NavigationView), new PropertyMetadata(null));

    public static readonly DependencyProperty ContentOverlayProperty = DependencyProperty.Register(
        nameof(ContentOverlay), typeof(object), typeof(NavigationView), new PropertyMetadata(null));

    private INavigationViewPageProvider? _pageProvider;
    private System.Windows.Controls.Frame? _frame;

    static NavigationView()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(NavigationView), new FrameworkPropertyMetadata(typeof(NavigationView)));
    }

    public NavigationView()
    {
        AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnClick));
    }

    public IEnumerable? MenuItemsSource
    {
        get => (IEnumerable?)GetValue(MenuItemsSourceProperty);
        set => SetValue(MenuItemsSourceProperty, value);
    }

    public IEnumerable? FooterMenuItemsSource
    {
        get => (IEnumerable?)GetValue(FooterMenuItemsSourceProperty);
        set => SetValue(FooterMenuItemsSourceProperty, value);
    }

    /// <summary>Shown above the page; a <see cref="BreadcrumbBar"/> here shows the current page's title.</summary>
    public object? Header
    {
        get => GetValue(HeaderProperty);
        set => SetValue(HeaderProperty, value);
    }

    /// <summary>Shown at the top of the pane.</summary>
    public AutoSuggestBox? AutoSuggestBox
    {
        get => (AutoSuggestBox?)GetValue(AutoSuggestBoxProperty);
        set => SetValue(AutoSuggestBoxProperty, value);
    }

    /// <summary>Laid over the page (for example a <see cref="SnackbarPresenter"/>).</summary>
    public object? ContentOverlay
    {
        get => GetValue(ContentOverlayProperty);
        set => SetValue(ContentOverlayProperty, value);
    }

    public void SetPageProviderService(INavigationViewPageProvider pageProvider)
    {
        _pageProvider = pageProvider;
    }

    /// <summary>Shows the page that the page provider resolves for <paramref name="pageType"/>.</summary>
    /// <returns><see langword="false"/> when there is no provider or it knows no such page.</returns>
    public bool Navigate(Type pageType)
    {
        var page = _pageProvider?.GetPage(pageType);
        ApplyTemplate();
        if (page is null || _frame is null)
        {
            return false;
        }

        if (page is FrameworkElement element && element.ReadLocalValue(TextElement.ForegroundProperty) == DependencyProperty.UnsetValue)
        {
            // A frame's content inherits no text colour from the window, so it takes the theme's.
            element.SetResourceReference(TextElement.ForegroundProperty, ThemesDictionary.ForegroundBrushKey);
        }

        _frame.Navigate(page);

        string? title = null;
        foreach (var item in Items())
        {
            item.IsActive = item.TargetPageType == pageType;
            if (item.IsActive)
            {
                title ??= item.Content?.ToString();
            }
        }

        if (Header is BreadcrumbBar breadcrumbBar)
        {
            breadcrumbBar.ItemsSource = new[] { title ?? pageType.Name };
        }

        return true;
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        if (_frame is not null)
        {
            _frame.Navigated -= OnFrameNavigated;
        }

        _frame = GetTemplateChild("PART_Frame") as System.Windows.Controls.Frame;
        if (_frame is not null)
        {
            _frame.Navigated += OnFrameNavigated;
        }
    }

    private IEnumerable<NavigationViewItem> Items()
    {
        return (MenuItemsSource?.OfType<NavigationViewItem>() ?? [])
            .Concat(FooterMenuItemsSource?.OfType<NavigationViewItem>() ?? []);
    }

    private void OnClick(object sender, RoutedEventArgs e)
    {
        if (e.OriginalSource is NavigationViewItem { TargetPageType: { } pageType })
        {
            Navigate(pageType);
        }
    }

    private void OnFrameNavigated(object sender, NavigationEventArgs e)
    {
        // Only the menu moves between pages: the frame keeps no back history.
        while (_frame!.CanGoBack)
        {
            _frame.RemoveBackEntry();
        }
    }
}

/// <summary>A menu entry of <see cref="NavigationView"/>: <see cref="Icon"/> and content; a click opens <see cref="TargetPageType"/>.</summary>
public class NavigationViewItem : ButtonBase
{
    public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
        nameof(Icon), typeof(object), typeof(NavigationViewItem), new PropertyMetadata(null));

    public static readonly DependencyProperty TargetPageTypeProperty = DependencyProperty.Register(
        nameof(TargetPageType), typeof(Type), typeof(NavigationViewItem), new PropertyMetadata(null));

    public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
        nameof(IsActive), typeof(bool), typeof(NavigationViewItem), new PropertyMetadata(false));

    static NavigationViewItem()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(NavigationViewItem), new FrameworkPropertyMetadata(typeof(NavigationViewItem)));
    }

    public object? Icon
    {
        get => GetValue(IconProperty);
        set => SetValue(IconProperty, value);
    }

    public Type? TargetPageType
    {
        get => (Type?)GetValue(TargetPageTypeProperty);
        set => SetValue(TargetPageTypeProperty, value);
    }

    /// <summary>Set by <see cref="NavigationView"/> on the item whose page is shown.</summary>
    public bool IsActive
    {
        get => (bool)GetValue(IsActiveProperty);
        internal set => SetValue(IsActiveProperty, value);
    }
}

/// <summary>A horizontal row of the items it is given; <see cref="NavigationView"/> gives it the current page's title.</summary>
public class BreadcrumbBar : System.Windows.Controls.ItemsControl
{
    static BreadcrumbBar()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(BreadcrumbBar), new FrameworkPropertyMetadata(typeof(BreadcrumbBar)));
    }
}
