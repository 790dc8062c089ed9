namespace Core.Model
{
	/// <summary>
	/// A feed's acceptance (Feed.Acceptance), by the Feed constants it is stored as.
	/// </summary>
	public enum Acceptance : long
	{
		NotAccepted = Feed.PROVISIONAL,
		Blocked = Feed.BLOCKED,
	}
}
