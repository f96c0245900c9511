/*
 * Four corner colours for a gradient. Being a struct, it is copied on assignment, so changing one
 * skin's copy leaves the others unchanged.
 */
using Microsoft.Xna.Framework.Graphics;
namespace BrainEngine.Interface
{
	public struct GradientColor
	{
		public Color TopLeft;
		public Color TopRight;
		public Color BottomLeft;
		public Color BottomRight;

		public GradientColor(Color topleft, Color topright, Color bottomleft, Color bottomright)
		{
			TopLeft = topleft;
			TopRight = topright;
			BottomLeft = bottomleft;
			BottomRight = bottomright;
		}

	}
}
