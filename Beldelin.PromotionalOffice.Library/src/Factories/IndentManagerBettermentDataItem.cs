/*
 * Holds one row of the IndentManagerBettermentData table as a CSLA child object whose saving is
 * driven by a parent of type IndentManagerPositionDataItem. A new item is built from an
 * IndentBetterment through CreateNew and Child_Create, which also writes the new Guid back onto
 * that betterment. An existing item is loaded from a SafeDataReader row through GetObject and
 * Child_Fetch. When the parent saves, Child_Insert, Child_Update or Child_DeleteSelf run
 * parameterised SQL on a connection from Database.GetConnectionManager. The private _timestamp
 * carries the row version between these calls: fetch and insert set it, update and delete must
 * match it or throw DBConcurrencyException, and update refreshes it.
 */
using System;
using System.Data;
using Csla;
using Csla.Core;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Security;

namespace Beldelin.PromotionalOffice.Library.Factories
{
    /// <summary>
    /// Serializable lets the data portal move instances between tiers. BusinessBase supplies the
    /// managed-property storage behind the GetProperty, SetProperty and LoadProperty calls below.
    /// </summary>
    [Serializable]
    public class IndentManagerBettermentDataItem : BusinessBase<IndentManagerBettermentDataItem>
    {

        #region Business Properties

        /// <summary>
        /// The primary key has no setter, so it is assigned only through LoadProperty: a fresh Guid
        /// in Child_Create, or column 0 in Child_Fetch.
        /// </summary>
        private static readonly PropertyInfo<Guid> IndentManagerBettermentDataIdProperty = RegisterProperty<Guid>(p => p.IndentManagerBettermentDataId);
        public Guid IndentManagerBettermentDataId
        {
            get { return GetProperty(IndentManagerBettermentDataIdProperty); }
        }

        private static readonly PropertyInfo<long> IndentBettermentIdProperty = RegisterProperty<long>(p => p.IndentBettermentId);
        public long IndentBettermentId
        {
            get { return GetProperty(IndentBettermentIdProperty); }
            set { SetProperty(IndentBettermentIdProperty, value); }
        }

        /// <summary>
        /// Each of the four betterment quantities is stored as an Amount/Unit column pair, read
        /// from two reader ordinals and written through QuantitySqlConverter.FillCommand under its
        /// property name.
        /// </summary>
        private static readonly PropertyInfo<Quantity> BettermentQuantityOrderedProperty = RegisterProperty<Quantity>(p => p.BettermentQuantityOrdered);
        public Quantity BettermentQuantityOrdered
        {
            get { return GetProperty(BettermentQuantityOrderedProperty); }
            set { SetProperty(BettermentQuantityOrderedProperty, value); }
        }

        private static readonly PropertyInfo<Quantity> BettermentQuantityToOrderProperty = RegisterProperty<Quantity>(p => p.BettermentQuantityToOrder);
        public Quantity BettermentQuantityToOrder
        {
            get { return GetProperty(BettermentQuantityToOrderProperty); }
            set { SetProperty(BettermentQuantityToOrderProperty, value); }
        }

        private static readonly PropertyInfo<Quantity> BettermentQuantityOrderableProperty = RegisterProperty<Quantity>(p => p.BettermentQuantityOrderable);
        public Quantity BettermentQuantityOrderable
        {
            get { return GetProperty(BettermentQuantityOrderableProperty); }
            set { SetProperty(BettermentQuantityOrderableProperty, value); }
        }

        private static readonly PropertyInfo<Quantity> BettermentQuantityNotDeliveredProperty = RegisterProperty<Quantity>(p => p.BettermentQuantityNotDelivered);
        public Quantity BettermentQuantityNotDelivered
        {
            get { return GetProperty(BettermentQuantityNotDeliveredProperty); }
            set { SetProperty(BettermentQuantityNotDeliveredProperty, value); }
        }

        /// <summary>
        /// Copied from IndentBetterment.SortNumber on create and persisted with the row.
        /// </summary>
        private static readonly PropertyInfo<int> IndentBettermentSortNumberProperty = RegisterProperty<int>(p => p.IndentBettermentSortNumber);
        public int IndentBettermentSortNumber
        {
            get { return GetProperty(IndentBettermentSortNumberProperty); }
            set { SetProperty(IndentBettermentSortNumberProperty, value); }
        }

