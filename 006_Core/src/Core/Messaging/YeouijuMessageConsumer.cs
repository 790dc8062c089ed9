using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Protocol;
using Core.QuadeliaModel;

namespace Core.Messaging
{
    /// <summary>
    /// Fetches the objects of the pages the processor discovers and hands them back to the
    /// processor. Pages wait in a queue, highest priority first; Pause holds fetching while the
    /// processor is overrun, Start resumes it, Stop ends it.
    /// </summary>
    public class YeouijuMessageConsumer
    {
        const string PagesPath = "/a/api/0/pages";
        const int PagesPerRequest = 20;

        private readonly YeouijuClient _YeouijuClient;
        private readonly List<MPageState> _Queue = new List<MPageState>();
        private readonly AsyncManualResetEvent _WorkEvent = new AsyncManualResetEvent();
        private readonly Util.ExponentialBackoff _Backoff = Pipeline.CreateNetworkBackoff();
        private bool _Running;
        private bool _Stopped;
        private Task _FetchTask;

        public YeouijuMessageConsumer(YeouijuClient client)
        {
            _YeouijuClient = client;
        }

        public void Start()
        {
            lock (_Queue)
            {
                if (_Stopped)
                    return;
                _Running = true;
                if (_FetchTask == null)
                    _FetchTask = Task.Run(() => FetchLoop());
                _WorkEvent.Set();
            }
        }

        public void Pause()
        {
            lock (_Queue)
            {
                _Running = false;
            }
        }

        public void Stop()
        {
            lock (_Queue)
            {
                _Stopped = true;
                _Running = false;
                _WorkEvent.Set();
            }
        }

        public void AddDiscoveredPages(IEnumerable<MPageState> pages)
        {
            lock (_Queue)
            {
                foreach (var page in pages)
                {
                    if (!_Queue.Any(p => p.Key == page.Key))
                        _Queue.Add(page);
                }
                _Queue.Sort((a, b) => b.Priority.CompareTo(a.Priority));
                _WorkEvent.Set();
            }
        }

        /// <summary>
        /// Creates whichever of the feed row and the feed's sync state is missing for the key.
        /// </summary>
        public static void EnsureFeedAndState(YeouijuStorageContext storage, string feedKey)
        {
            if (storage.GetObjectByKey<AppModel.Feed>(feedKey) == null)
                storage.InsertObject(new AppModel.Feed { Identifier = feedKey, Expired = true });
            if (storage.GetObjectByKey<MFeedState>(feedKey) == null)
            {
                var state = new MFeedState { Key = feedKey };
                state.SetupSync();
                storage.InsertObject(state);
            }
        }

        async Task FetchLoop()
        {
            while (true)
            {
                List<MPageState> batch;
                lock (_Queue)
                {
                    if (_Stopped)
                        return;
                    batch = _Running ? _Queue.Take(PagesPerRequest).ToList() : new List<MPageState>();
                    if (batch.Count == 0)
                        _WorkEvent.Reset();
                }
                if (batch.Count == 0)
                {
                    await _WorkEvent.WaitAsync();
                    continue;
                }

                var request = new YJMultiPageRequest
                {
                    Pages = batch.Select(p => new YJPageRequest { Feed = p.FeedKey, Page = p.Key, Start = p.Next, ChangeKey = p.ChangeKey }).ToList()
                };
                try
                {
                    var stream = await _YeouijuClient.PostAsync<YJPersistedObjectStream>(PagesPath, request);
                    lock (_Queue)
                    {
                        _Queue.RemoveAll(p => batch.Contains(p));
                    }
                    _Backoff.Reset();
                    if (stream != null && stream.Objects != null && stream.Objects.Count > 0)
                        await _YeouijuClient.MessageProcessor.ProcessReceived(stream.Objects);
                }
                catch (YeouijuException e)
                {
                    Logger.WriteLine("Fetching {0} page(s) failed: {1}", batch.Count, e);
                    // A rejected request is not retried; anything else waits for the backoff.
                    if (!e.IsNetworkError && e.Status >= 400 && e.Status < 500)
                    {
                        lock (_Queue)
                        {
                            _Queue.RemoveAll(p => batch.Contains(p));
                        }
                    }
                    else
                    {
                        await _Backoff.DelayAsync();
                    }
                }
            }
        }
    }
}
