/*
 * Renderable text comment that carries a byte-array reference id.
 */
using Core.Messaging;

namespace Core.Model
{
	public interface ICommentObj : IRenderableObj, IObj
	{
		byte[] ReferenceId { get; set; }
		string Text { get; set; }
	}
}
