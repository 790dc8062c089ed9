/*
 * Renderable audio with a hash of its data, a duration and a MIME type.
 */
using Core.Messaging;

namespace Core.Model
{
	public interface IAudioObj : IRenderableObj, IObj
	{
		byte[] AudioHash { get; set; }
		double Duration { get; set; }
		string MimeType { get; set; }
	}
}
