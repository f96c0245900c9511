using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BrainEngine.Physics;

namespace BrainEngine.BrainGraphics
{
	/// <summary>
	/// A simple screen-aligned polygon supporting alpha blending, scaled texturing
	/// and coloring. 
	/// </summary>
	public class Billboard
	{
		#region Variables
		private Vector3 m_Position;
		/// <summary>
		/// Position of the billboard.
		/// </summary>
		public Vector3 Position
		{
			get { return m_Position; }
			set { m_Position = value; }
		}

		private float m_Width = 0.8f;
		/// <summary>
		/// Width of the billboard.
		/// </summary>
		public float Width
		{
			get { return m_Width; }
			set { m_Width = value; }
		}

		private float m_Height = 0.8f;
		/// <summary>
		/// Height of the billboard.
		/// </summary>
		public float Height
		{
			get { return m_Height; }
			set { m_Height = value; }
		}

		private Color m_Color = Color.White;
		/// <summary>
		/// Color of the billboard. Use alpha for transparency.
		/// </summary>
		public Color Color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		private BillboardAlignment m_ScreenAlignment = BillboardAlignment.Center;
		/// <summary>
		/// How to align (x,y) when screen-relative.
		/// </summary>
		public BillboardAlignment ScreenAlignment
		{
			get { return m_ScreenAlignment; }
			set { m_ScreenAlignment = value; }
		}
		#endregion

		public Billboard()
		{
		}

		/// <summary>
		/// Transforms a billboard into world-space polygon coordinates so it is orientated with the camera.
		/// </summary>
		public static void TransformToBillboard(Vector3 billboard_position, float width, float height, BillboardAlignment alignment, out Vector3 bottom_left, out Vector3 top_left, out Vector3 top_right, out Vector3 bottom_right)
		{
			// Out parameters must be set on every path. An alignment value the switch does not
			// handle returns all four corners at zero.
			bottom_left = Vector3.Zero;
			top_left = Vector3.Zero;
			top_right = Vector3.Zero;
			bottom_right = Vector3.Zero;

			// get the camera matrix's up and right vectors (perpendicular camera world vectors)
			Vector3 direction_right = Helper.GetRightVector(GraphicDevice.View);
			Vector3 direction_up = Helper.GetUpVector(GraphicDevice.View);

			// which corner is the text anchored to?
			switch (alignment)
			{
				// the text position will be the bottom left corner
				case BillboardAlignment.TopLeft:
					// With TopLeft the anchor becomes the bottom-left corner, and the quad grows
					// right and up from it.
					bottom_left = billboard_position;
					top_left = direction_up * height + billboard_position;
					top_right = direction_right * width + direction_up * height + billboard_position;
					bottom_right = direction_right * width + billboard_position;
					break;

				// the text is aligned at its center
				case BillboardAlignment.Center:
					bottom_left = -direction_right * width * 0.5f + -direction_up * height * 0.5f + billboard_position;
					top_left = -direction_right * width * 0.5f + direction_up * height * 0.5f + billboard_position;
					top_right = direction_right * width * 0.5f + direction_up * height * 0.5f + billboard_position;
					bottom_right = direction_right * width * 0.5f + -direction_up * height * 0.5f + billboard_position;
					break;

				// the text position is the center but lined up with x,y axes
				case BillboardAlignment.YAxisOriented:
					// Keeps the camera's right vector but uses world up, so the quad stays upright
					// and turns only about the Y axis.
					direction_up = new Vector3(0, 1, 0);

					bottom_left = -direction_right * width * 0.5f + -direction_up * height * 0.5f + billboard_position;
					top_left = -direction_right * width * 0.5f + direction_up * height * 0.5f + billboard_position;
					top_right = direction_right * width * 0.5f + direction_up * height * 0.5f + billboard_position;
					bottom_right = direction_right * width * 0.5f + -direction_up * height * 0.5f + billboard_position;
					break;

				// the text position is the center but lined up with x,z axes
				case BillboardAlignment.XZAxis:
					// Both axes are fixed, so the quad lies flat in the XZ plane whatever the
					// camera does. Its "up" edge points toward -Z.
					direction_up = new Vector3(0, 0, -1);
					direction_right = new Vector3(1, 0, 0);

					bottom_left = -direction_right * width * 0.5f + -direction_up * height * 0.5f + billboard_position;
					top_left = -direction_right * width * 0.5f + direction_up * height * 0.5f + billboard_position;
					top_right = direction_right * width * 0.5f + direction_up * height * 0.5f + billboard_position;
					bottom_right = direction_right * width * 0.5f + -direction_up * height * 0.5f + billboard_position;
					break;
			}
		}
	}
}
