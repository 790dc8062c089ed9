/*
 * Shows the say-hi dialog: a dialog-themed activity that hosts one SayHiFragment and hands the
 * intent's extras to it as arguments.
 */
using System.Text;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace App.Droid
{
    [Activity(Label="@string/Dialog", Theme = "@style/Theme.AppCompat.Dialog.Light.FixedSize")]
    public class SayHiActivity : BaseActivity, Core.Html.IContextProvider
    {
        private SayHiFragment   _Fragment;
        private const string    TAG = "SayHi";

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Title = Vernacular.Catalog.GetString("Dialog", null);
            // NoTitle has to be requested before SetContentView, because Android accepts window
            // features only before content is added.
            RequestWindowFeature(WindowFeatures.NoTitle);
            
            SetContentView(Resource.Layout.omlet_sayhi_dialog);

            _Fragment = FragmentManager.FindFragmentByTag(TAG) as SayHiFragment;
            if (_Fragment == null) {
                _Fragment = new SayHiFragment();
			    // The extras are copied into a fresh Bundle, and an empty one is used when the
			    // intent has none, so the fragment always gets non-null arguments.
			    Bundle arguments = (Intent.Extras != null) ? new Bundle(Intent.Extras) : new Bundle();
			    _Fragment.Arguments = arguments;
			    FragmentManager.BeginTransaction()
			            .Add(Resource.Id.content, _Fragment, TAG)
			            .Commit();

                // On Jelly Bean and later, the whole window's root view gets the
                // sherlock_background drawable.
                if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.JellyBean)
                {
                    ViewGroup root = FindViewById<ViewGroup>(Resource.Id.content);
                    var rootview = root.RootView;
                    rootview.Background = Resources.GetDrawable(Resource.Drawable.sherlock_background);
                }
            }
        }
    }
}
