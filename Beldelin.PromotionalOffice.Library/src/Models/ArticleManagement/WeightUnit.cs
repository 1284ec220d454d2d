/*
 * Models one weight unit, with a display text and a numeric factor, as an editable child object.
 * Instances come from NewWeightUnit, which assigns a temporary negative id, from a caller-supplied
 * id, or from one data-reader row. The parent list persists them by passing an open connection to
 * Insert, Update or DeleteSelf. Each of those runs a prepared stored-procedure command and, for
 * insert and update, reads the database's id and row timestamp back from output parameters. The
 * timestamp field carries that row version from fetch to the next update.
 */
using System;
using System.Text;


#region << System.Data namespaces >>

using System.Data;
using Devart.Data.SqlServer;

using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.TableEnums;
#endregion


namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    /// <summary>
    /// WeightUnit (editable child object).<br/>
    /// This is a generated <see cref="WeightUnit"/> business object.
    /// </summary>
    [Serializable]
    public class WeightUnit : DisposableBusinessBase<WeightUnit>
    {
        /// <summary>
        /// Shared by all instances in the process and decremented for each new item, so temporary
        /// ids run -1, -2, -3 and never repeat among unsaved items.
        /// </summary>
        private static int _lastNewId;
        /// <summary>
        /// Raw row version bytes read on fetch, sent with every update and replaced from the output
        /// parameter after insert or update.
        /// </summary>
        private byte[] timestamp;

        #region Business Properties and Methods

        #region Properties
        /// <summary>
        /// The setter is private; the id changes only in CreateUniqueId, the constructors,
        /// FetchObject and after the insert or update output parameters are read.
        /// </summary>
        private static readonly Csla.PropertyInfo<int> WeightUnitIdProperty = Csla.BusinessBase<WeightUnit>.RegisterProperty<int>(p => p.WeightUnitId);
        public int WeightUnitId
        {
            get
            {
                return GetProperty(WeightUnitIdProperty);
            }
            private set
            {
                SetProperty(WeightUnitIdProperty, value);
            }
        }

        private static readonly Csla.PropertyInfo<string> ShowProperty = Csla.BusinessBase<WeightUnit>.RegisterProperty<string>(p => p.Show);
        public string Show
        {
            get
            {
                return GetProperty(ShowProperty);
            }
            set
            {
                SetProperty(ShowProperty, value);
            }
        }

        private static readonly Csla.PropertyInfo<double> FactorProperty = Csla.BusinessBase<WeightUnit>.RegisterProperty<double>(p => p.Factor);
        public double Factor
        {
            get
            {
                return GetProperty(FactorProperty);
            }
            set
            {
                SetProperty(FactorProperty, value);
            }
        }
        #endregion

        #region Property Extentions
        /// <summary>
        /// The first call in a process gives -1, the next -2, so each new item has its own identity
        /// until the database assigns the real id.
        /// </summary>
        private void CreateUniqueId()
        {
            _lastNewId--;
            this.WeightUnitId = _lastNewId;
        }

        public string ShortShowString
        {
            get
            {
                return Show;
            }
        }
        #endregion

        #region Overrides

        /// <summary>
        /// CSLA uses this value for object identity, which is why new items need distinct temporary
        /// ids rather than all sharing 0.
        /// </summary>
        protected override object GetIdValue()
        {
            return WeightUnitId;
        }
        #endregion


        #region Business Rules

        private void AddCustomRules()
        {
            
        }

        /// <summary>
        /// Show must be present and is limited by POMaxLength to 10.
        /// </summary>
        private void AddCommonRules()
        {
            BusinessRules.AddRule(new Csla.Rules.CommonRules.Required(ShowProperty));
            BusinessRules.AddRule(new Library.BusinessRules.CommonRule.POMaxLength(ShowProperty, 10));
        }

        protected override void AddBusinessRules()
        {
            AddCommonRules();
            AddCustomRules();
        }

        #endregion


        #endregion

        #region Factory Methods


        #endregion

        #region Constructor


        /// <summary>
        /// RunLocal keeps creation on the client without a data portal round trip; the new child
        /// gets the next negative temporary id.
        /// </summary>
        [Csla.RunLocal]
        public static WeightUnit NewWeightUnit()
        {
            var item = new WeightUnit();
            item.CreateUniqueId();
            return item;
        }

        private WeightUnit()
        {
            // Prevent direct creation.
            MarkAsChild();
        }

        /// <summary>
        /// Uses the id the caller supplies instead of a temporary one.
        /// </summary>
        internal static WeightUnit NewWeightUnit(int quantityUnitId){
            return new WeightUnit(quantityUnitId);
        }
        internal static WeightUnit GetWeightUnit(Csla.Data.SafeDataReader dr)
        {
            return new WeightUnit(dr);
        }

        private WeightUnit(int quantityUnitId)
        {
            WeightUnitId = quantityUnitId;
            // Rules run at once; with Show still unset, the required rule on Show is broken from
            // the start.
            this.BusinessRules.CheckRules();
            MarkAsChild();
        }

        private WeightUnit(Csla.Data.SafeDataReader dr)
        {
            MarkAsChild();
            Fetch(dr);
        }

        #endregion

        #region Data Access

        #region Object Fetch

        /// <summary>
        /// MarkOld after loading makes the item count as existing and unchanged, and rules are then
        /// checked against the loaded values.
        /// </summary>
        private void Fetch(Csla.Data.SafeDataReader dr)
        {
            FetchObject(dr);
            MarkOld();
            this.BusinessRules.CheckRules();
        }

        private void FetchObject(Csla.Data.SafeDataReader dr)
        {
            // BypassPropertyChecks lets the values be set without running rule and authorization
            // checks for each property.
            using (BypassPropertyChecks)
            {

                WeightUnitId = dr.GetInt32(WeightUnitColumns.WeightUnitId.ToString());
                Show = dr.GetString(WeightUnitColumns.Show.ToString());
                Factor = dr.GetDouble(WeightUnitColumns.Factor.ToString());

                // The timestamp is read through the indexer and cast directly to a byte array.
                timestamp = (byte[])dr[WeightUnitColumns.TIMESTAMP.ToString()];
            }
        }
        #endregion

        #region Object Persist

        /// <summary>
        /// Items that are not dirty are skipped, so saving an unchanged list sends no inserts.
        /// </summary>
        internal void Insert(SqlConnection cn)
        {
            // if we're not dirty then don't update the database
            if (!this.IsDirty) return;

            ExecuteInsert(cn);
            // flag all object as unchanged
            MarkOld();
        }

        private void ExecuteInsert(SqlConnection cn)
        {
            // create sql command to call stored proc    
            using (SqlCommand cm = cn.CreateCommand())
            {
                SQLWeightUnit.CreateNew.PrepareSqlCommand(cm);
                AddInsertParameters(cm);
                cm.ExecuteNonQuery();
                // The output parameters replace the negative temporary id and the empty timestamp
                // with the values the database produced.
                timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString(CSLA_WeightUnit_InsertParameter.NewTimestamp)].Value;
                this.WeightUnitId = (int)cm.Parameters[SQLParams.CreateParamString(CSLA_WeightUnit_InsertParameter.NewWeightUnitId)].Value;
            }
        }
        /// <summary>
        /// The id and timestamp are added with their current values but flagged as output, and the
        /// new timestamp is typed as a SQL timestamp so the returned row version can be read back.
        /// </summary>
        private void AddInsertParameters(SqlCommand cm)
        {
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_WeightUnit_InsertParameter.Show), Show);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_WeightUnit_InsertParameter.Factor), Factor);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_WeightUnit_InsertParameter.NewWeightUnitId), WeightUnitId);
            cm.Parameters[SQLParams.CreateParamString(CSLA_WeightUnit_InsertParameter.NewWeightUnitId)].Direction = ParameterDirection.Output;
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_WeightUnit_InsertParameter.NewTimestamp), timestamp);
            cm.Parameters[SQLParams.CreateParamString(CSLA_WeightUnit_InsertParameter.NewTimestamp)].Direction = ParameterDirection.Output;
            cm.Parameters[SQLParams.CreateParamString(CSLA_WeightUnit_InsertParameter.NewTimestamp)].SqlType = SqlType.Timestamp;
        }

        /// <summary>
        /// Runs the update procedure only for dirty items, then clears the dirty state with
        /// MarkOld.
        /// </summary>
        internal void Update(SqlConnection cn)
        {
            // if we're not dirty then don't update the database
            if (!this.IsDirty) return;
            if (this.IsDirty) // if we're self-dirty then update the object information
            {
                ExecuteUpdate(cn);
                MarkOld();
            }
        }

        private void ExecuteUpdate(SqlConnection cn)
        {
            // create sql command to call stored proc
            using (SqlCommand cm = cn.CreateCommand())
            {
                SQLWeightUnit.Update.PrepareSqlCommand(cm);
                AddUpdateParameters(cm);
                cm.ExecuteNonQuery();
                timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString(CSLA_WeightUnit_UpdateParameter.NewTimestamp)].Value;
                // The update procedure also returns the id and a fresh timestamp, and both
                // overwrite the local values.
                this.WeightUnitId = (int)cm.Parameters[SQLParams.CreateParamString(CSLA_WeightUnit_UpdateParameter.NewWeightUnitId)].Value;
            }
        }

        /// <summary>
        /// The current timestamp goes in as an input next to the output slots, so the procedure
        /// receives the row version read earlier.
        /// </summary>
        private void AddUpdateParameters(SqlCommand cm)
        {
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_WeightUnit_UpdateParameter.WeightUnitId), WeightUnitId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_WeightUnit_UpdateParameter.Timestamp), timestamp);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_WeightUnit_UpdateParameter.Show), Show);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_WeightUnit_UpdateParameter.Factor), Factor);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_WeightUnit_UpdateParameter.NewWeightUnitId), WeightUnitId);
            cm.Parameters[SQLParams.CreateParamString(CSLA_WeightUnit_UpdateParameter.NewWeightUnitId)].Direction = ParameterDirection.Output;
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_WeightUnit_UpdateParameter.NewTimestamp), timestamp);
            cm.Parameters[SQLParams.CreateParamString(CSLA_WeightUnit_UpdateParameter.NewTimestamp)].Direction = ParameterDirection.Output;
            cm.Parameters[SQLParams.CreateParamString(CSLA_WeightUnit_UpdateParameter.NewTimestamp)].SqlType = SqlType.Timestamp;
        }


        /// <summary>
        /// Skips items that are clean or were never stored; after deleting, MarkNew makes the
        /// object count as unsaved again.
        /// </summary>
        internal void DeleteSelf(SqlConnection cn)
        {
            // if we're not dirty then don't update the database
            if (!this.IsDirty) return;
            // if we're new then don't update the database
            if (this.IsNew) return;

            ExecuteDelete(cn);
            this.MarkNew();
        }

        private void ExecuteDelete(SqlConnection cn)
        {
            // create sql command to call stored proc
            using (SqlCommand cm = cn.CreateCommand())
            {
                SQLWeightUnit.Delete.PrepareSqlCommand(cm);
                // The id parameter name is built from the column enum, while insert and update use
                // their own parameter enums.
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(WeightUnitColumns.WeightUnitId), WeightUnitId);
                cm.ExecuteNonQuery();
            }
        }
        #endregion

        #endregion

        #region DataPortal partial methods
        #endregion

        #region Nested WeightUnitFolderMethodes
        /// <summary>
        /// Public wrappers that let outside code set the new or old state directly, without a save.
        /// </summary>
        public void MakeOld()
        {
            this.MarkOld();
        }
        public void MakeNew()
        {
            this.MarkNew();
        }

        /// <summary>
        /// Internal wrapper so other library code can make an instance a child.
        /// </summary>
        internal void MakeChild()
        {
            MarkAsChild();
        }
        #endregion
    }
}
