/*
 * Represents one reminder date attached to an owner, held as a child row of ReminderList, and
 * saves itself through the reminder stored procedures. Items come from NewObject, which dates them
 * today, or from a reader row through GetObject and FetchObject. The parent list drives saving: it
 * calls ExecuteInsert for new items and ExecuteUpdate for the others, passing its connection and
 * itself so the item can send the owner's TargetId and TargetType. The private timestamp field
 * carries the database row version between fetch, insert, update and delete, and each save
 * replaces it with the value the procedure returns.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Csla;
using Csla.Serialization;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Module.Translator;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.Lists;
using Beldelin.PromotionalOffice.Library.Models.Criterias;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.InvoiceManagement.Queries;
using Csla.Rules;

namespace Beldelin.PromotionalOffice.Library.Models.InvoiceManagement
{
    [Serializable]
    public class ReminderItem : POBusinessBase<ReminderItem>
    {
        #region Events
        #endregion

        #region Consts
        #endregion

        #region Variables
        /// <summary>
        /// Row version last received from the database. FetchObject, PostInsert and PostUpdate fill
        /// it, and every update and delete sends it, so it must be refreshed after each save before
        /// the next one.
        /// </summary>
        private byte[] timestamp;
        #endregion

        #region Properties
        /// <summary>
        /// Backing property registered with CSLA, so setting it goes through SetProperty and its
        /// rule checks; CheckDateRuke is attached to it.
        /// </summary>
        public PODate ReminderDateInternal
        {
            get { return this.GetProperty(ReminderDateInternalProperty); }
            set { SetProperty(ReminderDateInternalProperty, value); }
        }
        static readonly PropertyInfo<PODate> ReminderDateInternalProperty = RegisterProperty<PODate>(p => p.ReminderDateInternal);

        /// <summary>
        /// DateTime view of ReminderDateInternal. Assigning a DateTime converts it to PODate, and
        /// CheckDateRuke reports an error when this getter returns DateTime.MinValue.
        /// </summary>
        public DateTime ReminderDate
        {
            get { return ReminderDateInternal.Date; }
            set { ReminderDateInternal = value; }
        }

        /// <summary>
        /// Insert and update dates are backed by SmartDate. NewObject sets both to today and
        /// FetchObject overwrites them from the InsertTime and UpdateTime columns; neither
        /// PrepareInsert nor PrepareUpdate sends them.
        /// </summary>
        public SmartDate InsertDateInternal
        {
            get { return GetProperty(InsertDateInternalProperty); }
            set { SetProperty(InsertDateInternalProperty, value); }
        }
        static readonly PropertyInfo<SmartDate> InsertDateInternalProperty = RegisterProperty<SmartDate>(p => p.InsertDateInternal);

        public DateTime InsertDate
        {
            get { return InsertDateInternal.Date; }
            set { InsertDateInternal = value; }
        }

        public SmartDate UpdateDateInternal
        {
            get { return GetProperty(UpdateDateInternalProperty); }
            set { SetProperty(UpdateDateInternalProperty, value); }
        }
        static readonly PropertyInfo<SmartDate> UpdateDateInternalProperty = RegisterProperty<SmartDate>(p => p.UpdateDateInternal);

        public DateTime UpdateDate
        {
            get { return UpdateDateInternal.Date; }
            set { UpdateDateInternal = value; }
        }
        #endregion

        #region Properties Helpers
        #endregion

        #region Rules
        #endregion

        #region Business Rules
        /// <summary>
        /// Registers the single custom rule, which CSLA runs when the reminder date is set and
        /// which flags a DateTime.MinValue date.
        /// </summary>
        protected override void AddCustomRules()
        {
            BusinessRules.AddRule(new CheckDateRuke(ReminderDateInternalProperty));
        }
        #endregion

        #region Object Authorization
        #endregion

        #region Factory Methods
        [RunLocal()]
        public static ReminderItem NewObject()
        {
            ReminderItem obj = new ReminderItem();
            // CreateUniqueId runs before the dates are set; the constructor has already given
            // ReminderDate today's date.
            obj.CreateUniqueId();
            // BypassPropertyChecks writes the dates without running authorization or business
            // rules, so preparing a fresh object does not trigger them.
            using (obj.BypassPropertyChecks)
            {
                obj.InsertDateInternal = DateTime.Today;
                obj.UpdateDateInternal = DateTime.Today;
            }
            return obj;
        }

        internal static ReminderItem GetObject(SafeDataReader dr)
        {
            return new ReminderItem(dr);
        }

        /// <summary>
        /// Marks every instance as a child, so it is saved through its parent list rather than on
        /// its own. ReminderDate starts at today, so a new row passes CheckDateRuke.
        /// </summary>
        protected ReminderItem() 
        { 
            //Prevent direct creation and to show that child is in use
            this.MarkAsChild();
            this.ReminderDateInternal = new PODate(DateTime.Today);
        }
        /// <summary>
        /// The reader constructor also marks the item as a child. The today default from the
        /// parameterless constructor is not applied here, because the date comes from the row.
        /// </summary>
        protected ReminderItem(SafeDataReader dr) : base(dr)
        {
            this.MarkAsChild();
        }
        /// <summary>
        /// Maps one reader row onto the item: PrimaryId, the three dates and the row version all
        /// come from the current row. The caller must already have advanced the reader with Read.
        /// </summary>
        protected override void FetchObject(SafeDataReader dr)
        {
            using (BypassPropertyChecks)
            {
                this.PrimaryId = dr.GetInt64(ReminderColumns.ReminderId.ToString());
                this.InsertDateInternal = dr.GetSmartDate(ReminderColumns.InsertTime.ToString());
                this.UpdateDateInternal = dr.GetSmartDate(ReminderColumns.UpdateTime.ToString());
                this.ReminderDateInternal = dr.GetPODate(ReminderColumns.ReminderTime.ToString());
                this.timestamp = (byte[])dr[ArticleMinimumAmountColumns.TIMESTAMP.ToString()];
            }
        }
        #endregion

        #region Insert

        /// <summary>
        /// Runs the insert on the caller's connection in three steps: PrepareInsert builds the
        /// parameters, the procedure runs, and PostInsert reads back the new id and row version.
        /// The parent supplies the owner keys, so the list's TargetId and TargetType must be set
        /// before saving.
        /// </summary>
        internal void ExecuteInsert(Devart.Data.SqlServer.SqlConnection cn, ReminderList parent)
        {
            using (var cm = cn.CreateCommand())
            {
                PrepareInsert(cm, parent);
                cm.ExecuteNonQuery();
                PostInsert(cn, cm, parent);
            }
        }

        protected void PrepareInsert(Devart.Data.SqlServer.SqlCommand cm, ReminderList parent)
        {
            SQLReminder.CreateNew.PrepareSqlCommand(cm);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Reminder_InsertParameter.TargetId), parent.TargetId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Reminder_InsertParameter.PrimaryReferenceTypeId), (int)parent.TargetType);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Reminder_InsertParameter.ReminderTime), this.ReminderDateInternal.DBValue);
            // ReminderId and Timestamp are output parameters. The values passed in only seed them;
            // PostInsert reads what the procedure writes back.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Reminder_InsertParameter.ReminderId), this.PrimaryId).Direction = System.Data.ParameterDirection.Output;
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Reminder_InsertParameter.Timestamp), this.timestamp).Direction = System.Data.ParameterDirection.Output;
            // The row version parameter is typed explicitly as a timestamp rather than having its
            // type inferred from the byte-array value.
            cm.Parameters[SQLParams.CreateParamString(CSLA_Reminder_InsertParameter.Timestamp)].SqlType = Devart.Data.SqlServer.SqlType.Timestamp;
        }

        protected void PostInsert(Devart.Data.SqlServer.SqlConnection con, Devart.Data.SqlServer.SqlCommand cm, ReminderList parent)
        {
            this.timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString(CSLA_Reminder_InsertParameter.Timestamp)].Value;
            this.PrimaryId = (long)cm.Parameters[SQLParams.CreateParamString(CSLA_Reminder_InsertParameter.ReminderId)].Value;
            // MarkOld clears the new state, so the next DataPortal_Update of the list calls
            // ExecuteUpdate for this item instead of inserting it again.
            this.MarkOld();
        }

        #endregion

        #region Update

        /// <summary>
        /// Follows the same three-step pattern as ExecuteInsert, but afterwards only the row
        /// version changes, because the id is already known.
        /// </summary>
        internal void ExecuteUpdate(Devart.Data.SqlServer.SqlConnection cn, ReminderList parent)
        {
            using (var cm = cn.CreateCommand())
            {
                PrepareUpdate(cm, parent);
                cm.ExecuteNonQuery();
                PostUpdate(cm, parent);
            }
        }

        private void PrepareUpdate(Devart.Data.SqlServer.SqlCommand cm, ReminderList parent)
        {
            SQLReminder.Update.PrepareSqlCommand(cm);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Reminder_UpdateParameter.ReminderId), PrimaryId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Reminder_UpdateParameter.TargetId), parent.TargetId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Reminder_UpdateParameter.PrimaryReferenceTypeId), (int)parent.TargetType);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Reminder_UpdateParameter.ReminderTime), this.ReminderDateInternal.DBValue);
            // Timestamp carries the row version the item last saw, and NewTimestamp returns the
            // row version after the update. PostUpdate stores the new value, so a second save
            // without refetching sends the current one.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Reminder_UpdateParameter.Timestamp), this.timestamp);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Reminder_UpdateParameter.NewTimestamp), this.timestamp).Direction = System.Data.ParameterDirection.Output;
            cm.Parameters[SQLParams.CreateParamString(CSLA_Reminder_UpdateParameter.NewTimestamp)].SqlType = Devart.Data.SqlServer.SqlType.Timestamp;
        }

        private void PostUpdate(Devart.Data.SqlServer.SqlCommand cm, ReminderList parent)
        {
            this.timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString(CSLA_Reminder_UpdateParameter.NewTimestamp)].Value;
        }
        #endregion

        #region Delete

        /// <summary>
        /// CSLA identifies this item by PrimaryId, so its identity changes once PostInsert stores
        /// the id the database generated.
        /// </summary>
        protected override object GetIdValue()
        {
            return this.PrimaryId;
        }

        /// <summary>
        /// The delete parameters come from the item's own id and its last row version.
        /// </summary>
        protected override void PrepareDelete(Devart.Data.SqlServer.SqlCommand cm, GetByIdCriteria criteria)
        {
            SQLReminder.Delete.PrepareSqlCommand(cm);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Reminder_DeleteParameter.ReminderId), this.PrimaryId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Reminder_DeleteParameter.Timestamp), this.timestamp);
        }
        #endregion

        /// <summary>
        /// Rule bound to ReminderDateInternal. It turns a DateTime.MinValue reminder date into an
        /// error on that property, with a translated message asking the user to set a date or
        /// delete the row.
        /// </summary>
        private class CheckDateRuke : BusinessRule
        {
            public CheckDateRuke(Csla.Core.IPropertyInfo primaryProperty) : base(primaryProperty)
            {
                this.InputProperties = new List<Csla.Core.IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                // Returns without a result when the rule runs against anything other than a
                // ReminderItem.
                ReminderItem target = context.Target as ReminderItem;
                if (target == null)
                {
                    return;
                }
                if (target.ReminderDate == DateTime.MinValue)
                {
                    // The text is looked up through the translator service registered in
                    // DefaultBusinessRulesContext, so that service must be available whenever the
                    // rule fires.
                    string message = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("PleaseSetDateOrDeleteRow");
                    context.AddErrorResult(PrimaryProperty, message);
                }
            }
        }
    }
}
