/*
 * Interfaces that each expose one vertex field, letting code reach a vertex's position, normal,
 * tangent and texture coordinate.
 */
using Microsoft.Xna.Framework;

namespace BrainEngine.BrainGraphics
{
    public interface IVertexElementPosition
    {
        /// <summary>
        /// Read-only, unlike the other three.
        /// </summary>
        Vector3 IPosition { get; }
    }

    public interface IVertexElementNormal
    {
        Vector3 INormal { get; set; }
    }

    public interface IVertexElementTangent
    {
        Vector3 ITangent { get; set; }
    }

    public interface IVertexElementTexCoord1
    {
        Vector2 ITexCoord1 { get; set; }
    }
}
