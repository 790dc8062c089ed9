/*
 * Extension methods that let an editor app use its canvas's undo history and layer order by
 * forwarding to CanvasBase.
 */
namespace Core.Editor
{
    public static class EditorAppExtensions
    {
        public static bool CanUndo(this IEditorApp app)
        {
            // ActionIndex points at the last applied action, and -1 means there is nothing to
            // undo.
            return app.EditorCanvas.CanvasBase.ActionIndex > -1;
        }
        public static bool CanRedo(this IEditorApp app)
        {
            var canvas = app.EditorCanvas.CanvasBase;
            // Redo needs an action past the current index. For example, 3 actions with index 1
            // leave one action to redo.
            return canvas.Actions.Count > 0 && canvas.ActionIndex < canvas.Actions.Count - 1;
        }
        public static void Undo(this IEditorApp app)
        {
            app.EditorCanvas.CanvasBase.Undo(false);
            // Undo and redo repaint the canvas here, but the layer-order and delete helpers below
            // do not call Invalidate themselves.
            app.EditorCanvas.Invalidate();
        }
        public static void Redo(this IEditorApp app)
        {
            app.EditorCanvas.CanvasBase.Redo();
            app.EditorCanvas.Invalidate();
        }
        public static void MoveLayerUp(this IEditorApp app)
        {
            app.EditorCanvas.CanvasBase.MoveEntityUp();
        }
        public static void MoveLayerDown(this IEditorApp app)
        {
            app.EditorCanvas.CanvasBase.MoveEntityDown();
        }
        public static void DeleteSelectedEntity(this IEditorApp app)
        {
            app.EditorCanvas.CanvasBase.DeleteSelectedEntity();
        }
        public static void BringSelectedEntityToFront(this IEditorApp app)
        {
            app.EditorCanvas.CanvasBase.BringEntityToFront();
        }
    }
}
