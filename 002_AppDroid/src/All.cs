namespace App.Droid
{
	/// <summary>
	/// The request codes the app drawer's items start their pickers and screens with, by which
	/// AppDrawerFragment.OnActivityResult tells the results apart (the drawer items name the same
	/// numbers: 4 for content from another app, 5 for the app explorer, 12 for the multi-photo
	/// picker, 16 for the camera, 20 for a single photo to send, 21 for the JiffyGIF video, 22 for
	/// an image search, 11 for the sticker maker).
	/// </summary>
	public static class All
	{
		public const int CONTENT_REQUEST_CODE = 4;
		public const int OMLET_APP_RESULT_PICK = 5;
		public const int STICKER_MAKE_CODE = 11;
		public const int PHOTO_MULTIPICKER_REQUEST_CODE = 12;
		public const int INVITE_CONTACT_REQUEST_CODE = 13;
		public const int CAMERA_CAPTURE_REQUEST_CODE = 16;
		public const int STICKER_CAMERA_CAPTURE_REQUEST_CODE = 17;
		public const int STICKER_GALLERY_REQUEST_CODE = 18;
		public const int SEND_CAMERA_CAPTURE_REQUEST_CODE = 20;
		public const int JIFFYGIF_VIDEO_REQUEST_CODE = 21;
		public const int WEB_CAPTURE_REQUEST_CODE = 22;
	}
}
