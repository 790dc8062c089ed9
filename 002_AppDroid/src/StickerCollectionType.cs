namespace App.Droid
{
	/// <summary>
	/// The sticker collection a stickers tray shows, handed to StickersFragment as "CollectionType":
	/// it takes 1 for the default stickers and any other value for the sticker packs.
	/// </summary>
	public enum StickerCollectionType
	{
		Celebrity = 0,
	}
}
