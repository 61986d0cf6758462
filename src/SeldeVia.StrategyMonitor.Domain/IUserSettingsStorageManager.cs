using SeldeVia.SharedKernel.Monads;

namespace SeldeVia.StrategyMonitor.Domain;

/// <summary>
/// Reads and writes the user's settings file.
/// </summary>
public interface IUserSettingsStorageManager
{
    Maybe<UserSettings> Read();

    Result Write(UserSettings userSettings);
}
