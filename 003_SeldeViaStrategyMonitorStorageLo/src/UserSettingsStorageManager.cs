using SeldeVia.SharedKernel;
using SeldeVia.SharedKernel.Monads;
using SeldeVia.StrategyMonitor.Domain;
using System.Text.Json;
namespace SeldeVia.StrategyMonitor.Storage.Local;

internal sealed class UserSettingsStorageManager : IUserSettingsStorageManager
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
}
