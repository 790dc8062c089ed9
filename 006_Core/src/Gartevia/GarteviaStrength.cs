namespace Gartevia
{
	/// <summary>
	/// Whether a cluster requires the encrypted-session handshake before any call.
	/// </summary>
	public enum GarteviaStrength
	{
		None,
		Required
	}
}
