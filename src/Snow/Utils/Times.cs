/*
 * UTC time helpers. startOfDay is midnight of the current UTC date. timeSince subtracts ticks, so
 * a time in the future gives a negative span.
 */
using System;

namespace Snow.Utils
{
	public static class Times
	{
		public static DateTime current { get{ return DateTime.UtcNow; } }
		public static DateTime startOfDay {
			get {
				var curr = current;
				return new DateTime(curr.Year, curr.Month, curr.Day, 0, 0, 0);
			}
		}
		
		public static TimeSpan timeSince(DateTime time)
		{
			return TimeSpan.FromTicks(current.Ticks - time.Ticks);
		}
		
		public static TimeSpan timeSince(this long ticks)
		{
			return timeSince( new DateTime(ticks) );
		}
	}
}
