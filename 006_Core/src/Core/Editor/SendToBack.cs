namespace Core.Editor
{
	/// <summary>
	/// Moves the entity at a layer index to the bottom layer.
	/// </summary>
	public class SendToBack : EditorAction
	{
		public SendToBack(int index)
		{
			EntityIndex = index;
		}

		public override void Do(CanvasBaseView canvas)
		{
			var entity = Data.Entities[EntityIndex];
			Data.Entities.RemoveAt(EntityIndex);
			Data.Entities.Insert(0, entity);
		}

		public override void Undo(CanvasBaseView canvas)
		{
			var entity = Data.Entities[0];
			Data.Entities.RemoveAt(0);
			Data.Entities.Insert(EntityIndex, entity);
		}
	}
}
