/*
 * Describes three vertex layouts for drawing: particles, static geometry with a tangent frame, and
 * skinned meshes with bone blend data. Each nested struct pairs its fields with a static element
 * table that gives every field's byte offset, format and shader usage, and with a byte size for
 * stride calculations. Create turns each table into a device vertex declaration held in that
 * struct's static field, so it has to run once the graphics device exists. The Enable methods then
 * bind those stored declarations, which are null before Create runs. The element offsets must
 * follow the field order and sizes exactly.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace BrainEngine.BrainGraphics
{
    public class VertexFormat
    {
        /// <summary>
        /// Per-vertex data for a particle. It has no Enable method, so the declaration that Create
        /// stores for it has to be set on the device directly.
        /// </summary>
        public struct BrainParticleVertex
        {
            public Vector3 Position;
            public Color Color;
            public Vector2 TexCoord1;
            /// <summary>
            /// Sent in the blend-weight channel at offset 24, so a shader reads it from that usage
            /// rather than as a position or texture coordinate.
            /// </summary>
            public Vector3 ParticleSize;
            /// <summary>
            /// Second texture coordinate set; usage index 1 keeps it apart from TexCoord1 at index
            /// 0.
            /// </summary>
            public Vector2 FrameBufferTexCoord;

            /// <summary>
            /// Null until VertexFormat.Create builds it from Declaration.
            /// </summary>
            public static VertexDeclaration VertexDeclaration;

            /// <summary>
            /// Offsets add up the field sizes: Position takes 12 bytes and ends at 12, Color packs
            /// into 4 and ends at 16, TexCoord1 takes 8 and ends at 24, ParticleSize takes 12 and
            /// ends at 36, and FrameBufferTexCoord takes 8 and ends at 44.
            /// </summary>
            public static readonly VertexElement[] Declaration = new VertexElement[]
			{
                new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0), //Position
				new VertexElement(0, 12, VertexElementFormat.Color, VertexElementMethod.Default, VertexElementUsage.Color, 0), //Color
				new VertexElement(0, 16, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0), //TexCoord1
                new VertexElement(0, 24, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.BlendWeight, 0), //ParticleSize
                new VertexElement(0, 36, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 1)//FrameBufferTexCoord
            };

            /// <summary>
            /// Stride of one vertex. It must equal the end of the last element (36 + 8), or
            /// vertices read from a buffer will be misaligned.
            /// </summary>
            public static readonly int Size = 44; // (12 + 4 + 8 + 12 + 8) bytes
        }

        /// <summary>
        /// Static mesh vertex with a full tangent frame. The interfaces expose position as
        /// read-only and normal, tangent and first texture coordinate as read-write, so code
        /// written against the interfaces can read or fill them.
        /// </summary>
        public struct Geometry3D : IVertexElementPosition, IVertexElementNormal, IVertexElementTangent, IVertexElementTexCoord1
        {
            public Vector3 Position;
            public Vector3 Normal;
            public Vector2 TexCoord1;
            public Vector3 Tangent;
            /// <summary>
            /// BiNormal and Color are reachable only through the fields, because none of the
            /// implemented interfaces covers them.
            /// </summary>
            public Vector3 BiNormal;
            public Color Color;

            public static VertexDeclaration VertexDeclaration;

            #region IVertexElementPosition Members

            public Vector3 IPosition
            {
                get { return Position; }
            }

            #endregion IVertexElementPosition Members

            #region IVertexElementNormal Members

            public Vector3 INormal
            {
                get { return Normal; }
                set { Normal = value; }
            }

            #endregion IVertexElementNormal Members

            #region IVertexElementTexCoord1 Members

            public Vector2 ITexCoord1
            {
                get { return TexCoord1; }
                set { TexCoord1 = value; }
            }

            #endregion IVertexElementTexCoord1 Members

            #region IVertexElementTangent Members

            public Vector3 ITangent
            {
                get { return Tangent; }
                set { Tangent = value; }
            }

            #endregion IVertexElementTangent Members

            /// <summary>
            /// Makes this layout the device's current vertex declaration. Call it after Create,
            /// because before that the stored declaration is null.
            /// </summary>
            public static void Enable()
            {
                GraphicDevice.Direct3DDevice.VertexDeclaration = VertexDeclaration;
            }

            /// <summary>
            /// Entries follow the field order above: Position 0–12, Normal 12–24, TexCoord1 24–32,
            /// Tangent 32–44, BiNormal 44–56, Color 56–60.
            /// </summary>
            public static readonly VertexElement[] Declaration = new VertexElement[]
			{
                new VertexElement(0, 0,  VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0), //Position
				new VertexElement(0, 12, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Normal, 0), //Normal
				new VertexElement(0, 24, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0), //TexCoord1
                new VertexElement(0, 32, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Tangent, 0), //Tangent
                new VertexElement(0, 44, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Binormal, 0), //BiNormal
                new VertexElement(0, 56, VertexElementFormat.Color, VertexElementMethod.Default, VertexElementUsage.Color, 0), //Color
            };

            public static readonly int Size = 60; // (12 + 12 + 8 + 12 + 12 + 4) = 60 bytes
        }

        /// <summary>
        /// Skinned vertex with four bone weights and four bone indices. It has no tangent
        /// interface, and the blend data is reachable only through its fields.
        /// </summary>
        public struct M2SkinnedFormat : IVertexElementPosition, IVertexElementNormal, IVertexElementTexCoord1
        {
            public Vector3 Position;
            public Vector3 Normal;
            public Vector2 TexCoord1;
            /// <summary>
            /// Weights and indices reach the shader as texture coordinate sets 1 and 2, not as
            /// blend usages, so the shader has to read them from those channels.
            /// </summary>
            public Vector4 BlendWeights;
            public Vector4 BlendIndices;
            public Color Color;

            public static VertexDeclaration VertexDeclaration;

            #region IVertexElementPosition Members

            public Vector3 IPosition
            {
                get { return Position; }
            }

            #endregion IVertexElementPosition Members

            #region IVertexElementNormal Members

            public Vector3 INormal
            {
                get { return Normal; }
                set { Normal = value; }
            }

            #endregion IVertexElementNormal Members

            #region IVertexElementTexCoord1 Members

            public Vector2 ITexCoord1
            {
                get { return TexCoord1; }
                set { TexCoord1 = value; }
            }

            #endregion IVertexElementTexCoord1 Members

            public static void Enable()
            {
                GraphicDevice.Direct3DDevice.VertexDeclaration = VertexDeclaration;
            }

            /// <summary>
            /// Each Vector4 takes 16 bytes, so BlendWeights spans 32–48, BlendIndices 48–64 and
            /// Color 64–68, which matches Size.
            /// </summary>
            public static readonly VertexElement[] Declaration = new VertexElement[]
			{
                new VertexElement(0, 0,  VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0), //Position
				new VertexElement(0, 12, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Normal, 0), //Normal
				new VertexElement(0, 24, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0), //TexCoord1
                new VertexElement(0, 32, VertexElementFormat.Vector4, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 1), //BlendWeights
                new VertexElement(0, 48, VertexElementFormat.Vector4, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 2), //BlendIndices
                new VertexElement(0, 64, VertexElementFormat.Color, VertexElementMethod.Default, VertexElementUsage.Color, 0), //Color
            };

            public static readonly int Size = 68; // (12 + 12 + 8 + 16 + 16 + 4) = 68 bytes
        }

        /// <summary>
        /// Builds each layout's device declaration from its element table. It must run after
        /// GraphicDevice.Direct3DDevice exists, and calling it again replaces the stored
        /// declarations with new ones.
        /// </summary>
        public static void Create()
        {
            VertexFormat.Geometry3D.VertexDeclaration = new VertexDeclaration(
                GraphicDevice.Direct3DDevice,
                VertexFormat.Geometry3D.Declaration);

            VertexFormat.M2SkinnedFormat.VertexDeclaration = new VertexDeclaration(
                GraphicDevice.Direct3DDevice,
                VertexFormat.M2SkinnedFormat.Declaration);

            VertexFormat.BrainParticleVertex.VertexDeclaration = new VertexDeclaration(
                GraphicDevice.Direct3DDevice,
                VertexFormat.BrainParticleVertex.Declaration);
        }
    }
}
