/*
 * Duty is a CSLA child business object for one customs duty entry: a short show code, a
 * description, a duty number and three decimal tariff values, plus the database row timestamp. The
 * owning list builds it from a SafeDataReader row and persists it by calling Insert, Update or
 * DeleteSelf on a shared SqlConnection. Each of these returns early for a clean object and
 * switches the new/old state afterwards. New objects get negative temporary ids from a static
 * counter until the insert returns the real id. Duplicate detection is done by the list, which
 * pushes a flag into HasDuplicates; a private rule turns that flag into a translated error on
 * Show.
 */
#region

using System;
using System.Collections.Generic;
using Csla;
using Csla.Core;
using Csla.Data;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Module.Translator;
using Beldelin.PromotionalOffice.ServiceBus;

#endregion

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement {
    /// <summary>
    /// Serializable lets CSLA clone the object and move it through the data portal; ILinkedTable is
    /// served by GetId, Link, UnLink and SetAsNew.
    /// </summary>
    [Serializable]
    public class Duty : DisposableBusinessBase<Duty>, ILinkedTable {
        #region Members

        /// <summary>
        /// Not a database column: only the owning list writes this flag, and only NoDuplicatesRule
        /// reads it.
        /// </summary>
        private static readonly PropertyInfo<bool> HasDuplicatesProperty = RegisterProperty<bool>(p => p.HasDuplicates);

        /// <summary>
        /// The three tariff values are filled with LoadProperty during fetch instead of through
        /// their setters.
        /// </summary>
        internal static readonly PropertyInfo<decimal> CustomsTariffRateProperty =
            RegisterProperty<decimal>(p => p.CustomsTariffRate);

        internal static readonly PropertyInfo<decimal> MinimumCustomsTariffPriceProperty =
            RegisterProperty<decimal>(p => p.MinimumCustomsTariffPrice);

        internal static readonly PropertyInfo<decimal> MaximumCustomsTariffPriceProperty =
            RegisterProperty<decimal>(p => p.MaximumCustomsTariffPrice);

        private static readonly PropertyInfo<string> ShowProperty = RegisterProperty<string>(p => p.Show);
        private static readonly PropertyInfo<string> DescriptionProperty = RegisterProperty<string>(p => p.Description);
        private static readonly PropertyInfo<long> DutyIdProperty = RegisterProperty<long>(p => p.DutyId);
        private static readonly PropertyInfo<string> DutyNumberProperty = RegisterProperty<string>(p => p.DutyNumber);

        /// <summary>
        /// Row version kept outside the registered properties: sent to the update command as the
        /// expected version and replaced by the value each insert or update returns.
        /// </summary>
        private byte[] timestamp;

        #endregion

        #region Properties

        /// <summary>
        /// The setter uses LoadProperty, so the list's flag does not go through SetProperty; rules
        /// are then checked by hand because LoadProperty does not run them. The private getter is
        /// still reachable from the nested rule class.
        /// </summary>
        internal bool HasDuplicates {
            private get {
                return GetProperty(HasDuplicatesProperty);
            }
            set {
                LoadProperty(HasDuplicatesProperty, value);
                BusinessRules.CheckRules(HasDuplicatesProperty);
            }
        }

        public decimal CustomsTariffRate {
            get {
                return GetProperty(CustomsTariffRateProperty);
            }
            set {
                SetProperty(CustomsTariffRateProperty, value);
            }
        }

        public decimal MinimumCustomsTariffPrice {
            get {
                return GetProperty(MinimumCustomsTariffPriceProperty);
            }
            set {
                SetProperty(MinimumCustomsTariffPriceProperty, value);
            }
        }

        public decimal MaximumCustomsTariffPrice {
            get {
                return GetProperty(MaximumCustomsTariffPriceProperty);
            }
            set {
                SetProperty(MaximumCustomsTariffPriceProperty, value);
            }
        }

        public string Show {
            get { return GetProperty(ShowProperty); }
            set {
                SetProperty(ShowProperty, value);
            }
        }

        public string Description {
            get { return GetProperty(DescriptionProperty); }
            set {
                SetProperty(DescriptionProperty, value);
            }
        }

        /// <summary>
        /// Only written by CreateUniqueId, the fetch and the output parameters of insert and
        /// update.
        /// </summary>
        public long DutyId {
            get { return GetProperty(DutyIdProperty); }
            private set {
                SetProperty(DutyIdProperty, value);
            }
        }

        public string DutyNumber {
            get { return GetProperty(DutyNumberProperty); }
            set {
                SetProperty(DutyNumberProperty, value);
            }
        }

        #endregion

        #region Methods

        #region Create DB Queries

        /// <summary>
        /// Removes the link row between this duty and the parent's owner. Clean objects and
        /// never-saved objects are skipped; afterwards the object is marked new again.
        /// </summary>
        public void UnLink(SqlConnection cn, IPerson parent) {
            if (!IsDirty) {
                return;
            }
            if (IsNew) {
                return;
            }
            Helpers.PromoDBLinkHelper.Unlink(cn, SQLDuty.Unlink.CommandText, DutyId, parent.OwnerId,
                parent.PrimaryReferenceType);
            MarkNew();
        }

        /// <summary>
        /// Unlike UnLink this also runs for new objects. MarkOld afterwards clears the new and
        /// dirty state, so a repeated call returns at once until the object changes.
        /// </summary>
        public void Link(SqlConnection cn, IPerson parent) {
            if (!IsDirty) {
                return;
            }
            Helpers.PromoDBLinkHelper.Link(cn, SQLDuty.Link.CommandText, DutyId, parent.OwnerId,
                parent.PrimaryReferenceType);
            MarkOld();
        }

        public long GetId {
            get {
                return DutyId;
            }
        }

        public void SetAsNew() {
            MarkNew();
        }

        /// <summary>
        /// For example Show "EU" and DutyNumber "123" give "EU(123)".
        /// </summary>
        public string ShortShowString {
            get {
                return string.Format("{0}({1})", Show, DutyNumber);
            }
        }

        #region Rules

        /// <summary>
        /// All three strings are required, so a freshly created Duty starts out invalid until they
        /// are filled.
        /// </summary>
        private void AddCommonRules() {
            BusinessRules.AddRule(new Required(ShowProperty));
            BusinessRules.AddRule(new POMaxLength(ShowProperty, 10));
            BusinessRules.AddRule(new Required(DescriptionProperty));
            BusinessRules.AddRule(new POMaxLength(DescriptionProperty, 80));
            BusinessRules.AddRule(new Required(DutyNumberProperty));
            BusinessRules.AddRule(new POMaxLength(DutyNumberProperty, 20));
        }

        protected override void AddBusinessRules() {
            AddCommonRules();
            // Dependency re-runs Show's rules whenever HasDuplicates is checked, so the duplicate
            // error appears and clears on Show as the list flips the flag.
            BusinessRules.AddRule(new NoDuplicatesRule(ShowProperty));
            BusinessRules.AddRule(new Dependency(HasDuplicatesProperty, ShowProperty));
        }

        /// <summary>
        /// Checks only the precomputed flag; it never looks at the list itself, so it gives no
        /// error for a Duty outside a list.
        /// </summary>
        private class NoDuplicatesRule : BusinessRule {
            public NoDuplicatesRule(IPropertyInfo primaryProperty) : base(primaryProperty) {
                InputProperties = new List<IPropertyInfo>{ PrimaryProperty };
            }

            protected override void Execute(RuleContext context) {
                var target = context.Target as Duty;
                if (target == null) return;
                if (target.HasDuplicates) {
                    // The message text comes from the translator service in the CSLA rules
                    // context, looked up by key.
                    var msg = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>()
                        .GetLanguageString("DuplicateValuesNotAllowed");
                    context.AddErrorResult(PrimaryProperty, msg);
                }
            }
        }

        #endregion

        /// <summary>
        /// Marked as child so saving goes through the parent list; rules are checked at once so the
        /// Required errors show from the start.
        /// </summary>
        private Duty() {
            MarkAsChild();
            BusinessRules.CheckRules();
        }

        /// <summary>
        /// Works like the public NewDuty: a child object with the next temporary negative id.
        /// </summary>
        internal static Duty NewDuty(long articleGroupId) {
            var dty = new Duty();
            dty.CreateUniqueId();
            return dty;
        }

        internal static Duty GetDuty(SafeDataReader dr) {
            return new Duty(dr);
        }

        private Duty(long dutyId) {
            DutyId = dutyId;
            BusinessRules.CheckRules();
            MarkAsChild();
        }

        /// <summary>
        /// Marked as child before loading, then filled from the reader's current row.
        /// </summary>
        private Duty(SafeDataReader dr) {
            MarkAsChild();
            Fetch(dr);
        }

        /// <summary>
        /// MarkOld makes the loaded object count as existing and clean; the rules then run so
        /// stored values that break them show errors.
        /// </summary>
        private void Fetch(SafeDataReader dr) {
            FetchObject(dr);
            MarkOld();
            BusinessRules.CheckRules();
        }

        private void FetchObject(SafeDataReader dr) {
            // Setters run here without rule and authorization checks; any dirty state left behind
            // is cleared by the MarkOld that follows in Fetch.
            using(BypassPropertyChecks) {
                DutyId = dr.GetInt64(DutyColumns.DutyId.ToString());
                Show = dr.GetString(DutyColumns.Show.ToString());
                Description = dr.GetString(DutyColumns.Description.ToString());
                DutyNumber = dr.GetString(DutyColumns.DutyNumber.ToString());
                // Read by indexer and cast, so the column value must be a byte array.
                timestamp = (byte[]) dr[DutyColumns.TIMESTAMP.ToString()];
                // These columns are looked up by literal names rather than through DutyColumns.
                LoadProperty(CustomsTariffRateProperty, dr.GetDecimal("CustomsTariffRate"));
                LoadProperty(MinimumCustomsTariffPriceProperty, dr.GetDecimal("MinimumCustomsTariffPrice"));
                LoadProperty(MaximumCustomsTariffPriceProperty, dr.GetDecimal("MaximumCustomsTariffPrice"));
            }
        }

        /// <summary>
        /// After a successful insert MarkOld clears the new flag, so the next save of the list
        /// calls Update instead.
        /// </summary>
        internal void Insert(SqlConnection cn) {
            if (!IsDirty) {
                return;
            }
            ExecuteInsert(cn);
            MarkOld();
        }

        /// <summary>
        /// The output parameters bring back the database id, replacing the negative temporary id,
        /// and the new row version.
        /// </summary>
        private void ExecuteInsert(SqlConnection cn) {
            using(SqlCommand cm = cn.CreateCommand()) {
                SQLDuty.CreateNew.PrepareSqlCommand(cm);
                AddInsertParameters(cm);
                cm.ExecuteNonQuery();
                timestamp =
                    (byte[]) cm.Parameters[SQLParams.CreateParamString(CSLA_Duty_InsertParameter.NewTIMESTAMP)].Value;
                DutyId = (long) cm.Parameters[SQLParams.CreateParamString(CSLA_Duty_InsertParameter.NewDutyId)].Value;
            }
        }

        private void AddInsertParameters(SqlCommand cm) {
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Duty_InsertParameter.Show), Show);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Duty_InsertParameter.Description), Description);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Duty_InsertParameter.DutyNumber), DutyNumber);
            // Declared as output; the value passed here only gives the parameter its type.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Duty_InsertParameter.NewDutyId), DutyId);
            cm.Parameters[SQLParams.CreateParamString(CSLA_Duty_InsertParameter.NewDutyId)].Direction =
                System.Data.ParameterDirection.Output;
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Duty_InsertParameter.NewTIMESTAMP), timestamp);
            cm.Parameters[SQLParams.CreateParamString(CSLA_Duty_InsertParameter.NewTIMESTAMP)].Direction =
                System.Data.ParameterDirection.Output;
            // For a new object timestamp is still null, so the type is set explicitly instead of
            // being inferred from the value.
            cm.Parameters[SQLParams.CreateParamString(CSLA_Duty_InsertParameter.NewTIMESTAMP)].SqlType =
                SqlType.Timestamp;
            // Rate is sent as decimal(5,2), e.g. up to 999.99; the two prices as decimal(16,4),
            // e.g. 12.3456.
            var param = cm.Parameters.Add("@CustomsTariffRate", SqlType.Decimal);
            param.Value = ReadProperty(CustomsTariffRateProperty);
            param.Precision = 5;
            param.Scale = 2;
            param = cm.Parameters.Add("@MinimumCustomsTariffPrice", SqlType.Decimal);
            param.Value = ReadProperty(MinimumCustomsTariffPriceProperty);
            param.Precision = 16;
            param.Scale = 4;
            param = cm.Parameters.Add("@MaximumCustomsTariffPrice", SqlType.Decimal);
            param.Value = ReadProperty(MaximumCustomsTariffPriceProperty);
            param.Precision = 16;
            param.Scale = 4;
        }

        /// <summary>
        /// Returns for clean objects; after the update MarkOld clears the dirty state.
        /// </summary>
        internal void Update(SqlConnection cn) {
            if (!IsDirty) {
                return;
            }
            if (IsDirty) {
                ExecuteUpdate(cn);
                MarkOld();
            }
        }

        /// <summary>
        /// Sends the timestamp from the last fetch or save as the expected row version and reads
        /// back the new timestamp and id.
        /// </summary>
        private void ExecuteUpdate(SqlConnection cn) {
            using(SqlCommand cm = cn.CreateCommand()) {
                SQLDuty.Update.PrepareSqlCommand(cm);
                AddUpdateParameters(cm);
                cm.ExecuteNonQuery();
                timestamp =
                    (byte[]) cm.Parameters[SQLParams.CreateParamString(CSLA_Duty_UpdateParameter.NewTIMESTAMP)].Value;
                DutyId = (long) cm.Parameters[SQLParams.CreateParamString(CSLA_Duty_UpdateParameter.NewDutyId)].Value;
            }
        }

        private void AddUpdateParameters(SqlCommand cm) {
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Duty_UpdateParameter.DutyId), DutyId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Duty_UpdateParameter.TIMESTAMP), timestamp);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Duty_UpdateParameter.Show), Show);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Duty_UpdateParameter.Description), Description);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Duty_UpdateParameter.DutyNumber), DutyNumber);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Duty_UpdateParameter.NewDutyId), DutyId);
            cm.Parameters[SQLParams.CreateParamString(CSLA_Duty_UpdateParameter.NewDutyId)].Direction =
                System.Data.ParameterDirection.Output;
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Duty_UpdateParameter.NewTIMESTAMP), timestamp);
            cm.Parameters[SQLParams.CreateParamString(CSLA_Duty_UpdateParameter.NewTIMESTAMP)].Direction =
                System.Data.ParameterDirection.Output;
            cm.Parameters[SQLParams.CreateParamString(CSLA_Duty_UpdateParameter.NewTIMESTAMP)].SqlType =
                SqlType.Timestamp;
            var param = cm.Parameters.Add("@CustomsTariffRate", SqlType.Decimal);
            param.Value = ReadProperty(CustomsTariffRateProperty);
            param.Precision = 5;
            param.Scale = 2;
            param = cm.Parameters.Add("@MinimumCustomsTariffPrice", SqlType.Decimal);
            param.Value = ReadProperty(MinimumCustomsTariffPriceProperty);
            param.Precision = 16;
            param.Scale = 4;
            param = cm.Parameters.Add("@MaximumCustomsTariffPrice", SqlType.Decimal);
            param.Value = ReadProperty(MaximumCustomsTariffPriceProperty);
            param.Precision = 16;
            param.Scale = 4;
        }

        /// <summary>
        /// Objects never saved have nothing in the database and are skipped; after the delete the
        /// object is marked new.
        /// </summary>
        internal void DeleteSelf(SqlConnection cn) {
            if (!IsDirty) {
                return;
            }
            if (IsNew) {
                return;
            }
            ExecuteDelete(cn);
            MarkNew();
        }

        private void ExecuteDelete(SqlConnection cn) {
            using(SqlCommand cm = cn.CreateCommand()) {
                SQLDuty.Delete.PrepareSqlCommand(cm);
                // The parameter name is built from the DutyColumns enum rather than from a
                // delete-parameter enum.
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(DutyColumns.DutyId), DutyId);
                cm.ExecuteNonQuery();
            }
        }
        #endregion

        #endregion

        #region Factory Methods

        /// <summary>
        /// RunLocal makes the data portal create the object on the client without a server round
        /// trip.
        /// </summary>
        [RunLocal]
        public static Duty NewDuty() {
            var dty = new Duty();
            dty.CreateUniqueId();
            return dty;
        }

        /// <summary>
        /// One counter shared by all Duty instances in the process: the first new duty gets -1, the
        /// next -2, so temporary ids stay negative and distinct from each other.
        /// </summary>
        private static long _lastNewId = 0;

        private void CreateUniqueId() {
            _lastNewId--;
            DutyId = _lastNewId;
        }

        #endregion

        /// <summary>
        /// These three methods expose CSLA's protected state methods to callers such as link
        /// handling.
        /// </summary>
        public void MakeOld() {
            MarkOld();
        }

        public void MakeNew() {
            MarkNew();
        }

        internal void MakeChild() {
            MarkAsChild();
        }
    }
}
