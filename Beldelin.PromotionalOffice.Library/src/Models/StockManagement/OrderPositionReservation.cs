/*
 * Models one reservation that links an order position to indent management data, stored as a row
 * of the LinkOrderPositionIndentManagementData table. It is a CSLA child object. It is created
 * empty in a given unit or fetched from a reader row, and it writes itself through plain SQL
 * commands. Each insert, update and delete checks that exactly one row was affected, and update
 * and delete also match on the row's timestamp. After each write, UpdateManagerData pushes the
 * change in ordered and extra quantity since the last baseline into the related
 * IndentManagerPositionDataItem and its betterments, then saves that item. The quantity baselines
 * are reset only after this push.
 */
namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    using Csla;
    using Csla.Data;
    using Csla.Rules;
    using Devart.Data.SqlServer;
    using Beldelin.PromotionalOffice.Common;
    using Beldelin.PromotionalOffice.DataLayer;
    using Beldelin.PromotionalOffice.Module.Translator;
    using System;
    using System.Data;
    using Beldelin.PromotionalOffice.Library.Factories;


    /// <summary>
    /// Serializable so CSLA can move the object through the data portal. Quantities are compared
    /// against "on load" copies to get the delta that each save applies to the manager data.
    /// </summary>
    [Serializable]
    public class OrderPositionReservation : BusinessBase<OrderPositionReservation>
    {
        #region Properties

        private static readonly PropertyInfo<Guid?> IndentManagerPositionDataIdProperty = RegisterProperty<Guid?>(p => p.IndentManagerPositionDataId);
        /// <summary>
        /// Exactly one of this and IndentManagerBettermentDataId is expected to be set. A non-null
        /// value here makes UpdateManagerData treat the reservation as a position reservation
        /// rather than a betterment reservation.
        /// </summary>
        public Guid? IndentManagerPositionDataId
        {
            get { return GetProperty(IndentManagerPositionDataIdProperty); }
            set { SetProperty(IndentManagerPositionDataIdProperty, value); }
        }

        /// <summary>
        /// Read only when IndentManagerPositionDataId is null, where it is cast to Guid to find the
        /// betterment. Written to the IndentManagerBettermentDataItemId column on insert.
        /// </summary>
        private static readonly PropertyInfo<Guid?> IndentManagerBettermentDataIdProperty = RegisterProperty<Guid?>(p => p.IndentManagerBettermentDataId);
        public Guid? IndentManagerBettermentDataId
        {
            get { return GetProperty(IndentManagerBettermentDataIdProperty); }
            set { SetProperty(IndentManagerBettermentDataIdProperty, value); }
        }

        /// <summary>
        /// Has no public setter. Child_Fetch reads it from column 3, and Child_Insert copies it
        /// from the parent OrderPositionReservationList.
        /// </summary>
        private static readonly PropertyInfo<long> OrderPositionIdProperty = RegisterProperty<long>(p => p.OrderPositionId);
        public long OrderPositionId
        {
            get { return GetProperty(OrderPositionIdProperty); }
        }


        /// <summary>
        /// Primary key of the row. Child_Create generates it, Child_Fetch reads it from column 0,
        /// and update and delete use it in their WHERE clauses.
        /// </summary>
        private static readonly PropertyInfo<Guid> LinkOrderPositionIndentManagementDataIdProperty = RegisterProperty<Guid>(p => p.LinkOrderPositionIndentManagementDataId);
        public Guid LinkOrderPositionIndentManagementDataId
        {
            get { return GetProperty(LinkOrderPositionIndentManagementDataIdProperty);}
        }

        /// <summary>
        /// Validated by CheckOrderedAmountRule against OrderedQuantityMax on every change.
        /// </summary>
        private static readonly PropertyInfo<Quantity> OrderedQuantityProperty = RegisterProperty<Quantity>(p => p.OrderedQuantity);

        public Quantity OrderedQuantity
        {
            get { return GetProperty(OrderedQuantityProperty); }
            set { SetProperty(OrderedQuantityProperty, value); }
        }

        /// <summary>
        /// Baseline for OrderedQuantityChangedValue. Set to the fetched value or to zero on create,
        /// and replaced with the current value after each insert or update.
        /// </summary>
        private static readonly PropertyInfo<Quantity> OrderedQuantityOnLoadProperty = RegisterProperty<Quantity>(p => p.OrderedQuantityOnLoad);

        internal Quantity OrderedQuantityOnLoad
        {
            get { return GetProperty(OrderedQuantityOnLoadProperty); }
            set { SetProperty(OrderedQuantityOnLoadProperty, value); }
        }

        /// <summary>
        /// Persisted on insert and update, but never used in the manager data calculations.
        /// </summary>
        private static readonly PropertyInfo<Quantity> ReceivedQuantityProperty = RegisterProperty<Quantity>(p => p.ReceivedQuantity);

        public Quantity ReceivedQuantity
        {
            get { return GetProperty(ReceivedQuantityProperty); }
            set { SetProperty(ReceivedQuantityProperty, value); }
        }

        private static readonly PropertyInfo<string> IndentCustomerNameProperty = RegisterProperty<string>(p => p.IndentCustomerName);
        public string IndentCustomerName
        {
            get { return GetProperty(IndentCustomerNameProperty); }
            set { SetProperty(IndentCustomerNameProperty, value); }
        }

        /// <summary>
        /// Only read by IndentNumberFull, so its getter is private.
        /// </summary>
        private static readonly PropertyInfo<string> IndentNumberPrefixProperty = RegisterProperty<string>(p => p.IndentNumberPrefix);
        internal string IndentNumberPrefix
        {
            private get { return GetProperty(IndentNumberPrefixProperty); }
            set { SetProperty(IndentNumberPrefixProperty, value); }
        }

        private static readonly PropertyInfo<long> IndentNumberProperty = RegisterProperty<long>(p => p.IndentNumber);
        public long IndentNumber
        {
            get { return GetProperty(IndentNumberProperty); }
            set { SetProperty(IndentNumberProperty, value); }
        }

        private static readonly PropertyInfo<string> IndentNumberSuffixProperty = RegisterProperty<string>(p => p.IndentNumberSuffix);
        internal string IndentNumberSuffix
        {
            private get { return GetProperty(IndentNumberSuffixProperty); }
            set { SetProperty(IndentNumberSuffixProperty, value); }
        }

        private static readonly PropertyInfo<long> IndentIdProperty = RegisterProperty<long>(p => p.IndentId);
        public long IndentId
        {
            get { return GetProperty(IndentIdProperty); }
            set { SetProperty(IndentIdProperty, value); }
        }

        private static readonly PropertyInfo<long> IndentPositionIdProperty = RegisterProperty<long>(p => p.IndentPositionId);
        public long IndentPositionId
        {
            get { return GetProperty(IndentPositionIdProperty); }
            set { SetProperty(IndentPositionIdProperty, value); }
        }

        /// <summary>
        /// Loaded from column 15 and settable internally. Only its own private getter reads it.
        /// </summary>
        private static readonly PropertyInfo<long> IndentGeneralStatusIdProperty = RegisterProperty<long>(p => p.IndentGeneralStatusId);
        internal long IndentGeneralStatusId
        {
            private get { return GetProperty(IndentGeneralStatusIdProperty); }
            set { SetProperty(IndentGeneralStatusIdProperty, value); }
        }

        /// <summary>
        /// Upper bound for OrderedQuantity in CheckOrderedAmountRule. It starts at zero on create
        /// and at the fetched ordered quantity on fetch, so the ordered amount cannot be raised
        /// above those values unless other internal code raises this.
        /// </summary>
        private static readonly PropertyInfo<Quantity> OrderedQuantityMaxProperty = RegisterProperty<Quantity>(p => p.OrderedQuantityMax);
        internal Quantity OrderedQuantityMax
        {
            get { return GetProperty(OrderedQuantityMaxProperty); }
            set { SetProperty(OrderedQuantityMaxProperty, value); }
        }

        /// <summary>
        /// Column 16 holds the opposite flag, so it is negated on load.
        /// </summary>
        private static readonly PropertyInfo<bool> IsStockArticleProperty = RegisterProperty<bool>(p => p.IsStockArticle);
        public bool IsStockArticle
        {
            get { return GetProperty(IsStockArticleProperty); }
        }

        /// <summary>
        /// Extra quantity ordered beyond the reservation. Its change flows into the position's
        /// ordered quantity and correction, and into the betterments' to-order quantities.
        /// </summary>
        private static readonly PropertyInfo<Quantity> OrderedQuantityExtraProperty = RegisterProperty<Quantity>(p => p.OrderedQuantityExtra);
        public Quantity OrderedQuantityExtra
        {
            get { return GetProperty(OrderedQuantityExtraProperty); }
            set
            {
                SetProperty(OrderedQuantityExtraProperty, value);
            }
        }

        /// <summary>
        /// Baseline for OrderedQuantityExtraChangedValue. It has no setter and is written only
        /// through LoadProperty.
        /// </summary>
        private static readonly PropertyInfo<Quantity> OrderedQuantityExtraOnLoadProperty = RegisterProperty<Quantity>(p => p.OrderedQuantityExtraOnLoad);
        private Quantity OrderedQuantityExtraOnLoad
        {
            get { return GetProperty(OrderedQuantityExtraOnLoadProperty); }
        }

        private static readonly PropertyInfo<string> JobReferenceProperty = RegisterProperty<string>(p => p.JobReference);
        public string JobReference
        {
            get { return GetProperty(JobReferenceProperty); }
            set { SetProperty(JobReferenceProperty, value); }
        }

        private static readonly PropertyInfo<string> DeliveryNoticeProperty = RegisterProperty<string>(p => p.DeliveryNotice);
        public string DeliveryNotice
        {
            get { return GetProperty(DeliveryNoticeProperty); }
            set { SetProperty(DeliveryNoticeProperty, value); }
        }

        private static readonly PropertyInfo<string> ContactNoticeProperty = RegisterProperty<string>(p => p.ContactNotice);
        public string ContactNotice
        {
            get { return GetProperty(ContactNoticeProperty); }
            set { SetProperty(ContactNoticeProperty, value); }
        }

        /// <summary>
        /// Nullable. Inserted and updated as DBNull when it has no value.
        /// </summary>
        private static readonly PropertyInfo<long?> IndentAdministrativeUserIdProperty = RegisterProperty<long?>(p => p.IndentAdministrativeUserId);
        public long? IndentAdministrativeUserId
        {
            get {return GetProperty(IndentAdministrativeUserIdProperty);}
            set {SetProperty(IndentAdministrativeUserIdProperty, value);}
        }
        
        #endregion

        #region Calculated Properties

        /// <summary>
        /// An indent number of 0 yields the translated "Preview" text. Otherwise the three parts
        /// are joined with no separator, so prefix "A", number 42 and suffix "-B" give "A42-B".
        /// </summary>
        public string IndentNumberFull
        {
            get
            {
                if (IndentNumber == 0)
                {
                    var translatorModule = DefaultApplicationContext.Current.GetService<ITranslatorModule>();
                    return translatorModule.GetLanguageString("Preview");
                }
                else
                {
                    return string.Format("{0}{1}{2}", IndentNumberPrefix, IndentNumber, IndentNumberSuffix);
                }
            }
        }
        /// <summary>
        /// Ordered quantity changed since the last baseline. Loaded 10, now 14, gives 4. The
        /// subtraction relies on Quantity's operator and assumes both sides are compatible.
        /// </summary>
        private Quantity OrderedQuantityChangedValue
        {
            get { return OrderedQuantity - OrderedQuantityOnLoad; }
        }
        /// <summary>
        /// Same delta for the extra quantity. Loaded 2, now 5, gives 3.
        /// </summary>
        private Quantity OrderedQuantityExtraChangedValue
        {
            get { return (OrderedQuantityExtra - OrderedQuantityExtraOnLoad); }
        }

        #endregion

        protected override void AddBusinessRules()
        {
            // The one rule attached here fires when OrderedQuantity changes. It reads
            // OrderedQuantityMax but is not registered on that property.
            BusinessRules.AddRule(new CheckOrderedAmountRule(OrderedQuantityProperty)); 
        }


        #region micro ORM

        private byte[] _timestamp = new byte[8];
        
        /// <summary>
        /// RunLocal keeps creation on the calling side. All six quantities start at zero in the
        /// given unit, so the first insert's deltas equal the full entered quantities.
        /// </summary>
        [RunLocal]
        protected void Child_Create(Unit initialUnit)
        {
            LoadProperty(OrderedQuantityProperty, new Quantity(0, initialUnit));
            LoadProperty(OrderedQuantityMaxProperty, new Quantity(0, initialUnit));
            LoadProperty(ReceivedQuantityProperty, new Quantity(0, initialUnit));
            LoadProperty(OrderedQuantityOnLoadProperty, new Quantity(0, initialUnit));
            LoadProperty(OrderedQuantityExtraOnLoadProperty, new Quantity(0, initialUnit));
            LoadProperty(OrderedQuantityExtraProperty, new Quantity(0, initialUnit));
            
            // CSLA's base create runs rule checks. With ordered and max both zero,
            // CheckOrderedAmountRule adds no error here.
            base.Child_Create();
            
            // The key is generated on the client, so the INSERT can supply it and the follow-up
            // SELECT can find the new row by it.
            LoadProperty(LinkOrderPositionIndentManagementDataIdProperty, Guid.NewGuid());
        }
        
        private OrderPositionReservation()
        { 
            // this is needed for CSLA to instantiate this object 
        }

        /// <summary>
        /// Expects the reader positioned on a row with this exact column order. Amount and unit
        /// pairs are at 4/5, 6/7 and 17/18, and the timestamp is at 8.
        /// </summary>
        private void Child_Fetch(SafeDataReader dr)
        {
            LoadProperty(LinkOrderPositionIndentManagementDataIdProperty, dr.GetGuid(0));
            LoadProperty(IndentManagerPositionDataIdProperty, dr.GetValue(1));
            LoadProperty(IndentManagerBettermentDataIdProperty, dr.GetValue(2));
            LoadProperty(OrderPositionIdProperty, dr.GetInt64(3));
            // Columns 4 and 5 feed three properties. The current value, its maximum and its
            // baseline all start equal, so the initial deltas are zero.
            LoadProperty(OrderedQuantityProperty, QuantitySqlConverter.CreateQuantityFromDataReader(dr, 4, 5));
            LoadProperty(OrderedQuantityMaxProperty, QuantitySqlConverter.CreateQuantityFromDataReader(dr, 4, 5));
            LoadProperty(OrderedQuantityOnLoadProperty, QuantitySqlConverter.CreateQuantityFromDataReader(dr, 4, 5));
            LoadProperty(ReceivedQuantityProperty, QuantitySqlConverter.CreateQuantityFromDataReader(dr, 6, 7));
            _timestamp = (byte[])dr.GetValue(8);
            LoadProperty(IndentCustomerNameProperty, dr.GetString(9));
            LoadProperty(IndentNumberPrefixProperty, dr.GetString(10));
            LoadProperty(IndentNumberProperty, dr.GetInt64(11));
            LoadProperty(IndentNumberSuffixProperty, dr.GetString(12));
            LoadProperty(IndentIdProperty, dr.GetInt64(13));
            LoadProperty(IndentPositionIdProperty, dr.GetInt64(14));
            LoadProperty(IndentGeneralStatusIdProperty, dr.GetInt64(15));
            LoadProperty(IsStockArticleProperty, !dr.GetBoolean(16));
            // The extra quantity and its baseline share columns 17 and 18, so the extra delta also
            // starts at zero.
            LoadProperty(OrderedQuantityExtraProperty, QuantitySqlConverter.CreateQuantityFromDataReader(dr, 17, 18));
            LoadProperty(OrderedQuantityExtraOnLoadProperty, QuantitySqlConverter.CreateQuantityFromDataReader(dr, 17, 18));
            JobReference = dr.GetString(19);
            DeliveryNotice = dr.GetString(20);
            ContactNotice = dr.GetString(21);
            IndentAdministrativeUserId = (long?)dr.GetValue(22);
        }

        /// <summary>
        /// Writes the quantities and administrative user, and runs the SELECT of the new timestamp
        /// in the same batch. Then it applies the deltas to the manager data before moving the
        /// baselines.
        /// </summary>
        private void Child_Update()
        {
            using (var cm = Database.GetConnectionManager())
            {
                using (var cmd = cm.CreateCommand())
                {

                    cmd.CommandText = "-- Einfach nur updaten\r\n" +
                        "UPDATE [dbo].[LinkOrderPositionIndentManagementData]\r\n" +
                        "   SET [OrderedQuantityAmount] = @OrderedQuantityAmount\r\n" +
                        "      ,[OrderedQuantityUnit] = @OrderedQuantityUnit\r\n" +
                        "      ,[ReceivedQuantityAmount] = @ReceivedQuantityAmount\r\n" +
                        "      ,[ReceivedQuantityUnit] = @ReceivedQuantityUnit\r\n" +
                        "      ,[OrderedQuantityExtraAmount] = @OrderedQuantityExtraAmount\r\n" +
                        "      ,[OrderedQuantityExtraUnit] = @OrderedQuantityExtraUnit\r\n" +
                        "      ,[IndentAdministrativeUserId] = @IndentAdministrativeUserId\r\n" +
                        " WHERE\r\n" +
                        "    [LinkOrderPositionIndentManagementData].[LinkOrderPositionIndentManagementDataId] = @LinkOrderPositionIndentManagementDataId\r\n" +
                        "    AND\r\n" +
                        "    [LinkOrderPositionIndentManagementData].[timestamp] = @TimeStamp\r\n" +
                        "    \r\n" +
                        "\r\n" +
                        "SELECT \r\n" +
                        "    @NewTimeStamp = [timestamp] \r\n" +
                        "FROM \r\n" +
                        "    [LinkOrderPositionIndentManagementData] \r\n" +
                        "WHERE \r\n" +
                        "    [LinkOrderPositionIndentManagementData].[LinkOrderPositionIndentManagementDataId] = @LinkOrderPositionIndentManagementDataId";
                    cmd.CommandType = CommandType.Text;
                    // The key and the timestamp read at fetch time form the concurrency check. If
                    // another save changed the row, its timestamp no longer matches, no row is
                    // updated, and the exception below is thrown.
                    cmd.Parameters.Add("@LinkOrderPositionIndentManagementDataId", SqlType.UniqueIdentifier).Value = ReadProperty(LinkOrderPositionIndentManagementDataIdProperty);
                    cmd.Parameters.Add("@TimeStamp", SqlType.Timestamp).Value = _timestamp;
                    // Reads the quantities through their public properties without CSLA's
                    // per-property checks. FillCommand adds the amount and unit parameters under
                    // the given name prefix.
                    using (BypassPropertyChecks)
                    {
                        QuantitySqlConverter.FillCommand(cmd, "OrderedQuantity", OrderedQuantity);
                        QuantitySqlConverter.FillCommand(cmd, "ReceivedQuantity", ReceivedQuantity);
                        QuantitySqlConverter.FillCommand(cmd, "OrderedQuantityExtra", OrderedQuantityExtra);
                    }
                    // Output parameter filled by the trailing SELECT with the row's new timestamp.
                    cmd.Parameters.Add("@NewTimeStamp", SqlType.Timestamp).Direction = ParameterDirection.Output;
                    cmd.Parameters.Add("IndentAdministrativeUserId", SqlType.BigInt).Value = (object)IndentAdministrativeUserId ?? DBNull.Value;
                    
                    using (var reader = cmd.ExecuteReader())
                    {
                        // Anything other than one affected row, such as zero rows after a
                        // concurrency conflict, aborts before the manager data or the baselines
                        // are touched.
                        if (reader.RecordsAffected != 1)
                        {
                            throw new InvalidOperationException("OrderPositionReservationNotUpdated");
                        }
                    }

                    // The stored timestamp must be the new one, or the next update or delete on
                    // this object would fail its WHERE match.
                    _timestamp = (byte[])cmd.Parameters["@NewTimeStamp"].Value;
                }

            }
            // Must run before the baselines are reset below. Afterwards the changed-value
            // properties would be zero and nothing would be applied.
            UpdateManagerData();
            // The new baseline makes the next save see only the changes made after this one.
            // OrderedQuantityExtraOnLoad is reset the same way.
            LoadProperty(OrderedQuantityOnLoadProperty, ReadProperty(OrderedQuantityProperty));
            LoadProperty(OrderedQuantityExtraOnLoadProperty, ReadProperty(OrderedQuantityExtraProperty));
        }

        /// <summary>
        /// Takes OrderPositionId from the owning list, then inserts the row with all columns and
        /// reads back its generated timestamp in the same batch.
        /// </summary>
        private void Child_Insert()
        {
            var parentList = Parent as OrderPositionReservationList;
            LoadProperty(OrderPositionIdProperty, parentList.OrderPositionId);
            using (var cm = Database.GetConnectionManager())
            {
                using (var cmd = cm.CreateCommand())
                {
                    // The table has no identity or timestamp value supplied here. The SELECT after
                    // the INSERT reads the timestamp the database assigned, keyed by the
                    // client-generated id.
                    cmd.CommandText = "-- Einfach nur abspeichern\r\n" +
                        "INSERT INTO [dbo].[LinkOrderPositionIndentManagementData]\r\n" +
                        "            ([LinkOrderPositionIndentManagementDataId]\r\n" +
                        "            ,[IndentManagerPositionDataId]\r\n" +
                        "            ,[IndentManagerBettermentDataItemId]\r\n" +
                        "            ,[OrderPositionId]\r\n" +
                        "            ,[OrderedQuantityAmount]\r\n" +
                        "            ,[OrderedQuantityUnit]\r\n" +
                        "            ,[ReceivedQuantityAmount]\r\n" +
                        "            ,[ReceivedQuantityUnit]\r\n" +
                        "            ,[OrderedQuantityExtraAmount]\r\n" +
                        "            ,[OrderedQuantityExtraUnit]\r\n" +
                        "            ,[JobReference]\r\n" +
                        "            ,[DeliveryNotice]\r\n" +
                        "            ,[ContactNotice]\r\n" +
                        "            ,[IndentAdministrativeUserId])\r\n" +
                        "     VALUES\r\n" +
                        "           (@LinkOrderPositionIndentManagementDataId\r\n" +
                        "           ,@IndentManagerPositionDataId\r\n" +
                        "           ,@IndentManagerBettermentDataItemId\r\n" +
                        "           ,@OrderPositionId\r\n" +
                        "           ,@OrderedQuantityAmount\r\n" +
                        "           ,@OrderedQuantityUnit\r\n" +
                        "           ,@ReceivedQuantityAmount\r\n" +
                        "           ,@ReceivedQuantityUnit\r\n" +
                        "           ,@OrderedQuantityExtraAmount\r\n" +
                        "           ,@OrderedQuantityExtraUnit\r\n" +
                        "           ,@JobReference\r\n" +
                        "           ,@DeliveryNotice\r\n" +
                        "           ,@ContactNotice\r\n" +
                        "           ,@IndentAdministrativeUserId)\r\n" +
                        "\r\n" +
                        "SELECT \r\n" +
                        "    @NewTimeStamp = [timestamp] \r\n" +
                        "FROM \r\n" +
                        "    [LinkOrderPositionIndentManagementData] \r\n" +
                        "WHERE \r\n" +
                        "    [LinkOrderPositionIndentManagementData].[LinkOrderPositionIndentManagementDataId] = @LinkOrderPositionIndentManagementDataId";
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.Add("@LinkOrderPositionIndentManagementDataId", SqlType.UniqueIdentifier).Value = ReadProperty(LinkOrderPositionIndentManagementDataIdProperty);
                    var manId = ReadProperty(IndentManagerPositionDataIdProperty);
                    // Unset Guid ids are sent as DBNull rather than as Guid.Empty.
                    cmd.Parameters.Add("@IndentManagerPositionDataId", SqlType.UniqueIdentifier).Value = manId.HasValue ? manId.Value : (object)DBNull.Value;
                    var manBetterment = ReadProperty(IndentManagerBettermentDataIdProperty);
                    cmd.Parameters.Add("@IndentManagerBettermentDataItemId", SqlType.UniqueIdentifier).Value = manBetterment.HasValue ? manBetterment.Value : (object)DBNull.Value;
                    cmd.Parameters.Add("@OrderPositionId", SqlType.BigInt).Value = ReadProperty(OrderPositionIdProperty);
                    using (BypassPropertyChecks)
                    {
                        QuantitySqlConverter.FillCommand(cmd, "OrderedQuantity", OrderedQuantity);
                        QuantitySqlConverter.FillCommand(cmd, "ReceivedQuantity", ReceivedQuantity);
                        QuantitySqlConverter.FillCommand(cmd, "OrderedQuantityExtra", OrderedQuantityExtra);
                        // The three text columns are sent as VarChar(255).
                        cmd.Parameters.Add("JobReference", SqlType.VarChar, 255).Value = JobReference;
                        cmd.Parameters.Add("DeliveryNotice", SqlType.VarChar, 255).Value = DeliveryNotice;
                        cmd.Parameters.Add("ContactNotice", SqlType.VarChar, 255).Value = ContactNotice;
                        cmd.Parameters.Add("IndentAdministrativeUserId", SqlType.BigInt).Value = (object)IndentAdministrativeUserId ?? DBNull.Value;
                    }
                    cmd.Parameters.Add("@NewTimeStamp", SqlType.Timestamp).Direction = ParameterDirection.Output;
                    
                    using(var reader = cmd.ExecuteReader())
                    {
                        // The INSERT must add exactly one row, or the manager data stays
                        // untouched.
                        if (reader.RecordsAffected != 1)
                        {
                            throw new InvalidOperationException("OrderPositionReservationNotUpdated");
                        }
                    }
                    
                    _timestamp = (byte[])cmd.Parameters["@NewTimeStamp"].Value;
                }

            }
            // On a newly created object the baselines are zero, so the whole ordered and extra
            // quantities are added to the manager data. For example, ordering 6 lowers the
            // position's missing quantity by 6.
            UpdateManagerData();
            LoadProperty(OrderedQuantityOnLoadProperty, ReadProperty(OrderedQuantityProperty));
            LoadProperty(OrderedQuantityExtraOnLoadProperty, ReadProperty(OrderedQuantityExtraProperty));
        }

        /// <summary>
        /// Deletes the row only if its timestamp still matches, then reverses this reservation's
        /// effect on the manager data and recalculates the indent state.
        /// </summary>
        private void Child_DeleteSelf()
        {
            using (var cm = Database.GetConnectionManager())
            {
                using (var cmd = cm.CreateCommand())
                {

                    cmd.CommandText = "-- Einfach nur löschen\r\n" +
                        "DELETE FROM [LinkOrderPositionIndentManagementData] \r\n" +
                        "WHERE \r\n" +
                        "        [LinkOrderPositionIndentManagementData].[LinkOrderPositionIndentManagementDataId] = @LinkOrderPositionIndentManagementDataId\r\n" +
                        "    AND \r\n" +
                        "        [LinkOrderPositionIndentManagementData].[timestamp] = @TimeStamp";
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.Add("@LinkOrderPositionIndentManagementDataId", SqlType.UniqueIdentifier).Value = ReadProperty(LinkOrderPositionIndentManagementDataIdProperty);
                    cmd.Parameters.Add("@TimeStamp", SqlType.Timestamp).Value = _timestamp;
                    using (var reader = cmd.ExecuteReader())
                    {
                        // A timestamp mismatch or an already missing row leaves zero affected rows
                        // and throws before any manager data change.
                        if (reader.RecordsAffected != 1)
                        {
                            throw new InvalidOperationException("OrderPositionReservationNotDeleted");
                        }
                    }

                }

            }
            // Zeroing both quantities while the baselines stay unchanged makes the deltas the
            // negatives of the saved amounts. With 10 saved, the change is -10, and
            // UpdateManagerData raises the position's missing quantity by 10.
            LoadProperty(OrderedQuantityProperty, ReadProperty(OrderedQuantityProperty).CreateZero());
            LoadProperty(OrderedQuantityExtraProperty, ReadProperty(OrderedQuantityExtraProperty).CreateZero());
            UpdateManagerData();
            // Runs after the manager data is saved, so the indent state is recalculated from the
            // reduced quantities.
            IndentStateCalculator.UpdateIndentState(ReadProperty(IndentIdProperty));
        }
        #endregion

        /// <summary>
        /// Loads the manager item by IndentPositionId, applies the current deltas in memory and
        /// saves it once at the end. The branch follows which manager id is set.
        /// </summary>
        private void UpdateManagerData()
        {
            var indentManagerPosition = IndentManagerPositionDataItem.GetByIndentPositionId(IndentPositionId);
            if(IndentManagerPositionDataId != null)
            {
                // Position branch. Ordered 10 to 14 and extra 2 to 5 give deltas of 4 and 3.
                // Missing drops by 4, ordered rises by 7 and the correction rises by 3.
                indentManagerPosition.ArticleQuantityMissing -= OrderedQuantityChangedValue;
                indentManagerPosition.ArticleQuantityOrdered += OrderedQuantityChangedValue + OrderedQuantityExtraChangedValue;
                indentManagerPosition.IndentQuantityCorrection += OrderedQuantityExtraChangedValue;
                // Betterments follow the indent quantity correction: when the extra quantity
                // changed, its delta scaled by each ratio is added to the to-order total.
                // Betterments with no ToOrder value are left unchanged.
                if(OrderedQuantityExtraChangedValue.Amount != 0 && indentManagerPosition.ManagerBetterments.Count != 0)
                {
                    foreach (var betterment in indentManagerPosition.ManagerBetterments)
                    {
                        if(betterment.BettermentQuantityToOrder != null)
                        {
                            betterment.BettermentQuantityToOrder += OrderedQuantityExtraChangedValue * betterment.RatioToPosition;
                        }
                    }
                }
            } else
            {
                // Betterment branch. The cast assumes IndentManagerBettermentDataId has a value
                // whenever IndentManagerPositionDataId is null.
                var betterment = indentManagerPosition.ManagerBetterments.GetByDataId((Guid)IndentManagerBettermentDataId);
                // The order delta is converted into betterment terms by that betterment's ratio.
                // For example, a delta of 4 with a ratio of 2 moves 8 from to-order to ordered.
                var moveQuantity = OrderedQuantityChangedValue * betterment.RatioToPosition;
                betterment.BettermentQuantityToOrder = Quantity.SaveSub(betterment.BettermentQuantityToOrder,moveQuantity);
                betterment.BettermentQuantityOrdered = Quantity.SaveSum(betterment.BettermentQuantityOrdered, moveQuantity);
                // Without OrderClosing, the same moved quantity also leaves orderable and is added
                // to not-delivered. With it set, the position's missing quantity is reduced
                // instead.
                if(!OrderClosing)
                {
                    betterment.BettermentQuantityOrderable = Quantity.SaveSub(betterment.BettermentQuantityOrderable, moveQuantity);
                    betterment.BettermentQuantityNotDelivered = Quantity.SaveSum(betterment.BettermentQuantityNotDelivered, moveQuantity);
                } else
                {
                    // This is there because if you delete a number of reservations we do not know the next one
                    var loadedEntry = indentManagerPosition.ManagerBetterments.GetNextItemWithValueBySortNumber(1);
                    while (loadedEntry.IndentBettermentSortNumber < betterment.IndentBettermentSortNumber)
                    {
                        betterment.BettermentQuantityToOrder = Quantity.SaveSub(betterment.BettermentQuantityToOrder, moveQuantity);
                        loadedEntry = indentManagerPosition.ManagerBetterments.GetNextItemWithValueBySortNumber(loadedEntry.IndentBettermentSortNumber + 1);
                    }
                    indentManagerPosition.ArticleQuantityMissing -= OrderedQuantityChangedValue;
                }
            }
            indentManagerPosition.Save();
        }

        /// <summary>
        /// Set by the caller before saving. It only changes the betterment branch of
        /// UpdateManagerData.
        /// </summary>
        public bool OrderClosing { get; set; }

        /// <summary>
        /// Creates a new child through the data portal, which calls Child_Create with the given
        /// unit.
        /// </summary>
        [RunLocal]
        internal static OrderPositionReservation NewObject(Unit initialUnit)
        {
            return DataPortal.CreateChild<OrderPositionReservation>(initialUnit);
        }

        /// <summary>
        /// Wraps Child_Fetch. The reader must already be on the row to load.
        /// </summary>
        internal static OrderPositionReservation GetObject(SafeDataReader dr)
        {
            return DataPortal.FetchChild<OrderPositionReservation>(dr);
        }
        /// <summary>
        /// Marks OrderedQuantity invalid when it exceeds OrderedQuantityMax. For example, max 10
        /// and ordered 12 gives an error, while ordered 10 passes.
        /// </summary>
        class CheckOrderedAmountRule : BusinessRule
        {
            public CheckOrderedAmountRule(Csla.Core.IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                // Lists the primary property as input so CSLA provides its value to the rule
                // context.
                InputProperties = new System.Collections.Generic.List<Csla.Core.IPropertyInfo>
                {
                    PrimaryProperty
                };
            }
            protected override void Execute(RuleContext context)
            {
                // The rule only applies to OrderPositionReservation targets. Any other target type
                // leaves the result without errors.
                var target = context.Target as OrderPositionReservation;
                if (target == null)
                {
                    return;
                }

                if (target.OrderedQuantity > target.OrderedQuantityMax)
                {
                    // The message text comes from the translator service of the business rules
                    // context. The key is "CantOrderMoreThanNeeded".
                    var translatorModule = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                    var message = translatorModule.GetLanguageString("CantOrderMoreThanNeeded");

                    context.AddErrorResult(PrimaryProperty, message);
                }
            }
        }
    }
}
