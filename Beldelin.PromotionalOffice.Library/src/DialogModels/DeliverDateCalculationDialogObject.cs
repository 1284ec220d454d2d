/*
 * Models a dialog that splits a needed quantity across dated delivery positions and records
 * whatever cannot be covered as a rest quantity with its own delivery date. The positions live in
 * a child collection. SplitDeliveryQuantities and OnlyOneDelivery walk them in Date order, write
 * each position's QuantityUse, and store the leftover in RestQuantity. Validation rules require at
 * least one position and require NeededQuantity to equal the assigned sum plus RestQuantity. A
 * RestDeliveryDate is required whenever the rest is nonzero. A change in any position re-runs
 * these rules through OnChildChanged, unless SuppressPropertyHasChanged is set.
 */
using System;
using System.Linq;
using Csla;
using Csla.Core;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Module.Translator;

namespace Beldelin.PromotionalOffice.Library.DialogModels
{
    [Serializable]
    public class DeliverDateCalculationDialogObject : BusinessBase<DeliverDateCalculationDialogObject>
    {
        private static readonly PropertyInfo<DeliverDateCalculationDialogPositionCollection> DeliverDateCalculationDialogPositionsProperty = RegisterProperty<DeliverDateCalculationDialogPositionCollection>(p => p.DeliverDateCalculationDialogPositions, RelationshipTypes.Child);
        private static readonly PropertyInfo<Quantity> NeededQuantityProperty = RegisterProperty<Quantity>(p => p.NeededQuantity);
        private static readonly PropertyInfo<Quantity> RestQuantityProperty = RegisterProperty<Quantity>(p => p.RestQuantity);
        private static readonly PropertyInfo<DateTime?> RestDeliveryDateProperty = RegisterProperty<DateTime?>(p => p.RestDeliveryDate);

        public DeliverDateCalculationDialogPositionCollection DeliverDateCalculationDialogPositions
        {
            get
            {
                // The collection is created lazily with LoadProperty, so the first access neither
                // marks this object dirty nor runs rules.
                if (!FieldManager.FieldExists(DeliverDateCalculationDialogPositionsProperty))
                {
                    LoadProperty(DeliverDateCalculationDialogPositionsProperty, DeliverDateCalculationDialogPositionCollection.CreateNew());
                }

                return GetProperty(DeliverDateCalculationDialogPositionsProperty);
            }
        }

        public Quantity NeededQuantity
        {
            get { return GetProperty(NeededQuantityProperty); }
            set { SetProperty(NeededQuantityProperty, value); }
        }

        public Quantity RestQuantity
        {
            get { return GetProperty(RestQuantityProperty); }
            set { SetProperty(RestQuantityProperty, value); }
        }

        public DateTime? RestDeliveryDate
        {
            get { return GetProperty(RestDeliveryDateProperty); }
            set { SetProperty(RestDeliveryDateProperty, value); }
        }

        /// <summary>
        /// Both quantities start at zero in the caller's unit through LoadProperty, so the rules
        /// and the split methods never meet a null quantity, and the new object is not dirty.
        /// </summary>
        public DeliverDateCalculationDialogObject(Unit initialUnit)
        {
            LoadProperty(NeededQuantityProperty, new Quantity(0, initialUnit));
            LoadProperty(RestQuantityProperty, new Quantity(0, initialUnit));
        }

        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();

            // Both quantity properties carry the same balance check, so a mismatch shows on
            // whichever of them is being edited.
            BusinessRules.AddRule(new CheckQuantityRule(NeededQuantityProperty));
            BusinessRules.AddRule(new CheckQuantityRule(RestQuantityProperty));
            BusinessRules.AddRule(new RestQuantityCheckRule(RestDeliveryDateProperty));

            // The four dependencies form two pairs: NeededQuantity and RestQuantity re-check each
            // other, and RestQuantity and RestDeliveryDate re-check each other, so clearing the
            // rest also clears a missing-date error.
            BusinessRules.AddRule(new Dependency(NeededQuantityProperty, RestQuantityProperty));
            BusinessRules.AddRule(new Dependency(RestQuantityProperty, NeededQuantityProperty));
            BusinessRules.AddRule(new Dependency(RestDeliveryDateProperty, RestQuantityProperty));
            BusinessRules.AddRule(new Dependency(RestQuantityProperty, RestDeliveryDateProperty));
        }

        protected override void OnChildChanged(ChildChangedEventArgs e)
        {
            base.OnChildChanged(e);

            // Unless suppressed, every change inside a position is reported as a change of
            // NeededQuantity, which re-runs its balance rule and, through the dependency, the one
            // on RestQuantity.
            if (!SuppressPropertyHasChanged)
            {
                PropertyHasChanged(NeededQuantityProperty);
            }
        }

        public bool SuppressPropertyHasChanged { get; set; }

