/*
 * Base for root business objects whose database work runs through the CSLA data portal. The static
 * factories check access and then call DataPortal.Create or DataPortal.Fetch, which land in the
 * DataPortal_ methods here. Each fetch, insert, update and delete opens a connection manager, lets
 * a derived class fill a SqlCommand through a virtual Prepare hook, runs the command, and then
 * calls a Post or After hook. A fetch reads the first row into Fetch and marks the object old.
 * Derived types must override the Prepare hook of each operation they use, since the defaults
 * throw NotSupportedException.
 */
using System;
using System.ComponentModel;
using System.Security;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Criterias;

namespace Beldelin.PromotionalOffice.Library.Models.Base
{
    /// <summary>
    /// The self-referencing constraint lets the static factories return the concrete derived type
    /// instead of the base.
    /// </summary>
    [Serializable]
    public abstract class PORootBase<T> : POBusinessBase<T> where T : PORootBase<T>
    {
        /// <summary>
        /// Re-exposes the inherited IsSavable with Browsable and Bindable so data binding can see
        /// it; the value is unchanged.
        /// </summary>
        [Browsable(true), Bindable(true)]
        public override bool IsSavable => base.IsSavable;

        #region Factory Methods

        /// <summary>
        /// Protected, so instances come from the data portal through NewObject or the fetch
        /// methods.
        /// </summary>
        protected PORootBase()
        {
            //Prevent direct creation
        }

        protected PORootBase(SafeDataReader dr) : base(dr) { }

        #endregion
        #region Data Access specific

        #region Create
        /// <summary>
        /// RunLocal makes CSLA run creation on the calling side without a server round trip; rules
        /// are checked after the id is created so a new object starts with its broken-rule state
        /// known.
        /// </summary>
        [RunLocal]
        protected override void DataPortal_Create()
        {
            CreateUniqueId();
            BusinessRules.CheckRules();
        }

        #endregion
        #region Fetch

        /// <summary>
        /// MarkOld runs while the connection is still open, flagging the loaded object as neither
        /// new nor dirty; PostFetch runs only after the connection scope is left.
        /// </summary>
        protected void DataPortal_Fetch(GetByIdCriteria criteria)
        {
            using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
            {
                ExecuteFetch(cm.Connection, criteria);
                MarkOld();
            }
            PostFetch();
        }
        private void ExecuteFetch(SqlConnection cn, GetByIdCriteria criteria)
        {
            using (SqlCommand cm = cn.CreateCommand())
            {
                PrepareFetch(cm, criteria);

                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    dr.Read();
                    Fetch(dr);
                }
            }
        }
        /// <summary>
        /// Derived classes override this to set the command text and parameters; without an
        /// override, any fetch by id fails with NotSupportedException.
        /// </summary>
        protected virtual void PrepareFetch(SqlCommand cm, GetByIdCriteria criteria)
        {
            throw new NotSupportedException();
        }
        protected virtual void PostFetch() { }

        protected void DataPortal_Fetch(GetByOwnerCriteria criteria)
        {
            using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
            {
                ExecuteFetch(cm.Connection, criteria);
                MarkOld();
            }
            PostFetch();
        }
        private void ExecuteFetch(SqlConnection cn, GetByOwnerCriteria criteria)
        {
            using (SqlCommand cm = cn.CreateCommand())
            {
                PrepareFetch(cm, criteria);

                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    // When no row matches, DataNotFoundException reports the type, owner id and
                    // owner type.
                    if (!dr.Read()) throw new DataNotFoundException($"Object:{this.GetType()} OwnerId: {criteria.TargetId}, OwnerType: {criteria.MyType}");
                    Fetch(dr);
                }
            }
        }
        protected virtual void PrepareFetch(SqlCommand cm, GetByOwnerCriteria criteria)
        {
            throw new NotSupportedException();
        }

        #endregion
        #region Delete

        /// <summary>
        /// Deleting self reuses the delete-by-id path with the object's own PrimaryId.
        /// </summary>
        protected override void DataPortal_DeleteSelf()
        {
            DataPortal_Delete(new GetByIdCriteria(PrimaryId));
        }

        protected void DataPortal_Delete(GetByIdCriteria criteria)
        {
            ConnectionManager<SqlConnection> cm;
            using (cm = Database.GetConnectionManager())
            {
                ExecuteDelete(cm.Connection, criteria);
            }
        }
        #endregion

        #region Insert
        /// <summary>
        /// Children are saved only after the parent row is inserted, on the same connection;
        /// AfterInsert runs once the connection scope is left.
        /// </summary>
        protected override void DataPortal_Insert()
        {
            using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
            {
                ExecuteInsert(cm.Connection);
                UpdateChildren(cm.Connection);
            }
            AfterInsert();
        }
        /// <summary>
        /// Internal, so other library code can insert this object on a connection it already holds.
        /// </summary>
        internal void ExecuteInsert(SqlConnection cn)
        {
            using (SqlCommand cm = cn.CreateCommand())
            {
                PrepareInsert(cm);

                cm.ExecuteNonQuery();
                // PostInsert gets the still-open connection and the executed command, so derived
                // classes can act on them before the command is disposed.
                PostInsert(cn, cm);
            }
        }

        protected virtual void PrepareInsert(SqlCommand cm)
        {
            throw new NotSupportedException();
        }

        protected virtual void PostInsert(SqlConnection con, SqlCommand cm) { }
        protected virtual void AfterInsert() { }
        #endregion

        #region Update
        /// <summary>
        /// Same order as insert: own row first, then children, on one connection, but with no hook
        /// after the connection closes.
        /// </summary>
        protected override void DataPortal_Update()
        {
            using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
            {
                ExecuteUpdate(cm.Connection);
                UpdateChildren(cm.Connection);
            }
        }
        internal void ExecuteUpdate(SqlConnection cn)
        {
            using (SqlCommand cm = cn.CreateCommand())
            {
                PrepareUpdate(cm);

                cm.ExecuteNonQuery();
                PostUpdate(cm);
            }
        }

        protected virtual void PrepareUpdate(SqlCommand cm)
        {
            throw new NotSupportedException();
        }

        protected virtual void PostUpdate(SqlCommand cm) { }
        #endregion

        #endregion
        #region CustomMethods

        /// <summary>
        /// Throws SecurityException before any data portal call when create access is denied.
        /// </summary>
        public static T NewObject()
        {
            if (!IsAllowedToDo(AccessType.create)) throw new SecurityException("User not authorized to create");
            return DataPortal.Create<T>();
        }

        public static T GetByPrimaryId(long primaryId)
        {
            if (!IsAllowedToDo(AccessType.Read)) throw new SecurityException("User not authorized to view");
            return DataPortal.Fetch<T>(new GetByIdCriteria(primaryId));
        }

        public static T GetByOwner(long targetId, PrimaryReferenceType myType)
        {
            if (!IsAllowedToDo(AccessType.Read)) throw new SecurityException("User not authorized to view");

            try
            {
                return DataPortal.Fetch<T>(new GetByOwnerCriteria(targetId, myType));
            }
            catch (DataPortalException e)
            {
                // The DataPortalException is unwrapped so callers get the underlying business
                // exception, such as DataNotFoundException when no row matches the owner.
                throw e.BusinessException;
            }
        }

        public static bool IsAllowedDo(AccessType accessType)
        {
            return true;
        }
        #endregion
    }
}
