using System;
using Core.Html;

namespace Core
{
	/// <summary>
	/// The chat settings screen FeedSettingsChatViewModel calls back through (implemented by the
	/// app's FeedSettingsChatFragment).
	/// </summary>
	public interface IFeedSettingsShareContext : IContextProvider
	{
		void LeaveChatRoom();

		void ShareNearbySuccess(string pincode);

		void ShareNearbyFailure();

		void LaunchSharingScreen(long feedId);

		void CopyTextToClipboard(string copyText);

		void SharePhotosToCloud(bool cloud, string name, Uri shareUri);
	}
}
