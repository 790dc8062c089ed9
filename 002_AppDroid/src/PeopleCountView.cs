/*
 * A horizontal row holding a people icon and a white count label, vertically centred. Every
 * constructor builds both child views through Initialize, so PeopleCount can set the label text as
 * soon as the view exists.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Util;

using Core;

namespace App.Droid
{
    public class PeopleCountView : LinearLayout
    {
        #region Private Members

        private int _PeopleCount;
        private ImageView _Icon;
        private TextView _Text;
        /// <summary>
        /// Used as the icon size in dp and as the text size in sp, so the icon and the text stay
        /// about the same height.
        /// </summary>
        private const int ContentHeight = 12;

        #endregion

        #region Constructor

        public PeopleCountView(Context context)
            : base(context)
        {
            Initialize();
        }

        public PeopleCountView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize();
        }

        public PeopleCountView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Initialize();
        }

        #endregion

        public int PeopleCount
        {
            get { return _PeopleCount; }
            // Stores the count, writes it as decimal text to the label, for example 7 shows "7",
            // and then requests a redraw.
            set
            {
                _PeopleCount = value;
                _Text.Text = _PeopleCount.ToString();
                this.Invalidate();
            }
        }

        #region Private Methods

        private void Initialize()
        {
            Orientation = Orientation.Horizontal;
            SetGravity(GravityFlags.CenterVertical);

            _Icon = new ImageView(Context);
            // The icon is a 12 dp square converted to pixels, and the image is scaled to fit
            // inside it.
            var iconsize = PlatformUtils.ConvertDipToPix(ContentHeight);
            _Icon.LayoutParameters = new LinearLayout.LayoutParams(iconsize, iconsize);
            _Icon.SetImageResource(Resource.Drawable.feedlist_people);
            _Icon.SetScaleType(ImageView.ScaleType.FitCenter);

            _Text = new TextView(Context);
            _Text.SetTextColor(Android.Graphics.Color.White);
            _Text.SetTextSize(ComplexUnitType.Sp, ContentHeight);

            // The icon is added before the text, so it sits on the left.
            AddView(_Icon);
            AddView(_Text);
        }

        #endregion
    }
}
