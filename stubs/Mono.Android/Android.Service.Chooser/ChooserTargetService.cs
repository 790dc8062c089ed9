// Stand-in for Android.Service.Chooser.ChooserTargetService: a service the system's chooser asks
// for direct-share targets (OnGetChooserTargets). There is no chooser here to bind it.
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace Android.Service.Chooser
{
    public abstract class ChooserTargetService : Android.App.Service
    {
        public abstract IList<ChooserTarget> OnGetChooserTargets(ComponentName targetActivityName, IntentFilter matchedFilter);

        public override IBinder OnBind(Intent intent) => null;
    }
}