        /// <summary>
        /// Private, so outside code cannot change it. It is set from the source betterment or
        /// column 4 and written on both insert and update.
        /// </summary>
        private static readonly PropertyInfo<long> LinkArticleColorSizeIdProperty = RegisterProperty<long>(p => p.LinkArticleColorSizeId);
        private long LinkArticleColorSizeId
        {
            get { return GetProperty(LinkArticleColorSizeIdProperty); }
            set { SetProperty(LinkArticleColorSizeIdProperty, value); }
        }

        /// <summary>
        /// Foreign key to the owning position data, readable only. Child_Create does not assign it;
        /// Child_Insert copies it from the parent before building the INSERT, and the UPDATE never
        /// changes it.
        /// </summary>
        private static readonly PropertyInfo<Guid> IndentManagerPositionDataIdProperty = RegisterProperty<Guid>(p => p.IndentManagerPositionDataId);
        public Guid IndentManagerPositionDataId
        {
            get { return GetProperty(IndentManagerPositionDataIdProperty); }
        }

        /// <summary>
        /// Copied from the betterment in Child_Create and rebuilt from four reader columns, 14 to
        /// 17, in Child_Fetch.
        /// </summary>
        private static readonly PropertyInfo<UnitRatio> RatioToPositionProperty = RegisterProperty<UnitRatio>(p => p.RatioToPosition);
        public UnitRatio RatioToPosition
        {
            get { return GetProperty(RatioToPositionProperty); }
            set { SetProperty(RatioToPositionProperty, value); }
        }

        /// <summary>
        /// Row version used for optimistic concurrency. It is null on a freshly created item until
        /// Child_Insert reads it back, and it must hold the current database value before
        /// Child_Update or Child_DeleteSelf run.
        /// </summary>
        private byte[] _timestamp;

        #endregion

        #region Factory Methods

        /// <summary>
        ///     Factory method to create a new
        ///     <see cref="IndentManagerBettermentDataItem" /> .
        /// </summary>
        public static IndentManagerBettermentDataItem CreateNew(IndentBetterment indentBetterment)
        {
            // CreateChild marks the object as a new child and invokes Child_Create with the
            // betterment.
            return DataPortal.CreateChild<IndentManagerBettermentDataItem>(indentBetterment);
        }

