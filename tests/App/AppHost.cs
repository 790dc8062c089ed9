using System;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Host;
using Android.Views;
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
    /// The app in the test's own thread, its host's part played by the host's runner
    /// (stubs/Mono.Android/Host), one for the test process as the system is one for the device.
    /// </summary>
    sealed class AppHost : IDisposable
    {
        static Runner _Runner;

        public AppHost()
        {
            // The test's thread is the main thread while the test runs.
            Android.OS.Looper.PrepareMainLooper();
            if (_Runner != null)
                return;
            AndroidHost.DataRoot = Path.Combine(Path.GetTempPath(), "app-tests-" + Guid.NewGuid().ToString("N"));
            // Core's files lie in the app's folder, unless an earlier test made Core's database elsewhere.
            if (!global::Core.Model.DatabaseHelpers.DatabaseInitialized)
            {
                Directory.CreateDirectory(Path.Combine(AndroidHost.AppDataDir, "Documents"));
                System.Environment.SetEnvironmentVariable("HOME", AndroidHost.AppDataDir);
            }
            _Runner = new Runner(TextWriter.Null);
        }

        public Context Context => _Runner.App;

        public Activity Top => _Runner.Top;

        // Whether a dialog shows over the top screen (a wait it shows while it loads, say).
        public bool DialogShowing => _Runner.DialogShowing;

        public Activity Start(Type type, Intent intent = null) => _Runner.Launch(type, intent ?? new Intent(Context, type));

        // Plays the app until done() holds (asserting it does within the time).
        public void RunUntil(Func<bool> done, int seconds = 30)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(seconds), "timed out; screens: " + string.Join(", ", _Runner.Stack.Select(s => s.GetType().Name))
                    + (Top == null ? "" : "; showing: " + string.Join(" | ", Texts(Top.Window.DecorView))));
                _Runner.Step();
            }
        }

        // A line of the runner's input (see Input.cs), then what it set going on the main loop.
        public void Input(string line)
        {
            _Runner.Input(line);
            while (_Runner.Step())
            {
            }
        }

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
            Runner.Texts(v, lines);
            return lines;
        }

        // The app goes to the background and its screens close, as when the system ends it.
        // The test's thread then goes back to the pool: until the next test takes the main looper,
        // a thread of its own holds it, so the app's work still under way posts to it rather than
        // running on that pool thread as if on the main thread.
        public void Dispose()
        {
            _Runner.Close();
            var main = new System.Threading.Thread(Android.OS.Looper.PrepareMainLooper);
            main.Start();
            main.Join();
        }
    }
}
