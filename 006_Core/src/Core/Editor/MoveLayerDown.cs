namespace Core.Editor
{
	/// <summary>
	/// Swaps the entity at a layer index with the one below it; on the bottom layer it does
	/// nothing.
	/// </summary>
	public class MoveLayerDown : EditorAction
	{
		public MoveLayerDown(CanvasBaseView canvas, int index)
		{
			EntityIndex = index;
		}

		public override void Do(CanvasBaseView canvas)
		{
			Swap(EntityIndex - 1, EntityIndex);
		}

		public override void Undo(CanvasBaseView canvas)
		{
			Swap(EntityIndex - 1, EntityIndex);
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
