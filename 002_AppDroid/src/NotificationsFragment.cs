/*
 * Shows the notification list in a fragment that resizes its window, and returns the tapped
 * notification to the calling activity as an activity result. The fragment creates and registers a
 * NotificationsViewModel and binds its Notifications list to NotificationsItemAdapter. It forwards
 * row clicks to the view model and gets the chosen notification back through
 * INotificationsHandler.NotificationSelected. The adapter reuses row views through a ViewHolder
 * stored in each view's Tag. It loads profile bitmaps asynchronously and uses cancellation plus an
 * id check so a late load never lands on a row that now shows another notification.
 */
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Content;
using Android.Net;
using Android.OS;

using Android.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using Android.Util;

using Core;
using Core.Model;
using System.Threading;
using Android.Runtime;
using Core.Html;

namespace App.Droid
{
	public class NotificationsFragment : ViewModelFragment, NotificationsViewModel.INotificationsHandler, IContextProvider
	{
		private NotificationsViewModel _ViewModel;
		private ListView _NotificationsListView;
		private View _EmptyView;
		private TextView _EmptyNotificationText;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// The view model must exist before OnCreateView, which reads its Notifications list
			// and localized strings.
			_ViewModel = new NotificationsViewModel();
			RegisterViewModel(_ViewModel);

			Activity.Title = _ViewModel.LocalizedNotifications;
		}

