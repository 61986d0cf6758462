using SeldeVia.StrategyMonitor.Desktop.ViewModels.Dialogs;

namespace SeldeVia.StrategyMonitor.Desktop.Tests;

/// <summary>
/// The upload-history dialog's time-zone choice, the one rule of its file upload that runs without
/// the dialog (its view model and upload command touch WPF types).
/// </summary>
public sealed class UploadHistoryTests
{
    [Fact]
    public void Offsets_cover_every_whole_hour_from_utc_minus_12_to_plus_14_and_offer_the_plus_8_default()
    {
        var offsets = TimezoneAdjustmentItem.CreateDefault().ToList();

        Assert.Equal(Enumerable.Range(-12, 27), offsets.Select(o => o.FileOffset));
        Assert.Equal(("UTC-12", "UTC+0", "UTC+14"), (offsets[0].DisplayName, offsets[12].DisplayName, offsets[^1].DisplayName));
        Assert.Equal("UTC+8", offsets.Single(o => o.FileOffset == 8).DisplayName);
    }
}
