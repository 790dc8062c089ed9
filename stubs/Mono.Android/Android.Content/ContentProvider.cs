// Stand-in for Android.Content.ContentProvider: data an app offers others by content URI. The
// ContentResolver finds the provider by authority (its [ContentProvider] attribute); it is made at
// the app's start (or on first use).
using System;
using Android.Content.Res;
using Android.Database;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
    public abstract class ContentProvider : Java.Lang.Object
    {
        protected ContentProvider() { }

        protected ContentProvider(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Context Context { get; private set; }

        /// <summary>
        /// Gives the package of the provider's own context in this stub, unlike Android, which
        /// gives the package of the app making the current call, or null outside a call.
        /// </summary>
        public string CallingPackage => Context?.PackageName;

        internal void Attach(Context context)
        {
            Context = context;
            OnCreate();
        }

        public abstract bool OnCreate();
        public abstract ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder);
        public abstract string GetType(Android.Net.Uri uri);
        public abstract Android.Net.Uri Insert(Android.Net.Uri uri, ContentValues values);
        public abstract int Delete(Android.Net.Uri uri, string selection, string[] selectionArgs);
        public abstract int Update(Android.Net.Uri uri, ContentValues values, string selection, string[] selectionArgs);

        public virtual ParcelFileDescriptor OpenFile(Android.Net.Uri uri, string mode) =>
            throw new Java.IO.FileNotFoundException("No files supported by provider at " + uri);

        public virtual void OnConfigurationChanged(Configuration newConfig) { }

        public virtual void OnLowMemory() { }

        public virtual void OnTrimMemory(TrimMemory level) { }
    }
}
