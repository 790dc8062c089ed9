// Stand-in for Android.Content.PM.PackageManager and its records: what the device has installed.
// Only this app is installed. Its components are what its manifest attributes declare: the
// activities ([Activity], with their [IntentFilter]s; a MainLauncher one answers MAIN/LAUNCHER),
// found in the loaded assemblies; a disabled one (Enabled = false, unless turned on by
// SetComponentEnabledSetting, or turned off there) is not found. No other package or activity
// answers; another app that calls in is known by its uid only (OtherApps, which the host fills).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Graphics.Drawables;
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
        Signatures = 64,
        MetaData = 128,
        GidS = 256,
        Configurations = 16384,
        MatchDefaultOnly = 65536,
    }

    public enum ComponentEnabledState
    {
        Default = 0,
        Enabled = 1,
        Disabled = 2,
        DisabledUser = 3,
    }

    [Flags]
    public enum ComponentEnableOption
    {
        DontKillApp = 1,
    }

    public class PackageItemInfo : Java.Lang.Object
    {
        public string Name { get; set; }
        public string PackageName { get; set; }
        public int Icon { get; set; }
        public int LabelRes { get; set; }
        public Android.OS.Bundle MetaData { get; set; }
        public Java.Lang.ICharSequence NonLocalizedLabel { get; set; }

        public string LoadLabel(PackageManager pm) =>
            NonLocalizedLabel?.ToString() ?? (LabelRes != 0 ? Application.Context.Resources.GetString(LabelRes) : Name ?? PackageName ?? "");

        public Java.Lang.ICharSequence LoadLabelFormatted(PackageManager pm) => new Java.Lang.String(LoadLabel(pm));

        public Drawable LoadIcon(PackageManager pm) => Application.Context.Resources.GetDrawable(Icon);
    }

    public class ApplicationInfo : PackageItemInfo
    {
        public string DataDir { get; set; }
        public string SourceDir { get; set; }
        public ApplicationInfoFlags Flags { get; set; }
        /// <summary>
        /// Fixed here at 21, unlike Android, where it is the targetSdkVersion the app declares.
        /// </summary>
        public int TargetSdkVersion { get; set; } = 21;
    }

    [Flags]
    public enum ApplicationInfoFlags
    {
        None = 0,
        System = 1,
        Debuggable = 2,
    }

    public class ActivityInfo : PackageItemInfo
    {
        public const int ScreenOrientationPortrait = 1;

        public ApplicationInfo ApplicationInfo { get; set; }
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
        public long FirstInstallTime { get; set; }
        public long LastUpdateTime { get; set; }
        public ApplicationInfo ApplicationInfo { get; set; }
        public IList<ActivityInfo> Activities { get; set; }
    }

    public class ResolveInfo : Java.Lang.Object
    {
        public ActivityInfo ActivityInfo { get; set; }
        public IntentFilter Filter { get; set; }
        public string LoadLabel(PackageManager pm) => ActivityInfo?.LoadLabel(pm);
        public Drawable LoadIcon(PackageManager pm) => ActivityInfo?.LoadIcon(pm);
    }

    // An intent with its own label and icon (offered among the activities that handle something).
    public class LabeledIntent : Intent
    {
        public LabeledIntent(Intent origIntent, string sourcePackage, int labelRes, int icon) : base(origIntent)
        {
            SourcePackage = sourcePackage;
            LabelResource = labelRes;
            IconResource = icon;
        }

        public LabeledIntent(Intent origIntent, string sourcePackage, string nonLocalizedLabel, int icon) : base(origIntent)
        {
            SourcePackage = sourcePackage;
            NonLocalizedLabel = nonLocalizedLabel;
            IconResource = icon;
        }

        public string SourcePackage { get; }
        public int LabelResource { get; }
        public string NonLocalizedLabel { get; }
        public int IconResource { get; }

        public string LoadLabel(PackageManager pm) => NonLocalizedLabel ?? Application.Context.Resources.GetString(LabelResource);

        public Drawable LoadIcon(PackageManager pm) => Application.Context.Resources.GetDrawable(IconResource);
    }

    public class PackageManager : Java.Lang.Object
    {
        public const string FeatureMicrophone = "android.hardware.microphone";

        internal static readonly PackageManager Instance = new PackageManager();

        readonly Dictionary<string, ComponentEnabledState> _Enabled = new Dictionary<string, ComponentEnabledState>();

        public class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException() { }
            public NameNotFoundException(string name) : base(name) { }
        }

        protected PackageManager() { }

        // The app's activities and their filters, read once from the loaded assemblies.
        sealed class Component
        {
            public Type Type;
            public ActivityAttribute Activity;
            public IntentFilterAttribute[] Filters;
        }

        static List<Component> _Components;
        static int _AssemblyCount;

        static List<Component> Components
        {
            get
            {
                var count = AppDomain.CurrentDomain.GetAssemblies().Length;
                if (_Components != null && count == _AssemblyCount)
                    return _Components;
                _AssemblyCount = count;
                var found = new List<Component>();
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (a.IsDynamic)
                        continue;
                    Type[] types;
                    try { types = a.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                    foreach (var t in types)
                    {
                        var attr = t.IsAbstract || !typeof(Activity).IsAssignableFrom(t) ? null : t.GetCustomAttribute<ActivityAttribute>(false);
                        if (attr == null)
                            continue;
                        var filters = t.GetCustomAttributes<IntentFilterAttribute>(false).ToList();
                        if (attr.MainLauncher)
                            filters.Add(new IntentFilterAttribute(new[] { Intent.ActionMain }) { Categories = new[] { Intent.CategoryLauncher } });
                        found.Add(new Component { Type = t, Activity = attr, Filters = filters.ToArray() });
                    }
                }
                return _Components = found;
            }
        }

        static bool Own(string packageName) => packageName == AndroidHost.PackageName;

        ActivityInfo Info(Component c) => new ActivityInfo
        {
            Name = c.Type.FullName,
            PackageName = AndroidHost.PackageName,
            NonLocalizedLabel = c.Activity.Label == null ? null : new Java.Lang.String(Android.Views.AppResourceFiles.ResolveText(c.Activity.Label)),
            Icon = ResourceRef(c.Activity.Icon),
            ApplicationInfo = GetApplicationInfo(AndroidHost.PackageName, 0),
        };

        static int ResourceRef(string value)
        {
            if (value == null || !value.StartsWith("@"))
                return 0;
            var slash = value.IndexOf('/');
            return slash < 0 ? 0 : Application.Context.Resources.GetIdentifier(value.Substring(slash + 1), value.Substring(1, slash - 1), null);
        }

        // A component is found when enabled: by SetComponentEnabledSetting, else by its manifest.
        bool IsEnabled(Component c)
        {
            var state = GetComponentEnabledSetting(new ComponentName(AndroidHost.PackageName, c.Type.FullName));
            return state == ComponentEnabledState.Default ? c.Activity.Enabled : state == ComponentEnabledState.Enabled;
        }

        bool Matches(Component c, Intent intent, PackageInfoFlags flags)
        {
            if (!IsEnabled(c))
                return false;
            if (intent.Component != null)
                return intent.Component.ClassName == c.Type.FullName && (intent.Component.PackageName == null || Own(intent.Component.PackageName));
            if (intent.Package != null && !Own(intent.Package))
                return false;
            foreach (var f in c.Filters)
            {
                // An intent with no action matches no filter here, unlike Android, where it passes
                // the action test against any filter that lists at least one action.
                if (!f.Actions.Contains(intent.Action))
                    continue;
                var categories = f.Categories ?? new string[0];
                if ((intent.Categories ?? new string[0]).Any(x => !categories.Contains(x)))
                    continue;
                if ((flags & PackageInfoFlags.MatchDefaultOnly) != 0 && !categories.Contains(Intent.CategoryDefault) && !categories.Contains(Intent.CategoryLauncher))
                    continue;
                var schemes = (f.DataSchemes ?? new string[0]).Concat(f.DataScheme == null ? new string[0] : new[] { f.DataScheme }).ToArray();
                // Only the scheme is tested, and only when the filter names one: host, path, port
                // and MIME type are ignored, and an intent with data also matches a filter with
                // none, unlike Android, where a URI with no type passes only a filter whose data
                // matches it.
                if (intent.Data != null && schemes.Length > 0 && !schemes.Contains(intent.Data.Scheme))
                    continue;
                return true;
            }
            return false;
        }

        public virtual PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (!Own(packageName))
                throw new NameNotFoundException(packageName);
            var version = Assembly.GetEntryAssembly()?.GetName().Version;
            return new PackageInfo
            {
                PackageName = packageName,
                VersionName = version == null ? "1.0" : version.ToString(),
                VersionCode = version == null ? 1 : version.Major,
                ApplicationInfo = GetApplicationInfo(packageName, flags),
                Activities = (flags & PackageInfoFlags.Activities) != 0 ? Components.Where(IsEnabled).Select(Info).ToList() : null,
            };
        }

        public virtual ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags)
        {
            if (!Own(packageName))
                throw new NameNotFoundException(packageName);
            // MetaData is always an empty Bundle here, whatever the flags and the [MetaData]
            // attributes, unlike Android, which leaves it null unless MetaData is requested and
            // then fills it from the manifest.
            return new ApplicationInfo { Name = packageName, PackageName = packageName, DataDir = AndroidHost.AppDataDir, MetaData = new Android.OS.Bundle() };
        }

        public virtual IList<PackageInfo> GetInstalledPackages(PackageInfoFlags flags) => new List<PackageInfo> { GetPackageInfo(AndroidHost.PackageName, flags) };

        // The other apps that have called into this one, by uid.
        internal static readonly Dictionary<int, string> OtherApps = new Dictionary<int, string>();

        public virtual string GetNameForUid(int uid) => uid == Android.OS.Process.MyUid() ? AndroidHost.PackageName : OtherApps.TryGetValue(uid, out var name) ? name : null;

        public virtual IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags) =>
            intent == null ? new List<ResolveInfo>() : Components.Where(c => Matches(c, intent, flags)).Select(c => new ResolveInfo { ActivityInfo = Info(c) }).ToList();

        // A home intent that none of the app's activities takes goes to the system's home screen;
        // with no default launcher chosen, the system answers its own chooser (package "android").
        public virtual ResolveInfo ResolveActivity(Intent intent, PackageInfoFlags flags) =>
            QueryIntentActivities(intent, flags).FirstOrDefault() ?? (intent != null && intent.HasCategory(Intent.CategoryHome) ?
                new ResolveInfo { ActivityInfo = new ActivityInfo { PackageName = "android", Name = "com.android.internal.app.ResolverActivity" } } : null);

        public virtual Intent GetLaunchIntentForPackage(string packageName)
        {
            if (!Own(packageName))
                return null;
            // Only the LAUNCHER category is tried, unlike Android, which first looks for an INFO
            // activity.
            var main = new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher);
            var launcher = Components.FirstOrDefault(c => Matches(c, main, 0));
            return launcher == null ? null : new Intent(main).SetClassName(packageName, launcher.Type.FullName).AddFlags(ActivityFlags.NewTask);
        }

        public virtual Drawable GetActivityIcon(Intent intent)
        {
            var info = ResolveActivity(intent, 0);
            if (info == null)
                throw new NameNotFoundException(intent?.ToString());
            return info.LoadIcon(this);
        }

        // The device has a microphone where the setting names what it records (AudioRecord).
        public virtual bool HasSystemFeature(string name) =>
            name == FeatureMicrophone && Environment.GetEnvironmentVariable(Android.Media.AudioRecord.RecordingVariable) != null;

        public virtual void SetComponentEnabledSetting(ComponentName componentName, ComponentEnabledState newState, ComponentEnableOption flags)
        {
            // The flags are ignored: unlike Android, no change here stops the app when DontKillApp
            // is left out.
            lock (_Enabled)
                _Enabled[componentName?.FlattenToString() ?? ""] = newState;
        }

        public virtual ComponentEnabledState GetComponentEnabledSetting(ComponentName componentName)
        {
            lock (_Enabled)
                return _Enabled.TryGetValue(componentName?.FlattenToString() ?? "", out var s) ? s : ComponentEnabledState.Default;
        }
    }
}
