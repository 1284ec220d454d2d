using System;
using System.Diagnostics;
using System.Linq.Expressions;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Library.Models.Criterias;

namespace Beldelin.PromotionalOffice.Library.Models
{
    /// <summary>
    /// BusinessBase class with a primary identifier property
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [Serializable]
    public abstract class POBusinessBase<T> : DisposableBusinessBase<T> where T : POBusinessBase<T>
    {
        /// <summary>
        /// Shared by all objects of the same closed type T and counts down from zero, so new
        /// objects get ids -1, -2, -3 and so on that cannot clash with stored ids.
        /// </summary>
        private static int _lastNewId;

        /// <summary>
        /// Marks this object as a new object while giving it a unique id
        /// </summary>
        internal void CreateUniqueId()
        {
            // Property checks are bypassed so the id can be set during construction without
            // running rules.
            using (BypassPropertyChecks)
            {
                _lastNewId--;
                PrimaryId = _lastNewId;
            }
        }

        /// <summary>
        /// PropertyInfo of the PrimaryId property
        /// </summary>
        private static readonly PropertyInfo<Int64> PrimaryIdProperty = RegisterProperty<Int64>(p => p.PrimaryId);

        /// <summary>
        /// Primary identifier property
        /// </summary>
        public Int64 PrimaryId
        {
            get { return GetProperty(PrimaryIdProperty); }
            set { SetProperty(PrimaryIdProperty, value); }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        protected POBusinessBase()
        {
            // Every object built without a data reader gets a temporary negative id.
            CreateUniqueId();
        }

        /// <summary>
        /// Constructor for fetching data
        /// </summary>
        /// <param name="dr"></param>
        protected POBusinessBase(SafeDataReader dr)
        {
            Fetch(dr);
        }

        #region Fetch Logic

        /// <summary>
        /// Fetches this object
        /// </summary>
        /// <param name="dr"></param>
        internal void Fetch(SafeDataReader dr)
        {
            // The object fields are read before the children, and it is marked old only after
            // both, so a fetched object counts as stored and not dirty.
            FetchObject(dr);
            FetchChildren(dr);
            MarkOld();
        }

        /// <summary>
        /// Abstract method for fetching this object
        /// </summary>
        /// <param name="dr"></param>
        protected abstract void FetchObject(SafeDataReader dr);

        /// <summary>
        /// Empty virtual method for fetching the children objects
        /// </summary>
        /// <param name="dr"></param>
        protected virtual void FetchChildren(SafeDataReader dr)
        {

        }

        #endregion

        #region Delete Logic
        /// <summary>
        /// Deletes this object and marks all as new aterwards;
        /// </summary>
        /// <param name="cn"></param>
        internal void DeleteSelf(SqlConnection cn)
        {
            // Objects that are not dirty or are still new are not deleted in the database.
            if (!IsDirty)
                return;
            if (IsNew)
                return;

            var criteria = new GetByIdCriteria((long)GetIdValue());
            ExecuteDelete(cn, criteria);
            // After the row is deleted the object is new again, so a later save would insert it.
            MarkNew();
        }

        /// <summary>
        /// Executes the database delete
        /// </summary>
        protected void ExecuteDelete(SqlConnection cn, GetByIdCriteria criteria)
        {
            using (var cm = cn.CreateCommand())
            {
                PrepareDelete(cm, criteria);
                cm.ExecuteNonQuery();
                PostDelete(cm);

            }
        }

        /// <summary>
        /// abstract method for delete preparation of the database delete
        /// </summary>
        protected virtual void PrepareDelete(SqlCommand cm, GetByIdCriteria criteria)
        {
            // Types that delete themselves must override this to fill the delete command.
            throw new NotImplementedException();

        }

        /// <summary>
        /// Empty method for the update of the children of this object
        /// </summary>
        /// <param name="cm"></param>
        protected virtual void PostDelete(SqlCommand cm)
        {

        }
        #endregion

        #region Update Logic

        /// <summary>
        /// Empty method for the update of the children
        /// </summary>
        protected virtual void UpdateChildren(SqlConnection cn)
        {

        }

        #endregion

        #region Overrides of BusinessBase

        /// <summary>
        /// Saves this object
        /// </summary>
        /// <returns></returns>
        [DebuggerStepThrough, DebuggerNonUserCode]
        public new T Save()
        {
            try
            {
                // Rethrows the inner business exception so callers do not have to unwrap the data
                // portal exception.
                return base.Save();
            }
            catch (DataPortalException dp)
            {
                throw dp.BusinessException;
            }
        }

        protected override void AddBusinessRules()
        {
            // Common rules are added before the custom rules of the derived type.
            AddCommonRules();
            AddCustomRules();
        }

        /// <summary>
        /// Can be implemented to add some common rules that should be checked for custom adjustments inside the ValidationRules.cs
        /// </summary>
        protected virtual void AddCommonRules()
        {

        }

        /// <summary>
        /// Can be implemented to add some custom rules that are individual for this object
        /// </summary>
        protected virtual void AddCustomRules()
        {
            
        }

        /// <summary>
        /// Method to check all rules of the businessbase object including children
        /// </summary>
        public void CheckRules()
        {
            CheckValidationRules();
        }
        

        public static bool IsAllowedToDo(AccessType accessType)
        {
            return true;
        }

        #endregion

        #region Dispose logic
        /// <summary>
        /// The flag is not serialized, so a copy that crosses the data portal starts out not
        /// disposed.
        /// </summary>
        [NonSerialized]
        private bool disposed = false;
        //if local sattelite objects in child classes, careful!
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                disposed = true;
            }
        }

        #endregion

        #region CheckRules

        public void CheckValidationRules()
        {
            BusinessRules.CheckRules();
        }

        #endregion
    }
}
