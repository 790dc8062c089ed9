// Stand-in for Android.Content.Context: the app's environment. Folders lie under the host's data
// root (Android.App.AndroidHost.DataRoot, moved by APP_DATA_ROOT); starting an activity or a
// service and sending a broadcast hand the intent to the host's queue (AndroidHost).
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string AccessibilityService = "accessibility";
        public const string AccountService = "account";
        public const string ActivityService = "activity";
        public const string AlarmService = "alarm";
        public const string AudioService = "audio";
        public const string ClipboardService = "clipboard";
        public const string ConnectivityService = "connectivity";
        public const string DownloadService = "download";
        public const string InputMethodService = "input_method";
        public const string KeyguardService = "keyguard";
        public const string LayoutInflaterService = "layout_inflater";
        public const string LocationService = "location";
        public const string NfcService = "nfc";
        public const string NotificationService = "notification";
        public const string PowerService = "power";
        public const string SensorService = "sensor";
        public const string TelephonyService = "phone";
        public const string VibratorService = "vibrator";
        public const string WifiService = "wifi";
        public const string WindowService = "window";

        protected Context() { }

        protected Context(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public virtual Context ApplicationContext => (Context)AndroidHost.Application ?? this;

        public virtual string PackageName => AndroidHost.PackageName;

        public virtual ApplicationInfo ApplicationInfo => new ApplicationInfo { PackageName = PackageName, DataDir = AndroidHost.AppDataDir };

        public virtual PackageManager PackageManager => PackageManager.Instance;

        public virtual Resources Resources => Resources.App;

        public virtual AssetManager Assets => Resources.Assets;

        public virtual ContentResolver ContentResolver => ContentResolver.Instance;

        public virtual Looper MainLooper => Looper.MainLooper;

        public virtual Java.IO.File FilesDir => Dir("files");

        public virtual Java.IO.File CacheDir => Dir("cache");

        public virtual Java.IO.File ExternalCacheDir => Dir(Path.Combine("external", "cache"));

        public virtual Java.IO.File GetExternalFilesDir(string type) => Dir(type == null ? Path.Combine("external", "files") : Path.Combine("external", "files", type));

        public virtual Java.IO.File GetDir(string name, FileCreationMode mode) => Dir("app_" + name);

        public virtual Java.IO.File GetDatabasePath(string name) => new Java.IO.File(Path.Combine(Dir("databases").AbsolutePath, name));

        public virtual bool DeleteDatabase(string name)
        {
            var f = GetDatabasePath(name);
            // Only the database file is deleted here; Android also removes its journal and other
            // side files.
            return f.Delete();
        }

        public virtual Stream OpenFileOutput(string name, FileCreationMode mode) =>
            new FileStream(Path.Combine(FilesDir.AbsolutePath, name), (mode & FileCreationMode.Append) != 0 ? FileMode.Append : FileMode.Create, FileAccess.Write);

        public virtual Stream OpenFileInput(string name) =>
            new FileStream(Path.Combine(FilesDir.AbsolutePath, name), FileMode.Open, FileAccess.Read);

        public virtual bool DeleteFile(string name) => new Java.IO.File(Path.Combine(FilesDir.AbsolutePath, name)).Delete();

        public virtual string[] FileList() => FilesDir.List();

        public virtual Java.IO.File GetFileStreamPath(string name) => new Java.IO.File(Path.Combine(FilesDir.AbsolutePath, name));

        public TypedArray ObtainStyledAttributes(Android.Util.IAttributeSet set, int[] attrs) => TypedArray.From(set, attrs, Resources.DisplayMetrics);

        static Java.IO.File Dir(string sub) => new Java.IO.File(AndroidHost.Folder(Path.Combine(AndroidHost.AppDataDir, sub)));

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Open(name);

        public virtual Java.Lang.Object GetSystemService(string name) => SystemServices.Get(this, name);

        public virtual void StartActivity(Intent intent) => StartActivity(intent, null);

        public virtual void StartActivity(Intent intent, Bundle options)
        {
            intent?.MigrateExtraStreamToClipData();
            AndroidHost.Send(new HostRequest { Kind = HostRequestKind.StartActivity, Intent = intent, Sender = this, Options = options });
        }

        public virtual ComponentName StartService(Intent service)
        {
            AndroidHost.Send(new HostRequest { Kind = HostRequestKind.StartService, Intent = service, Sender = this });
            return service?.Component;
        }

        public virtual bool StopService(Intent name)
        {
            AndroidHost.Send(new HostRequest { Kind = HostRequestKind.StopService, Intent = name, Sender = this });
            // Always true here; Android gives true only when a running service was stopped.
            return true;
        }

        public virtual bool BindService(Intent service, IServiceConnection conn, Bind flags)
        {
            AndroidHost.Send(new HostRequest { Kind = HostRequestKind.BindService, Intent = service, Sender = this, Connection = conn });
            // Always true here; Android gives false when the service cannot be found or bound.
            return true;
        }

        public virtual void UnbindService(IServiceConnection conn) =>
            AndroidHost.Send(new HostRequest { Kind = HostRequestKind.UnbindService, Sender = this, Connection = conn });

        public virtual void SendBroadcast(Intent intent) =>
            AndroidHost.Send(new HostRequest { Kind = HostRequestKind.SendBroadcast, Intent = intent, Sender = this });

        /// <summary>
        /// The permission is ignored here; Android delivers only to receivers that hold it.
        /// </summary>
        public virtual void SendBroadcast(Intent intent, string receiverPermission) => SendBroadcast(intent);

        public virtual void SendOrderedBroadcast(Intent intent, string receiverPermission) =>
            SendOrderedBroadcast(intent, receiverPermission, null, null, Result.Ok, null, null);

        public virtual void SendOrderedBroadcast(Intent intent, string receiverPermission, BroadcastReceiver resultReceiver, Handler scheduler, Result initialCode, string initialData, Bundle initialExtras) =>
            AndroidHost.Send(new HostRequest { Kind = HostRequestKind.SendBroadcast, Intent = intent, Sender = this, Ordered = true, ResultReceiver = resultReceiver, ResultCode = initialCode, ResultData = initialData, ResultExtras = initialExtras });

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            if (receiver != null)
                lock (AndroidHost.Receivers)
                    AndroidHost.Receivers.Add(new KeyValuePair<BroadcastReceiver, IntentFilter>(receiver, filter));
            // Always null here, as no sticky broadcast is kept; Android gives the current sticky
            // intent that matches the filter.
            return null;
        }

        public virtual void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (AndroidHost.Receivers)
                AndroidHost.Receivers.RemoveAll(kv => kv.Key == receiver);
        }

        public string GetString(int resId) => Resources.GetString(resId);

        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);

        public string GetText(int resId) => Resources.GetText(resId);

        public Java.Lang.ICharSequence GetTextFormatted(int resId) => Resources.GetTextFormatted(resId);

        Resources.Theme _Theme;

        public virtual Resources.Theme Theme => _Theme ?? (_Theme = Resources.NewTheme());

        /// <summary>
        /// Every permission is granted in this stub, as in the two checks below; Android answers
        /// Denied for a permission the app lacks.
        /// </summary>
        public virtual Permission CheckCallingOrSelfPermission(string permission) => Permission.Granted;

        public virtual Permission CheckSelfPermission(string permission) => Permission.Granted;

        public virtual Permission CheckPermission(string permission, int pid, int uid) => Permission.Granted;
    }
}
