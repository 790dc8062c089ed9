using Android.App;
using Android.Content;
using Android.OS;

namespace App.Droid.ContactSyncAdapter {
    /// <summary>
    /// The service the system's sync manager binds to run the contact sync adapter: the contacts
    /// authority under the app's contacts account (res/xml/syncadapter).
    /// </summary>
    [Service(Exported = true)]
    [IntentFilter(new[] { "android.content.SyncAdapter" })]
    [MetaData("android.content.SyncAdapter", Resource = "@xml/syncadapter")]
    public class ContactSyncService : Service {
        static ContactSyncAdapter _Adapter;

        public override void OnCreate() {
            base.OnCreate();
            if (_Adapter == null)
                _Adapter = new ContactSyncAdapter(ApplicationContext, true);
        }

        public override IBinder OnBind(Intent intent) {
            return _Adapter.SyncAdapterBinder;
        }
    }
}
