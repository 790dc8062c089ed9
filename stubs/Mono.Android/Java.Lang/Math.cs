// Stand-in for Java.Lang.Math (java.lang.Math), over System.Math.
namespace Java.Lang
{
    public static class Math
    {
        public static float Abs(float a) => System.Math.Abs(a);
        public static double Abs(double a) => System.Math.Abs(a);
        /// <summary>
        /// For int or long MinValue this throws OverflowException, where Java returns MinValue
        /// unchanged.
        /// </summary>
        public static int Abs(int a) => System.Math.Abs(a);
        public static long Abs(long a) => System.Math.Abs(a);
    }
}
