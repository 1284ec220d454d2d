using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Transactions;
using System.Xml.Serialization;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Extensions;

using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
///<file_properties isNew="False" version="1301" />
namespace Beldelin.PromotionalOffice.Library.DialogModels.AddCombinationDialogModel
{
    public partial class PossableSelectionItem
    {

        #region Constructors

        /// <summary>
        /// Every entry is made a child because it lives inside PossableSelectionItemList; CSLA
        /// lists take child objects and manage their edit and dirty state through the parent.
        /// </summary>
        public PossableSelectionItem()
        {
            MarkAsChild();
        }

        #endregion

        #region Business Methods

        /// <summary>
        /// The name is built from ArticleCombinationId alone, e.g. id 42 gives
        /// "PossableSelectionItem+42". Two entries with the same id get the same name, and an entry
        /// whose id was never set gets "PossableSelectionItem+0".
        /// </summary>
        public string ControlName
        {
            get { return string.Format("PossableSelectionItem+{0}",this.ArticleCombinationId); }
        }


        /// <summary>
        /// Maintains metadata about <see cref="PossibleColorSizes"/> property.
        /// </summary>
        private static readonly PropertyInfo<PossibleColorSizeList> PossibleColorSizesProperty = RegisterProperty<PossibleColorSizeList>(p => p.PossibleColorSizes);
        /// <summary>
        /// There is no setter: callers fill or clear this list but can never swap it for another
        /// instance.
        /// </summary>
        public PossibleColorSizeList PossibleColorSizes
        {
            get
            {
                // The list is created on first read. LoadProperty is used instead of SetProperty
                // so that merely reading the property neither marks the item dirty nor raises
                // PropertyChanged.
                if (!FieldManager.FieldExists(PossibleColorSizesProperty))
                {
                    LoadProperty(PossibleColorSizesProperty, new PossibleColorSizeList());
                }
                return GetProperty(PossibleColorSizesProperty);
            }
        }


        /// <summary>
        /// Maintains metadata about <see cref="UseSizesFromArticleCombinationId"/> property.
        /// </summary>
        private static readonly PropertyInfo<System.Nullable<global::System.Int64>> UseSizesFromArticleCombinationIdProperty = RegisterProperty<System.Nullable<global::System.Int64>>(p => p.UseSizesFromArticleCombinationId);
        /// <summary>  
        /// Gets or sets the UseSizesFromArticleCombinationId.
        /// </summary>
        /// <value>The UseSizesFromArticleCombinationId.</value>
        public System.Nullable<global::System.Int64> UseSizesFromArticleCombinationId
        {
            get { return GetProperty(UseSizesFromArticleCombinationIdProperty); }
            set { SetProperty(UseSizesFromArticleCombinationIdProperty, value); }
        }
        /// <summary>
        /// Maintains metadata about <see cref="UseColorsFromArticleCombinationId"/> property.
        /// </summary>
        private static readonly PropertyInfo<System.Nullable<global::System.Int64>> UseColorsFromArticleCombinationIdProperty = RegisterProperty<System.Nullable<global::System.Int64>>(p => p.UseColorsFromArticleCombinationId);
        /// <summary>  
        /// Gets or sets the UseColorsFromArticleCombinationId.
        /// </summary>
        /// <value>The UseColorsFromArticleCombinationId.</value>
        public System.Nullable<global::System.Int64> UseColorsFromArticleCombinationId
        {
            get { return GetProperty(UseColorsFromArticleCombinationIdProperty); }
            set { SetProperty(UseColorsFromArticleCombinationIdProperty, value); }
        }
        /// <summary>
        /// Maintains metadata about <see cref="TargetArticleId"/> property.
        /// </summary>
        private static readonly PropertyInfo<global::System.Int64> TargetArticleIdProperty = RegisterProperty<global::System.Int64>(p => p.TargetArticleId);
        /// <summary>
        /// Gets or sets the TargetArticleId. NOTE: PrimaryArticleId is set, if combination Type is EXTRACT/REFINE
        /// </summary>
        /// <value>The TargetArticleId.</value>
        public global::System.Int64 TargetArticleId
        {
            get { return GetProperty(TargetArticleIdProperty); }
            set { SetProperty(TargetArticleIdProperty, value); }
        }
        /// <summary>
        /// Maintains metadata about <see cref="QuantityType"/> property.
        /// </summary>
        private static readonly PropertyInfo<ArticleCombination.QuantityTypeEnum> QuantityTypeProperty = RegisterProperty<ArticleCombination.QuantityTypeEnum>(p => p.QuantityType);
        /// <summary>
        /// Gets or sets the QuantityType.
        /// </summary>
        /// <value>The QuantityType.</value>
        public ArticleCombination.QuantityTypeEnum QuantityType
        {
            get { return GetProperty(QuantityTypeProperty); }
            set { SetProperty(QuantityTypeProperty, value); }
        }
        /// <summary>
        /// Maintains metadata about <see cref="CombinationNumber"/> property.
        /// </summary>
        private static readonly PropertyInfo<System.Nullable<global::System.Int64>> CombinationNumberProperty = RegisterProperty<System.Nullable<global::System.Int64>>(p => p.CombinationNumber);
        /// <summary>
        /// Gets or sets the CombinationNumber.
        /// </summary>
        /// <value>The CombinationNumber.</value>
        public System.Nullable<global::System.Int64> CombinationNumber
        {
            get { return GetProperty(CombinationNumberProperty); }
            set { SetProperty(CombinationNumberProperty, value); }
        }
        /// <summary>
        /// Maintains metadata about <see cref="CombinationType"/> property.
        /// </summary>
        private static readonly PropertyInfo<ArticleCombination.CombinationTypeEnum> CombinationTypeProperty = RegisterProperty<ArticleCombination.CombinationTypeEnum>(p => p.CombinationType);
        /// <summary>
        /// Gets or sets the CombinationType.
        /// </summary>
        /// <value>The CombinationType.</value>
        public ArticleCombination.CombinationTypeEnum CombinationType
        {
            get { return GetProperty(CombinationTypeProperty); }
            set { SetProperty(CombinationTypeProperty, value); }
        }

