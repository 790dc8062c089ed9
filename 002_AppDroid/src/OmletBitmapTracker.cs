/*
 * Decodes Android bitmaps for a view's lifetime from local files, downloaded blobs, bundled assets
 * and app resources, downsampling each toward a requested size and handing it to a caller
 * callback. Each request becomes an entry that is decoded on the shared loader pool and delivered
 * through the dispatch adapter, where the callback may keep or drop it; cancelling the caller's
 * token unloads it. OnStop recycles every held bitmap but keeps the entries, OnStart decodes them
 * again and waits briefly for those that had been shown, and OnDestroyView releases everything for
 * good. Static counters shared by all instances limit how many decoded bitmaps may wait for
 * delivery, and one released bitmap is held back so the next decode of the same size and format
 * can reuse its memory.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Java.Lang;

namespace App.Droid
{
    public class OmletBitmapTracker
    {
        /// <summary>
        /// One bitmap request. Loader decodes on the pool and may return null for nothing to show;
        /// Loaded receives the bitmap and whether this is its first delivery, and returning false
        /// unloads the entry; PreRecycle runs just before the held bitmap is recycled. WasLoaded
        /// becomes true once a decoded bitmap reaches the dispatch callback and stays true across
        /// OnStop, so OnStart counts the entry as a reload to wait for.
        /// </summary>
        private class Entry
        {
            public bool WasLoaded;
            public Bitmap Bitmap;
            public Func<Entry, Bitmap> Loader;
            public Func<Bitmap, bool, bool> Loaded;
            public Action PreRecycle;
            public CancellationToken Token;
        }

        /// <summary>
        /// A load/unload pair with no bitmap of its own: Loader runs directly on the calling thread
        /// at OnStart or at registration while started, and Unloader runs at OnStop or when its
        /// token cancels.
        /// </summary>
        private class GenericEntry
        {
            public Action Loader;
            public Action Unloader;
            public CancellationToken Token;
        }

        /// <summary>
        /// Worker jobs pause once more than this many loads are counted in _PendingToMain, that is,
        /// started but not yet taken by the dispatch callback; the pause is lifted while reloads
        /// counted by OnStart remain.
        /// </summary>
        private const int MAX_UNASSIGNED_TO_UI = 3;
        /// <summary>
        /// Shared by every tracker and created with maxConcurrency 1; every bitmap decode job of
        /// every instance is queued here.
        /// </summary>
        public static readonly Core.TaskPool LoaderPool = new Core.TaskPool(maxConcurrency: 1);
        /// <summary>
        /// Static, so the throttle and reload counts span all tracker instances; both are read and
        /// changed only under _PendingLock, which is also the monitor that paused workers and
        /// OnStart wait on.
        /// </summary>
        private static int _PendingToMain = 0;
        private static int _PreloadsRemaining = 0;
        private static object _PendingLock = new object();

        /// <summary>
        /// 16 KB scratch space handed to BitmapFactory as InTempStorage for every decode this
        /// instance runs, built through an Options object to get it in the list form that property
        /// takes.
        /// </summary>
        private readonly IList<byte> _Buf = GenBuf();
        /// <summary>
        /// Requests not yet unloaded, kept across OnStop so OnStart can decode them again.
        /// </summary>
        private List<Entry> _Active = new List<Entry>();
        /// <summary>
        /// Java objects handed over by RegisterDispose, disposed in OnDestroyView.
        /// </summary>
        private List<Java.Lang.Object> _ToDispose = new List<Java.Lang.Object>();
        /// <summary>
        /// The one released bitmap held back for reuse as InBitmap; guarded by _LastBitmapLock, and
        /// whoever takes it out sets this to null so it is not recycled twice.
        /// </summary>
        private Bitmap _LastBitmap = null;
        private object _LastBitmapLock = new object();
        /// <summary>
        /// _Started gates new loads and delivery; _Destroyed makes any late delivery recycle its
        /// bitmap instead of storing it.
        /// </summary>
        private bool _Started = false;
        private bool _Destroyed = false;
        private List<GenericEntry> _Generic = new List<GenericEntry>();

        private Core.DispatchAdapter _Invoker = new Core.DispatchAdapter();

        /// <summary>
        /// Longest time OnStart blocks waiting for reloads to decode.
        /// </summary>
        private static readonly TimeSpan _Limit = TimeSpan.FromSeconds(1.5);
        /// <summary>
        /// A token that is already cancelled, swapped into an entry to stop any queued job or
        /// delivery still holding it.
        /// </summary>
        private static readonly CancellationToken _Cancelled = new CancellationToken(true);
        /// <summary>
        /// Cached answer of UseBitmapRecycling, computed once per process.
        /// </summary>
        private static bool? _UseBitmapRecycling;

        private static IList<byte> GenBuf()
        {
            var opt = new BitmapFactory.Options();
            opt.InTempStorage = new byte[16384];
            return opt.InTempStorage;
        }

        public OmletBitmapTracker()
        {
        }

        /// <summary>
        /// Counts entries that were delivered before the last OnStop as reloads, starts every
        /// pending load, then blocks the caller until those reloads have decoded or 1.5 seconds
        /// have passed. Workers decrement the count as each reload decodes and pulse when it
        /// reaches zero.
        /// </summary>
        public void OnStart()
        {
           _Started = true;
            var preloads = _Active.Count(e => e.WasLoaded);
            lock (_PendingLock)
            {
                // Raising the count before the loads start lets their jobs skip the
                // MAX_UNASSIGNED_TO_UI pause until the reloads are done; the pulse wakes one
                // worker already paused.
                _PreloadsRemaining += preloads;
                Monitor.Pulse(_PendingLock);
            }
            foreach (var e in _Active)
            {
                InitiateLoad(e);
            }
            foreach (var e in _Generic)
            {
                InitiateLoadGeneric(e);
            }
            
            var start = DateTime.UtcNow;
            lock (_PendingLock)
            {
                while (_PreloadsRemaining > 0)
                {
                    // The budget is measured from the start of the wait: after 0.4 seconds, the
                    // next Monitor.Wait gets at most 1.1 seconds, and once the total passes 1.5
                    // the loop gives up even with reloads left.
                    var t = DateTime.UtcNow - start;
                    if (t > _Limit)
                    {
                        break;
                    }

                    Monitor.Wait(_PendingLock, _Limit - t);
                }
            }
        }

        /// <summary>
        /// Runs every generic unloader and recycles each held bitmap after its PreRecycle, but
        /// keeps the entries and their callbacks so OnStart can load them again; the held-back
        /// reuse bitmap is freed too. A bitmap whose Handle is already zero is only dropped.
        /// </summary>
        public void OnStop()
        {
            // Cleared first so any delivery still queued in the dispatch adapter recycles its
            // bitmap rather than storing it.
            _Started = false;
            foreach (var e in _Generic)
            {
                e.Unloader();
            }
            foreach (var e in _Active)
            {
                if (e.Bitmap != null && e.Bitmap.Handle != IntPtr.Zero)
                {
                    e.PreRecycle();
                    e.Bitmap.Recycle();
                    e.Bitmap.Dispose();
                }
                e.Bitmap = null;
            }
            lock (_LastBitmapLock)
            {
                if (_LastBitmap != null)
                {
                    _LastBitmap.Recycle();
                    _LastBitmap.Dispose();
                    _LastBitmap = null;
                }
            }
        }

        /// <summary>
        /// Final teardown: generic entries are dropped without calling their unloaders, each entry
        /// gets the cancelled token so queued jobs and deliveries abandon it, held bitmaps are
        /// recycled and callbacks cleared, and registered Java objects are disposed.
        /// </summary>
        public void OnDestroyView()
        {
            // Set first so DeferredRecycle and late deliveries free bitmaps at once instead of
            // keeping one.
            _Destroyed = true;
            _Generic.Clear();
            foreach (var e in _Active)
            {
                e.Token = _Cancelled;
                if (e.Bitmap != null && e.Bitmap.Handle != IntPtr.Zero)
                {
                    e.PreRecycle();
                    e.Bitmap.Recycle();
                    e.Bitmap.Dispose();
                }
                e.Bitmap = null;
                e.Loaded = null;
                e.Loader = null;
                e.PreRecycle = null;
            }
            _Active.Clear();
            foreach (var o in _ToDispose)
            {
                o.Dispose();
            }
            _ToDispose.Clear();
        }

        public void RegisterDispose(Java.Lang.Object o)
        {
            // Duplicates are not checked, so an object registered twice is disposed once per
            // registration.
            if (o == null)
            {
                throw new ArgumentNullException("can't register null object for dispose");
            }
            _ToDispose.Add(o);
        }

        /// <summary>
        /// Registers a request and ties it to the caller's token: cancelling runs Unload, and a
        /// token already cancelled runs it at once, after which the queued job sees the cancelled
        /// token and stops. Before OnStart the entry just waits in _Active.
        /// </summary>
        private void Load(Func<Entry, Bitmap> loader, CancellationToken token, Func<Bitmap,bool, bool> loaded, Action preReycle)
        {
            var e = new Entry { Loaded = loaded, Loader = loader, PreRecycle = preReycle, Token = token };
            lock (_Active)
            {
                _Active.Add(e);
            }
            token.Register(() => Unload(e));
            if (_Started)
            {
                InitiateLoad(e);
            }
        }

        /// <summary>
        /// Same lifecycle for a plain load/unload pair; the loader runs synchronously, and only
        /// while started.
        /// </summary>
        public void LoadGeneric(Action loader, Action unloader, CancellationToken token)
        {
            var e = new GenericEntry { Loader = loader, Unloader = unloader, Token = token };
            _Generic.Add(e);
            token.Register(() => UnloadGeneric(e));
            if (_Started)
            {
                InitiateLoadGeneric(e);
            }
        }

        /// <summary>
        /// Cancellation thrown by the loader is ignored; any other exception reaches the caller of
        /// LoadGeneric or OnStart.
        /// </summary>
        private void InitiateLoadGeneric(GenericEntry genericEntry)
        {
            try
            {
                genericEntry.Loader();
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Runs on token cancellation: removes the pair, calls its unloader, then drops both
        /// delegates.
        /// </summary>
        private void UnloadGeneric(GenericEntry e)
        {
            _Generic.Remove(e);
            e.Token = _Cancelled;
            e.Unloader();
            e.Loader = null;
            e.Unloader = null;
        }

        /// <summary>
        /// Queues one decode on the shared pool. The job counts itself in _PendingToMain and may
        /// pause for the throttle, then runs the entry's Loader. Each exit that does not reach
        /// delivery undoes its counts and pulses; a successful decode of a reload lowers
        /// _PreloadsRemaining before delivery so OnStart can return, and the dispatch callback
        /// lowers _PendingToMain when it takes the bitmap.
        /// </summary>
        private void InitiateLoad(Entry e)
        {
            LoaderPool.Run(() =>
            {
                lock (_PendingLock)
                {
                    _PendingToMain++;
                    // Pauses only when no reloads are outstanding, more than three loads are
                    // counted and the entry is not cancelled: with three decoded bitmaps awaiting
                    // delivery, this job raises the count to 4 and sleeps until a delivery
                    // decrements it and pulses.
                    while ((_PreloadsRemaining <= 0) && (_PendingToMain > MAX_UNASSIGNED_TO_UI) && !e.Token.IsCancellationRequested)
                    {
                        Monitor.Wait(_PendingLock);
                    }
                }

                Bitmap bm = null;
                try
                {
                    // Unload sets the cancelled token before clearing Loader, so an entry unloaded
                    // earlier stops at the check below before its cleared delegate is called.
                    var loader = e.Loader;
                    e.Token.ThrowIfCancellationRequested();
                    bm = loader(e);
                }
                catch (OperationCanceledException)
                {
                    // Quiet stop: only the counts are undone.
                    lock (_PendingLock)
                    {
                        if (e.WasLoaded)
                        {
                            _PreloadsRemaining--;
                        }
                        _PendingToMain--;
                        Monitor.Pulse(_PendingLock);
                    }
                    return;
                }
                catch (System.Exception ex)
                {
                    // A failed decode is logged and the entry is unloaded through the dispatch
                    // adapter, so the caller gets no callback for it.
                    lock (_PendingLock)
                    {
                        if (e.WasLoaded)
                        {
                            _PreloadsRemaining--;
                        }
                        _PendingToMain--;
                        Monitor.Pulse(_PendingLock);
                    }

                    Core.Logger.WriteLine("bitmap issue {0}", ex);
                    _Invoker.Invoke(() => Unload(e));
                    return;
                }
                // Null means nothing to show, including a missing file, whose fetch later queues a
                // fresh job; a bitmap decoded after cancellation goes to the reuse slot.
                if (bm == null || e.Token.IsCancellationRequested)
                {
                    if (bm != null)
                    {
                        DeferredRecycle(bm);
                    }
                    lock (_PendingLock)
                    {
                        if (e.WasLoaded)
                        {
                            _PreloadsRemaining--;
                        }
                        _PendingToMain--;
                        Monitor.Pulse(_PendingLock);
                    }
                    return;
                }
                lock (_PendingLock)
                {
                    // Only a reload lowers this; reaching zero wakes OnStart early.
                    if (e.WasLoaded)
                    {
                        if ((--_PreloadsRemaining) == 0)
                        {
                            Monitor.Pulse(_PendingLock);
                        }
                    }
                }
                _Invoker.Invoke(() =>
                {
                    // Read before WasLoaded is set, so it is true only for the first bitmap of
                    // this entry to reach this callback.
                    bool first = !e.WasLoaded;
                    lock (_PendingLock)
                    {
                        e.WasLoaded = true;
                        // Releases the throttle slot this job took and wakes one paused worker.
                        _PendingToMain--;
                        Monitor.Pulse(_PendingLock);
                    }
                    // The view may have stopped, been destroyed or cancelled while this was
                    // queued; the bitmap is then given up instead of stored.
                    if (_Destroyed || !_Started || e.Token.IsCancellationRequested)
                    {
                        DeferredRecycle(bm);
                        return;
                    }
                    e.Bitmap = bm;
                    // A false return means the caller does not want the bitmap, so the entry is
                    // unloaded and the bitmap recycled right away.
                    if (!e.Loaded(bm, first))
                    {
                        Unload(e);
                    }
                });
            });
        }

        /// <summary>
        /// Drops an entry for good: removes it from _Active so OnStart will not reload it, marks it
        /// cancelled for any queued job, sends its bitmap to the reuse slot after PreRecycle, and
        /// clears its delegates.
        /// </summary>
        private void Unload(Entry e)
        {
            _Active.Remove(e);
            e.Token = _Cancelled;
            if (e.Bitmap != null && e.Bitmap != null && e.Bitmap.Handle != IntPtr.Zero)
            {
                e.PreRecycle();
                DeferredRecycle(e.Bitmap);
            }
            e.Loaded = null;
            e.Loader = null;
            e.PreRecycle = null;
            e.Bitmap = null;
        }

        /// <summary>
        /// Keeps the latest released bitmap for reuse while running with recycling enabled, freeing
        /// the one it replaces, so at most one is held back; when stopped, destroyed or without
        /// recycling, the bitmap is freed immediately.
        /// </summary>
        private void DeferredRecycle(Bitmap bm)
        {
            lock (_LastBitmapLock)
            {
                if (!_Started || _Destroyed || !UseBitmapRecycling)
                {
                    bm.Recycle();
                    bm.Dispose();
                    return;
                }
                if (_LastBitmap != null)
                {
                    _LastBitmap.Recycle();
                    _LastBitmap.Dispose();
                }
                _LastBitmap = bm;
            }
        }

        /// <summary>
        /// Loads the cached file for the URL's hash, filter and size; when that file is missing,
        /// the fetch downloads the URL with its referrer and asks the blob processor to produce the
        /// filtered file, and the load then runs again.
        /// </summary>
        public void GetBitmapFromUrl(string url, string referrerUrl, int maxSize, Core.BlobFilter filter, CancellationToken ct, Func<Bitmap, bool, bool> loaded, Action preRecycle)
        {
            var hash = Core.ElvoraBlobLoader.GetThumbnailHashForExternalUrl(url);
            var thumbPath = Core.GarteviaBlobProcessor.LocalPathForBlob(hash, Core.BlobFilter.None, maxSize);
            var targetPath = Core.GarteviaBlobProcessor.LocalPathForBlob(hash, filter, maxSize);

            GetBitmapFromPath(targetPath, maxSize, ct, loaded, preRecycle, async () =>
            {
                await Core.ElvoraBlobLoader.GetLocalPathForUrl(url, referrerUrl);
                await Core.Messaging.Pipeline.SharedInstance.Client.BlobProcessor.PathForHashAsync(null, hash, filter, true, ct, maxSize);
            });
        }

        /// <summary>
        /// Same as the referrer overload, downloading without a referrer.
        /// </summary>
        public void GetBitmapFromUrl(string url, int maxSize, Core.BlobFilter filter, CancellationToken ct, Func<Bitmap, bool, bool> loaded, Action preRecycle)
        {
            var hash = Core.ElvoraBlobLoader.GetThumbnailHashForExternalUrl(url);
            var thumbPath = Core.GarteviaBlobProcessor.LocalPathForBlob(hash, Core.BlobFilter.None, maxSize);
            var targetPath = Core.GarteviaBlobProcessor.LocalPathForBlob(hash, filter, maxSize);

            GetBitmapFromPath(targetPath, maxSize, ct, loaded, preRecycle, async () =>
            {
                await Core.ElvoraBlobLoader.GetLocalPathForUrl(url);
                await Core.Messaging.Pipeline.SharedInstance.Client.BlobProcessor.PathForHashAsync(null, hash, filter, true, ct, maxSize);
            });
        }

        public void GetBitmapFromAsset(string resource, int maxSize, Core.BlobFilter filter, CancellationToken ct, Func<Bitmap, bool, bool> loaded, Action preRecycle)
        {
            var hash = Core.ElvoraBlobLoader.GetThumbnailHashForExternalUrl("asset://" + resource);
            var path = Core.GarteviaBlobProcessor.LocalPathForBlob(hash, Core.BlobFilter.None, maxSize);
            var targetPath = Core.GarteviaBlobProcessor.LocalPathForBlob(hash, filter, maxSize);

            GetBitmapFromPath(targetPath, maxSize, ct, loaded, preRecycle, async () =>
            {
                // Copied through a temporary file of its own and then renamed, so a reader never
                // sees a half written file at the final path; a copy that finds the icon put in
                // place meanwhile by another row's copy keeps that one.
                var part = path + "." + Guid.NewGuid().ToString("N") + ".part";
                using (var s = Core.PlatformUtils.GetAssetStream(resource))
                using (var fs = new System.IO.FileStream(part, System.IO.FileMode.Create))
                {
                    await s.CopyToAsync(fs);
                }
                try
                {
                    // Move fails if the destination already exists; the exception is swallowed
                    // only when the target file exists, otherwise it reaches the continuation in
                    // GetBitmapFromPath, which logs it and unloads the entry.
                    System.IO.File.Move(part, path);
                }
                catch (System.IO.IOException) when (System.IO.File.Exists(targetPath))
                {
                }
                finally
                {
                    // Runs on every path; after a successful move the temporary file is gone, and
                    // File.Delete on a missing file does not throw.
                    System.IO.File.Delete(part);
                }
            });
        }

        /// <summary>
        /// Decodes the cached file for a blob hash, asking the blob processor to fetch or produce
        /// it when missing.
        /// </summary>
        public void GetBitmapFromHash(byte[] hash, int maxSize, Core.BlobFilter filter, CancellationToken ct, Func<Bitmap, bool, bool> loaded, Action preRecycle)
        {
            var path = Core.GarteviaBlobProcessor.LocalPathForBlob(hash, filter, maxSize);
            GetBitmapFromPath(path, maxSize, ct, loaded, preRecycle, () => Core.Messaging.Pipeline.SharedInstance.Client.BlobProcessor.PathForHashAsync(null, hash, filter, true, ct, maxSize));
        }

        public void GetBitmapFromPath(string path, int maxSize, Core.BlobFilter filter, CancellationToken ct, Func<Bitmap, bool, bool> loaded, Action preRecycle)
        {
            GetBitmapFromPath(path, maxSize, ct, loaded, preRecycle, null);
        }

        /// <summary>
        /// Decodes a local file, downsampled by a power of two toward maxSize. When the file is
        /// missing, the loader starts ifNotAvailable and returns null so the current job ends; on
        /// success a fresh job is queued for the same entry, and a failed fetch is logged and
        /// unloads the entry. With a fetch function, FromCurrentSynchronizationContext needs a
        /// synchronization context on the calling thread and throws without one.
        /// </summary>
        public void GetBitmapFromPath(string path, int maxSize, CancellationToken ct, Func<Bitmap, bool, bool> loaded, Action preRecycle, Func<Task> ifNotAvailable)
        {
            TaskScheduler context = null;
            // context serves only as a flag below: it is non-null exactly when a fetch function
            // was given.
            if (ifNotAvailable != null)
            {
                context = TaskScheduler.FromCurrentSynchronizationContext();
            }
            Load(e =>
            {

                if (!System.IO.File.Exists(path))
                {
                    ifNotAvailable().ContinueWith(t =>
                    {
                        if (t.Exception != null)
                        {
                            Core.Logger.WriteLine("bitmap issue {0}", t.Exception);
                            _Invoker.Invoke(() => Unload(e));
                        }
                        else if (!(t.IsCanceled || e.Token.IsCancellationRequested))
                        {
                            InitiateLoad(e);
                        }
                    });
                    return null;
                }
                var opt = new BitmapFactory.Options
                {
                    InJustDecodeBounds = true,
                    InTempStorage = _Buf
                };
                try
                {
                    BitmapFactory.DecodeFile(path, opt);
                }
                catch (System.Exception)
                {
                    // With a fetch function the bounds-decode exception is not rethrown and the
                    // code goes on to the bounds check; without one it reaches InitiateLoad, which
                    // logs it and unloads.
                    if (context == null)
                    {
                        opt.Dispose();
                        throw;
                    }
                }
                // Zero bounds mean the file did not decode as an image; the load ends with no
                // bitmap and no callback.
                if (opt.OutWidth == 0 && opt.OutHeight == 0)
                {
                    opt.Dispose();
                    return null;
                }
                var width = opt.OutWidth;
                var height = opt.OutHeight;
                var pref = Bitmap.Config.Argb8888;
                // PNG and GIF keep 32-bit ARGB for transparency; other reported types, such as
                // JPEG, decode as 16-bit RGB565 at half the memory; an unknown type stays ARGB.
                if (opt.OutMimeType != null && !opt.OutMimeType.Contains("png") && !opt.OutMimeType.Contains("gif"))
                {
                    pref = Bitmap.Config.Rgb565;
                }
                // Checked between steps so a cancelled request skips the full decode; the
                // exception is caught quietly in InitiateLoad.
                if (ct.IsCancellationRequested)
                {
                    opt.Dispose();
                    ct.ThrowIfCancellationRequested();
                }
                // Picks the largest power of two that keeps both sides at least maxSize: for
                // maxSize 100 and a 450x300 image, 200 fits both sides so newSize doubles to 4,
                // 400 exceeds 300 so the loop stops, and halving gives 2, a 225x150 result. A
                // maxSize of zero or less, or a side under twice maxSize, gives 1.
                var newSize = 2;
                if (maxSize > 0)
                {
                    while (maxSize * newSize <= width && maxSize * newSize <= height)
                    {
                        newSize *= 2;
                    }
                }
                newSize /= 2;
                opt.Dispose();
                opt = new BitmapFactory.Options
                {
                    InSampleSize = newSize,
                    InPreferredConfig = pref,
                    InTempStorage = _Buf
                };
                // Only full-size decodes take part in reuse, since only then do the output
                // dimensions equal the bounds compared against _LastBitmap; the result is made
                // mutable so it can later be offered as InBitmap itself.
                if (UseBitmapRecycling && newSize == 1)
                {
                    opt.InMutable = true;
                }
                if (ct.IsCancellationRequested)
                {
                    opt.Dispose();
                    ct.ThrowIfCancellationRequested();
                }
                if (UseBitmapRecycling && newSize == 1)
                {
                    lock (_LastBitmapLock)
                    {
                        // The held bitmap is offered only when config, width and height all match,
                        // and it leaves the slot under the lock so DeferredRecycle cannot free it
                        // during the decode.
                        if (_LastBitmap != null && _LastBitmap.GetConfig() == pref && _LastBitmap.Width == width && _LastBitmap.Height == height)
                        {
                            opt.InBitmap = _LastBitmap;
                            _LastBitmap = null;
                        }
                    }
                }
                var retval = BitmapFactory.DecodeFile(path, opt);
                // If the decoder returned a different bitmap, the offered one was not used and
                // goes back to the reuse slot.
                if (UseBitmapRecycling && newSize == 1 && opt.InBitmap != null && opt.InBitmap != retval)
                {
                    DeferredRecycle(opt.InBitmap);
                }
                opt.Dispose();
                return retval;
            }, ct, loaded, preRecycle);
        }

        /// <summary>
        /// Whether decoded bitmaps are made mutable and reused through InBitmap; computed on first
        /// use and kept in a static field.
        /// </summary>
        private bool UseBitmapRecycling
        {
            get
            {
                if (_UseBitmapRecycling != null)
                {
                    return _UseBitmapRecycling.Value;
                }
                if (string.Equals(Android.OS.Build.Manufacturer, "motorola", StringComparison.OrdinalIgnoreCase) && string.Equals(Android.OS.Build.Model, "XT1060", StringComparison.OrdinalIgnoreCase))
                {
                    // Motorolla explicitly broke this functionality
                    _UseBitmapRecycling = false;
                }
                else
                {
                    // Needs API level 11, Honeycomb, or later.
                    _UseBitmapRecycling = Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Honeycomb;
                }
                return _UseBitmapRecycling.Value;
            }
        }

        /// <summary>
        /// Same decode as GetBitmapFromPath but from an app resource, with no fetch step; an
        /// exception from the bounds decode goes to InitiateLoad, which logs it and unloads the
        /// entry.
        /// </summary>
        public void GetBitmapFromResource(Context context, int resource, int maxSize, CancellationToken ct, Func<Bitmap, bool, bool> loaded, Action preRecycle)
        {
            Load(e =>
            {
                var opt = new BitmapFactory.Options
                {
                    InJustDecodeBounds = true,
                    InTempStorage = _Buf,
                };
                BitmapFactory.DecodeResource(context.Resources, resource, opt);
                var width = opt.OutWidth;
                var height = opt.OutHeight;
                var pref = Bitmap.Config.Argb8888;
                if (opt.OutMimeType != null && !opt.OutMimeType.Contains("png") && !opt.OutMimeType.Contains("gif"))
                {
                    pref = Bitmap.Config.Rgb565;
                }
                if (ct.IsCancellationRequested)
                {
                    opt.Dispose();
                    ct.ThrowIfCancellationRequested();
                }
                var newSize = 2;
                // Same power-of-two rule as in GetBitmapFromPath; with maxSize zero or less the
                // loop never runs and the sample size is 1.
                while ((maxSize > 0) && (maxSize > 0) && maxSize * newSize <= width && maxSize * newSize <= height)
                {
                    newSize *= 2;
                }
                newSize /= 2;
                opt.Dispose();
                opt = new BitmapFactory.Options
                {
                    InSampleSize = newSize,
                    InPreferredConfig = pref,
                    InTempStorage = _Buf
                };
                if (UseBitmapRecycling && newSize == 1)
                {
                    opt.InMutable = true;
                }
                if (ct.IsCancellationRequested)
                {
                    opt.Dispose();
                    ct.ThrowIfCancellationRequested();
                }
                if (UseBitmapRecycling && newSize == 1)
                {
                    lock (_LastBitmapLock)
                    {
                        if (_LastBitmap != null && _LastBitmap.GetConfig() == pref && _LastBitmap.Width == width && _LastBitmap.Height == height)
                        {
                            opt.InBitmap = _LastBitmap;
                            _LastBitmap = null;
                        }
                    }
                }
                var retval = BitmapFactory.DecodeResource(context.Resources, resource, opt);
                if (UseBitmapRecycling && newSize == 1 && opt.InBitmap != null && opt.InBitmap != retval)
                {
                    DeferredRecycle(opt.InBitmap);
                }
                opt.Dispose();
                return retval;
            }, ct, loaded, preRecycle);
        }

        /// <summary>
        /// Uses the hash parsed from the blob URL when there is one, otherwise the default feed
        /// image asset chosen for the feed identifier.
        /// </summary>
        public void GetFeedIconBitmapFromHash(string feedIdentifier, string gartevia_brl, int maxSize, Core.BlobFilter filter, CancellationToken ct, Func<Bitmap, bool, bool> loaded, Action preRecycle)
        {
            var hash = Core.GarteviaBlobProcessor.HashForGarteviaUrl(gartevia_brl);
            if (hash == null)
            {
                GetBitmapFromAsset(Core.FeedUtils.DefaultFeedImage(feedIdentifier), maxSize, filter, ct, loaded, preRecycle);
            }
            else
            {
                GetBitmapFromHash(hash, maxSize, filter, ct, loaded, preRecycle);
            }            
        }

        /// <summary>
        /// Same choice for an already parsed hash.
        /// </summary>
        public void GetFeedIconBitmapFromHash(string feedIdentifier, byte[] hash, int maxSize, Core.BlobFilter filter, CancellationToken ct, Func<Bitmap, bool, bool> loaded, Action preRecycle)
        {
            if (hash == null)
            {
                GetBitmapFromAsset(Core.FeedUtils.DefaultFeedImage(feedIdentifier), maxSize, filter, ct, loaded, preRecycle);
            }
            else
            {
                GetBitmapFromHash(hash, maxSize, filter, ct, loaded, preRecycle);
            }
        }

        /// <summary>
        /// Without a hash one of two bundled default icons is loaded, picked by useOmletIcon.
        /// </summary>
        public void GetProfileBitmapFromHash(byte[] hash, int maxSize, Core.BlobFilter filter, CancellationToken ct, Func<Bitmap, bool, bool> loaded, Action preRecycle, bool useOmletIcon = false)
        {
            if (hash == null)
            {
                if (useOmletIcon)
                {
                    GetBitmapFromAsset("Shared/Images/DefaultOmletSenderIcon.png", maxSize, filter, ct, loaded, preRecycle);
                }
                else
                {
                    GetBitmapFromAsset("Shared/Images/DefaultPersonIcon.png", maxSize, filter, ct, loaded, preRecycle);
                }
            }
            else
            {
                GetBitmapFromHash(hash, maxSize, filter, ct, loaded, preRecycle);
            }
        }

        /// <summary>
        /// When useOmletIcon is set, path is ignored and the bundled default sender icon is loaded.
        /// </summary>
        public void GetProfileBitmapFromAsset(string path, int maxSize, Core.BlobFilter filter, CancellationToken ct, Func<Bitmap, bool, bool> loaded, Action preRecycle, bool useOmletIcon = false)
        {
            if (useOmletIcon)
            {
                GetBitmapFromAsset("Shared/Images/DefaultOmletSenderIcon.png", maxSize, filter, ct, loaded, preRecycle);
            } 
            else
            {
                GetBitmapFromAsset(path, maxSize, filter, ct, loaded, preRecycle);
            }
        }
    }
}
