/*
 * Fills the about page's read-only fields once, during initialization. It reads the application
 * and environment names from the host environment, and the version and build metadata from the
 * entry assembly. Each field starts empty in the constructor, and any value that cannot be found
 * becomes "unknown" or an empty string.
 */
using System.Globalization;
using System.Reflection;

using CommunityToolkit.Mvvm.ComponentModel;

using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace SeldeVia.StrategyMonitor.Desktop.ViewModels.Pages;

/// <summary>
/// 關於 (Info) 頁 ViewModel —— 顯示應用程式名稱、版本、編譯時間、目前 CommitHash 與執行環境。
/// </summary>
public sealed partial class InfoPageViewModel : ViewModel
{
    private readonly IHostEnvironment _hostEnvironment;

    [ObservableProperty]
    private string _name;

    [ObservableProperty]
    private string _version;

    [ObservableProperty]
    private string _commitHash;

    [ObservableProperty]
    private string _buildTimeUtc;

    [ObservableProperty]
    private string _environment;

    public InfoPageViewModel(
        ILogger<InfoPageViewModel> logger,
        IHostEnvironment hostEnvironment)
        : base(logger)
    {
        _hostEnvironment = hostEnvironment;
        _name         = string.Empty;
        _version      = string.Empty;
        _commitHash   = string.Empty;
        _buildTimeUtc = string.Empty;
        _environment  = string.Empty;
    }

    protected override Task InitializeAsync()
    {
        // GetEntryAssembly can return null, for example when called from unmanaged code, so the
        // executing assembly is used instead.
        var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
        Name = _hostEnvironment.ApplicationName ?? string.Empty;
        Version = assembly.GetName().Version?.ToString() ?? string.Empty;
        // Metadata attributes are keyed by their Key, and ToDictionary throws if two of them share
        // a key. A missing key yields null, which becomes "unknown".
        var metadata = assembly.GetCustomAttributes<AssemblyMetadataAttribute>().ToDictionary(a => a.Key, a => a.Value);
        CommitHash = metadata.GetValueOrDefault("Commit") ?? "unknown";
        BuildTimeUtc = FormatBuildTime(metadata.GetValueOrDefault("BuildTimeUtc"));
        Environment = _hostEnvironment.EnvironmentName ?? string.Empty;

        return Task.CompletedTask;
    }

    private static string FormatBuildTime(string? raw)
    {
        // A missing or blank value gives "unknown", not an empty field.
        if (string.IsNullOrWhiteSpace(raw))
            return "unknown";

        if (DateTimeOffset.TryParse(
                raw,
                CultureInfo.InvariantCulture,
                DateTimeStyles.RoundtripKind,
                out var parsed))
        {
            // A parsed value is printed in a fixed invariant pattern with " UTC" appended.
            return parsed.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + " UTC";
        }

        // Text that does not parse is shown as stored, not replaced.
        return raw;
    }
}
