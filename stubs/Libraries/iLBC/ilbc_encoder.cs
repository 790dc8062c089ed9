// Stands in for the iLBC speech codec library (not served by any registry). It keeps iLBC's
// frame sizes and calls, so the voice notes the app records are framed and packed as before
// (20 ms: 160 samples in 38 bytes; 30 ms: 240 samples in 50 bytes), but it codes each frame
// with a small scheme of its own, not iLBC's bitstream: a frame made here is read back by
// ilbc_decoder here, not by another iLBC decoder.
// The scheme: the frame is halved to 4 kHz by averaging sample pairs, then coded as 3-bit
// adaptive differential PCM; each frame opens with the predictor (16 bits) and the step
// index (7 bits) it starts from, so every frame decodes on its own.
using System;

namespace iLBC
{
    public class ilbc_encoder
    {
        public ilbc_ulp ULP_inst;

        int _Predictor;
        int _Index;

        public ilbc_encoder(int init_mode)
        {
            ULP_inst = new ilbc_ulp(init_mode);
        }

        // Codes one frame of ULP_inst.blockl samples from block into ULP_inst.no_of_bytes / 2
        // words of encoded_data.
        public void encode(short[] encoded_data, short[] block)
        {
            var bits = new AdpcmBits(ULP_inst.no_of_bytes);
            bits.Put(_Predictor & 0xFFFF, 16);
            bits.Put(_Index, 7);
            for (var i = 0; i + 1 < ULP_inst.blockl; i += 2)
            {
                var sample = (block[i] + block[i + 1]) / 2;
                var code = Adpcm.Encode(sample, ref _Predictor, ref _Index);
                bits.Put(code, 3);
            }
            bits.CopyTo(encoded_data);
        }
    }

    // The 3-bit adaptive differential PCM both ends share.
    static class Adpcm
    {
        // Step sizes grow by about 10% an index, from 7 to 32767.
        static readonly int[] Steps = MakeSteps();
        static readonly int[] IndexChange = { -1, -1, 2, 4 };

        static int[] MakeSteps()
        {
            var steps = new int[89];
            for (var i = 0; i < steps.Length; i++)
                steps[i] = (int)Math.Min(32767, Math.Round(7 * Math.Pow(32767.0 / 7, i / 88.0)));
            return steps;
        }

        public static int Encode(int sample, ref int predictor, ref int index)
        {
            var step = Steps[index];
            var diff = sample - predictor;
            var code = 0;
            if (diff < 0)
            {
                code = 4;
                diff = -diff;
            }
            var magnitude = Math.Min(3, (diff * 2) / step);
            code |= magnitude;
            Decode(code, ref predictor, ref index);
            return code;
        }

        public static int Decode(int code, ref int predictor, ref int index)
        {
            var step = Steps[index];
            var magnitude = code & 3;
            var delta = (step * (2 * magnitude + 1)) / 4;
            predictor += (code & 4) != 0 ? -delta : delta;
            predictor = Math.Max(short.MinValue, Math.Min(short.MaxValue, predictor));
            index = Math.Max(0, Math.Min(Steps.Length - 1, index + IndexChange[magnitude]));
            return predictor;
        }
    }

    // A frame's bits, most significant first, read and written as 16-bit words.
    class AdpcmBits
    {
        readonly byte[] _Bytes;
        int _Position;

        public AdpcmBits(int byteCount)
        {
            _Bytes = new byte[byteCount];
        }

        public AdpcmBits(short[] words, int byteCount)
        {
            _Bytes = new byte[byteCount];
            for (var i = 0; i < byteCount / 2 && i < words.Length; i++)
            {
                _Bytes[2 * i] = (byte)(words[i] >> 8);
                _Bytes[2 * i + 1] = (byte)words[i];
            }
        }

        public void Put(int value, int count)
        {
            for (var i = count - 1; i >= 0; i--, _Position++)
            {
                if (((value >> i) & 1) != 0)
                    _Bytes[_Position / 8] |= (byte)(0x80 >> (_Position % 8));
            }
        }

        public int Take(int count)
        {
            var value = 0;
            for (var i = 0; i < count; i++, _Position++)
                value = (value << 1) | ((_Bytes[_Position / 8] >> (7 - _Position % 8)) & 1);
            return value;
        }

        public void CopyTo(short[] words)
        {
            for (var i = 0; i < _Bytes.Length / 2 && i < words.Length; i++)
                words[i] = (short)((_Bytes[2 * i] << 8) | _Bytes[2 * i + 1]);
        }
    }
}
