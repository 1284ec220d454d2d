/*
 * Represents one order position that an article can take quantity from, with its ordered, free and
 * chosen quantities and its original dates. As a child object, it is validated to check that the
 * quantity chosen here fits within FreeAmount. It also checks that the total chosen for the same
 * order position across all connections fits within FreeAmount. QuantityToUseInAllConnections is
 * written from outside, and a dependency rule makes each such write recheck QuantityToUse, so
 * every error from the quantity rule is shown on QuantityToUse.
 */
using Beldelin.PromotionalOffice.Common;
using Csla;
using Csla.Core;
using Csla.Rules;
using Csla.Rules.CommonRules;
using System;

namespace Beldelin.PromotionalOffice.Library.DialogModels.OrderPositionChanges
{
    [Serializable]
    public class ConnectablePositionChild : BusinessBase<ConnectablePositionChild>
    {

        #region Properties

        public string OrderNumber
        {
            get { return GetProperty(OrderNumberProperty); }
            set { SetProperty(OrderNumberProperty, value); }
        }

        /// <summary>
        /// Gibt an, wieviel von der Position verwendet werden soll
        /// </summary>
        public Quantity QuantityToUse
        {
            // Setting this raises a property change that ConnectablePosition watches by this exact
            // name to recompute its total.
            get { return GetProperty(QuantityToUseProperty); }
            set { SetProperty(QuantityToUseProperty, value); }
        }

        /// <summary>
        /// Gibt die Menge an, welche von der Position bestellt wurde
        /// </summary>
        public Quantity OrderedAmount
        {
            get { return GetProperty(OrderedAmountProperty); }
            set { SetProperty(OrderedAmountProperty, value); }
        }

        /// <summary>
        /// Gibt die dbo.OrderPosition.Id wieder
        /// </summary>
        public long OrderPositionId
        {
            get { return GetProperty(OrderPositionIdProperty); }
            set { SetProperty(OrderPositionIdProperty, value); }
        }

        /// <summary>
        /// Gibt die verbliebene Menge an, welche noch auf der Position freigegeben geht
        /// </summary>
        public Quantity FreeAmount
        {
            // Upper bound for both QuantityToUse and QuantityToUseInAllConnections in
            // CheckQuantityRule.
            get { return GetProperty(FreeAmountProperty); }
            set { SetProperty(FreeAmountProperty, value); }
        }

        /// <summary>
        /// Gibt den Wert an, welcher für diese Menge für alle anderen verknüpften Positionen gilt
        /// </summary>
        public Quantity QuantityToUseInAllConnections
        {
            // ConnectablePositionList fills this with the sum of QuantityToUse over every child in
            // that list that has the same OrderPositionId.
            get { return GetProperty(QuantityToUseInAllConnectionsProperty); }
            set { SetProperty(QuantityToUseInAllConnectionsProperty, value); }
        }

        /// <summary>
        /// Gibt das SupplierDate der ursprünglichen Bestellung an
        /// </summary>
        public DateTime? SupplierDate
        {
            get { return GetProperty(SupplierDateProperty); }
            set { SetProperty(SupplierDateProperty, value); }
        }

        /// <summary>
        /// Gibt das Wunschlieferdatum an, welche ursprünglich angegeben wurde
        /// </summary>
        public DateTime? WishDeliveryDate
        {
            get { return GetProperty(WishDeliveryDateProperty); }
            set { SetProperty(WishDeliveryDateProperty, value); }
        }

        /// <summary>
        /// Gibt das ClosingDate an, welches ursprünglich angegeben wurde
        /// </summary>
        public DateTime? ClosingDate
        {
            get { return GetProperty(ClosingDateProperty); }
            set { SetProperty(ClosingDateProperty, value); }
        }

        /// <summary>
        /// Gibt das SendingOutDate an welches von der ursprünglichen Position
        /// noch ausstehend ist
        /// </summary>
        public DateTime? SendingOutDate
        {
            get { return GetProperty(SendingOutDateProperty); }
            set { SetProperty(SendingOutDateProperty, value); }
        }

        /// <summary>
        /// Gibt das IncomingDate der Position wieder, welches noch verbleibt
        /// </summary>
        public DateTime? IncomingDate
        {
            get { return GetProperty(IncomingDateProperty); }
            set { SetProperty(IncomingDateProperty, value); }
        } 
        #endregion

        #region Constructor

        public ConnectablePositionChild()
        {
            // Marking the object as a child in a public constructor lets it be created with new
            // and still live inside ConnectablePositionChildList; CSLA does not allow a child to
            // be saved on its own.
            MarkAsChild();

        } 

        #endregion

        /// <summary>
        /// Entfernt das markierung das objekt dirty ist
        /// </summary>
        public void MarkAsOld()
        {
            // Clears CSLA's new and dirty flags on this object only.
            MarkOld();
        }

