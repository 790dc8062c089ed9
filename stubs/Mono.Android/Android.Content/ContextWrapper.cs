// Stand-in for Android.Content.ContextWrapper: a context that hands every call to its base
// context when it has one (the host gives it through AndroidHost.Attach), else answers itself.
using System;
using System.IO;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
    public class ContextWrapper : Context
    {
        public ContextWrapper(Context @base) { BaseContext = @base; }

        protected ContextWrapper() { }

        protected ContextWrapper(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public Context BaseContext { get; private set; }

        /// <summary>
        /// Calling this again replaces the base context here, where Android's ContextWrapper throws
        /// IllegalStateException once a base is set.
        /// </summary>
        protected virtual void AttachBaseContext(Context @base) => BaseContext = @base;

        internal void AttachBase(Context @base) => AttachBaseContext(@base);

        /// <summary>
        /// With no base context, each member here falls back to Context's own answer, where
        /// Android's ContextWrapper fails on a null base.
        /// </summary>
        public override Context ApplicationContext => BaseContext?.ApplicationContext ?? base.ApplicationContext;
        public override string PackageName => BaseContext?.PackageName ?? base.PackageName;
        public override ApplicationInfo ApplicationInfo => BaseContext?.ApplicationInfo ?? base.ApplicationInfo;
        public override PackageManager PackageManager => BaseContext?.PackageManager ?? base.PackageManager;
        public override Resources Resources => BaseContext?.Resources ?? base.Resources;
        public override AssetManager Assets => BaseContext?.Assets ?? base.Assets;
        public override ContentResolver ContentResolver => BaseContext?.ContentResolver ?? base.ContentResolver;
        public override Looper MainLooper => BaseContext?.MainLooper ?? base.MainLooper;
        public override Java.IO.File FilesDir => BaseContext?.FilesDir ?? base.FilesDir;
        public override Java.IO.File CacheDir => BaseContext?.CacheDir ?? base.CacheDir;
        public override Java.IO.File ExternalCacheDir => BaseContext?.ExternalCacheDir ?? base.ExternalCacheDir;
        public override Java.IO.File GetExternalFilesDir(string type) => BaseContext?.GetExternalFilesDir(type) ?? base.GetExternalFilesDir(type);
        public override Java.IO.File GetDir(string name, FileCreationMode mode) => BaseContext?.GetDir(name, mode) ?? base.GetDir(name, mode);
        public override Java.IO.File GetDatabasePath(string name) => BaseContext?.GetDatabasePath(name) ?? base.GetDatabasePath(name);
        public override ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => BaseContext?.GetSharedPreferences(name, mode) ?? base.GetSharedPreferences(name, mode);
        public override Java.Lang.Object GetSystemService(string name) => BaseContext != null ? BaseContext.GetSystemService(name) : base.GetSystemService(name);
    }
}
