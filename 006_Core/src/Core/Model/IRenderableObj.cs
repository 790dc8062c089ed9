/*
 * Adds display state to an object: deleted, hidden and silent flags, and a like count.
 */
namespace Core.Model
{
	public interface IRenderableObj : IObj
	{
		bool Deleted { get; set; }
		long LikeCount { get; set; }
		bool Hidden { get; set; }
		bool Silent { get; set; }
	}
}
