namespace Gartevia
{
	/// <summary>
	/// The session ciphers a client can ask for in its hello challenge.
	/// </summary>
	public static class MethodTypes
	{
		public const string AesCbc128 = "aes-cbc-128";
	}
}
