/*
 * Persists the set of visible column keys as a JSON file under the user's local application data
 * folder and reads it back. The path is fixed once at construction. Loading falls back to the
 * registry's default set when the file is missing, holds no keys, cannot be parsed or cannot be
 * read, and drops keys the registry no longer defines. Saving removes duplicate keys, creates the
 * folder when needed, overwrites the file, and logs instead of throwing on I/O errors.
 */
namespace SeldeVia.StrategyMonitor.Desktop.Services;

using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

using SeldeVia.StrategyMonitor.Desktop.Models;

using Microsoft.Extensions.Logging;

/// <summary>
/// 欄位可見性設定的 JSON 持久化服務。
/// 路徑:<c>%LOCALAPPDATA%/SeldeVia.StrategyMonitor/strategy-columns.json</c>。
/// 解析失敗(檔案毀損 / 版本不符)時降級為 <see cref="StrategyColumnRegistry.DefaultVisibleKeys"/>。
/// </summary>
public sealed class ColumnSettingsService : IColumnSettingsService
{
    /// <summary>
    /// Web defaults give camelCase names and case-insensitive property matching on read; a null key
    /// list is left out of the written file.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web)
    {
        WriteIndented = true,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
    };

    private ILogger<ColumnSettingsService> logger;
    private readonly string _settingsFilePath;

    /// <summary>
    /// 初始化 <see cref="ColumnSettingsService"/>。
    /// </summary>
    /// <param name="logger">日誌記錄器。</param>
    public ColumnSettingsService(ILogger<ColumnSettingsService> logger)
    {
        this.logger = logger;
        var localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        this._settingsFilePath = Path.Combine(
            localAppData,
            "SeldeVia.StrategyMonitor",
            "strategy-columns.json");
    }

    /// <inheritdoc />
    public IReadOnlySet<string> LoadVisibleKeys()
    {
        if (!File.Exists(this._settingsFilePath))
        {
            this.logger.LogInformation(
                "欄位設定檔不存在,使用預設可見集合:{Path}",
                this._settingsFilePath);
            // A missing file is the normal first-run case, so it is logged as information and
            // answered with a fresh copy of the defaults.
            return new HashSet<string>(StrategyColumnRegistry.DefaultVisibleKeys, StringComparer.Ordinal);
        }

        try
        {
            using var stream = File.OpenRead(this._settingsFilePath);
            var dto = JsonSerializer.Deserialize<ColumnSettingsDto>(stream, JsonOptions);
            // A literal null, an object without the property, or an empty array all fall back to
            // defaults, so a saved empty selection is never restored as empty.
            if (dto?.VisibleKeys is null || dto.VisibleKeys.Count == 0)
            {
                return new HashSet<string>(StrategyColumnRegistry.DefaultVisibleKeys, StringComparer.Ordinal);
            }

            // 過濾掉 Registry 中不存在的 Key(向後相容:舊版欄位Index可能已被移除)。
            var validKeys = new HashSet<string>(
                StrategyColumnRegistry.All.Select(c => c.Key),
                StringComparer.Ordinal);
            // Matching is ordinal and case-sensitive: for a file holding "Name", "name" and "Old",
            // where only "Name" is registered, the result is { "Name" }.
            var filtered = dto.VisibleKeys
                .Where(validKeys.Contains)
                .ToHashSet(StringComparer.Ordinal);

            // If every stored key was unknown (for example, only "Old"), "Name" is returned on its
            // own rather than the default set.
            if (filtered.Count == 0)
            {
                // 至少保留 Name 欄位,避免 UI 完全空白。
                filtered.Add("Name");
            }

            return filtered;
        }
        catch (JsonException ex)
        {
            this.logger.LogWarning(
                ex,
                "欄位設定檔 JSON 解析失敗,降級為預設值:{Path}",
                this._settingsFilePath);
            return new HashSet<string>(StrategyColumnRegistry.DefaultVisibleKeys, StringComparer.Ordinal);
        }
        catch (IOException ex)
        {
            this.logger.LogWarning(
                ex,
                "欄位設定檔讀取失敗,降級為預設值:{Path}",
                this._settingsFilePath);
            return new HashSet<string>(StrategyColumnRegistry.DefaultVisibleKeys, StringComparer.Ordinal);
        }
    }

    /// <inheritdoc />
    public void SaveVisibleKeys(IEnumerable<string> keys)
    {
        ArgumentNullException.ThrowIfNull(keys);

        try
        {
            var directory = Path.GetDirectoryName(this._settingsFilePath);
            if (!string.IsNullOrEmpty(directory))
            {
                _ = Directory.CreateDirectory(directory);
            }

            // Distinct keeps the first occurrence of each key, so ["A", "B", "A"] is written as
            // ["A", "B"].
            var dto = new ColumnSettingsDto
            {
                VisibleKeys = keys.Distinct(StringComparer.Ordinal).ToList(),
            };

            // File.Create truncates any existing file, so the new list fully replaces the old one.
            using var stream = File.Create(this._settingsFilePath);
            JsonSerializer.Serialize(stream, dto, JsonOptions);
            this.logger.LogInformation(
                "欄位可見性設定已寫入 ({Count} 個欄位):{Path}",
                dto.VisibleKeys.Count,
                this._settingsFilePath);
        }
        catch (IOException ex)
        {
            // Write failures that surface as IOException are only logged; the caller gets no
            // error, and the next load reads whatever is on disk.
            this.logger.LogWarning(
                ex,
                "欄位設定檔寫入失敗:{Path}",
                this._settingsFilePath);
        }
    }

    /// <summary>
    /// 欄位設定持久化 DTO。
    /// </summary>
    private sealed class ColumnSettingsDto
    {
        [JsonPropertyName("visibleKeys")]
        public List<string>? VisibleKeys { get; set; }
    }
}
