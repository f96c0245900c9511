using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;



namespace BrainEngine.BrainGraphics
{
    /// <summary>
    /// Describes one draw call. DrawType selects which device call Draw() issues, and each
    /// constructor sets the DrawType that matches its arguments.
    /// </summary>
    public struct DrawCallParams
    {
        /// <summary>
        /// Selects the array type that StandardMemory draws cast VertexDataMemory to.
        /// </summary>
        public enum DrawCallVertexType
        {
            Geometry3D = 0,
            Particle = 1,
        }

        /// <summary>
        /// Type of geometry
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public PrimitiveType m_Type;
        public PrimitiveType Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        /// <summary>
        /// The value that BaseVertex is added/subtracted to each index of the index buffer
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int BaseVertex;

        /// <summary>
        /// Minimum vertex index used 
        /// 
        /// Other vertices in the vertex buffer are just data for other objects 
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int m_MinVertexIndex;
        [System.Xml.Serialization.XmlIgnore]
        public int MinVertexIndex
        {
            get { return m_MinVertexIndex; }
            set { m_MinVertexIndex = value; }
        }

        /// <summary>
        /// Number of vertices
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        private int m_VertexCount;
        public int VertexCount
        {
            get { return m_VertexCount; }
            set { m_VertexCount = value; }
        }
        public void SetVertexCount(int n)
        {
            m_VertexCount = n;
        }


        /// <summary>
        /// Where to start in the index buffer ( for indexed rendering ) , 
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int StartIndex;

        /// <summary>
        /// Number of primitives to render
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int m_PrimCount;
        public int PrimCount
        {
            get { return m_PrimCount; }
            set { m_PrimCount = value; } 
        }


       
        /// <summary>
        /// Number of entries in IndexBuffer that represent indices of vertices to draw
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int IndexCount;

        [System.Xml.Serialization.XmlIgnore]
        public GeomDrawType m_DrawType;
        [System.Xml.Serialization.XmlIgnore]
        public GeomDrawType DrawType
        {
            get { return m_DrawType; }
            set { m_DrawType = value; }
        }

        /// <summary>
        /// Standard drawcalls with memory vertices
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public System.Array VertexDataMemory;

        /// <summary>
        /// Indexed drawcalls with memory indices
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int[] IndexDataMemory;

        /// <summary>
        /// Type of vertex data to pass.
        /// </summary>
        public DrawCallVertexType VertexType;

        /// <summary>
        /// Constructor for most complex draw call (Indexed) with index buffer
        /// and vertex buffer.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="base_vertex">Allows vertex indexes to be positive or negative values offset from this value</param>
        /// <param name="min_vertex_index">For indexed primitives, this is the minimum vertex index referenced during the call</param>
        /// <param name="num_vertices">For indexed primitives, this is the number of vertices referenced during the call</param>
        /// <param name="start_index">Where in the index buffer to start</param>
        /// <param name="primitive_count">Number of primitives to render</param>
        public DrawCallParams(PrimitiveType type, int base_vertex, int min_vertex_index, int num_vertices, int start_index, int primitive_count)
        {
            this.m_Type = type;
            this.BaseVertex = base_vertex;
            this.m_MinVertexIndex = min_vertex_index;
            this.m_VertexCount = num_vertices;
            this.StartIndex = start_index;
            this.m_PrimCount = primitive_count;
            this.IndexCount = 0;
            this.m_DrawType = GeomDrawType.Indexed;
            this.VertexDataMemory = null;
            this.IndexDataMemory = null;
            this.VertexType = DrawCallVertexType.Geometry3D;

            // An empty call only writes a console message. It does not throw.
            if (num_vertices == 0)
            {
                System.Console.Write(" if (num_vertices == 0)");
            }
        }

