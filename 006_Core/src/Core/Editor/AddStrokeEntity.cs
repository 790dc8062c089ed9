namespace Core.Editor
{
	/// <summary>
	/// Puts a drawn stroke on the top layer. The stroke is the live one, so points added while the
	/// finger moves land in the entity already on the canvas.
	/// </summary>
	public class AddStrokeEntity : EditorAction
	{
		private readonly StrokeEntity _Stroke;

		public AddStrokeEntity(StrokeEntity stroke)
		{
			_Stroke = stroke;
		}

		public override void Do(CanvasBaseView canvas)
		{
			Data.Entities.Add(_Stroke);
			EntityIndex = Data.Entities.LastIndexOf(_Stroke);
		}

		public override void Undo(CanvasBaseView canvas)
		{
			Data.Entities.RemoveAt(EntityIndex);
		}
	}
}
