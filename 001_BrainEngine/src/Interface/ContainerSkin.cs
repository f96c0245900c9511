/*
 * Holds a container's border texture and corner gradient, the same values a button skin uses.
 */
using Microsoft.Xna.Framework.Graphics;
namespace BrainEngine.Interface
{
	public class ContainerSkin
	{
		// buttons
		public Texture2D Normal;	
		public GradientColor Gradient;

		public ContainerSkin()
		{
			Normal = InterfaceDevice.LoadTexture("Interface\\button_border.tga");
			Gradient = new GradientColor(
				new Color(242,242,247),
				new Color(242,242,247),
				new Color(242,242,247),
				new Color(202,202,207)
			);
		}

	}
}
