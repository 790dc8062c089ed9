namespace Core
{
	/// <summary>
	/// Which contacts the app writes into the device's address book: those already there
	/// (Existing, the default) or none.
	/// </summary>
	public enum ContactSyncOptions
	{
		Existing,
		NONE
	}
}
