namespace Core
{
	/// <summary>
	/// File extensions and MIME types, either way round (over the MimeTypesMap package's table);
	/// an unknown extension gives "application/octet-stream".
	/// </summary>
	public static class MimeUtil
	{
		public static string MimeTypeForExtension(string extension)
		{
			return HeyRed.Mime.MimeTypesMap.GetMimeType("file." + extension);
		}

		public static string ExtensionForMimeType(string mimeType)
		{
			return HeyRed.Mime.MimeTypesMap.GetExtension(mimeType);
		}
	}
}
