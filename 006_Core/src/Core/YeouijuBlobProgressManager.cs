/*
 * Tracks how far the blob uploads of stored objects have progressed and passes updates to
 * subscribers for each object. The first registration for an object id builds an UploadProgress
 * from the blob processor's trackers for the object's hashes: thumbnail and full size for
 * pictures, the GIF hash for animated GIFs. It also subscribes to those trackers. Each later blob
 * event is matched by hash against every tracked object; a match updates the stored fraction and
 * reports to that object's callbacks. Registration and updates lock on the shared instance, and
 * entries stay in both dictionaries, since unregistering only detaches a delegate.
 */
using System;
using System.Collections.Generic;
using Core.Model;
using Core.App;
using Core.Messaging;

namespace Core
{
    public class YeouijuBlobProgressManager
    {
        public class UploadProgress
        {
            public long Id;
            /// <summary>
            /// A hash is set only when the processor had a tracker for it; null means that part is
            /// not tracked.
            /// </summary>
            public byte[] ThumbnailHash;
            public byte[] FullsizeHash;

            /// <summary>
            /// Fractions stay at 0 until a matching BlobProgress arrives through SetHashProgress.
            /// </summary>
            private float _ThumbnailProgress;
            private float _FullsizeProgress;

            public float ProgressValue
            {
                get
                {
                    var tprogress = 0.0f;
                    // With two distinct blobs the full size weighs more: thumbnail 1.0 and full
                    // size 0.5 give .3 + .35 = .65. Equal hashes mean a single blob, which falls
                    // to the thumbnail branch.
                    if (ThumbnailHash != null && FullsizeHash != null && !CommonUtils.ByteArraysEqual(ThumbnailHash, FullsizeHash))
                    {
                        tprogress = .3f * _ThumbnailProgress + .7f * _FullsizeProgress;
                    }
                    else if (ThumbnailHash != null)
                    {
                        tprogress = _ThumbnailProgress;
                    }
                    else
                    {
                        // If neither hash is set, the full-size fraction is still 0, so the result
                        // is 0.
                        tprogress = _FullsizeProgress;
                    }

                    return tprogress;
                }
            }

            public string ProgressString
            {
                get
                {
                    var tprogress = ProgressValue;
                    
                    // Values within a small margin of 0 or 1 show as "..." or a check mark rather
                    // than "0%" or "100%".
                    if (tprogress <= 0.0001f)
                        return "...";
                    if (tprogress >= .99999f)
                        return "✔";

                    // For example, .6543 formats as "65.43%" and .65 as "65%".
                    return String.Format("{0:#0.##%}", ProgressValue);
                }
            }

            public void SetHashProgress(BlobProgress blobProgress)
            {
                var hash = blobProgress.Hash;
                var blobProgressAmt = blobProgress.Progress;

                // Hashes are compared by content, and the thumbnail is tested first, so with equal
                // hashes only the thumbnail fraction moves, which matches ProgressValue.
                var reader = new ByteArrayComparer ();
                if (reader.Equals(hash, ThumbnailHash))
                    _ThumbnailProgress = blobProgressAmt;
                else if (reader.Equals(hash, FullsizeHash))
                    _FullsizeProgress = blobProgressAmt;
            }
        }

        public class UploadProgressCallback
        {
            public event OnUploadProgress Progress;

            public void ReportProgress(object sender, UploadProgress progress)
            {
                // The handler is copied to a local so it cannot change between the null check and
                // the call.
                var prog = Progress;
                if (prog != null)
                    prog(sender, progress);
            }
        }

        public delegate void OnUploadProgress(object sender, UploadProgress progress);

        /// <summary>
        /// Created lazily by Instance, without a lock.
        /// </summary>
        private static YeouijuBlobProgressManager _Instance;

        /// <summary>
        /// Both maps are keyed by object id; registration adds an entry to each in the same locked
        /// block.
        /// </summary>
        private readonly Dictionary<long, UploadProgressCallback> _ObjProgressCallbacks = new Dictionary<long, UploadProgressCallback>();
        private readonly Dictionary<long, UploadProgress> _ObjProgress = new Dictionary<long, UploadProgress>();

        public YeouijuBlobProgressManager()
        {
        }