        /// <summary>
        /// Maintains metadata about <see cref="ArticleCombinationId"/> property.
        /// </summary>
        private static readonly PropertyInfo<global::System.Int64> ArticleCombinationIdProperty = RegisterProperty<global::System.Int64>(p => p.ArticleCombinationId);
        /// <summary>
        /// Gets or sets the ArticleCombinationId. ColorSize target Owner Type is Article if ArticleCombinationId null
        /// </summary>
        /// <value>The ArticleCombinationId.</value>
        public global::System.Int64 ArticleCombinationId
        {
            get { return GetProperty(ArticleCombinationIdProperty); }
            set { SetProperty(ArticleCombinationIdProperty, value); }
        }

        /// <summary>
        /// Maintains metadata about <see cref="ArticleName"/> property.
        /// </summary>
        private static readonly PropertyInfo<string> ArticleNameProperty = RegisterProperty<string>(p => p.ArticleName);
        /// <summary>
        /// Gets or sets the ArticleName.
        /// </summary>
        /// <value>The ArticleName.</value>
        public string ArticleName
        {
            get { return GetProperty(ArticleNameProperty); }
            set { SetProperty(ArticleNameProperty, value); }
        }
        /// <summary>
        /// Maintains metadata about <see cref="Use"/> property.
        /// </summary>
        private static readonly PropertyInfo<global::System.Boolean> UseProperty = RegisterProperty<global::System.Boolean>(p => p.Use);
        /// <summary>
        /// Gets or sets whether this combination has been selected for use.
        /// </summary>
        /// <value>
        /// <c>true</c> if selected; otherwise, <c>false</c>.
        /// </value>
        public global::System.Boolean Use
        {
            // This starts false. Neither Create nor PossableSelectionItemList.CopyFrom sets it, so
            // every new or copied entry begins unselected.
            get { return GetProperty(UseProperty); }
            set { SetProperty(UseProperty, value); }
        }
        /// <summary>
        /// Maintains metadata about <see cref="ArticleType"/> property.
        /// </summary>
        private static readonly PropertyInfo<PrimaryReferenceType> ArticleTypeProperty = RegisterProperty<PrimaryReferenceType>(p => p.ArticleType);
        /// <summary>
        /// Gets or sets whether ArticleCombination or PrimaryArticle.
        /// </summary>
        /// <value>
        /// PrimaryReferenceType.
        /// </value>
        public PrimaryReferenceType ArticleType
        {
            get { return GetProperty(ArticleTypeProperty); }
            set { SetProperty(ArticleTypeProperty, value); }
        }

