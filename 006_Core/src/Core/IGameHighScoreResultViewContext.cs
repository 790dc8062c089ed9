using Core.Html;

namespace Core
{
	/// <summary>
	/// The game-over screen GameHighScoreResultViewModel fills in (implemented by the app's
	/// GameLeaderboardFragment).
	/// </summary>
	public interface IGameHighScoreResultViewContext : IContextProvider
	{
		ElvoraAppItem GetAppItem(byte[] encodedId);

		void Leave();

		void UpdateView();
	}
}
