using SeldeVia.SharedKernel.Monads;

namespace SeldeVia.StrategyMonitor.Modules.Abstractions.Settings;

/// <summary>
/// Members take values 0 to 3 in declaration order, so reordering changes any numeric form.
/// </summary>
public enum SettingsTheme
{
    Light,
    Dark,
    HighContrast,
    System,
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
