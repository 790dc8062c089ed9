using Core.Model;

namespace Core
{
	/// <summary>
	/// The direct chat with a person who is not stored yet (GamesUtil.CreateFeed): a feed held in
	/// memory under the key the direct chat with that person has, named after them.
	/// </summary>
	public class TransientFeed : Feed
	{
		public TransientFeed(Identity identity)
		{
			Identifier = DefaultKeyFromIdentity(identity);
			Name = identity.Name;
		}
	}
}
