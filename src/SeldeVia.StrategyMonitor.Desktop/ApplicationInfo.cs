/*
 * Reads the running assembly's version and file location, throwing InvalidOperationException when
 * either is null, and holds fixed default folder paths for three named sources.
 */
using System.Reflection;

namespace SeldeVia.StrategyMonitor.Desktop;

internal static class ApplicationInfo
{
    internal static Version GetApiVersion()
        => Assembly.GetExecutingAssembly()
                   .GetName()
                   .Version
           ?? throw new InvalidOperationException("API version not found.");

    internal static string GetInstallationLocation()
        => Assembly.GetExecutingAssembly()
                   .Location
           ?? throw new InvalidOperationException("Installation location not found.");

    /// <summary>
    /// Absolute Windows paths fixed at compile time; nothing here creates or checks these folders.
    /// </summary>
    internal static class DefaultDirectories
    {
        public const string MultiCharts = @"C:\StrategyMonitor\MultiCharts";
        public const string XQ = @"C:\StrategyMonitor\XQ";
        public const string SignalWall = @"C:\StrategyMonitor\SignalWall";
    }
}
