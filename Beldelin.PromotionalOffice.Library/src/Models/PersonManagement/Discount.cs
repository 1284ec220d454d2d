using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Threading;
using System.ComponentModel;

using Csla;
using Csla.Core;
using Csla.Data;
using Csla.Rules;
using Csla.Rules.CommonRules;

using Devart.Data.SqlServer;

using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.Extensions;
using Beldelin.PromotionalOffice.Library;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Library.Statics;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Module.Translator;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    /// <summary>
    /// RabattPerson (editable child object).
    /// </summary>
    [Serializable]
    public class Discount : DisposableBusinessBase<Discount>, ILinkedTable
    {
        #region static Properties

        private static readonly PropertyInfo<bool> HasDuplicatesProperty =
            RegisterProperty<bool>(p => p.HasDuplicates);

        /// <summary>
        /// Gets or sets the duplicates state.
        /// </summary>
        /// <value>
        /// The duplicate state.
        /// </value>
        internal bool HasDuplicates
        {
            private get
            {
                return GetProperty(HasDuplicatesProperty);
            }
            set
            {
                LoadProperty(HasDuplicatesProperty, value);
                // Setting the flag re-runs rules for it, and the Dependency rule then re-checks
                // Show, so the duplicate error appears or clears on Show without the user editing
                // it.
                BusinessRules.CheckRules(HasDuplicatesProperty);
            }
        }

        /// <summary>
        /// Identifier for the <see cref="Show"/> property.
        /// </summary>
        private static readonly PropertyInfo<string> ShowProperty =
            RegisterProperty<string>(p => p.Show);

        /// <summary>
        /// Identifier for the <see cref="Description"/> property.
        /// </summary>
        private static readonly PropertyInfo<string> DescriptionProperty =
            RegisterProperty<string>(p => p.Description);

        private static long lastNewId;

        /// <summary>
        /// Identifier for the <see cref="ValidFrom"/> property.
        /// </summary>
        internal static readonly PropertyInfo<PODate> ValidFromProperty =
            RegisterProperty<PODate>(p => p.ValidFrom);

        /// <summary>
        /// Identifier for the <see cref="ValidTill"/> property.
        /// </summary>
        internal static readonly PropertyInfo<PODate> ValidTillProperty =
            RegisterProperty<PODate>(p => p.ValidTill);

        /// <summary>
        /// Identifier for the <see cref="DiscountId"/> property.
        /// </summary>
        internal static readonly PropertyInfo<Int64> DiscountIdProperty =
            RegisterProperty<Int64>(p => p.DiscountId);

        /// <summary>
        /// Identifier for the <see cref="OrderAmountOfUnitsMin"/> property.
        /// </summary>
        internal static readonly PropertyInfo<Int64> OrderAmountOfUnitsMinProperty =
            RegisterProperty<Int64>(p => p.OrderAmountOfUnitsMin);

        /// <summary>
        /// Identifier for the <see cref="OrderAmountOfUnitsMax"/> property.
        /// </summary>
        internal static readonly PropertyInfo<Int64> OrderAmountOfUnitsMaxProperty =
            RegisterProperty<Int64>(p => p.OrderAmountOfUnitsMax);

        /// <summary>
        /// Identifier for the <see cref="OrderValueMin"/> property.
        /// </summary>
        internal static readonly PropertyInfo<Int32> OrderValueMinProperty =
            RegisterProperty<Int32>(p => p.OrderValueMin);

        /// <summary>
        /// Identifier for the <see cref="OrderValueMax"/> property.
        /// </summary>
        internal static readonly PropertyInfo<Int32> OrderValueMaxProperty =
            RegisterProperty<Int32>(p => p.OrderValueMax);

        /// <summary>
        /// Identifier for the <see cref="Value"/> property.
        /// </summary>
        internal static readonly PropertyInfo<Byte> ValueProperty =
            RegisterProperty<Byte>(p => p.Value);

        /// <summary>
        /// Identifier for the <see cref="DiscountType"/> property.
        /// </summary>
        internal static readonly PropertyInfo<DiscountMode> DiscountTypeProperty =
            RegisterProperty<DiscountMode>(p => p.DiscountType);

        /// <summary>
        /// Identifier for the <see cref="PrimaryReferenceType"/> property.
        /// </summary>
        internal static readonly PropertyInfo<PrimaryReferenceType> PrimaryReferenceTypeProperty =
            RegisterProperty<PrimaryReferenceType>(p => p.PrimaryReferenceType);

        /// <summary>
        /// Identifier for the <see cref="ArticleGroupId"/> property.
        /// </summary>
        internal static readonly PropertyInfo<long?> ArticleGroupIdProperty =
            RegisterProperty<long?>(p => p.ArticleGroupId);

        /// <summary>
        /// Identifier for the <see cref="SignId"/> property.
        /// </summary>
        internal static readonly PropertyInfo<long?> SignIdProperty =
            RegisterProperty<long?>(p => p.SignId);

        /// <summary>
        /// Identifier for the <see cref="Timestamp"/> property.
        /// </summary>
        internal static readonly PropertyInfo<Byte[]> TimestampProperty =
            RegisterProperty<Byte[]>(p => p.Timestamp);

        #endregion
        /// <summary>
        /// Gets or sets the Show.
        /// </summary>
        /// <value>The Show.</value>
        public string Show
        {
            get { return GetProperty(ShowProperty); }
            set { SetProperty(ShowProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Description.
        /// </summary>
        /// <value>The Description.</value>
        public string Description
        {
            get { return GetProperty(DescriptionProperty); }
            set { SetProperty(DescriptionProperty, value); }
        }

        /// <summary>
        /// Gets or sets the ValidFrom.
        /// </summary>
        /// <value>The ValidFrom.</value>
        public DateTime? ValidFrom
        {
            get { return GetProperty(ValidFromProperty); }
            set { SetPropertyConvert(ValidFromProperty, value); }
        }

        /// <summary>
        /// Gets or sets the ValidTill.
        /// </summary>
        /// <value>The ValidTill.</value>
        public DateTime? ValidTill
        {
            get { return GetProperty(ValidTillProperty); }
            set { SetPropertyConvert(ValidTillProperty, value); }
        }

        /// <summary>
        /// Gets or sets the DiscountId.
        /// </summary>
        /// <value>The DiscountId.</value>
        public Int64 DiscountId
        {
            get { return GetProperty(DiscountIdProperty); }
            set { SetProperty(DiscountIdProperty, value); }
        }

        /// <summary>
        /// Gets or sets the OrderAmountOfUnitsMin.
        /// </summary>
        /// <value>The OrderAmountOfUnitsMin.</value>
        public Int64 OrderAmountOfUnitsMin
        {
            get { return GetProperty(OrderAmountOfUnitsMinProperty); }
            set { SetProperty(OrderAmountOfUnitsMinProperty, value); }
        }

        /// <summary>
        /// Gets or sets the OrderAmountOfUnitsMax.
        /// </summary>
        /// <value>The OrderAmountOfUnitsMax.</value>
        public Int64 OrderAmountOfUnitsMax
        {
            get { return GetProperty(OrderAmountOfUnitsMaxProperty); }
            set { SetProperty(OrderAmountOfUnitsMaxProperty, value); }
        }

        /// <summary>
        /// Gets or sets the OrderValueMin.
        /// </summary>
        /// <value>The OrderValueMin.</value>
        public Int32 OrderValueMin
        {
            get { return GetProperty(OrderValueMinProperty); }
            set { SetProperty(OrderValueMinProperty, value); }
        }

        /// <summary>
        /// Gets or sets the OrderValueMax.
        /// </summary>
        /// <value>The OrderValueMax.</value>
        public Int32 OrderValueMax
        {
            get { return GetProperty(OrderValueMaxProperty); }
            set { SetProperty(OrderValueMaxProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Value.
        /// </summary>
        /// <value>The Value.</value>
        public Byte Value
        {
            get { return GetProperty(ValueProperty); }
            set { SetProperty(ValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets the DiscountType.
        /// </summary>
        /// <value>The DiscountType.</value>
        public DiscountMode DiscountType
        {
            get { return GetProperty(DiscountTypeProperty); }
            set { SetProperty(DiscountTypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the PrimaryReferenceType.
        /// </summary>
        /// <value>The PrimaryReferenceType.</value>
        public PrimaryReferenceType PrimaryReferenceType
        {
            get { return GetProperty(PrimaryReferenceTypeProperty); }
            set { SetProperty(PrimaryReferenceTypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the ArticleGroupId.
        /// </summary>
        /// <value>The ArticleGroupId.</value>
        public long? ArticleGroupId
        {
            get { return GetProperty(ArticleGroupIdProperty); }
            set { SetProperty(ArticleGroupIdProperty, value); }
        }

        /// <summary>
        /// Gets or sets the SignId.
        /// </summary>
        /// <value>The SignId.</value>
        public long? SignId
        {
            get { return GetProperty(SignIdProperty); }
            set { SetProperty(SignIdProperty, value); }
        }

        /// <summary>
        /// Gets the Timestamp.
        /// </summary>
        private Byte[] Timestamp
        {
            get { return GetProperty(TimestampProperty); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Discount"/> class.
        /// </summary>
        /// <remarks> Do not use to create a Csla object. Use factory methods instead.</remarks>
        private Discount()
        {
            // Marks the object as a child so it is saved through its parent collection rather than
            // on its own.
            MarkAsChild();
        }

        /// <summary>
        /// Csla uses this value to identify the object, so new objects are told apart by their
        /// temporary negative id until insert replaces it.
        /// </summary>
        protected override object GetIdValue()
        {
            return DiscountId;
        }

        #region Factory Methods

        /// <summary>
        /// Creates a new <see cref="Discount"/> for the given reference type.
        /// </summary>
        /// <param name="referenceType">The reference type.</param>
        public static Discount CreateNewObject(PrimaryReferenceType referenceType)
        {
            // The reference type is passed through to Child_Create before the temporary id is
            // assigned.
            var discount = DataPortal.CreateChild<Discount>(referenceType);
            discount.CreateUniqueId();

            return discount;
        }

        internal static Discount FetchItem(SafeDataReader reader)
        {
            return DataPortal.FetchChild<Discount>(reader);
        }

        #endregion

        /// <summary>
        /// Assigns a temporary negative identifier to a new object.
        /// </summary>
        private void CreateUniqueId()
        {
            // This will always computated locally on clients. 
            // Nevertheless on Saving this ID is mapped to a new 
            // correct value obtained from the Server.
            LoadProperty(DiscountIdProperty, Interlocked.Decrement(ref lastNewId));
        }

        #region Business Methods

        protected override void AddBusinessRules()
        {
            // NoDuplicatesRule reads only HasDuplicates, which the owning code sets; this object
            // cannot detect duplicates on its own.
            BusinessRules.AddRule(new NoDuplicatesRule(ShowProperty));
            // Ties HasDuplicates to Show so a change of the flag triggers the rules of Show.
            BusinessRules.AddRule(new Dependency(HasDuplicatesProperty, ShowProperty));
            // Together with CheckOrderValueRule this keeps both bounds non-negative, so 0 is the
            // only value treated as no limit.
            BusinessRules.AddRule(new MinValue<int>(OrderValueMinProperty, 0));
            BusinessRules.AddRule(new MinValue<int>(OrderValueMaxProperty, 0));
            BusinessRules.AddRule(new MinValue<long>(OrderAmountOfUnitsMinProperty, 0));
            BusinessRules.AddRule(new MinValue<long>(OrderAmountOfUnitsMaxProperty, 0));

            BusinessRules.AddRule(new Required(ShowProperty));
            BusinessRules.AddRule(new POMaxLength(ShowProperty, 10));

            BusinessRules.AddRule(new Required(DescriptionProperty));
            BusinessRules.AddRule(new POMaxLength(DescriptionProperty, 40));

            // Each bound gets its own rule instance so the min/max error is shown on whichever
            // field the user edits.
            BusinessRules.AddRule(new CheckOrderValueRule(OrderValueMinProperty));
            BusinessRules.AddRule(new CheckOrderValueRule(OrderValueMaxProperty));
            BusinessRules.AddRule(new CheckOrderQuantityRule(OrderAmountOfUnitsMinProperty));
            BusinessRules.AddRule(new CheckOrderQuantityRule(OrderAmountOfUnitsMaxProperty));
        }

        #region Data Access

        /// <summary>
        /// Initializes a new <see cref="Discount"/> object for the given reference type.
        /// </summary>
        /// <param name="referenceType">The reference type.</param>
        private void Child_Create(PrimaryReferenceType referenceType)
        {
            base.Child_Create();

            // The reference type is fixed at creation; Child_Update does not write it, so it
            // cannot change after insert.
            PrimaryReferenceType = referenceType;
        }

        private void Child_Fetch(SafeDataReader reader)
        {
            LoadProperty(DiscountIdProperty, reader.GetInt64(0));
            LoadProperty(ShowProperty, reader.GetString(1));
            LoadProperty(DescriptionProperty, reader.GetString(2));
            // Quantities are read as 32-bit ints although the properties hold Int64, and they are
            // written back as SqlType.Int, so values beyond the Int32 range cannot round-trip.
            LoadProperty(OrderAmountOfUnitsMinProperty, reader.GetInt32(3));
            LoadProperty(OrderAmountOfUnitsMaxProperty, reader.GetInt32(4));
            LoadProperty(OrderValueMinProperty, reader.GetInt32(5));
            LoadProperty(OrderValueMaxProperty, reader.GetInt32(6));
            LoadProperty(ValueProperty, reader.GetByte(7));
            // The boolean column maps true to DiscountMode.Percent and false to
            // DiscountMode.Currency; the bit parameter on write must keep this same pairing or a
            // saved discount comes back with the other kind.
            LoadProperty(DiscountTypeProperty, reader.GetBoolean(8) ? DiscountMode.Percent : DiscountMode.Currency);
            LoadProperty(PrimaryReferenceTypeProperty, (PrimaryReferenceType)reader.GetInt32(9));
            // The row version is kept for the optimistic concurrency check in Child_Update.
            LoadProperty(TimestampProperty, (byte[])reader.GetValue(10));

            // A direct cast from GetValue works only when the column holds a 64-bit value; the
            // column is written through an Int parameter.
            LoadProperty(ArticleGroupIdProperty, (long?)reader.GetValue(11));
            LoadProperty(SignIdProperty, (long?)reader.GetValue(12));

            LoadProperty(ValidFromProperty, reader.GetPODate(13));
            LoadProperty(ValidTillProperty, reader.GetPODate(14));
        }

        /// <summary>
        /// Inserts a new <see cref="Discount"/> object in the database.
        /// </summary>
        private void Child_Insert()
        {
            using (var cm = Database.GetConnectionManager())
            {
                using (var cm2 = cm.Connection.CreateCommand())
                {
                    cm2.CommandType = CommandType.Text;
                    // SCOPE_IDENTITY returns the identity of this insert only.
                    cm2.CommandText = "\r\n-- Datensatz Anlegen\r\nINSERT INTO [Discount]\r\n        ([Show]             ,[Description]\r\n        ,[OrderQuantityMin] ,[OrderQuantityMax]\r\n        ,[OrderValueMin]    ,[OrderValueMax]\r\n        ,[Value]            ,[DiscountType]\r\n        ,[UpdateTime]       ,[PrimaryReferenceTypeId]\r\n        ,[IsBase]           ,[BaseId]\r\n        ,[ValidFrom]        ,[ValidTill], [ProductGroupId]\r\n        ,[CustomerSignId])\r\n    VALUES\r\n        (@Show              ,@Description\r\n        ,@OrderAmountOfUnitsMin  ,@OrderAmountOfUnitsMax\r\n        ,@OrderValueMin     ,@OrderValueMax\r\n        ,@Value             ,@DiscountType\r\n        ,CURRENT_TIMESTAMP  ,@PrimaryReferenceTypeId\r\n        ,1                  ,NULL\r\n        ,@ValidFrom         ,@ValidTill, @ArticleGroupId\r\n        ,@SignId)\r\n\r\nSET @DiscountId = SCOPE_IDENTITY()\r\n\r\nSELECT \r\n    @Timestamp = [TIMESTAMP]\r\nFROM \r\n    [Discount] \r\nWHERE \r\n    DiscountId = @DiscountId";
                    cm2.Parameters.Add("Show", SqlType.VarChar, 10).Value = ReadProperty(ShowProperty);
                    // The parameter allows 50 characters while POMaxLength limits Description to
                    // 40, so valid input always fits.
                    cm2.Parameters.Add("Description", SqlType.VarChar, 50).Value = ReadProperty(DescriptionProperty);
                    cm2.Parameters.Add("OrderAmountOfUnitsMin", SqlType.Int).Value = ReadProperty(OrderAmountOfUnitsMinProperty);
                    cm2.Parameters.Add("OrderAmountOfUnitsMax", SqlType.Int).Value = ReadProperty(OrderAmountOfUnitsMaxProperty);
                    cm2.Parameters.Add("OrderValueMin", SqlType.Int).Value = ReadProperty(OrderValueMinProperty);
                    cm2.Parameters.Add("OrderValueMax", SqlType.Int).Value = ReadProperty(OrderValueMaxProperty);
                    cm2.Parameters.Add("Value", SqlType.TinyInt).Value = ReadProperty(ValueProperty);
                    cm2.Parameters.Add("DiscountType", SqlType.Bit).Value = ReadProperty(DiscountTypeProperty);
                    cm2.Parameters.Add("PrimaryReferenceTypeId", SqlType.Int).Value = (int)ReadProperty(PrimaryReferenceTypeProperty);
                    // DBValue supplies the database form of the date, letting an empty date be
                    // stored as such.
                    cm2.Parameters.Add("ValidFrom", SqlType.DateTime).Value = ReadProperty(ValidFromProperty).DBValue;
                    cm2.Parameters.Add("ValidTill", SqlType.DateTime).Value = ReadProperty(ValidTillProperty).DBValue;

                    var articleGroupId = ReadProperty(ArticleGroupIdProperty);
                    // A null product group is sent as DBNull so the column stores NULL rather than
                    // failing on a null value.
                    cm2.Parameters.Add("ArticleGroupId", SqlType.Int).Value = articleGroupId.HasValue ? (object)articleGroupId.Value : DBNull.Value;

                    var signId = ReadProperty(SignIdProperty);
                    cm2.Parameters.Add("SignId", SqlType.Int).Value = signId.HasValue ? (object)signId.Value : DBNull.Value;

                    cm2.Parameters.Add("Timestamp", SqlType.Timestamp).Direction = ParameterDirection.Output;
                    cm2.Parameters.Add("DiscountId", SqlType.BigInt).Direction = ParameterDirection.Output;

                    cm2.ExecuteNonQuery();

                    LoadProperty(TimestampProperty, (byte[])cm2.Parameters["Timestamp"].Value);
                    // Replaces the negative client-side id from CreateUniqueId with the database
                    // identity, so links made after insert use the stored id.
                    LoadProperty(DiscountIdProperty, cm2.Parameters["DiscountId"].Value);
                }
            }
        }

        /// <summary>
        /// Updates in the database all changes made to the <see cref="Discount"/> object.
        /// </summary>
        private void Child_Update()
        {
            using (var cm = Database.GetConnectionManager())
            {
                using (var cm2 = cm.Connection.CreateCommand())
                {
                    cm2.CommandType = CommandType.Text;
                    // The WHERE clause also matches the stored timestamp, so an update after
                    // another writer changed the row affects no rows and is refused below.
                    cm2.CommandText = "\r\n-- Datensatz udaten\r\nUPDATE\r\n    [Discount]\r\nSET \r\n     [Show] = @Show\r\n    ,[Description] = @Description\r\n    ,[OrderQuantityMin] = @OrderAmountOfUnitsMin\r\n    ,[OrderQuantityMax] = @OrderAmountOfUnitsMax\r\n    ,[OrderValueMin] = @OrderValueMin\r\n    ,[OrderValueMax] = @OrderValueMax\r\n    ,[Value] = @Value\r\n    ,[DiscountType] = @DiscountType\r\n    ,[UpdateTime] = CURRENT_TIMESTAMP\r\n    ,[ValidFrom] = @ValidFrom\r\n    ,[ValidTill] = @ValidTill\r\n    ,[ProductGroupId] = @ArticleGroupId\r\n    ,[CustomerSignId] = @SignId\r\nWHERE \r\n        [TIMESTAMP] = @Timestamp\r\n    AND\r\n        [DiscountId] = @DiscountId\r\n\r\nSELECT\r\n    @NewTimestamp = [TIMESTAMP]\r\nFROM\r\n    [Discount]\r\nWHERE\r\n    [DiscountId] = @DiscountId";
                    cm2.Parameters.Add("DiscountId", SqlType.BigInt).Value = ReadProperty(DiscountIdProperty);
                    // The timestamp loaded at fetch or insert is what the row must still carry for
                    // the update to apply.
                    cm2.Parameters.Add("Timestamp", SqlType.Timestamp).Value = ReadProperty(TimestampProperty);
                    cm2.Parameters.Add("Show", SqlType.VarChar, 10).Value = ReadProperty(ShowProperty);
                    cm2.Parameters.Add("Description", SqlType.VarChar, 50).Value = ReadProperty(DescriptionProperty);
                    cm2.Parameters.Add("OrderAmountOfUnitsMin", SqlType.Int).Value = ReadProperty(OrderAmountOfUnitsMinProperty);
                    cm2.Parameters.Add("OrderAmountOfUnitsMax", SqlType.Int).Value = ReadProperty(OrderAmountOfUnitsMaxProperty);
                    cm2.Parameters.Add("OrderValueMin", SqlType.Int).Value = ReadProperty(OrderValueMinProperty);
                    cm2.Parameters.Add("OrderValueMax", SqlType.Int).Value = ReadProperty(OrderValueMaxProperty);
                    cm2.Parameters.Add("Value", SqlType.TinyInt).Value = ReadProperty(ValueProperty);
                    cm2.Parameters.Add("DiscountType", SqlType.Bit).Value = ReadProperty(DiscountTypeProperty);
                    cm2.Parameters.Add("ValidFrom", SqlType.DateTime).Value = ReadProperty(ValidFromProperty).DBValue;
                    cm2.Parameters.Add("ValidTill", SqlType.DateTime).Value = ReadProperty(ValidTillProperty).DBValue;

                    var articleGroupId = ReadProperty(ArticleGroupIdProperty);
                    cm2.Parameters.Add("ArticleGroupId", SqlType.Int).Value = articleGroupId.HasValue ? (object)articleGroupId.Value : DBNull.Value;

                    var signId = ReadProperty(SignIdProperty);
                    cm2.Parameters.Add("SignId", SqlType.Int).Value = signId.HasValue ? (object)signId.Value : DBNull.Value;

                    cm2.Parameters.Add("NewTimestamp", SqlType.Timestamp).Direction = ParameterDirection.Output;

                    if (cm2.ExecuteNonQuery() == 0)
                        throw new DBConcurrencyException("The discount was changed or removed by another user.");

                    // Stores the new row version so the next update compares against it; without
                    // this a second save from the same object would match no rows.
                    LoadProperty(TimestampProperty, (byte[])cm2.Parameters["NewTimestamp"].Value);
                }
            }
        }

        /// <summary>
        /// Deletes the <see cref="Discount"/> object from database.
        /// </summary>
        private void Child_DeleteSelf()
        {
            using (var cm = Database.GetConnectionManager())
            {
                using (var cm2 = cm.Connection.CreateCommand())
                {
                    cm2.CommandType = CommandType.Text;
                    cm2.CommandText = "\r\nDELETE [Discount] WHERE DiscountId = @DiscountId;";
                    cm2.Parameters.Add("DiscountId", SqlType.BigInt).Value = ReadProperty(DiscountIdProperty);
                    cm2.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Unlink the <see cref="Discount"/> in the database.
        /// </summary>
        public void UnLink(SqlConnection cn, IPerson parent)
        {
            // An unchanged object has nothing to relink and is skipped.
            if (!IsDirty)
            {
                return;
            }

            // A new object was never linked in the database, so there is nothing to remove.
            if (this.IsNew)
            {
                return;
            }

            PromoDBLinkHelper.Unlink(cn, SQLDiscount.Unlink.CommandText, DiscountId, parent.OwnerId, parent.PrimaryReferenceType);

            // Marking as new after unlinking lets the object be linked again as if freshly
            // created.
            MarkNew();
        }

        /// <summary>
        /// Link the <see cref="Discount"/> in the database.
        /// </summary>
        public void Link(SqlConnection cn, IPerson parent)
        {
            if (!IsDirty)
            {
                return;
            }

            // Uses DiscountId as set by insert, so linking is only meaningful after the row exists
            // and the temporary id has been replaced.
            PromoDBLinkHelper.Link(cn, SQLDiscount.Link.CommandText, DiscountId, parent.OwnerId, parent.PrimaryReferenceType);

            // Marking old clears the new and dirty state so a later save does not insert or link
            // it again.
            MarkOld();
        }

        #endregion

        public long GetId { get { return DiscountId; } }

        [Browsable(false)]
        public string ShortShowString { get { return this.Show; } }

        /// <summary>
        /// Exposes MarkNew to the assembly so owner code can force an insert for this object.
        /// </summary>
        internal void MarkAsNew()
        {
            this.MarkNew();
        }
        #endregion

        #region Business Rules

        /// <summary>
        /// Reports an error when the value is marked as a duplicate.
        /// </summary>
        private class NoDuplicatesRule : BusinessRule
        {
            public NoDuplicatesRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                this.InputProperties = new List<IPropertyInfo>() { this.PrimaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                var target = context.Target as Discount;

                if (target == null)
                {
                    return;
                }

                if (target.HasDuplicates)
                {
                    string error = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("DuplicateValuesNotAllowed");

                    context.AddErrorResult(this.PrimaryProperty, error);
                }
            }
        }

        /// <summary>
        /// Checks that the minimum order quantity does not exceed the maximum.
        /// </summary>
        private class CheckOrderQuantityRule : BusinessRule
        {
            public CheckOrderQuantityRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                this.InputProperties = new List<IPropertyInfo>() { this.PrimaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                var target = context.Target as Discount;
                if (target == null)
                {
                    return;
                }

                // A maximum of 0 counts as no upper limit, so any minimum is accepted then; with
                // max 10 and min 12 the error is reported.
                if (target.OrderAmountOfUnitsMax > 0 && target.OrderAmountOfUnitsMin > target.OrderAmountOfUnitsMax)
                {
                    var error = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("CheckOrderQuantityMinMax");

                    context.AddErrorResult(this.PrimaryProperty, error);
                }
            }
        }

        /// <summary>
        /// Checks that the minimum order value does not exceed the maximum.
        /// </summary>
        private class CheckOrderValueRule : BusinessRule
        {
            public CheckOrderValueRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                this.InputProperties = new List<IPropertyInfo>() { this.PrimaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                var target = context.Target as Discount;
                if (target == null)
                {
                    return;
                }

                // As with quantities, a maximum of 0 means unbounded; e.g. min 500 with max 0
                // passes, min 500 with max 300 fails.
                if (target.OrderValueMax > 0 && target.OrderValueMin > target.OrderValueMax)
                {
                    var error = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("CheckOrderValueMinMax");

                    context.AddErrorResult(this.PrimaryProperty, error);
                }
            }
        }

        #endregion
    }
}
