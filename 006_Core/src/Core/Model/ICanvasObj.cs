/*
 * Picture that also records the editor app, the format hash, and parent and reference ids.
 */
using Core.Model;

namespace Core.Model
{
	public interface ICanvasObj : IPictureObj, IRenderableObj, IObj
	{
		string EditorAppName { get; set; }
		byte[] EditorFormatHash { get; set; }
		byte[] ParentObjId { get; set; }
		byte[] ReferenceId { get; set; }
	}
}
