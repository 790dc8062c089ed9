/*
 * Mutable four-component float container with W, X, Y and Z properties, all zero by default.
 */
namespace Core.Editor
{
	public class Vec4
	{
		public Vec4 ()
		{
			W = 0f;
			X = 0f;
			Y = 0f;
			Z = 0f;
		}

		public Vec4(float w, float x, float y, float z)
		{
			W = w;
			X = x;
			Y = y;
			Z = z;
		}


		public float W { get; set; }

		public float X { get; set; }

		public float Y { get; set; }

		public float Z { get; set; }
	}
}
