using System;

namespace ValviRel.Mobile.Helpers
{
    public static class DateTimeHelpers
    {
        /// <summary>
        /// Resolved on first read and cached for later calls.
        /// </summary>
        private static TimeZoneInfo ukTimeZone;
        public static TimeZoneInfo UKTimeZone
        {
            get
            {
                if (ukTimeZone == null)
                {
                    try
                    {
                        // Try finding the Windows-style timezone ID first
                        ukTimeZone = TimeZoneInfo.FindSystemTimeZoneById("GMT Standard Time");
                    }
                    catch { }

                    // A zone with no daylight saving is rejected, so a fixed-offset match cannot
                    // stand in for UK summer time.
                    if (ukTimeZone == null || !ukTimeZone.SupportsDaylightSavingTime)
                    {
                        try
                        {
                            // If that doesn't work, try the *nix ID
                            ukTimeZone = TimeZoneInfo.FindSystemTimeZoneById("Europe/London");
                        }
                        catch { /* Ignore exceptions */}

                        if (ukTimeZone == null || !ukTimeZone.SupportsDaylightSavingTime)
                        {
                            // If that still doesn't work, just default to the local
                            // timezone and hope that it's daylight savings aware...
                            ukTimeZone = TimeZoneInfo.Local;
                        }
                    }
                }
                return ukTimeZone;
            }
        }

        /// <summary>
        /// The wall-clock fields are read as UK time. A July 09:00 gives 09:00 +01:00, and a
        /// January 09:00 gives 09:00 +00:00.
        /// </summary>
        public static DateTimeOffset GetUKDateTime(int year, int month, int day, int hour = 0, int minute = 0, int seconds = 0)
        {
            var dateTime = new DateTime(year, month, day, hour, minute, seconds);
            var utcOffset = UKTimeZone.GetUtcOffset(dateTime);

            return new DateTimeOffset(
                dateTime,
                utcOffset);
        }

        /// <summary>
        /// Goes through UTC, so any input offset gives the same instant. In summer, 08:00 +00:00
        /// becomes 09:00 +01:00.
        /// </summary>
        public static DateTimeOffset GetUKDateTime(DateTimeOffset dateTime)
        {
            return ConvertTimeFromUtc(dateTime.ToUniversalTime().DateTime, UKTimeZone);
        }

        /// <summary>
        /// Converts a time in UTC to a DateTimeOffset value in the specified offset
        /// </summary>
        /// <param name="utcTime"></param>
        /// <param name="timeZone"></param>
        /// <returns></returns>
        private static DateTimeOffset ConvertTimeFromUtc(DateTime utcTime, TimeZoneInfo timeZone)
        {
            // The cast stamps on an offset taken from the DateTime itself, so only the clock
            // fields are kept and the offset is recomputed below.
            var dateTimeOffset = (DateTimeOffset)TimeZoneInfo.ConvertTimeFromUtc(utcTime, timeZone);
            // Rebuilding leaves Kind unspecified so the constructor below accepts any offset. It
            // also drops milliseconds, so 09:00:00.750 becomes 09:00:00.
            var normalizedDate = new DateTime(dateTimeOffset.Year, dateTimeOffset.Month, dateTimeOffset.Day, dateTimeOffset.Hour, dateTimeOffset.Minute, dateTimeOffset.Second);
            var currentOffset = timeZone.GetUtcOffset(DateTime.SpecifyKind(utcTime, DateTimeKind.Utc));

            return new DateTimeOffset(normalizedDate, currentOffset);
        }
    }
}
