/*
 * Holds a textbox's border texture, pale tint and gradient, matching a button skin but without a
 * highlight. The constructor always replaces the White initializer.
 */
using Microsoft.Xna.Framework.Graphics;
namespace BrainEngine.Interface
{
	public class TextboxSkin
	{
		// buttons
		public Texture2D Normal;
		public GradientColor Gradient;
        public Color Color = Color.White;

		public TextboxSkin()
		{
			Normal = InterfaceDevice.LoadTexture("Interface\\button_border.tga");
            Color = new Color(242, 242, 247);
            Gradient = new GradientColor(
				new Color(242,242,247),
				new Color(242,242,247),
				new Color(242,242,247),
				new Color(202,202,207)
			);
		}

	}
}
