/*
 * Like object with optional Tally and Aggregate counts, each null when absent.
 */
using Core.Model;

namespace Core.Model
{
	public interface ILikeObj : IObj
	{
		int? Tally { get; set; }
		int? Aggregate { get; set; }
	}
}
