/*
 * HTML parse problem codes numbered from zero, starting with TagNotClosed.
 */
namespace HtmlAgilityPack
{
	public enum HtmlParseErrorCode
	{
		TagNotClosed = 0,
		TagNotOpened = 1,
		CharsetMismatch = 2,
		EndTagNotRequired = 3,
		EndTagInvalidHere = 4,
	}
}
