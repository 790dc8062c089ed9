// Stand-in for Xamarin.Android's Android.Runtime.JavaList, JavaList<T> and JavaDictionary<K,V>
// marshalling: how a .NET list or dictionary passes to Java as a java.util collection and back.
// With no Java VM the reference holds the collection itself (or the array a Java list came from).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Android.Runtime
{
    public static class JavaList
    {
        public static IntPtr ToLocalJniHandle(IList list) => JniRefs.New(list);

        public static IList FromJniHandle(IntPtr handle, JniHandleOwnership transfer)
        {
            var target = JniRefs.Resolve(handle) as IEnumerable;
            if ((transfer & JniHandleOwnership.TransferLocalRef) != 0)
                JniRefs.Delete(handle);
            return target == null ? null : target as IList ?? target.Cast<object>().ToList();
        }
    }

    public static class JavaList<T>
    {
        public static IntPtr ToLocalJniHandle(IList<T> list) => JniRefs.New(list);

        public static IList<T> FromJniHandle(IntPtr handle, JniHandleOwnership transfer)
        {
            var target = JniRefs.Resolve(handle) as IEnumerable;
            if ((transfer & JniHandleOwnership.TransferLocalRef) != 0)
                JniRefs.Delete(handle);
            return target == null ? null : target as IList<T> ?? target.Cast<T>().ToList();
        }
    }

    public static class JavaDictionary<K, V>
    {
        public static IntPtr ToLocalJniHandle(IDictionary<K, V> dictionary) => JniRefs.New(dictionary);

        public static IDictionary<K, V> FromJniHandle(IntPtr handle, JniHandleOwnership transfer)
        {
            var target = JniRefs.Resolve(handle) as IDictionary<K, V>;
            if ((transfer & JniHandleOwnership.TransferLocalRef) != 0)
                JniRefs.Delete(handle);
            return target;
        }
    }
}
