namespace Core.CloudStorage.GoogleDrive
{
	/// <summary>
	/// Value type of GoogleDriveHelper's folder id cache. Paths are resolved from the root on
	/// every lookup, so no entry is ever stored.
	/// </summary>
	class GoogleDriveFolderIdCachedCachedItem
	{
	}
}
