/*
 * Hosts a single ImojiSearchFragment, with the activity as its IMediaSearchParent. Back, Home and
 * up navigation all close it with a canceled result and a closing animation.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using Android.OS;
using Vernacular;

namespace App.Droid
{
    [Activity(Exported = false, WindowSoftInputMode = SoftInput.AdjustPan, ConfigurationChanges=ConfigChanges.KeyboardHidden|ConfigChanges.Orientation|ConfigChanges.ScreenSize)]
    public class ImojiSearchActivity : BaseSherlockActivity, IMediaSearchParent
    {
        private ImojiSearchFragment _Fragment;
        const string TAG = "ImojiSearch";

        public ImojiSearchActivity()
        {}

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Title = Catalog.GetString("Imoji Search");
            SetContentView(Resource.Layout.ImageSearch);

            // The fragment is looked up by tag first, so an existing one is reused instead of
            // adding a second copy.
            _Fragment = FragmentManager.FindFragmentByTag(TAG) as ImojiSearchFragment;
            if (_Fragment == null)
            {
                _Fragment = new ImojiSearchFragment(this);
                // The fragment receives a copy of the intent extras, or an empty bundle when there
                // are none.
                var args = Intent.Extras != null ? new Bundle(Intent.Extras) : new Bundle();
                _Fragment.Arguments = args;
                FragmentManager.BeginTransaction().Add(Resource.Id.container, _Fragment, TAG).Commit();
            }
        }

        public override void OnBackPressed()
        {
            SetResult(Result.Canceled);
            Finish();
            // Called after Finish to replace the default exit transition with the close animation.
            OverridePendingTransition(Resource.Animation.no_change, Resource.Animation.close_step_view);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case global::Android.Resource.Id.Home:
                    OnBackPressed();
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        public int GetTopOffset()
        {
            return 0;
        }

        /// <summary>
        /// Up navigation goes through OnBackPressed, so it also returns Canceled instead of
        /// starting the parent intent.
        /// </summary>
        public override bool NavigateUpTo(Intent upIntent)
        {
            OnBackPressed();
            return true;
        }
    }
}
