/*
 * Represents one contact detail (its value, type, main and temporary flags) as an editable CSLA
 * child object and moves it to and from SQL Server. New objects get a negative temporary id from a
 * shared counter. Insert and update read the real id and a row timestamp back from output
 * parameters. Rows arrive either from a parent's reader, through GetContactDetail(dr) and
 * FetchObject, or from the ContactDetail_GetById procedure, whose column order differs. A rule on
 * Value rewrites a leading "00" as "+" for fax, phone and mobile entries.
 */
using Csla;
using Csla.Rules;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Properties;
using Beldelin.PromotionalOffice.Library.TableEnums;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable()]
    public class ContactDetail : BusinessBase<ContactDetail>
    {
        /// <summary>
        /// Shared by all instances in the process. Each constructor call decrements it, so new
        /// objects get -1, -2, -3 and so on, and these ids stay distinct until an insert replaces
        /// them.
        /// </summary>
        [NonSerialized()]
        private static long _lastNewId;

        #region Properties

        public static PropertyInfo<long> ContactDetailIdProperty = RegisterProperty<long>(p => p.ContactDetailId);
        public long ContactDetailId
        {
            get
            {
                return GetProperty(ContactDetailIdProperty);
            }
            set
            {
                SetProperty(ContactDetailIdProperty, value);
            }
        }

        public static PropertyInfo<string> ValueProperty = RegisterProperty<string>(p => p.Value);
        /// <summary>
        /// The Value of the contact detail
        /// </summary>
        public string Value
        {
            get
            {
                return GetProperty(ValueProperty);
            }
            set
            {
                SetProperty(ValueProperty, value);
            }
        }

        public static PropertyInfo<bool> IsMainProperty = RegisterProperty<bool>(p => p.IsMain);
        public bool IsMain
        {
            get
            {
                return GetProperty(IsMainProperty);
            }
            set
            {
                SetProperty(IsMainProperty, value);
            }
        }

        public static PropertyInfo<ContactDetailType> ContactDetailTypProperty = RegisterProperty<ContactDetailType>(p => p.ContactDetailTyp);
        public ContactDetailType ContactDetailTyp
        {
            get
            {
                return GetProperty(ContactDetailTypProperty);
            }
            set
            {
                SetProperty(ContactDetailTypProperty, value);
            }
        }

        public static PropertyInfo<bool> IsTempProperty = RegisterProperty<bool>(p => p.IsTemp);
        public bool IsTemp
        {
            get
            {
                return GetProperty(IsTempProperty);
            }
            set
            {
                SetProperty(IsTempProperty, value);
            }
        }

        public static PropertyInfo<int> PrimaryReferenceTypeIdProperty = RegisterProperty<int>(p => p.PrimaryReferenceTypeId);
        public int PrimaryReferenceTypeId
        {
            get
            {
                return GetProperty(PrimaryReferenceTypeIdProperty);
            }
            set
            {
                SetProperty(PrimaryReferenceTypeIdProperty, value);
            }
        }

        /// <summary>
        /// Row version that is read on fetch and returned by insert and update; it is private, so
        /// only this class's data access code sets it.
        /// </summary>
        public static PropertyInfo<byte[]> TimestampProperty = RegisterProperty<byte[]>(p => p.Timestamp);
        private byte[] Timestamp
        {
            get
            {
                return GetProperty(TimestampProperty);
            }
            set
            {
                SetProperty(TimestampProperty, value);
            }
        }
        #endregion

        #region Factory Methodes

        /// <summary>
        /// Internal factory for parents that hands the type itself to the data portal as the create
        /// criteria.
        /// </summary>
        internal static ContactDetail NewContactDetail(ContactDetailType type)
        {
            return DataPortal.CreateChild<ContactDetail>(type);
        }

        /// <summary>
        /// Root fetch by id. DataPortal_Fetch throws DataNotFoundException when the procedure
        /// returns no row, and the portal wraps it; only that case becomes null, and every other
        /// failure is rethrown with its stack intact.
        /// </summary>
        public static ContactDetail GetContactDetail(long contactDetailId)
        {
            try
            {
                return DataPortal.Fetch<ContactDetail>(new SingleCriteria<ContactDetail, long>(contactDetailId));
            }
            catch (DataPortalException ex)
            {
                if (ex.BusinessException is DataNotFoundException)
                {
                    return null;
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Loads one child from the reader's current row, so the caller must already have called
        /// Read, as ContactDetailList.Fetch does for each row.
        /// </summary>
        internal static ContactDetail GetContactDetail(Csla.Data.SafeDataReader dr)
        {
            return DataPortal.FetchChild<ContactDetail>(dr);
        }



        #endregion

        #region Constructor

        private ContactDetail()
        {
            // Interlocked keeps the ids distinct even when objects are built on several threads at
            // once.
            ContactDetailId = System.Threading.Interlocked.Decrement(ref _lastNewId);
        }

        #endregion

        #region Business Rules

        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();

            // The rule is attached to Value for every contact type and decides for itself, by
            // type, whether to rewrite the value.
            BusinessRules.AddRule(new FormatPhoneNumberValueRule(ValueProperty));
        }
      
        private class FormatPhoneNumberValueRule : BusinessRule
        {
            public FormatPhoneNumberValueRule(Csla.Core.IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new List<Csla.Core.IPropertyInfo>() {  primaryProperty};
            }

            protected override void Execute(RuleContext context)
            {
                ContactDetail cd = context.Target as ContactDetail;
                if (cd == null)
                    return;

                // Any other type keeps its value untouched, including any surrounding spaces.
                if (cd.ContactDetailTyp == ContactDetailType.Fax || cd.ContactDetailTyp == ContactDetailType.Phone || cd.ContactDetailTyp == ContactDetailType.Mobil)
                {
                    // Value must not be null here, because FormatPhone calls Trim on it. The
                    // result never starts with "00", so running the rule again leaves it
                    // unchanged.
                    cd.Value = FormatPhone(cd.Value);
                }
            }
        }

       static string FormatPhone (string phoneNumber)
    {
            // Trims the number, then replaces a leading "00" with "+": "  0041 44 123 " becomes
            // "+41 44 123". A number without a leading "00", such as "044 123", is only trimmed.
            return Regex.Replace(phoneNumber.Trim(), "^(00)(.*)", "+$2");
        }


        #endregion

        #region Data Access

        private void Child_Fetch(Csla.Data.SafeDataReader dr)
        {
            // Bypassing property checks sets the loaded values without authorization checks or
            // business rules, so stored phone values are kept exactly as read.
            using (BypassPropertyChecks)
            {
                FetchObject(dr);
            }
        }
        private void FetchObject(Csla.Data.SafeDataReader dr)
        {
            // Ordinals follow the row layout of the reader the parent passes in. Columns 4, 6 and
            // 7 are skipped, and IsTemp, PrimaryReferenceTypeId and Timestamp sit at 5, 8 and 9,
            // unlike the by-id layout in DataPortal_Fetch.
            ContactDetailId = dr.GetInt64(0);
            Value = dr.GetString(1);
            IsMain = dr.GetBoolean(2);
            ContactDetailTyp = (ContactDetailType)dr.GetInt32(3);
            IsTemp = dr.GetBoolean(5);
            PrimaryReferenceTypeId = dr.GetInt32(8);
            Timestamp = (byte[])dr[9];
        }

        private void Child_Insert(Devart.Data.SqlServer.SqlConnection con, IHasContactDetails parent)
        {
            ExecuteInsert(con, parent);
        }

        private void ExecuteInsert(Devart.Data.SqlServer.SqlConnection cn, IHasContactDetails parent)
        {
            // The command is created on the parent's connection, so the insert runs on the same
            // connection as the rest of the parent's save.
            using (var cm = cn.CreateCommand())
            {
                SQLContactDetail.CreateNew.PrepareSqlCommand(cm);

                AddInsertParameters(cm, parent);
                cm.ExecuteNonQuery();
                // Output values exist only after ExecuteNonQuery has run. The database id replaces
                // the negative temporary id set by the constructor.
                this.Timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString(CSLA_ContactDetail_InsertParameter.Timestamp)].Value;
                this.ContactDetailId = (long)cm.Parameters[SQLParams.CreateParamString(CSLA_ContactDetail_InsertParameter.ContactDetailId)].Value;
            }
        }

        private void AddInsertParameters(Devart.Data.SqlServer.SqlCommand cm, IHasContactDetails parent)
        {
            
            // The owner id and reference type come from the parent and tie the new row to it.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_ContactDetail_InsertParameter.OwnerId), parent.OwnerId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_ContactDetail_InsertParameter.OwnerReferenceTypeId), (int) parent.PrimaryReferenceType);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_ContactDetail_InsertParameter.Value), Value);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_ContactDetail_InsertParameter.IsMain), IsMain);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_ContactDetail_InsertParameter.ContactDetailTypeId), (int)ContactDetailTyp);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_ContactDetail_InsertParameter.IsTemp), IsTemp);
            // Timestamp and ContactDetailId are added with their current values (for a new object,
            // a negative id) and then switched to output, so ExecuteInsert can read what the
            // command writes back.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_ContactDetail_InsertParameter.Timestamp), Timestamp);
            cm.Parameters[SQLParams.CreateParamString(CSLA_ContactDetail_InsertParameter.Timestamp)].SqlType = Devart.Data.SqlServer.SqlType.Timestamp;
            cm.Parameters[SQLParams.CreateParamString(CSLA_ContactDetail_InsertParameter.Timestamp)].Direction = System.Data.ParameterDirection.Output;
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_ContactDetail_InsertParameter.ContactDetailId), ContactDetailId);
            cm.Parameters[SQLParams.CreateParamString(CSLA_ContactDetail_InsertParameter.ContactDetailId)].Direction = System.Data.ParameterDirection.Output;
        }

        internal void Child_Update(Devart.Data.SqlServer.SqlConnection cn, IHasContactDetails contactDetail)
        {
            // Bypassing checks lets ExecuteUpdate store the returned id and timestamp without
            // running rules or authorization.
            using (BypassPropertyChecks)
            {
                ExecuteUpdate(cn);
            }
        }
        private void ExecuteUpdate(Devart.Data.SqlServer.SqlConnection cn)
        {
            using (var cm = cn.CreateCommand())
            {
                SQLContactDetail.Update.PrepareSqlCommand(cm);
                AddUpdateParameters(cm);
                cm.ExecuteNonQuery();
                // Both the timestamp and the id are taken from the command's outputs, so the
                // object ends up with whatever id the update returns.
                this.Timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString(CSLA_ContactDetail_SimpleSaveParameter.NewTimestamp)].Value;
                this.ContactDetailId = (long)cm.Parameters[SQLParams.CreateParamString(CSLA_ContactDetail_SimpleSaveParameter.NewContactDetailId)].Value;
            }
        }

        private void AddUpdateParameters(Devart.Data.SqlServer.SqlCommand cm)
        {
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_ContactDetail_SimpleSaveParameter.ContactDetailId), ContactDetailId);
            // The current timestamp goes in as input. NewTimestamp below starts with the same
            // value but is output only and carries the row's new version back.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_ContactDetail_SimpleSaveParameter.Timestamp), Timestamp);
            // Value is the only editable field sent, so changes to IsMain, type or IsTemp are not
            // passed to the update command.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_ContactDetail_SimpleSaveParameter.Value), Value);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_ContactDetail_SimpleSaveParameter.NewTimestamp), Timestamp);
            cm.Parameters[SQLParams.CreateParamString(CSLA_ContactDetail_SimpleSaveParameter.NewTimestamp)].SqlType = Devart.Data.SqlServer.SqlType.Timestamp;
            cm.Parameters[SQLParams.CreateParamString(CSLA_ContactDetail_SimpleSaveParameter.NewTimestamp)].Direction = System.Data.ParameterDirection.Output;
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_ContactDetail_SimpleSaveParameter.NewContactDetailId), ContactDetailId);
            cm.Parameters[SQLParams.CreateParamString(CSLA_ContactDetail_SimpleSaveParameter.NewContactDetailId)].Direction = System.Data.ParameterDirection.Output;
        }


        private void DataPortal_Fetch(SingleCriteria<ContactDetail, long> criteria)
        {
            using (BypassPropertyChecks)
            {
                using (var cm = Database.GetConnectionManager())
                {
                    using (var sqlCommand = cm.Connection.GetStoredProcedureCommand("ContactDetail_GetById"))
                    {
                        sqlCommand.Parameters.AddWithValue("ContactDetailId", criteria.Value);
                        using (var dr = sqlCommand.ExecuteReader())
                        {
                            // An empty result throws, and GetContactDetail(long) turns that into
                            // null; only the first row is read.
                            if (!dr.Read())
                            {
                                throw new DataNotFoundException("Contact Detail with Id " + criteria.Value + " not found.");
                            }
                            // By-id layout: IsTemp, PrimaryReferenceTypeId and Timestamp sit at 4,
                            // 5 and 6, unlike the ordinals in FetchObject.
                            ContactDetailId = dr.GetInt64(0);
                            Value = dr.GetString(1);
                            IsMain = dr.GetBoolean(2);
                            ContactDetailTyp = (ContactDetailType)dr.GetInt32(3);
                            IsTemp = dr.GetBoolean(4);                           
                            PrimaryReferenceTypeId = dr.GetInt32(5);
                            Timestamp = (byte[])dr.GetValue(6);
                        }
                    }
                }
            }
        }



        /// <summary>
        /// RunLocal keeps creation on the calling side with no server round trip; the constructor
        /// has already set the negative id.
        /// </summary>
        [RunLocal]
        private void Child_Create(CreateContactDetailCriteria criteri)
        {
            using (BypassPropertyChecks)
            {
                ContactDetailTyp = criteri.ContactDetailType;
                IsMain = criteri.IsMain;
            }
        }

        /// <summary>
        /// Public entry point for a new, unsaved child with a given type and main flag.
        /// </summary>
        public static ContactDetail NewContactDetail(ContactDetailType contactDetailType, bool mainContact)
        {
           return DataPortal.CreateChild<ContactDetail>(new CreateContactDetailCriteria(contactDetailType, mainContact));
        }

        /// <summary>
        /// Serializable so the criteria can travel through the data portal; its values are fixed
        /// when it is constructed.
        /// </summary>
        [Serializable()]
        private class CreateContactDetailCriteria
        {
            readonly ContactDetailType _contactDetailType;
            readonly bool _isMain;

            public CreateContactDetailCriteria(ContactDetailType contactDetailType, bool isMain)
            {
                this._contactDetailType = contactDetailType;
                this._isMain = isMain;
            }

            public ContactDetailType ContactDetailType
            {
                get { return _contactDetailType; }
            }

            public bool IsMain
            {
                get { return _isMain; }
            }
        }
        #endregion
    }
}
