/*
 * Match states are numbered from 1, so the zero default matches no named state.
 */
namespace Core.Model
{
	public enum MatchState
	{
		Pending = 1,
		Completed = 2,
		Rejected = 3,
		NoResponse = 4,
	}
}
