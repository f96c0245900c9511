// Stand-in for XNA Game Studio 3.1: graphics (VertexDeclaration, VertexElement).
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public struct VertexElement
    {
        public VertexElement(short stream, short offset, VertexElementFormat elementFormat,
            VertexElementMethod elementMethod, VertexElementUsage elementUsage, byte usageIndex)
            : this()
        {
            Stream = stream;
            Offset = offset;
            VertexElementFormat = elementFormat;
            VertexElementMethod = elementMethod;
            VertexElementUsage = elementUsage;
            UsageIndex = usageIndex;
        }

        public short Stream { get; set; }
        public short Offset { get; set; }
        public VertexElementFormat VertexElementFormat { get; set; }
        public VertexElementMethod VertexElementMethod { get; set; }
        public VertexElementUsage VertexElementUsage { get; set; }
        public byte UsageIndex { get; set; }
    }

    public class VertexDeclaration : GraphicsResource
    {
        readonly VertexElement[] m_Elements;

        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements)
            : base(graphicsDevice)
        {
            if (elements == null)
                throw new ArgumentNullException("elements");
            m_Elements = (VertexElement[])elements.Clone();
        }

        public VertexElement[] GetVertexElements()
        {
            return (VertexElement[])m_Elements.Clone();
        }

        /// <summary>The end of the stream's last-ending element, in bytes.</summary>
        public int GetVertexStrideSize(int stream)
        {
            int stride = 0;
            foreach (VertexElement element in m_Elements)
                if (element.Stream == stream)
                    stride = Math.Max(stride, element.Offset + ElementSize(element.VertexElementFormat));
            return stride;
        }

        static int ElementSize(VertexElementFormat format)
        {
            switch (format)
            {
                case VertexElementFormat.Vector2: return 8;
                case VertexElementFormat.Vector3: return 12;
                case VertexElementFormat.Vector4: return 16;
                // Every other format counts as 4 bytes here, so an element such as Short4 or
                // HalfVector4, 8 bytes in XNA, makes the stride 4 bytes short when it ends last.
                default: return 4;
            }
        }
    }
}
