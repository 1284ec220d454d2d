/*
 * Loads one production, with its sub-articles and their storage-area links, in a single batched
 * query, then adds storage data to the loaded objects. DataPortal_Execute reads three result sets
 * in a fixed order: the production row, then the sub-article rows, then the link rows. The order
 * of the statements in CommandText must therefore match the NextResult calls. After the reader is
 * closed, it loads the production's storage location, fills each sub-article's assignable areas,
 * applies every saved link to those areas, and then fills the production's own area choices
 * according to its state. Result hands the built production to Production.GetProduction.
 */
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.ProductionManagement;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using System;
using System.Data;

namespace Beldelin.PromotionalOffice.Library.Commands.ProductionManagement
{
    [Serializable]
    internal class ProductionFetchCommand : POCommandBase<ProductionFetchCommand>
    {
        readonly long productionId;
        /// <summary>
        /// Built during DataPortal_Execute and null until the command has run.
        /// </summary>
        Models.ProductionManagement.Production production;

        internal ProductionFetchCommand(long productionId)
        {
            this.productionId = productionId;
        }
        internal Models.ProductionManagement.Production Result { get { return production; } }

        protected override void DataPortal_Execute()
        {
            production = new Models.ProductionManagement.Production();
            using (var cnn = Database.GetConnectionManager())
            {
                using (var command = cnn.CreateCommand())
                {
                    command.CommandType = CommandType.Text;
                    command.CommandText = "SELECT * FROM [Production] WHERE [ProductionId] = @ProductionId;";
                    command.CommandText += "SELECT * FROM [ProductionSubArticle] WHERE [ProductionId] = @ProductionId;";
                    // The third statement finds the links through a subquery on
                    // ProductionSubArticle, so it needs only the production id. All three
                    // statements share the single parameter added below.
                    command.CommandText += "SELECT * FROM [LinkProductionSubArticleStorageArea] WHERE [ProductionSubArticleId] IN (SELECT [ProductionSubArticleId] FROM [ProductionSubArticle] WHERE [ProductionId] = @ProductionId);";

                    command.Parameters.AddWithValue(TableEnums.ProductionColumns.ProductionId.ToString(), productionId);
                    using (var dr = new SafeDataReader(command.ExecuteReader()))
                    {
                        // The first result set holds the production row. It is read before the
                        // sub-articles because the values copied onto them come from it.
                        dr.Read();
                        production.FetchObject(dr);

                        dr.NextResult();
                        while (dr.Read())
                        {
                            var subArticle = production.ProductionSubArticles.AddNew();
                            subArticle.FetchObject(dr);
                            // Production.FetchObject may already have turned StartProduction off.
                            // At that point the sub-article list was still empty, so the
                            // propagation reached no sub-article, and the values are copied onto
                            // each one here instead. ProduktionForIndent is true whenever a
                            // reservation id is set: a reservation id of 0 gives false, and 17
                            // gives true.
                            subArticle.ProductionQuantity = production.ProductionQuantity;
                            subArticle.ProduktionForIndent = production.ProductionReasonReservationId != 0;
                            subArticle.StartProduction = production.StartProduction;
                        }
                        dr.NextResult();
                        while (dr.Read())
                        {
                            var area = new LinkProduktionSubArticleStorageAreaItem();
                            area.FetchObject(dr);
                            // Each link is attached to its sub-article by id. The sub-article rows
                            // must already be in the list, which is why this result set comes
                            // last.
                            production.ProductionSubArticles.GetItem(area.ProductionSubArticleId).LinkProduktionSubArticleStorageAreas.Add(area);
                        }

                    }
                }
                // Runs after the reader is disposed and loads the storage location recorded on the
                // production row.
                var storage = StorageLocation.GetStorageLocation(production.StorageLocationId);
                foreach (ProductionSubArticleItem item in production.ProductionSubArticles)
                {
                    // Every area of the location that holds the sub-article's article variant
                    // becomes an assignable area for that sub-article.
                    var availableStorageAreas = storage.StorageAreaList.GetAreasWithArticle(item.LinkArticleColorSizeId);
                    foreach (StorageArea area in availableStorageAreas)
                    {
                        item.StorageAreaAssignList.Add(area);
                    }
                }
                foreach (ProductionSubArticleItem item in production.ProductionSubArticles)
                {
                    foreach (LinkProduktionSubArticleStorageAreaItem area in item.LinkProduktionSubArticleStorageAreas)
                    {
                        // The result of GetItem is used directly, so every saved link must point
                        // to an area in the assign list built above. The link's quantity is taken
                        // off AmountInUse and shown as the area's assigned value. For example,
                        // AmountInUse 50 and a link of 20 leave 30, with 20 assigned.
                        StorageArea storageArea = item.StorageAreaAssignList.GetItem(area.StorageAreaId);
                        storageArea.AmountInUse -= area.Quantity;
                        storageArea.AssignedValue = area.Quantity;
                    }
                }
                // Once a production is running or finished, each sub-article's needed quantity
                // counts as fully reserved.
                if (production.CurrentProductionState == ProductionStateEnum.ProductionRunning ||
                    production.CurrentProductionState == ProductionStateEnum.ProductionFinished)
                {
                    foreach (ProductionSubArticleItem item in production.ProductionSubArticles)
                    {
                        item.ReservatedQuantity = item.QuantityNeeded;
                    }
                }
                // Only a created production still offers a choice of target area. The areas for
                // the article are listed, and the preselection prefers one that already holds the
                // article, falling back to the first listed area. If the list is empty,
                // StorageAreaId keeps its loaded value.
                if (production.CurrentProductionState == ProductionStateEnum.ProductionCreated)
                {
                    var areas = storage.StorageAreaList.GetAreasForArticle(production.LinkArticleColorSizeId);
                    foreach (StorageArea item in areas)
                    {
                        production.StorageAreaSelectList.Add(item);
                    }
                    var filteredList = production.StorageAreaSelectList.GetAreasWithArticle(production.LinkArticleColorSizeId);
                    if (filteredList.Count >= 1)
                    {
                        production.StorageAreaId = filteredList[0].StorageAreaId;
                    }
                    else if (production.StorageAreaSelectList.Count >= 1)
                    {
                        production.StorageAreaId = production.StorageAreaSelectList[0].StorageAreaId;
                    }
                }
                else
                {
                    // In every other state the list holds just the area stored on the production.
                    production.StorageAreaSelectList.Add(storage.StorageAreaList.GetItem(production.StorageAreaId));
                }
            }
        }
    }
}
