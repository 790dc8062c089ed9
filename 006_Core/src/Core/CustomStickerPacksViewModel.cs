using System.Threading.Tasks;
using Gartevia;
using Core.Model;
using System.Linq;
using System.Collections.Generic;

using SQLite;
namespace Core
{
	public class CustomStickerPacksViewModel: ViewModel
	{
		#region Constructors

		public CustomStickerPacksViewModel()
		{
			CustomStickerPacks = new ViewModelList<CustomStickerPack>();
			// The constructor does not await this call, so the list starts empty and fills in when
			// the background load finishes.
			LoadCustomStickerPacks ();

		}
		#endregion

		#region public API

		/// <summary>
		/// ViewModelList pattern
		/// </summary>
		/// <returns></returns>
		public ViewModelList<CustomStickerPack> CustomStickerPacks { get; set; }



		/// <summary>
		/// This method does not wait for the full data to be loaded and then set to be CustomStickerPacks
		/// Instead, it takes advantage of ObservableCollection to bind the CustomStickerPack and async load
		/// the individual CustomStickerPack.
		/// </summary>
		/// <returns>The custom sticker packs.</returns>
		public async Task LoadCustomStickerPacks(){
			var packsViewModelList = CustomStickerPacks;
	
			var packs = await Task.Run (() =>  {
				var items = App.Shared.Storage.Locked(sc => 
					{
					return sc.DatabaseConnection.Table<StickerItem>().Where (x=>x.Pinned == true).ToList();;
					});

				var customStickerPacks = new List<CustomStickerPack>();
				foreach (var item in items) {
					var customPack = new CustomStickerPack (item);
					// Only custom packs are listed, and the item that holds the user's loose
					// custom stickers is left out even though it is pinned.
					if (customPack.Item.Custom && !item.ItemId.SequenceEqual (StickerUtils.ItemKeyCustomStickers)) {
						customStickerPacks.Add (customPack);
					}
				}

				// Packs are sorted by name so the list order is stable across loads.
				customStickerPacks = customStickerPacks.OrderBy (o => o.Name).ToList ();

				return customStickerPacks;
			});

			packsViewModelList.Items = packs;
		}

		/// <summary>
		/// The position must match the pack's index in the list. The row is removed before storage
		/// is updated.
		/// </summary>
		public void DeleteCustomStickerPack(CustomStickerPack pack, int position) {
			CustomStickerPacks.Items.RemoveAt (position);
			StickerUtils.RemoveCustomStickerPack (pack.PackKey, true);
		}

		#endregion

	}
}
