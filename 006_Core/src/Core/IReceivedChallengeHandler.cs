namespace Core
{
	/// <summary>
	/// The screen of a received challenge: ChallengeReceivedViewModel tells it, once the user has
	/// seen the "reported" alert, that the challenge's sender was reported and blocked.
	/// </summary>
	public interface IReceivedChallengeHandler
	{
		void OnGamerReported();
	}
}
