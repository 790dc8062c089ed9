/*
 * Constants for a pen broadcast: the intent action, the extra key for pen state, and its values, 1
 * for plugged in and 0 for unplugged.
 */
using Android.Content;
using Android.App;
using Xamarin.Auth;

namespace Com.Briveria
{
    public static class Pen
    {
        public static class Intent
        {
            public const string ActionPenEvent = "com.briveria.pen.action.PEN_EVENT";
            public const string ExtraPenState = "com.briveria.pen.extra.PEN_STATE";
            public const int ExtraPenStatePlugIn = 1;
            public const int ExtraPenStatePlugOut = 0;
        }
    }
}
