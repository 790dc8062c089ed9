/*
 * Object whose only member beyond IObj is a Url string.
 */
using Core.Messaging;

namespace Core.Model
{
	public interface IJoinFeedLinkObj : IObj
	{
		string Url { get; set;}
	}
}
