// Stands in for the Android host: plays the system's part for the app in this process. It starts
// the app's launcher activity (MainLauncher = true) with an ActionMain intent and, on the main-loop
// thread, takes the app's requests (AndroidHost's queue) as the system does: activities are made,
// run through their lifecycle (launch modes and the ClearTop/ClearTask flags kept) and finished, and
// a result goes back to whoever asked for it (activity or fragment); services run (Services.cs);
// broadcasts go to the receivers registered and to those the manifest declares (see Manifest for
// how an intent finds its component). An intent no component of the app takes goes to another app:
// it is printed, the app's screen waits behind it until the next input, and one asked for a result
// is then answered Canceled, unless the input answers it (pick).
// It prints each screen (the activity's name and the text of the views it shows, the action views
// of its action bar first) and each dialog, toast and notification shown, and takes a user's
// input, one command a line (Input.cs). The app is idle when no request waits, nothing is due on
// the main looper and no pooled work runs, for a quiet second.
// Core keeps its files in the user's documents folder (HOME/Documents): HOME points into the app's
// folder under the data folder, so a run starts clean there and writes nothing outside it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Stopwatch = System.Diagnostics.Stopwatch;

namespace Android.Host
{
    public sealed partial class Runner
    {
        static readonly TimeSpan Quiet = TimeSpan.FromSeconds(1);

        // How long the runner waits for the app to become idle before it takes the next input anyway.
        static readonly TimeSpan MostSettle = TimeSpan.FromSeconds(30);

        readonly TextWriter _Output;
        readonly Manifest _Manifest;

        // The activities, bottom to top.
        public readonly List<Activity> Stack = new List<Activity>();

        // Who asked for each activity started for a result: the result goes back there when it finishes.
        readonly Dictionary<Activity, HostRequest> _Callers = new Dictionary<Activity, HostRequest>();

        // What went to another app, over the app's screen until the next input.
        readonly List<HostRequest> _Away = new List<HostRequest>();

        // The screens printed, in order, each as its lines.
        public readonly List<string[]> Screens = new List<string[]>();

        public Runner(TextWriter output)
        {
            _Output = TextWriter.Synchronized(output);
            Looper.PrepareMainLooper();
            // The app is loaded first: making the Application makes the app's providers.
            _Manifest = new Manifest(Assembly.Load("AppDroid"));
            if (AndroidHost.Application == null)
                new Application().OnCreate();
            AndroidHost.Shown += Shown;
        }

        public Context App => AndroidHost.Application;

        public Activity Top => Stack.LastOrDefault();

        // The program: starts the app on the data folder, then plays each line of input once the
        // app is idle, printing the screen after each; it ends when the input has ended and the app
        // is idle, or when the app has no screen left.
        public static List<string[]> Run(TextWriter output, TextReader input)
        {
            var home = AndroidHost.AppDataDir;
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            System.Environment.SetEnvironmentVariable("HOME", home);
            var runner = new Runner(output);
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null)
                    lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            runner.Launch(runner._Manifest.Launcher, new Intent(Intent.ActionMain).SetClass(runner.App, runner._Manifest.Launcher));
            runner.Settle();
            runner.ShowScreen();
            while (runner.Stack.Count > 0)
            {
                string line;
                while (!lines.TryTake(out line) && !lines.IsCompleted)
                    runner.Step();
                if (line == null)
                    break;
                if (line.Trim().Length == 0)
                    continue;
                runner._Output.WriteLine("> " + line.Trim());
                runner.Input(line.Trim());
                runner.Settle();
                runner.ShowScreen();
            }
            return runner.Screens;
        }

        // Plays the app until it is idle (or the time is up).
        public void Settle()
        {
            var quiet = Stopwatch.StartNew();
            var all = Stopwatch.StartNew();
            while (Stack.Count > 0 && quiet.Elapsed < Quiet && all.Elapsed < MostSettle)
                if (Step() || Busy())
                    quiet.Restart();
        }

        // Takes the app's requests, then runs what is due on the main looper (waiting a little for it);
        // answers whether anything ran.
        public bool Step()
        {
            var worked = false;
            while (AndroidHost.TryTake(out var r))
            {
                worked = true;
                Handle(r);
            }
            return Looper.MainLooper.RunOne(TimeSpan.FromMilliseconds(50)) || worked;
        }

        void Handle(HostRequest r)
        {
            switch (r.Kind)
            {
                case HostRequestKind.StartActivity:
                case HostRequestKind.StartActivityForResult:
                    StartActivity(r);
                    break;
                case HostRequestKind.Finish:
                    if (r.Sender is Activity a)
                        Finish(a);
                    break;
                case HostRequestKind.SendBroadcast:
                    AndroidHost.DeliverBroadcast(r, Declared(r.Intent));
                    break;
                case HostRequestKind.StartService:
                    StartService(r);
                    break;
                case HostRequestKind.StopService:
                    StopService(r);
                    break;
                case HostRequestKind.BindService:
                    BindService(r);
                    break;
                case HostRequestKind.UnbindService:
                    Unbind(b => b.Connection == r.Connection);
                    break;
                case HostRequestKind.RequestSync:
                    Sync(r);
                    break;
            }
        }

