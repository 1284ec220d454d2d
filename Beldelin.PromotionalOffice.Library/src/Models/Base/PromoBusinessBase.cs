namespace Beldelin.PromotionalOffice.Library.Models.Base
{
    using System;

    using Csla;
    using Csla.Data;

    using Devart.Data.SqlServer;

    /// <summary>
    /// The PromoBusinessBase prototype is a abstract class that contains all
    /// common used methods of a datetype.
    /// </summary>
    /// <typeparam name="T">
    /// The specific datatype based on <see cref="PromoBusinessBase{T}">DisposableBusinessBase</see>.
    /// </typeparam>
    [Serializable]
    public abstract class PromoBusinessBase<T> : DisposableBusinessBase<T>
        where T : DisposableBusinessBase<T>
    {
        /// <summary>
        /// Shared by all instances of one closed generic type, so each derived T has its own
        /// counter.
        /// </summary>
        protected static int lastNewId;

        public void MakeOld()
        {
            this.MarkOld();
        }

        public void MakeNew()
        {
            this.MarkNew();
        }

        internal void MakeChild()
        {
            this.MarkAsChild();
        }

        protected abstract void CreateUniqueId();

        /// <summary>
        /// Creates a new object.
        /// </summary>
        [RunLocal]
        private void DataPortal_Create()
        {
        }

        protected override void AddBusinessRules()
        {
            // Common rules are added before custom rules, so custom rules can build on them.
            this.AddCommonRules();
            this.AddCustomRules();
        }

        /// <summary>
        /// The method which adds the collection of all common rules.
        /// Most rules are used when the value changed.
        /// The rules are based on the <see cref="PropertyInfo">PropertyInfos</see> which are stored in PropertyList.
        /// </summary>
        protected abstract void AddCommonRules();

        /// <summary>
        /// The method which adds the collection of rules.
        /// Most rules are used when the value changed.
        /// The rules are not based on the <see cref="PropertyInfo">PropertyInfos</see> which are stored in PropertyList.
        /// </summary>
        protected abstract void AddCustomRules();

        protected void Fetch(SafeDataReader dr)
        {
            this.FetchObject(dr);

            // Marked old before rule checking so the loaded object counts as existing and not new.
            this.MarkOld();

            // Rules are checked after loading so broken rules show immediately on fetched data.
            this.BusinessRules.CheckRules();
        }

        protected abstract void FetchObject(SafeDataReader dr);

        internal void Insert(SqlConnection cn)
        {
            // Clean objects are skipped, so no insert is sent for an unchanged object.
            if (!this.IsDirty)
            {
                return;
            }

            this.ExecuteInsert(cn);
            // Marked old only after the insert and its after step succeed; an exception leaves the
            // object new and dirty.
            this.MarkOld();
        }

        protected void ExecuteInsert(SqlConnection cn)
        {
            using (SqlCommand cm = cn.CreateCommand())
            {
                this.PrepareInsert(cm);

                this.AddInsertParameters(cm);

                cm.ExecuteNonQuery();

                // Runs after execution so output values such as generated ids can be read back
                // from the command.
                this.AfterInsert(cm);
            }
        }

        protected abstract void PrepareInsert(SqlCommand cm);

        protected abstract void AddInsertParameters(SqlCommand cm);

        protected abstract void AfterInsert(SqlCommand cm);

        internal void Update(SqlConnection cn)
        {
            // Only dirty objects are written; the second check repeats the first.
            if (!this.IsDirty)
            {
                return;
            }

            if (this.IsDirty)
            {
                this.ExecuteUpdate(cn);
                this.MarkOld();
            }
        }

        private void ExecuteUpdate(SqlConnection cn)
        {
            using (SqlCommand cm = cn.CreateCommand())
            {
                this.PrepareUpdate(cm);

                this.AddUpdateParameters(cm);

                cm.ExecuteNonQuery();

                this.AfterUpdate(cm);
            }
        }

        protected abstract void PrepareUpdate(SqlCommand cm);

        protected abstract void AddUpdateParameters(SqlCommand cm);

        protected abstract void AfterUpdate(SqlCommand cm);

        /// <summary>
        /// Only dirty objects that are not new are deleted; a new object has no row to remove.
        /// </summary>
        internal void DeleteSelf(SqlConnection cn)
        {
            if (!this.IsDirty)
            {
                return;
            }

            if (this.IsNew)
            {
                return;
            }

            this.ExecuteDelete(cn);
            // After deletion the object is marked new, so saving it again would insert it.
            this.MarkNew();
        }

        private void ExecuteDelete(SqlConnection cn)
        {
            using (SqlCommand cm = cn.CreateCommand())
            {
                this.PrepareDelete(cm);

                this.AddDeleteParameters(cm);

                cm.ExecuteNonQuery();
            }
        }

        protected abstract void PrepareDelete(SqlCommand cm);

        protected abstract void AddDeleteParameters(SqlCommand cm);
    }
}
