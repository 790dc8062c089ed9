/*
 * Object with an acknowledgement time that is nullable, so "unset" stays distinct from zero.
 */
namespace Core.Model
{
	public interface IAckObj : IObj
	{
		long? AckTimestamp { get; set; }
	}
}
