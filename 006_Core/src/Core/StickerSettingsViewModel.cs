/*
 * Supplies five localized sticker-settings labels, each looked up in the Vernacular catalog on
 * every read; the view model keeps no state and needs no setup.
 */
namespace Core
{
	public class StickerSettingsViewModel : ViewModel
	{
		public StickerSettingsViewModel ()
		{
		}			
		public string LocalizedManageStickers { 
			get
			{
				return Vernacular.Catalog.GetString ("Manage Stickers"); 
			}
		}
		public string LocalizedStickerStore { 
			get
			{
				return Vernacular.Catalog.GetString ("Sticker Store"); 
			}
		}
		public string LocalizedEditCustomStickers { 
			get
			{
				return Vernacular.Catalog.GetString ("Edit Custom Stickers"); 
			}
		}
		public string LocalizedManageCustomPacks { 
			get
			{
				return Vernacular.Catalog.GetString ("Manage Custom Packs"); 
			}
		}
		/// <summary>
		/// Looks up the catalog key "Stickers", not "Sticker Settings".
		/// </summary>
		public string LocalizedStickerSettings { 
			get
			{
				return Vernacular.Catalog.GetString ("Stickers"); 
			}
		}
	}
}