        public static YeouijuBlobProgressManager Instance
        {
            get
            {
                return _Instance ?? (_Instance = new YeouijuBlobProgressManager());
            }
        }

        /// <summary>
        /// An unknown id does nothing, and the callback entry stays even when its last delegate is
        /// removed.
        /// </summary>
        public void UnregisterForUploadProgress(long objId, OnUploadProgress callback)
        {
            UploadProgressCallback objProgressCallback;
            if(_ObjProgressCallbacks.TryGetValue(objId, out objProgressCallback))
            {
                objProgressCallback.Progress -= callback;
            }
        }

        public void RegisterForUploadProgress(long objId, OnUploadProgress callback)
        {
            // Objects missing from storage are skipped silently and never registered.
            var dbObj = App.Shared.Storage.Locked(sc => sc.GetObjectById<DbObj>(objId));
            if (dbObj == null)
                return;

            // The lock is shared with OnBlobProgressUpdate, so the maps are not changed while
            // updates iterate them.
            lock (_Instance)
            {
                UploadProgressCallback objProgressCallback;
                // Only the first registration for an id builds tracking; later ones just add their
                // delegate.
                if (!_ObjProgressCallbacks.TryGetValue(objId, out objProgressCallback))
                {
                    UploadProgress progress;
                    var bprocessor = Pipeline.SharedInstance.Client.BlobProcessor;
                    if (!_ObjProgress.TryGetValue(objId, out progress))
                    {
                        if(dbObj.Type == "picture")
                        {
                            var thumbHashProgress = bprocessor.GetProgressForHash(dbObj.ThumbnailHash);
                            var fullsizeHashProgress = bprocessor.GetProgressForHash(dbObj.FullSizeHash);

                            // A picture gets a progress object even when neither tracker exists;
                            // it then has both hashes null and reports 0.
                            progress = new UploadProgress { 
                                Id = dbObj.Id,
                                ThumbnailHash = thumbHashProgress != null ? dbObj.ThumbnailHash : null,
                                FullsizeHash = fullsizeHashProgress != null ? dbObj.FullSizeHash : null
                            };

                            if (thumbHashProgress != null) thumbHashProgress.ProgressChanged += OnBlobProgressUpdate;
                            if (fullsizeHashProgress != null) fullsizeHashProgress.ProgressChanged += OnBlobProgressUpdate;
                        }
                        else if(dbObj.Type == "animated_gif")
                        {
                            var fullsizeHashProgress = bprocessor.GetProgressForHash(dbObj.GifHash);
                            // A GIF without a tracker leaves progress null and falls to the
                            // unsupported branch.
                            if(fullsizeHashProgress != null)
                            {
                                progress = new UploadProgress { 
                                    Id = dbObj.Id,
                                    FullsizeHash = dbObj.GifHash
                                };

                                fullsizeHashProgress.ProgressChanged += OnBlobProgressUpdate;
                            }
                        }

                        // The method returns before any callback entry is made, so the caller's
                        // delegate is never attached.
                        if (progress == null) {
                            Logger.WriteLine("Unsupported obj type {0} for blob upload progress!", dbObj.Type);
                            return;
                        }

                        _ObjProgress.Add(dbObj.Id, progress);
                    }

                    objProgressCallback = new UploadProgressCallback();
                    _ObjProgressCallbacks.Add(objId, objProgressCallback);
                }

                objProgressCallback.Progress+=callback;
            }
        }

        private void OnBlobProgressUpdate(object sender, BlobProgress blobProgress)
        {
            lock (_Instance)
            {
                // Every tracked object is scanned, so one blob shared by several objects updates
                // each of them.
                foreach (var kvp in _ObjProgress) {
                    var progress = kvp.Value;
                    if (CommonUtils.ByteArraysEqual(blobProgress.Hash, progress.FullsizeHash) || CommonUtils.ByteArraysEqual(blobProgress.Hash, progress.ThumbnailHash)) {
                        progress.SetHashProgress(blobProgress);

                        // The indexer relies on each key in _ObjProgress having a callback entry,
                        // which registration adds together.
                        var callback = _ObjProgressCallbacks[kvp.Key];
                        // Subscribers are called while the lock is still held.
                        callback.ReportProgress(sender, progress);
                    }
                }
            }
        }
    }

}
