namespace Core.Editor
{
	public class CreateTextEntity : EditorAction
	{
		public float scale;
		public Vec2 position;
		public Vec2 size;
		public string text;
		public string font;
		public Vec4 color;
		private TextEntity _TextEntity;

		public override void Do(CanvasBaseView canvas)
		{
			// The entity is made once, so a redo puts back the same entity that later steps refer
			// to.
			if (_TextEntity == null) {
				_TextEntity = new TextEntity(position, size, 0, text, font, color);
				_TextEntity.Scale = scale;
			}
			Data.Entities.Add(_TextEntity);
			EntityIndex = Data.Entities.LastIndexOf(_TextEntity);
		}

		public override void Undo(CanvasBaseView canvas)
		{
			Data.Entities.RemoveAt(EntityIndex);
			canvas.ClearSelection();
		}
	}
}
