/*
 * Draws editor visuals onto an Android Canvas for the shared Core.Editor renderer. It places
 * bitmaps through one reused Matrix, draws colored lines, and renders the selection overlay of a
 * bounding box plus a scale/rotate handle. Icons are decoded once from app resources in the
 * constructor.
 */
using Android.Graphics;
using Core.Editor;
using Color = Android.Graphics.Color;
using Resource = App.Droid.Resource;

namespace App.Editor
{
    public class DroidRenderer : Core.Editor.Renderer<Canvas>
    {
        readonly Android.Graphics.Bitmap ScaleRotateIcon;
        readonly Android.Graphics.Bitmap RemoveEntityIcon;
        readonly Paint _LinePaint = new Paint ();
        Matrix _Matrix = new Matrix ();

        public DroidRenderer (Android.Content.Context context) : base ()
        {
            ScaleRotateIcon = BitmapFactory.DecodeResource (context.Resources, Resource.Drawable.rotate_scale_icon);
            RemoveEntityIcon = BitmapFactory.DecodeResource (context.Resources, Resource.Drawable.remove_entity);
        }

        public void RenderQuad (Canvas c, Vec2 position, Vec2 scale, float rotation, Bitmap b, bool flipped)
        {
            // The matrix field is shared by every call, so it is reset first. Pre-operations apply
            // to points in reverse order: scale, then rotate about the scaled bitmap's center,
            // then translate to position.
            _Matrix.Reset ();
            _Matrix.SetTranslate (position.X, position.Y);
            _Matrix.PreRotate (rotation, (b.Width * 0.5f) * scale.X, (b.Height * 0.5f) * scale.Y);
            if (flipped) {
                // Mirroring negates X and then shifts back by the scaled width, so the image stays
                // in the same box. With width 100 and scale.X 2, x 0 maps to 200 and x 100 maps to
                // 0.
                _Matrix.PreTranslate (b.Width * scale.X, 0);
                _Matrix.PreScale (-scale.X, scale.Y);
            } else {
                _Matrix.PreScale (scale.X, scale.Y);
            }
            c.DrawBitmap (b, _Matrix, null);
        }

        public override void RenderLine (Canvas c, Vec2 start, Vec2 end, Vec4 color, float canvasScale)
        {
            // The width shrinks as canvasScale grows, so canvasScale 2 gives 2 canvas units.
            _LinePaint.StrokeWidth = 4 / canvasScale;
            _LinePaint.StrokeCap = Paint.Cap.Round;
            // W is used as alpha and X, Y, Z as red, green, blue; the casts drop any fractional
            // part.
            _LinePaint.SetARGB ((int)color.W, (int)color.X, (int)color.Y, (int)color.Z);
            c.DrawLine (start.X, start.Y, end.X, end.Y, _LinePaint);
        }

        public override void RenderSelectedEntity (Canvas c, Entity entity, float canvasScale)
        {
            // The icon scale falls as canvas scale rises: canvasScale 3 gives 0.5. The icon is
            // drawn unrotated at the second anchor position.
            var invertedCanvasScale = 1.5f / canvasScale;
            RenderBoundingBox (c, entity, canvasScale);
            var anchorPositions = GetAnchorPositionsForEntity (entity, canvasScale);
            RenderQuad (c, anchorPositions [1], new Vec2 (invertedCanvasScale, invertedCanvasScale), 0, ScaleRotateIcon, false);
        }
    }
}
