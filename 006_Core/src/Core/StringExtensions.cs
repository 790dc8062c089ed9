namespace Core
{
	public static class StringExtensions
	{
		/// <summary>
		/// The string as a composite format filled with the arguments, as string.Format does:
		/// "{0}-{1}".F("Like", 7) gives "Like-7".
		/// </summary>
		public static string F(this string format, params object[] args)
		{
			return string.Format(format, args);
		}

		/// <summary>
		/// Whether the string has text other than white space.
		/// </summary>
		public static bool IsNotBlank(this string value)
		{
			return !string.IsNullOrWhiteSpace(value);
		}
	}
}
