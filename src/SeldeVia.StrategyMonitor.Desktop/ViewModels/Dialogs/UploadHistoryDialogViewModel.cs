/*
 * Lets the user pick MultiCharts ".history" files, convert each file's trade rows into open and
 * close orders, and upload them as internal order history for a strategy whose name matches the
 * file name. The commands add, remove and clear entries in Files, and UploadAsync walks every
 * entry, recording a per-file outcome before summing successes and failures. Times read from a
 * file are shifted by the offset the user selects before they are sent. The resource service gets
 * its base address and bearer token once, in the constructor.
 */
using System.Collections.ObjectModel;
using System.IO;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SeldeVia.StrategyMonitor.Desktop.Helpers;
using SeldeVia.StrategyMonitor.Desktop.Models;
using SeldeVia.StrategyMonitor.Domain;
using SeldeVia.StrategyMonitor.Domain.Abstractions.Identity;
using SeldeVia.StrategyMonitor.Resources;
using SeldeVia.StrategyMonitor.Resources.Contracts;
using SeldeVia.StrategyMonitor.Storage.Local;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;

namespace SeldeVia.StrategyMonitor.Desktop.ViewModels.Dialogs;

public sealed partial class UploadHistoryDialogViewModel : ObservableRecipient
{
    private const long MaxFileSizeMb = 3;

    private readonly ILogger<UploadHistoryDialogViewModel> _logger;
    private readonly IResourceService                      _resourceService;

    [ObservableProperty] private IEnumerable<TimezoneAdjustmentItem> _offsetOptions   = TimezoneAdjustmentItem.CreateDefault();
    /// <summary>
    /// This is a fresh instance from a separate CreateDefault call, not one of OffsetOptions, but
    /// record value equality still lets it match the equal item in that list.
    /// </summary>
    [ObservableProperty] private TimezoneAdjustmentItem?             _selectedOffset  = TimezoneAdjustmentItem.CreateDefault().First(t => t.FileOffset == +8);
    [ObservableProperty] private FileModel?                          _selectedFile    = null!;

    public ObservableCollection<FileModel> Files { get; set; } = [];

    public UploadHistoryDialogViewModel(ILogger<UploadHistoryDialogViewModel> logger, ICurrentUser currentUser, IUserSettingsStorageManager userSettingsStorage, IResourceService resourceService)
    {
        _logger          = logger;
        var userSettings = userSettingsStorage.Read();
        // The URL and token are read once here, so a later change to settings or login does not
        // reach this instance; with no current user the token is null.
        _resourceService = resourceService
            .WithBaseAddress(userSettings.Value.StrategyCenterUrl)
            .WithBearerToken(currentUser.Current?.AccessToken);

        // The new lock object lets WPF bindings see changes to Files made off the UI thread, as
        // can happen after the awaits in the upload loop.
        System.Windows.Data.BindingOperations.EnableCollectionSynchronization(Files, new object());
    }

    /// <summary>
    /// Recomputed on every access by matching the exact Message literal; SuccessFiles and
    /// FailedFiles are read only for the summary after an upload.
    /// </summary>
    public IReadOnlyCollection<FileModel> SuccessFiles => Files.Where(file => file.Message == "成功").ToList();

    /// <summary>
    /// Any file whose Message is neither this success literal nor the ready literal counts as
    /// failed.
    /// </summary>
    public IReadOnlyCollection<FileModel> FailedFiles => Files.Where(file => file.Message != "成功" && file.Message != "就緒").ToList();

    [RelayCommand]
    private void SelectFiles()
    {
        var dialog = new OpenFileDialog { Multiselect = true, Filter = "History Files (*.history)|*.history" };
        var result = dialog.ShowDialog();
        if (result == false)
            return;

        foreach (var path in dialog.FileNames)
            AddFile(path);
    }

    [RelayCommand]
    private void ClearFiles() => Files.Clear();

    [RelayCommand]
    private void RemoveFile() => Files.Remove(SelectedFile!);

    [RelayCommand]
    private async Task UploadAsync()
    {
        await UploadFilesAsync();

        WindowHelper.Messages.SuccessfulOperation($"成交明細上傳完成. 成功: {SuccessFiles.Count} 失敗: {FailedFiles.Count}");
    }

    private void AddFile(string path)
    {
        // Duplicates are caught by exact path string comparison, so the same file reached through
        // a path with different case is added twice.
        if (Files.FirstOrDefault(file => file.Path == path) is null)
            Files.Add(new FileModel { Path = path });
    }

