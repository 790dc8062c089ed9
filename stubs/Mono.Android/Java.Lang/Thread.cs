// Stand-in for Java.Lang.Thread: a Java thread, run here on a .NET thread.
using System;
using Android.Runtime;

namespace Java.Lang
{
    public class Thread : Object, IRunnable
    {
        [Register("java/lang/Thread$UncaughtExceptionHandler", "", "Java.Lang.Thread/IUncaughtExceptionHandlerInvoker")]
        public interface IUncaughtExceptionHandler : IJavaObject
        {
            void UncaughtException(Thread t, Throwable e);
        }

        public static IUncaughtExceptionHandler DefaultUncaughtExceptionHandler { get; set; }

        readonly IRunnable _Target;
        readonly Action _Action;
        System.Threading.Thread _Thread;

        public Thread() { }
        public Thread(IRunnable runnable) { _Target = runnable; }
        public Thread(Action action) { _Action = action; }
        public Thread(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public string Name { get; set; }

        public bool Daemon { get; set; }

        public virtual void Run()
        {
            if (_Target != null)
                _Target.Run();
            else
                _Action?.Invoke();
        }

        public virtual void Start()
        {
            // Calling Start again runs again, where Java throws IllegalThreadStateException.
            _Thread = new System.Threading.Thread(Run) { IsBackground = Daemon, Name = Name };
            _Thread.Start();
        }

        public void Join() => _Thread?.Join();

        public void Interrupt() => _Thread?.Interrupt();

        public static void Sleep(long millis) => System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(millis));

        /// <summary>
        /// A fresh object on each call that carries only the name, where Java returns the running
        /// thread's own Thread.
        /// </summary>
        public static Thread CurrentThread() => new Thread { Name = System.Threading.Thread.CurrentThread.Name };
    }
}
