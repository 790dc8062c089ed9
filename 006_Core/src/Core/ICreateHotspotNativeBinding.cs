using System.Threading.Tasks;
using Core.Html;

namespace Core
{
	/// <summary>
	/// The screen that starts a nearby chat; told when the chat is being broadcast.
	/// </summary>
	public interface ICreateHotspotNativeBinding : IContextProvider
	{
		void ShareNearbySuccess(Model.Feed feed);

		/// <summary>
		/// The screen's dialogs, shown through PlatformTasks as every screen's are.
		/// </summary>
		TaskCompletionSource<bool> ProgressDialog(string title, string message, bool cancellable)
		{
			return PlatformTasks.ProgressDialog(this, title, message, cancellable);
		}

		Task AlertDialog(string title, string message)
		{
			return PlatformTasks.AlertDialog(this, title, message);
		}
	}
}
