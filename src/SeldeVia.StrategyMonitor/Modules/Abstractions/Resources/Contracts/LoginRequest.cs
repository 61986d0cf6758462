/*
 * Immutable positional record that carries the account and password for a login.
 */
namespace SeldeVia.StrategyMonitor.Modules.Abstractions.Resources.Contracts;

public sealed record LoginRequest(string Account, string Password);
