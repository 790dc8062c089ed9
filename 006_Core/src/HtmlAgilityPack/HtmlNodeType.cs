/*
 * Kinds of parsed HTML node, with Document as zero, the default value.
 */
namespace HtmlAgilityPack
{
	public enum HtmlNodeType
	{
		Document = 0,
		Element = 1,
		Comment = 2,
		Text = 3,
	}
}
