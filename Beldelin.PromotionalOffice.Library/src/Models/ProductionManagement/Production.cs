/*
 * Business object for one production: the article variant to produce, its quantity, the target
 * storage location and area, an optional reservation reason, and the sub-articles it consumes.
 * GetProduction loads it through ProductionFetchCommand, which calls FetchObject and then fills
 * the sub-articles and the area lists. The workflow flags CreateProduction, StartProduction and
 * FinalizeProduction are guarded by CurrentProductionState and kept consistent with one another.
 * ProductionQuantity and StartProduction are pushed down to every sub-article. Validity and
 * dirtiness take the sub-article list into account, and a finished production is never savable.
 */
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Commands.ProductionManagement;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Module.Report;
using NHibernate.Util;
using System;
using System.ComponentModel;

namespace Beldelin.PromotionalOffice.Library.Models.ProductionManagement
{
    [Serializable]
    [ReportType(ReportType.Production)]
    public class Production : DisposableBusinessBase<Production>
    {
        /// <summary>
        /// Shared by all instances. Each call lowers it by one, so new productions get temporary
        /// ids of -1, -2 and so on.
        /// </summary>
        static int _lastNewId;
        internal long primaryId = 0;
        /// <summary>
        /// Read by the three workflow setters. FetchObject assigns it before calling them, so their
        /// guards see the loaded state.
        /// </summary>
        ProductionStateEnum currentProductionState;
        /// <summary>
        /// All three workflow flags start true, so a new production has creation, start and
        /// finalization all selected. FetchObject lowers them for loaded states.
        /// </summary>
        bool createProduction = true;
        bool startProduction = true;
        bool finalizeProduction = true;
        Quantity productionQuantity;
        SmartDate productionCreationDate = new SmartDate(DateTime.Now);
        int storageLocationId = 0;
        int storageAreaId = 0;
        long linkArticleColorSizeId = 0;
        string articleName = string.Empty;
        string articleDescription = string.Empty;
        string articleColorSizeName = string.Empty;
        string storageLocationName = string.Empty;
        /// <summary>
        /// Filled by ProductionFetchCommand with the candidate target areas.
        /// </summary>
        Models.StockManagement.StorageAreaList storageAreaSelectList = Models.StockManagement.StorageAreaList.NewStorageAreaList();
        readonly ProductionSubArticleList productionSubArticles = ProductionSubArticleList.CreateList();
        string productionReasonNumber = string.Empty;
        /// <summary>
        /// A non-zero value means the production serves a reservation. It makes
        /// CalculateProductionMaxQuantity use the reservation-aware maxima and sets
        /// ProduktionForIndent on the loaded sub-articles.
        /// </summary>
        long productionReasonReservationId = 0;
        Quantity productionReasonMaxQuantity;

        /// <summary>
        /// Called from the constructor. FetchObject later overwrites the id with the stored one.
        /// </summary>
        internal void CreateUniqueId()
        {
            _lastNewId--;
            primaryId = _lastNewId;
        }

        /// <summary>
        /// The primary id serves as the object's identity, so unsaved instances are told apart only
        /// by their negative ids.
        /// </summary>
        protected override object GetIdValue()
        {
            return primaryId;
        }

        public long PrimaryId
        {
            get { return primaryId; }
            protected set
            {
                if (primaryId.Equals(value))
                {
                    return;
                }
                primaryId = value;
            }
        }

        public string ArticleName
        {
            get { return articleName; }
            internal set
            {
                // A null value is stored as an empty string, so the Equals call on the field
                // always has a string to compare.
                if (value == null)
                {
                    value = string.Empty;
                }
                if (articleName.Equals(value))
                {
                    return;
                }
                articleName = value;
            }
        }

        public string ArticleDescription
        {
            get { return articleDescription; }
            internal set
            {
                if (value == null)
                {
                    value = string.Empty;
                }
                if (articleDescription.Equals(value))
                {
                    return;
                }
                articleDescription = value;
            }
        }

        public ProductionStateEnum CurrentProductionState
        {
            get { return currentProductionState; }
            internal set
            {
                if (currentProductionState.Equals(value))
                {
                    return;
                }
                currentProductionState = value;
            }
        }

        public string ArticleColorSizeName
        {
            get { return articleColorSizeName; }
            set
            {
                if (articleColorSizeName.Equals(value))
                {
                    return;
                }
                articleColorSizeName = value;
            }
        }

