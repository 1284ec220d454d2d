using System;
using System.ComponentModel;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.Security;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;

namespace Beldelin.PromotionalOffice.Library.DialogModels.AddBettermentDialog {
    /// <summary>
    /// Stellt ein Businessobject für den AddBetterment-Dialog zur Verfügung
    /// </summary>
    [Serializable]
    public class AddBettermentDialogObject : DisposableBusinessBase<AddBettermentDialogObject> {
        
        // Quantities werden in den Settern direkt hinterlegt wegen Refresh
        private static readonly PropertyInfo<Quantity> QuantityNumeratorProperty = RegisterProperty<Quantity>(p => p.QuantityNumerator);
        /// <summary>
        /// Gibt die Menge an.
        /// </summary>
        public Quantity QuantityNumerator {
            // The value is stored as given. Ratio is built from it on every read.
            get { return GetProperty(QuantityNumeratorProperty); }
            set { SetProperty(QuantityNumeratorProperty, value); }
        }

        private static readonly PropertyInfo<Quantity> QuantityDenominatorProperty = RegisterProperty<Quantity>(p => p.QuantityDenominator);
        /// <summary>
        /// Gibt den Gesamtwert an.
        /// </summary>
        public Quantity QuantityDenominator {
            // The ratio is Numerator / Denominator. Both must pass PositiveQuantityRequiredRule.
            get { return GetProperty(QuantityDenominatorProperty); }
            set { SetProperty(QuantityDenominatorProperty, value); }
        }

        private static readonly PropertyInfo<long> SelectedLinkArticleColorSizeIdProperty = RegisterProperty<long>(p => p.SelectedLinkArticleColorSizeId);
        /// <summary>
        /// Gibt/Setzt die ausgewählte ArtikelFarbeGrössenverbindungs-ID
        /// </summary>
        public long SelectedLinkArticleColorSizeId {
            get { return GetProperty(SelectedLinkArticleColorSizeIdProperty); }
            set { SetProperty(SelectedLinkArticleColorSizeIdProperty, value); }
        }

        private static readonly PropertyInfo<long> BettermentPositionIdProperty = RegisterProperty<long>(p => p.BettermentPositionId);
        /// <summary>
        /// Gibt/Setzt die Veredelungspositions-ID.
        /// ID ist nur für applyproperties
        /// </summary>
        public long BettermentPositionId {
            get { return GetProperty(BettermentPositionIdProperty); }
            set { SetProperty(BettermentPositionIdProperty, value); }
        }

        private static readonly PropertyInfo<long> BettermentDetailIdProperty = RegisterProperty<long>(p => p.BettermentDetailId);
        /// <summary>
        /// Gibt/Setzt das ausgewählte Veredelungsdetail.
        /// ID ist nur für applyproperties
        /// </summary>
        public long BettermentDetailId {
            get { return GetProperty(BettermentDetailIdProperty); }
            set { SetProperty(BettermentDetailIdProperty, value); }
        }

        private static readonly PropertyInfo<string> SetupCostDescriptionProperty = RegisterProperty<string>(p => p.SetupCostDescription);
        /// <summary>
        /// Gibt/Setzt die Unkosten Beschreibung.
        /// </summary>
        public string SetupCostDescription {
            get { return GetProperty(SetupCostDescriptionProperty); }
            set { SetProperty(SetupCostDescriptionProperty, value); }
        }

        private static readonly PropertyInfo<decimal> SetupCostEKProperty = RegisterProperty<decimal>(p => p.SetupCostEK);
        /// <summary>
        /// Gibt/Setzt die Unkosten EK.
        /// </summary>
        public decimal SetupCostEK {
            get { return GetProperty(SetupCostEKProperty); }
            set { SetProperty(SetupCostEKProperty, value); }
        }

        private static readonly PropertyInfo<decimal> SetupCostVKProperty = RegisterProperty<decimal>(p => p.SetupCostVK);
        /// <summary>
        /// Gibt/Setzt die Unkosten VK.
        /// </summary>
        public decimal SetupCostVK {
            get { return GetProperty(SetupCostVKProperty); }
            set { SetProperty(SetupCostVKProperty, value); }
        }

        private static readonly PropertyInfo<long> CustomerIdProperty = RegisterProperty<long>(p => p.CustomerId);
        /// <summary>
        /// Gibt/Setzt die Kunden-ID
        /// </summary>
        public long CustomerId {
            get { return GetProperty(CustomerIdProperty); }
            set { SetProperty(CustomerIdProperty, value); }
        }

        private static readonly PropertyInfo<long> ArticleIdProperty = RegisterProperty<long>(p => p.ArticleId);
        /// <summary>
        /// Gibt/Setzt die Artikel-Id.
        /// </summary>
        public long ArticleId {
            get { return GetProperty(ArticleIdProperty); }
            set { SetProperty(ArticleIdProperty, value); }
        }

