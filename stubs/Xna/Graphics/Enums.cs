// Stand-in for XNA Game Studio 3.1: graphics (enumerations).
// Values follow Direct3D 9 where the engine reads them from files (Blend, CompareFunction, PrimitiveType).
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteBlendMode { None, AlphaBlend }
    public enum SpriteSortMode { Deferred, Immediate }
    /// <summary>
    /// Only None and FlipHorizontally are defined in this stub; XNA also has FlipVertically.
    /// </summary>
    [Flags] public enum SpriteEffects { None = 0, FlipHorizontally = 1 }
    /// <summary>
    /// Only None is defined in this stub; XNA also has SaveState.
    /// </summary>
    public enum SaveStateMode { None }

    public enum Blend
    {
        Zero = 1, One = 2, SourceColor = 3, InverseSourceColor = 4, SourceAlpha = 5, InverseSourceAlpha = 6,
        DestinationAlpha = 7, InverseDestinationAlpha = 8, DestinationColor = 9, InverseDestinationColor = 10,
        SourceAlphaSaturation = 11, BothSourceAlpha = 12, BothInverseSourceAlpha = 13, BlendFactor = 14, InverseBlendFactor = 15
    }
    public enum CompareFunction { Never = 1, Less = 2, Equal = 3, LessEqual = 4, Greater = 5, NotEqual = 6, GreaterEqual = 7, Always = 8 }
    public enum CullMode { CullClockwiseFace = 2, CullCounterClockwiseFace = 3 }
    public enum FillMode { Point = 1, WireFrame = 2, Solid = 3 }
    public enum TextureAddressMode { Wrap = 1 }
    public enum TextureFilter { None = 0, Point = 1, Linear = 2 }
    public enum PrimitiveType { PointList = 1, LineList = 2, LineStrip = 3, TriangleList = 4, TriangleStrip = 5, TriangleFan = 6 }

    /// <summary>
    /// Only a few of XNA's surface formats are defined in this stub.
    /// </summary>
    public enum SurfaceFormat { Unknown = -1, Color = 1, Single = 22, Vector2 = 23, Vector4 = 24, HalfSingle = 25 }
    public enum DepthFormat { Depth24Stencil8 = 4 }
    public enum MultiSampleType { None = 0, FourSamples = 4 }
    [Flags] public enum TextureUsage { None = 0 }
    [Flags] public enum BufferUsage { None = 0, WriteOnly = 8 }
    public enum IndexElementSize { SixteenBits, ThirtyTwoBits }
    [Flags] public enum ClearOptions { Target = 1, DepthBuffer = 2, Stencil = 4 }
    public enum DeviceType { Hardware = 1 }
    public enum ShaderProfile { PS_3_0 = 6 }
    [Flags] public enum QueryUsages { None = 0 }
    public enum ResourceType { RenderTarget = 9 }
    public enum PresentInterval { Default = 0 }
    public enum SwapEffect { Discard = 1 }

    public enum VertexElementFormat { Vector2 = 1, Vector3 = 2, Vector4 = 3, Color = 4 }
    public enum VertexElementMethod { Default = 0 }
    public enum VertexElementUsage { Position = 0, BlendWeight = 1, Normal = 3, TextureCoordinate = 5, Tangent = 6, Binormal = 7, Color = 10 }
}
