// Stand-in for Android.Graphics.Canvas: what a view draws on. It keeps the bitmap it draws into and
// its save stack; it draws nothing visible.
using System.Collections.Generic;

namespace Android.Graphics
{
    [System.Flags]
    public enum SaveFlags
    {
        Matrix = 1,
        Clip = 2,
        HasAlphaLayer = 4,
        FullColorLayer = 8,
        ClipToLayer = 16,
        All = 31,
    }

    public class Canvas : Java.Lang.Object
    {
        int _SaveCount = 1;

        public Canvas()
        {
        }

        public Canvas(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        internal Bitmap Bitmap { get; private set; }

        public int Width => Bitmap?.Width ?? 0;

        public int Height => Bitmap?.Height ?? 0;

        public void SetBitmap(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public int Save(SaveFlags saveFlags) => _SaveCount++;

        public int SaveLayerAlpha(float left, float top, float right, float bottom, int alpha, SaveFlags saveFlags) => _SaveCount++;

        public void Restore()
        {
            if (_SaveCount > 1)
                _SaveCount--;
        }

        /// <summary>
        /// Scale, Translate and every Draw method do nothing in this stub and no matrix is kept. On
        /// Android they change the canvas matrix or paint into the bitmap.
        /// </summary>
        public void Scale(float sx, float sy)
        {
        }

        public void Translate(float dx, float dy)
        {
        }

        public void DrawARGB(int a, int r, int g, int b)
        {
        }

        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
        {
        }

        public void DrawBitmap(Bitmap bitmap, Matrix matrix, Paint paint)
        {
        }

        public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint)
        {
        }

        public void DrawBitmap(Bitmap bitmap, Rect src, RectF dst, Paint paint)
        {
        }

        public void DrawCircle(float cx, float cy, float radius, Paint paint)
        {
        }

        public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint)
        {
        }

        public void DrawOval(RectF oval, Paint paint)
        {
        }

        public void DrawPath(Path path, Paint paint)
        {
        }

        public void DrawRect(Rect r, Paint paint)
        {
        }

        public void DrawRect(RectF rect, Paint paint)
        {
        }

        public void DrawRoundRect(RectF rect, float rx, float ry, Paint paint)
        {
        }

        public void DrawText(string text, float x, float y, Paint paint)
        {
        }
    }
}
