/*
 * Sticker actions for the editor app: mirroring the selected sticker, and placing a new sticker
 * centred in the visible viewport at a fitted size before repainting.
 */
using System;
using Gartevia;

namespace Core.Editor
{
    public static class EditorStickerAppExtensions
    {
        public static void FlipSelectedSticker(this IEditorStickerApp app)
        {
            app.EditorCanvas.CanvasBase.FlipSelectedSticker();
        }
        public static void FlipSelectedStickerHorizontal(this IEditorStickerApp app)
        {
            app.EditorCanvas.CanvasBase.FlipSelectedStickerHorizontal();
        }
        public static void AddSticker(this IEditorStickerApp app, LDSticker sticker)
        {
            var canvas = app.EditorCanvas;
            var stickerWidth = sticker.Width;
            var stickerHeight = sticker.Height;

            var canvasViewport = app.CanvasViewport;
            // This is the viewport's midpoint, which works out to X + Width/2 and Y + Height/2.
            var canvasCenter = new Vec2((canvasViewport.X + (canvasViewport.X + canvasViewport.Width)) / 2.0f,
                (canvasViewport.Y + (canvasViewport.Y + canvasViewport.Height)) / 2.0f);

            // The smaller ratio makes the whole sticker fit, and halving it limits the sticker to
            // half the viewport. For example, an 800×600 viewport with a 200×100 sticker gives
            // min(4, 6) = 4, then 2.
            var scale = Math.Min(canvasViewport.Width / stickerWidth, canvasViewport.Height / stickerHeight);

            scale /= 2;

            canvas.CanvasBase.AddSticker(sticker, canvasCenter, scale);
            canvas.Invalidate();
        }
    }
}
