using System;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using Core;
using Core.Model;
using static Core.FeedContentViewModel;
using DK.Ostebaronen.Droid.ViewPagerIndicator;
using Zaldaria.Osm;
using Android.Text.Style;
using Android.Util;
using Android.Text.Method;

namespace App.Droid.FeedContentViews
{
	/// <summary>
	/// Image button whose icon shows liked, liked-by-others or not liked, and whose measured size
	/// grows with the like count.
	/// </summary>
	public class LikeButtonView : ImageView
	{
		private int _LikeCount = 0;
		private bool _SelfLiked = false;

		public LikeButtonView(Context context) : base(context)
		{
			Init();
		}

		public LikeButtonView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Init();
		}

		public LikeButtonView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Init();
		}

		/// <summary>
		/// JNI handle constructor: Init is not run here, so no icon or scale type is set on this
		/// path.
		/// </summary>
		public LikeButtonView(IntPtr h, Android.Runtime.JniHandleOwnership o) : base(h, o)
		{

		}

		public long ObjectId { get; set; }

		private void Init()
		{
			SetScaleType(ScaleType.FitCenter);
			ReloadView();
		}

		public int LikeCount 
		{ 
			get { 
				return _LikeCount;
			}
			set
			{
				_LikeCount = value;
				// The icon depends on the count as well as on SelfLiked, so it is reloaded before
				// the layout request.
				ReloadView();
				if (_LastLikes != value)
					RequestLayout();
			}
		}

		public bool SelfLiked 
		{ 
			get { 
				return _SelfLiked;
			}
			set
			{
				_SelfLiked = value;
				ReloadView();
			}
		}

		private void ReloadView()
		{
			if (_SelfLiked)
			{
				SetImageResource(Resource.Drawable.icn_feed_like_on);
			}
			else if (_LikeCount > 0)
			{
				SetImageResource(Resource.Drawable.icn_feed_like_off_2);
			}
			else
			{
				SetImageResource(Resource.Drawable.icn_feed_like_off);
			}
		}

		private int LikeSize
		{
			get{
				// Worked numbers: likes 1 gives log10(6)/log10(5) about 1.11, so 17+15 = 32dip;
				// likes 20 gives 2.0, so 47dip; the size keeps growing slowly with no upper bound.
				int likes = _LikeCount;
				if (likes == 0)
					likes = 1; //like count is 0 if we only have our own like
				// maximum size if 16dip, std size 15dip
				var multiplier = (Math.Log10 (5 + likes) / Math.Log10 (5));
				return (int)(multiplier * 16) + 15;
			}
		}

		int _LastLikes;
		protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
		{
			// The same dip value is used for both sides, so the view measures square unless a spec
			// forces otherwise.
			var desiredHeightWidth = PlatformUtils.ConvertDipToPix(LikeSize);
			var desiredHeight = desiredHeightWidth;

			// Measure Width
			var widthMode = MeasureSpec.GetMode(widthMeasureSpec);
			var widthSize = MeasureSpec.GetSize(widthMeasureSpec);
			var heightMode = MeasureSpec.GetMode(heightMeasureSpec);
			var heightSize = MeasureSpec.GetSize(heightMeasureSpec);

			int width;
			int height;

			//Measure Width
			if (widthMode == MeasureSpecMode.Exactly)
			{
				//Must be this size
				width = widthSize;
			}
			else if (widthMode == MeasureSpecMode.AtMost)
			{
				//Can't be bigger than...
				width = Math.Min(desiredHeightWidth, widthSize);
			}
			else
			{
				//Be whatever you want
				width = desiredHeightWidth;
			}

			//Measure Height
			if (heightMode == MeasureSpecMode.Exactly)
			{
				//Must be this size
				height = heightSize;
			}
			else if (heightMode == MeasureSpecMode.AtMost)
			{
				//Can't be bigger than...
				height = Math.Min(desiredHeight, heightSize);
			}
			else
			{
				//Be whatever you want
				height = desiredHeight;
			}

			//MUST CALL THIS
			SetMeasuredDimension(width, height);
		}

		public override void RequestLayout ()
		{
			// Every request is passed on and notes the count laid out, so LikeCount asks again only
			// when the count differs from the last count seen: SelfLiked asks for none, and a
			// repeated set of the same count costs no relayout.
			_LastLikes = LikeCount;
			base.RequestLayout ();
		}
	}

}
