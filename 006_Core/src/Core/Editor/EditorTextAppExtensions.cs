/*
 * Lets the user type text onto the editor canvas. PromptForText asks for a string, prefilled with
 * the selected text entity's text. A non-empty answer either replaces that entity's text or adds a
 * new entity with the app's current font and color. A new entity is centered in the visible
 * viewport and scaled to half the largest scale that fits.
 */
using System;
using System.Threading.Tasks;
using Core.Model;
using D = System.Drawing;

namespace Core.Editor
{
	public static class EditorTextAppExtensions
	{
		public static void PromptForText(this IEditorTextApp app)
		{
			ICanvas canvas = app.EditorCanvas;
				
			TextEntity textElement = canvas.CanvasBase.SelectedEntity as TextEntity;
			var editingText = textElement != null ? textElement.Text : null;

			Task<string> task = PlatformTasks.StringEntry(app, Vernacular.Catalog.GetString("Enter Text", "https://screenshots.example/translation/2014_June_V1/EditorApps_127.jpg"), editingText);
			// Runs on the caller's synchronization context, so the canvas is changed on that
			// thread; a cancelled or empty entry does nothing.
			task.ContinueWith(t => 
			{
				if (!t.IsCanceled && !String.IsNullOrEmpty(t.Result))
				{
					string result = t.Result;
					if (textElement != null)
						app.UpdateSelectedTextEntity(result, null, null);
					else {
						AddTextElement(app, result, app.CurrentFont, app.CurrentColor);
					}
				}
			}, TaskScheduler.FromCurrentSynchronizationContext()).IgnoreExceptions();
		}
			
		static void AddTextElement(this IEditorTextApp app, string text, string font, Vec4 color)
		{
			ICanvas canvas = app.EditorCanvas;
			var entity = new TextEntity{ Font = font, Text = text, Color = color };
			ITextRenderer renderer = canvas.GetTextRenderer(entity);
			Vec2 originalSize = renderer.RenderedSize;

			D.RectangleF visible = app.CanvasViewport;
			// Center is X + Width/2; for example, X=10 and Width=100 give (20+100)/2 = 60.
			var center = new Vec2((visible.X*2f + visible.Width) / 2f, (visible.Y*2f + visible.Height) / 2f);
			// Example: a 400x300 viewport and 200x50 text give min(2, 6) = 2, which is halved to
			// 1.
			float newScale = Math.Min(visible.Width / originalSize.X, visible.Height / originalSize.Y);
			newScale /= 2f;

			canvas.CanvasBase.AddTextEntity(center, newScale, originalSize, text, font, color);
			app.EditorCanvas.Invalidate();
		}

		public static bool UpdateSelectedTextEntity(this IEditorTextApp app, string text, string font, Vec4 color)
		{
			ICanvas canvas = app.EditorCanvas;
			TextEntity textElement = canvas.CanvasBase.SelectedEntity as TextEntity;
			if (textElement == null)
				return false;
			
			// Null arguments keep the entity's current values, so the size is measured for the
			// text as it will look; the nulls themselves are passed on unchanged.
			var entity = new TextEntity {
				Font = font ?? textElement.Font,
				Text = text ?? textElement.Text,
				Color = color ?? textElement.Color
			};
			Vec2 textSize = canvas.GetTextRenderer (entity).RenderedSize;
			return canvas.CanvasBase.UpdateSelectedTextEntity(textSize, text, font, color);
		}
	}
}
