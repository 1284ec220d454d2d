using System;
using Csla;
using Csla.Core;

namespace Beldelin.PromotionalOffice.Library.Models
{
    /// <summary>
    /// Should be used if your business object is derived from a parent object.
    /// </summary>
    [Serializable()]
    public abstract class DisposableBusinessBase<T> : BusinessBase<T>, IDisposable where T : BusinessBase<T>
    {
        private bool disposed;

        #region IDisposable Members
        /// <summary>
        /// Disposes this instance and cleans up all used resources.
        /// </summary>
        public void Dispose()
        {
            // Dispose(true) runs before finalization is suppressed.
            Dispose(true);

            // This object is being cleaned up by you explicitly calling
            // Dispose() so take this object off the finalization queue
            // and prevent finalization code for this object from executing a second time.

            // Always use SuppressFinalize() in case a subclass
            // of this type implements a finalizer.
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Implements the disposable pattern.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls no-ops; this base releases nothing itself.
            if (!disposed)
            {
                disposed = true;
            }
        }

        #endregion
    }
}
