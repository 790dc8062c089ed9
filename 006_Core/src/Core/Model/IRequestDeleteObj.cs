/*
 * Object asking for deletion of whatever its byte-array ReferenceId identifies.
 */
using Core.Model;
using Core.Messaging;

namespace Core.Model
{
	public interface IRequestDeleteObj : IObj
	{
		byte[] ReferenceId { get; set; }
	}
}
