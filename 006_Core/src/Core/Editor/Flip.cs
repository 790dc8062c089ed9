using System;

namespace Core.Editor
{
	/// <summary>
	/// Mirrors an image top to bottom: a left-right mirror followed by a half turn.
	/// </summary>
	public class Flip : EditorAction
	{
		private readonly ImageEntity _Image;

		public Flip(CanvasBaseView canvas, ImageEntity image)
		{
			_Image = image;
		}

		public override void Do(CanvasBaseView canvas)
		{
			_Image.Flipped = !_Image.Flipped;
			_Image.Rotation = (float)((_Image.Rotation + Math.PI) % (2 * Math.PI));
		}

		public override void Undo(CanvasBaseView canvas)
		{
			_Image.Flipped = !_Image.Flipped;
			_Image.Rotation = (float)((_Image.Rotation + Math.PI) % (2 * Math.PI));
		}
	}
}
