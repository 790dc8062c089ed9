// Stand-in for the SlidingMenu library's Com.Jeremyfeinstein.Slidingmenu.Lib.SlidingMenu: a view
// that holds the activity's content above a menu (and a secondary menu) that slides out from the
// side. It keeps which of them shows; showing a menu or the content again tells the Open,
// SecondaryOnOpe and Closed handlers. Nothing slides on screen.
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Com.Jeremyfeinstein.Slidingmenu.Lib
{
    public class SlidingMenu : RelativeLayout
    {
        public const int Left = 0;
        public const int Right = 1;
        public const int LeftRight = 2;
        public const int TouchmodeMargin = 0;
        public const int TouchmodeFullscreen = 1;
        public const int TouchmodeNone = 2;
        public const int SlidingWindow = 0;
        public const int SlidingContent = 1;

        enum Showing { Content, Menu, SecondaryMenu }

        Showing _Showing = Showing.Content;
        View _Menu;
        View _SecondaryMenu;
        View _Content;

        public SlidingMenu(Context context) : base(context)
        {
        }

        public SlidingMenu(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected SlidingMenu(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int Mode { get; set; }

        public int BehindOffset { get; set; }

        public int TouchModeAbove { get; set; }

        public bool SlidingEnabled { get; set; } = true;

        public View Menu
        {
            get { return _Menu; }
            set { _Menu = Replace(_Menu, value); }
        }

        public View SecondaryMenu
        {
            get { return _SecondaryMenu; }
            set { _SecondaryMenu = Replace(_SecondaryMenu, value); }
        }

        public View Content
        {
            get { return _Content; }
            set { _Content = Replace(_Content, value); }
        }

        View Replace(View old, View value)
        {
            if (old != null)
                RemoveView(old);
            if (value != null)
                AddView(value);
            return value;
        }

        public bool IsMenuShowing => _Showing != Showing.Content;

        public bool IsSecondaryMenuShowing => _Showing == Showing.SecondaryMenu;

        public event EventHandler Open;

        public event EventHandler SecondaryOnOpe;

        public event EventHandler Closed;

        // Puts the menu in the activity: the views of the activity's content frame become its
        // content, and it takes their place in the frame.
        public void AttachToActivity(Activity activity, int slideStyle)
        {
            var frame = activity.FindViewById(Android.Resource.Id.Content) as ViewGroup;
            if (frame == null)
                return;
            var content = new FrameLayout(activity);
            while (frame.ChildCount > 0)
            {
                var child = frame.GetChildAt(0);
                frame.RemoveView(child);
                content.AddView(child);
            }
            Content = content;
            (Parent as ViewGroup)?.RemoveView(this);
            frame.AddView(this);
        }

        public void ShowMenu() => ShowMenu(true);

        public void ShowMenu(bool animate) => Show(Showing.Menu);

        public void ShowSecondaryMenu() => ShowSecondaryMenu(true);

        public void ShowSecondaryMenu(bool animate) => Show(Showing.SecondaryMenu);

        public void ShowContent() => ShowContent(true);

        public void ShowContent(bool animate) => Show(Showing.Content);

        public void Toggle()
        {
            Show(IsMenuShowing ? Showing.Content : Showing.Menu);
        }

        void Show(Showing showing)
        {
            if (_Showing == showing)
                return;
            _Showing = showing;
            ManageLayers(showing == Showing.Content ? 0f : 1f);
            switch (showing)
            {
                case Showing.Menu: Open?.Invoke(this, EventArgs.Empty); break;
                case Showing.SecondaryMenu: SecondaryOnOpe?.Invoke(this, EventArgs.Empty); break;
                default: Closed?.Invoke(this, EventArgs.Empty); break;
            }
        }

        // Called as the menu slides, with how far open it is (0 to 1).
        public virtual void ManageLayers(float percentOpen)
        {
        }
    }
}
