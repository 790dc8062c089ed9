namespace App.Droid
{
	/// <summary>
	/// What a picture saved to the device's gallery is; it names the saved file.
	/// </summary>
	public enum ImageType
	{
		CheckIn,
	}
}
