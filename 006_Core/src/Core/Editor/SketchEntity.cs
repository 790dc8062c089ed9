/*
 * Groups strokes into one Sketch entity; each constructor starts a new list, and CheckHit always
 * returns false, so hit tests never select it.
 */
using System;
using System.Collections.Generic;

namespace Core.Editor
{
	public class SketchEntity : Entity
	{
		public SketchEntity()
		{
			Strokes = new List<StrokeEntity>();
			Type = EntityType.Sketch;
		}

		public SketchEntity(StrokeEntity stroke)
		{
			Strokes = new List<StrokeEntity>();
			Strokes.Add(stroke);
			Type = EntityType.Sketch;
		}

		public List<StrokeEntity> Strokes { get; set; }

		public override bool CheckHit(float x, float y)
		{
			return false;
		}
	}
}
