/*
 * Object holding an optional last-read time; null when none is set.
 */
namespace Core.Model
{
	public interface ILastReadObj : IObj
	{
		long? LastReadTime { get; set; }
	}
}
