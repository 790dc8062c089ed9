/*
 * Builds the sticker settings screen: a header and three tappable rows, labelled with localized
 * strings from a registered view model. The rows open the sticker store, custom sticker editing,
 * and custom pack management, each sliding up over this screen. Rows come from a shared item
 * layout with an optional chevron, and both the Up button and Back finish the screen with a
 * slide-out animation.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.App;
using Core;
using Core.Html;
using Android.Graphics;

namespace App.Droid
{
    [Activity(Label = "Sticker Settings")]            
    public class StickerSettingsActivity : BaseSherlockActivity
    {
        /// <summary>
        /// Registered with the activity in OnCreate and used to supply the title and all row
        /// labels.
        /// </summary>
        private StickerSettingsViewModel _ViewModel;
        private ViewGroup _ManageCustomPacks;
        private ViewGroup _ManageCustomStickers;
        private ViewGroup _StickerStore;
        private ScrollView _Scrollview;

        /// <summary>
        /// Intent extra key; ManageCustomStickers sends DeleteMode under this key to
        /// StickerPackContentActivity.
        /// </summary>
        public const string CurrentSelectionMode = "StickerPackSelectionMode";
        public const string DeleteMode = "CustomPackDeletionMode";

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            _ViewModel = new StickerSettingsViewModel();
            this.RegisterViewModel(_ViewModel);
            Title = _ViewModel.LocalizedStickerSettings;

            var layoutInflater = LayoutInflater;
            var view = layoutInflater.Inflate(Resource.Layout.sticker_settings, null);
            _Scrollview = view.FindViewById<ScrollView>(Resource.Id.StickerSettingsScrollView);
            // This is the LinearLayout inside the ScrollView, and the rows appear in the order
            // they are added below.
            var scrollView = view.FindViewById<LinearLayout>(Resource.Id.StickerSettingsLayout);

            scrollView.AddView(this.CreateSettingsHeaderView(layoutInflater, _ViewModel.LocalizedManageStickers));
            _StickerStore = this.CreateSettingsItemView(layoutInflater, _ViewModel.LocalizedStickerStore, true);
            _StickerStore.Click += new EventHandler(this.StickerStore);
            scrollView.AddView(_StickerStore);
            _ManageCustomStickers = this.CreateSettingsItemView(layoutInflater, _ViewModel.LocalizedEditCustomStickers, true);
            _ManageCustomStickers.Click += new EventHandler(this.ManageCustomStickers);
            scrollView.AddView(_ManageCustomStickers);
            _ManageCustomPacks = this.CreateSettingsItemView(layoutInflater, _ViewModel.LocalizedManageCustomPacks, true);
            _ManageCustomPacks.Click += new EventHandler(this.ManageCustomPacks);
            scrollView.AddView(_ManageCustomPacks);

            // Light grey background applied to the scroll view before the inflated tree becomes
            // the content view.
            _Scrollview.SetBackgroundColor(Color.ParseColor("#F1F1F1"));            
            SetContentView(view);
        }            

        /// <summary>
        /// The subtitle defaults to an empty string, and indicator controls whether the chevron is
        /// shown.
        /// </summary>
        private ViewGroup CreateSettingsItemView(LayoutInflater inflater, string title, bool indicator, string subtitle = "", bool highlight = false)
        {
            var item = (ViewGroup)inflater.Inflate(Resource.Layout.sticker_settings_item, null);
            var titleView = item.FindViewById<TextView>(Resource.Id.StickerSettingsItemText);
            var subtitleView = item.FindViewById<TextView>(Resource.Id.StickerSettingsItemSubtitle);
            var imageView = item.FindViewById<ImageView>(Resource.Id.StickerSettingsChevron);
            titleView.Text = title;
            subtitleView.Text = subtitle;

            if (indicator) {
                imageView.Visibility = ViewStates.Visible;
            } else {
                // Invisible still reserves space, so the width is also set to 0 to free that room
                // for the text.
                imageView.Visibility = ViewStates.Invisible;
                imageView.LayoutParameters.Width = 0;
            }

            return item;
        }

        private ViewGroup CreateSettingsHeaderView(LayoutInflater inflater, string title)
        {
            var item = (ViewGroup) inflater.Inflate(Resource.Layout.sticker_settings_header_item, null);
            var titleView = item.FindViewById<TextView>(Resource.Id.StickerSettingsHeaderItemText);
            titleView.Text = title;

            return item;
        }

        public void StickerStore(object sender, EventArgs e)
        {
            // OverridePendingTransition right after StartActivity makes the new screen slide up,
            // while the dummy animation applies to this one.
            this.StartActivity(typeof(StickerStoreActivity));
            this.OverridePendingTransition(Resource.Animation.slide_up, Resource.Animation.dummy);
        }

        public void ManageCustomStickers(object sender, EventArgs e)
        {
            var intent = new Intent(this, typeof(StickerPackContentActivity));
            intent.PutExtra(StickerSettingsActivity.CurrentSelectionMode, DeleteMode);
            // A second extra is added next to the selection mode; both are read by the started
            // activity.
            intent.PutExtra("ManageCustomStickers", "ManageStickers");
            this.StartActivity(intent);
            this.OverridePendingTransition(Resource.Animation.slide_up, Resource.Animation.dummy);
        }

        public void ManageCustomPacks(object sender, EventArgs e)
        {
            // Same slide-up transition as the other rows.
            this.StartActivity(typeof(CustomStickerPackActivity));
            this.OverridePendingTransition(Resource.Animation.slide_up, Resource.Animation.dummy);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            // The action bar's Up/home item is treated the same as Back.
            if (id == global::Android.Resource.Id.Home)
            {
                this.OnBackPressed();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Finishes directly instead of calling the base, so the closing animation can be set;
        /// slide_out_down reverses the slide-up used when opening screens.
        /// </summary>
        public override void OnBackPressed()
        {
            this.Finish();
            this.OverridePendingTransition(Resource.Animation.slide_in_top, Resource.Animation.slide_out_down);
        }
    }
}
