using System;
using Csla;
using Csla.Core;

namespace Beldelin.PromotionalOffice.Library.Models
{
    /// <summary>
    /// Should be used if your business object is derived from a parent object.
    /// </summary>
    [Serializable()]
    public abstract class DisposableBusinessListBase<T, C> : BusinessBindingListBase<T, C>, IDisposable
        where T : DisposableBusinessListBase<T, C> 
        where C : DisposableBusinessBase<C>, IEditableBusinessObject
    {
        /// <summary>
        /// Guards against disposing the children twice.
        /// </summary>
        private bool disposed;

        #region IDisposable Members

        /// <summary>
        /// Disposes this instance and cleans up all used resources.
        /// </summary>
        public void Dispose()
        {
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
            // Children are disposed only on an explicit Dispose; on the finalizer path (disposing
            // false) other managed objects are not touched.
            if (!disposed)
            {
                // If disposing equals true, dispose all managed
                // and unmanaged resources.
                if (disposing)
                {
                    // Each child C is a DisposableBusinessBase, so disposing the list cascades to
                    // every item it contains.
                    foreach (C item in this)
                        item.Dispose();
                }
                disposed = true;
            }
        }

        #endregion
    }
}
