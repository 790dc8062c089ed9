/*
 * Shows the user's hidden contacts with a count heading, or an empty-state layout when there are
 * none. Tapping a row opens that identity's view. The view model is created once in OnCreate, and
 * the views and adapter are built in OnCreateView. While started, the fragment listens to the
 * list's OnUpdate event to refresh visibility and the heading. A bitmap tracker created with each
 * view takes all views for disposal and receives the start, stop and destroy-view calls. The
 * adapter shares that tracker to load row thumbnails asynchronously, with a cancellation source
 * per row.
 */
using System;
using System.Linq;
using System.Threading;

using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;

using Core;

namespace App.Droid
{
    public class UnpinContactsFragment : ViewModelFragment
    {
        /// <summary>
        /// Created in OnCreate, which must run before OnCreateView because the adapter and
        /// empty-state text read it there.
        /// </summary>
        private UnpinContactsViewModel _ViewModel;

        private TextView _UnpinContactsTitleTextView;
        private ListView _UnpinContactsListView;
        private View _UnpinContactsLine;

        private RelativeLayout _NoUnpinContactsLayout;
        private ImageView _NoUnpinContactsTitleImageView;
        private TextView _NoUnpinContactsTitleTextView;

        /// <summary>
        /// Replaced in every OnCreateView. Its OnStart, OnStop and OnDestroyView are driven from
        /// this fragment's matching lifecycle methods.
        /// </summary>
        private OmletBitmapTracker _Tracker;

        public UnpinContactsFragment()
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _ViewModel = new UnpinContactsViewModel();
            RegisterViewModel(_ViewModel);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            _Tracker = new OmletBitmapTracker();

            // Inflated with a null parent, so the root is not attached and layout params from a
            // container are not applied.
            View view = inflater.Inflate(Resource.Layout.fragment_unpin_contacts, null);
            _Tracker.RegisterDispose(view);

            _UnpinContactsTitleTextView = view.FindViewById<TextView>(Resource.Id.unpin_contacts_title);
            _Tracker.RegisterDispose(_UnpinContactsTitleTextView);

            _UnpinContactsListView = view.FindViewById<ListView>(Resource.Id.unpin_contacts_listview);
            _Tracker.RegisterDispose(_UnpinContactsListView);
            // The adapter reads the view model's UnpinContacts list directly and shares this
            // fragment's tracker for thumbnails.
            _UnpinContactsListView.Adapter = new UnpinContactsItemAdapter(_ViewModel.UnpinContacts, _Tracker);
            _UnpinContactsListView.ItemClick += OnUnpinContactListItemClick;

            _UnpinContactsLine = view.FindViewById<View>(Resource.Id.unpin_contacts_title_line);
            _Tracker.RegisterDispose(_UnpinContactsLine);

            _NoUnpinContactsLayout = view.FindViewById<RelativeLayout>(Resource.Id.unpin_contacts_no_unpin_contacts);
            _Tracker.RegisterDispose(_NoUnpinContactsLayout);

            _NoUnpinContactsTitleTextView = view.FindViewById<TextView>(Resource.Id.unpin_contacts_no_unpin_contacts_text);
            _Tracker.RegisterDispose(_NoUnpinContactsTitleTextView);
            _NoUnpinContactsTitleTextView.Text = _ViewModel.LocalizedUnpinText;

            return view;
        }

        private void OnUnpinContactListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            UnpinContactsItemAdapter adapter = (UnpinContactsItemAdapter)_UnpinContactsListView.Adapter;
            // The row position goes through TranslatePosition before indexing the view model's
            // Items.
            int index = adapter.TranslatePosition(e.Position);

            UnpinContactsItem item = _ViewModel.UnpinContacts.Items[index];

            Android.Net.Uri profileUri = OSMContentProvider.UriForItem(OSMContentProvider.Provided.Identities, item.Id);

