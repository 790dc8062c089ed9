/*
 * Shows a sticker pack's stickers in a multi-choice grid and switches among viewing, creating a
 * pack, adding stickers and deleting them. OnCreate takes its sticker list from a position in
 * CustomStickerPackActivity's view model, from a storage key, or from the user's custom stickers
 * when neither extra is given. It then picks a selection mode from the intent or saved state. That
 * mode drives the menu, the instruction label and the cell layout; the adapter copies the mode
 * into a static field, so a new adapter is built whenever the mode changes. Adding stickers starts
 * a second Add-mode instance that returns checked positions, which the caller maps onto its own
 * custom sticker list.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Text;
using Android.Webkit;
using Android.Content.PM;
using FilenameIO = System.IO.Path;
using Android.Util;


using Core;
using Vernacular;
using Android.Support.V7.Widget;
using Core.Model;
using Android.Provider;
using Gartevia;

using System.Threading;

namespace App.Droid
{
	[Activity (
		Label = "Custom Stickers",
		Icon = "@drawable/ChatsIcon")]
	public class StickerPackContentActivity : BaseSherlockActivity
	{
		/// <summary>
		/// These strings are intent extra values under CurrentSelectionMode and also the
		/// saved-state values, so OnCreate's switch and OnSaveInstanceState must use the same set.
		/// </summary>
		public const string DeleteMode = "CustomPackDeletionMode";
		public const string CreateMode = "CustomPackCreateMode";
		public const string AddMode = "CustomPackAddMode";
		public const string NoneMode = "CustomPackDefaultMode";
		public const string UpdatePack = "UpdatePackWithStickers";
		public const string CurrentCheckableState = "StickerPackCheckedStickers";
		public const string CurrentSelectionMode = "StickerPackSelectionMode";
		/// <summary>
		/// Request code for the child Add-mode instance; OnActivityResult only handles this code.
		/// </summary>
		public const int RequestAddStickersToList = 3;

		/// <summary>
		/// Read from resources once on first access, then cached; the adapter takes it as its
		/// sticker size.
		/// </summary>
		private int? _StickerEdge;
		public int StickerEdge {
			get{
				if (!_StickerEdge.HasValue) {
					_StickerEdge = (int)Resources.GetDimension (Resource.Dimension.CustomStickerIconSize);
				}
				return _StickerEdge.Value;
			}
		}

		/// <summary>
		/// Public because the adapter constructor reads it to choose which cell layout to inflate.
		/// </summary>
		public ItemsSelectionMode _ItemSelectionMode;	
		private CustomStickerPack _CustomPack;
		private StickerPackContentViewModel _ViewModel;
		private GridView _StickerGrid;
		private TextView _InstructionsLabel;
		private LDSticker _AddButton;
		/// <summary>
		/// Holds whatever list the view model handed back, and the add tile is inserted into and
		/// removed from that same list.
		/// </summary>
		private List<LDSticker> _Stickers = new List<LDSticker>();
		private CustomPackGridAdapter _Adapter; 
		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
		
			SetContentView(Resource.Layout.CustomStickerPackContentLayout);

			_InstructionsLabel = FindViewById<TextView> (Resource.Id.emptyLabel);
			_StickerGrid = FindViewById<GridView> (Resource.Id.CustomStickerGridView);
			_StickerGrid.ChoiceMode = ChoiceMode.Multiple;

			// -1 means no position extra, so the later branches decide the source.
			_Position = Intent.GetIntExtra ("STICKER_PACK_POSITION", -1);
			if (_Position >= 0) {
				// Requires CustomStickerPackActivity's static view model to be populated and the
				// position to be in range.
				_CustomPack = CustomStickerPackActivity._ViewModel.CustomStickerPacks.Items [_Position];
				Title = _CustomPack.Name;
				_ViewModel = new StickerPackContentViewModel (_CustomPack);

				RegisterViewModel (_ViewModel);

				_Stickers = _ViewModel.StickerPack.Item.StickerPackInfo.UserMutableContainer.StickerPackInfoUserMutable.Stickers;
			} else if(Intent.HasExtra("KeyForEditCustomPack")) {
				var key = Intent.GetByteArrayExtra ("KeyForEditCustomPack");
				_CustomPack = new CustomStickerPack (Core.App.Shared.Storage.Locked (sc => sc.GetObjectByKey<StickerItem> (key)));
				_ViewModel = new StickerPackContentViewModel (_CustomPack);

				RegisterViewModel (_ViewModel);

				_Stickers = _ViewModel.StickerPack.Item.StickerPackInfo.UserMutableContainer.StickerPackInfoUserMutable.Stickers;
			} else {
				// A null pack selects the user's whole custom sticker collection rather than one
				// pack.
				_ViewModel = new StickerPackContentViewModel (null);

				RegisterViewModel (_ViewModel);

				_Stickers = _ViewModel.MyCustomStickers;
			}

			// An Add request in the intent wins over saved state; saved state wins over the Create
			// and ManageCustomStickers extras. For example, a view screen switched to Delete by
			// its Edit button restores Delete after rotation, not the intent's None.
			if(Intent.GetStringExtra(CurrentSelectionMode) == AddMode){
				_ItemSelectionMode = ItemsSelectionMode.Add;
				Title = _ViewModel.LocalizedAddStickers;
			}else if (savedInstanceState != null) {
				switch (savedInstanceState.GetString (CurrentSelectionMode)) {
				case CreateMode:
					_ItemSelectionMode = ItemsSelectionMode.Create;
					Title = _ViewModel.LocalizedCreatePack;
					break;
				case AddMode:
					_ItemSelectionMode = ItemsSelectionMode.Add;
					Title = _ViewModel.LocalizedAddStickers;
					break;
				case DeleteMode:
					_ItemSelectionMode = ItemsSelectionMode.Delete;
					Title = _ViewModel.LocalizedCustomStickers;
					break;
				case NoneMode:
					_ItemSelectionMode = ItemsSelectionMode.None;
					Title = _CustomPack.Name;
					break;
				}
			}else if(Intent.GetStringExtra(CurrentSelectionMode) == CreateMode){
				_ItemSelectionMode = ItemsSelectionMode.Create;
			}else if(Intent.HasExtra("ManageCustomStickers")){
				_ItemSelectionMode = ItemsSelectionMode.Delete;
			} else {
				_ItemSelectionMode = ItemsSelectionMode.None;
			}

			switch (_ItemSelectionMode) {
			case ItemsSelectionMode.None:
				// In None mode a placeholder sticker with Id "AddNewSticker" goes at position 0 as
				// the add tile; OnGridItemClicked recognises it by that Id.
				if (!Intent.HasExtra ("DisableEditingActions")) {
					_AddButton = new LDSticker{ Id = "AddNewSticker" };
					_Stickers.Insert (0, _AddButton);
				}
				break;
			default:
				// Checks before removing, because the add tile is only present when None mode
				// inserted it.
				if(_Stickers.Contains(_AddButton))
					_Stickers.Remove(_AddButton);
				break;
			}

			ToggleLabels ();

			if (_Stickers != null) {
				// The adapter is only attached when a list exists; later code reads
				// _StickerGrid.Adapter.Count.
				_Adapter = new CustomPackGridAdapter (this, _Stickers);
				_StickerGrid.Adapter = _Adapter;
			}
		}

		/// <summary>
		/// Shows the empty or instruction message for Add and Create, and hides the label in the
		/// other modes unless a Delete screen opened via ManageCustomStickers has no stickers.
		/// </summary>
		private void ToggleLabels(){
			switch (_ItemSelectionMode) {
			case ItemsSelectionMode.Add:
			case ItemsSelectionMode.Create:
				_InstructionsLabel.Visibility = ViewStates.Visible;
				if (_ViewModel.MyCustomStickers.Count <= 0) {
					_InstructionsLabel.Text = Catalog.GetString ("You don't have any custom stickers!");
				} else {
					_InstructionsLabel.Text = Catalog.GetString ("Select stickers you want to pack!");
				}
				break;
			case ItemsSelectionMode.Delete:
				if (_ViewModel.MyCustomStickers.Count <= 0 && Intent.HasExtra ("ManageCustomStickers")) {
					_InstructionsLabel.Visibility = ViewStates.Visible;
					_InstructionsLabel.Text = Catalog.GetString ("You don't have any custom stickers!");
				} else {
					_InstructionsLabel.Visibility = ViewStates.Gone;
				}
				break;
			default:
				_InstructionsLabel.Visibility = ViewStates.Gone;
				break;
			}
		}

		protected override void OnSaveInstanceState (Bundle outState)
		{
			base.OnSaveInstanceState (outState);
			// Checked positions are stored as a Java Integer list so they survive recreation;
			// OnRestoreInstanceState puts them back on the grid.
			IList<Java.Lang.Integer> checkedItem = new List<Java.Lang.Integer>();

			for (int i = 0; i < _StickerGrid.Adapter.Count; i++) {
				if (_StickerGrid.CheckedItemPositions.Get (i))
					checkedItem.Add (new Java.Lang.Integer (i));
			}
			outState.PutIntegerArrayList (CurrentCheckableState, checkedItem);
			switch (_ItemSelectionMode) {
			case ItemsSelectionMode.Create:
				outState.PutString (CurrentSelectionMode, CreateMode);
				break;
			case ItemsSelectionMode.Add:
				outState.PutString (CurrentSelectionMode, AddMode);
				break;
			case ItemsSelectionMode.Delete:
				outState.PutString (CurrentSelectionMode, DeleteMode);
				break;
			case ItemsSelectionMode.None:
				outState.PutString (CurrentSelectionMode, NoneMode);
				break;
			}
		}

		/// <summary>
		/// Runs after OnCreate rebuilt the adapter, so saved positions are reapplied against the
		/// new list; this assumes the list keeps its order, e.g. a saved [1, 4] re-checks cells 1
		/// and 4.
		/// </summary>
		protected override void OnRestoreInstanceState (Bundle savedInstanceState)
		{
			base.OnRestoreInstanceState (savedInstanceState);
			if (savedInstanceState != null) {
				var checkedItems = savedInstanceState.GetIntegerArrayList (CurrentCheckableState);
				foreach (Java.Lang.Integer checkedItem in checkedItems) {
					_StickerGrid.SetItemChecked (checkedItem.IntValue (), true);
				}
			}
		}

		/// <summary>
		/// In Add and Create modes the grid's multiple choice mode does the checking itself, so
		/// only None (add tile) and Delete (menu title refresh) need handling here.
		/// </summary>
		protected void OnGridItemClicked (object sender, AdapterView.ItemClickEventArgs e)
		{
			var view = (View)sender;
			var holder = (CustomPackGridAdapter.ViewHolder)view.Tag;
			switch (_ItemSelectionMode) {
			case ItemsSelectionMode.None:
				if (_Stickers [e.Position].Id == "AddNewSticker") {
					var i = new Intent (this, typeof(StickerPackContentActivity));
					i.PutExtra (CurrentSelectionMode, AddMode);
					// The child instance has no pack extras, so it lists MyCustomStickers and
					// returns positions in that list.
					StartActivityForResult (i, RequestAddStickersToList);
				}
				break;
			case ItemsSelectionMode.Delete:
				UpdateMenuItem ();
				break;
			}
		}

		/// <summary>
		/// Positions from the child index MyCustomStickers because that is the list the child grid
		/// showed. For example a returned [0, 2] adds MyCustomStickers[0] and MyCustomStickers[2].
		/// </summary>
		protected override void OnActivityResult (int requestCode, Android.App.Result resultCode, Intent data)
		{
			base.OnActivityResult (requestCode, resultCode, data);
			switch (requestCode) {
			case RequestAddStickersToList:
				if (resultCode == Result.Ok && data != null) {
					if(data.HasExtra(UpdatePack)){
						var list = data.GetIntegerArrayListExtra (UpdatePack);
						var stickers = new List<LDSticker> ();
						foreach (Java.Lang.Integer position in list) {
							stickers.Add (_ViewModel.MyCustomStickers [position.IntValue ()]);
						}
						AddStickersToPack (stickers);
					}
				}
				break;
			}
		}

		/// <summary>
		/// Locks the view model's sticker list while StickerUtils merges the picked stickers into
		/// it; only the returned stickers go to the pack and the grid, and an empty result changes
		/// nothing.
		/// </summary>
		private void AddStickersToPack(List<LDSticker> stickers){
			if (stickers != null && stickers.Count > 0) {
				lock (_ViewModel.StickersList.Items) {
					var newStickers = StickerUtils.AddNewStickersToList (stickers, _ViewModel.StickersList.Items);
					if (newStickers.Count > 0) {
						_ViewModel.AddStickersToPack (newStickers);
						_Stickers.AddRange (newStickers);
						// Passing true builds the adapter in None layout whatever the current mode
						// is.
						_Adapter = new CustomPackGridAdapter (this, _Stickers, true);
						_StickerGrid.Adapter = _Adapter;
					}
				}
			}
		}

		protected override void OnResume ()
		{
			base.OnResume ();
			// Subscribed here and removed in OnPause, so the handler is attached once and only
			// while the activity is in the foreground.
			_StickerGrid.ItemClick += OnGridItemClicked;
		}

		protected override void OnPause()
		{
			base.OnPause ();
			_StickerGrid.ItemClick -= OnGridItemClicked;
		}

		protected override void OnDestroy ()
		{
			// Takes the placeholder tile back out of the list it was inserted into.
			if (_AddButton != null)
				_Stickers.Remove (_AddButton);
			base.OnDestroy ();
		}

		public override bool OnCreateOptionsMenu (IMenu menu)
		{
			// The inflated menu depends on the mode; the menu is kept because UpdateMenuItem and
			// grid clicks need it later.
			switch (_ItemSelectionMode) {
			case ItemsSelectionMode.Create:
				MenuInflater.Inflate (Resource.Menu.CustomPackContentCreateMenu, menu);
				break;
			case ItemsSelectionMode.Add:
			case ItemsSelectionMode.Delete:
				MenuInflater.Inflate (Resource.Menu.CustomPackContentAddMenu, menu);
				break;
			case ItemsSelectionMode.None:
				if (!Intent.HasExtra ("DisableEditingActions"))
					MenuInflater.Inflate (Resource.Menu.CustomPackContentViewMenu, menu);
				break;
			}
			this.menu = menu;
			UpdateMenuItem ();
			return base.OnCreateOptionsMenu (menu);
		}

		/// <summary>
		/// In Delete mode the right button reads "Delete" as soon as one cell is checked and "Done"
		/// when none are; other modes leave the title alone.
		/// </summary>
		private void UpdateMenuItem(){
			if (_ItemSelectionMode == ItemsSelectionMode.Delete) {
				var deletionMenuItem = menu.FindItem (Resource.Id.RightButton);
				var checkedItems = _StickerGrid.CheckedItemPositions;
				for (int i = 0; i < _StickerGrid.Adapter.Count; i++) {
					if (checkedItems.Get (i)) {						
						deletionMenuItem.SetTitle (Catalog.GetString ("Delete"));
						return;
					}
				}
				deletionMenuItem.SetTitle (Catalog.GetString ("Done"));
			}
		}

		/// <summary>
		/// async void, so it runs from the menu tap without being awaited. Checked positions are
		/// read from the grid and index _Stickers, which holds no add tile in these modes.
		/// </summary>
		async void OnRightButtonClicked (IMenuItem item)
		{

			switch (_ItemSelectionMode) {
			case ItemsSelectionMode.Create:
			case ItemsSelectionMode.Add:
				_SelectedItems = _StickerGrid.CheckedItemPositions;
				var stickers = new List<LDSticker> ();
				var list = new List<Java.Lang.Integer> ();
				for (int i = 0; i < _StickerGrid.Adapter.Count; i++) {
					if (_SelectedItems.Get (i)) {
						stickers.Add (_Stickers [i]);
						list.Add (new Java.Lang.Integer (i));
					}
				}
				switch (_ItemSelectionMode) {
				case ItemsSelectionMode.Create:
					
					// Nothing checked in Create mode is ignored and the screen stays open.
					if (stickers.Count <= 0)
						return;

					var pack = await _ViewModel.CreateStickerPackWithStickers (this, stickers);
					// A normal caller gets the new pack's key back, while a caller that opened
					// this screen with CreatePackFromTray only gets Ok. A null pack sets Canceled
					// and leaves the screen open.
					if (!Intent.HasExtra ("CreatePackFromTray")) {
						if (pack != null) {
							var intent = new Intent ();
							intent.PutExtra ("NewCustomPackKey", pack.PackKey);
							SetResult (Result.Ok, intent);
							OnBackPressed ();
						} else
							SetResult (Result.Canceled);
					} else {
						if (pack != null) {
							SetResult (Result.Ok);
							OnBackPressed ();
						} else
							SetResult (Result.Canceled);
					}

					break;
				case ItemsSelectionMode.Add:
					
					// With no selection, the screen closes without setting a result.
					if (stickers.Count <= 0) {
						Finish ();
						return;
					}

					if (stickers.Count > 0) {
						Intent i = new Intent (this, typeof(StickerPackContentActivity));
						// Returns positions rather than stickers; the caller resolves them in
						// OnActivityResult.
						i.PutIntegerArrayListExtra (UpdatePack, list);
						SetResult (Result.Ok, i);
						Finish ();
					}
					break;
				}
				break;
			// Checked stickers are first removed from the view model's list, then deleted through
			// the view model; they leave the grid list only if that delete reports success.
			case ItemsSelectionMode.Delete:
				_SelectedItems = _StickerGrid.CheckedItemPositions;
				var selectedStickers = new List<LDSticker> ();

				for (int i = 0; i < _StickerGrid.Adapter.Count; i++) {
					if (_SelectedItems.Get (i)) {
						selectedStickers.Add (_Stickers [i]);
					}
				}


				if (selectedStickers.Count > 0) {
					StickerUtils.RemoveStickersFromList (selectedStickers, _ViewModel.StickersList.Items);
					var result = await _ViewModel.DeleteStickers (this, selectedStickers);
					if (result) {
						foreach (var s in selectedStickers) {
							_Stickers.Remove (s);
						}
					}

					// When a pack loses its last sticker the pack itself is removed. A key-opened
					// pack just returns Ok, and a position-opened pack returns
					// DeletePackAtPosition so the list screen can drop that row.
					if (_Stickers.Count <= 0 && Intent.HasExtra ("KeyForEditCustomPack")) {
						await StickerUtils.RemoveCustomStickerPack (_CustomPack.PackKey);
						SetResult(Result.Ok);
						OnBackPressed ();
					}else if(_Stickers.Count <= 0 && _CustomPack != null){
						await StickerUtils.RemoveCustomStickerPack (_CustomPack.PackKey);
						var intent = new Intent (this, typeof(CustomStickerPackActivity));
						intent.PutExtra ("DeletePackAtPosition", _Position);
						SetResult (Result.Ok, intent);
						OnBackPressed ();
					}
						
					ToggleLabels ();
					item.SetTitle (Catalog.GetString ("Done"));
				} else {
					if (Intent.HasExtra ("ManageCustomStickers")) {
						Finish ();
					} else {
						_ItemSelectionMode = ItemsSelectionMode.None;
						Title = _CustomPack.Name;
						item.SetTitle (Catalog.GetString ("Edit"));
						if (_AddButton == null)
							_AddButton = new LDSticker{ Id = "AddNewSticker" };
						if (!_Stickers.Contains (_AddButton))
							_Stickers.Insert (0, _AddButton);
					}
				}

				// A fresh adapter picks up the current mode through its static field and the
				// edited list.
				_StickerGrid.Adapter = new CustomPackGridAdapter (this, _Stickers);
				break;
			case ItemsSelectionMode.None:
				// The add tile is removed before deletion starts, so checked positions line up
				// with real stickers.
				if(_Stickers.Contains(_AddButton))
					_Stickers.Remove(_AddButton);
				_ItemSelectionMode = ItemsSelectionMode.Delete;
				Title = Catalog.GetString ("Custom Stickers");
				// The title depends on whether the caller passed the DeleteMode extra.
				if (Intent.HasExtra (StickerPackContentActivity.DeleteMode)) {
					item.SetTitle (Catalog.GetString ("Delete"));
				} else {
					item.SetTitle (Catalog.GetString ("Done"));
				}
				_StickerGrid.Adapter = new CustomPackGridAdapter (this, _Stickers);
				break;
			}
		}

		private SparseBooleanArray _SelectedItems;
		IMenu menu;
		int _Position;

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			switch (item.ItemId) {
			case Android.Resource.Id.Home:
				// The Home button always reports Ok to the caller.
				SetResult(Result.Ok);
				OnBackPressed ();
				break;
			case Resource.Id.RightButton:
				OnRightButtonClicked (item);
				break;
			default:
				return base.OnOptionsItemSelected (item);
			}
			return base.OnOptionsItemSelected (item);
		}

		public override void OnBackPressed ()
		{
			// Finishes, then replaces the default transition with a fade.
			Finish ();
			OverridePendingTransition (Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
		}
	}

	internal partial class CustomPackGridAdapter : BaseAdapter {
		Activity context;
		List<LDSticker> _Stickers;
		int _StickerSize;
		/// <summary>
		/// Static, so every adapter instance and GetView share the mode of the adapter built most
		/// recently.
		/// </summary>
		public static ItemsSelectionMode _SelectionMode;

		/// <summary>
		/// normal forces the None layout, as after stickers were just added to a pack.
		/// </summary>
		public CustomPackGridAdapter(StickerPackContentActivity activity, List<LDSticker> stickers, bool normal = false) : base() {
			_Stickers = stickers;
			_StickerSize = activity.StickerEdge;
			if (normal)
				_SelectionMode = ItemsSelectionMode.None;
			else
				_SelectionMode = activity._ItemSelectionMode;

			context = activity;
		}

		/// <summary>
		/// The mode is only used when a cell is inflated; a recycled cell keeps the layout of the
		/// mode it was inflated in. For a recycled cell the previous token is cancelled, so an
		/// earlier thumbnail load for another sticker is not left running on it.
		/// </summary>
		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			ViewHolder holder;
			if (convertView == null) {
				holder = new ViewHolder ();
				switch (_SelectionMode) {
				case ItemsSelectionMode.None:
					convertView = LayoutInflater.From (context).Inflate (Resource.Layout.CustomStickerListItem, parent, false);
					holder.IconContainer = convertView.FindViewById<CheckableFrameLayout> (Resource.Id.icon_container);
					break;
				case ItemsSelectionMode.Add:
				case ItemsSelectionMode.Create:
					convertView = LayoutInflater.From (context).Inflate (Resource.Layout.CustomStickerListItemAdd, parent, false);
					holder.IconContainer = convertView.FindViewById<CheckableFrameLayout> (Resource.Id.AddIconContainer);
					holder.IconContainer.Marker = convertView.FindViewById<ImageView> (Resource.Id.AddMarker);
					break;
				case ItemsSelectionMode.Delete:
					convertView = LayoutInflater.From (context).Inflate (Resource.Layout.CustomStickerListItemDelete, parent, false);
					holder.IconContainer = convertView.FindViewById<CheckableFrameLayout> (Resource.Id.DeleteIconContainer);
					holder.IconContainer.Marker = convertView.FindViewById<ImageView> (Resource.Id.DeleteMarker);
					break;
				}

				holder.IconContainer.Icon = convertView.FindViewById<ImageView> (Resource.Id.IconView);
				holder.CancellationSource = new CancellationTokenSource ();
				convertView.Tag = holder;
			} else {
				holder = (ViewHolder)convertView.Tag;
				holder.CancellationSource.Cancel ();
				holder.CancellationSource = new CancellationTokenSource ();
			}
			LoadStickerThumbnail (convertView, _Stickers[position], holder);

			return convertView;
		}

		public class ViewHolder : Java.Lang.Object
		{
			public long Id { get; set; }
			public CheckableFrameLayout IconContainer { get; set; }
			public OmletBitmapLoader.CachedBitmap CachedBitmap { get; set; }
			public CancellationTokenSource CancellationSource { get; set; }

		}

		public override int Count {
			get{ return _Stickers.Count; }
		}

		/// <summary>
		/// No item object or stable id is provided; callers work only with positions into the
		/// sticker list.
		/// </summary>
		public override Java.Lang.Object GetItem (int position)
		{
			return null;
		}

		public override long GetItemId (int position)
		{
			return 0;
		}
	}


	/// <summary>
	/// Adds a checked state to a frame layout so its drawable state, for example a selection
	/// marker, follows the grid's checks.
	/// </summary>
	public class CheckableFrameLayout : FrameLayout, ICheckable {
		bool mChecked;
		public int[] CHECKED_STATE_SET = { Android.Resource.Attribute.StateChecked };

		public CheckableFrameLayout(Context context, IAttributeSet attr) : base(context, attr) {
		}

		public ImageView Marker { get; set; }

		public ImageView Icon { get; set; }

		protected override int[] OnCreateDrawableState (int extraSpace)
		{
			// Asks for one extra slot so the checked state can be merged in without overflowing
			// the array.
			var drawableState = base.OnCreateDrawableState (extraSpace + 1);
			if (Checked)
				MergeDrawableStates (drawableState, CHECKED_STATE_SET);
			return drawableState;
		}

		public void Toggle ()
		{
			// Refreshes the drawable state so the checked appearance updates at once.
			mChecked = !mChecked;
			RefreshDrawableState ();
		}

		public bool Checked {
			get {
				return mChecked;
			}
			set {
				// Only refreshes when the value actually changes, which avoids needless redraws
				// when the grid sets the same state again.
				if (value != mChecked) {
					mChecked = value;
					RefreshDrawableState ();
				}
			}
		}
	}

}
