// Stand-in for Amazon Device Messaging (Com.Amazon.Device.Messaging.ADM), the push service of
// Amazon devices. This machine is no Amazon device and reaches no messaging service:
// registering starts, and no registration id or error ever comes back.
using System;
using Android.Content;

namespace Com.Amazon.Device.Messaging
{
    public sealed class ADM : Java.Lang.Object
    {
        public ADM(Context context)
        {
            if (context == null)
                throw new ArgumentNullException("context");
        }

        public void StartRegister()
        {
        }

        public void StartUnregister()
        {
        }
    }
}
