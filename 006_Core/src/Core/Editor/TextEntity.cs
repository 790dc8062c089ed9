/*
 * Text placed in the editor, with its font and color.
 */
using System;
using System.Drawing;

namespace Core.Editor
{
	public class TextEntity : Entity
	{
		public TextEntity() 
		{ 
		}

		public TextEntity(Vec2 position, Vec2 size, float rotation, string text, string font, Vec4 color)
			: base(position, size, rotation)
		{
			Text = text;
			Font = font;
			Color = color;
			Type = EntityType.Text;
		}

		/// <summary>
		/// Goes through the base constructor, so Scale resets to 1, the baselines are recomputed
		/// and Flipped is not copied.
		/// </summary>
		public TextEntity(TextEntity clone)
			: base(clone.Position, clone.Size, clone.Rotation)
		{
			Text = clone.Text;
			Font = clone.Font;
			Color = clone.Color;
			Type = EntityType.Text;			
		}

		public string Text { get; set; }
		
		public string Font { get; set; }
		
		public Vec4 Color { get; set; }
	}
}
