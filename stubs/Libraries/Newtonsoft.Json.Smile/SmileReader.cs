// Replaces the Newtonsoft.Json.Smile library's SmileReader (not served by any registry): a
// JsonReader over the Smile binary JSON format. It honours the ":)\n" header's flags (shared
// property names, on when the header is missing; shared string values) and reads every token
// of the format: literals, small/32/64-bit/big integers, floats, doubles, big decimals, short
// and long ASCII/Unicode strings, 7-bit and raw binary, arrays, objects and back-references.
// Integers come out as long (BigInteger past that), floating numbers as double, binary as bytes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Text;

namespace Newtonsoft.Json.Smile
{
    public class SmileReader : JsonReader
    {
        const int MaxShared = 1024;

        readonly Stream _Stream;
        readonly List<bool> _InObject = new List<bool>();
        readonly List<string> _SharedNames = new List<string>();
        readonly List<string> _SharedValues = new List<string>();
        bool _ShareNames = true, _ShareValues;

        public SmileReader(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            _Stream = stream;
        }

        public override void Close()
        {
            base.Close();
            if (CloseInput)
                _Stream.Dispose();
        }

        public override bool Read()
        {
            int b = _Stream.ReadByte();
            if (_InObject.Count == 0)
            {
                // Between root values a header may open a new section; 0xFF or the end of the
                // stream ends the content.
                while (b == 0x3A)
                {
                    ReadHeader();
                    b = _Stream.ReadByte();
                }
                if (b < 0 || b == 0xFF)
                {
                    SetToken(JsonToken.None);
                    return false;
                }
            }
            else if (b < 0)
                throw new JsonReaderException("Unexpected end of Smile content.");

            if (_InObject.Count > 0 && _InObject[_InObject.Count - 1] && TokenType != JsonToken.PropertyName)
                ReadKey(b);
            else
                ReadValue(b);
            return true;
        }

        void ReadHeader()
        {
            if (Next() != 0x29 || Next() != 0x0A)
                throw new JsonReaderException("Invalid Smile header.");
            int flags = Next();
            if ((flags >> 4) != 0)
                throw new JsonReaderException("Unsupported Smile version " + (flags >> 4) + ".");
            _ShareNames = (flags & 0x01) != 0;
            _ShareValues = (flags & 0x02) != 0;
            _SharedNames.Clear();
            _SharedValues.Clear();
        }

        void ReadKey(int b)
        {
            string name;
            if (b == 0xFB)
            {
                _InObject.RemoveAt(_InObject.Count - 1);
                SetToken(JsonToken.EndObject);
                return;
            }
            if (b == 0x20)
                name = "";
            else if (b >= 0x30 && b <= 0x33)
                name = Shared(_SharedNames, ((b & 0x03) << 8) | Next());
            else if (b == 0x34)
                name = Remember(_SharedNames, _ShareNames, ReadUntilEnd());
            else if (b >= 0x40 && b <= 0x7F)
                name = Shared(_SharedNames, b & 0x3F);
            else if (b >= 0x80 && b <= 0xBF)
                name = Remember(_SharedNames, _ShareNames, ReadText((b & 0x3F) + 1));
            else if (b >= 0xC0 && b <= 0xF7)
                name = Remember(_SharedNames, _ShareNames, ReadText((b & 0x3F) + 2));
            else
                throw Invalid(b);
            SetToken(JsonToken.PropertyName, name);
        }

        void ReadValue(int b)
        {
            switch (b >> 5)
            {
                case 0: // short shared value reference, 1 - 31
                    if (b == 0)
                        throw Invalid(b);
                    SetToken(JsonToken.String, Shared(_SharedValues, b - 1));
                    return;
                case 1: // literals and numbers
                    ReadLiteralOrNumber(b);
                    return;
                case 2: // tiny ASCII
                    SetToken(JsonToken.String, Remember(_SharedValues, _ShareValues, ReadText((b & 0x1F) + 1)));
                    return;
                case 3: // short ASCII
                    SetToken(JsonToken.String, Remember(_SharedValues, _ShareValues, ReadText((b & 0x1F) + 33)));
                    return;
                case 4: // tiny Unicode
                    SetToken(JsonToken.String, Remember(_SharedValues, _ShareValues, ReadText((b & 0x1F) + 2)));
                    return;
                case 5: // short Unicode
                    SetToken(JsonToken.String, Remember(_SharedValues, _ShareValues, ReadText((b & 0x1F) + 34)));
                    return;
                case 6: // small int, zigzag in the 5 low bits
                    SetToken(JsonToken.Integer, UnZigzag((ulong)(b & 0x1F)));
                    return;
            }
            switch (b & 0xFC)
            {
                case 0xE0: // long ASCII
                case 0xE4: // long Unicode
                    SetToken(JsonToken.String, ReadUntilEnd());
                    return;
                case 0xE8: // 7-bit binary
                    SetToken(JsonToken.Bytes, Read7Bit(ReadLength()));
                    return;
                case 0xEC: // long shared value reference
                    SetToken(JsonToken.String, Shared(_SharedValues, ((b & 0x03) << 8) | Next()));
                    return;
            }
            switch (b)
            {
                case 0xF8:
                    _InObject.Add(false);
                    SetToken(JsonToken.StartArray);
                    return;
                case 0xF9:
                    if (_InObject.Count == 0 || _InObject[_InObject.Count - 1])
                        throw Invalid(b);
                    _InObject.RemoveAt(_InObject.Count - 1);
                    SetToken(JsonToken.EndArray);
                    return;
                case 0xFA:
                    _InObject.Add(true);
                    SetToken(JsonToken.StartObject);
                    return;
                case 0xFD: // raw binary
                    SetToken(JsonToken.Bytes, ReadBytes(ReadLength()));
                    return;
            }
            throw Invalid(b);
        }

