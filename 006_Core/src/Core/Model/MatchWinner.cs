/*
 * Outcomes are numbered from 1; the zero default is unnamed and distinct from None, which is 4.
 */
namespace Core.Model
{
	public enum MatchWinner
	{
		Sender = 1,
		Receiver = 2,
		Tie = 3,
		None = 4,
	}
}
