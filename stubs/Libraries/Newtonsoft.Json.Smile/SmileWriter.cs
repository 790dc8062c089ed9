// Replaces the Newtonsoft.Json.Smile library's SmileWriter (not served by any registry): a
// JsonWriter that writes the Smile binary JSON format (the ":)\n" header, then Smile tokens).
// Shared property names are written as back-references (header bit 0x01); shared string
// values and raw binary are left off, so byte arrays are written 7-bit encoded.
// Only what a JsonSerializer drives is here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Text;

namespace Newtonsoft.Json.Smile
{
    public class SmileWriter : JsonWriter
    {
        const int MaxSharedNames = 1024;

        readonly Stream _Stream;
        readonly Dictionary<string, int> _SharedNames = new Dictionary<string, int>();
        int _NameCount;

        public SmileWriter(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            _Stream = stream;
            _Stream.Write(new byte[] { 0x3A, 0x29, 0x0A, 0x01 }, 0, 4);
        }

        public override void Flush()
        {
            _Stream.Flush();
        }

        public override void Close()
        {
            base.Close();
            if (CloseOutput)
                _Stream.Dispose();
        }

        public override void WriteStartObject()
        {
            base.WriteStartObject();
            _Stream.WriteByte(0xFA);
        }

        public override void WriteStartArray()
        {
            base.WriteStartArray();
            _Stream.WriteByte(0xF8);
        }

        protected override void WriteEnd(JsonToken token)
        {
            _Stream.WriteByte(token == JsonToken.EndObject ? (byte)0xFB : (byte)0xF9);
        }

