/*
 * Decides whether an indent may be fast-booked and, if not, why. DataPortal_Execute loads the
 * indent and runs its checks in a fixed order: order and delivery states, open packing lists,
 * allowed indent categories, the kinds of positions, the customer's collective invoice, stock
 * availability, the lock flag and advance invoices. It stops at the first check that fails and
 * records that check's reason key in a CheckFastBookingPossibleResult. Execute runs this through
 * the data portal on the client or directly elsewhere.
 */
namespace Beldelin.PromotionalOffice.Library.Commands.IndentManagement;

using System;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Commands.Factories;
using Beldelin.PromotionalOffice.Library.DialogModels.ArticleInfoDialog;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Helpers.Commands;
using Beldelin.PromotionalOffice.Library.Models.AdvancedInvoice;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;
using Beldelin.PromotionalOffice.Library.SearchModels.PackingList;
using POSettings = Beldelin.PromotionalOffice.Library.Models.SettingsManagement.POSettings;

[Serializable]
internal class CheckFastBookingPossibleCommand : CommandBase<CheckFastBookingPossibleCommand>
{
    private readonly long _indentId;

    private CheckFastBookingPossibleResult _result;

    private CheckFastBookingPossibleCommand(long indentId)
    {

        this._indentId = indentId;
    }

