// Stand-in for Android.Content.PM.PackageManager and its records: what the device has installed.
// Here only this app is installed; no other package and no activity outside the app answers.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Runtime;

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    [Flags]
    public enum PackageInfoFlags
    {
        None = 0,
        Activities = 1,
        GidS = 256,
        Configurations = 16384,
        MetaData = 128,
        Signatures = 64,
    }

    public class PackageItemInfo : Java.Lang.Object
    {
        public string Name { get; set; }
        public string PackageName { get; set; }
        public int Icon { get; set; }
        public int LabelRes { get; set; }
        public Android.OS.Bundle MetaData { get; set; }
        public Java.Lang.ICharSequence NonLocalizedLabel { get; set; }
        public Java.Lang.ICharSequence LoadLabel(PackageManager pm) => NonLocalizedLabel ?? new Java.Lang.String(Name ?? PackageName ?? "");
    }

    public class ApplicationInfo : PackageItemInfo
    {
        public string DataDir { get; set; }
        public string SourceDir { get; set; }
        public ApplicationInfoFlags Flags { get; set; }
        public int TargetSdkVersion { get; set; } = 21;
    }

    [Flags]
    public enum ApplicationInfoFlags
    {
        None = 0,
        System = 1,
        Debuggable = 2,
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
        public long FirstInstallTime { get; set; }
        public long LastUpdateTime { get; set; }
        public ApplicationInfo ApplicationInfo { get; set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();

        public class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException() { }
            public NameNotFoundException(string name) : base(name) { }
        }

        protected PackageManager() { }

        public virtual PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != AndroidHost.PackageName)
                throw new NameNotFoundException(packageName);
            var asm = System.Reflection.Assembly.GetEntryAssembly()?.GetName().Version;
            return new PackageInfo
            {
                PackageName = packageName,
                VersionName = asm == null ? "1.0" : asm.ToString(),
                VersionCode = asm == null ? 1 : asm.Major,
                ApplicationInfo = GetApplicationInfo(packageName, flags),
            };
        }

        public virtual ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != AndroidHost.PackageName)
                throw new NameNotFoundException(packageName);
            return new ApplicationInfo { PackageName = packageName, DataDir = AndroidHost.AppDataDir, MetaData = new Android.OS.Bundle() };
        }

        public virtual IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags) => new List<ResolveInfo>();

        public virtual ResolveInfo ResolveActivity(Intent intent, PackageInfoFlags flags) => null;

        public virtual Intent GetLaunchIntentForPackage(string packageName) => null;

        public virtual bool HasSystemFeature(string name) => false;
    }

    public class ResolveInfo : Java.Lang.Object
    {
        public ActivityInfo ActivityInfo { get; set; }
        public Java.Lang.ICharSequence LoadLabel(PackageManager pm) => ActivityInfo?.LoadLabel(pm);
    }

    public class ActivityInfo : PackageItemInfo
    {
        public ApplicationInfo ApplicationInfo { get; set; }
    }
}
