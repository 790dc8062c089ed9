namespace Core.App
{
	/// <summary>
	/// The processor of "sticker" objects: they are stored and become the feed's latest
	/// renderable as ObjectProcessor does for every object.
	/// </summary>
	class StickerProcessor : ObjectProcessor
	{
		public StickerProcessor()
		{
		}
	}
}
