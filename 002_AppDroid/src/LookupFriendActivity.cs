/*
 * Hosts a LookupFriendFragment that receives this activity's intent extras as its arguments. The
 * string extra keys let callers pass an identity and a name. Users without an identified account
 * are sent to a launch activity instead, and this one finishes at once.
 */
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Core.Model;
using Core;
using System.Collections.Concurrent;

namespace App.Droid {
    [Activity(Label = "@string/add_friend")]
    public class LookupFriendActivity : BaseSherlockActivity {
        public const string ExtraIdentity = "zaldaria.intent.extra.IDENTITY";
        public const string ExtraName = "zaldaria.intent.extra.NAME";

        private LookupFriendFragment _Fragment;

        protected override void OnCreate(Android.OS.Bundle bundle) {
            base.OnCreate(bundle);

            Title = Vernacular.Catalog.GetString("Add friend");

            SetContentView(Resource.Layout.contact_lookup_add_friend);
            if (!Core.AppSupport.Shared.HasIdentifiedUser) {
                Core.Logger.WriteLine("-- No account registered, launching signup flow");
                StartActivity(typeof(OmletLaunchActivity));
                Finish();
                return;
            }

            // On recreation the fragment manager restores the fragment under the "fragment" tag,
            // so a new one is added only when none exists. Without this check a second copy would
            // be stacked in the container.
            _Fragment = FragmentManager.FindFragmentByTag("fragment") as LookupFriendFragment;
            if (_Fragment == null) {
                _Fragment = new LookupFriendFragment();
                var args = Intent.Extras != null ? new Bundle(Intent.Extras) : new Bundle();
                _Fragment.Arguments = args;
                FragmentManager.BeginTransaction().Add(Resource.Id.fragment_container, _Fragment, "fragment").Commit();
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item) {
            switch (item.ItemId) {
                // The action bar Home button cancels, so a caller waiting for a result gets
                // Canceled.
                case global::Android.Resource.Id.Home:
                    SetResult(Result.Canceled);
                    Finish();
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        public override void Finish() {
            // Hiding the keyboard here covers every finish path, including Home and the no-account
            // redirect.
            PlatformTasks.HideKeyboard(this);
            base.Finish();
        }
    }
}
