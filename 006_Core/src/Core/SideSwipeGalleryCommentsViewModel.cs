/*
 * Backs the comment pane for a picture in a side-swiped gallery. The view model wraps a
 * GalleryCommentsViewModelList, which loads the picture's feed item and its comments from
 * Shared.Storage and reloads both whenever objects in that feed change while it is attached. The
 * outer class reads PictureObj from that list to send comments, likes, like removals and comment
 * deletions through the message pipeline. It also raises toasts and dialogs through PlatformTasks
 * for a missing chat, a deleted picture or lost write access. Only CheckChatExist tests PictureObj
 * for null, because each reload replaces it, so callers run that check before the other actions.
 */
using System;
using System.Collections.Generic;
using Core.Model;
using Core.Html;
using Core.App;
using System.Threading;
using System.Threading.Tasks;
using Core.Messaging;
using Gartevia;
using System.Text;

namespace Core
{
	public class SideSwipeGalleryCommentsViewModel : ViewModel
	{
		/// <summary>
		/// This list is the single source of PictureObj for every action below. It is registered as
		/// a child view model in the constructor.
		/// </summary>
		public GalleryCommentsViewModelList _GalleryComents;

		/// <summary>
		/// The default identity is read once at construction and is later used to find the user's
		/// own entry in a picture's Likes.
		/// </summary>
		private Core.Model.Identity _Me;

		public SideSwipeGalleryCommentsViewModel (long pictureId)
		{
			_GalleryComents = new GalleryCommentsViewModelList (pictureId);
			_Me = Shared.Storage.Locked (sc => sc.App.DefaultIdentity);
			RegisterViewModel (_GalleryComents);
		}

		public FeedContentViewModel.FeedItemParameters PictureObj{ get { return _GalleryComents.PictureObj; } }


		/// <summary>
		/// Returns false after a toast when the list holds no picture, so callers can stop before
		/// touching PictureObj.
		/// </summary>
		public bool CheckChatExist (IContextProvider ctx)
		{
			if (_GalleryComents.PictureObj == null) {
				string msg = Vernacular.Catalog.GetString ("Chat not found!",
					             "This chat cannot be found in our system... maybe it doesn't exist anymore");
				PlatformTasks.Toast (ctx, msg);
				return false;
			}
			return true;
		}

