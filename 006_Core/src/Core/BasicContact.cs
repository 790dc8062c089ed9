namespace Core
{
	/// <summary>
	/// One e-mail address or phone number of an address-book contact, as PlatformUtils reads the
	/// address book: the contact's name, the identity and the address book's own key and photo.
	/// </summary>
	public class BasicContact
	{
		public string DisplayName { get; set; }

		public RawIdentity Raw { get; set; }

		public string AddressBookIdentifier { get; set; }

		public string AddressBookPhoto { get; set; }
	}
}
