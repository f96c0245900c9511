/*
 * Lock-guarded pool of 256-byte buffers: AcquireByteBuffer moves a buffer from the empty list to
 * the used list, creating a new one when none is left, and ReleaseLock moves it back.
 */
using System.Collections.Generic;

namespace BrainEngine.BrainMemory
{
    public class BrainByteBufferPool
    {
        private List<BrainByteBuffer> mEmptyByteBufferPool;
        private List<BrainByteBuffer> mUsedByteBufferPool;
        private const int DefaultByteBufferSize = 256;
        private object MultithreadLock = new object();
        internal BrainByteBufferPool()
        {
            // The empty list is filled to its capacity of 200, so 200 buffers exist before the
            // first request.
            mEmptyByteBufferPool = new List<BrainByteBuffer>(200);
            mUsedByteBufferPool = new List<BrainByteBuffer>(200);
            for (int i = 0; i < mEmptyByteBufferPool.Capacity; i++)
            {
                mEmptyByteBufferPool.Add(new BrainByteBuffer(DefaultByteBufferSize));
            }
        }
        public BrainByteBuffer AcquireByteBuffer()
        {
            lock (MultithreadLock)
            {
                if (mEmptyByteBufferPool.Count > 0)
                {
                    // Taking the last element means RemoveAt does not shift the list.
                    mUsedByteBufferPool.Add(mEmptyByteBufferPool[mEmptyByteBufferPool.Count - 1]);
                    mEmptyByteBufferPool.RemoveAt(mEmptyByteBufferPool.Count - 1);
                    return mUsedByteBufferPool[mUsedByteBufferPool.Count - 1];
                }
                {
                    mUsedByteBufferPool.Add(new BrainByteBuffer(DefaultByteBufferSize));
                    return mUsedByteBufferPool[mUsedByteBufferPool.Count - 1];
                }
            }
        }
        public void ReleaseLock(BrainByteBuffer buffer)
        {
            lock (MultithreadLock)
            {
                // Remove searches the used list linearly, so its cost grows with the number of
                // buffers currently out.
                mUsedByteBufferPool.Remove(buffer);
                mEmptyByteBufferPool.Add(buffer);
            }
        }
    }
}
