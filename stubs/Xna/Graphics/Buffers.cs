// Stand-in for XNA Game Studio 3.1: graphics (VertexBuffer, IndexBuffer).
// A buffer keeps the bytes given to SetData and gives them back from GetData.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
    public class VertexBuffer : GraphicsResource
    {
        readonly byte[] m_Data;
        readonly BufferUsage m_BufferUsage;

        public VertexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage)
            : base(graphicsDevice)
        {
            m_Data = new byte[sizeInBytes];
            m_BufferUsage = usage;
        }

        public VertexBuffer(GraphicsDevice graphicsDevice, Type vertexType, int elementCount, BufferUsage usage)
            : this(graphicsDevice, Marshal.SizeOf(vertexType) * elementCount, usage)
        {
        }

        public int SizeInBytes { get { return m_Data.Length; } }
        public BufferUsage BufferUsage { get { return m_BufferUsage; } }

        public void SetData<T>(T[] data) where T : struct
        {
            ResourceData.Write(m_Data, data);
        }

        /// <summary>
        /// This stub ignores BufferUsage and reads back even a WriteOnly buffer, which XNA does not
        /// allow; IndexBuffer.GetData does the same.
        /// </summary>
        public void GetData<T>(T[] data) where T : struct
        {
            ResourceData.Read(m_Data, data);
        }
    }

    public class IndexBuffer : GraphicsResource
    {
        readonly byte[] m_Data;
        readonly IndexElementSize m_IndexElementSize;

        public IndexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage, IndexElementSize elementSize)
            : base(graphicsDevice)
        {
            m_Data = new byte[sizeInBytes];
            m_IndexElementSize = elementSize;
        }

        public int SizeInBytes { get { return m_Data.Length; } }
        public IndexElementSize IndexElementSize { get { return m_IndexElementSize; } }

        public void SetData<T>(T[] data) where T : struct
        {
            ResourceData.Write(m_Data, data);
        }

        public void GetData<T>(T[] data) where T : struct
        {
            ResourceData.Read(m_Data, data);
        }
    }
}
