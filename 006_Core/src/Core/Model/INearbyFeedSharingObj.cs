/*
 * Renderable feed-sharing offer with broadcast settings, a non-nullable expiration and a Pin
 * string.
 */
using Gartevia;
using SQLite;

namespace Core.Model
{
	public interface INearbyFeedSharingObj : IRenderableObj, IObj
	{
		LDBroadcastSettings BroadcastSettings { get; set; }
		long Expiration { get; set; }
		string Pin { get; set; }
	}
}
