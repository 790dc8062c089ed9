using System;

namespace Core.App
{
	/// <summary>
	/// Passed to EventCoordinator's broadcast-setting-menu-opened handlers; the event carries no data.
	/// </summary>
	public class BroadcastSettingMenuOpenedEventArgs : EventArgs
	{
	}
}
