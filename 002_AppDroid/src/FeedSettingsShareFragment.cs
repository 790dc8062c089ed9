/*
 * Shows a shareable link for one feed. OnCreate reads the feed id from Arguments and builds the
 * view model, passing in this fragment. OnCreateView asks the view model for the link without
 * waiting for it. When the link arrives, the link, the copy label and the share button are shown
 * and their click handlers are hooked up. The clicks call back into the view model, and the public
 * CopyTextToClipboard and LaunchSharingScreen methods are there for the view model, which holds
 * this fragment, to call.
 */
using System;

using Android.OS;
using Android.Views;
using Android.Text;
using Android.Widget;
using Android.Content;

using Core;

namespace App.Droid
{
    public class FeedSettingsShareFragment : ViewModelFragment, IFeedSettingsShareNativeBinding
    {
        private FeedSettingsShareViewModel _ViewModel;
        private TextView _ShareMessageTextView;
        private TextView _CopyLinkTextView;
        private TextView _LinkTextView;
        private Button _ShareButton;
        private long _FeedId;

        public FeedSettingsShareFragment ()
            : base ()
        {
        }

        #region Fragment Lifecycle

        public override void OnCreate (Bundle savedInstanceState)
        {
            base.OnCreate (savedInstanceState);
            // The key has to match the one the parent put into the Arguments bundle it passes on.
            // If the key is missing, Bundle.GetLong returns 0.
            _FeedId = Arguments.GetLong ("zaldaria.intent.extra.FEED_ID");
            _ViewModel = new FeedSettingsShareViewModel (_FeedId, this);
        }

        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate (Resource.Layout.feed_settings_share_fragment, null);
            _ShareMessageTextView = view.FindViewById<TextView> (Resource.Id.ShareMessageTextView);
            _CopyLinkTextView = view.FindViewById<TextView> (Resource.Id.CopyLinkTextView);
            _LinkTextView = view.FindViewById<TextView> (Resource.Id.LinkTextView);
            _ShareButton = view.FindViewById<Button> (Resource.Id.shareButton);

            _ShareMessageTextView.Text = _ViewModel.LocalizedShareDetails;
            _CopyLinkTextView.Text = _ViewModel.LocalizedCopyLink;
            _ShareButton.Text = _ViewModel.LocalizedShareThisChat;
            // If the link task is cancelled or faults, nothing is shown or hooked up, and the link
            // controls stay as the layout leaves them. The UI changes go through DispatchAdapter.
            // They are skipped if the fragment has been destroyed by the time the link arrives.
            _ViewModel.ShareGroup().ContinueWith(t => {
                if (t.IsCanceled || t.IsFaulted) {
                    return;
                }
                new DispatchAdapter().Invoke(() => {
                    if (IsDestroyed) {
                        return;
                    }
                    _LinkTextView.Text = t.Result;
                    // The handlers are attached only after a link exists, so tapping the link or
                    // the button before then does nothing.
                    _LinkTextView.Click += OnCopyLinkClick;
                    _ShareButton.Click += OnShareButtonClick;
                    _CopyLinkTextView.Visibility = ViewStates.Visible;
                    _LinkTextView.Visibility = ViewStates.Visible;
                    _ShareButton.Visibility = ViewStates.Visible;
                });
            }).IgnoreExceptions (true);
            return view;
        }

        #endregion

        public void CopyTextToClipboard (string copyText)
        {
            // Android versions before Honeycomb only have the older Android.Text.ClipboardManager,
            // which is set through its Text property. Later versions use a plain-text ClipData
            // with an empty label. In both cases the work runs through DispatchAdapter and stops
            // if the fragment has been destroyed.
            if (Build.VERSION.SdkInt < BuildVersionCodes.Honeycomb) {
                new DispatchAdapter ().Invoke (delegate {
                    if (IsDestroyed) {
                        return;
                    }
                    var clipBoard = (global::Android.Text.ClipboardManager)Activity.GetSystemService (Context.ClipboardService);
                    clipBoard.Text = copyText;
                });
            } else {
                new DispatchAdapter ().Invoke (delegate {
                    if (IsDestroyed) {
                        return;
                    }
                    var clipBoard = (global::Android.Content.ClipboardManager)Activity.GetSystemService (Context.ClipboardService);
                    var clip = ClipData.NewPlainText (string.Empty, copyText);
                    clipBoard.PrimaryClip = clip;
                });
            }
        }

        /// <summary>
        /// Opens the ShareChat screen for the given feed from this fragment's Activity.
        /// </summary>
        public void LaunchSharingScreen(long feedId)
        {
            ShareChat.Launch(Activity, feedId);
        }

        private void OnCopyLinkClick (object sender, System.EventArgs eventArgs)
        {
            _ViewModel.CopyUrl();
        }

        private void OnShareButtonClick (object sender, System.EventArgs eventArgs)
        {
            _ViewModel.ShareOptions();
        }


    }
}
