/*
 * Renderable object with an audio hash and duration but, unlike IAudioObj, no MIME type.
 */
using Core.Messaging;

namespace Core.Model
{
	public interface IILBCObj : IRenderableObj, IObj
	{	
		byte[] AudioHash { get; set; }
		double Duration { get; set; }
	}
}
