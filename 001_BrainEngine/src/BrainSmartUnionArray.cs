using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using BrainEngine.BrainGraphics;

namespace BrainEngine
{
    /// <summary>
    /// One block of index or vertex data, seen as raw bytes or as typed elements. A typed view is
    /// made from the bytes when first asked for and then kept, so elements written through it are
    /// copied back into the byte array whenever Bytes is read. Bytes.Length is always the byte
    /// count and a view's Length its element count.
    /// </summary>
    public class BrainSmartUnionArray
    {
        byte[] m_Bytes;
        Array m_View;
        int m_ViewElementSize;

        public byte[] Bytes
        {
            get
            {
                if (m_View != null)
                {
                    Span<byte> view = MemoryMarshal.CreateSpan(ref MemoryMarshal.GetArrayDataReference(m_View), m_View.Length * m_ViewElementSize);
                    if (m_Bytes == null || m_Bytes.Length != view.Length)
                        m_Bytes = new byte[view.Length];
                    view.CopyTo(m_Bytes);
                }
                return m_Bytes;
            }
            set
            {
                m_Bytes = value;
                m_View = null;
            }
        }

        public ushort[] UShorts
        {
            get { return GetView<ushort>(); }
            set { m_Bytes = null; SetView(value); }
        }

        public VertexFormat.Geometry3D[] Geometry3D
        {
            get { return GetView<VertexFormat.Geometry3D>(); }
            set { m_Bytes = null; SetView(value); }
        }

        public VertexFormat.M2SkinnedFormat[] M2SkinnedFormat
        {
            get { return GetView<VertexFormat.M2SkinnedFormat>(); }
            set { m_Bytes = null; SetView(value); }
        }

        T[] GetView<T>() where T : struct
        {
            T[] view = m_View as T[];
            if (view == null && m_View == null && m_Bytes == null)
                return null;
            if (view == null)
            {
                // Bytes first, so a view of another type is copied back before it is dropped.
                view = MemoryMarshal.Cast<byte, T>(Bytes).ToArray();
                SetView(view);
            }
            return view;
        }

        void SetView<T>(T[] value) where T : struct
        {
            m_View = value;
            m_ViewElementSize = Unsafe.SizeOf<T>();
        }
    }
}
