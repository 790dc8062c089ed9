/*
 * A freehand line holding a color, a brush size and ordered points; CheckHit always returns false.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

namespace Core.Editor
{
	public class StrokeEntity : Entity
	{

		public StrokeEntity()
		{
		}

		public StrokeEntity(StrokeEntity copy)
		{
			Color = copy.Color;
			BrushSize = copy.BrushSize;
			// A new list holding the same Vec2 objects; Position and Size are not copied.
			Points = new List<Vec2>(copy.Points);
			Type = EntityType.Stroke;
		}

		public StrokeEntity(Vec4 color, float size)
				: base(new Vec2(0, 0), new Vec2(1, 1), 0)
		{
			Color = color;
			BrushSize = size;
			Points = new List<Vec2>();
			Type = EntityType.Stroke;
		}

		public List<Vec2> Points { get; set; }

		public Vec4 Color { get; set; }

		public float BrushSize { get; set; }
		
		public override bool CheckHit(float x, float y)
		{
			return false;
		}
	}
}
