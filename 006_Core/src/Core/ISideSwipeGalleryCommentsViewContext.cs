using Core.Html;

namespace Core
{
	/// <summary>
	/// The comments screen of a gallery picture.
	/// </summary>
	public interface ISideSwipeGalleryCommentsViewContext : IContextProvider
	{
		void CopyTextToClipboard(string text);
	}
}
