using PhoneNumbers;

namespace Core
{
	public partial class RawIdentity
	{
		/// <summary>
		/// As NormalizePhone(phone); with a region (two-letter code), a number written the
		/// region's national way is given its country code first ("+1…" for "US").
		/// </summary>
		public static string NormalizePhone(string phone, string region)
		{
			if (phone == null || region == null || phone.TrimStart().StartsWith("+"))
				return NormalizePhone(phone);
			var util = PhoneNumberUtil.GetInstance();
			return util.Format(util.Parse(phone, region), PhoneNumberFormat.E164);
		}
	}
}
