// Stand-in for the Android support library's Android.Support.V4.Content.LocalBroadcastManager: the
// app's in-process broadcasts; it keeps the registered receivers with their filters.
using System.Collections.Generic;
using Android.Content;

namespace Android.Support.V4.Content
{
    public sealed class LocalBroadcastManager : Java.Lang.Object
    {
        static readonly LocalBroadcastManager Instance = new LocalBroadcastManager();

        /// <summary>
        /// Receivers are only kept here, and nothing delivers an intent to them, unlike the support
        /// library.
        /// </summary>
        readonly List<KeyValuePair<BroadcastReceiver, IntentFilter>> _Receivers = new List<KeyValuePair<BroadcastReceiver, IntentFilter>>();

        LocalBroadcastManager()
        {
        }

        public static LocalBroadcastManager GetInstance(Context context) => Instance;

        public void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (_Receivers)
                _Receivers.Add(new KeyValuePair<BroadcastReceiver, IntentFilter>(receiver, filter));
        }

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (_Receivers)
                _Receivers.RemoveAll(r => r.Key == receiver);
        }
    }
}
