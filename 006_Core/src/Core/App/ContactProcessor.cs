using System.Linq;
using System.Threading.Tasks;
using Core.AppModel;
using Gartevia;

namespace Core.App
{
	/// <summary>
	/// Keeps the stored identities. AddOrUpdateIdentity stores an identity, or updates the stored
	/// one, with what a message or the service says about it; RefreshIdentityAsync asks the
	/// service again; as the processor of "!contact" objects it applies the details the account's
	/// contact list carries for each contact.
	/// </summary>
	public class ContactProcessor : ObjectProcessor
	{
		public ContactProcessor()
		{
		}

		/// <summary>
		/// Stores the contact's account identity with its profile, its blocked state and the
		/// identities linked to the account, named as the account is. The contact object itself is
		/// not kept.
		/// </summary>
		public override object ProcessObject(AppStorageContext storage, Model.Feed feed, LDMessage msg, Model.MMessage reference, Model.DbObj obj, Model.DbObj existing)
		{
			var details = ((Model.IContactObj)obj).Details;
			if (details == null || details.Account == null)
				return null;

			var identity = AddOrUpdateIdentity(storage, _Commit, RawIdentity.Create(details.Account, RawIdentity.IdentityType.Gartevia),
				details.Name, GarteviaBlobProcessor.HashForGarteviaUrl(details.ProfilePictureLink), details.Version, details.Account, true, details.HasAppTime);
			if (identity.Blocked != details.Blocked)
			{
				identity.Blocked = details.Blocked;
				storage.UpdateObject(identity);
			}
			if (details.ProfilePictureLink != null)
				storage.Blob.EnsurePermanentBlobSource(details.ProfilePictureLink, details.ProfileDecryptedHash, "image/jpeg");
			if (details.Identities != null)
			{
				foreach (var linked in details.Identities)
					AddOrUpdateIdentity(storage, _Commit, linked.ToRawIdentity(), details.Name, account: details.Account, hasAppTime: details.HasAppTime);
			}
			ActionUtility.UpdateFeedNamesWithMember(identity);
			return null;
		}

		/// <summary>
		/// Asks the service for the identity's current profile and stores it. A value without a
		/// known kind is taken as an account.
		/// </summary>
		public static Task RefreshIdentityAsync(string identity)
		{
			var raw = RawIdentity.Parse(identity);
			if (raw.Type == RawIdentity.IdentityType.Unknown)
				raw = RawIdentity.Create(identity, RawIdentity.IdentityType.Gartevia);
			return IdentityUtils.AddOrRefreshUnboundSingleIdentity(raw);
		}

