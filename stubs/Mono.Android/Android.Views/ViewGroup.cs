// Stand-in for Android.Views.ViewGroup: a view that holds child views, each with its layout params,
// and measures and lays them out (by default as a frame does).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public enum DescendantFocusability
    {
        BeforeDescendants = 131072,
        AfterDescendants = 262144,
        BlockDescendants = 393216,
    }

    public abstract class ViewGroup : View, IViewParent
    {
        readonly List<View> _Children = new List<View>();

        protected ViewGroup(Context context) : base(context)
        {
        }

        protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected ViewGroup(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int ChildCount => _Children.Count;

        public DescendantFocusability DescendantFocusability { get; set; } = DescendantFocusability.BeforeDescendants;

        public bool ClipChildren { get; private set; } = true;

        public bool ClipToPadding { get; private set; } = true;

        public void SetClipChildren(bool clipChildren) => ClipChildren = clipChildren;

        public void SetClipToPadding(bool clipToPadding) => ClipToPadding = clipToPadding;

        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;

        public virtual bool OnInterceptHoverEvent(MotionEvent e) => false;

        /// <summary>
        /// The request is only forwarded up the parents. Unlike Android, no flag is kept on this
        /// group, so later touch events still reach OnInterceptTouchEvent.
        /// </summary>
        public virtual void RequestDisallowInterceptTouchEvent(bool disallowIntercept)
        {
            (Parent as ViewGroup)?.RequestDisallowInterceptTouchEvent(disallowIntercept);
        }

        protected void MeasureChildren(int widthMeasureSpec, int heightMeasureSpec)
        {
            foreach (var child in _Children.ToArray())
            {
                if (child.Visibility != ViewStates.Gone)
                    MeasureChild(child, widthMeasureSpec, heightMeasureSpec);
            }
        }

        // Android's rule for what a child is offered: its own size when fixed, else the parent's
        // room less padding (all of it for match_parent, at most that for wrap_content).
        public static int GetChildMeasureSpec(int spec, int padding, int childDimension)
        {
            var mode = MeasureSpec.GetMode(spec);
            var size = Math.Max(0, MeasureSpec.GetSize(spec) - padding);
            if (childDimension >= 0)
                return MeasureSpec.MakeMeasureSpec(childDimension, MeasureSpecMode.Exactly);
            if (mode == MeasureSpecMode.Unspecified)
                return MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
            return MeasureSpec.MakeMeasureSpec(size, childDimension == LayoutParams.MatchParent ? mode : MeasureSpecMode.AtMost);
        }

        protected virtual void MeasureChild(View child, int parentWidthMeasureSpec, int parentHeightMeasureSpec)
        {
            var lp = child.LayoutParameters ?? GenerateDefaultLayoutParams();
            child.Measure(GetChildMeasureSpec(parentWidthMeasureSpec, PaddingLeft + PaddingRight, lp.Width),
                GetChildMeasureSpec(parentHeightMeasureSpec, PaddingTop + PaddingBottom, lp.Height));
        }

        protected virtual void MeasureChildWithMargins(View child, int parentWidthMeasureSpec, int widthUsed, int parentHeightMeasureSpec, int heightUsed)
        {
            var lp = child.LayoutParameters ?? GenerateDefaultLayoutParams();
            var m = lp as MarginLayoutParams;
            child.Measure(GetChildMeasureSpec(parentWidthMeasureSpec, PaddingLeft + PaddingRight + (m?.LeftMargin + m?.RightMargin ?? 0) + widthUsed, lp.Width),
                GetChildMeasureSpec(parentHeightMeasureSpec, PaddingTop + PaddingBottom + (m?.TopMargin + m?.BottomMargin ?? 0) + heightUsed, lp.Height));
        }

        // A group lays its children out as a frame does: each at its gravity (top left unless it
        // has one) within the padding; the group wraps the largest. A match_parent child of a
        // group that was not given an exact size is measured again at the group's size.
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int width = 0, height = 0;
            var shown = _Children.Where(c => c.Visibility != ViewStates.Gone).ToList();
            foreach (var child in shown)
            {
                MeasureChildWithMargins(child, widthMeasureSpec, 0, heightMeasureSpec, 0);
                var m = child.LayoutParameters as MarginLayoutParams;
                width = Math.Max(width, child.MeasuredWidth + (m?.LeftMargin + m?.RightMargin ?? 0));
                height = Math.Max(height, child.MeasuredHeight + (m?.TopMargin + m?.BottomMargin ?? 0));
            }
            width = ResolveSize(Math.Max(width + PaddingLeft + PaddingRight, SuggestedMinimumWidth), widthMeasureSpec);
            height = ResolveSize(Math.Max(height + PaddingTop + PaddingBottom, SuggestedMinimumHeight), heightMeasureSpec);
            SetMeasuredDimension(width, height);
            if (MeasureSpec.GetMode(widthMeasureSpec) == MeasureSpecMode.Exactly && MeasureSpec.GetMode(heightMeasureSpec) == MeasureSpecMode.Exactly)
                return;
            foreach (var child in shown.Where(c => c.LayoutParameters?.Width == LayoutParams.MatchParent || c.LayoutParameters?.Height == LayoutParams.MatchParent))
                MeasureChildWithMargins(child, MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly), 0, MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly), 0);
        }

        /// <summary>
        /// Android leaves onLayout abstract on ViewGroup and measures a group as a plain View does.
        /// In this stub, every subclass that does not override them gets frame-style measuring and
        /// placing.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            foreach (var child in _Children.ToArray())
            {
                if (child.Visibility == ViewStates.Gone)
                    continue;
                var m = child.LayoutParameters as MarginLayoutParams;
                var gravity = (child.LayoutParameters as Android.Widget.FrameLayout.LayoutParams)?.Gravity ?? (GravityFlags)(-1);
                var x = Place(PaddingLeft + (m?.LeftMargin ?? 0), r - l - PaddingRight - (m?.RightMargin ?? 0), child.MeasuredWidth, gravity, true);
                var y = Place(PaddingTop + (m?.TopMargin ?? 0), b - t - PaddingBottom - (m?.BottomMargin ?? 0), child.MeasuredHeight, gravity, false);
                child.Layout(x, y, x + child.MeasuredWidth, y + child.MeasuredHeight);
            }
        }

        // Where a size goes between start and end under a gravity: at the end (right, bottom),
        // centred, or else at the start.
        internal static int Place(int start, int end, int size, GravityFlags gravity, bool horizontal)
        {
            var g = (int)gravity;
            var axis = g == -1 ? 0 : horizontal ? g & 7 : (g >> 4) & 7;
            return axis == 5 ? end - size : axis == 1 ? start + (end - start - size) / 2 : start;
        }

        public View GetChildAt(int index)
        {
            return index >= 0 && index < _Children.Count ? _Children[index] : null;
        }

        public int IndexOfChild(View child) => _Children.IndexOf(child);

        public virtual void AddView(View child) => AddView(child, -1, child.LayoutParameters);

        public virtual void AddView(View child, int index) => AddView(child, index, child.LayoutParameters);

        public virtual void AddView(View child, LayoutParams @params) => AddView(child, -1, @params);

        public virtual void AddView(View child, int width, int height) => AddView(child, -1, new LayoutParams(width, height));

        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            // A null child is dropped silently here, while Android throws IllegalArgumentException
            // for it.
            if (child == null)
                return;
            (child.Parent as ViewGroup)?.RemoveView(child);
            if (@params == null)
                @params = child.LayoutParameters ?? GenerateDefaultLayoutParams();
            child.LayoutParameters = CheckLayoutParams(@params) ? @params : GenerateLayoutParams(@params);
            // An index beyond the child count appends the child here, while Android throws
            // IndexOutOfBoundsException for it and only treats a negative index as "append".
            if (index < 0 || index > _Children.Count)
                _Children.Add(child);
            else
                _Children.Insert(index, child);
            child.Parent = this;
            child.JoinObserver();
            RequestLayout();
        }

        public virtual LayoutParams GenerateLayoutParams(IAttributeSet attrs)
        {
            return new LayoutParams(Context, attrs);
        }

        protected virtual LayoutParams GenerateLayoutParams(LayoutParams p)
        {
            return p;
        }

        protected virtual bool CheckLayoutParams(LayoutParams p)
        {
            return p != null;
        }

        protected virtual LayoutParams GenerateDefaultLayoutParams()
        {
            return new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
        }

        public virtual void BringChildToFront(View child)
        {
            // Only the list order changes here. Android's bringChildToFront also requests layout
            // and invalidates the group.
            if (_Children.Remove(child))
                _Children.Add(child);
        }

        /// <summary>
        /// The body is empty in this stub, while Android marks the child and passes the request on
        /// to this group's parent.
        /// </summary>
        public virtual void RequestTransparentRegion(View child)
        {
        }

        public virtual void RemoveView(View view)
        {
            if (view != null && _Children.Remove(view))
            {
                view.Parent = null;
                RequestLayout();
            }
        }

        public virtual void RemoveViewAt(int index)
        {
            RemoveView(GetChildAt(index));
        }

        public virtual void RemoveAllViews()
        {
            foreach (var child in _Children)
                child.Parent = null;
            _Children.Clear();
            RequestLayout();
        }

        internal override View FindViewTraversal(int id)
        {
            if (Id == id)
                return this;
            foreach (var child in _Children.ToArray())
            {
                var found = child.FindViewTraversal(id);
                if (found != null)
                    return found;
            }
            return null;
        }

        internal override View FindViewWithTagTraversal(Java.Lang.Object tag)
        {
            if (Equals(tag, Tag))
                return this;
            foreach (var child in _Children.ToArray())
            {
                var found = child.FindViewWithTagTraversal(tag);
                if (found != null)
                    return found;
            }
            return null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int FillParent = -1;
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public LayoutParams(LayoutParams source) : this(source.Width, source.Height)
            {
            }

            public LayoutParams(Context c, IAttributeSet attrs)
                : this(Size(View.AttributeValue(attrs, "layout_width")), Size(View.AttributeValue(attrs, "layout_height")))
            {
            }

            // "center_horizontal|bottom" and the like, as a layout file writes a gravity.
            internal static GravityFlags GravityOf(string value)
            {
                var gravity = GravityFlags.NoGravity;
                if (value == null)
                    return gravity;
                foreach (var part in value.Split('|'))
                {
                    GravityFlags flag;
                    if (Enum.TryParse(part.Replace("_", ""), true, out flag))
                        gravity |= flag;
                }
                return gravity;
            }

            // "match_parent", "wrap_content", or a size in pixels ("48dp" counts a dp as a pixel).
            internal static int Size(string value)
            {
                if (value == "match_parent" || value == "fill_parent")
                    return MatchParent;
                int size;
                if (value != null && int.TryParse(new string(value.TakeWhile(char.IsDigit).ToArray()), out size))
                    return size;
                return WrapContent;
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            public MarginLayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                var all = View.AttributeValue(attrs, "layout_margin");
                SetMargins(Margin(attrs, "layout_marginLeft", all), Margin(attrs, "layout_marginTop", all),
                    Margin(attrs, "layout_marginRight", all), Margin(attrs, "layout_marginBottom", all));
            }

            static int Margin(IAttributeSet attrs, string name, string all)
            {
                var value = View.AttributeValue(attrs, name) ?? all;
                return value == null ? 0 : Math.Max(0, Size(value));
            }

            public MarginLayoutParams(LayoutParams source) : base(source)
            {
                if (source is MarginLayoutParams m)
                    SetMargins(m.LeftMargin, m.TopMargin, m.RightMargin, m.BottomMargin);
            }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }
    }
}