        /// <summary>
        /// Maintains metadata about <see cref="SelectedColorSize"/> property.
        /// </summary>
        private static readonly PropertyInfo<PossibleColorSize> SelectedColorSizeProperty = RegisterProperty<PossibleColorSize>(p => p.SelectedColorSize);
        /// <summary>
        /// Gets or sets SelectedColorItemSize from possible colorsizes.
        /// </summary>
        /// <value>
        /// PossibleColorSize.
        /// </value>
        public PossibleColorSize SelectedColorSize
        {
            // SetProperty only notices when a different object is assigned here. Changes made
            // inside the selected PossibleColorSize raise nothing for this item, so call
            // SelectedColorSizeChanged after such edits.
            get { return GetProperty(SelectedColorSizeProperty); }
            set { SetProperty(SelectedColorSizeProperty, value); }
        }

        /// <summary>
        /// Maintains metadata about <see cref="ArticleGroupString"/> property.
        /// </summary>
        private static readonly PropertyInfo<string> ArticleGroupStringProperty = RegisterProperty<string>(p => p.ArticleGroupString);
        /// <summary>
        /// Gets or sets the ArticleGroupString. Der Wert muss f端r DB-led neu gebaut werden, weil im Client die IDs fehlen um aus dem PromotionOffice-Cache die Lookups zu holen.
        /// </summary>
        /// <value>The ArticleGroupString.</value>
        public string ArticleGroupString
        {
            get { return GetProperty(ArticleGroupStringProperty); }
            set { SetProperty(ArticleGroupStringProperty, value); }
        }

        /// <summary>
        /// Maintains metadata about <see cref="ForceColorId"/> property.
        /// </summary>
        private static readonly PropertyInfo<System.Nullable<long>> ForceColorIdProperty = RegisterProperty<System.Nullable<long>>(p => p.ForceColorId);
        /// <summary>
        /// Gets or sets the ForceColorId. Erzwinge bestimmte Farbe id 端ber die Combination auch wenn diese nicht am Target freigegeben ist
        /// </summary>
        /// <value>The ForceColorId.</value>
        public System.Nullable<long> ForceColorId
        {
            // Neither Create nor CopyFrom sets this, so it stays null unless assigned afterwards.
            get { return GetProperty(ForceColorIdProperty); }
            set { SetProperty(ForceColorIdProperty, value); }
        }

