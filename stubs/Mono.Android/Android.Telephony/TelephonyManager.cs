// Stand-in for Android.Telephony.TelephonyManager: the device's phone. The stand-in device has no
// SIM card: no line number and no network operator, as Android answers then.
using System;
using Android.Runtime;

namespace Android.Telephony
{
    public class TelephonyManager : Java.Lang.Object
    {
        internal TelephonyManager() { }

        protected TelephonyManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public string Line1Number => null;

        public string NetworkOperator => "";

        public string NetworkOperatorName => "";

        public string NetworkCountryIso => "";

        public string SimCountryIso => "";

        public string DeviceId => null;

        public SimState SimState => SimState.Absent;

        public PhoneType PhoneType => PhoneType.None;
    }

    public enum SimState
    {
        Unknown = 0,
        Absent = 1,
        Ready = 5,
    }

    public enum PhoneType
    {
        None = 0,
        Gsm = 1,
        Cdma = 2,
        Sip = 3,
    }
}
