/*
 * Runs a three-tab settings screen for a feed, with Details, Photos and Share tabs, and shows the
 * selected tab's child fragment in the SettingsContent container. Each child fragment is created
 * the first time its tab is chosen and is added under a tag. After that it is detached and
 * attached again rather than rebuilt, and OnCreate uses the tags to find it again after a state
 * restore. _CurrentActiveButton records which tab is showing. It blocks repeat clicks on the
 * current tab and decides which tab ReloadNavigator highlights. OnDestroyView resets it so that
 * the next OnCreateView selects Details again.
 */
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Core;


namespace App.Droid
{
    public class FeedSettingsFragment : ViewModelFragment
    {
        /// <summary>
        /// Created and registered in OnCreate, before OnCreateView reads the tab labels from it.
        /// </summary>
        private FeedSettingsViewModel _ViewModel;

        /// <summary>
        /// Each child fragment is null until its tab is first chosen, unless OnCreate found it by
        /// tag after a restore.
        /// </summary>
        private FeedSettingsDetailsFragment _DetailsFragment;
        private FeedSettingsPhotosFragment _PhotosFragment;
        private FeedSettingsShareFragment _ShareFragment;

        private LinearLayout _DetailsButton;
        private LinearLayout _PhotosButton;
        private LinearLayout _ShareButton;
        private ImageView _DetailsImageView;
        private ImageView _PhotosImageView;
        private ImageView _ShareImageView;
        private TextView _DetailsTextView;
        private TextView _PhotosTextView;
        private TextView _ShareTextView;

        /// <summary>
        /// Label colour for unselected tabs. ReloadNavigator paints the selected tab's label white.
        /// </summary>
        private const string TextViewDeactiveColor = "#6F6F72";

        /// <summary>
        /// None means no tab is showing. Because it matches none of the click guards, the first
        /// click on any tab goes through.
        /// </summary>
        private enum ActiveButtonState
        {
            Details = 0,
            Photos = 1,
            Share = 2,
            None = 3
        };

        private ActiveButtonState _CurrentActiveButton = ActiveButtonState.None;

        public FeedSettingsFragment ()
            : base ()
        {
        }

        #region Fragment Lifecycle

        public override void OnCreate (Bundle savedInstanceState)
        {
            base.OnCreate (savedInstanceState);
            // After a restore, the child fragment manager already holds the fragments added
            // earlier under these tags. Picking them up here lets the click handlers attach them
            // instead of adding a second copy.
            if (null != savedInstanceState) {
                _DetailsFragment = ChildFragmentManager.FindFragmentByTag ("Details") as FeedSettingsDetailsFragment;
                _PhotosFragment = ChildFragmentManager.FindFragmentByTag ("Photos") as FeedSettingsPhotosFragment;
                _ShareFragment = ChildFragmentManager.FindFragmentByTag ("Share") as FeedSettingsShareFragment;
            }
            _ViewModel = new FeedSettingsViewModel ();
            RegisterViewModel (_ViewModel);
        }

        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate (Resource.Layout.feed_settings_fragment, null);
            _DetailsButton = view.FindViewById<LinearLayout> (Resource.Id.DetailsLayout);
            _DetailsImageView = view.FindViewById<ImageView> (Resource.Id.DetailsImageView);
            _DetailsTextView = view.FindViewById<TextView> (Resource.Id.DetailsTextView);
            _DetailsTextView.Text = _ViewModel.LocalizedGroupDetails;
            _DetailsButton.Click += OnDetailsButtonClick;

            _PhotosButton = view.FindViewById<LinearLayout> (Resource.Id.PhotosLayout);
            _PhotosImageView = view.FindViewById<ImageView> (Resource.Id.PhotosImageView);
            _PhotosTextView = view.FindViewById<TextView> (Resource.Id.PhotosTextView);
            _PhotosTextView.Text = _ViewModel.LocalizedPhotos;
            _PhotosButton.Click += OnPhotosButtonClick;

            _ShareButton = view.FindViewById<LinearLayout> (Resource.Id.ShareLayout);
            _ShareImageView = view.FindViewById<ImageView> (Resource.Id.ShareImageView);
            _ShareTextView = view.FindViewById<TextView> (Resource.Id.ShareTextView);
            _ShareTextView.Text = _ViewModel.LocalizedShared;
            _ShareButton.Click += OnShareButtonClick;

            // Opens the Details tab for each newly built view. _CurrentActiveButton is None at
            // this point, either at first or after OnDestroyView, so the guard does not return
            // early. The null arguments are not used by the handler.
            OnDetailsButtonClick (null, null);
            return view;
        }

        public override void OnDestroyView ()
        {
            // Removes the handlers from the views that are being torn down. Resetting to None
            // matters: without it, Details would still count as active, OnDetailsButtonClick would
            // return early, and the new view would show no tab content.
            _DetailsButton.Click -= OnDetailsButtonClick;
            _PhotosButton.Click -= OnPhotosButtonClick;
            _ShareButton.Click -= OnShareButtonClick;
            _CurrentActiveButton = ActiveButtonState.None;
            base.OnDestroyView ();
        }

        #endregion

