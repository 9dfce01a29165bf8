/*
 * Time helpers: milliseconds since the Unix epoch, the partner's clock derived from the profile's
 * offset, and clock text in 12- or 24-hour form depending on IsAmPm.
 */
using System;
using System.Globalization;
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary
{
    public static class LpDateTime
    {
        public static bool IsAmPm { get; set; }

        public static DateTime Now => DateTime.Now;

        /// <summary>
        /// The partner's local time, from the UTC offset in the user's profile.
        /// </summary>
        public static DateTime PartnerNow => DateTime.UtcNow.AddMinutes(Engine.Instance.Model.UtcOffsetMinutes);

        public static long DateTimeTotalMillis(DateTime dateTime)
        {
            // For example, 1970-01-01 00:00:01 gives 1000, and earlier dates give negative values.
            return (long) (dateTime - DateTime.UnixEpoch).TotalMilliseconds;
        }

        public static string TimeToStringCurrentFormat(this TimeSpan time)
        {
            // The span is added to 0001-01-01, so 1:30 prints as "01:30", or "1:30 AM" in 12-hour
            // mode. Spans of a day or more lose their whole days.
            return new DateTime().Add(time).TimeToStringCurrentFormat();
        }

        public static string TimeToStringCurrentFormat(this DateTime time)
        {
            return time.ToString(IsAmPm ? "h:mm tt" : "HH:mm", CultureInfo.InvariantCulture);
        }
    }
}
