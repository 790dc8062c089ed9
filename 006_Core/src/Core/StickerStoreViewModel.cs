/*
 * Creates and registers the sticker list view model. Each construction replaces the static
 * progress dictionary, which is keyed by long.
 */
using Gartevia;
using Core.Model;
using System.Collections.Generic;

namespace Core
{
	public class StickerStoreViewModel: ViewModel
	{
		public StickerStoreViewModelList StickersVM;
		public static System.Collections.IDictionary StickerProgress;

		public StickerStoreViewModel()
		{
			StickersVM = new StickerStoreViewModelList();
			StickerProgress = new Dictionary<long, StickerUtils.StickerDownloadProgress>();
			RegisterViewModel(StickersVM);
		}
	}
}
