/*
 * Recognises add-me links: IsAddMeLink is true when a string starts with the http or https prefix
 * in QRCODE_PREFIX_REGEX, whatever follows the '?'.
 */
using System.Text.RegularExpressions;
using Vernacular;
using Newtonsoft.Json.Linq;

namespace Core
{
	public class MyQRCodeViewModel : ViewModel
	{
		public static string QRCODE_PREFIX_REGEX = @"^(https?):\/\/[a-zA-Z0-9]*.chatlinks.example\/addMe\?";

		public static bool IsAddMeLink(string testString)
		{
			Regex regex = new Regex(QRCODE_PREFIX_REGEX);
			var match = regex.Match(testString);
			if (match.Success)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
	}
}
