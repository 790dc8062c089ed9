// Stands in for the iLBC speech codec library (not served by any registry): decodes the
// frames ilbc_encoder makes (see ilbc_encoder.cs for how they are coded).
using System;

namespace iLBC
{
    public class ilbc_decoder
    {
        public ilbc_ulp ULP_inst;

        // use_enhancer asks iLBC for its post-filter; this scheme has none to turn on.
        public ilbc_decoder(int init_mode, int use_enhancer)
        {
            ULP_inst = new ilbc_ulp(init_mode);
        }

        // Decodes one frame from the ULP_inst.no_of_bytes / 2 words of encoded_data into
        // ULP_inst.blockl samples of decblock. mode 0 means the frame was lost: it gives silence.
        public void decode(short[] decblock, short[] encoded_data, int mode)
        {
            if (mode == 0)
            {
                Array.Clear(decblock, 0, ULP_inst.blockl);
                return;
            }
            var bits = new AdpcmBits(encoded_data, ULP_inst.no_of_bytes);
            var predictor = (int)(short)bits.Take(16);
            var index = bits.Take(7);
            var previous = predictor;
            for (var i = 0; i + 1 < ULP_inst.blockl; i += 2)
            {
                var sample = Adpcm.Decode(bits.Take(3), ref predictor, ref index);
                // Back to 8 kHz: the midpoint, then the sample.
                decblock[i] = (short)((previous + sample) / 2);
                decblock[i + 1] = (short)sample;
                previous = sample;
            }
        }
    }
}
