// Stand-in for Xamarin.Android's Android.Runtime.Extensions: JavaCast, a cast of a Java object to
// another bound type (the same peer when it is one, else a peer of that type for its handle).
namespace Android.Runtime
{
    public static class Extensions
    {
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
        {
            if (instance == null)
                return null;
            if (instance is TResult t)
                return t;
            var peer = instance.Handle == System.IntPtr.Zero ? null : JavaObjects.Get(instance.Handle, typeof(TResult)) as TResult;
            if (peer == null)
                throw new System.InvalidCastException("Unable to convert instance of type '" + instance.GetType().FullName + "' to type '" + typeof(TResult).FullName + "'.");
            return peer;
        }
    }
}
