// Stand-in for Google Play services' Android.Gms.Analytics.HitBuilders.ScreenViewBuilder: a
// screen-view hit, as the parameters a tracker sends.
using System.Collections.Generic;

namespace Android.Gms.Analytics.HitBuilders
{
    public class ScreenViewBuilder : Java.Lang.Object
    {
        public IDictionary<string, string> Build()
        {
            return new Dictionary<string, string> { { "&t", "screenview" } };
        }
    }
}
