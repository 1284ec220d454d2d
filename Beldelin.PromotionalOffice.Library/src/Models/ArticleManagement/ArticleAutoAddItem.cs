/*
 * Represents one row of the ArticleAutoAdd table as a CSLA child object, keyed by a Guid and
 * holding a link id, a quantity, a supplier flag and two nullable print flags. Create and Fetch go
 * through the child data portal, which runs Child_Create for a new item or Child_Fetch on a reader
 * already positioned on a row. When a parent saves it, CSLA chooses Child_Insert, Child_Update or
 * Child_DeleteSelf from the item's new and deleted state. Each of these opens its own connection
 * manager and runs one parameterised statement matched on AutoAddId.
 */
using System;
using System.Data;
using System.Linq;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable]
    public class ArticleAutoAddItem : BusinessBase<ArticleAutoAddItem>
	{
        #region Property definitions

        public Guid AutoAddId
        {
            get { return GetProperty(AutoAddIdProperty); }
            // Only this class assigns AutoAddId, at creation and when loading, so the value used
            // by update and delete is the one that was inserted or read.
            private set { SetProperty(AutoAddIdProperty, value); }
        }
        private static readonly PropertyInfo<Guid> AutoAddIdProperty = RegisterProperty<Guid>(p => p.AutoAddId);

        public long LinkArticleColorSizeId
        {
            get { return GetProperty(LinkArticleColorSizeIdProperty); }
            set { SetProperty(LinkArticleColorSizeIdProperty, value); }
        }
        private static readonly PropertyInfo<long> LinkArticleColorSizeIdProperty = RegisterProperty<long>(p => p.LinkArticleColorSizeId);

        public Quantity Quantity
        {
            get { return GetProperty(QuantityProperty); }
            set { SetProperty(QuantityProperty, value); }
        }
        private static readonly PropertyInfo<Quantity> QuantityProperty = RegisterProperty<Quantity>(p => p.Quantity);

        public bool UseProductSupplier
        {
            get { return GetProperty(UseProductSupplierProperty); }
            set { SetProperty(UseProductSupplierProperty, value); }
        }
        private static readonly PropertyInfo<bool> UseProductSupplierProperty = RegisterProperty<bool>(p => p.UseProductSupplier);

        /// <summary>
        /// Nullable both here and in the insert and update parameters; a new item starts with true,
        /// while a loaded item takes whatever its row holds.
        /// </summary>
        public bool? PrintPositionPredefine
        {
            get { return GetProperty(PrintPositionPredefineProperty); }
            set { SetProperty(PrintPositionPredefineProperty, value); }
        }
        private static readonly PropertyInfo<bool?> PrintPositionPredefineProperty = RegisterProperty<bool?>(p => p.PrintPositionPredefine);

        public bool? PrintPricePredefine
        {
            get { return GetProperty(PrintPricePredefineProperty); }
            set { SetProperty(PrintPricePredefineProperty, value); }
        }
        private static readonly PropertyInfo<bool?> PrintPricePredefineProperty = RegisterProperty<bool?>(p => p.PrintPricePredefine);

        #endregion

        #region Csla overrides

        /// <summary>
        /// Initialize a brand-new instance.
        /// </summary>
        [RunLocal]
        protected override void Child_Create()
        {
            // BypassPropertyChecks lets the defaults be assigned without authorization or
            // business-rule checks on each setter.
            using (BypassPropertyChecks)
            {
                // The key is generated on the client, so Child_Insert writes this same Guid and
                // never reads a key back from the database.
                AutoAddId = Guid.NewGuid();
                PrintPositionPredefine = true;
                PrintPricePredefine = true;
            }
            // The base call comes after the defaults, so any rule checks it runs see the defaults
            // already set.
            base.Child_Create();
        }

        #region Data Access

        /// <summary>
        /// Load values from db
        /// </summary>
        private void Child_Fetch(Csla.Data.SafeDataReader dr)
        {
            // Columns are read by position, so the query feeding this method must return them in
            // this order: key, link id, the two quantity columns, supplier flag, then the two
            // print flags.
            using (BypassPropertyChecks)
            {
                AutoAddId = dr.GetGuid(0);
                LinkArticleColorSizeId = dr.GetInt64(1);
                // Quantity is built from columns 2 and 3 together by the shared converter.
                Quantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 2, 3);
                UseProductSupplier = dr.GetBoolean(4);
                // SafeDataReader.GetValue yields null for a database NULL, so this cast turns such
                // a column into a null bool? rather than false.
                PrintPositionPredefine = (bool?)dr.GetValue(5);
                PrintPricePredefine = (bool?)dr.GetValue(6);
            }
        }

        /// <summary>
        /// Insert new db records
        /// </summary>
        private void Child_Insert()
        {
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())										// Erstellt einen neuen SQL-Befehl
                {
                    cmd.CommandType = CommandType.Text;												// Setzt den Typ des Befehls auf Text
                    // The column list and the VALUES list pair up by position; all seven columns
                    // are written, including the client-made AutoAddId.
                    cmd.CommandText = @"
INSERT INTO [ArticleAutoAdd]
           ([AutoAddId]
           ,[LinkArticleColorSizeId]
           ,[QuantityAmount]
           ,[QuantityUnit]
           ,[UseProductSupplier]
           ,[PrintPositionPredefine]
           ,[PrintPricePredefine])
     VALUES
           (@AutoAddId
           ,@LinkArticleColorSizeId
           ,@QuantityAmount
           ,@QuantityUnit
           ,@UseProductSupplier
           ,@PrintPositionPredefine
           ,@PrintPricePredefine)";
                    cmd.Parameters.Add("AutoAddId", Devart.Data.SqlServer.SqlType.UniqueIdentifier).Value = AutoAddId;
                    cmd.Parameters.Add("LinkArticleColorSizeId", Devart.Data.SqlServer.SqlType.BigInt).Value = LinkArticleColorSizeId;
                    // The statement's @QuantityAmount and @QuantityUnit are not added directly
                    // here, so they have to come from this call with the "Quantity" prefix;
                    // changing the prefix or the SQL names on one side only breaks the statement.
                    QuantitySqlConverter.FillCommand(cmd, "Quantity", Quantity);
                    cmd.Parameters.Add("UseProductSupplier", Devart.Data.SqlServer.SqlType.Bit).Value = UseProductSupplier;
                    // The two print flags go out as nullable values, matching the bool?
                    // properties.
                    cmd.Parameters.Add("PrintPositionPredefine", Devart.Data.SqlServer.SqlType.Bit).Value = PrintPositionPredefine;
                    cmd.Parameters.Add("PrintPricePredefine", Devart.Data.SqlServer.SqlType.Bit).Value = PrintPricePredefine;
                    cmd.ExecuteNonQuery();															// Führt den SQL-Befehl aus
                }
            }
        }

        /// <summary>
        /// Update existing db records
        /// </summary>
        private void Child_Update()
        {
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())										// Erstellt einen neuen SQL-Befehl
                {
                    cmd.CommandType = CommandType.Text;												// Setzt den Typ des Befehls auf Text
                    // Every column except the key is overwritten; if no row has this AutoAddId,
                    // the statement still completes and simply changes nothing.
                    cmd.CommandText = @"
UPDATE [ArticleAutoAdd]
   SET [LinkArticleColorSizeId] = @LinkArticleColorSizeId
      ,[QuantityAmount] = @QuantityAmount
      ,[QuantityUnit] = @QuantityUnit
      ,[UseProductSupplier] = @UseProductSupplier
      ,[PrintPositionPredefine] = @PrintPositionPredefine
      ,[PrintPricePredefine] = @PrintPricePredefine
 WHERE [AutoAddId] = @AutoAddId";
                    cmd.Parameters.Add("AutoAddId", Devart.Data.SqlServer.SqlType.UniqueIdentifier).Value = AutoAddId;
                    cmd.Parameters.Add("LinkArticleColorSizeId", Devart.Data.SqlServer.SqlType.BigInt).Value = LinkArticleColorSizeId;
                    QuantitySqlConverter.FillCommand(cmd, "Quantity", Quantity);
                    cmd.Parameters.Add("UseProductSupplier", Devart.Data.SqlServer.SqlType.Bit).Value = UseProductSupplier;
                    cmd.Parameters.Add("PrintPositionPredefine", Devart.Data.SqlServer.SqlType.Bit).Value = PrintPositionPredefine;
                    cmd.Parameters.Add("PrintPricePredefine", Devart.Data.SqlServer.SqlType.Bit).Value = PrintPricePredefine;
                    cmd.ExecuteNonQuery();															// Führt den SQL-Befehl aus
                }
            }
        }

        /// <summary>
        /// Delete this item from the db
        /// </summary>
        private void Child_DeleteSelf()
        {
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())										// Erstellt einen neuen SQL-Befehl
                {
                    cmd.CommandType = CommandType.Text;												// Setzt den Typ des Befehls auf Text
                    // Removes the rows matching this item's Guid key and nothing else.
                    cmd.CommandText = @"
DELETE [ArticleAutoAdd]
WHERE [AutoAddId] = @AutoAddId";
                    cmd.Parameters.Add("AutoAddId", Devart.Data.SqlServer.SqlType.UniqueIdentifier).Value = AutoAddId;
                    cmd.ExecuteNonQuery();															// Führt den SQL-Befehl aus
                }
            }
        }

        #endregion

        #endregion

        #region Factory Methods

        /// <summary>
        /// The data portal runs Child_Create here, on the client because of RunLocal, so the
        /// returned item already has its key and both print flags set to true.
        /// </summary>
        public static ArticleAutoAddItem Create()
        {
            return DataPortal.CreateChild<ArticleAutoAddItem>();
        }

        /// <summary>
        /// Reads only the reader's current row; the caller moves the reader forward and owns it.
        /// </summary>
        public static ArticleAutoAddItem Fetch(Csla.Data.SafeDataReader dr)
        {
            return DataPortal.FetchChild<ArticleAutoAddItem>(dr);
        }

        #endregion
    }
}
