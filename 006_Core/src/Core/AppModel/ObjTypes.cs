using System;
using System.Collections.Generic;

namespace Core.AppModel
{
	public static class ObjTypes
	{
		/// <summary>
		/// Null or unknown types are not renderable; matching is case-sensitive, as HashSet uses
		/// the default string comparer.
		/// </summary>
		public static bool IsRenderable (string type)
		{
			return _RenderableTypes.Contains (type);
		}

		/// <summary>
		/// Each string is a valid column value for the 'Type' column which returns true from IsRenderable,
		/// aka the set of types which will be broadcast to objectNew subscribers. Some tie to native objects;
		/// others just indicate a view model has @objectNew watchers that need kicking.
		/// </summary>
		static readonly HashSet<string> _RenderableTypes = new HashSet<string> (new string[] {
			"text",
			"picture",
			"sticker",
			"file",
			"ilbc",
			"location",
			"canvas",
			"animated_gif",
			":membership",
			":nearby_feed_sharing",
			":nearby_feed_unsharing",
			"app",
			"web_app_notification",
			"comment",
			"video"
		}
		);
	}
}
