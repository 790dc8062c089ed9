// Part of the stand-in for the Android platform: what the Android host (the system) does for an
// app, reduced to what a runner in this process needs. Read this before writing a runner.
//
// - Data: every app folder (Context.FilesDir, CacheDir, GetDatabasePath, shared preferences) lies
//   under DataRoot/PackageName; the device's accounts and sync settings under DataRoot/system.
//   DataRoot is the environment variable APP_DATA_ROOT when set, else "<temp>/app-data"; both may
//   be set before the first use.
// - Requests: Context.StartActivity/StartActivityForResult/StartService/StopService/
//   BindService/UnbindService/SendBroadcast, Activity.Finish/SetResult and
//   ContentResolver.RequestSync do not act themselves;
//   each adds a HostRequest to this queue (and raises Requested). The runner takes them with
//   TryTake and plays the system's part: it makes the activity the intent names (Intent.Component
//   .ClassName, or Intent.ComponentType), calls Attach(activity, baseContext, intent) and then the
//   lifecycle helpers below (Create, Start, Resume, Pause, Stop, Destroy, NewIntent,
//   ActivityResult), which call the activity's protected On… methods.
// - Broadcasts: receivers registered with Context.RegisterReceiver are kept in Receivers;
//   DeliverBroadcast(request, declared) calls OnReceive on those whose filter matches and on the
//   receivers the app's manifest declares for it, and plays an ordered broadcast
//   (SendOrderedBroadcast) through to its result receiver.
// - What the app shows outside its screens' views: a dialog, a toast or a notification, when shown,
//   is told to Shown (the runner prints it); the runner (the Host assembly) sees this assembly's
//   internals, as the system sees its own side of each of these.
// - The main thread: Handler.Post and Activity.RunOnUiThread queue their action on
//   Android.OS.Looper.MainLooper; the runner calls Looper.PrepareMainLooper() on the thread that
//   plays the UI thread (RunOnUiThread then runs at once there) and pumps the queue
//   (Looper.MainLooper.RunPending(), RunOne(timeout) or Looper.Loop()).
// - Content providers: ContentResolver finds the app's [ContentProvider] classes itself (see
//   Providers); an ordered broadcast's result stays on the receiver (ResultCode…).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.OS;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Host")]

namespace Android.App
{
    public enum HostRequestKind
    {
        StartActivity,
        StartActivityForResult,
        StartService,
        StopService,
        BindService,
        UnbindService,
        SendBroadcast,
        SetResult,
        Finish,
        RequestSync,
    }

    public sealed class HostRequest
    {
        public HostRequestKind Kind { get; set; }
        public Intent Intent { get; set; }
        public Context Sender { get; set; }
        public int RequestCode { get; set; } = -1;
        public Result ResultCode { get; set; }
        public Bundle Options { get; set; }
        public IServiceConnection Connection { get; set; }

        // The fragment that asked (StartActivityForResult from a fragment): its OnActivityResult gets the result.
        public Fragment Fragment { get; set; }

        // An ordered broadcast (Context.SendOrderedBroadcast): its receivers run one after another,
        // each seeing the result so far, and the result receiver (if any) gets the final result.
        public bool Ordered { get; set; }
        public BroadcastReceiver ResultReceiver { get; set; }
        public string ResultData { get; set; }
        public Bundle ResultExtras { get; set; }

        // A sync request (ContentResolver.RequestSync): the account and the content authority.
        public Android.Accounts.Account Account { get; set; }
        public string Authority { get; set; }

        public override string ToString() => Kind + " " + Intent;
    }

    public static class AndroidHost
    {
        public const string DataRootVariable = "APP_DATA_ROOT";

        static string _DataRoot;

        public static string DataRoot
        {
            get
            {
                if (_DataRoot == null)
                {
                    var v = System.Environment.GetEnvironmentVariable(DataRootVariable);
                    _DataRoot = string.IsNullOrEmpty(v) ? Path.Combine(Path.GetTempPath(), "app-data") : v;
                }
                return _DataRoot;
            }
            set { _DataRoot = value; }
        }

        public static string PackageName { get; set; } = "app";

        // The app's own folder, made on first use.
        public static string AppDataDir => Folder(Path.Combine(DataRoot, PackageName));

        internal static string Folder(string path)
        {
            Directory.CreateDirectory(path);
            return path;
        }

        // The device's own state (its accounts, their sync settings) lies in the data folder's
        // "system" folder, as Android keeps it in /data/system: a start on the same folder finds it.
        internal static T ReadSystemFile<T>(string name) where T : class
        {
            var path = Path.Combine(DataRoot, "system", name);
            return File.Exists(path) ? System.Text.Json.JsonSerializer.Deserialize<T>(File.ReadAllText(path)) : null;
        }

