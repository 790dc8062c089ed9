// Stand-in for Android.App.ActionBar: the bar at the top of an activity. It keeps its title,
// custom view, display options and whether it shows.
using System;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public class ActionBar : Java.Lang.Object
    {
        readonly Activity _Activity;

        internal ActionBar(Activity activity) { _Activity = activity; }

        protected ActionBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public string Title
        {
            get => TitleFormatted?.ToString() ?? _Activity?.Title;
            set => TitleFormatted = value == null ? null : new Java.Lang.String(value);
        }

        public Java.Lang.ICharSequence TitleFormatted { get; set; }

        public string Subtitle { get; set; }

        public View CustomView { get; private set; }

        public bool IsShowing { get; private set; } = true;

        // The bar's height in pixels (Android's default of 56dp at the stand-in's density).
        public int Height => (int)(56 * (_Activity?.Resources.DisplayMetrics.Density ?? 2f));

        public ActionBarDisplayOptions DisplayOptions { get; set; } = ActionBarDisplayOptions.ShowHome | ActionBarDisplayOptions.ShowTitle;

        public Drawable BackgroundDrawable { get; private set; }

        public void SetTitle(int resId) => Title = _Activity?.GetString(resId);

        public void SetCustomView(View view) => CustomView = view;

        public void SetCustomView(int resId) => CustomView = _Activity == null ? null : LayoutInflater.From(_Activity).Inflate(resId, null);

        public void SetBackgroundDrawable(Drawable d) => BackgroundDrawable = d;

        void Option(ActionBarDisplayOptions option, bool on) => DisplayOptions = on ? DisplayOptions | option : DisplayOptions & ~option;

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => Option(ActionBarDisplayOptions.HomeAsUp, showHomeAsUp);

        public void SetDisplayShowHomeEnabled(bool showHome) => Option(ActionBarDisplayOptions.ShowHome, showHome);

        public void SetDisplayShowTitleEnabled(bool showTitle) => Option(ActionBarDisplayOptions.ShowTitle, showTitle);

        public void SetDisplayShowCustomEnabled(bool showCustom) => Option(ActionBarDisplayOptions.ShowCustom, showCustom);

        public void SetDisplayUseLogoEnabled(bool useLogo) => Option(ActionBarDisplayOptions.UseLogo, useLogo);

        public bool HomeButtonEnabled { get; private set; }

        public void SetHomeButtonEnabled(bool enabled) => HomeButtonEnabled = enabled;

        /// <summary>
        /// Show and Hide here only set IsShowing, which nothing else in this class reads; on
        /// Android they also show or hide the bar's view.
        /// </summary>
        public void Show() => IsShowing = true;

        public void Hide() => IsShowing = false;
    }

    [Flags]
    public enum ActionBarDisplayOptions
    {
        UseLogo = 1,
        ShowHome = 2,
        HomeAsUp = 4,
        ShowTitle = 8,
        ShowCustom = 16,
    }
}
