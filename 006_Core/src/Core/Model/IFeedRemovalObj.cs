/*
 * Object that names, as a string, the feed something was removed from.
 */
using Core.Model;

namespace Core.Model
{
	public interface IFeedRemovalObj : IObj
	{
		string RemovedFromFeed { get; set; }
	}
}