		public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedInstanceState)
		{
			var root = inflater.Inflate(Resource.Layout.Notifications, null);
			_NotificationsListView = root.FindViewById<ListView>(Resource.Id.notificationsListView);
			_NotificationsListView.Adapter = new NotificationsItemAdapter(_ViewModel.Notifications);

			_NotificationsListView.ItemClick += OnNotificationsItemClick;
			var metrics = Resources.DisplayMetrics;

			WindowManagerLayoutParams p = Activity.Window.Attributes;
			// The window is sized to 80% of the display height and 85% of its width; for example,
			// a 1920x1080 display gives 1536 by 918 pixels, with fractions truncated.
			p.Height = (int)(metrics.HeightPixels * .8f);
			p.Width = (int)(metrics.WidthPixels * .85f);
			Activity.Window.Attributes = p;
			_EmptyView = root.FindViewById<View>(Resource.Id.empty_app_layout);
			// The list shows this view by itself whenever the adapter has no items.
			_NotificationsListView.EmptyView = _EmptyView;
			_EmptyNotificationText = root.FindViewById<TextView>(Resource.Id.all_caught_up_text);

			_EmptyNotificationText.Text = _ViewModel.LocalizedEmptyNotifications;
			return root;
		}

		public override void OnDestroyView()
		{
			// The adapter is taken off the list before it is disposed, so the list keeps no
			// reference to a disposed adapter.
			var adapter = _NotificationsListView.Adapter;
			_NotificationsListView.Adapter = null;
			adapter.Dispose();
			_NotificationsListView.ItemClick -= OnNotificationsItemClick;
			base.OnDestroyView();
		}

		private void OnNotificationsItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			// The click position indexes the view model list directly, so row order must match the
			// order of Notifications.Items.
			var notification = _ViewModel.Notifications.Items[e.Position];
			_ViewModel.NotificationTapped(this, notification.NotificationId);
		}

		/// <summary>
		/// Called back with the chosen notification after NotificationTapped has been given this
		/// fragment as its handler; it closes the activity with Ok and the notification Id in the
		/// result URI.
		/// </summary>
		public void NotificationSelected(Core.Model.Notification notification)
		{
			// Pop back into post chooser and return the notification.
			var result = new Intent();
			result.SetData(Android.Net.Uri.Parse(String.Format("content://zaldaria.elvora/notification/{0}", notification.Id)));
			Activity.SetResult(Result.Ok, result);
			Activity.Finish();
		}
	}

	class NotificationsItemAdapter : ViewModelListAdapter<NotificationParams>
	{
		/// <summary>
		/// 60 dip is converted to pixels once per adapter and passed as the requested profile
		/// bitmap size.
		/// </summary>
		private readonly int _ImageSize = PlatformUtils.ConvertDipToPix(60);

		public NotificationsItemAdapter(ViewModelList<NotificationParams> items)
			: base(items)
		{ }

		public override Android.Views.View GetView(int position, Android.Views.View convertView, Android.Views.ViewGroup parent)
		{
			var itemView = convertView;
			ViewHolder holder;
			if (itemView == null) {
				itemView = ((Activity)parent.Context).LayoutInflater
					.Inflate(Resource.Layout.NotificationsItem, null);
				holder = new ViewHolder {
					CloudIcon = itemView.FindViewById<ImageView>(Resource.Id.coverCloudIcon),
					Icon = itemView.FindViewById<RoundedImageView>(Resource.Id.coverIcon),
					Text = itemView.FindViewById<TextView>(Resource.Id.notificationsItemText),
					Time = itemView.FindViewById<TextView>(Resource.Id.notificationsItemTime),
					RootView = itemView.FindViewById<LinearLayout>(Resource.Id.notificationLayoutId),
				};
				itemView.Tag = holder;
			} else {
				holder = (ViewHolder)itemView.Tag;
				// A recycled row first cancels the load still running for its old notification. It
				// then clears the ImageView before releasing the cached bitmap, so the view never
				// draws a released bitmap.
				holder.CancellationTokenSource.Cancel();
				var cachedBitmap = holder.IconCachedBitmap;
				if (cachedBitmap != null) {
					holder.Icon.ImageBitmap = null;
					holder.IconCachedBitmap = null;
					cachedBitmap.ReleaseReference();
				}
			}

			var notification = Items[position];
			// A fresh source is needed on every bind because the previous one may already be
			// cancelled.
			holder.CancellationTokenSource = new CancellationTokenSource();
			// The text is parsed as HTML; ImageGetter resolves only the heart image inside it.
			holder.Text.TextFormatted = Html.FromHtml(notification.NotificationText, new ImageGetter(parent.Context), null);
			holder.Time.Text = notification.NotificationTime;
			// LoadImageAsync compares against this Id to tell whether the row still shows the same
			// notification.
			holder.Id = notification.NotificationId;

			// Rows with unread items get a light grey background; all other rows are reset to
			// white, because a recycled row may keep the old colour.
			if (notification.UnreadCount > 0) {
				holder.RootView.SetBackgroundColor(Color.Rgb(245, 245, 245));
			} else {
				holder.RootView.SetBackgroundColor(Color.White);
			}

			// Cloud notifications show the fixed cloud icon and skip the bitmap load entirely.
			if (notification.Type == NotificationType.Cloud) {
				holder.CloudIcon.Visibility = ViewStates.Visible;
				holder.Icon.Visibility = ViewStates.Gone;
			} else {
				holder.CloudIcon.Visibility = ViewStates.Gone;
				holder.Icon.Visibility = ViewStates.Visible;
				LoadImageAsync(itemView, holder, notification);
			}

			return itemView;
		}

		/// <summary>
		/// Fire and forget: any failure, including cancellation from a recycled row, is caught and
		/// dropped.
		/// </summary>
		private async void LoadImageAsync(View view, ViewHolder holder, NotificationParams notification)
		{
			try {
				var loaded = await OmletBitmapLoader.GetProfileBitmapAsync(
					view.Context,
					notification.IconHash,
					_ImageSize,
					holder.CancellationTokenSource.Token
				);

				// If the row has since been rebound to another notification, the loaded bitmap is
				// not shown and its reference is released at once.
				if (((ViewHolder)view.Tag).Id == notification.NotificationId) {
					var oldLoaded = holder.IconCachedBitmap;
					holder.IconCachedBitmap = loaded;
					holder.Icon.ImageBitmap = loaded.Bitmap;
					// The new bitmap is assigned before the old one is released, so each holder
					// keeps exactly one reference.
					if (oldLoaded != null) {
						oldLoaded.ReleaseReference();
					}
				} else {
					loaded.ReleaseReference();
				}
			} catch (Exception) {
				// Not much point logging, attempts to load bitmap are fire and forget anyway.
			}
		}

		/// <summary>
		/// Derives from Java.Lang.Object so it can be stored in View.Tag.
		/// </summary>
		private class ViewHolder : Java.Lang.Object
		{
			public long Id { get; set; }
			public RoundedImageView Icon { get; set; }
			public OmletBitmapLoader.CachedBitmap IconCachedBitmap { get; set; }
			public CancellationTokenSource CancellationTokenSource { get; set; }
			public View RootView { get; set; }
			public TextView Text { get; set; }
			public TextView Time { get; set; }
			public ImageView CloudIcon { get; set; }
		}

		private class ImageGetter : Java.Lang.Object, Html.IImageGetter
		{
			private Context context;
			private readonly int _ImageSize = PlatformUtils.ConvertDipToPix(16);

			public ImageGetter(Context c)
			{
				this.context = c;
			}

			/// <summary>
			/// Any source other than heart.png gets null; the heart is given square 16 dip bounds.
			/// </summary>
			public Drawable GetDrawable(string source)
			{
				var id = 0;
				if (source.Equals("heart.png")) {
					id = Resource.Drawable.Heart;
				} else {
					return null;
				}

				var d = context.Resources.GetDrawable(id);
				d.SetBounds(0, 0, _ImageSize, _ImageSize);
				return d;
			}
		}
	}
}
