// Stand-in for Android.Opengl.Matrix: 4x4 matrix math on float arrays, column-major as OpenGL keeps
// them (16 floats from an offset).
using System;

namespace Android.Opengl
{
    public class Matrix : Java.Lang.Object
    {
        public static void SetIdentityM(float[] sm, int smOffset)
        {
            for (var i = 0; i < 16; i++)
                sm[smOffset + i] = i % 5 == 0 ? 1f : 0f;
        }

        public static void TranslateM(float[] m, int mOffset, float x, float y, float z)
        {
            for (var i = 0; i < 4; i++)
                m[mOffset + 12 + i] += m[mOffset + i] * x + m[mOffset + 4 + i] * y + m[mOffset + 8 + i] * z;
        }

        public static void ScaleM(float[] m, int mOffset, float x, float y, float z)
        {
            for (var i = 0; i < 4; i++)
            {
                m[mOffset + i] *= x;
                m[mOffset + 4 + i] *= y;
                m[mOffset + 8 + i] *= z;
            }
        }

        // Rotates by a degrees about the axis (x, y, z): m = m * R.
        public static void RotateM(float[] m, int mOffset, float a, float x, float y, float z)
        {
            var len = (float)Math.Sqrt(x * x + y * y + z * z);
            // A zero-length axis leaves m unchanged here, while Android's Matrix divides by that
            // zero length and fills m with NaN.
            if (len == 0)
                return;
            x /= len;
            y /= len;
            z /= len;
            var rad = a * Math.PI / 180;
            float c = (float)Math.Cos(rad), s = (float)Math.Sin(rad), nc = 1 - c;
            var r = new float[]
            {
                x * x * nc + c, y * x * nc + z * s, x * z * nc - y * s, 0,
                x * y * nc - z * s, y * y * nc + c, y * z * nc + x * s, 0,
                x * z * nc + y * s, y * z * nc - x * s, z * z * nc + c, 0,
                0, 0, 0, 1,
            };
            var result = new float[16];
            for (var col = 0; col < 4; col++)
            {
                for (var row = 0; row < 4; row++)
                {
                    float sum = 0;
                    for (var k = 0; k < 4; k++)
                        sum += m[mOffset + k * 4 + row] * r[col * 4 + k];
                    result[col * 4 + row] = sum;
                }
            }
            Array.Copy(result, 0, m, mOffset, 16);
        }
    }
}
