/*
 * Defines the message records the monitor sends to the server: machine statistics, and a
 * change-position request that wraps its data with a string identifier. A separate notification
 * record reports success or an error message for a given request identifier.
 */
using System;
using SeldeVia.SharedKernel;
using SeldeVia.StrategyMonitor.Domain;

namespace SeldeVia.StrategyMonitor.Resources.Contracts;

#region C# -> Server
// C# to Server contracts
/// <summary>
/// Machine statistics of the monitor; the UpdateMonitorStats hub call sends
/// <see cref="UpdateMonitorStatsRequest"/> (stats and strategy details) instead.
/// </summary>
public record UpdateMonitorSystemStatsRequest
{    
    public DateTimeOffset Datetime { get; set; } 
    public OperationSystem OperationSystem { get; set; }
    public long TotalMemory { get; set; }
    public long FreeMemory { get; set; }    
    public int CpuCount { get; set; }
    public double CpuLoadPercentage { get; set; }
}

#region ChangePosition
public sealed record ChangePositionRequest
{
    public string RequestId { get; init; }
    public required ChangePositionData Data { get; init; }

    public ChangePositionRequest()
    {
        // A fresh GUID string gives each request a distinct id by default; an object initializer
        // runs after this constructor, so it can still replace it.
        RequestId = Guid.NewGuid().ToString();
    }
}

public record ChangePositionData
{
    public required DateTimeOffset Datetime { get; init; }
    public required DateTimeOffset LastFileWriteTime { get; init; }
    public required decimal Price { get; init; }
    public required int StrategyId { get; init; }
    public required string Symbol { get; init; }
    public required int TargetPosition { get; init; }
}

public sealed record ChangePositionSuccessNotification
{
    public required string RequestId { get; init; }
    public required bool Success { get; init; }
    public required string ErrorMessage { get; init; }
}
#endregion
#endregion
