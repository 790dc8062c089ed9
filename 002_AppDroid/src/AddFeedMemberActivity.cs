/*
 * Hosts the add-members screen. With an identified user, it mounts a single AddFeedMembersFragment
 * under the tag "addMembers", gives it a copy of the launch intent's extras as arguments, and
 * passes activity results on to it. Without an identified user, it starts the signup launch
 * activity and closes itself.
 */
using System.Text;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

using Core;
using Core.Model;
using System.Runtime.CompilerServices;

namespace App.Droid
{
    [Activity(Label = "@string/AddChatMember", WindowSoftInputMode = SoftInput.StateUnchanged)]
    [IntentFilter(new string[]{"zaldaria.intent.action.ADD_MEMBERS"}, 
		Categories = new string[]{"android.intent.category.DEFAULT"})]
    public class AddFeedMemberActivity : BaseSherlockActivity
    {
        public const string ExtraDefaultIdentityIds = "defaultIdentities";
        private AddFeedMembersFragment _Fragment;


        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Title = Vernacular.Catalog.GetString("Add chat member", null);
            SetContentView(Resource.Layout.empty_fragment);

            // Returning here skips all fragment setup, so nothing below runs for a user who is not
            // yet identified.
            if (!AppSupport.Shared.HasIdentifiedUser) {
                Logger.WriteLine("-- No account registered, launching signup flow");
                StartActivity(typeof(OmletLaunchActivity));
                Finish();
                return;
            }
			
            // Looking the fragment up by tag first reuses the instance the FragmentManager
            // restored after recreation, so a second copy is not added to the container.
            _Fragment = FragmentManager.FindFragmentByTag("addMembers") as AddFeedMembersFragment;
            if (_Fragment == null) {
                _Fragment = new AddFeedMembersFragment();
                Bundle args = Intent.Extras != null ? new Bundle(Intent.Extras) : new Bundle();
                _Fragment.Arguments = args;
				FragmentManager.BeginTransaction().Add(Resource.Id.fragment, _Fragment, "addMembers").Commit();
            }

        }

        // Back always ends with a Canceled result, replacing any result set before.
        public override void OnBackPressed()
        {
            SetResult(Result.Canceled);
            Finish();
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Results are delivered to this activity, so they are handed to the fragment found by
            // tag. If no fragment is attached, the result is dropped.
            var fragment = FragmentManager.FindFragmentByTag("addMembers");
            if (fragment != null) {
                fragment.OnActivityResult(requestCode, resultCode, data);
            }
        }
    }
}
