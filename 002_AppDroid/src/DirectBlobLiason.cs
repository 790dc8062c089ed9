namespace App.Droid
{
	/// <summary>
	/// How BlobCacheManager.PutData answers when the data cannot be stored.
	/// </summary>
	public static class DirectBlobLiason
	{
		/// <summary>
		/// A failure to store gives a null hash (the caller checks for it) instead of an exception.
		/// </summary>
		public const string PREFIX_BLOB_HASH_OK_IF_ERROR = "blob-hash-ok-if-error";
	}
}
