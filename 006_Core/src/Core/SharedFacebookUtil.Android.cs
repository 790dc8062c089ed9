/*
 * Wraps calls to the Facebook Graph API for the app. The access token and the list of granted
 * permissions are cached in static fields and stored in the "apps" preferences. The other methods
 * read the token to build request URLs, so it must be set before they are called, and several of
 * them throw when it is null. The nested DataContract types map the JSON replies. ShareAlbum
 * drives the user flow: pick a privacy option, create an album, upload each picture with progress,
 * then show a toast or an alert. HandleFacebookError turns Graph error codes into dialogs and
 * clears the token on session errors.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;

using System.Net.Http;
using System.Net.Http.Headers;

using System.Threading.Tasks;
using System.Threading;

using Core;
using Core.Model;
using Core.Html;

namespace Core
{
	public static partial class SharedFacebookUtil
	{
		/// <summary>
		/// JSON profile reply; the picture URL sits two levels down, under picture, then data, then
		/// url.
		/// </summary>
		[DataContract]
		public class Profile
		{
			[DataMember(Name = "id")]
			public string Id;
			[DataMember(Name = "name")]
			public string Name;
			[DataMember(Name = "email")]
			public string Email;
			[DataMember(Name = "picture")]
			public ProfilePicture Picture;

			[DataContract]
			public class ProfilePicture
			{
				[DataMember(Name = "data")]
				public ProfilePictureData Data;

				[DataContract]
				public class ProfilePictureData
				{
					[DataMember(Name = "url")]
					public string Url;
					[DataMember(Name = "is_silhouette")]
					public bool IsSilhouette;
				}

			}
		} // Profile

		[DataContract]
		public class CreateAlbumResponse
		{
			[DataMember(Name = "id")]
			public string Id;
		}

		/// <summary>
		/// Envelope that HandleFacebookError fills from the exception's Reason text; its Error
		/// member decides which dialog is shown.
		/// </summary>
		[DataContract]
		public class ErrorResponse
		{
			[DataMember(Name = "error")]
			public FacebookError Error;
		}

		/// <summary>
		/// Code is the value matched by HandleFacebookError's switch and range check; Subcode is
		/// mapped but not consulted there.
		/// </summary>
		[DataContract]
		public class FacebookError
		{
			[DataMember(Name = "message")]
			public string Message;
			[DataMember(Name = "type")]
			public string Type;
			[DataMember(Name = "code")]
			public int Code;
			[DataMember(Name = "error_subcode")]
			public int Subcode;
		}

		[DataContract]
		public class UploadPhotoResponse
		{
			[DataMember(Name = "id")]
			public string Id;
			[DataMember(Name = "post_id")]
			public string PostId;
		}

		[DataContract]
		public class FriendProfile
		{
			[DataMember(Name = "id")]
			public string Id;
			[DataMember(Name = "name")]
			public string Name;
		}

		/// <summary>
		/// One page of the friends list; Paging.Next holds the URL of the following page, which
		/// ImportFriendsAsync requests next.
		/// </summary>
		[DataContract]
		public class Friends
		{
			[DataMember(Name = "data")]
			public List<FriendProfile> ProfileList;

			[DataMember(Name = "paging")]
			public Page Paging;

			[DataContract]
			public class Page
			{
				[DataMember(Name = "next")]
				public string Next;
			}
		}

		/// <summary>
		/// Reply from the permissions endpoint; UpdatePermissionsAsync keeps only the entries whose
		/// Status is "granted".
		/// </summary>
		[DataContract]
		public class PermissionData
		{
			[DataMember(Name = "data")]
			public List<Permission> PermissionList;

			[DataContract]
			public class Permission
			{
				[DataMember(Name = "permission")]
				public string Name;
				[DataMember(Name = "status")]
				public string Status;
			}
		}

		/// <summary>
		/// Cache for the token; null means either not yet loaded or no token stored, so a
		/// signed-out user causes a preferences read on every get.
		/// </summary>
		private static string _AccessToken;
		public static string AccessToken
		{
			get
			{
				// Locking on the type object serializes the lazy load across threads; the
				// Permission property and UpdatePermissionsAsync lock on the same object.
				lock (typeof(SharedFacebookUtil))
				{
					if (_AccessToken == null)
					{
						var app_prefs = AppPreferences.Load("apps");
						_AccessToken = app_prefs.Get<string>("FacebookAccessToken", null);
					}

					return _AccessToken;
				}
			}

			// Writes through to preferences before updating the cache, so storing null (as
			// HandleFacebookError does) also keeps later loads at null.
			set
			{
				var app_prefs = AppPreferences.Load("apps");
				app_prefs.Edit().Set<string>("FacebookAccessToken", value).Save();

				_AccessToken = value;
			}
		}

		/// <summary>
		/// Cached list of granted permission names, deserialized from a JSON string stored under
		/// "FacebookPermissions".
		/// </summary>
		private static List<string> _Permissions;
		public static List<string> Permission
		{
			get
			{
				lock (typeof(SharedFacebookUtil))
				{
					if (_Permissions == null)
					{
						var app_prefs = AppPreferences.Load("apps");
						var permissions_string = app_prefs.Get<string>("FacebookPermissions", null);

						if (permissions_string != null)
						{
							_Permissions = JsonUtils.DeserializeObject<List<string>>(permissions_string);
						}
					}

					// With nothing stored, a fresh empty list is returned and the cache stays
					// null, so the next get reads preferences again; otherwise the cached instance
					// itself is handed out, so changes a caller makes to it change the cache but
					// not the stored string.
					if (_Permissions == null)
						return new List<string>();
					else
						return _Permissions; 
				}
			}

			set
			{
				lock (typeof(SharedFacebookUtil))
				{
					// A null list is saved as a null string, which the getter later reports as an
					// empty list.
					var permissions_string = value == null ? null : JsonUtils.SerializeObject(value);
					var app_prefs = AppPreferences.Load("apps");
					app_prefs.Edit().Set<string>("FacebookPermissions", permissions_string).Save();

					_Permissions = value;
				}
			}
		}

		/// <summary>
		/// Without a token this is false. With a token it is true only if every requested name is
		/// in the cached list; with no arguments, All returns true, so a token alone is enough.
		/// </summary>
		public static bool HasSessionWithPermissions(params string[] permissions)
		{
			if (AccessToken == null)
				return false;

			var current_permissions = Permission;

			return permissions.All(p => current_permissions.Contains(p));
		}

		/// <summary>
		/// Has no await of its own and returns no task, so callers cannot wait for the share;
		/// results and errors surface only through the progress UI, dialogs and the log.
		/// </summary>
		public static async void ShareAlbum(IContextProvider context, Feed feed, List<FeedSettingsPhotosViewModel.FeedPhoto> pictures)
		{
			var titlePublic = Vernacular.Catalog.GetString("Public", "Sharing option in facebook. Make this publicly available to the everyone in the world.");
			var titleFriends = Vernacular.Catalog.GetString("Friends", "Sharing option in facebook. Make this publicly available only to your friends.");
			var titleOnlyYou = Vernacular.Catalog.GetString("Only You", "Sharing option in facebook. Make this publicly available only to yourself.");
			var useOptions = new[] { titlePublic, titleFriends, titleOnlyYou };
			// The selection task yields an index into useOptions; the continuation maps it back to
			// a privacy value.
			var optionTask = PlatformTasks.OptionsSelection(context, Vernacular.Catalog.GetString("Privacy Settings"), useOptions);

			var ignoredTask = optionTask.ContinueWith( t => {
				GA.TrackEvent(GA.Category.Sharing, GA.Action.ShareAlbumToFacebook);

				var option = t.Result;
				// The chosen title is compared against each option, for example index 1 gives
				// titleFriends and so "ALL_FRIENDS"; "SELF" is the fallback.
				var privacy = "SELF";

				if (useOptions[option] == titlePublic) privacy = "EVERYONE";
				else if (useOptions[option] == titleFriends) privacy = "ALL_FRIENDS";
				else if (useOptions[option] == titleOnlyYou) privacy = "SELF";

				// The upload is started on the thread pool and not awaited, so the continuation
				// finishes as soon as it is scheduled.
				Task.Run(async () => {
					AppProgress progress = null;
					try
					{
						// progress is declared before this call so the cancel lambda can reach its
						// CancelTokenSource when the user asks to cancel.
						progress = new AppProgress( 0, 
							Vernacular.Catalog.GetString("Uploading : {0}%", "https://translations.example/2014_June_V1/SharedFacebookUtil_934.jpg"), 
							Vernacular.Catalog.GetString("Canceling Upload...", "https://translations.example/2014_June_V1/SharedFacebookUtil_934_2.jpg"), 
							o => { Logger.WriteLine("AppProgress.CancellationRequested"); progress.CancelTokenSource.Cancel(); } );

						progress.New(context);

						Logger.WriteLine("[Facebook] Title: {0} Privacy: {1}", feed.Name, privacy);
						// The album must exist before any upload; if creation fails, the outer
						// catch shows a network alert and no picture is sent.
						var albumId = await CreateAlbumAsync(feed.Name, privacy);
						Logger.WriteLine("[Facebook] AlbumId: {0}", albumId);

						// upload_index counts completed uploads only, and the percent is computed
						// from it with integer division; for example, 1 of 3 shows 33. An upload
						// whose reply fails to parse returns null without throwing, and it still
						// counts.
						int upload_index = 0;
						Exception upload_error = null;
						foreach (var pic in pictures)
						{
							try 
							{
								Logger.WriteLine("[Facebook] Uploading photo {0}", pic.FileName);
							
								await UploadPhotoAsync(pic.FileName, albumId);

								upload_index++;
								var progress_percent = (int)((upload_index * 100) / pictures.Count);
								progress.ShowPercent(progress_percent);
							}
							catch (OperationCanceledException) { throw; }
							catch (Exception e)
							{
								// Only the most recent failure is kept.
								upload_error = e;
								Logger.WriteLine("[Facebook] Exception while uploading picture to facebook: {0}", e);

								var mhte = e as DorrobexHttpException;
								if (mhte != null)
								{
									// A failed HTTP request with no result, or any HTTP failure
									// after the screen is finishing, skips to the next picture.
									// Every failure is logged and remembered, and the loop also
									// continues.
									if (mhte.Result == null)
										continue;

									if (context.IsFinishedOrFinishing)
										continue;
								}
							}
						}

						// The error is rethrown only when nothing succeeded; if 2 of 5 fail, the
						// flow still ends with the success toast.
						if (upload_index == 0 && upload_error != null)
							throw upload_error;

						// progress is cleared after Done so the outer catch blocks do not call
						// Done a second time.
						progress.Done();
						progress = null;

						var progress_message = Vernacular.Catalog.GetString("Album successfully shared with friends", null);
						Logger.WriteLine("[Facebook] Share album success");

						// The toast is shown only while the screen is still alive.
						if (!context.IsFinishedOrFinishing)
							PlatformTasks.ShowProgressToast(context, progress_message);
					}
					catch (OperationCanceledException e)
					{
						if (progress != null)
							progress.Done();
						Logger.WriteLine("[Facebook] Share album upload canceled by user.");
					}
					catch (Exception e)
					{
						// Default text, used for non-HTTP errors and for HTTP exceptions whose
						// Result is not an HttpResponseMessage; a response status then picks the
						// 503 text or the generic one.
						var progress_message = Vernacular.Catalog.GetString("Please retry later", null);
						var progress_title = Vernacular.Catalog.GetString("Network Unavailable", null);

						var mhte = e as DorrobexHttpException;
						if (mhte != null)
						{
							var resp = mhte.Result as HttpResponseMessage;
							if (resp != null)
							{
								if (resp.StatusCode == HttpStatusCode.ServiceUnavailable)
								{
									progress_message = Vernacular.Catalog.GetString("Please retry later - Service Unavailable", null);
									progress_title = Vernacular.Catalog.GetString("Facebook Service Unavailable", null);
								}
								else
								{
									progress_message = Vernacular.Catalog.GetString("Please retry later - Not a service error", null);
									progress_title = Vernacular.Catalog.GetString("Network Service Unavailable", null);
								}
							}
						}

						if (progress != null)
							progress.Done();
						Logger.WriteLine("[Facebook] Exception while creating album: {0}", e);

						if (!context.IsFinishedOrFinishing)
							PlatformTasks.AlertDialog(context, progress_title, progress_message, null);
					}
				});
			});
		}

		/// <summary>
		/// Parses the exception's Reason as an ErrorResponse. Codes 102 and 190 clear the token,
		/// both the cache and the stored value, and show an access-denied alert. Codes 1, 2, 4 and
		/// 17 show a service-unavailable alert. Every other case, including a null Reason or a
		/// missing error, falls through to a generic network alert.
		/// </summary>
		public static void HandleFacebookError(IContextProvider context, DorrobexHttpException e)
		{
			if (e.Reason != null)
			{
				var json = JsonUtils.DeserializeObject<ErrorResponse>(e.Reason);
				var error = json.Error;

				if (error != null)
				{
					switch (error.Code)
					{
						case 102:
						case 190:
							Logger.WriteLine("Session error while creating album.  Login status or access token has expired, been revoked, or is otherwise invalid. Code: {0} Reason: {1}", error.Code, error.Message);
							AccessToken = null;
							PlatformTasks.AlertDialog(context, Vernacular.Catalog.GetString("Access Denied", "https://translations.example/2014_June_V1/SharedFacebookUtil_298.jpg"), Vernacular.Catalog.GetString("Please retry later", "https://translations.example/2014_June_V1/SharedFacebookUtil_298_2.jpg"), null);
							return;

						case 1:
						case 2:
						case 4:
						case 17:
							Logger.WriteLine("Session error while creating album.  Temporary issue due to downtime or throttling - Retry the operation after waiting and examine your API request volume Code: {0} Reason: {1}", error.Code, error.Message);
							PlatformTasks.AlertDialog(context, Vernacular.Catalog.GetString("Facebook Service Unavailable", null), Vernacular.Catalog.GetString("Please retry later", null), null);
							return;
					}

					// Reached only for codes that the switch did not handle: 10, or 200 through
					// 299, so 299 matches and 300 does not.
					if (error.Code == 10 || (error.Code >= 200 && error.Code < 300))
					{
						Logger.WriteLine("Missing Permission in the access token.  Facebook may have changed their privacy settings. Code: {0} Reason: {1}", error.Code, error.Message);
						PlatformTasks.AlertDialog(context, Vernacular.Catalog.GetString("Access Denied", null), Vernacular.Catalog.GetString("Please sign in again.", null), null);
						return;
					}
				}
			}

			Logger.WriteLine("Error calling into Facebook: {0}", e);
			PlatformTasks.AlertDialog(context, Vernacular.Catalog.GetString("Network Unavailable", null), Vernacular.Catalog.GetString("Please retry later", null), null);
		}

		/// <summary>
		/// POSTs the name and privacy as form fields to the albums endpoint and returns the id from
		/// the JSON reply; a null token is formatted as an empty string in the URL.
		/// </summary>
		public static async Task<string> CreateAlbumAsync(string name, string privacy)
		{
			var url = string.Format("https://graph.facebook.com/me/albums?access_token={0}", AccessToken);
			var values = new Dictionary<string, string>
				{
					{ "name", name },
					{ "privacy", privacy },
				};

			var req = new HttpRequestMessage(HttpMethod.Post, url);
			using (var content = new FormUrlEncodedContent(values))
			{
				req.Content = content;

				// The canceller is created with 30*1000, and its CancelToken is passed as the
				// stall token. The ordinary token is None, so an in-flight request is not tied to
				// the user's cancel in ShareAlbum.
				using (new AutoResponseCanceller(30*1000))
				using (var resp = await StallableHttp.Client.SendAsync(req, cancellationToken:
						CancellationToken.None,
						stallCancellationToken: AutoResponseCanceller.CancelToken))
				using (var inputStream = await resp.Content.ReadAsStreamAsync())
				{
					var result = inputStream.Deserialize<CreateAlbumResponse>();
					return result.Id;
				}
			}
		}

		/// <summary>
		/// Sends the file as a multipart part named "source" with its file name to the album's
		/// photos endpoint. It returns the photo id, or null when the reply does not deserialize
		/// (that case is logged). Failures to open the file or to send propagate to the caller.
		/// </summary>
		public static async Task<string> UploadPhotoAsync(string path, string album)
		{
			var url = string.Format("https://graph.facebook.com/v2.0/{0}/photos?access_token={1}", album, AccessToken);

			var req = new HttpRequestMessage(HttpMethod.Post, url);

			// The stream is opened outside the using block but wrapped by StreamContent, whose
			// disposal disposes it.
			var file = new FileStream(path, FileMode.Open, FileAccess.Read);
			using (var content = new MultipartFormDataContent())
			using (var fileContent = new StreamContent(file))
			{
				var disposition = new ContentDispositionHeaderValue("form-data") { Name = "source", FileName = System.IO.Path.GetFileName(path) };
				fileContent.Headers.ContentDisposition = disposition;

				content.Add(fileContent);
				req.Content = content;

				// The upload gets 60*1000, twice the value used for album creation.
				using (new AutoResponseCanceller(60*1000))
				using (var resp = await StallableHttp.Client.SendAsync(req, cancellationToken:
						CancellationToken.None,
						stallCancellationToken: AutoResponseCanceller.CancelToken))
				using (var inputStream = await resp.Content.ReadAsStreamAsync())
				{
					try
					{
						var result = inputStream.Deserialize<UploadPhotoResponse>();
						return result.Id;
					}
					catch (Exception e) 
					{
					 	Logger.WriteLine("UploadPhoto exception: " + e);
						return null;
					}
				}
			}
		}

		/// <summary>
		/// Sends a debug_token request with the token as both the input and the access token, logs
		/// the status, and returns true whatever the response.
		/// </summary>
		public static async Task<bool> ShouldRefreshAccessToken()
		{
			var url = string.Format("https://graph.facebook.com/debug_token?input_token={0}&access_token={0}", AccessToken);
			var req = new HttpRequestMessage(HttpMethod.Get, url);

			using (new AutoResponseCanceller(30*1000))
			using (var resp = await StallableHttp.Client.SendAsync(req, cancellationToken:
					CancellationToken.None,
					stallCancellationToken: AutoResponseCanceller.CancelToken))
			{
				Logger.WriteLine("[Facebook] ShouledRefreshAccessToken: {0}:", resp.StatusCode);
			}

			return true;
		}

		/// <summary>
		/// Follows the paging links one page at a time and hands each page to a background task
		/// that adds the friends as contacts. The loop stops on dialog or token cancel, an
		/// unparsable page, missing paging or an empty page. It returns only the last page's list,
		/// or an empty list if the last fetch gave null.
		/// </summary>
		public static async Task<List<FriendProfile>> ImportFriendsAsync(IContextProvider context, CancellationToken cancellationToken = default(CancellationToken))
		{
			if (AccessToken == null)
				throw new Exception("Missing facebook access token");

			// The dialog handle is completed with TrySetResult(true) on both the normal exit and
			// the exception path.
			var progress_task = PlatformTasks.ProgressDialog(context, string.Empty, Vernacular.Catalog.GetString("Importing facebook friends"), false);

			Friends receivedFriends = null;

			string nextUrl = string.Format("https://graph.facebook.com/me/friends?fields={0},{1}&access_token={2}", "id", "name", AccessToken);

			while (true)
			{
				if (progress_task.Task.IsCanceled)
					break;

				if (cancellationToken.IsCancellationRequested)
					break;

				try
				{
					receivedFriends = await GetFriendsAsyncWithPage(nextUrl);
				}
				catch (Exception e)
				{
					Logger.WriteLine("[Facebook] Exception {0}", e);
					progress_task.TrySetResult(true);

					throw e;
				}

				if (receivedFriends == null)
					break;

				// receivedFriends is reassigned on every pass, so the lambda captures this
				// per-page local to read its own page.
				var receivedPage = receivedFriends;

				// Not awaited: contacts are added while further pages are fetched, and failures of
				// these tasks are not observed here.
				OSMTask.Factory.StartNew(async () =>
					{
						var ids = new Dictionary<RawIdentity, string>();

						foreach (var friend in receivedPage.ProfileList)
						{
							var identity = RawIdentity.Create(friend.Id, RawIdentity.IdentityType.Facebook);
							ids.Add(identity, friend.Name);
						}

						await ActionUtility.AddContactsAsync(ids);
					});

				// Without Paging there is no next link, so the loop ends.
				if (receivedFriends.Paging != null)
					nextUrl = receivedFriends.Paging.Next;
				else
					break;

				// This check runs after nextUrl is updated, so an empty page stops the loop even
				// when a next link exists.
				if (receivedFriends.ProfileList.Count <= 0)
					break;
			}

			progress_task.TrySetResult(true);

			return receivedFriends == null ? new List<FriendProfile>() : receivedFriends.ProfileList;
		}

		/// <summary>
		/// Fetches the URL as given, since it already carries the token. HTTP errors propagate to
		/// the caller; a parse failure is logged and gives null, which ImportFriendsAsync treats as
		/// the end of the list.
		/// </summary>
		private static async Task<Friends> GetFriendsAsyncWithPage(string nextUrl)
		{
			if (AccessToken == null)
				throw new Exception("Missing facebook access token");

			var res = await StallableHttp.Client.GetStringAsync(nextUrl);

			Logger.WriteLine("[Facebook] ImportFriendsAsync: result length: {0}", res == null ? 0 : res.Length);

			try
			{
				return JsonUtils.DeserializeObject<Friends>(res);
			}
			catch (Exception e)
			{
				Logger.WriteLine("[Facebook] ImportFriendAsyncn: parse exception: {0}", e);
			}

			return null;
		}

		/// <summary>
		/// Reads the cached list; with nothing stored, it is empty and the answer is false.
		/// </summary>
		public static bool IsPermissionGranted(string permission)
		{
			return Permission.Contains(permission);
		}

		/// <summary>
		/// Fetches all permission entries, stores the granted names, and returns the full list,
		/// including entries that are not granted. An empty reply leaves the previously stored
		/// permissions in place.
		/// </summary>
		public static async Task<List<PermissionData.Permission>> UpdatePermissionsAsync(CancellationToken cancellationToken = default(CancellationToken))
		{
			if (AccessToken == null)
				throw new Exception("Missing facebook access token");

			var url = string.Format("https://graph.facebook.com/v2.0/me/permissions?access_token={0}", AccessToken);

			var res = await StallableHttp.Client.GetStringAsync(url);

			Logger.WriteLine("[Facebook] UpdatePermissionsAsync: get result: {0}", res);

			var permissionData = JsonUtils.DeserializeObject<PermissionData>(res);

			// The Permission setter locks the same object; Monitor locks are reentrant, so taking
			// it again inside this block does not deadlock.
			lock (typeof(SharedFacebookUtil))
			{
				if (permissionData.PermissionList.Count > 0)
				{
					// The granted names are collected in a new list, which is then stored through
					// the setter so it is cached and written back to preferences.
					var granted = new List<string>();

					foreach (var p in permissionData.PermissionList)
					{
						Logger.WriteLine("UpdatePermissionsAsync: permission '{0}' : {1}", p.Name, p.Status);

						// The comparison is exact and case-sensitive, so any other status is left
						// out of the stored list.
						if (p.Status.Equals("granted"))
							granted.Add(p.Name);
					}

					Permission = granted;
				}
			}

			return permissionData.PermissionList;
		}

	}
}
