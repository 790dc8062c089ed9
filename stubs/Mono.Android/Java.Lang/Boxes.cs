// Stand-in for Java.Lang.String, Integer, Long, Boolean, Double, Float, Short, Byte, Character and
// Number: Java's boxed values, each keeping its .NET value.
using System;
using System.Globalization;

namespace Java.Lang
{
    public abstract class Number : Object
    {
        protected Number() { }
        protected Number(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        protected abstract double Value { get; }

        public virtual int IntValue() => (int)Value;
        public virtual long LongValue() => (long)Value;
        public virtual double DoubleValue() => Value;
        public virtual float FloatValue() => (float)Value;
        public virtual short ShortValue() => (short)Value;
        public virtual sbyte ByteValue() => (sbyte)Value;

        /// <summary>
        /// A whole Double prints as "1" here, where Java prints "1.0"; Float's override below does
        /// the same.
        /// </summary>
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
        public override bool Equals(object obj) => obj is Number n && n.GetType() == GetType() && n.Value.Equals(Value);
        public override int GetHashCode() => Value.GetHashCode();
    }

    public sealed class String : Object, ICharSequence
    {
        readonly string _Value;

        /// <summary>
        /// Null becomes an empty string here, where Java's String(String) throws
        /// NullPointerException.
        /// </summary>
        public String(string value) { _Value = value ?? ""; }
        public String(char[] value) { _Value = new string(value); }
        /// <summary>
        /// An unknown charset throws .NET's ArgumentException here, not Java's
        /// UnsupportedEncodingException.
        /// </summary>
        public String(byte[] data, string charsetName) { _Value = System.Text.Encoding.GetEncoding(charsetName).GetString(data); }

        public int Length() => _Value.Length;
        public char CharAt(int index) => _Value[index];
        public ICharSequence SubSequence(int start, int end) => new String(_Value.Substring(start, end - start));

        public override string ToString() => _Value;
        public override bool Equals(object obj) => obj is String s && s._Value == _Value;
        public override int GetHashCode() => _Value.GetHashCode();

        public static implicit operator string(String value) => value?._Value;
    }

    public sealed class Integer : Number
    {
        public const int MaxValue = int.MaxValue;
        public const int MinValue = int.MinValue;

        readonly int _Value;
        public Integer(int value) { _Value = value; }
        protected override double Value => _Value;
        public override int IntValue() => _Value;
        public override long LongValue() => _Value;
        public override string ToString() => _Value.ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// Bad input throws .NET's FormatException or OverflowException here, not
        /// NumberFormatException, and surrounding whitespace is accepted where Java rejects it.
        /// </summary>
        public static int ParseInt(string s) => int.Parse(s, CultureInfo.InvariantCulture);
        /// <summary>
        /// Only radix 2, 8, 10 and 16 work here, and hex past int.MaxValue wraps to a negative
        /// number where Java throws NumberFormatException.
        /// </summary>
        public static int ParseInt(string s, int radix) => Convert.ToInt32(s, radix);
        public static Integer ValueOf(int i) => new Integer(i);
        public static string ToString(int i) => i.ToString(CultureInfo.InvariantCulture);
        public static string ToHexString(int i) => i.ToString("x");

        public static explicit operator int(Integer value) => value._Value;
    }

    public sealed class Long : Number
    {
        public const long MaxValue = long.MaxValue;
        public const long MinValue = long.MinValue;

        readonly long _Value;
        public Long(long value) { _Value = value; }
        protected override double Value => _Value;
        public override long LongValue() => _Value;
        public override int IntValue() => (int)_Value;
        public override string ToString() => _Value.ToString(CultureInfo.InvariantCulture);

        public static long ParseLong(string s) => long.Parse(s, CultureInfo.InvariantCulture);
        public static Long ValueOf(long l) => new Long(l);
        public static string ToString(long l) => l.ToString(CultureInfo.InvariantCulture);

        public static explicit operator long(Long value) => value._Value;
    }

    public sealed class Double : Number
    {
        readonly double _Value;
        public Double(double value) { _Value = value; }
        protected override double Value => _Value;
        public static double ParseDouble(string s) => double.Parse(s, CultureInfo.InvariantCulture);
        public static explicit operator double(Double value) => value._Value;
    }

    public sealed class Float : Number
    {
        readonly float _Value;
        public Float(float value) { _Value = value; }
        protected override double Value => _Value;
        public override float FloatValue() => _Value;
        public override string ToString() => _Value.ToString(CultureInfo.InvariantCulture);
        public static float ParseFloat(string s) => float.Parse(s, CultureInfo.InvariantCulture);
        public static explicit operator float(Float value) => value._Value;
    }

    public sealed class Short : Number
    {
        readonly short _Value;
        public Short(short value) { _Value = value; }
        protected override double Value => _Value;
    }

    public sealed class Byte : Number
    {
        readonly sbyte _Value;
        public Byte(sbyte value) { _Value = value; }
        protected override double Value => _Value;
    }

    public sealed class Boolean : Object
    {
        public static readonly Boolean True = new Boolean(true);
        public static readonly Boolean False = new Boolean(false);

        readonly bool _Value;
        public Boolean(bool value) { _Value = value; }
        public bool BooleanValue() => _Value;
        public override string ToString() => _Value ? "true" : "false";
        public override bool Equals(object obj) => obj is Boolean b && b._Value == _Value;
        public override int GetHashCode() => _Value.GetHashCode();
        public static bool ParseBoolean(string s) => string.Equals(s, "true", StringComparison.OrdinalIgnoreCase);
        public static Boolean ValueOf(bool b) => b ? True : False;
        public static explicit operator bool(Boolean value) => value._Value;
    }

    public sealed class Character : Object
    {
        readonly char _Value;
        public Character(char value) { _Value = value; }
        public char CharValue() => _Value;
        public override string ToString() => _Value.ToString();
        public override bool Equals(object obj) => obj is Character c && c._Value == _Value;
        public override int GetHashCode() => _Value.GetHashCode();
        public static bool IsLetter(char c) => char.IsLetter(c);
        public static bool IsDigit(char c) => char.IsDigit(c);
        /// <summary>
        /// Counts the no-break space as whitespace, where Java's Character.isWhitespace does not.
        /// </summary>
        public static bool IsWhitespace(char c) => char.IsWhiteSpace(c);
    }
}
