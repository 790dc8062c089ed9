namespace App.Droid
{
	/// <summary>
	/// Request codes of activities started for a result: the picture gallery
	/// (SideSwipeGalleryActivity) is opened with 10 from every screen that shows it.
	/// </summary>
	public enum ActivityResult
	{
		ViewPictures = 10,
	}
}
