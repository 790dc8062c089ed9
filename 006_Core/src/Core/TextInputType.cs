namespace Core
{
	/// <summary>
	/// The keyboard a PlatformTasks.StringEntry prompt asks for: Numeric shows the number pad,
	/// Text and Normal plain text.
	/// </summary>
	public enum TextInputType
	{
		Text,
		Normal,
		Numeric
	}
}
