/*
 * Models one article in the order-position dialog, together with the list of order positions it
 * can draw quantity from. When a child's QuantityToUse changes, the total over all children is
 * written into QuantityUsedForThisPosition. A rule on that property adds an error when the total
 * exceeds NeededQuantity. Instances are made through Create, the only path here that fills the
 * OrderPositions list.
 */
using System;
using System.Collections.Generic;

using Beldelin.PromotionalOffice.Common;

using Csla;
using Csla.Core;
using Csla.Rules;

namespace Beldelin.PromotionalOffice.Library.DialogModels.OrderPositionChanges
{
    [Serializable]
    public class ConnectablePosition : BusinessBase<ConnectablePosition>
    {
        #region properties

        /// <summary>
        /// Article data and NeededQuantity live in plain fields rather than registered properties,
        /// so setting them neither marks the object dirty nor reruns the quantity rule.
        /// </summary>
        private string articleName;
        private string articleNumber;
        private Quantity neededQuantity;


        /// <summary>
        /// Gibt an, wieviel Menge tatsächlich von diesem Artikel verwendet wird
        /// </summary>
        public Quantity QuantityUsedForThisPosition
        {
            get { return GetProperty(QuantityUsedForThisPositionProperty); }
            set { SetProperty(QuantityUsedForThisPositionProperty, value); }
        }

        /// <summary>
        /// Ist die Liste der Bestellpositionen, welche diesem Artikel entnommen werden können
        /// </summary>
        public ConnectablePositionChildList OrderPositions
        {
            // The getter does not create the list; the list is loaded in Child_Create.
            get { return GetProperty(OrderPositionsProperty); }
        }
        #endregion

        /// <summary>
        /// Private, so callers go through Create and the data portal.
        /// </summary>
        private ConnectablePosition(){}

        #region properties
        public string ArticleName
        {
            get { return articleName; }
            set { articleName = value; }
        }

        public string ArticleNumber
        {
            get { return articleNumber; }
            set { articleNumber = value; }
        }

        public Quantity NeededQuantity
        {
            get { return neededQuantity; }
            set { neededQuantity = value; }
        }

        /// <summary>
        /// Like the fields above, these auto-properties are not tracked by CSLA.
        /// </summary>
        public Quantity QuantityFreeOnStorage { get; set; }

        public Guid IndentManagerPositionDataId { get; set; }

        #endregion
        /// <summary>
        /// Entfernt das markierung das objekt dirty ist
        /// </summary>
        public void MarkAsOld() {
            MarkOld();
        }

        #region Validationrules
        /// <summary>
        /// wird geladen um Validierung hinzuzufügen
        /// </summary>
        protected override void AddBusinessRules() {
            // The rule is attached to QuantityUsedForThisPosition only, so it reruns when that
            // total is set, not when NeededQuantity changes.
            BusinessRules.AddRule(new CheckQuantityRule(QuantityUsedForThisPositionProperty));
        } 
        #endregion

        #region Events

        protected override void OnChildChanged(Csla.Core.ChildChangedEventArgs e) {
            base.OnChildChanged(e);
            // The property name is matched as a string, so renaming QuantityToUse in the child
            // would stop the recount. Example: children with 3 and 4 give a total of 7; with
            // NeededQuantity 6 the rule then reports CantReserveSoMuch. With no children the total
            // is null.
            if (e.PropertyChangedArgs != null &&
                e.PropertyChangedArgs.PropertyName == "QuantityToUse") {
                QuantityUsedForThisPosition = OrderPositions.TotalQuantitySelected;
            }
        } 
        #endregion

        #region Factory Methods

        public static ConnectablePosition Create()
        {
            return DataPortal.CreateChild<ConnectablePosition>();
        }

        protected override void Child_Create()
        {
            // The empty child list is loaded before the base step runs, so OrderPositions is
            // already set when the object is returned.
            LoadProperty(OrderPositionsProperty, new ConnectablePositionChildList());

            base.Child_Create();
        }


        #endregion

        #region CheckAndChangeQuantityValidationRule

        private class CheckQuantityRule : BusinessRule
        {
            public CheckQuantityRule(IPropertyInfo primaryProperty)
                : base(primaryProperty) {
                InputProperties = new List<IPropertyInfo> {PrimaryProperty};
            }

            protected override void Execute(RuleContext context) {
                var target = context.Target as ConnectablePosition;
                // A target of any other type gets no result.
                if (target == null) return;

                if (target.QuantityUsedForThisPosition > target.NeededQuantity) {
                    var message = Common.DefaultBusinessRulesContext.Current.GetService<Module.Translator.ITranslatorModule>().GetLanguageString("CantReserveSoMuch");
                    context.AddErrorResult(PrimaryProperty, message);
                }
            }
        }

        #endregion


        #region Registering properties

        private static readonly PropertyInfo<Quantity> QuantityUsedForThisPositionProperty = RegisterProperty<Quantity>(p => p.QuantityUsedForThisPosition);
        private static readonly PropertyInfo<ConnectablePositionChildList> OrderPositionsProperty = RegisterProperty(p => p.OrderPositions, RelationshipTypes.LazyLoad); 
        #endregion
    }
}