		/// <summary>
		/// Stores the identity, or updates the stored one, and returns it.
		/// A new identity is added now, shown implicitly in the contact lists when showImplicitly
		/// is set and hidden implicitly otherwise. Name, thumbnail and version are taken unless the
		/// version is older than the stored one; hasAppTime and a display choice other than NotSet
		/// replace the stored ones. An account (or the inviter, the account whose own profile
		/// lists the identity) links the identity to that account, and upToDate marks the
		/// account's details as fresh from the service. A change is announced to the event
		/// coordinator unless mute is set. With returnNullIfNoChanges, null is returned when
		/// nothing changed.
		/// </summary>
		public static Model.Identity AddOrUpdateIdentity(Messaging.YeouijuStorageContext storage, Task commit, RawIdentity identity,
			string name = null, byte[] thumbnailHash = null, long? version = null, string account = null,
			bool upToDate = false, long? hasAppTime = null, Model.DisplayIdentityType display = Model.DisplayIdentityType.NotSet,
			bool showImplicitly = true, bool? mute = null, string inviter = null, bool returnNullIfNoChanges = false)
		{
			var principal = identity.ToString();
			var stored = storage.GetObjectByKey<Model.Identity>(principal);
			var isNew = stored == null;
			var changed = isNew;
			if (isNew)
			{
				stored = new Model.Identity
				{
					Principal = principal,
					DateAdded = JavaMilliTime.Now,
					Display = showImplicitly ? Model.DisplayIdentityType.ImplicitShow : Model.DisplayIdentityType.ImplicitHide,
				};
			}

			if (version == null || stored.ProfileVersion == null || version >= stored.ProfileVersion)
			{
				if (name != null && name != stored.Name)
				{
					stored.Name = name;
					changed = true;
				}
				if (thumbnailHash != null && (stored.ThumbnailHash == null || !stored.ThumbnailHash.SequenceEqual(thumbnailHash)))
				{
					stored.ThumbnailHash = thumbnailHash;
					changed = true;
				}
				if (version != null && version != stored.ProfileVersion)
				{
					stored.ProfileVersion = version;
					changed = true;
				}
			}
			if (hasAppTime != null && hasAppTime != stored.HasAppDate)
			{
				stored.HasAppDate = hasAppTime;
				changed = true;
			}
			if (display != Model.DisplayIdentityType.NotSet && display != stored.Display)
			{
				stored.Display = display;
				changed = true;
			}

			// A new identity is written at once, so that its place in the contact lists (columns of
			// the app model's Identity, below) is written on its row.
			if (isNew)
				storage.InsertDirect(stored);
			var linkTo = account ?? inviter;
			var linked = linkTo != null && LinkToAccount(storage, stored, linkTo, upToDate);
			if (linked)
				changed = true;
			if (changed)
				storage.UpdateObject(stored);
			if (isNew || linked)
				ListAsContact(storage, stored, linkTo, identity.Type == RawIdentity.IdentityType.Gartevia || stored.HasAppDate != null);

			if (changed && mute != true)
				AppPipelineProvider.Instance.EventCoordinator.QueueIdentityChangedEvent(stored);
			return changed || !returnNullIfNoChanges ? stored : null;
		}

		/// <summary>
		/// Stores the identity, or updates the stored one, and returns it.
		/// A new identity is added now with a link of its own (the contact lists list identities
		/// through their link). The name is taken when it is the person's own (hasCustomName) or
		/// none is stored yet; a thumbnail and profile time when given. app_date, or
		/// evidently_alive, says the identity uses the app; owned marks one of this device's
		/// identities; display replaces the display choice when given. LastModifiedDate moves on
		/// with each change, or always with force_update_time.
		/// </summary>
		public static Identity AddOrUpdateIdentity(Messaging.YeouijuStorageContext storage, Task commit, string identity,
			string name = null, byte[] thumbnailHash = null, bool hasCustomName = false, long? profile_time = null,
			long? app_date = null, bool force_update_time = false, bool owned = false, bool evidently_alive = false,
			DisplayIdentityType? display = null)
		{
			var stored = storage.GetObjectByKey<Identity>(identity);
			var isNew = stored == null;
			var changed = isNew;
			if (isNew)
				stored = new Identity { Principal = identity, DateAdded = JavaMilliTime.Now, Display = display ?? DisplayIdentityType.NotSet };

			if (name != null && name != stored.Name && (hasCustomName || stored.Name == null))
			{
				stored.Name = name;
				changed = true;
			}
			if (thumbnailHash != null && (stored.ThumbnailHash == null || !stored.ThumbnailHash.SequenceEqual(thumbnailHash)))
			{
				stored.ThumbnailHash = thumbnailHash;
				changed = true;
			}
			if (profile_time != null && profile_time != stored.ProfileTime)
			{
				stored.ProfileTime = profile_time;
				changed = true;
			}
			if (app_date != null && app_date != stored.HasAppDate)
			{
				stored.HasAppDate = app_date;
				changed = true;
			}
			if ((app_date != null || evidently_alive) && !stored.HasApp)
			{
				stored.HasApp = true;
				changed = true;
			}
			if (owned && !stored.Owned)
			{
				stored.Owned = true;
				changed = true;
			}
			if (display != null && display != stored.Display)
			{
				stored.Display = display.Value;
				changed = true;
			}
			if (changed || force_update_time)
				stored.LastModifiedDate = JavaMilliTime.Now;

			if (isNew)
			{
				storage.InsertObject(stored);
				var link = new IdentityLink { LinkingToken = identity, MasterIdentity = stored.Id, LinkedIdentities = new System.Collections.Generic.List<string> { identity } };
				storage.InsertObject(link);
				stored.LinkingTokenId = link.Id;
				storage.UpdateObject(stored);
			}
			else if (changed || force_update_time)
			{
				storage.UpdateObject(stored);
			}
			// Told as the pipeline's identity, the form the watchers read, once the change is stored.
			if (changed)
				commit.ContinueWith(t => Messaging.Pipeline.SharedInstance.Client.MessageProcessor.ProcessAction((s, c) =>
					AppPipelineProvider.Instance.EventCoordinator.QueueIdentityChangedEvent(s.GetObjectById<Model.Identity>(stored.Id))));
			return stored;
		}

