/*
 * Bundles an on/off switch with the source and destination Blend factors so blending settings
 * travel as one value.
 */
using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine.BrainGraphics
{
    public struct BlendingOptions
     {
         public bool Enable;
         public Blend SrcBlend;
         public Blend DestBlend;

         public BlendingOptions(bool enable, Blend src, Blend dest)
         {
             SrcBlend = src;
             DestBlend = dest;
             Enable = enable;
         }
     }
}
