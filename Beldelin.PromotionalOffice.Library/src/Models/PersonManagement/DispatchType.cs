/*
 * Defines an editable dispatch type with Show, Description and a HasDuplicates flag that an owning
 * list can set. Validation requires both texts, limits their length, and reports an error on Show
 * while HasDuplicates is true. Unsaved objects get distinct negative ids from a static counter,
 * and the database's id and row timestamp are read back through output parameters after an insert
 * or update. It loads either as a root through a Criteria id or as a child from a reader, after
 * which an owner calls Insert, Update or DeleteSelf with an open connection. A separate Update
 * overload writes the id onto a parent customer or supplier row instead of the DispatchType table.
 */
using System;
using System.Collections.Generic;
using Csla;
using Csla.Core;
using Csla.Data;
using Csla.Rules;
using System.Data;
using Devart.Data.SqlServer;

using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement.Queries;
using Beldelin.PromotionalOffice.Module.Translator;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    [System.ComponentModel.DataObject(true)]
    public class DispatchType : DisposableBusinessBase<DispatchType>, IDispatchType
    {
        private static readonly PropertyInfo<bool> HasDuplicatesProperty = RegisterProperty<bool>(p => p.HasDuplicates);
        private static readonly PropertyInfo<string> ShowProperty = RegisterProperty<string>(p => p.Show);
        private static readonly PropertyInfo<string> DescriptionProperty = RegisterProperty<string>(p => p.Description);
        private static readonly PropertyInfo<long> DispatchTypeIdProperty = RegisterProperty<long>(p => p.DispatchTypeId);

        /// <summary>
        /// Shared by all instances and decremented once per construction, so the first new object
        /// gets -1, the next -2, and so on.
        /// </summary>
        private static int _lastNewId;
        /// <summary>
        /// Row version read on fetch, sent with updates, and replaced by the output value after
        /// each insert or update.
        /// </summary>
        private byte[] timestamp;
        /// <summary>
        /// Stays at today's date until a fetch loads the stored UpdateTime.
        /// </summary>
        private SmartDate updateTime = new SmartDate(DateTime.Today);

        #region Business Properties

        /// <summary>
        /// The setter uses LoadProperty, then reruns the rules for this property, so
        /// NoDuplicatesRule's error on Show appears or clears. The private getter leaves the flag
        /// readable only inside this class, including the rule.
        /// </summary>
        internal bool HasDuplicates
        {
            private get { return GetProperty(HasDuplicatesProperty); }
            set
            {
                LoadProperty(HasDuplicatesProperty, value);
                BusinessRules.CheckRules(HasDuplicatesProperty);
            }
        }

        public string Show
        {
            get { return GetProperty(ShowProperty); }
            set { SetProperty(ShowProperty, value); }
        }

        public string Description
        {
            get { return GetProperty(DescriptionProperty); }
            set { SetProperty(DescriptionProperty, value); }
        }

        public long DispatchTypeId
        {
            get { return GetProperty(DispatchTypeIdProperty); }
            private set { SetProperty(DispatchTypeIdProperty, value); }
        }

        private void CreateUniqueId()
        {
            _lastNewId--;
            DispatchTypeId = _lastNewId;
        }

        public SmartDate UpdateTime
        {
            get { return updateTime; }
        }

        #endregion

        #region Business Rules

        private void AddCommonRules()
        {
            // Show is required and limited to 10 characters, and Description is required and
            // limited to 200.
            BusinessRules.AddRule(new Csla.Rules.CommonRules.Required(ShowProperty));
            BusinessRules.AddRule(new POMaxLength(ShowProperty, 10));
            BusinessRules.AddRule(new Csla.Rules.CommonRules.Required(DescriptionProperty));
            BusinessRules.AddRule(new POMaxLength(DescriptionProperty, 200));
        }

        protected override void AddBusinessRules()
        {
            AddCommonRules();
            BusinessRules.AddRule(new NoDuplicatesRule(ShowProperty));
            // When HasDuplicates changes, Show's rules run again, because NoDuplicatesRule is
            // attached to Show.
            BusinessRules.AddRule(new Csla.Rules.CommonRules.Dependency(HasDuplicatesProperty, ShowProperty));
        }

        private class NoDuplicatesRule : BusinessRule
        {
            public NoDuplicatesRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            /// <summary>
            /// Adds the translated DuplicateValuesNotAllowed message to Show while the target's
            /// HasDuplicates flag is set, and adds nothing otherwise.
            /// </summary>
            protected override void Execute(RuleContext context)
            {
                var target = context.Target as DispatchType;
                if (target == null)
                    return;

                if (target.HasDuplicates)
                {
                    string message = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("DuplicateValuesNotAllowed");
                    context.AddErrorResult(PrimaryProperty, message);
                }
            }
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// Used by NewDispatchType and the data portal. Each call consumes a new temporary negative
        /// id.
        /// </summary>
        private DispatchType()
        {
            CreateUniqueId();
        }

        /// <summary>
        /// Builds a child object from the reader's current row.
        /// </summary>
        private DispatchType(SafeDataReader dr)
        {
            MarkAsChild();
            Fetch(dr);
        }

        internal static DispatchType NewDispatchType()
        {
            return NewDispatchType(false);
        }

        /// <summary>
        /// Rules are checked right away, so a fresh object with empty Show and Description starts
        /// out invalid under the Required rules.
        /// </summary>
        internal static DispatchType NewDispatchType(bool asChild)
        {
            var dispatchType = new DispatchType();
            if (asChild)
                dispatchType.MarkAsChild();
            dispatchType.BusinessRules.CheckRules();
            return dispatchType;
        }

        public static DispatchType GetDispatchType(long id)
        {
            return DataPortal.Fetch<DispatchType>(new Criteria(id));
        }

        internal static DispatchType GetDispatchType(SafeDataReader dr)
        {
            return new DispatchType(dr);
        }

        public static void DeleteDispatchType(long id)
        {
            DataPortal.Delete<DispatchType>(new Criteria(id));
        }

        /// <summary>
        /// Returns null for an id that DispatchTypeEdit reports as not existing. A null input or an
        /// existing id comes back unchanged.
        /// </summary>
        public static long? Check(long? dispatchTypeId)
        {
            if (dispatchTypeId.HasValue && !DispatchTypeEdit.Exists(dispatchTypeId.Value))
                return null;
            return dispatchTypeId;
        }

        #endregion

        #region Data Access

        [Serializable]
        private class Criteria
        {
            public readonly long Id;

            public Criteria(long id)
            {
                Id = id;
            }
        }

        [RunLocal]
        protected override void DataPortal_Create()
        {
            BusinessRules.CheckRules();
        }

        [Transactional(TransactionalTypes.TransactionScope)]
        private void DataPortal_Fetch(Criteria criteria)
        {
            using (var manager = Database.GetConnectionManager())
            {
                ExecuteFetch(manager.Connection, criteria);
            }
        }

        /// <summary>
        /// Reads the first row of the GetById result into this object, then checks the rules on the
        /// loaded values.
        /// </summary>
        private void ExecuteFetch(SqlConnection cn, Criteria criteria)
        {
            using (SqlCommand cm = cn.CreateCommand())
            {
                SQLDispatchType.GetById.PrepareSqlCommand(cm);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(DispatchTypeColumns.DispatchTypeId), criteria.Id);

                using (var dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    dr.Read();
                    FetchObject(dr);
                    BusinessRules.CheckRules();
                }
            }
        }

        /// <summary>
        /// The child load path marks the object old, so a later save updates the row instead of
        /// inserting it.
        /// </summary>
        private void Fetch(SafeDataReader dr)
        {
            FetchObject(dr);
            MarkOld();
            BusinessRules.CheckRules();
        }

        private void FetchObject(SafeDataReader dr)
        {
            // The setters run with property checks bypassed while the columns are copied in. The
            // callers run the rules once afterwards.
            using (BypassPropertyChecks)
            {
                DispatchTypeId = dr.GetInt64(DispatchTypeColumns.DispatchTypeId.ToString());
                Show = dr.GetString(DispatchTypeColumns.Show.ToString());
                Description = dr.GetString(DispatchTypeColumns.Description.ToString());
                timestamp = (byte[])dr[DispatchTypeColumns.TIMESTAMP.ToString()];
                updateTime = dr.GetSmartDate(DispatchTypeColumns.UpdateTime.ToString(), true);
            }
        }

        /// <summary>
        /// Does nothing for a clean object. After a successful insert the object is marked old, so
        /// the next save goes through Update.
        /// </summary>
        internal void Insert(SqlConnection cn)
        {
            if (!IsDirty)
                return;

            ExecuteInsert(cn);
            MarkOld();
        }

        private void ExecuteInsert(SqlConnection cn)
        {
            using (SqlCommand cm = cn.CreateCommand())
            {
                SQLDispatchType.CreateNew.PrepareSqlCommand(cm);
                AddInsertParameters(cm);
                cm.ExecuteNonQuery();

                // The new database id replaces the temporary negative id, and the fresh timestamp
                // is stored for the next update.
                DispatchTypeId = (long)cm.Parameters[SQLParams.CreateParamString(CSLA_DispatchType_InsertParameter.DispatchTypeId)].Value;
                timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString(CSLA_DispatchType_InsertParameter.Timestamp)].Value;
            }
        }

        private void AddInsertParameters(SqlCommand cm)
        {
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_DispatchType_InsertParameter.Show), Show);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_DispatchType_InsertParameter.Description), Description);
            // Sent as an output parameter of timestamp type, so the procedure can return the row
            // version it wrote.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_DispatchType_InsertParameter.Timestamp), timestamp);
            cm.Parameters[SQLParams.CreateParamString(CSLA_DispatchType_InsertParameter.Timestamp)].Direction = ParameterDirection.Output;
            cm.Parameters[SQLParams.CreateParamString(CSLA_DispatchType_InsertParameter.Timestamp)].SqlType = SqlType.Timestamp;
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_DispatchType_InsertParameter.DispatchTypeId), DispatchTypeId);
            cm.Parameters[SQLParams.CreateParamString(CSLA_DispatchType_InsertParameter.DispatchTypeId)].Direction = ParameterDirection.Output;
        }

        /// <summary>
        /// Skips clean objects. Otherwise it runs the update and marks the object old.
        /// </summary>
        internal void Update(SqlConnection cn)
        {
            if (!IsDirty)
                return;

            if (IsDirty)
            {
                ExecuteUpdate(cn);
                MarkOld();
            }
        }

        private void ExecuteUpdate(SqlConnection cn)
        {
            using (SqlCommand cm = cn.CreateCommand())
            {
                SQLDispatchType.Update.PrepareSqlCommand(cm);
                AddUpdateParameters(cm);
                cm.ExecuteNonQuery();

                // The procedure returns the id and a new row version through output parameters,
                // and both are kept on the object.
                DispatchTypeId = (long)cm.Parameters[SQLParams.CreateParamString(CSLA_DispatchType_UpdateParameter.NewDispatchTypeId)].Value;
                timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString(CSLA_DispatchType_UpdateParameter.NewTimestamp)].Value;
            }
        }

        private void AddUpdateParameters(SqlCommand cm)
        {
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_DispatchType_UpdateParameter.DispatchTypeId), DispatchTypeId);
            // The timestamp loaded earlier goes in as input, while NewTimestamp below is the
            // output that receives the updated version.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_DispatchType_UpdateParameter.Timestamp), timestamp);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_DispatchType_UpdateParameter.Show), Show);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_DispatchType_UpdateParameter.Description), Description);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_DispatchType_UpdateParameter.NewTimestamp), timestamp);
            cm.Parameters[SQLParams.CreateParamString(CSLA_DispatchType_UpdateParameter.NewTimestamp)].Direction = ParameterDirection.Output;
            cm.Parameters[SQLParams.CreateParamString(CSLA_DispatchType_UpdateParameter.NewTimestamp)].SqlType = SqlType.Timestamp;
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_DispatchType_UpdateParameter.NewDispatchTypeId), DispatchTypeId);
            cm.Parameters[SQLParams.CreateParamString(CSLA_DispatchType_UpdateParameter.NewDispatchTypeId)].Direction = ParameterDirection.Output;
        }

        /// <summary>
        /// Writes this dispatch type's id onto the parent's customer or supplier row, and does not
        /// touch the DispatchType table.
        /// </summary>
        internal void Update<T>(SqlConnection cn, Person<T> parent) where T : Person<T>
        {
            if (!IsDirty)
                return;

            if (IsDirty)
            {
                ExecuteUpdate(cn, parent);
                MarkOld();
            }
        }

        private void ExecuteUpdate<T>(SqlConnection cn, Person<T> parent) where T : Person<T>
        {
            using (SqlCommand cm = cn.CreateCommand())
            {
                // The parent's reference type selects the statement: the customer statement for
                // customers, otherwise the supplier one.
                if (parent.PrimaryReferenceType == PrimaryReferenceType.Customer)
                    SQLCustomer.SetDispatchType.PrepareSqlCommand(cm);
                else
                    SQLSupplier.SetDispatchType.PrepareSqlCommand(cm);

                AddUpdateParameters(cm, parent);
                cm.ExecuteNonQuery();
            }
        }

        private void AddUpdateParameters<T>(SqlCommand cm, Person<T> parent) where T : Person<T>
        {
            // An id of 0 is written as DBNull, which leaves the parent row with no dispatch type.
            if (DispatchTypeId == 0)
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Customer_SetDispatchTypeParameter.DispatchTypeId), DBNull.Value);
            else
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Customer_SetDispatchTypeParameter.DispatchTypeId), DispatchTypeId);

            // A customer parent sends its OwnerId as CustomerId and returns. Any other parent
            // sends it as SupplierId.
            if (parent.PrimaryReferenceType == PrimaryReferenceType.Customer)
            {
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Customer_SetDispatchTypeParameter.CustomerId), parent.OwnerId);
                return;
            }
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Supplier_SetDispatchTypeParameter.SupplierId), parent.OwnerId);
        }

        /// <summary>
        /// Deletes nothing unless the object is dirty and already stored. After the delete it is
        /// marked new, so saving it again would insert it.
        /// </summary>
        internal void DeleteSelf(SqlConnection cn)
        {
            if (!IsDirty)
                return;

            if (IsNew)
                return;

            ExecuteDelete(cn);
            MarkNew();
        }

        /// <summary>
        /// Deletes the DispatchType row whose id matches this object's DispatchTypeId.
        /// </summary>
        private void ExecuteDelete(SqlConnection cn)
        {
            using (SqlCommand cm = cn.CreateCommand())
            {
                SQLDispatchType.Delete.PrepareSqlCommand(cm);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(DispatchTypeColumns.DispatchTypeId), DispatchTypeId);
                cm.ExecuteNonQuery();
            }
        }

        #endregion
    }
}
