/*
 * Editable CSLA object holding the positions of an indent processing dialog and keeping their free
 * and reserved quantities consistent with each other. Any change in a child position reaches
 * OnChildChanged, which recalculates quantities across all positions unless
 * UpdateFreeQuantitiesOnChange is off. It then marks Positions as changed, so the single business
 * rule attached to that property runs again. FutureStockRotationBlocksReservation selects which of
 * two recalculations runs. The rule groups positions by article and direct-dispatch flag and
 * checks the ordered totals and remaining quantities against minimum and base order quantities,
 * producing one combined error or warning.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Csla;
using Csla.Core;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Csla.Serialization;
using PostSharp.Aspects;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.RightsManagement;
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Commands.Factories;
using Beldelin.PromotionalOffice.Library.Commands.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.Commands;
using Beldelin.PromotionalOffice.Library.Translation;
using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;
using Beldelin.PromotionalOffice.Module.Filesystem.ServiceContracts;
using Beldelin.PromotionalOffice.Module.Translator;

namespace Beldelin.PromotionalOffice.Library.DialogModels.IndentProcessing
{
    [Serializable]
    public class IndentProcessDialogObject : BusinessBase<IndentProcessDialogObject>
    {
        private static readonly PropertyInfo<IndentProcessDialogObjectPositionCollection> PositionsProperty = RegisterProperty(p => p.Positions);
        /// <summary>
        /// Positionen
        /// </summary>
        public IndentProcessDialogObjectPositionCollection Positions
        {
            get
            {
                // Created empty on first access, so Positions is never null to callers.
                if (!FieldManager.FieldExists(PositionsProperty))
                {
                    LoadProperty(PositionsProperty, new IndentProcessDialogObjectPositionCollection());
                }
                return GetProperty(PositionsProperty);
            }
        }

        /// <summary>
        /// Returns the base value unchanged; the override only adds the Browsable attribute.
        /// </summary>
        [Browsable(true)]
        public override bool IsValid
        {
            get
            {
                return base.IsValid;
            }
        }

        /// <summary>
        /// Only this assembly can set it; it decides which recalculation UpdateFreeQuantities runs.
        /// </summary>
        public Boolean FutureStockRotationBlocksReservation { get; internal set; }

        /// <summary>
        /// Re-entrancy flag: while a recalculation is in progress, a nested call to
        /// UpdateFreeQuantities returns without doing anything.
        /// </summary>
        private Boolean _calculationIsRunning;
        /// <summary>
        /// Publicly write-only and true from the constructor; turning it off lets callers change
        /// many positions without recalculating after each one and call UpdateFreeQuantities once
        /// afterwards.
        /// </summary>
        public Boolean UpdateFreeQuantitiesOnChange { private get; set; }

        internal IndentProcessDialogObject()
        {
            UpdateFreeQuantitiesOnChange = true;
        }

        protected override void OnChildChanged(ChildChangedEventArgs e)
        {
            base.OnChildChanged(e);
            // The recalculation runs before PropertyHasChanged, so CheckPositionsRule, which is
            // attached to PositionsProperty, sees the updated position values.
            if (UpdateFreeQuantitiesOnChange)
            {
                UpdateFreeQuantities();
            }
            PropertyHasChanged(PositionsProperty);
        }

        /// <summary>
        /// Walks every position against every other one, so cost grows with the square of the
        /// number of positions.
        /// </summary>
        internal void UpdateFreeQuantities()
        {
            if (!_calculationIsRunning)
            {
                _calculationIsRunning = true;
                if (FutureStockRotationBlocksReservation)
                {
                    CorrectFreeQuantityWithFutureStockRotationBlocking();
                }
                else
                {
                    CorrectFreeQuantityWithoutFutureStockRotationBlocking();
                }
                _calculationIsRunning = false;
            }
        }

        /// <summary>
        /// For each position, loads its future stock rotation data by article, colour/size link and
        /// storage location. Every other position with the same link, distinguished by
        /// IndentPositionId, has its reservation without the extra part moved to now at that
        /// position's early delivery date. The result is what remains available today at this
        /// position's own date. Example: B reserves 10, of which 2 are extra, so 8 are moved at B's
        /// date when A is computed. One data fetch is made per position.
        /// </summary>
        private void CorrectFreeQuantityWithFutureStockRotationBlocking()
        {
            foreach (var indentProcessDialogObjectPosition in Positions)
            {
                var futureStockRotationInfoCollection =
                    IndentFactory.GetFutureStockRotationInfoCollection(
                        indentProcessDialogObjectPosition.ArticleId, indentProcessDialogObjectPosition.LinkArticleColorSizeId, indentProcessDialogObjectPosition.StorageLocationId, -1);
                foreach (var indentProcessDialogObjectPosition2 in Positions)
                {
                    if (indentProcessDialogObjectPosition.LinkArticleColorSizeId ==
                        indentProcessDialogObjectPosition2.LinkArticleColorSizeId &&
                        indentProcessDialogObjectPosition2.IndentPositionId != indentProcessDialogObjectPosition.IndentPositionId)
                    {
                        var quantityFrom2 = indentProcessDialogObjectPosition2.QuantityToReserve -
                                          indentProcessDialogObjectPosition2.QuantityToReserveExtra;
                        futureStockRotationInfoCollection.MoveIndentQuantityToNow(
                            indentProcessDialogObjectPosition2.EarlyDeliveryDate,
                            quantityFrom2);
                    }
                }
                var quantity = futureStockRotationInfoCollection.GetQuantityAvailableTodayForPositionWithDate(
                        indentProcessDialogObjectPosition.EarlyDeliveryDate);
                indentProcessDialogObjectPosition.FreeStockQuantity = quantity;
            }
        }

        /// <summary>
        /// Rebuilds QuantityToReserveInOtherPositions from zero as the sum of QuantityToReserve of
        /// all other positions with the same colour/size link and HandleLacs flag. Example: three
        /// such positions reserving 5, 3 and 2 get 5, 7 and 8.
        /// </summary>
        private void CorrectFreeQuantityWithoutFutureStockRotationBlocking()
        {
            foreach (var indentProcessDialogObjectPosition in Positions)
            {
                // Reset first, because the inner loop only adds; without it the sums would grow on
                // every recalculation.
                indentProcessDialogObjectPosition.QuantityToReserveInOtherPositions = indentProcessDialogObjectPosition.QuantityToReserveInOtherPositions.CreateZero();
                foreach (var indentProcessDialogObjectPosition2 in Positions)
                {
                    if (indentProcessDialogObjectPosition.IndentProcessDialogObjectPositionId != indentProcessDialogObjectPosition2.IndentProcessDialogObjectPositionId && 
                        indentProcessDialogObjectPosition.LinkArticleColorSizeId == indentProcessDialogObjectPosition2.LinkArticleColorSizeId &&
                        indentProcessDialogObjectPosition.HandleLacs == indentProcessDialogObjectPosition2.HandleLacs)
                    {
                        indentProcessDialogObjectPosition.QuantityToReserveInOtherPositions +=
                            indentProcessDialogObjectPosition2.QuantityToReserve;
                    }
                }
            }
        }

        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();
            BusinessRules.AddRule(new CheckPositionsRule(PositionsProperty));
        }

        /// <summary>
        /// Aggregates positions into one entry per key of article id and direct-dispatch flag, for
        /// example "42-True". Order quantity is QuantityToOrder plus QuantityToOrderExtra, and rest
        /// is QuantityMax minus that sum.
        /// </summary>
        private static void CheckPurchaseOrderQuantityAndMinimumPurchaseOrderQuantity(IndentProcessDialogObject indentProcessDialogObject, RuleContext context)
        {
            //Dictionary zusammenbauen: string = articleId-directDispatch
            var quantityCheckDictionary = new Dictionary<string, QuantityCheckHelper>();
            foreach (var indentProcessDialogObjectPosition in indentProcessDialogObject.Positions)
            {
                var key = String.Format("{0}-{1}", indentProcessDialogObjectPosition.ArticleId, indentProcessDialogObjectPosition.IsDirectDispatch);
                var quantity = Quantity.SaveSum(indentProcessDialogObjectPosition.QuantityToOrder, indentProcessDialogObjectPosition.QuantityToOrderExtra);
                var restQuantity = Quantity.SaveSub(indentProcessDialogObjectPosition.QuantityMax, quantity);
                // Positions ordering nothing are skipped entirely, so neither their quantity nor
                // their rest counts toward the group.
                if (quantity == null
                    || quantity.Amount == 0)
                    continue;
                if (quantityCheckDictionary.ContainsKey(key))
                {
                    quantityCheckDictionary[key].Quantity =
                        Quantity.SaveSum(quantityCheckDictionary[key].Quantity, quantity);
                    // Rest quantity is increased by the position's own rest. Minimum, base
                    // quantity and name are taken from the first position of the group only.
                    quantityCheckDictionary[key].RestQuantity = Quantity.SaveSum(quantityCheckDictionary[key].RestQuantity, restQuantity);
                }
                else
                {
                    var quantityCheckHelper = new QuantityCheckHelper
                    {
                        ArticleId = indentProcessDialogObjectPosition.ArticleId,
                        Quantity = quantity,
                        RestQuantity = restQuantity,
                        MinimumPurchaseOrderQuantity = indentProcessDialogObjectPosition.MinimumPurchaseOrderQuantity,
                        PurchaseOrderBaseQuantity = indentProcessDialogObjectPosition.PurchaseOrderBaseQuantity,
                        ArticleName = indentProcessDialogObjectPosition.ArticleName,
                        DirectDispatch = indentProcessDialogObjectPosition.IsDirectDispatch
                    };
                    quantityCheckDictionary.Add(key, quantityCheckHelper);
                }
            }

            // Per group, the total must reach the minimum order quantity, and only if it does is
            // it checked to be a multiple of the base quantity; the rest gets the same pair of
            // checks. Example: minimum 100, base 50, total 120 passes the minimum but 120 % 50 =
            // 20 gives a base message; rest 30 is below 100 and gives a second message.
            var directDispatch = false;
            var quantityNotInSync = false;
            var stringBuilder = new StringBuilder();
            // The translator comes from the current business rules context, so the rule needs that
            // context to provide ITranslatorModule.
            var translatorModule = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
            foreach (var quantityCheckHelper in quantityCheckDictionary.Values)
            {
                if (quantityCheckHelper.Quantity < quantityCheckHelper.MinimumPurchaseOrderQuantity)
                {
                    quantityNotInSync = true;
                    if (quantityCheckHelper.DirectDispatch)
                    {
                        stringBuilder.AppendLine(
                            translatorModule.GetLanguageStringFormat(
                                "MinimumPurchaseOrderQuantityForArticle_1_Is_0_ButOrderQuantityIs_2_WithDirectDispatch",
                                new object[]
                                {
                                    quantityCheckHelper.MinimumPurchaseOrderQuantity,
                                    quantityCheckHelper.ArticleName,
                                    quantityCheckHelper.Quantity
                                }));
                        directDispatch = true;
                    }
                    else
                    {
                        stringBuilder.AppendLine(
                            translatorModule.GetLanguageStringFormat(
                                "MinimumPurchaseOrderQuantityForArticle_1_Is_0_ButOrderQuantityIs_2_", new object[]
                                {
                                    quantityCheckHelper.MinimumPurchaseOrderQuantity,
                                    quantityCheckHelper.ArticleName,
                                    quantityCheckHelper.Quantity
                                }));
                    }
                }
                else if ((quantityCheckHelper.Quantity % quantityCheckHelper.PurchaseOrderBaseQuantity).Amount != 0)
                {
                    quantityNotInSync = true;
                    if (quantityCheckHelper.DirectDispatch)
                    {
                        stringBuilder.AppendLine(
                            translatorModule.GetLanguageStringFormat(
                                "PurchaseOrderBaseQuantityForArticle_1_Is_0_ButOrderQuantityIs_2_WithDirectDispatch",
                                new object[]
                                {
                                    quantityCheckHelper.PurchaseOrderBaseQuantity,
                                    quantityCheckHelper.ArticleName,
                                    quantityCheckHelper.Quantity
                                }));
                        directDispatch = true;
                    }
                    else
                    {
                        stringBuilder.AppendLine(
                            translatorModule.GetLanguageStringFormat(
                                "PurchaseOrderBaseQuantityForArticle_1_Is_0_ButOrderQuantityIs_2_", new object[]
                                {
                                    quantityCheckHelper.PurchaseOrderBaseQuantity,
                                    quantityCheckHelper.ArticleName,
                                    quantityCheckHelper.Quantity
                                }));
                    }
                }
                // A rest of zero, below zero or null is not checked.
                if (quantityCheckHelper.RestQuantity != null && quantityCheckHelper.RestQuantity.Amount > 0)
                {
                    if (quantityCheckHelper.RestQuantity < quantityCheckHelper.MinimumPurchaseOrderQuantity)
                    {
                        quantityNotInSync = true;
                        if (quantityCheckHelper.DirectDispatch)
                        {
                            stringBuilder.AppendLine(
                                translatorModule.GetLanguageStringFormat(
                                    "MinimumPurchaseOrderQuantityForArticle_1_Is_0_ButRestOrderQuantityIs_2_WithDirectDispatch",
                                    new object[]
                                    {
                                        quantityCheckHelper.MinimumPurchaseOrderQuantity,
                                        quantityCheckHelper.ArticleName,
                                        quantityCheckHelper.RestQuantity
                                    }));
                            directDispatch = true;
                        }
                        else
                        {
                            stringBuilder.AppendLine(
                                translatorModule.GetLanguageStringFormat(
                                    "MinimumPurchaseOrderQuantityForArticle_1_Is_0_ButRestOrderQuantityIs_2_",
                                    new object[]
                                    {
                                        quantityCheckHelper.MinimumPurchaseOrderQuantity,
                                        quantityCheckHelper.ArticleName,
                                        quantityCheckHelper.RestQuantity
                                    }));
                        }
                    }
                    else if ((quantityCheckHelper.RestQuantity % quantityCheckHelper.PurchaseOrderBaseQuantity).Amount != 0)
                    {
                        quantityNotInSync = true;
                        if (quantityCheckHelper.DirectDispatch)
                        {
                            stringBuilder.AppendLine(
                                translatorModule.GetLanguageStringFormat(
                                    "PurchaseOrderBaseQuantityForArticle_1_Is_0_ButRestOrderQuantityIs_2_WithDirectDispatch",
                                    new object[]
                                    {
                                        quantityCheckHelper.PurchaseOrderBaseQuantity,
                                        quantityCheckHelper.ArticleName,
                                        quantityCheckHelper.RestQuantity
                                    }));
                            directDispatch = true;
                        }
                        else
                        {
                            stringBuilder.AppendLine(
                                translatorModule.GetLanguageStringFormat(
                                    "PurchaseOrderBaseQuantityForArticle_1_Is_0_ButRestOrderQuantityIs_2_",
                                    new object[]
                                    {
                                        quantityCheckHelper.PurchaseOrderBaseQuantity,
                                        quantityCheckHelper.ArticleName,
                                        quantityCheckHelper.RestQuantity
                                    }));
                        }
                    }
                }
            }
            // Groups that pass all checks add nothing, and without any failure no result is added,
            // so the rule leaves the object valid.
            if (!quantityNotInSync)
                return;
            var resultString = stringBuilder.ToString();

            // One failing group with direct dispatch, or a user without the DirectipPoolAsDefault
            // company right, turns all collected messages into a single error, which makes the
            // object invalid. Otherwise they become a warning, and saving is still possible.
            if (directDispatch ||
                !PromotionalOfficePrincipalBase.User.CompanyRights.CanUse(CompanyRight.DirectipPoolAsDefault))
            {
                context.AddErrorResult(resultString);
            }
            else
            {
                context.AddWarningResult(resultString);
            }
        }

        #region Nested Classes
        /// <summary>
        /// Ties the quantity check to the Positions property, so it runs whenever
        /// PropertyHasChanged is raised for Positions.
        /// </summary>
        public class CheckPositionsRule : BusinessRule
        {
            public CheckPositionsRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                // Declares Positions as input so the rule context supplies its value when the rule
                // runs.
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                // A target of any other type ends the rule silently with no result.
                var indentProcessDialogObject = context.Target as IndentProcessDialogObject;
                if (indentProcessDialogObject == null)
                    return;
                CheckPurchaseOrderQuantityAndMinimumPurchaseOrderQuantity(indentProcessDialogObject, context);
            }
        }


        #endregion
    }
}
