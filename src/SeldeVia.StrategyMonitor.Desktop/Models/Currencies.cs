namespace SeldeVia.StrategyMonitor.Desktop.Models
{
	/// <summary>
	/// Members have no explicit values, so reordering or inserting changes the stored numbers.
	/// </summary>
	public enum Currencies
	{
		USD, // US Dollar
		TWD, // 新台幣
		EUR, // Euro
		GBP, // British Pound
		JPY, // Japanese Yen
		AUD, // Australian Dollar
		CAD, // Canadian Dollar
		CHF, // Swiss Franc
		CNY, // Chinese Yuan
		HKD, // Hong Kong Dollar
		INR, // Indian Rupee
		KRW, // South Korean Won
		NZD, // New Zealand Dollar
		SGD, // Singapore Dollar
	}
}
