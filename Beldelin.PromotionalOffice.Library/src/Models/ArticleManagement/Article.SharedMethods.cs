  using System;
  using System.Collections.Generic;
  using Csla;
  using Beldelin.PromotionalOffice.Common;
  using Beldelin.PromotionalOffice.DataLayer;
  using Beldelin.PromotionalOffice.Library.Interfaces;
  using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
  using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;
  using Beldelin.PromotionalOffice.Module.Filesystem.ServiceContracts;
  using Beldelin.PromotionalOffice.Library.Helpers.Commands;

  namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
  {
    /// <summary>
    /// Article business object
    /// </summary>
    [Serializable]
    public partial class Article : Person<Article>, IOwnerReference, ITreeNodeOwner, IArticlePictureContainer, IHasProductGroups
    {
      #region Business Methods
      /// <summary>
      /// Checks whether the article is the source of an article combination
      /// </summary>
      /// <param name="articleId">Article Id</param>
      /// <returns>True if the article is the source of an article combination</returns>
      public static bool IsConfiguratedProduct(long articleId)
      {
        GetValueFromTableCommand.GetValueFromTableCommandParameter parameter = new GetValueFromTableCommand.GetValueFromTableCommandParameter("ArticleCombination", "SourceArticleId", "SourceArticleId", articleId);
        List<Dictionary<string, object>> result = GetValueFromTableCommand.Execute(parameter);
        // Any row naming this article as source counts; duplicates make no difference.
        return result.Count != 0;
      }

      /// <summary>
      /// Changes the article base unit by update the buying and expense amounts
      /// </summary>
      /// <param name="newUnit">New Article Base unit</param>
      public void ChangeArticleBaseUnit(Unit newUnit)
      {
        // Quantities are rebuilt only when the unit type differs; within the same type only the
        // base unit is replaced and the dependent quantities keep their units.
        if (this.ArticleBaseUnit.UnitType != newUnit.UnitType)
        {
          // A used article may not change unit type, so the check comes before any quantity is
          // touched and a refused change leaves the article as it was.
          if (this.IsInUse)
          {
            throw new InvalidOperationException("CantChangeUnitTypeOfUsedArticle");
          }

          // The amount is kept as is and only the unit is swapped, so a buying price base of 100
          // in one unit becomes 100 in the new unit, with no conversion.
          this.BuyingPriceBaseQuantity = new Quantity(this.BuyingPriceBaseQuantity.Amount, newUnit);

          this.SellingPriceBaseQuantity = new Quantity(this.SellingPriceBaseQuantity.Amount, newUnit);

          this.PurchaseOrderBaseQuantity = new Quantity(this.PurchaseOrderBaseQuantity.Amount, newUnit);

          this.ArticleCollectingPackagingUnit = new Quantity(this.ArticleCollectingPackagingUnit.Amount, newUnit);

          this.PackageExpenseUnit = new Quantity(this.PackageExpenseUnit.Amount, newUnit);

          this.MinimumPurchaseOrderQuantity = new Quantity(this.MinimumPurchaseOrderQuantity.Amount, newUnit);
        }

        // Set after the quantities so the base unit and the dependent quantities agree once the
        // method returns.
        this.ArticleBaseUnit = newUnit;
      }

      /// <summary>
      /// Allows removal of Product Group.
      /// </summary>
      /// <param name="productGroup">The product group to delete</param>
      public void RemoveProductGroup(IProductGroup productGroup)
      {
        ArticleGroupRelation relation = this.ArticleGroups.GetRelation(productGroup);
        // A group that is not assigned to the article is ignored and raises nothing.
        if (relation != null)
        {
          this.ArticleGroups.Remove(relation);
        }
      }

      #endregion

      #region Shared Methods

      /// <summary>
      /// Get the active of link-article
      /// </summary>
      /// <param name="linkArticleColorSizeIdList">List of Article Id</param>
      /// <param name="supplierIdList">List of supplier Id</param>
      public static GetArticleActiveInfoCommandResult GetArticleActiveInfo(List<long> linkArticleColorSizeIdList, List<long> supplierIdList)
      {
        return GetArticleActiveInfoCommand.Execute(linkArticleColorSizeIdList, supplierIdList);
      }

      /// <summary>
      /// Convert Temp-Article to normal article
      /// </summary>
      /// <param name="articleId">Article Id</param>
      public static ConvertTempArticleCommandResult ConvertTempArticle(long articleId)
      {
        return ConvertTempArticleCommand.Execute(articleId);
      }

      /// <summary>
      /// Gets an article by its product identifier
      /// </summary>
      /// <param name="productIdentifier">Product identifier</param>
      /// <returns>Article</returns>
      public static Article GetByProductIdentifier(Guid productIdentifier)
      {
        try
        {
          Article retval = DataPortal.Fetch<Article>(new GetByProductIdentifierCriteria(productIdentifier));
          // Rules are checked right after the fetch so broken rules are known before the object is
          // handed out.
          retval.BusinessRules.CheckRules();
          // Marked old so a later save updates the existing row instead of inserting it.
          retval.MarkOld();
          return retval;
        }
        catch (DataPortalException dex)
        {
          // A missing article yields null; any other business exception is rethrown unwrapped from
          // the data portal exception.
          if (dex.BusinessException is DataNotFoundException)
          {
            return null;
          }
          throw dex.BusinessException;
        }
      }
      #endregion
    }
  }
