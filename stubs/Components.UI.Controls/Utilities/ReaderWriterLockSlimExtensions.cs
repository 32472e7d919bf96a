// Replacement for Components.UI.Controls' lock helpers (Read/Write), written from its callers.
using System;
using System.Threading;

namespace Components.UI.Controls.Utilities
{
    /// <summary>
    /// <c>using (rwlock.Read())</c> and <c>using (rwlock.Write())</c>: the lock is held until the
    /// returned object is disposed.
    /// </summary>
    public static class ReaderWriterLockSlimExtensions
    {
        public static IDisposable Read(this ReaderWriterLockSlim rwlock)
        {
            rwlock.EnterReadLock();
            return new Releaser(rwlock.ExitReadLock);
        }

        public static IDisposable Write(this ReaderWriterLockSlim rwlock)
        {
            rwlock.EnterWriteLock();
            return new Releaser(rwlock.ExitWriteLock);
        }

        private sealed class Releaser : IDisposable
        {
            private Action m_release;

            public Releaser(Action release)
            {
                m_release = release;
            }

            public void Dispose()
            {
                Interlocked.Exchange(ref m_release, null)?.Invoke();
            }
        }
    }
}