        /// <summary>
        /// Indexed drawcalls with memory vertices and indices
        /// </summary>
        public DrawCallParams(PrimitiveType type, int min_vertex_index, int primitive_count,int[] index_array, System.Array vertex_array)
        {
            this.m_Type = type;
            this.BaseVertex = 0;
            this.m_MinVertexIndex = min_vertex_index;
            this.m_VertexCount = vertex_array.Length;
            this.StartIndex = 0;
            this.m_PrimCount = primitive_count;
            this.IndexCount = 0;
            this.m_DrawType = GeomDrawType.IndexedMemory;
            this.VertexDataMemory = vertex_array;
            this.IndexDataMemory = index_array;
            this.VertexType = DrawCallVertexType.Geometry3D;

            if (vertex_array.Length == 0)
            {
                System.Console.Write(" if (vertex_count == 0)");
            }
        }

        /// <summary>
        /// Standard drawcalls
        /// </summary>
        public DrawCallParams(PrimitiveType type,int vertex_count, int primitive_count)
        {
            this.m_Type = type;
            this.BaseVertex = 0;
            this.m_MinVertexIndex = 0;
            this.m_VertexCount = vertex_count;
            this.StartIndex = 0;
            this.m_PrimCount = primitive_count;
            this.IndexCount = 0;
            this.m_DrawType = GeomDrawType.Standard;
            this.VertexDataMemory = null;
            this.IndexDataMemory = null;
            this.VertexType = DrawCallVertexType.Geometry3D;

            if (vertex_count == 0)
            {
                System.Console.Write(" if (vertex_count == 0)");
            }
        }

        /// <summary>
        /// Standard drawcalls with memory vertices
        /// </summary>
        public DrawCallParams(PrimitiveType type,int primitive_count,
            System.Array vertex_data)
        {
            this.m_Type = type;
            this.BaseVertex = 0;
            this.m_MinVertexIndex = 0;
            this.m_VertexCount = vertex_data.Length;
            this.StartIndex = 0;
            this.m_PrimCount = primitive_count;
            this.IndexCount = 0;
            this.m_DrawType = GeomDrawType.StandardMemory;
            this.VertexDataMemory = vertex_data;
            this.IndexDataMemory = null;
            this.VertexType = DrawCallVertexType.Geometry3D;

            if (vertex_data.Length == 0)
            {
                System.Console.Write(" if (vertex_data.Length == 0)");
            }
        }

        /// <summary>
        /// Perform rendering command with dependant properties
        /// </summary>
        public void Draw()
        {
                switch (DrawType)
            {
                case GeomDrawType.Indexed:
                {
                    // Uses the vertex and index buffers currently set on the device.
                    GraphicDevice.Direct3DDevice.DrawIndexedPrimitives(Type, BaseVertex, MinVertexIndex,
                   VertexCount, StartIndex, PrimCount);
                }
                break;
                case GeomDrawType.IndexedMemory:
                {
                        // The whole vertex array is offered from offset 0. MinVertexIndex is not
                        // used on this path.
                        GraphicDevice.Direct3DDevice.DrawUserIndexedPrimitives<VertexFormat.Geometry3D>(Type, (VertexFormat.Geometry3D[])VertexDataMemory, 0, VertexDataMemory.Length, IndexDataMemory, 0, PrimCount);
                    }
                    break;
                case GeomDrawType.Standard:
                {
                    // MinVertexIndex serves as the start vertex in the bound vertex buffer.
                    GraphicDevice.Direct3DDevice.DrawPrimitives(Type, MinVertexIndex, PrimCount);
                }
                break;
                case GeomDrawType.StandardMemory:
                {
                    // The cast must match the actual array type, or an InvalidCastException is
                    // thrown.
                    switch (VertexType)
                    {
                        case DrawCallVertexType.Geometry3D:
                    GraphicDevice.Direct3DDevice.DrawUserPrimitives<VertexFormat.Geometry3D>(Type,
                        (VertexFormat.Geometry3D[])VertexDataMemory, 0, PrimCount);
                            break;
                        case DrawCallVertexType.Particle:
                            GraphicDevice.Direct3DDevice.DrawUserPrimitives<VertexFormat.BrainParticleVertex>(Type,
                                 (VertexFormat.BrainParticleVertex[])VertexDataMemory, 0, PrimCount);
                            break;
                    }
                }
                break;
            }
        }
    }
}