        internal static void WriteSystemFile(string name, object value) =>
            File.WriteAllText(Path.Combine(Folder(Path.Combine(DataRoot, "system")), name), System.Text.Json.JsonSerializer.Serialize(value));

        // The Application object; Context.ApplicationContext answers it when set.
        public static Application Application { get; set; }

        static readonly ConcurrentQueue<HostRequest> Queue = new ConcurrentQueue<HostRequest>();

        public static event Action<HostRequest> Requested;

        public static void Send(HostRequest request)
        {
            Queue.Enqueue(request);
            Requested?.Invoke(request);
        }

        public static bool TryTake(out HostRequest request) => Queue.TryDequeue(out request);

        public static int PendingRequests => Queue.Count;

        // A dialog, toast or notification the app shows (Dialog.Show, Toast.Show, NotificationManagerCompat.Notify).
        public static event Action<Java.Lang.Object> Shown;

        internal static void Show(Java.Lang.Object what) => Shown?.Invoke(what);

        // Receivers registered at run time, with their filters.
        public static readonly List<KeyValuePair<BroadcastReceiver, IntentFilter>> Receivers = new List<KeyValuePair<BroadcastReceiver, IntentFilter>>();

        // Content providers by authority: the host may add its own; ContentResolver adds the app's
        // (a class with [ContentProvider]) when first asked.
        public static readonly Dictionary<string, ContentProvider> Providers = new Dictionary<string, ContentProvider>();

        // Delivers a SendBroadcast request to the matching receivers registered at run time (unless
        // it names its receiver's class) and to those the manifest declares for it (declared, with
        // their priority), higher priority first. An ordered one goes to them one after another,
        // passing the result on (an aborted one goes no further), then to its result receiver.
        public static int DeliverBroadcast(HostRequest request, IEnumerable<KeyValuePair<BroadcastReceiver, int>> declared)
        {
            var all = new List<KeyValuePair<BroadcastReceiver, int>>();
            if (request.Intent.Component == null)
                lock (Receivers)
                    all.AddRange(Receivers.Where(kv => kv.Value == null || kv.Value.Matches(request.Intent))
                        .Select(kv => new KeyValuePair<BroadcastReceiver, int>(kv.Key, kv.Value?.Priority ?? 0)));
            all.AddRange(declared ?? new KeyValuePair<BroadcastReceiver, int>[0]);
            var code = request.ResultCode;
            var data = request.ResultData;
            var extras = request.ResultExtras;
            foreach (var r in all.OrderByDescending(kv => kv.Value).Select(kv => kv.Key))
            {
                r.IsOrderedBroadcast = request.Ordered;
                r.SetResult(code, data, extras);
                r.OnReceive(request.Sender, request.Intent);
                if (!request.Ordered)
                    continue;
                code = r.ResultCode;
                data = r.ResultData;
                extras = r.ResultExtras;
                if (r.AbortBroadcastRequested)
                    break;
            }
            if (request.Ordered && request.ResultReceiver != null)
            {
                request.ResultReceiver.IsOrderedBroadcast = true;
                request.ResultReceiver.SetResult(code, data, extras);
                request.ResultReceiver.OnReceive(request.Sender, request.Intent);
            }
            return all.Count;
        }

        // Gives a component made by the runner its base context (and an activity its intent).
        // The first one (as the app's start) brings the app's resource ids into the libraries'.
        public static void Attach(ContextWrapper component, Context baseContext, Intent intent = null)
        {
            Android.Runtime.ResourceIdManager.UpdateIdValues();
            component.AttachBase(baseContext);
            if (component is Activity a && intent != null)
                a.Intent = intent;
        }

        public static void Create(Activity activity, Bundle savedInstanceState = null) => activity.PerformCreate(savedInstanceState);
        public static void Start(Activity activity) => activity.PerformStart();
        public static void Resume(Activity activity) => activity.PerformResume();
        public static void Pause(Activity activity) => activity.PerformPause();
        public static void Stop(Activity activity) => activity.PerformStop();
        public static void Destroy(Activity activity) => activity.PerformDestroy();
        public static void NewIntent(Activity activity, Intent intent) => activity.PerformNewIntent(intent);
        public static void ActivityResult(Activity activity, int requestCode, Result resultCode, Intent data) => activity.PerformActivityResult(requestCode, resultCode, data);
        public static bool BackPressed(Activity activity) => activity.PerformBackPressed();
        public static void ActivityResult(Fragment fragment, int requestCode, Result resultCode, Intent data) => fragment.PerformActivityResult(requestCode, resultCode, data);
    }
}
