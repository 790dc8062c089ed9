/*
 * Shows the user's custom sticker packs in a ListView, using an adapter over the view model's
 * shared pack list, and keeps that list in sync with what StickerPackContentActivity reports back.
 * A tap opens that activity in edit mode if the current account published the pack, or in
 * view-only mode otherwise. A long press deletes a pack after confirmation. Create and edit
 * results come back through OnActivityResult. Click handlers exist only between OnResume and
 * OnPause. A small utility class opens the privacy policy and EULA pages in a browser from a
 * fragment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Core;
using Core.Model;
using Gartevia;

namespace App.Droid
{
	[Activity(Label = "", Icon = "@drawable/ChatsIcon")]
	public class CustomStickerPackActivity : BaseSherlockActivity
	{
		/// <summary>
		/// Intent extra keys and values shared with StickerPackContentActivity; the position extra
		/// is an index into _ViewModel.CustomStickerPacks.Items.
		/// </summary>
		public const string StickerPackPosition = "STICKER_PACK_POSITION";
		public const string CurrentSelectionModeState = "StickerPackSelectionMode";
		public const string CreateMode = "CustomPackCreateMode";
		/// <summary>
		/// Request codes that OnActivityResult switches on to tell a create result from an edit
		/// result.
		/// </summary>
		public const int RequestCreateCustomPack = 5;
		public const int RequestEditPack = 1;

		/// <summary>
		/// Public and static, and replaced by a new instance on every OnCreate.
		/// </summary>
		public static CustomStickerPacksViewModel _ViewModel;

		// UI
		ListView _StickerList;
		/// <summary>
		/// Set to the same ListView as _StickerList in OnCreate.
		/// </summary>
		ListView lv;
		TextView NoPacksLabel;
		CustomPackListAdapter adapter;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate (bundle);
			Title = Vernacular.Catalog.GetString("Custom Sticker Packs");
			SetContentView (Resource.Layout.CustomStickerPacks);
			lv = FindViewById<ListView> (Resource.Id.ListView);
			NoPacksLabel = FindViewById<TextView> (Resource.Id.NoPacksView);
			lv.SetBackgroundColor (Android.Graphics.Color.White);

			_StickerList = lv;

			// Init ViewModel
			_ViewModel = new CustomStickerPacksViewModel();
			RegisterViewModel(_ViewModel);

			// Set up list view adapter
			adapter = new CustomPackListAdapter(this, _ViewModel.CustomStickerPacks);
			_StickerList.Adapter = adapter;
		}

		protected void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			// The click position is used directly as an index into Items, so list rows must match
			// Items one to one.
			CustomStickerPack customPack = _ViewModel.CustomStickerPacks.Items[e.Position];
				//Check if the user is the owner of the pack so that sticker changes can be made
				if(customPack.Item.StickerPackInfo.UserMutableContainer.StickerPackInfoUserMutable.OriginalPublisher != null && 
				customPack.Item.StickerPackInfo.UserMutableContainer.StickerPackInfoUserMutable.OriginalPublisher == AppSupport.Shared.MyAccount) //Edit pack
				{
					// Edit mode uses StartActivityForResult, so deletions and updates come back
					// with RequestEditPack; the view-only branch below uses StartActivity and gets
					// no result.
					Intent editPackActivity = new Intent(this, typeof(StickerPackContentActivity));
					editPackActivity.PutExtra(StickerPackPosition, e.Position);
					StartActivityForResult(editPackActivity, RequestEditPack);
					OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
				}
				else // View Pack
				{
					Intent viewPackActivity = new Intent(this, typeof(StickerPackContentActivity));
					viewPackActivity.PutExtra(StickerPackPosition, e.Position);
					// Only the key matters here; its value just repeats the key.
					viewPackActivity.PutExtra("DisableEditingActions", "DisableEditingActions");
					this.StartActivity(viewPackActivity);
					OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
				}

		}
		protected async void OnListItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e){
			// The handler is async void because it must await the dialog; nothing changes unless
			// the user confirms.
			bool confirmed = await PlatformTasks.ConfirmationDialog(this, Vernacular.Catalog.GetString("Delete Sticker Pack"), Vernacular.Catalog.GetString("Are you sure you want to delete this custom sticker pack?"), "Cancel", "OK", false);
			if(confirmed)
			{
				CustomStickerPack customPack = _ViewModel.CustomStickerPacks.Items[e.Position];
				// The pack is removed from the in-memory list and also through StickerUtils, and
				// InvalidateViews then redraws the rows.
				_ViewModel.CustomStickerPacks.Items.Remove(customPack);
				StickerUtils.RemoveCustomStickerPack(customPack.PackKey, true);
				_StickerList.InvalidateViews();
			}
		}


		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);
			switch(requestCode)
			{
				case RequestCreateCustomPack:
					if(resultCode == Result.Ok && data != null)
					{
						// A missing key means no pack was created, so the list is left as it is.
						byte[] stickerKey = data.GetByteArrayExtra("NewCustomPackKey");
						if(stickerKey != null)
						{
							CustomStickerPack customPack = new CustomStickerPack(Core.App.Shared.Storage.Locked(sc => sc.GetObjectByKey<StickerItem>(stickerKey)));
							// Finds the first pack whose name sorts after the new one, ignoring
							// case, so the list stays alphabetical. For example, with "alpha" and
							// "delta" and a new pack "Beta", i stops at 1. Equal names go after
							// existing ones, and an empty list gives 0.
							int i = 0;
							while (i < _ViewModel.CustomStickerPacks.Items.Count)
							{
								if (String.Compare(_ViewModel.CustomStickerPacks.Items[i].Name, customPack.Item.StickerPackInfo.UserMutableContainer.StickerPackInfoUserMutable.Name, true) > 0)
								{
									break;
								}
								i++;
							}
							_ViewModel.CustomStickerPacks.Items.Insert(i, customPack);
							adapter.NotifyDataSetChanged();
							_StickerList.Adapter = adapter;
						}
					}
					break;
				case RequestEditPack:
					if(resultCode == Result.Ok && data != null && data.HasExtra("DeletePackAtPosition"))
					{
						// Defaults to -1 when unreadable, which the next check treats as nothing
						// to delete.
						int position = data.GetIntExtra("DeletePackAtPosition", -1);
						if(position >= 0)
						{
							var updatedPack = _ViewModel.CustomStickerPacks.Items[position];
							_ViewModel.DeleteCustomStickerPack(updatedPack, position); 
							adapter.NotifyDataSetChanged();
							_StickerList.Adapter = adapter;
						}

					}
					else if(resultCode == Result.Ok) //Update the pack
					{
						// A successful edit with no delete request reloads every pack instead of
						// patching one entry. Other result codes change nothing.
						_ViewModel.LoadCustomStickerPacks();
					}
					break;
			}
		}


		protected override void OnResume ()
		{
			base.OnResume ();
			// Handlers are attached here and detached in OnPause, so repeated resumes never
			// subscribe twice.
			_StickerList.ItemClick += OnListItemClick;
			_StickerList.ItemLongClick += OnListItemLongClick;
		}

		protected override void OnPause ()
		{
			base.OnPause ();
			_StickerList.ItemClick -= OnListItemClick;
			_StickerList.ItemLongClick -= OnListItemLongClick;
		}
			
		public override bool OnCreateOptionsMenu(IMenu menu)
		{	
			MenuInflater.Inflate(Resource.Menu.CreateCustomSticker, menu);
			var plusItem = menu.FindItem(Resource.Id.AddCustomSticker);
			// Replaces the menu resource's icon with one decoded from an app asset.
			var plusDrawable = Drawable.CreateFromStream(Assets.Open("Shared/CustomSticker/btn_add_pack.png"), null);
			plusItem.SetIcon(plusDrawable);
			return base.OnCreateOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch(item.ItemId)
			{
				// The Up/Home button behaves exactly like Back.
				case (Android.Resource.Id.Home):
					OnBackPressed();
					return true;
				case (Resource.Id.AddCustomSticker):
					Intent createStickerPackActivity = new Intent(this, typeof(StickerPackContentActivity));
					createStickerPackActivity.PutExtra(CurrentSelectionModeState, CreateMode);
					StartActivityForResult(createStickerPackActivity, RequestCreateCustomPack);
					return true;

				default:
					return base.OnOptionsItemSelected(item);
			}
		}

		/// <summary>
		/// Finishes with the closing animation pair instead of the default back transition.
		/// </summary>
		public override void OnBackPressed()
		{
			Finish();
			OverridePendingTransition(Resource.Animation.close_enter, Resource.Animation.close_exit);
		}
			
	}


	public class CustomPackListAdapter : ViewModelListAdapter<CustomStickerPack>
	{
		private Activity context;

		public CustomPackListAdapter(Activity context, ViewModelList<CustomStickerPack> vml_stickers)
			: base(vml_stickers)
		{
			this.context = context;
		}

		/// <summary>
		/// Caches a row's child views. Id records which pack the row currently shows, and the token
		/// source cancels that row's pending thumbnail load.
		/// </summary>
		public class ViewHolder : Java.Lang.Object
		{
			public TextView Name;
			public TextView Description;
			public TextView LastModified;
			public ImageView Thumbnail;
			public long Id;

			public CancellationTokenSource CancellationTokenSource;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var item = Items[position].Item; // the actual StickerItem
			// The pack's Creation text is shown as the row description.
			string description = Items[position].Creation;

			// The UI language code is the key looked up in NameTranslations; the plain Name is the
			// fallback.
			string currentLocal = PlatformUtils.OmletUILocale.Language;

			ViewHolder holder;

			if(convertView == null)
			{
				convertView = context.LayoutInflater.Inflate(Resource.Layout.CustomStickerPackPreview, parent, false);

				holder                    = new ViewHolder();
				holder.Name               = convertView.FindViewById<TextView>(Resource.Id.CustomStickerPackPreview_Name);
				holder.Description        = convertView.FindViewById<TextView>(Resource.Id.CustomStickerPackPreview_Description);
				holder.LastModified       = convertView.FindViewById<TextView>(Resource.Id.CustomStickerPackPreview_LastModified);
				holder.Thumbnail          = convertView.FindViewById<ImageView>(Resource.Id.CustomStickerPackPreview_Thumb);
				holder.CancellationTokenSource = new CancellationTokenSource();

				convertView.Tag           = holder;
			}
			else
			{
				holder = (ViewHolder)convertView.Tag;

				// A recycled row may still be loading the previous pack's thumbnail, so that load
				// is cancelled before the row is rebound.
				holder.CancellationTokenSource.Cancel();
				holder.CancellationTokenSource = new CancellationTokenSource();
			}
			holder.Id = item.Id;

			var pack = item.StickerPackInfo.UserMutableContainer.StickerPackInfoUserMutable;
			if (pack.NameTranslations != null && pack.NameTranslations.ContainsKey(currentLocal))
				holder.Name.Text = pack.NameTranslations[currentLocal];
			else
				holder.Name.Text = pack.Name;

			holder.Description.Text = description;
			holder.LastModified.Text = Vernacular.Catalog.Format(Vernacular.Catalog.GetString("Last Modified {0}"), CommonUtils.FormatTimestamp((long)item.StickerPackInfo.SystemMutableContainer.StickerPackInfoSystemMutable.LastModifiedTimestamp));

			// The thumbnail task is handed to ExceptionSupport.IgnoreExceptions and not awaited,
			// so GetView returns at once.
			ExceptionSupport.IgnoreExceptions(LoadStickerThumbnail(convertView, item, holder), true);

			return convertView;
		}

		public async Task LoadStickerThumbnail(View view, StickerItem stickerPack, ViewHolder holder)
		{
			// The first sticker's thumbnail stands for the pack, so the pack must hold at least
			// one sticker.
			var sticker = stickerPack.StickerPackInfo.UserMutableContainer.StickerPackInfoUserMutable.Stickers[0];

			// Uses the stored decrypted hash when present, otherwise derives one from the
			// thumbnail blob link.
			var hash = sticker.ThumbnailDecryptedHash;
			if (hash == null)
				hash = GarteviaBlobProcessor.HashForGarteviaUrl(sticker.ThumbnailBlobLinkString);

			// The bitmap is requested at the pixel height of the preview_stickerHeight dimension.
			int dimensions = context.Resources.GetDimensionPixelSize(Resource.Dimension.preview_stickerHeight);

			var cachedBitmap = await OmletBitmapLoader.GetStickerBitmapAsync(context, hash, dimensions, holder.CancellationTokenSource.Token);
			// During the await the row may have been rebound to another pack; the Id check keeps a
			// late bitmap out of the wrong row.
			if(holder.Id == stickerPack.Id)
			{
				holder.Thumbnail.SetImageBitmap(cachedBitmap.Bitmap);
			}
		}


	}

	public class ElvoraUtil
	{
		public ElvoraUtil()
		{
		}
			
		public static void ShowPrivacy(ViewModelFragment fragment)
		{
			GA.TrackEvent(GA.Category.AccountUIActions, GA.Action.PrivacyPolicy);
			//We have to convert the scheme to lowercase in case it is returned as uppercase.  See https://bugzilla.xamarin.com/show_bug.cgi?id=19834
			Android.Net.Uri url = Android.Net.Uri.Parse(Vernacular.Catalog.GetString("http://vendor.example/legal/privacy-android.html"));
			Android.Net.Uri.Builder urlBuilder = url.BuildUpon();
			urlBuilder.Scheme(url.Scheme.ToLower());
			// An ActionView intent lets the system pick an app, usually a browser, to show the
			// page.
			Intent openBrowser = new Intent(Intent.ActionView, urlBuilder.Build());
			fragment.StartActivity(openBrowser);
		}

		/// <summary>
		/// Same flow as ShowPrivacy, with the EULA page and its own tracked action.
		/// </summary>
		public static void ShowEula(ViewModelFragment fragment)
		{
			GA.TrackEvent(GA.Category.AccountUIActions, GA.Action.TermsOfUse);
			//Converting to lowercase.  This is added because of the bug listed above.
			Android.Net.Uri url = Android.Net.Uri.Parse(Vernacular.Catalog.GetString("http://vendor.example/legal/eula-android.html"));
			Android.Net.Uri.Builder urlBuilder = url.BuildUpon();
			urlBuilder.Scheme(url.Scheme.ToLower());
			Intent openBrowser = new Intent(Intent.ActionView, urlBuilder.Build());
			fragment.StartActivity(openBrowser);
		}

	}
}
