// Stand-in for Android.Widget.GridView: a grid of the adapter's item views; it keeps its columns
// and spacing.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum StretchMode
    {
        AutoFit = -1,
        NoStretch = 0,
        StretchSpacing = 1,
        StretchColumnWidth = 2,
        ColumnWidth = 2,
        StretchSpacingUniform = 3,
    }

    public class GridView : AbsListView
    {
        public GridView(Context context) : base(context)
        {
        }

        public GridView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public GridView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        protected GridView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual int NumColumns { get; set; } = -1;

        // As many columns as asked, else (auto fit) as many of ColumnWidth as fit.
        internal override int Columns(int width) => NumColumns > 0 ? NumColumns : ColumnWidth > 0 ? Math.Max(1, width / ColumnWidth) : 1;

        public virtual int ColumnWidth { get; private set; }

        /// <summary>
        /// This only stores the width; Android's GridView also asks for a new layout when the value
        /// changes.
        /// </summary>
        public void SetColumnWidth(int columnWidth) => ColumnWidth = columnWidth;

        public int VerticalSpacing { get; private set; }

        public void SetVerticalSpacing(int verticalSpacing) => VerticalSpacing = verticalSpacing;

        public StretchMode StretchMode { get; set; } = StretchMode.StretchColumnWidth;

        public GravityFlags Gravity { get; private set; }

        public void SetGravity(GravityFlags gravity) => Gravity = gravity;
    }
}
