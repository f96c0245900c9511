/*
 * Reports fixed surface formats without querying the device: Vector4 for HDR colour targets and
 * Vector2 for luminance targets.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace BrainEngine.BrainGraphics.HDR
{
    public class HdrEnumeration
    {
        public static SurfaceFormat FindBestHdrFormat()
        {
            return SurfaceFormat.Vector4;
        }
        public static SurfaceFormat FindBestLuminanceFormat()
        {
            return SurfaceFormat.Vector2;
        }
    }
}
