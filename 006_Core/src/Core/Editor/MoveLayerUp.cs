namespace Core.Editor
{
	/// <summary>
	/// Swaps the entity at a layer index with the one above it; on the top layer it does nothing.
	/// </summary>
	public class MoveLayerUp : EditorAction
	{
		public MoveLayerUp(CanvasBaseView canvas, int index)
		{
			EntityIndex = index;
		}

		public override void Do(CanvasBaseView canvas)
		{
			Swap(EntityIndex, EntityIndex + 1);
		}

		public override void Undo(CanvasBaseView canvas)
		{
			Swap(EntityIndex, EntityIndex + 1);
		}

		private void Swap(int a, int b)
		{
			if (a < 0 || b >= Data.Entities.Count)
				return;
			var entity = Data.Entities[a];
			Data.Entities[a] = Data.Entities[b];
			Data.Entities[b] = entity;
		}
	}
}
