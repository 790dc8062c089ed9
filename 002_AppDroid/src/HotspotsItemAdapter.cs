/*
 * Feeds the nearby-hotspot view model into a ListView, adding one section-title row ahead of the
 * hotspots. Each hotspot row shows a name, the time left and an icon loaded asynchronously through
 * the shared bitmap tracker. Section rows are marked by Expiration -1, which both GetView and the
 * fragment's join handler check. Each row's ViewHolder keeps a cancellation source and the feed
 * identifier. This lets recycled rows cancel stale loads and ignore callbacks for a feed they no
 * longer show.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using Core;
using Core.Model;
using Gartevia;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Content.PM;
using Android.Locations;

using Core;
using Core.Model;
using Core.MapService;

using Gartevia;

using Android.Net;
using Java.Net;

using Android.Media;
using Android.Provider;
using Android.Support.V4.App;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;

using Android.Gms.Common;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;


namespace App.Droid
{
	public class HotspotsItemAdapter : ViewModelListAdapter<LDNearbyItemContainer>
	{
		/// <summary>
		/// Derives from Java.Lang.Object so it can be stored in View.Tag.
		/// </summary>
		public class ViewHolder : Java.Lang.Object
		{
			public string   FeedIdentifier;

			public ImageView Icon;
			public View IconBackground;
			public TextView Title;
			public TextView MemberCountTextView;
			public TextView TimeLeftTextView;

			public System.Threading.CancellationTokenSource CancellationTokenSource;

			public LDNearbyItemContainer Details;

			public bool IsSection  = false;
		
			/// <summary>
			/// Drops the widget references; the tracker owns and disposes the widgets themselves.
			/// </summary>
			protected override void Dispose(bool disposing)
			{
				Icon = null;
				IconBackground = null;
				Title = null;
				MemberCountTextView = null;
				TimeLeftTextView = null;

				base.Dispose(disposing);
			}

			public void RegisterDispose(OmletBitmapTracker tracker)
			{
				tracker.RegisterDispose(Icon);
				tracker.RegisterDispose(IconBackground);
				tracker.RegisterDispose(Title);
				tracker.RegisterDispose(MemberCountTextView);
				tracker.RegisterDispose(TimeLeftTextView);
			}
		}

		protected IHotspotsContext _ParentContext;
		protected OmletBitmapTracker _Tracker;

		public HotspotsItemAdapter(ViewModelList<LDNearbyItemContainer> items, IHotspotsContext context, OmletBitmapTracker tracker) :
			base(items)
		{
			_ParentContext = context;
			_Tracker = tracker;
		}

		/// <summary>
		/// Rebuilds the list on every read and inserts one header before the first non-null entry.
		/// For example, [A, B] becomes [header, A, B], an empty list stays empty, and [null, B]
		/// becomes [null, header, B].
		/// </summary>
		public override List<LDNearbyItemContainer> Items {
			get {
				List<LDNearbyItemContainer> items = new List<LDNearbyItemContainer>();
				int i = 0;
				bool AddSection = true;
				for (i = 0; i < ViewModel.Items.Count; i++) {
					var cur = ViewModel.Items[i];
					if (AddSection && cur != null) {
						var SectionItem = new LDNearbyItemContainer() { 
							Expiration = -1, 
							FeedMetadata = new LDNearbyItemFeedMetadata { FeedName = _ParentContext.HotspotsViewModel.LocalizedSectionRegular}
						};

						AddSection = false;
						items.Add(SectionItem);
					}
					items.Add(ViewModel.Items[i]);

				}

				return items;
			}
		}

		public LDNearbyItemContainer GetNearbyItem(int position)
		{
			return Items[position];
		}

		public override Android.Views.View GetView(int position, Android.Views.View convertView, Android.Views.ViewGroup parent)
		{
			HotspotsItemAdapter.ViewHolder holder;

			var v = convertView;

			var hotspot = Items[position];
			var makeNewView = false;

			// Create section title.
			if (hotspot.Expiration == -1) {
				v = (parent.Context as Activity).LayoutInflater.Inflate(Resource.Layout.GroupTitle, null);
				holder = new ViewHolder();
				holder.IsSection = true;

				var title = v.FindViewById<TextView>(Resource.Id.GroupTitle_TextView);
				title.Text = hotspot.FeedMetadata.FeedName;

				v.Tag = holder;

				_Tracker.RegisterDispose(v);
				_Tracker.RegisterDispose(title);
				_Tracker.RegisterDispose(holder);
				return v;
			}

			// Create or recycle a view.
			if (v == null || ((ViewHolder)v.Tag).IsSection) {
				v = (parent.Context as Activity).LayoutInflater.Inflate(Resource.Layout.SingleHotspotView, null);
				holder = new ViewHolder();

				holder.Icon = v.FindViewById<Android.Widget.ImageView>(Resource.Id.SingleHotspotView_Icon);
				holder.IconBackground = v.FindViewById<View>(Resource.Id.SingleHotspotView_IconBackground);

				holder.Title = v.FindViewById<Android.Widget.TextView>(Resource.Id.SingleHotspotView_Title);

				holder.MemberCountTextView = v.FindViewById<Android.Widget.TextView>(Resource.Id.SingleHotspotView_MemberCount);

				holder.TimeLeftTextView = v.FindViewById<Android.Widget.TextView>(Resource.Id.SingleHotspotView_TimeLeft);

				holder.CancellationTokenSource = new System.Threading.CancellationTokenSource();
			
				v.Tag = holder;

				_Tracker.RegisterDispose(v);

				holder.RegisterDispose(_Tracker);
				_Tracker.RegisterDispose(holder);
			}
			else {
				holder = (ViewHolder)v.Tag;
				// makeNewView is set to true when the lock flag and thumbnail link match the
				// hotspot shown before and its load was not cancelled. The icon load below is then
				// skipped. Two null links count as a match.
				if (holder.Details.FeedMetadata.RequiresPin == hotspot.FeedMetadata.RequiresPin) {
					if (holder.Details.FeedMetadata.ThumbnailLink == null && hotspot.FeedMetadata.ThumbnailLink == null ||
						holder.Details.FeedMetadata.ThumbnailLink != null && hotspot.FeedMetadata.ThumbnailLink != null && string.Compare(holder.Details.FeedMetadata.ThumbnailLink, hotspot.FeedMetadata.ThumbnailLink) == 0) {
						if (holder.CancellationTokenSource.IsCancellationRequested == false) { 
							// If we are using the same icon, and it has not been cancelled, then
							// we can keep the loaded icon
							makeNewView = true;
						}
					}
				}

				// Otherwise the previous load is cancelled and a fresh source is issued for the
				// new icon.
				if (makeNewView == false) {
					holder.CancellationTokenSource.Cancel();
					holder.CancellationTokenSource = new System.Threading.CancellationTokenSource();
				}

				holder.IconBackground.Visibility = ViewStates.Invisible;
			}

			{
				holder.IsSection = false;
				holder.Title.Text = hotspot.FeedMetadata.FeedName;
				// Set before the icon load, which compares against it to detect recycling.
				holder.FeedIdentifier = hotspot.Feed.Encoded;

				// The view might have been recycled. We need to hide it.
				holder.MemberCountTextView.Visibility = ViewStates.Invisible;

				if (_ParentContext.HotspotsViewModel.HideTimeLeft(hotspot)) {
					holder.TimeLeftTextView.Visibility = ViewStates.Gone;
				}
				else {
					holder.TimeLeftTextView.Visibility = ViewStates.Visible;
					holder.TimeLeftTextView.Text = _ParentContext.HotspotsViewModel.LocalizedTimeLeft(hotspot);
				}

				holder.Details = hotspot;
			}

			if (makeNewView == false) { 
				// Pin-protected hotspots show a lock image from resources instead of their
				// thumbnail.
				if (hotspot.FeedMetadata.RequiresPin) {
					_Tracker.GetBitmapFromResource(v.Context, Resource.Drawable.clustercast_lock, 0, holder.CancellationTokenSource.Token, (b,initial)=>{
						holder.Icon.SetImageBitmap(b);
						return true;
					}, ()=>{
						holder.Icon.SetImageBitmap(null);
					});
				}
				else {
					LoadFeedIconAsync(v, holder, hotspot);
				}
			}

			return v;
		}

		/// <summary>
		/// Returns at once if the row now shows a different feed. The callback checks again,
		/// because the row can be recycled before the bitmap arrives; returning false tells the
		/// tracker the bitmap was not used.
		/// </summary>
		void LoadFeedIconAsync(View v, ViewHolder holder, LDNearbyItemContainer feed)
		{
			string tag = feed.Feed.Encoded;
			if (tag != ((ViewHolder)v.Tag).FeedIdentifier) {
				return;
			}

			int size = holder.Icon.LayoutParameters.Width;
			// Non-positive widths such as MATCH_PARENT (-1) or WRAP_CONTENT (-2) fall back to 60
			// dp.
			if (size <= 0) {
				size = PlatformUtils.ConvertDipToPix(60);
			}

			_Tracker.GetFeedIconBitmapFromHash(feed.Feed.Encoded, feed.FeedMetadata.ThumbnailLink, size, BlobFilter.LongEdge, holder.CancellationTokenSource.Token, (b, initial)=>{
				if (((ViewHolder)v.Tag).FeedIdentifier != tag) {
					return false;
				}

				holder.Icon.SetImageBitmap(b);
				holder.IconBackground.Visibility = ViewStates.Gone;

				return true;
			}, ()=>{
				holder.Icon.SetImageBitmap(null);
			});
		}
	}
}
