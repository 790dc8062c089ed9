/*
 * Describes an editor host's canvas and viewport, adds the current font and color for text
 * editing, and exposes a renderer's measured size.
 */
using System.Drawing;

using Core.Html;

namespace Core.Editor
{
	public interface IEditorApp : IContextProvider
	{
		ICanvas EditorCanvas { get; }
		RectangleF CanvasViewport { get; }
	}

	public interface IEditorTextApp : IEditorApp, IContextProvider
	{
		string CurrentFont { get; }
		Vec4 CurrentColor { get; }
	}

	public interface ITextRenderer
	{
		Vec2 RenderedSize { get; }
	}
}