        /// <summary>
        ///     Factory method to load an existing
        ///     <see cref="IndentManagerBettermentDataItem" /> based upon an instance of
        ///     <see cref="SafeDataReader" /> .
        /// </summary>
        public static IndentManagerBettermentDataItem GetObject(SafeDataReader dr)
        {
            // FetchChild invokes Child_Fetch with the reader, which must already be positioned on
            // a row holding the column layout that Child_Fetch expects.
            return DataPortal.FetchChild<IndentManagerBettermentDataItem>(dr);
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Private so that instances come only from the factory methods; the data portal creates
        /// them itself.
        /// </summary>
        private IndentManagerBettermentDataItem()
        {
        }

        #endregion

        #region Data Access

        /// <summary>
        /// RunLocal keeps creation on the calling side, since it only copies values and touches no
        /// database.
        /// </summary>
        [RunLocal]
        private void Child_Create(IndentBetterment indentBetterment)
        {
            // LoadProperty is needed because the id property has no setter.
            LoadProperty(IndentManagerBettermentDataIdProperty, Guid.NewGuid());
            IndentBettermentId = indentBetterment.IndentBettermentId;
            IndentBettermentSortNumber = indentBetterment.SortNumber;
            LinkArticleColorSizeId = indentBetterment.LinkArticleColorSizeId;
            // With a betterment quantity of 12 in some unit, ToOrder becomes 12 while
            // NotDelivered, Orderable and Ordered start as the zero that CreateZero derives from
            // that quantity.
            BettermentQuantityToOrder = indentBetterment.Quantity;
            BettermentQuantityNotDelivered = indentBetterment.Quantity.CreateZero();
            BettermentQuantityOrderable = indentBetterment.Quantity.CreateZero();
            BettermentQuantityOrdered = indentBetterment.Quantity.CreateZero();

            RatioToPosition = indentBetterment.RatioToPosition;

            // Writes the new id back onto the source betterment, so that object refers to this
            // item from now on.
            indentBetterment.IndentManagerBettermentDataId = IndentManagerBettermentDataId;
        }

        private void Child_Fetch(SafeDataReader dr)
        {
            // Reader layout: 0 id, 1 position data id, 2 betterment id, 3 sort number, 4 article
            // link, then column pairs for quantities, 13 timestamp, 14 to 17 ratio.
            LoadProperty(IndentManagerBettermentDataIdProperty, dr.GetValue(0));
            LoadProperty(IndentManagerPositionDataIdProperty, dr.GetValue(1));
            LoadProperty(IndentBettermentIdProperty, dr.GetInt64(2));
            LoadProperty(IndentBettermentSortNumberProperty, dr.GetInt32(3));
            LoadProperty(LinkArticleColorSizeIdProperty, dr.GetInt64(4));
            // BypassPropertyChecks lets the setters store the loaded values without running
            // authorization or business rules on data that came from the database.
            using (BypassPropertyChecks)
            {
                // Each quantity takes an amount column and a unit column, for example ToOrder from
                // ordinals 5 and 6.
                BettermentQuantityToOrder = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 5, 6);
                BettermentQuantityOrderable = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 7, 8);
                BettermentQuantityOrdered = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 9, 10);
                BettermentQuantityNotDelivered = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 11, 12);
                // The ratio needs four columns and starts at 14, because ordinal 13 holds the
                // timestamp.
                RatioToPosition = QuantitySqlConverter.CreateRatioFromDataReader(dr, 14, 15, 16, 17);
            }

            // Kept for the WHERE clause of later UPDATE and DELETE statements.
            _timestamp = (byte[]) dr.GetValue(13);
        }

        private void Child_Insert(IndentManagerPositionDataItem indentManagerPositionDataItem)
        {
            // The parent's id must be loaded first because it is bound as
            // @IndentManagerPositionDataId in the INSERT.
            LoadProperty(IndentManagerPositionDataIdProperty, indentManagerPositionDataItem.IndentManagerPositionDataId);
            using (var ctx = Database.GetConnectionManager())
	        {
	            using (var cmd = ctx.CreateCommand())
			        {
		         // The batch inserts the row and then reads back the timestamp the server assigned
		         // to it, using the same id.
		         cmd.CommandText = "-- einfach nur speichern\r\nINSERT INTO [IndentManagerBettermentData]\r\n        (\r\n         [IndentManagerBettermentDataId],\r\n         [IndentManagerPositionDataId],\r\n         [IndentBettermentId],\r\n         [IndentBettermentSortNumber],\r\n         [LinkArticleColorSizeId],\r\n         [BettermentQuantityToOrderAmount],\r\n         [BettermentQuantityToOrderUnit],\r\n         [BettermentQuantityOrderableAmount],\r\n         [BettermentQuantityOrderableUnit],\r\n         [BettermentQuantityOrderedAmount],\r\n         [BettermentQuantityOrderedUnit],\r\n         [BettermentQuantityNotDeliveredAmount],\r\n         [BettermentQuantityNotDeliveredUnit]\r\n        )\r\nVALUES\r\n        (\r\n         @IndentManagerBettermentDataId, -- IndentManagerBettermentDataId - uniqueidentifier\r\n         @IndentManagerPositionDataId, -- IndentManagerPositionDataId - uniqueidentifier\r\n         @IndentBettermentId, -- IndentBettermentId - bigint\r\n         @IndentBettermentSortNumber, -- IndentBettermentSortNumber - int\r\n         @LinkArticleColorSizeId, -- LinkArticleColorSizeId - bigint\r\n         @BettermentQuantityToOrderAmount, -- BettermentQuantityToOrderAmount\r\n         @BettermentQuantityToOrderUnit, -- BettermentQuantityToOrderUnit\r\n         @BettermentQuantityOrderableAmount, -- BettermentQuantityOrderableAmount\r\n         @BettermentQuantityOrderableUnit, -- BettermentQuantityOrderableUnit\r\n         @BettermentQuantityOrderedAmount, -- BettermentQuantityOrderedAmount\r\n         @BettermentQuantityOrderedUnit, -- BettermentQuantityOrderedUnit\r\n         @BettermentQuantityNotDeliveredAmount, -- BettermentQuantityNotDeliveredAmount\r\n         @BettermentQuantityNotDeliveredUnit -- BettermentQuantityNotDeliveredUnit\r\n        )\r\n\r\nSELECT @Timestamp = [Timestamp] FROM [IndentManagerBettermentData] WHERE [IndentManagerBettermentData].[IndentManagerBettermentDataId] = @IndentManagerBettermentDataId";
		         cmd.CommandType = CommandType.Text;          
		 
		 		 			 // Each FillCommand call has to add parameters named with the property
		 		 			 // name plus Amount and plus Unit, matching the placeholders in the
		 		 			 // SQL text above.
		 		 			 cmd.Parameters.Add("@IndentManagerBettermentDataId", Devart.Data.SqlServer.SqlType.UniqueIdentifier).Value = GetProperty(IndentManagerBettermentDataIdProperty);				 			 cmd.Parameters.Add("@IndentManagerPositionDataId", Devart.Data.SqlServer.SqlType.UniqueIdentifier).Value = GetProperty(IndentManagerPositionDataIdProperty);				 			 cmd.Parameters.Add("@IndentBettermentId", Devart.Data.SqlServer.SqlType.BigInt).Value = GetProperty(IndentBettermentIdProperty);				 			 cmd.Parameters.Add("@IndentBettermentSortNumber", Devart.Data.SqlServer.SqlType.Int).Value = GetProperty(IndentBettermentSortNumberProperty);				 			 cmd.Parameters.Add("@LinkArticleColorSizeId", Devart.Data.SqlServer.SqlType.BigInt).Value = GetProperty(LinkArticleColorSizeIdProperty);				 			 QuantitySqlConverter.FillCommand(cmd, "BettermentQuantityOrdered", BettermentQuantityOrdered);	 			 QuantitySqlConverter.FillCommand(cmd, "BettermentQuantityToOrder", BettermentQuantityToOrder);	 			 QuantitySqlConverter.FillCommand(cmd, "BettermentQuantityOrderable", BettermentQuantityOrderable);	 			 QuantitySqlConverter.FillCommand(cmd, "BettermentQuantityNotDelivered", BettermentQuantityNotDelivered);				var timestampParam = cmd.Parameters.Add("@Timestamp", Devart.Data.SqlServer.SqlType.Timestamp);
				 // An output parameter lets the SELECT in the batch return the new row version
				 // without a separate query.
				 timestampParam.Direction = ParameterDirection.Output;
		 
	             cmd.ExecuteNonQuery();                  
				 // Stores the new version so that a later update or delete of this item passes the
				 // concurrency check.
				 _timestamp = (byte[]) cmd.Parameters["@Timestamp"].Value;
			 }
                // Gives child objects registered in the field manager the chance to save within
                // the same connection scope.
                FieldManager.UpdateChildren();
		 }
        }

        /// <summary>
        /// Rewrites every persisted column except the position data id, but only if the row still
        /// has the timestamp this object last saw.
        /// </summary>
        private void Child_Update(IndentManagerPositionDataItem indentManagerPositionDataItem)
        {
            using (var ctx = Database.GetConnectionManager())
	        {
	            using (var cmd = ctx.CreateCommand())
			        {
		         // The timestamp in the WHERE clause makes the UPDATE affect no rows if another
		         // save has changed the row since this object loaded it; the trailing SELECT then
		         // fetches the new version.
		         cmd.CommandText = "-- einfach nur updaten\r\nUPDATE [dbo].[IndentManagerBettermentData]\r\n   SET [IndentBettermentId] = @IndentBettermentId\r\n      ,[IndentBettermentSortNumber] = @IndentBettermentSortNumber\r\n      ,[LinkArticleColorSizeId] = @LinkArticleColorSizeId\r\n      ,[BettermentQuantityToOrderAmount] = @BettermentQuantityToOrderAmount\r\n      ,[BettermentQuantityToOrderUnit] = @BettermentQuantityToOrderUnit\r\n      ,[BettermentQuantityOrderableAmount] = @BettermentQuantityOrderableAmount\r\n      ,[BettermentQuantityOrderableUnit] = @BettermentQuantityOrderableUnit\r\n      ,[BettermentQuantityOrderedAmount] = @BettermentQuantityOrderedAmount\r\n      ,[BettermentQuantityOrderedUnit] = @BettermentQuantityOrderedUnit\r\n      ,[BettermentQuantityNotDeliveredAmount] = @BettermentQuantityNotDeliveredAmount\r\n      ,[BettermentQuantityNotDeliveredUnit] = @BettermentQuantityNotDeliveredUnit\r\n WHERE \r\n    [IndentManagerBettermentData].[IndentManagerBettermentDataId] = @IndentManagerBettermentDataId\r\n    AND\r\n    [IndentManagerBettermentData].[timestamp] = @timestamp\r\n\r\nSELECT @timestamp = [Timestamp] FROM [IndentManagerBettermentData] WHERE [IndentManagerBettermentData].[IndentManagerBettermentDataId] = @IndentManagerBettermentDataId";
		         cmd.CommandType = CommandType.Text;          
		 
		 		 			 cmd.Parameters.Add("@IndentManagerBettermentDataId", Devart.Data.SqlServer.SqlType.UniqueIdentifier).Value = GetProperty(IndentManagerBettermentDataIdProperty);
		 			 			 var timestampParam = cmd.Parameters.Add("@timestamp", Devart.Data.SqlServer.SqlType.Timestamp);
 						// InputOutput: the old version goes in for the WHERE check and the new one
 						// comes back from the trailing SELECT.
 						timestampParam.Direction = ParameterDirection.InputOutput;
 						timestampParam.Value = _timestamp;				 			 cmd.Parameters.Add("@IndentBettermentId", Devart.Data.SqlServer.SqlType.BigInt).Value = GetProperty(IndentBettermentIdProperty);				 			 cmd.Parameters.Add("@IndentBettermentSortNumber", Devart.Data.SqlServer.SqlType.Int).Value = GetProperty(IndentBettermentSortNumberProperty);				 			 cmd.Parameters.Add("@LinkArticleColorSizeId", Devart.Data.SqlServer.SqlType.BigInt).Value = GetProperty(LinkArticleColorSizeIdProperty);				 			 QuantitySqlConverter.FillCommand(cmd, "BettermentQuantityOrdered", BettermentQuantityOrdered);	 			 QuantitySqlConverter.FillCommand(cmd, "BettermentQuantityToOrder", BettermentQuantityToOrder);	 			 QuantitySqlConverter.FillCommand(cmd, "BettermentQuantityOrderable", BettermentQuantityOrderable);	 			 QuantitySqlConverter.FillCommand(cmd, "BettermentQuantityNotDelivered", BettermentQuantityNotDelivered);
		 
	             // Zero affected rows means the row is gone or its timestamp changed, so the save
	             // fails rather than overwriting the other change.
	             if (cmd.ExecuteNonQuery() == 0)
	                 throw new DBConcurrencyException("The betterment data was changed or removed by another user.");
				 // Replaces the stored version so that a second save of the same object matches
				 // the row again.
				 _timestamp = (byte[]) cmd.Parameters["@timestamp"].Value;
			 }
                FieldManager.UpdateChildren();
		 }
        }
        
        /// <summary>
        /// Deletes the row under the same id and timestamp condition as the update; there is no
        /// version to read back afterwards.
        /// </summary>
        private void Child_DeleteSelf()
        {
            using (var ctx = Database.GetConnectionManager())
	        {
	            using (var cmd = ctx.CreateCommand())
			        {
		         cmd.CommandText = "-- einfach nur löschen\r\nDELETE FROM [IndentManagerBettermentData]\r\n WHERE \r\n    [IndentManagerBettermentData].[IndentManagerBettermentDataId] = @IndentManagerBettermentDataId\r\n    AND\r\n    [IndentManagerBettermentData].[timestamp] = @timestamp";
		         cmd.CommandType = CommandType.Text;          
		 
		 		 			 cmd.Parameters.Add("@IndentManagerBettermentDataId", Devart.Data.SqlServer.SqlType.UniqueIdentifier).Value = GetProperty(IndentManagerBettermentDataIdProperty);				 			 cmd.Parameters.Add("@timestamp", Devart.Data.SqlServer.SqlType.Timestamp).Value = _timestamp;		 
	             // No deleted row means another save changed or removed it first, so the same
	             // concurrency exception is raised.
	             if (cmd.ExecuteNonQuery() == 0)
	                 throw new DBConcurrencyException("The betterment data was changed or removed by another user.");
			 }
                // Lets any registered child objects run their own persistence after the row is
                // deleted.
                FieldManager.UpdateChildren();
		 }
        }
        #endregion
    }
}
