/*
 * Shows a sticker tray: a horizontal strip of categories above a paged grid of stickers, with each
 * page a GridView. CategorySelected is the hub for choosing a category. It cancels the previous
 * load token, records the choice in the saved state, and passes it through LoadContent to
 * DisplayStickers, which builds a new StickerPackAdapter and swaps it into the ViewPager on the
 * dispatcher. A global layout listener sizes the grid from the screen on the first pass and after
 * each orientation change; those sizes feed StickersPerPage, which the pager adapter uses to slice
 * stickers into pages. Tapping a sticker either hands it to the host activity or sends it to the
 * current feed. Long presses delete stickers or whole packs, and OnActivityResult finishes the
 * picker, share and create flows started here.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using DK.Ostebaronen.Droid.ViewPagerIndicator;
using Gartevia;
using Xamarin.Media;
using AdapterView = Android.Widget.AdapterView;
using Color = Android.Graphics.Color;
using IntentCompat = Android.Support.V4.Content.IntentCompat;
using Math = System.Math;
using View = Android.Views.View;

using Core;
using Core.App;
using Core.Html;
using Core.Model;

namespace App.Droid
{
	public partial class StickersFragment
		: ViewModelFragment
		, StickerTrayViewModel.IStickerCategoryOptionsProvider
		, IContextProvider
	{
		/// <summary>
		/// Request codes passed to StartActivityForResult and matched in OnActivityResult; each
		/// needs its own value so the switch routes every result to the right branch.
		/// </summary>
		const int _RequestStickerStore = 4;
		const int _RequestMakeSticker = 3;
		const int _RequestPickPictureForCustomSticker = 6;
		const int _RequestEditCustomPack = 2;
		/// <summary>
		/// Not a request code: it is compared with the PredecessorType argument, and a match makes
		/// resizeStickerLayout shrink the side used as the grid width to 70%.
		/// </summary>
		const int _PredecessorTablet = 1;
		const int _RequestShareStickers = 7;
		const int _RequestCreatePackFromTray = 9;

		/// <summary>
		/// Starts as FIRST so the first global layout pass always resizes and selects a category,
		/// whatever the orientation.
		/// </summary>
		SCREEN_STATE _screenState = SCREEN_STATE.FIRST;
		ViewPager _StickerSheetViewPager;
		CirclePageIndicator _StickerSheetPagerIndicator;
		StickerPackAdapter _StickerPackAdapter;
		ImageButton _StickerOptionsButton;

		RecyclerView _CategoriesList;
		RecyclerView.LayoutManager _CategoriesLayoutManager;
		StickerTrayViewModel _ViewModel;
		CategoriesAdapter _CategoriesAdapter;
		GlobalLayoutListener layoutListener;

		public StickerSelectedListener mListener;

		float _StickerPagerHeight;
		/// <summary>
		/// -1 means no page to restore; otherwise it is a sticker index divided by StickersPerPage
		/// to get the pager page, e.g. 20 with 8 per page gives page 2.
		/// </summary>
		int _ResumeStickerPage = -1;

		long _FeedId;
		int _Predecessor;
		int _Mode;
		const int NotLoaded = int.MinValue;
		bool _ShowCustomStickers;
		bool _LoadedStickers;
		/// <summary>
		/// Replaced on every CategorySelected call; its token goes to the pager and grid adapters
		/// so work for a previous category can be cancelled.
		/// </summary>
		CancellationTokenSource CancelTokenSource;

		bool _NeedsInitialLoad = true;

		/// <summary>
		/// Serialized as JSON into the bundle under ExtraStickerState and read back in OnCreate.
		/// Category ids used with it: -1 ignored, -2 recent, -3 custom, -4 store.
		/// </summary>
		[DataContract]
		public class StickersFragmentState
		{
			[DataMember]
			public long CurrentCategoryId { get; set; }

			[DataMember]
			public int CurrentCategoryPosition { get; set; }

			[DataMember]
			public long CurrentStickerPage { get; set; }

			/// <summary>
			/// Set when a category is chosen by key; used to reopen that pack after relayout, to
			/// share it, and to show its options.
			/// </summary>
			[DataMember]
			public byte[] PackToEditShareKey { get; set; } 
		}
		StickersFragmentState _State;
		const string ExtraCategoryState = "CategoryState";
		const string ExtraStickerPack = "StickerPack";
		const string ExtraStickerState = "StickerPage";
		const string ExtraStoreSelected = "StoreSelected";

		/// <summary>
		/// Filled by resizeStickerLayout from the root view size each time it runs.
		/// </summary>
		public bool InPortraitOrientation = false;
		public float ScreenDimenLarge;
		public float ScreenDimenSmall;

		/// <summary>
		/// Cached by StickerEdge on first read so the dimension resource is looked up once.
		/// </summary>
		int? _StickerEdge; 
		public int NumberOfColumns;
		/// <summary>
		/// Stays 2 unless the mode is edit-photo, where resizeStickerLayout derives it from the
		/// available height.
		/// </summary>
		public int NumberOfRows = 2;
		public int NumCatCols = -1;
		public int CategoryWidth = 64;

		public FrameLayout PrevSelected;
		public bool HasSelectedAlready;

		public long FeedId { get { return _FeedId; } }
		public const int ModeEditPhoto = 1;

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			// A saved bundle restores the JSON state; a fresh start opens the recent category (-2)
			// at strip position 0.
			if (savedInstanceState != null) {
				this._State = JsonUtils.DeserializeObject<StickersFragmentState>(savedInstanceState.GetString(ExtraStickerState));
			} else {
				this._State = new StickersFragmentState(){CurrentCategoryId = -2, CurrentCategoryPosition = 0};
			}

			// A missing argument reads as 0, so anything but 1 gives the Chattable tray.
			int collectionType = Arguments.GetInt("CollectionType");
			var type = collectionType == 1 ? StickerTrayViewModel.StickerType.Placeable : StickerTrayViewModel.StickerType.Chattable;
			_ViewModel = new StickerTrayViewModel (type);

			// Only the value 1 turns the flag on; OnResume then opens the custom sticker category
			// once and clears the flag.
			int showCustomStickers = Arguments.GetInt("ShowCustomStickers");
			if (showCustomStickers == 1) {
				_ShowCustomStickers = true;
			}
			_FeedId = Arguments.GetLong ("feedId", 0);
			_Predecessor = Arguments.GetInt ("PredecessorType");
			_Mode = Arguments.GetInt ("Mode");

			CancelTokenSource = new CancellationTokenSource ();

			int screenHeight = Resources.GetDimensionPixelSize(Resource.Dimension.MakeStickerNewPicSize);
			int headerHeight = Resources.GetDimensionPixelSize(Resource.Dimension.StickerHeaderHeight);
			int categoryHeight = Resources.GetDimensionPixelSize(Resource.Dimension.StickerCategoriesHeight);
			int statusBarHeight = Resources.GetDimensionPixelSize(Resource.Dimension.StatusBarHeight);


			// Pager height is the screen size dimension minus two headers, the status bar and the
			// category strip, e.g. 800 - 2*48 - 24 - 64 = 616.
			_StickerPagerHeight = (float) (screenHeight - (2 * headerHeight) - statusBarHeight - categoryHeight);

		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate (Resource.Layout.fragment_stickers, container, false);

			// The listener fires on every layout pass but does its work only on the first pass or
			// when the orientation differs from the stored one (the XOR below).
			if(view.ViewTreeObserver.IsAlive) {
				layoutListener = new GlobalLayoutListener(() =>
					{
						// Layout can still run after the fragment is detached, and the orientation
						// check needs the activity.
						if(this.Activity == null) return;

						bool orientation = isPortrait();
						bool currentOrientation = _screenState == SCREEN_STATE.PORTRAIT;
						if( _screenState ==  SCREEN_STATE.FIRST || orientation ^ currentOrientation) {
							// Resize the sticker pack
							resizeStickerLayout();
							// A pack opened by key is re-read from storage first; if it has been
							// deleted meanwhile, the tray falls back to the recent category.
							if(this._State.PackToEditShareKey == null) {
								this.CategorySelected(_State.CurrentCategoryId);
							} else {
								// If we are looking at custom pack make sure it hasn't been deleted
								var myCustomPack = Core.App.Shared.Storage.Locked(sc => sc.GetObjectByKey<StickerItem>((byte[])this._State.PackToEditShareKey));
								if(myCustomPack != null) {
									this.CategorySelected(_State.CurrentCategoryId, this._State.PackToEditShareKey);
								} else {
									this.CategorySelected(-2);
								}
							}

							// CategorySelected replaces the pager adapter, so the indicator is
							// bound again to pick up the new page count.
							_StickerSheetPagerIndicator.SetViewPager(_StickerSheetViewPager);
							if (_ResumeStickerPage != -1) {
								_StickerSheetViewPager.CurrentItem = (_ResumeStickerPage / StickersPerPage);
							}
						}

						// Remembering the orientation makes later layout passes skip the resize
						// until the device rotates.
						_screenState = (orientation == true) ? SCREEN_STATE.PORTRAIT : SCREEN_STATE.LANDSCAPE;
					});
				view.ViewTreeObserver.AddOnGlobalLayoutListener(this.layoutListener);
			}

			// Styles the page dots; visibility is managed later from the page count.
			_StickerSheetPagerIndicator = view.FindViewById<CirclePageIndicator>(Resource.Id.sticker_sheet_pager_indicator);
			_StickerSheetPagerIndicator.PageColor = Color.Black;
			_StickerSheetPagerIndicator.FillColor = Color.Gray;
			_StickerSheetPagerIndicator.StrokeWidth = 0f;

			var context = this.Activity;
			_StickerSheetViewPager = (ViewPager)view.FindViewById(Resource.Id.sticker_sheet_pager);
			// Placeholder adapter with no stickers: its per-page count stays -1, so Count returns
			// 0 until a category is loaded.
			_StickerSheetViewPager.Adapter = new StickerPackAdapter(null, this, null, 0, this.CancelTokenSource.Token);
			_CategoriesList = view.FindViewById<RecyclerView>(Resource.Id.sticker_categories_scroller);
			_CategoriesLayoutManager = new LinearLayoutManager(context, LinearLayoutManager.Horizontal, false);
			_CategoriesList.SetLayoutManager(_CategoriesLayoutManager);
			// The view model is registered before the category adapter is built on its
			// StickerCategories collection.
			RegisterViewModel(_ViewModel);
			// The saved category id is passed in so that category is highlighted when its item is
			// bound.
			_CategoriesAdapter = new CategoriesAdapter(context, _ViewModel, _State.CurrentCategoryId);
			_CategoriesAdapter.ItemClick += OnCategoryClick;
			_CategoriesAdapter.ItemLongClick += OnCategoryLongClick;
			_CategoriesList.SetAdapter(_CategoriesAdapter);
			_StickerOptionsButton = (ImageButton)view.FindViewById(Resource.Id.sticker_options_top);
	
			return view;
		}

		/// <summary>
		/// Must run before StickersPerPage is meaningful, since it sets NumberOfColumns and, in
		/// edit-photo mode, NumberOfRows.
		/// </summary>
		void resizeStickerLayout()
		{
			ScreenDimenLarge = System.Math.Max (this.View.RootView.Width, this.View.RootView.Height);
			ScreenDimenSmall = System.Math.Min (this.View.RootView.Width, this.View.RootView.Height);

			float height, width;
			// The short side is the width in portrait and the long side in landscape; on a tablet
			// predecessor that width side is cut to 70% first.
			if (isPortrait ()) {
				if(_Predecessor == _PredecessorTablet) {
					ScreenDimenSmall *= 0.7f;
				}
				width = ScreenDimenSmall;
				height = ScreenDimenLarge;
				InPortraitOrientation = true;
			} else {
				if(_Predecessor == _PredecessorTablet) {
					ScreenDimenLarge *= 0.7f;
				}
				width = ScreenDimenLarge;
				height = ScreenDimenSmall;
				InPortraitOrientation = false;
			}

			// Column count is width/edge plus one, floored: width 1080 and edge 200 give 5.4 + 1 =
			// 6.4, so 6 columns. In edit-photo mode rows are (height minus category strip)/edge
			// floored plus one: (1920 - 160)/200 = 8.8, so 9 rows.
			float dividableHeight = height - this.Resources.GetDimension(Resource.Dimension.StickerCategoriesHeight);
			float columns = ((float)width / StickerEdge) + 1;
			float rows = ((float) dividableHeight / StickerEdge);
			NumberOfColumns = (int)Math.Floor((double)columns);
			if (_Mode == ModeEditPhoto) {
				NumberOfRows = (int)Math.Floor((double)rows) + 1;
			}
		}

		public override void OnViewCreated (View view, Bundle savedInstanceState)
		{
			base.OnViewCreated (view, savedInstanceState);
			// At this point in the lifecycle the fragment is not yet resumed, so CategorySelected
			// only renews the cancellation token and returns; content arrives from the layout
			// listener or the update handler.
			this.CategorySelected (_State.CurrentCategoryId);
			_StickerSheetPagerIndicator.SetViewPager(_StickerSheetViewPager);
			_StickerSheetPagerIndicator.Visibility = _StickerSheetViewPager.Adapter.Count <= 1 ? ViewStates.Gone : ViewStates.Visible;
			// Keeps two pages on each side of the current one alive so nearby pages do not reload
			// their thumbnails.
			_StickerSheetViewPager.OffscreenPageLimit = 2;
		}

		public override void OnPause ()
		{
			base.OnPause ();
			// Paired with the subscriptions in OnResume so each pause/resume cycle adds and
			// removes exactly one handler.
			_ViewModel.StickerCategories.OnUpdate -= OnStickersUpdated;
			_StickerOptionsButton.Click -= OnStickerOptionsClicked;

		}

		public override void OnResume ()
		{
			base.OnResume ();
			_StickerOptionsButton.Click += OnStickerOptionsClicked;
			this._ViewModel.StickerCategories.OnUpdate += OnStickersUpdated;
			// Same page restore as in the layout listener, for returning from another activity
			// without a relayout.
			if (_ResumeStickerPage != -1) {
				_StickerSheetViewPager.CurrentItem = (_ResumeStickerPage / StickersPerPage);
			}
			if (_ShowCustomStickers) {
				_ShowCustomStickers = false;
				OpenCustomStickerPicker();
			}
		}

		#region Event Handlers


		public override void OnAttach (Activity activity)
		{
			base.OnAttach(activity);
			try {
				// The host activity must implement StickerSelectedListener; edit-photo taps are
				// delivered through it.
				this.mListener = ((StickerSelectedListener)activity);
			} catch (Java.Lang.ClassCastException) {
				throw new Java.Lang.ClassCastException ("FeedActivity must implement StickerSelectedListener");
			}
		}

		public override void OnSaveInstanceState (Bundle outState)
		{
			base.OnSaveInstanceState (outState);
			// Copies the strip's current selection in just before serializing, so the restore can
			// scroll back to it.
			this._State.CurrentCategoryPosition = _CategoriesAdapter.SelectedPosition;

			outState.PutString (ExtraStickerState, JsonUtils.SerializeObject(this._State));
		}

		public override void OnDestroyView ()
		{
			if (View != null && this.layoutListener != null) {
				// The removal method was renamed at JellyBean, so the SDK level picks which name
				// to call.
				if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.JellyBean) {
					View.ViewTreeObserver.RemoveOnGlobalLayoutListener (this.layoutListener);
				} else {
					View.ViewTreeObserver.RemoveGlobalOnLayoutListener (this.layoutListener);
				}
			}
			base.OnDestroyView ();
		}

		#endregion

		public void OnStickerOptionsClicked(Object sender, EventArgs e){
			var titleStore = Vernacular.Catalog.GetString("Sticker Store");
			var titleCreatePack = Vernacular.Catalog.GetString("Create Custom Pack");

			var options = new String[]{ titleStore, titleCreatePack };
			// The dialog result is an index into options, mapped back to a title to choose the
			// action; a cancelled dialog does nothing.
			var task = PlatformTasks.OptionsSelection(this, Vernacular.Catalog.GetString("Sticker Options"), options);
			ExceptionSupport.IgnoreExceptions(task.ContinueWith(t => {
				if(t.IsCanceled) return;
				var s = options[t.Result];
				if(s == titleStore) {
					this.LaunchStickerStore();
				} else if (s == titleCreatePack) {
					this.LaunchCustomPackCreator();
				}
			}), true);
		}

		/// <summary>
		/// The first update after loading restores the strip: position 0 opens recent, any other
		/// position only scrolls the strip there. Later updates reload the current category, by key
		/// if one is stored, so the grid reflects additions and deletions.
		/// </summary>
		void OnStickersUpdated(object sender, EventArgs e) {
			if (!_LoadedStickers) {

				_LoadedStickers = true;

				if(_State.CurrentCategoryPosition == 0) {
					this.CategorySelected(-2);
				} else {
					this._CategoriesList.ScrollToPosition(this._State.CurrentCategoryPosition);
				}

			} else if(this._State.PackToEditShareKey != null) {
				this.CategorySelected(_State.CurrentCategoryId, this._State.PackToEditShareKey);
			} else {
				this.CategorySelected(_State.CurrentCategoryId);
			}
		}


		public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			// Store and edit results need no handling; codes not listed here go to the base class.
			switch(requestCode) {
			case _RequestStickerStore:
				break;
			case _RequestPickPictureForCustomSticker:
				if (resultCode == Result.Ok) {
					// create custom sticker activity
					ExceptionSupport.IgnoreExceptions(data.GetMediaFileExtraAsync(this.GetContext()).ContinueWith( t => {
							if(t.IsCanceled || t.IsFaulted) return;

						App.Editor.MakeStickerActivity.StartLocalPicEditorActivity(this, t.Result.Path, _RequestMakeSticker);
						}, TaskScheduler.FromCurrentSynchronizationContext()), true);


				}
				break;
			case _RequestShareStickers:
					if (resultCode == Result.Ok) {
						// The chosen feed comes from the returned content URI, and the pack sent
						// is the one under PackToEditShareKey.
						var context = AppPipelineProvider.Instance.CreateStorageContext();
						var toFeedId = OSMContentProvider.FeedForUri(context, data.Data).Id;
						var customPack = Core.App.Shared.Storage.Locked(sc => sc.GetObjectByKey<StickerItem>(this._State.PackToEditShareKey));
						var sendable = Sendable<ICustomPackObj>.Create(customPack);
						sendable.SendToFeedAsync(toFeedId); 
					}

					break;
			case _RequestCreatePackFromTray:
				// The confirmation shows only when the creator returned OK with data.
				if(resultCode == Result.Ok && data != null) {
					PlatformTasks.AlertDialog(this, Vernacular.Catalog.GetString("Custom Pack Created"), Vernacular.Catalog.GetString("Your custom sticker pack has been added to the sticker tray!"));
				}
					break;
			case _RequestEditCustomPack:
					break;
			default:
				base.OnActivityResult (requestCode, resultCode, data);
				break;
			}
		}

		public void LaunchStickerStore()
		{
			Intent intent = new Intent(this.Activity, typeof(StickerStoreActivity));
			// Tells the store which tray opened it: edit-photo or the drawer.
			if (this._Mode == ModeEditPhoto) {
				intent.PutExtra("StickerStoreMode", "EditPhoto");
			} else {
				intent.PutExtra("StickerStoreMode", "Drawer");
			}
			StartActivityForResult(intent, _RequestStickerStore);
		}

		public void LaunchCustomPackCreator()
		{
			Intent intent = new Intent(this.Activity, typeof(StickerPackContentActivity));
			// Both extras put the content activity into create mode started from this tray; its
			// result comes back under _RequestCreatePackFromTray.
			intent.PutExtra("StickerPackSelectionMode", "CustomPackCreateMode");
			intent.PutExtra("CreatePackFromTray", "CreatePackFromTray");
			StartActivityForResult(intent, _RequestCreatePackFromTray);
		}

		public void OpenCustomStickerPicker()
		{
			// -3 is the custom sticker category, loaded with the make-sticker entry placed first.
			this.CategorySelected(-3);
		}
			
		#region Stickers

		public int CategoryWidthDp {
			get { return PlatformUtils.ConvertPixToDip (CategoryWidth); }
		}

		/// <summary>
		/// GetDimension returns pixels as a float, truncated here to a whole edge length.
		/// </summary>
		public int StickerEdge {
			get {
				if (!_StickerEdge.HasValue) {
					_StickerEdge = (int)Resources.GetDimension(Resource.Dimension.StickerWidth);
				} 

				return _StickerEdge.Value;
			}
		}

		public int StatusBarHeight {
			get {
				int height = 0;
				// Looks up the platform's status bar dimension by name; if it is absent the id is
				// 0 and the height stays 0. The result is in dip.
				int resourceId = Android.App.Application.Context.Resources.GetIdentifier (
					                 "status_bar_height", "dimen", "android");

				if (resourceId > 0) {
					height = Android.App.Application.Context.Resources.GetDimensionPixelSize (resourceId);
				}

				return PlatformUtils.ConvertPixToDip(height);
			}
		}

		public int StickersPerPage {
			get {
				// Before resizeStickerLayout runs NumberOfColumns is 0, so the product is 0 and 8
				// is returned to keep the page math from dividing by zero. With 6 columns and 2
				// rows it is 12.
				int ret = NumberOfColumns * NumberOfRows;
				if (ret == 0) {
					Console.WriteLine ("WARNING: wanted 0 stickers per page!");
					return 8;
				}
				return ret;
			}
		}

		private bool isPortrait() {
			// Both portrait and reverse portrait count as portrait.
			return PlatformUtils.GetScreenOrientation(this.Activity) == ScreenOrientation.Portrait ||
					PlatformUtils.GetScreenOrientation(this.Activity) == ScreenOrientation.ReversePortrait;
		}

		public void CategorySelected(long categoryId, byte[] categoryKey = null)
		{
			// The previous token is cancelled before any early return, so loads for the old
			// category stop even if nothing new is loaded.
			CancelTokenSource.Cancel ();
			CancelTokenSource = new CancellationTokenSource ();
			var cToken = CancelTokenSource.Token;

			// Selection is applied only while the fragment is added and resumed; earlier calls
			// just renew the token.
			if (!this.IsAdded || !this.IsResumed) {
				return;
			}
			// -4 opens the store without becoming the current category, so the previous choice
			// survives returning from the store. -1 is recorded but loads nothing.
			if (categoryId != -4) {
				this._State.CurrentCategoryId = categoryId;
			}
			if (categoryId == -1) {
				return;
			} else if(categoryId == -4) {
				this.LaunchStickerStore();
			} else if(categoryId == -3) {
				// Custom stickers get the make-sticker tile prepended through
				// CustomStickerAdditions.
				this.LoadContent (StickerUtils.ItemKeyCustomStickers, cToken, this.CustomStickerAdditions());
			} else if(categoryId == -2) {
				this.LoadContent (StickerUtils.ItemKeyRecentStickers, cToken);				
			} else if(categoryKey != null) {
				// Loading by key also stores the key so relayout and the pack's options can find
				// the pack again.
				this.LoadContent (categoryKey, cToken);
				this._State.PackToEditShareKey = categoryKey;
			} else {
				this.LoadContent (categoryId, cToken);
			}
		}

		public void LoadContent(long chattableId, CancellationToken cToken)
		{
			// Loading by id passes no pack key, so DisplayStickers labels these stickers "other".
			var images = this._ViewModel.StickersForCategory(chattableId);
			this.DisplayStickers(null, images, cToken);
		}

		public void LoadContent(byte[] packKey, CancellationToken cToken, List<LDSticker> additions = null)
		{
			bool makeSticker = this._Mode == ModeEditPhoto ? true : false;
			// In edit-photo mode the view model is asked for the make-sticker variant of the pack.
			var images = this._ViewModel.StickersForCategory (packKey, makeSticker);
			if (additions != null) {
				// The additions list comes first, so its entries (the make-sticker tile) take the
				// first grid positions.
				additions.AddRange (images);
				images = additions.ToArray ();
			}
			this.DisplayStickers(packKey, images, cToken);
		}

		void DisplayStickers(byte[] packKey, LDSticker[] images, CancellationToken cToken)
		{

			
			List<StickerItemParameters> stickers = new List<StickerItemParameters>(images.Length);

			for (var i = 0; i < images.Length; i++) {
				stickers.Add(new StickerItemParameters(images[i]));
			}

			string type;
			// The type string goes to each StickerView; long press lets only "custom" and "recent"
			// stickers be deleted.
			if (CommonUtils.ByteArraysEqual (packKey, StickerUtils.ItemKeyCustomStickers))
				type = "custom";
			else if (CommonUtils.ByteArraysEqual (packKey, StickerUtils.ItemKeyRecentStickers))
				type = "recent";
			else
				type = "other";

			// The current NumberOfRows is passed in; the adapter derives its columns as
			// StickersPerPage divided by rows.
			var packAdapter = new StickerPackAdapter(stickers, this, type, this.NumberOfRows, cToken);
			_StickerPackAdapter = packAdapter;


			// The adapter swap runs through the dispatcher and is skipped once the fragment is
			// detached, so no detached views are touched.
			new DispatchAdapter().Invoke(() => {
				if (IsDetached) {
					return;
				}
					
				_StickerSheetViewPager.Adapter = packAdapter;
				// The pager indicator should be hidden if there is only one page of stickers.
				_StickerSheetPagerIndicator.Visibility = packAdapter.Count <= 1 ? ViewStates.Gone : ViewStates.Visible;
			});
		}
			
		#endregion

		#region Actions

		public void ShareLink(string shareLink) {
			// Plain text share through the system chooser, with the link put into the localized
			// message.
			var shareIntent = new Intent(Intent.ActionSend);
			shareIntent.SetType("text/plain");
			shareIntent.PutExtra(Intent.ExtraSubject, Vernacular.Catalog.GetString("Get My Sticker Pack"));
			shareIntent.PutExtra(Intent.ExtraText, Vernacular.Catalog.Format(Vernacular.Catalog.GetString("Get My Sticker Pack: {0}", "{0} is a URL to get my Sticker Pack"), shareLink));
			GA.TrackEvent (GA.Category.FeedView, GA.Action.FeedStickerPackSharedPlayground, null, null);
			this.Activity.StartActivity(Intent.CreateChooser(shareIntent, Vernacular.Catalog.GetString("Share")));
		}

		/// <summary>
		/// Any exception thrown while starting the edit activity is shown to the user as an alert
		/// instead of escaping the async void.
		/// </summary>
		public async void EditPack(byte[] packKey) {
			try {
				var icIntent = new Intent (this.Activity, typeof(StickerPackContentActivity));
				icIntent.PutExtra ("KeyForEditCustomPack", packKey);
				this.StartActivityForResult (icIntent, _RequestEditCustomPack);
			} catch (Exception) {
				await PlatformTasks.AlertDialog (this, Vernacular.Catalog.GetString("Oops!"), 
					Vernacular.Catalog.GetString("There was a problem editing the sticker pack"));
			
			}
		}
		/// <summary>
		/// Used after a pack is deleted: resets the state and strip highlight to the recent
		/// category at position 0, then loads it.
		/// </summary>
		public void RecalculateCategoryState() {
			this._State.CurrentCategoryPosition = 0;
			this._State.CurrentCategoryId = -2;
			this._CategoriesAdapter.SelectedPosition = this._State.CurrentCategoryPosition;
			this.CategorySelected (-2);
		}
		#endregion


		public List<LDSticker> CustomStickerAdditions() {
			// A one-item list holding the view model's make-sticker entry; LoadContent appends the
			// pack's stickers after it.
			var customStickerMaker = new List< LDSticker>(1);
			customStickerMaker.Add (this._ViewModel.CustomStickerMaker);
			return customStickerMaker;
		}

		#region Helpers

		void OnCategoryClick(object sender, CategoriesAdapter.ItemEventArgs e) {
			// The tapped position is saved for state saving and for scrolling back to it later.
			this._State.CurrentCategoryPosition = e.Position;
			this.CategorySelected (e.Item.CategoryId, e.Item.CategoryKey);
		}
			
		/// <summary>
		/// Only categories the view model treats as sticker packs can be deleted. The item is read
		/// under a lock on storage, the user confirms, and then custom packs are removed through
		/// StickerUtils and others through OmletItemUtils. Afterward the tray resets to recent.
		/// Exceptions, including a cancelled dialog, are swallowed.
		/// </summary>
		async void OnCategoryLongClick(object sender, CategoriesAdapter.ItemEventArgs e) {
			var id = e.Item.CategoryId;
			if (this._ViewModel.IsStickerPack (id)) {
		
				StickerItem stickerItem;
				lock (Core.App.Shared.Storage) {
					stickerItem = Core.App.Shared.Storage.GetObjectByKey<StickerItem>((byte[]) e.Item.CategoryKey);
				}
				if (stickerItem != null) 
				{
					try {	
						var shouldDelete = await PlatformTasks.ConfirmationDialog(this, Vernacular.Catalog.GetString ("Delete Sticker Pack"), Vernacular.Catalog.GetString("Do you want to delete this sticker pack?", "https://translations.example/StickerPickerHtmlProvider_537.jpg"), "Cancel", "OK", false);
						if (shouldDelete && stickerItem.Custom) {
							StickerUtils.RemoveCustomStickerPack(e.Item.CategoryKey, true);
							this.RecalculateCategoryState();
						} else if (shouldDelete) {
							OmletItemUtils.DeleteStickerPack ((byte[])e.Item.CategoryKey);
							this.RecalculateCategoryState();
						}
					} catch {
					}
				}
			}
		}


		partial class CategoriesAdapter : ViewModelRecyclerAdapter<StickerCategoryItemParameters> {
		

			/// <summary>
			/// Carries the adapter position and the bound item to the fragment's click handlers.
			/// </summary>
			public class ItemEventArgs : EventArgs {
				public int Position { get; set; }
				public StickerCategoryItemParameters Item { get; set; }
			}

			public readonly StickerTrayViewModel StickersViewModel;
			public delegate void ItemClickHandler (object sender, ItemEventArgs e);
			public delegate void ItemLongClickHandler (object sender, ItemEventArgs e);
			/// <summary>
			/// Initialized with empty delegates so raising these events never needs a null check.
			/// </summary>
			public event ItemClickHandler ItemClick = delegate { };
			public event ItemClickHandler ItemLongClick = delegate { };

			/// <summary>
			/// Padding centers the image inside the item: (grid size - image size) / 2, e.g. (56 -
			/// 40) / 2 = 8 pixels on each side.
			/// </summary>
			int _StickerGridSize;
			int _StickerImageSize;
			int _StickerPadding;

			/// <summary>
			/// The currently highlighted view, remembered so the next click can clear its
			/// background.
			/// </summary>
			View _SelectionView;
			long _SelectedCategoryId;
			Color _BackgroundColor;
			Color _SelectionColor;


			/// <summary>
			/// Left at the default, the selected id is int.MinValue and only a category with that
			/// id would be highlighted.
			/// </summary>
			public CategoriesAdapter(Context context, StickerTrayViewModel model, long selectedId = int.MinValue) : base(model.StickerCategories) {
				StickersViewModel = model;

				_StickerGridSize = context.Resources.GetDimensionPixelSize(Resource.Dimension.StickerItemSize);
				_StickerImageSize = context.Resources.GetDimensionPixelSize(Resource.Dimension.StickerImageSize);
				_StickerPadding = (_StickerGridSize - _StickerImageSize) / 2;
				_BackgroundColor = Color.White;
				_SelectionColor = context.Resources.GetColor(Resource.Color.highlight);
				_SelectedCategoryId = selectedId;
			}

			public int SelectedPosition { get; set; }

			public override void OnBindViewHolder (RecyclerView.ViewHolder uncastHolder, int position)
			{
				var holder = (ViewHolder)uncastHolder;
				var view = (StickerView)holder.ItemView;
				// A recycled holder may still be loading or holding the previous category's
				// thumbnail; that load is cancelled and the bitmap reference released before a new
				// token is made.
				holder.CancellationSource.Cancel();
				var cachedBitmap = holder.CachedBitmap;
				view.SetImageBitmap(null);
				if (cachedBitmap != null) {
					cachedBitmap.ReleaseReference(); // release the reference.
					holder.CachedBitmap = null;
				}
				holder.CancellationSource = new CancellationTokenSource();

				var category = this.Items[position];
				holder.CategoryKey = category.CategoryKey;
				holder.CategoryId = category.CategoryId;

				// set selected category and highlight it
				var color = _SelectedCategoryId == category.CategoryId ? _SelectionColor : _BackgroundColor;
				view.SetBackgroundColor(color);

				// Binding the selected category also records its view and position, so the
				// highlight moves correctly when selected items scroll back into view.
				if (_SelectedCategoryId == category.CategoryId) {
					view.SetBackgroundColor(_SelectionColor);
					_SelectionView = view;
					SelectedPosition = position;
				} else {
					view.SetBackgroundColor(_BackgroundColor);
				}

				// set tag for item for when it is touched
				view.Tag = new Java.Lang.Integer(position);

				// Load image
				ExceptionSupport.IgnoreExceptions(LoadCategoryThumbnail(view, category, holder), true);
			}

			/// <summary>
			/// Items are square, sized to the strip's height. Click handlers are attached once per
			/// created view, not on every bind.
			/// </summary>
			public override RecyclerView.ViewHolder OnCreateViewHolder (ViewGroup parent, int viewType)
			{
				var imageView = new StickerView(parent.Context);
				var itemHeight = parent.Height;
				imageView.SetScaleType(ImageView.ScaleType.FitCenter);
				imageView.LayoutParameters = new RecyclerView.LayoutParams(itemHeight, itemHeight);
				imageView.SetPadding(_StickerPadding, _StickerPadding, _StickerPadding, _StickerPadding);
				imageView.Click += OnItemClick;
				imageView.LongClick += OnItemLongClick;
				var holder = new ViewHolder(imageView) { CancellationSource = new CancellationTokenSource() };
				return holder;
			}

			/// <summary>
			/// The highlight moves to the tapped view before ItemClick is raised. A non-selectable
			/// category keeps the previous selection: after 350 ms the highlight goes back to the
			/// old view.
			/// </summary>
			void OnItemClick(object sender, EventArgs e) {
				// Clear and initialize all items based on the position selected
				var view = (StickerView)sender;
				if (_SelectionView != null) {
					_SelectionView.SetBackgroundColor(_BackgroundColor);
				}
				view.SetBackgroundColor(_SelectionColor);

				int position = ((Java.Lang.Integer)view.Tag).IntValue();
				var category = this.Items[position];
				this.ItemClick(sender, new ItemEventArgs { Position = position, Item = category });

				if (category.Selectable) {
					_SelectedCategoryId = category.CategoryId;
					_SelectionView = view;
				}
				else {
					new DispatchAdapter().Invoke(async () => {
						await Task.Delay(350);
						_SelectionView.SetBackgroundColor(_SelectionColor);
						view.SetBackgroundColor(_BackgroundColor);
					});
				}
				// SelectedPosition follows every click, even for categories that are not
				// selectable.
				SelectedPosition = position;
			}

			void OnItemLongClick(object sender, View.LongClickEventArgs e) {
				var view = (StickerView)sender;

				// The position comes from the Tag set during binding, so it matches the item last
				// bound to this view.
				int position = ((Java.Lang.Integer)view.Tag).IntValue();
				ItemLongClick(sender, new ItemEventArgs { Position = position, Item = this.Items[position] });
			}

			/// <summary>
			/// Holds the load token and cached bitmap so a rebind can cancel and release the
			/// previous ones.
			/// </summary>
			public class ViewHolder : RecyclerView.ViewHolder {
				public ViewHolder (StickerView v) : base (v) {}
				public long CategoryId { get; set; }
				public byte[] CategoryKey { get; set; }
				public CancellationTokenSource CancellationSource { get; set; }
				public OmletBitmapLoader.CachedBitmap CachedBitmap { get; set; }
			}
		}
		// Adapter for loading all stickers currently in a sticker pack/category
		// This is one page in the Sticker Pager Adapter
		partial class StickerGridAdapter : BaseAdapter {
			/// <summary>
			/// Each instance holds one page's slice of stickers; its count is that slice's size.
			/// </summary>
			int numStickersForPage;
			int pageNumber;
			List<StickerItemParameters> theStickers;
			string mType;
			CancellationToken CancelToken;
			int _StickerSize;

			public StickerGridAdapter(StickersFragment fragment, List<StickerItemParameters> stickers, int pageNum, string type, CancellationToken cToken)
			{

				_StickerSize = fragment.StickerEdge;
				theStickers = stickers;
				numStickersForPage = stickers.Count;
				pageNumber = pageNum;
				mType = type;
				CancelToken = cToken;

			}
		

			public override int Count
			{
				get { 
					return numStickersForPage; 
				}
			}

			/// <summary>
			/// Items are not exposed as Java objects; the grid's click handlers work from the child
			/// view at the tapped position.
			/// </summary>
			public override Java.Lang.Object GetItem (int position)
			{
				return null;
			}

			public override long GetItemId (int position)
			{
				return 0;
			}

			/// <summary>
			/// Dropping the list on dispose releases this page's sticker references.
			/// </summary>
			protected override void Dispose(bool disposing) {
				base.Dispose(disposing);

				if(disposing) {
					theStickers = null;
				}
			}

			public override View GetView (int position, View convertView, ViewGroup parent)
			{
				var context = parent.Context;
				var sticker = (StickerView)convertView;

				try {
				
				// New views get the sticker edge size and 7dp padding; recycled views have their
				// old load cancelled and cached bitmap released first, as in the category adapter.
				if (sticker == null) {
					sticker = new StickerView(context);
					sticker.LayoutParameters = new AbsListView.LayoutParams(_StickerSize, _StickerSize);

					int stickerPadding = (int) TypedValue.ApplyDimension(ComplexUnitType.Dip, 7, context.Resources.DisplayMetrics);
					sticker.SetPadding(stickerPadding, stickerPadding, stickerPadding, stickerPadding);
					sticker.SetAdjustViewBounds(true);
					sticker.SetScaleType (ImageView.ScaleType.FitCenter);

					var holder = new ViewHolder ();
					holder.Icon = sticker;
					holder.CancellationSource = new CancellationTokenSource ();
					sticker.Tag = holder;
				} else {
					var holder = (ViewHolder)sticker.Tag;
					holder.CancellationSource.Cancel ();
					holder.Icon.SetImageBitmap (null);
					if (holder.CachedBitmap != null) {
						holder.CachedBitmap.ReleaseReference (); // release the reference.
						holder.CachedBitmap = null;
					}
					holder.CancellationSource = new CancellationTokenSource ();
				}

				// Load Image
				sticker.Image = theStickers [position].StickerImage;
				// The id is meant as the sticker's index across the whole pack, e.g. page 2 with
				// 12 per page at position 3 gives 27; SetPage uses it after a deletion.
				sticker.Id = pageNumber * numStickersForPage + position; // to see where item is clicked
				sticker.Type = mType; // the type (recent, custom, other)


				// The thumbnail load is tied to the holder's token so recycling the view cancels
				// it; its exceptions are ignored.
				ExceptionSupport.IgnoreExceptions (LoadStickerThumbnail (sticker, theStickers [position], (ViewHolder)sticker.Tag), true);
				} catch(Exception e) {
					Logger.WriteLine("Failed to make sticker view! {0}", e);
				}

				return sticker;
			}

			/// <summary>
			/// The base call is made only for a non-null observer.
			/// </summary>
			public override void UnregisterDataSetObserver (Android.Database.DataSetObserver observer)
			{
				if (observer != null) {
					base.UnregisterDataSetObserver (observer);
				}
			}

			public class ViewHolder : Java.Lang.Object
			{
				public FrameLayout IconContainer { get; set; }

				public StickerView Icon { get; set; }

				public OmletBitmapLoader.CachedBitmap CachedBitmap { get; set; }

				public long Id { get; set; }

				public CancellationTokenSource CancellationSource { get; set; }
			}
		}


		/// <summary>
		/// A one-second timer counts down three ticks after a tap; while TimedOut is true, taps on
		/// this sticker are not sent again. The constructors differ only in the base ImageView
		/// constructor they call.
		/// </summary>
		public class StickerView : ImageView {
			public StickerView(Context context) : base (context) {
				StickerTimer = new System.Timers.Timer();
				// Set interval to 1 second
				this.StickerTimer.Interval = 1000;
				this.StickerTimer.Elapsed += this.TimeElapsed;
				this.StickerTimer.Enabled = true;
				TimedOut = false;
			}
			public StickerView(Context context, IAttributeSet attrs) : base (context, attrs) {
				StickerTimer = new System.Timers.Timer();
				// Set interval to 1 second
				this.StickerTimer.Interval = 1000;
				this.StickerTimer.Elapsed += this.TimeElapsed;
				this.StickerTimer.Enabled = true;
				TimedOut = false;
			}
			public StickerView(Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle) {
				StickerTimer = new System.Timers.Timer();
				// Set interval to 1 second
				this.StickerTimer.Interval = 1000;
				this.StickerTimer.Elapsed += this.TimeElapsed;
				this.StickerTimer.Enabled = true;
				TimedOut = false;
			}

			public int Id { get; set; }
			public LDSticker Image { get; set; }
			public string Type { get; set; }
			public bool TimedOut { get; set; }
			public System.Timers.Timer StickerTimer;
			/// <summary>
			/// Remaining ticks before TimedOut clears: each tick subtracts one, and at zero the
			/// timer stops.
			/// </summary>
			private int TimeCount = 3;

			/// <summary>
			/// Resets the countdown to 3 and restarts the timer, so repeat taps are blocked for
			/// about three seconds.
			/// </summary>
			public void StickerClicked() {
				TimedOut = true;
				TimeCount = 3;
				StickerTimer.Start();
			}

			/// <summary>
			/// System.Timers.Timer raises Elapsed on a thread pool thread, not the UI thread.
			/// </summary>
			void TimeElapsed(Object sender, ElapsedEventArgs e) {
				TimeCount -= 1;
				if (TimeCount == 0) {
					StickerTimer.Stop();
					TimedOut = false;
				}
			}

			/// <summary>
			/// Stopping and disposing the timer on dispose keeps it from ticking after the view is
			/// gone.
			/// </summary>
			protected override void Dispose (bool disposing)
			{
				base.Dispose(disposing);

				if(disposing) {
					StickerTimer.Stop();
					StickerTimer.Dispose();
				}
			}
		}


		// Adapter to hold all pages of the sticker viewer, each page being a new GridAdapter
		enum SCREEN_STATE { PORTRAIT, LANDSCAPE, FIRST};
		/// <summary>
		/// Pages the stickers into GridViews of StickersPerPage items each. With null stickers
		/// every count stays at -1 or unset, and Count reports 0.
		/// </summary>
		class StickerPackAdapter : PagerAdapter
		{
			StickerGridAdapter StickerGridAdapter;
			List<StickerItemParameters> theStickers;
			int numColumns = -1;
			int numRows;
			int numStickersTotal = -1; // -1 means wasn't set
			int numStickersPerPage = -1; // -1 means wasn't set
			string mType;
			StickersFragment _Fragment;
			CancellationToken CancelToken;

			public StickerPackAdapter(List<StickerItemParameters> stickers, StickersFragment fragment, string type, int numberRows, CancellationToken cToken)
			{
				_Fragment = fragment;
				if (stickers != null) {
					theStickers = stickers;
					numStickersPerPage = _Fragment.StickersPerPage;
					this.numRows  = numberRows;
					// Columns follow from stickers per page and rows, e.g. 12 / 2 = 6.
					numColumns = numStickersPerPage / numRows;
					numStickersTotal = stickers.Count;
					mType = type;
					CancelToken = cToken;
				}
			}


			/// <summary>
			/// Pages are total divided by per page, rounded up: 25 stickers at 12 per page gives 2
			/// remainder 1, so 3 pages. Reading Count also sets the indicator's visibility.
			/// </summary>
			public override int Count {
				get {
					if (numStickersPerPage == -1) {
						Console.WriteLine ("number stickers per page not set!");
						_Fragment._StickerSheetPagerIndicator.Visibility = ViewStates.Gone;
						return 0;
					}
						
					if (numStickersTotal <= 0) {
						// Hide the pager indicators
						_Fragment._StickerSheetPagerIndicator.Visibility = ViewStates.Gone;
						return 0;
					}

					int pageCount = numStickersTotal / numStickersPerPage;
					if (numStickersTotal % numStickersPerPage > 0) {
						pageCount += 1;
					}

					if (pageCount > 1) {
						_Fragment._StickerSheetPagerIndicator.Visibility = ViewStates.Visible;
					} else {
						_Fragment._StickerSheetPagerIndicator.Visibility = ViewStates.Gone;
					}

					return pageCount;
				}
			}

			/// <summary>
			/// Index of a page's first sticker, e.g. page 2 at 12 per page starts at 24.
			/// </summary>
			public int GetFirstStickerId(int pageNum) {
				return pageNum * (numStickersPerPage);
			}

			/// <summary>
			/// The object returned by InstantiateItem is the page's GridView, so identity
			/// comparison is enough.
			/// </summary>
			public override bool IsViewFromObject (View view, Java.Lang.Object @object)
			{
				return view == @object;
			}

			/// <summary>
			/// Builds a white, non-overscrolling grid for one page and hands it that page's slice.
			/// With 25 stickers at 12 per page, page 1 takes range (12, 12) and page 2 takes range
			/// (24, 1).
			/// </summary>
			public override Java.Lang.Object InstantiateItem (ViewGroup container, int position)
			{

				ViewPager viewPager = container.JavaCast<ViewPager> ();

				int numStickersProcessed = position * numStickersPerPage;


				List<StickerItemParameters> pageStickers;

				GridView gridView = new GridView (container.Context);
				gridView.LayoutParameters = new ViewGroup.LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
				gridView.NumColumns = numColumns;
				gridView.StretchMode = StretchMode.StretchColumnWidth;
				gridView.SetGravity (GravityFlags.Center);
				gridView.SetBackgroundColor(Color.White);
				gridView.OverScrollMode = OverScrollMode.Never;
				var selector = new ColorDrawable(Color.White);
				gridView.Selector = selector;
				gridView.ItemClick += OnStickerSelected;
				gridView.ItemLongClick += OnStickerLongPress;

				// The strict comparison sends an exactly full last page to the else branch, which
				// still takes the remaining perPage items.
				if (numStickersProcessed + numStickersPerPage < this.numStickersTotal) {
					pageStickers = this.theStickers.GetRange (numStickersProcessed, numStickersPerPage);
					numStickersProcessed += numStickersPerPage;
				} else {
					pageStickers = this.theStickers.GetRange (numStickersProcessed, this.theStickers.Count - numStickersProcessed);
				}

				// The field keeps only the most recently built page's adapter; each grid holds its
				// own.
				this.StickerGridAdapter = new StickerGridAdapter(_Fragment, pageStickers, position, mType, this.CancelToken);

				gridView.Adapter = this.StickerGridAdapter;


				// The pager does not add page views itself; InstantiateItem must add it to the
				// container.
				viewPager.AddView (gridView);
			
				return gridView;
			}

			public override void DestroyItem (ViewGroup container, int position, Java.Lang.Object @object)
			{

				ViewPager collection = container.JavaCast<ViewPager> ();
				var view = @object.JavaCast<View> ();
				collection.RemoveView (view);
			}

			async void OnStickerSelected(object sender, AdapterView.ItemClickEventArgs e) {
				// will be null when in edit photo else sticker tray from home
				if (_Fragment._Mode == ModeEditPhoto) {
					// In edit-photo mode a tap on the make-sticker tile starts the picture picker.
					// Any other sticker is added to recent and passed to the host activity instead
					// of being sent.
					if(((StickerView)((Android.Widget.GridView)sender).GetChildAt (e.Position)).Image.Id.Equals("AddCustomSticker")) {
						GA.TrackEvent (GA.Category.ClickButton, Core.GA.Action.MakeStickerCustomStickerButtonClicked, null, null);
						MakeSticker();
						return;
					} 
					 
					var sticker = ((StickerView)((Android.Widget.GridView)sender).GetChildAt (e.Position)).Image;
					StickerUtils.AddRecentlyUsedSticker (sticker);
					_Fragment.mListener.StickerSelected (sticker);
				}
				// if editing your custom pack do one thing else another
				else if (((StickerView)((Android.Widget.GridView)sender).GetChildAt (e.Position)).Image.Id.Equals("AddCustomSticker")) {
					GA.TrackEvent (GA.Category.ClickButton, Core.GA.Action.MakeStickerCustomStickerButtonClicked, null, null);
					MakeSticker();
					return;
				} else if (((StickerView)((Android.Widget.GridView)sender).GetChildAt (e.Position)).Image.Id.Equals("EditShareCustomPack")) {
					// The edit/share tile opens options for the pack whose key was stored when the
					// category was chosen.
					var key = _Fragment._State.PackToEditShareKey;
					var stickerItem = Core.App.Shared.Storage.Locked(sc => sc.GetObjectByKey<StickerItem>(key));
					_Fragment._ViewModel.ShowStickerCategoryOptions(_Fragment, stickerItem, _Fragment._FeedId);
				} else {
					
					var currentSticker = ((StickerView)((Android.Widget.GridView)sender).GetChildAt (e.Position));
					// A sticker tapped within its timeout is ignored, so one tap cannot send
					// duplicates.
					if(currentSticker.TimedOut == true) {
						return;
					} else {
						// The fade from 0.1 to full over 3.4 s uses the view animator from
						// HoneycombMr1 onward and an AlphaAnimation kept after finishing on older
						// versions.
						if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.HoneycombMr1) {
							currentSticker.Alpha = 0.1f;
							currentSticker.Animate().SetDuration(3400).Alpha(1f);
						} else {
							AlphaAnimation alpha = new AlphaAnimation(0.1f, 1f);
							alpha.Duration = 3400;
							alpha.FillAfter = true;

							currentSticker.StartAnimation(alpha);
						}
						currentSticker.StickerClicked();

						// The sticker is sent to this tray's feed and recorded as recently used.
						Sendable<IStickerObj> sendable = Sendable<IStickerObj>.Create(currentSticker.Image);
						sendable.SendToFeedAsync(_Fragment._FeedId);

						StickerUtils.AddRecentlyUsedSticker (currentSticker.Image);

						GA.TrackEvent (GA.Category.ConversationView, GA.Action.StickerMessageSent, null, null);
						// The feed is read under the storage lock to decide whether the extra
						// playground event is tracked.
						var feed = Core.App.Shared.Storage.Locked (GetFeed);
						if (Core.FeedUtils.IsPlaygroundFeed (feed.Identifier)) {
							GA.TrackEvent (GA.Category.Playground, GA.Action.PlaygroundSelectedStickerFromTray, null, null);
						}
					}
				}
			}
			// for the totals row
			public int NumStickersInPack() {
				// Total stickers in this adapter; SetPage compares a removed sticker's id against
				// it.
				return this.numStickersTotal;
			}

			async void OnStickerLongPress(object sender, AdapterView.ItemLongClickEventArgs e) {
				StickerView clickedSticker = ((StickerView)((Android.Widget.GridView)sender).GetChildAt (e.Position));
				Context context = clickedSticker.Context;

				// The sticker view's context is cast to IContextProvider so the delete prompt can
				// be shown from it.
				IContextProvider provider = (IContextProvider)context;


				LDSticker currentSticker = clickedSticker.Image;
				string StickerId = currentSticker.Id;

				// Check if it's not the plus button
				if (StickerId.Equals ("AddCustomSticker")) {
					return;
				}

				// Only custom and recent stickers can be deleted here. After deletion the pager
				// jumps to the page the removed sticker was on, and a cancelled prompt does
				// nothing.
				if (clickedSticker.Type == "custom") {
					try {
						var delete = await _Fragment._ViewModel.PromptDeleteSticker (provider);
						if (delete) {
							var removed = new List<LDSticker> ();
							removed.Add (currentSticker);
							StickerUtils.DeleteCustomStickers (removed, true);
							this.SetPage (clickedSticker.Id);
						}
					} catch (OperationCanceledException) {
						// do nothing
					}
				} else if (clickedSticker.Type == "recent") {
					try {
						var delete = await _Fragment._ViewModel.PromptDeleteSticker (provider);
						if (delete) {
							var removed = new List<LDSticker> ();
							removed.Add (currentSticker);
							StickerUtils.DeleteRecentStickers (removed);
							this.SetPage (clickedSticker.Id);
						}
					} catch (OperationCanceledException) {
						// do nothing
					}
				}
			}

			// call this after one or more recent/custom stickers have been removed

			public void SetPage(int imageRemovedId) {
			
				// -1 means the sticker id was never set, so there is no page to move to.
				if (imageRemovedId == -1) {
					Console.WriteLine ("Image id was not set!");
					return;
				}

				// The page is the removed id divided by stickers per page. When the id is an exact
				// multiple equal to the pack count, it steps back one page; e.g. at 12 per page,
				// id 12 gives page 1, and with a count of 12 it becomes page 0. The jump is made
				// without smooth scrolling.
				int pageButItOnlyWorksForTheLastPage = imageRemovedId / _Fragment.StickersPerPage;
				if (imageRemovedId % _Fragment.StickersPerPage == 0) {
					if (imageRemovedId == NumStickersInPack()) {
						pageButItOnlyWorksForTheLastPage -= 1;
					}
				}
				_Fragment._StickerSheetViewPager.SetCurrentItem (pageButItOnlyWorksForTheLastPage, false); // no smooth scroll
						
			}

			public void MakeSticker() {
				// Opens the photo picker with transparency and image search; the picked picture
				// returns to the fragment's OnActivityResult under
				// _RequestPickPictureForCustomSticker.
				PhotoSelectionUtil.GetPicture (_Fragment, _RequestPickPictureForCustomSticker, transparent: true, title: "PhotoPickerTitle", ShowImageSearch: true);
			}

			public override void UnregisterDataSetObserver (Android.Database.DataSetObserver observer)
			{
				if (observer != null) {
					base.UnregisterDataSetObserver (observer);
				}
			}

			private Feed GetFeed(Core.AppModel.AppStorageContext sc) 
			{
				// Called inside a storage lock by OnStickerSelected to read this tray's feed by
				// id.
				return sc.GetObjectById<Feed>(_Fragment._FeedId);
			}

		}


		/// <summary>
		/// Wraps one sticker for the grid. The two special tile ids map to bundled asset images,
		/// and every other sticker maps to a blob URL built from its thumbnail hash.
		/// </summary>
		class StickerItemParameters {
			readonly LDSticker _Image;
			private byte[] _ThumbnailHash;

			public StickerItemParameters(LDSticker image) {
				_Image = image;
			}

			public LDSticker StickerImage { 
				get {
					return _Image;
				} 
			}

			public string ThumbnailUrl {
				get {
					if(_Image.Id.Equals("AddCustomSticker")) {
						return PlatformUtils.GetAssetUrl("Shared/CustomSticker/btn_makecustomsticker.png");
					} else if(_Image.Id.Equals("EditShareCustomPack")) {
						return PlatformUtils.GetAssetUrl("Shared/CustomSticker/btn_edit_customstickerpack.png");
					} else {
						var hash = GarteviaBlobProcessor.HashForGarteviaUrl (_Image.ThumbnailBlobLinkString);
						return PlatformUtils.UrlForBlob (hash, null, true).AbsoluteUri;
					}
				}
			}

			public string StickerId {
				get {
					return _Image.Id;
				}
			}
			public byte[] StickerHash {
				get {
					// The hash is computed on first read and then reused.
					return _ThumbnailHash ?? (_ThumbnailHash = GarteviaBlobProcessor.HashForGarteviaUrl(_Image.ThumbnailBlobLinkString));
				}
			}
		}

		class StickerCategoriesContent {
			public int CurrentCategoryId { get; set; }
			public int Count { get; set; }
			public int TotalCount { get; set; }
		}
		/// <summary>
		/// Subclasses Java.Lang.Object so it can be registered with the Java ViewTreeObserver; each
		/// layout pass forwards to the given action.
		/// </summary>
		class GlobalLayoutListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
		{
			readonly Action onGlobalLayout;
			public GlobalLayoutListener (Action globalLayout)
			{
				this.onGlobalLayout = globalLayout;
			}

			public void OnGlobalLayout ()
			{
				this.onGlobalLayout ();
			}
		}


		#endregion

		/// <summary>
		/// The host activity implements this; in edit-photo mode it receives each tapped sticker
		/// instead of the sticker being sent to a feed.
		/// </summary>
		public interface StickerSelectedListener
		{
			void StickerSelected (LDSticker image);
		}
	}
}
