using Core.Html;

namespace Core
{
	/// <summary>
	/// The nearby chats screen, opened on a chat once it has been joined.
	/// </summary>
	public interface IHotspotsNativeBinding : IContextProvider
	{
		bool IsDestroyed { get; }
		void FeedSelected(long Id);
		/// <summary>
		/// The list of nearby chats changed (GroupHotspotsViewModel).
		/// </summary>
		void UpdateNearbyFeeds();
	}
}
