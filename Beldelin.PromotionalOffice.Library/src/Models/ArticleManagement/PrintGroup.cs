/*
 * A print group is a CSLA child business object with a short Show code and a Description, keyed by
 * PrintGroupId and versioned by a row timestamp. It is either created new with a temporary
 * negative id or loaded from a reader row. The owning list then calls Insert, Update or DeleteSelf
 * on a shared open connection. These run prepared commands and read the real id and the new
 * timestamp back from output parameters. Validation requires both texts, limits their length, and
 * adds a duplicate error on Show while the list sets HasDuplicates.
 */
using Csla;
using Csla.Core;
using Csla.Data;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Csla.Security;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Module.Translator;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq.Expressions;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement {
    [Serializable]
    public class PrintGroup : DisposableBusinessBase<PrintGroup>, ILinkedTable {
        #region Properties and Business Methods

        /// <summary>
        /// The owning list sets this flag. The setter uses LoadProperty, so the object does not
        /// become dirty, and then reruns the rules. Through the Dependency rule this also reruns
        /// Show's rules, so NoDuplicatesRule adds or clears its error on Show. The getter is
        /// private, so only code inside this class reads the flag.
        /// </summary>
        private static readonly PropertyInfo<bool> HasDuplicatesProperty = RegisterProperty<bool>(p => p.HasDuplicates);
        internal bool HasDuplicates {
            private get { return GetProperty(HasDuplicatesProperty); }
            set {
                LoadProperty(HasDuplicatesProperty, value);
                BusinessRules.CheckRules(HasDuplicatesProperty);
            }
        }

        private static readonly PropertyInfo<string> ShowProperty = RegisterProperty<string>(p => p.Show);
        public string Show {
            get { return GetProperty(ShowProperty); }
            set {
                SetProperty(ShowProperty, value);
            }
        }

        private static readonly PropertyInfo<string> DescriptionProperty = RegisterProperty<string>(p => p.Description);
        public string Description {
            get { return GetProperty(DescriptionProperty); }
            set {
                SetProperty(DescriptionProperty, value);
            }
        }

        private static readonly PropertyInfo<long> PrintGroupIdProperty = RegisterProperty<long>(p => p.PrintGroupId);
        public long PrintGroupId {
            get { return GetProperty(PrintGroupIdProperty); }
            private set {
                SetProperty(PrintGroupIdProperty, value);
            }
        }

        /// <summary>
        /// Row version. It is read on fetch, filled from the insert's output, sent with each update
        /// and then replaced by the value the update returns.
        /// </summary>
        private byte[] timestamp;

        /// <summary>
        /// Static, so one counter is shared by every instance in the process. Each call lowers it
        /// by one, so new objects get -1, -2, -3 and so on, which keeps unsaved objects apart until
        /// an insert replaces the value with the id from the database.
        /// </summary>
        private static long _lastNewId = 0;
        private void CreateUniqueId() {
            _lastNewId--;
            PrintGroupId = _lastNewId;
        }
        #endregion

        #region Link & Unlink
        public void UnLink(SqlConnection cn, IPerson parent) {
            throw new NotImplementedException();
        }

        public void Link(SqlConnection cn, IPerson parent) {
            throw new NotImplementedException();
        }

        public long GetId {
            get { return PrintGroupId; }
        }

        /// <summary>
        /// Marks the object as new so that the next save through the list inserts it.
        /// </summary>
        public void SetAsNew() {
            base.MarkNew();
        }

        public string ShortShowString {
            get { return this.Show; }
        }
        #endregion

        #region Diag

        /// <summary>
        /// Gives CSLA PrintGroupId as the object's identity value.
        /// </summary>
        protected override object GetIdValue() {
            return PrintGroupId;
        }

        #endregion

        #region Rules

        /// <summary>
        /// Show must be present and at most 10 characters; Description must be present and at most
        /// 80 characters.
        /// </summary>
        private void AddCommonRules() {
            BusinessRules.AddRule(new Required(ShowProperty));
            BusinessRules.AddRule(new POMaxLength(ShowProperty, 10));
            BusinessRules.AddRule(new Required(DescriptionProperty));
            BusinessRules.AddRule(new POMaxLength(DescriptionProperty, 80));
        }

        /// <summary>
        /// The Dependency rule makes a change to HasDuplicates rerun the rules on Show, where the
        /// duplicate error is shown.
        /// </summary>
        protected override void AddBusinessRules() {
            AddCommonRules();
            BusinessRules.AddRule(new NoDuplicatesRule(ShowProperty));
            BusinessRules.AddRule(new Dependency(HasDuplicatesProperty, ShowProperty));
        }

        /// <summary>
        /// Adds an error only while HasDuplicates is true. The message text comes from the
        /// translator service for the key "DuplicateValuesNotAllowed". A target that is not a
        /// PrintGroup gets no result.
        /// </summary>
        private class NoDuplicatesRule : BusinessRule {
            public NoDuplicatesRule(IPropertyInfo primaryProperty) : base(primaryProperty) {
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context) {
                var printGroup = context.Target as PrintGroup;
                if (printGroup == null) return;
                if (printGroup.HasDuplicates) {
                    ITranslatorModule translator = DefaultBusinessRulesContext.Current.GetService<Beldelin.PromotionalOffice.Module.Translator.ITranslatorModule>();
                    String translatedErrorMessage = translator.GetLanguageString("DuplicateValuesNotAllowed");
                    context.AddErrorResult(PrimaryProperty, translatedErrorMessage);
                }
            }
        }
        #endregion

        #region Constructor and Factories

        /// <summary>
        /// Used by the parameterless NewPrintGroup. Marking the object as a child means it is saved
        /// through its parent list rather than on its own.
        /// </summary>
        private PrintGroup() {
            MarkAsChild();
        }

        /// <summary>
        /// Unlike the parameterless factory, this one uses the given id and checks all rules at
        /// once, so empty Show and Description values show their Required errors straight away.
        /// </summary>
        internal static PrintGroup NewPrintGroup(Int64 PrintGroupId) {
            return new PrintGroup(PrintGroupId);
        }

        internal static PrintGroup GetPrintGroup(SafeDataReader dr) {
            return new PrintGroup(dr);
        }

        private PrintGroup(Int64 printGroupId) {
            PrintGroupId = printGroupId;
            BusinessRules.CheckRules();
            MarkAsChild();
        }

        private PrintGroup(SafeDataReader dr) {
            MarkAsChild();
            Fetch(dr);
        }
        #endregion

        #region SQL

        /// <summary>
        /// MarkOld makes the loaded object neither new nor dirty, so the next save updates it only
        /// after a change. Rules are checked last so that loaded values are validated against the
        /// full object.
        /// </summary>
        private void Fetch(SafeDataReader dr) {
            FetchObject(dr);
            MarkOld();
            BusinessRules.CheckRules();
        }

        /// <summary>
        /// Inside BypassPropertyChecks the setters assign without running rules or marking the
        /// object dirty. Fetch checks the rules once afterwards.
        /// </summary>
        private void FetchObject(SafeDataReader dr) {
            using (BypassPropertyChecks) {
                PrintGroupId = dr.GetInt64(PrintGroupColumns.PrintGroupId.ToString());
                Show = dr.GetString(PrintGroupColumns.Show.ToString());
                Description = dr.GetString(PrintGroupColumns.Description.ToString());
                timestamp = (Byte[])dr[PrintGroupColumns.TIMESTAMP.ToString()];
            }
        }

        /// <summary>
        /// New objects count as dirty, so a fresh object is inserted. MarkOld afterwards sends
        /// later saves through Update.
        /// </summary>
        internal void Insert(SqlConnection cn) {
            if (!IsDirty) return;
            ExecuteInsert(cn);
            MarkOld();
        }

        /// <summary>
        /// Once the command has run, the output parameters give the timestamp and the database id.
        /// The id replaces the temporary negative one.
        /// </summary>
        private void ExecuteInsert(SqlConnection cn) {
            using (var cm = cn.CreateCommand()) {
                SQLPrintGroup.CreateNew.PrepareSqlCommand(cm);
                AddInsertParameters(cm);
                cm.ExecuteNonQuery();
                this.timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString(CSLA_PrintGroup_CreateNewParameter.Timestamp)].Value;
                this.PrintGroupId = (Int64)cm.Parameters[SQLParams.CreateParamString(CSLA_PrintGroup_CreateNewParameter.PrintGroupId)].Value;
            }
        }

        /// <summary>
        /// PrintGroupId is added with its current value but switched to Output, so the value the
        /// command sets comes back. The timestamp parameter is typed explicitly as Timestamp so
        /// that its byte array output maps correctly.
        /// </summary>
        private void AddInsertParameters(SqlCommand cm) {
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_PrintGroup_CreateNewParameter.Description), Description);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_PrintGroup_CreateNewParameter.Show), Show);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_PrintGroup_CreateNewParameter.PrintGroupId), PrintGroupId);
            cm.Parameters[SQLParams.CreateParamString(CSLA_PrintGroup_CreateNewParameter.PrintGroupId)].Direction = ParameterDirection.Output;
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_PrintGroup_CreateNewParameter.Timestamp), timestamp);
            cm.Parameters[SQLParams.CreateParamString(CSLA_PrintGroup_CreateNewParameter.Timestamp)].Direction = ParameterDirection.Output;
            cm.Parameters[SQLParams.CreateParamString(CSLA_PrintGroup_CreateNewParameter.Timestamp)].SqlType = Devart.Data.SqlServer.SqlType.Timestamp;
        }

        internal void Update(SqlConnection cn) {
            if (!IsDirty) return;
            if (IsDirty) {
                ExecuteUpdate(cn);
                MarkOld();
            }
        }

        /// <summary>
        /// The returned timestamp replaces the old one, so the next update sends the current row
        /// version.
        /// </summary>
        private void ExecuteUpdate(SqlConnection cn) {
            using (var cm = cn.CreateCommand()) {
                SQLPrintGroup.Update.PrepareSqlCommand(cm);
                AddUpdateParameters(cm);
                cm.ExecuteNonQuery();
                timestamp = (Byte[])cm.Parameters[SQLParams.CreateParamString(CSLA_PrintGroup_UpdateParameter.NewTimestamp)].Value;
            }
        }

        /// <summary>
        /// The current timestamp goes in as the version being changed. NewTimestamp starts with the
        /// same bytes but is an output that ExecuteUpdate reads back afterwards.
        /// </summary>
        private void AddUpdateParameters(SqlCommand cm) {
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_PrintGroup_UpdateParameter.PrintGroupId), PrintGroupId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_PrintGroup_UpdateParameter.Timestamp), timestamp);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_PrintGroup_UpdateParameter.Description), Description);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_PrintGroup_UpdateParameter.Show), Show);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_PrintGroup_UpdateParameter.NewTimestamp), timestamp);
            cm.Parameters[SQLParams.CreateParamString(CSLA_PrintGroup_UpdateParameter.NewTimestamp)].Direction = ParameterDirection.Output;
            cm.Parameters[SQLParams.CreateParamString(CSLA_PrintGroup_UpdateParameter.NewTimestamp)].SqlType = Devart.Data.SqlServer.SqlType.Timestamp;
        }

        /// <summary>
        /// An object that was never inserted has no row, so it is skipped. MarkNew afterwards marks
        /// it as not stored, so saving the same object again would insert it.
        /// </summary>
        internal void DeleteSelf(SqlConnection cn) {
            if (!IsDirty) return;
            if (IsNew) return;
            ExecuteDelete(cn);
            base.MarkNew();
        }

        private void ExecuteDelete(SqlConnection cn) {
            using (var cm = cn.CreateCommand()) {
                SQLPrintGroup.Delete.PrepareSqlCommand(cm);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(PrintGroupColumns.PrintGroupId), PrintGroupId);
                cm.ExecuteNonQuery();
            }
        }
        #endregion

        #region Factory Methods

        /// <summary>
        /// Creates a child with the next temporary negative id; unlike the overload that takes an
        /// id, it does not check rules here.
        /// </summary>
        [RunLocal]
        public static PrintGroup NewPrintGroup() {
            var returnValue = new PrintGroup();
            returnValue.CreateUniqueId();
            return returnValue;
        }

        /// <summary>
        /// These expose CSLA's protected state changes to callers outside the class.
        /// </summary>
        public void MakeOld() {
            base.MarkOld();
        }

        public void MakeNew() {
            base.MarkNew();
        }

        internal void MakeChild() {
            base.MarkAsChild();
        }
        #endregion
    }
}
