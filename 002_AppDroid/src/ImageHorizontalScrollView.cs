/*
 * Shows a horizontal strip of screenshot rows, snaps scrolling to whole rows, and tracks the
 * current index and page count for an indicator. SetScreenshotItems inflates a titled row for each
 * screenshot after the first and adds it to one inner LinearLayout. It then starts an async load
 * that later sets the row's width from the image's aspect ratio. Touches go first to a gesture
 * detector that moves one row per fling. Otherwise, lifting the finger snaps to the nearer row
 * edge, and PageChanged fires so listeners redraw.
 */
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Support.V4.View;
using Android.Graphics;
using Android.Util;
using System.IO;
using Core;
using System.Threading.Tasks;

namespace App.Droid
{
	public class ImageHorizontalScrollView : HorizontalScrollView
	{
		public int CurrentPosition;
		public int PageCount;

		public delegate void OnPageChanged(object sender, EventArgs e);

		/// <summary>
		/// The empty default delegate lets the event be raised with no subscribers.
		/// </summary>
		public event OnPageChanged PageChanged = delegate {};

		public delegate void OnPageCountChanged(object sender, EventArgs e);

		public event OnPageCountChanged PageCountChanged = delegate {};

		GestureDetector _GestureDetector;
		ElvoraAppItem _App;
		LinearLayout internalWrapper;
		/// <summary>
		/// Gap in pixels between rows; the fling and snap math adds one per row.
		/// </summary>
		public int Margin;
		Android.Graphics.Typeface _TypeFace;

		public ImageHorizontalScrollView(Context context) : base(context) {
			Initialize();
		}

		public ImageHorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs)  {
			Initialize();
		}

