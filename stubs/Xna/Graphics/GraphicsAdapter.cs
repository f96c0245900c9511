// Stand-in for XNA Game Studio 3.1: graphics (GraphicsAdapter, DisplayMode, GraphicsDeviceCapabilities).
// The one adapter is an Xbox 360 on a widescreen 1280x720 display that supports every format asked for.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public sealed class GraphicsAdapter
    {
        static readonly GraphicsAdapter s_DefaultAdapter = new GraphicsAdapter();
        readonly DisplayMode m_CurrentDisplayMode = new DisplayMode(1280, 720, SurfaceFormat.Color);
        readonly GraphicsDeviceCapabilities m_Capabilities = new GraphicsDeviceCapabilities();

        GraphicsAdapter()
        {
        }

        public static GraphicsAdapter DefaultAdapter { get { return s_DefaultAdapter; } }
        public DisplayMode CurrentDisplayMode { get { return m_CurrentDisplayMode; } }
        public bool IsWideScreen { get { return m_CurrentDisplayMode.Width * 3 > m_CurrentDisplayMode.Height * 4; } }

        /// <summary>
        /// Every format except Unknown passes here, whatever the other arguments are; XNA asks the
        /// driver instead.
        /// </summary>
        public bool CheckDeviceFormat(DeviceType deviceType, SurfaceFormat adapterFormat, TextureUsage usage,
            QueryUsages queryUsages, ResourceType resourceType, SurfaceFormat checkFormat)
        {
            return checkFormat != SurfaceFormat.Unknown;
        }

        /// <summary>
        /// deviceType is ignored, and the same fixed capabilities object comes back on each call.
        /// </summary>
        public GraphicsDeviceCapabilities GetCapabilities(DeviceType deviceType)
        {
            return m_Capabilities;
        }
    }

    public sealed class DisplayMode
    {
        readonly int m_Width, m_Height;
        readonly SurfaceFormat m_Format;

        internal DisplayMode(int width, int height, SurfaceFormat format)
        {
            m_Width = width;
            m_Height = height;
            m_Format = format;
        }

        public int Width { get { return m_Width; } }
        public int Height { get { return m_Height; } }
        public SurfaceFormat Format { get { return m_Format; } }
    }

    public sealed class GraphicsDeviceCapabilities
    {
        internal GraphicsDeviceCapabilities()
        {
        }

        public ShaderProfile MaxPixelShaderProfile { get { return ShaderProfile.PS_3_0; } }
        /// <summary>
        /// This is a fixed value in this stub; XNA reports what the hardware supports.
        /// </summary>
        public int MaxSimultaneousTextures { get { return 16; } }
    }
}
