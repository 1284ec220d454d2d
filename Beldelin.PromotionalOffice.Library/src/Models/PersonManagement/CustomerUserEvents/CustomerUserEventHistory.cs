/*
 * Read-only child object for one entry in a customer's event history, filled from a row of the
 * history view. Every registered property has a private setter, and in this class only FetchObject
 * assigns them, inside BypassPropertyChecks. Agent and user names are kept in plain fields and
 * joined on demand into full names. Instances come from two internal factories: GetObject for a
 * reader on a row and NewObject for an empty entry.
 */
using System;
using Csla;
using Csla.Core;
using Csla.Data;
using Csla.Rules;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Commands.PersonManagement;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement.CustomerUserEvents
{
    [Serializable]
    public class CustomerUserEventHistory : POChildBase<CustomerUserEventHistory>
    {
        #region Static proerties
        /// <summary>
        /// Registered properties hold the row values; the name fields further down are plain fields
        /// outside this registration.
        /// </summary>
        private static readonly PropertyInfo<long> CustomerUserEventIdProperty =
            RegisterProperty<long>(p => p.CustomerUserEventId);

        private static readonly PropertyInfo<long> CustomerIdProperty =
            RegisterProperty<long>(p => p.CustomerId);

        private static readonly PropertyInfo<long> UserIdProperty =
            RegisterProperty<long>(p => p.UserId);

        private static readonly PropertyInfo<long> AgentIdProperty =
            RegisterProperty<long>(p => p.AgentId);

        private static readonly PropertyInfo<string> NotizProperty =
            RegisterProperty<string>(p => p.Notiz);

        private static readonly PropertyInfo<string> CustomerUserEventNameBackupProperty =
            RegisterProperty<string>(p => p.CustomerUserEventNameBackup);

        private static readonly PropertyInfo<string> CustomerUserEventDescriptionBackupProperty =
            RegisterProperty<string>(p => p.CustomerUserEventDescriptionBackup);

        private static readonly PropertyInfo<SmartDate> InsertDateProperty =
            RegisterProperty<SmartDate>(p => p.InsertDate);

        /// <summary>
        /// SollEndDate uses the application's PODate type, unlike InsertDate and EndDate, which are
        /// CSLA SmartDate values.
        /// </summary>
        private static readonly PropertyInfo<PromotionalOffice.Common.PODate> SollEndDateProperty =
            RegisterProperty<PromotionalOffice.Common.PODate>(p => p.SollEndDate);

        private static readonly PropertyInfo<SmartDate> EndDateProperty =
            RegisterProperty<SmartDate>(p => p.EndDate);

        private static readonly PropertyInfo<int> SortNumberProperty =
            RegisterProperty<int>(p => p.SortNumber);
        #endregion

        #region properties
        public long CustomerUserEventId
        {
            get { return GetProperty(CustomerUserEventIdProperty); }
            private set { SetProperty(CustomerUserEventIdProperty, value); }
        }

        public long CustomerId
        {
            get { return GetProperty(CustomerIdProperty); }
            private set { SetProperty(CustomerIdProperty, value); }
        }

        public long UserId
        {
            get { return GetProperty(UserIdProperty); }
            private set { SetProperty(UserIdProperty, value); }
        }

        public long AgentId
        {
            get { return GetProperty(AgentIdProperty); }
            private set { SetProperty(AgentIdProperty, value); }
        }

        public string Notiz
        {
            get { return GetProperty(NotizProperty); }
            private set { SetProperty(NotizProperty, value); }
        }

        public string CustomerUserEventNameBackup
        {
            get { return GetProperty(CustomerUserEventNameBackupProperty); }
            private set { SetProperty(CustomerUserEventNameBackupProperty, value); }
        }

        public string CustomerUserEventDescriptionBackup
        {
            get { return GetProperty(CustomerUserEventDescriptionBackupProperty); }
            private set { SetProperty(CustomerUserEventDescriptionBackupProperty, value); }
        }

        public SmartDate InsertDate
        {
            get { return GetProperty(InsertDateProperty); }
            private set { SetProperty(InsertDateProperty, value); }
        }

        public PromotionalOffice.Common.PODate SollEndDate
        {
            get { return GetProperty(SollEndDateProperty); }
            private set { SetProperty(SollEndDateProperty, value); }
        }

        public SmartDate EndDate
        {
            get { return GetProperty(EndDateProperty); }
            private set { SetProperty(EndDateProperty, value); }
        }

        public int SortNumber
        {
            get { return GetProperty(SortNumberProperty); }
            private set { SetProperty(SortNumberProperty, value); }
        }

        /// <summary>
        /// Mirrors IsNew: the event may be changed only while the entry is still new.
        /// </summary>
        public bool CanChangeCustomerUserEvent
        {
            get { return IsNew; }
        }

        /// <summary>
        /// Empty defaults mean an unfetched entry builds its full names from two empty strings.
        /// </summary>
        private string agentFirstName = string.Empty;

        private string agentLastName = string.Empty;

        /// <summary>
        /// StringHelper combines the first and last name fields filled in FetchObject.
        /// </summary>
        public string AgentFullName
        {
            get { return StringHelper.CreateFullNameWithoutComma(agentFirstName, agentLastName); }
        }

        private string userFirstName = string.Empty;

        private string userLastName = string.Empty;

        public string UserFullName
        {
            get { return StringHelper.CreateFullNameWithoutComma(userFirstName, userLastName); }
        }
        #endregion

        #region constructors
        /// <summary>
        /// Protected so instances are created through the factories below.
        /// </summary>
        protected CustomerUserEventHistory()
        {
        }

        /// <summary>
        /// The reader goes to the base constructor; FetchObject below is the override that maps its
        /// columns.
        /// </summary>
        protected CustomerUserEventHistory(SafeDataReader dr) : base(dr)
        {
        }
        #endregion

        #region foreign properties
        /// <summary>
        /// Property checks are bypassed so the private setters can load values without running
        /// authorization or business rules.
        /// </summary>
        protected override void FetchObject(SafeDataReader dr)
        {
            using (BypassPropertyChecks)
            {
                // PrimaryId comes from the base class and is taken from the history row's own id
                // column, not from CustomerUserEventId.
                PrimaryId = dr.GetInt64(TableEnums.CustomerUserEventHistoryViewColumns.CustomerUserEventHistoryId.ToString());
                AgentId = dr.GetInt64(TableEnums.CustomerUserEventHistoryViewColumns.AgentId.ToString());
                // The view supplies name backups, which go into plain fields rather than
                // registered properties.
                agentFirstName = dr.GetString(TableEnums.CustomerUserEventHistoryViewColumns.AgentNameBackup.ToString());
                agentLastName = dr.GetString(TableEnums.CustomerUserEventHistoryViewColumns.AgentLastNameBackup.ToString());
                CustomerId = dr.GetInt64(TableEnums.CustomerUserEventHistoryViewColumns.CustomerId.ToString());
                CustomerUserEventDescriptionBackup = dr.GetString(TableEnums.CustomerUserEventHistoryViewColumns.CustomerUserEventDescriptionBackup.ToString());
                CustomerUserEventId = dr.GetInt64(TableEnums.CustomerUserEventHistoryViewColumns.CustomerUserEventId.ToString());
                CustomerUserEventNameBackup = dr.GetString(TableEnums.CustomerUserEventHistoryViewColumns.CustomerUserEventNameBackup.ToString());
                EndDate = dr.GetSmartDate(TableEnums.CustomerUserEventHistoryViewColumns.EndDate.ToString());
                InsertDate = dr.GetSmartDate(TableEnums.CustomerUserEventHistoryViewColumns.InsertDate.ToString());
                Notiz = dr.GetString(TableEnums.CustomerUserEventHistoryViewColumns.Notiz.ToString());
                // Read with the GetPODate reader extension rather than GetSmartDate, matching the
                // property's PODate type.
                SollEndDate = dr.GetPODate(TableEnums.CustomerUserEventHistoryViewColumns.SollEndDate.ToString());
                // This is the only Int32 column; every id is read as Int64.
                SortNumber = dr.GetInt32(TableEnums.CustomerUserEventHistoryViewColumns.Sortnumber.ToString());
                UserId = dr.GetInt64(TableEnums.CustomerUserEventHistoryViewColumns.UserId.ToString());
                userFirstName = dr.GetString(TableEnums.CustomerUserEventHistoryViewColumns.UserNameBackup.ToString());
                userLastName = dr.GetString(TableEnums.CustomerUserEventHistoryViewColumns.UserLastNameBackup.ToString());
            }
        }
        #endregion

        #region Factory Methods
        /// <summary>
        /// Returns an entry with all registered properties at their defaults and empty name fields,
        /// without touching the database.
        /// </summary>
        internal static CustomerUserEventHistory NewObject()
        {
            return new CustomerUserEventHistory();
        }

        /// <summary>
        /// Passes the reader on as it is; this factory does not move it to another row.
        /// </summary>
        internal static CustomerUserEventHistory GetObject(SafeDataReader dr)
        {
            return new CustomerUserEventHistory(dr);
        }
        #endregion
    }
}
