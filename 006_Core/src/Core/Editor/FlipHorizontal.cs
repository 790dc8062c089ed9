namespace Core.Editor
{
	/// <summary>
	/// Mirrors an image left to right; doing it again undoes it.
	/// </summary>
	public class FlipHorizontal : EditorAction
	{
		private readonly ImageEntity _Image;

		public FlipHorizontal(CanvasBaseView canvas, ImageEntity image)
		{
			_Image = image;
		}

		public override void Do(CanvasBaseView canvas)
		{
			_Image.Flipped = !_Image.Flipped;
		}

		public override void Undo(CanvasBaseView canvas)
		{
			_Image.Flipped = !_Image.Flipped;
		}
	}
}
