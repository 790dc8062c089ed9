// Stand-in for Java.Util.Date (java.util.Date): a moment, in milliseconds since 1970 (UTC).
using System;
using Android.Runtime;

namespace Java.Util
{
    public class Date : Java.Lang.Object
    {
        public Date() : this(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()) { }

        public Date(long milliseconds) { Time = milliseconds; }

        protected Date(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public long Time { get; set; }

        /// <summary>
        /// This gives RFC 1123 text in GMT, unlike Java's layout in local time.
        /// </summary>
        public override string ToString() => DateTimeOffset.FromUnixTimeMilliseconds(Time).ToString("R");
        public override bool Equals(object obj) => obj is Date d && d.Time == Time;
        public override int GetHashCode() => Time.GetHashCode();
    }
}
