using Core.Model;

namespace Core
{
	/// <summary>
	/// A person known only by their raw identity (GamesUtil.CreateFeed's opponent): an identity
	/// held in memory and not stored, named by its value until its profile is known.
	/// </summary>
	public class TransientIdentity : Identity
	{
		public TransientIdentity(RawIdentity identity)
		{
			Principal = identity.ToString();
			Name = identity.FakeName;
		}
	}
}
