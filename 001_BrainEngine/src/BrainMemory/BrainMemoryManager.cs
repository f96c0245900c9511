/*
 * Owns one byte buffer pool, made once in the constructor and exposed read-only through
 * ByteBufferPool.
 */
namespace BrainEngine.BrainMemory
{
    public class BrainMemoryManager
    {
        BrainByteBufferPool mByteBufferPool;
        public BrainByteBufferPool ByteBufferPool { get { return mByteBufferPool; } }
        public BrainMemoryManager()
        {
            mByteBufferPool = new BrainByteBufferPool();
        }

    }

}