        void ReadLiteralOrNumber(int b)
        {
            switch (b)
            {
                case 0x20:
                    SetToken(JsonToken.String, "");
                    return;
                case 0x21:
                    SetToken(JsonToken.Null);
                    return;
                case 0x22:
                    SetToken(JsonToken.Boolean, false);
                    return;
                case 0x23:
                    SetToken(JsonToken.Boolean, true);
                    return;
                case 0x24: // 32-bit int
                case 0x25: // 64-bit int
                    SetToken(JsonToken.Integer, UnZigzag(ReadVInt()));
                    return;
                case 0x26: // big integer
                    {
                        var value = new BigInteger(Read7Bit(ReadLength()), false, true);
                        if (value >= long.MinValue && value <= long.MaxValue)
                            SetToken(JsonToken.Integer, (long)value);
                        else
                            SetToken(JsonToken.Integer, value);
                        return;
                    }
                case 0x28: // float: 32 bits in five 7-bit groups
                    SetToken(JsonToken.Float, (double)BitConverter.Int32BitsToSingle((int)ReadGroups(5)));
                    return;
                case 0x29: // double: 64 bits in ten 7-bit groups
                    SetToken(JsonToken.Float, BitConverter.Int64BitsToDouble((long)ReadGroups(10)));
                    return;
                case 0x2A: // big decimal: zigzag scale, then the unscaled big integer
                    {
                        long scale = UnZigzag(ReadVInt());
                        var unscaled = new BigInteger(Read7Bit(ReadLength()), false, true);
                        string text = unscaled.ToString(CultureInfo.InvariantCulture) + "E" + (-scale).ToString(CultureInfo.InvariantCulture);
                        if (FloatParseHandling == FloatParseHandling.Decimal)
                            SetToken(JsonToken.Float, decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture));
                        else
                            SetToken(JsonToken.Float, double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture));
                        return;
                    }
            }
            throw Invalid(b);
        }

        static string Shared(List<string> table, int index)
        {
            if (index >= table.Count)
                throw new JsonReaderException("Invalid Smile back-reference " + index + ".");
            return table[index];
        }

        // Numbers a decoded name or short value for later back-references; a full table starts over.
        static string Remember(List<string> table, bool sharing, string text)
        {
            if (sharing)
            {
                if (table.Count == MaxShared)
                    table.Clear();
                table.Add(text);
            }
            return text;
        }

        static long UnZigzag(ulong value)
        {
            return (long)(value >> 1) ^ -(long)(value & 1);
        }

        JsonReaderException Invalid(int b)
        {
            return new JsonReaderException("Invalid Smile token 0x" + b.ToString("X2") + " at " + Path + ".");
        }

        int Next()
        {
            int b = _Stream.ReadByte();
            if (b < 0)
                throw new JsonReaderException("Unexpected end of Smile content.");
            return b;
        }

        byte[] ReadBytes(int count)
        {
            var bytes = new byte[count];
            for (int read = 0, n; read < count; read += n)
                if ((n = _Stream.Read(bytes, read, count - read)) == 0)
                    throw new JsonReaderException("Unexpected end of Smile content.");
            return bytes;
        }

        string ReadText(int byteCount)
        {
            return Encoding.UTF8.GetString(ReadBytes(byteCount));
        }

        string ReadUntilEnd()
        {
            var bytes = new MemoryStream();
            for (int b; (b = Next()) != 0xFC; )
                bytes.WriteByte((byte)b);
            return Encoding.UTF8.GetString(bytes.GetBuffer(), 0, (int)bytes.Length);
        }

        // An unsigned variable-length int: 7-bit groups, the last one of 6 bits and marked by its high bit.
        ulong ReadVInt()
        {
            ulong value = 0;
            for (int b; ; value = (value << 7) | (uint)b)
                if (((b = Next()) & 0x80) != 0)
                    return (value << 6) | (uint)(b & 0x3F);
        }

        int ReadLength()
        {
            ulong length = ReadVInt();
            if (length > int.MaxValue)
                throw new JsonReaderException("Smile length too large.");
            return (int)length;
        }

        // Big-endian 7-bit groups; unused high bits of the first group fall away.
        ulong ReadGroups(int count)
        {
            ulong value = 0;
            for (int i = 0; i < count; i++)
                value = (value << 7) | (uint)(Next() & 0x7F);
            return value;
        }

        // count bytes whose bits come 7 to a byte, most significant first; the last byte holds
        // what is left in its low bits.
        byte[] Read7Bit(int count)
        {
            var bytes = new byte[count];
            long bitsLeft = 8L * count;
            int pending = 0, bits = 0;
            for (int i = 0; i < count; i++)
            {
                while (bits < 8)
                {
                    int take = (int)Math.Min(7, bitsLeft);
                    pending = (pending << take) | (Next() & ((1 << take) - 1));
                    bits += take;
                    bitsLeft -= take;
                }
                bits -= 8;
                bytes[i] = (byte)(pending >> bits);
                pending &= (1 << bits) - 1;
            }
            return bytes;
        }
    }
}
