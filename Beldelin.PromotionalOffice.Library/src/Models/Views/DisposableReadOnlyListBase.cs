/*
 * Read-only list base whose disposal also disposes each child. The C constraint guarantees that
 * every item has a Dispose method.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Library.Models;

namespace Beldelin.PromotionalOffice.Library.Models.Views
{
    [Serializable]
    public class DisposableReadOnlyListBase<T, C> : ReadOnlyListBase<T, C>, IDisposable 
        where T : DisposableReadOnlyListBase<T, C>
        where C : DisposableReadOnlyBase<C>
    {
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs the child disposal only on the disposing path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var item in this)
                {
                    item.Dispose();
                }
            }
        }
    }
}
