/*
 * Builds the address-book invite screen: it lists phone contacts who are not yet on the app so the
 * user can tick the ones to invite. On first show it asks once for permission to upload the
 * address book, then loads contacts on a background task into two lists, suggested and the rest,
 * both shared with the UI callbacks under the App.Shared.Storage lock. The lists are rendered
 * through HTML templates into chunks of markup and sent to the page with "Replace". Typing in the
 * search box runs FilterTask on a one-slot TaskPool, and a version counter lets a newer query
 * abandon an older one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Core.AppModel;
using Core.Html;
using Vernacular;

namespace Core.Screens
{
	public class AddressBookContactsHtmlProvider : SimpleHtmlProvider<AddressBookContactsHtmlProvider.INativeBinding>
	{
		public class AddressBookContact
		{
			public long Id { get; set; }

			public string Name { get; set; }
			public string Principal { get; set; }
			public string Picture { get; set; }
			public bool Invite { get; set; }
			/// <summary>
			/// Gives the template a ready-made state string, so the checkbox markup can be written
			/// without a conditional.
			/// </summary>
			public string Checked { get { return Invite ? "checked" : "unchecked"; } }

			public RawIdentity Raw { get; set; }
		}

		public class NoFields
		{
		}

		public class Chunks
		{
			public List<string> Suggested { get; set; }
			public List<string> Contacts { get; set; }
		}

		/// <summary>
		/// Counter limit for chunking: the flush runs when the counter already reads 10 after an
		/// item was written, so each chunk holds 11 rendered items.
		/// </summary>
		private int CHUNK_SIZE = 10;

		/// <summary>
		/// A pool of one, so filter runs queue one after another and never overlap on the shared
		/// lists.
		/// </summary>
		TaskPool _Scheduler = new TaskPool(1);

		/// <summary>
		/// Principals with an invite already pending; filled once in the constructor and used by
		/// LoadContacts to leave those contacts out.
		/// </summary>
		HashSet<string> _Pending;
		string _FilterString;

		/// <summary>
		/// Net count of ticked contacts, kept by the Select/Unselect callbacks; CheckSend shows the
		/// send action only while it is above zero.
		/// </summary>
		public int _InviteCount = 0;
		public List<AddressBookContact> _Contacts;
		public List<AddressBookContact> _Suggested;
		/// <summary>
		/// Raised by each Filter call; a FilterTask that sees a different value stops, so only the
		/// latest query reaches the page.
		/// </summary>
		int _FilterVersion;

		static readonly Lazy<TextTemplate> _SuggestedContactTemplate = new Lazy<TextTemplate>(() => TextTemplate.FromResource("AddressBookContacts/AddressBookSuggestedContactItem.html"));
		static readonly Lazy<TextTemplate> _ContactTemplate = new Lazy<TextTemplate>(() => TextTemplate.FromResource("AddressBookContacts/AddressBookContactItem.html"));

		public AddressBookContactsHtmlProvider(INativeBinding binding)
			: base("AddressBookContacts", null)
		{
			Binding = new PlatformBinding<INativeBinding>(binding);
			_FilterString = "";

			lock (App.Shared.Storage)
			{
				_Pending = new HashSet<string>();
				var pending = App.Shared.Storage.App.ListPendingInvites<Identity>();
				foreach (var p in pending)
				{
					_Pending.Add(p.Principal);
				}
			}
		}

		public override PlatformBinding<INativeBinding> Binding { get; set; }

		#region RunState

		public override void WillShow()
		{
			_Contacts = new List<AddressBookContact>();
			_Suggested = new List<AddressBookContact>();

			// The flag is set by ContactPermission after the first answer, yes or no, so the
			// dialog appears at most once.
			var appPrefs = AppPreferences.Load();
			var contactPermissionRequested = appPrefs.Get<bool>("contactPermissionRequested", false);

			if (!contactPermissionRequested)
			{
				//present the dialog that says: OK! let's do it! / No, thanks
				_ = Binding.ConfirmationDialog(LocalizedFindYourFriend, LocalizedUploadAddressBook, LocalizedNoThanks, LocalizedLetsDoIt, false).ContinueWith(t => ContactPermission(t.Result));
			}
			else
			{
				LoadContacts();
			}
		}

		public override void WillHide()
		{
		}

		#endregion

		/// <summary>
		/// Runs off the UI thread. Starred and the 30 top-contacted contacts go to the suggested
		/// list; every other usable contact goes to the main list, which is sorted by name. Entries
		/// whose principal does not parse, whose invite is pending, or whose name is blank are
		/// skipped.
		/// </summary>
		private void LoadContacts()
		{
			_ = OSMTask.Factory.StartNew(() =>
				{
					var suggested = new List<AddressBookContact>();
					var contacts = new List<AddressBookContact>();

					//get the list of starred contacts
					var starredContacts = PlatformUtils.GetStarredContacts(null);

					//get the list of top contacted
					var topContactedContacts = PlatformUtils.GetTopContactedContacts(30, null);

					//retrieve all contacts from the db that are not in the app and do not have join
					foreach(var c in App.Shared.Storage.Locked( sc => sc.App.ListNoAppNoJoinContacts<Identity>().ToArray())){
						IdentityApp account;
						try {
							account = IdentityApp.Parse(c.Principal);
						}
						catch(Exception){
							Logger.WriteLine("Bad identity in database {0}", c.Principal);
							continue;
						}

						//if is a pending invite, don't include it in the list
						if(_Pending.Contains(c.Principal)){
							continue;
						}

						var contact = new AddressBookContact();
						// The address-book name wins over the stored name, which is only a
						// fallback.
						contact.Name = c.AddressBookName ?? c.Name;
						if (contact.Name == null || contact.Name.Trim().Length == 0)
						{
							continue;
						}

						contact.Principal = account.Identity.Value;
						contact.Picture = PlatformUtils.GetAssetUrl("Shared/Images/missing.png");
						contact.Invite = false;
						contact.Raw = account.Identity;

						if(starredContacts.Contains(account.Identity) || topContactedContacts.Contains(account.Identity)){
							suggested.Add(contact);
						}
						else{
							contacts.Add(contact);
						}
					}

					contacts.Sort((first, second) => 
						{
							return first.Name.CompareTo(second.Name);
						});
					// Both lists are swapped in together under the same lock that Load and the
					// callbacks rely on, so a reader never sees one old list and one new.
					lock(App.Shared.Storage){
						_Suggested = suggested;
						_Contacts = contacts;
					}
					//load the chunks
					Load();
				});
		}

		/// <summary>
		/// Used as the answer to the first-run dialog. On yes, it clears the local contacts,
		/// uploads and downloads the address book, then removes empty threads. On either answer it
		/// stores the preferences so the dialog is not shown again: next sync 30 seconds from now
		/// and a saved-contact count of 0. It then loads the list.
		/// </summary>
		protected void ContactPermission(bool contactPermission)
		{
			ExceptionSupport.DieOnException(OSMTask.Factory.StartNew(async () =>
				{
					if(contactPermission)
					{
						PlatformUtils.ClearContacts();
						await PlatformUtils.UploadContactsAndDownload(true, 6);
						App.Shared.Storage.Norvetro.Locked(sc=>NukeEmptyThreads.Run(ExceptionSupport.CreateDedicatedContext(sc)));
					}

					//prevent asking the permission for the first time again.
					var appPrefs = AppPreferences.Load();
					appPrefs.Edit()
						.PutLong("nextContactSyncUtcS", Clock.UtcNowS + 30)
						.PutInt("currentSavedContactsCount", 0)
						.PutBool("contactPermissionRequested", true)
						.Persist();

					LoadContacts();
				}));
		}
			
		#region UI callbacks

		[DdxBridged]
		protected void Select(int id)
		{
			// The id is the list index that Load stamped on the contact, so it must refer to the
			// list as last rendered.
			_Contacts[id].Invite = true;
			_InviteCount += 1;
		}

		[DdxBridged]
		protected void Unselect(int id)
		{
			_Contacts[id].Invite = false;
			_InviteCount -= 1;
		}

		[DdxBridged]
		protected void SelectSuggested(int id)
		{
			_Suggested[id].Invite = true;
			_InviteCount += 1;
		}

		[DdxBridged]
		protected void UnselectSuggested(int id)
		{
			_Suggested[id].Invite = false;
			_InviteCount -= 1;
		}

		[DdxBridged]
		protected void CheckSend()
		{
			Binding.Dispatch (binding => binding.ShowSend (_InviteCount > 0));
		}

		[DdxBridged]
		protected void ShowSend()
		{
			Binding.Dispatch (binding => binding.ShowSend (true));
		}

		[DdxBridged]
		protected void ShowNone()
		{
			Binding.Dispatch (binding => binding.ShowSend (false));
		}

		/// <summary>
		/// Renders both lists into chunks and sends them to the page once layout is done. Each
		/// contact's Id is set to its index even when it is not rendered, so Select(id) maps back
		/// to the right entry. The unfiltered main list renders only phone-number identities.
		/// Example: 25 phone contacts give chunks of 11, 11 and 3.
		/// </summary>
		[DdxBridged]
		protected void Load()
		{
			var Suggested = new List<string>();
			var Contacts = new List<string>();

			int chunkSize = 0;

			//chunk suggested results
			var suggestedList = new StringBuilder();
			lock(App.Shared.Storage){
				int i=0;
				foreach(var l in _Suggested)
				{
					l.Id = i++;
					var d = l;

					_SuggestedContactTemplate.Value.ApplyAndWriteTo (suggestedList, d);
					if (chunkSize == CHUNK_SIZE) {
						Suggested.Add (suggestedList.ToString ());
						chunkSize = 0;
						suggestedList = new StringBuilder ();
					} else {
						chunkSize += 1;
					}
				}

				//if we are filtering the results don't load any more entries
				if(_FilterString.Length > 0){
					return;
				}

				// A leftover partial chunk is flushed; an empty string is sent when there is
				// nothing to show, so the page still gets a list.
				if (chunkSize != 0) {
					Suggested.Add (suggestedList.ToString ());
				} else if(Contacts.Count == 0){
					Suggested.Add (string.Empty);
				}

				//chunk all results
				var list = new StringBuilder();
				i=0;
				chunkSize = 0;
				foreach(var l in _Contacts)
				{
					l.Id = i++;
					var d = l;

					if(d.Raw.Type == RawIdentity.IdentityType.PhoneNumber){
						_ContactTemplate.Value.ApplyAndWriteTo (list, d);
						if (chunkSize == CHUNK_SIZE) {
							Contacts.Add (list.ToString ());
							chunkSize = 0;
							list = new StringBuilder ();
						} else {
							chunkSize += 1;
						}
					}
				}
				if(_FilterString.Length > 0){
					return;
				}
				if (chunkSize != 0) {
					Contacts.Add (list.ToString ());
				} else if(Contacts.Count == 0){
					Contacts.Add (string.Empty);
				}
			}
			var chunks = new Chunks();
			chunks.Suggested = Suggested;
			chunks.Contacts = Contacts;
			ExceptionSupport.DieOnException(LayoutTask.ContinueWith (t => ToUi.Invoke (this, "Replace", chunks)));
		}
		#endregion

		#region Filter
		[DdxBridged]
		protected void Filter(string filterString)
		{
			int version = ++_FilterVersion;
			ToUi.Invoke (this, "Busy");

			// If the string is empty, just load this screen's contents.
			_Scheduler.Run(()=>FilterTask(filterString, version));
		}

		/// <summary>
		/// The filtered counterpart of Load. It keeps entries whose name or principal contains the
		/// query, ignoring case, and unlike Load it renders matching contacts of any identity type.
		/// An empty query instead resets the stored filter and reloads everything. The version is
		/// checked before each entry and again before "Done", so a superseded run stops quietly.
		/// </summary>
		protected void FilterTask(string filterString, int version)
		{
			//if the filter string is empty, reset the list
			if(filterString.Length == 0){
				_FilterString = filterString;
				Load();

				ToUi.Invoke (this, "Done");
				return;
			}

			int found = -1;
			bool isFound;

			int chunkSize = 0;

			var suggestedList = new StringBuilder();
			var contactsList = new StringBuilder();

			// Local copy of the chunk limit used for both passes below.
			int CHUNK_SIZE_PCOPY = CHUNK_SIZE;
			var suggestedChunk = new List<string>();
			var contactsChunk = new List<string>();

			//chunk suggested results
			int i=0;
			chunkSize = 0;
			foreach(var l in _Suggested)
			{
				if(_FilterVersion != version){
					return;
				}

				l.Id = i++;
				var d = l;

				found = d.Name.IndexOf(filterString, StringComparison.OrdinalIgnoreCase);
				isFound = false;
				if(found != -1){
					isFound = true;
				}
				else{
					found = d.Principal.IndexOf(filterString, StringComparison.OrdinalIgnoreCase);
					if(found != -1){
						isFound = true;
					}
				}

				if (isFound)
				{
					_SuggestedContactTemplate.Value.ApplyAndWriteTo (suggestedList, d);
					if (chunkSize == CHUNK_SIZE_PCOPY) {
						suggestedChunk.Add (suggestedList.ToString ());
						chunkSize = 0;
						suggestedList = new StringBuilder ();
					} else {
						chunkSize += 1;
					}
				}
			}

			if (chunkSize != 0) {
				suggestedChunk.Add (suggestedList.ToString ());
			} else if(suggestedChunk.Count == 0){
				suggestedChunk.Add (string.Empty);
			}

			//chunk all results
			i=0;
			chunkSize = 0;
			foreach(var l in _Contacts)
			{
				if(_FilterVersion != version){
					return;
				}

				l.Id = i++;
				var d = l;
				
				found = d.Name.IndexOf(filterString, StringComparison.OrdinalIgnoreCase);
				isFound = false;
				if(found != -1){
					isFound = true;
				}
				else{
					found = d.Principal.IndexOf(filterString, StringComparison.OrdinalIgnoreCase);
					if(found != -1){
						isFound = true;
					}
				}
				if (isFound)
				{
					_ContactTemplate.Value.ApplyAndWriteTo (contactsList, d);
					if (chunkSize == CHUNK_SIZE_PCOPY) {
						contactsChunk.Add (contactsList.ToString ());
						chunkSize = 0;
						contactsList = new StringBuilder ();
					} else {
						chunkSize += 1;
					}
				}
			}

			if (chunkSize != 0) {
				contactsChunk.Add (contactsList.ToString ());
			} else if(contactsChunk.Count == 0){
				contactsChunk.Add (string.Empty);
			}

			var chunks = new Chunks();
			chunks.Suggested = suggestedChunk;
			chunks.Contacts = contactsChunk;
			ExceptionSupport.DieOnException(LayoutTask.ContinueWith (t => ToUi.Invoke (this, "Replace", chunks)));

			// "Replace" has already been queued; only the busy state is left for the newest run to
			// clear.
			if (version != _FilterVersion)
			{
				// a newer filter has started
				return;
			}

			ExceptionSupport.DieOnException(LayoutTask.ContinueWith (t => ToUi.Invoke (this, "Done")));
		}
		#endregion

		public interface INativeBinding : IContextProvider
		{
			void ShowSend(bool allowSend);
		}

		public string LocalizedSearch { get { return Catalog.GetString ("Search your address book", "https://translations.example/2014_June_V1/AddressBookContactsHtmlProvider_357.jpg"); } }
		public string LocalizedSelectAll { get { return Catalog.GetString("Select All", "https://translations.example/2014_June_V1/AddressBookContactsHtmlProvider_363.jpg"); } }
		public string LocalizedSelectNone { get { return Catalog.GetString("Select None", "https://translations.example/2014_June_V1/AddressBookContactsHtmlProvider_369.jpg"); } }
		public string LocalizedLetsDoIt { get { return Catalog.GetString ("Okay! Let's do it!"); } }
		public string LocalizedNoThanks { get { return Catalog.GetString ("No thanks..."); } }
		public string LocalizedFindYourFriend { get { return Catalog.GetString ("Find your friends?"); } }
		public string LocalizedUploadAddressBook{ get { return Catalog.GetString ("Upload your Address Book to find which of your friends are on Omlet?", "https://translations.example/2014_June_V1/AddressBookContactsHtmlProvider_391.jpg"); } }
	}
}
