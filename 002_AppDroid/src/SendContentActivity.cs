/*
 * Receives content shared from other apps, lets the user pick or create a chat, then turns the
 * shared URIs, text or stored objects into sendables and posts them to that feed. OnCreate either
 * sends straight to a feed id passed as an intent extra or, after a size check, hosts the feed
 * list fragment, which calls back into FeedSelected. Creating a chat or hotspot runs another
 * activity for result, and OnActivityResult passes the new feed id to FeedSelected. FeedSelected
 * drives SendContentFromIntent, which routes each clip item through SendContentWithUriToFeed and
 * SendableForUriFromIntent, or rebuilds stored objects through SendableForObj, then finishes the
 * activity and can open the chat.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Preferences;
using Android.Views;
using Core;
using Core.Model;
using System.IO;
using Android.Widget;
using Android.Provider;
using System.Net;
using Core.Html;
using Vernacular;

namespace App.Droid
{
	/// <summary>
	/// Share/send content from other apps into Omlet.
	/// </summary>
    [Activity(Label = "@string/app_name", WindowSoftInputMode = SoftInput.StateUnchanged, ExcludeFromRecents=true)]
	public class SendContentActivity : BaseSherlockActivity, BasicFeedListFragment.IFeedListHandler
	{
		/// <summary>
		/// Request codes given to StartActivityForResult and matched in OnActivityResult; the two
		/// must differ so the chat and hotspot results can be told apart.
		/// </summary>
		const int RequestCreateHotspot = 9;
		const int RequestCreateChat = 12;
		/// <summary>
		/// Intent extra holding a target feed id; when present, OnCreate sends at once and skips
		/// both the size check and the feed picker.
		/// </summary>
		public const string ExtraDirectFeedId = "directFeedId";

		BasicFeedListFragment _FeedListFragment;

		protected override void OnCreate(Bundle bundle)
		{
		    OmletStopwatch.DumpTime("SendContentActivity.OnCreate");
			base.OnCreate(bundle);

            // -1 is the default for a missing extra, so a feed id of -1 can never be targeted
            // through this extra.
            var feedId = Intent.GetLongExtra(ExtraDirectFeedId, -1);
            if(feedId != -1)
            {
                // Sends without a confirmation prompt; FeedSelected finishes the activity, so no
                // layout is ever set up on this path.
                FeedSelected(feedId, false);
                return;
            }

			if (ContentTooLarge()) {
				// Finish is chained onto the dialog task, so the activity closes once the dialog
				// completes, whatever the user did; exceptions from the chain are ignored.
				ExceptionSupport.IgnoreExceptions(PlatformTasks.AlertDialog(this, Catalog.GetString("Uh Oh"), Catalog.GetString("File too large.  Maximum size is 4MB."))
				                  .ContinueWith(t=>Finish())
				                  );
				return;
			}

			Title = Catalog.GetString("Share with...");

			SetContentView(Resource.Layout.fragment_container);

			// Reuses a fragment the framework restored under the same tag after recreation, so a
			// second list is not added to the container.
			_FeedListFragment = FragmentManager.FindFragmentByTag("feeds") as BasicFeedListFragment;
			if (_FeedListFragment == null) {
				_FeedListFragment = new BasicFeedListFragment();
				// Fragments are restored after [Application crash], passing null will result in
				// the app crashing again.  Pass in a valid context bundle to appease it.
				var fragmentArgBundle = new Bundle ();
				_FeedListFragment.Arguments = fragmentArgBundle;

				FragmentManager.BeginTransaction().Add(Resource.Id.main_container, (Android.App.Fragment)_FeedListFragment, "feeds").Commit();
			}	

		    OmletStopwatch.DumpTime("SendContentActivity.OnCreate end");
		}

		/// <summary>
		/// Returns true only when a non-image stream is known to exceed 4 * 1024 * 1024 bytes. The
		/// URI comes from the stream extra, falling back to the intent data; no URI, an image type,
		/// an unmeasurable remote stream or a read failure all count as not too large.
		/// </summary>
		bool ContentTooLarge()
		{
			var uri = (Android.Net.Uri)Intent.GetParcelableExtra(Intent.ExtraStream);
			if (uri == null)
				uri = Intent.Data;

			if (uri == null)
				return false;

			var type = Intent.Type;

			if (type == null || type == "application/octet-stream" || type.Contains("*")) {
				var guessedType = GuessMimeType (this, uri);
				if (type == null || guessedType != "application/octet-stream")
					type = guessedType;
			}

			// Images skip the size check entirely, whatever their size.
			if (type.StartsWith ("image/", StringComparison.OrdinalIgnoreCase))
				return false;

			using (var stream = ContentResolver.OpenInputStream(uri)) {
				try {
					// Length throws on streams that cannot seek; the catch then measures such
					// streams by reading them.
					if (stream.Length > 4 * 1024 * 1024)
						return true;
				} catch (Exception) {
					// Remote URIs are never read through here and are always treated as within the
					// limit.
					if (uri.Scheme == "http" || uri.Scheme == "https")
						return false;

					// Caution: This may be slow for larger files
					try {
						// Counts bytes by reading the whole stream in 1024-byte chunks; a
						// 5,000,000-byte file gives size 5,000,000, which is above 4,194,304, so
						// the method returns true.
						long size = 0;
						int bytes = -1;
						var buffer = new byte[1024];
						while ((bytes = stream.Read(buffer, 0, buffer.Length)) > 0) {
							size += bytes;
						}

						if (size > 4 * 1024 * 1024)
							return true;
					} catch (Exception ex) {
						// A failure while counting is logged and the content is treated as not too
						// large.
						System.Console.WriteLine("Couldnt get file size " + ex);
					}
				}
			}

			return false;
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.send_file, menu);
			
			return base.OnCreateOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			PlatformUtils.HideKeyboard(this);
			switch (item.ItemId){
                case Resource.Id.menu_item_add_chat:
                StartChat();
                break;
                case Resource.Id.menu_item_add_hotspot:
                // Hotspot creation needs location; when it is off the user is asked instead, and
                // choosing Enable opens the system location settings.
                if (PlatformUtils.LocationAvailable(this))
                {
                    StartGroupcast();
                }
                else
                {
                    var request = PlatformTasks.ConfirmationDialog(this,
                        Catalog.GetString("Location services disabled"),
                        Catalog.GetString("Omlet needs access to your location. Please turn on Location Services."),
                        Catalog.GetString("Cancel"),
                        Catalog.GetString("Enable"));

                    ExceptionSupport.DieOnException(request.ContinueWith(t => {
                        // The canceled check comes first because reading Result on a canceled task
                        // throws; Result is true only for the Enable choice.
                        if(!t.IsCanceled && t.Result)
                        {
                            Intent myIntent = new Intent("android.settings.LOCATION_SOURCE_SETTINGS");
                            StartActivity(myIntent);
                        }
                    }));
                }
                break;
                default:
                // Any other menu item cancels the share with a Canceled result.
                FinishActivity();
                break;
			}
			return true;
		}
		
		public override void OnBackPressed ()
		{
			// Back cancels the share with a Canceled result.
			this.FinishActivity ();
		}

		public void FinishActivity()
		{
			this.SetResult(Result.Canceled);
			Finish();
		}

		protected override void OnActivityResult (int requestCode, Result resultCode, Intent data)
		{
		    // Both creation flows return the new feed as a content URI whose last segment ParseId
		    // reads as the feed id; the feed is looked up in storage and, if found, sent to
		    // without a prompt.
		    if (requestCode == RequestCreateChat) {
		        if (resultCode == Result.Ok) {
		            var feedId = ContentUris.ParseId (data.Data);
		            var createdFeed = Core.App.Shared.Storage.Locked(sc => sc.GetObjectById<Feed>(feedId));
		            if (createdFeed != null) {
		                FeedSelected(createdFeed.Id, false);
		            } else {
		                Toast.MakeText (this, Catalog.GetString ("Error creating chat"), ToastLength.Short).Show ();
		            }
		        }
		    } else if (requestCode == RequestCreateHotspot) {
		        if (resultCode == Result.Ok) {
		            var feedId = ContentUris.ParseId (data.Data);
		            var createdFeed = Core.App.Shared.Storage.Locked(sc => sc.GetObjectById<Feed>(feedId));
		            if (createdFeed != null) {
		                FeedSelected(createdFeed.Id, false);
		            } else {
		                Toast.MakeText (this, Catalog.GetString ("Error creating hotspot"), ToastLength.Short).Show ();
		            }
		        }
		    } else {
		        base.OnActivityResult (requestCode, resultCode, data);
		    }
		}
		
		public void StartChat()
		{
			var intent = new Intent(this, typeof(AddFeedMemberActivity));
			StartActivityForResult(intent, RequestCreateChat);
		}
		
		public void StartGroupcast()
		{
			var intent = new Intent(this, typeof(CreateHotspotActivity));
			StartActivityForResult(intent, RequestCreateHotspot);
		}

		/// <summary>
		/// Uses the content resolver's type first. Otherwise the text from the last '.' in the
		/// whole URI string, dot included, goes to MimeUtil, so ".../photo.png" passes ".png". With
		/// no dot at all the result is "application/octet-stream".
		/// </summary>
		public static string GuessMimeType(Context context, Android.Net.Uri uri)
		{
			var mime = context.ContentResolver.GetType(uri);

			if (mime != null)
				return mime;

			var u = uri.ToString();
			if (u.Contains(".")) {
				var ext = u.Substring(u.LastIndexOf('.'));
				return MimeUtil.MimeTypeForExtension(ext);
			}
			
			return "application/octet-stream";
		}

		/// <summary>
		/// Sends everything an intent carries to feedId. Clip items are sent one at a time and
		/// awaited in order; one item's failure is logged and shown as a toast, and the loop moves
		/// on. Without clip data, the sendable-objects extra is read as stored object ids, and each
		/// object is rebuilt through SendableForObj.
		/// </summary>
		public static async Task SendContentFromIntent(Context context, Intent data, long feedId = -1, string sourceAppId=null)
		{
		    var clip = data.ClipData;
		    if (clip != null && clip.ItemCount > 0) {

				// All items share the clip description's first MIME type, or null if there is
				// none, which leads to guessing later.
				var type = clip.Description != null && clip.Description.MimeTypeCount > 0
					? clip.Description.GetMimeType(0)
					: null;
				
		        for (int x = 0; x < clip.ItemCount; ++x) {

		            var item = clip.GetItemAt(x);

					try {
						if (item.Uri != null) {
							await SendContentWithUriToFeed (context, item.Uri, type, feedId).ConfigureAwait (false);
						} else {
							// Items with neither a URI nor text are skipped without notice.
							if(item.Text != null) {
								await Sendable.SendTextToFeed(item.Text, feedId, null, sourceAppId).ConfigureAwait(false);
							}
						}
					} catch (Exception ex) {
						Logger.WriteLine("Failed to send content {0} -- {1}", item.Uri, ex);

						// The toast is shown only when the context implements IContextProvider.
						var ctxProvider = context as IContextProvider;
						if(ctxProvider != null) {
							PlatformTasks.Toast(ctxProvider, string.Format(Catalog.GetString("Failed to send content {0}"), item.Uri), false);
						}
					}
		        }
		    } else {
                foreach (var sendableObj in data.GetParcelableArrayListExtra(ObjActions.ExtraSendableObjects)) {
                    try {
                        long id = (long)sendableObj;
                        var obj = Core.App.Shared.Storage.Locked (sc => sc.GetObjectById<DbObj> (id));
                        var sendable = SendableForObj(obj, sourceAppId);
                        // The send is started but not awaited and its exceptions are ignored, so
                        // this method can return before these objects reach the feed; only lookup
                        // and conversion errors reach the catch below.
                        ExceptionSupport.IgnoreExceptions(sendable.SendToFeedAsync(feedId));
                    } catch (Exception ex) {
                        Logger.WriteLine("Failed to send obj from intent: {0}", ex);
                    }
                }
            }
		}

        private static bool IsChromeIntent(Intent data)
        {
            bool chrome = false;
            ClipData clip = data.ClipData;
            if (clip != null && clip.ItemCount > 0) {
                ClipData.Item item = clip.GetItemAt(0);
                if (item.Uri != null) 
                {
                    chrome = item.Uri.ToString().Contains ("com.android.chrome");
                }
            }
            return chrome;
        }

        private static bool IntentTextUrlIsText(string url)
        {
            bool isText = false;
            if (url.Contains(".")) {
                var ext = url.Substring(url.LastIndexOf('.')+1);
                string mime = MimeUtil.MimeTypeForExtension(ext);
                if (mime.Contains("text") || mime.Equals("application/octet-stream")) {
                    isText = true;
                }
            }
            return isText;
        }

        /// <summary>
        /// Maps a stored object's Type string to the matching typed sendable and records a
        /// GA.TrackEvent for that type. Each cast assumes obj implements the interface that matches
        /// its Type. An unknown type throws NotSupportedException, which the caller's per-object
        /// catch logs.
        /// </summary>
        private static ISendable SendableForObj(DbObj obj, string sourceAppId)
        {
            ISendable sendable;
            switch (obj.Type) {
            case "animated_gif":
                sendable = Sendable<IAnimatedGifObj>.Create((IAnimatedGifObj)obj);
                GA.TrackEvent (GA.Category.UI_ACTION, GA.Action.SENDABLE_ANIMATED_GIF);
                break;

            case "rdl":
                sendable = Sendable<IRDLObj>.Create ((IRDLObj)obj);
                GA.TrackEvent (GA.Category.UI_ACTION, GA.Action.SENDABLE_APP);
                break;

            case "app":
                sendable = Sendable<IAppObj>.Create ((IAppObj)obj);
                GA.TrackEvent (GA.Category.UI_ACTION, GA.Action.SENDABLE_APP);
                break;

            // Canvas and picture objects share the picture sendable.
            case "canvas":
            case "picture":
                sendable = Sendable<IPictureObj>.Create ((IPictureObj)obj);
                GA.TrackEvent (GA.Category.UI_ACTION, GA.Action.SENDABLE_PICTURE);
                break;

            case "file":
                sendable = Sendable<IFileObj>.Create ((IFileObj)obj);
                GA.TrackEvent (GA.Category.UI_ACTION, GA.Action.SENDABLE_FILE);
                break;

            case "ilbc":
                sendable = Sendable<IILBCObj>.Create ((IILBCObj)obj);
                GA.TrackEvent (GA.Category.UI_ACTION, GA.Action.SENDABLE_ILBC);
                break;

            case "audio":
                sendable = Sendable<IAudioObj>.Create ((IAudioObj)obj);
                GA.TrackEvent (GA.Category.UI_ACTION, GA.Action.SENDABLE_ILBC);
                break;

            case "location":
                sendable = Sendable<ILocationObj>.Create ((ILocationObj)obj);
                GA.TrackEvent (GA.Category.UI_ACTION, GA.Action.SENDABLE_LOCATION);
                break;

            case "sticker":
                sendable = Sendable<IStickerObj>.Create ((IStickerObj)obj);
                GA.TrackEvent (GA.Category.UI_ACTION, GA.Action.SENDABLE_STICKER);
                break;

            case "video":
                sendable = Sendable<IVideoObj>.Create((IVideoObj)obj);
                GA.TrackEvent (GA.Category.UI_ACTION, GA.Action.SENDABLE_VIDEO);
                break;

            case "highScore":
                sendable = Sendable<IHighScoreObj>.Create((IHighScoreObj)obj);
                GA.TrackEvent (GA.Category.UI_ACTION, GA.Action.SENDABLE_HIGH_SCORE);
                break;

            case "custom_pack":
                sendable = Sendable<ICustomPackObj>.Create((ICustomPackObj)obj);
                GA.TrackEvent (GA.Category.UI_ACTION, GA.Action.SENDABLE_APP);
                break;

            default:
                throw new NotSupportedException ("Unsupported object type: " + obj.Type);
            }
            // The source app id is set on every sendable, whichever branch built it.
            sendable.SourceAppId = sourceAppId;
            return sendable;
        }

        private static async Task SendContentWithUriToFeed (Context context, Android.Net.Uri uri, string mimeType, long feedId, Dictionary<string,object> options = null)
		{
		    try {
				if (uri.Scheme == "http" || uri.Scheme == "https") {
					var tempCache = Path.GetTempFileName();
					using (var input = new WebClient().OpenRead(uri.ToString())) {
						using (var file = new FileStream(tempCache, FileMode.Create, FileAccess.Write)) {
							input.CopyTo(file);
						}
					}
					uri = Android.Net.Uri.Parse(string.Format("file://{0}", tempCache));
				}

				// A null, uri-list, generic or wildcard type is replaced only by a specific guess;
				// a generic guess leaves the original type in place.
				if (mimeType == null || mimeType == "text/uri-list" ||
					mimeType == "application/octet-stream" || mimeType.Contains("*")) {

					var guessedMime = GuessMimeType(context, uri);
		            if (guessedMime != "application/octet-stream")
		                mimeType = guessedMime;
		        }

                var sendable = SendableForUriFromIntent(uri, mimeType, options);
                await sendable.SendToFeedAsync(feedId).ConfigureAwait(false);

				GA.TrackEvent(GA.Category.UI_ACTION, GA.Action.SENDABLE_INTENT, mimeType);
		    }catch(GarteviaBlobProcessor.FileTooLargeException) {
                new DispatchAdapter().Invoke(() => Toast.MakeText(context, Catalog.GetString("File too large.  Maximum size is 4MB."), ToastLength.Short).Show());
		    }catch(Exception e) {
		        Logger.WriteLine("Content failed to send: {0}", e);
		    }
		}

	    /// <summary>
	    /// Builds the sendable for a URI according to its MIME type: GIF, other images, video,
	    /// sticker, CAF audio, or else a generic file. Options can set the hidden, silent and emote
	    /// flags and an app identifier; the flags accept a bool or the string "true".
	    /// </summary>
	    public static ISendable SendableForUriFromIntent(Android.Net.Uri uri, string mimeType=null, Dictionary<string,object> options=null)
	    {
	        bool hidden = false;
                bool silent = false;
                bool emote = false;
                string appIdentifier = null;
                if(options != null) {
                    if(options.ContainsKey("hidden")) {
                        hidden = GetBoolFromDictionary(options, "hidden");
                    }
                    if(options.ContainsKey("silent")) {
                        silent = GetBoolFromDictionary(options, "silent");
                    }
                    if(options.ContainsKey("emote")) {
                        emote = GetBoolFromDictionary(options, "emote");
                    }
                    if(options.ContainsKey("appIdentifier")) {
                        appIdentifier = options["appIdentifier"] as string;
                    }
                }
	        // Content providers don't always return the right mimetype...
	        if ((mimeType == null || mimeType == "application/octet-stream" || mimeType == "*/*")) {
	            // Take a punt
	            string ext = Path.GetExtension(uri.ToString());
	            // Path.GetExtension keeps the dot, which is removed here before lookup, so
	            // ".../clip.mp4" passes "mp4".
	            mimeType = string.IsNullOrEmpty(ext) ? "application/octet-stream" : MimeUtil.MimeTypeForExtension(ext.Substring(1));
	        }
	        
	        if (mimeType == "image/gif") {
	            var sendable = Sendable<IAnimatedGifObj>.CreateAnimatedGif(PlatformUtils.GetReadableStreamFromIntent(uri), false);
	            // Only the GIF branch copies the emote flag onto the object.
	            sendable.Obj.AppIdentifier = appIdentifier; sendable.Obj.Hidden = hidden; sendable.Obj.Silent = silent; sendable.Obj.Emote = emote;
	            return sendable;

	        } else if (mimeType.StartsWith ("image/", StringComparison.Ordinal)) {
	            var sendable = CreateImageFromIntent(uri);
	            sendable.Obj.AppIdentifier = appIdentifier; sendable.Obj.Hidden = hidden; sendable.Obj.Silent = silent;
	            return sendable;

	        } else if (mimeType.StartsWith("video/", StringComparison.Ordinal)) {
	            var image = (ImageReference)null; // Alternative is to load screengrab from video and send one of those
	            // Video is sent by URI with no preview image, and from the options it takes only
	            // the app identifier, as SourceAppId.
	            return new SendableVideo(new System.Uri(uri.ToString()), mimeType, image){ SourceAppId = appIdentifier };
	        } else if (mimeType == "vnd.zaldaria/sticker") {
	            var sendable = Sendable<IStickerObj>.CreateSticker(PlatformUtils.GetReadableStreamFromIntent(uri).ReadAsByteArray());
	            sendable.Obj.AppIdentifier = appIdentifier; sendable.Obj.Hidden = hidden; sendable.Obj.Silent = silent;
	            return sendable;

	        } else if (mimeType == "audio/caf") {
	            // caf is (most likely) ILBC audio
	            var sendable = Sendable<IILBCObj>.Create(PlatformUtils.GetReadableStreamFromIntent(uri).ReadAsByteArray(),0);
	            sendable.Obj.AppIdentifier = appIdentifier; sendable.Obj.Hidden = hidden; sendable.Obj.Silent = silent;
	            return sendable;
	        } else {
		        // send it as a file (this is the default case)
		        var name = Path.GetFileName(uri.ToString());
		        // A URI with no trailing file name gets "unknown." followed by the MIME type's
		        // extension.
		        if (String.IsNullOrEmpty(name))
		            name = "unknown." + MimeUtil.ExtensionForMimeType(mimeType);

	            var stream = PlatformUtils.GetReadableStreamFromIntent(uri);
	            var sendable = Sendable<IFileObj>.CreateFile(name, stream, mimeType);

	            sendable.Obj.AppIdentifier = appIdentifier; sendable.Obj.Hidden = hidden; sendable.Obj.Silent = silent;
		        return sendable;
		    }
	    }
	    
	    /// <summary>
	    /// Builds a picture sendable from two resized decodes of the same URI. The smaller one is
	    /// attached as the thumbnail blob. The larger one becomes the full-size blob, and its size,
	    /// coordinates and MIME type are copied onto the object. A missing MIME type becomes
	    /// image/jpeg, and forceAuxiliaryBlobFolder files the full-size blob under the thumbnail
	    /// category too.
	    /// </summary>
	    public static Sendable<IPictureObj> CreateImageFromIntent(Android.Net.Uri mediaUri, bool forceAuxiliaryBlobFolder = false)
		{
			var sendable = Sendable<IPictureObj>.Create ();
			var thumbnailRef = PlatformUtils.ResizeImageFromIntent (mediaUri, 540, false, false);
			sendable.AttachBlob<byte[]> (thumbnailRef.Image, t => t.ThumbnailHash, thumbnailRef.MimeType ?? "image/jpeg", "picture",
				GarteviaBlobProcessor.THUMBNAIL_CATEGORY);

			var image = PlatformUtils.ResizeImageFromIntent (mediaUri, 1920, false, false);

			var fullMime = image.MimeType ?? "image/jpeg";
			sendable.AttachBlob<byte[]> (image.Image, t => t.FullSizeHash, fullMime, null, forceAuxiliaryBlobFolder ? GarteviaBlobProcessor.THUMBNAIL_CATEGORY : null);
			sendable.Obj.FullSizeHeight = image.Height;
			sendable.Obj.FullSizeWidth = image.Width;
			sendable.Obj.NullableLatitude = image.Latitude;
			sendable.Obj.NullableLongitude = image.Longitude;

	        sendable.Obj.MimeType = fullMime;

	        return sendable;
	    }

		/// <summary>
		/// Accepts a boxed bool, or a string that is true only for a case-insensitive "true"; a
		/// missing key, a null dictionary or any other value type returns defaultValue.
		/// </summary>
		private static bool GetBoolFromDictionary(Dictionary<string, object> dict, string key, bool defaultValue = false) {
			if(dict != null && dict.ContainsKey(key)) {
				var value = dict[key];
				if(value is bool) {
					return (bool)value;
				} else if(value is string) {
					string ss = (string)value;
					return ss.Equals("true", StringComparison.OrdinalIgnoreCase);
				}
			}
			return defaultValue;
		}

		/// <summary>
		/// Copies an Rdl's display fields into a new app object and converts its callbacks to
		/// strings. If a thumbnail URI is set, it resizes and attaches a thumbnail with its size.
		/// It parses the JSON into a dictionary, then awaits the send to feedId.
		/// </summary>
		public static async Task SendRdlToFeedAsync(Zaldaria.Osm.Rdl rdl, long feedId, string sourceAppId = null, bool hidden = false, bool silent = false)
		{
			var message = Sendable<IAppObj>.Create();
			message.Obj.AppName = rdl.AppName;
			message.Obj.Noun = rdl.Noun;
			message.Obj.DisplayTitle = rdl.DisplayTitle;
			message.Obj.DisplayText = rdl.DisplayText;
			message.Obj.DisplayCaption = rdl.DisplayCaption;
			message.Obj.AppIdentifier = sourceAppId;
			message.Obj.Hidden = hidden;
			message.Obj.Silent = silent;

			if (rdl.Callback != null) {
				message.Obj.Callback = rdl.Callback.ToString();
			}

			if (rdl.WebCallback != null) {
				message.Obj.WebCallback = rdl.WebCallback.ToString();
			}

			if (rdl.DisplayThumbnailUri != null)
			{
                var thumbnail = PlatformUtils.ResizeImage(new System.Uri(rdl.DisplayThumbnailUri.ToString()), 540, false, false);
				message.Obj.ThumbnailWidth = thumbnail.Width;
				message.Obj.ThumbnailHeight = thumbnail.Height;
				message.AttachBlob<byte[]>(thumbnail.Image, x => x.DisplayThumbnailHash, null, null, GarteviaBlobProcessor.THUMBNAIL_CATEGORY);
			}

			if (rdl.Json != null) {
				message.Obj.Json = JsonUtils.DeserializeObject<Dictionary<string, object>>(rdl.Json.ToString());
			}

		    await message.SendToFeedAsync(feedId).ConfigureAwait(false);
		}

		/// <summary>
		/// Called through the feed list handler interface; this overload always asks for
		/// confirmation before sending.
		/// </summary>
		public void FeedSelected(long feedId)
		{
			FeedSelected(feedId, true);
		}

		/// <summary>
		/// Loads the feed, can ask the user to confirm, awaits SendContentFromIntent, shows a toast
		/// with the outcome, finishes, and opens the feed view when showChat is set. Declining, or
		/// a dialog that throws, returns before Finish, so the picker stays open.
		/// </summary>
		public async void FeedSelected(long feedId, bool prompt, bool showChat = true)
		{
			var feed = Core.App.Shared.Storage.Locked(sc => sc.GetObjectById<Feed>(feedId));
			var members = Core.App.Shared.Storage.Locked (sc => sc.App.IdentitiesForFeed (feed));
			int nonMembers = 0;
			foreach (var member in members) {
				if (!member.Owned) {
					nonMembers += 1;
				}
			}
			if (prompt) {
				string title = feed.Name;
				string description = Catalog.Format(Catalog.GetString("Do you want to share this data in the chat '{0}'?", "{0} is the name of a chat."), feed.Name);

				bool cont = false;
				try {
					cont = await PlatformTasks.ConfirmationDialog(this, title, description, Catalog.GetString("Cancel", "OK/Cancel"), Catalog.GetString("OK", "OK/Cancel"));
				} catch (Exception) {
					// Ignore
				}

				if (!cont) {
					return;
				}

				bool success = false;
				try {
					var progress = PlatformTasks.ProgressDialog(this, string.Empty, Catalog.GetString("Just a moment..."));

					await SendContentFromIntent(this, Intent, feedId);
					success = true;
					// The progress dialog is closed by canceling its task, and only after the send
					// has completed.
					progress.TrySetCanceled();
				} catch (Exception) {
					// ignore
				}

				string sharingText;
				if(success) {
					sharingText = Catalog.Format(Catalog.GetString("Shared with {0}", "{0} is the chat name"), feed.Name);
				} else {
					sharingText = Catalog.GetString("Sorry, couldn't send this content.");
				}

				// The toast text depends only on whether SendContentFromIntent threw.
				new DispatchAdapter().Invoke(() => Toast.MakeText(this, sharingText, ToastLength.Short).Show());
			}
			else {
				string sharingText;
				bool success = false;
				try {
					await SendContentFromIntent(this, Intent, feedId);
					success = true;
				} catch (Exception) {
				}
				
				if(success) {
					sharingText = Catalog.Format(Catalog.GetString("Shared with {0}"), feed.Name);
				} else {
					sharingText = Catalog.GetString("Sorry, couldn't send this content.");
				}
				new DispatchAdapter().Invoke(() => Toast.MakeText(this, sharingText, ToastLength.Short).Show());
			}

			// Finish runs before the chat view starts, so the share screen is already closing when
			// the chat opens.
			Finish();

			
			if (showChat)
			{
				var sendIntent = new Intent(Intent.ActionView);
				var uri = OSMContentProvider.UriForFeed(feedId);
                sendIntent.SetDataAndType(uri, "vnd.zaldaria/group");
                StartActivity(sendIntent);
			}
		}
	}
}
