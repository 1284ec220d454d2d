/*
 * Holds precalculated processing quantities for one indent position as a CSLA editable business
 * object, with a child list of manager betterment entries. A new item is built locally from an
 * IndentPosition. At that point the whole requested quantity counts as missing and every other
 * quantity is zero, and the item writes its new id back into that position. Existing items are
 * loaded in one of two ways: from a reader a caller already holds, or by a two-result-set query
 * keyed by position id or item id, where the first set fills this object and the second fills the
 * betterment list. Insert, update and delete run plain SQL, save children inside the same
 * connection scope, and carry a row timestamp from fetch to update.
 */
using System;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.Factories
{
    /// <summary>
    /// positionsbezogene bearbeitungsdaten werden je position vorkalkuliert
    /// und für schnelle enduserabfragen gehalten
    /// </summary>
    [Serializable]
    public class IndentManagerPositionDataItem : BusinessBase<IndentManagerPositionDataItem>
    {
        //alle Zahlen in der Datenbank im Basistyp mit der ensprechenden Einheit Typische Werte sind z.B. angeforderte Artikelanzahl  + Verpackungseinheit 

        private static readonly PropertyInfo<ManagerBettermentList> ManagerBettermentsProperty = RegisterProperty<ManagerBettermentList>(p => p.ManagerBetterments, RelationshipTypes.Child);
        private static readonly PropertyInfo<Quantity> IndentQuantityProperty = RegisterProperty<Quantity>(p => p.IndentQuantity);
        private static readonly PropertyInfo<Quantity> IndentQuantityCorrectionProperty = RegisterProperty<Quantity>(p => p.IndentQuantityCorrection);

        private static readonly PropertyInfo<Quantity> ArticleQuantityMissingProperty = RegisterProperty<Quantity>(p => p.ArticleQuantityMissing);
        private static readonly PropertyInfo<Quantity> ArticleQuantityReservatedProperty = RegisterProperty<Quantity>(p => p.ArticleQuantityReservated);
        private static readonly PropertyInfo<Quantity> ArticleQuantityOrderedProperty = RegisterProperty<Quantity>(p => p.ArticleQuantityOrdered);

        private static readonly PropertyInfo<Quantity> CustomerQuantityDeliverableProperty = RegisterProperty<Quantity>(p => p.CustomerQuantityDeliverable);
        private static readonly PropertyInfo<Quantity> CustomerQuantityPackableProperty = RegisterProperty<Quantity>(p => p.CustomerQuantityPackable);
        private static readonly PropertyInfo<Quantity> CustomerQuantityDeliveredProperty = RegisterProperty<Quantity>(p => p.CustomerQuantityDelivered);

        /// <summary>
        /// Id of the IndentPosition this item belongs to; DataPortal_Fetch(long) looks the row up
        /// by this value.
        /// </summary>
        private static readonly PropertyInfo<long> IndentPositionIdProperty = RegisterProperty<long>(p => p.IndentPositionId);
        private static readonly PropertyInfo<int> IndentPositionSortNumberProperty = RegisterProperty<int>(p => p.IndentPositionSortNumber);

        /// <summary>
        /// Primary key of the row. Its property has no setter, so it is set only by Guid.NewGuid in
        /// DataPortal_Create or by loading column 0 in FetchDataFromReader.
        /// </summary>
        private static readonly PropertyInfo<Guid> IndentManagerPositionDataIdProperty = RegisterProperty<Guid>(p => p.IndentManagerPositionDataId);
        private static readonly PropertyInfo<long> LinkArticleColorSizeIdProperty = RegisterProperty<long>(p => p.LinkArticleColorSizeId);
        /// <summary>
        /// Nullable; a null value is written as DBNull on insert and update, and a NULL column is
        /// read back as null.
        /// </summary>
        private static readonly PropertyInfo<long?> HandleLacsProperty = RegisterProperty<long?>(p => p.HandleLacs);
        /// <summary>
        /// The property has no setter and only FetchDataFromReader loads it, so a newly created
        /// item keeps the default false and inserts it that way.
        /// </summary>
        private static readonly PropertyInfo<bool> IsClosedProperty = RegisterProperty<bool>(p => p.IsClosed);

        /// <summary>
        /// Row version of the database row, read as column 22 on fetch and returned by the server
        /// after insert and update. DataPortal_Update sends it back, so the UPDATE only matches the
        /// row while its stored timestamp still equals this value.
        /// </summary>
        private byte[] _timestamp;

        #region Factory Methods

        /// <summary>
        /// Private so that instances come only through the static factory methods and the CSLA data
        /// portal.
        /// </summary>
        private IndentManagerPositionDataItem()
        {
        } 
        #endregion
        public ManagerBettermentList ManagerBetterments {
            get
            {
                // The betterment list is loaded only by the two id-based fetches. After
                // DataPortal_Create or the reader-only fetch, the field does not exist, so an
                // empty new list is put in place and callers never see null.
                if (!FieldManager.FieldExists(ManagerBettermentsProperty))
                {
                    LoadProperty(ManagerBettermentsProperty, ManagerBettermentList.CreateNew());
                }
                return GetProperty(ManagerBettermentsProperty);
            }
        }

        public Quantity IndentQuantity
        {
            get
            {
                return GetProperty(IndentQuantityProperty);
            }
            // Internal setter: only code in this assembly can change the requested quantity, and
            // the change goes through SetProperty, so rules and dirty tracking apply.
            internal set
            {
                SetProperty(IndentQuantityProperty, value);
            }
        }

        public Quantity IndentQuantityCorrection
        {
            get
            {
                return GetProperty(IndentQuantityCorrectionProperty);
            }
            // Public setter; DataPortal_Create sets the correction to zero and saving persists
            // whatever value it holds.
            set
            {
                SetProperty(IndentQuantityCorrectionProperty, value);
            }
        }
        public Quantity ArticleQuantityMissing
        {
            get
            {
                return GetProperty(ArticleQuantityMissingProperty);
            }
            // The missing quantity is subtracted from IndentQuantity in IndentMinimumQuantity, so
            // changing it changes that derived value too.
            set
            {
                SetProperty(ArticleQuantityMissingProperty, value);
            }
        }
        public Quantity ArticleQuantityReservated
        {
            get
            {
                return GetProperty(ArticleQuantityReservatedProperty);
            }
            set
            {
                SetProperty(ArticleQuantityReservatedProperty, value);
            }
        }
        public Quantity ArticleQuantityOrdered
        {
            get
            {
                return GetProperty(ArticleQuantityOrderedProperty);
            }
            set
            {
                SetProperty(ArticleQuantityOrderedProperty, value);
            }
        }
        public Quantity CustomerQuantityDeliverable
        {
            get
            {
                return GetProperty(CustomerQuantityDeliverableProperty);
            }
            set
            {
                SetProperty(CustomerQuantityDeliverableProperty, value);
            }
        }
        public Quantity CustomerQuantityPackable
        {
            get
            {
                return GetProperty(CustomerQuantityPackableProperty);
            }
            set
            {
                SetProperty(CustomerQuantityPackableProperty, value);
            }
        }
        public Quantity CustomerQuantityDelivered
        {
            get
            {
                return GetProperty(CustomerQuantityDeliveredProperty);
            }
            set
            {
                SetProperty(CustomerQuantityDeliveredProperty, value);
            }
        }

        /// <summary>
        /// Public setter: the value is written back to the row on update, so it can move the item
        /// to another position id.
        /// </summary>
        public long IndentPositionId
        {
            get
            {
                return GetProperty(IndentPositionIdProperty);
            }
            set
            {
                SetProperty(IndentPositionIdProperty, value);
            }
        }

        public int IndentPositionSortNumber
        {
            get
            {
                return GetProperty(IndentPositionSortNumberProperty);
            }
            // Private setter: the sort number comes only from the IndentPosition on create or from
            // the database on fetch.
            private set
            {
                SetProperty(IndentPositionSortNumberProperty, value);
            }
        }

        /// <summary>
        /// Read-only; see the field comment for how the id is assigned.
        /// </summary>
        public Guid IndentManagerPositionDataId
        {
            get
            {
                return GetProperty(IndentManagerPositionDataIdProperty);
            }
        }

        public long LinkArticleColorSizeId
        {
            get
            {
                return GetProperty(LinkArticleColorSizeIdProperty);
            }
            // Internal setter: only this assembly changes the linked article/color/size id; it is
            // copied from the IndentPosition on create.
            internal set
            {
                SetProperty(LinkArticleColorSizeIdProperty, value);
            }
        }

        public long? HandleLacs
        {
            get
            {
                return this.GetProperty(HandleLacsProperty);
            }
            set
            {
                this.SetProperty(HandleLacsProperty, value);
            }
        }


        public bool IsClosed
        {
            get
            {
                return GetProperty(IsClosedProperty);
            }
        }

        #region Calculated Properties

        /// <summary>
        /// Die anfragemenge muß am ende an die angeforderte Menge herankommen beim anfordern entspricht sie der angeforderten menge abzüglich der fehlmenge.
        /// </summary>
        public Quantity IndentMinimumQuantity
        {
            // Computed on every read and never stored: requested quantity minus missing quantity.
            // For example, requested 100 with 30 missing gives 70. Right after DataPortal_Create,
            // missing equals requested, so the result is zero. How mismatched units subtract is up
            // to the Quantity type.
            get { return this.IndentQuantity - this.ArticleQuantityMissing; }
        }

        #endregion




        //erstellung der daten für ein indentaposition die noch nicht in der Datenbank bearbeitet wird
        [RunLocal]
        private void DataPortal_Create(IndentPosition indentPosition)
        {
            // Runs the base parameterless create logic first, then fills the fields from the
            // position.
            DataPortal_Create();

            // LoadProperty is needed here because the id property has no setter.
            LoadProperty(IndentManagerPositionDataIdProperty, Guid.NewGuid());
            IndentPositionId = indentPosition.IndentPositionId;
            IndentPositionSortNumber = indentPosition.SortNumber;
            IndentQuantity = indentPosition.Quantity;
            // Nothing is reserved or ordered yet, so the full requested quantity starts as
            // missing.
            ArticleQuantityMissing = indentPosition.Quantity;
            LinkArticleColorSizeId = indentPosition.LinkArticleColorSizeId;

            // Each zero value comes from its own CreateZero call on the position's quantity rather
            // than a literal, so it is derived from that quantity.
            IndentQuantityCorrection = indentPosition.Quantity.CreateZero();
            ArticleQuantityReservated = indentPosition.Quantity.CreateZero();
            ArticleQuantityOrdered = indentPosition.Quantity.CreateZero();
            CustomerQuantityPackable = indentPosition.Quantity.CreateZero();
            CustomerQuantityDeliverable = indentPosition.Quantity.CreateZero();
            CustomerQuantityDelivered = indentPosition.Quantity.CreateZero();

            // Writes back into the IndentPosition that was passed in: it links the position to
            // this item's id and sets the position's minimum and correction quantities to zero.
            // Callers of CreateNew therefore see their position argument change.
            indentPosition.IndentManagerPositionDataId = this.IndentManagerPositionDataId;
            indentPosition.SetIndentMinimumQuantity(indentPosition.Quantity.CreateZero());
            indentPosition.QuantityCorrection = indentPosition.Quantity.CreateZero();

        }

        //datenORM für einfache Datenbereitstelung
        private void DataPortal_Fetch(SafeDataReader dr)
        {
            // Used when a parent has already moved the reader to a row whose columns follow
            // FetchDataFromReader's order. Only the item columns are read; betterments stay
            // unloaded until the ManagerBetterments getter supplies an empty list.
            FetchDataFromReader(dr);
        }

        /// <summary>
        /// Loads by position id with a batch of two SELECTs. The first returns the item row. The
        /// second returns betterment rows joined to IndentBetterment for the ratio columns,
        /// filtered by IndentBetterment.IndentPositionId rather than by this item's id.
        /// </summary>
        private void DataPortal_Fetch(long indentPostionId)
        {
            using (var connection = Database.GetConnectionManager())
            {

                using (var command = connection.CreateCommand())
                {


                    command.CommandText = string.Concat(@"-- selektieren für eine Position
SELECT 
    [IndentManagerPositionData].[IndentManagerPositionDataId],
    [IndentManagerPositionData].[IndentPositionId],
    [IndentManagerPositionData].[IndentPositionSortNumber],
    [IndentManagerPositionData].[LinkArticleColorSizeId],
    [IndentManagerPositionData].[HandleLacs],
    [IndentManagerPositionData].[IsClosed],
    [IndentManagerPositionData].[IndentQuantityAmount],
    [IndentManagerPositionData].[IndentQuantityUnit],
    [IndentManagerPositionData].[IndentQuantityCorrectionAmount],
    [IndentManagerPositionData].[IndentQuantityCorrectionUnit],
    [IndentManagerPositionData].[ArticleQuantityMissingAmount],
    [IndentManagerPositionData].[ArticleQuantityMissingUnit],
    [IndentManagerPositionData].[ArticleQuantityReservatedAmount],
    [IndentManagerPositionData].[ArticleQuantityReservatedUnit],
    [IndentManagerPositionData].[ArticleQuantityOrderedAmount],
    [IndentManagerPositionData].[ArticleQuantityOrderedUnit],
    [IndentManagerPositionData].[CustomerQuantityPackableAmount],
    [IndentManagerPositionData].[CustomerQuantityPackableUnit],
    [IndentManagerPositionData].[CustomerQuantityDeliverableAmount],
    [IndentManagerPositionData].[CustomerQuantityDeliverableUnit],
    [IndentManagerPositionData].[CustomerQuantityDeliveredAmount],
    [IndentManagerPositionData].[CustomerQuantityDeliveredUnit],
    [IndentManagerPositionData].[timestamp]
FROM 
    [IndentManagerPositionData] 
WHERE 
    [IndentManagerPositionData].[IndentPositionId] = @IndentPositionId

SELECT 
    [IndentManagerBettermentData].[IndentManagerBettermentDataId],
    [IndentManagerBettermentData].[IndentManagerPositionDataId],
    [IndentManagerBettermentData].[IndentBettermentId],
    [IndentManagerBettermentData].[IndentBettermentSortNumber],
    [IndentManagerBettermentData].[LinkArticleColorSizeId],
    [IndentManagerBettermentData].[BettermentQuantityToOrderAmount],
    [IndentManagerBettermentData].[BettermentQuantityToOrderUnit],
    [IndentManagerBettermentData].[BettermentQuantityOrderableAmount],
    [IndentManagerBettermentData].[BettermentQuantityOrderableUnit],
    [IndentManagerBettermentData].[BettermentQuantityOrderedAmount],
    [IndentManagerBettermentData].[BettermentQuantityOrderedUnit],
    [IndentManagerBettermentData].[BettermentQuantityNotDeliveredAmount],
    [IndentManagerBettermentData].[BettermentQuantityNotDeliveredUnit],
    [IndentManagerBettermentData].[timestamp],
    [IndentBetterment].[RatioToPositionNumeratorAmount],
    [IndentBetterment].[RatioToPositionNumeratorUnit],
    [IndentBetterment].[RatioToPositionDenominatorAmount],
    [IndentBetterment].[RatioToPositionDenominatorUnit]
FROM 
    [IndentManagerBettermentData] 
        INNER JOIN [IndentBetterment] ON [IndentManagerBettermentData].[IndentBettermentId] = [IndentBetterment].[IndentBettermentId]
WHERE [IndentBetterment].[IndentPositionId] = @IndentPositionId");


                    command.CommandType = System.Data.CommandType.Text;

                    // The id is passed as a typed BigInt parameter, not concatenated into the SQL
                    // text.
                    command.Parameters.Add("@IndentPositionId", SqlType.BigInt).Value = indentPostionId;

                    using (SafeDataReader dr = command.ExecuteSafeReader())
                    {
                        // Only the first row is read. If no row exists, DataNotFoundException
                        // carries the id, and the betterment set is never read.
                        if (dr.Read())
                        {
                            FetchDataFromReader(dr);
                        }
                        else
                        {
                            throw new DataNotFoundException(string.Format("PositionDataItemNotFound for IndentPositionId:{0}", indentPostionId));
                        }

                        // Moves to the second result set; this must come before GetList, otherwise
                        // the list would be read from the item set.
                        dr.NextResult();

                        // LoadProperty sets the child list without treating it as a user change;
                        // the list consumes the remaining rows of the reader.
                        LoadProperty(ManagerBettermentsProperty, ManagerBettermentList.GetList(dr));

                    }
                }
            }
        }

        /// <summary>
        /// Loads by item id, using the same two-result-set layout as the position-id fetch, but
        /// here the betterment rows are filtered by
        /// IndentManagerBettermentData.IndentManagerPositionDataId.
        /// </summary>
        private void DataPortal_Fetch(Guid indentManagerPositionDataId)
        {
            using (var connection = Database.GetConnectionManager())
            {

                using (var command = connection.CreateCommand())
                {


                    command.CommandText = string.Concat(@"-- selektieren für eine Position
SELECT 
    [IndentManagerPositionData].[IndentManagerPositionDataId],
    [IndentManagerPositionData].[IndentPositionId],
    [IndentManagerPositionData].[IndentPositionSortNumber],
    [IndentManagerPositionData].[LinkArticleColorSizeId],
    [IndentManagerPositionData].[HandleLacs],
    [IndentManagerPositionData].[IsClosed],
    [IndentManagerPositionData].[IndentQuantityAmount],
    [IndentManagerPositionData].[IndentQuantityUnit],
    [IndentManagerPositionData].[IndentQuantityCorrectionAmount],
    [IndentManagerPositionData].[IndentQuantityCorrectionUnit],
    [IndentManagerPositionData].[ArticleQuantityMissingAmount],
    [IndentManagerPositionData].[ArticleQuantityMissingUnit],
    [IndentManagerPositionData].[ArticleQuantityReservatedAmount],
    [IndentManagerPositionData].[ArticleQuantityReservatedUnit],
    [IndentManagerPositionData].[ArticleQuantityOrderedAmount],
    [IndentManagerPositionData].[ArticleQuantityOrderedUnit],
    [IndentManagerPositionData].[CustomerQuantityPackableAmount],
    [IndentManagerPositionData].[CustomerQuantityPackableUnit],
    [IndentManagerPositionData].[CustomerQuantityDeliverableAmount],
    [IndentManagerPositionData].[CustomerQuantityDeliverableUnit],
    [IndentManagerPositionData].[CustomerQuantityDeliveredAmount],
    [IndentManagerPositionData].[CustomerQuantityDeliveredUnit],
    [IndentManagerPositionData].[timestamp]
FROM 
    [IndentManagerPositionData] 
WHERE 
    [IndentManagerPositionData].[IndentManagerPositionDataId] = @IndentManagerPositionDataId

SELECT 
    [IndentManagerBettermentData].[IndentManagerBettermentDataId],
    [IndentManagerBettermentData].[IndentManagerPositionDataId],
    [IndentManagerBettermentData].[IndentBettermentId],
    [IndentManagerBettermentData].[IndentBettermentSortNumber],
    [IndentManagerBettermentData].[LinkArticleColorSizeId],
    [IndentManagerBettermentData].[BettermentQuantityToOrderAmount],
    [IndentManagerBettermentData].[BettermentQuantityToOrderUnit],
    [IndentManagerBettermentData].[BettermentQuantityOrderableAmount],
    [IndentManagerBettermentData].[BettermentQuantityOrderableUnit],
    [IndentManagerBettermentData].[BettermentQuantityOrderedAmount],
    [IndentManagerBettermentData].[BettermentQuantityOrderedUnit],
    [IndentManagerBettermentData].[BettermentQuantityNotDeliveredAmount],
    [IndentManagerBettermentData].[BettermentQuantityNotDeliveredUnit],
    [IndentManagerBettermentData].[timestamp],
    [IndentBetterment].[RatioToPositionNumeratorAmount],
    [IndentBetterment].[RatioToPositionNumeratorUnit],
    [IndentBetterment].[RatioToPositionDenominatorAmount],
    [IndentBetterment].[RatioToPositionDenominatorUnit]
FROM 
    [IndentManagerBettermentData] 
        INNER JOIN [IndentBetterment] ON [IndentManagerBettermentData].[IndentBettermentId] = [IndentBetterment].[IndentBettermentId]
WHERE [IndentManagerBettermentData].[IndentManagerPositionDataId] = @IndentManagerPositionDataId");


                    command.CommandType = System.Data.CommandType.Text;

                    // The Guid is sent as a UniqueIdentifier parameter to match the key column
                    // type.
                    command.Parameters.Add("@IndentManagerPositionDataId", SqlType.UniqueIdentifier).Value = indentManagerPositionDataId;

                    using (SafeDataReader dr = command.ExecuteSafeReader())
                    {
                        // A missing row throws DataNotFoundException naming the item id, before
                        // the betterment set is read.
                        if (dr.Read())
                        {
                            FetchDataFromReader(dr);
                        }
                        else
                        {
                            throw new DataNotFoundException(string.Format("PositionDataItemNotFound for IndentManagerPositionDataId:{0}", indentManagerPositionDataId));
                        }

                        // Switches to the betterment result set before the list reads from the
                        // reader.
                        dr.NextResult();

                        LoadProperty(ManagerBettermentsProperty, ManagerBettermentList.GetList(dr));

                    }
                }
            }
        }

        /// <summary>
        /// Reads by ordinal, so every SELECT feeding this method must keep its column order.
        /// Columns 0–5 are the scalar fields, pairs 6/7 up to 20/21 are amount/unit for the eight
        /// quantities in SELECT order, and 22 is the timestamp. For example, ArticleQuantityMissing
        /// comes from columns 10 and 11.
        /// </summary>
        private void FetchDataFromReader(SafeDataReader dr)
        {
            // GetValue is used for the Guid key and for the nullable HandleLacs; SafeDataReader
            // returns null instead of DBNull for a NULL column.
            LoadProperty(IndentManagerPositionDataIdProperty, dr.GetValue(0));
            LoadProperty(IndentPositionIdProperty, dr.GetInt64(1));
            LoadProperty(IndentPositionSortNumberProperty, dr.GetInt32(2));
            LoadProperty(LinkArticleColorSizeIdProperty, dr.GetInt64(3));
            LoadProperty(HandleLacsProperty, dr.GetValue(4));
            LoadProperty(IsClosedProperty, dr.GetBoolean(5));

            // The quantities are assigned through their property setters, some of them internal.
            // BypassPropertyChecks suspends authorization and rule checks for this load; the
            // LoadProperty calls above do not need it.
            using (BypassPropertyChecks)
            {

                IndentQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 6, 7);
                IndentQuantityCorrection = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 8, 9);
                ArticleQuantityMissing = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 10, 11);
                ArticleQuantityReservated = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 12, 13);
                ArticleQuantityOrdered = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 14, 15);
                CustomerQuantityPackable = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 16, 17);
                CustomerQuantityDeliverable = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 18, 19);
                CustomerQuantityDelivered = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 20, 21);
            }
            // Kept for DataPortal_Update's concurrency condition.
            _timestamp = (byte[])dr.GetValue(22);

          
        }


        /// <summary>
        /// Inserts the item row and reads back the server-generated timestamp in the same round
        /// trip.
        /// </summary>
        protected override void DataPortal_Insert()
        {


            using (var connection = Database.GetConnectionManager())
            {
                using (var command = connection.CreateCommand())
                {

                    // The trailing SELECT assigns the new row's timestamp to the @Timestamp output
                    // parameter right after the INSERT.
                    command.CommandText = @"-- einfach nur speichern
INSERT INTO [IndentManagerPositionData]
        (
         [IndentManagerPositionDataId],
         [IndentPositionId],
         [IndentPositionSortNumber],
         [LinkArticleColorSizeId],
         [HandleLacs],
         [IsClosed],
         [IndentQuantityAmount],
         [IndentQuantityUnit],
         [IndentQuantityCorrectionAmount],
         [IndentQuantityCorrectionUnit],
         [ArticleQuantityMissingAmount],
         [ArticleQuantityMissingUnit],
         [ArticleQuantityReservatedAmount],
         [ArticleQuantityReservatedUnit],
         [ArticleQuantityOrderedAmount],
         [ArticleQuantityOrderedUnit],
         [CustomerQuantityPackableAmount],
         [CustomerQuantityPackableUnit],
         [CustomerQuantityDeliverableAmount],
         [CustomerQuantityDeliverableUnit],
         [CustomerQuantityDeliveredAmount],
         [CustomerQuantityDeliveredUnit]
        )
VALUES
        (
         @IndentManagerPositionDataId, -- IndentManagerPositionDataId - uniqueidentifier
         @IndentPositionId, -- IndentPositionId - bigint
         @IndentPositionSortNumber, -- IndentPositionSortNumber - int
         @LinkArticleColorSizeId, -- LinkArticleColorSizeId - bigint
         @HandleLacs, -- HandleLacs - bigint
         @IsClosed, -- IsClosed - bit
         @IndentQuantityAmount, -- IndentQuantityAmount - decimal
         @IndentQuantityUnit, -- IndentQuantityUnit - varchar(20)
         @IndentQuantityCorrectionAmount, -- IndentQuantityCorrectionAmount - decimal
         @IndentQuantityCorrectionUnit, -- IndentQuantityCorrectionUnit - varchar(20)
         @ArticleQuantityMissingAmount, -- ArticleQuantityMissingAmount - decimal
         @ArticleQuantityMissingUnit, -- ArticleQuantityMissingUnit - varchar(20)
         @ArticleQuantityReservatedAmount, -- ArticleQuantityReservatedAmount - decimal
         @ArticleQuantityReservatedUnit, -- ArticleQuantityReservatedUnit - varchar(20)
         @ArticleQuantityOrderedAmount, -- ArticleQuantityOrderedAmount - decimal
         @ArticleQuantityOrderedUnit, -- ArticleQuantityOrderedUnit - varchar(20)
         @CustomerQuantityPackableAmount, -- CustomerQuantityPackableAmount - decimal
         @CustomerQuantityPackableUnit, -- CustomerQuantityPackableUnit - varchar(20)
         @CustomerQuantityDeliverableAmount, -- CustomerQuantityDeliverableAmount - decimal
         @CustomerQuantityDeliverableUnit, -- CustomerQuantityDeliverableUnit - varchar(20)
         @CustomerQuantityDeliveredAmount, -- CustomerQuantityDeliveredAmount - decimal
         @CustomerQuantityDeliveredUnit  -- CustomerQuantityDeliveredUnit - varchar(20)
        )

SELECT @Timestamp = [Timestamp] FROM [IndentManagerPositionData] WHERE [IndentManagerPositionData].[IndentManagerPositionDataId] = @IndentManagerPositionDataId";

                    command.CommandType = System.Data.CommandType.Text;

                    // Scalar fields are read with GetProperty, and quantities through their public
                    // getters, before being split into amount and unit parameters.
                    command.Parameters.Add("@IndentManagerPositionDataId", SqlType.UniqueIdentifier).Value = GetProperty(IndentManagerPositionDataIdProperty);
                    command.Parameters.Add("@IndentPositionId", SqlType.BigInt).Value = GetProperty(IndentPositionIdProperty);
                    command.Parameters.Add("@IndentPositionSortNumber", SqlType.Int).Value = GetProperty(IndentPositionSortNumberProperty);
                    command.Parameters.Add("@LinkArticleColorSizeId", SqlType.BigInt).Value = GetProperty(LinkArticleColorSizeIdProperty);

                    {
                        // A null HandleLacs is sent as DBNull.Value; otherwise its long value is
                        // boxed.
                        var nullableValue = GetProperty(HandleLacsProperty);
                        command.Parameters.Add("@HandleLacs", SqlType.BigInt).Value = nullableValue != null ? (object)nullableValue.Value : DBNull.Value;
                    }


                    command.Parameters.Add("@IsClosed", SqlType.Bit).Value = GetProperty(IsClosedProperty);

                    QuantitySqlConverter.FillCommand(command, "IndentQuantity", IndentQuantity);
                    QuantitySqlConverter.FillCommand(command, "IndentQuantityCorrection", IndentQuantityCorrection);
                    QuantitySqlConverter.FillCommand(command, "ArticleQuantityMissing", ArticleQuantityMissing);
                    QuantitySqlConverter.FillCommand(command, "ArticleQuantityReservated", ArticleQuantityReservated);
                    QuantitySqlConverter.FillCommand(command, "ArticleQuantityOrdered", ArticleQuantityOrdered);
                    QuantitySqlConverter.FillCommand(command, "CustomerQuantityPackable", CustomerQuantityPackable);
                    QuantitySqlConverter.FillCommand(command, "CustomerQuantityDeliverable", CustomerQuantityDeliverable);
                    QuantitySqlConverter.FillCommand(command, "CustomerQuantityDelivered", CustomerQuantityDelivered);


                    // Output-only parameter that receives the rowversion assigned by the server to
                    // the inserted row.
                    var parameterTimestamp = command.Parameters.Add("@Timestamp", SqlType.Timestamp);
                    parameterTimestamp.Direction = System.Data.ParameterDirection.Output;

                    command.ExecuteNonQuery();

                    // Stores the new timestamp so a later update on this same instance matches the
                    // inserted row.
                    _timestamp = (byte[])command.Parameters["@Timestamp"].Value;
                }

                // Children are saved after the parent row is inserted and inside the same
                // connection-manager scope, so they run against the same connection context.
                FieldManager.UpdateChildren(this);
            }



        }


        /// <summary>
        /// Writes all fields back under an optimistic-concurrency condition, then saves children
        /// and recalculates position state.
        /// </summary>
        protected override void DataPortal_Update()
        {
            using (var connection = Database.GetConnectionManager())
            {

                using (var command = connection.CreateCommand())
                {

                    // The WHERE clause matches the row only if both the id and the timestamp
                    // loaded earlier are unchanged. The trailing SELECT then reads the row's
                    // current timestamp into the same parameter.
                    command.CommandText = @"-- einfach nur updaten
UPDATE [dbo].[IndentManagerPositionData]
   SET [IndentPositionId] = @IndentPositionId
      ,[IndentPositionSortNumber] = @IndentPositionSortNumber
      ,[LinkArticleColorSizeId] = @LinkArticleColorSizeId
      ,[HandleLacs] = @HandleLacs
      ,[IsClosed] = @IsClosed
      ,[IndentQuantityAmount] = @IndentQuantityAmount
      ,[IndentQuantityUnit] = @IndentQuantityUnit
      ,[IndentQuantityCorrectionAmount] = @IndentQuantityCorrectionAmount
      ,[IndentQuantityCorrectionUnit] = @IndentQuantityCorrectionUnit
      ,[ArticleQuantityMissingAmount] = @ArticleQuantityMissingAmount
      ,[ArticleQuantityMissingUnit] = @ArticleQuantityMissingUnit
      ,[ArticleQuantityReservatedAmount] = @ArticleQuantityReservatedAmount
      ,[ArticleQuantityReservatedUnit] = @ArticleQuantityReservatedUnit
      ,[ArticleQuantityOrderedAmount] = @ArticleQuantityOrderedAmount
      ,[ArticleQuantityOrderedUnit] = @ArticleQuantityOrderedUnit
      ,[CustomerQuantityPackableAmount] = @CustomerQuantityPackableAmount
      ,[CustomerQuantityPackableUnit] = @CustomerQuantityPackableUnit
      ,[CustomerQuantityDeliverableAmount] = @CustomerQuantityDeliverableAmount
      ,[CustomerQuantityDeliverableUnit] = @CustomerQuantityDeliverableUnit
      ,[CustomerQuantityDeliveredAmount] = @CustomerQuantityDeliveredAmount
      ,[CustomerQuantityDeliveredUnit] = @CustomerQuantityDeliveredUnit
 WHERE 
    [IndentManagerPositionData].[IndentManagerPositionDataId] = @IndentManagerPositionDataId
    AND
    [IndentManagerPositionData].[timestamp] = @timestamp

SELECT @timestamp = [Timestamp] FROM [IndentManagerPositionData] WHERE [IndentManagerPositionData].[IndentManagerPositionDataId] = @IndentManagerPositionDataId";

                    command.CommandType = System.Data.CommandType.Text;


                    command.Parameters.Add("@IndentManagerPositionDataId", SqlType.UniqueIdentifier).Value = GetProperty(IndentManagerPositionDataIdProperty);

                    // InputOutput: it sends the timestamp held since the last fetch or save and
                    // receives the value read back by the SELECT.
                    var parameterTimestamp = command.Parameters.Add("@timestamp", SqlType.Timestamp);
                    parameterTimestamp.Direction = System.Data.ParameterDirection.InputOutput;
                    parameterTimestamp.Value = _timestamp;

                    command.Parameters.Add("@IndentPositionId", SqlType.BigInt).Value = GetProperty(IndentPositionIdProperty);
                    command.Parameters.Add("@IndentPositionSortNumber", SqlType.Int).Value = GetProperty(IndentPositionSortNumberProperty);
                    command.Parameters.Add("@LinkArticleColorSizeId", SqlType.BigInt).Value = GetProperty(LinkArticleColorSizeIdProperty);

                    {
                        var nullableValue = GetProperty(HandleLacsProperty);
                        command.Parameters.Add("@HandleLacs", SqlType.BigInt).Value = nullableValue != null ? (object)nullableValue.Value : DBNull.Value;
                    }

                    command.Parameters.Add("@IsClosed", SqlType.Bit).Value = GetProperty(IsClosedProperty);

                    QuantitySqlConverter.FillCommand(command, "IndentQuantity", IndentQuantity);
                    QuantitySqlConverter.FillCommand(command, "IndentQuantityCorrection", IndentQuantityCorrection);
                    QuantitySqlConverter.FillCommand(command, "ArticleQuantityMissing", ArticleQuantityMissing);
                    QuantitySqlConverter.FillCommand(command, "ArticleQuantityReservated", ArticleQuantityReservated);
                    QuantitySqlConverter.FillCommand(command, "ArticleQuantityOrdered", ArticleQuantityOrdered);
                    QuantitySqlConverter.FillCommand(command, "CustomerQuantityPackable", CustomerQuantityPackable);
                    QuantitySqlConverter.FillCommand(command, "CustomerQuantityDeliverable", CustomerQuantityDeliverable);
                    QuantitySqlConverter.FillCommand(command, "CustomerQuantityDelivered", CustomerQuantityDelivered);

                    // The number of affected rows is not inspected here.
                    command.ExecuteNonQuery();

                    _timestamp = (byte[])command.Parameters["@Timestamp"].Value;

                }

                // Child betterments are saved first. Then
                // IndentStateCalculator.UpdatePositionState is given this item, so the state is
                // calculated after both the item row and its children have been written. The
                // insert path does not call the calculator.
                FieldManager.UpdateChildren(this);
                IndentStateCalculator.UpdatePositionState(this);
            }
        }

        /// <summary>
        /// Deletes this item's betterment data rows and then its own row in one batch.
        /// </summary>
        protected override void DataPortal_DeleteSelf()
        {
            try
            {
                using (ConnectionManager<SqlConnection> connection = Database.GetConnectionManager())
                {
                    using (SqlCommand command = connection.CreateCommand())
                    {

                        // Betterment rows that reference the item id are removed before the item
                        // row itself.
                        command.CommandText = @"-- einfach nur löschen
DELETE FROM [IndentManagerBettermentData] WHERE [IndentManagerPositionDataId] = @IndentManagerPositionDataId
DELETE FROM [IndentManagerPositionData] WHERE [IndentManagerPositionDataId] = @IndentManagerPositionDataId";

                        command.CommandType = System.Data.CommandType.Text;

                        command.Parameters.Add("@IndentManagerPositionDataId", SqlType.UniqueIdentifier).Value = GetProperty(IndentManagerPositionDataIdProperty);

                        command.ExecuteNonQuery();

                    }
                }
            }
            catch (SqlException ex)
            {
                // The SqlException is replaced by a DataLayerException that carries only its
                // message; other database exceptions and non-SQL exceptions pass through
                // unchanged.
                throw new DataLayerException(ex.Message);
            }

        }

        /// <summary>
        /// Passing an IndentPosition routes to DataPortal_Create(IndentPosition), which also
        /// updates that position's id link, minimum quantity and correction.
        /// </summary>
        public static IndentManagerPositionDataItem CreateNew(IndentPosition indentPosition)
        {
            return Csla.DataPortal.Create<IndentManagerPositionDataItem>(indentPosition);
        }


        /// <summary>
        /// The data portal picks the DataPortal_Fetch overload by argument type: a reader, a long
        /// position id or a Guid item id.
        /// </summary>
        public static IndentManagerPositionDataItem Fetch(SafeDataReader dr)
        {
            return Csla.DataPortal.Fetch<IndentManagerPositionDataItem>(dr);
        }

        /// <summary>
        /// Throws DataNotFoundException when no row has this position id; the betterment list is
        /// loaded with the item.
        /// </summary>
        public static IndentManagerPositionDataItem GetByIndentPositionId(long indentPositionId)
        {
            return Csla.DataPortal.Fetch<IndentManagerPositionDataItem>(indentPositionId);
        }

        public static IndentManagerPositionDataItem GetById(Guid indentManagerPositionDataId)
        {
            // Throws DataNotFoundException when no row has this item id; the betterment list is
            // loaded with the item.
            return Csla.DataPortal.Fetch<IndentManagerPositionDataItem>(indentManagerPositionDataId);
        }
    }
}
