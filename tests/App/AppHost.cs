using System;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Xunit;

namespace Tests.App
{
    // The app's tests share one main thread and one signed-in app: they run one at a time, after
    // the others.
    [CollectionDefinition("App", DisableParallelization = true)]
    public class AppCollection
    {
    }

    /// <summary>
    /// Plays the Android host's part in the test's own thread, as the host's runner does
    /// (stubs/Mono.Android/Host/Runner.cs): it makes an activity, runs its lifecycle, follows the
    /// app's StartActivity and Finish requests (an intent with no class goes to the activity whose
    /// intent filter takes its action; a result goes back to whoever asked for it) and pumps the main looper.
    /// </summary>
    sealed class AppHost : IDisposable
    {
        static Application _App;

        public readonly List<Activity> Stack = new List<Activity>();

        // Who asked for each activity started for a result: the result goes back there when it finishes.
        readonly Dictionary<Activity, HostRequest> _Callers = new Dictionary<Activity, HostRequest>();

        public AppHost()
        {
            if (_App != null)
                return;
            AndroidHost.DataRoot = Path.Combine(Path.GetTempPath(), "app-tests-" + Guid.NewGuid().ToString("N"));
            // Core's files lie in the app's folder, unless an earlier test made Core's database elsewhere.
            if (!global::Core.Model.DatabaseHelpers.DatabaseInitialized)
            {
                Directory.CreateDirectory(Path.Combine(AndroidHost.AppDataDir, "Documents"));
                System.Environment.SetEnvironmentVariable("HOME", AndroidHost.AppDataDir);
            }
            Looper.PrepareMainLooper();
            _App = new Application();
            _App.OnCreate();
        }

        public Context Context => _App;

        public Activity Top => Stack.LastOrDefault();

        public Activity Start(Type type, Intent intent = null)
        {
            var top = Top;
            if (top != null)
                AndroidHost.Pause(top);
            var a = (Activity)Activator.CreateInstance(type);
            AndroidHost.Attach(a, _App, intent ?? new Intent(_App, type));
            Stack.Add(a);
            AndroidHost.Create(a);
            AndroidHost.Start(a);
            AndroidHost.Resume(a);
            if (top != null && !top.IsFinishing)
                AndroidHost.Stop(top);
            return a;
        }

        void Finish(Activity a)
        {
            if (!Stack.Remove(a))
                return;
            if (a.State == ActivityState.Resumed)
                AndroidHost.Pause(a);
            AndroidHost.Stop(a);
            AndroidHost.Destroy(a);
            if (_Callers.Remove(a, out var asked) && asked.Sender is Activity caller && Stack.Contains(caller))
            {
                if (asked.Fragment != null)
                    AndroidHost.ActivityResult(asked.Fragment, asked.RequestCode, a.ResultCode, a.ResultData);
                else
                    AndroidHost.ActivityResult(caller, asked.RequestCode, a.ResultCode, a.ResultData);
            }
            var top = Top;
            if (top != null && top.State != ActivityState.Resumed)
            {
                AndroidHost.Start(top);
                AndroidHost.Resume(top);
            }
        }

        // Plays the app until done() holds (asserting it does within the time).
        public void RunUntil(Func<bool> done, int seconds = 30)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(seconds), "timed out; screens: " + string.Join(", ", Stack.Select(s => s.GetType().Name))
                    + (Top == null ? "" : "; showing: " + string.Join(" | ", Texts(Top.Window.DecorView))));
                while (AndroidHost.TryTake(out var r))
                {
                    if (r.Kind == HostRequestKind.StartActivity || r.Kind == HostRequestKind.StartActivityForResult)
                    {
                        var a = Start(Resolve(r.Intent), r.Intent);
                        if (r.Kind == HostRequestKind.StartActivityForResult)
                            _Callers[a] = r;
                    }
                    else if (r.Kind == HostRequestKind.SendBroadcast)
                        AndroidHost.DeliverBroadcast(r);
                    else if (r.Kind == HostRequestKind.Finish && r.Sender is Activity a)
                        Finish(a);
                }
                Looper.MainLooper.RunOne(TimeSpan.FromMilliseconds(20));
            }
        }

        // The activity an intent names, or else the app's one whose intent filter takes its action.
        static Type Resolve(Intent intent) =>
            intent.ComponentType ?? (intent.Component != null ? Type.GetType(intent.Component.ClassName + ", AppDroid")
                : typeof(global::App.Droid.NewChatActivity).Assembly.GetTypes().First(t => t.GetCustomAttributes(typeof(IntentFilterAttribute), false)
                    .Cast<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action))));

        public void Wait(Task task, int seconds = 30) => RunUntil(() => task.IsCompleted, seconds);

        public T Wait<T>(Task<T> task, int seconds = 30)
        {
            RunUntil(() => task.IsCompleted, seconds);
            return task.Result;
        }

        // The texts the view shows, as the runner prints them.
        public static List<string> Texts(View v)
        {
            var lines = new List<string>();
            Android.Host.Runner.Texts(v, lines);
            return lines;
        }

        // The app goes to the background and its screens close, as when the system ends it.
        public void Dispose()
        {
            foreach (var a in Stack.ToArray().Reverse())
                Finish(a);
            while (AndroidHost.TryTake(out _))
            {
            }
        }
    }
}
