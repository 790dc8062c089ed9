/*
 * Sticker list that, once attached, sets its Items to the published sticker packs after base
 * attach runs.
 */
using Core.Model;

namespace Core
{
	public class StickerStoreViewModelList:ViewModelList<StickerItem>
	{
		public StickerStoreViewModelList():base(null)
		{

		}
		protected override void OnAttach ()
		{
			base.OnAttach ();


			this.Items = OmletItemUtils.GetPublishedStickerPacks();

		}


	}
}
