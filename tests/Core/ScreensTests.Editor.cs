/*
 * Tests the editor's canvas model by feeding touches and edit calls to a CanvasBaseView over a 400
 * by 300 background. Each test then checks the resulting CanvasData, either directly or after a
 * save and load round trip. Every test builds its own canvas through NewCanvas, so no state passes
 * between them. Within a test the order of calls matters, because undo, redo and reordering act on
 * the history that the earlier calls built.
 */
using System.Drawing;
using System.Linq;
using Core.Editor;
using Xunit;

namespace Tests.Core
{
    /// <summary>
    /// The editor's canvas model: what the touches and edits make, saved to its data and read back.
    /// </summary>
    public partial class ScreensTests
    {
        /// <summary>
        /// Every test starts from an empty canvas whose background is 400 by 300, the size the
        /// round-trip test expects to read back.
        /// </summary>
        static CanvasBaseView NewCanvas()
        {
            var background = new ImageEntity { Width = 400, Height = 300 };
            return new CanvasBaseView(new CanvasData(background));
        }

        [Fact]
        public void CanvasWithStrokeTextAndMemeIsSavedAndReadBack()
        {
            var canvas = NewCanvas();
            // Touches add a stroke only in Draw mode, so the mode is set before the first Down.
            canvas.EditingMode = CanvasBaseView.EditMode.Draw;
            // dirty is passed by ref to every touch, but the test never reads it.
            RectangleF? dirty = null;
            // A Down, two Moves and an Up make one stroke. The Up repeats the last Move's point,
            // and the read-back expects only the three X values 10, 20 and 40.
            canvas.OnTouch(10, 10, CanvasBaseView.TouchState.Down, ref dirty);
            canvas.OnTouch(20, 30, CanvasBaseView.TouchState.Move, ref dirty);
            canvas.OnTouch(40, 35, CanvasBaseView.TouchState.Move, ref dirty);
            canvas.OnTouch(40, 35, CanvasBaseView.TouchState.Up, ref dirty);
            canvas.AddTextEntity(new Vec2(200, 150), 2f, new Vec2(80, 20), "hello", "Sans", new Vec4(255, 10, 20, 30));
            canvas.SetMemeTexts("TOP", "BOTTOM");

            // The round trip under test is CanvasData serialized and loaded back, and every
            // assertion below reads the loaded copy rather than the live canvas.
            var back = CanvasData.LoadData(canvas.CanvasData.SerializeData());

            Assert.Equal(400, back.BackgroundImage.Width);
            Assert.Equal(300, back.BackgroundImage.Height);
            // Only the stroke and the text are entities; the meme texts are kept apart in
            // MemeText.
            Assert.Equal(2, back.Entities.Count);
            var stroke = Assert.IsType<StrokeEntity>(back.Entities[0]);
            Assert.Equal(new[] { 10f, 20f, 40f }, stroke.Points.Select(p => p.X));
            // No brush size was set while drawing, so 20 is the size the stroke is expected to get
            // by default.
            Assert.Equal(20f, stroke.BrushSize);
            var text = Assert.IsType<TextEntity>(back.Entities[1]);
            Assert.Equal("hello", text.Text);
            Assert.Equal("Sans", text.Font);
            // The stored colour's X is expected to be 10, the Vec4's second argument rather than
            // its first.
            Assert.Equal(10f, text.Color.X);
            Assert.Equal(2f, text.Scale);
            Assert.Equal(200f, text.Position.X);
            Assert.Equal(Entity.EntityType.Text, text.Type);
            Assert.Equal("TOP", back.MemeText.TopText);
            Assert.Equal("BOTTOM", back.MemeText.BottomText);
        }

        [Fact]
        public void UndoRedoAndACancelledStrokeKeepTheHistoryInStep()
        {
            var canvas = NewCanvas();
            // The texts are added as a then b, and the test selects nothing itself before
            // MoveEntityDown, which is expected to put b below a and return true.
            canvas.AddTextEntity(new Vec2(50, 50), 1f, new Vec2(40, 10), "a", "Sans", new Vec4());
            canvas.AddTextEntity(new Vec2(90, 90), 1f, new Vec2(40, 10), "b", "Sans", new Vec4());
            Assert.True(canvas.MoveEntityDown());
            Assert.Equal(new[] { "b", "a" }, canvas.Entities().Cast<TextEntity>().Select(t => t.Text));

            // Undo reverses only the reorder, not the adds, and Redo applies it again, so the
            // order flips back and forth.
            canvas.Undo();
            Assert.Equal(new[] { "a", "b" }, canvas.Entities().Cast<TextEntity>().Select(t => t.Text));
            canvas.Redo();
            Assert.Equal(new[] { "b", "a" }, canvas.Entities().Cast<TextEntity>().Select(t => t.Text));

            // A stroke the system cancels is rolled back and cannot be redone.
            canvas.EditingMode = CanvasBaseView.EditMode.Draw;
            RectangleF? dirty = null;
            // A Down alone already adds the stroke entity, making three before the gesture ends.
            canvas.OnTouch(5, 5, CanvasBaseView.TouchState.Down, ref dirty);
            Assert.Equal(3, canvas.Entities().Count);
            canvas.OnTouch(5, 5, CanvasBaseView.TouchState.Cancel, ref dirty);
            Assert.Equal(2, canvas.Entities().Count);
            // Redo returns null because the cancelled stroke left nothing on the redo side.
            Assert.Null(canvas.Redo());

            // Undo returns null once the history is empty. Undoing the reorder and both adds
            // leaves no entities and no changes to report.
            while (canvas.Undo() != null) { }
            Assert.Empty(canvas.Entities());
            Assert.False(canvas.HasChanges());
        }

        [Fact]
        public void BringToFrontPutsTheSelectedMiddleEntityOnTop()
        {
            var canvas = NewCanvas();
            canvas.AddTextEntity(new Vec2(50, 50), 1f, new Vec2(40, 10), "a", "Sans", new Vec4());
            canvas.AddTextEntity(new Vec2(90, 90), 1f, new Vec2(40, 10), "b", "Sans", new Vec4());
            canvas.AddTextEntity(new Vec2(130, 130), 1f, new Vec2(40, 10), "c", "Sans", new Vec4());
            // The middle entity, b, is selected because BringEntityToFront acts on the selection
            // and moves it to the end of the list, which is the top.
            canvas.SelectedEntity = canvas.Entities()[1];

            Assert.True(canvas.BringEntityToFront());
            Assert.Equal(new[] { "a", "c", "b" }, canvas.Entities().Cast<TextEntity>().Select(t => t.Text));
        }
    }
}
