// Stand-in for XNA Game Studio 3.1: graphics (PresentationParameters).
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// Only some of XNA's presentation settings are defined in this stub.
    /// </summary>
    public class PresentationParameters
    {
        public DepthFormat AutoDepthStencilFormat { get; set; }
        public int BackBufferCount { get; set; }
        public SurfaceFormat BackBufferFormat { get; set; }
        public int BackBufferWidth { get; set; }
        public int BackBufferHeight { get; set; }
        public bool EnableAutoDepthStencil { get; set; }
        public bool IsFullScreen { get; set; }
        public MultiSampleType MultiSampleType { get; set; }
        public int MultiSampleQuality { get; set; }
        public PresentInterval PresentationInterval { get; set; }
        public SwapEffect SwapEffect { get; set; }

        public PresentationParameters Clone()
        {
            return (PresentationParameters)MemberwiseClone();
        }
    }
}
