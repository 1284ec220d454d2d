using System;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Library.Models.Criterias;

namespace Beldelin.PromotionalOffice.Library.Models.Base
{
    /// <summary>
    /// ChildBase class with DirectLoadF
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [Serializable]
    public abstract class POChildBase<T> : POBusinessBase<T> where T : POChildBase<T>
    {
        /// <summary>
        /// default constructor
        /// </summary>
        protected POChildBase()
        {
            // Objects built by the default constructor are always children and are saved through
            // their parent.
            MarkAsChild();
        }

        /// <summary>
        /// constructor that marks child with parameter
        /// </summary>
        /// <param name="asChild"></param>
        protected POChildBase(bool asChild)
        {
            if (asChild)
            {
                MarkAsChild();
            }
        }

        /// <summary>
        /// constructor direct load logic
        /// </summary>
        /// <param name="dr"></param>
        protected POChildBase(SafeDataReader dr)
            : base(dr)
        {
            // Marked as child only after the base constructor has fetched the data and marked the
            // object old.
            MarkAsChild();
        }

        /// <summary>
        /// contructor direct load logic as child
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="asChild"></param>
        protected POChildBase(SafeDataReader dr, bool asChild)
            : base(dr)
        {
            if (asChild)
            {
                MarkAsChild();
            }
        }

        #region Delete Logic
        /// <summary>
        /// Deletes this object and marks all as new aterwards;
        /// </summary>
        /// <param name="cn"></param>
        internal void DeleteSelf<TP>(SqlConnection cn, TP parent) where TP : POBusinessBase<TP>
        {
            if (!IsDirty)
                return;
            if (IsNew)
                return;

            // The id comes from GetIdValue, which here returns PrimaryId.
            var criteria = new GetByIdCriteria((long)GetIdValue());
            ExecuteDelete(cn, criteria, parent);
            MarkNew();
        }

        /// <summary>
        /// override to give id to criteria to delete base child correctly
        /// </summary>
        /// <returns></returns>
        protected override object GetIdValue()
        {
            return PrimaryId;
        }

        /// <summary>
        /// Executes the database delete
        /// </summary>
        protected void ExecuteDelete<TP>(SqlConnection cn, GetByIdCriteria criteria, TP parent) where TP : POBusinessBase<TP>
        {
            using (var cm = cn.CreateCommand())
            {
                PrepareDelete(cm, criteria, parent);
                cm.ExecuteNonQuery();
                PostDelete(cm, parent);

            }
            // Runs after the command is disposed, so it may use the connection for further
            // statements.
            AfterDelete(cn, criteria, parent);
        }
        
        /// <summary>
        /// abstract method for delete preparation of the database delete
        /// </summary>
        protected virtual void PrepareDelete<TP>(SqlCommand cm, GetByIdCriteria criteria, TP parent) where TP : POBusinessBase<TP>
        {
            throw new NotImplementedException(String.Format("PrepareDelete missing in {0}", typeof(T)));
        }

        /// <summary>
        /// Empty method for the update of the children of this object
        /// </summary>
        /// <param name="cm"></param>
        protected virtual void PostDelete<TP>(SqlCommand cm, TP parent) where TP : POBusinessBase<TP>
        {
            
        }

        /// <summary>
        /// Hook that runs after the delete command has been executed and disposed.
        /// </summary>
        protected virtual void AfterDelete<TP>(SqlConnection cm, GetByIdCriteria criteria, TP parent) where TP : POBusinessBase<TP>
        {

        }
        #endregion

        #region Insert Logic

        /// <summary>
        /// Executes the database insert
        /// </summary>
        internal void ExecuteInsert<TP>(SqlConnection cn, TP parent) where TP : POBusinessBase<TP>
        {
            using (var cm = cn.CreateCommand())
            {
                PrepareInsert(cm, parent);
                cm.ExecuteNonQuery();
                PostInsert(cn, cm, parent);
                // Children are saved while the insert command is still open, after PostInsert has
                // had its chance to read values from the command.
                UpdateChildren(cn, parent);
            }
            AfterInsert(parent);

        }

        /// <summary>
        /// Empty method after the update of the children of this object
        /// </summary>
        protected virtual void AfterInsert<TP>(TP parent)
        {

        }

        /// <summary>
        /// abstract method for insert preparation of the database insert
        /// </summary>
        protected virtual void PrepareInsert<TP>(SqlCommand cm, TP parent) where TP : POBusinessBase<TP>
        {
            throw new NotImplementedException();

        }

        /// <summary>
        /// Empty method for the update of the children of this object
        /// </summary>
        /// <param name="con"></param>
        protected virtual void PostInsert<TP>(SqlConnection con, SqlCommand cm, TP parent) where TP : POBusinessBase<TP>
        {

        }


        #endregion

        #region Update Logic

        /// <summary>
        /// Determines wether an insert or update (or just children update) is necessary
        /// </summary>
        /// <param name="cn"></param>
        internal void Update<TP>(SqlConnection cn, TP parent) where TP : POBusinessBase<TP>
        {
            // Unchanged objects are neither inserted nor updated, and their children are not saved
            // either.
            if (!IsDirty)
                return;

            // New objects are inserted and stored ones are updated; both end marked as old.
            if (IsNew)
                ExecuteInsert(cn, parent);
            else
                ExecuteUpdate(cn, parent);

            MarkOld();
        }

        /// <summary>
        /// Executes the database update
        /// </summary>
        internal void ExecuteUpdate<TP>(SqlConnection cn, TP parent) where TP : POBusinessBase<TP>
        {
            using (var cm = cn.CreateCommand())
            {
                PrepareUpdate(cm, parent);
                cm.ExecuteNonQuery();
                PostUpdate(cm, parent);
                // Children are saved after this row has been updated and PostUpdate has run.
                UpdateChildren(cn, parent);
            }
            AfterUpdate(parent);
        }

        /// <summary>
        /// Empty method after the update of the children of this object
        /// </summary>
        protected virtual void AfterUpdate<TP>(TP parent)
        {

        }

        /// <summary>
        /// abstract method for update preparation of the database update
        /// </summary>
        protected virtual void PrepareUpdate<TP>(SqlCommand cm, TP parent) where TP : POBusinessBase<TP>
        {
            throw new NotImplementedException();

        }

        /// <summary>
        /// Empty method for the update of the children of this object
        /// </summary>
        /// <param name="cm"></param>
        protected virtual void PostUpdate<TP>(SqlCommand cm, TP parent) where TP : POBusinessBase<TP>
        {

        }

        /// <summary>
        /// Empty method for the update of the children
        /// </summary>
        protected virtual void UpdateChildren<TP>(SqlConnection cn, TP parent) where TP : POBusinessBase<TP>
        {

        }
        #endregion

    }
}