            Intent intent = new Intent(Intent.ActionView);
            intent.SetPackage(Activity.PackageName);
            intent.SetDataAndType(profileUri, "vnd.zaldaria/identity");
            StartActivity(intent);
            Activity.OverridePendingTransition(Resource.Animation.cardstack_open_enter, Resource.Animation.cardstack_open_exit);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.unpin_contacts, menu);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override void OnStart()
        {
            base.OnStart();
            _Tracker.OnStart();

            // The subscription lasts only from start to stop. The handler is called once here by
            // hand, so the views match the current list even if no update event arrives.
            _ViewModel.UnpinContacts.OnUpdate += OnUnpinContactsUpdated;

            OnUnpinContactsUpdated(this, null);
        }

        public override void OnStop()
        {
            _ViewModel.UnpinContacts.OnUpdate -= OnUnpinContactsUpdated;
            _Tracker.OnStop();
            base.OnStop();
        }

        /// <summary>
        /// Items is counted each time it is used. With 3 items, the title and line are shown with
        /// "3" before the catalog's plural phrase, and the empty layout is hidden. With 0 items,
        /// the title and line are hidden and the empty layout is shown, leaving the old title text
        /// in place.
        /// </summary>
        private void OnUnpinContactsUpdated(object sender, EventArgs e)
        {
            _UnpinContactsTitleTextView.Visibility = _ViewModel.UnpinContacts.Items.Count() > 0 ? ViewStates.Visible : ViewStates.Gone;
            _UnpinContactsLine.Visibility = _ViewModel.UnpinContacts.Items.Count() > 0 ? ViewStates.Visible : ViewStates.Gone;

            if (_ViewModel.UnpinContacts.Items.Count() > 0)
            {
                int count = _ViewModel.UnpinContacts.Items.Count();
                
                // The count goes before the catalog's singular or plural phrase chosen for that
                // count. The last argument is a note for translators.
                var title0 = string.Format("{0} {1}", count, Vernacular.Catalog.GetPluralString("Hidden contact", "Hidden contacts", count, "Heading for the hid Contacts page. Depending on how many are blocked it will decide whether it should use the singular or a plural format. The different boxes are for the different singular and plural forms."));

                _UnpinContactsTitleTextView.Text = title0;
            }

            _NoUnpinContactsLayout.Visibility = _ViewModel.UnpinContacts.Items.Count() == 0 ? ViewStates.Visible : ViewStates.Gone;
        }

        public override void OnDestroyView()
        {
            // The click handler is removed before the tracker's OnDestroyView and the base call.
            _UnpinContactsListView.ItemClick -= OnUnpinContactListItemClick;
            _Tracker.OnDestroyView();
            base.OnDestroyView();
        }
    }

    /// <summary>
    /// Binds hidden contacts to recycled list rows. Each row's thumbnail load can be cancelled when
    /// the row is reused for another item.
    /// </summary>
    class UnpinContactsItemAdapter : ViewModelListAdapter<UnpinContactsItem>
    {
        /// <summary>
        /// Kept in the row's Tag. Id records which item the row is bound to, and
        /// CancellationTokenSource belongs to that row's current thumbnail load.
        /// </summary>
        class ViewHolder : Java.Lang.Object
        {
            public long Id { get; set; }
            public FixedSizeImageView UnpinContactsIcon { get; set; }
            public TextView UnpinContactsName { get; set; }
            public TextView UnpinContactsInfo { get; set; }
            public CancellationTokenSource CancellationTokenSource { get; set; }

            /// <summary>
            /// Drops the view references before the base dispose.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                UnpinContactsIcon = null;
                UnpinContactsName = null;
                UnpinContactsInfo = null;

                base.Dispose(disposing);
            }

            /// <summary>
            /// Registers the child views so the tracker disposes them together with the row.
            /// </summary>
            public void RegisterDispose(OmletBitmapTracker tracker)
            {
                tracker.RegisterDispose(UnpinContactsIcon);
                tracker.RegisterDispose(UnpinContactsName);
                tracker.RegisterDispose(UnpinContactsInfo);
            }
        }

        private OmletBitmapTracker _Tracker;

        public UnpinContactsItemAdapter(ViewModelList<UnpinContactsItem> model, OmletBitmapTracker tracker) : base (model)
        {
            _Tracker = tracker;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            ViewHolder holder;
            UnpinContactsItem item = Items[position];
            bool loadImage = false;

            // A new row finds its views, hides the checkbox, which as Invisible still keeps its
            // space, and gets a fresh token source. The row, the holder and its children are then
            // all registered with the tracker.
            if (view == null)
            {
                view = ((Android.App.Activity)parent.Context).LayoutInflater.Inflate(Resource.Layout.listitem_unpin_contacts, null);

                holder = new ViewHolder();

                holder.UnpinContactsIcon = view.FindViewById<FixedSizeImageView>(Resource.Id.unpin_contacts_icon);
                holder.UnpinContactsName = view.FindViewById<TextView>(Resource.Id.unpin_contacts_name);
                holder.UnpinContactsInfo = view.FindViewById<TextView>(Resource.Id.unpin_contacts_info);

                holder.CancellationTokenSource = new CancellationTokenSource();

                view.FindViewById<CheckBox>(Resource.Id.unpin_contacts_check_box).Visibility = ViewStates.Invisible;

                view.Tag = holder;

                _Tracker.RegisterDispose(view);
                _Tracker.RegisterDispose(holder);
                holder.RegisterDispose(_Tracker);
            }
            else
            {
                holder = (ViewHolder)view.Tag;

                // A recycled row already bound to the same item, with its load not cancelled, sets
                // loadImage true, which skips reloading the thumbnail. Otherwise the old load is
                // cancelled and a new source replaces it, so callbacks from the earlier load see a
                // cancelled token.
                if (item.Id == holder.Id && !holder.CancellationTokenSource.IsCancellationRequested)
                {
                    loadImage = true;
                }
                else
                {
                    holder.CancellationTokenSource.Cancel();
                    holder.CancellationTokenSource = new CancellationTokenSource();
                }
            }
            
            // Set before LoadThumbnail, which reads this Id as the row's tag.
            holder.Id = item.Id;
            
            holder.UnpinContactsName.Text = item.DisplayName;
            holder.UnpinContactsInfo.Text = item.DisplayPrincipal;

            if (!loadImage)
            {
                LoadThumbnail(view, item, holder);
            }

            return view;
        }

        private void LoadThumbnail(View view, UnpinContactsItem contact, ViewHolder holder)
        {
            // The captured Id is compared with the row's current holder again inside the callback.
            // A bitmap arriving after the row has been rebound to another item is dropped by
            // returning false.
            long tag = holder.Id;

            if (tag != ((ViewHolder)view.Tag).Id)
            {
                return;
            }

            // The width is 0 before the row is laid out, so the request falls back to 120 dip
            // converted to pixels.
            int size = holder.UnpinContactsIcon.Width;

            if (size == 0)
            {
                size = PlatformUtils.ConvertDipToPix(120);
            }

            _Tracker.GetProfileBitmapFromHash(contact.ThumbnailHash, size, BlobFilter.LongEdge, holder.CancellationTokenSource.Token, delegate(Bitmap bitmap, bool initial)
            {
                if (tag != ((ViewHolder)view.Tag).Id)
                {
                    return false;
                }

                holder.UnpinContactsIcon.SetImageBitmap(bitmap);

                return true;
            }, delegate()
            {
                // The second delegate clears the icon. The tracker decides when to call it.
                holder.UnpinContactsIcon.SetImageBitmap(null);
            }, false);
        }
    }
}
