// Stand-in for Java.IO.ISerializable (java.io.Serializable): a marker for values an intent may carry.
using Android.Runtime;

namespace Java.IO
{
    public interface ISerializable : IJavaObject
    {
    }
}
