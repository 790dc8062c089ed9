// Stands in for the Android host: starts the app's launcher activity (MainLauncher = true) with an
// ActionMain intent, plays each activity's lifecycle on the main-loop thread, follows StartActivity
// and Finish, prints each screen (the activity's name and the text of the views it shows) and
// ends when the app is idle: no request waits, nothing is due on the main looper and no pooled
// work runs, for a quiet second. Broadcasts the app sends go to the receivers it registered.
// Core keeps its files in the user's documents folder (HOME/Documents): HOME points into the app's
// folder under the data folder, so a run starts clean there and writes nothing outside it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Stopwatch = System.Diagnostics.Stopwatch;

namespace Android.Host
{
    public static class Runner
    {
        static readonly TimeSpan Quiet = TimeSpan.FromSeconds(1);

        // Answers the screens printed, in order, each as its lines.
        public static List<string[]> Run(TextWriter output)
        {
            var screens = new List<string[]>();
            var stack = new List<Activity>();
            var home = AndroidHost.AppDataDir;
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            System.Environment.SetEnvironmentVariable("HOME", home);
            var types = AppTypes();
            Looper.PrepareMainLooper();
            SynchronizationContext.SetSynchronizationContext(new MainLoopContext());
            var app = new Application();
            app.OnCreate();

            void Show(Activity a)
            {
                var lines = new List<string> { a.GetType().Name };
                Texts(a.Window.DecorView, lines);
                screens.Add(lines.ToArray());
                output.WriteLine("== " + string.Join(System.Environment.NewLine + "   ", lines));
            }

            void Launch(Type type, Intent intent)
            {
                var top = stack.LastOrDefault();
                if (top != null)
                {
                    Show(top);
                    AndroidHost.Pause(top);
                }
                var a = (Activity)Activator.CreateInstance(type);
                AndroidHost.Attach(a, app, intent);
                stack.Add(a);
                AndroidHost.Create(a);
                AndroidHost.Start(a);
                AndroidHost.Resume(a);
                if (top != null && !top.IsFinishing)
                    AndroidHost.Stop(top);
            }

            void Finish(Activity a)
            {
                if (!stack.Remove(a))
                    return;
                if (a.State == ActivityState.Resumed)
                    AndroidHost.Pause(a);
                AndroidHost.Stop(a);
                AndroidHost.Destroy(a);
                var top = stack.LastOrDefault();
                if (top != null && top.State != ActivityState.Resumed)
                {
                    AndroidHost.Start(top);
                    AndroidHost.Resume(top);
                }
            }

            var launcher = types.First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Launch(launcher, new Intent(Intent.ActionMain).SetClass(app, launcher));

            var quiet = Stopwatch.StartNew();
            while (stack.Count > 0 && quiet.Elapsed < Quiet)
            {
                var worked = false;
                while (AndroidHost.TryTake(out var r))
                {
                    worked = true;
                    if (r.Kind == HostRequestKind.StartActivity || r.Kind == HostRequestKind.StartActivityForResult)
                    {
                        output.WriteLine("-> " + r);
                        Launch(r.Intent.ComponentType ?? types.First(t => t.FullName == r.Intent.Component?.ClassName), r.Intent);
                    }
                    else if (r.Kind == HostRequestKind.SendBroadcast)
                        AndroidHost.DeliverBroadcast(r);
                    else if (r.Kind == HostRequestKind.Finish && r.Sender is Activity a)
                        Finish(a);
                }
                worked |= Looper.MainLooper.RunOne(TimeSpan.FromMilliseconds(50));
                if (worked || Busy())
                    quiet.Restart();
            }
            if (stack.Count > 0)
                Show(stack.Last());
            return screens;
        }

        // The app's assembly (the one that holds the launcher) and its types.
        static Type[] AppTypes()
        {
            try
            {
                return Assembly.Load("AppDroid").GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }

        static bool Busy()
        {
            ThreadPool.GetAvailableThreads(out var free, out _);
            ThreadPool.GetMaxThreads(out var max, out _);
            var mine = Thread.CurrentThread.IsThreadPoolThread ? 1 : 0;
            return ThreadPool.PendingWorkItemCount > 0 || max - free > mine;
        }

        // The texts the view shows (a text view's text, else its hint), in order.
        public static void Texts(View v, List<string> lines)
        {
            if (v == null || v.Visibility != ViewStates.Visible)
                return;
            if (v is TextView t)
            {
                var s = string.IsNullOrEmpty(t.Text) ? t.Hint : t.Text;
                if (!string.IsNullOrEmpty(s))
                    lines.Add(s);
            }
            if (v is ViewGroup g)
                for (var i = 0; i < g.ChildCount; i++)
                    Texts(g.GetChildAt(i), lines);
        }

        // Await continuations of the main thread come back to the main looper, as on the device.
        sealed class MainLoopContext : SynchronizationContext
        {
            readonly Handler _Handler = new Handler(Looper.MainLooper);

            public override void Post(SendOrPostCallback d, object state) => _Handler.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Looper.MainLooper.IsCurrentThread)
                    d(state);
                else
                {
                    using (var done = new ManualResetEventSlim())
                    {
                        _Handler.Post(() => { d(state); done.Set(); });
                        done.Wait();
                    }
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
