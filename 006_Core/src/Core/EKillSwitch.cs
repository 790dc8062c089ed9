namespace Core
{
	/// <summary>
	/// What the kill switch tells the screens: the server needs a newer client (Kill), it no
	/// longer does (Ressurect), or a screen only has to ask for the update (OnlyUpdateRequired).
	/// </summary>
	public enum EKillSwitch
	{
		Kill,
		Ressurect,
		OnlyUpdateRequired
	}
}
