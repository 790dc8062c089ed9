/*
 * Lists what editor code needs from a drawing surface: redraw, save, base view and text renderers.
 */
using System;
using System.Drawing;

namespace Core.Editor
{
	public interface ICanvas
	{
		void Invalidate(RectangleF? dirty = null);
		Uri SaveCanvasToFile(string filePath = null);
		CanvasBaseView CanvasBase { get; }
		ITextRenderer GetTextRenderer(TextEntity entity);
	}
}
