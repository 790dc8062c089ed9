/*
 * Shows one list of apps and lets the user search it, pick an app, pin it or open its options; the
 * list comes from the "source" argument. While the fragment is resumed, the view model is attached
 * and its OnUpdate event refreshes the adapter through DispatchAdapter. Tapping a row or its icon
 * sets "AppKeyForClick" in an Ok result and finishes the host activity. A long press resolves a
 * share link before asking the view model for options. The nested adapter reuses row views through
 * a ViewHolder kept in the view's Tag, loads icons asynchronously, and drops any bitmap that
 * finishes loading after its row has been bound to another position.
 */
using System;
using Vernacular;
using Core.Model;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using Android.Media;
using Android.Support.V4.View;

using Core;

using Android.Graphics;
using Object = Java.Lang.Object;

using System.Threading;
using System.Threading.Tasks;
using Android.Graphics.Drawables;
using Android.Content.PM;

namespace App.Droid
{
	public class AllAppsListFragment : Fragment, AppListViewModel.IAppListOptionsProvider, Core.Html.IContextProvider
	{		
		AppListViewModel _ViewModel;
		ListView _AllAppsListView;
		EditText _SearchBox;
		
		readonly AppListViewModel.AppListDataSource DataSource;
		
		/// <summary>
		/// Request code compared in OnActivityResult. A child activity started with 0 passes its
		/// chosen app key back through this fragment.
		/// </summary>
		const int MORE_INFO = 0;
		
		public AllAppsListFragment()
		{
		}
		
		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			
			// Arguments must already hold "source", as PagerAdapter.GetItem sets it. If Arguments
			// is null, this line throws a NullReferenceException.
			var source = this.Arguments.GetString("source");
			_ViewModel = new AppListViewModel(new ElvoraDroidAppItemFactory(), AppListViewModel.GetSource(source));
		}
		
		public override void OnStart ()
		{
			base.OnStart ();
		}

		public override void OnResume ()
		{
			base.OnResume ();

			// Attach here pairs with Detach in OnPause, so the model only reports updates while
			// the fragment is in the foreground.
			_ViewModel.Attach();
			_ViewModel.OnUpdate += OnAppsUpdated;
		}
		
		public override void OnPause ()
		{
			base.OnPause ();

			_ViewModel.Detach();
			_ViewModel.OnUpdate -= OnAppsUpdated;
		}
		
		public override void OnStop ()
		{
			base.OnStop ();
		}
	 
		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate (Resource.Layout.all_apps_view, null);
			
			_AllAppsListView = view.FindViewById<ListView> (Resource.Id.all_apps_list_view);
			_SearchBox = view.FindViewById<EditText> (Resource.Id.all_apps_search_box);
			
			_SearchBox.Hint = Catalog.GetString("Search apps...", "Helper instructions to inform user what the text entry box at the top is for");
			_SearchBox.TextChanged += SearchTextChanged;
			_AllAppsListView.ItemClick += OnAppListItemClick;
			_AllAppsListView.ItemLongClick += OnAppListItemLongClick;
			_AllAppsListView.FastScrollEnabled = true;
			// The view model itself is the adapter's item list, so a filter or update shows up
			// after the next NotifyDataSetChanged.
			_AllAppsListView.Adapter = new AllAppsListItemAdapter (_ViewModel, _ViewModel.Factory);			

