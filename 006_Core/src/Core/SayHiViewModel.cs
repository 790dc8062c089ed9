/*
 * Runs the say-hi screen: it builds the contact list when constructed and supplies localized
 * strings. For each selected contact it fetches a say-hi feed, sends a "Hi" text there and then
 * removes that identity's address-book entry.
 */
using System;
using System.Threading.Tasks;
using Core.Model;
using System.Linq;
using Core.Html;

namespace Core
{
	public class SayHiViewModel : ViewModel
    {
        public SayHiViewModel ()
        {
            this.Contacts = new SayHiListViewModelList();
		}

		public SayHiListViewModelList Contacts { get; private set; }
		#region Localization

		/// <summary>
		/// The count covers all listed contacts, not only the selected ones.
		/// </summary>
		public string LocalizedSayHiMessage => Vernacular.Catalog.Format(Vernacular.Catalog.GetString("Yay! You have {0} friends using Elvora! Say 'Hi' to your friends!"), Contacts.Items.Count());
		public string LocalizedNotNow => Vernacular.Catalog.GetString("Not now");
		public string LocalizedSayHi => Vernacular.Catalog.GetString("Say \"Hi\"");
		public string LocalizedHi => Vernacular.Catalog.GetString("Hi");
		public string LocalizedSayingHi => Vernacular.Catalog.GetString("Saying Hi to your friends");
		public string LocalizedPleaseWait => Vernacular.Catalog.GetString("Please wait...");
		#endregion

		/// <summary>
		/// As an async void method it cannot be awaited by callers. Contacts are handled one at a
		/// time, and the first exception ends the loop, leaving the earlier contacts already
		/// messaged and removed.
		/// </summary>
		public async void CreateSayHiChats(IContextProvider ctx)
		{
			var tcs = new TaskCompletionSource<bool>();
			var identities = Contacts.SelectedIdentities();
			try
			{


			foreach (SayHiContactItem item in identities)
			{

				Feed sayHiFeed = await App.Shared.Storage.Locked<Task<Feed>>(sc => sc.App.GetSayHiFeed(item.Identity));

				await ctx.SendTextMessage("Hi", sayHiFeed.Id);

				// Removal comes after the send, so a contact whose send throws keeps its
				// address-book entry.
				await App.Shared.Storage.LockedAsync((apis) =>
				{
					apis.App.RemoveAddressBookEntryByIdentityId(item.Identity.Id);
				});
			}

			}
			catch (Exception ex)
			{
				tcs.TrySetException(ex);
				return;
			}

			tcs.TrySetResult(true);
		}
	}
}
