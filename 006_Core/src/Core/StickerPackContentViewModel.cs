using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Html;
using Core.Model;
using Gartevia;

namespace Core
{
	public class StickerPackContentViewModel : ViewModel
	{
		/// <summary>
		/// This entry is a placeholder tile that acts as the add button. It is not stored in any
		/// pack.
		/// </summary>
		public LDSticker AddSticker = new LDSticker {
			Name = "Add Sticker",
			Id = "AddStickerItem",
			Width = 88,
			Height = 96,
			ThumbnailBlobLinkString = PlatformUtils.GetAssetUrl("Shared/CustomSticker/add_sticker.png"),
			FullsizeBlobLinkString = PlatformUtils.GetAssetUrl("Shared/CustomSticker/add_sticker.png"), 
		};

		public StickerPackContentViewModel (CustomStickerPack stickerPack, bool addStickerItem = false) 
		{
			StickerPack = stickerPack;
			StickersList = new ViewModelList<LDSticker> (); 
			RegisterViewModel (StickersList);

			// This is not awaited because LoadStickerContent is async void. StickersList stays
			// empty until the load completes, and any exception from it is not seen by the caller.
			LoadStickerContent (addStickerItem);
		}
			
		/// <summary>
		/// Gets the sticker pack.
		/// </summary>
		/// <value>The sticker pack.</value>
		public CustomStickerPack StickerPack { get; }

		/// <summary>
		/// ViewModelList pattern
		/// </summary>
		/// <returns></returns>
		public ViewModelList<LDSticker> StickersList { get; set; }

		/// <summary>
		/// We use the item id as the key.
		/// </summary>
		/// <value>The pack key.</value>
		public byte[] StickerPackKey { get { return StickerPack == null ? StickerUtils.ItemKeyCustomStickers : StickerPack.PackKey; } }

		/// <summary>
		/// Gets the current stickers of the current user.
		/// </summary>
		/// <value>My custom stickers.</value>
		public List<LDSticker> MyCustomStickers  {
			get {
				var stickerItem = App.Shared.Storage.Locked((sc) =>
					{
						return sc.GetObjectByKey<StickerItem>(StickerUtils.ItemKeyCustomStickers);
					});
				// When no custom stickers item is stored yet, an empty list is returned rather
				// than null.
				if (stickerItem == null)
					return new List<LDSticker> ();
				return stickerItem.StickerPackInfo.UserMutableContainer.StickerPackInfoUserMutable.Stickers;
			}
		}

		/// <summary>
		/// get the stickers from custom packs.
		/// </summary>
		public async void LoadStickerContent(bool addStickerItem)
		{
			var stickers = await Task.Run (() =>  {
				return GetStickerPackStickers();
			});

			if (addStickerItem) {
				// The add tile goes at index 0 so it shows first. It is added after loading, so
				// storage never holds it.
				stickers.Insert (0, AddSticker);
			}

			StickersList.Items = stickers;
		}

		/// <summary>
		/// Adds the stickers to custom pack.
		/// </summary>
		/// <param name="stickers">Stickers.</param>
		public void AddStickersToPack(List<LDSticker> stickers) {
			// AddStickersToPack does nothing for the loose custom stickers item. Only named packs
			// take additions here.
			if (StickerPack == null)
				return;
			else
				StickerUtils.AddStickersToPack (StickerPack, stickers, Int32.MaxValue, false);
		}

		/// <summary>
		/// Deletes the stickers from custom pack.
		/// </summary>
		/// <returns>The stickers.</returns>
		/// <param name="stickers">Stickers.</param>
		public async Task<bool> DeleteStickers(IContextProvider context, List<LDSticker> stickers)
		{
			var confirm = await context.ConfirmationDialog (
				Vernacular.Catalog.GetString ("Delete selected stickers?"),
				Vernacular.Catalog.GetString ("After deletion, your stickers won't exist anymore."),
				"Cancel",
				"OK"
				);
			if(confirm) {
				// The delete path depends on the target. With no pack, the stickers are removed
				// from the custom stickers item; otherwise they are removed from this pack.
				if (StickerPack == null)
					StickerUtils.DeleteCustomStickers (stickers, true);
				else 
					StickerUtils.DeleteStickersFromCustomStickerPack (StickerPack, stickers);
			}
			return confirm;
		}


		/// <summary>
		/// Gets the loc string for create pack button.
		/// </summary>
		/// <value>The localized create pack.</value>
		public string LocalizedCreatePack { 
			get
			{
				return Vernacular.Catalog.GetString ("Create Pack"); 
			}
		}

		/// <summary>
		/// Creates the sticker pack with stickers.
		/// </summary>
		/// <returns>The sticker pack with stickers.</returns>
		/// <param name="context">Context.</param>
		/// <param name="stickers">Stickers.</param>
		public async Task<CustomStickerPack> CreateStickerPackWithStickers (IContextProvider context, List<LDSticker> stickers)
		{
			CustomStickerPack returnValue = null;

			try {
				var customStickerPackName = await PlatformTasks.StringEntry (context, LocalizedNameYourStickerPack, null, false, TextInputType.Text);

				// A null name means the entry was cancelled. An empty name also creates no pack,
				// so null is returned in both cases.
				if (customStickerPackName == null)
					return returnValue;

				if (customStickerPackName.Length > 0) {
					// The current identity's name is recorded as the creator. Later that name is
					// shown as "Created by {0}".
					var identity = App.Shared.Storage.Locked (sc => {
						return sc.App.DefaultIdentity;
					});
					var identityName = identity.Name;
					returnValue = new CustomStickerPack (StickerUtils.CreateNewCustomStickerPack (customStickerPackName, identityName, stickers, null));
				}
			} catch {
			}

			return returnValue;
		}

		public string LocalizedCustomStickers { 
			get
			{
				return Vernacular.Catalog.GetString ("Custom Stickers"); 
			}
		}
		public string LocalizedAddStickers { 
			get
			{
				return Vernacular.Catalog.GetString ("Add Stickers"); 
			}
		}
		public string LocalizedNameYourStickerPack { 
			get
			{
				return Vernacular.Catalog.GetString ("Name Your Sticker Pack"); 
			}
		}

		/// <summary>
		/// get sticker list from the StickerPack item
		/// </summary>
		/// <returns>The sticker pack stickers.</returns>
		private List<LDSticker> GetStickerPackStickers() {
			var stickerItem = App.Shared.Storage.Locked(
				(sc) =>
				{
					return sc.GetObjectByKey<StickerItem>(StickerPackKey);
				});
			// A missing item gives an empty list. This lets LoadStickerContent insert the add tile
			// without a null check.
			if (stickerItem == null)
				return new List<LDSticker> ();

			var packInfo = stickerItem.StickerPackInfo;
			return packInfo.UserMutableContainer.StickerPackInfoUserMutable.Stickers;
		}
	}
}
