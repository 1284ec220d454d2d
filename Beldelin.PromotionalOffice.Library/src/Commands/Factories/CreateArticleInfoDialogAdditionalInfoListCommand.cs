/*
 * Loads extra per colour-size figures for an article info dialog with one stored procedure call
 * and returns them as an ArticleInfoDialogAdditionalInfoList. Execute either routes the command
 * through the CSLA data portal or runs DataPortal_Execute in place, then returns the list the
 * command filled. DataPortal_Execute reads five result sets in a fixed order. The first set after
 * the header creates one entry per LinkArticleColorSizeId, and each later set only adds to entries
 * it finds by that id. After the reader closes, the article flags from the header row pick the
 * reference type used to look up localized colour and size names.
 */
using System;
using Devart.Data.SqlServer;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.DialogModels.ArticleInfoDialog;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    /// <summary>
    /// Defines the <see cref="CreateArticleInfoDialogAdditionalInfoListCommand" />
    /// </summary>
    [Serializable]
    internal class CreateArticleInfoDialogAdditionalInfoListCommand : CommandBase<CreateArticleInfoDialogAdditionalInfoListCommand>
    {
        private readonly long _articleId;
        private ArticleInfoDialogAdditionalInfoList _result;
        /// <summary>
        /// Article kind flags, filled from the single header row and later reduced to one
        /// PrimaryReferenceType for the name lookups.
        /// </summary>
        private bool _isBetterment, _isExpense, _isComposed;

        private CreateArticleInfoDialogAdditionalInfoListCommand(long articleId)
        {
            this._articleId = articleId;
        }

        /// <summary>
        /// On the logical client the command goes through DataPortal.Execute, and _result is read
        /// from the instance it returns. A DataPortalException is unwrapped so callers see the
        /// business exception raised during execution. Elsewhere the body runs directly on this
        /// instance.
        /// </summary>
        internal static ArticleInfoDialogAdditionalInfoList Execute(long articleId)
        {
            var cmd = new CreateArticleInfoDialogAdditionalInfoListCommand(articleId);
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    cmd = DataPortal.Execute(cmd);
                }
                catch (DataPortalException ex)
                {
                    throw ex.BusinessException;
                }
            }
            else
            {
                cmd.DataPortal_Execute();
            }
            return cmd._result;
        }

        protected override void DataPortal_Execute()
        {
            this._result = new ArticleInfoDialogAdditionalInfoList();

            using (var manager = Database.GetConnectionManager())
            {

                using (var comm = manager.CreateCommand())
                {
                    comm.CommandText = "CSLA_Article_GetArticleInfoDialogAdditionalInfoList";
                    comm.CommandType = System.Data.CommandType.StoredProcedure;
                    comm.Parameters.Add("ArticleId", SqlType.BigInt).Value = this._articleId;

                    using (var reader = comm.ExecuteSafeReader())
                    {
                        // The first result set is read as a single header row: three flags, then
                        // the unit code of the first position.
                        reader.Read();
                        this._isBetterment = reader.GetBoolean(0);
                        this._isExpense = reader.GetBoolean(1);
                        this._isComposed = reader.GetBoolean(2);

                        var firstPositionUnitCode = reader.GetString(3);

                        // Minimum amounts arrive in the base unit of this unit's type. Both units
                        // are resolved once here and reused for every row of the next result set.
                        var firstPositionBaseUnit = UnitRepository.GetUnit(firstPositionUnitCode);
                        var baseUnit = UnitRepository.GetBaseUnit(firstPositionBaseUnit.UnitType);

                        reader.NextResult();
                        while (reader.Read())
                        {
                            // Only this result set creates entries. Each later set finds its entry
                            // by LinkArticleColorSizeId, so the procedure must return the sets in
                            // the order read here.
                            var additionalInfoItem = this._result.AddNew();
                            additionalInfoItem.LinkArticleColorSizeId = reader.GetInt64(0);
                            additionalInfoItem.ColorId = reader.GetInt64(1);
                            additionalInfoItem.SizeId = reader.GetInt64(2);
                            
                            // umrechnen in die gewünschte Einheit
                            var minAmount = reader.GetDecimal(3);
                            // The raw decimal is wrapped as a quantity in baseUnit and converted
                            // to the unit coded in the header row, so every minimum amount shares
                            // that unit.
                            additionalInfoItem.MinimumAmount = new Quantity(minAmount, baseUnit).ConvertUnit(firstPositionBaseUnit);
                        }

                        reader.NextResult();
                        while (reader.Read())
                        {
                            var id = reader.GetInt64(0);
                            var additionalInfoItem = this._result.GetItem(id);

                            // Rows whose id has no entry from the second result set are skipped,
                            // here and in every following set.
                            if (additionalInfoItem != null)
                            {
                                // Columns 1 and 2 hold the amount and unit that
                                // QuantitySqlConverter combines into one quantity. The pairs 5 and
                                // 6, 7 and 8, and 9 and 10 below work the same way.
                                additionalInfoItem.StockAmountTotal = QuantitySqlConverter.CreateQuantityFromDataReader(reader, 1, 2);
                            }
                        }

                        reader.NextResult();
                        while (reader.Read())
                        {
                            var id = reader.GetInt64(0);
                            var additionalInfoItem = this._result.GetItem(id);

                            if (additionalInfoItem != null)
                            {
                                // Several indent rows may share one id, and each one adds another
                                // indent item to that entry.
                                var indentItem = additionalInfoItem.IndentItems.AddNew();
                                indentItem.IndentId = reader.GetInt64(1);
                                indentItem.IndentNumberPrefix = reader.GetString(2);
                                indentItem.IndentNumber = reader.GetInt64(3);
                                indentItem.IndentNumberSuffix = reader.GetString(4);
                                indentItem.IndentQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(reader, 5, 6);
                                indentItem.QuantityDeliveredToCustomer = QuantitySqlConverter.CreateQuantityFromDataReader(reader, 7, 8);
                                indentItem.QuantityStillAtSupplier = QuantitySqlConverter.CreateQuantityFromDataReader(reader, 9, 10);
                                indentItem.CustomerName = reader.GetString(11);
                            }
                        }

                        // The fourth and fifth sets hold sales counts for this year and last year
                        // as plain Int64 values, not quantities.
                        reader.NextResult();
                        while (reader.Read())
                        {
                            var id = reader.GetInt64(0);
                            var additionalInfoItem = this._result.GetItem(id);

                            if (additionalInfoItem != null)
                            {
                                additionalInfoItem.SoldThisYear = reader.GetInt64(1);
                            }
                        }

                        reader.NextResult();
                        while (reader.Read())
                        {
                            var id = reader.GetInt64(0);
                            var additionalInfoItem = this._result.GetItem(id);

                            if (additionalInfoItem != null)
                            {
                                additionalInfoItem.SoldLastYear = reader.GetInt64(1);
                            }
                        }
                    }
                }

                // Flags are checked in a fixed precedence: Betterment, then ComposedArticle, then
                // Expense, with Article when none is set. For example, an article flagged both
                // composed and expense resolves to ComposedArticle.
                var refType = PrimaryReferenceType.Article;
                if (this._isBetterment)
                {
                    refType = PrimaryReferenceType.Betterment;
                }
                else if (this._isComposed)
                {
                    refType = PrimaryReferenceType.ComposedArticle;
                }
                else if (this._isExpense)
                {
                    refType = PrimaryReferenceType.Expense;
                }

                // The two-letter name of the user's culture, such as "de" for a German culture, is
                // converted to Language through that type's explicit conversion from string.
                var lan = (Language)Common.Security.PromotionalOfficePrincipalBase.User.Language.Culture.TwoLetterISOLanguageName;

                // Names are resolved after the reader is disposed, once per entry, using the
                // shared language and reference type.
                foreach (var additionalInfoItem in this._result)
                {
                    additionalInfoItem.ColorName = ColorHelper.GetColorName(additionalInfoItem.ColorId, lan, refType);
                    additionalInfoItem.SizeName = SizeHelper.GetSizeName(additionalInfoItem.SizeId, lan, refType);
                }
            }
        }

    }

}
