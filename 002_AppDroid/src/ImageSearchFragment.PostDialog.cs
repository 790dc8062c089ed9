using System.Threading;
using Android.App;
using Android.Widget;
using Core;

namespace App.Droid
{
	public partial class ImageSearchFragment
	{
		/// <summary>
		/// Shows the picked image in a dialog under the screen's title and text, at DIALOG_WIDTH in its
		/// thumbnail's aspect; its confirm button fetches the full-size image to a file and hands
		/// the file back to the caller (ChooseImage), the cancel button only closes the dialog.
		/// </summary>
		void showPostDialogWithImage(SimpleImageItem image)
		{
			PostImageDialog = new AlertDialog.Builder(Activity)
				.SetView(Activity.LayoutInflater.Inflate(Resource.Layout.image_search_dialog, null))
				.SetTitle(PostDialogTitleText).SetMessage(Arguments.GetString(ImageSearchActivity.ExtraConfirmText)).Create();
			PostImageDialog.Show();

			PostButton = PostImageDialog.FindViewById<Button>(Resource.Id.gif_search_dialog_post_button);
			PostButton.Text = PostDialogButtonText;
			CancelButton = PostImageDialog.FindViewById<Button>(Resource.Id.cancel_button);
			CancelButton.Text = Vernacular.Catalog.GetString("Cancel");

			var preview = PostImageDialog.FindViewById<ImageView>(Resource.Id.soft_keyboard_image);
			preview.LayoutParameters.Width = DIALOG_WIDTH;
			preview.LayoutParameters.Height = (int)(DIALOG_WIDTH * ((float)image.ThumbnailHeight / image.ThumbnailWidth));
			_Tracker.GetBitmapFromUrl(image.ThumbnailUrl, image.ThumbnailReferrerUrl, THUMBNAIL_HEIGHT, BlobFilter.None, CancellationToken.None,
				(b, initial) => {
					preview.SetImageBitmap(b);
					return true;
				}, () => preview.SetImageResource(0));

			PostButton.Click += async (sender, e) => {
				PostImageDialog.Dismiss();
				ChooseImage(new System.Uri(await ElvoraBlobLoader.GetLocalPathForUrl(image.OriginalImageUrl, image.OriginalImageReferrerUrl)));
			};
			CancelButton.Click += (sender, e) => PostImageDialog.Dismiss();
		}
	}
}
