using System;

using Android.Content;
using Android.Util;
using Android.Widget;

namespace App.Droid
{
	/// <summary>
	/// One chat in the screenshot share popup: the chat's picture above its name.
	/// </summary>
	public class ShareFeedItemLayout : LinearLayout
	{
		public ShareFeedItemLayout(Context context) : base(context)
		{
		}

		public ShareFeedItemLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public ImageView FeedImageView
		{
			get { return FindViewById<ImageView>(Resource.Id.feed_image); }
		}

		public string FeedName
		{
			get { return FindViewById<TextView>(Resource.Id.feed_name).Text; }
			set { FindViewById<TextView>(Resource.Id.feed_name).Text = value; }
		}
	}
}
