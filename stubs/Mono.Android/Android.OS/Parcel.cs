// Stand-in for Android.OS.Parcel: a container of values written and read back in order. Here
// parcels never cross a process, so it keeps the values themselves.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.OS
{
    public sealed class Parcel : Java.Lang.Object
    {
        readonly List<object> _Values = new List<object>();

        public Parcel(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        Parcel() { }

        public static Parcel Obtain() => new Parcel();

        /// <summary>
        /// Positions and DataSize count values, not bytes as on Android, so a WriteInt and a
        /// WriteLong each move the position by one.
        /// </summary>
        public int DataPosition { get; set; }

        public int DataSize() => _Values.Count;

        public void Recycle() => _Values.Clear();

        void Write(object v) => _Values.Add(v);

        T Read<T>()
        {
            if (DataPosition >= _Values.Count)
                return default;
            var v = _Values[DataPosition++];
            return v is T t ? t : default;
        }

        public void WriteInt(int val) => Write(val);
        public void WriteLong(long val) => Write(val);
        public void WriteString(string val) => Write(val);
        public void WriteBundle(Bundle val) => Write(val);
        public void WriteParcelable(IParcelable p, ParcelableWriteFlags flags) => Write(p);
        public int ReadInt() => Read<int>();
        public long ReadLong() => Read<long>();
        public string ReadString() => Read<string>();
        public Bundle ReadBundle() => Read<Bundle>();
    }
}
