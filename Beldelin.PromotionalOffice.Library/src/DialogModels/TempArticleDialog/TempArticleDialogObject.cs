/*
 * Backs the dialog that enters a temporary article: registered properties for article, supplier,
 * tax and quantity, validation rules over them, and a few plain flags for the dialog. Create goes
 * through the data portal to DataPortal_Create, which runs on the client because of RunLocal and
 * fills the defaults: tax id 1, a zero quantity and tax editing allowed. The required text fields
 * start empty, so their Required rules cannot pass until the user fills in the supplier name and
 * both article numbers.
 */
using Csla;
using Csla.Rules.CommonRules;
using Beldelin.PromotionalOffice.Common;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Models;

namespace Beldelin.PromotionalOffice.Library.DialogModels.TempArticleDialog
{
    public class TempArticleDialogObject : DisposableBusinessBase<TempArticleDialogObject>
    {
        // properties
        private static readonly PropertyInfo<string> ArticleNumberProperty = Csla.BusinessBase<TempArticleDialogObject>.RegisterProperty<string>(p => p.ArticleNumber);
        /// <summary>
        /// Each property is registered with CSLA, so SetProperty raises change notification, marks
        /// the object dirty and reruns the rules attached to that property.
        /// </summary>
        public string ArticleNumber
        {
            get { return GetProperty<string>(ArticleNumberProperty); }
            set { SetProperty<string>(ArticleNumberProperty, value); }
        }

        /// <summary>
        /// MyArticleNumber is held separately from ArticleNumber, and the rules below require both
        /// of them.
        /// </summary>
        private static readonly PropertyInfo<string> MyArticleNumberProperty = Csla.BusinessBase<TempArticleDialogObject>.RegisterProperty<string>(p => p.MyArticleNumber);
        public string MyArticleNumber
        {
            get { return GetProperty<string>(MyArticleNumberProperty); }
            set { SetProperty<string>(MyArticleNumberProperty, value); }
        }

        private static readonly PropertyInfo<string> SupplierNameProperty = Csla.BusinessBase<TempArticleDialogObject>.RegisterProperty<string>(p => p.SupplierName);
        public string SupplierName
        {
            get { return GetProperty<string>(SupplierNameProperty); }
            set { SetProperty<string>(SupplierNameProperty, value); }
        }

        private static readonly PropertyInfo<string> ArticleNameProperty = Csla.BusinessBase<TempArticleDialogObject>.RegisterProperty<string>(p => p.ArticleName);
        public string ArticleName
        {
            get { return GetProperty<string>(ArticleNameProperty); }
            set { SetProperty<string>(ArticleNameProperty, value); }
        }

        private static readonly PropertyInfo<Language> SupplierLanguageIdProperty = Csla.BusinessBase<TempArticleDialogObject>.RegisterProperty<Language>(p => p.SupplierLanguageId);
        public Language SupplierLanguageId
        {
            get { return GetProperty<Language>(SupplierLanguageIdProperty); }
            set { SetProperty<Language>(SupplierLanguageIdProperty, value); }
        }

        private static readonly PropertyInfo<long> SupplierIdProperty = Csla.BusinessBase<TempArticleDialogObject>.RegisterProperty<long>(p => p.SupplierId);
        public long SupplierId
        {
            get { return GetProperty<long>(SupplierIdProperty); }
            set { SetProperty<long>(SupplierIdProperty, value); }
        }

        private static readonly PropertyInfo<string> ArticleDescriptionProperty = Csla.BusinessBase<TempArticleDialogObject>.RegisterProperty<string>(p => p.ArticleDescription);
        public string ArticleDescription
        {
            get { return GetProperty<string>(ArticleDescriptionProperty); }
            set { SetProperty<string>(ArticleDescriptionProperty, value); }
        }

        private static readonly PropertyInfo<long> SaleTaxIdProperty = Csla.BusinessBase<TempArticleDialogObject>.RegisterProperty<long>(p => p.SaleTaxId);
        public long SaleTaxId
        {
            get { return GetProperty<long>(SaleTaxIdProperty); }
            set { SetProperty<long>(SaleTaxIdProperty, value); }
        }

        private static readonly PropertyInfo<decimal> SaleTaxValueProperty = Csla.BusinessBase<TempArticleDialogObject>.RegisterProperty<decimal>(p => p.SaleTaxValue);
        public decimal SaleTaxValue
        {
            get { return GetProperty<decimal>(SaleTaxValueProperty); }
            set { SetProperty<decimal>(SaleTaxValueProperty, value); }
        }

        private static readonly PropertyInfo<Quantity> QuantityProperty = Csla.BusinessBase<TempArticleDialogObject>.RegisterProperty<Quantity>(p => p.Quantity);
        public Quantity Quantity
        {
            get { return GetProperty<Quantity>(QuantityProperty); }
            set { SetProperty<Quantity>(QuantityProperty, value); }
        }

        // new temp article should be created with quantity = 0
        [RunLocal]
        protected override void DataPortal_Create()
        {
            // The defaults are assigned before the base call, so that call already sees them.
            SaleTaxId = 1;
            Quantity = new Quantity(0);
            EditSaleTaxAllowed = true;
            base.DataPortal_Create();
        }

        // flags
        public bool ConvertToNonTempArticleOnSave { get; set; }
        /// <summary>
        /// Like ConvertToNonTempArticleOnSave above, these flags are plain auto-properties that
        /// CSLA does not track, so changing them neither marks the object dirty nor triggers any
        /// rule.
        /// </summary>
        public bool ConvertAllowed { get; set; }
        public bool EditSaleTaxAllowed { get; set; }

        // business rules
        protected override void AddBusinessRules()
        {
            // The supplier name and both article numbers must be non-empty, and the quantity is
            // checked by PositiveQuantityRequiredRule; any failing rule keeps IsValid false and
            // blocks a save.
            base.AddBusinessRules();

            BusinessRules.AddRule(new Required(SupplierNameProperty) { Priority = 0 });
            BusinessRules.AddRule(new Required(ArticleNumberProperty) { Priority = 0 });
            BusinessRules.AddRule(new Required(MyArticleNumberProperty) { Priority = 0 });
            BusinessRules.AddRule(new PositiveQuantityRequiredRule(QuantityProperty) { Priority = 0 });
        }

        public static TempArticleDialogObject Create()
        {
            // DataPortal.Create builds the object through DataPortal_Create above, and because
            // that method is RunLocal, no server round trip is made.
            return Csla.DataPortal.Create<TempArticleDialogObject>();
        }
    }
}
