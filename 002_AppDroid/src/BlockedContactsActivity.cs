/*
 * Shows the blocked contacts, with the activity acting only as a host that adds a
 * BlockedContactsFragment under a tag, so re-creation reuses the existing fragment. The fragment
 * binds the view model's BlockedContacts list to a BlockedContactsItemAdapter. While started, it
 * listens to that list's OnUpdate to switch between a counted heading and an empty-state section.
 * Tapping a row opens that contact's identity through a content-provider URI. The adapter recycles
 * row views through a ViewHolder that remembers the bound contact Id and a
 * CancellationTokenSource, so a reused row can drop or cancel a thumbnail load meant for its
 * previous contact.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using Core;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Text.Method;
using System.Threading;
using System.Linq;

namespace App.Droid
{
	[Activity (Label = "@string/BlockedContacts")]			
	public class BlockedContactsActivity : BaseSherlockActivity
	{
		private const string TagCloudStorage = "blocked_contacts";

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			Title =  Vernacular.Catalog.GetString("Blocked contacts");
			SetContentView(Resource.Layout.content_frame);
			// The tag lookup finds a fragment that the FragmentManager restored, so only a missing
			// one is created and added.
			var fragment = FragmentManager.FindFragmentByTag (TagCloudStorage);
			if (fragment == null) {
				fragment = new BlockedContactsFragment ();
				FragmentManager.BeginTransaction ().Add (Resource.Id.frame, fragment, TagCloudStorage).Commit ();
			}
		}
			
		public override bool NavigateUpTo (Intent upIntent)
		{
			OnBackPressed ();
			return true;
		}
			
		public override void OnBackPressed ()
		{
			Finish ();
			OverridePendingTransition (Resource.Animation.slide_in, Resource.Animation.slide_out);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId) {
				case global::Android.Resource.Id.Home:
					Finish();
					OverridePendingTransition (Resource.Animation.slide_in, Resource.Animation.slide_out);
					return true;
			}
			return base.OnOptionsItemSelected(item);
		}
	}

	public class BlockedContactsFragment : ViewModelFragment
	{
		/// <summary>
		/// Created in OnCreate, which runs before OnCreateView reads its list and localized text.
		/// </summary>
		BlockedContactsViewModel _ViewModel;
		TextView _BlockedContactsTitleTextView;
		ListView _BlockedContactsListView;
		View _BlockedContactsLine;
		RelativeLayout _NoBlockedContactsLayout;
		ImageView _NoBlockedContactsTitleImageView;
		TextView _NoBlockedContactsTitleTextView;

		/// <summary>
		/// Takes each inflated view, child view and row holder through RegisterDispose, and
		/// receives this fragment's OnStart, OnStop and OnDestroyView calls.
		/// </summary>
		OmletBitmapTracker _Tracker;

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			_ViewModel = new BlockedContactsViewModel ();
			RegisterViewModel (_ViewModel);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// A new tracker is made for each view creation, so the views registered below belong
			// to this view instance, which OnDestroyView hands back through
			// _Tracker.OnDestroyView.
			_Tracker = new OmletBitmapTracker ();

			var view = inflater.Inflate (App.Droid.Resource.Layout.blockedcontacts_fragment, null);
			_Tracker.RegisterDispose (view);

			_BlockedContactsTitleTextView = view.FindViewById<TextView> (Resource.Id.blockedcontacts_title);
			_Tracker.RegisterDispose (_BlockedContactsTitleTextView);
			_BlockedContactsListView = view.FindViewById<ListView> (Resource.Id.blockedContactsListView);
			_Tracker.RegisterDispose (_BlockedContactsListView);
			// The adapter shares this tracker, so row views and holders created later are
			// registered with the same lifecycle.
			_BlockedContactsListView.Adapter = new BlockedContactsItemAdapter (_ViewModel.BlockedContacts, _Tracker);
			_BlockedContactsListView.ItemClick += OnBlockedContactListItemClick;
			_BlockedContactsLine = view.FindViewById <View> (Resource.Id.listLine);
			_Tracker.RegisterDispose (_BlockedContactsLine);

			_NoBlockedContactsLayout = view.FindViewById<RelativeLayout> (Resource.Id.NoBlockedContactsSection);
			_Tracker.RegisterDispose (_NoBlockedContactsLayout);
			_NoBlockedContactsTitleTextView = view.FindViewById <TextView> (Resource.Id.no_blockedcontacts_title);
			_Tracker.RegisterDispose (_NoBlockedContactsTitleTextView);

			_NoBlockedContactsTitleTextView.Text = _ViewModel.LocalizedBlockText;

			return view;
		}

		void OnBlockedContactListItemClick(object sender, ListView.ItemClickEventArgs e)
		{
			var adapter = (BlockedContactsItemAdapter)_BlockedContactsListView.Adapter;
			// The click position goes through TranslatePosition before it indexes Items, because a
			// list position and an item index need not be the same number.
			var index = adapter.TranslatePosition(e.Position);

			var BlockedContact = _ViewModel.BlockedContacts.Items [index];

			// Builds a URI from the contact's Id under Identities and views it with the identity
			// MIME type. Restricting the intent to this app's package keeps it from resolving to
			// other apps.
			var blockedContactsUri = OSMContentProvider.UriForItem(OSMContentProvider.Provided.Identities, BlockedContact.Id);
			var intent = new Intent(Intent.ActionView);
			intent.SetPackage(Activity.PackageName);
			intent.SetDataAndType(blockedContactsUri, "vnd.zaldaria/identity");
			StartActivity(intent);
			Activity.OverridePendingTransition (Resource.Animation.slide_up, Resource.Animation.fade_noop);
		}

		public override void OnCreateOptionsMenu (IMenu menu, MenuInflater inflater)
		{
			inflater.Inflate (Resource.Menu.empty, menu);
			base.OnCreateOptionsMenu (menu, inflater);
		}

		public override void OnStart()
		{
			base.OnStart();
			_Tracker.OnStart();
			// Subscribing only while started keeps updates away from the views while stopped. The
			// direct call that follows brings the screen up to date with any changes made in the
			// meantime.
			_ViewModel.BlockedContacts.OnUpdate += OnBlockedContactsUpdated;
			OnBlockedContactsUpdated (this, null);
		}

		public override void OnStop()
		{
			_ViewModel.BlockedContacts.OnUpdate -= OnBlockedContactsUpdated;
			_Tracker.OnStop();
			base.OnStop();
		}

		void OnBlockedContactsUpdated(object sender, System.EventArgs e)
		{
			// With one or more contacts, the heading and divider show and the empty-state section
			// hides; with zero, the reverse happens.
			_BlockedContactsTitleTextView.Visibility = _ViewModel.BlockedContacts.Items.Count() > 0 ? ViewStates.Visible : ViewStates.Gone;
			_BlockedContactsLine.Visibility = _ViewModel.BlockedContacts.Items.Count() > 0 ? ViewStates.Visible : ViewStates.Gone;
			if (_ViewModel.BlockedContacts.Items.Count () > 0) {
				string title;
				int count = _ViewModel.BlockedContacts.Items.Count ();
				// The count goes before a noun picked by count, for example 1 gives "1 blocked
				// contact" and 3 gives "3 blocked contacts". The long last argument is a note for
				// translators, not text that is shown.
				title = string.Format ("{0} {1}", count, Vernacular.Catalog.GetPluralString ("blocked contact", "blocked contacts", count, "Heading for the Blocked Contacts page. Depending on how many are blocked it will decide whether it should use the singular or a plural format. The different boxes are for the different singular and plural forms.; https://screenshots.example/translation/2014_June_V1/BlockedContactsHtmlProvider_89.jpg ; https://screenshots.example/translation/2014_June_V1/BlockedContactsHtmlProvider_89_2.jpg"));
				_BlockedContactsTitleTextView.Text = title;
			}
			_NoBlockedContactsLayout.Visibility = _ViewModel.BlockedContacts.Items.Count() == 0 ? ViewStates.Visible : ViewStates.Gone;
		}

		public override void OnDestroyView ()
		{
			// Detaching here matches the attach in OnCreateView, so a rebuilt view does not fire
			// this handler twice.
			_BlockedContactsListView.ItemClick -= OnBlockedContactListItemClick;

			_Tracker.OnDestroyView ();
			base.OnDestroyView ();
		}
	}

	class BlockedContactsItemAdapter : ViewModelListAdapter<BlockedContactsItem>
	{
		OmletBitmapTracker _Tracker;

		/// <summary>
		/// A recycled row keeps its ViewHolder in Tag. If it still shows the same contact and its
		/// token is not canceled, the existing thumbnail load is kept. Otherwise the old load is
		/// canceled and a fresh token is created for the new one.
		/// </summary>
		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			var view = convertView;

			ViewHolder holder;

			var blockedContact = Items [position];
			bool stayingInPlace = false;
			if (view == null) {
				// A new row inflates the grid item layout and hides its checkbox; Invisible rather
				// than Gone keeps the checkbox's space in the layout.
				view = ((Activity)parent.Context).LayoutInflater.Inflate (Resource.Layout.fastshare_grid_item, null);
				holder = new ViewHolder ();
				holder.BlockedContactsIcon = view.FindViewById<FixedSizeImageView> (Resource.Id.fastShareContactIcon);
				holder.BlockedContactsName = view.FindViewById<TextView> (Resource.Id.contactName);
				holder.BlockedContactsInfo = view.FindViewById<TextView> (Resource.Id.contactInfo);
				holder.CancellationTokenSource = new CancellationTokenSource ();
				var checkbox = view.FindViewById<CheckBox> (Resource.Id.fastShareItemsSelected);
					checkbox.Visibility = ViewStates.Invisible;
				view.Tag = holder;
				// Registers the row, its holder and, through the holder, each of its child views,
				// so the tracker handles them all together.
				_Tracker.RegisterDispose (view);
				_Tracker.RegisterDispose (holder);
				holder.RegisterDispose (_Tracker);
			} else {
				holder = (ViewHolder)view.Tag;

				if (blockedContact.Id == holder.Id && !holder.CancellationTokenSource.IsCancellationRequested) {
					stayingInPlace = true;
				} else {
					holder.CancellationTokenSource.Cancel ();
					holder.CancellationTokenSource = new CancellationTokenSource ();
				}
			}

			// The Id is set before LoadThumbnail, so the Id that method captures matches the
			// contact being bound.
			holder.Id = blockedContact.Id;
			holder.BlockedContactsName.Text = blockedContact.DisplayName;
			holder.BlockedContactsInfo.Text = blockedContact.DisplayPrincipal;

			if (!stayingInPlace) {
				LoadThumbnail (view, blockedContact, holder);
			}
			return view;
		}

		private void LoadThumbnail (View view, BlockedContactsItem contact, ViewHolder holder)
		{
			long tag = holder.Id;
			if (tag != ((ViewHolder)view.Tag).Id) {
				return;
			}

			// Width is 0 before the icon has been laid out; in that case, 120 dip converted to
			// pixels becomes the maximum size.
			int outputSize = holder.BlockedContactsIcon.Width;
			if (outputSize == 0) {
				outputSize = PlatformUtils.ConvertDipToPix (120);
			}

			_Tracker.GetProfileBitmapFromHash (contact.ThumbnailHash,
				maxSize: outputSize,
				filter: BlobFilter.None,
				ct: holder.CancellationTokenSource.Token,
				loaded:(b, initial)=>{
					// Compares the Id captured when the request started with the holder's current
					// Id. If the row has since been bound to another contact, it returns false and
					// leaves the icon as it is.
					if (tag != ((ViewHolder)view.Tag).Id) {
						return false;
					}
					holder.BlockedContactsIcon.SetImageBitmap (b);
					System.Console.WriteLine ("BLOCKED GOT IT");
					return true;
				},
				preRecycle:()=>{
					// Clears the icon when the tracker calls preRecycle, so the view stops
					// referencing that bitmap.
					holder.BlockedContactsIcon.SetImageBitmap (null);
				},
				useOmletIcon:false
			);
		}
		/// <summary>
		/// Derives from Java.Lang.Object so it can be stored in View.Tag.
		/// </summary>
		class ViewHolder : Java.Lang.Object
		{
			public long Id { get; set; }
			public FixedSizeImageView BlockedContactsIcon { get; set; }
			public TextView BlockedContactsName { get; set; }
			public TextView BlockedContactsInfo { get; set; }
			public CancellationTokenSource CancellationTokenSource { get; set; }

			/// <summary>
			/// Drops the references to the row's child views before the base disposal runs.
			/// </summary>
			protected override void Dispose(bool disposing)
			{
				this.BlockedContactsIcon = null;
				this.BlockedContactsName = null;
				this.BlockedContactsInfo = null;
				base.Dispose (disposing);
			}

			public void RegisterDispose (OmletBitmapTracker tracker)
			{
				tracker.RegisterDispose(BlockedContactsIcon);
				tracker.RegisterDispose (BlockedContactsName);
				tracker.RegisterDispose (BlockedContactsInfo);
			}
		}

		/// <summary>
		/// The tracker passed in is the fragment's own, and it is used for every row this adapter
		/// creates.
		/// </summary>
		public BlockedContactsItemAdapter (ViewModelList<BlockedContactsItem> model, OmletBitmapTracker tracker)
			: base(model)
		{
			this._Tracker = tracker;
		}
	}
}
