/*
 * Holds one mesh's index and vertex data while it loads. Read fills a ushort index array and a
 * vertex array from a content stream. OnAfterRead then uploads both to the graphics device as
 * write-only buffers and drops the arrays. Dispose frees the buffers. The calls must run in that
 * order, because OnAfterRead only uploads the arrays that Read left non-null.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace BrainEngine
{
    [Serializable]
    public class BrainGeometryData
    {
        protected BrainEngine.BrainGraphics.VertexFormat.Geometry3D[] m_Vertices;
        public BrainEngine.BrainGraphics.VertexFormat.Geometry3D[] Vertices
        {
            get { return m_Vertices; }
            set { m_Vertices = value; }
        }

        //Indexes
        protected ushort[] m_Indices;
        public ushort[] Indices
        {
            get { return m_Indices; }
            set { m_Indices = value; }
        }

        IndexBuffer m_IndexBuffer;
        public IndexBuffer IndexBuffer
        {
            get { return m_IndexBuffer; }
            set { m_IndexBuffer = value; }
        }

        VertexBuffer m_VertexBuffer;
        public VertexBuffer VertexBuffer
        {
            get { return m_VertexBuffer; }
            set { m_VertexBuffer = value; }
        }

        public void Dispose()
        {
            m_Indices = null;
            m_Vertices = null;
            // The if guards only the Dispose call, and the field is cleared either way. A second
            // Dispose finds null and skips the call.
            if (m_VertexBuffer != null) m_VertexBuffer.Dispose(); m_VertexBuffer = null;
            if (m_IndexBuffer != null) m_IndexBuffer.Dispose(); m_IndexBuffer = null;

        }
        /// <summary>
        /// After this runs, Indices and Vertices are null wherever they were uploaded, so any code
        /// that needs the geometry on the CPU side must read it before this call.
        /// </summary>
        public void OnAfterRead()
        {




            if (m_Indices != null)
            {
                BrainSmartUnionArray indexUnion = new BrainSmartUnionArray() { UShorts = m_Indices };
                // The buffer is sized by the byte length of the index data. Its element size is
                // sixteen bits, which matches the ushort indices.
                m_IndexBuffer = BrainGraphics.GraphicDevice.CreateIndexBuffer(this, indexUnion.Bytes.Length, BufferUsage.WriteOnly, IndexElementSize.SixteenBits);
                m_IndexBuffer.SetData(indexUnion.Bytes);
                m_Indices = null;
            }

            if (m_Vertices != null)
            {
                BrainSmartUnionArray vertexUnion = new BrainSmartUnionArray() { Geometry3D = m_Vertices };
                
                m_VertexBuffer = new VertexBuffer(BrainGraphics.GraphicDevice.Direct3DDevice,
                    vertexUnion.Bytes.Length, BufferUsage.WriteOnly);
                m_VertexBuffer.SetData(vertexUnion.Bytes);
                m_Vertices = null;
            }
        }
        


        public void Read(ContentReader reader)
        {
           

            // Each index is a two-byte ushort, so 300 indices ask ReadSmartArray for 600 bytes. A
            // count of zero or less leaves m_Indices unchanged.
            int indicescount = reader.ReadInt32();
            if (indicescount > 0)
            {
                m_Indices = BrainLoadingAssistant.Singleton.ReadSmartArray(indicescount * 2, reader).UShorts;
            }
            int vertexcount = reader.ReadInt32();
            if (vertexcount > 0)
            {
                // The value read is a vertex count, scaled by the vertex size to give the byte
                // count.
                BrainSmartUnionArray vertexUnion = BrainLoadingAssistant.Singleton.ReadSmartArray(vertexcount * BrainEngine.BrainGraphics.VertexFormat.Geometry3D.Size, reader);
                m_Vertices = vertexUnion.Geometry3D;
                
            }

        }
    }


}
