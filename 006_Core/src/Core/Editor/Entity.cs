/*
 * Represents one item placed in the editor by a center Position, Size, Scale and Rotation, and
 * derives corner points, axis-aligned bounds and anchor hit tests from them. Corners are
 * recomputed into one reused array on each geometry call, so a returned array stays valid only
 * until the next such call on the same entity. OriginalSize and OriginalRotation hold the
 * center-to-corner-0 distance and angle at scale 1. They are captured at construction and
 * recaptured by FixPositioning.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;

namespace Core.Editor
{
	public class Entity
	{
		/// <summary>
		/// Leaves Position and Size null; both must be set before any geometry method, since
		/// GetCorners dereferences them.
		/// </summary>
		public Entity()
		{
			_Corners = new Vec2[4];
			_Corners[0] = new Vec2();
			_Corners[1] = new Vec2();
			_Corners[2] = new Vec2();
			_Corners[3] = new Vec2();
			
			_Bounds = new Vec2[4];
			_Bounds[0] = new Vec2();
			_Bounds[1] = new Vec2();
			_Bounds[2] = new Vec2();
			_Bounds[3] = new Vec2();

			OriginalScale = 1;
		}

		/// <summary>
		/// Position, Rotation, Size and Scale must be assigned before the baseline calls, because
		/// those read them through GetCorners; a null size throws there, while a null position
		/// becomes the origin.
		/// </summary>
		protected Entity(Vec2 position, Vec2 size, float rotation)
			: this()
		{
			Position = position ?? new Vec2(0, 0);
			Rotation = rotation;
			Size = size;
			Scale = 1;
			OriginalSize = LengthFromCenterToAnchor(0);
			OriginalRotation = RotationFromCenterToAnchor(0);
			Type = EntityType.None;
		}

		[IgnoreDataMember]
		public IDisposable CachedEntity { get; set; }
		public Vec2 Position { get; set; }
		public Vec2 Size { get; set; }
		public float Scale { get; set; }
		public float Rotation { get; set; }
		public float OriginalSize { get; set; }
		public float OriginalScale { get; set; }
		public float OriginalRotation { get; set; }
		[IgnoreDataMember]
		private readonly Vec2[] _Corners;
		[IgnoreDataMember]
		private readonly Vec2[] _Bounds;

		public enum EntityType
		{
			None,
			Image,
			Text,
			Stroke,
			Sketch,
		}

		public EntityType Type { get; set; }

		public bool Flipped { get; set; }

		public virtual void Invalidate() { }

		/// <summary>
		/// Forces Scale to 1 while recapturing, so the baseline does not depend on the current
		/// scale, then restores it.
		/// </summary>
		public void FixPositioning()
		{
			var scale = Scale;
			Scale = 1f;
			OriginalSize = LengthFromCenterToAnchor(0);
			OriginalRotation = RotationFromCenterToAnchor(0);
			Scale = scale;
		}

		/// <summary>
		/// Before rotation the corners sit at half-extents from Position: 0 = (+x,+y), 1 = (−x,+y),
		/// 2 = (+x,−y), 3 = (−x,−y). Each is then rotated about Position.
		/// </summary>
		public Vec2[] GetCorners()
		{
			_Corners[0].Set(Position.X + Size.X * Scale * 0.5f, Position.Y + Size.Y * Scale * 0.5f);
			_Corners[1].Set(Position.X - Size.X * Scale * 0.5f, Position.Y + Size.Y * Scale * 0.5f);
			_Corners[2].Set(Position.X + Size.X * Scale * 0.5f, Position.Y - Size.Y * Scale * 0.5f);
			_Corners[3].Set(Position.X - Size.X * Scale * 0.5f, Position.Y - Size.Y * Scale * 0.5f);
			MathHelper.RotateVec2AboutPoint(Position.X, Position.Y, Rotation, ref _Corners[0]);
			MathHelper.RotateVec2AboutPoint(Position.X, Position.Y, Rotation, ref _Corners[1]);
			MathHelper.RotateVec2AboutPoint(Position.X, Position.Y, Rotation, ref _Corners[2]);
			MathHelper.RotateVec2AboutPoint(Position.X, Position.Y, Rotation, ref _Corners[3]);
			return _Corners;
		}

		/// <summary>
		/// Axis-aligned box around the rotated corners, stored as [0] (minX,maxY), [1] (maxX,maxY),
		/// [2] (minX,minY), [3] (maxX,minY) in a second reused array.
		/// </summary>
		public Vec2[] GetBounds()
		{
			Vec2[] corners = GetCorners();
			float greatestY = corners[0].Y; 
			float lowestY = corners[0].Y; 
			float greatestX = corners[0].X; 
			float lowestX = corners[0].X; 
			for (int i = 0; i < 4; i++)
			{
				Vec2 corner = corners[i];
				if (corner.Y > greatestY)
				{
					greatestY = corner.Y;
				}
				if (corner.Y < lowestY)
				{
					lowestY = corner.Y;
				}
				if (corner.X > greatestX)
				{
					greatestX = corner.X;
				}
				if (corner.X < lowestX)
				{
					lowestX = corner.X;
				}
			}
			_Bounds[0].Set(lowestX, greatestY);
			_Bounds[1].Set(greatestX, greatestY);
			_Bounds[2].Set(lowestX, lowestY);
			_Bounds[3].Set(greatestX, lowestY);
			return _Bounds;
		}

		/// <summary>
		/// Tests the axis-aligned box, so a rotated entity also reports hits in the empty corners
		/// of its box; points on an edge count as inside.
		/// </summary>
		public virtual bool CheckHit(float x, float y)
		{
			Vec2[] bounds = GetBounds();
			return (x >= bounds[0].X && x <= bounds[1].X && y >= bounds[3].Y && y <= bounds[0].Y);
		}

		/// <summary>
		/// Hit square of side 2 × AnchorSizeHalf around corner 0; the delete anchor below uses
		/// corner 3.
		/// </summary>
		public bool CheckRotateAnchorHit(float x, float y)
		{
			Vec2[] corners = GetCorners();
			Vec2 position = corners[0];
			float halfSize = EditorConstants.AnchorSizeHalf;
			return (x >= position.X - halfSize && x <= position.X + halfSize && y >= position.Y - halfSize && y <= position.Y + halfSize);
		}

		public bool CheckDeleteAnchorHit(float x, float y)
		{
			Vec2[] corners = GetCorners();
			Vec2 position = corners[3];
			float halfSize = EditorConstants.AnchorSizeHalf;
			return (x >= position.X - halfSize && x <= position.X + halfSize && y >= position.Y - halfSize && y <= position.Y + halfSize);
		}

		/// <summary>
		/// Subtracts Position in place, so that shared corner element holds an offset until the
		/// next GetCorners call.
		/// </summary>
		public float LengthFromCenterToAnchor(int anchor)
		{
			var corners = GetCorners();
			corners[anchor].X -= Position.X;
			corners[anchor].Y -= Position.Y;
			return corners[anchor].Length();
		}

		/// <summary>
		/// Angle of the corner offset plus π/4. For an unrotated entity of size (2,2) at scale 1,
		/// the offset is (1,1), Atan2 gives π/4, and the result is π/2.
		/// </summary>
		public float RotationFromCenterToAnchor(int anchor)
		{
			var corners = GetCorners();
			corners[anchor].X -= Position.X;
			corners[anchor].Y -= Position.Y;
			var corner = corners[anchor];
			return (float)(Math.Atan2(corner.Y, corner.X) + Math.PI / 4);
		}
	}

}
