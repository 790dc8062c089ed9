/*
 * Drives a scrolling game-detail screen whose list starts with a tall header row that snaps to
 * three positions: the detail intro at offset 0, the brief intro at screen height minus brief
 * intro and indicator heights, and the leaderboard at screen height minus indicator height.
 * OnScroll runs on every scroll change. It clamps the header offset to the band the current state
 * allows, calls StickScroll to jump to a snap point, pushes coordinates to the header and shadow
 * views, and then UpdateViewAlphaOrVisibility fades the intro views and close button.
 * OnScrollStateChanged snaps to the nearest position once scrolling goes idle, through the Show*
 * methods, which post the scroll to the list and set CurrentLeaderboardState. That property's
 * setter locks or unlocks tab paging, and the _StickScrolled and _FreeScroll flags coordinate
 * these paths.
 */
using System;
using Android.Widget;
using Android.Views;
using Android.OS;
using Android.Views.Animations;
using Core;

namespace App.Droid {

    /// <summary>
    /// Acts as the list's scroll listener; index identifies which view pager page this list belongs
    /// to and is compared with the pager's CurrentItem in UpdateListViewFooter.
    /// </summary>
    public class LeaderboardScrollListener : Java.Lang.Object, AbsListView.IOnScrollListener {
        private Android.App.Fragment _Fragment;
        private GameLeaderboardViewModel _ViewModel;
        /// <summary>
        /// Set by StickScroll and cleared at the start of each first-row OnScroll pass and when a
        /// touch or fling begins; while set at idle, OnScrollStateChanged skips its own snapping so
        /// the two snaps don't conflict.
        /// </summary>
        private bool _StickScrolled;
        /// <summary>
        /// Set by ShowSimilarScores so StickScroll does nothing while the list scrolls toward the
        /// user's own row; cleared once the scroll state is no longer touch or fling.
        /// </summary>
        private bool _FreeScroll;
        /// <summary>
        /// The constructor writes this field directly, bypassing the property setter, which
        /// dereferences views without null checks.
        /// </summary>
        private LeaderboardState _CurrentLeaderboardState;
        private int _Index;

        /// <summary>
        /// Ordered from the most expanded header to free scrolling; Leaderboard_FreeScroll means
        /// the list content has moved past offset_leaderboard while the header stays pinned there.
        /// </summary>
        public enum LeaderboardState {
            ShowBriefIntro,
            ShowDetailIntro,
            ShowLeaderboard,
            Leaderboard_FreeScroll,
        };

        public LeaderboardScrollListener (Android.App.Fragment f, GameLeaderboardViewModel viewModel, int index)
        {
            _Fragment = f;
            _ViewModel = viewModel;
            _CurrentLeaderboardState = LeaderboardState.ShowBriefIntro;
            _Index = index;
        }

        /// <summary>
        /// Each accessor below looks its view up again on every read and yields null when the
        /// fragment, its root view or its activity is gone; IsReady relies on that.
        /// </summary>
        private View   screen            { get { if (_Fragment == null) { return null; } return _Fragment.View;} }
        private ListView _ListView       { get { if (screen == null) { return null; } return screen.FindViewById<ListView> (Resource.Id.listView_leaderboard); } }
        private CoordinatedHeader _CoordinatedHeader { get { if (_Fragment == null || _Fragment.Activity == null) { return null; } return _Fragment.Activity.FindViewById<CoordinatedHeader> (Resource.Id.magicheader); }}
        private CustomTabPageIndicator _Anchor       { get { if (_Fragment == null || _Fragment.Activity == null) { return null; } return _Fragment.Activity.FindViewById<CustomTabPageIndicator> (Resource.Id.tab_indicator); }}
        private CustomViewPager _CustomViewPager     { get { if (_Fragment == null || _Fragment.Activity == null) { return null; } return _Fragment.Activity.FindViewById<CustomViewPager> (Resource.Id.view_pager); }}
        private View _ListViewFooter     { get { if (_ListView == null) { return null; } return _ListView.FindViewById<View> (Resource.Id.lytListViewFooter); } }
        private View _ListViewMagic      { get { if (_ListView == null) { return null; } return _ListView.FindViewById<View>(Resource.Id.listview_magic); } }
        private CoordinatedHeader _Shadow { get { if (_Fragment == null || _Fragment.Activity == null) { return null; } return _Fragment.Activity.FindViewById<CoordinatedHeader> (Resource.Id.shadow); } }
        private View _ShadowTop { get { if (_Fragment == null || _Fragment.Activity == null) { return null; } return _Fragment.Activity.FindViewById<View> (Resource.Id.shadow_top); } }
        private ImageButton _Close       { get { if (_Fragment == null || _Fragment.Activity == null) { return null; } return _Fragment.Activity.FindViewById<ImageButton> (Resource.Id.gamedetail_close); } }
        private View _MyFloatingItem     { get { if (screen == null) { return null; } return screen.FindViewById<View>(Resource.Id.imageView_myFloatingItem); }}
        /// <summary>
        /// On API 17 and above the details fragment is this fragment's parent; older releases find
        /// it through the activity's fragment manager by tag.
        /// </summary>
        private GameDetailsFragment _GameDetailFragment { get { if (_Fragment == null || _Fragment.Activity == null) { return null; } if(Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.JellyBeanMr1) { return _Fragment.ParentFragment as GameDetailsFragment; } else { return _Fragment.Activity.FragmentManager.FindFragmentByTag("GameDetails") as GameDetailsFragment; } } }


