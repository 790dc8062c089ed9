using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using C5;
using Core.Html;
using Core.Model;
using Gartevia;

namespace Core
{
	/// <summary>
	/// Screen logic for turning a set of chosen contacts into a chat, either reusing an earlier
	/// chat with the same members or creating a new one.
	/// </summary>
	public class AddFeedMembersViewModel : ViewModel
	{
		public AddFeedMembersViewModel()
		{
		}

		protected override void OnAttach()
		{
			base.OnAttach();

			// Runs off the UI thread and any exception is swallowed, so attaching the view model
			// never fails because of this call.
			ExceptionSupport.IgnoreExceptions(
				Task.Run(() => { 
					RawIdentity.Create("+14085554321", RawIdentity.IdentityType.Unknown);
				}),
				true
			);
		}

		public async Task<bool> LookupOmletId(Core.Html.IContextProvider ctx, RawIdentity ia)
		{
			// Only OmletId identities are accepted; any other type throws instead of returning
			// false.
			if (ia.Type != RawIdentity.IdentityType.OmletId) {
				throw new ArgumentException("The method is called AddOmletId for a reason!");
			}
			var idString = ia.ToString();
			// A contact already in local storage counts as found without a network lookup.
			var contact = App.Shared.Storage.Locked(sc => sc.GetObjectByKey<Identity>(idString));
			if (contact != null)
				return true;
			LDContactProfile lookup = await IdentityUtils.LookupProfileTask(
				ctx,
				ia
			);
			// A null profile from the lookup means no such id, so the result is false rather than
			// an exception.
			if (lookup == null)
				return false;
			return true;
		}



		/// <summary>
		/// Create always makes a new chat, Reuse returns the existing one when members differ, and
		/// Prompt falls through to the dialog path.
		/// </summary>
		public enum FeedReuse
		{
			Create, Reuse, Prompt
		}

