namespace Core.Editor
{
	/// <summary>
	/// Sets the top and bottom meme lines, keeping the previous pair for undo.
	/// </summary>
	public class MemeText : EditorAction
	{
		public string oldTop;
		public string oldBottom;
		public string newTop;
		public string newBottom;

		public override void Do(CanvasBaseView canvas)
		{
			Data.MemeText = new MemeEntity(newTop, newBottom);
		}

		public override void Undo(CanvasBaseView canvas)
		{
			Data.MemeText = new MemeEntity(oldTop, oldBottom);
		}
	}
}
