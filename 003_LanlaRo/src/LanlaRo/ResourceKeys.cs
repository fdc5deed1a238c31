/*
 * Constant key strings, each equal to its own field name. They cover Today, singular and plural
 * forms of each time unit from day to year, and the short forms Wk, Wks, Mon and Mons. Renaming a
 * constant does not change the key text, but changing a value does.
 */
namespace LanlaRo
{
	public static class ResourceKeys
	{
		public const string Today = "Today";
		public const string Day = "Day";
		public const string Days = "Days";
		public const string Week = "Week";
		public const string Weeks = "Weeks";
		public const string Month = "Month";
		public const string Months = "Months";
		public const string Year = "Year";
		public const string Years = "Years";
		public const string Quarter = "Quarter";
		public const string Quarters = "Quarters";
		public const string Wk = "Wk";
		public const string Wks = "Wks";
		public const string Mon = "Mon";
		public const string Mons = "Mons";
	}
}
