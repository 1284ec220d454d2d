/*
 * Builds the data object for an automatic stock receipt dialog, which books a given quantity
 * against open order positions. DataPortal_Execute reads every row of the open order positions
 * view for one article-color-size id and storage location where HandleLacs is 0. It adds one
 * sub-item per row, carrying order, indent, customer and quantity data. It then loads the storage
 * areas for that article at the location and picks a default one. The constructor only stores its
 * arguments in readonly fields, and Result stays null until DataPortal_Execute has run.
 */
using System;
using System.Data;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.DialogModels.StockReceiptAutomatic;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    [Serializable]
    internal class CreateBookStockReceiptAutomaticByOrderDialogObjectByArticleIdCommand : POCommandBase<CreateBookStockReceiptAutomaticByOrderDialogObjectByArticleIdCommand>
    {
        #region Constructor

        public CreateBookStockReceiptAutomaticByOrderDialogObjectByArticleIdCommand(long lacsId, int storageLocationId, Quantity quantity)
        {
            _lacsId = lacsId;
            _storageLocationId = storageLocationId;
            _quantity = quantity;
        }

        #endregion

        #region Result   
        public BookStockReceiptAutomaticByOrderDialogObject Result
        {
            get { return _result; }
        }
        #endregion

        #region Server-side code
        protected override void DataPortal_Execute()
        {
            // QuantityToBook holds the total requested amount, while each position's own booking
            // amount starts at zero further down.
            _result = new BookStockReceiptAutomaticByOrderDialogObject();
            _result.QuantityToBook = _quantity;
            

            using (var cm = Database.GetConnectionManager())
            {
                using (var cmd = cm.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    // The parameter names built from the column enum must match
                    // @LinkArticleColorSizeId and @StorageLocationId in this text, or the query
                    // cannot bind its values.
                    cmd.CommandText = "SELECT * FROM [OpenOrderPostionsView] WHERE [LinkArticleColorSizeId] = @LinkArticleColorSizeId AND [StorageLocationId] = @StorageLocationId AND [HandleLacs] = 0";

                    cmd.Parameters.AddWithValue(
                        SQLParams.CreateParamString(OpenOrderPostionsViewColumns.LinkArticleColorSizeId),
                        _lacsId);

                    cmd.Parameters.AddWithValue(
                        SQLParams.CreateParamString(OpenOrderPostionsViewColumns.StorageLocationId),
                        _storageLocationId);

                    // CSLA's SafeDataReader returns default values instead of throwing on database
                    // nulls, so a missing string or number reads as empty or zero.
                    using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        while (dr.Read())
                        {
                            // AddNew creates the item and appends it to SubList, so there is one
                            // item per matching row, and no matching rows leaves SubList empty.
                            var positionItem = _result.SubList.AddNew();

                            positionItem.OrderId = dr.GetInt64(OpenOrderPostionsViewColumns.OrderId.ToString());
                            positionItem.OrderPositionId = dr.GetInt64(OpenOrderPostionsViewColumns.OrderPositionId.ToString());

                            // These quantity columns are read by literal name rather than through
                            // the column enum, so a renamed view column has to be changed here by
                            // hand.
                            positionItem.TotalOrderedQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr,
                                "TotalOrderedQuantity");
                            positionItem.TotalReceiptQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr,
                                "TotalReceiptQuantity");
                            positionItem.LinkArticleColorSizeId =
                                dr.GetInt64(OpenOrderPostionsViewColumns.LinkArticleColorSizeId.ToString());
                            positionItem.HandleLacs = dr.GetInt64(OpenOrderPostionsViewColumns.HandleLacs.ToString());


                            positionItem.ArticleName = dr.GetString(OpenOrderPostionsViewColumns.ArticleName.ToString());
                            positionItem.OrderNumber = dr.GetString(OpenOrderPostionsViewColumns.OrderNumber.ToString());
                            positionItem.IndentNumberPrefix =
                                dr.GetString(OpenOrderPostionsViewColumns.IndentNumberPrefix.ToString());
                            positionItem.IndentNumber = dr.GetInt64(OpenOrderPostionsViewColumns.IndentNumber.ToString());
                            positionItem.IndentNumberSuffix =
                                dr.GetString(OpenOrderPostionsViewColumns.IndentNumberSuffix.ToString());
                            positionItem.CustomerName = dr.GetString(OpenOrderPostionsViewColumns.CustomerName.ToString());
                            positionItem.IndentWishDeliveryDate =
                                dr.GetPODate(OpenOrderPostionsViewColumns.IndentWishDeliveryDate.ToString());
                            positionItem.IndentInsertDate =
                                dr.GetSmartDate(OpenOrderPostionsViewColumns.IndentInsertDate.ToString());
                            positionItem.StorageLocationId =
                                dr.GetInt32(OpenOrderPostionsViewColumns.StorageLocationId.ToString());

                            positionItem.IndentOrderedQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr,
                                "IndentOrderedQuantity");
                            positionItem.IndentReceiptQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr,
                                "IndentReceiptQuantity");

                            // SafeDataReader.GetValue returns null for a database null, so the
                            // cast yields a null Guid? when the id is missing.
                            positionItem.IndentManagerPositionDataId =
                                (Guid?) dr.GetValue("IndentManagerPositionDataId");
                            positionItem.IndentManagerBettermentDataId =
                                (Guid?) dr.GetValue("IndentManagerBettermentDataId");

                            // The per-position booking amount starts at zero, built from
                            // TotalOrderedQuantity's CreateZero, so the dialog begins with nothing
                            // assigned to any indent.
                            positionItem.QuantityToBookOnIndent = positionItem.TotalOrderedQuantity.CreateZero();
                        }
                    }
                }
            }


            // Loads the storage areas for this article at the selected location, passing 0 as the
            // third argument.
            _result.StorageAreaSelectionList = StorageAreaList.GetListForArticle(_storageLocationId, _lacsId,0);

            // The loop does not break, so if several areas carry the same article-color-size id,
            // the last one in the list becomes the selection.
            foreach (var item in _result.StorageAreaSelectionList)
            {
                if (item.LinkArticlecolorSizeId == _lacsId)
                {
                    _result.SelectedStorageAreaId = item.StorageAreaId;
                }
            }

            // If no area matched, so the id is still 0, the first area in the list is used; an
            // empty list leaves the selection at 0.
            if (_result.SelectedStorageAreaId == 0 && _result.StorageAreaSelectionList.Count >= 1)
            {
                _result.SelectedStorageAreaId = _result.StorageAreaSelectionList[0].StorageAreaId;
            }
        }
        #endregion

        #region Properties

        private readonly long _lacsId;
        private readonly int _storageLocationId;
        private readonly Quantity _quantity;
        private BookStockReceiptAutomaticByOrderDialogObject _result;

        #endregion
    }
}
