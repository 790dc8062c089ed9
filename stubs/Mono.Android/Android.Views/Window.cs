// Stand-in for Android.Views.Window: the top-level window of an activity or dialog. Its decor view
// holds the title view (android.R.id.title, hidden) and the content view (id android.R.id.content), which SetContentView fills from a layout or a
// view; it keeps its attributes, flags and soft input mode, and lays its views out at the size of
// the screen (see Decor).
using System;
using Android.Content;
using Android.Graphics.Drawables;

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags
    {
        DimBehind = 2,
        NotFocusable = 8,
        NotTouchModal = 32,
        KeepScreenOn = 128,
        LayoutInScreen = 256,
        Fullscreen = 1024,
    }

    public enum WindowFeatures
    {
        NoTitle = 1,
        Progress = 2,
        ActionBar = 8,
        ActionBarOverlay = 9,
    }

    public class Window : Java.Lang.Object
    {
        readonly Decor _Decor;
        readonly Widget.FrameLayout _Content;

        public Window(Context context)
        {
            Context = context;
            _Decor = new Decor(context);
            _Content = new Widget.FrameLayout(context) { Id = Android.Resource.Id.Content };
            // The title view (android.R.id.title) a window's title bar has; no bar is drawn here.
            _Decor.AddView(new Widget.TextView(context) { Id = Android.Resource.Id.Title, Visibility = ViewStates.Gone });
            _Decor.AddView(_Content);
        }

        public Context Context { get; }

        public View DecorView => _Decor;

        // The content frame (android.R.id.content) that SetContentView fills.
        internal Widget.FrameLayout ContentParent => _Content;

        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();

        public SoftInput SoftInputMode => Attributes.SoftInputMode;

        public LayoutInflater LayoutInflater => LayoutInflater.From(Context);

        public void SetSoftInputMode(SoftInput mode)
        {
            Attributes.SoftInputMode = mode;
        }

        public void AddFlags(WindowManagerFlags flags)
        {
            Attributes.Flags |= flags;
        }

        public void ClearFlags(WindowManagerFlags flags)
        {
            Attributes.Flags &= ~flags;
        }

        public bool RequestFeature(WindowFeatures featureId) => true;

        public void SetBackgroundDrawable(Drawable drawable)
        {
            _Decor.SetBackgroundDrawable(drawable);
        }

        public void SetBackgroundDrawableResource(int resId)
        {
            _Decor.SetBackgroundResource(resId);
        }

        public void SetContentView(int layoutResID)
        {
            _Content.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, _Content, true);
        }

        public void SetContentView(View view)
        {
            SetContentView(view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

        public void SetContentView(View view, ViewGroup.LayoutParams @params)
        {
            _Content.RemoveAllViews();
            AddContentView(view, @params);
        }

        public void AddContentView(View view, ViewGroup.LayoutParams @params)
        {
            _Content.AddView(view, @params);
        }

        public View FindViewById(int id) => _Decor.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => _Decor.FindViewById<T>(id);

        // The decor view: the root of the window's view tree. A change in the tree lays it out
        // again on the main loop, as Android's view root does: measured at the size of the screen,
        // laid out, and the tree's layout listeners told. What the views ask for during that pass
        // is left to the next change.
        internal sealed class Decor : Widget.FrameLayout
        {
            bool _Scheduled;
            bool _InPass;

            public Decor(Context context) : base(context)
            {
            }

            internal void ScheduleLayout()
            {
                if (_Scheduled || _InPass)
                    return;
                _Scheduled = true;
                new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(PerformLayout);
            }

            void PerformLayout()
            {
                _Scheduled = false;
                var screen = (Context?.Resources ?? Android.Content.Res.Resources.System).DisplayMetrics;
                _InPass = true;
                try
                {
                    Measure(MeasureSpec.MakeMeasureSpec(screen.WidthPixels, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(screen.HeightPixels, MeasureSpecMode.Exactly));
                    Layout(0, 0, MeasuredWidth, MeasuredHeight);
                }
                finally
                {
                    _InPass = false;
                }
                ViewTreeObserver.DispatchOnGlobalLayout();
            }
        }
    }
}
