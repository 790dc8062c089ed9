using Core.Html;
using Core.Model;

namespace Core
{
	/// <summary>
	/// The picture gallery screen, reached from its view model for redraws and for what the user
	/// picks from a picture's menu.
	/// </summary>
	public interface ISideSwipeGalleryUpdatesHandler : IContextProvider
	{
		void ReloadGalleryViews();
		void PromptShareToGroup(DbObj obj, string blobPath);
		void PromptOpenPictureWith(DbObj obj, string blobPath);
		void FinishSwipeGallery();
		void EditCurrentPicture();
		void MakeCurrentPictureSticker();
	}
}