        public LeaderboardState CurrentLeaderboardState {
            get {
                return _CurrentLeaderboardState;
            }
            // ShowDetailIntro switches off the tab indicator, pager swiping and clicks on the
            // floating item; every other state re-enables them through the details fragment. Views
            // are used without null checks, so assign this only once IsReady holds.
            set {
                _CurrentLeaderboardState = value;
                if (_CurrentLeaderboardState == LeaderboardState.ShowDetailIntro) {
                    _Anchor.SetEnable (false);
                    _CustomViewPager.SetPagingEnabled (false);
                    _MyFloatingItem.Clickable = false;
                } else {
                    if (_GameDetailFragment != null) {
                        _GameDetailFragment.EnablePagerSwitch ();
                    }
                    _MyFloatingItem.Clickable = true;
                }
            }
        }


        /// <summary>
        /// False while any view this class touches is missing, for example before layout or after
        /// the fragment leaves its activity; the scroll callbacks and Show* methods return early in
        /// that case.
        /// </summary>
        private bool IsReady ()
        {
            if (_Fragment == null || _Fragment.Activity == null || _CoordinatedHeader == null || _Anchor == null || _CustomViewPager == null
                || _ListView == null || _ListViewFooter == null || _ListViewMagic == null || _Shadow == null || _ShadowTop == null || _Close == null || _MyFloatingItem == null) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Resource dimensions come back in pixels as floats and the cast truncates them to int.
        /// </summary>
        private int _HeightOfLeaderboardIndicator
        {
            get
            {
                return (int)_Fragment.Activity.Resources.GetDimension(Resource.Dimension.gamedetail_leaderboard_indicator_height);
            }
        }

        private int _HeightOfLeaderboardItem
        {
            get
            {
                return (int)_Fragment.Activity.Resources.GetDimension(Resource.Dimension.leaderboard_item_height);
            }
        }

        private int _HeightOfBriefIntro
        {
            get
            {
                return (int)_Fragment.Activity.Resources.GetDimension(Resource.Dimension.brief_intro_height);
            }
        }

        /// <summary>
        /// Detail intro snap point: the list's first row at its top, with no scroll.
        /// </summary>
        private int offset_detail_intro = 0;

        /// <summary>
        /// Scroll distance that leaves only the brief intro and indicator on screen; for example,
        /// screen 1000 px, brief intro 200 and indicator 100 give 700. Reads screen.Height, so the
        /// root view must exist.
        /// </summary>
        public int offset_brief_intro {
            get {
                return screen.Height - _HeightOfBriefIntro - _HeightOfLeaderboardIndicator;
            }
        }
            
        /// <summary>
        /// Scroll distance that leaves only the indicator visible; with the same numbers, 1000 -
        /// 100 = 900.
        /// </summary>
        private int offset_leaderboard {
            get {
                return screen.Height - _HeightOfLeaderboardIndicator;
            }
        }


        /// <summary>
        /// Jumps the list so its first row sits offset pixels above the top, and marks the jump in
        /// _StickScrolled for the idle handler.
        /// </summary>
        private void StickScroll (int offset)
        {
            System.Console.WriteLine ("StickScroll to: " + offset);
            // Suppressed while ShowSimilarScores is scrolling toward the user's row, so that
            // scroll is not cut short.
            if (_FreeScroll) {
                return;
            }

            _StickScrolled = true;
            // A synthetic down/up touch pair is delivered first to interrupt any scroll or fling
            // in progress, which would otherwise keep moving the list after the jump.
            MotionEvent MOTION_DOWN = MotionEvent.Obtain (10, SystemClock.UptimeMillis (), MotionEventActions.Down, 0, 0, 0);
            MotionEvent MOTION_UP   = MotionEvent.Obtain (10, SystemClock.UptimeMillis (), MotionEventActions.Up, 0, 0, 0);
            _ListView.DispatchTouchEvent (MOTION_DOWN);
            _ListView.DispatchTouchEvent (MOTION_UP);
            // A negative top moves row 0 up, i.e. scrolls the content by offset.
            _ListView.SetSelectionFromTop (0, -offset);
        }

        /// <summary>
        /// Stays true until the header row is first seen with a nonzero offset; until then,
        /// OnScroll only gives the header row its bordered background and does nothing else.
        /// </summary>
        private bool first = true;

        // ListView item 至少要有一個  footer 才正常。
        public void OnScroll (AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
            // Runs for every scroll change and does nothing until every view is present.
            if (!IsReady ()) {
                return;
            }

            // The first child supplies the header's offset; an empty list has none.
            View firstView = view.GetChildAt (0);
            if (firstView == null) {
                return;
            }

            // Both values are estimated from fixed row heights; see GetScrollY and GetItemTop.
            int scrollY = GetScrollY (_ListView);
            int itemTop = GetItemTop (_ViewModel.OwnedItemIndex);

            // Places the floating copy of the user's row where that row appears, clamped between
            // the indicator and the header row's height less one item. For example, with indicator
            // 100, header row 1100 and item 100, a diff of 1500 gives Y 1000, 50 gives 100 and 400
            // stays 400.
            int diff = itemTop - scrollY;
            if (diff > _ListViewMagic.Height-_HeightOfLeaderboardItem) {
                _MyFloatingItem.Animate().Y(_ListViewMagic.Height - _HeightOfLeaderboardItem).SetDuration(0).Start();
            } else if (diff < _HeightOfLeaderboardIndicator) {
                _MyFloatingItem.Animate().Y(_HeightOfLeaderboardIndicator).SetDuration(0).Start();
            } else {
                _MyFloatingItem.Animate().Y(diff).SetDuration(0).Start();
            }

            int leaderboard_offset = offset_leaderboard;

            // Once the header row has scrolled off, each call moves the state one step toward free
            // scrolling, sticking at brief intro and then leaderboard, and pins the header at the
            // leaderboard position with the shadow at the indicator height.
            if (firstVisibleItem != 0) {
                if (CurrentLeaderboardState == LeaderboardState.ShowDetailIntro) {
                    StickScroll (offset_brief_intro);
                    CurrentLeaderboardState = LeaderboardState.ShowBriefIntro;
                } else if (CurrentLeaderboardState == LeaderboardState.ShowBriefIntro) {
                    StickScroll (offset_leaderboard);
                    CurrentLeaderboardState = LeaderboardState.ShowLeaderboard;
                } else if (CurrentLeaderboardState == LeaderboardState.ShowLeaderboard) {
                    CurrentLeaderboardState = LeaderboardState.Leaderboard_FreeScroll;
                } else {
                    CurrentLeaderboardState = LeaderboardState.Leaderboard_FreeScroll;
                }
                _CoordinatedHeader.storeCoordinate (0, -leaderboard_offset);
                _Shadow.storeCoordinate (0, -leaderboard_offset + screen.Height);
                return;
            }

            // How far the header row has scrolled up; it grows as content moves up.
            float offset = -firstView.GetY ();
            float assign_offset = offset;
            Console.Write("index: " + _Index + ", ");
            Console.WriteLine ("header_offset: " + offset);

            if (first) {
                if (offset == 0) {
                    _ListViewMagic.SetBackgroundResource (Resource.Drawable.border_bg_left_and_right);
                    return;
                } else {
                    _ListViewMagic.SetBackgroundResource (Android.Resource.Color.Transparent);
                    first = false;
                }
            }
            // Cleared here so that only a StickScroll made in this pass marks the snap as done for
            // the idle handler.
            _StickScrolled = false;
            // Each state allows a band of offsets, and crossing an edge sticks the list to the
            // neighbouring snap point and changes state. assign_offset is where the header is
            // drawn, so it stays clamped even while the list itself has moved past it.
            if (CurrentLeaderboardState == LeaderboardState.ShowDetailIntro) {
                // Overscroll above the top is held at the detail intro position.
                if (offset < offset_detail_intro) {
                    assign_offset = offset_detail_intro;
                    StickScroll (offset_detail_intro);
                    CurrentLeaderboardState = LeaderboardState.ShowDetailIntro;
                }
                if (offset > offset_brief_intro) {
                    assign_offset = offset_brief_intro;
                    StickScroll (offset_brief_intro);
                    CurrentLeaderboardState = LeaderboardState.ShowBriefIntro;
                }
            } else if (CurrentLeaderboardState == LeaderboardState.ShowBriefIntro) {
                // Brief intro accepts anything from 0 to the leaderboard point, so a fast drag can
                // pass the brief snap without stopping there.
                if (offset < offset_detail_intro) {
                    assign_offset = offset_detail_intro;
                    StickScroll (offset_detail_intro);
                    CurrentLeaderboardState = LeaderboardState.ShowDetailIntro;
                }
                if (offset > offset_leaderboard) {
                    assign_offset = offset_leaderboard;
                    StickScroll (offset_leaderboard);
                    CurrentLeaderboardState = LeaderboardState.ShowLeaderboard;
                }
            } else if (CurrentLeaderboardState == LeaderboardState.ShowLeaderboard) {
                if (offset < offset_brief_intro) {
                    assign_offset = offset_brief_intro;
                    StickScroll (offset_brief_intro);
                    CurrentLeaderboardState = LeaderboardState.ShowBriefIntro;
                }
                // Beyond the leaderboard point the list scrolls freely while the header stays at
                // offset_leaderboard; no stick happens here.
                if (offset > offset_leaderboard) {
                    assign_offset = offset_leaderboard;
                    CurrentLeaderboardState = LeaderboardState.Leaderboard_FreeScroll;
                }
            } else {
                // In free scroll, coming back to or above the leaderboard point sticks into
                // ShowLeaderboard; either way the header never moves beyond offset_leaderboard.
                if (offset <= offset_leaderboard ) {
                    assign_offset = offset_leaderboard;
                    StickScroll (offset_leaderboard);
                    CurrentLeaderboardState = LeaderboardState.ShowLeaderboard;
                }
                if (offset > offset_leaderboard) {
                    assign_offset = offset_leaderboard;
                    CurrentLeaderboardState = LeaderboardState.Leaderboard_FreeScroll;
                }
            }

            // The header moves up by the clamped offset, and the shadow follows one screen height
            // below it.
            _CoordinatedHeader.storeCoordinate (0, -assign_offset);
            _Shadow.storeCoordinate (0, -assign_offset + screen.Height);
            // Fades use the real offset, not the clamped one.
            this.UpdateViewAlphaOrVisibility (offset);
        }


        /// <summary>
        /// Maps a header offset onto the bands between the snap points and sets alpha and
        /// visibility for the two intro views, the close button and the top shadow.
        /// </summary>
        private void UpdateViewAlphaOrVisibility(float header_offset)
        {
            System.Console.WriteLine ("Update brief_intro, detail_intro, close_btn alpha & Visibility");

            float brief_intro_alpha = 1f;
            float detail_intro_alpha = 1f;
            float close_btn_alpha = 1f;
            float shadow_top_alpha = 1f;

            View detail_intro = _Fragment.Activity.FindViewById<View> (Resource.Id.detail_intro);
            View brief_intro = _Fragment.Activity.FindViewById<View> (Resource.Id.brief_intro);

            if (header_offset <=  offset_detail_intro) {  

                brief_intro_alpha = 0f;
                detail_intro.Visibility = ViewStates.Invisible;
                detail_intro_alpha = 1f;
                brief_intro.Visibility = ViewStates.Visible;
                close_btn_alpha = 1f;
                _Close.Visibility = ViewStates.Visible;
                shadow_top_alpha = 0f;
                _ShadowTop.Visibility = ViewStates.Invisible;


            } else if (header_offset > offset_detail_intro && header_offset < offset_brief_intro) {

                // Linear fade across the first band; since the detail point is 0, an offset of 350
                // with a brief point of 700 gives 0.5.
                float percent = (float)(header_offset) / (float) (offset_brief_intro);

                brief_intro_alpha = percent;
                detail_intro.Visibility = ViewStates.Visible;
                detail_intro_alpha = 1f - percent;
                brief_intro.Visibility = ViewStates.Visible;
                close_btn_alpha = 1f;
                _Close.Visibility = ViewStates.Visible;
                shadow_top_alpha = percent;
                _ShadowTop.Visibility = ViewStates.Visible;

            } else if (header_offset == offset_brief_intro) {

                brief_intro_alpha = 1f;
                detail_intro.Visibility = ViewStates.Visible;
                detail_intro_alpha = 0f;
                brief_intro.Visibility = ViewStates.Invisible;
                close_btn_alpha = 1f;
                _Close.Visibility = ViewStates.Visible;
                close_btn_alpha = 1f;
                _Close.Visibility = ViewStates.Visible;
                shadow_top_alpha = 1f;
                _ShadowTop.Visibility = ViewStates.Visible;

            } else if (header_offset > offset_brief_intro && header_offset < offset_leaderboard) {

                // Fade across the second band: an offset of 850 between points 700 and 900 gives
                // (850 - 700) / 200 = 0.75, leaving the close button at 0.25.
                float percent = (header_offset - (float)offset_brief_intro) / (float)(offset_leaderboard - offset_brief_intro);

                brief_intro_alpha = 1f - percent;
                detail_intro.Visibility = ViewStates.Visible;
                detail_intro_alpha = 0f;
                brief_intro.Visibility = ViewStates.Invisible;
                close_btn_alpha = 1f - percent;
                _Close.Visibility = ViewStates.Visible;
                shadow_top_alpha = 1f;
                _ShadowTop.Visibility = ViewStates.Visible;

            } else if (header_offset >= offset_leaderboard) {

                brief_intro_alpha = 0f;
                detail_intro.Visibility = ViewStates.Invisible;
                shadow_top_alpha = 1f;
                detail_intro_alpha = 0f;
                brief_intro.Visibility = ViewStates.Invisible;
                close_btn_alpha = 0f;
                _Close.Visibility = ViewStates.Invisible;
                _ShadowTop.Visibility = ViewStates.Visible;

            }

            // The locals are applied crosswise, brief_intro_alpha to the detail_intro view and
            // detail_intro_alpha to brief_intro, matching the Visibility each branch gave those
            // views. View.Alpha exists from API 11.
            if(Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb) {
                
                detail_intro.Alpha = brief_intro_alpha;
                brief_intro.Alpha = detail_intro_alpha;
                _Close.Alpha = close_btn_alpha;
                _ShadowTop.Alpha = shadow_top_alpha;

            } else {
                // Older releases get the same fixed alpha from a zero-length AlphaAnimation that
                // FillAfter keeps applied.
                AlphaAnimation anim = new AlphaAnimation (brief_intro_alpha, brief_intro_alpha);
                anim.Duration = 0;
                anim.FillAfter = true;
                detail_intro.StartAnimation (anim);

                anim = new AlphaAnimation (detail_intro_alpha, detail_intro_alpha);
                anim.Duration = 0;
                anim.FillAfter = true;
                brief_intro.StartAnimation (anim);

                anim = new AlphaAnimation (close_btn_alpha, close_btn_alpha);
                anim.Duration = 0;
                anim.FillAfter = true;
                _Close.StartAnimation (anim);

                anim = new AlphaAnimation (shadow_top_alpha, shadow_top_alpha);
                anim.Duration = 0;
                anim.FillAfter = true;
                _ShadowTop.StartAnimation (anim);
            }
        }


        /// <summary>
        /// Snaps to the nearest position once a scroll gesture comes to rest.
        /// </summary>
        public void OnScrollStateChanged (AbsListView view, [Android.Runtime.GeneratedEnum] ScrollState scrollState)
        {
            if (!IsReady ()) {
                return;
            }
            System.Console.WriteLine ("OnScrollStateChanged: " + scrollState.ToString ());

            // A new touch or fling clears the stick flag; any other state ends the free scroll
            // started by ShowSimilarScores.
            if (scrollState == ScrollState.TouchScroll || scrollState == ScrollState.Fling) {
                _StickScrolled = false;
            } else {
                _FreeScroll = false;
            }


            AbsListView listView = view as AbsListView;

            // With the header row off screen, the leaderboard visuals apply and no snapping
            // happens.
            if (listView.FirstVisiblePosition != 0) {
                this.UpdateViewAlphaOrVisibility(offset_leaderboard);
                return;
            }

            // FirstVisiblePosition is 0 here, so this is the first child.
            View firstView = view.GetChildAt (listView.FirstVisiblePosition);
            if (firstView == null)
                return;

            float offset = -firstView.GetY ();

            if (scrollState == ScrollState.Idle) {
                // OnScroll already stuck the list during this gesture, and snapping again would
                // fight it.
                if (_StickScrolled) {
                    return;
                }

                // Snaps to the closer point by midpoint. With points 0, 700 and 900, an idle
                // offset of 350 goes to the detail intro, 351 to the brief intro, 800 to the brief
                // intro and 801 to the leaderboard. Offsets at or past the leaderboard point are
                // left as they are.
                if (offset <= offset_detail_intro) {
                    ShowDetailIntro ();
                } else if (offset > offset_detail_intro && offset < offset_brief_intro) {
                    int middle = (offset_detail_intro + offset_brief_intro) / 2;
                    if (offset <= middle) {
                        ShowDetailIntro ();
                    } else {
                        ShowBriefIntro ();
                    }
                } else if (offset == offset_brief_intro) {
                    ShowBriefIntro ();
                } else if (offset > offset_brief_intro && offset < offset_leaderboard) {
                    int middle = (offset_brief_intro + offset_leaderboard) / 2;
                    if (offset <= middle) {
                        ShowBriefIntro ();
                    } else {
                        ShowLeaderboard ();
                    }
                }
            }
        }

        /// <summary>
        /// Scrolls to the detail intro, animated or instantly, then records the state. The work is
        /// posted to the list's queue, so the state changes only after the scroll call has been
        /// made.
        /// </summary>
        public void ShowDetailIntro (bool animation = true)
        {
            Console.Write("index: " + _Index + ", ");
            Console.WriteLine ("ShowDetailIntro ()");
            if (!IsReady ()) {
                return;
            }
            _ListView.Post (() => {
                if (animation) {
                    _ListView.SmoothScrollToPositionFromTop (0, 0);
                } else {
                    _ListView.SetSelectionFromTop(0, 0);
                }
                CurrentLeaderboardState = LeaderboardState.ShowDetailIntro;
            });
            
        }

        public void ShowBriefIntro (bool animation = true)
        {
            Console.Write("index: " + _Index +", ");
            Console.WriteLine ("ShowBriefIntro ()");
            if (!IsReady ()) {
                return;
            }
            _ListView.Post (() => {
                // Computed inside the posted action so the screen height at run time is used; it
                // equals offset_brief_intro.
                int offset_brief_intro = screen.Height - _HeightOfLeaderboardIndicator - _HeightOfBriefIntro ;

                Console.WriteLine("_ListView item count: " + _ListView.Adapter.Count);
                Console.WriteLine("_ListViewFooter height: " + _ListViewFooter.Height);
                if (animation) {
                    _ListView.SmoothScrollToPositionFromTop (0, -offset_brief_intro);
                } else {
                    _ListView.SetSelectionFromTop(0, -offset_brief_intro);
                }
                CurrentLeaderboardState = LeaderboardState.ShowBriefIntro;
            });
        }

        public void ShowLeaderboard (bool animation = true)
        {
            Console.Write("index: " + _Index + ", ");
            Console.WriteLine ("ShowLeaderboard ()");
            if (!IsReady ()) {
                return;
            }
            _ListView.Post (() => {
                // Same value as offset_leaderboard, read when the posted action runs.
                int offset_leaderboard = screen.Height - _HeightOfLeaderboardIndicator ;

                if (animation) {
                    _ListView.SmoothScrollToPositionFromTop (0, -offset_leaderboard);
                } else {
                    _ListView.SetSelectionFromTop(0, -offset_leaderboard);
                }
                CurrentLeaderboardState = LeaderboardState.ShowLeaderboard;
            });
        }

        /// <summary>
        /// Reapplies a state without animation; free scrolling has no fixed position, so it falls
        /// back to the leaderboard snap point.
        /// </summary>
        public void RestoreState (LeaderboardState state)
        {
            switch (state) {
            case LeaderboardState.ShowDetailIntro:
                ShowDetailIntro (false);
                break;
            case LeaderboardState.ShowBriefIntro:
                ShowBriefIntro (false);
                break;
            case LeaderboardState.ShowLeaderboard:
            case LeaderboardState.Leaderboard_FreeScroll:
                ShowLeaderboard (false);
                break;
            default:
                break;
            }
        }
                
        /// <summary>
        /// Estimates the content scroll distance, assuming every row after the header has the first
        /// visible child's height. For example, with a header of 1100, rows of 100 with 2 px
        /// dividers, position 3 and a top of -30: 30 + 1100 + 102 × 2 = 1334.
        /// </summary>
        public int GetScrollY(ListView view){
            View c = view.GetChildAt(0);
            if( c == null ){
                return 0;
            }
            int firstVisiblePosition = view.FirstVisiblePosition;
            int scrollY = 0;
            if (firstVisiblePosition == 0) {
                scrollY = - c.Top;
            } else {
                scrollY = -c.Top + _ListViewMagic.Height + (c.Height+view.DividerHeight) * (firstVisiblePosition - 1);
            }

            return scrollY;
        }

        /// <summary>
        /// Top of the row with this index, counted from the first row after the header with the
        /// fixed item height: a header of 1100, item 100, divider 2 and index 4 give 1100 + 102 × 4
        /// = 1508.
        /// </summary>
        public int GetItemTop(int index) {
            int offset = 0;
            int heigth = _HeightOfLeaderboardItem;
            offset = _ListViewMagic.Height + (heigth + _ListView.DividerHeight) * index;
            return offset;
        }

        /// <summary>
        /// Event handler that brings the user's own row into view; it sets _FreeScroll first so
        /// StickScroll cannot interrupt until the list leaves touch and fling states.
        /// </summary>
        public void ShowSimilarScores (object sender, EventArgs e)
        {
            _FreeScroll = true;
            int y = GetItemTop (_ViewModel.OwnedItemIndex);
            int heigthOfLeaderboardItemView = _HeightOfLeaderboardItem;
            int offset_my_Item_pos = screen.Height - heigthOfLeaderboardItemView ;

            // With screen 1000, item 100 and brief point 700, the limit is 900, and a row top of
            // 1508 gives 808, so showing the leaderboard is enough. Otherwise the row is scrolled
            // to half the screen height minus the indicator from the top.
            if (y - offset_brief_intro < offset_my_Item_pos) {
                ShowLeaderboard ();
            } else {				
                _ListView.SmoothScrollToPositionFromTop(_ViewModel.OwnedItemIndex, screen.Height/2 - _HeightOfLeaderboardIndicator);
            }
        }

        /// <summary>
        /// Height of all item rows, excluding the header row, using the fixed item height plus one
        /// divider per row.
        /// </summary>
        private int getTotalHeightofListView (ListView listView) {
            int totalHeight = 0;
            int entries = _ViewModel.Items.Count;
            totalHeight += entries * _HeightOfLeaderboardItem;
            totalHeight += entries * listView.DividerHeight;
            return totalHeight;
        }

        /// <summary>
        /// Sizes the footer so that a short list is still tall enough to scroll the header up to
        /// the leaderboard point.
        /// </summary>
        public void UpdateListViewFooter () {

            if (_ListViewFooter == null) {
                return;
            }
            _ListViewFooter.Post (() => {

                // For example, screen 1000, three rows of 100 + 2 and indicator 100 give 1000 -
                // 306 - 100 = 594; a negative result means the rows already fill the screen, so
                // the footer falls back to 5 dp.
                int footer_height = screen.Height - getTotalHeightofListView(_ListView) - _HeightOfLeaderboardIndicator ;
                if (footer_height < 0) {
                    footer_height = PlatformUtils.ConvertDipToPix (5);
                }

                View listview_footer = _ListViewFooter.FindViewById<View> (Resource.Id.lytListViewFooter);

                ViewGroup.LayoutParams lp = listview_footer.LayoutParameters;
                // The height is unchanged, so the scroll position stays as it is.
                if (lp.Height == footer_height) {
                    return;
                }
                lp.Height = footer_height;
                listview_footer.LayoutParameters = lp;
            
                // A new footer height changes how far the list can scroll, so only the page
                // currently shown reapplies its state to land on its snap point again.
                if (_CustomViewPager.CurrentItem == _Index) {
                    RestoreState(CurrentLeaderboardState);
                }
            });
        }

    }
}
