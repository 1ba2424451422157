/*
 * Holds a named system mutex for the object's lifetime. The constructor tries to acquire it within
 * the timeout and records the result in HasHandle. Dispose releases it only if it was held, then
 * closes the handle.
 */
using System;
using System.Threading;

namespace TimestampSupport.Utility
{
    /// <summary>
    /// 名前付きMutexによる排他
    /// </summary>
    /// <remarks>
    /// usingブロックの間、Mutexを保持する。破棄されたMutexも取得できたものとみなす。
    /// </remarks>
    internal sealed class MutexManager : IDisposable
    {
        private readonly Mutex _mutex;

        /// <summary>
        /// Mutexを保持しているか
        /// </summary>
        public bool HasHandle { get; private set; }

        /// <param name="name">Mutex名</param>
        /// <param name="timeoutMilliseconds">取得の待ち時間（0は待たない）</param>
        public MutexManager(string name, int timeoutMilliseconds = 0)
        {
            _mutex = new Mutex(false, name);
            try
            {
                // WaitOne returns false on timeout, so callers must check HasHandle rather than
                // assume they own the mutex.
                HasHandle = _mutex.WaitOne(timeoutMilliseconds, false);
            }
            catch (AbandonedMutexException)
            {
                // AbandonedMutexException means the previous owner ended without releasing;
                // ownership passes to this thread anyway.
                HasHandle = true;
            }
        }

        public void Dispose()
        {
            if (HasHandle)
            {
                // ReleaseMutex must run on the thread that acquired the mutex.
                _mutex.ReleaseMutex();
                HasHandle = false;
            }
            _mutex.Dispose();
        }
    }
}
