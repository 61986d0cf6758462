/*
 * Static catalogue of the strategy grid's columns, each with a key, header text, binding path,
 * default width, optional format and null placeholder, and a group. Callers read All for every
 * column in display order, DefaultVisibleKeys for the starting visible set, and FindByKey to
 * resolve one key. Nothing changes after type initialization. DefaultVisibleKeys is computed from
 * AllColumns during static initialization, which runs in textual order, so AllColumns must stay
 * declared above it or Where would receive null and throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SeldeVia.StrategyMonitor.Desktop.Models;

public static class StrategyColumnRegistry
{
    /// <summary>
    /// Column order here is the default display order. Keys must stay unique, because FindByKey
    /// returns the first match and DefaultVisibleKeys keeps only one of any duplicates. Columns
    /// that set a StringFormat, such as "N2" or "yyyy-MM-dd HH:mm:ss", need a value that format can
    /// apply to.
    /// </summary>
    private static readonly IReadOnlyList<StrategyColumn> AllColumns =
    [
        new("Id",                       "ID",          "Id",                  DefaultWidth:  80d,  Group: StrategyColumnGroup.Identity),
        new("Name",                     "名稱",         "Name",               DefaultWidth: 160d,  Group: StrategyColumnGroup.Identity),
        new("DisplayName",              "顯示名稱",     "DisplayName",         DefaultWidth: 160d,  Group: StrategyColumnGroup.Identity),
        new("SymbolRoot",               "商品",         "SymbolRoot",          DefaultWidth:  80d,  Group: StrategyColumnGroup.Identity),
        new("SyncStatus",               "同步狀態",     "SyncStatus",          DefaultWidth:  90d,  Group: StrategyColumnGroup.Monitoring),
        new("ServerPositionChangedAt",  "伺服器部位變動時間", "ServerPositionChangedAt", DefaultWidth: 160d, StringFormat: "yyyy-MM-dd HH:mm:ss", TargetNullValue: "—", Group: StrategyColumnGroup.Monitoring),
        new("FileLastWrittenAt",        "檔案最後寫入時間",  "FileLastWrittenAt",  DefaultWidth: 160d, StringFormat: "yyyy-MM-dd HH:mm:ss", TargetNullValue: "—",  Group: StrategyColumnGroup.Monitoring),
        new("ServerPosition",           "伺服器部位",   "ServerPosition",      DefaultWidth:  90d,  TargetNullValue: "—",  Group: StrategyColumnGroup.Monitoring),
        new("ServerPositionPrice",      "伺服器部位成交價格", "ServerPositionPrice", DefaultWidth: 120d, StringFormat: "N2", TargetNullValue: "—",  Group: StrategyColumnGroup.Monitoring),
        new("FilePositionUpdatedAt",    "檔案部位更新時間", "FilePositionUpdatedAt", DefaultWidth: 160d, StringFormat: "yyyy-MM-dd HH:mm:ss", TargetNullValue: "—",  Group: StrategyColumnGroup.Monitoring),
        new("BarTime",                  "K 棒時間",    "BarTime",            DefaultWidth: 160d, StringFormat: "yyyy-MM-dd HH:mm:ss", TargetNullValue: "—",  Group: StrategyColumnGroup.Monitoring),
        new("FilePosition",             "目前檔案部位", "FilePosition",        DefaultWidth: 100d,  Group: StrategyColumnGroup.Monitoring),
        new("FilePrice",                "檔案價格",     "FilePrice",           DefaultWidth: 100d,  StringFormat: "N2", TargetNullValue: "—",  Group: StrategyColumnGroup.Monitoring),
        new("BarInterval",              "圖表週期",     "BarInterval",         DefaultWidth:  90d,  Group: StrategyColumnGroup.Configuration),
        new("BarType",                  "週期單位",     "BarType",             DefaultWidth:  90d,  Group: StrategyColumnGroup.Configuration),
        new("Description",              "說明",         "Description",         DefaultWidth: 200d,  Group: StrategyColumnGroup.Configuration),
        new("MaxPosition",              "最大合約數",   "MaxPosition",         DefaultWidth: 100d,  Group: StrategyColumnGroup.Configuration),
        new("InitialCapital",           "初始資金",     "InitialCapital",      DefaultWidth: 120d,  StringFormat: "N2", Group: StrategyColumnGroup.Configuration),
        new("Currency",                 "幣別",         "Currency",            DefaultWidth:  70d,  Group: StrategyColumnGroup.Configuration),
    ];

    /// <summary>
    /// Keeps every key whose group is not Configuration. With the current list that is the 4
    /// Identity and 9 Monitoring keys, 13 of 19, leaving the 6 Configuration columns hidden until
    /// chosen. The set uses ordinal comparison, so membership is case-sensitive: "Id" is present
    /// but "id" is not.
    /// </summary>
    public static IReadOnlySet<string> DefaultVisibleKeys { get; } = new HashSet<string>(
        AllColumns.Where(c => c.Group != StrategyColumnGroup.Configuration).Select(c => c.Key),
        StringComparer.Ordinal);

    /// <summary>
    /// Returns the same list on every call, in default display order, so callers building columns
    /// from it get the order defined above.
    /// </summary>
    public static IReadOnlyList<StrategyColumn> All => AllColumns;

    /// <summary>
    /// Scans the list linearly with ordinal string equality and returns the first match, or null
    /// when nothing matches. For example, "FilePrice" finds the N2-formatted column, while
    /// "fileprice" or a null key returns null.
    /// </summary>
    public static StrategyColumn? FindByKey(string key) =>
        AllColumns.FirstOrDefault(c => c.Key == key);
}
