/*
 * Hosts a dialog-themed activity whose only content is a CreateHotspotFragment. The fragment is
 * added under a fixed tag, so after recreation the existing one is reused instead of a second copy
 * being stacked. The Menu key is consumed here.
 */
using Android.App;
using Android.Views;
using Core.Html;

namespace App.Droid
{
    [Activity(Label = "Create Hotspot", Theme = "@style/Theme.AppCompat.Dialog.Light.FixedSize")]
    public class CreateHotspotActivity : BaseActivity, IContextProvider
    {
        private CreateHotspotFragment _Fragment;
        private const string TAG = "CreateHotspot";

        protected override void OnCreate( Android.OS.Bundle bundle )
        {
            base.OnCreate( bundle );
            RequestWindowFeature( WindowFeatures.NoTitle );
            SetContentView( Resource.Layout.CreateHotspotActivity );
            // On recreation the framework restores the fragment by tag, so a new one is created
            // only when that lookup finds nothing.
            _Fragment = FragmentManager.FindFragmentByTag( TAG ) as CreateHotspotFragment;
            if( _Fragment == null )
            {
                _Fragment = new CreateHotspotFragment();
                // The launch extras are copied into the fragment's arguments. An empty bundle is
                // used when there are none, so Arguments is never null.
                Android.OS.Bundle arguments = Intent.Extras != null ? new Android.OS.Bundle( Intent.Extras ) : new Android.OS.Bundle();
                _Fragment.Arguments = arguments;
                FragmentManager.BeginTransaction().Add( Resource.Id.fragmentLayout, _Fragment, TAG ).Commit();
            }
        }

        public override bool OnKeyDown( Keycode keyCode, KeyEvent e )
        {
            // Returning true consumes the Menu key, so the base class never sees it.
            if( keyCode == Keycode.Menu )
            {
                return true;
            }
            return base.OnKeyDown( keyCode, e );
        }
    }
}
