namespace Core
{
	/// <summary>
	/// Which part of a banner picture wider than the banner stays in view: its left edge, its
	/// middle or its right edge.
	/// </summary>
	public enum BannerPosition
	{
		Left,
		Center,
		Right
	}
}
