/*
 * Represents one row of the ArticleCombination table as a CSLA child object and loads and saves
 * that row through the parent's data portal. A combination links the parent's article to a target
 * article with a type, an optional number, a numerator/denominator quantity pair, a quantity type
 * and rounding digits. It also holds optional ids of other combinations whose sizes or colors it
 * reuses, and lazily created lists of selected colors and sizes. FetchItem leads to Child_Fetch
 * when loading, and the parent's save leads to Child_Insert, Child_Update or Child_DeleteSelf. The
 * primary id and the _timestamp field carry state between these calls: new items get a temporary
 * negative id until insert, and each write refreshes the timestamp that the next update must
 * match.
 */
using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.DialogModels.ArticleCombination;
using CombinationTypeEnum = Beldelin.PromotionalOffice.Library.DialogModels.ArticleCombination.CombinationTypeEnum;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable]
    public class ArticleCombinationItem : BusinessBase<ArticleCombinationItem>
    {
        #region Properties
        private static readonly PropertyInfo<long> TargetArticleIdProperty =
            RegisterProperty<long>(p => p.TargetArticleId);
        public long TargetArticleId
        {
            get { return GetProperty(TargetArticleIdProperty); }
            set { SetProperty(TargetArticleIdProperty, value); }
        }

        private static readonly PropertyInfo<long?> SourceLinkArticleColorSizeIdProperty =
            RegisterProperty<long?>(p => p.SourceLinkArticleColorSizeId);
        public long? SourceLinkArticleColorSizeId
        {
            get { return GetProperty(SourceLinkArticleColorSizeIdProperty); }
            set { SetProperty(SourceLinkArticleColorSizeIdProperty, value); }
        }

        private static readonly PropertyInfo<CombinationTypeEnum> CombinationTypeProperty =
            RegisterProperty<CombinationTypeEnum>(p => p.CombinationType);
        public CombinationTypeEnum CombinationType
        {
            get { return GetProperty(CombinationTypeProperty); }
            set { SetProperty(CombinationTypeProperty, value); }
        }

        private static readonly PropertyInfo<long?> CombinationNumberProperty =
            RegisterProperty<long?>(p => p.CombinationNumber);
        public long? CombinationNumber
        {
            get { return GetProperty(CombinationNumberProperty); }
            set { SetProperty(CombinationNumberProperty, value); }
        }
        
        /// <summary>
        /// Stored as two columns, an amount and a unit (reader ordinals 6 and 7), rather than as a
        /// single value.
        /// </summary>
        private static readonly PropertyInfo<Quantity> QuantityNumeratorProperty =
           RegisterProperty<Quantity>(p => p.QuantityNumerator);
        public Quantity QuantityNumerator
        {
            get { return GetProperty(QuantityNumeratorProperty); }
            set { SetProperty(QuantityNumeratorProperty, value); }
        }

        /// <summary>
        /// Paired with the numerator; Child_Fetch reads it from ordinals 8 and 9.
        /// </summary>
        private static readonly PropertyInfo<Quantity> QuantityDenominatorProperty =
           RegisterProperty<Quantity>(p => p.QuantityDenominator);
        public Quantity QuantityDenominator
        {
            get { return GetProperty(QuantityDenominatorProperty); }
            set { SetProperty(QuantityDenominatorProperty, value); }
        }

        private static readonly PropertyInfo<QuantityTypeEnum> QuantityTypeProperty =
            RegisterProperty<QuantityTypeEnum>(p => p.QuantityType);
        public QuantityTypeEnum QuantityType
        {
            get { return GetProperty(QuantityTypeProperty); }
            set { SetProperty(QuantityTypeProperty, value); }
        }

        private static readonly PropertyInfo<int> ResultRoundDigitsProperty =
            RegisterProperty<int>(p => p.ResultRoundDigits);
        public int ResultRoundDigits
        {
            get { return GetProperty(ResultRoundDigitsProperty); }
            set { SetProperty(ResultRoundDigitsProperty, value); }
        }

        private static readonly PropertyInfo<ArticleCombinationColorList> SelectedColorsProperty = RegisterProperty<ArticleCombinationColorList>(c => c.SelectedColors);
        public ArticleCombinationColorList SelectedColors
        {
            // Has no setter; the list is created empty on first access if no value was loaded yet.
            // LoadProperty, unlike SetProperty, does not count as a user edit, so merely reading
            // this property leaves a clean item clean.
            get
            {
                if (!FieldManager.FieldExists(SelectedColorsProperty))
                {
                    LoadProperty(SelectedColorsProperty, new ArticleCombinationColorList());
                }
                return GetProperty(SelectedColorsProperty);
            }
        }

        private static readonly PropertyInfo<ArticleCombinationSizeList> SelectedSizesProperty = RegisterProperty<ArticleCombinationSizeList>(c => c.SelectedSizes);
        public ArticleCombinationSizeList SelectedSizes
        {
            get
            {
                // Same lazy creation as SelectedColors: an empty list is loaded the first time the
                // field is missing.
                if (!FieldManager.FieldExists(SelectedSizesProperty))
                {
                    LoadProperty(SelectedSizesProperty, new ArticleCombinationSizeList());
                }
                return GetProperty(SelectedSizesProperty);
            }
        }

        /// <summary>
        /// Optional id of another ArticleCombination row whose sizes this one uses;
        /// Child_DeleteSelf clears this reference in other rows before their target row is deleted.
        /// </summary>
        private static readonly PropertyInfo<long?> UseSizesFromArticleCombinationIdProperty =
           RegisterProperty<long?>(p => p.UseSizesFromArticleCombinationId);
        public long? UseSizesFromArticleCombinationId
        {
            get { return GetProperty(UseSizesFromArticleCombinationIdProperty); }
            set { SetProperty(UseSizesFromArticleCombinationIdProperty, value); }
        }

        private static readonly PropertyInfo<long?> UseColorsFromArticleCombinationIdProperty =
           RegisterProperty<long?>(p => p.UseColorsFromArticleCombinationId);
        public long? UseColorsFromArticleCombinationId
        {
            get { return GetProperty(UseColorsFromArticleCombinationIdProperty); }
            set { SetProperty(UseColorsFromArticleCombinationIdProperty, value); }
        }

        /// <summary>
        /// Negative for unsaved items (see the constructor), and replaced by the database identity
        /// after Child_Insert; Child_Update and Child_DeleteSelf use it to find the row.
        /// </summary>
        private static readonly PropertyInfo<long> PrimaryIdProperty =
           RegisterProperty<long>(p => p.PrimaryId);
        public long PrimaryId
        {
            get { return GetProperty(PrimaryIdProperty); }
            private set { SetProperty(PrimaryIdProperty, value); }
        }

        private static readonly PropertyInfo<int> SortNumberProperty =
            RegisterProperty<int>(p => p.SortNumber);
        public int SortNumber
        {
            get { return GetProperty(SortNumberProperty); }
            set { SetProperty(SortNumberProperty, value); }
        }

        /// <summary>
        /// Row version bytes used for the optimistic concurrency check in Child_Update. It stays
        /// null until Child_Fetch or Child_Insert fills it.
        /// </summary>
        private byte[] _timestamp;

        #endregion

        #region Constructors
        /// <summary>
        /// Gives every new item a distinct temporary id so that unsaved items can still be told
        /// apart. Interlocked.Decrement makes this hold across threads: the first new item gets -1,
        /// the next -2, and so on for the life of the process.
        /// </summary>
        public ArticleCombinationItem()
        {
            LoadProperty(PrimaryIdProperty, System.Threading.Interlocked.Decrement(ref lastNewId));
        }

        /// <summary>
        /// Shared by all instances and only ever decremented, so temporary ids never repeat within
        /// a process.
        /// </summary>
        private static long lastNewId = 0; 
        #endregion

        #region Services
        /// <summary>
        /// Reads the current row of a reader positioned by the caller, using fixed column ordinals,
        /// so the caller's SELECT must return columns in exactly this order. Ordinal 1 is not read
        /// here; the source article is not stored on the item and comes from the parent on insert.
        /// </summary>
        private void Child_Fetch(SafeDataReader reader)
        {
            // BypassPropertyChecks lets the values be assigned without the authorization and rule
            // checks SetProperty would otherwise run, and also permits the private PrimaryId
            // setter path during load.
            using (BypassPropertyChecks)
            {
                PrimaryId = reader.GetInt64(0);
                // The (long?) cast only unboxes a boxed Int64, so the column must be bigint. A
                // database NULL must arrive as null to produce a null id.
                SourceLinkArticleColorSizeId = (long?)reader.GetValue(2);
                TargetArticleId = reader.GetInt64(3);
                CombinationType = (CombinationTypeEnum)reader.GetInt32(4);
                CombinationNumber = (long?)reader.GetValue(5);
                QuantityNumerator = QuantitySqlConverter.CreateQuantityFromDataReader(reader, 6, 7);
                QuantityDenominator = QuantitySqlConverter.CreateQuantityFromDataReader(reader, 8, 9);
                // The stored text must be an exact QuantityTypeEnum member name; Enum.Parse throws
                // on any other text, so one bad row fails the whole fetch.
                QuantityType = (QuantityTypeEnum)Enum.Parse(typeof(QuantityTypeEnum), reader.GetString(10));
                ResultRoundDigits = reader.GetInt32(11);
                UseSizesFromArticleCombinationId = (long?)reader.GetValue(12);
                UseColorsFromArticleCombinationId = (long?)reader.GetValue(13);
                SortNumber = reader.GetInt32(14);
                // Kept so that a later Child_Update can send it back as the expected row version.
                _timestamp = (byte[])reader.GetValue(15);
            }
        }


        /// <summary>
        /// Inserts the row, taking SourceArticleId from the parent, then reads back the new
        /// identity and row version in the same batch. SCOPE_IDENTITY returns the identity created
        /// by this INSERT in this batch, and that id is then used to read the TIMESTAMP column.
        /// </summary>
        private void Child_Insert(ArticleCombinationObject parent)
        {
            using (ConnectionManager<Devart.Data.SqlServer.SqlConnection> cm = Database.GetConnectionManager())
            {
                using (var cmd = cm.CreateCommand())
                {
                    cmd.CommandText = @"
INSERT INTO [ArticleCombination]
( 
    [SourceArticleId] ,
    [SourceLinkArticleColorSizeId] ,
    [TargetArticleId] ,
    [CombinationType] ,
    [CombinationNumber] ,
    [QuantityNumeratorAmount],
    [QuantityNumeratorUnit],
    [QuantityDenominatorAmount],
    [QuantityDenominatorUnit],
    [QuantityTypeName],
    [ResultRoundDigits],
    [UseSizesFromArticleCombinationId] ,
    [UseColorsFromArticleCombinationId],
    [SortNumber]
)
VALUES  
( 
    @SourceArticleId ,
    @SourceLinkArticleColorSizeId ,
    @TargetArticleId ,
    @CombinationType ,
    @CombinationNumber ,
    @QuantityNumeratorAmount,
    @QuantityNumeratorUnit,
    @QuantityDenominatorAmount,
    @QuantityDenominatorUnit,
    @QuantityTypeName,
    @ResultRoundDigits,
    @UseSizesFromArticleCombinationId ,
    @UseColorsFromArticleCombinationId,
    @SortNumber
)

SET @NewPrimaryId = SCOPE_IDENTITY()
SELECT @NewTimestamp = [TIMESTAMP] FROM [ArticleCombination] WHERE [ArticleCombinationId] = @NewPrimaryId
";

                    cmd.Parameters.Add("SourceArticleId", Devart.Data.SqlServer.SqlType.BigInt).Value = parent.ArticleId;
                    // ADO.NET needs DBNull.Value rather than null to send SQL NULL, hence the
                    // HasValue checks on every nullable column.
                    cmd.Parameters.Add("SourceLinkArticleColorSizeId", Devart.Data.SqlServer.SqlType.BigInt).Value = ReadProperty(SourceLinkArticleColorSizeIdProperty).HasValue ? ReadProperty(SourceLinkArticleColorSizeIdProperty) : (object)DBNull.Value;
                    cmd.Parameters.Add("TargetArticleId", Devart.Data.SqlServer.SqlType.BigInt).Value = ReadProperty(TargetArticleIdProperty);
                    cmd.Parameters.Add("CombinationType", Devart.Data.SqlServer.SqlType.Int).Value = ReadProperty(CombinationTypeProperty);
                    cmd.Parameters.Add("CombinationNumber", Devart.Data.SqlServer.SqlType.BigInt).Value = ReadProperty(CombinationNumberProperty).HasValue ? ReadProperty(CombinationNumberProperty) : (object)DBNull.Value;
                    cmd.Parameters.Add("UseSizesFromArticleCombinationId", Devart.Data.SqlServer.SqlType.BigInt).Value = ReadProperty(UseSizesFromArticleCombinationIdProperty).HasValue ? ReadProperty(UseSizesFromArticleCombinationIdProperty) : (object)DBNull.Value;
                    cmd.Parameters.Add("UseColorsFromArticleCombinationId", Devart.Data.SqlServer.SqlType.BigInt).Value = ReadProperty(UseColorsFromArticleCombinationIdProperty).HasValue ? ReadProperty(UseColorsFromArticleCombinationIdProperty) : (object)DBNull.Value;
                    cmd.Parameters.Add("SortNumber", Devart.Data.SqlServer.SqlType.Int).Value = ReadProperty(SortNumberProperty);
                    // The getters inside this block run without authorization checks, the same way
                    // Child_Fetch writes its values.
                    using (BypassPropertyChecks)
                    {
                        // The SQL expects @QuantityNumeratorAmount and @QuantityNumeratorUnit, so
                        // FillCommand is given the prefix that makes up those two parameter names.
                        QuantitySqlConverter.FillCommand(cmd, "QuantityNumerator", QuantityNumerator);
                        QuantitySqlConverter.FillCommand(cmd, "QuantityDenominator", QuantityDenominator);
                        // The fetch path parses this column back with Enum.Parse, so the stored
                        // text must be the enum member name for rows to load again.
                        cmd.Parameters.Add("QuantityTypeName", Devart.Data.SqlServer.SqlType.VarChar, 20).Value = QuantityType;
                        cmd.Parameters.Add("ResultRoundDigits", Devart.Data.SqlServer.SqlType.Int).Value = ResultRoundDigits;
                    }

                    // out-Parameter
                    var param_new_PrimaryId = cmd.Parameters.Add("NewPrimaryId", Devart.Data.SqlServer.SqlType.BigInt);
                    param_new_PrimaryId.Direction = System.Data.ParameterDirection.Output;
                    var param_new_Timestamp = cmd.Parameters.Add("NewTimestamp", Devart.Data.SqlServer.SqlType.Timestamp);
                    param_new_Timestamp.Direction = System.Data.ParameterDirection.Output;
                    
                    // Both output parameters are filled only after the batch runs, so they are
                    // read after this call.
                    cmd.ExecuteNonQuery();
                    // handle output parameters
                    LoadProperty(PrimaryIdProperty, cmd.Parameters["NewPrimaryId"].Value);
                    _timestamp = (byte[])cmd.Parameters["NewTimestamp"].Value;
                }
            }
            // Saves the child fields, including the color and size lists. This happens after the
            // insert so that the children run with the real PrimaryId and not the temporary
            // negative one.
            FieldManager.UpdateChildren(this);
        }
        
        /// <summary>
        /// Updates only the editable columns; SourceArticleId, SourceLinkArticleColorSizeId and
        /// TargetArticleId keep the values written at insert. The WHERE clause matches only when
        /// the stored TIMESTAMP still equals _timestamp, so a row changed elsewhere since it was
        /// loaded is left untouched. The trailing SELECT then reads the row's current timestamp.
        /// </summary>
        private void Child_Update(ArticleCombinationObject parent)
        {
            using (ConnectionManager<Devart.Data.SqlServer.SqlConnection> cm = Database.GetConnectionManager())
            {
                using (var cmd = cm.CreateCommand())
                {
                    cmd.CommandText = @"
UPDATE 
	[ArticleCombination]
SET
	[CombinationType] = @CombinationType, 
	[CombinationNumber] = @CombinationNumber, 
	[QuantityNumeratorAmount] = @QuantityNumeratorAmount, 
	[QuantityNumeratorUnit] = @QuantityNumeratorUnit, 
	[QuantityDenominatorAmount] = @QuantityDenominatorAmount, 
	[QuantityDenominatorUnit] = @QuantityDenominatorUnit, 
	[UseSizesFromArticleCombinationId] = @UseSizesFromArticleCombinationId,
	[UseColorsFromArticleCombinationId] = @UseColorsFromArticleCombinationId,
	[SortNumber] = @SortNumber,
    [QuantityTypeName] = @QuantityType,
    [ResultRoundDigits] = @ResultRoundDigits
WHERE
		[ArticleCombinationId] = @ArticleCombinationId
	AND
		[ArticleCombination].[TIMESTAMP] = @Timestamp

SELECT @NewTimestamp = [TIMESTAMP] FROM [ArticleCombination] WHERE [ArticleCombinationId] = @ArticleCombinationId";

                    cmd.Parameters.Add("CombinationType", Devart.Data.SqlServer.SqlType.Int).Value = ReadProperty(CombinationTypeProperty);
                    cmd.Parameters.Add("CombinationNumber", Devart.Data.SqlServer.SqlType.BigInt).Value = ReadProperty(CombinationNumberProperty).HasValue ? ReadProperty(CombinationNumberProperty) : (object)DBNull.Value;
                    cmd.Parameters.Add("UseSizesFromArticleCombinationId", Devart.Data.SqlServer.SqlType.BigInt).Value = ReadProperty(UseSizesFromArticleCombinationIdProperty).HasValue ? ReadProperty(UseSizesFromArticleCombinationIdProperty) : (object)DBNull.Value;
                    cmd.Parameters.Add("UseColorsFromArticleCombinationId", Devart.Data.SqlServer.SqlType.BigInt).Value = ReadProperty(UseColorsFromArticleCombinationIdProperty).HasValue ? ReadProperty(UseColorsFromArticleCombinationIdProperty) : (object)DBNull.Value;
                    // Only the primary id identifies the row; the timestamp below adds the
                    // concurrency condition.
                    cmd.Parameters.Add("ArticleCombinationId", Devart.Data.SqlServer.SqlType.BigInt).Value = ReadProperty(PrimaryIdProperty);
                    // Holds the value loaded in Child_Fetch or returned by the previous insert or
                    // update.
                    cmd.Parameters.Add("Timestamp", Devart.Data.SqlServer.SqlType.Timestamp).Value = _timestamp;
                    cmd.Parameters.Add("SortNumber", Devart.Data.SqlServer.SqlType.Int).Value = ReadProperty(SortNumberProperty);
                    using (BypassPropertyChecks)
                    {
                        QuantitySqlConverter.FillCommand(cmd, "QuantityNumerator", QuantityNumerator);
                        QuantitySqlConverter.FillCommand(cmd, "QuantityDenominator", QuantityDenominator);
                        // Named @QuantityType here but @QuantityTypeName in the insert; both write
                        // the QuantityTypeName column.
                        cmd.Parameters.Add("QuantityType", Devart.Data.SqlServer.SqlType.VarChar, 20).Value = QuantityType;
                        cmd.Parameters.Add("ResultRoundDigits", Devart.Data.SqlServer.SqlType.Int).Value = ResultRoundDigits;
                    }

                    // out-Parameter
                    var out_Timestamp = cmd.Parameters.Add("NewTimestamp", Devart.Data.SqlServer.SqlType.Timestamp);
                    out_Timestamp.Direction = System.Data.ParameterDirection.Output;
                    
                    // The batch's result is not inspected here; the new timestamp is taken from
                    // the output parameter.
                    cmd.ExecuteNonQuery();
                    // handle output parameters
                    _timestamp = (byte[])cmd.Parameters["NewTimestamp"].Value;
                }
            }
            // Runs the child saves after the row update, as Child_Insert does.
            FieldManager.UpdateChildren(this);
        }

        /// <summary>
        /// Before deleting, sets to NULL every other row's reference to this row as a color or size
        /// source. This way no combination is left pointing at an id that no longer exists, and the
        /// DELETE runs last in the same batch.
        /// </summary>
        private void Child_DeleteSelf()
        {
            using (ConnectionManager<Devart.Data.SqlServer.SqlConnection> cm = Database.GetConnectionManager())
            {
                using (var cmd = cm.CreateCommand())
                {
                    cmd.CommandText = @"
UPDATE [ArticleCombination] SET [UseColorsFromArticleCombinationId] = NULL WHERE [ArticleCombination].[UseColorsFromArticleCombinationId] = @PrimaryId
UPDATE [ArticleCombination] SET [UseSizesFromArticleCombinationId] = NULL WHERE [ArticleCombination].[UseSizesFromArticleCombinationId] = @PrimaryId
DELETE FROM [ArticleCombination] WHERE [ArticleCombinationId] = @PrimaryId";
                    // The same value serves all three statements, which is why the reference
                    // cleanup and the delete must use one parameter.
                    cmd.Parameters.Add("PrimaryId", Devart.Data.SqlServer.SqlType.BigInt).Value = ReadProperty(PrimaryIdProperty);
                    cmd.ExecuteNonQuery();
                }
            }
        }
        #endregion

        /// <summary>
        /// Used by the parent's fetch code for each row. DataPortal.FetchChild creates the item,
        /// marks it as an existing child and calls Child_Fetch, so the reader must already be
        /// positioned on the row to read.
        /// </summary>
        internal static ArticleCombinationItem FetchItem(SafeDataReader reader)
        {
            return DataPortal.FetchChild<ArticleCombinationItem>(reader);
        }
    }
}
