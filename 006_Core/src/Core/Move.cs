/*
 * Undoable editor action that moves the action's entity to the new coordinates on Do and back to
 * the original coordinates on Undo.
 */
using Core.Editor;

namespace Core
{
	public class Move : EditorAction
	{
		/// <summary>
		/// Callers must fill all four fields before Do or Undo, or the entity moves to zero.
		/// </summary>
		public float originalPositionX = 0;
		public float originalPositionY = 0;
		public float newPositionX = 0;
		public float newPositionY = 0;
		public Move () : base()
		{

		}
		public override void Do (CanvasBaseView canvas)
		{
			var entity = Entity;
			entity.Position.X = (float) newPositionX;
			entity.Position.Y = (float) newPositionY;
		}
		public override void Undo (CanvasBaseView canvas)
		{
			var entity = Entity;
			entity.Position.X = (float) originalPositionX;
			entity.Position.Y = (float) originalPositionY;
		}
	}
}
