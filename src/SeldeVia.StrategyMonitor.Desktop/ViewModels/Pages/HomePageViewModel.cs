/*
 * A page view model with no state or behaviour beyond the base ViewModel.
 */
using Microsoft.Extensions.Logging;

namespace SeldeVia.StrategyMonitor.Desktop.ViewModels.Pages;

public sealed class HomePageViewModel : ViewModel
{
    public HomePageViewModel(ILogger<HomePageViewModel> logger)
        : base(logger)
    {
    }
}
