/*
 * Gives Unix time in milliseconds, the cast dropping any fractional millisecond.
 */
using System;

public class DateUtils
{
	/// Milliseconds since 1970-01-01 UTC
	public static long CurrentTimestamp
	{
		get { return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds; }
	}
}
