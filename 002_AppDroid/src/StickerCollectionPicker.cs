namespace App.Droid
{
	/// <summary>
	/// What a sticker picker shows, handed to StickersFragment as its "CollectionType" argument.
	/// </summary>
	public static class StickerCollectionPicker
	{
		public enum CollectionMode
		{
			/// <summary>
			/// The stickers that can be placed on a picture (StickersFragment's collection type 1).
			/// </summary>
			Stickers = 1,
		}
	}
}
