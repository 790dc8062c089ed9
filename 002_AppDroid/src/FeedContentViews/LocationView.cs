/*
 * Shows a shared location as a map thumbnail above a row holding an icon, an optional bold custom
 * name and the place text, and opens a maps app on click. Init builds the view tree once. SetPost
 * binds a post and fills the texts and the thumbnail through the bitmap tracker. Cancelling the
 * recycle token unbinds the post and blanks the texts. The thumbnail callback checks the bound
 * post again, so a late bitmap never lands on a reused view.
 */
using System;
using System.Threading;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Util;
using Android.Graphics;
using Core;
using Core.Util;
using static Core.FeedContentViewModel;
using Core.Model;
using Core.Messaging;
using Android.Media;
using Java.IO;
using Android.Net;
using Vernacular;

namespace App.Droid.FeedContentViews
{
	public class LocationView : LinearLayout, IFeedPostView, IClickable
	{
		public LocationView (Context context) : base (context)
		{
			Init ();
		}

		public LocationView (Context context, IAttributeSet attrs) : base (context, attrs)
		{
			Init ();
		}

		public LocationView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
		{
			Init ();
		}

		public FeedPost Post { get; private set; }

		private CancellationToken _RecycleCancel;
		private ImageView _Thumbnail;
		private TextView _PlaceName;
		private TextView _PlaceAddress;
		private LinearLayout _DetailsLayout;

		/// <summary>
		/// Builds the vertical stack: a full-width thumbnail, then a horizontal row with a 32 dip
		/// icon (4 dip top and right margins) and a vertical column for the name and address.
		/// </summary>
		private void Init ()
		{
			Orientation = Android.Widget.Orientation.Vertical;
			_Thumbnail = new ImageView (Context);
			_Thumbnail.SetScaleType (ImageView.ScaleType.FitCenter);
			_Thumbnail.LayoutParameters = new LinearLayout.LayoutParams (LayoutParams.FillParent, LayoutParams.WrapContent);
			_Thumbnail.Id = IdThumbnail;
			AddView (_Thumbnail);
			_DetailsLayout = new LinearLayout (Context);
			_DetailsLayout.LayoutParameters = new LinearLayout.LayoutParams (LayoutParams.FillParent, LayoutParams.WrapContent);
			_DetailsLayout.Orientation = Android.Widget.Orientation.Horizontal;
			AddView (_DetailsLayout);
			var icon = new FixedSizeImageView (Context);
			icon.SetImageResource (Resource.Drawable.explosionsmall);
			icon.Id = IdIcon;
			var iconWidth = PlatformUtils.ConvertDipToPix (32);
			icon.LayoutParameters = new LinearLayout.LayoutParams (iconWidth, iconWidth);
			(icon.LayoutParameters as ViewGroup.MarginLayoutParams).TopMargin = PlatformUtils.ConvertDipToPix (4);
			(icon.LayoutParameters as ViewGroup.MarginLayoutParams).RightMargin = PlatformUtils.ConvertDipToPix (4);
			_DetailsLayout.AddView (icon);
			_AddressLayout = new LinearLayout (Context);
			_AddressLayout.Orientation = Android.Widget.Orientation.Vertical;
			_AddressLayout.LayoutParameters = new LinearLayout.LayoutParams (LayoutParams.FillParent, LayoutParams.WrapContent);
			_DetailsLayout.AddView (_AddressLayout);
            _PlaceName = new TextView(Context);
            _PlaceName.SetTypeface(null, TypefaceStyle.Bold);
			_PlaceName.LayoutParameters = new LinearLayout.LayoutParams (LayoutParams.FillParent, LayoutParams.WrapContent);
            _PlaceName.Id = IdName;
			_AddressLayout.AddView (_PlaceName);
			_PlaceAddress = new TextView (Context);
			_PlaceAddress.LayoutParameters = new LinearLayout.LayoutParams (LayoutParams.WrapContent, LayoutParams.WrapContent);
			_AddressLayout.AddView (_PlaceAddress);
		}

