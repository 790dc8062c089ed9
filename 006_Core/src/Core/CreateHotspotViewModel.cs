/*
 * Drives broadcasting a chat feed to nearby users, either as a new hotspot or as an existing feed
 * chosen by id. The native binding supplies the dialogs and the success callback, while this class
 * holds the chosen name, picture, lock flag and duration. StartGroupcast checks the name and, when
 * no feed exists yet, creates one on the server before calling BroadcastFeed. BroadcastFeed pushes
 * the name and any new picture to the feed, starts a GpsBroadcaster and sends its result to
 * ShareNearbySuccess or ShareNearbyFailure.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.App;
using Core.Messaging;
using Core.Model;
using Core.Nearby;
using Core.Util;
using Newtonsoft.Json;

namespace Core
{
    public class CreateHotspotViewModel : ViewModel
    {
        public byte[] FeedPicture;
        public bool Locked;
        public string SelectedDuration;

        /// <summary>
        /// Maps each localized label to seconds, e.g. "4 hours" to 14400; BroadcastFeed looks up
        /// SelectedDuration here, so it must hold one of these keys or the lookup throws.
        /// </summary>
        public Dictionary<string, int> DurationMap = new Dictionary<string, int>{        
            {Vernacular.Catalog.GetString("1 hour", null), 3600}, 
            {Vernacular.Catalog.GetString("4 hours", null), 14400}, 
            {Vernacular.Catalog.GetString("12 hours", null), 43200}, 
            {Vernacular.Catalog.GetString("1 day", null), 86400}, 
            {Vernacular.Catalog.GetString("1 week", null), 604800}, 
        };

        private ICreateHotspotNativeBinding _NativeContext;

        public CreateHotspotViewModel(ICreateHotspotNativeBinding context)
        {
            _NativeContext = context;
            FeedPicture = null;
            FeedName = GpsBroadcaster.DefaultHotspotName;
            Locked = false;

            FeedPicture = AppSupport.Shared.SaveAndHashBlob(PlatformUtils.GetAssetStream("Shared/DefaultFeedIcons/nearby.jpg"));
            // The resize reads back the blob saved on the line above from its local path, so that
            // save must come first; FeedPicture ends up holding the value returned for the resized
            // copy.
            FeedPicture = AppSupport.Shared.SaveAndHashBlob(PlatformUtils.ResizeImage(new Uri("file://" + GarteviaBlobProcessor.LocalPathForBlob(FeedPicture, BlobFilter.None)), 640).Image);
        }

        public CreateHotspotViewModel(ICreateHotspotNativeBinding context, long feedId)
        {
            // Marks this instance as broadcasting an existing feed, which keeps ShareNearbyFailure
            // from deleting it.
            IsBraodcastExistingFeed = true;
            _NativeContext = context;
            _FeedIdToBroadcast = feedId;

            // If no feed has this id the constructor stops here with FeedName still null, so
            // StartGroupcast will only show the empty-name alert.
            if(Feed == null)
            {
                return;
            }

            // The existing feed becomes _CreatedHotspot, so StartGroupcast broadcasts it without
            // creating a new one, and CancelHotspot would delete it.
            _CreatedHotspot = Feed;
            FeedName = Feed.SpecifiedName ?? GpsBroadcaster.DefaultHotspotName;
            Locked = false;
            FeedPicture = Feed.ThumbnailHash;

            // A feed without a thumbnail gets the default image for its identifier, saved and
            // resized to 640 the same way as for a new hotspot.
            if(FeedPicture == null)
            {
                FeedPicture = AppSupport.Shared.SaveAndHashBlob(PlatformUtils.GetAssetStream(FeedUtils.DefaultFeedImage(_CreatedHotspot.Identifier)));
                FeedPicture = AppSupport.Shared.SaveAndHashBlob(PlatformUtils.ResizeImage(new Uri("file://" + GarteviaBlobProcessor.LocalPathForBlob(FeedPicture, BlobFilter.None)), 640).Image);
            }
        }

        public string FeedName { get; set; }

        private Model.Feed _CreatedHotspot;
        private TaskCompletionSource<object> _ServerCreatedFeed;

        private Model.Feed _FeedToBroadcast;

        private long _FeedIdToBroadcast;

        public Model.Feed Feed
        {
            // Loads the feed once under the storage lock and caches it; a null result is not
            // cached, so each later access repeats the lookup.
            get { return _FeedToBroadcast ?? (_FeedToBroadcast = Shared.Storage.Locked(sc => sc.GetObjectById<Model.Feed>(_FeedIdToBroadcast))); }
        }

        public void CancelHotspot()
        {
            // Deletes the server feed in the background and clears the reference, so a second call
            // does nothing.
            if(_CreatedHotspot != null)
            {
                ExceptionSupport.DieOnException(ActionUtility.DeleteFeedAsync(_CreatedHotspot.Id));
                _CreatedHotspot = null;
            }
        }

        #region Broadcaster

        public void BroadcastFeed(Model.Feed feed, bool locked, bool createOfficialNearby = false)
        {
            // The progress task doubles as a signal: canceling it dismisses the dialog, and a
            // cancel from outside this method is checked before broadcasting.
            TaskCompletionSource<bool> plz2wait = _NativeContext.ProgressDialog(string.Empty, Vernacular.Catalog.GetString("Just a moment..."), true);

            ExceptionSupport.DieOnException(Task.Run(async () =>
            {
                // if this is a new feed to broadcast and we have not heard back from the server after 15 seconds lets error out
                if(_ServerCreatedFeed != null)
                {
                    // An already completed source wins at once; otherwise whichever finishes
                    // first, the creation or the delay, decides between going on and failing.
                    Task waitTask = await Task.WhenAny(_ServerCreatedFeed.Task, (Task.Delay(TimeSpan.FromSeconds(15))));

                    if(waitTask != _ServerCreatedFeed.Task)
                    {
                        plz2wait.TrySetCanceled();
                        ShareNearbyFailure(new Exception("Couldn't create feed on server for nearby sharing"));
                        return;
                    }
                }

                try
                {
                    // A name that differs from the feed's is pushed to the server; if they match
                    // and both are null, the default hotspot name is set instead.
                    if(FeedName != feed.SpecifiedName)
                    {
                        await ActionUtility.SetFeedNameNoBackgrounding(feed.Id, FeedName);
                    }
                    else if(feed.SpecifiedName == null)
                    {
                        await ActionUtility.SetFeedNameNoBackgrounding(feed.Id, GpsBroadcaster.DefaultHotspotName);
                    }

                    // Only a picture chosen through SetFeedPhoto is uploaded; the default picture
                    // set by the constructors is not.
                    if(IsDefaultPictureChanged)
                    {
                        await ActionUtility.SetFeedPictureNoBackgrounding(feed.Id, FeedPicture);
                    }
                }
                catch(GarteviaException e)
                {
                    plz2wait.TrySetCanceled();
                    ShareNearbyFailure(e);
                    return;
                }

                new DispatchAdapter().Invoke(delegate
                {
                    // Earlier cancels in this method return before reaching here, so a canceled
                    // task means the cancel came from elsewhere, and the hotspot is torn down
                    // instead of broadcast.
                    if(plz2wait.Task.IsCanceled)
                    {
                        CancelHotspot();
                        return;
                    }

                    GpsBroadcaster broadcaster = new GpsBroadcaster(_NativeContext, createOfficialNearby);
                    // A locked chat passes an empty string where an unlocked one passes null, and
                    // the broadcast length is the DurationMap value in seconds.
                    Task<Gartevia.LDBroadcastItemResponse> t = broadcaster.BroadcastNearbyFeed(feed, locked ? String.Empty : null, DurationMap[SelectedDuration]);
                    // The first continuation always dismisses the progress dialog; the second
                    // reports success only on a completed result; the third reports failure on a
                    // fault or cancel.
                    ExceptionSupport.DieOnException(t.ContinueWith(_ => plz2wait.TrySetCanceled()));
                    ExceptionSupport.DieOnException(t.ContinueWith((networkResponse) => ShareNearbySuccess(feed, networkResponse.Result), TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.NotOnFaulted));
                    ExceptionSupport.DieOnException(t.ContinueWith(networkResponse => ShareNearbyFailure(networkResponse.Exception), TaskContinuationOptions.NotOnRanToCompletion));
                });
            }));
        }

        private void ShareNearbySuccess(Model.Feed feed, Gartevia.LDBroadcastItemResponse details)
        {
            // Tracked as Private when the server returned a non-empty Pin, otherwise as Public.
            GA.TrackEvent(GA.Category.Sharing, GA.Action.CreateHotspot, !string.IsNullOrEmpty(details.Pin) ? "Private" : "Public");

            new DispatchAdapter().Invoke(delegate
            {
                _NativeContext.ShareNearbySuccess(feed);
            });
        }

        private void ShareNearbyFailure(Exception e)
        {
            // A newly created hotspot is deleted on failure, while an existing feed is kept.
            if(!IsBraodcastExistingFeed)
            {
                CancelHotspot();
            }

            ExceptionSupport.DieOnException(_NativeContext.ConfirmationDialog(LocalizedOops, LocalizedUnableStartHotspot, LocalizedCancel, LocalizedTryAgain)
            .ContinueWith(deleteTask =>
            {
            }));
        }

        #endregion
        #region Setters & Getters

        public void SetFeedPhoto(byte[] feedPicture)
        {
            FeedPicture = feedPicture;
            // Setting this flag makes BroadcastFeed upload FeedPicture, even when the new picture
            // is null.
            IsDefaultPictureChanged = true;

            if(FeedPicture != null)
            {
                ExceptionSupport.IgnoreExceptions(AppSupport.Shared.GetBlobPath(null, FeedPicture, true));
            }
        }

        public void StartGroupcast()
        {
            if(String.IsNullOrEmpty(FeedName))
            {
                ExceptionSupport.IgnoreExceptions(_NativeContext.AlertDialog(LocalizedCannotSetChatName, LocalizedNameCannotBeEmpty));
                return;
            }

            // The permission is read once here and carried into BroadcastFeed on both paths.
            var IsCreateOfficialNearby = ActionUtility.HasPermissionOfficialNearby ();
                           
            if(_CreatedHotspot != null)
            {
                BroadcastFeed(_CreatedHotspot, Locked, IsCreateOfficialNearby);
            }
            else
            {
                // The source is created before CreateFeedAsync and handed to it, and BroadcastFeed
                // waits on it; a later StartGroupcast reuses _CreatedHotspot instead of creating
                // another feed.
                _ServerCreatedFeed = new TaskCompletionSource<object>();

                ExceptionSupport.DieOnException(ActionUtility.CreateFeedAsync(null, null, _ServerCreatedFeed).ContinueWith(task =>
                {
                    _CreatedHotspot = task.Result;
                    BroadcastFeed(_CreatedHotspot, Locked, IsCreateOfficialNearby);
                }));
            }
        }

        private bool IsDefaultPictureChanged;
        private bool IsBraodcastExistingFeed;

        #endregion

        #region Localizable Strings

        public string LocalizedProtectPIN { get { return Vernacular.Catalog.GetString("Protect with pin", "https://translations.example/translation/2014_June_V1/GroupcastHtmlProvider_242.jpg"); } }
        public string LocalizedProtectPinDes { get { return Vernacular.Catalog.GetString("Switch on to make your nearby chat private", null); } }
        public string LocalizedChangeGroupPhoto { get { return Vernacular.Catalog.GetString("Change Chat Photo", "https://translations.example/translation/2014_June_V1/GroupcastHtmlProvider_248.jpg"); } }
        public string LocalizedDuration { get { return Vernacular.Catalog.GetString("Duration", "https://translations.example/translation/2014_June_V1/GroupcastHtmlProvider_260.jpg"); } }
        public string LocalizedDurationDesc { get { return Vernacular.Catalog.GetString("Set how long your nearby chat will be broadcasted", "https://translations.example/translation/2014_June_V1/GroupcastHtmlProvider_260.jpg"); } }

        public string LoclaizedSetChatName { get { return Vernacular.Catalog.GetString("Set Chat Name"); } }

        public string LocalizedTryAgain { get { return Vernacular.Catalog.GetString("Try again"); } }

        public string LocalizedOops { get { return Vernacular.Catalog.GetString("Uh Oh"); } }

        public string LocalizedUnableStartHotspot { get { return Vernacular.Catalog.GetString("You were unable to broadcast this chat nearby."); } }
        public string LocalizedSetFeedPicture { get { return Vernacular.Catalog.GetString("Set chat picture", null); } }
        public string LocalizedCancel { get { return Vernacular.Catalog.GetString("Cancel", null); } }
        public string LocalizedCreate { get { return Vernacular.Catalog.GetString("Create", null); } }
        public string LocalizedNameCannotBeEmpty { get { return Vernacular.Catalog.GetString("The chat name cannot be empty!", null); } }
        public string LocalizedCannotSetChatName { get { return Vernacular.Catalog.GetString("Can't set chat name", null); } }
        #endregion
    }
}
