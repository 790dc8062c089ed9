using System;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Util;

namespace App.Droid
{
	/// <summary>
	/// FixedLayout
	/// </summary>
	public class FixedLayout : ViewGroup
	{
		public FixedLayout(Context context) :
			base(context)
		{
		}

		public FixedLayout(Context context, IAttributeSet attrs) :
			base(context, attrs)
		{
		}

		public FixedLayout(Context context, IAttributeSet attrs, int defStyle) :
			base(context, attrs, defStyle)
		{
		}

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			MeasureChildren(widthMeasureSpec, heightMeasureSpec);

			int width = 0;
			int height = 0;

			int count = ChildCount;

			for (int i = 0; i < count; i++)
			{
				View child = GetChildAt(i);

				if (child.Visibility != ViewStates.Gone)
				{
					LayoutParams lp = (LayoutParams)child.LayoutParameters;
					// Example: a child at X 10 that is 50 wide reaches 60, so the layout wants at
					// least 60 pixels of width.
					int childRight = lp.X + child.MeasuredWidth;
					int childBottom = lp.Y + child.MeasuredHeight;

					width = System.Math.Max(width, childRight);
					height = System.Math.Max(height, childBottom);
				}
			}

			height = System.Math.Max(height, SuggestedMinimumHeight);
			width = System.Math.Max(width, SuggestedMinimumWidth);

			// The parent's measure spec can still clip or enlarge the size needed to hold every
			// child.
			width = View.ResolveSize(width, widthMeasureSpec);
			height = View.ResolveSize(height, heightMeasureSpec);

			SetMeasuredDimension(width, height);
		}

		protected override void OnLayout(bool changed, int l, int t, int r, int b)
		{
			int count = ChildCount;

			for (int i = 0; i < count; i++)
			{
				View child = GetChildAt(i);
				// Gone children take no space here and in OnMeasure, so they are not laid out.
				if (child.Visibility != ViewStates.Gone)
				{
					LayoutParams lp = (LayoutParams)child.LayoutParameters;
					child.Layout(lp.X, lp.Y, lp.X + child.MeasuredWidth, lp.Y + child.MeasuredHeight);
				}
			}
		}

		protected override bool CheckLayoutParams(ViewGroup.LayoutParams p)
		{
			return p is FixedLayout.LayoutParams;
		}

		protected override Android.Views.ViewGroup.LayoutParams GenerateDefaultLayoutParams()
		{
			// Wrap content in both directions at the origin; -2 is the WRAP_CONTENT value.
			return new FixedLayout.LayoutParams(-2,-2, 0, 0);
		}

		protected override Android.Views.ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p)
		{
			// Copies only width and height; the child lands at 0, 0.
			return new FixedLayout.LayoutParams(p);
		}



		public class LayoutParams : Android.Views.ViewGroup.LayoutParams
		{
			/// <summary>
			/// The horizontal, or X, location of the child within the view group.
			/// </summary>
			public int X;

			/// <summary>
			/// The vertical, or Y, location of the child within the view group.
			/// </summary>
			public int Y;

			/// <summary>
			/// Creates a new set of layout parameters with the specified width and height.
			/// </summary>
			public LayoutParams(int width, int height) : base (width, height)
			{
			}

			/// <summary>
			/// Creates a new set of layout parameters with the specified width, height and location.
			/// </summary>
			public LayoutParams(int width, int height, int x, int y) : base(width, height)
			{
				X = x;
				Y = y;
			}

			/// <summary>
			/// Constructs a new FixedLayout.LayoutParams copied from an existing set of layout params.
			/// </summary>
			public LayoutParams(ViewGroup.LayoutParams source) : base(source)
			{
			}
		}

	}
}
