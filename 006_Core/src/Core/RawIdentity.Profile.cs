using Core.Messaging;

namespace Core
{
	public partial class RawIdentity
	{
		/// <summary>
		/// Whether a profile can be opened for the identity: a person's identity that is not one
		/// of this device's own.
		/// </summary>
		public bool AllowsViewProfile(YeouijuStorageContext storage)
		{
			return IsAppropriateForContactList && !storage.Messaging.OwnedIdentities.Contains(ToString());
		}
	}
}
