/*
 * Builds the data for the mass reservation dialog in three steps. First, one SQL batch returns two
 * result sets: open stock reservations that still need quantity up to the wish delivery date, and
 * the free stock amount per article color/size and storage location for those same rows.
 * `MassReservationDialogObject.Fetch` reads both sets. Entries with zero quantity are then
 * removed, and, when the `FutureStockRotationBlocksReservation` setting is on, so are entries that
 * a future stock rotation would make undeliverable. Finally, the factory method updates the free
 * quantities on the caller's side after the command returns.
 */
using System;
using Csla;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.DialogModels;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
	[Serializable]
	internal class CreateMassReservationDialogObjectCommand : CommandBase<CreateMassReservationDialogObjectCommand>
	{

		private readonly DateTime _wishDeliveryDate;

		#region business methods

		private MassReservationDialogObject _result;

		private CreateMassReservationDialogObjectCommand(DateTime wishDeliveryDate)
		{
			_wishDeliveryDate = wishDeliveryDate;
		}

		protected override void DataPortal_Execute()
		{
			using (var cn = Database.GetConnectionManager())
			using (var cmd = cn.CreateCommand())
			{
				cmd.CommandType = System.Data.CommandType.Text;
				// Both SELECTs use identical WHERE filters: not closed, `HandleLACS` null, missing
				// amount above zero, wish delivery date on or before the parameter, and
				// `StockType` 0. This keeps the free-stock set covering exactly the reservation
				// rows. The second set is grouped by color/size and storage location, so each pair
				// yields one free amount. Its base unit is taken with MAX so the column can appear
				// in a grouped query.
				cmd.CommandText = @"
-- Auf basis der Reservierungen auslesen, was noch gebraucht wird
SELECT 
    -- Daten für die Anzeige
    [Indent].[IndentNumberSuffix],
    [Indent].[IndentNumber],
    [Indent].[IndentNumberPrefix],
    [Indent].[CustomerName],
    [IndentPosition].[EarlyDeliveryDate],
    [IndentPosition].[MyArticleNumber],
    [IndentPosition].[ArticleNumber],
    [IndentPosition].[OwnTextArticleName],
    [IndentManagerPositionData].[ArticleQuantityMissingAmount],
    [IndentManagerPositionData].[ArticleQuantityMissingUnit],
    [Indent].[StorageLocationId],
    
    -- Daten für die Verarbeitung
    [IndentManagerPositionData].[IndentManagerPositionDataId],
    [IndentManagerPositionData].[TIMESTAMP],
    [IndentPosition].[IndentPositionId],
    [Indent].[IndentId],
    [IndentPosition].[LinkArticleColorSizeId],
    [IndentPosition].[ArticleId]
FROM 
    [IndentManagerPositionData] 
    INNER JOIN [IndentPosition] ON [IndentManagerPositionData].[IndentPositionId] = [IndentPosition].[IndentPositionId]
    INNER JOIN [Indent] ON [IndentPosition].[IndentId] = [Indent].[IndentId]
WHERE 
        -- nur offene Reservierungen berücksichtigen
        [IndentManagerPositionData].[IsClosed] = 0 
    AND 
        -- Veredelungen können ignoriert werden, da diese ja nur Auftragsbezogen bestellt werden können
        [IndentManagerPositionData].[HandleLACS] IS NULL
    AND
        -- nur die reservierungen berücksichtigen, die noch Menge brauchen
        [IndentManagerPositionData].[ArticleQuantityMissingAmount] > 0
    AND
        [Indent].[WishDeliveryDate] <= @WishDeliveryDate
    AND
        [IndentPosition].[StockType] = 0
        
-- für die gleichen Zeilen die freie Lagermengen ermitteln, aber nur ein mal pro artikel
SELECT 
    [IndentPosition].[LinkArticleColorSizeId],
    [Indent].[StorageLocationId],
    [dbo].[CalculateStockAmountFreeByLinkArticleColorSizeIdStorageLocationId]([IndentPosition].[LinkArticleColorSizeId],[Indent].[StorageLocationId]),
    MAX([Article].[ArticleBaseUnit])
FROM 
    [IndentManagerPositionData] 
    INNER JOIN [IndentPosition] ON [IndentManagerPositionData].[IndentPositionId] = [IndentPosition].[IndentPositionId]
    INNER JOIN [Indent] ON [IndentPosition].[IndentId] = [Indent].[IndentId]
    INNER JOIN [Article] ON [IndentPosition].[ArticleId] = [Article].[ArticleId]
WHERE 
        -- nur offene REservierungen berücksichtigen
        [IndentManagerPositionData].[IsClosed] = 0 
    AND 
        -- Veredelungen können ignoriert werden, da diese ja nur Auftragsbezogen bestellt werden können
        [IndentManagerPositionData].[HandleLACS] IS NULL
    AND
        -- nur die reservierungen berücksichtigen, die noch Menge brauchen
        [IndentManagerPositionData].[ArticleQuantityMissingAmount] > 0
    AND
        [Indent].[WishDeliveryDate] <= @WishDeliveryDate
    AND
        [IndentPosition].[StockType] = 0
GROUP BY 
    [IndentPosition].[LinkArticleColorSizeId],
    [Indent].[StorageLocationId]";
				// Both statements share this one parameter.
				cmd.Parameters.Add("WishDeliveryDate", SqlType.DateTime).Value = _wishDeliveryDate;

				_result = MassReservationDialogObject.Fetch(cmd.ExecuteSafeReader());
			}

			// Pruning happens only after `Fetch` has read both result sets, and before the
			// optional stock rotation filter.
			_result.RemoveEntriesWithZeroArticleQuantity();

			//Check if Setting contains FutureStockRotationBlocksReservation
			POSettings posettings = POSettings.GetSettingObject(false);
			// When the setting is off, the rotation filter is skipped and zero-quantity pruning is
			// the only filtering.
			if (!posettings.GetSettingBool("IndentSettings", "FutureStockRotationBlocksReservation")) return;

            //Reservations should not be executed if they would demolish a stock rotation.
			_result.RemoveEntriesNotDelierableDueFutureStockRotation();
		}
		#endregion


		#region factory method
		public static MassReservationDialogObject Execute(DateTime wishDeliveryDate)
		{
			var cmd = new CreateMassReservationDialogObjectCommand(wishDeliveryDate);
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

			// Runs after the command comes back from the data portal, so free quantities are
			// updated on the result the caller actually receives.
			cmd._result.UpdateFreeQuantities();

			return cmd._result;
		}
		#endregion
	}
}