        /// <summary>
        /// Maintains metadata about <see cref="ForceSizeId"/> property.
        /// </summary>
        private static readonly PropertyInfo<System.Nullable<long>> ForceSizeIdProperty = RegisterProperty<System.Nullable<long>>(p => p.ForceSizeId);
        /// <summary>
        /// Gets or sets the ForceSizeId. Erzwinge bestimmte Gr旦e id 端ber die Combination auch wenn diese nicht am Target freigegeben ist
        /// </summary>
        /// <value>The ForceSizeId.</value>
        public System.Nullable<long> ForceSizeId
        {
            // Like ForceColorId, this stays null unless assigned after Create or CopyFrom.
            get { return GetProperty(ForceSizeIdProperty); }
            set { SetProperty(ForceSizeIdProperty, value); }
        }
        /// <summary>
        /// Maintains metadata about <see cref="QuantityNumerator"/> property.
        /// </summary>
        private static readonly PropertyInfo<global::Beldelin.PromotionalOffice.Common.Quantity> QuantityNumeratorProperty = RegisterProperty<global::Beldelin.PromotionalOffice.Common.Quantity>(p => p.QuantityNumerator);
        /// <summary>
        /// Gets or sets the QuantityNumerator.
        /// </summary>
        /// <value>The QuantityNumerator.</value>
        public global::Beldelin.PromotionalOffice.Common.Quantity QuantityNumerator
        {
            get { return GetProperty(QuantityNumeratorProperty); }
            set { SetProperty(QuantityNumeratorProperty, value); }
        }
        /// <summary>
        /// Maintains metadata about <see cref="QuantityDenominator"/> property.
        /// </summary>
        private static readonly PropertyInfo<global::Beldelin.PromotionalOffice.Common.Quantity> QuantityDenominatorProperty = RegisterProperty<global::Beldelin.PromotionalOffice.Common.Quantity>(p => p.QuantityDenominator);
        /// <summary>
        /// Gets or sets the QuantityDenominator.
        /// </summary>
        /// <value>The QuantityDenominator.</value>
        public global::Beldelin.PromotionalOffice.Common.Quantity QuantityDenominator
        {
            get { return GetProperty(QuantityDenominatorProperty); }
            set { SetProperty(QuantityDenominatorProperty, value); }
        }
        /// <summary>
        /// Maintains metadata about <see cref="ResultRoundDigits"/> property.
        /// </summary>
        private static readonly PropertyInfo<global::System.Int32> ResultRoundDigitsProperty = RegisterProperty<global::System.Int32>(p => p.ResultRoundDigits);
        /// <summary>
        /// Gets or sets the ResultRoundDigits.
        /// </summary>
        /// <value>The ResultRoundDigits.</value>
        public global::System.Int32 ResultRoundDigits
        {
            get { return GetProperty(ResultRoundDigitsProperty); }
            set { SetProperty(ResultRoundDigitsProperty, value); }
        }
        #endregion
        #region Factory Methods

        /// <summary>
        /// Factory method. Creates a <see cref="PossableSelectionItem"/> object from the given article combination.
        /// </summary>
        /// <returns>A reference to the created <see cref="PossableSelectionItem"/> object.</returns>
        internal static PossableSelectionItem Create(ArticleCombinationItem combination, PrimaryReferenceType colorSizeOwnerType, string articleTextIntern, string articleName)
        {
            // Create leaves Use false, leaves SelectedColorSize, ForceColorId and ForceSizeId
            // unset, and leaves PossibleColorSizes empty.
            PossableSelectionItem returnValue = new PossableSelectionItem();
            // Inside BypassPropertyChecks the fields are filled without authorization or business
            // rule checks and without PropertyChanged events. CopyFrom assigns without this scope,
            // so its assignments do run rules and raise events.
            using (returnValue.BypassPropertyChecks)
            {
                // The combination's PrimaryId becomes ArticleCombinationId, which also keys
                // ControlName.
                returnValue.ArticleCombinationId = combination.PrimaryId;
                returnValue.CombinationType = combination.CombinationType;
                returnValue.CombinationNumber = combination.CombinationNumber;
                returnValue.QuantityDenominator = combination.QuantityDenominator;
                returnValue.QuantityNumerator = combination.QuantityNumerator;
                returnValue.ResultRoundDigits = combination.ResultRoundDigits;
                returnValue.QuantityType = combination.QuantityType;
                returnValue.TargetArticleId = combination.TargetArticleId;
                returnValue.UseColorsFromArticleCombinationId = combination.UseColorsFromArticleCombinationId;
                returnValue.UseSizesFromArticleCombinationId = combination.UseSizesFromArticleCombinationId;
                // The names differ from the parameters: colorSizeOwnerType is stored as
                // ArticleType, and articleTextIntern as ArticleGroupString.
                returnValue.ArticleName = articleName;
                returnValue.ArticleType = colorSizeOwnerType;
                returnValue.ArticleGroupString = articleTextIntern;
            }
            return returnValue;
        }
        #endregion


        /// <summary>
        /// Trigger Method to emulate propertychange from colorsize.
        /// </summary>
        public void SelectedColorSizeChanged()
        {
            // PropertyHasChanged marks the item dirty, reruns the rules for SelectedColorSize and
            // raises PropertyChanged for it, as if a new value had been assigned.
            this.PropertyHasChanged(SelectedColorSizeProperty);
        }
    }


    /// <summary>
    /// This is a collection of PossableSelectionItem objects.
    /// </summary>
    public partial class PossableSelectionItemList
    {
    }
}
