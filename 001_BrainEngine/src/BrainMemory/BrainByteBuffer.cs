using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BrainEngine.BrainMemory
{
    /// <summary>
    /// Writes always append to the end. Reads move forward from their own index, so values must be
    /// read back in the same order and with the same types they were written. Multi-byte values use
    /// BitConverter, which means the machine's byte order.
    /// </summary>
    public class BrainByteBuffer
    {
        List<byte> mByteCollector;

        int mInternalByteIndexer = 0;

        // requires an internal buffer of given size
        public BrainByteBuffer(int size)
        {
            // size only reserves capacity. The buffer starts with no bytes in it.
            mByteCollector = new List<byte>(size);
        }

        // returns buffer as bytes
        public byte[] ToByteArray()
        {
            return mByteCollector.ToArray();
        }

        /// <summary>
        /// Empties the buffer and sends reading back to the start.
        /// </summary>
        public void Acquire()
        {
            mByteCollector.Clear();
            mInternalByteIndexer = 0;
        }

        // this will acquire a copy of the bytes to encapsulate it
        public void Acquire(List<byte> bytes , int start_index , int size)
        {
            
            mByteCollector.Clear();

            // Copies size bytes starting at start_index. This throws if that range runs past the
            // end of bytes.
            for (int i = 0; i < size; i++)
            {
                mByteCollector.Add(bytes[start_index + i]);
            }

            // Reading restarts at the first copied byte, not at start_index.
            mInternalByteIndexer = 0;
        }

        // this will acquire a copy of the bytes to encapsulate it
        public void Acquire(byte[] bytes)
        {
            mByteCollector.Clear();

            mByteCollector.AddRange(bytes);

            mInternalByteIndexer = 0;
        }

        // these functions will add the appropriate bytes an 'local' buffer
        public void AddBytes(string text)
        {
            mByteCollector.AddRange(UTF8Encoding.UTF8.GetBytes(text));
        }

        public void AddBytes(byte[] bytes)
        {
            mByteCollector.AddRange(bytes);
        }

        public void AddBytes(byte byte_var)
        {
            mByteCollector.Add(byte_var);
        }

        public void AddBytes(int byte_var)
        {
            mByteCollector.AddRange(BitConverter.GetBytes(byte_var));
        }

        public void AddBytes(long byte_var)
        {
            mByteCollector.AddRange(BitConverter.GetBytes(byte_var));
        }

        public void AddBytes(float byte_var)
        {
            mByteCollector.AddRange(BitConverter.GetBytes(byte_var));
        }

        public void AddBytes(Boolean byte_var)
        {
            // BitConverter stores a bool as a single byte, which is what ReadBool reads back.
            mByteCollector.AddRange(BitConverter.GetBytes(byte_var));
        }


        // these read from our bytecollector byte[]
        // this will convert the next length bytes to string
        public string ReadString(int size)
        {
            // size is a count of UTF-8 bytes, not characters. For example, "é" is 2 bytes. Pass
            // the byte length that was written.
            string string_var = System.Text.UTF8Encoding.UTF8.GetString(mByteCollector.ToArray() , mInternalByteIndexer , size);

            // do post conversion shuffling of data
            mInternalByteIndexer += size;

            return string_var;
        }

        public int ReadInt()
        {
            int result;
            
            // add our bytes in and then convert
            byte[] bytes = new byte[4];

            // Each byte read moves the index forward by one. Reading past the end throws.
            bytes[0] = mByteCollector[mInternalByteIndexer++];
            bytes[1] = mByteCollector[mInternalByteIndexer++];
            bytes[2] = mByteCollector[mInternalByteIndexer++];
            bytes[3] = mByteCollector[mInternalByteIndexer++];


            result = BitConverter.ToInt32(bytes, 0);

            return result;
        }

        public Boolean ReadBool()
        {
            Boolean result;

            // only read 1 byte
            byte[] bytes = new byte[1];

            bytes[0] = mByteCollector[mInternalByteIndexer++];
           
            result = BitConverter.ToBoolean(bytes, 0);

            return result;
        }

        public float ReadFloat()
        {
            float result;

            // add our bytes in and then convert
            byte[] bytes = new byte[4];

            bytes[0] = mByteCollector[mInternalByteIndexer++];
            bytes[1] = mByteCollector[mInternalByteIndexer++];
            bytes[2] = mByteCollector[mInternalByteIndexer++];
            bytes[3] = mByteCollector[mInternalByteIndexer++];


            result = BitConverter.ToSingle(bytes, 0);

            return result;
        }

        /// <summary>
        /// CopyTo throws when fewer than size bytes remain, and the index is then left where it
        /// was.
        /// </summary>
        public byte[] ReadBytes(int size)
        {
            byte[] bytes = new byte[size];

            // copy the number of bytes into an array
            mByteCollector.CopyTo(mInternalByteIndexer , bytes , 0, size);

            // update the counter
            mInternalByteIndexer += size;

            return bytes;
        }

        /// <summary>
        /// Reads 4 bytes in exactly the same way as ReadFloat.
        /// </summary>
        public float ReadFixedFloat()
        {
            float result;

            // add our bytes in and then convert
            byte[] bytes = new byte[4];

            bytes[0] = mByteCollector[mInternalByteIndexer++];
            bytes[1] = mByteCollector[mInternalByteIndexer++];
            bytes[2] = mByteCollector[mInternalByteIndexer++];
            bytes[3] = mByteCollector[mInternalByteIndexer++];
           

            result = BitConverter.ToSingle(bytes, 0);

            return result;

        }
        
    }
}
