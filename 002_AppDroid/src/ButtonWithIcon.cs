/*
 * Builds a horizontal, centered LinearLayout with an icon ImageView followed by a TextView, and
 * callers fill both through the two exposed properties. Both children are created from the
 * layout's own attribute set. The gap between icon and text is right padding on the icon, read
 * from the drawablePadding attribute when XML attributes are present and otherwise 8dp.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace App.Droid
{
    public class ButtonWithIcon : LinearLayout
    {
        ImageView _IconView;
        TextView _TextView;

        public ButtonWithIcon(Context context)
            : base(context)
        {
            // Code-built buttons have no attribute set, so the children get null attrs and the
            // icon gets the 8dp default gap.
            Init();
        }

        public ButtonWithIcon(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Init(attrs);
        }

        public ButtonWithIcon(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Init(attrs);
        }

        void Init(IAttributeSet attrs = null)
        {
            Orientation = Orientation.Horizontal;
            SetGravity(GravityFlags.Center);

            // Passing the same attrs lets each child read its own attributes from the XML element
            // that declared this button.
            _IconView = new ImageView(Context, attrs);
            AddView(_IconView);

            _TextView = new TextView(Context, attrs);
            // Zeroing the text padding leaves the icon's right padding as the only space between
            // the two.
            _TextView.SetPadding(0, 0, 0, 0);
            AddView(_TextView);

            // Converts 8dp to pixels for the screen density, for example 16 pixels at a density of
            // 2.0.
            var defaultSpacing = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 8, Resources.DisplayMetrics);
            if (attrs != null)
            {
                var a = Context.ObtainStyledAttributes(attrs, Resource.Styleable.ButtonWithIcon);
                try
                {
                    var iconSpacing = a.GetDimensionPixelOffset(Resource.Styleable.ButtonWithIcon_android_drawablePadding, defaultSpacing);
                    _IconView.SetPadding(0, 0, iconSpacing, 0);
                }
                finally
                {
                    // Recycling in finally returns the TypedArray even if reading the dimension
                    // throws.
                    a.Recycle();
                }
            }
            else
                _IconView.SetPadding(0, 0, defaultSpacing, 0);
        }

        public ImageView IconView { get { return _IconView; } }
        public TextView TextView { get { return _TextView; } }
    }

}