        // The receivers the manifest declares for a broadcast, each made for it, with its priority.
        IEnumerable<KeyValuePair<BroadcastReceiver, int>> Declared(Intent intent) =>
            _Manifest.Resolve(_Manifest.Receivers, intent).Select(c => new KeyValuePair<BroadcastReceiver, int>(
                (BroadcastReceiver)Activator.CreateInstance(c.Type, true), c.Filters.Select(f => f.Priority).DefaultIfEmpty().Max())).ToList();

        void StartActivity(HostRequest r)
        {
            var type = r.Intent.Action == "android.intent.action.CHOOSER" ? null : _Manifest.Resolve(_Manifest.Activities, r.Intent).FirstOrDefault()?.Type;
            if (type == null)
            {
                ToAnotherApp(r);
                return;
            }
            _Output.WriteLine("-> " + r);
            var a = Launch(type, r.Intent);
            if (r.Kind == HostRequestKind.StartActivityForResult)
            {
                if (a != null)
                    _Callers[a] = r;
                else
                    GiveResult(r, Result.Canceled, null);
            }
        }

        // Makes the activity and brings it up over the others; an activity that is already there
        // and whose launch mode or the intent's flags say so gets the intent instead, the ones over
        // it finishing (answers null then).
        public Activity Launch(Type type, Intent intent)
        {
            var mode = type.GetCustomAttribute<ActivityAttribute>(false)?.LaunchMode ?? LaunchMode.Multiple;
            var existing = Stack.LastOrDefault(x => x.GetType() == type && !x.IsFinishing);
            if (existing != null && (mode == LaunchMode.SingleTask || mode == LaunchMode.SingleInstance || (intent.Flags & ActivityFlags.ClearTop) != 0
                || (existing == Top && (mode == LaunchMode.SingleTop || (intent.Flags & ActivityFlags.SingleTop) != 0))))
            {
                foreach (var above in Stack.Skip(Stack.IndexOf(existing) + 1).Reverse().ToList())
                    Finish(above, false);
                if (existing.State == ActivityState.Resumed)
                    AndroidHost.Pause(existing);
                AndroidHost.NewIntent(existing, intent);
                Resume(existing);
                return null;
            }
            if ((intent.Flags & ActivityFlags.NewTask) != 0 && (intent.Flags & ActivityFlags.ClearTask) != 0)
                foreach (var old in Stack.AsEnumerable().Reverse().ToList())
                    Finish(old, false);
            var top = Top;
            if (top != null && top.State == ActivityState.Resumed)
            {
                Show(top);
                AndroidHost.Pause(top);
            }
            var a = (Activity)Activator.CreateInstance(type);
            AndroidHost.Attach(a, App, intent);
            Stack.Add(a);
            AndroidHost.Create(a);
            AndroidHost.Start(a);
            AndroidHost.Resume(a);
            if (top != null && top.State == ActivityState.Paused)
                AndroidHost.Stop(top);
            return a;
        }

        static void Resume(Activity a)
        {
            if (a.State == ActivityState.Resumed)
                return;
            if (a.State != ActivityState.Paused)
                AndroidHost.Start(a);
            AndroidHost.Resume(a);
        }

        // Ends the activity: it pauses, its caller gets its result, the one under it comes back
        // (unless another app covers it), then it stops and is destroyed, and its bindings end.
        void Finish(Activity a, bool resumeTop = true)
        {
            if (!Stack.Remove(a))
                return;
            if (a.State == ActivityState.Resumed)
                AndroidHost.Pause(a);
            if (_Callers.Remove(a, out var asked))
                GiveResult(asked, a.ResultCode, a.ResultData);
            if (resumeTop && Top != null && _Away.Count == 0)
                Resume(Top);
            if (a.State != ActivityState.Stopped)
                AndroidHost.Stop(a);
            AndroidHost.Destroy(a);
            Unbind(b => b.Sender == a);
        }

        void GiveResult(HostRequest asked, Result code, Intent data)
        {
            if (!(asked.Sender is Activity caller) || !Stack.Contains(caller))
                return;
            if (asked.Fragment != null)
                AndroidHost.ActivityResult(asked.Fragment, asked.RequestCode, code, data);
            else
                AndroidHost.ActivityResult(caller, asked.RequestCode, code, data);
        }

