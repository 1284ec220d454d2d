/*
 * Books one stock change for an article colour size in a storage area of a storage location. It
 * does this by running the prepared StockChanging SQL command with the fields as parameters.
 * Execute builds the command, sends it through the data portal on the client, unwraps the business
 * exception there, and otherwise runs it in place. SQL errors whose message contains "anderer
 * Artikel" become InvalidOperationException("StorageAreaOccupied"). LieferscheinCancelCommand
 * turns that into NotCancelableException, and every other SqlException is rethrown unchanged.
 */
using System;
using Csla;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.StockManagement.Queries;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    [Serializable]
    internal class StockChangingCommand : CommandBase<StockChangingCommand>
    {
        private readonly int storageLocationId;
        private readonly int storageAreaId;
        private readonly long linkArticleColorSizeId;
        /// <summary>
        /// Stored as int because it is sent to SQL as a plain value rather than as the enum.
        /// </summary>
        private readonly int primaryReferenceTypeId;

        private readonly long targetId;
        /// <summary>
        /// Defaults to empty, and the constructor also replaces null with empty, so the Description
        /// parameter is never null.
        /// </summary>
        private readonly string description = string.Empty;
        private readonly Quantity amount;
        private readonly long handleLacs;

        private StockChangingCommand(int storageLocationId, int storageAreaId, long linkArticleColorSizeId, PrimaryReferenceType primaryReferenceType,
            long targetId, string description, Quantity amount, long handleLacs)
        {
            this.storageLocationId = storageLocationId;
            this.storageAreaId = storageAreaId;
            this.linkArticleColorSizeId = linkArticleColorSizeId;
            this.primaryReferenceTypeId = (int)primaryReferenceType;
            this.targetId = targetId;
            this.description = description;
            if (this.description == null)
                this.description = string.Empty;
            this.amount = amount;
            this.handleLacs = handleLacs;
        }

        /// <summary>
        /// Static entry point; the arguments are passed to the private constructor unchanged, apart
        /// from the description null handling.
        /// </summary>
        public static void Execute(int storageLocationId, int storageAreaId, long linkArticleColorSizeId, PrimaryReferenceType primaryReferenceType,
            long targetId, string description, Quantity amount, long handleLacs)
        {
            var cmd = new StockChangingCommand(storageLocationId, storageAreaId, linkArticleColorSizeId, primaryReferenceType,
                        targetId, description, amount, handleLacs);

            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    DataPortal.Execute(cmd);
                }
                catch (DataPortalException e)
                {
                    throw e.BusinessException;
                }
            }
            else
                cmd.DataPortal_Execute();
        }

        protected override void DataPortal_Execute()
        {
            using (var cmgr = Database.GetConnectionManager())
            using (var cmd = cmgr.CreateCommand())
            {
                // Prepares the command before the parameters are added below.
                SQLLieferschein.StockChanging.PrepareSqlCommand(cmd);

                cmd.Parameters.AddWithValue(StockChangingParameter.StorageLocationId.CreateParamString(), storageLocationId);
                cmd.Parameters.AddWithValue(StockChangingParameter.StorageAreaId.CreateParamString(), storageAreaId);
                cmd.Parameters.AddWithValue(StockChangingParameter.LinkArticleColorSizeId.CreateParamString(), linkArticleColorSizeId);
                cmd.Parameters.AddWithValue(StockChangingParameter.PrimaryReferenceTypeId.CreateParamString(), primaryReferenceTypeId);
                cmd.Parameters.AddWithValue(StockChangingParameter.TargetId.CreateParamString(), targetId);
                cmd.Parameters.AddWithValue(StockChangingParameter.Description.CreateParamString(), description);
                // The quantity goes through QuantitySqlConverter under the name "Amount" instead
                // of an AddWithValue call like the other fields.
                QuantitySqlConverter.FillCommand(cmd, "Amount", amount);
                cmd.Parameters.AddWithValue(StockChangingParameter.HandleLacs.CreateParamString(), handleLacs);

                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch (SqlException e)
                {
                    // Only this message is translated, with the SqlException kept as the inner
                    // exception.
                    if (e.Message.Contains("anderer Artikel"))
                        throw new System.InvalidOperationException("StorageAreaOccupied", e);
                    // Any other SqlException is rethrown as is, keeping its original stack trace.
                    throw;
                }
            }
        }
    }
}
