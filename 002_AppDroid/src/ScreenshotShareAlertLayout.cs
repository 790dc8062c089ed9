/*
 * Shows the screenshot-sharing popup as a view added straight to the window manager, so it
 * overlays other apps. Initialize inflates the layout and sizes the dialog from the display.
 * AttachToWindow must run before FeedSelected or any handler that touches Timer, because it
 * creates the timer. That timer closes the popup after ten seconds unless a feed or share choice
 * disables it. Choosing a feed collapses the feed list and shows the sender dialog. Send raises
 * SendMessage with the screenshot's file URI and the typed text, then animates the popup out.
 */
using System;
using System.Linq;
using System.Text;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Android.Graphics;

using Core;
using Vernacular;
using System.Timers;

namespace App.Droid
{
	public class ScreenshotShareAlertLayout: LinearLayout
	{
		public delegate void SendMessageHandler(string screenshotUri, string message);
		/// <summary>
		/// Pixels taken from each side of the dialog width.
		/// </summary>
		private static int DIALOG_MARGIN = 20; 
		/// <summary>
		/// Milliseconds before the popup closes itself: ten seconds.
		/// </summary>
		private static int POPUP_TIMEOUT = 10000;
		private SwipeableLayout _ContentLayout;
		private IWindowManager _WindowManager;
		private LinearLayout _FeedsLayout;
		private LinearLayout _ShareLayout;
		private SenderDialogLayout _SenderLayout;
		public event SendMessageHandler SendMessage;
		private Timer _Timer;
		private string _ScreenshotPath;

		public ScreenshotShareAlertLayout(Context context) : base(context) {
			this.Initialize ();
		}

		/// <summary>
		/// Write-only; setting it starts loading the preview at once.
		/// </summary>
		public string ScreenshotPath {
			set {
				_ScreenshotPath = value;
				_SenderLayout.LoadImageAsync (value);
			}
		}

		public SwipeableLayout Dialog {
			get {
				return _ContentLayout;
			}
			set {
				_ContentLayout = value;
			}
		}

		public LinearLayout ShareLayout {
			get {
				return _ShareLayout;
			}
			set {
				_ShareLayout = value;
			}
		}

		public LinearLayout FeedsLayout {
			get {
				return _FeedsLayout;
			}
		}

		/// <summary>
		/// Null until AttachToWindow creates it.
		/// </summary>
		public Timer Timer {
			get {
				return _Timer;
			}
		}

		private void Initialize() {
			this.Orientation = Orientation.Vertical;
			LayoutInflater inflater = LayoutInflater.From (this.Context);
			inflater.Inflate (Resource.Layout.FeedsScreenshotShareAlert, this);
			_ContentLayout = this.FindViewById<SwipeableLayout> (Resource.Id.content);

			_WindowManager = this.Context.GetSystemService("window").JavaCast<IWindowManager>();
			Android.Graphics.Point size = new Android.Graphics.Point ();
			_WindowManager.DefaultDisplay.GetSize (size);
			// Uses the shorter side, so orientation does not matter: a 1080x1920 display gives
			// 1080 - 40 = 1040.
			_ContentLayout.LayoutParameters.Width = Math.Min(size.X, size.Y) - 2 * DIALOG_MARGIN;
			_SenderLayout = this.FindViewById<SenderDialogLayout> (Resource.Id.SenderDialog);
			_FeedsLayout = this.FindViewById<LinearLayout> (Resource.Id.feeds_layout);
			_ShareLayout = this.FindViewById<LinearLayout> (Resource.Id.ShareLayout);
			_SenderLayout.SendMessageButton.Click += this.OnSendMessageClicked;

			TextView screenshotSharingTitle = this.FindViewById<TextView>(Resource.Id.ScreenshotSharingTitle);
			screenshotSharingTitle.Text = Catalog.GetString("Share your screenshot on Omlet");

			TextView otherShareTitle = this.FindViewById<TextView> (Resource.Id.ShareHint);
			otherShareTitle.Text = Catalog.GetString ("Share with other apps...");

		}

		public void  OnSendMessageClicked(object sender, EventArgs args) {
			this.SendMessage.Invoke ("file://" + _ScreenshotPath, _SenderLayout.Text);
			this.AnimateOut ();
		}

