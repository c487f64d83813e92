// Stand-in of the maker's Eclair library: UnixTime (unix seconds <-> DateTime, as UTC or as Japan time wall clock).
using System;

namespace Eclair
{
	public static class UnixTime
	{
		// 1970-01-01 00:00:00 UTC
		public static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		// 1970-01-01 09:00:00, the unix epoch on the Japan time wall clock
		public static readonly DateTime UnixEpochJST = new DateTime(1970, 1, 1, 9, 0, 0, DateTimeKind.Unspecified);

		// _is_utc: true gives a UTC DateTime, false the Japan time wall clock (the server's dates)
		public static DateTime UnixTimeToDateTime(long _unix_time, bool _is_utc = false)
		{
			return _is_utc ? UnixEpoch.AddSeconds(_unix_time) : UnixEpochJST.AddSeconds(_unix_time);
		}

		// _is_utc: true reads the DateTime as UTC (a local one is converted first), false as the Japan time wall clock
		public static long DateTimeToUnixTime(DateTime _date_time, bool _is_utc = false)
		{
			long ticks;
			if (_is_utc) {
				DateTime utc = _date_time.Kind == DateTimeKind.Local ? _date_time.ToUniversalTime() : _date_time;
				ticks = utc.Ticks - UnixEpoch.Ticks;
			} else {
				ticks = _date_time.Ticks - UnixEpochJST.Ticks;
			}
			return ticks >= 0 ? ticks / TimeSpan.TicksPerSecond : -((-ticks + TimeSpan.TicksPerSecond - 1) / TimeSpan.TicksPerSecond);
		}
	}
}
