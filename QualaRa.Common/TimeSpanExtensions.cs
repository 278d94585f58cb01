using System;

namespace QualaRa.Common
{
    public static class TimeSpanExtensions
    {
        /// <summary>
        /// "hh:mm:ss"; whole days are added to the hours, so 1 day 2 hours reads "26:00:00".
        /// </summary>
        public static string GetText(this TimeSpan timeSpan)
        {
            return $"{(int)timeSpan.TotalHours:00}:{timeSpan.Minutes:00}:{timeSpan.Seconds:00}";
        }
    }
}