    protected override void DataPortal_Execute()
    {
        var indent = Indent.GetByPrimaryId(this._indentId);

        // Fails only when the order state is not 3 and the delivery state is not 8 at the same
        // time; either value alone lets the check pass.
        if (indent.IndentOrderPositionStateId != 3 && indent.IndentDeliveryPositionStateId != 8)
        {
            this._result = new CheckFastBookingPossibleResult(false, "IndentNotUnused");
            return;
        }

        if (indent.IndentDeliveredPositionStateId == 11)
        {
            this._result = new CheckFastBookingPossibleResult(false, "IndentCompleteDelivered");
            return;
        }

        // Any packing list for this indent that is not closed blocks fast booking; an indent with
        // no packing lists passes.
        var packinglistArgument = PackingListSearchArgument.CreateIndentRestricted(this._indentId, indent.IndentNumberFull);

        var allPackingLists = PackingListSearchResultList.Search(packinglistArgument);
        foreach (var packingList in allPackingLists)
        {
            if (!packingList.IsClosed)
            {
                this._result = new CheckFastBookingPossibleResult(false, "OpenPackingListFound");
                return;
            }
        }

        var settings = POSettings.GetSettingObject(false);
        var allowedIndentCategories = settings.GetSettingIntList("FastBookingSettings", "IndentCategorieRestriction");
        // A missing category setting means no restriction; when the list exists, the indent's
        // category must be in it.
        if (allowedIndentCategories != null && !allowedIndentCategories.Contains(indent.IndentCategoriesId))
        {
            this._result = new CheckFastBookingPossibleResult(false, "WrongIndentCategorie");
            return;
        }

        // Expense positions are ignored here and in the stock check; every other position must
        // have no betterment, no direct dispatch and be a stock article, tested in that order.
        foreach (var position in indent.IndentPositions)
        {
            if (!position.IsExpense)
            {
                if (position.HaveBetterment)
                {
                    this._result = new CheckFastBookingPossibleResult(false, "IndentHasBetterment");
                    return;
                }

                if (position.DirectDispatch)
                {
                    this._result = new CheckFastBookingPossibleResult(false, "IndentHasDirectDispatch");
                    return;
                }

                if (!position.IsStockArticle)
                {
                    this._result = new CheckFastBookingPossibleResult(false, "IndentHasNonStockArticle");
                    return;
                }
            }
        }

        var parameter = new GetValueFromTableCommand.GetValueFromTableCommandParameter(
            "Customer",
            "CollectiveInvoiceId",
            "CustomerId",
            indent.CustomerId);

        var resultList =
            GetValueFromTableCommand.Execute(parameter);

        // The collective invoice check applies only when exactly one customer row comes back with
        // a value in that column.
        if (resultList.Count == 1 && resultList[0]["CollectiveInvoiceId"] != null)
        {
            this._result = new CheckFastBookingPossibleResult(false, "CustomerHasCollectiveInvoiceId");
            return;
        }

        foreach (var position in indent.IndentPositions)
        {
            if (!position.IsExpense)
            {
                // prüfen ob der Artikel auch mit dem gewünschten Liefertermin lieferbar ist
                var stockQuantityList = IndentFactory.GetFutureStockRotationInfoCollection(position.ArticleId, position.LinkArticleColorSizeId, indent.StorageLocationId, -1);
                // The future stock for the article, colour-size and storage location is adjusted
                // by moving this position's missing quantity to now from its early delivery date;
                // if the adjusted list's minimum is missing or below zero, the article counts as
                // not available now.
                var positionData = indent.Manager.GetPostionData(position.IndentPositionId);
                stockQuantityList.MoveIndentQuantityToNow(position.EarlyDeliveryDate, positionData.ArticleQuantityMissing);

                var minimums = stockQuantityList.MinimumQuantiy;
                if (minimums == null || minimums.Amount < 0)
                {
                    this._result = new CheckFastBookingPossibleResult(false, "ArticleNotAvailableNow");
                    return;
                }

                // Positions already in delivery state 8 skip the free-stock check. For the others,
                // a free-to-use amount that is null or smaller than the ordered quantity fails,
                // while a colour-size not found in the article info passes.
                if (position.DeliveryPositionStateId != 8)
                {
                    // prüfen ob der Artikel auch frei lieferbar ist
                    var articleList = ArticleInfoDialogItem.GetByArticleId(position.ArticleId, false);
                    var colorSize = articleList.ColorSizeList.GetItem(position.LinkArticleColorSizeId);

                    if (colorSize != null)
                    {
                        if (colorSize.AmountFreeToUse == null || colorSize.AmountFreeToUse < position.Quantity)
                        {
                            this._result = new CheckFastBookingPossibleResult(false, "ArticleNotFreeAvailableNow");
                            return;
                        }
                    }
                }
            }
        }

        // prüfen ob der Vorgang in einer Rechnungsdurchführung ist
        if (indent.Locked != null && indent.Locked.Value)
        {
            this._result = new CheckFastBookingPossibleResult(false, "IndentLockedOnAdvancedInvoices");
            return;
        }

        //prüfen ob der Auftrag in einem Vorkassenvorgang ist
        if (AdvancedInvoice.AdvancedInvoiceAlreadyExist(indent.IndentNumber))
        {
            this._result = new CheckFastBookingPossibleResult(false, "AdvancedInvoicesExists");
            return;
        }

        // Reached only when every check above has passed; the empty reason pairs with Possible
        // true.
        this._result = new CheckFastBookingPossibleResult(true, string.Empty);
    }

    public static CheckFastBookingPossibleResult Execute(long indentId)
    {
        var command = new CheckFastBookingPossibleCommand(indentId);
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

/// <summary>
/// Carries the outcome: Possible false with the key of the first failed check, such as
/// OpenPackingListFound, or Possible true with an empty string.
/// </summary>
[Serializable]
public class CheckFastBookingPossibleResult
{
    /// <summary>
    ///  Gets a value indicating whether possible.
    /// </summary>
    public bool Possible { get; private set; }

    /// <summary>
    ///  Gets the result.
    /// </summary>
    public string Result { get; private set; }


    /// <summary>
    /// Initializes a new instance of the <see cref="CheckFastBookingPossibleResult"/> class.
    /// </summary>
    /// <param name="possible">
    /// The possible.
    /// </param>
    /// <param name="result">
    /// The result.
    /// </param>
    public CheckFastBookingPossibleResult(bool possible, string result)
    {
        this.Possible = possible;
        this.Result = result;
    }
}
