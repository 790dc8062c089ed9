using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.Graphics;
using Android.Views;
using App.Droid;
using Core;
using Core.Editor;
using RectangleF = System.Drawing.RectangleF;

namespace App.Editor
{
    /// <summary>
    /// The picture editor's canvas on screen: it draws the background picture, the stickers, text,
    /// strokes and meme text of its CanvasBaseView, fitted into the view (and pinch-zoomed when
    /// AllowPinchZoom is on), hands touches to the canvas in canvas units, and saves the canvas
    /// at full size to a JPEG file.
    /// </summary>
    public class EditorCanvasView : View, ICanvas
    {
        /// <summary>Text is laid out at this size in canvas units, then scaled by its entity.</summary>
        const float TextBaseSize = 64f;

        CanvasBaseView _CanvasBase;
        readonly PinchZoomHelper _PinchZoom;
        readonly DroidRenderer _Renderer;
        readonly Dictionary<string, Typeface> _Typefaces = new Dictionary<string, Typeface>();
        MemeRenderer _MemeRenderer;

        public EditorCanvasView(Context context, CanvasData canvasData)
            : base(context)
        {
            _PinchZoom = new PinchZoomHelper(this);
            _Renderer = new DroidRenderer(context);
            SetCanvasData(canvasData);
        }

        public bool AllowPinchZoom { get; set; }

        public CanvasBaseView CanvasBase
        {
            get { return _CanvasBase; }
        }

        /// <summary>The part of the canvas the view shows, in canvas units.</summary>
        public RectangleF Viewport
        {
            get { return _PinchZoom.Viewport; }
        }

        /// <summary>
        /// Shows other canvas data (an edit handed back by a tool or an outside editor); the
        /// editing mode stays what it was.
        /// </summary>
        public void SetCanvasData(CanvasData canvasData)
        {
            var old = _CanvasBase;
            _CanvasBase = new CanvasBaseView(canvasData);
            if (old != null)
            {
                _CanvasBase.EditingMode = old.EditingMode;
                old.UpdateDelegate -= OnCanvasUpdated;
                old.Dispose();
            }
            if (_MemeRenderer != null)
            {
                _MemeRenderer.Dispose();
            }
            _MemeRenderer = new MemeRenderer(this, _CanvasBase);
            _MemeRenderer.SetMemeText(_CanvasBase.GetTopMemeText() ?? string.Empty, _CanvasBase.GetBottomMemeText() ?? string.Empty);
            _CanvasBase.UpdateDelegate += OnCanvasUpdated;
            _PinchZoom.SetViewSize(Width, Height, _CanvasBase.Width, _CanvasBase.Height);
            Invalidate();
        }

        /// <summary>
        /// Shows the meme text; a final one is also recorded in the canvas (and its history), a
        /// preview only while it is typed.
        /// </summary>
        public void SetMemeText(string top, string bottom, bool final)
        {
            if (final)
            {
                _CanvasBase.SetMemeTexts(top, bottom);
            }
            _MemeRenderer.SetMemeText(top ?? string.Empty, bottom ?? string.Empty);
            Invalidate();
        }

        void OnCanvasUpdated(object sender, CanvasBaseView.CanvasUpdateEventArgs e)
        {
            // An action, undo or redo may change the recorded meme text.
            _MemeRenderer.SetMemeText(_CanvasBase.GetTopMemeText() ?? string.Empty, _CanvasBase.GetBottomMemeText() ?? string.Empty);
            Invalidate();
        }

        #region ICanvas

        public void Invalidate(RectangleF? dirty)
        {
            Invalidate();
        }

