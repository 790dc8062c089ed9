/*
 * Links a list view to a collapsing profile header in the hosting activity. As row 0 scrolls, the
 * header and a shadow view are moved, the profile region fades, and on non-tablet hosts the action
 * bar is shown or hidden. Scrolling is tracked in three stages: profile shown, list at the
 * collapse point, and list scrolled freely past it. At stage boundaries the list is snapped by
 * cancelling the touch and repositioning it. When a scroll comes to rest partway, the list settles
 * to the nearer end. Target views are looked up from the fragment's activity on every access, so
 * the handlers do nothing until all of them exist.
 */
using System;
using Android.Widget;
using Android.Views;
using Android.OS;
using Android.App;
using Core.Html;
using Java.Lang.Reflect;
using Java.Lang;
using Android.Support.V4.View;

namespace App.Droid
{
	public class GameProfileScrollListener : Java.Lang.Object, AbsListView.IOnScrollListener
	{
		/// <summary>
		/// Collapse distance in pixels: the display width, or two thirds of the height on tablets.
		/// For example, a 2560-pixel-high tablet gives 5120 / 3 = 1706 in integer division.
		/// </summary>
		int maxScrollHeight;

		public enum GameProfileState
		{
		    ShowProfile,
			ShowListview,
			ShowListview_FreeScroll
		}

		/* Dependencies */
		private Android.App.Fragment _Fragment;

		private ListView _ListView;

		/* Params */
		private bool _StickScrolled;

		/// <summary>
		/// True only during a touch scroll or fling. While row 0 is visible, OnScroll updates the
		/// header only when this is set, so programmatic scrolls from ShowProflie and ShowListview
		/// do not drive the header.
		/// </summary>
		private bool _UserScrolled;

		/// <summary>
		/// Height of the tab indicator (52 dip), used only for one's own account; otherwise 0.
		/// </summary>
		private int _HeightOfTabPageIndicator;

		/// <summary>
		/// Vertical distance of the shadow below the header. Example: a collapse of 1080 plus an
		/// indicator of 156 gives 1236, so a header at -1080 puts the shadow at 156.
		/// </summary>
		private int _Shadow_Offset;

		/* State */
		private GameProfileState _MyGameProfileState = GameProfileState.ShowProfile;

		/// <summary>
		/// Pager page this list belongs to; it is compared with the pager's current item.
		/// </summary>
		private int _Index = -1;

		private bool _MyAccount = false;

		public GameProfileScrollListener(Android.App.Fragment f, ListView listview, bool myaccount = true, int index = -1) : base()
		{
			_Fragment = f;

			_MyGameProfileState = GameProfileState.ShowProfile;

			_ListView = listview;

			Android.Util.DisplayMetrics displayMetrics = new Android.Util.DisplayMetrics();
			f.Activity.WindowManager.DefaultDisplay.GetMetrics(displayMetrics);
			// This local hides the field until the assignment below; the shadow offset is computed
			// from the same value.
			int maxScrollHeight = displayMetrics.WidthPixels;
			if(OmletApp.IsTablet)
				maxScrollHeight = displayMetrics.HeightPixels * 2 / 3;

			this.maxScrollHeight = maxScrollHeight;

			_MyAccount = myaccount;
			if (myaccount == true)
			{
				_HeightOfTabPageIndicator = Core.PlatformUtils.ConvertDipToPix(52);
			}
			else
			{
				_HeightOfTabPageIndicator = 0;
			}

			_Shadow_Offset = maxScrollHeight + _HeightOfTabPageIndicator;

			_Index = index;
		}

		/// <summary>
		/// Looked up fresh on each access; returns null while the fragment is detached from an
		/// activity.
		/// </summary>
		private CoordinatedHeader _CoordinatedHeader
		{
			get
			{
				if (_Fragment == null || _Fragment.Activity == null) {
					return null;
				}
				return _Fragment.Activity.FindViewById<CoordinatedHeader>(Resource.Id.coordinatedHeader);
			}
		}

		private CoordinatedHeader _Shadow
		{
			get
			{
				if (_Fragment == null || _Fragment.Activity == null) {
					return null;
				}
				return _Fragment.Activity.FindViewById<CoordinatedHeader>(Resource.Id.shadow);
			}
		}

		private Android.Widget.RelativeLayout _ProfileRegion
		{
			get
			{
				if (_Fragment == null || _Fragment.Activity == null) {
					return null;
				}
				return _Fragment.Activity.FindViewById<RelativeLayout>(Resource.Id.profileRegions);
			}
		}

		private Android.App.ActionBar _ActionBar
		{
			get
			{
				if (_Fragment == null || _Fragment.Activity == null) {
					return null;
				}
				return _Fragment.Activity.ActionBar;
			}
		}

		private ViewPager _Pager
		{
			get
			{
				if (_Fragment == null || _Fragment.Activity == null) {
					return null;
				}
				return _Fragment.Activity.FindViewById<Android.Support.V4.View.ViewPager>(Resource.Id.LibraryViewPager);
			}
		}

