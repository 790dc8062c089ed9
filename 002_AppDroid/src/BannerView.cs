/*
 * Hosts one BannerContent at a time beneath its other children, such as the dismiss button found
 * on inflate. It sets its own visibility from that content: gone when there is none, otherwise
 * whatever ShouldBeVisible returns.
 */
using Android.Content;
using Android.Widget;
using Android.Views;
using Android.Util;

namespace App.Droid
{
    public class BannerView : RelativeLayout
    {
        BannerContent _Content;

        public BannerView(Context context) : this(context, null)
        {
        }

        public BannerView (Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public BannerContent Content
        {
            set 
            {
                if (_Content != null)
                {
                    // The previous content is removed before the new one is added, so at most one
                    // content view is attached.
                    RemoveView(_Content); 
                }
                _Content = value;
                if (value != null)
                {
                    // Index 0 places the content below the views inflated from the layout, keeping
                    // the dismiss button on top.
                    AddView(_Content, 0, new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent));
                    UpdateVisibility();
                }
            }
        }

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate ();

            // Requires an imagebutton_dismiss child in the inflated layout. Dismissing saves the
            // choice and then checks visibility again.
            var dismissButton = FindViewById<ImageButton>(Resource.Id.imagebutton_dismiss);
            dismissButton.Click += delegate
            {
                if(_Content != null){
                    _Content.Dismiss();
                    UpdateVisibility();
                }
            };
        }

        public void UpdateVisibility()
        {
            Visibility = UpdatedVisibility();
        }
        ViewStates UpdatedVisibility()
        {
            if (_Content == null)
                return ViewStates.Gone;

            var preferences = Core.AppPreferences.Load("SynchronizedPreferences");

            long dismissedVersion = -1;
            long.TryParse(preferences.Get<string>("DismissedBannerVersion", "-1"), out dismissedVersion);

            return _Content.ShouldBeVisible() ? ViewStates.Visible : ViewStates.Gone;
        }
    }
}