        public bool CreateProduction
        {
            get { return createProduction; }
            set
            {
                if (createProduction.Equals(value))
                {
                    return;
                }
                // Only an unsaved production, or one in a state not listed here, can change this
                // flag. From the created state on, it is fixed.
                switch (CurrentProductionState)
                {
                    case ProductionStateEnum.ProductionCreated:
                    case ProductionStateEnum.ProductionRunning:
                    case ProductionStateEnum.ProductionFinished:
                        // do nothing
                        break;
                    case ProductionStateEnum.ProductionUnsaved:
                    default:
                        createProduction = value;
                        break;
                }
            }
        }
        public bool StartProduction
        {
            get { return startProduction; }
            set
            {
                if (startProduction.Equals(value))
                {
                    return;
                }
                // The start flag can still change while the production is unsaved or created.
                // Turning it off also clears FinalizeProduction, and the new value is copied to
                // every sub-article.
                switch (CurrentProductionState)
                {
                    case ProductionStateEnum.ProductionRunning:
                    case ProductionStateEnum.ProductionFinished:
                        // do nothing
                        break;
                    case ProductionStateEnum.ProductionUnsaved:
                    case ProductionStateEnum.ProductionCreated:
                    default:
                        startProduction = value;
                        if (!value)
                        {
                            FinalizeProduction = false;
                        }
                        foreach (ProductionSubArticleItem item in productionSubArticles)
                        {
                            item.StartProduction = value;
                        }
                        break;
                }
            }
        }

        public bool FinalizeProduction
        {
            get { return finalizeProduction; }
            set
            {
                if (finalizeProduction.Equals(value))
                {
                    return;
                }
                // The finalize flag stays changeable until the production is finished. Turning it
                // on also sets creation and start, but those setters apply their own state guards.
                // In the created state, for example, CreateProduction stays as it is while
                // StartProduction becomes true. The equality checks at the top of each setter stop
                // the cross calls between Start and Finalize from recursing.
                switch (CurrentProductionState)
                {
                    case ProductionStateEnum.ProductionFinished:
                        // do nothing
                        break;
                    case ProductionStateEnum.ProductionUnsaved:
                    case ProductionStateEnum.ProductionRunning:
                    default:
                        finalizeProduction = value;
                        if (value)
                        {
                            CreateProduction = true;
                            StartProduction = true;
                        }
                        break;
                }
            }
        }

        public int StorageLocationId
        {
            get { return storageLocationId; }
            set
            {
                if (storageLocationId.Equals(value))
                {
                    return;
                }
                storageLocationId = value;
            }
        }

        public string StorageLocationName
        {
            get { return storageLocationName; }
            set
            {
                if (value == null)
                {
                    value = string.Empty;
                }
                if (storageLocationName.Equals(value))
                {
                    return;
                }
                storageLocationName = value;
            }
        }

        public Models.StockManagement.StorageAreaList StorageAreaSelectList
        {
            get { return storageAreaSelectList; }
        }

        public int StorageAreaId
        {
            get { return storageAreaId; }
            set
            {
                if (storageAreaId.Equals(value))
                {
                    return;
                }
                storageAreaId = value;
            }
        }

        public ProductionSubArticleList ProductionSubArticles
        {
            get { return this.productionSubArticles; }
        }

        public Quantity ProductionQuantity
        {
            get { return productionQuantity; }
            set
            {
                // object.Equals copes with a null current or new quantity. The new value is copied
                // to every sub-article.
                if (object.Equals(productionQuantity, value))
                {
                    return;
                }
                productionQuantity = value;
                foreach (ProductionSubArticleItem item in productionSubArticles)
                {
                    item.ProductionQuantity = value;
                }
            }
        }

        public Quantity ProductionMaxQuantity
        {
            get
            {
                // Recomputed on every read from the current sub-articles.
                return CalculateProductionMaxQuantity();
            }
        }

        public Quantity ProductionReasonMaxQuantity
        {
            get { return productionReasonMaxQuantity; }
            internal set
            {
                if (productionReasonMaxQuantity.Equals(value))
                {
                    return;
                }
                productionReasonMaxQuantity = value;
            }
        }

        public long LinkArticleColorSizeId
        {
            get { return linkArticleColorSizeId; }
            set
            {
                if (linkArticleColorSizeId.Equals(value))
                {
                    return;
                }
                linkArticleColorSizeId = value;
            }
        }
        public override bool IsValid
        {
            // Valid only when both the production and its sub-article list are valid.
            get { return base.IsValid && ProductionSubArticles.IsValid; }
        }

        public override bool IsDirty
        {
            // Also reports dirty when only a sub-article has changed.
            get { return base.IsDirty || ProductionSubArticles.IsDirty; }
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Bindable(true)]
        public override bool IsSavable
        {
            get
            {
                // A finished production is never savable, whatever its changes.
                return base.IsSavable && !(CurrentProductionState == ProductionStateEnum.ProductionFinished);
            }
        }

        public string ProductionReasonNumber
        {
            get { return productionReasonNumber; }
            set
            {
                if (value == null)
                {
                    value = string.Empty;
                }
                if (productionReasonNumber.Equals(value))
                {
                    return;
                }
                productionReasonNumber = value;
            }
        }

