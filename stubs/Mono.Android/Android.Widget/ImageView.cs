// Stand-in for Android.Widget.ImageView: a view that shows a picture; it keeps what it is given to
// show and how (scale type, matrix, bounds), and is as large as the picture.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class ImageView : View
    {
        ScaleType _ScaleType = ScaleType.FitCenter;

        public ImageView(Context context) : base(context)
        {
        }

        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ImageView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        protected ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual Drawable Drawable { get; private set; }

        public virtual void SetImageDrawable(Drawable drawable)
        {
            Drawable = drawable;
            RequestLayout();
        }

        // The picture's own size (none without one), within what the parent offers.
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var width = Math.Max(0, Drawable?.IntrinsicWidth ?? 0) + PaddingLeft + PaddingRight;
            var height = Math.Max(0, Drawable?.IntrinsicHeight ?? 0) + PaddingTop + PaddingBottom;
            SetMeasuredDimension(ResolveSize(Math.Max(width, SuggestedMinimumWidth), widthMeasureSpec), ResolveSize(Math.Max(height, SuggestedMinimumHeight), heightMeasureSpec));
        }

        public virtual void SetImageBitmap(Bitmap bm)
        {
            SetImageDrawable(bm == null ? null : new BitmapDrawable(bm));
        }

        public virtual void SetImageResource(int resId)
        {
            // The resource is not loaded here and the view is left with no picture, where Android
            // shows the resource's drawable.
            SetImageDrawable(null);
        }

        public virtual void SetImageURI(Android.Net.Uri uri)
        {
            // The URI is not read here either and the view is left empty, where Android loads the
            // picture it names.
            SetImageDrawable(null);
        }

        public Matrix ImageMatrix { get; set; } = new Matrix();

        public virtual ScaleType GetScaleType() => _ScaleType;

        public virtual void SetScaleType(ScaleType scaleType)
        {
            // A null scale type is stored here; Android throws for one.
            _ScaleType = scaleType;
        }

        public bool AdjustViewBounds { get; private set; }

        public virtual void SetAdjustViewBounds(bool adjustViewBounds) => AdjustViewBounds = adjustViewBounds;

        public int MaxWidth { get; private set; } = int.MaxValue;

        public int MaxHeight { get; private set; } = int.MaxValue;

        public virtual void SetMaxWidth(int maxWidth) => MaxWidth = maxWidth;

        public virtual void SetMaxHeight(int maxHeight) => MaxHeight = maxHeight;

        public sealed class ScaleType : Java.Lang.Object
        {
            public static readonly ScaleType Matrix = new ScaleType("MATRIX");
            public static readonly ScaleType FitXy = new ScaleType("FIT_XY");
            public static readonly ScaleType FitStart = new ScaleType("FIT_START");
            public static readonly ScaleType FitCenter = new ScaleType("FIT_CENTER");
            public static readonly ScaleType FitEnd = new ScaleType("FIT_END");
            public static readonly ScaleType Center = new ScaleType("CENTER");
            public static readonly ScaleType CenterCrop = new ScaleType("CENTER_CROP");
            public static readonly ScaleType CenterInside = new ScaleType("CENTER_INSIDE");

            readonly string _Name;

            ScaleType(string name)
            {
                _Name = name;
            }

            public override string ToString() => _Name;
        }
    }
}
