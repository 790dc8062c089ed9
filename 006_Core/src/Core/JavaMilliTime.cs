/*
 * Gives the current UTC time in milliseconds since the Unix epoch, using
 * CommonUtils.DateTimeToJavaTimestamp.
 */
using System;
using System.Globalization;
using CultureInfo = System.Globalization.CultureInfo;

namespace Core
{
    public static class JavaMilliTime
    {
        public static long Now
        {
            get
            {
                return CommonUtils.DateTimeToJavaTimestamp(DateTime.UtcNow);
            }
        }
    }
}
