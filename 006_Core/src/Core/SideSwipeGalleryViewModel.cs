/*
 * A view model for a swipeable picture gallery of a single feed. The constructor loads the feed's
 * pictures from storage and picks the starting index, and CurrentIndex then drives CurrentPicture,
 * Title and every menu action. While attached, a feed watcher calls ContentsChanged, which swaps
 * in pictures whose like or comment counts changed and asks the view to reload. Like, unlike,
 * share, delete and edit each re-read the current picture's DbObj from storage, then show a
 * platform dialog or schedule messages. Storage reads happen either inside lock
 * (App.Shared.Storage) or through Storage.Locked.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Xamarin;
using Newtonsoft.Json;

using Gartevia;
using Core.App;
using Core.Html;
using Core.Messaging;
using Core.Model;
using System.Linq;

namespace Core
{
  public partial class SideSwipeGalleryViewModel : ViewModel
  {
    /// <summary>
    /// Identifies the feed for loading pictures, for the lazy Feed lookup and for registering and
    /// removing the watcher.
    /// </summary>
    readonly long _FeedId;
    /// <summary>
    /// Cache for the Feed property; it stays null until first read.
    /// </summary>
    Feed _Feed;
    /// <summary>
    /// Index into Pictures.Items used by CurrentPicture and Title; it must be a valid index before
    /// either is read.
    /// </summary>
    public int CurrentIndex;
    public readonly ViewModelList<PictureItemParameters> Pictures;
    /// <summary>
    /// Holds the context weakly so this view model does not keep it alive; Target can become null
    /// once the context is collected.
    /// </summary>
    SafeWeakReference _ContextReference;
    /// <summary>
    /// Default identity read at construction; its Id is the key looked up in each picture's Likes
    /// dictionary.
    /// </summary>
    Identity _Me;

    /// <summary>
    /// Treats two pictures as equal only when Id, LikeCount and CommentCount all match, so Except
    /// in ContentsChanged yields pictures whose counts changed.
    /// </summary>
    class PictureItemEqualityComparer : IEqualityComparer<PictureItemParameters>
    {
      public bool Equals (PictureItemParameters a, PictureItemParameters b)
      {
        return (a.Id == b.Id && a.LikeCount == b.LikeCount && a.CommentCount == b.CommentCount);
      }

      public int GetHashCode (PictureItemParameters p)
      {
        return p.ToString ().GetHashCode ();
      }
    }

    /// <summary>
    /// Reads the pictures and the default identity in one locked block, then selects the picture
    /// whose Id matches selectedPictureId.
    /// </summary>
    public SideSwipeGalleryViewModel (IContextProvider ctx, long feedId, long selectedPictureId)
    {
      _ContextReference = new SafeWeakReference (ctx);
      _FeedId = feedId;

      Pictures = new ViewModelList<PictureItemParameters> ();

      lock (App.Shared.Storage) {
        Pictures.Items = App.Shared.Storage.App.PicturesForFeed<PictureItemParameters> (_FeedId).ToList ();
        _Me = App.Shared.Storage.App.DefaultIdentity;
      }

      // With 5 pictures and no Id match, FindIndex returns -1 and the fallback picks index 4, the
      // last picture; an empty list leaves CurrentIndex at -1.
      CurrentIndex = Pictures.Items.FindIndex (p => p.Id == selectedPictureId);
      if (CurrentIndex < 0) {
        CurrentIndex = Pictures.Items.Count - 1;
      }
    }

    /// <summary>
    /// Typed view of the weakly held context; it is null when the target was collected or does not
    /// implement ISideSwipeGalleryUpdatesHandler.
    /// </summary>
    ISideSwipeGalleryUpdatesHandler _Context {
      get { return _ContextReference.Target as ISideSwipeGalleryUpdatesHandler; }
    }

    /// <summary>
    /// Loads the feed from storage on first access; a null result is not cached, so a later access
    /// looks it up again.
    /// </summary>
    public Feed Feed {
      get {
        return _Feed ?? (_Feed = App.Shared.Storage.Locked (sc => sc.GetObjectById<Feed> (_FeedId)));
      }
    }

    /// <summary>
    /// Registers ContentsChanged for this feed; OnDetach removes the same delegate, so the two
    /// calls must stay paired.
    /// </summary>
    protected override void OnAttach ()
    {
      base.OnAttach ();
      AppPipelineProvider.Instance.EventCoordinator.AddObjWatcherForFeed (_FeedId, ContentsChanged);
    }

    protected override void OnDetach ()
    {
      base.OnDetach ();
      AppPipelineProvider.Instance.EventCoordinator.RemoveObjWatcherForFeed (_FeedId, ContentsChanged);
    }

    /// <summary>
    /// Rebuilds the picture list from storage and compares it with the current items; a matching
    /// item is replaced in place by Id, so the list order and CurrentIndex stay the same.
    /// </summary>
    public void ContentsChanged (object s, EventArgs e)
    {
      bool reload = false;

      List<PictureItemParameters> refreshedPictures = new List<PictureItemParameters> ();

      lock (App.Shared.Storage) {
        refreshedPictures = App.Shared.Storage.App.PicturesForFeed<PictureItemParameters> (_FeedId).ToList () as System.Collections.Generic.List<PictureItemParameters>;
      }
        
      // Keeps the refreshed pictures that have no equal item in the current list by Id and both
      // counts, i.e. changed or new entries.
      var diff = refreshedPictures.Except (Pictures.Items, new PictureItemEqualityComparer ()).ToList ();

      // Only pictures whose Id is already in the list are replaced; new Ids are not added, and the
      // view reloads only if at least one replacement happened.
      foreach (var update in diff) {
        int idx = Pictures.Items.FindIndex (x => x.Id == update.Id);
        if (idx >= 0) {
          Pictures.Items [idx] = update;
          reload = true;
        }
      }
      if (reload) {
        (_ContextReference.Target as ISideSwipeGalleryUpdatesHandler).ReloadGalleryViews ();
      }
    }

    #region Like
    /// <summary>
    /// True only when the picture's Likes map has an entry for the default identity with a positive
    /// value.
    /// </summary>
    bool DidILikePicture (PictureItemParameters picture)
    {
      Dictionary<long,long> likes = picture.Likes;
      if (likes.ContainsKey (_Me.Id) && likes [_Me.Id] > 0) {
        return true;
      }
      return false;
    }

    public enum LikeStatus
    {
      NoLiked,
      ILiked,
      OthersLiked,
    }

    public LikeStatus GetLikeStatusForPicObj (PictureItemParameters picture)
    {
      bool iliked = DidILikePicture (picture);
      if (iliked) {
        return LikeStatus.ILiked;
      }
      else if (picture.LikeCount == 0) {
        return LikeStatus.NoLiked;
      }
      else {
        return LikeStatus.OthersLiked;
      }
    }
    #endregion Like

    /// <summary>
    /// Records the "Save" event, then hands back the task for the current picture's full-size blob
    /// path.
    /// </summary>
    public Task<string> GetBlobPathToSave ()
    {
      GA.TrackEvent (GA.Category.UI, GA.Action.GalleryMenu, "Save");
      return GetCurrentPictureFullSizeBlobPath ();
    }

    public void AlertDialogCannotSavePicture ()
    {
      PlatformTasks.AlertDialog (_Context,
        Vernacular.Catalog.GetString ("Couldn't save pictures"),
        Vernacular.Catalog.GetString ("Sorry, there was an error saving this picture to your device."))
      .DieOnException ();
    }

    /// <summary>
    /// Reads the picture id before any await; when toShare is null it is filled from the blob path,
    /// and an empty or null path ends the method without showing a menu.
    /// </summary>
    public async void ShareCurrentPicture (string toShare = null, string forcedBlobPath = null)
    {
      GA.TrackEvent (GA.Category.UI, GA.Action.GalleryMenu, "Share");

      var objId = CurrentPicture.Id;

      if (toShare == null) {
        toShare = await GetCurrentPictureFullSizeBlobPath ();
      }

      if (!String.IsNullOrEmpty (toShare)) {
        var toShareObj = CurrentPicture;
        string[] options = new string[] {
          LocalizedShareToChat,
          LocalizedOpenIn,
        };
        string[] icons = {
          "Shared/Dialog/share.png",
          "Shared/Dialog/openwith.png",
        };

        // The option order sets the returned index: 0 is share to chat and 1 is open in.
        var t = PlatformTasks.OptionsSelection (_Context,
          LocalizedPhtoActions,
          options,
          "Shared/Dialog/question.png",
          icons);

        // Runs only when the selection task completes successfully, and on the scheduler captured
        // from the current synchronization context; choice 0 reloads the DbObj by the saved id
        // before prompting to share.
        t.ContinueWith ((task) => {
          if (task.Result == 0) {
            DbObj obj = App.Shared.Storage.Locked (sc => sc.GetObjectById<DbObj> (objId));
            _Context.PromptShareToGroup (obj, toShare);
          }
          else if (task.Result == 1) {
            _Context.PromptOpenPictureWith (toShareObj, toShare);
          }
        }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext ()).DieOnException ();
      }
    }

    public void AlertDialogCannotCopyPicture ()
    {
      PlatformTasks.AlertDialog (_Context,
        Vernacular.Catalog.GetString ("Uh Oh"),
        Vernacular.Catalog.GetString ("Please wait until the picture has downloaded"))
      .DieOnException ();
    }

    /// <summary>
    /// Returns true after alerting when the picture's DbObj is missing, or is marked deleted while
    /// allowRemoteDelete is false; callers use the result to stop their action.
    /// </summary>
    public bool AlertCurrentPictureDeleted (IContextProvider ctx, bool allowRemoteDelete = false)
    {
      DbObj obj = App.Shared.Storage.Locked (sc => sc.GetObjectById<DbObj> (CurrentPicture.Id));
      if (obj == null || (!allowRemoteDelete && obj.Deleted)) {
        PlatformTasks.AlertDialog (ctx, string.Empty, Vernacular.Catalog.GetString ("This picture has been deleted.")).IgnoreExceptions ();
        return true;
      }
      return false;
    }

    /// <summary>
    /// Schedules a like of 1 for the current picture and returns a completed task: true if
    /// scheduling did not throw, false if it did, and faulted if the storage lookup threw.
    /// </summary>
    public Task<bool> LikeCurrentPicture ()
    {
      TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool> ();

      try {

        DbObj obj;
        lock (App.Shared.Storage) {
          obj = App.Shared.Storage.GetObjectById<DbObj> (CurrentPicture.Id);
        }

        try {
          Pipeline.SharedInstance.Client.MessageSender.ScheduleMessage (
            new LikeSender (App.Shared.Storage.Locked (sc => sc.GetObjectById<Feed> (obj.FeedId)), obj, false, 1), false);
          tcs.SetResult (true);
        }
        catch (Exception e) {
          Logger.WriteLine ("Like fail: {0}", e);
          tcs.SetResult (false);
        }
        return tcs.Task;
      }
      catch (Exception e) {
        tcs.TrySetException (e);
        return tcs.Task;
      }
    }

    public async void UnlikeCurrentPicture ()
    {
      DbObj obj;
      lock (App.Shared.Storage) {
        obj = App.Shared.Storage.GetObjectById<DbObj> (CurrentPicture.Id);
      }

      bool foundmylike = false;
      var likes = obj.Likes;
      // Any nonzero entry for my identity counts as a like here, unlike DidILikePicture, which
      // needs a positive value.
      if (likes.ContainsKey (_Me.Id) && likes [_Me.Id] != 0) {
        foundmylike = true;
      }

      if (!foundmylike) {
        return;
      }

      string confirmString = Vernacular.Catalog.GetString ("Unlike this picture?");
      string bodyString = Vernacular.Catalog.GetString ("Remove all the <3s you sent for this picture?");
      string cancelString = Vernacular.Catalog.GetString ("Cancel");
      string okayString = Vernacular.Catalog.GetString ("Unlike", "An action, meaning remove any 'likes' added to a post.");

      try {
        // Exceptions from the confirmation dialog are caught and ignored, so a failed dialog sends
        // nothing.
        var doitp = (await PlatformTasks.ConfirmationDialog (_ContextReference.Target as IContextProvider, confirmString, bodyString, cancelString, okayString, true));

        if (doitp) {
          SendUnlikesForPicture ();
        }
      }
      catch {
      }
    }

    /// <summary>
    /// Requires a MessageId, since that message's TypedId builds the like key for the delete
    /// request.
    /// </summary>
    void SendUnlikesForPicture ()
    {
      DbObj obj;
      lock (App.Shared.Storage) {
        obj = App.Shared.Storage.GetObjectById<DbObj> (CurrentPicture.Id);
      }
      if (!obj.MessageId.HasValue) {
        Logger.WriteLine ("message doesnt have a unique id");
        return;
      }
      var likes = obj.Likes;
      if (likes.ContainsKey (_Me.Id)) {
        var msg = App.Shared.Storage.Locked (sc => sc.GetObjectById<MMessage> (obj.MessageId.Value));
        // When AggregateLikeCount is 0 the like message is removed with a delete request;
        // otherwise a LikeSender carries the negated LikeCount, so a count of 3 is sent as -3.
        if (obj.AggregateLikeCount == 0) {
          LDFeed f = App.Shared.Storage.Locked (sc => sc.GetObjectById<Feed> (obj.FeedId)).DecodedFeed;

          GarteviaMessageSender s = Pipeline.SharedInstance.Client.MessageSender;
          LDDeleteMessageRequest r = new LDDeleteMessageRequest ();

          r.Feed = f;
          r.Id = LikeSender.MakeLikeKey (msg.TypedId, AppSupport.Shared.MyAccount);

          s.SendDelete (r).IgnoreExceptions ();
        }
        else {
          LDFeed f = App.Shared.Storage.Locked (sc => sc.GetObjectById<Feed> (obj.FeedId)).DecodedFeed;
          Pipeline.SharedInstance.Client.MessageSender.ScheduleMessage (new LikeSender (App.Shared.Storage.Locked (sc => sc.GetObjectById<Feed> (obj.FeedId)), obj, false, (int)-obj.LikeCount), false).IgnoreExceptions ();
        }
      }
    }

    /// <summary>
    /// After confirmation, sends the delete for the current picture and closes the gallery without
    /// waiting for the send to finish.
    /// </summary>
    public async void DeleteCurrentPicture ()
    {
      GA.TrackEvent (GA.Category.UI, GA.Action.GalleryMenu, "Delete");

      string confirmString = Vernacular.Catalog.GetString ("Confirm Deletion");
      string bodyString = Vernacular.Catalog.GetString ("This will delete the photo from the device of everyone in the chat.", "https://translations.example/translation/2014_June_V1/SideSwipeGalleryActivity_525.jpg");
      string cancelString = Vernacular.Catalog.GetString ("Cancel");
      string okayString = Vernacular.Catalog.GetString ("Delete");

      try {
        var doitp = (await PlatformTasks.ConfirmationDialog (_Context, confirmString, bodyString, cancelString, okayString, true));

        if (doitp) {
          DbObj obj = App.Shared.Storage.Locked (sc => sc.GetObjectById<DbObj> (CurrentPicture.Id));
          Sendable.SendDeleteToFeed (obj).IgnoreExceptions ();
          _Context.FinishSwipeGallery ();
        }
      }
      catch {
      }
    }

    /// <summary>
    /// Shows a two-option menu: selection 0 starts editing and 1 makes a sticker, each recorded
    /// under its own category.
    /// </summary>
    public async void EditCurrentPicture ()
    {
      GA.TrackEvent (GA.Category.UI, GA.Action.GalleryMenu, "Edit");

      string editString = Vernacular.Catalog.GetString ("Edit", "To edit a picture. ; https://translations.example/translation/2014_June_V1/FeedHtmlProvider_1213.jpg");
      string stickerString = Vernacular.Catalog.GetString ("Make Sticker", "Make a sticker of this picture ; https://translations.example/translation/2014_June_V1/FeedHtmlProvider_1219.jpg");
      string menuTitle = Vernacular.Catalog.GetString ("Available Photo Actions");

      string[] options = new string[] {
        editString,
        stickerString,
      };
      string[] icons = {
        "Shared/Dialog/edit.png",
        "Shared/Dialog/makesticker.png",
      };

      try {
        var selection = (await PlatformTasks.OptionsSelection (_Context, menuTitle, options, "Shared/Dialog/question.png", icons));
        if (selection == 0) {
          GA.TrackEvent (GA.Category.EditPicture, GA.Action.EditPictureFromGallery, null);
          _Context.EditCurrentPicture ();
        }
        else if (selection == 1) {
          GA.TrackEvent (GA.Category.MakeSticker, GA.Action.MakeStickerFromGallery, null);
          _Context.MakeCurrentPictureSticker ();
        }
      }
      catch {
      }
    }

    /// <summary>
    /// Shows a "chat not available" alert and returns true when the feed is missing or lacks write
    /// access.
    /// </summary>
    public bool AlertForNoAccess (IContextProvider ctx)
    {
      if (!HasOwnedIdentity) {
        PlatformTasks.AlertDialog (ctx,
          Vernacular.Catalog.GetString ("Chat not available", 
            "Error message title. ; https://translations.example/translation/2014_June_V1/FeedHtmlProvider_268.jpg"),
          Vernacular.Catalog.GetString ("Sorry, you are no longer in this chat and can't send messages. Ask one of the members of the chat room to re-add you",
            "https://translations.example/translation/2014_June_V1/FeedHtmlProvider_268_2.jpg"),
          "Shared/Dialog/chat_not_available.png")
          .DieOnException ();
        return true;
      }
      return false;
    }

    #region UI properties

    /// <summary>
    /// False when the feed cannot be loaded; otherwise it mirrors the feed's write access.
    /// </summary>
    public bool HasOwnedIdentity {
      get {
        var parent = Feed;
        if (parent == null) {
          return false;
        }
        return parent.HasWriteAccess;
      }
    }

    /// <summary>
    /// Indexes Items directly, so a CurrentIndex outside 0 to Count - 1 throws.
    /// </summary>
    public PictureItemParameters CurrentPicture {
      get { return Pictures.Items [CurrentIndex]; }
    }

    #region Labels

    /// <summary>
    /// One-based position over the total, so index 2 of 5 pictures shows "3 / 5".
    /// </summary>
    public string Title {
      get { return string.Format ("{0} / {1}", CurrentIndex + 1, Pictures.Items.Count); }
    }

    public string LocalizedShareToChat {
      get { return Vernacular.Catalog.GetString ("Share to Chat", "https://translations.example/translation/2014_June_V1.1/SideSwipeGalleryViewController_763.jpg"); }
    }

    public string LocalizedOpenIn {
      get { return Vernacular.Catalog.GetString ("Open in...", "https://translations.example/translation/2014_June_V1.1/SideSwipeGalleryViewController_764.jpg"); }
    }

    public string LocalizedPhtoActions {
      get { return Vernacular.Catalog.GetString ("Available Photo Actions"); }
    }

    public string LocalizedSavedPhotoToDevice {
      get { return Vernacular.Catalog.GetString ("Saved picture to device.", "https://translations.example/translation/2014_June_V1/SideSwipeGalleryActivity_277.jpg"); }
    }

    #endregion

    #endregion
  }
}
