namespace Core.Html
{
	/// <summary>
	/// A screen that lays itself out from templates.
	/// </summary>
	public interface ILayoutProvider
	{
	}
}
