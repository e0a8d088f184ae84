using System;

namespace QuabeRex.Utils
{
    /// <summary>
    /// Unix timestamps in seconds and local day boundaries.
    /// </summary>
    public static class TimeUtil
    {
        public static readonly DateTime UTC_BASE = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// With useServerTime set, the server clock that NetworkStatus keeps is used once it has
        /// been synced, so changing the device clock does not move the result.
        /// </summary>
        public static long GetUTCTimestamp(bool useServerTime = false)
        {
            if (useServerTime)
            {
                long serverTime = Singleton<NetworkStatus>.Instance.ServerTime;
                if (serverTime > 0)
                {
                    return serverTime;
                }
            }
            return (long)(DateTime.UtcNow - UTC_BASE).TotalSeconds;
        }

        /// <summary>
        /// A saved timestamp later than now (written while the device clock ran ahead) is brought
        /// back to now.
        /// </summary>
        public static long GetFixUTCTimestamp(long timestamp)
        {
            return Math.Min(timestamp, GetUTCTimestamp());
        }

        public static DateTime FromUTCTimestamp(double timestamp)
        {
            return UTC_BASE.AddSeconds(timestamp);
        }

        /// <summary>
        /// The offset of the device's time zone from UTC, e.g. 28800 for UTC+8.
        /// </summary>
        public static long GetLocalTimeZoneSeconds()
        {
            return (long)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalSeconds;
        }

        public static DateTime GetDayStart(DateTime time)
        {
            return new DateTime(time.Year, time.Month, time.Day, 0, 0, 0, time.Kind);
        }

        /// <summary>
        /// True during the last second of the day.
        /// </summary>
        public static bool IsDayEnd(DateTime time)
        {
            return time.Hour == 23 && time.Minute == 59 && time.Second == 59;
        }
    }
}
