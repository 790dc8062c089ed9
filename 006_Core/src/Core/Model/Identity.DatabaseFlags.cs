
namespace Core.Model
{
	public partial class Identity
	{
		/// <summary>
		/// The bits of Flags: NoInteractions (the identity's constant of that name), and
		/// TemporaryGroupChatOwnerIdentity, the next bit, which the blocked contacts list leaves
		/// out; nothing in the project sets it.
		/// </summary>
		[System.Flags]
		public enum DatabaseFlags : long
		{
			NoInteractions = Identity.NoInteractions,
			TemporaryGroupChatOwnerIdentity = 2,
		}
	}
}
