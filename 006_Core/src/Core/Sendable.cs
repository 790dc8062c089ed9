/*
 * Turns user input into feed messages and sends them. The input can be URIs, typed dictionaries or
 * typed text, and the resulting kinds include pictures, GIFs, videos, stickers, audio, files,
 * text, locations, app cards, comments and custom data objects. Typed text goes through
 * SendTextToFeed, which tries slash commands, short map links and bare web links in that order and
 * otherwise sends plain text. A web link goes to the server as a URL-to-story call, and a typed
 * JSON reply comes back into SendTypedDictionaryToFeed, which builds the object with
 * SendableForTypedDictionary. Every kind shares SetCommonFields and GetBoolFromDictionary for the
 * hidden, silent, ack, callback, payload and json keys. Deletes are sent directly when the sender
 * identity is owned; otherwise a request-delete object that references the message is posted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Core.App;
using Vernacular;
using Core.Messaging;
using Core.Model;
using Core.Html;
using Gartevia;
using Newtonsoft.Json;

namespace Core
{
	public static partial class Sendable
	{

		/// <summary>
		/// Chooses the kind of object from the MIME type and reads the option keys hidden, silent,
		/// emote and appIdentifier. Only the GIF branch uses emote, and the video branch applies
		/// only the app id, as SourceAppId. Example: mimeType null and a URI ending in "clip.PNG"
		/// gives the extension ".PNG", so "PNG" is passed to MimeUtil.
		/// </summary>
		public static ISendable SendableForUri(Uri uri, String mimeType = null, Dictionary<string, object> options = null)
		{
			var hidden = false;
			var silent = false;
			var emote = false;
		    string appId = null;
			// With null options every flag keeps its false or null default.
			if (options != null)
			{
				if (options.ContainsKey ("hidden"))
				{
					hidden = GetBoolFromDictionary(options, "hidden");
				}
				if (options.ContainsKey ("silent"))
				{
					silent = GetBoolFromDictionary(options, "silent");
				}
				if (options.ContainsKey ("emote"))
				{
					emote = GetBoolFromDictionary(options, "emote");
				}
                if (options.ContainsKey("appIdentifier"))
                {
                    appId = options["appIdentifier"] as string;
                }
			}
			// Generic or missing types are replaced by a guess from the extension. A URI with no
			// extension becomes application/octet-stream and falls through to the file branch
			// below.
			if(mimeType == null || mimeType == "application/octet-stream" || mimeType == "*/*")
			{
				var extension = Path.GetExtension (uri.ToString ());
				mimeType = (!String.IsNullOrEmpty (extension)) ? MimeUtil.MimeTypeForExtension (extension.Substring(1)) : "application/octet-stream";
			}
			// This exact image/gif check must come before the image/ prefix test. Otherwise GIFs
			// would be sent as still pictures and lose their animation.
			if(mimeType == "image/gif")
			{
				var obj = Sendable<IAnimatedGifObj>.CreateAnimatedGif(PlatformUtils.GetReadableStream(uri));
                obj.Obj.AppIdentifier = appId;
				obj.Obj.Hidden = hidden;
				obj.Obj.Silent = silent;
				obj.Obj.Emote = emote;
				return obj;
			}
			else if(mimeType.StartsWith("image/", StringComparison.Ordinal))
			{				
				var obj = Sendable<IPictureObj>.Create (uri);
                obj.Obj.AppIdentifier = appId;
				obj.Obj.Hidden = hidden;
				obj.Obj.Silent = silent;
				return obj;
			}
			else if(mimeType.StartsWith("video/", StringComparison.Ordinal))
			{				
				return new SendableVideo(uri, mimeType,null) {SourceAppId = appId};
			}
			else if (mimeType == "vnd.zaldaria/sticker")
			{
				// The sticker and audio/caf branches read the whole stream into a byte array
				// before they build the object.
				var obj = Sendable<IStickerObj>.CreateSticker(CommonUtils.ReadAsByteArray(PlatformUtils.GetReadableStream(uri)));
                obj.Obj.AppIdentifier = appId;
				obj.Obj.Hidden = hidden;
				obj.Obj.Silent = silent;
				return obj;
			}
			else if(mimeType == "audio/caf")
			{
				var obj = Sendable<IILBCObj>.Create(CommonUtils.ReadAsByteArray(PlatformUtils.GetReadableStream(uri)));
                obj.Obj.AppIdentifier = appId;
				obj.Obj.Hidden = hidden;
				obj.Obj.Silent = silent;
				return obj;
			}
			else
			{
				// The name is the last segment of the URI. A URI ending in a slash gives an empty
				// name, so a name such as "unknown." plus the mapped extension is built instead.
				var name = Path.GetFileName (uri.ToString ());
				if (String.IsNullOrEmpty(name)){
					name = "unknown." + MimeUtil.ExtensionForMimeType (mimeType);
				}
				var inputStream = PlatformUtils.GetReadableStream (uri);
				var obj = Sendable<IFileObj>.CreateFile(name, inputStream, mimeType);
                obj.Obj.AppIdentifier = appId;
				obj.Obj.Hidden = hidden;
				obj.Obj.Silent = silent;
				return obj;
			}
		}

        /// <summary>
        /// Runs every lookup and send inside one processor action, so they share its storage and
        /// commit. Ids with no stored object, no message id or no stored message are skipped
        /// without error, and the rest of the array is still processed.
        /// </summary>
        public static async Task SendDeletesForObjects(long[] objectIds)
        {
            await Core.Messaging.Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, commit) =>
            {
                foreach (var objectId in objectIds)
                {
                    var objToDelete = storage.GetObjectById<DbObj>(objectId);
                    if (objToDelete != null)
                    {
                        var messageId = objToDelete.MessageId;
                        if (messageId.HasValue)
                        {
                            var message = storage.GetObjectById<MMessage>(messageId.Value);
                            if (message != null)
                            {
                                var sender = storage.GetObjectById<Identity>(objToDelete.SenderId);
                                var feed = storage.GetObjectById<Feed>(objToDelete.FeedId);
                                // An owned sender gets a direct delete request, built from the
                                // decoded feed identifier and the message's typed id. For other
                                // senders, a request-delete object carrying the encoded message id
                                // is posted to the feed through the same commit.
                                if (sender.Owned)
                                {
                                    Core.Messaging.Pipeline.SharedInstance.Client.MessageSender.SendDeleteFromProcessorThread(storage, commit, new LDDeleteMessageRequest
                                    {
                                        Feed = LDFeed.Decode(feed.Identifier),
                                        Id = message.TypedId,
                                    });
                                }
                                else
                                {
                                    var deleteObj = Sendable<IRequestDeleteObj>.Create();
                                    deleteObj.Obj.ReferenceId = message.TypedId.Encoded;
                                    deleteObj.SendToFeedFromProcessorThread(storage, commit, feed);
                                }
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Does the same as SendDeletesForObjects for one object, but from an ordinary thread. Each
        /// storage read takes the lock on its own, and nothing is sent when the object has no
        /// message id or its message is no longer stored.
        /// </summary>
        public static async Task SendDeleteToFeed(IObj objToDelete)
        {
            if (objToDelete.MessageId.HasValue)
            {
                var message = App.Shared.Storage.Locked(sc => sc.GetObjectById<MMessage>(objToDelete.MessageId.Value));
                if (message != null)
                {
                    var sender = App.Shared.Storage.Locked(sc => sc.GetObjectById<Identity>(objToDelete.SenderId));
                    if (sender.Owned)
                    {
                        var feed = App.Shared.Storage.Locked(sc => sc.GetObjectById<Feed>(objToDelete.FeedId));
                        Core.Messaging.Pipeline.SharedInstance.Client.MessageSender.SendDelete(new LDDeleteMessageRequest
                        {
                            Feed = LDFeed.Decode(feed.Identifier),
                            Id = message.TypedId,
                        });
                    }
                    else
                    {
                        var deleteObj = Sendable<IRequestDeleteObj>.Create();
                        deleteObj.Obj.ReferenceId = message.TypedId.Encoded;
                        var feedId = objToDelete.FeedId;
                        await deleteObj.SendToFeedAsync(feedId);
                    }
                }
            }
        }

        /// <summary>
        /// Sends the pictures one at a time, each awaited before the next. Feed order therefore
        /// matches array order, and an exception stops the URIs that remain.
        /// </summary>
        public static async Task SendPicturesToFeed(long feedId, string sourceAppId, params Uri[] imageUris)
		{
			foreach (var p in imageUris)
			{
                var obj = Sendable<IPictureObj>.Create(p);
                obj.SourceAppId = sourceAppId;
				await obj.SendToFeedAsync(feedId);
			}
		}

        /// <summary>
        /// Task.Run moves all the work off the caller's thread. Each stage either returns once it
        /// has sent something or falls through to the next; a null context turns off command
        /// handling completely.
        /// </summary>
        public static async Task SendTextToFeed(string text, long feedId, IContextProvider context = null, string sourceAppId = null, Dictionary<string, object> fields = null) 
        {
            await Task.Run(async () =>
            {
                var textToSend = text.Trim();

                // "//text" is unescaped and sent as text, and "/me ..." passes through unchanged
                // as text. Any other leading slash is tried as a command.
                if (context != null && textToSend.StartsWith("/", StringComparison.Ordinal))
                {
                    if (textToSend.StartsWith("//", StringComparison.Ordinal))
                    {
                        // Unescape leading // to single /
                        text = textToSend.Substring(1);
                    }
                    else if (!textToSend.StartsWith("/me ", StringComparison.InvariantCultureIgnoreCase))
                    {
                        var matchesCommand = false;
                        try
                        {
                            // The command line is passed without its slash. If it throws, the
                            // error is logged and a dialog is shown, matchesCommand stays false,
                            // and the text continues down the normal path and is sent.
                            matchesCommand = await ExecuteFeedCommandAsync(context, textToSend.Substring(1), feedId);
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteLine("Feed command failed: {0}: {1}", textToSend.Substring(1), ex);
                            var title = Catalog.GetString("Command not found");
                            var msg = Catalog.GetString("Sorry, we couldn't run this command.");
                            var action = Catalog.GetString("OK");
                            new PlatformBinding<IContextProvider>(context).ConfirmationDialog(title, msg, action, null)
                                .DieOnException();
                        }
                        if (matchesCommand)
                        {
                            return;
                        }
                    }
                }

                try
                {
                    // A short google maps link in the message is sent as a location instead of as text
                    var google_pattern = "http://goo.gl/maps/";
                    // Looks for the pattern anywhere in the text. The pattern is 19 characters
                    // long, so the 24 characters taken keep the pattern plus the next 5
                    // characters. If fewer remain, Substring throws, the catch logs it and the
                    // text goes on to the link checks.
                    var google_maps_location = textToSend.IndexOf(google_pattern, StringComparison.Ordinal);
                    if (google_maps_location != -1)
                    {
                        var map_url = textToSend.Substring(google_maps_location, 24);
                        // When the location send reports success nothing else is sent; otherwise
                        // processing continues.
                        if (await SendLocationToFeed(map_url, feedId, context))
                        {
                            return;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLine("Failed to handle location: {0}", ex);
                }

                var inHttp = textToSend.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase) 
                    || textToSend.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase) 
                    || textToSend.StartsWith("www.", StringComparison.InvariantCultureIgnoreCase) 
                    || textToSend.StartsWith("www2.", StringComparison.InvariantCultureIgnoreCase);
                var inDns = _DnsRegex.Value.IsMatch (textToSend);

                if ((inHttp || inDns) 
                    && !textToSend.Contains(" "))
                {
                    try
                    {
                        // Returns even if the server gives a non-object reply and nothing is sent.
                        // The text fallback runs only when this call throws.
                        await SendWebContentToFeed(textToSend, feedId, sourceAppId);
                        return;
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLine("Failed to handle web story: {0}", ex);
                    }
                }

                // Uses text, not the trimmed textToSend. In the "//" case, text holds the trimmed
                // string without its first slash.
                var obj = Sendable<ITextObj>.Create();
                obj.Obj.Text = text;

                SetCommonFields(obj.Obj, fields, sourceAppId);

                await obj.SendToFeedAsync(feedId);

            });
        }

        /// <summary>
        /// Follows redirects by blocking on GetResponseAsync().Result and returns the final
        /// ResponseUri. Any failure writes the message to the console and returns null.
        /// </summary>
        static Uri GetRedirectedUrl(string url)
        {
            try
            {
                var req = System.Net.WebRequest.Create(url) as HttpWebRequest;
                req.AllowAutoRedirect = true;
                using (var resp = (HttpWebResponse)req.GetResponseAsync().Result)
                {
                    return resp.ResponseUri;
                }
            }
            catch (Exception ex) 
            {
                Console.WriteLine (ex.Message);
            }
                       return null;
        }
        /// <summary>
        /// Its public lower-case fields let a JSON serializer that maps by member name fill the
        /// nested structure directly. The getters below read the first marker, with fallbacks.
        /// </summary>
        public class GoogleMapsJsonOutput
        {
            public class Position
            {
                public double lat;
                public double lng;

                public override string ToString()
                {
                    // Formats as "lat,lng", for example lat 47.6 and lng -122.3 become
                    // "47.6,-122.3" under a culture that uses a dot.
                    return String.Format ("{0},{1}", lat, lng);
                }
            }

            public class Overlays
            {
                public class Marker
                {
                    public class InfoWindow
                    {
                        public List<string> addressLines;
                    };

                    public Position latlng;
                    public string name;
                    public string laddr;
                    public InfoWindow infoWindow;
                };
                public List<Marker> markers;
            };

            public class ViewPort
            {
                public Position center;
            };

            public ViewPort viewport;
            public Overlays overlays;

            /// <summary>
            /// Returns the first marker's name, or its laddr when the name is null. Returns null
            /// when there are no markers.
            /// </summary>
            public string GetName()
            {
                string ret = null;
                if (overlays !=null && overlays.markers != null && overlays.markers.Count > 0)
                {
                    ret = overlays.markers[0].name ?? overlays.markers[0].laddr;
                }

                return ret;   
            }

            /// <summary>
            /// Prefers the first marker's position and falls back to the viewport center. Returns
            /// null when neither exists.
            /// </summary>
            public Position GetPosition()
            {
                Position ret = null;
                if (overlays != null && overlays.markers != null && overlays.markers.Count > 0)
                {
                    ret = overlays.markers[0].latlng;
                }
                if (ret == null && viewport != null)
                {
                    ret = viewport.center;
                }

                return ret;
            }

            /// <summary>
            /// Joins the first marker's address lines with newlines, for example ["1 Main
            /// St","Springfield"] becomes "1 Main St\nSpringfield". Returns null when any level is
            /// missing.
            /// </summary>
            public string GetAddress()
            {
                string ret = null;
                if (overlays != null 
                    && overlays.markers != null 
                    && overlays.markers.Count > 0
                    && overlays.markers[0].infoWindow != null
                    && overlays.markers[0].infoWindow.addressLines != null)
                {
                    ret = String.Join("\n", overlays.markers[0].infoWindow.addressLines);
                }

                return ret;   
            }
        }

        /// <summary>
        /// Lazy builds the regex only on first use. The pattern must match the whole text: only
        /// letters, digits, dots and hyphens, ending in one of the listed suffixes. So
        /// "mail.example.co" matches, while "example.com/path" and "example.io" do not.
        /// </summary>
        static readonly Lazy<Regex> _DnsRegex = new Lazy<Regex>(() => 
            new Regex (@"^[a-zA-Z.0-9-]+(\.com|\.net|\.edu|\.org|\.co|\.gov)$"));

        /// <summary>
        /// Returns true when the text was handled as a command, so the caller stops; false sends it
        /// as plain text. A registered command is started but not awaited. Its failure later shows
        /// an alert through the OnlyOnFaulted continuation, and true has already been returned.
        /// </summary>
        static async Task<bool> ExecuteFeedCommandAsync(IContextProvider context, string commandLine, long feedId) 
        {
            // A missing feed makes feed.Identifier throw here. SendTextToFeed catches that and
            // shows its "Command not found" dialog.
            var feed = App.Shared.Storage.Locked(sc => sc.GetObjectById<Feed>(feedId));
            var feedKey = feed.Identifier;
            var id = App.Shared.Storage.Locked(sc => sc.App.DefaultIdentity);
            var commandArgs = commandLine.Split(' ');
            // The lookup key is the first space-separated word in lower case, so "Roll 2d6" looks
            // up "roll". The handler receives the full command line.
            if (commandArgs.Length > 0 && AppSupport.RegisteredCommands.TryGetValue(commandArgs[0].ToLower(), out var cmd))
            {
                cmd(context, feedKey, commandLine).ContinueWith(t =>
                {
                    PlatformTasks.AlertDialog(context, Catalog.GetString("Error"),
                        Catalog.GetString("Sorry, we couldn't run this command."), null);
                }, TaskContinuationOptions.OnlyOnFaulted)
                    .IgnoreExceptions(true);
                return true;
            }

            // Example: "mii waves" becomes msg "waves" and the activity text "/me waves". It is
            // shared on the dispatcher from a background task.
            if (commandLine.StartsWith("mii ", StringComparison.OrdinalIgnoreCase))
            {
                OSMTask.Factory.StartNew(() =>
                {
                    var msg = commandLine.Substring(4);
                    var meIs = string.Format("/me {0}", msg);
                    new DispatchAdapter().Hop(() =>
                    {
                        App.AppPipelineProvider.Instance.EventCoordinator
                            .FeedActivity.ShareFeedActivity(meIs, feedKey, 15);
                    });
                }).DieOnException();
                return true;
            }

            return false;
        }

        public static async Task SendWebContentToFeed(string link, long feedId, string sourceAppId = null)
		{
			if (!link.Contains ("://")) {
				link = string.Format("http://{0}", link);
			}

			var urlToStoryRequest = new LDUrlToStoryRequest { Url = link };

			var response = await (await Core.Messaging.Pipeline.SharedInstance.Client.MsgClient).Call<LDUrlToStoryResponse>(urlToStoryRequest);

			if (response.ResponseType.StartsWith("obj/", StringComparison.Ordinal))
			{
				var responseType = response.ResponseType.Substring(4);
				var s = System.Text.Encoding.UTF8.GetString(response.ResponseData);
				var stuff = JsonUtils.DeserializeObject<Dictionary<string, object>>(s);
				await SendTypedDictionaryToFeed(responseType, stuff, feedId, sourceAppId);
			}
		}

	    /// <summary>
	    /// Always overwrites AppIdentifier, even with null. The flag keys only turn Hidden, Silent
	    /// and Ack on and never clear them, and hidden and silent apply only to IRenderableObj. A
	    /// null dict is allowed. Everything sits in one try, so an invalid base64 payload is logged
	    /// and the json key after it is skipped.
	    /// </summary>
	    static void SetCommonFields(IObj obj, Dictionary<string, object> dict, string sourceAppId)
	    {
	        obj.AppIdentifier = sourceAppId;
	        try
	        {
	            if (obj is IRenderableObj robj)
	            {
	                var hidden = GetBoolFromDictionary(dict, "hidden", false);
	                if (hidden)
	                {
	                    robj.Hidden = true;
	                }

	                var silent = GetBoolFromDictionary(dict, "silent");
	                if (silent)
	                {
	                    robj.Silent = true;
	                }
	            }
	            var ackRequested = GetBoolFromDictionary(dict, "ackRequested", false);
	            if (ackRequested)
	            {
	                obj.Ack = true;
	            }

	            if (dict != null)
	            {
	                if (dict.ContainsKey("callback"))
	                {
	                    obj.Callback = dict["callback"] as string;
	                }
	                if (dict.ContainsKey("payload"))
	                {
	                    var objPayload = dict["payload"];
	                    // The payload must be a base64 string. Any other value is logged and left
	                    // off the object.
	                    if (objPayload is string)
	                    {
	                        obj.Payload = CommonUtils.FromBase64String((string) objPayload);
	                    }
	                    else
	                    {
	                        Logger.WriteLine("Malformatted obj payload!");
	                    }
	                }
	                if (dict.ContainsKey("json"))
	                {
	                    try
	                    {
	                        var objJson = dict["json"];
	                        if (objJson is Dictionary<string, object> drval)
	                        {
	                            obj.Json = drval;
	                        }
	                        else
	                        {
	                            // Accepts a ready dictionary, a JSON string, or any other object
	                            // whose ToString yields JSON text. A parse failure is logged and
	                            // does not stop the object from being built.
	                            var json = objJson as string ?? objJson.ToString();
	                            obj.Json = JsonUtils.DeserializeObject<Dictionary<string, object>>(json);
	                        }
	                    }
	                    catch (Exception ex)
	                    {
	                        Logger.WriteLine("Failed to add json metadata {0}", ex);
	                    }
	                }
	            }
	        }
	        catch (Exception ex)
	        {
	            Logger.WriteLine("Error setting field, {0}", ex);
	        }
	    }

		/// <summary>
		/// "like" does not build a sendable. It schedules a like of an existing stored object, and
		/// that object must have a message id or the call logs and returns without sending. Every
		/// other type is built by SendableForTypedDictionary and then sent to the feed.
		/// </summary>
		public static async Task SendTypedDictionaryToFeed(String type, Dictionary<String, object> dict, long feedId, string sourceAppId = null, Stream blobStream = null)
		{
			if (type == "like")
			{
				// objectId must be stored as a boxed long. A boxed int or a string gives null here
				// and throws "No objectId found".
				var objectId = dict["objectId"] as long?;
				if (!objectId.HasValue)
				{
					throw new Exception("No objectId found");
				}
				var likedObj = App.Shared.Storage.Locked(sc => sc.GetObjectById<DbObj>(objectId ?? -1));
				if (likedObj == null)
				{
					throw new Exception("Couldnt find object to like");
				}
				if (!likedObj.MessageId.HasValue)
				{
					Logger.WriteLine("message doesnt have a unique id");
					return;
				}
				var feed = App.Shared.Storage.Locked(sc => sc.GetObjectById<Feed>(feedId));
				await Core.Messaging.Pipeline.SharedInstance.Client.MessageSender.ScheduleMessage(new App.LikeSender(feed, likedObj, false, 1), false);
				return;
			}

			var obj = SendableForTypedDictionary (type, dict, sourceAppId, blobStream);

			await obj.SendToFeedAsync(feedId);
		}

        /// <summary>
        /// Changes the caller's dictionary: any appIdentifier entry is removed and replaced by
        /// sourceAppId when one is given. The file branch depends on this because it passes dict on
        /// as options. An unmatched type ends in an ArgumentException.
        /// </summary>
        public static ISendable SendableForTypedDictionary(String type, Dictionary<String, object> dict
		                                                   , string sourceAppId = null, Stream blobStream = null)
		{
          if (dict.ContainsKey("appIdentifier"))
                dict.Remove("appIdentifier");
            if (!string.IsNullOrEmpty(sourceAppId))
                dict["appIdentifier"] = sourceAppId;

            // An imageUrl is downloaded three times: 540 for ThumbnailHash, 540 again for
            // DisplayThumbnailHash unless displayThumbnailUrl will supply it, and 1920 for
            // FullSizeHash with its width and height recorded.
            if (type == "app" || type == "rdl") {
                
				var obj = Sendable<IAppObj>.Create ();
				obj.Obj.Type = type;
				SetCommonFields (obj.Obj, dict, sourceAppId);

				if (dict.ContainsKey ("imageUrl")) {
					var imageUrl = dict ["imageUrl"] as string;
                    var uri = new Uri(imageUrl);

                    var downloaded = PlatformUtils.ResizeImage(uri, 540);

     					obj.AttachBlob(downloaded.Image,
    						(d) => d.ThumbnailHash, downloaded.MimeType ?? "image/jpeg", "picture", GarteviaBlobProcessor.THUMBNAIL_CATEGORY);
					if(!dict.ContainsKey("displayThumbnailUrl")){
						var downloaded2 = PlatformUtils.ResizeImage(uri, 540);
						obj.AttachBlob(downloaded2.Image,
							(d) => d.DisplayThumbnailHash, downloaded.MimeType ?? "image/jpeg", "picture", GarteviaBlobProcessor.THUMBNAIL_CATEGORY);
					}

					var w = PlatformUtils.ResizeImage(uri, 1920);
					var fileName = w.MimeType ?? "image/jpeg";
					obj.Obj.FullSizeHeight = w.Height;
					obj.Obj.FullSizeWidth = w.Width;
					obj.AttachBlob (w.Image,
						(d) => d.FullSizeHash, fileName, null, GarteviaBlobProcessor.THUMBNAIL_CATEGORY);
				}
				if (dict.ContainsKey("appName")) {
					obj.Obj.AppName = dict ["appName"] as string;
				}
				if (dict.ContainsKey ("webCallback")) {
					obj.Obj.WebCallback = dict ["webCallback"] as string;
				}
				if (dict.ContainsKey ("noun")) {
					obj.Obj.Noun = dict ["noun"] as string;
				}
				if (dict.ContainsKey ("localizedNoun")) {
					obj.Obj.LocalizedNoun = dict ["localizedNoun"] as string;
				}
				if (dict.ContainsKey ("displayText")) {
					obj.Obj.DisplayText = dict ["displayText"] as string;
				}
				if (dict.ContainsKey ("displayTitle")) {
					obj.Obj.DisplayTitle = dict ["displayTitle"] as string;
				}
				if (dict.ContainsKey ("displayCaption")) {
					obj.Obj.DisplayCaption = dict ["displayCaption"] as string;
				}
				if (dict.ContainsKey ("displayHtmlSmall")) {
					obj.Obj.DisplayHtmlSmall = dict ["displayHtmlSmall"] as string;
				}
				// The display thumbnail comes from the first key present: a ready base64 hash,
				// then inline base64 image data, then a URL. Data and URL failures are wrapped in
				// a new exception and thrown.
				if (dict.ContainsKey("displayThumbnailHash")) {
					obj.Obj.DisplayThumbnailHash = CommonUtils.FromBase64String (dict ["displayThumbnailHash"] as string);
				}
				else if (dict.ContainsKey ("displayThumbnailData")) {
					try {
                        var imgb = CommonUtils.FromBase64String(dict["displayThumbnailData"] as string);
                        var downloaded = PlatformUtils.GetImageReference(imgb);
						obj.Obj.ThumbnailWidth = downloaded.Width;
						obj.Obj.ThumbnailHeight = downloaded.Height;
						obj.AttachBlob(downloaded.Image, x => x.DisplayThumbnailHash
						               , "image/jpeg", null, GarteviaBlobProcessor.THUMBNAIL_CATEGORY);
					}
					catch (Exception ex) {
						throw new Exception("WARNING: Failed to attach blob image thumbnail", ex);
					}
				}
				else if (dict.ContainsKey ("displayThumbnailUrl")) {
					try {
						var inputStream = dict ["displayThumbnailUrl"] as string;
                        var uri = new Uri (inputStream);
						var downloaded = PlatformUtils.ResizeImage (uri, 540);

						obj.Obj.ThumbnailWidth = downloaded.Width;
						obj.Obj.ThumbnailHeight = downloaded.Height;
						obj.AttachBlob (downloaded.Image, x => x.DisplayThumbnailHash
							, "image/jpeg", null, GarteviaBlobProcessor.THUMBNAIL_CATEGORY);
					}
					catch (Exception ex) {
						throw new Exception ("WARNING: Failed to attach blob image", ex);
					}
				}


				// MimeType is set before the file blob is attached, because both AttachBlob calls
				// below read obj.Obj.MimeType.
				if (dict.ContainsKey("mimeType")) {
					obj.Obj.MimeType = dict ["mimeType"] as string;
				}

				string fileUrl = null;
				if (dict.ContainsKey ("fileUrl")) {
					fileUrl = dict ["fileUrl"] as string;
				}

				// A caller-supplied stream takes priority over fileUrl. A failure opening the URL
				// is written to the console and rethrown.
				if(blobStream != null) {
					obj.AttachBlob(blobStream, (d) => d.FileHash, obj.Obj.MimeType, null, null);
				}
				else if (fileUrl != null) {
					try {
						var inputStream = PlatformUtils.GetReadableStream (new Uri (fileUrl));
						obj.AttachBlob (inputStream, (d) => d.FileHash, obj.Obj.MimeType, null, null);
					}
					catch (Exception ex) {
						Console.WriteLine ("Error attachig file to obj: {0}", ex);
						throw ex;
					}
				}

                return obj;
            }
            else if (type == "custom_pack") {
				var packObj = Sendable<ICustomPackObj>.Create ();
				if (dict.ContainsKey ("customName")) {
					packObj.Obj.DisplayTitle = dict ["customName"] as string;
				}
				if (dict.ContainsKey ("thumbnailHash")) {
					packObj.Obj.DisplayThumbnailHash = CommonUtils.FromBase64String (dict ["thumbnailHash"] as string);
				}
				if (dict.ContainsKey ("json")) {
					packObj.Obj.EncodedJson = dict ["json"] as string;
				}
				return packObj;
			}
			else if (type == "picture") {
				// forceThumbnail is applied only to inline imageData. The URL path always passes
				// false. A non-string imageData makes the cast throw.
				var forceThumb = GetBoolFromDictionary(dict, "forceThumbnail", false);
                if (dict.ContainsKey("imageData"))
				{
					var imgBytes = CommonUtils.FromBase64String((string) dict["imageData"]);
					var picObj = Sendable<IPictureObj>.Create(imgBytes, forceThumb);
                    SetCommonFields(picObj.Obj, dict, sourceAppId);
                    return picObj;
				}
				else if (dict.ContainsKey ("imageUrl")) {
					var imageUrl = dict ["imageUrl"] as string;
					var uri = new Uri(imageUrl);
					var picObj = Sendable<IPictureObj>.Create (uri, false);
                    SetCommonFields(picObj.Obj, dict, sourceAppId);
					return picObj;
				}
				else
				{
					throw new ArgumentException("Picture obj with no image data");
				}
			}
			else if (type == "animatedGif" || type == "animated_gif") {
				bool fThumb = false;
				if (dict.ContainsKey ("forceThumbnail")) {
					bool.TryParse(dict ["forceThumbnail"] as string, out fThumb);
				}

				if (dict.ContainsKey ("imageData")) {
					var imgBytes = CommonUtils.FromBase64String ((string)dict ["imageData"]);
					var gifObj = Sendable<IAnimatedGifObj>.CreateAnimatedGif (imgBytes, fThumb);
					var emote = GetBoolFromDictionary(dict, "emote", false);
					if (emote == true)
					{
						gifObj.Obj.Emote = true;
					}
					SetCommonFields(gifObj.Obj, dict, sourceAppId);
					return gifObj;
				} else if (dict.ContainsKey ("imageUrl")) {
					var imageUrl = dict ["imageUrl"] as string;
					var uri = new Uri (imageUrl);
					try
					{
						var stream = PlatformUtils.GetReadableStream (uri);
						var gifObj = Sendable<IAnimatedGifObj>.CreateAnimatedGif (stream);
						var emote = GetBoolFromDictionary(dict, "emote", false);
						if (emote == true)
						{
							gifObj.Obj.Emote = true;
						}
						SetCommonFields(gifObj.Obj, dict, sourceAppId);
						return gifObj;
					}
					catch (Exception ex)
					{
						Logger.WriteLine("Failed to load gif from url {0}, {1}", imageUrl, ex);
						throw;
					}
				} else {
					throw new ArgumentException ("Picture obj with no image data");
				}

			}
			else if (type == "file") {
				String mimeType = null;
				if (dict.ContainsKey ("mimeType")) 
				{
					mimeType = dict ["mimeType"] as string;
				}

				if (dict.ContainsKey ("fileData"))
				{
					var fileBytes = CommonUtils.FromBase64String((string) dict["fileData"]);
					var fileObj = Sendable<IFileObj>.Create();
					
					using (var temporaryStream = new MemoryStream(fileBytes)) {
						fileObj.AttachBlob (temporaryStream, (d) => d.FileHash, "application/octet-stream", null, null);
						SetCommonFields(fileObj.Obj, dict, sourceAppId);
						fileObj.Obj.MimeType = mimeType;
					}
					return fileObj;
				}
				else if (dict.ContainsKey ("fileUrl"))
				{
					var fileUrl = dict ["fileUrl"] as string;
					return SendableForUri(new Uri(fileUrl), mimeType, dict);
				}
				else
				{
					throw new ArgumentException("File obj with no file data");
				}
			}
			else if (type == "location") {
				var locObj = Sendable<ILocationObj>.Create ();
				SetCommonFields(locObj.Obj, dict, sourceAppId);
				if (dict.ContainsKey ("customName")) {
					locObj.Obj.CustomName = dict ["customName"] as string;
				}
                if (dict.ContainsKey("placeName")) {
                    locObj.Obj.PlaceName = dict["placeName"] as string;
                }
				if (dict.ContainsKey("latitude")) {
					locObj.Obj.Latitude = Convert.ToDouble(dict ["latitude"], System.Globalization.CultureInfo.InvariantCulture);
				}
				if (dict.ContainsKey ("longitude")) {
					locObj.Obj.Longitude = Convert.ToDouble(dict ["longitude"], System.Globalization.CultureInfo.InvariantCulture);
				}

				if (dict.ContainsKey ("thumbnailData")) {
					try {
						var thumb = CommonUtils.FromBase64String (dict ["thumbnailData"] as string);
						using (var ms = new MemoryStream(thumb)) {
							locObj.AttachBlob (ms,
							(d) => d.ThumbnailHash, "image/png", "location", GarteviaBlobProcessor.THUMBNAIL_CATEGORY
							);
						}
					}
					catch (Exception) {
						Logger.WriteLine ("WARNING: Failed to attach blob image thumbnail");
						throw;
					}
				}
                else if (dict.ContainsKey("thumbnailUrl"))
                {
                    var url = dict["thumbnailUrl"] as string;
                    locObj.AttachBlob(PlatformUtils.GetReadableStream(new Uri(url)),
                        (d) => d.ThumbnailHash, "image/png", "location", GarteviaBlobProcessor.THUMBNAIL_CATEGORY
                        );
                }

					return locObj;
			}
			else if (type == "text") {
				// A missing "text" key throws from the indexer before this null check runs. The
				// check catches a value that is null or not a string.
				var text = dict["text"] as string;
				if (text == null)
				{
					throw new ArgumentException("no 'text' field found for text object");
				}
				var textObj = Sendable<ITextObj>.Create();
				SetCommonFields(textObj.Obj, dict, sourceAppId);
				textObj.Obj.Text = text;
				return textObj;
			}
			else if (type == "comment") {
                // The comment target must be a stored object whose id is boxed as a long and that
                // has a message id. The comment's ReferenceId is the encoded typed id of that
                // message, read under the storage lock.
                var objectId = dict["objectId"] as long?;
                if (!objectId.HasValue)
                {
                    throw new Exception("No objectId found");
                }
                var obj = App.Shared.Storage.Locked(sc => sc.GetObjectById<DbObj>(objectId ?? -1));
				if (obj == null)
				{
					throw new Exception("Couldnt find object for comment");
				}
				if (!obj.MessageId.HasValue)
				{
					throw new Exception("message doesnt have a unique id");
				}

				var text = dict["text"] as string;
				if (text == null)
				{
					throw new ArgumentException("no 'text' field found for comment object");
				}
                var commentObj = Sendable<ICommentObj>.Create();
                SetCommonFields(commentObj.Obj, dict, sourceAppId);

                commentObj.Obj.ReferenceId = App.Shared.Storage.Locked(sc => sc.GetObjectById<MMessage>(obj.MessageId.Value).TypedId.Encoded);
                commentObj.Obj.Text = text;
				return commentObj;
			}
			else if(type.StartsWith("+")) {

				var obj = Sendable<IDataObj>.Create();
				obj.Obj.Type = type;

				if (dict.ContainsKey("imageUrl"))
				{
					var imageUrl = dict["imageUrl"] as string;
					var uri = new Uri(imageUrl);
					var downloaded = PlatformUtils.ResizeImage(uri, 540);

					obj.AttachBlob(downloaded.Image,
						(d) => d.ThumbnailHash, downloaded.MimeType ?? "image/jpeg", "picture", GarteviaBlobProcessor.THUMBNAIL_CATEGORY);


					var downloaded2 = PlatformUtils.ResizeImage(uri, 1920);
					var fileName = downloaded2.MimeType ?? "image/jpeg";
					obj.Obj.FullSizeHeight = downloaded2.Height;
					obj.Obj.FullSizeWidth = downloaded2.Width;
					obj.AttachBlob(downloaded2.Image,
						(d) => d.FullSizeHash, fileName, null, GarteviaBlobProcessor.THUMBNAIL_CATEGORY);

				}
				if (dict.ContainsKey("text"))
				{
					obj.Obj.Text = dict["text"] as string;
				}
				if (dict.ContainsKey("noun"))
				{
					obj.Obj.Noun = dict["noun"] as string;
				}
				if (dict.ContainsKey("mimeType"))
				{
					obj.Obj.MimeType = dict ["mimeType"] as string;
				}

                SetCommonFields(obj.Obj, dict, sourceAppId);
                string fileUrl = null;
                if (dict.ContainsKey("fileUrl"))
                {
                    fileUrl = dict["fileUrl"] as string;
                }

                // Attaches the file the same way as the app branch: a given stream first,
                // otherwise fileUrl. An open failure is wrapped and thrown.
                if (blobStream != null)
                {
                    obj.AttachBlob(blobStream, (d) => d.FileHash, obj.Obj.MimeType, null, null);
                }
                else if (fileUrl != null)
                {
                    try
                    {
                        var inputStream = PlatformUtils.GetReadableStream(new Uri(fileUrl));
                        obj.AttachBlob(inputStream, (d) => d.FileHash, obj.Obj.MimeType, null, null);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Error attachig file to obj", ex);
                    }
                }

                return obj;
			}
			throw new ArgumentException (String.Concat ("Unsupported sendable type ", type));
		}

		/// <summary>
		/// A stored bool is returned as is. A string counts as true only when it equals "true"
		/// ignoring case, so "TRUE" gives true and "yes" gives false. A missing key, a null dict or
		/// another value type such as int 1 returns defaultValue.
		/// </summary>
		private static bool GetBoolFromDictionary(Dictionary<string, object> dict, string key, bool defaultValue = false)
		{
			if (dict != null)
			{
				if (dict.ContainsKey(key))
				{
					var value = dict[key];
					if (value is bool)
					{
						return (bool)value;
					}
					var valueStr = value as string;
					if (valueStr != null)
					{
						return string.Equals(valueStr, "true", StringComparison.OrdinalIgnoreCase);
					}
				}
			}
			return defaultValue;
		}
	}
}
