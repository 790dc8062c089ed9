using Core.Html;

namespace App.Droid
{
	/// <summary>
	/// The chat settings screen as its view model's prompts reach it: a screen they show their
	/// dialogs from.
	/// </summary>
	public interface IFeedSettingsNativeBinding : IContextProvider
	{
	}
}
