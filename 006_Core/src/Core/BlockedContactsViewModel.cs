namespace Core
{
	/// <summary>
	/// The blocked contacts screen: the list of blocked contacts, attached and detached with the
	/// screen, and the text shown when nobody is blocked.
	/// </summary>
	public class BlockedContactsViewModel : ViewModel
	{
		public BlockedContactsViewModel()
		{
			BlockedContacts = new BlockedContactsViewModelList();
			RegisterViewModel(BlockedContacts);
		}

		public BlockedContactsViewModelList BlockedContacts { get; private set; }

		public string LocalizedBlockText { get { return Vernacular.Catalog.GetString("You haven't blocked anyone."); } }
	}
}
