// Stand-in for XNA Game Studio 3.1: graphics (the bytes a buffer or texture keeps from SetData).
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
    internal static class ResourceData
    {
        internal static int ByteCount<T>(T[] data) where T : struct
        {
            return data.Length * Marshal.SizeOf(typeof(T));
        }

        /// <summary>Copies data's bytes into store from its start.</summary>
        internal static void Write<T>(byte[] store, T[] data) where T : struct
        {
            if (data == null)
                throw new ArgumentNullException("data");
            ReadOnlySpan<byte> bytes = MemoryMarshal.AsBytes(new ReadOnlySpan<T>(data));
            if (bytes.Length > store.Length)
                throw new ArgumentException("The data is larger than the resource.", "data");
            bytes.CopyTo(store);
        }

        /// <summary>Fills data from the start of store.</summary>
        internal static void Read<T>(byte[] store, T[] data) where T : struct
        {
            if (data == null)
                throw new ArgumentNullException("data");
            Span<byte> bytes = MemoryMarshal.AsBytes(new Span<T>(data));
            if (bytes.Length > store.Length)
                throw new ArgumentException("The data is larger than the resource.", "data");
            new ReadOnlySpan<byte>(store, 0, bytes.Length).CopyTo(bytes);
        }
    }
}
