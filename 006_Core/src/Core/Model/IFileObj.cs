/*
 * Renderable file with a content hash, a file name and a MIME type.
 */
using Core.Model;

using SQLite;

namespace Core.Model
{
	public interface IFileObj : IRenderableObj, IObj
	{
		byte[] FileHash { get; set; }
		string Filename { get; set; }
		string MimeType { get; set; }
	}
}
