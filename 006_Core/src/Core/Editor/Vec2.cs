/*
 * Mutable 2D float vector with settable components and a Euclidean length.
 */
using System;

namespace Core.Editor
{
	public class Vec2
	{
		public Vec2()
		{
			X = 0f;
			Y = 0f;
		}

		public Vec2(float x, float y)
		{
			X = x;
			Y = y;
		}

		public float X { get; set; }

		public float Y { get; set; }

		public void Set(float x, float y)
		{
			X = x;
			Y = y;
		}

		public void Set(Vec2 p)
		{
			X = p.X;
			Y = p.Y;
		}

		/// <summary>
		/// Returns sqrt(X²+Y²), e.g. (3,4) gives 5.
		/// </summary>
		public float Length()
		{
			return (float)Math.Sqrt(X * X + Y * Y);
		}
	}
}
