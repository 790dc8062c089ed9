using Core.Html;
using Core.Model;

namespace Core
{
	/// <summary>
	/// The screen an app item is launched from (ElvoraAppItem.OnClick): the app's FeedFragment,
	/// AppDrawerFragment, GamePickerFragment and games lists implement it.
	/// </summary>
	public interface IElvoraAppItemLaunch
	{
		Feed Feed { get; }

		void DismissAppDrawer();

		IContextProvider Context { get; }
	}
}
