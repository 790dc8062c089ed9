namespace Core
{
	/// <summary>
	/// The nearby game challenge screen (the app's NearbyGameChallengeFragment), moved on to the
	/// next gamer once the shown one has been reported.
	/// </summary>
	public interface INearbyGameChallengeHandler
	{
		void ReportAndNextGamer();
	}
}
