/*
 * Renderable web app notification with an app name, thumbnail hash, encoded JSON and web callback.
 */
using Core.Model;

namespace Core.Model
{
	public interface IWebAppNotificationObj : IRenderableObj, IObj
	{
		string AppName { get; set; }
		byte[] ThumbnailHash { get; set; }
		string EncodedJson { get; set; }
		string WebCallback { get; set; }
	}
}