        /// <summary>
        /// Detaches every child that exists in a single transaction and skips those not yet
        /// created. A detached fragment stays in the manager without its view, so it can be
        /// attached again later.
        /// </summary>
        private void DetachChildFragments ()
        {
            var transaction = ChildFragmentManager.BeginTransaction ();
            if (null != _DetailsFragment) {
                transaction.Detach (_DetailsFragment);
            }
            if (null != _PhotosFragment) {
                transaction.Detach (_PhotosFragment);
            }
            if (null != _ShareFragment) {
                transaction.Detach (_ShareFragment);
            }
            transaction.Commit ();
        }

        /// <summary>
        /// Puts all three tabs in the unselected look, so that ReloadNavigator only has to
        /// highlight one tab.
        /// </summary>
        private void SetViewsDeactive ()
        {
            _DetailsTextView.SetTextColor (Color.ParseColor (TextViewDeactiveColor));
            _PhotosTextView.SetTextColor (Color.ParseColor (TextViewDeactiveColor));
            _ShareTextView.SetTextColor (Color.ParseColor (TextViewDeactiveColor));
            _DetailsImageView.SetBackgroundResource (Resource.Drawable.DetailsDeactive);
            _PhotosImageView.SetBackgroundResource (Resource.Drawable.PhotosDeactive);
            _ShareImageView.SetBackgroundResource (Resource.Drawable.ShareDeactive);
        }

        /// <summary>
        /// For example, with Photos active all three tabs turn grey, then the Photos label turns
        /// white and its icon switches to PhotosActive. With None, every tab stays grey.
        /// </summary>
        private void ReloadNavigator ()
        {
            SetViewsDeactive ();
            switch (_CurrentActiveButton) {
            case ActiveButtonState.Details:
                _DetailsTextView.SetTextColor (Color.White);
                _DetailsImageView.SetBackgroundResource (Resource.Drawable.DetailsActive);
                break;
            case ActiveButtonState.Photos:
                _PhotosTextView.SetTextColor (Color.White);
                _PhotosImageView.SetBackgroundResource (Resource.Drawable.PhotosActive);
                break;
            case ActiveButtonState.Share:
                _ShareTextView.SetTextColor (Color.White);
                _ShareImageView.SetBackgroundResource (Resource.Drawable.ShareActive);
                break;
            }
        }

        /// <summary>
        /// Checks the guard, detaches the other children, records the new state, shows Details,
        /// then repaints the tabs. On the first click it builds the fragment and adds it under the
        /// tag "Details", which OnCreate looks up after a restore. On later clicks it attaches the
        /// existing instance again.
        /// </summary>
        private void OnDetailsButtonClick (object sender, System.EventArgs eventArgs)
        {
            if (ActiveButtonState.Details == _CurrentActiveButton) {
                return;
            }

            DetachChildFragments ();
            _CurrentActiveButton = ActiveButtonState.Details;
            if (null == _DetailsFragment) {
                _DetailsFragment = new FeedSettingsDetailsFragment ();
                // Hands this fragment's own Arguments to the child, which is how a child such as
                // FeedSettingsShareFragment gets the feed id it reads in its OnCreate.
                _DetailsFragment.Arguments = Arguments;
                ChildFragmentManager.BeginTransaction ().Add (Resource.Id.SettingsContent, _DetailsFragment, "Details").Commit ();
            } else {
                ChildFragmentManager.BeginTransaction ().Attach (_DetailsFragment).Commit ();
            }

            ReloadNavigator ();
        }

        /// <summary>
        /// Same steps as OnDetailsButtonClick, for the Photos tab and the tag "Photos".
        /// </summary>
        private void OnPhotosButtonClick (object sender, System.EventArgs eventArgs)
        {
            if (ActiveButtonState.Photos == _CurrentActiveButton) {
                return;
            }

            DetachChildFragments ();
            _CurrentActiveButton = ActiveButtonState.Photos;
            if (null == _PhotosFragment) {
                _PhotosFragment = new FeedSettingsPhotosFragment ();
                _PhotosFragment.Arguments = Arguments;
                ChildFragmentManager.BeginTransaction ().Add (Resource.Id.SettingsContent, _PhotosFragment, "Photos").Commit ();
            } else {
                ChildFragmentManager.BeginTransaction ().Attach (_PhotosFragment).Commit ();
            }

            ReloadNavigator ();
        }

        /// <summary>
        /// Same steps as OnDetailsButtonClick, for the Share tab and the tag "Share".
        /// </summary>
        private void OnShareButtonClick (object sender, System.EventArgs eventArgs)
        {
            if (ActiveButtonState.Share == _CurrentActiveButton) {
                return;
            }

            DetachChildFragments ();
            _CurrentActiveButton = ActiveButtonState.Share;
            if (null == _ShareFragment) {
                _ShareFragment = new FeedSettingsShareFragment ();
                _ShareFragment.Arguments = Arguments;
                ChildFragmentManager.BeginTransaction ().Add (Resource.Id.SettingsContent, _ShareFragment, "Share").Commit ();
            } else {
                ChildFragmentManager.BeginTransaction ().Attach (_ShareFragment).Commit ();
            }

            ReloadNavigator ();
        }


    }
}
