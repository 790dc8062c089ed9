using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Core.App;
using Core.Html;
using Core.Messaging;
using Core.Model;
using Gartevia;

namespace Core
{
	/// <summary>
	/// The device's address book as contacts: its people are kept as identities (in the address
	/// book, hidden until they show up as users), and, once the user allows it ("contactUpload"),
	/// the hashes of those not sent before go to the server, which tells which of them use the app.
	/// </summary>
	public class ContactManager
	{
		/// <summary>
		/// How a screen looks for friends: BlockingImport waits for the whole address book before
		/// it answers, the others start the import and answer at once.
		/// </summary>
		public enum ContactUploadMode
		{
			BlockingImport,
			SearchAllNames,
			Email,
			Address
		}

		const string Preferences = "contactManager";
		const string Pref_LastImport = "lastImport";
		const long ImportIntervalMs = 3L * 24 * 60 * 60 * 1000;

		static readonly ContactManager _Instance = new ContactManager();
		readonly object _SeenLock = new object();

		ContactManager()
		{
		}

		public static ContactManager Instance
		{
			get { return _Instance; }
		}

		static string SeenIdentitiesFile
		{
			get { return Path.Combine(PlatformUtils.AppDataDirectoryPrivate, "seen_identities.json"); }
		}

		/// <summary>
		/// Reads the device's address book into the contacts; unless forced, only when the last
		/// import is a few days old.
		/// </summary>
		public void ImportContacts(bool force)
		{
			var prefs = AppPreferences.Load(Preferences);
			if (!force && JavaMilliTime.Now - prefs.Get(Pref_LastImport, 0L) < ImportIntervalMs)
				return;
			PlatformUtils.ContactsList((contacts, forced) => Task.Run(() => ImportContacts(contacts)), force).Wait();
			prefs.Edit().Set(Pref_LastImport, JavaMilliTime.Now).Save();
		}

		/// <summary>
		/// Keeps each address-book entry as an identity marked as in the address book, and sends
		/// the hashes of the ones not sent before when the user allows uploads.
		/// </summary>
		public void ImportContacts(IEnumerable<BasicContact> contacts)
		{
			var upload = AppPreferences.Load().Get("contactUpload", false);
			var seen = LoadSeenIdentities();
			var unseen = new List<RawIdentity>();
			Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, commit) => {
				var appStorage = (AppModel.AppStorageContext)storage;
				foreach (var contact in contacts)
				{
					var identity = ContactProcessor.AddOrUpdateIdentity(appStorage, commit, contact.Raw, showImplicitly: false);
					identity.InAddressBook = true;
					identity.AddressBookName = contact.DisplayName;
					identity.AddressBookIdentifier = contact.AddressBookIdentifier;
					identity.AddressBookPhoto = contact.AddressBookPhoto;
					storage.UpdateObject(identity);
					// The entry leads the link it is in, also one the service linked to an account
					// before the book named it (the address book's lists read the person there).
					storage.DatabaseConnection.Execute("UPDATE IdentityLink SET MasterIdentity=? WHERE Id=(SELECT LinkingTokenId FROM Identity WHERE Id=?)", identity.Id, identity.Id);
					if (!seen.Contains(identity.Principal))
						unseen.Add(contact.Raw);
				}
				if (upload && unseen.Count > 0)
				{
					Pipeline.SharedInstance.Client.MessageSender.SendControlMessageFromProcessorThread(storage, commit,
						new LDUploadAddressBookEntriesRequest { IdentityHashes = unseen.Select(LDIdentityHash.Create).ToList() }, null);
				}
			}).Wait();
			if (upload && unseen.Count > 0)
				SaveSeenIdentities(seen.Concat(unseen.Select(x => x.ToString())));
		}

		HashSet<string> LoadSeenIdentities()
		{
			lock (_SeenLock)
			{
				return File.Exists(SeenIdentitiesFile)
					? new HashSet<string>(JsonUtils.DeserializeObjectFromFile<List<string>>(SeenIdentitiesFile))
					: new HashSet<string>();
			}
		}

		void SaveSeenIdentities(IEnumerable<string> principals)
		{
			lock (_SeenLock)
			{
				File.WriteAllText(SeenIdentitiesFile, JsonUtils.SerializeObject(principals.ToList()));
			}
		}

		/// <summary>
		/// Forgets which identities were sent, so the next upload sends the whole address book.
		/// </summary>
		public static void DeleteSeenIdentities()
		{
			lock (_Instance._SeenLock)
			{
				if (File.Exists(SeenIdentitiesFile))
					File.Delete(SeenIdentitiesFile);
			}
		}

		/// <summary>
		/// Moves an identity to an account of its own named by the token, out of the account it
		/// shared, so messages for it no longer go to that account.
		/// </summary>
		public static void UpdateLinkingToken(YeouijuStorageContext storage, Identity identity, string token)
		{
			var previous = storage.GetObjectById<MAccount>(identity.AccountId);
			if (previous != null)
			{
				var linked = previous.LinkedIdentities;
				if (linked.Remove(identity.Principal))
				{
					previous.LinkedIdentities = linked;
					storage.UpdateObject(previous);
				}
			}
			var account = storage.GetObjectByKey<MAccount>(token);
			if (account == null)
			{
				account = new MAccount { Account = token, MasterIdentity = identity.Id, LinkedIdentities = new List<string> { identity.Principal } };
				storage.InsertObject(account);
			}
			identity.AccountId = account.Id;
			storage.UpdateObject(identity);
		}

		/// <summary>
		/// Shows or hides a contact in the contact lists (pinning, hiding, showing).
		/// </summary>
		public Task SetContactDisplaySetting(long identityId, DisplayIdentityType display)
		{
			return Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, commit) => {
				var identity = storage.GetObjectById<Identity>(identityId);
				if (identity == null || identity.Display == display)
					return;
				identity.Display = display;
				storage.UpdateObject(identity);
				AppPipelineProvider.Instance.EventCoordinator.QueueIdentityChangedEvent(identity);
			});
		}

		/// <summary>
		/// Looks for friends in the address book: asks the user to allow the upload unless they
		/// already agreed (consented, or an earlier yes), then imports the address book, forced
		/// past the few-days wait when asked. False when the user says no.
		/// </summary>
		public async Task<bool> FindFriends(IContextProvider ctx, ContactUploadMode mode, bool force, bool consented)
		{
			var prefs = AppPreferences.Load();
			if (!consented && !prefs.Get("contactUpload", false))
			{
				var allowed = await PlatformTasks.ConfirmationDialog(ctx,
					Vernacular.Catalog.GetString("Find friends"),
					Vernacular.Catalog.GetString("Look for your friends by sending your address book's e-mail addresses and phone numbers, hashed, to the server?"),
					"Cancel", "OK");
				prefs.Edit().Set("contactPermissionRequested", true).Save();
				if (!allowed)
					return false;
			}
			prefs.Edit().Set("contactUpload", true).Save();
			var import = Task.Run(() => ImportContacts(force));
			if (mode == ContactUploadMode.BlockingImport)
				await import;
			else
				ExceptionSupport.IgnoreExceptions(import, true);
			return true;
		}
	}
}
