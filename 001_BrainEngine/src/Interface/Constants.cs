/*
 * Shared interface constants: layer depths where text sits just in front of its background and
 * tooltips in front of normal controls, inner padding, a default texture path and a texture cache.
 */
using System.Collections;
using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine.Interface
{
    internal static class Constants
    {
        public const float DefaultDepth = 0.55f;
        public const float DefaultTextDepth = 0.54f;
        public const float TooltipDepth = 0.45f;
        public const float TooltipDepthText = 0.44f;
        public const float InnerLeft = 8;
        public const float InnerRight = 10;
        public const float InnerTop = 4;
        public const float InnerBottom = 5;

        public const string DefaultBackgroundTexture = "Textures\\\\human-tooltip-background.tga";
        public static Hashtable TextureCache = new Hashtable(100);
    }
}
