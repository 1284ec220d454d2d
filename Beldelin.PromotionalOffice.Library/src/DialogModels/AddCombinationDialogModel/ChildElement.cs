/*
 * Represents one selectable combination slot of an article as a CSLA child object and adds the
 * prices of its chosen options to a list of quantity rows. Create fills the slot's type and number
 * from a combination item. The combination type then decides which of the slot's possible options
 * CalculatePrice visits. For each visited option, the static overload scales each row's quantity
 * through the option's ratio, prices it from the option's color/size selling relays and adds the
 * result to the row. It then recurses into that color/size's own child elements with a chained
 * ratio, so every level adds into the same rows.
 */
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.DialogModels.ArticleCombination;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using System;

namespace Beldelin.PromotionalOffice.Library.DialogModels.AddCombinationDialogModel
{
    [Serializable]
    public class ChildElement : BusinessBase<ChildElement>
    {
        private static readonly PropertyInfo<PossableSelectionItemList> PossableSelectionsProperty = RegisterProperty<PossableSelectionItemList>(p => p.PossableSelections);
        private static readonly PropertyInfo<PossableSelectionItem> SelectedSelectionProperty = RegisterProperty<PossableSelectionItem>(p => p.SelectedSelection);
        private static readonly PropertyInfo<CombinationTypeEnum> CombinationTypeProperty = RegisterProperty<CombinationTypeEnum>(p => p.CombinationType);
        private static readonly PropertyInfo<long?> CombinationNumberProperty = RegisterProperty<long?>(p => p.CombinationNumber);
        private static readonly PropertyInfo<long> CreationIdProperty = RegisterProperty<long>(p => p.CreationId);
        /// <summary>
        /// Shared by all instances and only ever decremented atomically, so each constructed
        /// element gets a distinct negative id within the process: -1, -2, -3 and so on.
        /// </summary>
        private static long lastNewId;

        public ChildElement()
        {
            LoadProperty(CreationIdProperty, System.Threading.Interlocked.Decrement(ref lastNewId));
            // Marking the element as a child means its owning list tracks and saves it, rather
            // than the element on its own.
            MarkAsChild();
            
        }
        public PossableSelectionItemList PossableSelections
        {
            get
            {
                // The list is created on first read, so the getter never returns null. It is
                // loaded without running rules or marking the element changed.
                if (!FieldManager.FieldExists(PossableSelectionsProperty))
                {
                    LoadProperty(PossableSelectionsProperty, new PossableSelectionItemList());
                }

                return GetProperty(PossableSelectionsProperty);
            }

        }
        public CombinationTypeEnum CombinationType
        {
            get
            {
                return GetProperty(CombinationTypeProperty);
            }
            set
            {
                SetProperty(CombinationTypeProperty, value);
            }
        }
        public long? CombinationNumber
        {
            get
            {
                return GetProperty(CombinationNumberProperty);
            }
            set
            {
                SetProperty(CombinationNumberProperty, value);
            }
        }
        public long CreationId
        {
            get
            {
                return GetProperty(CreationIdProperty);
            }
        }
        public string ControlName
        {
            // The name comes from CreationId, so the element with id -3 yields
            // ChildControlNumber-3. A copied element gets a new id and therefore a different name.
            get { return $"ChildControlNumber{CreationId}"; }
        }

        public static ChildElement Create(Beldelin.PromotionalOffice.Library.Models.ArticleManagement.ArticleCombinationItem combination)
        {
            var instance = new ChildElement();

            // Property checks are bypassed while the two key values are set, so authorization and
            // business rules do not run during creation.
            using(instance.BypassPropertyChecks)
            {
                instance.CombinationType = combination.CombinationType;
                instance.CombinationNumber = combination.CombinationNumber;
            }
            return instance;
        }

