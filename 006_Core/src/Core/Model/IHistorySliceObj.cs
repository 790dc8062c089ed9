/*
 * History slice identified by a hash, with optional start and end times.
 */
using Core.Model;

namespace Core.Model
{
	public interface IHistorySliceObj : IObj
	{
		byte[] SliceHash { get; set; }
		long? StartTime { get; set; }
		long? EndTime { get; set; }
	}
}
