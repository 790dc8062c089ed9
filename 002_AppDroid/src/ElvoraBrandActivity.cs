/*
 * Hosts one fragment in an activity with a global_content container and a hidden action bar,
 * handing the launching intent's extras to the fragment as its arguments.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace App.Droid
{
    [Activity(Label = "ElvoraBrandActivity")]			
    public class ElvoraBrandActivity : BaseSherlockActivity
    {
        const string TagMain = "brand";

        public ElvoraBrandActivity() : base()
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.Activity_Fragment);

            ActionBar.Hide();

            // Looking the fragment up by tag first stops a recreated activity, whose fragment
            // manager already restored the earlier fragment, from adding a second copy.
            var fragment = FragmentManager.FindFragmentByTag(TagMain);
            if (fragment == null)
            {
                fragment = new OmletBrandFragment();
                if (Intent != null && Intent.Extras != null)
                    fragment.Arguments = Intent.Extras;

                FragmentManager.BeginTransaction().Add(Resource.Id.global_content, fragment, TagMain).Commit();
            }
        }
    }
}