		/// <summary>
		/// The contact lists list a person once, through the link their own identity leads, which
		/// names all of their identities: an identity of an account goes in the link of the
		/// account's identity (leaving a link of its own), any other in a link of its own. An
		/// address-book entry leads its link (the address book's lists read the person there), and,
		/// known to use the app, shows as the account's identity does. hasApp marks an account's
		/// identity, or one known to use the app. The change moves the identity's LastModifiedDate
		/// on, so the address book's sync takes it.
		/// </summary>
		private static void ListAsContact(Messaging.YeouijuStorageContext storage, Model.Identity identity, string account, bool hasApp)
		{
			var token = account == null ? identity.Principal : RawIdentity.Create(account, RawIdentity.IdentityType.Gartevia).ToString();
			var own = storage.GetObjectByKey<IdentityLink>(identity.Principal);
			if (own != null && token != identity.Principal)
				storage.DeleteObject(own);
			var link = storage.GetObjectByKey<IdentityLink>(token);
			if (link == null)
			{
				link = new IdentityLink { LinkingToken = token };
				storage.InsertObject(link);
			}
			if (token == identity.Principal && link.MasterIdentity == 0 || identity.InAddressBook)
				link.MasterIdentity = identity.Id;
			if (identity.InAddressBook && hasApp && identity.Display == Model.DisplayIdentityType.ImplicitHide)
			{
				identity.Display = Model.DisplayIdentityType.ImplicitShow;
				storage.UpdateObject(identity);
			}
			var linked = link.LinkedIdentities;
			if (!linked.Contains(identity.Principal))
				linked.Add(identity.Principal);
			link.LinkedIdentities = linked;
			storage.UpdateObject(link);
			storage.DatabaseConnection.Execute("UPDATE Identity SET LinkingTokenId=?, HasApp=MAX(IFNULL(HasApp, 0), ?), LastModifiedDate=? WHERE Id=?", link.Id, hasApp, JavaMilliTime.Now, identity.Id);
		}

		/// <summary>
		/// Links the identity to the account, storing the account (one of the service's) on first
		/// sight; the account's own identity becomes its master. Returns whether the identity
		/// changed.
		/// </summary>
		private static bool LinkToAccount(Messaging.YeouijuStorageContext storage, Model.Identity identity, string account, bool upToDate)
		{
			var stored = storage.GetObjectByKey<Model.MAccount>(account);
			var isNew = stored == null;
			var accountChanged = false;
			if (isNew)
				stored = new Model.MAccount { Account = account, Real = true };

			var linked = stored.LinkedIdentities;
			if (!linked.Contains(identity.Principal))
			{
				linked.Add(identity.Principal);
				stored.LinkedIdentities = linked;
				accountChanged = true;
			}
			if (stored.MasterIdentity == 0 && identity.Principal == RawIdentity.Create(account, RawIdentity.IdentityType.Gartevia).ToString())
			{
				stored.MasterIdentity = identity.Id;
				accountChanged = true;
			}
			if (upToDate && !stored.UptoDate)
			{
				stored.UptoDate = true;
				accountChanged = true;
			}

			if (isNew)
				storage.InsertObject(stored);
			else if (accountChanged)
				storage.UpdateObject(stored);

			if (identity.AccountId == stored.Id)
				return false;
			identity.AccountId = stored.Id;
			return true;
		}
	}
}
