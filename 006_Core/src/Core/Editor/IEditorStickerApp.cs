namespace Core.Editor
{
	/// <summary>
	/// An editor screen that places stickers on its canvas.
	/// </summary>
	public interface IEditorStickerApp : IEditorApp
	{
	}
}