        /// <summary>
        /// Draws the canvas at its own size (without the selection) into a JPEG at filePath, or at
        /// a new file in the app's temporary folder; returns the file's address.
        /// </summary>
        public Uri SaveCanvasToFile(string filePath = null)
        {
            if (filePath == null)
            {
                filePath = System.IO.Path.Combine(PlatformUtils.AppDataDirectoryExternalTmp, Guid.NewGuid().ToString("N") + ".jpg");
            }
            var bitmap = Bitmap.CreateBitmap(_CanvasBase.Width, _CanvasBase.Height, Bitmap.Config.Argb8888);
            var canvas = new Canvas(bitmap);
            DrawContent(canvas, 1f, false);
            using (var stream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                bitmap.Compress(Bitmap.CompressFormat.Jpeg, 90, stream);
            }
            bitmap.Recycle();
            return new Uri(filePath);
        }

        public ITextRenderer GetTextRenderer(TextEntity entity)
        {
            var paint = TextPaint(entity.Font, entity.Color);
            var bounds = new Rect();
            var text = entity.Text ?? string.Empty;
            paint.GetTextBounds(text, 0, text.Length, bounds);
            return new TextSize(new Vec2(Math.Max(1, bounds.Width()), Math.Max(1, bounds.Height())));
        }

        #endregion

        #region View

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            _PinchZoom.SetViewSize(w, h, _CanvasBase.Width, _CanvasBase.Height);
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            var values = _PinchZoom.DisplayMatrixValues;
            canvas.Save(SaveFlags.Matrix);
            canvas.Translate(values[Matrix.MtransX], values[Matrix.MtransY]);
            canvas.Scale(values[Matrix.MscaleX], values[Matrix.MscaleY]);
            DrawContent(canvas, _PinchZoom.DisplayScale, true);
            canvas.Restore();
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (AllowPinchZoom)
            {
                _PinchZoom.Detector.OnTouchEvent(e);
                if (e.PointerCount > 1)
                {
                    Invalidate();
                    return true;
                }
            }

            CanvasBaseView.TouchState state;
            switch (e.Action & MotionEventActions.Mask)
            {
                case MotionEventActions.Down: state = CanvasBaseView.TouchState.Down; break;
                case MotionEventActions.Move: state = CanvasBaseView.TouchState.Move; break;
                case MotionEventActions.Up: state = CanvasBaseView.TouchState.Up; break;
                case MotionEventActions.Cancel: state = CanvasBaseView.TouchState.Cancel; break;
                default: return true;
            }

            // The touch is turned from view pixels into canvas units.
            var inverse = new Matrix();
            _PinchZoom.DisplayMatrix.Invert(inverse);
            var point = new[] { e.GetX(), e.GetY() };
            inverse.MapPoints(point);

