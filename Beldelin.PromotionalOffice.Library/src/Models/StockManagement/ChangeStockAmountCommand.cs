/*
 * Sends one call to the stored procedure CSLA_StockTaking_ChangeStockAmount with an
 * article/color/size link id, a storage area, a storage location, a quantity and a notice text.
 * The constructor captures these values, and DataPortal_Execute binds them on a connection from
 * Database.GetConnectionManager. Nothing is returned, so success shows only as the absence of an
 * exception. Unlike the POCommandBase commands, this class is public and derives straight from
 * CSLA's CommandBase.
 */
namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    using System;
    using System.Data;
    using Csla;
    using Csla.Data;

    using Devart.Data.SqlServer;

    using Beldelin.PromotionalOffice.Common;
    using Beldelin.PromotionalOffice.DataLayer;
    using Beldelin.PromotionalOffice.Library.Helpers;
    using Beldelin.PromotionalOffice.Library.TableEnums;

    [Serializable]
    public class ChangeStockAmountCommand : CommandBase<ChangeStockAmountCommand>
    {
        private readonly long _linkArticleColorSizeId;
        private readonly int _storageAreaId;
        private readonly int _storageLocationId;
        private readonly Quantity _amount;
        private readonly string _notice;

        public ChangeStockAmountCommand(long linkArticleColorSizeId, int storageAreaId, int storageLocationId, Quantity amount, string notice)
        {
            this._linkArticleColorSizeId = linkArticleColorSizeId;
            this._storageAreaId = storageAreaId;
            this._storageLocationId = storageLocationId;
            this._amount = amount;
            this._notice = notice;
        }

        protected override void DataPortal_Execute()
        {
            using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
            {
                using (SqlCommand dbCommand = cm.CreateCommand())
                {
                    dbCommand.CommandText = "CSLA_StockTaking_ChangeStockAmount";
                    dbCommand.CommandType = CommandType.StoredProcedure;

                    // Parameters here are named with string literals and explicit Devart types,
                    // not with the SQLParams enum helper used by the other commands.
                    dbCommand.Parameters.Add(
                        "linkarticleColorSizeId",
                        SqlType.BigInt).Value =
                        this._linkArticleColorSizeId;
                    dbCommand.Parameters.Add(
                        "storageAreaId",
                        SqlType.Int).Value =
                        this._storageAreaId;
                    // The parameter is named storageLocation, not storageLocationId; the name has
                    // to match the procedure's declaration, so keep it even if the field is
                    // renamed.
                    dbCommand.Parameters.Add(
                        "storageLocation",
                        SqlType.Int).Value =
                        this._storageLocationId;

                    // The quantity is not bound directly; QuantitySqlConverter writes it into the
                    // command under the base name quantity, and the procedure must accept whatever
                    // parameters that converter adds.
                    QuantitySqlConverter.FillCommand(dbCommand, "quantity", this._amount);

                    dbCommand.Parameters.Add("notice", SqlType.VarChar).Value = this._notice;

                    try
                    {
                        dbCommand.ExecuteNonQuery();
                    }
                    catch (DataPortalException ex)
                    {
                        throw ex.GetBaseException();
                    }
                }
            }
        }
    }
}
