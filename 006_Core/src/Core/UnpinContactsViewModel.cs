namespace Core
{
	/// <summary>
	/// The hidden contacts screen: the list of hidden contacts, attached and detached with the
	/// screen, and the text shown when no contact is hidden.
	/// </summary>
	public class UnpinContactsViewModel : ViewModel
	{
		public UnpinContactsViewModel()
		{
			UnpinContacts = new UnpinContactsViewModelList();
			RegisterViewModel(UnpinContacts);
		}

		public UnpinContactsViewModelList UnpinContacts { get; private set; }

		public string LocalizedUnpinText { get { return Vernacular.Catalog.GetString("You haven't hidden anyone."); } }
	}
}
