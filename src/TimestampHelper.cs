using System;

internal static class TimestampHelper
{
	/// <summary>
	/// Unix time in seconds of a UTC date.
	/// </summary>
	internal static uint GetTimestamp(DateTime date)
	{
		return (uint)(date - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
	}
}
