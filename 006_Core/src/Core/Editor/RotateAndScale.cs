namespace Core.Editor
{
	/// <summary>
	/// Records a rotate-and-scale drag by both end states, so Do and Undo just set them.
	/// </summary>
	public class RotateAndScale : EditorAction
	{
		public float originalScale;
		public float originalRotation;
		public float newScale;
		public float newRotation;

		public override void Do(CanvasBaseView canvas)
		{
			var entity = Entity;
			entity.Rotation = newRotation;
			entity.Scale = newScale;
		}

		public override void Undo(CanvasBaseView canvas)
		{
			var entity = Entity;
			entity.Rotation = originalRotation;
			entity.Scale = originalScale;
		}
	}
}
