namespace Core.Editor
{
	/// <summary>
	/// Moves the entity at a layer index to the top layer.
	/// </summary>
	public class BringToFront : EditorAction
	{
		public BringToFront(int index)
		{
			EntityIndex = index;
		}

		public override void Do(CanvasBaseView canvas)
		{
			var entity = Data.Entities[EntityIndex];
			Data.Entities.RemoveAt(EntityIndex);
			Data.Entities.Add(entity);
		}

		public override void Undo(CanvasBaseView canvas)
		{
			var last = Data.Entities.Count - 1;
			var entity = Data.Entities[last];
			Data.Entities.RemoveAt(last);
			Data.Entities.Insert(EntityIndex, entity);
		}
	}
}
