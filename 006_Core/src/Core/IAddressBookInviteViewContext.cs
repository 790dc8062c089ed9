using Core.Html;

namespace Core
{
	/// <summary>
	/// The screen an address book invite runs from; told of each identity invited.
	/// </summary>
	public interface IAddressBookInviteViewContext : IContextProvider
	{
		void AddIdentityIdToInvitedList(long id);
	}
}
