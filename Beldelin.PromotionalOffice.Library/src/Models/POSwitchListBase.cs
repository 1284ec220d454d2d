/*
 * Base for editable child lists that load themselves from a data reader and save all their items
 * on one connection. Subclasses supply the query by overriding PrepareFetch. DataPortal_Fetch runs
 * that query and passes the reader to Fetch.
 */
using System;
using System.Security;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.Models
{
    [Serializable]
    public abstract class POSwitchListBase<T, C> : POChildListBase<T, C>
    where T : POSwitchListBase<T, C>
    where C : POChildBase<C>
    {
        protected POSwitchListBase()
        {
        }

        protected POSwitchListBase(SafeDataReader dr)
        {
            Fetch(dr);
        }

        #region Factory Methods

        [RunLocal] protected override void DataPortal_Create()
        {
        }

        /// <summary>
        /// Deletes removed items before updating the remaining ones, with list-changed events
        /// switched off during the save.
        /// </summary>
        protected override void DataPortal_Update()
        {
            RaiseListChangedEvents = false;
            using (var ctx = Database.GetConnectionManager())
            {
                foreach (var item in DeletedList)
                {
                    item.DeleteSelf(ctx.Connection);
                }
                DeletedList.Clear();
                foreach (var item in this)
                {
                    item.Update<C>(ctx.Connection, null);
                }
            }
            RaiseListChangedEvents = true;
        }

        protected void DataPortal_Fetch()
        {
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cm = ctx.CreateCommand())
                {
                    PrepareFetch(cm);
                    using (var dr = new SafeDataReader(cm.ExecuteReader()))
                    {
                        Fetch(dr);
                    }
                }
            }
        }

        /// <summary>
        /// Must be overridden by any subclass that is fetched, because the base throws.
        /// </summary>
        protected virtual void PrepareFetch(Devart.Data.SqlServer.SqlCommand cm)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Creates a new list through the data portal after the permission check. IsAllowedDo
        /// returns true for every access type, so the check always passes.
        /// </summary>
        public static T NewList()
        {
            if (!IsAllowedDo(AccessType.create))
                throw new SecurityException("User not authorized to create");

            return Csla.DataPortal.Create<T>();
        }

        #endregion Factory Methods

        public static bool IsAllowedDo(AccessType accessType)
        {
            return true;
        }
    }
}
