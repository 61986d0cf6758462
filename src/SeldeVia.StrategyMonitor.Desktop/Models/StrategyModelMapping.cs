/*
 * Builds new StrategyModel instances from remote strategy responses through extension methods. The
 * copy of strategy fields repeats StrategyModel.UpdateWithResponse. Neither mapping calls
 * UpdateStatus, so SyncStatus keeps its initial text until a later update.
 */
using SeldeVia.StrategyMonitor.Resources.Contracts;

namespace SeldeVia.StrategyMonitor.Desktop.Models;

public static class StrategyModelMapping
{
    public static StrategyModel MapToStrategyModel(this StrategyResponse source)
    {
        return new StrategyModel
        {
            Id = source.Id,
            Name = source.Name,
            DisplayName = source.DisplayName,
            Description = source.Description,
            Symbol = source.SymbolRoot,
            MaxContracts = source.MaxPosition,
            BarInterval = source.BarInterval,
            Resolution = Enum.Parse<Resolution>(source.BarType, ignoreCase: true),
            InitialCapital = (int)source.InitialCapital,
            Currency = Enum.Parse<Currencies>(source.Currency, ignoreCase: true),
        };
    }

    public static StrategyModel MapToStrategyModel(this StrategyWithLastLogResponse source)
    {
        var model = new StrategyModel()
        {
            Id = source.Strategy.Id,
            Name = source.Strategy.Name,
            DisplayName = source.Strategy.DisplayName,
            Description = source.Strategy.Description,
            Symbol = source.Strategy.SymbolRoot,
            MaxContracts = source.Strategy.MaxPosition,
            BarInterval = source.Strategy.BarInterval,
            Resolution = Enum.Parse<Resolution>(source.Strategy.BarType, ignoreCase: true),
            InitialCapital = (int)source.Strategy.InitialCapital,
            Currency = Enum.Parse<Currencies>(source.Strategy.Currency, ignoreCase: true),
        };

        if (source.PositionChange != null)
        {
            // Treats the log time as UTC and shows it at UTC+8, the same conversion as in
            // UpdateWithPositionChangeLog.
            model.LastPositionChangedTime = new DateTimeOffset(source.PositionChange.Datetime, TimeSpan.Zero).ToOffset(TimeSpan.FromHours(8));
        }
        // This records when the mapping ran, not when the logged change happened.
        model.ServerPositionUpdatedAt = DateTimeOffset.UtcNow.ToOffset(TimeSpan.FromHours(8));
        // Without a log the server side reads "0" rather than the placeholder. A later local
        // position of 0 then compares as synced.
        model.CurrentPositionServer = source.PositionChange?.CurrentPosition.ToString() ?? "0";

        return model;
    }
}
