/*
 * Backs a feed's photo-settings screen: it loads the feed's pictures off the calling thread, keeps
 * the user's selection across reloads, and turns the selected pictures into Flickr uploads, a
 * Facebook hand-off, or external saves sent by mail as links. OnAttach registers a feed watcher
 * and starts the first load, and OnDetach removes that same watcher. Feed and Me are read from
 * storage once and cached. Sharing starts at SharePhotos, which checks write access and a
 * non-empty selection, asks the user for a service, then dispatches to the matching method.
 * Dialogs and screen callbacks go through the handler interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Model;
using Newtonsoft.Json.Linq;

namespace Core
{
	public partial class FeedSettingsPhotosViewModel : ViewModel
	{	
		/// <summary>
		/// Bound list of the feed's photos; ReloadPhotos replaces its Items wholesale rather than
		/// editing them in place.
		/// </summary>
		public readonly ViewModelList<FeedPhoto> Photos;
		readonly long _FeedId;
		/// <summary>
		/// A null lookup is not cached, so Feed queries storage again on the next read.
		/// </summary>
		Feed _Feed;
		Identity _Me;

		public FeedSettingsPhotosViewModel (long feedId)
		{
			_FeedId = feedId;
			Photos = new ViewModelList<FeedPhoto> ();
		}

		/// <summary>
		/// Computed anew on each read by scanning Photos, so labels and actions see the current
		/// selection; with nothing selected it is an empty list.
		/// </summary>
		public List<FeedPhoto> PicturesToUpload {
			get {
				return Photos.Items.FindAll (x => x.Selected == true);
			}
		}

		public Feed Feed {
			get { return _Feed ?? (_Feed = App.Shared.Storage.Locked (sc => sc.GetObjectById<Feed> (_FeedId))); }
		}

		public Identity Me {
			get { return _Me ?? (_Me = App.Shared.Storage.Locked (sc => sc.App.DefaultIdentity)); }
		}

		protected override void OnAttach ()
		{
			base.OnAttach ();
			// Registered before the first load, so a change arriving during that load still
			// triggers another reload.
			App.AppPipelineProvider.Instance.EventCoordinator.AddObjWatcherForFeed (_FeedId, ContentsChanged);
			ReloadPhotos ();
		}

		protected override void OnDetach ()
		{
			base.OnDetach ();
			// Removal matches the same method on this instance, so the watcher added in OnAttach
			// is the one removed.
			App.AppPipelineProvider.Instance.EventCoordinator.RemoveObjWatcherForFeed (_FeedId, ContentsChanged);
		}

		void ContentsChanged (object s, EventArgs e)
		{
			// Here rather than diff, we just reload all photos when new data comes in.
			ReloadPhotos ();
		}

		/// <summary>
		/// Loads on the thread pool, then copies the old selection onto the fresh objects by Id.
		/// For example, if photos 3 and 7 were selected and the reload returns 3, 5 and 8, only 3
		/// comes back selected.
		/// </summary>
		async void ReloadPhotos ()
		{
			List<FeedPhoto> all_photos = await Task.Run(GetAllPhotosWithSelect);

			// Read before Items is replaced, so it still reflects the selection on the old
			// objects.
			foreach(FeedPhoto picture in PicturesToUpload)
			{
				var photo = all_photos.Find(x => x.Id == picture.Id);
				if(photo != null) photo.Selected = true;
			}

			Photos.Items = all_photos;
		}

		public string LocalizedNoPhoto {
			get { return Vernacular.Catalog.GetString ("No photos!", "https://screenshots.example/translation/2014_June_V1/FeedSettingsHtmlProvider_290.jpg"); }
		}

		public string LocalizedSharePhoto {
			get { return Vernacular.Catalog.GetString ("Let's share some photos in this chatroom!", "https://screenshots.example/translation/2014_June_V1/FeedSettingsHtmlProvider_296.jpg"); }
		}

		public string LocalizedCancel {
			get { return Vernacular.Catalog.GetString ("Cancel"); }
		}

		public string LocalizedUpload {
			get 
			{
				// With 2 photos selected this yields "Upload (2)"; with none, the plain "Upload".
				if(PicturesToUpload.Count > 0)
					return Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("Upload ({0})", "{0} is the count of the photo selected"), PicturesToUpload.Count);
				else
					return Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("Upload"));
			}
		}

		public string LocalizedSave {
			get 
			{
				if(PicturesToUpload.Count > 0)
					return Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("Save ({0})", "{0} is the count of the photo selected"), PicturesToUpload.Count);
				else
					return Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("Save"));
			}
		}

		public string LocalizedClose {
			get { return Vernacular.Catalog.GetString ("Close"); }
		}

		public bool HasOwnedIdentity {
			get {
				var cached = Feed;
				if (cached == null)
					return false;
				// Re-reads the feed by its key instead of using the cached object, so a later
				// change in write access is seen.
				var feed = App.Shared.Storage.Locked (sc => sc.GetObjectByKey<Feed> (cached.Identifier));
				if (feed == null)
					return false;
				return feed.HasWriteAccess;
			}
		}

		/// <summary>
		/// Returns true when it has shown the alert, telling the caller to stop.
		/// </summary>
		public bool AlertForNoAccess(IFeedSettingsPhotosHandler ctx)
		{
			if (!HasOwnedIdentity) {
				ExceptionSupport.DieOnException(PlatformTasks.AlertDialog(ctx, 
					Vernacular.Catalog.GetString ("Chat not available"),
					Vernacular.Catalog.GetString ("Sorry, you are no longer in this chat and can't send messages. Ask one of the members of the chat room to re-add you"),
					"Shared/Dialog/chat_not_available.png"));
				return true;
			}
			return false;
		}

		public async void SharePhotosToFacebook(IFeedSettingsPhotosHandler ctx)
		{
			bool has_credentials = await SharedFacebookUtil.ShouldRefreshAccessToken();
			// The handler call is dispatched through DispatchAdapter only after the token check
			// has completed.
			new DispatchAdapter().Invoke(() => ctx.SharePhotosToFacebook());
		}

		public async Task SharePhotosToFlickr(IFeedSettingsPhotosHandler ctx)
		{
			bool has_credentials = await PhotoStorage.SharedFlickrUtil.ShouldRefreshCredentials();

			new DispatchAdapter().Invoke(() => {
				// When the check returns true, the handler is asked to connect first; otherwise
				// the upload flow in ConnectedFlickr starts at once.
				if(has_credentials)
					ctx.ConnectFlickr();
				else
					ConnectedFlickr(ctx);
			});
		}

		public void ConnectedFlickr(IFeedSettingsPhotosHandler ctx)
		{
			string titlePublic = Vernacular.Catalog.GetString("Public");
			string titleFriends = Vernacular.Catalog.GetString("Friends");
			string titleFamily = Vernacular.Catalog.GetString("Family");
			string titleOnlyYou = Vernacular.Catalog.GetString("Only You");
			
			string [] useOptions = { titlePublic, titleFriends, titleFamily, titleOnlyYou };
			
			Task<int> r = PlatformTasks.OptionsSelection (ctx, 
				Vernacular.Catalog.GetString ("Privacy Settings", "https://screenshots.example/translation/2014_June_V1/FeedSettingsHtmlProvider_1096.jpg"), 
				useOptions);
			
			// Runs only if the selection completed; the index maps back into useOptions, and the
			// chosen string is compared with the localized titles, falling back to OnlyYou.
			ExceptionSupport.DieOnException(r.ContinueWith (t => {
				var index = t.Result;
				var option = useOptions[index];
				
				PhotoStorage.SharedFlickrUtil.Permission perms = PhotoStorage.SharedFlickrUtil.Permission.OnlyYou;
				if(option == titlePublic)
					perms = PhotoStorage.SharedFlickrUtil.Permission.Public;
				else if(option == titleFamily)
					perms = PhotoStorage.SharedFlickrUtil.Permission.Family;
				else if(option == titleFriends)
					perms = PhotoStorage.SharedFlickrUtil.Permission.Friends;
				else if(option == titleOnlyYou)
					perms = PhotoStorage.SharedFlickrUtil.Permission.OnlyYou;
				
				Task.Run(async () => {
					List<string> all_urls = new List<string>();
					// Reports are "kind|value" strings. Any report other than "complete" adds its
					// value to all_urls as an uploaded photo URL. The final "complete|set" report
					// passes "set" and the collected URLs to AddPhotosToSet, then hands the album
					// URL to the handler.
					Progress<string> progressReporter = new Progress<string> (async progressUpdate => {
						string [] parts = progressUpdate.Split('|');
						if(parts[0] == "complete")
						{
							var title = Feed.Name;
							var description = FeedSharedUtils.SharingDescription(title);
							
							var photo_set = await PhotoStorage.SharedFlickrUtil.AddPhotosToSet(Feed.Name, description, parts[1], all_urls);
							new DispatchAdapter().Invoke(() => ctx.ShareAlbumUrl(photo_set.Url));
							return;
						}
						var url = parts[1];
						all_urls.Add(url);
					});

					// One completion source per photo, set when its upload task ends in any way,
					// so awaiting them all waits for every upload before the "complete" report.
					List<TaskCompletionSource<bool>> progress = new List<TaskCompletionSource<bool>>();
					
					foreach(FeedPhoto picture in PicturesToUpload)
					{
						var photo = (FeedSettingsPhotosViewModel.FeedPhoto)picture;
						
						// Each photo is copied to a uniquely named temporary .jpg in app storage,
						// and that copy is uploaded.
						string file_path = PhotoStorage.AttachmentInterface.DukeChatPicturesPath + photo.BlobPath;
						
						string name = AppUtils.SharedInstance.GetAppStoragePath (".tmp/" + Guid.NewGuid().ToString() + ".jpg");
						
						Utils.Copy (file_path, name);
						
						var task_source = new TaskCompletionSource<bool>();
						
						progress.Add(task_source);
						
						PhotoStorage.SharedFlickrUtil.UploadPhotoInBackground(progressReporter, name, perms, photo.Title, in_set: true).ContinueWith (upload => {
							task_source.SetResult(true);
						}, TaskScheduler.Default);
					}
					
					foreach(TaskCompletionSource<bool> tt in progress)
					{
						await tt.Task;
					}
					
					((IProgress<string>)progressReporter).Report("complete|set");
				});
			}, TaskContinuationOptions.OnlyOnRanToCompletion));
		}

		public void SharePhotos(IFeedSettingsPhotosHandler ctx)
		{
			if (AlertForNoAccess (ctx))
				return;

			if(PicturesToUpload.Count == 0)
			{
				string please_select_photos_to_share = Vernacular.Catalog.GetString ("Please select photos to share");
				PlatformTasks.Toast (ctx, please_select_photos_to_share, false);
				return;
			}

			string titleFlickr = Vernacular.Catalog.GetString ("Flickr", "Name of a photo sharing service owned by Yahoo!; https://screenshots.example/translation/2014_June_V1/FeedSettingsHtmlProvider_721.jpg");
			string titleFacebook = Vernacular.Catalog.GetString ("Facebook", "https://screenshots.example/translation/2014_June_V1/FeedSettingsHtmlProvider_722.jpg");
			
			string [] flickr_only_options = new string [] { titleFlickr };
			string [] flickr_facebook_options =new string [] { titleFlickr, titleFacebook };
			
			// Facebook is offered only outside China; there the list holds Flickr alone.
			string [] useOptions = flickr_only_options;
			if(!PlatformUtils.IsChina)
				useOptions = flickr_facebook_options;
			
			Task<int> r = PlatformTasks.OptionsSelection (ctx, Vernacular.Catalog.GetString ("Perform action"), useOptions);
			
			ExceptionSupport.DieOnException(r.ContinueWith ( t => {
				
				var index = t.Result;
				var option = useOptions[index];
				if(option == titleFlickr)
					SharePhotosToFlickr(ctx);
				else if(option == titleFacebook)
					SharePhotosToFacebook(ctx);
			}, TaskContinuationOptions.OnlyOnRanToCompletion));
		}

		/// <summary>
		/// Saves the selected photos one at a time, reads the ".url" field of each returned JSON
		/// object, and opens a mail whose body lists the URLs separated by blank lines.
		/// </summary>
		public async void SavePhotos(Html.IContextProvider ctx)
		{
			List<string> savedPhotos = new List<string>();
			foreach(FeedPhoto photo in PicturesToUpload)
			{
				var photo_url = await PhotoStorage.AttachmentInterface.SharedInstance.SaveMediaToExterior(ctx, photo.BlobPath) as JObject;
				string url = ((string)photo_url[".url"]);
				savedPhotos.Add(url);
			}
			PlatformTasks.SendMail(ctx, string.Join("\n\n", savedPhotos), "", "", "");
		}

		List<FeedPhoto> GetAllPhotosWithSelect ()
		{
			// Runs on a worker thread from ReloadPhotos and holds the storage lock for the whole
			// read.
			lock (App.Shared.Storage) {			
				var photos = App.Shared.Storage.App.PicturesForFeed<FeedPhoto>(_FeedId).ToList<FeedPhoto>();
				// Each photo's file is its full-size blob's.
				foreach (var photo in photos)
					if (photo.FullSizeHash != null)
						photo.BlobPath = GarteviaBlobProcessor.LocalPathForBlob(photo.FullSizeHash);
				// Photos without a FullSizeHash keep whatever BlobPath they already had.
				return photos;
			}
		}

		public partial class FeedPhoto : Core.FeedContentViewModel.FeedItemParameters
		{
			/// <summary>
			/// Toggled by the screen; ReloadPhotos copies it onto reloaded objects.
			/// </summary>
			public bool Selected;
			/// <summary>
			/// Appended to the pictures path for Flickr uploads, and passed unchanged to the
			/// external save.
			/// </summary>
			public string BlobPath;
			public FeedPhoto(){

			}
		}

		/// <summary>
		/// Callbacks the view model uses to reach the screen; it also serves as the context for
		/// platform dialogs and toasts.
		/// </summary>
		public interface IFeedSettingsPhotosHandler : Core.Html.IContextProvider
		{
			void SharePhotosToFacebook();
			void ConnectFlickr();
			void ShareAlbumUrl(string url);
			void SavePicturesToDevice(List<FeedPhoto> pictures);
		}
	}
}