            RectangleF? dirty = null;
            _CanvasBase.OnTouch(point[0], point[1], state, ref dirty);
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _CanvasBase != null)
            {
                _CanvasBase.UpdateDelegate -= OnCanvasUpdated;
                _CanvasBase.Dispose();
                _MemeRenderer.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Drawing

        /// <summary>
        /// Draws the canvas in canvas units; canvasScale is how many pixels a canvas unit takes,
        /// so that the selection's frame and handle keep their size on screen.
        /// </summary>
        void DrawContent(Canvas canvas, float canvasScale, bool withSelection)
        {
            var background = _CanvasBase.GetBackgroundImage();
            var backgroundBitmap = BitmapOf(background);
            if (backgroundBitmap != null)
            {
                canvas.DrawBitmap(backgroundBitmap, new Rect(0, 0, backgroundBitmap.Width, backgroundBitmap.Height), new RectF(0, 0, _CanvasBase.Width, _CanvasBase.Height), null);
            }

            foreach (var entity in _CanvasBase.Entities())
            {
                var image = entity as ImageEntity;
                var text = entity as TextEntity;
                var stroke = entity as StrokeEntity;
                var sketch = entity as SketchEntity;
                if (image != null)
                {
                    DrawQuad(canvas, image, BitmapOf(image));
                }
                else if (text != null)
                {
                    DrawQuad(canvas, text, TextBitmapOf(text));
                }
                else if (stroke != null)
                {
                    DrawStroke(canvas, stroke);
                }
                else if (sketch != null)
                {
                    foreach (var s in sketch.Strokes)
                    {
                        DrawStroke(canvas, s);
                    }
                }
            }

            _MemeRenderer.RenderMemeText(canvas);

            if (withSelection && _CanvasBase.SelectedEntity != null)
            {
                _Renderer.RenderSelectedEntity(canvas, _CanvasBase.SelectedEntity, canvasScale);
            }
        }

        // An image or a text is drawn as its bitmap, stretched over the entity's scaled extent
        // around its centre.
        void DrawQuad(Canvas canvas, Entity entity, Bitmap bitmap)
        {
            if (bitmap == null)
            {
                return;
            }
            var width = entity.Size.X * entity.Scale;
            var height = entity.Size.Y * entity.Scale;
            var topLeft = new Vec2(entity.Position.X - width / 2, entity.Position.Y - height / 2);
            var scale = new Vec2(width / bitmap.Width, height / bitmap.Height);
            _Renderer.RenderQuad(canvas, topLeft, scale, Degrees(entity.Rotation), bitmap, entity.Flipped);
        }

        /// <summary>
        /// The entity's text laid out at TextBaseSize in its font and colour, drawn once into a
        /// bitmap kept on the entity (an edit of the text makes a new entity).
        /// </summary>
        Bitmap TextBitmapOf(TextEntity entity)
        {
            var cached = entity.CachedEntity as CachedBitmap;
            if (cached != null)
            {
                return cached.Bitmap;
            }
            var text = entity.Text ?? string.Empty;
            if (text.Length == 0)
            {
                return null;
            }
            var paint = TextPaint(entity.Font, entity.Color);
            var bounds = new Rect();
            paint.GetTextBounds(text, 0, text.Length, bounds);
            var bitmap = Bitmap.CreateBitmap(Math.Max(1, bounds.Width()), Math.Max(1, bounds.Height()), Bitmap.Config.Argb8888);
            new Canvas(bitmap).DrawText(text, -bounds.Left, -bounds.Top, paint);
            entity.CachedEntity = new CachedBitmap(bitmap);
            return bitmap;
        }

        static void DrawStroke(Canvas canvas, StrokeEntity stroke)
        {
            if (stroke.Points == null || stroke.Points.Count == 0)
            {
                return;
            }
            var paint = new Paint(PaintFlags.AntiAlias);
            paint.Color = ColorOf(stroke.Color);
            paint.StrokeWidth = stroke.BrushSize;
            paint.StrokeCap = Paint.Cap.Round;
            paint.StrokeJoin = Paint.Join.Round;
            paint.SetStyle(Paint.Style.Stroke);

            if (stroke.Points.Count == 1)
            {
                var p = stroke.Points[0];
                canvas.DrawLine(p.X, p.Y, p.X, p.Y, paint);
                return;
            }
            var path = new Android.Graphics.Path();
            path.MoveTo(stroke.Points[0].X, stroke.Points[0].Y);
            for (int i = 1; i < stroke.Points.Count; i++)
            {
                path.LineTo(stroke.Points[i].X, stroke.Points[i].Y);
            }
            canvas.DrawPath(path, paint);
        }

        /// <summary>
        /// The best picture of an image entity that is on the device yet, decoded once and kept
        /// on the entity until it is invalidated (when a better one arrives).
        /// </summary>
        static Bitmap BitmapOf(ImageEntity entity)
        {
            if (entity == null)
            {
                return null;
            }
            var cached = entity.CachedEntity as CachedBitmap;
            if (cached != null)
            {
                return cached.Bitmap;
            }
            var path = entity.BestAvailableImage(blockForThumbnail: false);
            if (path == null)
            {
                return null;
            }
            var bitmap = BitmapFactory.DecodeFile(path);
            if (bitmap != null)
            {
                entity.CachedEntity = new CachedBitmap(bitmap);
            }
            return bitmap;
        }

        Paint TextPaint(string font, Vec4 color)
        {
            var paint = new Paint(PaintFlags.AntiAlias);
            paint.TextSize = TextBaseSize;
            if (color != null)
            {
                paint.Color = ColorOf(color);
            }
            if (!string.IsNullOrEmpty(font))
            {
                Typeface typeface;
                if (!_Typefaces.TryGetValue(font, out typeface))
                {
                    typeface = Typeface.CreateFromAsset(Context.Assets, font);
                    _Typefaces[font] = typeface;
                }
                paint.SetTypeface(typeface);
            }
            return paint;
        }

        /// <summary>The editor keeps a colour as W red, X green, Y blue and Z alpha, 0 to 255.</summary>
        static Color ColorOf(Vec4 color)
        {
            return Color.Argb((int)color.Z, (int)color.W, (int)color.X, (int)color.Y);
        }

        static float Degrees(float radians)
        {
            return (float)(radians * 180 / Math.PI);
        }

        #endregion

        /// <summary>The picture kept on an image or text entity.</summary>
        class CachedBitmap : IDisposable
        {
            public CachedBitmap(Bitmap bitmap)
            {
                Bitmap = bitmap;
            }

            public Bitmap Bitmap { get; private set; }

            public void Dispose()
            {
                Bitmap.Recycle();
            }
        }

        class TextSize : ITextRenderer
        {
            public TextSize(Vec2 size)
            {
                RenderedSize = size;
            }

            public Vec2 RenderedSize { get; private set; }
        }

        /// <summary>
        /// Meme text: upper case, white with a black outline, centred at the top and the bottom of
        /// the canvas, each line as large as fits its width.
        /// </summary>
        class MemeRenderer : AbstractMemeRenderer<Canvas>
        {
            readonly Paint _Fill;
            readonly Paint _Outline;
            float _TopSize;
            float _BottomSize;

            public MemeRenderer(EditorCanvasView view, CanvasBaseView canvas)
                : base(canvas)
            {
                var typeface = Typeface.CreateFromAsset(view.Context.Assets, "Shared/Fonts/impact.ttf");
                _Fill = new Paint(PaintFlags.AntiAlias);
                _Fill.Color = Color.White;
                _Fill.TextAlign = Paint.Align.Center;
                _Fill.SetTypeface(typeface);
                _Outline = new Paint(PaintFlags.AntiAlias);
                _Outline.Color = Color.Black;
                _Outline.TextAlign = Paint.Align.Center;
                _Outline.SetTypeface(typeface);
                _Outline.SetStyle(Paint.Style.Stroke);
            }

            protected override int CalculateWidthFromTextWithSize(string testString, float fontSize)
            {
                _Fill.TextSize = fontSize;
                var bounds = new Rect();
                _Fill.GetTextBounds(testString, 0, testString.Length, bounds);
                return bounds.Width();
            }

            protected override void LayoutMemeText()
            {
                _TopSize = string.IsNullOrEmpty(TopText) ? 0 : ComputeSizeForText(TopText);
                _BottomSize = string.IsNullOrEmpty(BottomText) ? 0 : ComputeSizeForText(BottomText);
            }

            public override void RenderMemeText(Canvas canvas)
            {
                var margin = CanvasHeight * 0.03f;
                if (_TopSize > 0)
                {
                    DrawLine(canvas, TopText, _TopSize, margin + _TopSize);
                }
                if (_BottomSize > 0)
                {
                    DrawLine(canvas, BottomText, _BottomSize, CanvasHeight - margin);
                }
            }

            void DrawLine(Canvas canvas, string text, float size, float baseline)
            {
                _Fill.TextSize = size;
                _Outline.TextSize = size;
                _Outline.StrokeWidth = size / 15f;
                canvas.DrawText(text, CanvasWidth / 2, baseline, _Outline);
                canvas.DrawText(text, CanvasWidth / 2, baseline, _Fill);
            }
        }
    }
}
