// Stand-in for Android.Graphics.Matrix: a 3x3 transform; it keeps its values.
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

        readonly float[] _Values = new float[9];

        public Matrix()
        {
            Reset();
        }

        public void Reset()
        {
            System.Array.Clear(_Values, 0, 9);
            _Values[0] = _Values[4] = _Values[8] = 1;
        }

        public void GetValues(float[] values)
        {
            System.Array.Copy(_Values, values, 9);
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