			return view;
		}
		
		/// <summary>
		/// FragmentPagerAdapter calls this when a page becomes the visible one. The view model is
		/// reattached and the rows are redrawn. The null check covers calls made before OnCreate
		/// has built the view model.
		/// </summary>
		public override void SetMenuVisibility (bool menuVisible)
		{
			base.SetMenuVisibility (menuVisible);
			
			if (menuVisible && _ViewModel != null)
			{
				_ViewModel.Attach();
				
				((AllAppsListItemAdapter)_AllAppsListView.Adapter).NotifyDataSetChanged();
			}
		}

		/// <summary>
		/// Invoked on each view model update. The adapter refresh is not run directly but passed to
		/// DispatchAdapter.
		/// </summary>
		void OnAppsUpdated(object sender, EventArgs e)
		{
			new DispatchAdapter().Invoke( () => {
				((AllAppsListItemAdapter)_AllAppsListView.Adapter).NotifyDataSetChanged();
			});			
		}		
		
		void SearchTextChanged (object sender, TextChangedEventArgs e)
		{
			// Every text change replaces the view model's filter with the full box contents.
			_ViewModel.FilterText = _SearchBox.Text;
		}
		
		/// <summary>
		/// Returns the tapped item's ItemId to the calling activity under "AppKeyForClick", then
		/// closes with the hold/fade_out transition.
		/// </summary>
		void OnAppListItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			Intent appKey = new Intent();
			var item = _ViewModel.Items[e.Position];
			appKey.PutExtra ("AppKeyForClick", item.AppItem.ItemId);
			Activity.SetResult (Result.Ok, appKey);

			Activity.OverridePendingTransition (Resource.Animation.hold, Resource.Animation.fade_out);
			Activity.Finish();
		}
		
		/// <summary>
		/// The share-link lookup decides which options are offered. If a link exists and resolves,
		/// that link is used. If it does not resolve, ShareLinkGrant is used instead. If both are
		/// null, no options are shown. If no link exists at all, options open with null.
		/// </summary>
		async void OnAppListItemLongClick (object sender, AdapterView.ItemLongClickEventArgs e)
		{
			var app = _ViewModel.Items [e.Position];

			bool haveShareLink = await ItemUtils.HaveShareLink(app.ItemId);

			if(haveShareLink) {
				var shareLink = await ItemUtils.GetShareLink(app.ItemId);

				if (shareLink != null || app.ShareLinkGrant != null) {
					if (shareLink != null) {
						_ViewModel.ShowAppOptions(this, app, shareLink);	
					} else if (app.ShareLinkGrant != null) {
						_ViewModel.ShowAppOptions(this, app, app.ShareLinkGrant);
					}
				}
			}
			else {
				_ViewModel.ShowAppOptions(this, app, null);
			}
		}

		/// <summary>
		/// Relays a MORE_INFO result. The byte-array key is copied into a new Ok result and the
		/// host activity finishes. Other request codes and non-Ok results are ignored.
		/// </summary>
		public override void OnActivityResult (int requestCode, Result resultCode, Intent data)
		{
			base.OnActivityResult (requestCode, resultCode, data);

			if (requestCode == MORE_INFO) {
				if (resultCode == Result.Ok) {
					byte[] appKey = data.GetByteArrayExtra ("AppKeyForClick");
					Intent appIntent = new Intent ();
					appIntent.PutExtra ("AppKeyForClick", appKey);
					Activity.SetResult (Result.Ok, appIntent);
					Activity.Finish ();
				}
			}
		}
		
		/// <summary>
		/// Builds a plain-text SEND intent whose body has shareLink placed into the localized
		/// "{0}". It records the analytics event and then opens the system chooser titled "Share".
		/// </summary>
		public void ShareLink(string shareLink)
		{
			var sendIntent = new Intent("android.intent.action.SEND");
			sendIntent.SetType("text/plain");
			sendIntent.PutExtra("android.intent.extra.SUBJECT", Catalog.GetString("Get My App"));
			sendIntent.PutExtra("android.intent.extra.TEXT", Catalog.Format(Catalog.GetString("Get My App: {0}", "{0} is a URL to get my app"), shareLink));
			GA.TrackEvent(GA.Category.AppExplorer, GA.Action.AppExplorer_ShareApp_Dialog_SelectShare);
			Activity.StartActivity(Intent.CreateChooser(sendIntent, Catalog.GetString("Share")));
		}
		
		private class AllAppsListItemAdapter : ViewModelListAdapter<ElvoraAppItem>
		{
			ElvoraAppItemFactory _Factory;
			
			public AllAppsListItemAdapter (ViewModelList<ElvoraAppItem> items, ElvoraAppItemFactory factory) : base(items)
			{
				_Factory = factory;
			}

			/// <summary>
			/// A new row is inflated together with its holder. A reused row first has its icon
			/// cleared and its cached bitmap reference released, so the previous app's icon neither
			/// shows nor leaks. Bind sets Id to the position. LoadThumbnail is started but not
			/// awaited, so GetView returns before the icon arrives.
			/// </summary>
			public override View GetView (int position, View convertView, ViewGroup parent)
			{
				View view = convertView;
				ViewHolder holder;
				ElvoraAppItem app = Items[position];
				
				if (view == null)
				{
					view = ((Activity)parent.Context).LayoutInflater.Inflate (Resource.Layout.all_apps_row_view, null);
					
					holder = new ViewHolder ((Activity)parent.Context);
					holder.Initialize (view, _Factory);

					view.Tag = holder;
				} else {
					holder = (ViewHolder)view.Tag;
					holder.Icon.SetImageBitmap(null);

					if (holder.CachedBitmap != null)
					{
						holder.CachedBitmap.ReleaseReference();
						holder.CachedBitmap = null;
					}
					holder.CancellationTokenSource = new CancellationTokenSource();
				}
				holder.Key = "missing";

				holder.CancellationTokenSource = new CancellationTokenSource();
				holder.Bind (app, position);

				LoadThumbnail(view, app, holder);
				return view;
			}
			
			/// <summary>
			/// Icon size is the ImageView width. Before layout that width is 0, so 120 dip
			/// converted to pixels is used instead. Intent-drawer items use their own drawable.
			/// Bundled apps load from an asset named by IconBlobLinkString. Other apps with a
			/// non-empty IconBlobLinkString load by ThumbnailHash. Any exception, cancellation
			/// included, is only written to the console.
			/// </summary>
			async Task LoadThumbnail(View view, ElvoraAppItem app, ViewHolder holder)
			{
				var id = holder.Id;
				if (id != ((ViewHolder)view.Tag).Id)
					return;
				
				var size = holder.Icon.Width;
				if (size == 0)
					size = PlatformUtils.ConvertDipToPix(120);
				
				try
				{

					if ((app as OmletIntentDrawerAppItem) != null)
					{
						holder.Icon.SetImageDrawable((app as OmletIntentDrawerAppItem).DrawableIcon);

					} else if (app.IsBundled) {
						var result = await OmletBitmapLoader.GetAppIconAssetBitmapAsync (view.Context, app.IconBlobLinkString, size, holder.CancellationTokenSource.Token);
						// After the await the row may have been rebound to another position. In
						// that case the loaded bitmap's reference is released and it is never
						// shown.
						if (id != ((ViewHolder)view.Tag).Id)
						{
							result.ReleaseReference();
							return;
						}	
						
						// The new bitmap is cached and displayed before the old one is released,
						// so the ImageView never holds a released bitmap.
						var toRelease = holder.CachedBitmap;
						holder.CachedBitmap = result;
						holder.Icon.SetImageBitmap (result.Bitmap);
							
						if(toRelease != null) {
							toRelease.ReleaseReference ();
						}
					} 
					else if (!string.IsNullOrEmpty(app.IconBlobLinkString))
					{
						var result = await OmletBitmapLoader.GetAppIconBitmapAsync (view.Context, app.ThumbnailHash, size, holder.CancellationTokenSource.Token);
						if (id != ((ViewHolder)view.Tag).Id)
						{
							result.ReleaseReference();
							return;
						}	

						var toRelease = holder.CachedBitmap;
						holder.CachedBitmap = result;
						holder.Icon.SetImageBitmap (result.Bitmap);

						if(toRelease != null) {
							toRelease.ReleaseReference();
						}
					}
				}
				catch (Exception e)
				{
					Console.WriteLine ("Exception: {0}", e);
				}
			}

			/// <summary>
			/// Derives from Java.Lang.Object so it can be stored in View.Tag. The activity is held
			/// only weakly, so a reused row does not keep a finished activity alive.
			/// </summary>
			class ViewHolder : Java.Lang.Object
			{
				readonly SafeWeakReference parentControllerReference;
				private byte[] _AppDatabaseId;
				
				public ViewHolder (Activity parent)
				{
					parentControllerReference = new SafeWeakReference(parent);
				}
				
				Activity parentController
				{
					// Yields null once the activity has been collected.
					get { return parentControllerReference == null || !parentControllerReference.IsAlive ? null : parentControllerReference.Target as Activity; }
				}

				public long Id { get; set; }				
				public ImageView Icon { get; set; }
				public ImageView HeartIcon { get; set; }
				public OmletBitmapLoader.CachedBitmap CachedBitmap { get; set; }
				
				public TextView AppTitle { get; set; }
				public TextView AppPublisher { get; set; }
				public TextView AppRating { get; set; }
				public Button AppPinned { get; set; }
				private ElvoraAppItemFactory _Factory {get; set;}

				public CancellationTokenSource CancellationTokenSource { get; set; }

				public bool IsPinned { get; set; }
				public bool IsLiked { get; set; }
				public string Key { get; set; }

				/// <summary>
				/// Each handler is removed before it is added, so a holder never ends up with more
				/// than one subscription per click event.
				/// </summary>
				public void Initialize (View v, ElvoraAppItemFactory factory)
				{
					Icon = v.FindViewById<ImageView> (Resource.Id.app_icon);
					AppTitle = v.FindViewById<TextView> (Resource.Id.app_drawer_title);
					AppPublisher = v.FindViewById<TextView> (Resource.Id.app_drawer_publisher_subtitle);
					AppPinned = v.FindViewById<Button> (Resource.Id.app_drawer_pin);
					AppRating = v.FindViewById<TextView> (Resource.Id.app_drawer_rating);

					AppPinned.Click -= HandleAppPinClick;
					AppPinned.Click += HandleAppPinClick;
					Icon.Click -= HandleAppIconClick;
					Icon.Click += HandleAppIconClick;

					IsLiked = true;

					_Factory = factory;
				}
				
				/// <summary>
				/// Reads the stored AppItem under the storage lock to get the current pin state.
				/// The Id set here is the value LoadThumbnail compares against to detect stale
				/// loads.
				/// </summary>
				public void Bind (ElvoraAppItem app, int position)
				{
					_AppDatabaseId = app.AppItem.ItemId;
					var entity = Core.App.Shared.Storage.Locked(sc => sc.GetObjectByKey<AppItem>(_AppDatabaseId));
					AppTitle.Text = app.Name;

					AppPublisher.Text = "missing";
					AppPublisher.Text = string.Empty;
					
					Id = position;
					IsPinned = entity.Pinned;
					AdjustPinButtonState(IsPinned);
				}
				
				private string LikeString (int numLikes)
				{
					// Picks the singular or plural localized form for numLikes and then inserts
					// the number. For example, 1 gives "1 like" and 3 gives "3 likes".
					return string.Format (Catalog.GetPluralString ("{0} like", "{0} likes", numLikes, "The number of people that have pressed the heart on an app to say that they like it"), numLikes);
				}
				
				private void AdjustPinButtonState (bool pinned)
				{
					if (pinned) {
						AppPinned.SetBackgroundResource (Resource.Drawable.pin_selected);
					} else {
						AppPinned.SetBackgroundResource (Resource.Drawable.pin_unselected);
					}
				}
				
				/// <summary>
				/// The pin state is read fresh from storage rather than from IsPinned. The stored
				/// state is then flipped and the button image is set to match.
				/// </summary>
				private void HandleAppPinClick (object sender, EventArgs e)
				{
					var entity = Core.App.Shared.Storage.Locked(sc => sc.GetObjectByKey<AppItem>(_AppDatabaseId));
					
					if (entity.Pinned) {
						AppItemUtils.UnpinApp (entity);
						AppPinned.SetBackgroundResource (Resource.Drawable.pin_unselected);
					} else {
						AppItemUtils.PinApp (entity);
						AppPinned.SetBackgroundResource (Resource.Drawable.pin_selected);
					}
					
					IsPinned = !IsPinned;

				}

				/// <summary>
				/// Same result as a row tap, but the item is looked up by the stored database id
				/// and the weakly held activity is used.
				/// </summary>
				void HandleAppIconClick (object sender, EventArgs e)
				{
					Intent appKey = new Intent ();
					ElvoraAppItem app = ElvoraDroidAppItemFactory.GetAppItem(_AppDatabaseId);

					appKey.PutExtra ("AppKeyForClick", app.AppItem.ItemId);
					parentController.SetResult (Result.Ok, appKey);

					parentController.OverridePendingTransition (Resource.Animation.hold, Resource.Animation.fade_out);
					parentController.Finish ();
				}
				
				private void HandleHeartIconClick (object sender, EventArgs e)
				{
					AdjustLikedState (!IsLiked);
				}
				
				private void AdjustLikedState (bool newState)
				{
					IsLiked = newState;
									
					if (newState)
					{
						HeartIcon.SetImageResource (Resource.Drawable.Heart);
					}
					else
					{
						HeartIcon.SetImageResource (Resource.Drawable.heart_outline);
					}
				}
			}
		}
	}
}