		public bool AlertPictureDeleted (IContextProvider ctx)
		{
			if (_GalleryComents.PictureObj.Deleted) {
				// The alert is fire-and-forget, and its failures are ignored.
				PlatformTasks.AlertDialog (ctx, string.Empty, Vernacular.Catalog.GetString ("This picture has been deleted.")).IgnoreExceptions ();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Because this is async void, a failure in SendToFeedAsync cannot be caught by the caller.
		/// The analytics event is tracked before the MessageId check, so attempts that are aborted
		/// are still counted.
		/// </summary>
		public async void SendComment (string text)
		{
			GA.TrackEvent (GA.Category.UI, GA.Action.PictureCommented);
			long feedId = _GalleryComents.PictureObj.FeedId;
			var obj = _GalleryComents.PictureObj.MessageId;

			if (obj == null) {
				Logger.WriteLine ("message doesnt have a unique id");
				return;
			}

			// The comment refers to the picture through the encoded TypedId of its stored message,
			// which is looked up inside the storage lock.
			byte[] referenceId = Shared.Storage.Locked (sc => sc.GetObjectById<MMessage> (_GalleryComents.PictureObj.MessageId.Value).TypedId.Encoded);
			Console.WriteLine ("send image comment");
			var comment = Sendable<ICommentObj>.Create ();
			comment.Obj.ReferenceId = referenceId;
			comment.Obj.Text = text;
			await comment.SendToFeedAsync (feedId);
		}

		/// <summary>
		/// Nothing in this method is awaited. The picture is reloaded from storage by Id and a
		/// LikeSender is queued, so it returns as soon as the like is scheduled.
		/// </summary>
		public async void OnLike ()
		{
			if (_GalleryComents.PictureObj.MessageId == null) {
				Logger.WriteLine ("message doesnt have a unique id");
				return;
			}

			DbObj obj;
			lock (Shared.Storage) {
				obj = Shared.Storage.GetObjectById<DbObj> (_GalleryComents.PictureObj.Id);
			}

			Pipeline.SharedInstance.Client.MessageSender.ScheduleMessage (
				new LikeSender (Shared.Storage.Locked (sc => sc.GetObjectById<Feed>(obj.FeedId)), obj, false, 1), false);
		}


		/// <summary>
		/// Returns the user's choice whether or not the unlike succeeded, because any exception
		/// from sending is swallowed.
		/// </summary>
		public async Task<bool> PromptUnlikePicture (IContextProvider ctx)
		{
			var options = new [] {
				Vernacular.Catalog.GetString ("Unlike this picture?"),
				Vernacular.Catalog.GetString ("Remove all the <3s you sent for this picture?"),
				Vernacular.Catalog.GetString ("Cancel"),
				Vernacular.Catalog.GetString ("Unlike", "An action, meaning remove any 'likes' added to a post.")
			};

			var answer = await PlatformTasks.ConfirmationDialog (ctx, options [0], options [1], options [2], options [3]);
			if (answer) {
				try {
					await SendUnlikesForPicture ();
				} catch {
				}
			}

			return answer;
		}

		/// <summary>
		/// Reloads the picture's DbObj and sends one delete request for the like key built from the
		/// message TypedId and the current account. The request is sent only if the user's identity
		/// appears in Likes.
		/// </summary>
		private async Task SendUnlikesForPicture()
		{
			DbObj obj;
			lock (Shared.Storage) {
				obj = Shared.Storage.GetObjectById<DbObj> (_GalleryComents.PictureObj.Id);
			}

			if (obj.MessageId == null) {
				Logger.WriteLine ("message doesnt have a unique id");
				return;
			}
			var originalLikes = obj.Likes;

			if (originalLikes.ContainsKey (_Me.Id)) {
				var message = Shared.Storage.Locked (sc => sc.GetObjectById<MMessage> (obj.MessageId.Value));
				await Pipeline.SharedInstance.Client.MessageSender.SendDelete (new LDDeleteMessageRequest {
					Feed = Shared.Storage.Locked (sc => sc.GetObjectById<Feed> (obj.FeedId)).DecodedFeed,
					Id = LikeSender.MakeLikeKey (message.TypedId, AppSupport.Shared.MyAccount),
				});
			}
		}
	

		/// <summary>
		/// The continuation runs on the caller's synchronization context and only when the
		/// selection task completed normally. A cancelled or faulted dialog therefore does nothing.
		/// </summary>
		public void PromptCommentActions(ISideSwipeGalleryCommentsViewContext ctx, FeedContentViewModel.FeedItemParameters comment)
		{
			var titleCopy = Vernacular.Catalog.GetString ("Copy", "i.e. Copy text to the clipboard. ; https://screens.example/translation/2014_June_V1/FeedHtmlProvider_1215.jpg");
			var titleDelete = Vernacular.Catalog.GetString ("Delete", "https://screens.example/translation/2014_June_V1/FeedHtmlProvider_1212.jpg");

			string copyIconPath = "Shared/Dialog/copy.png";
			string deleteIconPath = "Shared/Dialog/delete.png";
			string defaultIconPath = "Shared/Dialog/question.png";

			var options = new []{ titleCopy, titleDelete };
			var iconPaths = new string[]{ copyIconPath, deleteIconPath };

			var answerTask = PlatformTasks.OptionsSelection (ctx, Vernacular.Catalog.GetString ("Perform action"), options, defaultIconPath, iconPaths);
			answerTask.ContinueWith (t => {
				var answer = t.Result;
				// The answer is an index into options, and iconPaths uses the same order: 0 is
				// Copy and 1 is Delete.
				var titleAnswer = options[answer];
				if (titleAnswer == titleDelete) {
					GA.TrackEvent (GA.Category.UI, GA.Action.FeedObjOptionsSelected, "Delete");
					DeleteObjsFromFeed (ctx, new[]{ comment.Id});
					return;
				}
				if (titleAnswer == titleCopy) {
					GA.TrackEvent (GA.Category.UI, GA.Action.FeedObjOptionsSelected, "CopyTextToClipboard");
					// Copying to the clipboard is routed through DispatchAdapter rather than
					// called directly on ctx.
					new DispatchAdapter().Invoke(()=>{ctx.CopyTextToClipboard(comment.Text);});
					return;
				}
			}, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext ()).DieOnException();
		}

		/// <summary>
		/// Returns false when the feed is no longer in storage. Otherwise it returns the feed's
		/// HasWriteAccess flag.
		/// </summary>
		public bool HasOwnedIdentity {
			get { 
				var feed = Shared.Storage.Locked(sc => sc.GetObjectById<Feed>(PictureObj.FeedId));
				if (feed == null)
					return false;
				return feed.HasWriteAccess;
			}
		}

		/// <summary>
		/// Returns true after showing the alert, which tells callers to abort the action.
		/// </summary>
		public bool AlertForNoAccess(IContextProvider context)
		{
			if (!HasOwnedIdentity) {
				PlatformTasks.AlertDialog (context, Vernacular.Catalog.GetString ("Chat not available", "Error message title. ; https://screens.example/translation/2014_June_V1/FeedHtmlProvider_268.jpg"),
					Vernacular.Catalog.GetString ("Sorry, you are no longer in this chat and can't send messages. Ask one of the members of the chat room to re-add you", "https://screens.example/translation/2014_June_V1/FeedHtmlProvider_268_2.jpg"),
					"Shared/Dialog/chat_not_available.png").DieOnException ();
				return true;
			}
			return false;
		}

		/// <summary>
		/// The access check runs before the confirmation dialog, so a user without write access
		/// never sees the deletion prompt.
		/// </summary>
		private void DeleteObjsFromFeed(IContextProvider ctx, long[] objIds)
		{
			if(AlertForNoAccess(ctx))
				return;

			var iconPath = "Shared/Dialog/confirm_delete.png";
			PlatformTasks.ConfirmationDialog(ctx, Vernacular.Catalog.GetString("Confirm Deletion", "https://screens.example/translation/2014_June_V1/FeedHtmlProvider_1505.jpg"), 
				Vernacular.Catalog.GetString("Are you sure you want to delete this from everyone in the group?", "https://screens.example/translation/2014_June_V1/FeedHtmlProvider_1506.jpg" ),"Cancel", "OK", false, iconPath).ContinueWith (deleteTask => {
				// Each object is reloaded by id and its delete is sent without awaiting, with
				// failures ignored. The badge is awarded once per confirmed deletion.
				if (!deleteTask.IsCanceled && deleteTask.Result) {
					foreach (var objIdToDelete in objIds) {
						var obj = Shared.Storage.Locked (o => o.GetObjectById<DbObj> (objIdToDelete));
						Sendable.SendDeleteToFeed (obj).IgnoreExceptions ();
					}
					BadgeManager.Instance.TrySetBadgeAccomplished (BadgeManager.BadgeType.Destroyer);
				}
			}).DieOnException ();
		}

		public string LocalizedComments => Vernacular.Catalog.GetString ("Comments");

		public string LocalizedNoComments => Vernacular.Catalog.GetString ("No comments yet.");

		public string LocalizedLeaveCommentHere => Vernacular.Catalog.GetString ("Leave a comment here");

		public string LocalizedPictureHasBeenDeleted => Vernacular.Catalog.GetString ("Picture has been deleted");
	}



	/// <summary>
	/// Lists the comments whose parent is a given picture and keeps PictureObj in step with
	/// storage.
	/// </summary>
	public class GalleryCommentsViewModelList : ViewModelList<FeedContentViewModel.FeedItemParameters>	
	{
		public GalleryCommentsViewModelList (long parentId) : base (null)
		{
			_ParentId = parentId;
			// PictureObj and the feed id are read under the storage lock. The feed id stays fixed
			// so that watcher registration and removal match.
			lock (Shared.Storage) {
				PictureObj = Shared.Storage.App.GetObjAsType<FeedContentViewModel.FeedItemParameters> (_ParentId);
				_FeedId = PictureObj.FeedId;
			}
		}

		public FeedContentViewModel.FeedItemParameters PictureObj { get; private set; }

		protected override void OnAttach ()
		{
			base.OnAttach ();
			// OnDetach removes this watcher with the same feed id and handler, so feed changes
			// stop triggering reloads once the list is detached.
			AppPipelineProvider.Instance.EventCoordinator.AddObjWatcherForFeed (_FeedId, OnFeedChanged);
			UpdateComments ();
		}

		protected override void OnDetach ()
		{
			base.OnDetach ();
			AppPipelineProvider.Instance.EventCoordinator.RemoveObjWatcherForFeed (_FeedId, OnFeedChanged);
		}

		/// <summary>
		/// The storage query runs on the thread pool, and Items is assigned after the await. Every
		/// feed change starts a fresh reload.
		/// </summary>
		private async void UpdateComments ()
		{
			Items = await Task.Run(GetCommentsFromObjId);
		}

		private void OnFeedChanged (object sender, EventCoordinator.ObjChangedEventArgs e)
		{
			UpdateComments ();
		}

		private List<FeedContentViewModel.FeedItemParameters> GetCommentsFromObjId()
		{
			// Reloading PictureObj and its comments under one lock gives a consistent snapshot.
			// PictureObj can become null here if the picture is gone.
			lock (Shared.Storage) {
				PictureObj = Shared.Storage.App.GetObjAsType<FeedContentViewModel.FeedItemParameters> (_ParentId);
				return Shared.Storage.App.GetCommentsForParent<FeedContentViewModel.FeedItemParameters> (_ParentId);
			}
		}

		private readonly long _FeedId;
		private readonly long _ParentId;
	}
}
