namespace Core.Editor
{
	/// <summary>
	/// Swaps a text entity for an edited copy in the same layer.
	/// </summary>
	public class UpdateTextEntity : EditorAction
	{
		private readonly TextEntity _Original;
		private readonly TextEntity _Updated;

		public UpdateTextEntity(CanvasBaseView canvas, TextEntity original, TextEntity updated)
		{
			_Original = original;
			_Updated = updated;
			EntityIndex = canvas.CanvasData.Entities.IndexOf(original);
		}

		public override void Do(CanvasBaseView canvas)
		{
			Data.Entities[EntityIndex] = _Updated;
		}

		public override void Undo(CanvasBaseView canvas)
		{
			Data.Entities[EntityIndex] = _Original;
			canvas.ClearSelection();
		}
	}
}
