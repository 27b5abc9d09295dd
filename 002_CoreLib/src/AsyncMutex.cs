/*
 * Provides an awaitable counting semaphore and a lock built on it. AsyncSemaphore keeps a permit
 * count and a queue of pending waiters under one monitor. WaitAsync either takes a permit at once
 * or enqueues a waiter, and Release either completes the oldest waiter or returns the permit to
 * the count. AsyncLock turns a granted permit into a Releaser, so callers write using (await
 * x.LockAsync()), and the permit goes back when the Releaser is disposed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CoreLib
{
    public class AsyncSemaphore
    {
        /// <summary>
        /// Returned whenever a permit is free, so the uncontended path creates no new task.
        /// </summary>
        private readonly static Task s_completed = Task.FromResult(true);
        /// <summary>
        /// Also serves as the monitor that guards m_currentCount, and waiters are completed in the
        /// order they arrived.
        /// </summary>
        private readonly Queue<TaskCompletionSource<bool>> m_waiters = new Queue<TaskCompletionSource<bool>>();
        private int m_currentCount;

        public AsyncSemaphore(int initialCount)
        {
            if (initialCount < 0) throw new ArgumentOutOfRangeException("initialCount");
            m_currentCount = initialCount;
        }
        public Task WaitAsync()
        {
            lock (m_waiters)
            {
                if (m_currentCount > 0)
                {
                    --m_currentCount;
                    return s_completed;
                }
                else
                {
                    var waiter = new TaskCompletionSource<bool>();
                    m_waiters.Enqueue(waiter);
                    return waiter.Task;
                }
            }
        }
        public void Release()
        {
            TaskCompletionSource<bool> toRelease = null;
            lock (m_waiters)
            {
                if (m_waiters.Count > 0)
                {
                    // The permit passes straight to this waiter, so the count is left unchanged.
                    toRelease = m_waiters.Dequeue();
                }
                else
                {
                    ++m_currentCount;
                } 
            }
            // Completing the waiter outside the lock keeps any continuation that runs inline from
            // executing while the monitor is held.
            if (toRelease != null)
            {
                toRelease.SetResult(true);
            }
        }        
    }

    public class AsyncLock
    {
        private readonly AsyncSemaphore m_semaphore;
        private readonly Task<Releaser> m_releaser;

        public AsyncLock()
        {
            // Five holders may be inside at once with this constructor, not one.
            m_semaphore = new AsyncSemaphore(5);
            m_releaser = Task.FromResult(new Releaser(this));
        }

        public AsyncLock(int count)
        {
            m_semaphore = new AsyncSemaphore(count);
            m_releaser = Task.FromResult(new Releaser(this));
        }

        public Task<Releaser> LockAsync()
        {
            var wait = m_semaphore.WaitAsync();
            // A pending wait is mapped to a fresh Releaser, with the lock passed as state rather
            // than captured.
            return wait.IsCompleted ? m_releaser : wait.ContinueWith((_, state) => new Releaser((AsyncLock)state), this, 
                CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }
        
        public struct Releaser : IDisposable
        {
            private readonly AsyncLock m_toRelease;

            internal Releaser(AsyncLock toRelease) { m_toRelease = toRelease; }

            public void Dispose()
            {
                // A default Releaser has no owner, so disposing it releases nothing.
                if (m_toRelease != null)
                {
                    m_toRelease.m_semaphore.Release();
                }
            }
        }     
    }
}
