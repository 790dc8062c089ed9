namespace App.Droid
{
	/// <summary>
	/// Names of the intent extras that hand stored objects from screen to screen.
	/// </summary>
	public static class ObjActions
	{
		/// <summary>
		/// The local ids (long) of the objects to send on into a chat.
		/// </summary>
		public const string ExtraSendableObjects = "zaldaria.intent.extra.SENDABLE_OBJECTS";
	}
}