        public override void WritePropertyName(string name)
        {
            base.WritePropertyName(name);
            if (name.Length == 0)
            {
                _Stream.WriteByte(0x20);
                return;
            }
            int index;
            if (_SharedNames.TryGetValue(name, out index))
            {
                if (index < 64)
                    _Stream.WriteByte((byte)(0x40 | index));
                else
                {
                    _Stream.WriteByte((byte)(0x30 | (index >> 8)));
                    _Stream.WriteByte((byte)index);
                }
                return;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(name);
            bool ascii = bytes.Length == name.Length;
            if (ascii && bytes.Length <= 64)
                WriteBytes((byte)(0x80 | (bytes.Length - 1)), bytes);
            else if (!ascii && bytes.Length <= 57)
                WriteBytes((byte)(0xC0 | (bytes.Length - 2)), bytes);
            else
            {
                WriteBytes(0x34, bytes);
                _Stream.WriteByte(0xFC);
            }
            // A reader numbers every name it decodes; when the table is full both sides start over.
            if (_NameCount == MaxSharedNames)
            {
                _SharedNames.Clear();
                _NameCount = 0;
            }
            // Back-references whose low byte would be 0xFE or 0xFF are never written.
            if ((_NameCount & 0xFF) < 0xFE)
                _SharedNames[name] = _NameCount;
            _NameCount++;
        }

        public override void WriteNull()
        {
            base.WriteNull();
            _Stream.WriteByte(0x21);
        }

        public override void WriteUndefined()
        {
            base.WriteUndefined();
            _Stream.WriteByte(0x21);
        }

        public override void WriteValue(string value)
        {
            if (value == null)
            {
                WriteNull();
                return;
            }
            base.WriteValue(value);
            if (value.Length == 0)
            {
                _Stream.WriteByte(0x20);
                return;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            bool ascii = bytes.Length == value.Length;
            if (ascii && bytes.Length <= 32)
                WriteBytes((byte)(0x40 | (bytes.Length - 1)), bytes);
            else if (ascii && bytes.Length <= 64)
                WriteBytes((byte)(0x60 | (bytes.Length - 33)), bytes);
            else if (!ascii && bytes.Length <= 33)
                WriteBytes((byte)(0x80 | (bytes.Length - 2)), bytes);
            else if (!ascii && bytes.Length <= 64)
                WriteBytes((byte)(0xA0 | (bytes.Length - 34)), bytes);
            else
            {
                WriteBytes(ascii ? (byte)0xE0 : (byte)0xE4, bytes);
                _Stream.WriteByte(0xFC);
            }
        }

        public override void WriteValue(int value)
        {
            base.WriteValue(value);
            uint zigzag = (uint)((value << 1) ^ (value >> 31));
            if (zigzag < 32)
                _Stream.WriteByte((byte)(0xC0 | zigzag));
            else
            {
                _Stream.WriteByte(0x24);
                WriteVInt(zigzag);
            }
        }

        public override void WriteValue(long value)
        {
            if (value >= int.MinValue && value <= int.MaxValue)
            {
                WriteValue((int)value);
                return;
            }
            base.WriteValue(value);
            _Stream.WriteByte(0x25);
            WriteVInt((ulong)((value << 1) ^ (value >> 63)));
        }

        public override void WriteValue(ulong value)
        {
            if (value <= long.MaxValue)
            {
                WriteValue((long)value);
                return;
            }
            base.WriteValue(value);
            // A BigInteger: the length, then the big-endian two's complement bytes 7-bit encoded.
            byte[] bytes = new BigInteger(value).ToByteArray(false, true);
            _Stream.WriteByte(0x26);
            WriteVInt((ulong)bytes.Length);
            Write7Bit(bytes);
        }

        public override void WriteValue(double value)
        {
            base.WriteValue(value);
            // The 64 bits in ten 7-bit groups, most significant first.
            ulong bits = (ulong)BitConverter.DoubleToInt64Bits(value);
            var encoded = new byte[11];
            encoded[0] = 0x29;
            for (int i = 10; i > 0; i--, bits >>= 7)
                encoded[i] = (byte)(bits & 0x7F);
            _Stream.Write(encoded, 0, encoded.Length);
        }

        public override void WriteValue(float value)
        {
            base.WriteValue(value);
            uint bits = (uint)BitConverter.SingleToInt32Bits(value);
            var encoded = new byte[6];
            encoded[0] = 0x28;
            for (int i = 5; i > 0; i--, bits >>= 7)
                encoded[i] = (byte)(bits & 0x7F);
            _Stream.Write(encoded, 0, encoded.Length);
        }

        public override void WriteValue(bool value)
        {
            base.WriteValue(value);
            _Stream.WriteByte(value ? (byte)0x23 : (byte)0x22);
        }

        public override void WriteValue(byte[] value)
        {
            if (value == null)
            {
                WriteNull();
                return;
            }
            base.WriteValue(value);
            _Stream.WriteByte(0xE8);
            WriteVInt((ulong)value.Length);
            Write7Bit(value);
        }

        // Smile has no other value types: the rest are written as the numbers and strings a
        // JSON text writer would write for them.
        public override void WriteValue(uint value) { WriteValue((long)value); }
        public override void WriteValue(short value) { WriteValue((int)value); }
        public override void WriteValue(ushort value) { WriteValue((int)value); }
        public override void WriteValue(byte value) { WriteValue((int)value); }
        public override void WriteValue(sbyte value) { WriteValue((int)value); }
        /// <summary>
        /// Smile has a BigDecimal token, but here a decimal goes through double, so digits beyond a
        /// double's precision are lost; for example, 0.1m is written as the nearest double to 0.1.
        /// </summary>
        public override void WriteValue(decimal value) { WriteValue((double)value); }
        public override void WriteValue(char value) { WriteValue(value.ToString()); }
        public override void WriteValue(Guid value) { WriteValue(value.ToString("D", CultureInfo.InvariantCulture)); }
        public override void WriteValue(TimeSpan value) { WriteValue(value.ToString(null, CultureInfo.InvariantCulture)); }
        public override void WriteValue(Uri value) { WriteValue(value == null ? null : value.OriginalString); }
        public override void WriteValue(DateTime value) { WriteValue(Unquote(JsonConvert.ToString(value, DateFormatHandling, DateTimeZoneHandling))); }
        public override void WriteValue(DateTimeOffset value) { WriteValue(Unquote(JsonConvert.ToString(value, DateFormatHandling))); }

        static string Unquote(string quoted)
        {
            return quoted.Substring(1, quoted.Length - 2);
        }

        void WriteBytes(byte token, byte[] bytes)
        {
            _Stream.WriteByte(token);
            _Stream.Write(bytes, 0, bytes.Length);
        }

        // An unsigned variable-length int, most significant group first: 7 bits a byte, and a
        // last byte of 6 bits marked by its high bit.
        void WriteVInt(ulong value)
        {
            var encoded = new byte[10];
            int start = encoded.Length - 1;
            encoded[start] = (byte)(0x80 | (value & 0x3F));
            for (value >>= 6; value != 0; value >>= 7)
                encoded[--start] = (byte)(value & 0x7F);
            _Stream.Write(encoded, start, encoded.Length - start);
        }

        // The bytes' bits, most significant first, 7 to a byte; the last byte holds what is
        // left in its low bits.
        void Write7Bit(byte[] bytes)
        {
            int pending = 0, bits = 0;
            foreach (byte b in bytes)
            {
                pending = (pending << 8) | b;
                bits += 8;
                while (bits >= 7)
                {
                    bits -= 7;
                    _Stream.WriteByte((byte)((pending >> bits) & 0x7F));
                }
                pending &= (1 << bits) - 1;
            }
            if (bits > 0)
                _Stream.WriteByte((byte)pending);
        }
    }
}
