/*
 * Computes per-vertex tangent and binormal vectors for indexed triangle lists, working either on
 * raw vertex buffers described by a VertexDeclaration or on arrays of VertexFormat.Geometry3D. The
 * buffer version first widens the declaration when a requested element is missing and repacks the
 * vertices into the wider stride through ConvertVB. It then reads positions, normals and texture
 * coordinates straight out of the vertex bytes, sums one tangent and binormal per face into each
 * of the face's vertices, and removes each sum's component along the normal before normalising it
 * and writing it back. GetVertexElementByteOffset and GetVertexElementSize locate elements and
 * infer their sizes, and ConvertVB copies matching elements from one layout into another.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine.BrainGraphics
{
    /// <summary>
    /// Abstract class with utility functions to calculate tangents and binormal vectors for a mesh
    /// </summary>
    public static class TangentCalculator
    {
        #region Utility functions

        /// <summary>
        /// Calculates the tangents (and optionally binormals) from the normal and texcoord data and adds them to the existing VB
        /// </summary>
        /// <param name="IB">Index Buffer</param>
        /// <param name="fromVB">Source vertexbuffer</param>
        /// <param name="fromDecl">Source vertex declaration</param>
        /// <param name="calcTangent">Whether to calculate tangents</param>
        /// <param name="calcBinormal">Whether to calculate binormals</param>
        /// <param name="iStream">Stream to calculate on</param>
        public static void CalculateTangents
            (
                IndexBuffer IB,
                ref VertexBuffer fromVB,
                ref VertexDeclaration fromDecl,
                bool calcTangent,
                bool calcBinormal,
                int iStream
            )
        {
            // An element is added only when it is requested and the declaration has no element of
            // that usage, with usage index 0, on this stream; -1 from the lookup means it is
            // absent.
            bool addTangent = GetVertexElementByteOffset(fromDecl, VertexElementUsage.Tangent, 0, iStream) == -1 && calcTangent == true;
            bool addBinormal = GetVertexElementByteOffset(fromDecl, VertexElementUsage.Binormal, 0, iStream) == -1 && calcBinormal == true;
            if (addTangent || addBinormal)
            {
                VertexElement[] elements = fromDecl.GetVertexElements();
                // Only the missing elements are appended, so an existing tangent or binormal keeps
                // its slot and gains no second element with the same usage index.
                VertexElement[] newElements = new VertexElement[elements.Length + (addTangent ? 1 : 0) + (addBinormal ? 1 : 0)];
                // The old elements are copied first and keep their positions and offsets, so
                // existing data stays where shaders expect it and the new elements go after them.
                elements.CopyTo(newElements, 0);
                //add elements accordingly
                if (addTangent)
                    newElements[elements.Length] = new VertexElement((short)iStream, (short)fromDecl.GetVertexStrideSize(iStream), VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Tangent, 0);
                // New elements are placed after the old stride. With a 32 byte stride and both
                // missing, the tangent sits at 32 and the binormal at 44 (32 plus 12 bytes of a
                // Vector3); with only the binormal, it sits at 32.
                if (addBinormal)
                    newElements[elements.Length + (addTangent ? 1 : 0)] = new VertexElement((short)iStream, (short)(fromDecl.GetVertexStrideSize(iStream) + (addTangent ? (4 * 3) : 0)), VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Binormal, 0);


                // The widened declaration is built on the same graphics device as the old one.
                VertexDeclaration newDecl = new VertexDeclaration(fromDecl.GraphicsDevice, newElements);
                // The old declaration is still in fromDecl here and is needed to read the source
                // layout; the vertices are repacked into the wider stride, and the new tangent and
                // binormal bytes start as zero because ConvertVB fills a fresh array.
                fromVB = ConvertVB(fromVB, fromDecl, iStream, newDecl, iStream);
                // Because fromDecl and fromVB are ref parameters, the caller gets back the new
                // buffer and declaration, and every offset lookup below sees the added elements.
                fromDecl = newDecl;
            }

            // One slot per vertex: a 3200 byte buffer with a 32 byte stride gives 100 vertices, so
            // 100 tangent sums and 100 binormal sums, all starting at zero.
            Vector3[] tanArray = new Vector3[fromVB.SizeInBytes / fromDecl.GetVertexStrideSize(iStream)];
            Vector3[] binormArray = new Vector3[fromVB.SizeInBytes / fromDecl.GetVertexStrideSize(iStream)];
            int amountOfVerticesInBuffer = fromVB.SizeInBytes / fromDecl.GetVertexStrideSize(iStream);
            // Vertex count times stride rounds the byte count down to whole vertices, so a partial
            // trailing vertex is not read.
            int vbSizeInBytes = amountOfVerticesInBuffer * fromDecl.GetVertexStrideSize(iStream);
            byte[] buffer = new byte[vbSizeInBytes];
            // The whole vertex data is pulled into one byte array; all later reads and writes work
            // on this copy until it is sent back with SetData.
            fromVB.GetData<byte>(buffer);
            // Offsets are looked up after any widening, so the tangent and binormal offsets now
            // point at the elements just added when they were missing.
            int posOffset = GetVertexElementByteOffset(fromDecl, VertexElementUsage.Position, 0, iStream);
            int normalOffset = GetVertexElementByteOffset(fromDecl, VertexElementUsage.Normal, 0, iStream);
            int texcoordOffset = GetVertexElementByteOffset(fromDecl, VertexElementUsage.TextureCoordinate, 0, iStream);
            // tanOffset or binormOffset stay -1 when that element neither existed nor was
            // requested; the write-back loops below then skip it.
            int tanOffset = GetVertexElementByteOffset(fromDecl, VertexElementUsage.Tangent, 0, iStream);
            int binormOffset = GetVertexElementByteOffset(fromDecl, VertexElementUsage.Binormal, 0, iStream);
            int vertexStrideSize = fromDecl.GetVertexStrideSize(iStream);

            int amountOfIndices;
            // The index buffer is read with its own element width; the 16-bit and 32-bit branches
            // run the same calculation and differ only in the index array type.
            if (IB.IndexElementSize == IndexElementSize.SixteenBits)
            {
                // Sixteen-bit indices take 2 bytes each, so a 600 byte index buffer holds 300
                // indices.
                amountOfIndices = IB.SizeInBytes / (16 / 8);
                ushort[] IBArray = new ushort[amountOfIndices];
                IB.GetData<ushort>(IBArray);
                // Indices are taken as a triangle list, three per face; 300 indices give 100
                // faces, and indices left over after the last full triple are ignored.
                int amountOfFaces = amountOfIndices / 3;
                for (int i = 0; i < amountOfFaces; i++)
                {
                    // Byte offset of a component is vertex index times stride plus the element
                    // offset plus 4 per float; for index 5, stride 56 and position at 0, x, y and
                    // z are read at 280, 284 and 288.
                    float x = BitConverter.ToSingle(buffer, IBArray[i * 3] * vertexStrideSize + posOffset + 4 * 0);
                    float y = BitConverter.ToSingle(buffer, IBArray[i * 3] * vertexStrideSize + posOffset + 4 * 1);
                    float z = BitConverter.ToSingle(buffer, IBArray[i * 3] * vertexStrideSize + posOffset + 4 * 2);
                    Vector3 pos0 = new Vector3(x, y, z);
                    x = BitConverter.ToSingle(buffer, IBArray[i * 3 + 1] * vertexStrideSize + posOffset + 4 * 0);
                    y = BitConverter.ToSingle(buffer, IBArray[i * 3 + 1] * vertexStrideSize + posOffset + 4 * 1);
                    z = BitConverter.ToSingle(buffer, IBArray[i * 3 + 1] * vertexStrideSize + posOffset + 4 * 2);
                    Vector3 pos1 = new Vector3(x, y, z);
                    x = BitConverter.ToSingle(buffer, IBArray[i * 3 + 2] * vertexStrideSize + posOffset + 4 * 0);
                    y = BitConverter.ToSingle(buffer, IBArray[i * 3 + 2] * vertexStrideSize + posOffset + 4 * 1);
                    z = BitConverter.ToSingle(buffer, IBArray[i * 3 + 2] * vertexStrideSize + posOffset + 4 * 2);
                    Vector3 pos2 = new Vector3(x, y, z);

                    // Only the first two floats of the texture coordinate with usage index 0 are
                    // used, as U and V.
                    x = BitConverter.ToSingle(buffer, IBArray[i * 3] * vertexStrideSize + texcoordOffset + 4 * 0);
                    y = BitConverter.ToSingle(buffer, IBArray[i * 3] * vertexStrideSize + texcoordOffset + 4 * 1);
                    Vector2 tex0 = new Vector2(x, y);
                    x = BitConverter.ToSingle(buffer, IBArray[i * 3 + 1] * vertexStrideSize + texcoordOffset + 4 * 0);
                    y = BitConverter.ToSingle(buffer, IBArray[i * 3 + 1] * vertexStrideSize + texcoordOffset + 4 * 1);
                    Vector2 tex1 = new Vector2(x, y);
                    x = BitConverter.ToSingle(buffer, IBArray[i * 3 + 2] * vertexStrideSize + texcoordOffset + 4 * 0);
                    y = BitConverter.ToSingle(buffer, IBArray[i * 3 + 2] * vertexStrideSize + texcoordOffset + 4 * 1);
                    Vector2 tex2 = new Vector2(x, y);

                    // Both edges start at the face's first vertex, giving edge vectors E1 = pos1 -
                    // pos0 and E2 = pos2 - pos0.
                    float dX1 = pos1.X - pos0.X;
                    float dX2 = pos2.X - pos0.X;
                    float dY1 = pos1.Y - pos0.Y;
                    float dY2 = pos2.Y - pos0.Y;
                    float dZ1 = pos1.Z - pos0.Z;
                    float dZ2 = pos2.Z - pos0.Z;

                    // Matching texture-space edges: (dU1, dV1) for E1 and (dU2, dV2) for E2.
                    float dU1 = tex1.X - tex0.X;
                    float dU2 = tex2.X - tex0.X;
                    float dV1 = tex1.Y - tex0.Y;
                    float dV2 = tex2.Y - tex0.Y;

                    // Inverse of the UV determinant. For a triangle with edges (1,0) and (0,1) in
                    // texture space it is 1; if the three texture coordinates are collinear the
                    // determinant is zero and this would be infinite, so the face adds nothing.
                    float div = 1 / (dU1 * dV2 - dU2 * dV1);
                    if (float.IsInfinity(div))
                        div = 0;

                    // Solving E1 = dU1*T + dV1*B and E2 = dU2*T + dV2*B for T; with texture edges
                    // (1,0) and (0,1) the tangent equals E1.
                    Vector3 tangent = new Vector3(div * (dV2 * dX1 - dV1 * dX2),
                                                  div * (dV2 * dY1 - dV1 * dY2),
                                                  div * (dV2 * dZ1 - dV1 * dZ2));

                    // Same solve for B; with texture edges (1,0) and (0,1) the binormal equals E2.
                    Vector3 binormal = new Vector3(div * (dU1 * dX2 - dU2 * dX1),
                                                  div * (dU1 * dY2 - dU2 * dY1),
                                                  div * (dU1 * dZ2 - dU2 * dZ1));

                    // Each face adds its vectors to all three of its vertices, so a vertex shared
                    // by several faces ends with the sum of their directions, which is normalised
                    // later.
                    tanArray[IBArray[i * 3]] += tangent;
                    tanArray[IBArray[i * 3 + 1]] += tangent;
                    tanArray[IBArray[i * 3 + 2]] += tangent;

                    binormArray[IBArray[i * 3]] += binormal;
                    binormArray[IBArray[i * 3 + 1]] += binormal;
                    binormArray[IBArray[i * 3 + 2]] += binormal;
                }

                //calculate final TBN vectors and save in vertex buffer
                amountOfIndices = fromVB.SizeInBytes / fromDecl.GetVertexStrideSize(iStream);
                // amountOfIndices is reused here to hold the vertex count, so this loop visits
                // every vertex once, not every index.
                for (int i = 0; i < amountOfIndices; i++)
                {
                    float x = BitConverter.ToSingle(buffer, i * vertexStrideSize + normalOffset + 4 * 0);
                    float y = BitConverter.ToSingle(buffer, i * vertexStrideSize + normalOffset + 4 * 1);
                    float z = BitConverter.ToSingle(buffer, i * vertexStrideSize + normalOffset + 4 * 2);

                    Vector3 normal = new Vector3(x, y, z);
                    // Skipped when the declaration has no tangent element, so no bytes are written
                    // for it.
                    if (tanOffset != -1)
                    {
                        Vector3 tanVector = tanArray[i];
                        // The part along the normal is subtracted before normalising; with normal
                        // (0,0,1) and sum (1,0,0.5) the result is (1,0,0). The subtraction removes
                        // the normal part fully only when the stored normal has unit length.
                        if (tanVector != Vector3.Zero)
                            tanVector = Vector3.Normalize(tanVector - normal * Vector3.Dot(normal, tanVector));
                        // Each float is turned back into bytes with BitConverter, the same byte
                        // order ToSingle used to read it, and written at tanOffset, tanOffset+4
                        // and tanOffset+8 of the vertex.
                        byte[] Tangent = BitConverter.GetBytes(tanVector.X);
                        for (int j = 0; j < Tangent.Length; j++)
                        {
                            buffer[i * vertexStrideSize + tanOffset + j] = Tangent[j];
                        }
                        Tangent = BitConverter.GetBytes(tanVector.Y);
                        for (int j = 0; j < Tangent.Length; j++)
                        {
                            buffer[i * vertexStrideSize + tanOffset + j + 4] = Tangent[j];
                        }
                        Tangent = BitConverter.GetBytes(tanVector.Z);
                        for (int j = 0; j < Tangent.Length; j++)
                        {
                            buffer[i * vertexStrideSize + tanOffset + j + 8] = Tangent[j];
                        }
                    }
                    // Skipped when the declaration has no binormal element.
                    if (binormOffset != -1)
                    {
                        // Same projection and normalisation as for the tangent, applied to the
                        // summed binormal.
                        Vector3 binormVector = binormArray[i];
                        if (binormVector != Vector3.Zero)
                            binormVector = Vector3.Normalize(binormVector - normal * Vector3.Dot(normal, binormVector));
                        byte[] Binormal = BitConverter.GetBytes(binormVector.X);
                        for (int j = 0; j < Binormal.Length; j++)
                        {
                            buffer[i * vertexStrideSize + binormOffset + j] = Binormal[j];
                        }
                        Binormal = BitConverter.GetBytes(binormVector.Y);
                        for (int j = 0; j < Binormal.Length; j++)
                        {
                            buffer[i * vertexStrideSize + binormOffset + j + 4] = Binormal[j];
                        }
                        Binormal = BitConverter.GetBytes(binormVector.Z);
                        for (int j = 0; j < Binormal.Length; j++)
                        {
                            buffer[i * vertexStrideSize + binormOffset + j + 8] = Binormal[j];
                        }
                    }
                }

                // The edited copy replaces the whole buffer contents, including position, normal
                // and texture data, which were only read.
                fromVB.SetData<byte>(buffer);
            }
            // Thirty-two-bit indices take 4 bytes each; the rest repeats the 16-bit branch with an
            // int index array.
            if (IB.IndexElementSize == IndexElementSize.ThirtyTwoBits)
            {
                amountOfIndices = IB.SizeInBytes / (32 / 8);
                int[] IBArray = new int[amountOfIndices];
                IB.GetData<int>(IBArray);
                int amountOfFaces = amountOfIndices / 3;
                for (int i = 0; i < amountOfFaces; i++)
                {
                    float x = BitConverter.ToSingle(buffer, IBArray[i * 3] * vertexStrideSize + posOffset + 4 * 0);
                    float y = BitConverter.ToSingle(buffer, IBArray[i * 3] * vertexStrideSize + posOffset + 4 * 1);
                    float z = BitConverter.ToSingle(buffer, IBArray[i * 3] * vertexStrideSize + posOffset + 4 * 2);
                    Vector3 pos0 = new Vector3(x, y, z);
                    x = BitConverter.ToSingle(buffer, IBArray[i * 3 + 1] * vertexStrideSize + posOffset + 4 * 0);
                    y = BitConverter.ToSingle(buffer, IBArray[i * 3 + 1] * vertexStrideSize + posOffset + 4 * 1);
                    z = BitConverter.ToSingle(buffer, IBArray[i * 3 + 1] * vertexStrideSize + posOffset + 4 * 2);
                    Vector3 pos1 = new Vector3(x, y, z);
                    x = BitConverter.ToSingle(buffer, IBArray[i * 3 + 2] * vertexStrideSize + posOffset + 4 * 0);
                    y = BitConverter.ToSingle(buffer, IBArray[i * 3 + 2] * vertexStrideSize + posOffset + 4 * 1);
                    z = BitConverter.ToSingle(buffer, IBArray[i * 3 + 2] * vertexStrideSize + posOffset + 4 * 2);
                    Vector3 pos2 = new Vector3(x, y, z);

                    x = BitConverter.ToSingle(buffer, IBArray[i * 3] * vertexStrideSize + texcoordOffset + 4 * 0);
                    y = BitConverter.ToSingle(buffer, IBArray[i * 3] * vertexStrideSize + texcoordOffset + 4 * 1);
                    Vector2 tex0 = new Vector2(x, y);
                    x = BitConverter.ToSingle(buffer, IBArray[i * 3 + 1] * vertexStrideSize + texcoordOffset + 4 * 0);
                    y = BitConverter.ToSingle(buffer, IBArray[i * 3 + 1] * vertexStrideSize + texcoordOffset + 4 * 1);
                    Vector2 tex1 = new Vector2(x, y);
                    x = BitConverter.ToSingle(buffer, IBArray[i * 3 + 2] * vertexStrideSize + texcoordOffset + 4 * 0);
                    y = BitConverter.ToSingle(buffer, IBArray[i * 3 + 2] * vertexStrideSize + texcoordOffset + 4 * 1);
                    Vector2 tex2 = new Vector2(x, y);

                    float dX1 = pos1.X - pos0.X;
                    float dX2 = pos2.X - pos0.X;
                    float dY1 = pos1.Y - pos0.Y;
                    float dY2 = pos2.Y - pos0.Y;
                    float dZ1 = pos1.Z - pos0.Z;
                    float dZ2 = pos2.Z - pos0.Z;

                    float dU1 = tex1.X - tex0.X;
                    float dU2 = tex2.X - tex0.X;
                    float dV1 = tex1.Y - tex0.Y;
                    float dV2 = tex2.Y - tex0.Y;

                    // The same collinear-UV guard as the 16-bit branch, so a degenerate face adds
                    // a zero vector.
                    float div = 1 / (dU1 * dV2 - dU2 * dV1);
                    if (float.IsInfinity(div))
                        div = 0;

                    Vector3 tangent = new Vector3(div * (dV2 * dX1 - dV1 * dX2),
                                                  div * (dV2 * dY1 - dV1 * dY2),
                                                  div * (dV2 * dZ1 - dV1 * dZ2));

                    Vector3 binormal = new Vector3(div * (dU1 * dX2 - dU2 * dX1),
                                                  div * (dU1 * dY2 - dU2 * dY1),
                                                  div * (dU1 * dZ2 - dU2 * dZ1));

                    tanArray[IBArray[i * 3]] += tangent;
                    tanArray[IBArray[i * 3 + 1]] += tangent;
                    tanArray[IBArray[i * 3 + 2]] += tangent;

                    binormArray[IBArray[i * 3]] += binormal;
                    binormArray[IBArray[i * 3 + 1]] += binormal;
                    binormArray[IBArray[i * 3 + 2]] += binormal;
                }

                //calculate final TBN vectors and save in vertex buffer
                amountOfIndices = fromVB.SizeInBytes / fromDecl.GetVertexStrideSize(iStream);
                // Again loops over vertices, not indices, and orthogonalises and writes back each
                // sum.
                for (int i = 0; i < amountOfIndices; i++)
                {
                    float x = BitConverter.ToSingle(buffer, i * vertexStrideSize + normalOffset + 4 * 0);
                    float y = BitConverter.ToSingle(buffer, i * vertexStrideSize + normalOffset + 4 * 1);
                    float z = BitConverter.ToSingle(buffer, i * vertexStrideSize + normalOffset + 4 * 2);

                    Vector3 normal = new Vector3(x, y, z);
                    if (tanOffset != -1)
                    {
                        Vector3 tanVector = tanArray[i];
                        if (tanVector != Vector3.Zero)
                            tanVector = Vector3.Normalize(tanVector - normal * Vector3.Dot(normal, tanVector));
                        byte[] Tangent = BitConverter.GetBytes(tanVector.X);
                        for (int j = 0; j < Tangent.Length; j++)
                        {
                            buffer[i * vertexStrideSize + tanOffset + j] = Tangent[j];
                        }
                        Tangent = BitConverter.GetBytes(tanVector.Y);
                        for (int j = 0; j < Tangent.Length; j++)
                        {
                            buffer[i * vertexStrideSize + tanOffset + j + 4] = Tangent[j];
                        }
                        Tangent = BitConverter.GetBytes(tanVector.Z);
                        for (int j = 0; j < Tangent.Length; j++)
                        {
                            buffer[i * vertexStrideSize + tanOffset + j + 8] = Tangent[j];
                        }
                    }
                    if (binormOffset != -1)
                    {
                        Vector3 binormVector = binormArray[i];
                        if (binormVector != Vector3.Zero)
                            binormVector = Vector3.Normalize(binormVector - normal * Vector3.Dot(normal, binormVector));
                        byte[] Binormal = BitConverter.GetBytes(binormVector.X);
                        for (int j = 0; j < Binormal.Length; j++)
                        {
                            buffer[i * vertexStrideSize + binormOffset + j] = Binormal[j];
                        }
                        Binormal = BitConverter.GetBytes(binormVector.Y);
                        for (int j = 0; j < Binormal.Length; j++)
                        {
                            buffer[i * vertexStrideSize + binormOffset + j + 4] = Binormal[j];
                        }
                        Binormal = BitConverter.GetBytes(binormVector.Z);
                        for (int j = 0; j < Binormal.Length; j++)
                        {
                            buffer[i * vertexStrideSize + binormOffset + j + 8] = Binormal[j];
                        }
                    }
                }

                // Uploads the edited bytes for the 32-bit index path.
                fromVB.SetData<byte>(buffer);
            }
        }

        /// <summary>
        /// Calculate Binormals and Tangents for shadermodel 1.1 geometry
        /// </summary>
        public static void CalculateTangents(ushort[] indices, ref VertexFormat.Geometry3D[] vertices)
        {
            // The ushort indices are widened to int so that both index types share the int
            // overload below.
            int[] intIndices = new int[indices.Length];
            indices.CopyTo(intIndices, 0);
            // The vertex array is passed on by reference; the callee edits elements in place.
            CalculateTangents(intIndices, ref vertices);
        }

        /// <summary>
        /// Calculate Binormals and Tangents for shadermodel 1.1 geometry
        /// 
        /// This assumes that the data is laid out in triangle lists.
        /// </summary>
        public static void CalculateTangents(int[] indices, ref VertexFormat.Geometry3D[] vertices)
        {
            // Sums are indexed by vertex, so every index must be less than vertices.Length.
            Vector3[] tanArray = new Vector3[vertices.Length];
            Vector3[] binormArray = new Vector3[vertices.Length];
            int count = indices.Length;


            // Indices are read as a triangle list; a trailing one or two indices that do not form
            // a face are ignored.
            int amountOfFaces = count / 3;
            for (int i = 0; i < amountOfFaces; i++)
            {
                // Positions and the first texture coordinate set feed the same edge solve as the
                // buffer version.
                Vector3 pos0 = vertices[indices[i * 3]].Position;
                Vector3 pos1 = vertices[indices[i * 3 + 1]].Position;
                Vector3 pos2 = vertices[indices[i * 3 + 2]].Position;
                Vector2 tex0 = vertices[indices[i * 3]].TexCoord1;
                Vector2 tex1 = vertices[indices[i * 3 + 1]].TexCoord1;
                Vector2 tex2 = vertices[indices[i * 3 + 2]].TexCoord1;

                float dX1 = pos1.X - pos0.X;
                float dX2 = pos2.X - pos0.X;
                float dY1 = pos1.Y - pos0.Y;
                float dY2 = pos2.Y - pos0.Y;
                float dZ1 = pos1.Z - pos0.Z;
                float dZ2 = pos2.Z - pos0.Z;

                float dU1 = tex1.X - tex0.X;
                float dU2 = tex2.X - tex0.X;
                float dV1 = tex1.Y - tex0.Y;
                float dV2 = tex2.Y - tex0.Y;

                // Same solve as the buffer version; a face whose texture coordinates are
                // collinear adds nothing.
                float div = 1 / (dU1 * dV2 - dU2 * dV1);
                if (float.IsInfinity(div))
                    div = 0;

                Vector3 tangent = new Vector3(div * (dV2 * dX1 - dV1 * dX2),
                                              div * (dV2 * dY1 - dV1 * dY2),
                                              div * (dV2 * dZ1 - dV1 * dZ2));
                Vector3 binormal = new Vector3(div * (dU1 * dX2 - dU2 * dX1),
                                              div * (dU1 * dY2 - dU2 * dY1),
                                              div * (dU1 * dZ2 - dU2 * dZ1));

                // Each face's vectors are added to all three of its vertices, so shared vertices
                // sum their adjacent faces.
                tanArray[indices[i * 3]] += tangent;
                tanArray[indices[i * 3 + 1]] += tangent;
                tanArray[indices[i * 3 + 2]] += tangent;

                binormArray[indices[i * 3]] += binormal;
                binormArray[indices[i * 3 + 1]] += binormal;
                binormArray[indices[i * 3 + 2]] += binormal;
            }


            // Every vertex gets new Tangent and BiNormal values, overwriting whatever it held;
            // vertices no face gives a direction keep a zero sum, since normalising it gives NaN.
            for (int i = 0; i < vertices.Length; i++)
            {
                Vector3 normal = vertices[i].Normal;
                Vector3 tanVector = tanArray[i];
                if (tanVector != Vector3.Zero)
                    tanVector = Vector3.Normalize(tanVector - normal * Vector3.Dot(normal, tanVector));
                // Writing into the array element updates the struct inside the array, so the
                // caller sees the change.
                vertices[i].Tangent = tanVector;

                Vector3 binormVector = binormArray[i];
                if (binormVector != Vector3.Zero)
                    binormVector = Vector3.Normalize(binormVector - normal * Vector3.Dot(normal, binormVector));
                vertices[i].BiNormal = binormVector;
            }
        }

        /// <summary>
        /// Helper function to retrieve the byte offset of a specific VertexElement in a VertexBuffer
        /// </summary>
        /// <param name="decl">VertexBuffer declaration</param>
        /// <param name="usage">Usage of the vertex element</param>
        /// <param name="usageIndex">Usageindex</param>
        /// <param name="stream">Stream of the element</param>
        /// <returns>Returns the offset in bytes, or -1 if not found in the VertexBuffer</returns>
        public static int GetVertexElementByteOffset(VertexDeclaration decl, VertexElementUsage usage, byte usageIndex, int stream)
        {
            // The first element matching stream, usage and usage index all together gives the
            // offset; a usage on another stream or with another usage index is not matched.
            VertexElement[] vertexElements = decl.GetVertexElements();
            for (int j = 0; j < vertexElements.Length; j++)
            {
                if (vertexElements[j].Stream == stream && vertexElements[j].VertexElementUsage == usage && vertexElements[j].UsageIndex == usageIndex)
                {
                    return vertexElements[j].Offset;
                }
            }
            // -1 is the not-found value that CalculateTangents tests against.
            return -1;
        }

        /// <summary>
        /// Converts a vertexbuffer to another vertexdeclaration on the same geometry
        /// </summary>
        /// <param name="vb">Vertexbuffer to convert</param>
        /// <param name="fromDecl">Declaration that the vertex buffer is built with</param>
        /// <param name="toDecl">Declaration to convert to</param>
        public static void ConvertVB(ref VertexBuffer vb, VertexDeclaration fromDecl, VertexDeclaration toDecl)
        {
            // Both streams default to 0, and the caller's reference is replaced by the new buffer.
            vb = ConvertVB(vb, fromDecl, 0, toDecl, 0);
        }

        /// <summary>
        /// Converts a vertexbuffer to another vertexdeclaration on the same geometry
        /// </summary>
        /// <param name="vb">Vertexbuffer to convert</param>
        /// <param name="fromDecl">Declaration that the vertex buffer is built with</param>
        /// <param name="fromStreamIndex">Stream index of the vertexbuffer</param>
        /// <param name="toDecl">Declaration to convert to</param>
        /// <param name="toStreamIndex">Stream to assign new data to</param>
        public static void ConvertVB(ref VertexBuffer vb, VertexDeclaration fromDecl, int fromStreamIndex, VertexDeclaration toDecl, int toStreamIndex)
        {
            // vb is passed without ref, so this call resolves to the overload that returns a
            // buffer, not back to this method.
            vb = ConvertVB(vb, fromDecl, fromStreamIndex, toDecl, toStreamIndex);
        }

        /// <summary>
        /// Converts a vertexbuffer to another vertexdeclaration on the same geometry
        /// </summary>
        /// <param name="vb">Vertexbuffer to convert</param>
        /// <param name="fromDecl">Declaration that the vertex buffer is built with</param>
        /// <param name="toDecl">Declaration to convert to</param>
        /// <returns>Converted vertexbuffer</returns>
        public static VertexBuffer ConvertVB(VertexBuffer vb, VertexDeclaration fromDecl, VertexDeclaration toDecl)
        {
            // Stream 0 on both sides.
            return ConvertVB(vb, fromDecl, 0, toDecl, 0);
        }

        /// <summary>
        /// Converts a vertexbuffer to another vertexdeclaration on the same geometry
        /// </summary>
        /// <param name="vb">Vertexbuffer to convert</param>
        /// <param name="fromDecl">Declaration that the vertex buffer is built with</param>
        /// <param name="fromStreamIndex">Stream index of the vertexbuffer</param>
        /// <param name="toDecl">Declaration to convert to</param>
        /// <param name="toStreamIndex">Stream to assign new data to</param>
        /// <returns>Converted vertexbuffer</returns>
        public static VertexBuffer ConvertVB(VertexBuffer vb, VertexDeclaration fromDecl, int fromStreamIndex, VertexDeclaration toDecl, int toStreamIndex)
        {
            // The full source buffer is read into memory once.
            byte[] buffer = new byte[vb.SizeInBytes];
            vb.GetData<byte>(buffer);
            // Vertex count comes from the stride of the source stream.
            int numVerts = vb.SizeInBytes / fromDecl.GetVertexStrideSize(fromStreamIndex);
            // One entry per source element, in source order: the index of the matching target
            // element, or -1 when the target has no match.
            System.Collections.Generic.List<int> indexMap = new System.Collections.Generic.List<int>();
            for (int j = 0; j < fromDecl.GetVertexElements().Length; j++)
            {
                VertexElement e = fromDecl.GetVertexElements()[j];
                bool found = false;
                int i = 0;
                for (i = 0; i < toDecl.GetVertexElements().Length; i++)
                {
                    VertexElement e2 = toDecl.GetVertexElements()[i];
                    // A target element matches only on the target stream and with the same usage,
                    // usage index and format; the first match wins.
                    if (e2.Stream == toStreamIndex && e.VertexElementUsage == e2.VertexElementUsage && e.UsageIndex == e2.UsageIndex && e.VertexElementFormat == e2.VertexElementFormat)
                    {
                        found = true;
                        break;
                    }
                }
                if (found)
                    indexMap.Add(i);
                else
                    indexMap.Add(-1);
            }

            // The new buffer holds the same vertex count in the target stride; 100 vertices with a
            // 56 byte target stride give 5600 bytes.
            long destBufferSize = numVerts * toDecl.GetVertexStrideSize(toStreamIndex);
            // A new array starts zeroed, so target elements with no source, such as newly added
            // tangents, stay zero.
            byte[] newBuffer = new byte[destBufferSize];
            int destStride = toDecl.GetVertexStrideSize(toStreamIndex);
            int sourceStride = fromDecl.GetVertexStrideSize(fromStreamIndex);
            // Each matched element is copied into its target offset for every vertex; unmatched
            // source elements are dropped.
            for (int j = 0; j < indexMap.Count; j++)
            {
                int i = indexMap[j];
                if (i != -1)
                {
                    VertexElement sourceElement = fromDecl.GetVertexElements()[j];
                    VertexElement targetElement = toDecl.GetVertexElements()[i];

                    for (int v = 0; v < numVerts; v++)
                        for (int t = 0; t < GetVertexElementSize(fromDecl, j); t++)
                            newBuffer[v * destStride + targetElement.Offset + t] = buffer[v * sourceStride + sourceElement.Offset + t];
                }
            }
            // The result is a new buffer on the same device with the same usage; the source buffer
            // is not changed.
            VertexBuffer outputBuffer = new VertexBuffer(vb.GraphicsDevice, numVerts * toDecl.GetVertexStrideSize(toStreamIndex), vb.BufferUsage);
            outputBuffer.SetData<byte>(newBuffer);
            return outputBuffer;
        }

        /// <summary>
        /// Helper function to retrieve the size in bytes of a specific VertexElement in a VertexBuffer
        /// </summary>
        /// <param name="decl">VertexBuffer to retrieve the size from</param>
        /// <param name="elementIndex">Index of the VertexElement</param>
        /// <returns>Size in bytes</returns>
        public static int GetVertexElementSize(VertexDeclaration decl, int elementIndex)
        {
            // Stays 0 when elementIndex is past the end of the element array.
            int size = 0;
            VertexElement[] elements = decl.GetVertexElements();
            if (elements.Length > elementIndex)
            {
                VertexElement e = elements[elementIndex];
                int nextElementIndex = -1;
                // determine the size in some rudimentary way
                if (elements.Length > elementIndex + 1)
                {
                    VertexElement next_e = elements[elementIndex + 1];
                    // Only a following element on the same stream bounds this one; an element on
                    // another stream has unrelated offsets.
                    if (next_e.Stream == e.Stream)
                        nextElementIndex = elementIndex + 1;
                }
                if (nextElementIndex != -1)
                {
                    // With position at 0 and normal at 12, the position size comes out as 12
                    // bytes.
                    size = elements[nextElementIndex].Offset - e.Offset;
                }
                else
                {
                    // The last element of a stream runs to the end of the stride; a texture
                    // coordinate at 24 in a 32 byte stride gives 8 bytes.
                    size = decl.GetVertexStrideSize(e.Stream) - e.Offset;
                }
            }
            return size;
        }
        #endregion
    }
}
