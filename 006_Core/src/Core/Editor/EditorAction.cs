namespace Core.Editor
{
	/// <summary>
	/// One step of the editor's undo history. Data is the canvas data the step was added against,
	/// and EntityIndex is the position in Data.Entities of the entity the step works on.
	/// </summary>
	public abstract class EditorAction
	{
		public CanvasData Data { get; set; }

		public int EntityIndex { get; set; }

		public Entity Entity {
			get { return Data.Entities[EntityIndex]; }
		}

		public abstract void Do(CanvasBaseView canvas);

		public abstract void Undo(CanvasBaseView canvas);
	}
}
