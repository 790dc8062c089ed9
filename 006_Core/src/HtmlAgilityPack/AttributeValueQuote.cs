/*
 * Quote character around an attribute value; SingleQuote is zero, the default value.
 */
namespace HtmlAgilityPack
{
	public enum AttributeValueQuote
	{
		SingleQuote = 0,
		DoubleQuote = 1,
	}
}
