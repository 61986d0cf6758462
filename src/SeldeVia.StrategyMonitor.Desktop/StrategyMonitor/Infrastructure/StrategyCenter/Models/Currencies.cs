/*
 * Fourteen currency codes; USD is first, so it is the enum's default value.
 */
namespace StrategyMonitor.Infrastructure.StrategyCenter.Models;

public enum Currencies
{
    USD,
    TWD,
    EUR,
    GBP,
    JPY,
    AUD,
    CAD,
    CHF,
    CNY,
    HKD,
    INR,
    KRW,
    NZD,
    SGD
}
