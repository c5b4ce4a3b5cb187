/*
 * Turns a past DateTime into a short relative label, falling back to a month-and-day date for
 * values older than a week.
 */
using System;
using System.Security.Cryptography;
using RennoTra.Core;

namespace RennoTra.Common.Extensions
{
    public static class DateTimeExtension
    {
        public static string ToMomentString(this DateTime date)
        {
            // Any exception is swallowed, and the method then returns the empty string.
            String retVal = string.Empty;
            try
            {
                TimeSpan tsSpan = DateTime.Now.Subtract(date);

                // Each threshold is inclusive. A future date gives a negative span and yields
                // "just now". For 90 minutes, Hours is 1, giving "an hour ago". For 36 hours, Days
                // is 1, giving "yesterday". Exactly seven days gives "a week ago". Anything older
                // gives "MMM dd", except default dates and 1970-01-01, which give an empty string.
                if (tsSpan <= TimeSpan.FromSeconds(60))
                    retVal = "just now";
                else if (tsSpan <= TimeSpan.FromMinutes(60))
                    retVal = "few minutes ago";
                else if (tsSpan <= TimeSpan.FromHours(24))
                    retVal =  tsSpan.Hours > 1 ? "few hours ago" : "an hour ago";
                else if (tsSpan < TimeSpan.FromDays(7))
                    retVal = tsSpan.Days > 1 ? "few days ago" : "yesterday";
                else if (tsSpan == TimeSpan.FromDays(7))
                    retVal = "a week ago";
                else if (date.Date == default(DateTime) || date.Date == new DateTime(1970, 1, 1))
                    retVal = string.Empty;
                else
                    retVal = date.Date.ToString("MMM dd");
            }
            catch (Exception ex)
            {

            }

            return retVal;
        }
    }
}
