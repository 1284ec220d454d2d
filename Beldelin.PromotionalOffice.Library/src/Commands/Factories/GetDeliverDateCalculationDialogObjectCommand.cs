/*
 * Builds the data object for the delivery date calculation dialog from an article's future stock
 * figures and a needed quantity. The constructor reduces the collection to its simple list.
 * DataPortal_Execute turns each entry into a position row and fills in each row's difference to
 * the previous total before SplitDeliveryQuantities runs. It then reads the article's days-away
 * and days-off values to set early dates. Execute runs the work through the CSLA data portal on
 * the client or directly elsewhere, and returns the filled object.
 */
namespace Beldelin.PromotionalOffice.Library.Commands.Factories;

using System;
using Csla.Data;
using Devart.Data.SqlServer;
using Newtonsoft.Json;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Commands.IndentManagement;
using Beldelin.PromotionalOffice.Library.DialogModels;
using Beldelin.PromotionalOffice.Library.Helpers.Commands;
using Beldelin.PromotionalOffice.Library.Import;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using POSettings = Beldelin.PromotionalOffice.Library.Models.SettingsManagement.POSettings;

[Serializable]
internal class GetDeliverDateCalculationDialogObjectCommand : Csla.CommandBase<GetDeliverDateCalculationDialogObjectCommand>
{
    private readonly FutureStockRotationInfoCollection _futureStockRotationInfoCollection;
    private readonly Quantity _quantity;
    private DeliverDateCalculationDialogObject _result;

    private GetDeliverDateCalculationDialogObjectCommand(
        FutureStockRotationInfoCollection futureStockRotationInfoCollection,
        Quantity quantity)
    {
        // Only a simple list is kept, so the rows built later come from the simple form whichever
        // form the caller passes in.
        if (!futureStockRotationInfoCollection.IsSimpleList)
        {
            this._futureStockRotationInfoCollection = futureStockRotationInfoCollection.GetSimpleList();
        }
        else
        {
            this._futureStockRotationInfoCollection = futureStockRotationInfoCollection;
        }

        this._quantity = quantity;
    }

    protected override void DataPortal_Execute()
    {
        this._result = new DeliverDateCalculationDialogObject(this._quantity.Unit);
        // Change notifications stay off while rows and values are filled in and are turned back on
        // just before CheckRules at the end, so the rules run once on the finished object.
        this._result.SuppressPropertyHasChanged = true;
        this._result.NeededQuantity = this._quantity;

        foreach (var item in this._futureStockRotationInfoCollection)
        {
            var row = DeliverDateCalculationDialogPositionItem.CreateNew(this._quantity.Unit);
            row.NormalDate = item.Key;
            row.QuantityTotal = item.Value;

            this._result.DeliverDateCalculationDialogPositions.Add(row);
        }

        // Each row's difference is its total minus the previous row's total, in the order the
        // collection enumerated; totals 10, 25, 25 give differences 10, 15, 0.
        for (var i = 0; i < this._result.DeliverDateCalculationDialogPositions.Count; i++)
        {
            var row = this._result.DeliverDateCalculationDialogPositions[i];

            if (i == 0)
            {
                row.QuantityDifference = row.QuantityTotal;
            }
            else
            {
                var previousRow = this._result.DeliverDateCalculationDialogPositions[i - 1];

                row.QuantityDifference = row.QuantityTotal - previousRow.QuantityTotal;
            }
        }

        this._result.SplitDeliveryQuantities();

        var parameter = new GetValueFromTableCommand.GetValueFromTableCommandParameter(
            "Article",
            "DeliveryDateCalculationDaysAway",
            "ArticleId",
            this._futureStockRotationInfoCollection.ArticleId);
        parameter.AddField("DeliveryDateCalculationDaysOff");

        var resultList =
            GetValueFromTableCommand.Execute(parameter);

        // The two settings are used only when exactly one article row comes back; otherwise no
        // early dates are set.
        if (resultList.Count == 1)
        {
            var earlyCount = (int)resultList[0]["DeliveryDateCalculationDaysAway"];
            var earlyCountOffset = (int)resultList[0]["DeliveryDateCalculationDaysOff"];

            var earlyDeliverDate = DateTime.Today.AddDays(earlyCount);

            // Early dates need a nonzero days-away value and an offset no larger than it. With
            // days-away 10 and offset 3, a row dated 14 days from today is past the 10-day limit
            // and gets an early date 11 days out, while a row 7 days out gets none. Because
            // NormalDate lies after today plus days-away and the offset does not exceed days-away,
            // an early date always lands after today.
            if (earlyCount != 0 && earlyCountOffset <= earlyCount)
            {
                foreach (var item in this._result.DeliverDateCalculationDialogPositions)
                {
                    if (item.NormalDate > earlyDeliverDate)
                    {
                        item.EarlyDate = item.NormalDate.AddDays(-earlyCountOffset);
                    }
                }
            }
        }


        this._result.SuppressPropertyHasChanged = false;
        this._result.CheckRules();
    }

    public static DeliverDateCalculationDialogObject Execute(FutureStockRotationInfoCollection futureStockRotationInfoCollection, Quantity quantity)
    {
        var command = new GetDeliverDateCalculationDialogObjectCommand(futureStockRotationInfoCollection, quantity);
        if (Csla.ApplicationContext.LogicalExecutionLocation == Csla.ApplicationContext.LogicalExecutionLocations.Client)
        {
            try
            {
                command = Csla.DataPortal.Execute(command);
            }
            catch (global::Csla.DataPortalException e)
            {
                throw e.BusinessException;
            }
        }
        else
        {
            command.DataPortal_Execute();
        }

        return command._result;
    }
}
