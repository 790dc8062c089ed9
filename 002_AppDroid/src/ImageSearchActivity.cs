/*
 * Host activity for image search: it places an ImageSearchFragment into the ComboSearch layout and
 * returns control to the caller through Back or Home. The fragment is looked up by tag first, so
 * that recreation reuses the existing instance. The Intent's extras become the fragment's
 * arguments; the Extra* keys name the query and the confirm-dialog texts that callers may pass.
 * The activity is not exported, so only this app can start it. Text holds query text that can be
 * shared with the hosted search.
 */
using System.Text;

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
    /// Because of Exported = false, other apps cannot start this activity; the listed configuration
    /// changes keep the same instance across rotation and keyboard changes.
    /// </summary>
    [Activity(Exported = false, WindowSoftInputMode = SoftInput.AdjustPan, ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class ImageSearchActivity : BaseSherlockActivity, IMediaSearchParent
	{
        private ImageSearchFragment _Fragment;
        private const string TAG = "ImageSearch";

        /// <summary>
        /// Intent extra keys. The fragment reads them from its arguments, which are a copy of the
        /// Intent extras.
        /// </summary>
        public const string ExtraQuery = "query";
        public const string ExtraTransparent = "transparent";
        public const string ExtraConfirmTitle = "title";
        public const string ExtraConfirmText = "text";
        public const string ExtraConfirmButton = "button";
        private string _Text = string.Empty;

        public string Text
        {
            get { return _Text; }
            set
            {
                _Text = value;
            }
        }

        public ImageSearchActivity()
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Title = Vernacular.Catalog.GetString("Image Search",null);

            SetContentView(Resource.Layout.ComboSearch);

            // Only one fragment exists per TAG; a new one is created and committed only if the
            // FragmentManager has none to restore.
            _Fragment = FragmentManager.FindFragmentByTag(TAG) as ImageSearchFragment;
            if (_Fragment == null)
            {
                _Fragment = new ImageSearchFragment(this);
                // Copying the extras lets the fragment rewrite its own arguments, for example the
                // last query, without changing the Intent; with no extras an empty Bundle is used.
                Bundle arguments = Intent.Extras != null ? new Bundle(Intent.Extras) : new Bundle();
                _Fragment.Arguments = arguments;
                FragmentManager.BeginTransaction().Add(Resource.Id.layout_Search, _Fragment, TAG).Commit();
            }
        }

        public override void OnBackPressed()
        {
            // Canceled means no image was picked. The animation pair slides this screen out to the
            // right.
            SetResult(Result.Canceled);
            Finish();
            OverridePendingTransition(Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            switch (id)
            {
                case Android.Resource.Id.Home:
                    // Home goes through OnBackPressed, so it also sets the canceled result and
                    // plays the same slide-out.
                    OnBackPressed();
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// IMediaSearchParent member; this host always returns zero.
        /// </summary>
        public int GetTopOffset()
        {
            return 0;
        }
	}
}
