using SeldeVia.StrategyMonitor.Domain;
using SeldeVia.StrategyMonitor.Storage.Local;

using Microsoft.Extensions.DependencyInjection;

namespace SeldeVia.StrategyMonitor.Storage;

/// <summary>
/// Dependency-injection registrations for the storage layer; each method returns the same
/// collection so calls can be chained.
/// </summary>
public static class StorageExtensions
{
    /// <summary>
    /// 註冊使用者設定儲存服務
    /// <para>
    /// 參考:
    /// <seealso href="https://learn.microsoft.com/en-us/dotnet/api/system.io.isolatedstorage.isolatedstoragefile.getuserstoreforapplication">
    /// IsolatedStorageFile.GetUserStoreForApplication 方法
    /// </seealso>
    /// <seealso href="https://learn.microsoft.com/en-us/dotnet/api/system.io.isolatedstorage.isolatedstorageexception">
    /// IsolatedStorageException 類別
    /// </seealso>
    /// </para>
    /// </summary>
    /// <param name="services"></param>
    /// <returns></returns>
    public static IServiceCollection AddUserSettingsStorage(
        this IServiceCollection services)
    {
        // Singleton, so every consumer reads and writes user settings through one shared manager
        // instance, whether it asks for the Domain or the module interface.
        services.AddSingleton<UserSettingsStorageManager>();
        services.AddSingleton<IUserSettingsStorageManager>(sp => sp.GetRequiredService<UserSettingsStorageManager>());
        services.AddSingleton<Modules.Abstractions.Settings.IUserSettingsStorageManager>(sp => sp.GetRequiredService<UserSettingsStorageManager>());
        return services;
    }

    /// <summary>
    /// 註冊檔案監控服務
    /// <para>
    /// 參考:
    /// <seealso href="https://learn.microsoft.com/en-us/dotnet/core/extensions/file-persisted-iconfiguration">
    /// Microsoft Learn - 檔案監控服務
    /// </seealso>
    /// </para>
    /// </summary>
    /// <param name="services"></param>
    /// <returns></returns>
    public static IServiceCollection AddFileMonitoringService(
        this IServiceCollection services)
    {
        // Singleton, because the service holds the running monitors in fields; a second instance
        // would not see them and could not stop them.
        services.AddSingleton<IFileMonitoringService, FileMonitoringService>();
        return services;
    }
}
