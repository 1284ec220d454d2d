using System;
using Csla;

namespace Beldelin.PromotionalOffice.Library.Models
{
    /// <summary>
    /// Read-only base that adds IDisposable; subclasses override Dispose(bool) to release what they
    /// hold.
    /// </summary>
    [Serializable]
    public abstract class DisposableReadOnlyBase<T> : ReadOnlyBase<T>, IDisposable where T : DisposableReadOnlyBase<T>
    {
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