        public long ProductionReasonReservationId
        {
            get { return productionReasonReservationId; }
            set
            {
                if (productionReasonReservationId.Equals(value))
                {
                    return;
                }
                productionReasonReservationId = value;
            }
        }

        public DateTime ProductionCreationDate
        {
            get { return productionCreationDate.Date; }
            set
            {
                if (productionCreationDate.Date.Equals(value))
                {
                    return;
                }
                productionCreationDate.Date = value;
            }
        }

        internal Production()
        {
            // Every new instance, including one about to be filled by FetchObject, first receives
            // a temporary negative id.
            CreateUniqueId();
        }

        private void AddCustomRules()
        {
        }

        protected override void AddBusinessRules()
        {
            AddCustomRules();
        }

        public Production Save()
        {
            throw new NotImplementedException("ProductionsCantBeProcessedAnymore");
        }

        /// <summary>
        /// Returns the smallest of the sub-articles' maxima, so the scarcest sub-article limits the
        /// result. The reservation-aware maximum is used when a reservation id is set. For example,
        /// maxima of 40 and 25 give 25. With no sub-articles the result is null.
        /// </summary>
        private Quantity CalculateProductionMaxQuantity()
        {
            Quantity result = null;

            foreach (ProductionSubArticleItem item in productionSubArticles)
            {
                Quantity maxQuantity;
                if (ProductionReasonReservationId != 0)
                {
                    maxQuantity = item.ProductionMaxQuantityWithThisSubArticleReservation;
                }
                else
                {
                    maxQuantity = item.ProductionMaxQuantityWithThisSubArticle;
                }
                // The first sub-article seeds the result. Later ones replace it only with a
                // strictly smaller Amount, so on a tie the earlier sub-article's quantity is kept.
                if (result == null || maxQuantity.Amount < result.Amount)
                {
                    result = maxQuantity;
                }

            }

            return result;
        }

        public static Production GetProduction(long productionId)
        {
            var command = new ProductionFetchCommand(productionId);
            // The data portal returns the executed command, and that instance holds the result, so
            // it replaces the local one.
            command = DataPortal.Execute(command);

            return command.Result;
        }

        internal void FetchObject(SafeDataReader dr)
        {
            // Fields are assigned directly so that the setters' state guards and propagation do
            // not run while loading.
            primaryId = dr.GetInt64(
                TableEnums.ProductionColumns.ProductionId.ToString());
            productionCreationDate = dr.GetSmartDate(
                TableEnums.ProductionColumns.DateCreation.ToString());
            productionQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "Quantity");
            linkArticleColorSizeId = dr.GetInt64(
                TableEnums.ProductionColumns.LinkArticleColorSizeId.ToString());
            currentProductionState = (ProductionStateEnum)dr.GetInt32(
                TableEnums.ProductionColumns.ProductionStateId.ToString());
            articleColorSizeName = dr.GetString(
                TableEnums.ProductionColumns.ArticleColorSizeName.ToString());
            articleDescription = dr.GetString(
                TableEnums.ProductionColumns.ArticleDescription.ToString());
            articleName = dr.GetString(
                TableEnums.ProductionColumns.ArticleName.ToString());
            productionReasonNumber = dr.GetString(
                TableEnums.ProductionColumns.ProductionReasonNumber.ToString());
            productionReasonReservationId = dr.GetInt64(
                TableEnums.ProductionColumns.ProductionReasonReservationId.ToString());
            storageAreaId = dr.GetInt32(
                TableEnums.ProductionColumns.StorageAreaId.ToString());
            storageLocationId = dr.GetInt32(
                TableEnums.ProductionColumns.StorageLocationId.ToString());
            storageLocationName = dr.GetString(
                TableEnums.ProductionColumns.StorageLocationName.ToString());

            // The reason's maximum starts as the loaded production quantity.
            productionReasonMaxQuantity = productionQuantity;

            // The setters run here, after the state is known. A created production gets Finalize
            // and Start turned off, a running one gets only Finalize turned off, and finished or
            // other states keep the initial true values. The sub-article list is still empty at
            // this point, so StartProduction reaches no sub-article.
            switch (CurrentProductionState)
            {
                case ProductionStateEnum.ProductionCreated:
                    FinalizeProduction = false;
                    StartProduction = false;
                    break;
                case ProductionStateEnum.ProductionRunning:
                    FinalizeProduction = false;
                    break;
                default:
                    break;
            }
        }

        public void MarkAsOld()
        {
            // Marks the production and each of its sub-articles as existing, unchanged data.
            this.MarkOld();
            foreach (ProductionSubArticleItem item in productionSubArticles)
            {
                item.MarkAsOld();
            }
        }

        private void OptimiseForTransfer()
        {
            this.storageAreaSelectList = null;
        }
    }
}