    private async Task UploadFilesAsync()
    {
        // The list is fetched once per upload. If that fails, every file gets the same failure and
        // no file is read.
        var listStrategiesResult = await _resourceService.ListStrategiesAsync();
        if (listStrategiesResult.IsFailure)
        {
            foreach (var file in Files)
                file.FailToUpload("無法取得策略列表");
            return;
        }

        var strategies = listStrategiesResult.Value!;

        foreach (var file in Files)
        {
            var strategyName = Path.GetFileNameWithoutExtension(file.Path);
            // The match is exact against the name without extension; for example "Alpha.history"
            // only matches a strategy named "Alpha".
            var strategy     = strategies.FirstOrDefault(strategy => strategy.Name == strategyName);

            // The size check runs before the missing-strategy check, so an oversized file reports the
            // size error even when no strategy matches. 3 MB is 3 * 1024 * 1024 = 3,145,728 bytes.
            if (new FileInfo(file.Path).Length > MaxFileSizeMb * 1024 * 1024)
            {
                file.FailToUpload($"檔案大小超過限制 ({MaxFileSizeMb} MB)");
                continue;
            }

            if (strategy is null)
            {
                file.FailToUpload("找不到對應策略");
                continue;
            }

            var parser = new RawDataParserBuilder<MultiChartsTransactionRawData>()
                .WithMapper(new MultiChartsTransactionMapper())
                .Build();

            var content = File.ReadAllLines(file.Path).ToList();
            if (!content.Any())
            {
                file.NoContent();
                continue;
            }

            // 移除CSV的標題
            content.RemoveAt(0);
            // 反轉，最新的在後面
            content.Reverse();

            var rawData = new List<MultiChartsTransactionRawData>();
            foreach (var line in content)
            {
                var data = parser.Parse(line);
                rawData.Add(data);
            }

            // A file holding only the header line is not empty at the first check, but it has no
            // rows left once the header is removed, so it ends here.
            if (!rawData.Any())
            {
                file.NoContent();
                continue;
            }

            var orders = new List<SimulatedOrder>();

            // 把交易明細轉換成表態下單與平倉下單數據
            rawData.ForEach(d =>
            {
                var openOrder = MapToOpenPositionOrder(d);
                orders.Add(openOrder);

                // Every row yields an open order, and a close order is added only when the row has
                // an exit time, so an open position uploads as a single order.
                if (!string.IsNullOrEmpty(d.ExitTime))
                {
                    var closeOrder = MapToClosePositionOrder(d);
                    orders.Add(closeOrder);
                }
            });

            // Sends one request per file with all of its orders. With the default +8 offset, a
            // file time of 10:00 is sent as 02:00.
            var createInternalOrderHistoryResult = await _resourceService.CreateInternalOrderHistoryAsync(strategy.Id, orders.Select(o => new CreateInternalOrderRequest
            {
                Datetime = o.Datetime.AddHours(-SelectedOffset!.FileOffset),
                Symbol   = o.Symbol,
                Price    = o.Price,
                Qty      = o.Qty
            }));

            if (createInternalOrderHistoryResult.IsFailure)
                file.FailToUpload(createInternalOrderHistoryResult.Error.Message);
            else
                file.UploadSuccess();
        }
    }

    /// <summary>
    /// Convert.ToDateTime and Double.Parse follow the current culture, so date and decimal formats
    /// in the file must match the machine's settings.
    /// </summary>
    private static OpenPositionOrder MapToOpenPositionOrder(MultiChartsTransactionRawData data)
    {
        return new OpenPositionOrder
        {
            Datetime = Convert.ToDateTime(data.EntryTime),
            Symbol   = MultiChartsSymbolMapper.ToSymbol(data.Symbol, false),
            Price    = Double.Parse(data.EntryPrice),
            Qty      = Int32.Parse(data.EntryPosition)
        };
    }

    private static ClosePositionOrder MapToClosePositionOrder(MultiChartsTransactionRawData data)
    {
        return new ClosePositionOrder
        {
            Datetime = Convert.ToDateTime(data.ExitTime),
            Symbol   = MultiChartsSymbolMapper.ToSymbol(data.Symbol, false),
            Price    = Double.Parse(data.ExitPrice),
            Qty      = Int32.Parse(data.ExitPosition)
        };
    }
}

/// <summary>
/// One selectable file time offset, in whole hours.
/// </summary>
public sealed record TimezoneAdjustmentItem
{
    public required string DisplayName { get; init; }
    public required int    FileOffset  { get; init; }

    public static IEnumerable<TimezoneAdjustmentItem> CreateDefault()
    {
        // Produces 27 entries, from -12 through +14 inclusive.
        for (var offset = -12; offset <= 14; offset++)
        {
            var item = GetFormattedTimeZone(offset);
            yield return new TimezoneAdjustmentItem { DisplayName = item, FileOffset = offset };
        }
    }

    private static string GetFormattedTimeZone(int offset)
    {
        // Zero is shown with a plus sign; for example 0 gives "UTC+0" and -5 gives "UTC-5".
        return $"UTC{(offset >= 0 ? "+" : "-")}{Math.Abs(offset)}";
    }
}
