/*
 * Implements IMessageBoxService with only an empty constructor and no members.
 */
using SeldeVia.StrategyMonitor.AnalysisEngine.Implementations;
using SeldeVia.StrategyMonitor.Desktop.Helpers;
using System.Windows;

namespace SeldeVia.StrategyMonitor.Desktop.Services;

internal sealed class MessageBoxService : IMessageBoxService
{
    public MessageBoxService()
    {
    }
}
