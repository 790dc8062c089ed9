/*
 * Draws a row of page dots for an ImageHorizontalScrollView, filling the current page's dot with
 * the selected paint. SetPager subscribes to the scroller's events: a page-count change triggers a
 * new measure and redraw, and a page change triggers only a redraw. Measuring and drawing both
 * read PageCount and CurrentPosition straight from the attached scroller, and count zero pages
 * when none is attached.
 */
using System;
using Android.Content;
using Android.Support.V4.View;
using Android.Widget;
using Android.Util;
using Android.Views;
using Android.Graphics;
using Core;

namespace App.Droid
{
	public class CircleIndicator : View
	{
		Paint DefaultPaint;
		Paint SelectedPaint;
		int CellSize;
		int Offset;
		int CircleSize;
		
		ImageHorizontalScrollView _Pager;

		public CircleIndicator(Context context) : base(context) {
			Initialize();
		}

		public CircleIndicator(Context context, IAttributeSet attrs) : base(context, attrs)  {
			Initialize();
		}

		public CircleIndicator(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) {
			Initialize();
		}
		
		private void Initialize() {
			DefaultPaint = new Paint();
			DefaultPaint.AntiAlias = true;
			DefaultPaint.Color = Color.Rgb(221, 221, 221);
			SelectedPaint = new Paint();
			SelectedPaint.AntiAlias = true;
			SelectedPaint.Color = Color.Rgb(250, 163, 46);
			CircleSize = PlatformUtils.ConvertDipToPix(10);
			Offset = PlatformUtils.ConvertDipToPix(2);
			// Each cell is one dot plus a leading gap; at 2 px per dip that is 20 + 4 = 24 px.
			CellSize = CircleSize + Offset;
		}

		/// <summary>
		/// Unsubscribes from any previous scroller first, so the indicator follows one pager at a
		/// time; null just detaches. Removal with a fresh delegate works because delegates compare
		/// by target and method.
		/// </summary>
		public void SetPager(ImageHorizontalScrollView pager) {
			if (_Pager != null) {
				_Pager.PageCountChanged -= new ImageHorizontalScrollView.OnPageCountChanged(updatePageCount);
				_Pager.PageChanged -= new ImageHorizontalScrollView.OnPageChanged(update);
			}
			_Pager = pager;
			if (_Pager != null) {
				_Pager.PageCountChanged += new ImageHorizontalScrollView.OnPageCountChanged(updatePageCount);
				_Pager.PageChanged += new ImageHorizontalScrollView.OnPageChanged (update);
			}
		}

		public void update(object sender, EventArgs e) {
			this.Invalidate();
		}

		public void updatePageCount(object sender, EventArgs e) {
			// A new page count changes the measured width, so a layout pass is needed before the
			// redraw.
			RequestLayout();
			Invalidate();
		}
		
		private int getNumPages() {
			if (_Pager == null) {
				return 0;
			}
			return _Pager.PageCount;
		}
		
		private int getActivePage() {
			if (_Pager == null) {
				return 0;
			}
			return _Pager.CurrentPosition;
		}
		
		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) {
			SetMeasuredDimension(measureWidth(widthMeasureSpec), measureHeight(heightMeasureSpec));
		}
		
		private int measureWidth(int measureSpec) {
			int result = 0;
			MeasureSpecMode specMode = MeasureSpec.GetMode(measureSpec);
			int specSize = MeasureSpec.GetSize(measureSpec);
			
			if (specMode == MeasureSpecMode.Exactly) {
				result = specSize;
			} else {
				// Unless the width is exact, it is one cell per page, e.g. 5 pages × 24 px = 120
				// px, capped by the parent's limit under AtMost.
				result = getNumPages() * CellSize;
				if (specMode == MeasureSpecMode.AtMost) {
					result = Math.Min(result, specSize);
				}
			}
			return result;
		}
		
		private int measureHeight(int measureSpec) {
			int result = 0;
			MeasureSpecMode specMode = MeasureSpec.GetMode(measureSpec);
			int specSize = MeasureSpec.GetSize(measureSpec);
			if (specMode == MeasureSpecMode.Exactly) {
				result = specSize;
			} else {
				result = CellSize;
				if (specMode == MeasureSpecMode.AtMost) {
					result = Math.Min(result, specSize);
				}
			}
			return result;
		}

		protected override void OnDraw (Canvas canvas)
		{
			base.OnDraw (canvas);
			int numPages = getNumPages();
			int activePage = getActivePage();
			int cx = 0;
			for (int i = 0; i < numPages; i++) {
				// Dot i spans i*CellSize+Offset to (i+1)*CellSize, so the last dot ends exactly at
				// the measured width, and it spans Offset to CellSize vertically.
				RectF rect = new RectF(cx + Offset, Offset, cx + Offset + CircleSize, Offset + CircleSize);
				if (i == getActivePage()) {
					canvas.DrawOval(rect, SelectedPaint);
				}
				else {
					canvas.DrawOval(rect, DefaultPaint);
				}
				cx += CellSize;
			}
		}
	}
}
