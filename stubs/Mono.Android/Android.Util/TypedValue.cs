// Stand-in for Android.Util.TypedValue and ComplexUnitType: converting a dimension in a unit to
// pixels for the display.
namespace Android.Util
{
    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
        Pt = 3,
        In = 4,
        Mm = 5,
    }

    public enum DataType
    {
        Null = 0,
        Reference = 1,
        Attribute = 2,
        String = 3,
        Float = 4,
        Dimension = 5,
        Fraction = 6,
        IntDec = 16,
        IntHex = 17,
        IntBoolean = 18,
        IntColorArgb8 = 28,
    }

    public class TypedValue : Java.Lang.Object
    {
        public TypedValue() { }

        public DataType Type { get; set; }

        // The value; a dimension is in Android's "complex" form (unit in the low 4 bits, radix in
        // bits 4-5, mantissa from bit 8).
        public int Data { get; set; }

        /// <summary>
        /// Packs a whole number with radix 0, which Android's public TypedValue offers no method
        /// for: 16 dip gives (16 &lt;&lt; 8) | 1 = 0x1001, and ComplexToFloat reads back 0x1000 /
        /// 256 = 16.
        /// </summary>
        internal static int ComplexFromInt(int value, ComplexUnitType unit) => (value << 8) | (int)unit;

        static readonly float[] RadixMultipliers = { 1f / (1 << 8), 1f / (1 << 15), 1f / (1 << 23), 1f / (1L << 31) };

        public static float ComplexToFloat(int complex) => (complex & unchecked((int)0xffffff00)) * RadixMultipliers[(complex >> 4) & 3];

        public static float ComplexToDimension(int data, DisplayMetrics metrics) =>
            ApplyDimension((ComplexUnitType)(data & 0xf), ComplexToFloat(data), metrics);

        public static int ComplexToDimensionPixelSize(int data, DisplayMetrics metrics)
        {
            var value = ComplexToDimension(data, metrics);
            var size = (int)(value >= 0 ? value + 0.5f : value - 0.5f);
            return size != 0 ? size : value == 0 ? 0 : value > 0 ? 1 : -1;
        }

        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            switch (unit)
            {
                case ComplexUnitType.Dip: return value * metrics.Density;
                case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
                case ComplexUnitType.Pt: return value * metrics.Xdpi / 72f;
                case ComplexUnitType.In: return value * metrics.Xdpi;
                case ComplexUnitType.Mm: return value * metrics.Xdpi / 25.4f;
                default: return value;
            }
        }
    }
}
