/*
 * Turns raw bytes from an XNA ContentReader into typed arrays for content loading. Each Read
 * method works out a byte count from the item count and the element size. It pulls that many bytes
 * through ReadToByteBuffer, which adds them to a running total. It then copies each item out of
 * the pinned buffer with a pointer cast, in the processor's byte order and with no conversion.
 * ReadSmartArray keeps the bytes as they are instead of splitting them into items.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework;
using static BrainEngine.BrainGraphics.VertexFormat;
namespace BrainEngine
{
    unsafe public class BrainLoadingAssistant
    {
        public static readonly BrainLoadingAssistant Singleton = new BrainLoadingAssistant();
        int readcount = 0;
        public BrainLoadingAssistant()
        {

        }
        public void Dispose()
        {
          
        }
        public BrainSmartUnionArray ReadSmartArray(int bytelength, ContentReader reader)
        {
            // The bytes are wrapped as read, with no per-item conversion.
            var bytes =  Singleton.ReadToByteBuffer(bytelength, reader);
            BrainSmartUnionArray ret = new BrainSmartUnionArray() { Bytes = bytes };
            return ret;
        }
        int mBytesRead = 0;
        byte[] mTempBuffer = new Byte[10485760];
        public byte[] ReadToByteBuffer(int bytelength, ContentReader reader)
        {
            // Running total of the bytes asked for across all reads on this instance.
            mBytesRead += bytelength;
            byte[] bytes = reader.ReadBytes(bytelength);
            return bytes;
        }
        public ushort[] ReadUShorts(int itemcount, ContentReader reader)
        {
            // Two bytes per ushort. For example, 3 items request 6 bytes.
            int bytelength = itemcount * 2;
            ushort[] newarr = new ushort[itemcount];
            byte[] bytes = ReadToByteBuffer(bytelength, reader);
            // Pinning keeps the garbage collector from moving the array while raw pointers walk
            // it.
            fixed (byte* bytes_ptr = bytes)
            {
                byte* read_ptr = bytes_ptr;
                for (int i = 0; i < itemcount; i++)
                {
                    // Each pair of bytes is read as one ushort in the processor's byte order.
                    newarr[i] = *((ushort*)read_ptr);
                    read_ptr += 2;
                }
            }
            return newarr;
        }
        public Geometry3D[] ReadGeometry3D(int itemcount, ContentReader reader)
        {
            // Geometry3D.Size must equal the struct's in-memory size. The byte count, the pointer
            // step and the struct cast all depend on it.
            int bytelength = itemcount * Geometry3D.Size;
            Geometry3D[] newarr = new Geometry3D[itemcount];
            byte[] bytes = ReadToByteBuffer(bytelength, reader);
            fixed (byte* bytes_ptr = bytes)
            {
                byte* read_ptr = bytes_ptr;
                for (int i = 0; i < itemcount; i++)
                {
                    newarr[i] = *((Geometry3D*)read_ptr);
                    read_ptr += Geometry3D.Size;
                }
            }
            return newarr;
        }
        public M2SkinnedFormat[] ReadM2SkinnedFormat(int itemcount, ContentReader reader)
        {
            // M2SkinnedFormat.Size must match the struct layout for the same reason: it sets both
            // the request length and the pointer step.
            int bytelength = itemcount * M2SkinnedFormat.Size;
            M2SkinnedFormat[] newarr = new M2SkinnedFormat[itemcount];
            byte[] bytes = ReadToByteBuffer(bytelength, reader);
            fixed (byte* bytes_ptr = bytes)
            {
                byte* read_ptr = bytes_ptr;
                for (int i = 0; i < itemcount; i++)
                {
                    newarr[i] = *((M2SkinnedFormat*)read_ptr);
                    read_ptr += M2SkinnedFormat.Size;
                }
            }
            return newarr;
        }
        public Matrix[] ReadMatrixArray(int itemcount, ContentReader reader)
        {
            // Each Matrix is 16 floats of 4 bytes, which is 64 bytes. For example, 2 matrices
            // request 128 bytes, and read_ptr advances 64 bytes per item below.
            int bytelength = itemcount * 4 * 16;
            Matrix[] newarr = new Matrix[itemcount];
            byte[] bytes = ReadToByteBuffer(bytelength, reader);
            fixed (byte* bytes_ptr = bytes)
            {
                byte* read_ptr = bytes_ptr;
                for (int i = 0; i < itemcount; i++)
                {
                    newarr[i] = *((Matrix*)read_ptr);
                    read_ptr += 64;
                }
            }
            return newarr;
        }
        public int[] ReadIntArray(int itemcount, ContentReader reader)
        {
            // Four bytes per int. For example, 10 items request 40 bytes.
            int bytelength = itemcount * 4;
            int[] newarr = new int[itemcount];
            byte[] bytes = ReadToByteBuffer(bytelength, reader);
            fixed (byte* bytes_ptr = bytes)
            {
                byte* read_ptr = bytes_ptr;
                for (int i = 0; i < itemcount; i++)
                {
                    newarr[i] = *((int*)read_ptr);
                    read_ptr += 4;
                }
            }
            return newarr;
        }

    }
}