		public void  AttachToWindow() {
			// A swipe dismissal removes the view immediately, with no exit animation, and stops
			// the timer.
			_ContentLayout.Dismiss += () => {
				_Timer.Enabled = false;
				_SenderLayout.HideKeyboard();
				_WindowManager.RemoveView(this);
			};

			// The SystemError type lets the popup draw above other apps, and NotTouchModal lets
			// touches outside it reach windows behind.
			WindowManagerLayoutParams windowLayout = new WindowManagerLayoutParams(
				ViewGroup.LayoutParams.MatchParent,
				ViewGroup.LayoutParams.WrapContent,
				WindowManagerTypes.SystemError,
				WindowManagerFlags.LayoutInScreen | WindowManagerFlags.NotTouchModal,
				Android.Graphics.Format.Translucent
			);
			windowLayout.Gravity = GravityFlags.Top | GravityFlags.CenterHorizontal;
			this._WindowManager.AddView (this, windowLayout);

			Animation anim = AnimationUtils.LoadAnimation (this.Context, Resource.Animation.GrowFromTop);
			_ContentLayout.StartAnimation (anim);

			_Timer = new Timer ();
			_Timer.Interval = POPUP_TIMEOUT;
			// Elapsed fires on a pool thread, so the exit animation is posted to the view's
			// handler.
			_Timer.Elapsed += (object sender, ElapsedEventArgs e) => {
				_Timer.Enabled = false;
				this.Handler.Post (() => {
					this.AnimateOut ();
				});
			};
			_Timer.Enabled = true;

		}

		/// <summary>
		/// The view is removed only when the shrink animation ends; the keyboard is hidden first.
		/// </summary>
		public void AnimateOut() {
			AnimationListener animListener = new AnimationListener {
				AnimationEnded = () => {
					_WindowManager.RemoveView (this);
				}
			};
			_SenderLayout.HideKeyboard();
			Animation anim = AnimationUtils.LoadAnimation (this.Context, Resource.Animation.ShrinkToTop);
			anim.SetAnimationListener (animListener);
			_ContentLayout.StartAnimation (anim);
		}

		public void FeedSelected(ShareFeedItemLayout selectedFeedLayout) {
			_Timer.Enabled = false;
			int animDelay = 50; // in msec
			if (_SenderLayout.ScreenshotPreview.Drawable == null) {
				_SenderLayout.LoadImageAsync (_ScreenshotPath);
			}
			// Children shrink from last to first, each starting 50 ms later: with five children,
			// child 4 starts at 0 ms and child 0 at 200 ms.
			int lastChildIndex = _FeedsLayout.ChildCount;
			for (int i = lastChildIndex-1; i>=0;i--) {
				View view = _FeedsLayout.GetChildAt (i);
				AnimationListener animListener = new AnimationListener {
					AnimationEnded = () => {
						view.Visibility = ViewStates.Invisible;
						// Child 0 starts last, so its end hides both lists and brings in the
						// sender dialog.
						if (_FeedsLayout.IndexOfChild(view) == 0) {
							_ShareLayout.Visibility = ViewStates.Gone;
							_FeedsLayout.Visibility = ViewStates.Gone;
							_SenderLayout.AnimateIn (selectedFeedLayout);
						}
					}
				};

				Animation anim = AnimationUtils.LoadAnimation (this.Context, Resource.Animation.ShrinkOut);
				anim.StartOffset = (lastChildIndex-1-i) * animDelay;
				anim.SetAnimationListener (animListener);
				view.StartAnimation (anim);
			}
			AnimationListener listener = new AnimationListener {
				AnimationEnded = () => {
					_ShareLayout.Visibility = ViewStates.Invisible;
				}
			};

			Animation anim2 = AnimationUtils.LoadAnimation (this.Context, Resource.Animation.ShrinkOut);
			// The share area starts partway through the cascade; five children give 5/2 × 50 = 100
			// ms.
			anim2.StartOffset = (lastChildIndex/2) * animDelay;
			anim2.SetAnimationListener (listener);
			_ShareLayout.StartAnimation (anim2);
		}
	}
}
