/*
 * Two screens for searching animated GIFs that work the same way and differ only in the fragment
 * they host. Each keeps the retained GifSearchFragment under a fixed tag so that a recreated
 * activity reuses it instead of stacking a second copy. The launching Intent's extras are copied
 * into the fragment's arguments. Back reports a canceled result and slides out. The Text property
 * stores query text for any code that shares it with the fragment.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Webkit;
using Android.Util;
using Android.Widget;
using Android.Views;
using Android.Runtime;

using Core;
using Core.CoreShared.ImageSearch;
using Core.CoreShared;

namespace App.Droid
{
    /// <summary>
    /// The listed configuration changes are handled in place, so rotation or a keyboard change does
    /// not recreate the activity or reset the search.
    /// </summary>
    [Activity(WindowSoftInputMode = SoftInput.AdjustPan, ConfigurationChanges=Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
	public class GifSearchActivity : BaseSherlockActivity, IMediaSearchParent
	{
        private GifSearchFragment _Fragment;
        private const string TAG = "GifSearch";

        public GifSearchActivity()
        {
        }

        public const string ExtraQuery = "query";
        private string _Text = string.Empty;

        public string Text
        {
            get { return _Text; }
            set
            {
                _Text = value;
            }
        }
             
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Title = Vernacular.Catalog.GetString("Gif Search",null);

            SetContentView(Resource.Layout.ComboSearch);

            // A fragment restored under TAG is reused; a new one is created and added to
            // layout_Search only when none exists yet.
            _Fragment = FragmentManager.FindFragmentByTag(TAG) as GifSearchFragment;
            if (_Fragment == null)
            {
                _Fragment = new GifSearchFragment(this);
                // The extras are copied into a new Bundle so the fragment can change its arguments
                // without touching the Intent; with no extras, it gets an empty Bundle.
                Bundle arguments = Intent.Extras != null ? new Bundle(Intent.Extras) : new Bundle();
                _Fragment.Arguments = arguments;
                FragmentManager.BeginTransaction().Add(Resource.Id.layout_Search, _Fragment, TAG).Commit();
            }
        }

        public override void OnBackPressed()
        {
            // Canceled tells the caller no image was chosen; the slide animation reverses the
            // entry direction.
            SetResult(Result.Canceled);
            Finish();
            OverridePendingTransition(Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
        }
        
        /// <summary>
        /// IMediaSearchParent member; this host always reports an offset of zero.
        /// </summary>
        public int GetTopOffset()
        {
            return 0;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            switch (id)
            {
                // The Home button finishes at once, without the result call and slide animation
                // that OnBackPressed uses.
                case Android.Resource.Id.Home:
                    Finish();
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }
	}
}
