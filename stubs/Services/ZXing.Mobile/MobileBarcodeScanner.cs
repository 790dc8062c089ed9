// Stand-in for ZXing.Net.Mobile's camera scanner (MobileBarcodeScanner and its options).
// This machine has no camera: a scan ends as when the person backs out of the scanner, with
// no result (null).
using System;
using System.Threading.Tasks;
using Android.Content;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
    }

    public class MobileBarcodeScanner
    {
        public MobileBarcodeScanner(Context context)
        {
            if (context == null)
                throw new ArgumentNullException("context");
        }

        public Task<Result> Scan(MobileBarcodeScanningOptions options)
        {
            return Task.FromResult<Result>(null);
        }
    }
}
