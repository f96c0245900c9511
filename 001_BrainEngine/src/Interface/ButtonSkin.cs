/*
 * Holds a button's look: border and highlight textures loaded through InterfaceDevice, a pale
 * tint, and a gradient whose bottom-right corner is darker than the other three.
 */
using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine.Interface
{
	public class ButtonSkin
	{
		// buttons
		public Texture2D Normal;
		public Texture2D Highlight;
		public GradientColor Gradient;
		public Color Color = Color.White;



		public ButtonSkin()
		{
			Normal = InterfaceDevice.LoadTexture("Interface\\button_border.tga");
			Highlight = InterfaceDevice.LoadTexture("Interface\\button_high.tga");
			Color = new Color(242,242,247);
			Gradient = new GradientColor(
				new Color(242,242,247),
				new Color(242,242,247),
				new Color(242,242,247),
				new Color(202,202,207)
				);
		}

	}
}
