using RichillCapital.SharedKernel.Monads;

namespace SeldeVia.StrategyMonitor.Modules.Abstractions.Settings;

/// <summary>
/// Members take values 0, 1 and 2 in declaration order, so reordering changes any numeric form.
/// </summary>
public enum SettingsTheme
{
    Light,
    Dark,
    HighContrast,
}

public interface IUserSettingsStorageManager
{
    /// <summary>
    /// Current is non-nullable, unlike LoadAsync, which returns a Result.
    /// </summary>
    UserSettings Current { get; }

    Task<Result<UserSettings>> LoadAsync(
        CancellationToken cancellationToken = default);

    Task<Result> SaveAsync(
        UserSettings settings,
        CancellationToken cancellationToken = default);
}
