using System;
using System.Linq;
using System.Text;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Models.Criterias;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.Common;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models.Common
{
    [Serializable]
    public class BettermentDetails : BusinessBase<BettermentDetails>
    {
        private static long _nextId = 0;
        #region Properties

        #region BettermentDetailsId

        /// <summary>
        /// Maintains metadata about <see cref="BettermentDetailsId"/> property.
        /// </summary>
        private static readonly PropertyInfo<long> BettermentDetailsIdProperty = RegisterProperty<long>(p => p.BettermentDetailsId);
        /// <summary>
        /// Gets the BettermentDetails Id.
        /// </summary>
        /// <value>The BettermentDetails Id.</value>
        public long BettermentDetailsId
        {
            get { return GetProperty<long>(BettermentDetailsIdProperty); }
            private set { SetProperty<long>(BettermentDetailsIdProperty, value); }
        }

        #endregion

        #region CustomerId

        /// <summary>
        /// Maintains metadata about <see cref="CustomerId"/> property.
        /// </summary>
        private static readonly PropertyInfo<long?> CustomerIdProperty = RegisterProperty<long?>(p => p.CustomerId);
        /// <summary>
        /// Gets or sets the Customer Id.
        /// </summary>
        /// <value>The Customer Id.</value>
        public long? CustomerId
        {
            get { return GetProperty<long?>(CustomerIdProperty); }
            set { SetProperty<long?>(CustomerIdProperty, value); }
        }

        #endregion

        #region Name
        /// <summary>
        /// Maintains metadata about <see cref="BettermentTypeName"/> property.
        /// </summary>
        private static readonly PropertyInfo<string> BettermentTypeNameProperty = RegisterProperty<string>(p => p.BettermentTypeName);
        /// <summary>
        /// Gets or sets the betterment type name.
        /// </summary>
        /// <value>The name.</value>
        public string BettermentTypeName
        {
            get { return GetProperty<string>(BettermentTypeNameProperty); }
            set { SetProperty<string>(BettermentTypeNameProperty, value); }
        }
        #endregion

        #region BettermentDetailsNotice
        /// <summary>
        /// Maintains metadata about <see cref="BettermentDetailsNotice"/> property.
        /// </summary>
        private static readonly PropertyInfo<string> BettermentDetailsNoticeProperty = RegisterProperty<string>(p => p.BettermentDetailsNotice);
        /// <summary>
        /// Gets or sets the notice.
        /// </summary>
        /// <value>The notice.</value>
        public string BettermentDetailsNotice
        {
            get { return GetProperty<string>(BettermentDetailsNoticeProperty); }
            set { SetProperty<string>(BettermentDetailsNoticeProperty, value); }
        }
        #endregion

        #region BettermentPositionText
        /// <summary>
        /// Maintains metadata about <see cref="BettermentPositionText"/> property.
        /// </summary>
        private static readonly PropertyInfo<string> BettermentPositionTextProperty = RegisterProperty<string>(p => p.BettermentPositionText);
        /// <summary>
        /// Gets or sets the betterment position text.
        /// </summary>
        /// <value>The position text.</value>
        public string BettermentPositionText
        {
            get { return GetProperty<string>(BettermentPositionTextProperty); }
            set { SetProperty<string>(BettermentPositionTextProperty, value); }
        }
        #endregion

        #region Format
        /// <summary>
        /// Maintains metadata about <see cref="Format"/> property.
        /// </summary>
        private static readonly PropertyInfo<string> FormatProperty = RegisterProperty<string>(p => p.Format);
        /// <summary>
        /// Gets or sets the format.
        /// </summary>
        /// <value>The format.</value>
        public string Format
        {
            get { return GetProperty<string>(FormatProperty); }
            set { SetProperty<string>(FormatProperty, value); }
        }
        #endregion

        #region BettermentDetailsColors
        /// <summary>
        /// Maintains metadata about <see cref="BettermentDetailsColors"/> property.
        /// </summary>
        private static readonly PropertyInfo<BettermentDetailsColorList> BettermentDetailsColorsProperty = RegisterProperty<BettermentDetailsColorList>(p => p.Colors, RelationshipTypes.Child);
        /// <summary>
        /// Gets the BettermentDetailsColors value.
        /// </summary>
        /// <value>The BettermentDetailsColors.</value>
        public BettermentDetailsColorList BettermentDetailsColors
        {
            get
            {
                // The colour list is created on first access. Objects built by a create path then
                // always have a list, even with no colours, and Colors never dereferences a
                // missing child.
                if (!FieldManager.FieldExists(BettermentDetailsColorsProperty))
                {
                    LoadProperty(BettermentDetailsColorsProperty, BettermentDetailsColorList.CreateNew());
                }
                return GetProperty(BettermentDetailsColorsProperty);
            }
        }
        #endregion

        #region Colors
        /// <summary>
        /// Gets the Colors list.
        /// </summary>
        /// <value>The Colors.</value>
        public string Colors
        {
            get { return BettermentDetailsColors.ColorString; }
        }
        #endregion
         
        #region Timestamp

        /// <summary>
        /// Maintains metadata about <see cref="Timestamp"/> property.
        /// </summary>
        public static PropertyInfo<byte[]> TimestampProperty = RegisterProperty<byte[]>(p => p.Timestamp);
        /// <summary>
        /// Gets or sets the row timestamp.
        /// </summary>
        /// <value>The row timestamp.</value>
        private byte[] Timestamp
        {
            get { return GetProperty<byte[]>(TimestampProperty); }
            set { SetProperty<byte[]>(TimestampProperty, value); }
        }
        #endregion

        #endregion

        #region Rules
        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();
            // Priority 1 makes the unique-name check run after any priority-0 rules on the same
            // property.
            BusinessRules.AddRule(new BettermentDetailsExistsCommand.UniqueBettermentTypeNameRule(BettermentTypeNameProperty) { Priority = 1 });
        }
        #endregion

        #region Factory Methods
        /// <summary>
        /// RunLocal keeps creation on the client, so no database call is made just to build a blank
        /// object with a temporary id.
        /// </summary>
        [Csla.RunLocal]
        public static BettermentDetails NewBettermentDetails(long customerId)
        {
            return DataPortal.Create<BettermentDetails>(customerId);
        }
        public static BettermentDetails NewBettermentDetails(BettermentDetails source)
        {
            return DataPortal.Create<BettermentDetails>(source);
        }
        public static BettermentDetails GetByPrimaryId(long bettermentDetailsId)
        {
            return DataPortal.Fetch<BettermentDetails>(new GetByIdCriteria(bettermentDetailsId));
        }
        #endregion

        #region Data Access - Create

        protected void DataPortal_Create(long customerId)
        {
            using (BypassPropertyChecks)
            {

                // Temporary ids count down from -1 and are shared by every instance in the
                // process, so unsaved objects never collide with each other or with positive
                // database identities. Insert replaces the id with the identity read back from the
                // database.
                BettermentDetailsId = System.Threading.Interlocked.Decrement(ref _nextId);
                CustomerId = customerId;

                // An eight-byte zero timestamp stands in for the row version until the insert
                // returns the real one.
                Timestamp = new byte[8];
            }
            base.DataPortal_Create();
        }
        /// <summary>
        /// Handles the create.
        /// </summary>
        /// <param name="source">The ValueObject.</param>
        [Csla.RunLocal]
        protected void DataPortal_Create(BettermentDetails source)
        {
            using (BypassPropertyChecks)
            {
                // Only the field values and colour entries are copied. The copy gets its own
                // temporary id and a blank timestamp, so it is saved as a separate new row rather
                // than as an update of the source.
                BettermentDetailsId = System.Threading.Interlocked.Decrement(ref _nextId);
                CustomerId = source.CustomerId;
                BettermentTypeName = source.BettermentTypeName;
                BettermentDetailsNotice = source.BettermentDetailsNotice;
                BettermentPositionText = source.BettermentPositionText;
                Format = source.Format;
                Timestamp = new byte[8];
                foreach (BettermentDetailsColorItem item in source.BettermentDetailsColors)
                {
                    // Each colour becomes a new child that keeps only ColorId and Notice. The
                    // source's link ids and timestamps are not carried over, so every link row is
                    // inserted again for the copy.
                    BettermentDetailsColorItem newItem = BettermentDetailsColorItem.NewObject();
                    newItem.ColorId = item.ColorId;
                    newItem.Notice = item.Notice;
                    BettermentDetailsColors.Add(newItem);
                }
            }
            base.DataPortal_Create();
        }
        #endregion

        #region Data access - Fetch
        /// <summary>
        /// Populates business object when fetching data from database.
        /// </summary>
        /// <param name="criteria">Criteria used to fetch data.</param>
        /// <remarks>
        /// Protected method <see cref="DataPortal_Fetch" /> is used to reterieve single business object containing full information.
        /// By defining it as protected we ensure that clients would refresh object using provided method of collection,
        /// so it would ensure business logic to be common for all calls.
        /// </remarks>
        protected void DataPortal_Fetch(GetByIdCriteria criteria)
        {
            using (BypassPropertyChecks)
            {

                using (var cm = Database.GetConnectionManager())
                {

                    using (var cmd = cm.CreateCommand())
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.CommandText = @"
SELECT 
	[BettermentDetails].[BettermentDetailsId] ,
	[BettermentDetails].[CustomerId] ,
	[BettermentDetails].[BettermentTypeName] ,
	[BettermentDetails].[BettermentDetailsNotice] ,
	[BettermentDetails].[BettermentPosition] ,
	[BettermentDetails].[Format],
	[BettermentDetails].[TIMESTAMP]
FROM
	[BettermentDetails]
WHERE
	[BettermentDetails].[BettermentDetailsId] = @BettermentDetailsId

SELECT 
	[LinkBettermentDetailsColor].[LinkBettermentDetailsColorId] ,
	[LinkBettermentDetailsColor].[BettermentDetailsId] ,
	[LinkBettermentDetailsColor].[ColorId] ,
	[LinkBettermentDetailsColor].[Counter] ,
	[LinkBettermentDetailsColor].[Notice],
	[LinkBettermentDetailsColor].[TIMESTAMP]
FROM 
	[LinkBettermentDetailsColor] 
WHERE 
	[LinkBettermentDetailsColor].[BettermentDetailsId] = @BettermentDetailsId";
                        cmd.Parameters.AddWithValue("BettermentDetailsId", criteria.PrimaryId);
                        using (SafeDataReader dr = cmd.ExecuteSafeReader())
                        {
                            // The result of Read is ignored, so the first result set must contain
                            // a row for the requested id. The column ordinals below follow the
                            // order of the first SELECT and must change together with it.
                            dr.Read();
                            BettermentDetailsId = dr.GetInt64(0);
                            CustomerId = dr.GetInt64(1);
                            BettermentTypeName = dr.GetString(2);
                            BettermentDetailsNotice = dr.GetString(3);
                            BettermentPositionText = dr.GetString(4);
                            Format = dr.GetString(5);
                            Timestamp = new byte[8];
                            // GetBytes copies exactly eight bytes, which is the size of a SQL
                            // Server rowversion value.
                            dr.GetBytes(6, 0L, Timestamp, 0, 8);
                            FetchChildren(dr);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Populates child collections when fetching data from database.
        /// </summary>
        /// <param name="dr">The dr.</param>
        /// <remarks>
        /// Method <see cref="FetchChildren" /> is used to reterieve list of child objects from database.
        /// </remarks>
        private void FetchChildren(Csla.Data.SafeDataReader dr)
        {
            // Moving to the second result set reaches the colour links. FetchChildren must
            // therefore run only after the header row has been read.
            dr.NextResult();
            LoadProperty(BettermentDetailsColorsProperty, BettermentDetailsColorList.Fetch(dr));
        }
        #endregion

        #region Data Access - Insert

        /// <summary>
        /// Inserts new object into database.
        /// </summary>
        /// <remarks>
        /// The new identity and timestamp are read back from the database, after which the child objects are saved.
        /// All database calls are wrapped in a single transaction.
        /// </remarks>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Insert()
        {
            using (BypassPropertyChecks)
            {
                using (var cm = Database.GetConnectionManager())
                {
                    using (var cmd = cm.CreateCommand())
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        // SizeId and IsBase are always written as 1. DeleteSelf later clears
                        // IsBase instead of removing the row.
                        cmd.CommandText = @"
INSERT INTO [BettermentDetails]
        ( [CustomerId] ,
          [BettermentTypeName] ,
          [BettermentDetailsNotice] ,
          [BettermentPosition] ,
          [SizeId] ,
          [IsBase] ,
          [Format]
        )
VALUES  ( @CustomerId , -- CustomerId - bigint
          @BettermentTypeName , -- BettermentTypeName - varchar(max)
          @BettermentDetailsNotice , -- BettermentDetailsNotice - varchar(max)
          @BettermentPosition , -- BettermentPosition - varchar(max)
          1 , -- SizeId - bigint
          1 , -- IsBase - bit
          @Format -- Format - varchar(max)
        )

SET @BettermentDetailsId = SCOPE_IDENTITY();

SELECT 
    @Timestamp = [TIMESTAMP]
FROM 
    BettermentDetails 
WHERE 
    BettermentDetailsId = @BettermentDetailsId";
                        cmd.Parameters.Add("CustomerId", Devart.Data.SqlServer.SqlType.BigInt).Value = CustomerId;
                        cmd.Parameters.Add("BettermentTypeName", Devart.Data.SqlServer.SqlType.VarChar).Value = BettermentTypeName;
                        cmd.Parameters.Add("BettermentDetailsNotice", Devart.Data.SqlServer.SqlType.VarChar).Value = BettermentDetailsNotice;
                        cmd.Parameters.Add("BettermentPosition", Devart.Data.SqlServer.SqlType.VarChar).Value = BettermentPositionText;
                        cmd.Parameters.Add("Format", Devart.Data.SqlServer.SqlType.VarChar).Value = Format;
                        cmd.Parameters.Add("BettermentDetailsId", Devart.Data.SqlServer.SqlType.BigInt).Direction = System.Data.ParameterDirection.Output;
                        cmd.Parameters.Add("Timestamp", Devart.Data.SqlServer.SqlType.Timestamp).Direction = System.Data.ParameterDirection.Output;
                        cmd.ExecuteNonQuery();
                        Timestamp = new byte[8];
                        // The output timestamp and identity replace the temporary values and must
                        // be set before the children are saved, because the children take the
                        // parent's id from this object.
                        Timestamp = (byte[])cmd.Parameters["Timestamp"].Value;
                        BettermentDetailsId = (long)cmd.Parameters["BettermentDetailsId"].Value;
                    }
                    // Children are saved inside the same TransactionScope as the header insert, so
                    // a failure in a colour row also undoes the header.
                    FieldManager.UpdateChildren(this);
                }
            }
        }

        #endregion

        #region Data access - Delete
        /// <summary>
        /// Deletes the object from database.
        /// </summary>
        /// <remarks>
        /// The row is not removed; it is only marked as no longer being a base entry.
        /// </remarks>
        protected override void DataPortal_DeleteSelf()
        {
            using (BypassPropertyChecks)
            {
                using (var cm = Database.GetConnectionManager())
                {
                    using (var cmd = cm.CreateCommand())
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        // The row and its colour links stay in the table. Only the base flag is
                        // cleared, and the stored timestamp is not checked.
                        cmd.CommandText = "UPDATE [BettermentDetails] SET [IsBase] = 0 WHERE [BettermentDetailsId] = @BettermentDetailsId";
                        cmd.Parameters.Add("BettermentDetailsId", Devart.Data.SqlServer.SqlType.BigInt).Value = BettermentDetailsId;
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }
        #endregion

    }
}
