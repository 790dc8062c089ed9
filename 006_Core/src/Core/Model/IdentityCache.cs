/*
 * Caches identities by ID, loading misses from the shared storage under its lock.
 */
using System.Collections.Concurrent;

namespace Core.Model
{
	public class IdentityCache
	{
		private readonly ConcurrentDictionary<long, Identity> _Identities;

		public IdentityCache()
		{
			_Identities = new ConcurrentDictionary<long, Identity>();
		}

		public IdentityCache(ConcurrentDictionary<long, Identity> identities)
		{
			_Identities = identities;
		}

		public Identity GetIdentity(long identityId)
		{
			Identity id;	

			if (!_Identities.TryGetValue(identityId, out id))
			{
				id = App.Shared.Storage.Locked(sc => sc.GetObjectById<Identity>(identityId));
				// Only found identities are stored, so a missing ID is queried again on every
				// call; TryAdd keeps whichever entry arrived first.
				if (id != null)
					_Identities.TryAdd(identityId, id);
			}
			
			return id;
		}
	}
}
