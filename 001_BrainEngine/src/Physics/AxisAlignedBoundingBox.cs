using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BrainEngine.Graphics;
using BrainEngine.BrainGraphics;
using Math = System.Math;
namespace BrainEngine.Physics
{
	public class AxisAlignedBoundingBox
	{
		private const float Epsillon = 1e-05f;

		#region Variables
		/// <summary>
		/// The XNA BoundingBox of the AABB.
		/// </summary>
		public BoundingBox XNABB
		{
			get { return m_XNABB; }
			set { m_XNABB = value; }
		}
		private BoundingBox m_XNABB;

		/// <summary>
		/// The upper-right corner where all of the corners contribute to a certain degree
		/// of the entire axis aligned space.
		/// </summary>
		public Vector3 Maximum
		{
			get { return m_Maximum; }
			set { m_Maximum = value; }
		}
		private Vector3 m_Maximum;

		/// <summary>
		/// The bottom-left corner where all of the corners contribute to a certain degree
		/// of the entire axis aligned space.
		/// </summary>
		public Vector3 Minimum
		{
			get { return m_Minimum; }
			set { m_Minimum = value; }
		}
		private Vector3 m_Minimum;

		/// <summary>
		/// The world space center point of the bounding box.
		/// </summary>
		public Vector3 Center
		{
			get { return m_Center; }
			set { m_Center = value; }
		}
		private Vector3 m_Center;

		/// <summary>
		/// The 8 vertex-positioned corners of the bounding box. Contains
		/// their respective axis contributions as is inherient to their position within the BBox.
		/// </summary>
		public Vector3[] Corners
		{
			get { return m_Corners; }
			set { m_Corners = value; }
		}
		private Vector3[] m_Corners;

		/// <summary>
		/// The length of every side of the bounding box. For example:
		/// y/height should be 4 if the height of the box is 4 (obviously).
		/// </summary>
		public Vector3 Length
		{
			get { return m_Length; }
			set { m_Length = value; }
		}
		private Vector3 m_Length;
		#endregion

		/// <summary>
		/// Takes maximum first, then minimum. Example: min (0,0,0) and max (4,2,6) give a center of
		/// (2,1,3) and a length of (4,2,6). Length uses absolute values, so it stays positive even
		/// if the arguments are swapped; the corners and XNABB are built from the arguments as
		/// given.
		/// </summary>
		public AxisAlignedBoundingBox(Vector3 maximum, Vector3 minimum)
		{
			m_Maximum = maximum;
			m_Minimum = minimum;
			m_Center = minimum + new Vector3((maximum.X - minimum.X) / 2.0f, (maximum.Y - minimum.Y) / 2.0f, (maximum.Z - minimum.Z) / 2.0f);
			m_Length = m_Maximum - m_Minimum;
			m_Length.X = Math.Abs(m_Maximum.X - m_Minimum.X);
			m_Length.Y = Math.Abs(m_Maximum.Y - m_Minimum.Y);
			m_Length.Z = Math.Abs(m_Maximum.Z - m_Minimum.Z);
			// Corners 0-3 lie on the minimum-Y face and 4-7 on the maximum-Y face, in the same X/Z
			// order: (minX,minZ), (minX,maxZ), (maxX,maxZ), (maxX,minZ).
			m_Corners = new Vector3[8];
			m_Corners[0] = new Vector3(minimum.X, minimum.Y, minimum.Z);
			m_Corners[1] = new Vector3(minimum.X, minimum.Y, maximum.Z);
			m_Corners[2] = new Vector3(maximum.X, minimum.Y, maximum.Z);
			m_Corners[3] = new Vector3(maximum.X, minimum.Y, minimum.Z);
			m_Corners[4] = new Vector3(minimum.X, maximum.Y, minimum.Z);
			m_Corners[5] = new Vector3(minimum.X, maximum.Y, maximum.Z);
			m_Corners[6] = new Vector3(maximum.X, maximum.Y, maximum.Z);
			m_Corners[7] = new Vector3(maximum.X, maximum.Y, minimum.Z);
			m_XNABB = new BoundingBox(minimum, maximum);
		}

		/// <summary>
		/// Finds a vector with 0 height at the given percentage of width and length.
		/// </summary>
		public Vector3 GetPointAtPercentage(float percentage_x, float percentage_z)
		{
			// A percentage of 0 maps to Minimum and 1 to Maximum; values outside 0..1 land outside
			// the box. Example: min X 2 with length 4 at 0.5 gives X 4. Y is always 0, whatever
			// the box height.
			float xp = this.Minimum.X + this.Length.X * percentage_x;
			float zp = this.Minimum.Z + this.Length.Z * percentage_z;
			return new Vector3(xp, 0, zp);
		}

		/// <summary>
		/// Returns whether the point is contained in the AABB's confines.
		/// </summary>
		public bool ContainsPoint(Vector3 point)
		{
			if (point.X >= this.Minimum.X || point.X + AxisAlignedBoundingBox.Epsillon >= this.Minimum.X)
			{
				if (point.Y >= this.Minimum.Y || point.Y + AxisAlignedBoundingBox.Epsillon >= this.Minimum.Y)
				{
					if (point.Z >= this.Minimum.Z || point.Z + AxisAlignedBoundingBox.Epsillon >= this.Minimum.Z)
					{
						if (point.X <= this.m_Maximum.X || point.X - AxisAlignedBoundingBox.Epsillon <= this.m_Maximum.X)
						{
							if (point.Y <= this.m_Maximum.Y || point.Y - AxisAlignedBoundingBox.Epsillon <= this.m_Maximum.Y)
							{
								if (point.Z <= this.m_Maximum.Z || point.Z - AxisAlignedBoundingBox.Epsillon <= this.m_Maximum.Z)
								{
									return true;
								}
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns true if all of the triangle's points are within the confines of the AABB.
		/// </summary>
		public bool ContainsTriangle(Triangle triangle)
		{
			// Stops at the first point that fails the test. Points must hold at least three
			// entries.
			if (this.ContainsPoint(triangle.Points[0]) && this.ContainsPoint(triangle.Points[1]) && this.ContainsPoint(triangle.Points[2]))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns whether AT LEAST ONE of the triangle's points are contained in the AABB. 
		/// </summary>
		public bool ContainsAtLeastOnePointInTriangle(Triangle triangle)
		{
			// Returns at the first contained point, so later points are not tested.
			if (this.ContainsPoint(triangle.Points[0]))
			{
				return true;
			}
			if (this.ContainsPoint(triangle.Points[1]))
			{
				return true;
			}
			if (this.ContainsPoint(triangle.Points[2]))
			{
				return true;
			}
			return false;
		}
	}
}
