using System;
using System.Net.Mail;

namespace Core
{
	public partial class RawIdentity
	{
		/// <summary>
		/// An e-mail address as it is registered: trimmed and in lower case. Throws when it is
		/// not an address.
		/// </summary>
		public static string NormalizeEmail(string email)
		{
			var address = new MailAddress((email ?? string.Empty).Trim());
			return address.Address.ToLowerInvariant();
		}
	}
}
