// Stand-in for Android.Graphics.Matrix: a 2D affine transform, kept as Android keeps it (a 3x3
// matrix in row order: scaleX, skewX, transX, skewY, scaleY, transY, 0, 0, 1).
using System;

namespace Android.Graphics
{
    public class Matrix : Java.Lang.Object
    {
        public const int MscaleX = 0;
        public const int MskewX = 1;
        public const int MtransX = 2;
        public const int MskewY = 3;
        public const int MscaleY = 4;
        public const int MtransY = 5;

        float[] _V = Identity();

        public Matrix()
        {
        }

        static float[] Identity() => new float[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 };

        static float[] Multiply(float[] a, float[] b)
        {
            var r = new float[9];
            for (var i = 0; i < 3; i++)
            {
                for (var j = 0; j < 3; j++)
                    r[i * 3 + j] = a[i * 3] * b[j] + a[i * 3 + 1] * b[3 + j] + a[i * 3 + 2] * b[6 + j];
            }
            return r;
        }

        static float[] Scale(float sx, float sy, float px, float py) => new float[] { sx, 0, px - sx * px, 0, sy, py - sy * py, 0, 0, 1 };

        static float[] Translate(float dx, float dy) => new float[] { 1, 0, dx, 0, 1, dy, 0, 0, 1 };

        static float[] Rotate(float degrees, float px, float py)
        {
            var rad = degrees * Math.PI / 180;
            // Android snaps tiny sine and cosine values to zero, but this keeps them, so a
            // 90-degree turn leaves a cosine near 6e-17 rather than exactly 0.
            float c = (float)Math.Cos(rad), s = (float)Math.Sin(rad);
            return new float[] { c, -s, px - c * px + s * py, s, c, py - s * px - c * py, 0, 0, 1 };
        }

        public void Reset() => _V = Identity();

        public void GetValues(float[] values) => Array.Copy(_V, values, 9);

        public void SetScale(float sx, float sy) => _V = Scale(sx, sy, 0, 0);

        public void SetTranslate(float dx, float dy) => _V = Translate(dx, dy);

        public bool PreScale(float sx, float sy)
        {
            _V = Multiply(_V, Scale(sx, sy, 0, 0));
            return true;
        }

        public bool PreTranslate(float dx, float dy)
        {
            _V = Multiply(_V, Translate(dx, dy));
            return true;
        }

        public bool PreRotate(float degrees, float px, float py)
        {
            _V = Multiply(_V, Rotate(degrees, px, py));
            return true;
        }

        public bool PostScale(float sx, float sy, float px, float py)
        {
            _V = Multiply(Scale(sx, sy, px, py), _V);
            return true;
        }

        public bool PostTranslate(float dx, float dy)
        {
            _V = Multiply(Translate(dx, dy), _V);
            return true;
        }

        public bool Invert(Matrix inverse)
        {
            var v = _V;
            var det = v[0] * v[4] - v[1] * v[3];
            if (det == 0)
                return false;
            if (inverse != null)
            {
                inverse._V = new float[]
                {
                    v[4] / det, -v[1] / det, (v[1] * v[5] - v[4] * v[2]) / det,
                    -v[3] / det, v[0] / det, (v[3] * v[2] - v[0] * v[5]) / det,
                    0, 0, 1,
                };
            }
            return true;
        }

        // Maps x,y pairs in place.
        public void MapPoints(float[] pts)
        {
            for (var i = 0; i + 1 < pts.Length; i += 2)
            {
                float x = pts[i], y = pts[i + 1];
                pts[i] = _V[0] * x + _V[1] * y + _V[2];
                pts[i + 1] = _V[3] * x + _V[4] * y + _V[5];
            }
        }

        // The transform that fits src into dst (a scale and a translation), as Android's setRectToRect.
        public bool SetRectToRect(RectF src, RectF dst, ScaleToFit stf)
        {
            if (src.Width() <= 0 || src.Height() <= 0)
            {
                Reset();
                return false;
            }
            float sx = dst.Width() / src.Width(), sy = dst.Height() / src.Height();
            float tx = dst.Left - src.Left * sx, ty = dst.Top - src.Top * sy;
            if (stf != ScaleToFit.Fill)
            {
                var s = Math.Min(sx, sy);
                float diffX = dst.Width() - src.Width() * s, diffY = dst.Height() - src.Height() * s;
                if (stf == ScaleToFit.Center)
                {
                    diffX /= 2;
                    diffY /= 2;
                }
                else if (stf == ScaleToFit.Start)
                {
                    diffX = diffY = 0;
                }
                sx = sy = s;
                tx = dst.Left - src.Left * s + diffX;
                ty = dst.Top - src.Top * s + diffY;
            }
            _V = new float[] { sx, 0, tx, 0, sy, ty, 0, 0, 1 };
            return true;
        }

        public enum ScaleToFit
        {
            Fill = 0,
            Start = 1,
            Center = 2,
            End = 3,
        }
    }
}
