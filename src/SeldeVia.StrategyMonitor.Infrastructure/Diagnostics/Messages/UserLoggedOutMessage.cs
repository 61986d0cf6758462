namespace SeldeVia.StrategyMonitor.Infrastructure.Diagnostics.Messages;

/// <summary>
/// 使用者登出後送出。
/// </summary>
public sealed class UserLoggedOutMessage;
