/*
 * Degree and radian conversion extension methods, used by the map distance maths.
 */
using System;


namespace App.Droid
{
	public static class MathExt
	{
		public static double ToRadians(this double degrees)
		{
			return (Math.PI/180) * degrees;
		}

		public static double ToDegrees(this double radians)
		{
			return radians * (180/Math.PI);
		}
	}
}
