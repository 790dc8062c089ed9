// Stand-in for Android.Views.View: a rectangle of the screen. It keeps what is set on it (id, tag,
// visibility, layout params, padding...), its listeners and event handlers, and calls them when
// asked to (PerformClick, DispatchTouchEvent...); it draws nothing visible. Its window measures
// and lays it out (Measure/Layout, calling OnMeasure, OnSizeChanged and OnLayout) when its tree
// changes (RequestLayout).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    public enum LayerType
    {
        None = 0,
        Software = 1,
        Hardware = 2,
    }

    public enum ScreenState
    {
        Off = 0,
        On = 1,
    }

    public enum MeasureSpecMode
    {
        Unspecified = 0,
        Exactly = 1073741824,
        AtMost = -2147483648,
    }

    public enum FocusSearchDirection
    {
        Backward = 1,
        Forward = 2,
        Left = 17,
        Up = 33,
        Right = 66,
        Down = 130,
    }

    public enum OverScrollMode
    {
        Always = 0,
        IfContentScrolls = 1,
        Never = 2,
    }

    public class View : Java.Lang.Object
    {
        public const int NoId = -1;

        Dictionary<int, Java.Lang.Object> _KeyedTags;
        IOnClickListener _OnClickListener;
        IOnTouchListener _OnTouchListener;
        IOnKeyListener _OnKeyListener;
        ViewTreeObserver _ViewTreeObserver;
        IBinder _WindowToken;
        ViewStates _Visibility;

        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs) : this(context)
        {
            ApplyAttributes(attrs);
        }

        /// <summary>
        /// defStyle is ignored here, while Android takes default attribute values from the style it
        /// names.
        /// </summary>
        public View(Context context, IAttributeSet attrs, int defStyle) : this(context)
        {
            ApplyAttributes(attrs);
        }

        protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Context Context { get; private set; }

        public virtual int Id { get; set; } = NoId;

        public virtual Java.Lang.Object Tag { get; set; }

        public virtual ViewStates Visibility
        {
            get { return _Visibility; }
            set
            {
                if (_Visibility == value)
                    return;
                _Visibility = value;
                // Only this view's OnVisibilityChanged runs here; Android also calls it on every
                // descendant.
                OnVisibilityChanged(this, value);
                RequestLayout();
            }
        }

        public virtual bool Enabled { get; set; } = true;

        public virtual bool Activated { get; set; }

        public virtual bool Selected { get; set; }

        public bool Clickable { get; set; }

        public bool Focusable { get; set; }

        public bool FocusableInTouchMode { get; set; }

        public bool IsFocused { get; private set; }

        public bool SaveEnabled { get; set; } = true;

        public bool VerticalScrollBarEnabled { get; set; } = true;

        public virtual ScrollbarStyles ScrollBarStyle { get; set; }

        public float Alpha { get; set; } = 1f;

        public float Rotation { get; set; }

        public float TranslationX { get; set; }

        public float TranslationY { get; set; }

        public float ScaleX { get; set; } = 1f;

        public float ScaleY { get; set; } = 1f;

        public float PivotX { get; set; }

        public float PivotY { get; set; }

        public LayerType LayerType { get; private set; }

        public StatusBarVisibility SystemUiVisibility { get; set; }

        /// <summary>
        /// Always false here, while on Android it is true for a view attached to a
        /// hardware-accelerated window.
        /// </summary>
        public bool IsHardwareAccelerated => false;

        public OverScrollMode OverScrollMode { get; set; }

        public int MinimumHeight { get; private set; }

        public int MinimumWidth { get; private set; }

        public void SetMinimumHeight(int minHeight) => MinimumHeight = minHeight;

        protected int SuggestedMinimumWidth => Math.Max(MinimumWidth, Background?.IntrinsicWidth ?? 0);

        protected int SuggestedMinimumHeight => Math.Max(MinimumHeight, Background?.IntrinsicHeight ?? 0);

        // Shown: visible, as are all its ancestors.
        public bool IsShown
        {
            get
            {
                // A view in no window counts as shown here when it and its ancestors are Visible,
                // while Android also needs the tree to be attached to a window.
                for (var view = this; view != null; view = view.Parent as View)
                {
                    if (view.Visibility != ViewStates.Visible)
                        return false;
                }
                return true;
            }
        }

        public int ScrollX { get; private set; }

        public int ScrollY { get; private set; }

        public virtual void ScrollTo(int x, int y)
        {
            int oldX = ScrollX, oldY = ScrollY;
            ScrollX = x;
            ScrollY = y;
            if (oldX != x || oldY != y)
                OnScrollChanged(x, y, oldX, oldY);
        }

        ViewGroup.LayoutParams _LayoutParameters;

        public virtual ViewGroup.LayoutParams LayoutParameters
        {
            get { return _LayoutParameters; }
            set
            {
                // A null value is kept here, where Android throws.
                _LayoutParameters = value;
                RequestLayout();
            }
        }

        public IViewParent Parent { get; internal set; }

        public View RootView
        {
            get
            {
                var view = this;
                while (view.Parent is View parent)
                    view = parent;
                return view;
            }
        }

        // The window a view tree is shown in is its root view's.
        public IBinder WindowToken => RootView._WindowToken ?? (RootView._WindowToken = new Binder());

        public Android.Content.Res.Resources Resources => Context?.Resources;

        /// <summary>
        /// A new Handler on the main looper each time, even for a view in no window, where Android
        /// returns null.
        /// </summary>
        public Handler Handler => new Handler(Looper.MainLooper);

        // Runs the action on the main thread's loop.
        public bool Post(Action action) => Handler.Post(action);

        public bool PostDelayed(Action action, long delayMillis) => Handler.PostDelayed(action, delayMillis);

        public void BringToFront()
        {
            (Parent as ViewGroup)?.BringChildToFront(this);
        }

        public ViewTreeObserver ViewTreeObserver => RootView._ViewTreeObserver ?? (RootView._ViewTreeObserver = new ViewTreeObserver());

        // A tree put into another: the observer asked of it before joins its new root's, as on Android.
        internal void JoinObserver()
        {
            var own = _ViewTreeObserver;
            _ViewTreeObserver = null;
            if (own != null)
                ViewTreeObserver.Merge(own);
        }

        public Drawable Background { get; set; }

        public void SetBackgroundColor(Color color)
        {
            Background = new ColorDrawable(color);
        }

        public virtual void SetBackgroundResource(int resid)
        {
            // The resource is not loaded; the background is cleared, while Android sets the
            // drawable the id names.
            Background = null;
        }

        public void SetBackgroundDrawable(Drawable d)
        {
            Background = d;
        }

        // Where layout has put the view, relative to its parent.
        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Right { get; private set; }
        public int Bottom { get; private set; }
        public int Width => Right - Left;
        public int Height => Bottom - Top;

        public int MeasuredWidth { get; private set; }
        public int MeasuredHeight { get; private set; }

        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }

        public virtual void SetPadding(int left, int top, int right, int bottom)
        {
            // No layout is requested here, unlike Android, where a change of padding requests one.
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        public virtual void SetPaddingRelative(int start, int top, int end, int bottom)
        {
            // Start is always left and end always right here, while Android swaps them in a
            // right-to-left layout.
            SetPadding(start, top, end, bottom);
        }

        public float GetY() => Top + TranslationY;

        public void SetY(float y)
        {
            TranslationY = y - Top;
        }

        public void Layout(int l, int t, int r, int b)
        {
            var changed = l != Left || t != Top || r != Right || b != Bottom;
            int oldWidth = Width, oldHeight = Height;
            Left = l;
            Top = t;
            Right = r;
            Bottom = b;
            if (changed && (oldWidth != Width || oldHeight != Height))
                OnSizeChanged(Width, Height, oldWidth, oldHeight);
            OnLayout(changed, l, t, r, b);
        }

        public void Measure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // OnMeasure runs on every call here, while Android caches results and throws when
            // OnMeasure sets no measured size.
            OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }

        // Android's default: the size the parent offers, else (unspecified) the view's least size.
        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            SetMeasuredDimension(DefaultSize(SuggestedMinimumWidth, widthMeasureSpec), DefaultSize(SuggestedMinimumHeight, heightMeasureSpec));
        }

        static int DefaultSize(int size, int measureSpec) =>
            MeasureSpec.GetMode(measureSpec) == MeasureSpecMode.Unspecified ? size : MeasureSpec.GetSize(measureSpec);

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            MeasuredWidth = measuredWidth;
            MeasuredHeight = measuredHeight;
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
        }

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
        }

        public static int ResolveSize(int size, int measureSpec)
        {
            switch (MeasureSpec.GetMode(measureSpec))
            {
                case MeasureSpecMode.AtMost: return Math.Min(size, MeasureSpec.GetSize(measureSpec));
                case MeasureSpecMode.Exactly: return MeasureSpec.GetSize(measureSpec);
                default: return size;
            }
        }

        /// <summary>
        /// The rectangle is not clipped to the ancestors, ignores scroll and translation, and only
        /// this view's own visibility counts, unlike Android.
        /// </summary>
        public bool GetGlobalVisibleRect(Rect r)
        {
            var location = new int[2];
            GetLocationInWindow(location);
            r.Set(location[0], location[1], location[0] + Width, location[1] + Height);
            return Visibility == ViewStates.Visible && Width > 0 && Height > 0;
        }

        public void GetHitRect(Rect outRect)
        {
            outRect.Set(Left, Top, Right, Bottom);
        }

        public void GetLocationInWindow(int[] location)
        {
            // Only Left and Top are summed up the tree here; Android also takes off each parent's
            // scroll and adds translations.
            int x = 0, y = 0;
            for (var view = this; view != null; view = view.Parent as View)
            {
                x += view.Left;
                y += view.Top;
            }
            location[0] = x;
            location[1] = y;
        }

        public void GetWindowVisibleDisplayFrame(Rect outRect)
        {
            // The root view's size is used here, while Android gives the part of the display that
            // the system bars leave free, in screen coordinates.
            var root = RootView;
            outRect.Set(0, 0, root.Width, root.Height);
        }

        public virtual void Draw(Canvas canvas)
        {
            // Only OnDraw runs here; Android also draws the background, the children and the
            // scroll bars.
            OnDraw(canvas);
        }

        protected virtual void OnDraw(Canvas canvas)
        {
        }

        /// <summary>
        /// These do nothing here, while on Android they schedule a redraw that calls Draw again.
        /// </summary>
        public void Invalidate()
        {
        }

        public void PostInvalidate()
        {
        }

        public void PostInvalidateOnAnimation()
        {
        }

        // A change of size or place: the window the view is in lays itself out again on the main loop.
        public virtual void RequestLayout()
        {
            (RootView as Window.Decor)?.ScheduleLayout();
        }

        public bool RequestFocus()
        {
            if (!Focusable && !FocusableInTouchMode)
                return false;
            // Other views keep their focus here, and visibility is not checked, while Android
            // moves focus so that the view that had it loses it and refuses an invisible view.
            SetFocused(true);
            return true;
        }

        public virtual void ClearFocus()
        {
            SetFocused(false);
        }

        void SetFocused(bool focused)
        {
            if (IsFocused == focused)
                return;
            IsFocused = focused;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(focused));
        }

        public void SetLayerType(LayerType layerType, Paint paint)
        {
            LayerType = layerType;
        }

        public Animations.Animation Animation { get; private set; }

        public void StartAnimation(Animations.Animation animation)
        {
            Animation = animation;
            animation?.Run();
        }

        public void ClearAnimation()
        {
            Animation = null;
        }

        public ViewPropertyAnimator Animate() => new ViewPropertyAnimator(this);

        public static View Inflate(Context context, int resource, ViewGroup root)
        {
            return LayoutInflater.From(context).Inflate(resource, root);
        }

        protected virtual void OnDetachedFromWindow()
        {
        }

        protected virtual void OnVisibilityChanged(View changedView, ViewStates visibility)
        {
        }

        protected virtual void OnWindowVisibilityChanged(ViewStates visibility)
        {
        }

        public virtual void OnScreenStateChanged(ScreenState screenState)
        {
        }

        protected virtual void OnFinishInflate()
        {
        }

        // The state a view saves when its activity is saved: nothing of its own here.
        protected virtual IParcelable OnSaveInstanceState()
        {
            // Null here, where Android's base view returns an empty saved state, so a subclass
            // that wraps base.OnSaveInstanceState() gets null as its superstate.
            return null;
        }

        protected virtual void OnRestoreInstanceState(IParcelable state)
        {
        }

        protected virtual void OnScrollChanged(int l, int t, int oldl, int oldt)
        {
        }

        protected virtual int[] OnCreateDrawableState(int extraSpace)
        {
            // An array of extraSpace zeros, without the view's own states (enabled, pressed...)
            // that Android puts first.
            return new int[extraSpace];
        }

        // The drawable state (pressed, checked...) is asked for again; no state is drawn here.
        public void RefreshDrawableState()
        {
            OnCreateDrawableState(0);
        }

        // Copies additionalState into the zero slots at the end of baseState.
        protected static int[] MergeDrawableStates(int[] baseState, int[] additionalState)
        {
            var i = baseState.Length - 1;
            while (i >= 0 && baseState[i] == 0)
                i--;
            Array.Copy(additionalState, 0, baseState, i + 1, additionalState.Length);
            return baseState;
        }

        // What a layout file's element sets on the view it makes (see LayoutInflater).
        internal virtual void ApplyAttributes(IAttributeSet attrs)
        {
            // Only id, visibility and enabled are read here, while Android also applies padding,
            // background, tag, clickable and the other view attributes.
            var id = AppResourceFiles.ResolveId(AttributeValue(attrs, "id"));
            if (id != 0)
                Id = id;
            switch (AttributeValue(attrs, "visibility"))
            {
                case "invisible": Visibility = ViewStates.Invisible; break;
                case "gone": Visibility = ViewStates.Gone; break;
            }
            if (AttributeValue(attrs, "enabled") == "false")
                Enabled = false;
        }

        internal void FinishInflate()
        {
            OnFinishInflate();
        }

        internal static string AttributeValue(IAttributeSet attrs, string name)
        {
            if (attrs == null)
                return null;
            for (var i = 0; i < attrs.AttributeCount; i++)
            {
                if (attrs.GetAttributeName(i) == name)
                    return attrs.GetAttributeValue(i);
            }
            return null;
        }

        public Java.Lang.Object GetTag(int key)
        {
            Java.Lang.Object value = null;
            if (_KeyedTags != null)
                _KeyedTags.TryGetValue(key, out value);
            return value;
        }

        public void SetTag(int key, Java.Lang.Object tag)
        {
            if (_KeyedTags == null)
                _KeyedTags = new Dictionary<int, Java.Lang.Object>();
            _KeyedTags[key] = tag;
        }

        // Finding views: this view, then (in a ViewGroup) its children, depth first.
        public View FindViewById(int id)
        {
            return id == NoId ? null : FindViewTraversal(id);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return FindViewById(id) as T;
        }

        internal virtual View FindViewTraversal(int id)
        {
            return Id == id ? this : null;
        }

        public View FindViewWithTag(Java.Lang.Object tag)
        {
            return tag == null ? null : FindViewWithTagTraversal(tag);
        }

        internal virtual View FindViewWithTagTraversal(Java.Lang.Object tag)
        {
            return Equals(tag, Tag) ? this : null;
        }

        // Clicks: the Click event and the listener, both called by PerformClick.
        EventHandler _Click;

        public event EventHandler Click
        {
            add
            {
                _OnClickListener = null;
                _Click += value;
                Clickable = true;
            }
            remove { _Click -= value; }
        }

        public event EventHandler<LongClickEventArgs> LongClick;

        public event EventHandler<TouchEventArgs> Touch;

        public event EventHandler<KeyEventArgs> KeyPress;

        public event EventHandler<FocusChangeEventArgs> FocusChange;

        // As in Xamarin.Android, the Click event is the view's click listener: setting a listener
        // drops the Click handlers, and adding a handler replaces the listener.
        public void SetOnClickListener(IOnClickListener l)
        {
            _OnClickListener = l;
            _Click = null;
            Clickable = true;
        }

        public void SetOnTouchListener(IOnTouchListener l)
        {
            _OnTouchListener = l;
        }

        public void SetOnKeyListener(IOnKeyListener l)
        {
            _OnKeyListener = l;
        }

        public virtual bool PerformClick()
        {
            var handled = false;
            if (_OnClickListener != null)
            {
                _OnClickListener.OnClick(this);
                handled = true;
            }
            var click = _Click;
            if (click != null)
            {
                click(this, EventArgs.Empty);
                handled = true;
            }
            return handled;
        }

        public virtual bool PerformLongClick()
        {
            var longClick = LongClick;
            if (longClick == null)
                return false;
            var args = new LongClickEventArgs(true);
            longClick(this, args);
            return args.Handled;
        }

        // A touch goes to the touch listener, then the Touch handlers, then OnTouchEvent.
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            // A disabled view takes no touch here, while on Android its OnTouchEvent still runs
            // and a clickable disabled view consumes the touch without clicking.
            if (!Enabled)
                return false;
            return TouchListened(e) || OnTouchEvent(e);
        }

        // Whether the touch listener or a Touch handler took the touch.
        internal bool TouchListened(MotionEvent e)
        {
            if (_OnTouchListener != null && _OnTouchListener.OnTouch(this, e))
                return true;
            var touch = Touch;
            if (touch == null)
                return false;
            var args = new TouchEventArgs(true, e);
            touch(this, args);
            return args.Handled;
        }

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            if (!Clickable || !Enabled)
                return false;
            // Any Up clicks here, wherever it lands, while Android clicks only when the press
            // began on the view, stayed inside it and was not a long press.
            if (e.Action == MotionEventActions.Up)
                PerformClick();
            return true;
        }

        // A plain view has no content to scroll.
        public virtual bool CanScrollHorizontally(int direction)
        {
            return false;
        }

        // A key goes to the key listener, then the KeyPress handlers.
        public virtual bool DispatchKeyEvent(KeyEvent e)
        {
            // The listener is asked even when the view is disabled, and nothing follows the
            // handlers, while Android asks it only for an enabled view and then calls
            // OnKeyDown/OnKeyUp, where Enter clicks a clickable view.
            if (_OnKeyListener != null && _OnKeyListener.OnKey(this, e.KeyCode, e))
                return true;
            var keyPress = KeyPress;
            if (keyPress == null)
                return false;
            var args = new KeyEventArgs(true, e.KeyCode, e);
            keyPress(this, args);
            return args.Handled;
        }

        public interface IOnClickListener : IJavaObject
        {
            void OnClick(View v);
        }

        public interface IOnTouchListener : IJavaObject
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public interface IOnKeyListener : IJavaObject
        {
            bool OnKey(View v, Keycode keyCode, KeyEvent e);
        }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled)
            {
                Handled = handled;
            }

            public bool Handled { get; set; }
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public class KeyEventArgs : EventArgs
        {
            public KeyEventArgs(bool handled, Keycode keyCode, KeyEvent e)
            {
                Handled = handled;
                KeyCode = keyCode;
                Event = e;
            }

            public bool Handled { get; set; }
            public Keycode KeyCode { get; }
            public KeyEvent Event { get; }
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus)
            {
                HasFocus = hasFocus;
            }

            public bool HasFocus { get; }
        }

        // A size and a mode packed in one int, as OnMeasure gets them.
        public static class MeasureSpec
        {
            const int ModeMask = unchecked((int)0xC0000000);

            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & ModeMask);

            public static int GetSize(int measureSpec) => measureSpec & ~ModeMask;

            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & ~ModeMask) | ((int)mode & ModeMask);
        }

        // The visible rectangle in window coordinates, and the offset of the view's own origin.
        public bool GetGlobalVisibleRect(Rect r, Point globalOffset)
        {
            var visible = GetGlobalVisibleRect(r);
            if (globalOffset != null)
            {
                globalOffset.X = r.Left;
                globalOffset.Y = r.Top;
            }
            return visible;
        }

        // Whether drawing is clipped to the view's outline (nothing is drawn here).
        public bool ClipToOutline { get; set; }
    }
}
