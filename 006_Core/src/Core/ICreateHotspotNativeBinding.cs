using Core.Html;

namespace Core
{
	/// <summary>
	/// The screen that starts a nearby chat; told when the chat is being broadcast.
	/// </summary>
	public interface ICreateHotspotNativeBinding : IContextProvider
	{
		void ShareNearbySuccess(Model.Feed feed);
	}
}
