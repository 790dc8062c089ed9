/*
 * Fills list rows with an app's name and icon, reusing row views through a ViewHolder stored in
 * each view's Tag. GetView binds the title and stores the position as the holder's Id, then starts
 * an icon load without awaiting it. When the load finishes, the result is shown only if the row
 * still has that Id; otherwise it is released. Loaded bitmaps are reference-counted, so each
 * replaced or stale one is released.
 */
using System;
using System.Threading.Tasks;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Graphics;
using Android.Content.Res;

using Core;

namespace App.Droid
{
	internal class YourGamesListItemAdapter : ViewModelListAdapter<ElvoraAppItem>
	{
		ElvoraAppItemFactory _Factory;

		public YourGamesListItemAdapter (ViewModelList<ElvoraAppItem> items, ElvoraAppItemFactory factory) : base (items) 
		{
			_Factory = factory;
		}

		public override View GetView (int position, View convertView, ViewGroup parent) 
		{
			View cell = convertView;
			ViewHolder holder;

			ElvoraAppItem app = Items [position];

			if (cell == null) 
			{
				// A new row inflates its layout, and its holder caches the child views so later
				// reuse of the row needs no lookups.
				cell = ((Activity)parent.Context).LayoutInflater.Inflate (Resource.Layout.your_games_list_item, null);
				holder = new ViewHolder ((Activity)parent.Context);
				holder.Initialize (cell, _Factory);
				cell.Tag = holder;
			}
			else
			{
				holder = (ViewHolder)cell.Tag;
				// On a reused row, the previous item's icon is cleared and its bitmap reference
				// released before the new load starts, so the old picture never shows under the
				// new title.
				holder.Icon.SetImageBitmap(null);
				if (holder.CachedBitmap != null)
				{
					holder.CachedBitmap.ReleaseReference();
					holder.CachedBitmap = null;
				}
				holder.CancellationTokenSource = new System.Threading.CancellationTokenSource();
			}

			holder.Key = "missing"; 
			holder.CancellationTokenSource = new System.Threading.CancellationTokenSource();
			holder.Bind (app, position);
			// Not awaited: the row is returned at once and the icon appears when the load
			// completes.
			LoadThumbnail(cell, app, holder);

			return cell; 
		}

		async Task LoadThumbnail(View view, ElvoraAppItem app, ViewHolder holder)
		{
			// The Id is captured before any await; after a load, a different Id means the row was
			// reused. For example, a load started at position 3 that finishes after the row shows
			// position 12 is released instead of displayed.
			var id = holder.Id;

			if (id == ((ViewHolder)view.Tag).Id)
			{
				try
				{
					// Bitmap is potentially too large (e.g. a large profile picture used as the icon)
					// You can blow your memory limit fast, so figure out what it really needs to be.
					int forceWidth = holder.Icon.Width;
					// Before layout the ImageView width is 0, so 60 dip converted to pixels is
					// used as the target size.
					if (forceWidth == 0)
						forceWidth = PlatformUtils.ConvertDipToPix(60);

					// Bundled apps load the icon asset named by IconBlobLinkString. Other apps
					// load by ThumbnailHash, but only when IconBlobLinkString is non-empty;
					// otherwise the icon stays cleared.
					if (app.IsBundled)
					{
						var result = await OmletBitmapLoader.GetAppIconAssetBitmapAsync(view.Context, app.IconBlobLinkString, forceWidth, holder.CancellationTokenSource.Token);
						if (id != ((ViewHolder)view.Tag).Id)
							result.ReleaseReference();
						else
						{
							// The new bitmap is set on the view before the previous one is
							// released, so the ImageView never holds a released bitmap.
							var previousBitmap = holder.CachedBitmap;
							holder.CachedBitmap = result;
							holder.Icon.SetImageBitmap(result.Bitmap);
							if (previousBitmap != null)
								previousBitmap.ReleaseReference();
						}
					}
					else if (!string.IsNullOrEmpty(app.IconBlobLinkString))
					{
						var result = await OmletBitmapLoader.GetAppIconBitmapAsync(view.Context, app.ThumbnailHash, forceWidth, holder.CancellationTokenSource.Token);
						if (id != ((ViewHolder)view.Tag).Id)
							result.ReleaseReference();
						else
						{
							var previousBitmap = holder.CachedBitmap;
							holder.CachedBitmap = result;
							holder.Icon.SetImageBitmap(result.Bitmap);
							if (previousBitmap != null)
								previousBitmap.ReleaseReference();
						}
					}
				}
				catch (Exception ex)
				{
					// Any loader exception is only logged to the console, and the row keeps an
					// empty icon.
					Console.WriteLine ("Exception: {0}", ex);
				}
			}
		}

		/// <summary>
		/// Derives from Java.Lang.Object because View.Tag only accepts Java objects.
		/// </summary>
		class ViewHolder : Java.Lang.Object
		{
			/// <summary>
			/// A weak reference keeps the holder from keeping the activity alive; parentController
			/// returns null once the activity has been collected.
			/// </summary>
			readonly SafeWeakReference parentControllerReference;
			Activity parentController
			{
				get 
				{
					if ((parentControllerReference == null) || (!parentControllerReference.IsAlive))
						return null;
					return parentControllerReference.Target as Activity;
				}
			}

			public ViewHolder (Activity parent) 
			{
				parentControllerReference = new SafeWeakReference(parent);
			}

			public long Id { get; set; }
			public ImageView Icon { get; set; }
			public OmletBitmapLoader.CachedBitmap CachedBitmap { get; set; }
			public TextView AppTitle { get; set; }
			ElvoraAppItemFactory _Factory { get; set; }

			public System.Threading.CancellationTokenSource CancellationTokenSource { get; set; }

			public string Key { get; set; }

			public void Initialize(View v, ElvoraAppItemFactory factory) 
			{
				Icon = v.FindViewById<ImageView> (Resource.Id.icon);
				AppTitle = v.FindViewById<TextView> (Resource.Id.app_title);
				_Factory = factory;
			}

			public void Bind(ElvoraAppItem app, int position)
			{
				AppTitle.Text = app.Name;
				// The position doubles as the Id that LoadThumbnail compares to detect reuse.
				Id = position;
			}	
		}
	}
}
