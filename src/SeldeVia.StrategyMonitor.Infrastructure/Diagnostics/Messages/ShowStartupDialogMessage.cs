using CommunityToolkit.Mvvm.Messaging.Messages;

namespace SeldeVia.StrategyMonitor.Infrastructure.Diagnostics.Messages;

/// <summary>
/// 要求立即顯示指定的啟動對話框。
/// </summary>
public sealed class ShowStartupDialogMessage(StartupDialogKind kind) : ValueChangedMessage<StartupDialogKind>(kind);
