// Stand-in for Android.OS.PowerManager: the device's power state and wake locks. The screen of
// the stand-in device is on; a wake lock only counts its holds.
using System;
using Android.Runtime;

namespace Android.OS
{
    /// <summary>
    /// Hands out wake locks that only count their holds; a timed Acquire ignores its timeout,
    /// unlike Android, which releases the lock when it expires.
    /// </summary>
    public sealed class PowerManager : Java.Lang.Object
    {
        internal PowerManager() { }

        public bool IsScreenOn => true;

        public bool IsInteractive => true;

        public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag) => new WakeLock(levelAndFlags, tag);

        public sealed class WakeLock : Java.Lang.Object
        {
            int _Holds;

            internal WakeLock(WakeLockFlags flags, string tag)
            {
                Flags = flags;
                Tag = tag;
            }

            public WakeLockFlags Flags { get; }

            public string Tag { get; }

            public bool IsHeld => _Holds > 0;

            public void Acquire() => _Holds++;

            public void Acquire(long timeout) => _Holds++;

            public void Release()
            {
                if (_Holds > 0)
                    _Holds--;
            }
        }
    }

    [Flags]
    public enum WakeLockFlags
    {
        Partial = 1,
        ScreenDim = 6,
        ScreenBright = 10,
        Full = 26,
        ProximityScreenOff = 32,
        AcquireCausesWakeup = 268435456,
        OnAfterRelease = 536870912,
    }
}
