namespace App.Droid
{
	public static partial class PhotoSelectionUtil
	{
		/// <summary>
		/// The request codes the drawer's items start their pickers and screens with, the numbers
		/// AppDrawerFragment.OnActivityResult tells apart (All). The QR scanner's add-friend prompt
		/// has a number of its own: no screen acts on its result.
		/// </summary>
		public enum PictureSelectionSource
		{
			PictureTypeFeedUpload = All.PHOTO_MULTIPICKER_REQUEST_CODE,
			PictureTypeCustomSticker = All.STICKER_CAMERA_CAPTURE_REQUEST_CODE,
			RequestJiffyGIF = All.JIFFYGIF_VIDEO_REQUEST_CODE,
			PictureTypeQRResult = 19,
		}
	}
}