        /// <summary>
        /// This is the shared balance check for NeededQuantity and RestQuantity, and it reads both
        /// values and the positions from the target object.
        /// </summary>
        private class CheckQuantityRule : BusinessRule
        {
            public CheckQuantityRule(IPropertyInfo primaryProperty) : base(primaryProperty)
            {
                InputProperties = new System.Collections.Generic.List<IPropertyInfo>{PrimaryProperty};
            }

            protected override void Execute(RuleContext context)
            {
                var target = context.Target as DeliverDateCalculationDialogObject;

                if (target == null)
                {
                    return;
                }

                // This check runs first because AssignedQuantity returns null for an empty
                // collection, and the comparison below would otherwise work on a null sum.
                if (target.DeliverDateCalculationDialogPositions.Count == 0)
                {
                    var message = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("NoPositionsFound");
                    context.AddErrorResult(PrimaryProperty, message);
                    return;
                }

                // Example: needed 10 with positions using 4 and 5 and a rest of 1 passes, but with
                // a rest of 0 both quantity properties get the error.
                if (target.NeededQuantity != target.DeliverDateCalculationDialogPositions.AssignedQuantity + target.RestQuantity)
                {
                    var message = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("PleaseAssignCompleteQuantity");
                    context.AddErrorResult(PrimaryProperty, message);
                }
            }
        }

        /// <summary>
        /// Attached to RestDeliveryDate, this rule reports a missing date when part of the need is
        /// left as rest.
        /// </summary>
        private class RestQuantityCheckRule : BusinessRule
        {
            public RestQuantityCheckRule(IPropertyInfo primaryProperty) : base(primaryProperty)
            {
                InputProperties = new System.Collections.Generic.List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                var target = context.Target as DeliverDateCalculationDialogObject;

                if (target == null)
                {
                    return;
                }

                // Any nonzero amount, negative included, requires a date.
                if (target.RestQuantity.Amount != 0)
                {
                    if (!target.RestDeliveryDate.HasValue)
                    {
                        var translation = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                        // The message appends NeededQuantity, not RestQuantity.
                        var message = string.Format("{0}: {1}", translation.GetLanguageString("DateNeededWhenRestQuantityIsUsed"), target.NeededQuantity);
                        context.AddErrorResult(PrimaryProperty, message);
                    }
                }
            }
        }

        /// <summary>
        /// Exposes the protected rule check so callers can re-run every rule of this object on
        /// demand.
        /// </summary>
        public void CheckRules()
        {
            BusinessRules.CheckRules();
        }

        /// <summary>
        /// Fills positions from the earliest Date onward, giving each the smaller of its
        /// QuantityTotal and QuantityDifference, capped at what is still needed. Example: needed
        /// 10, the first position (total 6, difference 4) gets 4 and leaves 6, the second (total 8,
        /// difference 8) gets 6 and leaves 0, and later positions get 0.
        /// </summary>
        public void SplitDeliveryQuantities()
        {
            var orderedPositions = DeliverDateCalculationDialogPositions.OrderBy(position => position.Date);
            var restAmount = NeededQuantity;
            foreach (var position in orderedPositions)
            {
                // Positions with a total of zero or less, and all positions after the need is
                // covered, are reset to zero, so no value from an earlier split remains.
                if (restAmount.Amount > 0 && position.QuantityTotal.Amount > 0)
                {
                    var quantity = position.QuantityTotal < position.QuantityDifference ? position.QuantityTotal : position.QuantityDifference;
                    var addedquantity = quantity <= restAmount ? quantity : restAmount;
                    position.QuantityUse = addedquantity;
                    restAmount = restAmount - addedquantity;
                }
                else
                {
                    position.QuantityUse = new Quantity(0, position.QuantityUse.Unit);
                }
            }

            // Whatever could not be placed becomes the rest; with no positions this is the whole
            // NeededQuantity.
            RestQuantity = restAmount;
        }

        /// <summary>
        /// Puts the entire need on the first position, in Date order, whose QuantityTotal covers it
        /// and zeroes all others. Example: needed 10 with totals 6 and 12 gives 0 and 10 with rest
        /// 0, and if no total reaches 10, every position gets 0 and the rest stays 10.
        /// </summary>
        public void OnlyOneDelivery()
        {
            var orderedPositions = DeliverDateCalculationDialogPositions.OrderBy(position => position.Date);
            var restAmount = NeededQuantity;
            foreach (var position in orderedPositions)
            {
                if (restAmount.Amount > 0)
                {
                    if (position.QuantityTotal >= restAmount)
                    {
                        position.QuantityUse = restAmount;
                        // Dropping the remainder to zero sends every later position into the
                        // zeroing branch, so at most one position is used.
                        restAmount = new Quantity(0, position.QuantityUse.Unit);
                    }
                    else
                    {
                        position.QuantityUse = new Quantity(0, position.QuantityUse.Unit);
                    }
                }
                else
                {
                    position.QuantityUse = new Quantity(0, position.QuantityUse.Unit);
                }
            }

            RestQuantity = restAmount;
        }
    }
}