        void ToAnotherApp(HostRequest r)
        {
            var target = r.Intent.GetParcelableExtra("android.intent.extra.INTENT");
            _Output.WriteLine("-> another app: " + r.Intent + (target == null ? "" : " for " + target));
            // What the other app receives: the texts and the streams of the intent a chooser wraps, else of the intent.
            var given = target as Intent ?? r.Intent;
            var streams = given.GetParcelableExtra(Intent.ExtraStream) is Java.Lang.Object stream ? new object[] { stream } : given.GetParcelableArrayListExtra(Intent.ExtraStream)?.Cast<object>();
            foreach (var (name, value) in new[] { ("subject", given.GetCharSequenceExtra(Intent.ExtraSubject)), ("text", given.GetCharSequenceExtra(Intent.ExtraText)) }
                .Concat((streams ?? new object[0]).Select(x => ("stream", x?.ToString()))).Where(x => x.Item2 != null))
                _Output.WriteLine("   " + name + ": " + value);
            var top = Top;
            if (top != null && top.State == ActivityState.Resumed)
            {
                AndroidHost.Pause(top);
                AndroidHost.Stop(top);
            }
            _Away.Add(r);
        }

        // The user comes back from the other apps: the last one asked for a result gives this one
        // (the others Canceled), and the app's screen comes back.
        void ComeBack(Result code, Intent data)
        {
            var away = _Away.AsEnumerable().Reverse().ToList();
            _Away.Clear();
            foreach (var r in away.Where(r => r.Kind == HostRequestKind.StartActivityForResult))
            {
                GiveResult(r, code, data);
                code = Result.Canceled;
                data = null;
            }
            if (Top != null)
                Resume(Top);
        }

        // The app's screens close, as when the system ends it.
        public void Close()
        {
            foreach (var a in Stack.AsEnumerable().Reverse().ToList())
                Finish(a, false);
            _Away.Clear();
            while (AndroidHost.TryTake(out _))
            {
            }
        }

        static bool Busy()
        {
            ThreadPool.GetAvailableThreads(out var free, out _);
            ThreadPool.GetMaxThreads(out var max, out _);
            var mine = Thread.CurrentThread.IsThreadPoolThread ? 1 : 0;
            return ThreadPool.PendingWorkItemCount > 0 || max - free > mine;
        }

        void Show(Activity a)
        {
            var lines = new List<string> { a.GetType().Name };
            foreach (var action in ActionViews(a))
                Texts(action, lines);
            Texts(a.Window.DecorView, lines);
            Screens.Add(lines.ToArray());
            Print("==", lines);
        }

        // The action views the action bar shows atop the screen: those of the options menu's items
        // shown as actions (the menu made as the bar makes it, when the screen first shows).
        static List<View> ActionViews(Activity a)
        {
            var menu = a.OptionsMenu;
            return Enumerable.Range(0, menu.Size()).Select(menu.GetItem).OfType<Android.Views.MenuItem>()
                .Where(i => i.Visible && i.ShownAsAction && i.ActionView != null).Select(i => i.ActionView).ToList();
        }

        // The top screen, and the dialogs over it unless printed as they show; or the other app over it.
        void ShowScreen()
        {
            if (_Away.Count > 0)
                _Output.WriteLine("== another app: " + _Away.Last().Intent);
            if (Top == null || _Away.Count > 0)
                return;
            Show(Top);
            foreach (var d in Dialogs())
                PrintDialog(d);
        }

        void Print(string mark, List<string> lines) =>
            _Output.WriteLine(mark + " " + string.Join(System.Environment.NewLine + "   ", lines));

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
            else if (v is ImageView image && (image.Drawable as Android.Graphics.Drawables.BitmapDrawable)?.Bitmap is Android.Graphics.Bitmap picture && QrCodeText(picture) is string link)
                lines.Add("[QR code: " + link + "]");
            if (v is ViewGroup g)
                for (var i = 0; i < g.ChildCount; i++)
                    Texts(g.GetChildAt(i), lines);
        }

        // What a QR code the picture shows says, as a phone's camera reads it (ZXing.Net's
        // reader); null when it shows none.
        static string QrCodeText(Android.Graphics.Bitmap picture)
        {
            if (picture.Width < 21 || picture.Height < 21)
                return null;
            var gray = new byte[picture.Width * picture.Height];
            for (var y = 0; y < picture.Height; y++)
                for (var x = 0; x < picture.Width; x++)
                {
                    var c = picture.GetPixel(x, y);
                    gray[y * picture.Width + x] = (byte)((((c >> 16) & 255) * 30 + ((c >> 8) & 255) * 59 + (c & 255) * 11) / 100);
                }
            try
            {
                var source = new ZXing.RGBLuminanceSource(gray, picture.Width, picture.Height, ZXing.RGBLuminanceSource.BitmapFormat.Gray8);
                return new ZXing.QrCode.QRCodeReader().decode(new ZXing.BinaryBitmap(new ZXing.Common.HybridBinarizer(source)))?.Text;
            }
            catch (ZXing.ReaderException)
            {
                return null;
            }
        }
    }
}
