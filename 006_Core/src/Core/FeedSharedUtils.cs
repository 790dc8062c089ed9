using Vernacular;

namespace Core
{
	/// <summary>
	/// Texts for what a chat shares elsewhere.
	/// </summary>
	public static class FeedSharedUtils
	{
		/// <summary>
		/// The description of an album of the chat's photos on a sharing service.
		/// </summary>
		public static string SharingDescription(string feedTitle)
		{
			return Catalog.Format(Catalog.GetString("Photos shared from the chat \"{0}\"", "{0} is the name of a chat room"), feedTitle);
		}
	}
}
