// ReSharper disable InconsistentNaming
namespace Beldelin.PromotionalOffice.Library.Commands.IndentManagement
{
  using System;
  using Helpers;
  using Models;
  using Models.Base;
  using Models.IndentManagement;
  using Csla;

  /// <summary>
  /// Gets the position state dialog object of an indent.
  /// </summary>
  [Serializable]
  internal class GetPositionStateDialogObjectCommand : POCommandBase<GetPositionStateDialogObjectCommand>
  {
    #region Fields
    private readonly Int64 _indentId;
    private PositionStateDialogObject _result;
    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="GetPositionStateDialogObjectCommand"/> class.
    /// </summary>
    private GetPositionStateDialogObjectCommand(Int64 indentId)
    {
      _indentId = indentId;
    }
    #endregion

    #region Methods
    /// <summary>
    /// Executes the specified indent id.
    /// </summary>
    /// <param name="indentId">The indent id.</param>
    /// <returns></returns>
    public static PositionStateDialogObject Execute(Int64 indentId)
    {
      GetPositionStateDialogObjectCommand command = new GetPositionStateDialogObjectCommand(indentId);

      // On the client the command travels through the data portal, and its business exception is
      // rethrown unwrapped; elsewhere DataPortal_Execute runs directly on this instance.
      if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
      {
        try
        {
          command = DataPortal.Execute(command);
        }
          catch (Csla.DataPortalException e)
          {
              throw e.BusinessException;
          }

          
      }
      else
      {
        command.DataPortal_Execute();
      }

      // The result is read from whichever instance ran the command, which on the client path is
      // the copy returned by the data portal.
      return command._result;
    }

    protected override void DataPortal_Execute()
    {
      // The indent loaded is the one whose id GetActiveIndentId returns for the caller's id. The
      // result's IndentId is taken from that loaded indent, not from _indentId.
      Int64 indentId = Indent.GetActiveIndentId(_indentId);

      Indent indent = Indent.GetByPrimaryId(indentId);

      _result = new PositionStateDialogObject();
      _result.IndentId = indent.IndentId;
      _result.StorageLocationId = indent.StorageLocationId;

      // Each indent position becomes one dialog item, in the order of indent.IndentPositions, with
      // its betterments nested under it.
      foreach (IndentPosition indentPosition in indent.IndentPositions)
      {
        PositionStateDialogObjectPositionItem item = new PositionStateDialogObjectPositionItem();

        item.Quantity = indentPosition.Quantity;
        item.QuantityCorrection = indentPosition.QuantityCorrection;
        item.QuantityCorrected = indentPosition.QuantityCorrected;
        item.QuantityUnitShow = indentPosition.SellingPriceBaseQuantity;
        item.MyArticleNumber = indentPosition.MyArticleNumber;
        item.ArticleNumber = indentPosition.ArticleNumber;
        item.ArticleText1 = indentPosition.ArticleText1;
        item.ColorSizeName = indentPosition.ColorSizeName;
        item.DirectDispatch = indentPosition.DirectDispatch;
        item.EarlyDeliveryDate = indentPosition.EarlyDeliveryDate;
        item.LatestDeliveryDate = indentPosition.LatestDeliveryDate;
        item.OrderPositionStateName = indentPosition.OrderPositionStateName;
        item.DeliveryPositionStateName = indentPosition.DeliveryPositionStateName;
        item.DeliveredPositionStateId = indentPosition.DeliveredPositionStateId;
        item.DeliveredPositionStateName = indentPosition.DeliveredPositionStateName;
        item.CalculatedPositionStateName = indentPosition.CalculatedPositionStateName;
        item.LinkArticleColorSizeId = indentPosition.LinkArticleColorSizeId;
        item.SupplierName = indentPosition.SupplierName;
        item.SupplierNameAffex = indentPosition.SupplierNameAffex;

        // Expense positions skip the manager lookup, so their three customer quantities and
        // ArticleQuantityMissing stay null. CustomerQuantityNotDelivered then passes a null
        // delivered quantity to Quantity.SaveSub.
        if (!indentPosition.IsExpense)
        {
          // This lookup runs once for every non-expense position, keyed by its IndentPositionId.
          var data = indent.Manager.GetPostionData(indentPosition.IndentPositionId);

          item.CustomerQuantityPackable = data.CustomerQuantityPackable;
          item.CustomerQuantityDeliverable = data.CustomerQuantityDeliverable;
          item.CustomerQuantityDelivered = data.CustomerQuantityDelivered;
          item.ArticleQuantityMissing = data.ArticleQuantityMissing;
        }

        // Betterments are copied field by field into new betterment items in the position item's
        // own list.
        foreach (IndentBetterment indentPositionBetterment in indentPosition.IndentBetterments)
        {
          PositionStateDialogObjectBettermentItem betterment = new PositionStateDialogObjectBettermentItem();

          betterment.Quantity = indentPositionBetterment.Quantity;
          betterment.ArticleNumber = indentPositionBetterment.ArticleNumber;
            betterment.MyArticleNumber = indentPositionBetterment.MyArticleNumber;
          betterment.ArticleText1 = indentPositionBetterment.ArticleText1;
          betterment.ArticleDescription = indentPositionBetterment.ArticleDescription;
          betterment.SupplierName = indentPositionBetterment.SupplierName;
          betterment.SupplierNameAffex = indentPositionBetterment.SupplierNameAffex;
          betterment.DirectDispatch = indentPositionBetterment.DirectDispatch;
          betterment.OrderStateName = indentPositionBetterment.OrderStateName;
          betterment.DeliveredStateName = indentPositionBetterment.DeliveredStateName;
          betterment.ReceivedStateName = indentPositionBetterment.ReceivedStateName;
          betterment.ColorSizeName = indentPositionBetterment.ColorSizeName;

          item.Betterments.Add(betterment);
        }

        // An item is appended only after its betterments are filled in.
        _result.Positions.Add(item);
      }
    }
    #endregion
  }
}
