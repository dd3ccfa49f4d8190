/*
 * Provides an async mutual-exclusion lock built on a SemaphoreSlim with one slot. LockAsync waits
 * for the slot and returns a Releaser whose Dispose frees it, so the slot is held for the span of
 * a using block. The lock is not reentrant.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace NORLANIA.Server
{
    public class AsyncLock
    {
        public readonly struct Releaser : IDisposable
        {
            private readonly SemaphoreSlim _toRelease;
            internal Releaser(SemaphoreSlim toRelease) => _toRelease = toRelease;
            /// <summary>
            /// A default Releaser holds no semaphore, so disposing it does nothing.
            /// </summary>
            public void Dispose() => _toRelease?.Release();
        }

        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        public async Task<Releaser> LockAsync()
        {
            await _semaphore.WaitAsync().ConfigureAwait(false);

            return new Releaser(_semaphore);
        }
    }
}
