/*
 * Builds the HTML for a picker screen that shows favorite chats, recent chats and contacts, and
 * searches them as the user types. Each HTML fragment goes to the web page through a ToUi.Invoke
 * call chained after LayoutTask, so it runs only once layout is ready. Storage is read on
 * background tasks, and each result is cached in a field, so later loads only re-render. Each
 * Filter call raises _FilterVersion and queues a search on a one-thread pool; every stage compares
 * its captured version with the field and stops once a newer search has started. When nothing
 * matches, the search text is offered as a new email or phone contact, and on Android the native
 * binding's directory search adds more candidates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Text;
using System.Web;
using PhoneNumbers;
using Core.AppModel;
using Core.Html;
using Vernacular;

namespace Core.Screens
{
	public class GroupPickerHtmlProvider : SimpleHtmlProvider<GroupPickerHtmlProvider.INativeBinding>
	{
		/// <summary>
		/// Callbacks the native side supplies. FilterTask returns a map whose keys are "id:email"
		/// and whose values are names, as RunGalTask reads them.
		/// </summary>
		public interface INativeBinding : IContextProvider
		{
			void FeedSelected (long feedId, bool prompt);
			Task<Dictionary<string, string>> FilterTask (string filter);
		}

		/// <summary>
		/// Cached query results. Each stays null until its loader fills it, and none of the loaders
		/// replaces an array that is already filled.
		/// </summary>
		private AppStorageContext.ContactItemParameters[] _Contacts;
		private GroupItemParameters[] _Favorites;
		private GroupItemParameters[] _Groups;
		private GroupItemParameters[] _LatestGroups;
		/// <summary>
		/// Holds the last search of at least FilterThreshold characters that reached the combined
		/// results at the end of FilterTask. Load reruns it, and FilterTask empties it when the
		/// text gets too short.
		/// </summary>
		private string _FilterString;

		// Scheduler must be a single threaded scheduler, if there are concurrent tasks it may corrupt the UI, (contacts might appear or disappear at random positions)
		private TaskPool _Scheduler = new TaskPool (1);

		/// <summary>
		/// Started in the constructor so phone metadata loads in the background. FilterTask blocks
		/// on its Result only when it has to try the text as a phone number.
		/// </summary>
		private Task<PhoneNumberUtil> _PhoneUtilTask;
		/// <summary>
		/// -2 means not yet computed and -1 means no code was found for the device region. Any
		/// other value is the calling code put in front of numbers typed without '+', e.g. region
		/// "US" gives 1.
		/// </summary>
		private int _InternationalCode;
		private const int FilterThreshold = 2;
		/// <summary>
		/// Raised by every Filter call and copied into the PeopleAndGroups payloads, so any stage
		/// can tell that its search has been replaced.
		/// </summary>
		private int _FilterVersion;

		public GroupPickerHtmlProvider (INativeBinding binding) : base ("GroupPicker", null)
		{
			Binding = new PlatformBinding<INativeBinding> (binding);
			_FilterString = string.Empty;
			_PhoneUtilTask = PlatformUtils.GetPhoneNumberUtilAsync ();
			// Marks the international code as not yet computed, so the first phone-number search
			// looks it up.
			_InternationalCode = -2;
			_Contacts = null;
		}

		public override PlatformBinding<INativeBinding> Binding {
			get;
			set;
		}

		/// <summary>
		/// Runs Load on a background task so the storage reads don't block the caller, with
		/// failures passed to DieOnException.
		/// </summary>
		public override void WillShow ()
		{
			ExceptionSupport.DieOnException (OSMTask
				.Factory
				.StartNew (() => {
					this.Load ();
				}));
		}

		public override void WillHide ()
		{
		}

		/// <summary>
		/// Callable from the page. Awaits favorites, recents and contacts in that order, so their
		/// Replace calls reach LayoutTask in that order. It then either reruns the stored search or
		/// sends an empty ReplaceNoMatches, and finally sends FinishLoading. Because the method is
		/// async void, callers such as FilterTask can't wait for it to finish.
		/// </summary>
		[DdxBridged]
		protected async void Load (int hasApp = 0)
		{
			//The filter string variable can have garbage if the app died and store state and startup are called or of the version of the app changed then the variable will not be reset and the search pane will open showing no results, so we will make sure it's empty if nothing of the pane is visible, or if this ui is a new ui we know there isn't a search going on.
			bool loadHtml = _FilterString.Length == 0;
			// Each loader re-renders only when loadHtml is true. While a search is stored, the
			// loaders only fill their caches and Filter renders the results below.
			await LoadFavorites (loadHtml);
			await LoadRecents (loadHtml);
			await LoadContacts (loadHtml);
			// A stored "an" (length 2) runs Filter again. Anything shorter clears the no-match
			// area instead.
			if (_FilterString.Length >= FilterThreshold) {
				Filter (_FilterString);
			} else {
				ExceptionSupport.DieOnException (LayoutTask.ContinueWith (delegate (Task t) {
					ToUi.Invoke (this, "ReplaceNoMatches", new PeopleAndGroups () {
					});
				}));
			}
			ExceptionSupport.IgnoreExceptions (LayoutTask.ContinueWith (delegate (Task t) {
				ToUi.Invoke (this, "FinishLoading");
			}), true);
			// Started last and not awaited, so the full group list is warmed for later searches
			// without delaying FinishLoading.
			ExceptionSupport.IgnoreExceptions (LoadAllGroups (), true);
		}

		/// <summary>
		/// Reads every feed once under the Storage lock. After _Groups is set, later calls return
		/// at once, and FilterTask awaits this before it matches groups.
		/// </summary>
		async Task LoadAllGroups ()
		{
			if (_Groups == null) {
				await Task.Run (() => {
					lock (Core.App.Shared.Storage) {
						_Groups = Core.App.Shared.Storage.App.ListAllFeeds<GroupItemParameters> ().ToArray ();
					}
				});
			}
		}

		/// <summary>
		/// Loads the 10 latest feeds once, then, if asked, renders them with the group template
		/// into one string posted as ReplaceRecents. The Storage lock is held during rendering as
		/// well as the query.
		/// </summary>
		async Task LoadRecents (bool loadHtml)
		{
			//Sorted by last message activity
			if (loadHtml || _LatestGroups == null) {
				await Task.Run (() => {
					lock (Core.App.Shared.Storage) {
						if (_LatestGroups == null) {
							_LatestGroups = Core.App.Shared.Storage.App.ListLatestFeeds<GroupItemParameters> (10).ToArray ();
						}
						if (!loadHtml) {
							return;
						}
						var peopleAndGroups = new PeopleAndGroups ();
						var builder = new StringBuilder (16 * 1024);
						foreach (var group in _LatestGroups) {							
							_GroupTemplate.Value.ApplyAndWriteTo (builder, group);
						}
						peopleAndGroups.Groups = builder.ToString ();
						// Queued behind LayoutTask so the page receives the recents only after
						// layout. The payload is built completely before it is captured.
						ExceptionSupport.DieOnException (LayoutTask.ContinueWith (delegate (Task t) {
							ToUi.Invoke (this, "ReplaceRecents", peopleAndGroups);
						}));
					}
				});
			}
		}

		/// <summary>
		/// Same pattern as LoadRecents, for favorite feeds, posted as ReplaceFavorites.
		/// </summary>
		async Task LoadFavorites (bool loadHtml)
		{
			if (loadHtml || _Favorites == null) {
				await Task.Run (() => {
					lock (Core.App.Shared.Storage) {
						if (_Favorites == null) {
							_Favorites = Core.App.Shared.Storage.App.ListFavoriteFeeds<GroupItemParameters> ().ToArray ();
						}
						if (!loadHtml) {
							return;
						}
						var peopleAndGroups = new PeopleAndGroups ();
						var builder = new StringBuilder (2052);
						foreach (var group in _Favorites) {							
							_GroupTemplate.Value.ApplyAndWriteTo (builder, group);
						}
						peopleAndGroups.Favorites = builder.ToString ();
						ExceptionSupport.DieOnException (LayoutTask.ContinueWith (delegate (Task t) {
							ToUi.Invoke (this, "ReplaceFavorites", peopleAndGroups);
						}));
					}
				});
			}
		}

		/// <summary>
		/// Reads unblocked contacts through Storage.Locked instead of an explicit lock. When
		/// rendering, it stamps the current filter version on the payload and streams contacts to
		/// the page in batches after a ClearContacts call.
		/// </summary>
		async Task LoadContacts (bool loadHtml)
		{
			if (loadHtml || _Contacts == null) {
				await Task.Run (() => {
					if (_Contacts == null) {
						_Contacts = Core.App.Shared.Storage.Locked (sc => (sc.App.ListUnblockedContacts<AppStorageContext.ContactItemParameters> ().ToArray ()));
					}
					if (!loadHtml) {
						return;
					}
					var peopleAndGroups = new PeopleAndGroups ();
					peopleAndGroups.FilterVersion = _FilterVersion;
					if (_Contacts.Count () > 30) {
						ToUi.Invoke (this, "AppendContacts", peopleAndGroups);
						return;
					}

					var builder = new StringBuilder (4 * 1024);
					// Starts the chain with ClearContacts. Each batch is chained on the previous
					// continuation, so batches arrive after the clear and in list order.
					var layout = LayoutTask.ContinueWith (delegate (Task t) {
						ToUi.Invoke (this, "ClearContacts", peopleAndGroups);
					});
					int count = 0;
					foreach (var contact in _Contacts) {
						// Stops streaming as soon as a search has started, so stale contacts are
						// not appended.
						if (peopleAndGroups.FilterVersion != _FilterVersion) {
							return;
						}
						// Contacts whose principal does not parse, or is not fit for the contact
						// list, are skipped and not counted.
						if (contact.ParsePrincipal () == null) {
							continue;
						}
						if (!contact.ParsePrincipal ().IsAppropriateForContactList) {
							continue;
						}
						// Only contacts that have the app and whose name differs from their
						// principal are rendered. The count still rises for every contact that
						// passed the checks above, so a batch can hold fewer than 20 rows.
						if (contact.HasApp && contact.Name != contact.ContactPrincipal) {
							_ContactTemplate.Value.ApplyAndWriteTo (builder, contact);
						}
						// With 45 counted contacts, batches are sent at counts 20 and 40, and the
						// last 5 go out after the loop.
						if (((++count) % 20) == 0) {
							var batch = new PeopleAndGroups ();
							batch.FilterVersion = peopleAndGroups.FilterVersion;
							batch.Contacts = builder.ToString ();
							// The builder is cleared right after the call below, so this batch's
							// text must already be copied into its own PeopleAndGroups.
							layout = layout.ContinueWith (delegate(Task t) {
								ToUi.Invoke (this, "AppendContacts", batch);
							});
							// Clearing the builder here is safe only because the batch above
							// already holds its own copy of the text.
							builder.Clear ();
						}
					}
					// The remaining partial batch reuses peopleAndGroups and is chained after the
					// last full batch.
					if (builder.Length > 0) {
						peopleAndGroups.Contacts = builder.ToString ();
						ExceptionSupport.IgnoreExceptions (layout.ContinueWith (delegate (Task t) {
							ToUi.Invoke (this, "AppendContacts", peopleAndGroups);
						}), true);
					}
				});
			}
		}

		/// <summary>
		/// Callable from the page. The version is raised on the calling thread before queueing, so
		/// a search already running sees the mismatch at its next check. The single-thread pool
		/// then runs the searches one at a time.
		/// </summary>
		[DdxBridged]
		protected void Filter (string filterString)
		{
			var version = ++_FilterVersion;
			ToUi.Invoke (this, "Busy");
			_Scheduler.Run (() => FilterTask (filterString, version));
		}

		/// <summary>
		/// Matches contacts and then groups into three HTML fragments and sends them in one
		/// ReplaceAll. If nothing matched, it tries the text as an email address and then as a
		/// phone number, and offers an add-contact row for the first that works.
		/// </summary>
		protected async Task FilterTask (string filterString, int version)
		{
			// Fewer than two characters clears the search: the stored string is emptied so Load
			// rebuilds the unfiltered lists instead of filtering again.
			if (filterString.Length < FilterThreshold) {
				_FilterString = string.Empty;
				Load ();
				ToUi.Invoke (this, "Done");
				return;
			}
			// The group list must be loaded before groups are matched below.
			await LoadAllGroups ();
			int index = -1;
			bool noMatches = true;
			var peopleAndGroups = new PeopleAndGroups ();
			var contactsBuilder = new StringBuilder (64 * 1024);
			var favoritesBuilder = new StringBuilder (2052);
			var groupsBuilder = new StringBuilder (16 * 1024);
			StringBuilder builder;
			foreach (var contact in _Contacts) {
				if (_FilterVersion != version) {
					return;
				}
				if (contact.ParsePrincipal () == null) {
					continue;
				}
				if (!contact.ParsePrincipal ().IsAppropriateForContactList) {
					continue;
				}
				// Checks the contact name first, then the principal (ignored for Facebook
				// identities), then the address-book name only if the principal did not contain
				// the text. A filter of "jo" matches the name "John" at index 0.
				index = contact.ContactName.IndexOf (filterString, StringComparison.InvariantCultureIgnoreCase);
				bool containsFilterString = false;
				if (index != -1) {
					containsFilterString = true;
				} else {
					index = contact.ContactPrincipal.IndexOf (filterString, StringComparison.InvariantCultureIgnoreCase);
					if (index != -1) {
						if (contact.ParsePrincipal ().Type != RawIdentity.IdentityType.Facebook) {
							containsFilterString = true;
						}
					} else if (contact.InAddressBook && contact.AddressBookName != null) {
						index = contact.AddressBookName.IndexOf (filterString, StringComparison.InvariantCultureIgnoreCase);
						if (index != -1) {
							containsFilterString = true;
						}
					}
				}
				if (containsFilterString) {
					_ContactTemplate.Value.ApplyAndWriteTo (contactsBuilder, contact);
					noMatches = false;
				}
			} // end foreach contact
			// Groups with no members are skipped. Matching favorites go to the favorites fragment
			// and all other matches to the groups fragment.
			foreach (var group in _Groups) {
				if (group.MemberCount == 0) {
					continue;
				}
				index = group.GroupName.IndexOf (filterString, StringComparison.InvariantCultureIgnoreCase);
				if (index != -1) {
					noMatches = false;
					if (group.Favorite) {
						builder = favoritesBuilder;
					} else {
						builder = groupsBuilder;
					}
					_GroupTemplate.Value.ApplyAndWriteTo (builder, group);
				}
			}

			if (!noMatches) {
				// A search replaced during matching is dropped before anything is sent.
				if (_FilterVersion != version) {
					return;
				}
			} else {
				// Any exception thrown in this block, such as from ParseEmailAddress, moves
				// control to the phone-number attempt in the catch.
				try {
					var emailAddress = PlatformUtils.ParseEmailAddress (filterString);

					// The row is tagged with the id "email" and shows the raw text. The text is
					// HTML-attribute encoded before it is placed in an attribute.
					var contact = new NewContactParams {
						ContactId = "email",
						ContactThumbnailUrl = PlatformUtils.GetAssetUrl ("Shared/Images/add_contact.png"),
						ContactName = filterString,
						AddressBookNameOrPrincipal = Catalog.GetString ("Add and Invite via Email", 
							"Add (to your Elvora contacts) & Invite (to use elvora) via email (meaning they will be in your contacts as that email address and they will recieve an invite through email)"),
						SafeHtmlAttributeContactName = HttpUtility.HtmlAttributeEncode (filterString),
					};

					StringBuilder localBuilder = new StringBuilder ();
					_AddContactTemplate.Value.ApplyAndWriteTo (localBuilder, contact);

					if (_FilterVersion != version) {
						return;
					}
					// Empty section strings make ReplaceAll clear the lists, leaving only the
					// add-contact row.
					peopleAndGroups.Contacts = String.Empty;
					peopleAndGroups.Favorites = String.Empty;
					peopleAndGroups.Groups = String.Empty;
					peopleAndGroups.NoMatches = localBuilder.ToString ();
					peopleAndGroups.FilterVersion = _FilterVersion;
					ExceptionSupport.DieOnException (LayoutTask.ContinueWith (delegate(Task t) {
						ToUi.Invoke (this, "ReplaceAll", peopleAndGroups);
					}));
					// On Android, RunGalTask sends Done after the directory results arrive. Other
					// platforms send Done right away.
					if (PlatformUtils.Platform == PlatformUtils.PlatformType.Android) {
						RunGalTask (filterString, version);
						return;
					} else {
						ExceptionSupport.DieOnException (LayoutTask.ContinueWith (delegate(Task t) {
							ToUi.Invoke (this, "Done");
						}));
					}
					return;
				} catch {
					// If the phone parse throws, or the number is not valid, control falls through
					// to the end of the method. It then sends empty fragments and stores the text
					// as the current search.
					try {
						var util = _PhoneUtilTask.Result;
						PhoneNumber number;
						var phoneNumber = filterString;
						if (_InternationalCode == -2) {
							// First time, let's try to compute the default international code
							_InternationalCode = -1;
							var country = "US";
							try {
								country = PlatformUtils.CurrentRegion.TwoLetterISORegionName;
							} catch (Exception ex) {
								Logger.WriteLine ("Failed to get device region: {0}", ex);
							}
							// The first supported region whose upper-cased code equals the device
							// region supplies the calling code. An ArgumentException for one
							// region just moves on to the next.
							foreach (var reg in util.GetSupportedRegions ()) {
								try {
									var region = reg.ToUpper ();
									var name = PlatformUtils.GetLocalizedCountryName (region);
									if (region.Equals (country)) {
										_InternationalCode = util.GetCountryCodeForRegion (region);
										break;
									}
								} catch (ArgumentException) {
								}
							}
						}

						//Indicates that there's a valid international number for the device
						if (_InternationalCode != -1 && filterString[0] != '+') {
							// Text without a leading '+' gets "+" and the code, so with code 1 the
							// text "5551234567" becomes "+15551234567". Text that already starts
							// with '+' is parsed as typed.
							phoneNumber = "+" + _InternationalCode + filterString;
						}
						// Parsing with no default region needs the number in '+' form. Text that
						// can't be put in that form throws here, and the empty catch swallows it.
						number = util.Parse (phoneNumber, null);
						if (util.IsValidNumber (number)) {
							var contact = new NewContactParams {
								ContactId = "phone",
								ContactThumbnailUrl = PlatformUtils.GetAssetUrl ("Shared/Images/add_contact.png"),
								ContactName = phoneNumber,
								AddressBookNameOrPrincipal = Catalog.GetString ("Add and Invite via Free SMS", 
									"Add (to your Elvora contacts) & Invite (to use elvora) via free SMS (meaning they will be in your contacts as that phone number and they will recieve an invite by text sent from our server rather than the user's phone number so it doesn't use up any of the text or data plan)."),
								SafeHtmlAttributeContactName = HttpUtility.HtmlAttributeEncode (phoneNumber),
							};

							var addContactBuilder = new StringBuilder ();
							_AddContactTemplate.Value.ApplyAndWriteTo (addContactBuilder, contact);

							if (_FilterVersion != version) {
								return;
							}
							peopleAndGroups.Contacts = String.Empty;
							peopleAndGroups.Favorites = String.Empty;
							peopleAndGroups.Groups = String.Empty;
							peopleAndGroups.NoMatches = addContactBuilder.ToString ();
							peopleAndGroups.FilterVersion = version;
							ExceptionSupport.DieOnException (LayoutTask.ContinueWith (delegate(Task t) {
								ToUi.Invoke (this, "ReplaceAll", peopleAndGroups);
							}));
							if (PlatformUtils.Platform == PlatformUtils.PlatformType.Android) {
								RunGalTask (filterString, version);
								return;
							} else {
								ExceptionSupport.DieOnException (LayoutTask.ContinueWith (delegate(Task t) {
									ToUi.Invoke (this, "Done");
								}));
							}
							return;
						}
					} catch {
					}
				}
			}
			// Reached when something matched, or when the text was neither an email nor a valid
			// phone number. Storing it lets Load rerun the search later.
			_FilterString = filterString;
			peopleAndGroups.Contacts = contactsBuilder.ToString ();
			peopleAndGroups.Favorites = favoritesBuilder.ToString ();
			peopleAndGroups.Groups = groupsBuilder.ToString ();
			peopleAndGroups.NoMatches = string.Empty;
			peopleAndGroups.FilterVersion = version;
			ExceptionSupport.DieOnException (LayoutTask.ContinueWith (delegate(Task t) {
				ToUi.Invoke (this, "ReplaceAll", peopleAndGroups);
			}));
			if (PlatformUtils.Platform == PlatformUtils.PlatformType.Android) {
				RunGalTask (filterString, version);
				return;
			} else {
				ExceptionSupport.DieOnException (LayoutTask.ContinueWith (delegate(Task t) {
					ToUi.Invoke (this, "Done");
				}));
			}
			return;
		}

		/// <summary>
		/// Asks the native binding, on its dispatch thread, for a directory search. Entries whose
		/// key equals the search text are skipped, and the rest are rendered as add-contact rows
		/// sent as ReplaceGAL and followed by Done. Results for a replaced search are dropped.
		/// </summary>
		private void RunGalTask (string filterString, int version)
		{
			Binding.Dispatch (binding => {
				ExceptionSupport.DieOnException (binding.FilterTask (filterString).ContinueWith (t => {
					// A cancelled or failed directory search sends neither results nor Done.
					if (!t.IsCanceled && !t.IsFaulted) {
						if (version != _FilterVersion) {
							return;
						}
						var contactMap = t.Result;
						StringBuilder builder = new StringBuilder ();
						foreach (var kvp in contactMap) {
							if (!String.Equals (kvp.Key, filterString, StringComparison.OrdinalIgnoreCase)) {
								Console.WriteLine (filterString + " : " + kvp.Value + " : " + kvp.Key);
								// split[0] becomes the row id, and split[1] is used both in the
								// label and, encoded, in the attribute.
								var split = kvp.Key.Split (':');
								// kvp.Key = Id + ":" + Email
								// kvp.Value = Name
								var contact = new NewContactParams {
									ContactId = split [0],
									ContactThumbnailUrl = PlatformUtils.GetAssetUrl ("Shared/Images/add_contact.png"),
									ContactName = kvp.Value,
									AddressBookNameOrPrincipal = 
										Catalog.Format (Catalog.GetString ("{0}: Add new contact",
											"Where {0} is the name of a person. As in Ben: Add new contact. https://translations.example/translation/2014_June_V1/ContactsHtmlProvider_363.jpg"),
											split [1]),
									SafeHtmlAttributeContactName = HttpUtility.HtmlAttributeEncode (split[1]),
								};

								_AddContactTemplate.Value.ApplyAndWriteTo (builder, contact);
							}
						}
						ExceptionSupport.DieOnException (LayoutTask.ContinueWith (delegate(Task t1) {
							ToUi.Invoke (this, "ReplaceGAL", builder.ToString ());
						}));
						ExceptionSupport.DieOnException (LayoutTask.ContinueWith (delegate(Task t2) {
							ToUi.Invoke (this, "Done");
						}));
					}
				}));
			});
		}
		/// <summary>
		/// Templates are loaded from resources on first use and shared by all instances.
		/// </summary>
		static readonly Lazy<TextTemplate> _ContactTemplate = new Lazy<TextTemplate> (() => 
			TextTemplate.FromResource ("Contacts/ContactItem.html"));

		static readonly Lazy<TextTemplate> _AddContactTemplate = new Lazy<TextTemplate> (() => 
			TextTemplate.FromResource ("Contacts/AddContactItem.html"));

		/// <summary>
		/// Callable from the page. The id must parse as a long. An existing direct feed is opened
		/// with a prompt; if there is none, a confirmation dialog is shown and a yes starts a new
		/// direct feed. A failed or cancelled dialog does nothing, because of
		/// OnlyOnRanToCompletion.
		/// </summary>
		[DdxBridged]
		protected void ContactSelected (string contactId)
		{	
			long id = Int64.Parse (contactId);
			var feed = ActionUtility.GetDirectFeedAsync (id, false);

			ExceptionSupport.DieOnException (feed.ContinueWith (delegate(Task<Feed> task) {
				var direct = task.Result;
				if (direct != null) {
					this.FeedSelected (string.Empty + direct.Id);
				} else {
					var cancelText = Catalog.GetString ("Cancel");
					Binding.ConfirmationDialog (LocalizedCannotFindChat, LocalizedStartNewChat, cancelText, LocalizedStartChat, true, null).ContinueWith (t => {
						if (t.Result) {
							this.StartDirectFeed (contactId);
						}
					}, TaskContinuationOptions.OnlyOnRanToCompletion);
				}
			}));
		}

		/// <summary>
		/// Creates a direct feed for the contact and opens it without a prompt, but only if a feed
		/// was returned.
		/// </summary>
		protected void StartDirectFeed (string contactId)
		{
			var id = Int64.Parse (contactId);
			var task = ActionUtility.CreateDirectFeedAsync (id); 
			ExceptionSupport.DieOnException (task.ContinueWith (delegate(Task<Feed> feedTask) {
				var feed = feedTask.Result;
				if (feed != null) {
					Binding.Dispatch (binding =>
						binding.FeedSelected (feed.Id, false));
				}
			}));
		}

		[DdxBridged]
		protected void GroupSelected (string groupId)
		{
			this.FeedSelected (groupId);
		}

		/// <summary>
		/// The page posts JSON with a Principal. If it can't become an identity, the method returns
		/// quietly. After a name is entered and the contact is added, the identity is read back
		/// from storage by the identApp key, and a direct feed is created and opened.
		/// </summary>
		[DdxBridged]
		protected void AddEmailContact (string json)
		{
			var wrapper = JsonUtils.DeserializeObject<AddContactWrapper> (json);
			IdentityApp identApp;
			try {
				identApp = new IdentityApp (RawIdentity.Create (wrapper.Principal, RawIdentity.IdentityType.Unknown), String.Empty);
			} catch {
				return;
			}
			ExceptionSupport.DieOnException (Binding.StringEntry (Catalog.GetString ("What's their name?"), Catalog.GetString ("New Contact"), false, TextInputType.Text).ContinueWith (t => {
				if (t.IsFaulted || t.IsCanceled) {
					return;
				}
				var name = t.Result;
				var task = ActionUtility.AddContactAsync (name, identApp, false, DisplayIdentityType.ExplicitShow);
				ExceptionSupport.DieOnException (task.ContinueWith (delegate(Task<Identity> newTask) {
					var ident = Core.App.Shared.Storage.Locked (z => z.GetObjectByKey<Identity> (identApp.ToString ()));
					if (ident == null) {
						return;
					}
					try {
						var feedTask = ActionUtility.CreateDirectFeedAsync (ident.Id);
						ExceptionSupport.DieOnException (feedTask.ContinueWith (delegate(Task<Feed> feedTask2) {
							var feed = feedTask2.Result;
							if (feed != null) {
								this.FeedSelected (string.Empty + feed.Id);
							}
						}));
					} catch (Exception ex) {
						Logger.WriteLine ("exception: {0}", ex.ToString ());
					}
				}, TaskContinuationOptions.OnlyOnRanToCompletion));
			}));
		}

		/// <summary>
		/// Same flow as AddEmailContact, except it uses the identity returned by AddContactAsync
		/// instead of reading it back from storage.
		/// </summary>
		[DdxBridged]
		protected void AddPhoneContact (string json)
		{
			var wrapper = JsonUtils.DeserializeObject<AddContactWrapper> (json);
			IdentityApp identApp;
			try {
				identApp = new IdentityApp (RawIdentity.Create (wrapper.Principal, RawIdentity.IdentityType.Unknown), String.Empty);
			} catch (Exception) {
				return;
			}
			ExceptionSupport.DieOnException (Binding.StringEntry (Catalog.GetString ("What's their name?"), Catalog.GetString ("New Contact"), false, TextInputType.Text).ContinueWith (task => {
				if (task.IsFaulted || task.IsCanceled) {
					return;
				}
				var name = task.Result;
				var addTask = ActionUtility.AddContactAsync (name, identApp, false, DisplayIdentityType.ExplicitShow);
				ExceptionSupport.DieOnException (addTask.ContinueWith (delegate(Task<Identity> newTask) {
					var ident = newTask.Result;
					if (ident == null) {
						return;
					}
					try {
						var feedTask = ActionUtility.CreateDirectFeedAsync (ident.Id);		
						ExceptionSupport.DieOnException (feedTask.ContinueWith (delegate(Task<Feed> feedTask2) {
							var feed = feedTask2.Result;
							if (feed != null) {
								this.FeedSelected (string.Empty + feed.Id);
							}
						}));
					} catch (Exception ex) {
						Logger.WriteLine ("exception: {0}", ex.ToString ());
					}
				}, TaskContinuationOptions.OnlyOnRanToCompletion));
			}));
		}

		[DdxBridged]
		protected void HideKeyboard ()
		{
			Binding.HideKeyboard ();
		}

		/// <summary>
		/// Parses the feed id and has the native binding open it with a prompt. Int64.Parse throws
		/// on text that is not numeric.
		/// </summary>
		protected void FeedSelected (string feedId)
		{
			var id = Int64.Parse (feedId);
			Binding.Dispatch (b =>
				b.FeedSelected (id, true));
		}

		static readonly Lazy<TextTemplate> _GroupTemplate = new Lazy<TextTemplate> (() => 
			TextTemplate.FromResource ("GroupPicker/GroupPickerItem.html"));

		/// <summary>
		/// Feed with the display values for one group row. The name falls back to "Untitled Chat",
		/// the member count is pluralized, and the name is also given HTML-attribute encoded.
		/// </summary>
		class GroupItemParameters : Feed
		{
			public long GroupId {
				get {
					return Id;
				}
			}

			public string GroupName {
				get {
					return Name ?? Catalog.GetString ("Untitled Chat");
				}
			}

			public string SafeHtmlAttributeGroupName {
				get {
					return HttpUtility.HtmlAttributeEncode (GroupName);
				}
			}

			public string GroupCount {
				get {
					return Catalog.Format (Catalog.GetPluralString ("{0} member", "{0} members", MemberCount, 
						"{0} is the number of members the chat. The different boxes are for the different singular and plural forms."), 
						MemberCount);
				}
			}

			/// <summary>
			/// Uses DetailsTime as an int, or 0 when it has no value.
			/// </summary>
			public int GroupTime {
				get {
					return DetailsTime.HasValue ? (int)DetailsTime.Value : 0;
				}
			}

			/// <summary>
			/// With no thumbnail hash, the default feed image is chosen from Identifier; otherwise
			/// the URL of the stored blob is used.
			/// </summary>
			public string GroupThumbnailUrl {
				get {
					if (this.ThumbnailHash == null) {
						return PlatformUtils.GetAssetUrl (Constants.DefaultFeedImage (Identifier));
					}
					return PlatformUtils.UrlForBlob (this.ThumbnailHash).AbsoluteUri;
				}
			}
		}

		/// <summary>
		/// Payload passed with the ToUi calls. Each string is rendered HTML for one page section,
		/// and FilterVersion tags the search that produced it.
		/// </summary>
		[DataContract]
		public class PeopleAndGroups
		{
			[DataMember]
			public int FilterVersion;
			[DataMember]
			public string Contacts;
			[DataMember]
			public string Favorites;
			[DataMember]
			public string Groups;
			[DataMember]
			public string NoMatches;
		}

		/// <summary>
		/// Values for one add-contact row. ContactId is "email", "phone" or a directory id.
		/// </summary>
		public class NewContactParams
		{
			public string ContactId {
				get;
				set;
			}

			public string ContactThumbnailUrl {
				get;
				set;
			}

			public string ContactName {
				get;
				set;
			}

			public string AddressBookNameOrPrincipal {
				get;
				set;
			}

			public string SafeHtmlAttributeContactName {
				get;
				set;
			}
		}

		/// <summary>
		/// Shape of the JSON that AddEmailContact and AddPhoneContact deserialize. Only Principal
		/// is read here.
		/// </summary>
		public class AddContactWrapper
		{
			public string Name;
			public string Principal;
		}

		/// <summary>
		/// Localized strings that the page reads, each looked up again on every access.
		/// </summary>
		public string LocalizedAddContact {
			get { return Catalog.GetString ("Add Contact", "https://translations.example/translation/2014_June_V1/GroupPickerHtmlProvider_651.jpg"); }
		}

		public string LocalizedSearchContact {
			get { return Catalog.GetString ("Search chats & contacts...", "https://translations.example/translation/2014_June_V1/GroupPickerHtmlProvider_656.jpg"); }
		}

		public string LocalizedCreateNewGroup {
			get { return Catalog.GetString ("Create new group", "https://translations.example/translation/2014_June_V1/GroupPickerHtmlProvider_662.jpg"); }
		}

		public string LocalizedGroups {
			get { return Catalog.GetString ("Chats"); }
		}

		public string LocalizedContacts {
			get { return Catalog.GetString ("Contacts"); }
		}

		public string LocalizedFavorites {
			get { return Catalog.GetString ("Favorites", "https://translations.example/translation/2014_June_V1/GroupPickerHtmlProvider_684.jpg"); }
		}

		public string LocalizedApps {
			get { return Catalog.GetString ("Apps"); }
		}

		public string LocalizedStartChat {
			get { return Catalog.GetString ("Start chat"); }
		}

		public string LocalizedCannotFindChat {
			get { return Catalog.GetString ("Create new group"); }
		}

		public string LocalizedStartNewChat {
			get { return Catalog.GetString ("Do you want to start a new chat?"); }
		}
	}
}
