/*
 * Checks the JSON settings store in the settings folder of the temporary home. Writing then
 * reading gives equal settings back, and a missing, malformed or JSON null file reads as null. The
 * domain and module interfaces resolve to one object over one file. Each test gets its own
 * provider through the field initializer.
 */
using Microsoft.Extensions.DependencyInjection;
using SeldeVia.StrategyMonitor.Domain;
using ModuleSettings = SeldeVia.StrategyMonitor.Modules.Abstractions.Settings;

namespace SeldeVia.StrategyMonitor.Storage.Local.Tests;

[Collection(UserFolders.Name)]
public sealed class UserSettingsStorageManagerTests
{
    private readonly ServiceProvider _services = new ServiceCollection().AddUserSettingsStorage().BuildServiceProvider();

    private static string FilePath => Path.Combine(UserFolders.SettingsFolder, "user-settings.json");

    [Fact]
    public void Write_creates_the_folder_and_Read_gives_the_settings_back()
    {
        var settings = _services.GetRequiredService<IUserSettingsStorageManager>();
        // The folder may hold a watched mapping file: it is moved aside and back, not deleted.
        var aside = UserFolders.SettingsFolder + "-aside";
        var moved = Directory.Exists(UserFolders.SettingsFolder);
        if (moved) Directory.Move(UserFolders.SettingsFolder, aside);
        try
        {
            // Record equality on Read's result checks every field, including the webhook URL, so
            // nothing may be dropped on the way through the file.
            var written = new UserSettings { Username = "amy", EnableXQ = true, XqPath = @"C:\xq", TeamsWebhookUrl = "http://127.0.0.1/hook" };

            Assert.True(settings.Write(written).IsSuccess);
            Assert.Equal(written, settings.Read().Value);
        }
        finally
        {
            if (moved)
            {
                // Removes the folder the write created before restoring the one moved aside,
                // because Move fails if the target exists.
                Directory.Delete(UserFolders.SettingsFolder, true);
                Directory.Move(aside, UserFolders.SettingsFolder);
            }
        }
    }

    [Theory]
    [InlineData(null)]
    [InlineData("{ not json")]
    [InlineData("null")]
    public void Read_gives_null_for_a_missing_or_broken_file(string? content)
    {
        Directory.CreateDirectory(UserFolders.SettingsFolder);
        // Deleting a file that isn't there does not throw, so the null case starts from no file.
        File.Delete(FilePath);
        if (content is not null) File.WriteAllText(FilePath, content);

        Assert.True(_services.GetRequiredService<IUserSettingsStorageManager>().Read().IsNull);
        // The module view over the same empty store has an empty or null user name rather than
        // throwing.
        Assert.True(string.IsNullOrEmpty(_services.GetRequiredService<ModuleSettings.IUserSettingsStorageManager>().Current.UserName));
    }

    [Fact]
    public async Task The_module_interface_is_the_same_store_over_the_same_file()
    {
        var domain = _services.GetRequiredService<IUserSettingsStorageManager>();
        var module = _services.GetRequiredService<ModuleSettings.IUserSettingsStorageManager>();
        Assert.Same(domain, module);
        domain.Write(new UserSettings { Username = "old", EnableMultiCharts = true, MultiChartsPath = @"C:\mc" });

        // The with expression copies Current and changes two fields. Saving must keep the
        // MultiCharts fields written through the domain interface, and UserName lands in Username.
        var saved = await module.SaveAsync(module.Current with { UserName = "amy", StrategyCenterUrl = "http://127.0.0.1:5080" });

        Assert.True(saved.IsSuccess);
        Assert.Equal(new UserSettings { Username = "amy", StrategyCenterUrl = "http://127.0.0.1:5080", EnableMultiCharts = true, MultiChartsPath = @"C:\mc" },
            domain.Read().Value);
        var loaded = await module.LoadAsync();
        Assert.Equal(("amy", "http://127.0.0.1:5080"), (loaded.Value.UserName, loaded.Value.StrategyCenterUrl));
    }
}
