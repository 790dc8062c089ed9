using System;
using System.Threading.Tasks;

using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

namespace App.Droid
{
	/// <summary>
	/// The second step of the screenshot share popup: the chosen chat, a preview of the screenshot,
	/// a message field and the send button (layout share_dialog_sender). It stays hidden until
	/// AnimateIn.
	/// </summary>
	public class SenderDialogLayout : LinearLayout
	{
		public SenderDialogLayout(Context context) : base(context)
		{
			Initialize();
		}

		public SenderDialogLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize();
		}

		void Initialize()
		{
			Orientation = Orientation.Vertical;
			LayoutInflater.From(Context).Inflate(Resource.Layout.share_dialog_sender, this);
			Visibility = ViewStates.Gone;
		}

		public ImageView ScreenshotPreview
		{
			get { return FindViewById<ImageView>(Resource.Id.screenshot_preview); }
		}

		public Button SendMessageButton
		{
			get { return FindViewById<Button>(Resource.Id.sender_button); }
		}

		EditText MessageText
		{
			get { return FindViewById<EditText>(Resource.Id.message); }
		}

		/// <summary>
		/// The message typed to go with the screenshot.
		/// </summary>
		public string Text
		{
			get { return MessageText.Text; }
		}

		/// <summary>
		/// Decodes the picture off the UI thread; a file that cannot be read leaves the preview
		/// empty.
		/// </summary>
		public async void LoadImageAsync(string path)
		{
			Bitmap bitmap = null;
			try
			{
				bitmap = await BitmapFactory.DecodeFileAsync(path);
			}
			catch (Exception)
			{
			}
			if (bitmap != null)
			{
				ScreenshotPreview.SetImageBitmap(bitmap);
			}
		}

		public void HideKeyboard()
		{
			var imm = (InputMethodManager)Context.GetSystemService(Context.InputMethodService);
			imm.HideSoftInputFromWindow(MessageText.WindowToken, HideSoftInputFlags.None);
		}

		/// <summary>
		/// Shows the dialog for the chat the user picked, with that chat's picture and name.
		/// </summary>
		public void AnimateIn(ShareFeedItemLayout selectedFeedLayout)
		{
			var feedItem = FindViewById<ShareFeedItemLayout>(Resource.Id.feed_item);
			feedItem.FeedImageView.SetImageDrawable(selectedFeedLayout.FeedImageView.Drawable);
			feedItem.FeedName = selectedFeedLayout.FeedName;
			Visibility = ViewStates.Visible;
			StartAnimation(Android.Views.Animations.AnimationUtils.LoadAnimation(Context, Resource.Animation.Popup));
			MessageText.RequestFocus();
		}
	}
}
