namespace Core.App
{
	/// <summary>
	/// The processor of "text" objects: they are stored and become the feed's latest
	/// renderable as ObjectProcessor does for every object.
	/// </summary>
	class TextProcessor : ObjectProcessor
	{
		public TextProcessor()
		{
		}
	}
}
