/*
 * Lays out a 2D vertex as a 12-byte position, a 4-byte packed color and an 8-byte texture
 * coordinate. The offsets in Declaration (0, 12 and 16) follow the field order, and Size is their
 * 24-byte total. InterfaceDevice.Initialize builds VertexDeclaration from Declaration.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics.PackedVector;
namespace BrainEngine.Interface
{
    public struct VertexStructure2D
    {
        public Vector3 Position;
        public Color Color;
        public Vector2 TexCoord0;

        public static VertexDeclaration VertexDeclaration = null;
        public static readonly VertexElement[] Declaration =
        {
            new VertexElement( 0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement( 0, 12, VertexElementFormat.Color, VertexElementMethod.Default, VertexElementUsage.Color, 0),
            new VertexElement( 0, 16, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0)
        };

        public static readonly int Size = 24;
    };
}
