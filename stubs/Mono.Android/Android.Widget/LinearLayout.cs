// Stand-in for Android.Widget.LinearLayout: a view group that lines its children up in a row or a
// column, by its orientation and gravity and its children's weights.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1,
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Orientation Orientation { get; set; }

        public GravityFlags Gravity { get; private set; }

        /// <summary>
        /// The gravity is stored as given; Android's setGravity fills in start or top for a missing
        /// axis and lays the children out again.
        /// </summary>
        public void SetGravity(GravityFlags gravity) => Gravity = gravity;

        internal override void ApplyAttributes(IAttributeSet attrs)
        {
            base.ApplyAttributes(attrs);
            if (AttributeValue(attrs, "orientation") == "vertical")
                Orientation = Orientation.Vertical;
            Gravity = ViewGroup.LayoutParams.GravityOf(AttributeValue(attrs, "gravity"));
        }

        // The children one after another along the orientation, each at its own size; when the
        // layout has an exact length, the room left is shared among those with a weight.
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var vertical = Orientation == Orientation.Vertical;
            var mainSpec = vertical ? heightMeasureSpec : widthMeasureSpec;
            var crossSpec = vertical ? widthMeasureSpec : heightMeasureSpec;
            var shown = Shown();
            var weighted = MeasureSpec.GetMode(mainSpec) == MeasureSpecMode.Exactly ? shown.Where(c => Weight(c) > 0).ToList() : new List<View>();
            int used = 0, across = 0;
            foreach (var child in shown.Except(weighted))
            {
                MeasureChildWithMargins(child, widthMeasureSpec, vertical ? 0 : used, heightMeasureSpec, vertical ? used : 0);
                used += Length(child, vertical);
                across = Math.Max(across, Length(child, !vertical));
            }
            var room = Math.Max(0, MeasureSpec.GetSize(mainSpec) - (vertical ? PaddingTop + PaddingBottom : PaddingLeft + PaddingRight) - used);
            // The room is divided by the sum of the weights; Android also reads a weightSum
            // attribute to divide by instead, which is never read here.
            var weights = weighted.Sum(Weight);
            foreach (var child in weighted)
            {
                var size = (int)(room * Weight(child) / weights);
                room -= size;
                weights -= Weight(child);
                var share = MeasureSpec.MakeMeasureSpec(Math.Max(0, size - Margins(child, vertical)), MeasureSpecMode.Exactly);
                var cross = GetChildMeasureSpec(crossSpec, (vertical ? PaddingLeft + PaddingRight : PaddingTop + PaddingBottom) + Margins(child, !vertical),
                    vertical ? child.LayoutParameters.Width : child.LayoutParameters.Height);
                child.Measure(vertical ? cross : share, vertical ? share : cross);
                used += size;
                across = Math.Max(across, Length(child, !vertical));
            }
            int width = (vertical ? across : used) + PaddingLeft + PaddingRight, height = (vertical ? used : across) + PaddingTop + PaddingBottom;
            SetMeasuredDimension(ResolveSize(Math.Max(width, SuggestedMinimumWidth), widthMeasureSpec), ResolveSize(Math.Max(height, SuggestedMinimumHeight), heightMeasureSpec));
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            var vertical = Orientation == Orientation.Vertical;
            var shown = Shown();
            var length = shown.Sum(c => Length(c, vertical));
            var at = vertical ? Place(PaddingTop, b - t - PaddingBottom, length, Gravity, false) : Place(PaddingLeft, r - l - PaddingRight, length, Gravity, true);
            foreach (var child in shown)
            {
                var lp = child.LayoutParameters as LayoutParams;
                var gravity = lp == null || (int)lp.Gravity == -1 ? Gravity : lp.Gravity;
                int x, y;
                if (vertical)
                {
                    x = Place(PaddingLeft + (lp?.LeftMargin ?? 0), r - l - PaddingRight - (lp?.RightMargin ?? 0), child.MeasuredWidth, gravity, true);
                    y = at + (lp?.TopMargin ?? 0);
                }
                else
                {
                    x = at + (lp?.LeftMargin ?? 0);
                    y = Place(PaddingTop + (lp?.TopMargin ?? 0), b - t - PaddingBottom - (lp?.BottomMargin ?? 0), child.MeasuredHeight, gravity, false);
                }
                child.Layout(x, y, x + child.MeasuredWidth, y + child.MeasuredHeight);
                at += Length(child, vertical);
            }
        }

        List<View> Shown()
        {
            var shown = new List<View>();
            for (var i = 0; i < ChildCount; i++)
                if (GetChildAt(i).Visibility != ViewStates.Gone)
                    shown.Add(GetChildAt(i));
            return shown;
        }

        static float Weight(View child) => (child.LayoutParameters as LayoutParams)?.Weight ?? 0;

        static int Margins(View child, bool vertical)
        {
            var m = child.LayoutParameters as MarginLayoutParams;
            return m == null ? 0 : vertical ? m.TopMargin + m.BottomMargin : m.LeftMargin + m.RightMargin;
        }

        // A child's measured length along or across the row, with its margins.
        static int Length(View child, bool vertical) => (vertical ? child.MeasuredHeight : child.MeasuredWidth) + Margins(child, vertical);

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs)
        {
            return new LayoutParams(Context, attrs);
        }

        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p)
        {
            return new LayoutParams(p);
        }

        protected override bool CheckLayoutParams(ViewGroup.LayoutParams p)
        {
            return p is LayoutParams;
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(int width, int height, float weight) : base(width, height)
            {
                Weight = weight;
            }

            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                float weight;
                if (float.TryParse(View.AttributeValue(attrs, "layout_weight"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out weight))
                    Weight = weight;
                Gravity = GravityOf(View.AttributeValue(attrs, "layout_gravity"));
            }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
                if (source is LayoutParams l)
                {
                    Weight = l.Weight;
                    Gravity = l.Gravity;
                }
            }

            public float Weight { get; set; }

            public GravityFlags Gravity { get; set; } = (GravityFlags)(-1);
        }
    }
}
