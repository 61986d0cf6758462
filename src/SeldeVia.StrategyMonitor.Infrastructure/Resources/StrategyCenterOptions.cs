/*
 * Bound from the StrategyCenter section; BaseAddresses defaults to an empty list.
 */
namespace SeldeVia.StrategyMonitor.Infrastructure.Resources;

public sealed class StrategyCenterOptions
{
    public const string SectionName = "StrategyCenter";

    public IReadOnlyList<string> BaseAddresses { get; set; } = Array.Empty<string>();
}
