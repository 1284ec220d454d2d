/*
 * Abstract base for business objects that implement IPerson: subclasses supply the reference type
 * and owner id. IsSavable is re-exposed with Bindable and Browsable attributes so UI can bind to
 * it. Dispose only sets a flag that makes later calls return at once.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Interfaces;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    public abstract class Person<T> : DisposableBusinessBase<T>, IPerson where T : DisposableBusinessBase<T>  
    {
        #region Properties

        public abstract PrimaryReferenceType PrimaryReferenceType { get; }
        public abstract long OwnerId { get; }

        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Browsable(true)]
        public override bool IsSavable
        {
            get
            {
                return base.IsSavable;
            }
        }


        #endregion

        #region Disposable

        private bool disposed;

        protected override void Dispose(bool disposing)
        {
            if (disposed)
                return;

            disposed = true;
        }


        #endregion

    }
}
