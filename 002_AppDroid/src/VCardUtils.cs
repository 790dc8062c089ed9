using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace App.Droid
{
	/// <summary>
	/// Reading a contact card (vCard) out of scanned text.
	/// </summary>
	public static class VCardUtils
	{
		static readonly Regex VCardBlock = new Regex(@"BEGIN:VCARD.*?END:VCARD", RegexOptions.IgnoreCase | RegexOptions.Singleline);

		/// <summary>
		/// True when the text holds a vCard; vcard is then the card from its BEGIN:VCARD line to
		/// its END:VCARD line, without what surrounds it.
		/// </summary>
		public static bool TryTrimVCardContent(string text, out string vcard)
		{
			vcard = null;
			if (string.IsNullOrEmpty(text))
				return false;
			var match = VCardBlock.Match(text);
			if (!match.Success)
				return false;
			vcard = match.Value;
			return true;
		}

		/// <summary>
		/// The card's formatted name (FN), else its structured name (N: family;given), else
		/// the fallback.
		/// </summary>
		public static string GetDisplayNameFromContent(string vcard, string fallback)
		{
			var lines = (vcard ?? string.Empty).Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
			var formatted = Value(lines, "FN");
			if (!string.IsNullOrWhiteSpace(formatted))
				return formatted.Trim();
			var structured = Value(lines, "N");
			if (structured != null) {
				var parts = structured.Split(';');
				var name = string.Join(" ", new[] { parts.Length > 1 ? parts[1] : null, parts[0] }.Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.Trim()));
				if (name.Length > 0)
					return name;
			}
			return fallback;
		}

		// The value of the first property line with this name (parameters such as ";CHARSET=..."
		// may follow the name).
		static string Value(string[] lines, string property)
		{
			foreach (var line in lines) {
				var colon = line.IndexOf(':');
				if (colon <= 0)
					continue;
				var name = line.Substring(0, colon).Split(';')[0].Trim();
				if (string.Equals(name, property, StringComparison.OrdinalIgnoreCase))
					return line.Substring(colon + 1);
			}
			return null;
		}
	}
}
