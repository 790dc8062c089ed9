// Stand-in for Android.OS.IParcelable and Parcel: a value that can be written into an intent or a
// bundle. Here extras are kept as objects, so a parcel is only a list of the written values.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.OS
{
    public interface IParcelable : IJavaObject
    {
    }

    public interface IParcelableCreator : IJavaObject
    {
    }

    public enum ParcelableWriteFlags
    {
        None = 0,
        ReturnValue = 1,
    }
}
