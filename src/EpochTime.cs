/*
 * Gives the current UTC time in Unix milliseconds, the unit used for pause, grouping and archive
 * timestamps.
 */
using System;

namespace UnityEngine.Cloud.Analytics
{
	internal class EpochTime
	{
		EpochTime (long unixMilliseconds)
		{
			UnixMilliseconds = unixMilliseconds;
		}

		public long UnixMilliseconds { get; private set; }

		public static EpochTime CreateFromNow ()
		{
			return new EpochTime (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds ());
		}
	}
}
