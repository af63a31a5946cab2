using System;

namespace IxdaRex.DataMaintainer
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Seconds since 1970-01-01 UTC; a local or unspecified time is taken as local.
        /// </summary>
        public static long ToUnixTime(this DateTime dateTime) => new DateTimeOffset(dateTime).ToUnixTimeSeconds();
    }
}
