using CommunityToolkit.Mvvm.Messaging.Messages;
using SeldeVia.StrategyMonitor.Domain.Identity;

namespace SeldeVia.StrategyMonitor.Infrastructure.Diagnostics.Messages;

/// <summary>
/// 登入成功後送出,Value 為已登入的使用者。
/// </summary>
public sealed class UserLoggedInMessage(User user) : ValueChangedMessage<User>(user);
