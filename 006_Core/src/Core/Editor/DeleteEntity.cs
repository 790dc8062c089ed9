namespace Core.Editor
{
	/// <summary>
	/// Takes an entity off the canvas; undo puts it back in its layer.
	/// </summary>
	public class DeleteEntity : EditorAction
	{
		private readonly Entity _Deleted;

		public DeleteEntity(CanvasBaseView canvas, Entity entity)
		{
			_Deleted = entity;
		}

		public override void Do(CanvasBaseView canvas)
		{
			EntityIndex = Data.Entities.IndexOf(_Deleted);
			Data.Entities.RemoveAt(EntityIndex);
		}

		public override void Undo(CanvasBaseView canvas)
		{
			Data.Entities.Insert(EntityIndex, _Deleted);
		}
	}
}
