// Stand-in for Android.Widget.ViewAnimator: a frame that shows one child at a time.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class ViewAnimator : FrameLayout
    {
        int _Displayed;

        public ViewAnimator(Context context) : base(context)
        {
        }

        public ViewAnimator(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected ViewAnimator(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public View CurrentView => GetChildAt(_Displayed);

        public int DisplayedChild
        {
            get { return _Displayed; }
            set
            {
                var count = ChildCount;
                // The index wraps by modulo here, so 5 among 3 children shows child 2; Android's
                // ViewAnimator sends any index past the end to 0 and any negative one to the last
                // child.
                _Displayed = count == 0 ? 0 : (value % count + count) % count;
                for (var i = 0; i < count; i++)
                    GetChildAt(i).Visibility = i == _Displayed ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public virtual void ShowNext() => DisplayedChild = _Displayed + 1;

        public virtual void ShowPrevious() => DisplayedChild = _Displayed - 1;

        public override void AddView(View child, int index, ViewGroup.LayoutParams @params)
        {
            base.AddView(child, index, @params);
            if (child != null && ChildCount > 1 && child != CurrentView)
                child.Visibility = ViewStates.Gone;
        }
    }
}
