/*
 * Drives the screen that broadcasts a new chat to nearby people, optionally protected by a PIN.
 * The constructor picks and stores a random default picture. StartGroupcast creates the feed once
 * and keeps it in _CreatedHotspot, so a later retry reuses it. BroadcastFeed then waits for the
 * server-side creation and starts the nearby broadcast. Failure or cancelling deletes the created
 * feed and clears the field, so the next start creates a fresh one.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Web;

using Core.AppModel;
using Core.Html;
using Core.Protocol;
using Vernacular;

namespace Core.Screens
{
	public class GroupcastHtmlProvider : SimpleHtmlProvider<GroupcastHtmlProvider.INativeBinding>
	{
		/// <summary>
		/// Holds the hash returned by SaveAndHashBlob, not image bytes; GetBlobPath and
		/// CreateFeedAsync take it as the blob key.
		/// </summary>
		public byte[] _FeedPicture;
		public string _FeedName;
		public string _DefaultFeedUrl;
		public bool _Locked;

		private Feed _CreatedHotspot;
        /// <summary>
        /// Set through the out parameter of CreateFeedAsync; BroadcastFeed waits on it. It is only
        /// assigned by StartGroupcast's creation path.
        /// </summary>
        private Task _ServerCreatedFeed;

		public GroupcastHtmlProvider(INativeBinding binding)
			: base("Groupcast", null)
		{
			Binding = new PlatformBinding<INativeBinding>(binding);

			_FeedPicture = null;
			_FeedName = Nearby.GpsBroadcaster.DefaultHotspotName;
			_Locked = false;

			// Next(5) yields 0 to 4, picking one of five bundled icons by file name.
			var r = new Random ();
			var rand = r.Next (5);

			_FeedPicture = AppSupport.Shared.SaveAndHashBlob(PlatformUtils.GetAssetStream("Shared/DefaultFeedIcons/" + rand + ".jpg"));
			// The chosen icon is saved, resized from its saved local path to 640 and saved again,
			// so the stored hash is that of the resized image.
			_FeedPicture = AppSupport.Shared.SaveAndHashBlob(PlatformUtils.ResizeImage (new Uri("file://" + GarteviaBlobProcessor.LocalPathForBlob(_FeedPicture)), 640, true, true).Image);
		}

		public override PlatformBinding<INativeBinding> Binding { get; set; }

		public void CancelHotspot()
		{
			if (_CreatedHotspot != null)
			{
				ExceptionSupport.DieOnException(ActionUtility.DeleteFeedAsync(_CreatedHotspot.Id));
				_CreatedHotspot = null;
			}
		}

        /// <summary>
        /// The wait runs on a background task so the UI thread is not held for up to 15 seconds.
        /// The broadcast itself is started on the dispatch thread. If the user cancelled the
        /// progress dialog in the meantime, the feed is deleted instead of broadcast.
        /// </summary>
        public void BroadcastFeed(Feed feed, bool locked)
        {
            var plz2wait = Binding.ProgressDialog(string.Empty, Catalog.GetString("Just a moment..."), true, null);

            ExceptionSupport.DieOnException(OSMTask.Factory.StartNew(() =>
            {
                if (!_ServerCreatedFeed.Wait(15000))
                {
                    plz2wait.TrySetCanceled();
                    ShareNearbyFailure(new Exception("Couldn't create feed on server for nearby sharing"));
                    return;
                }

                new DispatchAdapter().Invoke(() => {
                    if (plz2wait.Task.IsCanceled)
                    {
                        CancelHotspot();
                        return;
                    }

                    var findmehotspot = new Nearby.GpsBroadcaster(Binding.NativeBinding);
                    // 4 * 3600 (14400) is passed as the broadcast duration; Time shows the
                    // matching "4 hours" label.
                    var launchHotspotTask = findmehotspot.BroadcastNearbyFeed(feed, locked, 4 * 3600);
                    // Three continuations: the first closes the progress dialog whatever the
                    // outcome, and the other two run only on success or only on fault.
                    ExceptionSupport.DieOnException(launchHotspotTask.ContinueWith(t => plz2wait.TrySetCanceled()));
                    ExceptionSupport.DieOnException(launchHotspotTask.ContinueWith(t => ShareNearbySuccess(feed, t.Result), TaskContinuationOptions.OnlyOnRanToCompletion));
                    ExceptionSupport.DieOnException(launchHotspotTask.ContinueWith(t => ShareNearbyFailure(t.Exception), TaskContinuationOptions.OnlyOnFaulted));
                });
            }));
		}

		void ShareNearbySuccess(Feed feed, YJFeedDetails details)
		{
			// Logged as "Public" when the returned PIN is null or empty, otherwise "Private".
			GA.TrackEvent (GA.Category.Sharing, GA.Action.CreateHotspot, string.IsNullOrEmpty(details.Pin) ? "Public" : "Private", null);
			Binding.Dispatch(b => b.ShareNearbySuccess (feed));
		}

		void ShareNearbyFailure(Exception e)
		{
			// Clears the created feed first, so a later StartGroupcast creates a new one.
			CancelHotspot ();

				ExceptionSupport.DieOnException(Binding.ConfirmationDialog(LocalizedOops, LocalizedUnableStartHotspot, Catalog.GetString("Cancel"), LocalizedTryAgain, false)
					.ContinueWith(deleteTask =>
						{
							return;
						}));
		}

		public void SetFeedName(string feedName)
		{
            _FeedName = feedName;
			ToUi.Invoke (this, "SetFeedName", _FeedName);
		}

		public void SetFeedPhoto(byte[] feedPicture)
		{
			_FeedPicture = feedPicture;

            // With a null picture the page keeps its current background; the path lookup is
            // asynchronous and updates the page only if it succeeds.
            if (_FeedPicture != null)
			{
                ExceptionSupport.IgnoreExceptions(AppSupport.Shared.GetBlobPath(null, _FeedPicture, true).ContinueWith(u => ToUi.Invoke(this, "SetPictureBackground", u.Result),
                    TaskContinuationOptions.OnlyOnRanToCompletion), true);
			}
		}

		public void SetFeedLock(bool locked)
		{
			_Locked = locked;
			ToUi.Invoke (this, "SetFeedLock", _Locked);
		}

		/// <summary>
		/// Encoded because the name is user text placed into HTML.
		/// </summary>
		public string FeedName 	{ get { return HttpUtility.HtmlEncode(_FeedName); } }
		public string Time 		{ get { return Catalog.GetString("4 hours", "https://translations.example/2014_June_V1/GroupcastHtmlProvider_132.jpg"); } }
		public string Date 		{ get { return DateTime.Now.ToString("MMMM dd"); } }

		#region RunState

		public override void WillShow()
		{
			SetFeedPhoto(_FeedPicture);
		}

		public override void WillHide()
		{
		}

		#endregion

		[DdxBridged]
		protected void PromptFeedName()
		{
			ExceptionSupport.DieOnException(Binding.StringEntry (LocalizedSetChatNameDes, _FeedName, false, TextInputType.Text)
				.ContinueWith (t => 
					{
						if (t.IsCanceled || t.IsFaulted) {
							return;
						}

						var name = t.Result;
						// Only names that are blank after trimming are rejected; an accepted name
						// is stored as typed, spaces included.
						var t2 = name.Trim();
						if(t2 == string.Empty){
							ExceptionSupport.DieOnException(Binding.AlertDialog (Catalog.GetString(LocalizedCannotSetChatName), Catalog.GetString(LocalizedCannotSetChatNameMsg)));
						}
						else{
							SetFeedName (name);
						}

					}));
		}

		public string LocalizedCannotSetChatName	{ get { return Catalog.GetString("Can't set chat name"); } }
		public string LocalizedCannotSetChatNameMsg 	{ get { return Catalog.GetString("The chat name cannot be empty!");} }

		[DdxBridged]
		protected void ChangePicture()
		{
			Binding.Dispatch(b => b.SetFeedPicture());
		}

		[DdxBridged]
		protected void SetLock(bool newLocked)
		{
			// Updates the stored state only, unlike SetFeedLock, which also pushes the value to
			// the page.
			_Locked = newLocked;
		}

		[DdxBridged]
		protected void UnprotectedToast()
		{
            Binding.Toast(Catalog.GetString("Broadcasting a chat nearby without a PIN means anyone near you can join and see your contact information.", "This refers to starting an Open Nearby chat. Nearby chats are location based chats, that others around you can join in to."), false);
		}

		[DdxBridged]
		protected void StartGroupcast()
		{
			// A feed kept from an earlier attempt is reused rather than created twice.
			if (_CreatedHotspot != null)
			{
				BroadcastFeed(_CreatedHotspot, _Locked);
			}
			else
			{
				ExceptionSupport.DieOnException(ActionUtility.CreateFeedAsync(_FeedName, _FeedPicture, out _ServerCreatedFeed, false).ContinueWith(task =>
					{
						_CreatedHotspot = task.Result;
						BroadcastFeed(_CreatedHotspot, _Locked);
					}));
			}
		}

		[DdxBridged]
		protected void DismissActivity()
		{
			Binding.Dispatch(binding => binding.DismissActivity());
		}

		public string LocalizedOn { get { return Catalog.GetString("ON");} }
		public string LocalizedOff { get { return Catalog.GetString("OFF");} }
		public string LocalizedProtectPIN { get { return Catalog.GetString("Protect with pin", "https://translations.example/2014_June_V1/GroupcastHtmlProvider_242.jpg"); } }
		public string LocalizedChangeGroupPhoto { get { return Catalog.GetString("Change Chat Photo", "https://translations.example/2014_June_V1/GroupcastHtmlProvider_248.jpg"); } }
		public string LocalizedEdit { get { return Catalog.GetString("Edit"); } }
		public string LocalizedDuration { get { return Catalog.GetString("Duration: ", "https://translations.example/2014_June_V1/GroupcastHtmlProvider_260.jpg"); } }
		public string LocalizedSetName { get { return Catalog.GetString("Set Name");} }
		public string LoclaizedSetChatName { get { return Catalog.GetString("Set Chat Name"); } }
		public string LocalizedSetChatNameDes { get { return Catalog.GetString("Set a new name for this chat!", "https://translations.example/2014_June_V1/GroupcastHtmlProvider_276.jpg"); } }
		public string LocalizedTryAgain 	{ get { return Catalog.GetString ("Try again"); } }
		public string LocalizedOops 		{ get { return Catalog.GetString("Uh Oh");} }
		public string LocalizedUnableStartHotspot { get { return Catalog.GetString("You were unable to broadcast this chat nearby."); } }

		public interface INativeBinding : IContextProvider
		{
			void DismissActivity();
			void ShareNearbySuccess(Feed feed);
			void SetFeedPicture();
		}
	}
}