		public ImageHorizontalScrollView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) {
			Initialize();
		}

		private void Initialize() {
			_TypeFace = Android.Graphics.Typeface.CreateFromAsset (Context.Assets, "Shared/Fonts/PoetsenOne.ttf");

			CurrentPosition = 0;
			PageCount = 0;
			Margin = PlatformUtils.ConvertDipToPix (20);
			internalWrapper = new LinearLayout(Context);
			internalWrapper.LayoutParameters = new LinearLayout.LayoutParams (ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent);
			internalWrapper.Orientation = Orientation.Horizontal;
			// The wrapper must be added before the listener is built, because its constructor
			// finds the wrapper with GetChildAt(0).
			base.AddView(internalWrapper);
			_GestureDetector = new GestureDetector(new MyGestureListener(this));
		}
		
		public void SetScreenshotItems(ElvoraAppItem App) {
			_App = App;
			try {
				// The loop starts at 1, so the first screenshot gets no row; PageCount below is
				// Count - 1 to match.
				for (int i = 1; i < App.ScreenshotsList.Count; i++) {
					LayoutInflater inflater = (LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService);
					
					View child = inflater.Inflate(Resource.Layout.indipendent_app_screenshot_row, internalWrapper, false) as RelativeLayout;
					
					LinearLayout.LayoutParams lp = child.LayoutParameters as LinearLayout.LayoutParams;
					int margin = Margin;
					if (i == 0) {
						margin = 0;
					}

					if (i == App.ScreenshotsList.Count - 1) {
						lp.SetMargins(margin, 0, margin, 0);
					} else {
						lp.SetMargins(margin, 0, 0, 0);
					}

					child.LayoutParameters = lp;
					TextView title = child.FindViewById<TextView>(Resource.Id.row_title);
					title.Text = _App.Name;
					title.Typeface = _TypeFace;

					// Not awaited: the row is added now and widened when its image arrives.
					LoadThumbnail(App, child, i);
					internalWrapper.AddView(child);
				}
				this.PageCount = App.ScreenshotsList.Count - 1;
				if (PageCountChanged != null) {
					PageCountChanged(this, null);
				}
			} catch (Exception e) {
				Console.WriteLine (e.ToString());
			}
		}
		
		/// <summary>
		/// Width changes go through RunOnUiThread, so Context must be an Activity for this cast.
		/// </summary>
		private async Task LoadThumbnail(ElvoraAppItem app, View screen, int position) {
			string localPath = await app.DownloadScreenshot(position);
			if (File.Exists(localPath)) {
				Stream bitmapStream = File.OpenRead(localPath);
				var cachedBitmap = await OmletBitmapLoader.ReadBitmap(bitmapStream);
				((Activity)Context).RunOnUiThread(() =>
				                                  {
													  Bitmap bmp = cachedBitmap.Bitmap;
													  LinearLayout.LayoutParams lp = screen.LayoutParameters as LinearLayout.LayoutParams;
													  // Keeps the aspect ratio at the current row height,
													  // e.g. a 400 px row and a 1080×1920 image give 400 ×
													  // 1080 / 1920 = 225 px.
													  int width = screen.Height * bmp.Width / bmp.Height;
													  lp.Width = width;
													  screen.LayoutParameters = lp;
													});
			}
		}
		
		class MyGestureListener : GestureDetector.SimpleOnGestureListener {
			ImageHorizontalScrollView _Pager;
			LinearLayout _InternalWrapper;

			public MyGestureListener(ImageHorizontalScrollView pager) {
				_Pager = pager;
				_InternalWrapper = _Pager.GetChildAt(0) as LinearLayout;
			}

			int SWIPE_MIN_DISTANCE = 5;
			int SWIPE_THRESHOLD_VELOCITY = 300;


			/// <summary>
			/// Scroll offset of a row: earlier row widths plus one Margin each, e.g. widths 300 and
			/// 250 with margin 40 put row 2 at 630.
			/// </summary>
			private int GetLeft(int position) {
				int left = 0;
				for (int i = 0; i < position; i++) {
					left += _InternalWrapper.GetChildAt(i).Width + _Pager.Margin;
				}
				return left;
			}

			public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) {
				try {
					int lastPosition = _InternalWrapper.ChildCount - 1;
					// A leftward swipe of more than 5 px at over 300 px/s moves forward one row,
					// clamped to the last row.
					if (e1.GetX () - e2.GetX () > SWIPE_MIN_DISTANCE 
					    && Math.Abs(velocityX) > SWIPE_THRESHOLD_VELOCITY) {
						
						_Pager.CurrentPosition = _Pager.CurrentPosition < lastPosition ? _Pager.CurrentPosition + 1 : lastPosition;
						_Pager.SmoothScrollTo(GetLeft(_Pager.CurrentPosition), 0);
						if (_Pager.PageChanged != null) {
							_Pager.PageChanged(this, null);
						}
						return true;
					} else if (e2.GetX () - e1.GetX () > SWIPE_MIN_DISTANCE 
					           && Math.Abs(velocityX) > SWIPE_THRESHOLD_VELOCITY) {
						
						_Pager.CurrentPosition = _Pager.CurrentPosition > 0 ? _Pager.CurrentPosition - 1 : 0;
						_Pager.SmoothScrollTo(GetLeft(_Pager.CurrentPosition), 0);
						if (_Pager.PageChanged != null) {
							_Pager.PageChanged(this, null);
						}
						return true;
					}
				} catch (Exception) {
				}
				// Slow or short flings, and any exception, return false, which leaves the touch to
				// OnTouchEvent's snapping.
				return false;
			}
		}
		
		public override bool OnTouchEvent(MotionEvent e) {
			Console.WriteLine ("ScrollX: " + ScrollX);

			if (_GestureDetector.OnTouchEvent(e)) {
				return true;
			}
			
			if (e.Action == MotionEventActions.Up || e.Action == MotionEventActions.Cancel) {
				// Near the right end of the strip, it scrolls to the end and selects the last row.
				if (Width + ScrollX + Margin >= internalWrapper.Width) {
					this.SmoothScrollTo(internalWrapper.Width, 0);
					CurrentPosition = internalWrapper.ChildCount - 1;
				} else {
					int prev = 0;
					int next = 0;
					int i = 0;
					// Sums row widths and margins until ScrollX falls inside one; e.g. rows 300
					// wide, margin 40, ScrollX 500 stop with prev 340, next 680, i 1.
					for (i = 0; i < internalWrapper.ChildCount; i++) {
						prev = next;
						next += internalWrapper.GetChildAt(i).Width;
						next += Margin;
						if (ScrollX < next) {
							break;
						}
					}
					// Snaps to the nearer bound: in that example mid is 510, so it scrolls to 340
					// and selects row 1.
					int mid = prev + (next - prev) / 2;
					if (ScrollX < mid) {
						this.SmoothScrollTo(prev, 0);
						CurrentPosition = i;
					} else {
						this.SmoothScrollTo(next, 0);
						CurrentPosition = i+1;
					}
				}
				// Snapping past the final row, or a loop that never breaks, can give ChildCount,
				// so the index is clamped.
				if (CurrentPosition > internalWrapper.ChildCount - 1) {
					CurrentPosition = internalWrapper.ChildCount - 1;
				}
				if (PageChanged != null) {
					PageChanged(this, null);
				}

				return true;
			} else {
				return base.OnTouchEvent(e);
			}
		}

		/// <summary>
		/// Every scroll step, smooth scrolls included, raises PageChanged without recomputing
		/// CurrentPosition.
		/// </summary>
		protected override void OnScrollChanged (int l, int t, int oldl, int oldt)
		{
			Console.WriteLine ("OnScrollChanged");
			if (PageChanged != null) {
				PageChanged(this, null);
			}
		}
		
	}

}
