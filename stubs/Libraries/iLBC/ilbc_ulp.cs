// Stands in for the iLBC speech codec library (not served by any registry; see
// ilbc_encoder.cs): the frame geometry of a codec mode.
using System;

namespace iLBC
{
    public class ilbc_ulp
    {
        // mode is the frame length in ms: 20 (160 samples in 38 bytes) or 30 (240 samples in
        // 50 bytes), iLBC's two frame sizes at 8 kHz.
        public ilbc_ulp(int init_mode)
        {
            if (init_mode == 20)
            {
                mode = 20;
                blockl = 160;
                no_of_bytes = 38;
            }
            else if (init_mode == 30)
            {
                mode = 30;
                blockl = 240;
                no_of_bytes = 50;
            }
            else
            {
                throw new ArgumentException("Unknown iLBC mode " + init_mode, "init_mode");
            }
        }

        public int mode;

        // Samples a frame.
        public int blockl;

        // Bytes of one coded frame.
        public int no_of_bytes;
    }
}
