/*
 * Shows the user's favorites as a list with section headers, or a placeholder with a star image
 * when the list is empty. The fragment creates a FavoritesViewModel in OnCreate and builds its
 * views in OnCreateView. It registers every view with one OmletBitmapTracker, which also receives
 * OnStart, OnStop and OnDestroyView. While resumed, it listens to the favorites list's OnUpdate
 * event to switch between the list and the placeholder. FavoritesItemAdapter renders rows from the
 * same list, reuses favorite-row views and loads circular icons through the tracker under a
 * cancellation token for each row. The adapter is attached only when the owner calls
 * TrySetAdapter, and it is detached by TryClearAdapter or OnDestroyView.
 */
using System;
using System.Threading;
using Core;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Graphics;
using Android.Content.Res;
using Android.Util;

namespace App.Droid
{
    public class FavoritesFragment : ViewModelFragment
    {
        private FavoritesViewModel _ViewModel;
        private ListView _FavoritesListView;
        private TextView _FavoritesTitleTextView;
        /// <summary>
        /// The hosting activity must implement this interface, because item clicks cast Activity to
        /// it; any other host throws InvalidCastException on the first click on a non-section row.
        /// </summary>
        public interface IFavoritesHandler
        {
            void FavoriteSelected(FavoriteGroup.FavoriteType favoriteType, long favoriteId);
        }
        private RelativeLayout _NoFavoritesLayout;
        private TextView _NoFavoritesTitleTextView;
        private TextView _NoFavoritesDescriptionTextView;
        /// <summary>
        /// Shared with the adapter: the views, the row holders and the adapter itself are
        /// registered here, and every bitmap load goes through it.
        /// </summary>
        private OmletBitmapTracker _Tracker;
        private FavoritesItemAdapter _FavoritesListAdapter;
        /// <summary>
        /// Guards the placeholder star load. A cancelled token means a new load may start, and a
        /// live token means one was already started for the current empty state.
        /// </summary>
        private CancellationTokenSource _NoFavoriteCancellationTokenSource;
        private ImageView _NoFavoriteImageView;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _ViewModel = new FavoritesViewModel();
            RegisterViewModel(_ViewModel);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _Tracker = new OmletBitmapTracker();

            // Created already cancelled so that the first empty-list update sees
            // IsCancellationRequested and starts the star image load.
            _NoFavoriteCancellationTokenSource = new CancellationTokenSource();
            _NoFavoriteCancellationTokenSource.Cancel();

            // Inflated with a null root, so the layout's root element gets no layout params from a
            // container and is not attached here; the caller attaches the returned view.
            View view = inflater.Inflate(Resource.Layout.favorites_fragment, null);
            _Tracker.RegisterDispose(view);

            _FavoritesListView = view.FindViewById<ListView>(Resource.Id.FavoritesListView);
            _Tracker.RegisterDispose(_FavoritesListView);

            _FavoritesTitleTextView = view.FindViewById<TextView>(Resource.Id.FavoritesTitleTextView);
            _FavoritesTitleTextView.Text = _ViewModel.LocalizedFavoriteTitle;
            _Tracker.RegisterDispose(_FavoritesTitleTextView);

            _NoFavoritesLayout = view.FindViewById<RelativeLayout>(Resource.Id.NoFavoritesLayout);
            _Tracker.RegisterDispose(_NoFavoritesLayout);

            _NoFavoritesTitleTextView = view.FindViewById<TextView>(Resource.Id.NoFavoriteTitleTextView);
            _NoFavoritesTitleTextView.Text = _ViewModel.LocalizedNoFavorite;
            _Tracker.RegisterDispose(_NoFavoritesTitleTextView);

            _NoFavoritesDescriptionTextView = view.FindViewById<TextView>(Resource.Id.NoFavoriteDescriptionTextView);
            _NoFavoritesDescriptionTextView.Text = _ViewModel.LocalizedStarFavorite;
            _Tracker.RegisterDispose(_NoFavoritesDescriptionTextView);

            _NoFavoriteImageView = view.FindViewById<ImageView>(Resource.Id.NoFavoriteImageView);
            _Tracker.RegisterDispose(_NoFavoriteImageView);

            _FavoritesListView.ItemClick += OnFavoriteListItemClick;

            return view;
        }

        /// <summary>
        /// Attaches the adapter once. It returns early if the list already has one; otherwise it
        /// reuses the existing adapter or builds a new one over the view model's Favorites. It
        /// reads the list view, so it must run after OnCreateView.
        /// </summary>
        public void TrySetAdapter()
        {
            if (_FavoritesListView.Adapter != null)
            {
                return;
            }
            if (_FavoritesListAdapter == null)
            {
                _FavoritesListAdapter = new FavoritesItemAdapter(_ViewModel.Favorites, _Tracker);
                _Tracker.RegisterDispose(_FavoritesListAdapter);
            }
            _FavoritesListView.Adapter = _FavoritesListAdapter;
        }

