/*
 * Loads the normal, highlighted and container logo images through InterfaceDevice when
 * constructed.
 */
using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine.Interface
{
	public class LogoStartSkin
	{
		// buttons
		public Texture2D Default;
		public Texture2D Highlight;
		public Texture2D Container;

		public LogoStartSkin()
		{
			Default = InterfaceDevice.LoadTexture("Interface\\logo_normal.PNG");
			Highlight = InterfaceDevice.LoadTexture("Interface\\logo_high.PNG");
			Container = InterfaceDevice.LoadTexture("Interface\\logo_main.PNG");

		}

	}
}
