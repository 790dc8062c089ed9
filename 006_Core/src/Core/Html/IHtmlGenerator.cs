namespace Core.Html
{
	/// <summary>
	/// A screen whose page messages are routed by name to its [DdxBridged] methods
	/// (IHTMLGeneratorExtensions.ReflectiveRoute).
	/// </summary>
	public interface IHtmlGenerator
	{
	}
}