        /// <summary>
        /// Drops the adapter so that the next TrySetAdapter builds a fresh one over the current
        /// list; the old adapter stays registered with the tracker.
        /// </summary>
        public void TryClearAdapter()
        {
            _FavoritesListView.Adapter = null;
            _FavoritesListAdapter = null;
        }

        public override void OnStop()
        {
            base.OnStop();
            _Tracker.OnStop();
        }

        public override void OnStart()
        {
            base.OnStart();
            _Tracker.OnStart();
        }

		/// <summary>
		/// The order is: detach the click handler and the adapter first, then let the tracker
		/// handle its registered views, then call the base teardown.
		/// </summary>
		public override void OnDestroyView ()
		{
            _FavoritesListView.ItemClick -= OnFavoriteListItemClick;
            _FavoritesListView.Adapter = null;
            _FavoritesListAdapter = null;
            _Tracker.OnDestroyView();
			base.OnDestroyView ();
		}

        /// <summary>
        /// The update handler is attached only between OnResume and OnPause, so list changes made
        /// while paused do not toggle the placeholder until the next update after resuming.
        /// </summary>
        public override void OnResume()
        {
            _ViewModel.Favorites.OnUpdate += OnFavoritesUpdated;
            base.OnResume();
        }

        public override void OnPause()
        {
            base.OnPause();
            _ViewModel.Favorites.OnUpdate -= OnFavoritesUpdated;
        }