		public GameProfileState MyGameProfileState {
			get {
				return _MyGameProfileState;
			}
			set {
				_MyGameProfileState = value;
			}
		}

		private bool IsReady()
		{
			if(_Fragment == null || _Fragment.Activity == null || _CoordinatedHeader == null || _ProfileRegion == null || _ActionBar == null || _Shadow == null)
				return false;

			return true;
		}

		/// <summary>
		/// Sending a cancel MotionEvent ends the user's current gesture, so continued dragging does
		/// not override the new position. Row 0 is then placed offset pixels above the list top; an
		/// offset of maxScrollHeight means fully collapsed.
		/// </summary>
		private void StickScroll(int offset)
		{
			_StickScrolled = true;
			MotionEvent cancelEvent = MotionEvent.Obtain (SystemClock.UptimeMillis (), SystemClock.UptimeMillis (), MotionEventActions.Cancel, 0, 0, 0);
			_ListView.DispatchTouchEvent (cancelEvent);
			_ListView.SetSelectionFromTop (0, -offset);
		}

		/// <summary>
		/// Reaches AbsListView's private fling runnable through reflection and calls endFling. Any
		/// failure, such as a missing field, is written to the console and ignored.
		/// </summary>
		private void StopScroll(AbsListView view)
		{
			// Using reflection trick to stop the listview scrolling
			try {
				var absListViewClass = Java.Lang.Class.ForName ("android.widget.AbsListView");
				var mFlingRunnable = absListViewClass.GetDeclaredField ("mFlingRunnable");
			   	mFlingRunnable.Accessible = true;
			   	var mFlingRunnableValue = mFlingRunnable.Get (view);
			   	if (mFlingRunnableValue != null)
			   	{
			   		var flingRunnableClass = Java.Lang.Class.ForName ("android.widget.AbsListView$FlingRunnable");
			         var endFling = flingRunnableClass.GetDeclaredMethod ("endFling");
			         endFling.Accessible = true;
			         endFling.Invoke (mFlingRunnableValue);
			   	}
			} catch (System.Exception e) {
				System.Console.WriteLine(e.ToString());
			}
		}

		public void OnScroll (AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
		{
			if (!IsReady())
				return;

			if (_MyAccount == true && _Pager != null)
			{
				// With one's own account and a two-page pager, only the listener whose index
				// matches the current page reacts, so the hidden page cannot move the shared
				// header.
				if (_Pager.ChildCount == 2 && _Pager.CurrentItem != _Index)
				{
					return;
				}
			}

			// Once row 0 is off screen, the header and shadow are pinned fully collapsed. From
			// ShowProfile the list is first snapped to the collapse point; every other state
			// becomes free scroll.
			if (firstVisibleItem != 0)
			{
				_CoordinatedHeader.storeCoordinate(0, - maxScrollHeight);
				_Shadow.storeCoordinate(0, - maxScrollHeight + _Shadow_Offset);

				// if I am to swap the _MyGameProfileState
				if (MyGameProfileState == GameProfileState.ShowProfile)
				{
					StickScroll(maxScrollHeight);
					MyGameProfileState = GameProfileScrollListener.GameProfileState.ShowListview;
				}
				else if (MyGameProfileState == GameProfileScrollListener.GameProfileState.ShowListview)
				{
					MyGameProfileState = GameProfileScrollListener.GameProfileState.ShowListview_FreeScroll;
				}
				else
				{
					MyGameProfileState = GameProfileScrollListener.GameProfileState.ShowListview_FreeScroll;
				}
				return;
			}

			var child = view.GetChildAt (firstVisibleItem);
			if (child == null)
				return;

			if(!_UserScrolled)
				return;

			// How far row 0 has moved above the list top: 0 when fully expanded, maxScrollHeight
			// when collapsed.
			float dy = - child.GetY ();
			float scrollY = dy;

			_StickScrolled = false;

			// if I am to swap the _MyGameProfileState
			if (MyGameProfileState == GameProfileState.ShowProfile)
			{
				if (dy < 0)
				{
					scrollY = 0;
					StickScroll(0);
					MyGameProfileState = GameProfileScrollListener.GameProfileState.ShowProfile;
				}
				if (dy > maxScrollHeight)
				{
					scrollY = maxScrollHeight;
					StickScroll(maxScrollHeight);
					MyGameProfileState = GameProfileScrollListener.GameProfileState.ShowListview;
				}
			}
			else if (MyGameProfileState == GameProfileScrollListener.GameProfileState.ShowListview)
			{
				if (dy < 0)
				{
					scrollY = 0;
					StickScroll(0);
					MyGameProfileState = GameProfileScrollListener.GameProfileState.ShowProfile;
				}
				if (dy > maxScrollHeight)
				{
					scrollY = maxScrollHeight;
					MyGameProfileState = GameProfileScrollListener.GameProfileState.ShowListview_FreeScroll;
				}
			}
			else
			{
				// In free scroll, coming back to or below the collapse point snaps there and
				// returns to ShowListview.
				if (dy <= maxScrollHeight)
				{
					scrollY = maxScrollHeight;
					StickScroll(maxScrollHeight);
					MyGameProfileState = GameProfileScrollListener.GameProfileState.ShowListview;
				}
				if (dy > maxScrollHeight)
				{
					scrollY = maxScrollHeight;
					MyGameProfileState = GameProfileScrollListener.GameProfileState.ShowListview_FreeScroll;
				}
			}

			_CoordinatedHeader.storeCoordinate(0, -scrollY);
			_Shadow.storeCoordinate(0, -scrollY + _Shadow_Offset);

			// Very ugly for update UI
			float alpha = 1f;
			if (dy <= 0)
			{
				alpha = 1f;
				_ProfileRegion.Visibility = Android.Views.ViewStates.Visible;
				if(!(_Fragment.Activity is HomeActivityTablet))
					_ActionBar.Show();
			}
			else if (dy > 0 && dy < maxScrollHeight)
			{
				alpha = 1f - dy / maxScrollHeight;
				_ProfileRegion.Visibility = Android.Views.ViewStates.Visible;
				if(!(_Fragment.Activity is HomeActivityTablet))
					_ActionBar.Hide();
			}
			else if (dy >= maxScrollHeight)
			{
				alpha = 0f;
				_ProfileRegion.Visibility = Android.Views.ViewStates.Invisible;
				if(!(_Fragment.Activity is HomeActivityTablet))
					_ActionBar.Hide();
			}

			// The Alpha property exists from Honeycomb on; older versions hold the value with a
			// zero-length AlphaAnimation and FillAfter.
			if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Honeycomb)
			{
				_ProfileRegion.Alpha = alpha;
			}
			else
			{
				Android.Views.Animations.AlphaAnimation animation = new Android.Views.Animations.AlphaAnimation(alpha, alpha);
				animation.Duration = 0;
				animation.FillAfter = true;
				_ProfileRegion.StartAnimation(animation);
			}
		}