		private bool _Registered;
		private LinearLayout _AddressLayout;
		/// <summary>
		/// Fixed view ids for the thumbnail, name and icon, set in Init.
		/// </summary>
		private const int IdThumbnail = 1;
		private const int IdName = 2;
		private const int IdIcon = 3;

		/// <summary>
		/// Registration happens only once per view, so repeated binds don't register the same
		/// children twice.
		/// </summary>
		public void RegisterDispose (OmletBitmapTracker tracker)
		{
			if (!_Registered) {
				_Registered = true;
				tracker.RegisterDispose (_Thumbnail);
				tracker.RegisterDispose (_DetailsLayout);
				tracker.RegisterDispose (_AddressLayout);
				tracker.RegisterDispose (_PlaceAddress);
			}
		}

        public void SetPost(FeedPost post, CancellationToken cancel, OmletBitmapTracker tracker, ViewRecycler recycler) 
		{
			_RecycleCancel = cancel;
			Post = post;
			LayoutView (tracker);

			// On recycle the texts are blanked and Post is cleared, which makes the pending
			// thumbnail callback ignore its bitmap.
			cancel.Register (delegate {
				Post = null;
				_PlaceAddress.Text = string.Empty;
				_PlaceName.Text = string.Empty;
			});
		}

		public void OnClick(View view) 
		{            
		    var location = Post.Objects[0];
            var latitude = location.Latitude;
            var longitude = location.Longitude;
            var name = location.PlaceName;

            // Builds a geo URI with a labelled query and zoom 16. For example, latitude 47.6,
            // longitude -122.3 and name "Cafe" give "geo:47.6,-122.3?q=" plus the encoded
            // "47.6,-122.3(Cafe)" and "&z=16".
            var geo = "geo:" + latitude + "," + longitude;
            var q = latitude + "," + longitude + "(" + name + ")";
            var encodedQ = Android.Net.Uri.Encode(q);
            var query = geo + "?q=" + encodedQ + "&z=16";

            Android.Net.Uri geoUri = Android.Net.Uri.Parse(query);
            // Any exception thrown while starting the map activity shows a short toast instead.
            try
            {
                Android.Content.Intent mapIntent = new Android.Content.Intent(Android.Content.Intent.ActionView, geoUri);
                Context.StartActivity(mapIntent);
            }
            catch
            {
                Android.Widget.Toast.MakeText(Context, Catalog.GetString("No app found to open location data"), Android.Widget.ToastLength.Short).Show();
            }
        }

        private void LayoutView(OmletBitmapTracker tracker)
        {
            var loc = Post.LastObject;

            // The bold name line appears only when a custom name is set. The address line always
            // shows PlaceName.
            if (string.IsNullOrEmpty(loc.CustomName))
            {
                _PlaceName.Visibility = ViewStates.Gone;
            }
            else
            {
                _PlaceName.Visibility = ViewStates.Visible;
                _PlaceName.Text = loc.CustomName;
            }

            _PlaceAddress.Text = loc.PlaceName;

		    // Thumbnail height is 120 dip, or 180 dip on tablets, and the width fills the parent.
		    var thumbSize = PlatformUtils.ConvertDipToPix (120);
            if (OmletApp.IsTablet)
            {
                thumbSize = PlatformUtils.ConvertDipToPix(180);
            }

            _Thumbnail.LayoutParameters.Height = thumbSize;

			// Without a thumbnail hash the image is hidden. With one, the bitmap loads
			// asynchronously under the recycle token, and the second delegate clears the image.
			if (loc.ThumbnailHash != null) {
				_Thumbnail.Visibility = ViewStates.Visible;
				tracker.GetBitmapFromHash (loc.ThumbnailHash, 0, BlobFilter.None, _RecycleCancel, delegate(Android.Graphics.Bitmap b, bool initial) {
					// A bitmap that arrives after the view was recycled or rebound to another
					// location is refused: the callback returns false and the image is left alone.
					if (Post == null || Post.LastObject.Id != loc.Id) return false;
					_Thumbnail.SetImageBitmap (b);
					return true;
				}, delegate {
					_Thumbnail.SetImageBitmap (null);
				});
			} else {
				_Thumbnail.Visibility = ViewStates.Gone;
			}
        }
	}
}
