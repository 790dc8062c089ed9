// Stand-in for Google Play services' Android.Gms.Analytics: GoogleAnalytics and Tracker.
// There is no analytics service to reach from here: a tracker keeps the screen it is told
// and the hits it is given, and dispatching sends them nowhere.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.Gms.Analytics
{
    public class GoogleAnalytics : Java.Lang.Object
    {
        static GoogleAnalytics _Instance;

        GoogleAnalytics()
        {
        }

        public static GoogleAnalytics GetInstance(Context context)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            lock (typeof(GoogleAnalytics))
            {
                if (_Instance == null)
                    _Instance = new GoogleAnalytics();
                return _Instance;
            }
        }

        // Hits made in a dry run are not dispatched.
        public bool IsDryRunEnabled { get; private set; }

        public void SetDryRun(bool dryRun)
        {
            IsDryRunEnabled = dryRun;
        }

        public Tracker NewTracker(string trackingId)
        {
            return new Tracker(trackingId);
        }

        public void DispatchLocalHits()
        {
        }
    }

    public class Tracker : Java.Lang.Object
    {
        readonly Dictionary<string, string> _Values = new Dictionary<string, string>();

        internal Tracker(string trackingId)
        {
            _Values["&tid"] = trackingId;
        }

        public void SetScreenName(string screenName)
        {
            _Values["&cd"] = screenName;
        }

        // Takes a hit built by a HitBuilders builder; with no service to reach, it goes no
        // further.
        public void Send(IDictionary<string, string> hit)
        {
            if (hit == null)
                throw new ArgumentNullException("hit");
        }
    }
}
