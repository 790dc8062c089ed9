/*
 * Static 2D geometry helpers that rotate a point in place about a centre and convert radians to
 * degrees.
 */
using System;

namespace Core.Editor
{
	public class MathHelper
	{
		public static void RotateVec2AboutPoint(float cx, float cy, float angle, ref Vec2 p)
		{
			// Angle is in radians, e.g. (1,0) about (0,0) by π/2 gives c=0, s=1, so the point
			// becomes (0,1).
			float s = (float)Math.Sin(angle);
			float c = (float)Math.Cos(angle);

			// translate point back to origin:
			p.X -= cx;
			p.Y -= cy;

			// rotate point
			float xnew = p.X * c - p.Y * s;
			float ynew = p.X * s + p.Y * c;
			
			// translate point back:
			p.X = xnew + cx;
			p.Y = ynew + cy;
		}

		public static double RadianToDegree(double angle)
		{
			return angle * (180.0 / Math.PI);
		}
	}
}
