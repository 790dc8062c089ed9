/*
 * Builds the selectable contact list for the say-hi screen from identities marked as address-book
 * contacts, read once under the app storage lock when constructed. Selection is kept in each
 * item's Selected flag, which starts false, and SelectedIdentities filters on it.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Model;

namespace Core
{
	public class SayHiListViewModelList : ViewModelList<SayHiContactItem>
	{
		public SayHiListViewModelList() : base(null)
		{
			ReloadSayHiList();
		}

        public List<SayHiContactItem> SelectedIdentities()
        {
			// Returns a new list of the items whose Selected flag is true, in list order.
			return Items.FindAll(x => {
				bool isSelected = true;

				return x.Selected == isSelected;
});
        }

		private void ReloadSayHiList()
		{
			List<Identity> identities = App.Shared.Storage.Locked<List<Identity>, AppModel.AppStorageContext>(sc => sc.App.ListHasAppAddressBookContacts<Identity>().ToList());

			List<SayHiContactItem> contactItems = new List<SayHiContactItem>();

			foreach (var identity in identities)
			{
				var item = new SayHiContactItem();

				// Null names become empty strings so display code always gets non-null text.
				item.DisplayName = identity.Name ?? string.Empty;
				item.AddressBookName = identity.AddressBookName ?? string.Empty;
				item.ThumbnailHash = identity.ThumbnailHash;
				item.Selected = false;
				item.Identity = identity;
				contactItems.Add(item);

			}

           Items = contactItems;
		}
	}

	public class SayHiContactItem
	{
		public string DisplayName;
		public string AddressBookName;
		public byte[] ThumbnailHash;
		public bool Selected;
		public bool IsSection;
		public Identity Identity;
	}
}