        private static readonly PropertyInfo<long> BettermentIdProperty = RegisterProperty<long>(p => p.BettermentId);
        /// <summary>
        /// Gibt/Setzt die Veredelungs-ID
        /// </summary>
        public long BettermentId {
            get { return GetProperty(BettermentIdProperty); }
            set {
                SetProperty(BettermentIdProperty, value);
                // Setting a betterment reloads its color/size list and its no-details default in
                // the current user's language. The lookup runs on every assignment, including
                // repeated values.
                var articleInfo = ArticleInfoItem.GetArticleInfoItem(value, PromotionalOfficePrincipalBase.User.Language);
                // LoadProperty replaces the child list without marking the object dirty and
                // without running rules.
                LoadProperty(ColorSizesProperty, articleInfo.ArticleColorSizeInfos);
                // Goes through the setter, so rules and change notification fire for this value.
                UseNoDetailsOnDefault = articleInfo.UseNoDetailsOnDefault;
            }
        }

        private static readonly PropertyInfo<bool> UseNoDetailsOnDefaultProperty = RegisterProperty<bool>(p => p.UseNoDetailsOnDefault);
        /// <summary>
        /// Gibt/Setzt, ob beim Laden des AddDialog über DG DetailNoDetails
        /// als ausgewähltes Detail genommen wird.
        /// </summary>
        public bool UseNoDetailsOnDefault {
            get { return GetProperty(UseNoDetailsOnDefaultProperty); }
            set { SetProperty(UseNoDetailsOnDefaultProperty, value); }
        }

        /// <summary>
        /// As a child the list is part of this object's state and serialization. It is never null
        /// after DataPortal_Create.
        /// </summary>
        private static readonly PropertyInfo<ArticleColorSizeInfoList> ColorSizesProperty = RegisterProperty<ArticleColorSizeInfoList>(p => p.ColorSizes, RelationshipTypes.Child);
        /// <summary>
        /// Gibt die ArtikelFarbeGrössenverbindungen zurück.
        /// </summary>
        public ArticleColorSizeInfoList ColorSizes {
            get { return GetProperty(ColorSizesProperty); }
        }

        /// <summary>
        /// Gibt die Ratio (Faktor) zurück (Zähler / Nenner) oder null
        /// wenn SollwertZaehler oder SollwertTotal null sind.
        /// </summary>
        public UnitRatio Ratio {
            get {
                // Returns null while either quantity is unset, so callers must handle a missing
                // ratio. A new UnitRatio is built on each read, e.g. 2 over 10.
                if (QuantityNumerator == null || QuantityDenominator == null)
                    return null;
                // Ratio in den Setter geht nicht bei Betterments
                return new UnitRatio(QuantityNumerator, QuantityDenominator);
            }
        }

        /// <summary>
        /// Gibt an, ob die View valide ist.
        /// </summary>
        [Browsable(true), Bindable(true)]
        public override bool IsValid {
            // Overridden only to carry the Browsable/Bindable attributes, so the view can bind to
            // validity.
            get { return base.IsValid; }
        }

        /// <summary>
        /// Wird zum Erzeugen des Entithäts-Objekts (On-the-fly) benötigt.
        /// </summary>
        private AddBettermentDialogObject() {
            /* require use of factory method */
        }

        /// <summary>
        /// Fügt die Validation-Rules des Objekts hinzu.
        /// </summary>
        private void AddCustomRules() {
            // A value of 0 means nothing is selected and fails these rules. The user must pick a
            // color/size, a detail and a position.
            BusinessRules.AddRule(new PositiveNumberRule(SelectedLinkArticleColorSizeIdProperty));
            BusinessRules.AddRule(new PositiveNumberRule(BettermentDetailIdProperty));
            BusinessRules.AddRule(new PositiveNumberRule(BettermentPositionIdProperty));
            // Both quantities are required and must be positive. A zero denominator is rejected
            // before Ratio is used.
            BusinessRules.AddRule(new PositiveQuantityRequiredRule(QuantityDenominatorProperty));
            BusinessRules.AddRule(new PositiveQuantityRequiredRule(QuantityNumeratorProperty));
        }

        /// <summary>
        /// Prüft die Businessrule
        /// </summary>
        protected override void AddBusinessRules() {
            AddCustomRules();
        }

        /// <summary>
        /// Re-runs every rule, e.g. after properties were set with LoadProperty, which skips rules.
        /// </summary>
        public void CheckValidationRules() {
            BusinessRules.CheckRules();
        }

        /// <summary>
        /// Erstellt ein Objekt des Typs AddBettermentDialogObject.
        /// </summary>
        /// <returns>Ein AddBettermentDialogObject-Objekt.</returns>
        public static AddBettermentDialogObject Create() {
            // Goes through DataPortal so that DataPortal_Create runs. The constructor is private
            // for this reason.
            return DataPortal.Create<AddBettermentDialogObject>();
        }

        /// <summary>
        /// Initialiert alle Properties des Objekts auf ihre Standardwerte.
        /// </summary>
        protected override void DataPortal_Create() {
            // The list is loaded before base.DataPortal_Create, so ColorSizes already exists when
            // the base runs the rules.
            LoadProperty(ColorSizesProperty, new ArticleColorSizeInfoList());
            base.DataPortal_Create();
        }
    }
}
