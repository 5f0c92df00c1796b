namespace Com.Brimedor.Utilities.Helpers
{
    public static class DateHelper
    {
        /// <summary>
        /// Seconds since 1970-01-01 UTC (a local date is converted to UTC first).
        /// </summary>
        public static long ToTimestamp(DateTime date) => new DateTimeOffset(date).ToUnixTimeSeconds();
    }
}