        protected override object GetIdValue()
        {
            // OrderPositionId is reported as the CSLA id value, so two children for the same order
            // position share an id.
            return OrderPositionId;
        }

        #region Validationrules
        /// <summary>
        /// wird geladen um Validierung hinzuzufügen
        /// </summary>
        protected override void AddBusinessRules() {
            // Dependency makes each change of QuantityToUseInAllConnections rerun the rules of
            // QuantityToUse, including CheckQuantityRule.
            BusinessRules.AddRule(new CheckQuantityRule(QuantityToUseProperty));
            BusinessRules.AddRule(new Dependency(QuantityToUseInAllConnectionsProperty, QuantityToUseProperty));
        } 
        #endregion

        #region CheckAndChangeQuantityValidationRule
        private class CheckQuantityRule : BusinessRule
        {
            public CheckQuantityRule(IPropertyInfo primaryProperty)
                : base(primaryProperty) {
                // Only QuantityToUse is declared as input; the other values are read directly from
                // the target.
                InputProperties = new System.Collections.Generic.List<IPropertyInfo> {PrimaryProperty};
            }

            protected override void Execute(RuleContext context) {
                var target = context.Target as ConnectablePositionChild;

                // A target of any other type gets no result.
                if (target == null) return;

                // The checks run in order and each failure returns, so at most one error is added
                // per run.
                if (target.QuantityToUse == null) {
                    // Messages come from the translator service in
                    // DefaultBusinessRulesContext.Current, so that context has to be available
                    // whenever the rules run.
                    string message = Common.DefaultBusinessRulesContext.Current.GetService<Module.Translator.ITranslatorModule>().GetLanguageString("QuantityToUseNotSet");
                    context.AddErrorResult(PrimaryProperty, message);
                    return;
                }

                // Example: FreeAmount 5 and QuantityToUse 6 fail here with CantReserveSoMuch.
                if (target.FreeAmount < target.QuantityToUse) {
                    string message = Common.DefaultBusinessRulesContext.Current.GetService<Module.Translator.ITranslatorModule>().GetLanguageString("CantReserveSoMuch");
                    context.AddErrorResult(PrimaryProperty, message);
                    return;
                }

                // A missing total is reported as its own error, separate from a missing
                // QuantityToUse.
                if (target.QuantityToUseInAllConnections == null) {
                    var message = Common.DefaultBusinessRulesContext.Current.GetService<Module.Translator.ITranslatorModule>().GetLanguageString("QuantityToUseInAllConnectionsNotSet");
                    context.AddErrorResult(PrimaryProperty, message);
                    return;
                }

                // Example: FreeAmount 10, QuantityToUse 4 and a total of 12 over all connections
                // pass the check above but fail here, because the same free quantity is shared by
                // every connection.
                if (target.FreeAmount < target.QuantityToUseInAllConnections) {
                    string message = Common.DefaultBusinessRulesContext.Current.GetService<Module.Translator.ITranslatorModule>().GetLanguageString("CantReserveSoMuch");

                    context.AddErrorResult(PrimaryProperty, message);
                }
            }
        }
        #endregion

        #region Registering properties

        private static readonly PropertyInfo<string> OrderNumberProperty = RegisterProperty<string>(p => p.OrderNumber);
        private static readonly PropertyInfo<Quantity> QuantityToUseProperty = RegisterProperty<Quantity>(p => p.QuantityToUse);
        private static readonly PropertyInfo<Quantity> OrderedAmountProperty = RegisterProperty<Quantity>(p => p.OrderedAmount);
        private static readonly PropertyInfo<long> OrderPositionIdProperty = RegisterProperty<long>(p => p.OrderPositionId);
        private static readonly PropertyInfo<Quantity> FreeAmountProperty = RegisterProperty<Quantity>(p => p.FreeAmount);
        private static readonly PropertyInfo<Quantity> QuantityToUseInAllConnectionsProperty = RegisterProperty<Quantity>(p => p.QuantityToUseInAllConnections);
        /// <summary>
        /// The date properties are nullable and take part in no rule.
        /// </summary>
        private static readonly PropertyInfo<DateTime?> SupplierDateProperty = RegisterProperty<DateTime?>(p => p.SupplierDate);
        private static readonly PropertyInfo<DateTime?> WishDeliveryDateProperty = RegisterProperty<DateTime?>(p => p.WishDeliveryDate);
        private static readonly PropertyInfo<DateTime?> ClosingDateProperty = RegisterProperty<DateTime?>(p => p.ClosingDate);
        private static readonly PropertyInfo<DateTime?> SendingOutDateProperty = RegisterProperty<DateTime?>(p => p.SendingOutDate);
        private static readonly PropertyInfo<DateTime?> IncomingDateProperty = RegisterProperty<DateTime?>(p => p.IncomingDate); 
        #endregion

    }
}
