// Stand-in for Android.Views.ViewGroup: a view that holds child views, each with its layout params.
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

        public virtual void RequestDisallowInterceptTouchEvent(bool disallowIntercept)
        {
            (Parent as ViewGroup)?.RequestDisallowInterceptTouchEvent(disallowIntercept);
        }

        protected void MeasureChildren(int widthMeasureSpec, int heightMeasureSpec)
        {
            foreach (var child in _Children.ToArray())
            {
                if (child.Visibility != ViewStates.Gone)
                    child.Measure(widthMeasureSpec, heightMeasureSpec);
            }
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
            if (child == null)
                return;
            (child.Parent as ViewGroup)?.RemoveView(child);
            if (@params == null)
                @params = child.LayoutParameters ?? GenerateDefaultLayoutParams();
            child.LayoutParameters = CheckLayoutParams(@params) ? @params : GenerateLayoutParams(@params);
            if (index < 0 || index > _Children.Count)
                _Children.Add(child);
            else
                _Children.Insert(index, child);
            child.Parent = this;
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
            if (_Children.Remove(child))
                _Children.Add(child);
        }

        public virtual void RequestTransparentRegion(View child)
        {
        }

        public virtual void RemoveView(View view)
        {
            if (view != null && _Children.Remove(view))
                view.Parent = null;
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