		/// <summary>
		/// Returns the existing chat unchanged when its non-admin members equal the chosen
		/// identities, whatever the order or reuse mode.
		/// </summary>
		public async Task<Feed> GetChatWithIdentities(Core.Html.IContextProvider ctx, List<SelectedEntity> entities, FeedReuse reuse, Feed existingFeed = null) {
			//expand entities to check for contact uniqueness
			var recruits = new Dictionary<RawIdentity, string>();
			var identities = new List<Identity>();
			foreach (var idName in entities) {
				// A typed address has no identity yet: it is a contact to recruit.
				if (idName.Identity == null) {
					recruits[RawIdentity.Create(idName.Text)] = idName.Text;
					continue;
				}
				var identity = idName.Identity;
				identities.Add(identity);
			}
			// we don't have an old feed, or the user doesn't want us to re-use it
			// (either because there were changes to the group or because they want
			// to start a new one).
			if ((existingFeed == null) || (reuse == FeedReuse.Create)) {
				var feed = await FeedUtils.GetOrCreateChatWithIdentities(identities, recruits.Values.ToList());
				return feed;
			}

			// Owned members (this account) are left out so they never count as a difference in membership.
			var existingFeedNonControl = App.Shared.Storage.Locked(sc => sc.App.IdentitiesForFeed(existingFeed)).Where(sc => !sc.Owned).ToList();
			// Symmetric difference; for existing {A,B} and chosen {B,C} it is {A,C}, so the chat
			// is not treated as the same group.
			var difference = existingFeedNonControl.Select(i => i.Id).Except(identities.Select(i => i.Id)).Concat(identities.Select(i => i.Id).Except(existingFeedNonControl.Select(i => i.Id))).ToList();

			// the same members are present but in a different order
			if (existingFeedNonControl.Count() == identities.Count() && difference.Count() == 0)
			{
				GA.TrackEvent(GA.Category.UI, GA.Action.NewChatMembersOptionsAccepted, "NewChatMembersOptionsAccepted_ReusedFeed");
				return existingFeed;
			}

			// the members are either the same as in an existing chat, or we may be done with our calculation
			switch (reuse) {
				case FeedReuse.Reuse:
					
					// A reused chat that had gone inactive is reactivated and saved before it is
					// returned.
					if (existingFeed.Expired) {
						existingFeed.Expired = false;
						App.Shared.Storage.Locked(sc => sc.UpdateObject(existingFeed));
					}
					GA.TrackEvent(GA.Category.UI, GA.Action.NewChatMembersOptionsAccepted, "NewChatMembersOptionsAccepted_ReusedFeed");
					return existingFeed;
				case FeedReuse.Create:
					return (await FeedUtils.GetOrCreateChatWithIdentities(identities));
				case FeedReuse.Prompt:
					break;
			}
			// Assigned here and never read afterwards.
			var key = "+";
			var message = Vernacular.Catalog.GetString(
@"It looks like you have chatted with these people before. Do you want to start a new group chat or continue the previous one?", "Displayed to a user when they " +
@"are starting a new chat. It preemptively warns them that there is already a chat with those members" + Environment.NewLine +
@"{0} is the list of chat member's names (e.g. sheila, phil & brittany; hyphen represents 'and')"
			);

			var options = new string[] {
				Vernacular.Catalog.GetString("New Chat", "for continuing to chat with the new members"),
				Vernacular.Catalog.GetString("Continue Chat", "for continuing a chat with an existing set of members")
			};

			if (recruits.Keys.Count > 0) {
				var names = new List<string>();
				foreach (var r in identities.Concat(from r in recruits.Keys select new TransientIdentity(r)))
					names.Add(
						r.Name.Trim().Length == 0 ?
						Vernacular.Catalog.GetString("A friend", "Name of a person if the user hasn't specified their real name") :
						(r.Name.Trim() == "Me" ? Vernacular.Catalog.GetString("me") : r.Name)
					);
				// The names are joined with "-", which the translator note describes as the "and"
				// separator.
				message = Vernacular.Catalog.Format(message, string.Join("-", names));
				
				var confirmTask = await PlatformTasks.MessageSelection(ctx, Vernacular.Catalog.GetString("No chat with all these members", "Alert displayed when the user selects members for a new chat and " +
				"there are no existing chats with all the selected members"), message, "", "", options, "");
				
				var selection = confirmTask;
				// Index 0 is the first option shown, so this returns the existing chat.
				if (selection == 0) {
					//reuse old feed
					return existingFeed;
				} else {
					return (await FeedUtils.GetOrCreateChatWithIdentities(identities));
				}

			} else {
				// The chosen people join the chat they were picked for.
				var feed = existingFeed;
				// A null feed is reported to the caller as a cancellation.
				if (feed == null)
					throw new OperationCanceledException();
				lock (App.Shared.Storage) {
					foreach (var raw_identity in recruits.Keys) {
						var recruit = raw_identity;
						// Locked is called while this thread already holds the storage monitor, so
						// it relies on the lock being re-entrant for the same thread.
						var member = App.Shared.Storage.Locked(sc => sc.GetObjectByKey<Identity>(recruit.ToString()));
						if (member == null) {
							Logger.WriteLine("Could not find recently inserted contact {0}!", recruit);
							continue;
						}
						identities.Add(member);
					}
				}
				//Sbuscribe the recruited identities and advertise them
				foreach (var p in App.Shared.Storage.Locked(sc => sc.App.IdentitiesForFeed(feed))) {
					if (!identities.Contains(p))
						identities.Add(p);
				}

				// Adding them to the chat tells the service, which announces each one to the chat's members.
				await FeedUtils.AddIdentitiesToFeed(feed, identities);
				return feed;
			}
		}

		public class SelectedEntity
		{
			public SelectedEntity()
			{
			}

			public Identity Identity { get; set; }

			public string Text { get; set; }
			/// <summary>
			/// Accepts "i:&lt;id&gt;" or "t:&lt;text&gt;"; the two-character prefix is cut off, an
			/// empty string throws IndexOutOfRange, and an unknown id throws.
			/// </summary>
			public static SelectedEntity Parse(string str)
			{
				if(str[0] == 'i')
				{
					var id = long.Parse(str.Substring(2));
					var cont = App.Shared.Storage.Locked(sc => sc.GetObjectById<Identity>(id));
					if(cont != null)
					{
						return new SelectedEntity {
							Identity = cont
						};
					}
					else
					{
						throw new ArgumentException("Identity not found!");
					}
				}
				else if(str[0] == 't')
				{
					return new SelectedEntity {
						Text = str.Substring(2)
					};
				}
				else
				{
					throw new ArgumentException("Couldn't parse selection!");
				}
			}
			/// <summary>
			/// An identity wins over text, so round-tripping through Parse keeps only the identity.
			/// </summary>
			public string Serialize()
			{
				if(Identity != null)
				{
					return $"i:{Identity.Id}";
				}
				else if(!string.IsNullOrEmpty(Text))
				{
					return $"t:{Text}";
				}
				else
				{
					throw new ArgumentException("Bad state, no identity set!");
				}
			}
		}
	}
}