		public void OnScrollStateChanged (AbsListView view, [Android.Runtime.GeneratedEnum]ScrollState scrollState)
		{
			if (!IsReady ())
				return;

			if(scrollState == ScrollState.TouchScroll || scrollState == ScrollState.Fling)
			{
				_StickScrolled = false;
				_UserScrolled = true;
			}
			else
			{
				_UserScrolled = false;
			}

			AbsListView tmpView = view;

			// Settling is only considered while row 0 is the first visible row.
			if (tmpView.FirstVisiblePosition != 0)
				return;

			var child = view.GetChildAt (tmpView.FirstVisiblePosition);
			if (child == null)
				return;

			float dy = - child.GetY ();

			if(scrollState == ScrollState.Idle)
			{
				if (_StickScrolled)
					return;

				if (dy <= 0)
				{
					ShowProflie ();
				}
				else if (dy > 0 && dy < maxScrollHeight)
				{
					// Rest position is rounded to the nearer end. Example: maxScrollHeight 1080
					// gives a middle of 540; dy 540 shows the profile, while dy 541 shows the
					// list.
					int MIDDLE = maxScrollHeight / 2;
					if (dy <= MIDDLE) {
						ShowProflie ();
					} else {
						ShowListview ();
					}
				}
				else if (dy == maxScrollHeight)
				{
					ShowListview ();
				}
				else
				{
				}
			}
		}

		/// <summary>
		/// Posted to the list's queue so it runs after pending layout; the state is set right after
		/// the scroll is started, not when it ends.
		/// </summary>
		public void ShowProflie(bool animation = true)
		{
			_ListView.Post (() => 
			{
				if(animation == true)
				{
					_ListView.SmoothScrollToPositionFromTop (0, 0);
				}
				else
				{
					_ListView.SetSelectionFromTop(0,0);
				}
				MyGameProfileState = GameProfileScrollListener.GameProfileState.ShowProfile;
			});
		}

		/// <summary>
		/// Same as ShowProflie, but targets the collapse point by placing row 0 maxScrollHeight
		/// above the top.
		/// </summary>
		public void ShowListview(bool animation = true)
		{
			_ListView.Post (() => 
			{
				if(animation == true)
				{
					_ListView.SmoothScrollToPositionFromTop (0, -maxScrollHeight);
				}
				else
				{
					_ListView.SetSelectionFromTop(0, -maxScrollHeight);
				}
				MyGameProfileState = GameProfileScrollListener.GameProfileState.ShowListview;
			});
		}

		/// <summary>
		/// Restores without animation. Both list states go back to the collapse point, so a
		/// free-scroll position is not kept.
		/// </summary>
		public void RestoreState(GameProfileState state)
		{
			switch(state)
			{
				case Droid.GameProfileScrollListener.GameProfileState.ShowProfile :
				{
					ShowProflie (false);
					break;
				}
				case Droid.GameProfileScrollListener.GameProfileState.ShowListview :
				case Droid.GameProfileScrollListener.GameProfileState.ShowListview_FreeScroll :
				{
					ShowListview (false);
					break;
				}
				default:
				{
					break;
				}
			}
		}
	}
}