        private static readonly PropertyInfo<PossableSelectionItem> MoveSelectionToProperty = RegisterProperty<PossableSelectionItem>(p => p.MoveSelectionTo);
        public PossableSelectionItem MoveSelectionTo
        {
            get
            {
                return GetProperty(MoveSelectionToProperty);
            }
            set
            {
                SetProperty(MoveSelectionToProperty, value);
            }
        }
        public PossableSelectionItem SelectedSelection
        {
            get
            {
                return GetProperty(SelectedSelectionProperty);
            }
            set
            {
                SetProperty(SelectedSelectionProperty, value);
            }
        }
        #region price calculation
        public void CalculatePrice(QuantityPriceItemList quantityList, Quantity parentDenomidator, Quantity parentNomidator)
        {
            // With no rows, there is nothing to receive a price, so no option is visited.
            if (quantityList.Count == 0) { return; }
            // Multiselect prices only options flagged Use, SelectOne prices only the chosen option
            // (null is skipped by the overload), and AddEach prices every possible option. Any
            // other type adds nothing.
            switch (this.CombinationType)
            {
                default:
                    return;
                case CombinationTypeEnum.Multiselect:
                    {
                        foreach (var possableItem in PossableSelections)
                        {
                            if (possableItem.Use)
                            {
                                CalculatePrice(quantityList, parentDenomidator, parentNomidator, possableItem);
                            }
                        }
                        break;
                    }
                case CombinationTypeEnum.SelectOne:
                    {
                        CalculatePrice(quantityList, parentDenomidator, parentNomidator, SelectedSelection);
                        return;
                    }
                case CombinationTypeEnum.AddEach:
                    {
                        foreach (var possableItem in PossableSelections)
                        {
                            CalculatePrice(quantityList, parentDenomidator, parentNomidator, possableItem);
                        }
                        break;
                    }
            }
        }
        internal static void CalculatePrice(QuantityPriceItemList quantityList, Quantity parentDenomidator, Quantity parentNomidator, PossableSelectionItem possableSelection)
        {
            // Without a chosen color/size, there is no price table or base quantity, so the option
            // adds nothing and its nested children are not visited either.
            if (possableSelection == null || possableSelection.SelectedColorSize == null) { return; }

            foreach (var item in quantityList)
            {
                // Rows with a zero quantity keep their price unchanged.
                if (item.Quantity.Amount == 0) { continue; }
                // Converts the row quantity into this nesting level's units, using the ratio
                // handed down by the caller.
                var itemQuantity = (item.Quantity / parentDenomidator) * parentNomidator;

                var childQuantity = GetChildQuantityForParentQuantity(possableSelection, itemQuantity);

                // The price is looked up and multiplied per selling base unit. For example, a
                // child quantity of 250 with a base quantity of 100 gives 2.5 units, and a unit
                // price of 4 adds 10 to the row.
                var childQuantityForBaseQuantity = childQuantity / possableSelection.SelectedColorSize.SellingPriceBaseQuantity;
                decimal singelPrice = possableSelection.SelectedColorSize.ArticleSellingRelays.GetPrice(childQuantityForBaseQuantity, true);
                var price = singelPrice * childQuantityForBaseQuantity;
                item.Price += price;
            }

            // Nested elements receive the same quantity list, so their prices add onto the same
            // rows as this option's price.
            foreach (var child in possableSelection.SelectedColorSize.Childs)
            {
                // Nested elements chain this option's ratio onto the parent's: the denominator passed
                // down stays, the numerator becomes this option's numerator times the parent
                // numerator over this option's denominator.
                child.CalculatePrice(quantityList, parentDenomidator, possableSelection.QuantityNumerator * (parentNomidator / possableSelection.QuantityDenominator));
            }
        }

        public static Quantity GetChildQuantityForParentQuantity(PossableSelectionItem selectionItem, Quantity itemQuantity)
        {
            Quantity quantity;
            // A Unique option needs a fixed quantity equal to its numerator, whatever the parent
            // quantity. Every other type is scaled and rounded.
            if (selectionItem.QuantityType == QuantityTypeEnum.Unique)
            {
                quantity = selectionItem.QuantityNumerator;
            }
            else
            {
                quantity = CalculateRoundetQuantity(itemQuantity, selectionItem.QuantityDenominator, selectionItem.QuantityNumerator, selectionItem.ResultRoundDigits, selectionItem.QuantityType);
            }

            return quantity;
        }

        /// <summary>
        /// Scales by numerator/denominator, then rounds up for RoundUp and down for every other
        /// type to roundDigits decimals.
        /// </summary>
        internal static Quantity CalculateRoundetQuantity(Quantity originalQuantity, Quantity quantityDenominator, Quantity quantityNumerator, int roundDigits, QuantityTypeEnum quantityType)
        {
            // Divides before multiplying. For example, 7 with denominator 3, numerator 2 and 1
            // digit gives 4.666…, which scales to 46.66…, so RoundUp yields 4.7 and any other type
            // yields 4.6. With 0 digits the factor is 1 and whole numbers result.
            Quantity quantity = originalQuantity / quantityDenominator * quantityNumerator;

            var powerOfRoundDigit = (decimal)Math.Pow(10, roundDigits);
            var scaledAmount = quantity.Amount * powerOfRoundDigit;
            var roundedScaledAmount = (quantityType == QuantityTypeEnum.RoundUp ? Math.Ceiling(scaledAmount) : Math.Floor(scaledAmount));

            var roundedAmount = roundedScaledAmount / powerOfRoundDigit;
            return quantity.CreateNewWithAmount(roundedAmount);
        }
        #endregion

    }
}
