/*
 * Shared helpers for replacing files, stable hashing, query strings, hex and web-safe Base64,
 * timestamps and random data. Timestamps are milliseconds since the Unix epoch. The conversion
 * methods turn them into DateTime values, and the two formatters turn them into short relative
 * labels in the current language's culture after FixCultureInfo adjusts its calendar.
 * ByteArrayComparer joins ByteArraysEqual and GetByteArrayHashCode so that byte arrays can key
 * collections by content, and SafeHashCode reuses the same hash. All random output comes from one
 * shared cryptographic generator created in the static constructor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Vernacular;
using CultureInfo = System.Globalization.CultureInfo;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;
using System.Collections;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Web;

namespace Core
{
    public partial class CommonUtils
    {
        /// <summary>
        /// Moves src to dst when dst does not exist; otherwise the replacement goes through
        /// PlatformUtils.ReplaceFile. Either way the method returns dst.
        /// </summary>
        public static string Overwrite(string src, string dst)
        {
            if (!File.Exists(dst))
            {
                File.Move(src, dst);
                return dst;
            }

            PlatformUtils.ReplaceFile(src, dst);
            return dst;
        }
            
        // See StableStringHashCode for more information.  We don't use .net's GetHashCode to ensure
        // the hashcode never changes across runs of the program.
        public static int SafeHashCode(object field)
        {
            // Null is rejected up front. Byte arrays and strings get content-based hashes, while
            // any other type falls back to its own GetHashCode, which need not be the same across
            // runs.
            if (field == null)
            {
                throw new NullReferenceException("Null object");
            }

            if (field is byte[])
            {
                return ByteArrayComparer.GetByteArrayHashCode(field as byte[]);
            }
            if (field is string)
            {
                return StableStringHashCode(field as string);
            }

            // Last ditch effort.
            return field.GetHashCode();
        }

        public static readonly char[] ColonSplit = new char[] { ':' };

        /// <summary>
        /// Splits on '&amp;' and then on the first '=' only, URL-decodes both halves and keeps
        /// duplicates in order. For example, "?a=1&amp;b&amp;c=x=y" gives (a,1), (b,null) and
        /// (c,x=y). An empty query yields one pair with an empty key and a null value, and a null
        /// query yields an empty list.
        /// </summary>
        public static List<KeyValuePair<string, string>> ParseQueryString(string query)
        {
            var ret = new List<KeyValuePair<string, string>>();
            
            if (query == null)
            {
                return ret;
            }

            if (query.StartsWith("?"))
            {
                query = query.Substring(1);
            }

            var pairs = query.Split('&');
            foreach (var pair in pairs)
            {
                var kv = pair.Split(new char[] {'='}, 2);

                for (int i = 0; i < kv.Length; i++)
                {
                    kv[i] = HttpUtility.UrlDecode(kv[i]);
                }

                ret.Add(new KeyValuePair<string, string>(kv[0], kv.Length != 1 ? kv[1] : null));
            }

            return ret;
        }

        /// <summary>
        /// Returns "" for an empty list, otherwise "?k=v&amp;k2=v2" with keys and values
        /// URL-encoded. A null value produces "k=", because UrlEncode returns null and Append adds
        /// nothing for it.
        /// </summary>
        public static string EncodeQueryString(List<KeyValuePair<string, string>> kvs)
        {
            var ret = new StringBuilder();
            
            if (kvs.Count==0)
            {
                return ret.ToString();
            }

            ret.Append("?");

            for (int i = 0; i < kvs.Count; i++)
            {
                if (i > 0)
                {
                    ret.Append("&");
                }

                ret.Append(HttpUtility.UrlEncode(kvs[i].Key));
                ret.Append("=");
                ret.Append(HttpUtility.UrlEncode(kvs[i].Value));
            }

            return ret.ToString();
        }

        /// <summary>
        /// Renders the bytes as hex text through SoapHexBinary, and HexToBytes parses the same
        /// format back.
        /// </summary>
        public static string HashAsString(byte[] hash)
        {
            return new SoapHexBinary(hash).ToString();
        }

        public static byte[] HexToBytes(string hex)
        {
            return SoapHexBinary.Parse(hex).Value;
        }

       
        public static DateTime ConvertDateTimeFromUtcToLocal(DateTime utc)
        {
            // Only Utc values are shifted; Local and Unspecified values are returned untouched.
            if (utc.Kind != DateTimeKind.Utc)
            {
                // There's a nasty gotcha where DateTimeKind == Local and you still want it converted :(  <- that's
                // when call ToLocalTime on the returned DateTime, like a lot of people are wont to do.
                return utc;
            }
            // The offset is looked up for this UTC instant, so the daylight-saving rule in force
            // at the timestamp's date applies, not today's rule.
            var offset = TimeZoneInfo.Local.GetUtcOffset(utc);
            var local = utc.Add(offset);
            local = DateTime.SpecifyKind(local, DateTimeKind.Local);
            return local;
        }

        /// <summary>
        /// Thai cultures get a ThaiBuddhistCalendar and Arabic ones a PersianCalendar. If assigning
        /// the calendar throws, the ref parameter is replaced with en-US, so the caller then
        /// formats with that culture instead.
        /// </summary>
        static void FixCultureInfo(ref CultureInfo c)
        {
            try
            {
                if (c.TwoLetterISOLanguageName == "th")
                {
                    c.DateTimeFormat.Calendar = new ThaiBuddhistCalendar();
                }
                else if (c.TwoLetterISOLanguageName == "ar")
                {
                    c.DateTimeFormat.Calendar = new PersianCalendar();
                }
            }
            catch (Exception)
            {
                // DateTimeFormat is read only on iOS -- I don't know why.
                // See: http://stackoverflow.com/questions/5855811/datetimeformat-is-always-the-same-as-donet-expects-no-matter-what-language-i-a
                c = new CultureInfo("en-US");
            }
        }

        /// <summary>
        /// Chooses the label by the timestamp's age against local now. A different calendar year
        /// gives a numeric date with year, more than 6 days gives day and month, and more than 1
        /// day gives weekday and time. An earlier calendar day gives "Yesterday" plus time, more
        /// than an hour ahead gives "the future", and anything else gives just the time.
        /// </summary>
        public static string FormatTimestamp(long timestamp)
        {
           


            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            var timestampUtcTime = epoch.AddMilliseconds(timestamp);

            var now = DateTime.Now;
            var timestampUtcTimeKind =  DateTime.SpecifyKind(timestampUtcTime, DateTimeKind.Utc);

            var localTime = ConvertDateTimeFromUtcToLocal(timestampUtcTimeKind);

                
            var culture = LanguageManager.CurrentCultureInfo;
            FixCultureInfo(ref culture);
            var monthDayPattern = culture.DateTimeFormat.MonthDayPattern;

            var timespan = now - localTime;

            if (now.Year != localTime.Year)
            {
                // Orders day and month the way the culture's month-day pattern does. "MMMM dd" has
                // M at 0 and d at 5, giving "M/d/y"; "dd MMMM" has M at 3 and d at 0, giving
                // "d/M/y".
                var mdy = (monthDayPattern.IndexOf('M') >= monthDayPattern.IndexOf('d')) ? "d/M/y" : "M/d/y";
                return localTime.ToString(mdy, culture);
            }


            if (timespan.TotalDays > 6.0)
            {
                var mdy = (monthDayPattern.IndexOf('M') >= monthDayPattern.IndexOf('d')) ? "d/M" : "M/d";
                return localTime.ToString(mdy, culture);
            }
            if (timespan.TotalDays > 1.0)
            {
                // For Chinese, the AM/PM designator comes before the hour.
                if (culture.TwoLetterISOLanguageName == "zh")
                {
                    return localTime.ToString("dddd tt h:mm", culture);
                }

                return localTime.ToString("dddd h:mm tt", culture);
            }
            // This branch covers timestamps less than a day old that fall on a different calendar
            // day. For example, 23:00 seen at 08:00 the next morning reads "Yesterday 11:00 PM" in
            // en-US. The TotalSeconds > 0 check keeps times slightly in the future out of this
            // branch.
            if (now.Day != localTime.Day && timespan.TotalSeconds > 0)
            {
                return String.Format("{0} {1}", Catalog.GetString("Yesterday", "https://screenshots.example/translation/2014_June_V1/CommonUtils_175_2.jpg"), localTime.ToString("h:mm tt", culture));
            }

            // Only timestamps more than an hour ahead of now reach this label, and only when they
            // share now's year. Smaller lead times fall through to the plain time.
            if (timespan.TotalHours < -1)
            {
                return Catalog.GetString("the future", "This is the time of when an message was sent.  The future means the time is newer than the user's system clock.");
            }

            if (culture.TwoLetterISOLanguageName == "zh")
            {
                return localTime.ToString("tt h:mm", culture);
            }

            return localTime.ToString("h:mm tt", culture);
        }

        /// <summary>
        /// Measures age against UTC now, so local offsets do not affect the buckets. Days and
        /// seconds are truncated toward zero: 3.9 days counts as 3, and 150 seconds reports "2 min"
        /// after Math.Floor(2.5).
        /// </summary>
        public static string FormatTimestampPretty(long timestamp)
        {

            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            var timestampUtcTime = epoch.AddMilliseconds(timestamp);

            var now = DateTime.UtcNow;
            var localTime = ConvertDateTimeFromUtcToLocal(timestampUtcTime);

            var timespan = now - timestampUtcTime;

            var days = (int)timespan.TotalDays;

            var seconds = (int)timespan.TotalSeconds;

            // Anything four or more days old shows a numeric date with year, ordered by the same
            // month-day rule as FormatTimestamp.
            if (days >= 4)
            {
                var culture = LanguageManager.CurrentCultureInfo;
                FixCultureInfo(ref culture);

                var monthDayPattern = culture.DateTimeFormat.MonthDayPattern;

                var mdy = (monthDayPattern.IndexOf('M') >= monthDayPattern.IndexOf('d')) ? "d/M/y" : "M/d/y";
                return localTime.ToString(mdy, culture);
            }

            // Timestamps less than an hour ahead have negative seconds and a days value of 0, so
            // they land in the "just now" bucket below.
            if (timespan.TotalHours < -1)
            {
                return Catalog.GetString("the future", "This is the time of when an message was sent.  The future means the time is newer than the user's system clock.");
            }

            if (days == 0)
            {
                if (seconds < 60)
                {
                    return Catalog.GetString("just now", "The last content posted in a chat was \"just now\"; https://screenshots.example/translation/2014_June_V1/CommonUtils_144.jpg");
                }

                if (seconds < 120)
                {
                    return Catalog.GetString("1 min", "https://screenshots.example/translation/2014_June_V1.1/CommonUtils_157.jpg");
                }

                if (seconds < 3600)
                {
                    return String.Format(Catalog.GetString("{0} min", "{0} indicates the number of minutes since the most recent activity was sent for a particular chat.; https://screenshots.example/translation/2014_June_V1/CommonUtils_155.jpg"), Math.Floor((seconds/60.0))) ;
                }

                if (seconds < 7200)
                {
                    return Catalog.GetString("1 hour", "https://screenshots.example/translation/2014_June_V1.1/CommonUtils_168.jpg");
                }

                if (seconds < 86400)
                {
                    return String.Format(Catalog.GetString("{0} hours", "{0} indicates the number of hours since the most recent activity was sent for a particular chat.; https://screenshots.example/translation/2014_June_V1/CommonUtils_167.jpg"), Math.Floor((seconds / 3600.0)));
                }
            }

            // Ages from 24 to 48 hours read "yesterday", and ages of 2 or 3 days read as a count.
            if (days == 1)
            {
                return Catalog.GetString("yesterday", "https://screenshots.example/translation/2014_June_V1/CommonUtils_175.jpg");
            }
                
            if (days < 4)
            {
                return String.Format(Catalog.GetString("{0} days", "{0} indicates the number of days since the most recent activity was sent for a particular chat.; https://screenshots.example/translation/2014_June_V1/CommonUtils_179.jpg"), days);
            }




            

            return null;
        }

        /// <summary>
        /// The same reference, including both null, counts as equal. Otherwise the lengths must
        /// match, and then the pinned buffers are compared 8 bytes at a time with the tail compared
        /// by 4, 2 and 1 bytes. A 15-byte array uses one long, one int, one short and one byte.
        /// </summary>
        public static unsafe bool ByteArraysEqual(byte[] a1, byte[] a2) 
        {
            if (a1 == a2)
                return true;
 
           
            if (a1 == null || a2 == null || a1.Length != a2.Length)
                return false;

            fixed (byte* p1 = a1, p2 = a2) {
                byte* x1 = p1, x2 = p2;
                int l = a1.Length;
                for (int i = 0; i < l / 8; i++, x1 += 8, x2 += 8)
                    if (*((long*)x1) != *((long*)x2)) return false;
                if ((l & 4) != 0) { if (*((int*)x1) != *((int*)x2)) return false; x1+=4;x2+=4; }
                if ((l & 2) != 0) { if (*((short*)x1) != *((short*)x2)) return false; x1+=2; x2+=2; }
                if ((l & 1) != 0) if (*x1 != *x2) return false;
                return true;
            }
        }

           
        static readonly DateTime Jan1st1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Treats the input as milliseconds since the Unix epoch; the result keeps the Utc Kind of
        /// the epoch value.
        /// </summary>
        public static DateTime JavaTimestampToDateTime(long javaTimeStamp)
        {
            return Jan1st1970.AddMilliseconds(javaTimeStamp);
        }

        public static long CurrentTimeMillis()
        {
            return DateTimeToJavaTimestamp(DateTime.UtcNow);
        }

        /// <summary>
        /// Subtracts ticks without looking at Kind, so date must already be UTC. Floor rounds
        /// pre-epoch fractions down, so -0.5 ms becomes -1.
        /// </summary>
        public static long DateTimeToJavaTimestamp(DateTime date)
        {
            return (long)Math.Floor((date - Jan1st1970).TotalMilliseconds);
        }

        private static readonly RNGCryptoServiceProvider _Random;

        static CommonUtils()
        {
            _Random = new RNGCryptoServiceProvider();
        }

        /// <summary>
        /// Draws (p+1)/2 random bytes, two hex digits each, and trims the text to p. For p=5 that
        /// is 3 bytes, giving 6 digits cut to 5; p=0 gives an empty string.
        /// </summary>
        public static string RandomHexString(int p)
        {
            var ret = new byte[(p+1)/2];
            _Random.GetBytes(ret);

            var hex = new SoapHexBinary(ret).ToString();
            if (hex.Length > p)
            {
                hex = hex.Remove(p);
            }
            return hex;
        }

         public static byte[] RandomBytes(int p)
        {
            var ret = new byte[p];
            _Random.GetBytes(ret);

            return ret;
        }

        /// <summary>
        /// Disposing the reader also closes stream.
        /// </summary>
        public static string ReadAsString(Stream stream)
        {
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Always disposes stream. A seekable stream gets a buffer preallocated to its length, and
        /// when the copy fills it exactly the internal buffer is returned without another copy. If
        /// the stream was not at position 0, the buffer is not full and ToArray trims the result.
        /// </summary>
        public static byte[] ReadAsByteArray(Stream stream)
        {
            using (stream)
                if (stream.CanSeek && stream.Length <= int.MaxValue)
                {
                    using (var ms = new MemoryStream((int) stream.Length))
                    {
                        stream.CopyTo(ms);
                        return ms.Length == ms.Capacity ? ms.GetBuffer() : ms.ToArray();
                    }
                }
            else
            {
                using (var ms = new MemoryStream())
                {
                    stream.CopyTo(ms);
                    return ms.ToArray();
                }
            }
        }

        /// <summary>
        /// Reverses ToWebSafeBase64 by mapping '_' and '-' back, and also accepts '.' in place of
        /// the '=' padding.
        /// </summary>
        public static byte[] FromBase64String(string b64s)
        {
            var buf = new StringBuilder(b64s);
            buf.Replace('_', '/');
            buf.Replace('-', '+');
            buf.Replace('.', '=');
            return Convert.FromBase64String(buf.ToString());
        }

        /// <summary>
        /// Replaces the URL-unsafe '/' and '+' with '_' and '-'; the '=' padding is kept.
        /// </summary>
        public static string ToWebSafeBase64(byte[] randomBytes)
        {
            var sb = new StringBuilder(Convert.ToBase64String(randomBytes));
            sb.Replace('/', '_');
            sb.Replace('+', '-');
            return sb.ToString();
        }
    }


    /// <summary>
    /// Lets byte arrays be compared and hashed by content rather than by reference.
    /// </summary>
    public class ByteArrayComparer : IEqualityComparer<byte[]>
    {
        public ByteArrayComparer()
        {
        }

        public bool Equals(byte[] left, byte[] right)
        {
            return CommonUtils.ByteArraysEqual(left, right);
        }

        public int GetHashCode(byte[] array)
        {
            return GetByteArrayHashCode(array);
        }

        /// <summary>
        /// Folds the length and then each whole 4-byte group, read through BitConverter, with
        /// multiplier 31. Any leftover 1 to 3 bytes are packed low byte first into one int. For a
        /// 6-byte array: 31*17+6 = 533, then one int from bytes 0-3, then bytes 4 and 5 as b4 |
        /// b5&lt;&lt;8.
        /// </summary>
        public static int GetByteArrayHashCode(byte[] array)
        {
            var i = 0;
            const int mult = 31;
            const int magic = 17;
            const int mask = ~3;
            var ret = magic;
            var length = array.Length & mask;

            ret = mult*ret + array.Length;

            for (; i < length; i += 4)
            {
                ret = mult*ret + BitConverter.ToInt32(array, i);
            }

            if (i < array.Length)
            {
                int hash = array[i];
                i++;
                if (i < array.Length)
                {
                    hash = hash | (array[i] << 8);
                    i++;

                    if (i < array.Length)
                    {
                        hash = hash | (array[i] << 16);
                    }
                }
                ret = mult*ret + hash;
            }

            return ret;
        }
    }



}
