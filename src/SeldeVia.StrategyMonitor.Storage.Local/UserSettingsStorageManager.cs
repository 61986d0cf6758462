using SeldeVia.SharedKernel;
using SeldeVia.SharedKernel.Monads;
using SeldeVia.StrategyMonitor.Domain;
using System.Text.Json;
using ModuleSettings = SeldeVia.StrategyMonitor.Modules.Abstractions.Settings;
namespace SeldeVia.StrategyMonitor.Storage.Local;

/// <summary>
/// The one store of user-settings.json; it serves the Domain interface and the module interface,
/// whose account name and server URL are the file's Username and StrategyCenterUrl.
/// </summary>
internal sealed class UserSettingsStorageManager : IUserSettingsStorageManager, ModuleSettings.IUserSettingsStorageManager
{
    private static readonly string DirectoryPath = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
        "StrategyMonitor");

    private static readonly string FilePath = Path.Combine(
        DirectoryPath,
        "user-settings.json");

    /// <summary>
    /// A missing or unreadable file, or invalid JSON, gives Null instead of an exception.
    /// </summary>
    public Maybe<UserSettings> Read()
    {
        if (!File.Exists(FilePath))
        {
            return Maybe<UserSettings>.Null;
        }

        try
        {
            var json = File.ReadAllText(FilePath);
            var userSettings = JsonSerializer.Deserialize<UserSettings>(json);

            // The JSON literal "null" deserialises to null, which is wrapped here as it is.
            return Maybe<UserSettings>.With(userSettings);
        }
        catch
        {
            return Maybe<UserSettings>.Null;
        }
    }

    /// <summary>
    /// Returns any I/O or serialisation error as a failure result instead of throwing.
    /// </summary>
    public Result Write(UserSettings userSettings)
    {
        try
        {
            if (!Directory.Exists(DirectoryPath))
            {
                Directory.CreateDirectory(DirectoryPath);
            }

            var json = JsonSerializer.Serialize(userSettings);
            File.WriteAllText(FilePath, json);
            return Result.Success;
        }
        catch (Exception ex)
        {
            return Result.Failure(Error.Unexpected(ex.Message));
        }
    }

    /// <summary>
    /// Read from the file on each access; a missing or broken file gives the module defaults.
    /// </summary>
    public ModuleSettings.UserSettings Current
    {
        get
        {
            var settings = Read().ValueOrDefault ?? new UserSettings();
            return ModuleSettings.UserSettings.Default with
            {
                UserName = settings.Username,
                StrategyCenterUrl = settings.StrategyCenterUrl
            };
        }
    }

    public Task<Result<ModuleSettings.UserSettings>> LoadAsync(CancellationToken cancellationToken = default)
        => Task.FromResult(Result<ModuleSettings.UserSettings>.With(Current));

    /// <summary>
    /// Writes the account name and server URL into the file and keeps every other setting in it.
    /// </summary>
    public Task<Result> SaveAsync(ModuleSettings.UserSettings settings, CancellationToken cancellationToken = default)
    {
        var stored = Read().ValueOrDefault ?? new UserSettings();
        return Task.FromResult(Write(stored with
        {
            Username = settings.UserName ?? string.Empty,
            StrategyCenterUrl = settings.StrategyCenterUrl ?? string.Empty
        }));
    }
}
