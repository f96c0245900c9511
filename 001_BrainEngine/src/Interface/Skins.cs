/*
 * Holds one shared instance of each of three skins in static fields, which stay null until
 * Initialize creates them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace BrainEngine.Interface
{
    public static class Skins
    {
        static public TextboxSkin TextboxSkin;
        static public ButtonSkin ButtonSkin;
        static public LogoStartSkin LogoStartSkin;
      

        static public void Initialize()
        {
            TextboxSkin = new TextboxSkin();
            ButtonSkin = new ButtonSkin();
            LogoStartSkin = new LogoStartSkin();
        }
    }
}
