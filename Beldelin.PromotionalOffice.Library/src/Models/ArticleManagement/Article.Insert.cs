/*
 * Saves a new article inside one transaction scope. It may first draw a generated article number,
 * then runs the insert command with every article field as a parameter, and reads the
 * database-assigned id, timestamp and file-system id back from output parameters. It then
 * publishes an ArticleCreatedEvent and finally saves the child objects. AddInsertParameters fills
 * the command and ExecuteInsert reads it back, so the output parameter names used in both must
 * agree. GenerateMyArticleNumber is shared with the update path and guarded by a one-shot flag.
 */
using System;
using Csla;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Helpers;
using static Beldelin.PromotionalOffice.Library.Models.ArticleManagement.Queries.SQLArticle;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Servicebus.Messages;

using TableParameters = Beldelin.PromotionalOffice.Library.TableEnums.CSLA_Article_InsertParameter;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    partial class Article
    {
        // ReSharper disable once UnusedMember.Local
        [Transactional(TransactionalTypes.TransactionScope)]
        // ReSharper disable once RedundantOverridenMember
        protected override void DataPortal_Insert()
        {
            // The Transactional attribute makes the data portal run this method in a
            // TransactionScope, so the article row and its children commit or roll back together.
            try
            {
                using (var cm = Database.GetConnectionManager())
                {
                    // Order matters: the generated number must be set before its parameter is
                    // filled, and ExecuteInsert assigns ArticleId from the database before
                    // UpdateChildren runs on the same connection.
                    GenerateMyArticleNumber();
                    ExecuteInsert(cm.Connection);
                    UpdateChildren(cm.Connection);
                }
            }
            catch (SqlException e)
            {
                // Only the message of the SqlException is carried into the DataLayerException;
                // other exception types pass through unchanged.
                throw new DataLayerException(e.Message);
            }
        }

        /// <summary>
        /// Generates the my article number. Only set if GenerateMyArticleNumberOnSave flag = true.
        /// </summary>
        private void GenerateMyArticleNumber()
        {
            if(GenerateMyArticleNumberOnSave)
            {
                // With the flag set, the article needs at least one article group with a product
                // group, since the prefix comes from the first one.
                var show = ArticleGroups[0].ProductGroup.Show;
                // The sequence value comes from a separate data portal command, not from the
                // insert statement.
                var cmd = Csla.DataPortal.Execute(new GenerateMyArticleNumberCommand(show));
                // The custom format 0000 pads the number to four digits: a show value of 12 with a
                // result of 7 gives 12.0007, while a result of 12345 keeps all five digits, giving
                // 12.12345.
                var myArticleNumber = $"{show}.{cmd.Result:0000}";

                // Unlike the LoadProperty calls used while fetching, SetProperty goes through the
                // normal property pipeline, so the new number counts as an edit of the article.
                SetProperty(MyArticleNumberProperty, myArticleNumber);
                // Clearing the flag keeps a later save from drawing a second number for the same
                // article.
                GenerateMyArticleNumberOnSave = false;
            }

        }

        private void ExecuteInsert(SqlConnection cn)
        {
            using (var cm = cn.CreateCommand())
            {
                // The CreateNew query from the statically imported SQLArticle prepares the command
                // before any parameters are added.
                CreateNew.PrepareSqlCommand(cm);
                AddInsertParameters(cm);

                cm.ExecuteNonQuery();

                // After execution the output parameters hold the values the database assigned; the
                // casts expect the command to fill all three, because a DBNull here would fail the
                // cast.
                timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString((TableParameters.Timestamp))].Value;
                ArticleId = (long)cm.Parameters[SQLParams.CreateParamString((TableParameters.ArticleId))].Value;
                fileSystemId = (Guid)cm.Parameters["@FileSystemId"].Value;
                // The file-system child can only be fetched once the database has returned its id,
                // so it is loaded here rather than together with the other children.
                LoadProperty(FileSystemProperty, ArticleFileSystem.FetchArticleFileSystem(fileSystemId, this));

                // The created event carries only the new ArticleId. It is published after the row
                // is written but before UpdateChildren saves the children.
                var eventMessage = ServiceBusEventFactory.CreateEvent<ArticleCreatedEvent>();
                eventMessage.ArticleId = ArticleId;
                ServiceBus.ServiceBusHelper.Publish(eventMessage);

            }
        }



        private void AddInsertParameters(SqlCommand cm)
        {
            // Property checks are bypassed so that reading values for the command does not trigger
            // the usual authorization or rule checks.
            using (BypassPropertyChecks)
            {

                // Most parameter names come from SQLParams.CreateParamString over the insert
                // parameter enum, and the rest are written as literals; both kinds must match the
                // names the insert statement expects.
                cm.Parameters.AddWithValue(SQLParams.CreateParamString((TableParameters.ArticleNumber)), ArticleNumber);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString((TableParameters.CatalogPage)), CatalogPage);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString((TableParameters.DiscountArticle)), DiscountArticle);
                var dutyId = ReadProperty(DutyIdProperty);
                // A missing DutyId is sent as DBNull, and the object cast gives both branches of
                // the conditional a common type.
                cm.Parameters.AddWithValue(SQLParams.CreateParamString((TableParameters.DutyId)), dutyId.HasValue ? (object)dutyId.Value : DBNull.Value);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString((TableParameters.IsActive)), IsActive);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString((TableParameters.IsBetterment)), IsBetterment);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString((TableParameters.IsProductionArticle)), IsProductionArticle);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString((TableParameters.IsComposite)), IsComposite);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString((TableParameters.IsImported)), IsImported);
                // The IsStockArticle parameter is always sent as true, while the article's own
                // IsStockArticle value reaches the database inverted through StockType below.
                cm.Parameters.AddWithValue(SQLParams.CreateParamString((TableParameters.IsStockArticle)), true);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString((TableParameters.IsTemp)), IsTemp);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString((TableParameters.MyArticleNumber)), MyArticleNumber);
                cm.Parameters.AddWithValue("Warning", Warning);
                cm.Parameters.AddWithValue("Notice", Notice);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString((TableParameters.PremiumAllowed)), PremiumAllowed);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString((TableParameters.PrintPosition)), PrintPosition);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString((TableParameters.PrintPositionOnlyPrice)), PrintPositionOnlyPrice);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString((TableParameters.SaleTaxId)), SaleTaxId);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString((TableParameters.SelfDefined1)), SelfDefined1);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString((TableParameters.SelfDefined2)), SelfDefined2);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString((TableParameters.SelfDefined3)), SelfDefined3);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString((TableParameters.SelfDefined4)), SelfDefined4);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString((TableParameters.SelfDefined5)), SelfDefined5);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString((TableParameters.ShowBetterment)), ShowBetterment);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString((TableParameters.WeightUnitId)), WeightUnitId);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString((TableParameters.WeightValue)), WeightValue);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString((TableParameters.IsExpense)), IsExpense);


                cm.Parameters.AddWithValue(SQLParams.CreateParamString((TableParameters.UseNoDetailsOnDefault)), UseNoDetailsOnDefault);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString((TableParameters.StockType)), !IsStockArticle);
                // ImportSource must be set on every new article, because its ExternId and
                // ImportSourceId are read without a null check.
                cm.Parameters.AddWithValue(SQLParams.CreateParamString((TableParameters.ExternId)), ImportSource.ExternId);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString((TableParameters.ImportSourceId)), ImportSource.ImportSourceId);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString((TableParameters.UseMarginCalculation)), UseMarginCalculation);

                // The thirty user-defined fields are sent as VarChar parameters of length 4096,
                // read straight from their properties through ReadProperty.
                cm.Parameters.Add("@ArticleUserDefindedField30", SqlType.VarChar, 4096).Value = ReadProperty(ArticleUserDefindedField30Property);
                cm.Parameters.Add("@ArticleUserDefindedField01", SqlType.VarChar, 4096).Value = ReadProperty(ArticleUserDefindedField01Property);
                cm.Parameters.Add("@ArticleUserDefindedField02", SqlType.VarChar, 4096).Value = ReadProperty(ArticleUserDefindedField02Property);
                cm.Parameters.Add("@ArticleUserDefindedField03", SqlType.VarChar, 4096).Value = ReadProperty(ArticleUserDefindedField03Property);
                cm.Parameters.Add("@ArticleUserDefindedField04", SqlType.VarChar, 4096).Value = ReadProperty(ArticleUserDefindedField04Property);
                cm.Parameters.Add("@ArticleUserDefindedField05", SqlType.VarChar, 4096).Value = ReadProperty(ArticleUserDefindedField05Property);
                cm.Parameters.Add("@ArticleUserDefindedField06", SqlType.VarChar, 4096).Value = ReadProperty(ArticleUserDefindedField06Property);
                cm.Parameters.Add("@ArticleUserDefindedField07", SqlType.VarChar, 4096).Value = ReadProperty(ArticleUserDefindedField07Property);
                cm.Parameters.Add("@ArticleUserDefindedField08", SqlType.VarChar, 4096).Value = ReadProperty(ArticleUserDefindedField08Property);
                cm.Parameters.Add("@ArticleUserDefindedField09", SqlType.VarChar, 4096).Value = ReadProperty(ArticleUserDefindedField09Property);
                cm.Parameters.Add("@ArticleUserDefindedField10", SqlType.VarChar, 4096).Value = ReadProperty(ArticleUserDefindedField10Property);
                cm.Parameters.Add("@ArticleUserDefindedField11", SqlType.VarChar, 4096).Value = ReadProperty(ArticleUserDefindedField11Property);
                cm.Parameters.Add("@ArticleUserDefindedField12", SqlType.VarChar, 4096).Value = ReadProperty(ArticleUserDefindedField12Property);
                cm.Parameters.Add("@ArticleUserDefindedField13", SqlType.VarChar, 4096).Value = ReadProperty(ArticleUserDefindedField13Property);
                cm.Parameters.Add("@ArticleUserDefindedField14", SqlType.VarChar, 4096).Value = ReadProperty(ArticleUserDefindedField14Property);
                cm.Parameters.Add("@ArticleUserDefindedField15", SqlType.VarChar, 4096).Value = ReadProperty(ArticleUserDefindedField15Property);
                cm.Parameters.Add("@ArticleUserDefindedField16", SqlType.VarChar, 4096).Value = ReadProperty(ArticleUserDefindedField16Property);
                cm.Parameters.Add("@ArticleUserDefindedField17", SqlType.VarChar, 4096).Value = ReadProperty(ArticleUserDefindedField17Property);
                cm.Parameters.Add("@ArticleUserDefindedField18", SqlType.VarChar, 4096).Value = ReadProperty(ArticleUserDefindedField18Property);
                cm.Parameters.Add("@ArticleUserDefindedField19", SqlType.VarChar, 4096).Value = ReadProperty(ArticleUserDefindedField19Property);
                cm.Parameters.Add("@ArticleUserDefindedField20", SqlType.VarChar, 4096).Value = ReadProperty(ArticleUserDefindedField20Property);
                cm.Parameters.Add("@ArticleUserDefindedField21", SqlType.VarChar, 4096).Value = ReadProperty(ArticleUserDefindedField21Property);
                cm.Parameters.Add("@ArticleUserDefindedField22", SqlType.VarChar, 4096).Value = ReadProperty(ArticleUserDefindedField22Property);
                cm.Parameters.Add("@ArticleUserDefindedField23", SqlType.VarChar, 4096).Value = ReadProperty(ArticleUserDefindedField23Property);
                cm.Parameters.Add("@ArticleUserDefindedField24", SqlType.VarChar, 4096).Value = ReadProperty(ArticleUserDefindedField24Property);
                cm.Parameters.Add("@ArticleUserDefindedField25", SqlType.VarChar, 4096).Value = ReadProperty(ArticleUserDefindedField25Property);
                cm.Parameters.Add("@ArticleUserDefindedField26", SqlType.VarChar, 4096).Value = ReadProperty(ArticleUserDefindedField26Property);
                cm.Parameters.Add("@ArticleUserDefindedField27", SqlType.VarChar, 4096).Value = ReadProperty(ArticleUserDefindedField27Property);
                cm.Parameters.Add("@ArticleUserDefindedField28", SqlType.VarChar, 4096).Value = ReadProperty(ArticleUserDefindedField28Property);
                cm.Parameters.Add("@ArticleUserDefindedField29", SqlType.VarChar, 4096).Value = ReadProperty(ArticleUserDefindedField29Property);
                // The delivery-date settings are sent as Int, while the carton sizes, weights and
                // single packaging unit are sent as BigInt.
                cm.Parameters.Add("@DeliveryDateCalculationDaysAway", SqlType.Int).Value = ReadProperty(DeliveryDateCalculationDaysAwayProperty);
                cm.Parameters.Add("@DeliveryDateCalculationDaysOff", SqlType.Int).Value = ReadProperty(DeliveryDateCalculationDaysOffProperty);
                cm.Parameters.Add("@ArticleSingleCartonHeight", SqlType.BigInt).Value = ReadProperty(ArticleSingleCartonHeightProperty);
                cm.Parameters.Add("@ArticleSingleCartonWidth", SqlType.BigInt).Value = ReadProperty(ArticleSingleCartonWidthProperty);
                cm.Parameters.Add("@ArticleSingleCartonDepth", SqlType.BigInt).Value = ReadProperty(ArticleSingleCartonDepthProperty);
                cm.Parameters.Add("@ArticleCollectingCartonHeight", SqlType.BigInt).Value = ReadProperty(ArticleCollectingCartonHeightProperty);
                cm.Parameters.Add("@ArticleCollectingCartonWidth", SqlType.BigInt).Value = ReadProperty(ArticleCollectingCartonWidthProperty);
                cm.Parameters.Add("@ArticleCollectingCartonDepth", SqlType.BigInt).Value = ReadProperty(ArticleCollectingCartonDepthProperty);

                cm.Parameters.Add("@ArticleSingleCartonWeight", SqlType.BigInt).Value = ReadProperty(ArticleSingleCartonWeightProperty);
                cm.Parameters.Add("@ArticleCollectingCartonWeight", SqlType.BigInt).Value = ReadProperty(ArticleCollectingCartonWeightProperty);
                cm.Parameters.Add("@ArticleSinglePackagingUnit", SqlType.BigInt).Value = ReadProperty(ArticleSinglePackagingUnitProperty);
                
                // Quantity values are not added directly but handed to
                // QuantitySqlConverter.FillCommand with a base name. Only the name of
                // ArticleBaseUnit is sent, as a VarChar of length 20.
                QuantitySqlConverter.FillCommand(cm, "BuyingPriceBaseQuantity", BuyingPriceBaseQuantity);
                QuantitySqlConverter.FillCommand(cm, "PurchaseOrderBaseQuantity", PurchaseOrderBaseQuantity);
                QuantitySqlConverter.FillCommand(cm, "MinimumPurchaseOrderQuantity", MinimumPurchaseOrderQuantity);
                QuantitySqlConverter.FillCommand(cm, "SellingPriceBaseQuantity", SellingPriceBaseQuantity);
                QuantitySqlConverter.FillCommand(cm, "PackageExpenseUnit", PackageExpenseUnit);
                QuantitySqlConverter.FillCommand(cm, "ArticleCollectingPackagingUnit", ArticleCollectingPackagingUnit);
                cm.Parameters.Add("ArticleBaseUnit", SqlType.VarChar, 20).Value = ArticleBaseUnit.Name;

                var articleCountryOfOriginId = ReadProperty(ArticleCountryOfOriginIdProperty);
                // As with DutyId, a missing country of origin becomes DBNull, and the cast to
                // object gives the conditional one type.
                cm.Parameters.Add("@ArticleCountryOfOriginId", SqlType.Int).Value = articleCountryOfOriginId.HasValue
                    ? articleCountryOfOriginId.Value
                    : (object)DBNull.Value;


                // The timestamp is declared as an output of type Timestamp, and ExecuteInsert
                // reads the database's new value back from it under the same name.
                var timestampParam = cm.Parameters.AddWithValue(SQLParams.CreateParamString((TableParameters.Timestamp)), timestamp);
                timestampParam.Direction = System.Data.ParameterDirection.Output;
                timestampParam.SqlType = SqlType.Timestamp;

                // ArticleId is registered as an output, and ExecuteInsert replaces it with the
                // value the command returns.
                var articleIdParam = cm.Parameters.AddWithValue(SQLParams.CreateParamString((TableParameters.ArticleId)), ArticleId);
                articleIdParam.Direction = System.Data.ParameterDirection.Output;
                // The file-system id output needs no starting value; ExecuteInsert casts it to
                // Guid and uses it to load the article's file system.
                var fileSystemIdParam = cm.Parameters.Add("@FileSystemId", SqlType.UniqueIdentifier);
                fileSystemIdParam.Direction = System.Data.ParameterDirection.Output;
            }
        }
    }
}
