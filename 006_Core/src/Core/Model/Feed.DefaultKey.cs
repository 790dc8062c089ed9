using System.Collections.Generic;

namespace Core.Model
{
	public partial class Feed
	{
		/// <summary>
		/// The key (Identifier) of the direct chat between this device's account and the
		/// person's: the canonical feed of the two accounts, where direct messages to the person
		/// go (FeedUtils.MakeCanonicalFeedKey, no feed kind). An account's identity is its own
		/// account; another identity's is the account it is stored under. Null when the person's
		/// account is not known.
		/// </summary>
		public static string DefaultKeyFromIdentity(Identity identity)
		{
			var raw = RawIdentity.Parse(identity.Principal);
			var account = raw.Type == RawIdentity.IdentityType.Gartevia
				? raw.Value
				: App.Shared.Storage.Locked(sc => sc.GetObjectById<MAccount>(identity.AccountId))?.Account;
			if (account == null)
				return null;
			return FeedUtils.MakeCanonicalFeedKey(new List<string> { AppSupport.Shared.MyAccount, account }, null).Encoded;
		}
	}
}