        private void OnFavoriteListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Positions index straight into Items because the adapter renders that same list; taps
            // on section headers are ignored.
            FavoriteGroup favoriteGroup = _ViewModel.Favorites.Items[e.Position];
            if (!favoriteGroup.IsSection)
            {
                ((IFavoritesHandler)Activity).FavoriteSelected(favoriteGroup.Type, favoriteGroup.Id);
            }
        }

        /// <summary>
        /// Example: when Items drops to 0, the placeholder is shown, and because the token is
        /// cancelled a fresh token starts the star load. When items return, the list is shown and
        /// the token is cancelled, so the next empty state loads the image again.
        /// </summary>
        private void OnFavoritesUpdated(object sender, EventArgs e)
        {
            if (_ViewModel.Favorites.Items.Count == 0)
            {
                _NoFavoritesLayout.Visibility = ViewStates.Visible;
                _FavoritesListView.Visibility = ViewStates.Gone;
                if (_NoFavoriteCancellationTokenSource.Token.IsCancellationRequested)
                {
                    _NoFavoriteCancellationTokenSource = new CancellationTokenSource();
                    // The success delegate returns true after showing the bitmap, and the second
                    // delegate clears the image view.
                    _Tracker.GetBitmapFromResource(Activity, Resource.Drawable.welcome_star, 0, _NoFavoriteCancellationTokenSource.Token, delegate(Bitmap bitmap, bool initial)
                    {
                        _NoFavoriteImageView.SetImageBitmap(bitmap);
                        return true;
                    }, delegate()
                    {
                        _NoFavoriteImageView.SetImageBitmap(null);
                    });
                }
            }
            else
            {
                _NoFavoritesLayout.Visibility = ViewStates.Gone;
                _FavoritesListView.Visibility = ViewStates.Visible;
                _NoFavoriteCancellationTokenSource.Cancel();
            }
        }
    }

    /// <summary>
    /// Binds FavoriteGroup items to two row layouts: section headers that show only a title, and
    /// favorite rows with a circular icon, an icon background and a title.
    /// </summary>
    internal class FavoritesItemAdapter : ViewModelListAdapter<FavoriteGroup>
    {
        private OmletBitmapTracker _Tracker;

        /// <summary>
        /// Stored in each row view's Tag. It records which favorite and which thumbnail hash the
        /// row shows, and its token cancels that row's pending icon load when the row is rebound.
        /// </summary>
        private class ViewHolder : Java.Lang.Object
        {
            public long Id;
            public FavoriteGroup.FavoriteType Type;
            public ImageView Icon;
            public View IconBackground;
            public TextView Title;
            public Byte[] ThumbnailHash;
            public bool IsSection;
            public CancellationTokenSource CancellationTokenSource;
            /// <summary>
            /// Clears the view references and the section flag before the base dispose; Id,
            /// ThumbnailHash and the token are left as they are.
            /// </summary>
            protected override void  Dispose(bool disposing)
            {
                this.Icon = null;
                this.IconBackground = null;
                this.Title = null;
                this.IsSection = false;
                base.Dispose(disposing);
            }

            public void RegisterDispose(OmletBitmapTracker tracker)
            {
                tracker.RegisterDispose(Icon);
                tracker.RegisterDispose(IconBackground);
                tracker.RegisterDispose(Title);
            }
        }
        
        

        public FavoritesItemAdapter(ViewModelList<FavoriteGroup> items, OmletBitmapTracker tracker) : base(items)
        {
            _Tracker = tracker;
        }

        /// <summary>
        /// Example: a recycled favorite row with the same Id and ThumbnailHash and an uncancelled
        /// token keeps its current icon. A different Id or hash cancels the old load, hides the
        /// icon background and starts a new load.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var view = convertView;

            ViewHolder holder;
            bool shouldLoadFeedIcon = false;
            FavoriteGroup favorite = Items[position];
            // Section rows are inflated fresh every time and never use convertView, and their
            // holder is not registered with the tracker.
            if (favorite.IsSection)
            {
                view = ((Activity)parent.Context).LayoutInflater.Inflate(Resource.Layout.FavoriteListSectionItem, null);

                holder = new ViewHolder();
                holder.IsSection = true;
                holder.Id = favorite.Id;
                holder.Title = view.FindViewById<TextView>(Resource.Id.SectionTextView);
                holder.Title.Text = favorite.Name;

                view.Tag = holder;

                return view;
            }
            // A missing view or a recycled section view needs the favorite-row layout; only
            // favorite rows are ever reused.
            if (view == null || ((ViewHolder)view.Tag).IsSection)
            {
                view = ((Activity)parent.Context).LayoutInflater.Inflate(Resource.Layout.FavoriteListItem, null);

                holder = new ViewHolder();
                holder.IsSection = false;
                holder.Icon = view.FindViewById<ImageView>(Resource.Id.FeedIcon);
                holder.IconBackground = view.FindViewById<View>(Resource.Id.FeedgroupIconBackground);
                holder.Title = view.FindViewById<TextView>(Resource.Id.FeedNameTextView);

                view.Tag = holder;

                _Tracker.RegisterDispose(view);
                holder.RegisterDispose(_Tracker);

                _Tracker.RegisterDispose(holder);

                // Each new favorite row starts with a live token, which is cancelled and replaced
                // whenever the row is rebound to a different favorite or thumbnail.
                holder.CancellationTokenSource = new CancellationTokenSource();
            }
            else
            {
                holder = (ViewHolder)view.Tag;

                // check if we're recycling without refreshing, or delete
                if (holder.Id == favorite.Id &&
                    CommonUtils.ByteArraysEqual(holder.ThumbnailHash, favorite.ThumbnailHash) &&
                    !holder.CancellationTokenSource.IsCancellationRequested)
                {
                    // True here means the row already holds or is loading this exact icon, so the
                    // LoadFeedIcon call below is skipped.
                    shouldLoadFeedIcon = true;
                }
                else
                {
                    holder.CancellationTokenSource.Cancel();
                    holder.CancellationTokenSource = new CancellationTokenSource();
                    // hide the old icon background
                    holder.IconBackground.Visibility = ViewStates.Invisible;
                }
            }

            var currentId = favorite.Id;
            holder.IsSection = favorite.IsSection;
            //There was a case where Favorites Grouping was a section, but when came back, it finds it's not.
            //This fixes it
            holder.Title.Text = favorite.Name;
            holder.Id = currentId;
            // Recorded so that the next rebinding of this row can compare hashes.
            holder.ThumbnailHash = favorite.ThumbnailHash;

            if (!shouldLoadFeedIcon)
            {
                this.LoadFeedIcon(view, holder, favorite);
            }
			return view;
		}

        /// <summary>
        /// Sizes the request to the icon's layout width, falling back to 60 dip when the width is
        /// not a positive pixel value (match_parent and wrap_content are negative).
        /// </summary>
        private void LoadFeedIcon(View v, ViewHolder holder, FavoriteGroup favorite)
        {
            var tag = favorite.Id;
            int dimension = holder.Icon.LayoutParameters.Width;
            if (dimension <= 0)
            {
                dimension = PlatformUtils.ConvertDipToPix(60);
            }
            // Set the displayed bitmap
            if (favorite.Type == FavoriteGroup.FavoriteType.Feed)
            {
                // Feed favorites look up the icon by Identifier and hash; every other type uses
                // the profile lookup by hash alone.
                _Tracker.GetFeedIconBitmapFromHash(
                favorite.Identifier, favorite.ThumbnailHash, dimension, BlobFilter.Circle,
                holder.CancellationTokenSource.Token,
                delegate(Bitmap bitmap, bool initial)
                {
                    // The row may have been rebound to another favorite before the bitmap arrives.
                    // Comparing the current Tag holder's Id with the id captured at request time
                    // keeps a stale bitmap off the row, and the callback returns false in that
                    // case.
                    if (((ViewHolder)v.Tag).Id != tag)
                    {
                        return false;
                    }
                    holder.Icon.SetImageBitmap(bitmap);
                    // Shows the background again after a rebind hid it.
                    holder.IconBackground.Visibility = ViewStates.Visible;
                    return true;
                },
                delegate()
                {
                    holder.Icon.SetImageBitmap(null);
                });
            }
            else
            {
                _Tracker.GetProfileBitmapFromHash(
                favorite.ThumbnailHash, 
                dimension, BlobFilter.Circle, holder.CancellationTokenSource.Token,
                delegate(Bitmap bitmap, bool initial)
                {
                    if (((ViewHolder)v.Tag).Id != tag)
                    {
                        return false;
                    }
                    holder.Icon.SetImageBitmap(bitmap);
                    return true;
                },
                delegate()
                {
                    holder.Icon.SetImageBitmap(null);
                }, false);
            }
        }

    }
}
