/*
 * Loads a JSON list of dated events from a fixed URL. For each event running now, it registers a
 * SpecialHeart whose matcher compares a check value with the event's heart click count. The
 * matching action logs an analytics event and passes the event image's local path to the handler.
 * The downloaded JSON and the update flag are static, so later instances parse the stored text
 * instead of downloading again. While attached, the view model handles SpecialHeartNeedCheck by
 * running the action of each matching item.
 */
using System;
using System.Threading.Tasks;
using System.Net.Http;
using Core.App;

using System.Threading;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Core
{
    public partial class SpecialHeartViewModel : ViewModel
    {
        static bool _HasEvent = false;
        /// <summary>
        /// Turns true only after a download and its parse both succeed; it is shared by every
        /// instance.
        /// </summary>
        static bool _WasUpdated = false;
        /// <summary>
        /// Holds the last downloaded JSON text, which later attaches parse in place of a new
        /// download.
        /// </summary>
        static string _EventJsonString;
        private ISpecialHeartHandler _Handler;

        /// <summary>
        /// Owned by one instance. A thread-pool task fills it while event callbacks read it, so
        /// every access locks the list.
        /// </summary>
        List<SpecialHeart> SpecialHeartList = new List<SpecialHeart> ();

        public SpecialHeartViewModel (ISpecialHeartHandler handler)
        {
            _Handler = handler;
        }

        protected override void OnAttach ()
        {
            // The first attach downloads; after a successful update, later attaches only re-parse
            // the stored JSON. Both run on the thread pool with their exceptions ignored.
            if (!_WasUpdated) {
                System.Threading.Tasks.Task.Run (() =>  ForceUpdateAsync (CancellationToken.None)).IgnoreExceptions (true);
            }
            else {
                System.Threading.Tasks.Task.Run (() => InitFromJson (_EventJsonString)).IgnoreExceptions (true);
            }
            AppPipelineProvider.Instance.EventCoordinator.SpecialHeartNeedCheck += OnChecking;
            base.OnAttach ();
        }

        protected override void OnDetach ()
        {
            // Unsubscribing here stops the coordinator from invoking this instance after detach.
            AppPipelineProvider.Instance.EventCoordinator.SpecialHeartNeedCheck -= OnChecking;
            base.OnDetach ();
        }

        public static bool HasSpecialEvent ()
        {
            return _HasEvent;
        }

        private static string EventsInfoURL = "http://specialheart.example/specialheart/specialheart.json";

        [DataContract]
        public class SpecialHeartData
        {
            /// <summary>
            /// DataMember names map the JSON keys "events", "name", "start_time", "end_time",
            /// "image_url" and "heart_clicks" onto these fields.
            /// </summary>
            [DataMember (Name="events")]
            public List<EventItem> EventList;
            [DataContract]
            public class EventItem
            {
                [DataMember (Name="name")]
                public string Name;
                [DataMember (Name="start_time")]
                public string StartTime;
                [DataMember (Name="end_time")]
                public string EndTime;
                [DataMember (Name="image_url")]
                public string ImageUrl;
                [DataMember (Name="heart_clicks")]
                public int HeartClicks;
            }
        }

        public interface ISpecialHeartHandler
        {
            void ShowSpecial (string localImagePath);
        }

        public async Task ForceUpdateAsync (CancellationToken ct)
        {
            try {
                // The JSON text is stored before parsing, so a parse failure leaves the text in
                // place but _WasUpdated false. The next attach then downloads again.
                _EventJsonString = await StallableHttp.Client.GetStringAsync (EventsInfoURL);
                Logger.WriteLine ("[SpecialHeart] get json {0}", _EventJsonString);

                await InitFromJson (_EventJsonString);

                _WasUpdated = true;
            } catch (Exception ex) {
                // Download and parse errors are logged and not rethrown, so callers see a
                // completed task.
                Logger.WriteLine ("[SpecialHeart] failed download {0}", ex);
            }
        }

        async Task InitFromJson (string jsonString)
        {
            var eventData = DecodeJson<SpecialHeartData> (jsonString);

            foreach (var eventItem in eventData.EventList) {
                // DateTime.Parse throws on a malformed time, which ends the loop and skips the
                // remaining events.
                bool isUnderEvent = IsTodayBetween (DateTime.Parse (eventItem.StartTime), DateTime.Parse (eventItem.EndTime));

                if (isUnderEvent) {
                    // The local path is computed before the download so the action can hand the
                    // handler the cache location for this URL.
                    var path = BlobCache.UrlToLocalPath (eventItem.ImageUrl);
                    lock (SpecialHeartList)
                    SpecialHeartList.Add (
                        new Core.SpecialHeart (eventItem.Name,
                            DateTime.Parse (eventItem.StartTime),
                            DateTime.Parse (eventItem.EndTime),
                        (param) => {
                            // Unboxes the check value as an int, so any other boxed type throws
                            // InvalidCastException. With heart_clicks 50, only a check value of 50
                            // matches.
                            return (int)param == eventItem.HeartClicks;
                        },
                        delegate {
                            Core.GA.TrackEvent (GA.Category.EasterEgg, eventItem.Name);
                            _Handler.ShowSpecial (path);
                        }
                        )
                    );

                    // Each image download is awaited after its item is registered. A matching
                    // check can therefore fire before that image is cached.
                    await new LocalBlobCache ().Download (eventItem.ImageUrl);
                }
            }
        }

        public void OnChecking (object sender, EventCoordinator.SpecialHeartCheckEventArgs e)
        {
            // Runs on the event thread while the load may still be adding items, so a
            // snapshot of the list is taken under its lock.
            SpecialHeart[] items;
            lock (SpecialHeartList) {
                // Calling the actions on the copy keeps the lock short and lets items be added
                // while they run.
                items = SpecialHeartList.ToArray ();
            }
            foreach (var item in items) {
                if (item.IsMatching (e.CheckValue)) {                    
                    item.DoSomethingSpecial ();
                }
            }
        }

        static bool IsTodayBetween (DateTime beginTime, DateTime endTime)
        {                        
            // Both bounds are inclusive and use local time: an event ending at 18:00 still counts
            // at exactly 18:00.
            return DateTime.Now >= beginTime && DateTime.Now <= endTime;
        }
    }

    /// <summary>
    /// Holds one event's label, dates, matcher and action. OnChecking calls IsMatching with the
    /// check value and runs DoSomethingSpecial on a match.
    /// </summary>
    public class SpecialHeart
    {
        public delegate bool MatchingDelegate (object param);

        public delegate void ActionDelegate ();

        public string Label;
        DateTime BeginDay {
            set {
                _BeginDay = value;
            }
        }
        DateTime EndDay {
            set {
                _EndDay = value;
            }
        }

        /// <summary>
        /// The defaults never match and do nothing; the constructor replaces both with the supplied
        /// delegates.
        /// </summary>
        public MatchingDelegate IsMatching = delegate {return false;};

        public ActionDelegate DoSomethingSpecial = delegate {};

        DateTime _BeginDay;
        DateTime _EndDay;

        public SpecialHeart (string label, DateTime beginDay, DateTime endDay, MatchingDelegate matching, ActionDelegate doSomething)
        {
            Label = label;
            BeginDay = beginDay;
            EndDay = endDay;
            IsMatching = matching;
            DoSomethingSpecial = doSomething;
        }
    }
}
