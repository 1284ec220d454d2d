/*
 * Business object for one link between a production sub-article and a storage area, carrying a
 * quantity and a finished flag. FetchObject fills every field straight from a reader row.
 * ProductionFetchCommand then adds the item to its sub-article's link list and uses StorageAreaId
 * and Quantity to adjust that sub-article's areas.
 */
using Csla;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Module.Report;
using System;

namespace Beldelin.PromotionalOffice.Library.Models.ProductionManagement
{
    [Serializable]
    public class LinkProduktionSubArticleStorageAreaItem : DisposableBusinessBase<LinkProduktionSubArticleStorageAreaItem>
    {
        /// <summary>
        /// Shared by all instances of this class. Each CreateUniqueId call lowers it by one, so new
        /// items get -1, -2 and so on until FetchObject replaces the value with the stored id.
        /// </summary>
        static int _lastNewId;
        internal long primaryId = 0;
        long productionSubArticleId = 0;
        int storageLocationId = 0;
        int storageAreaId = 0;
        Beldelin.PromotionalOffice.Common.Quantity quantity;
        bool isFinished;

        internal void CreateUniqueId()
        {
            _lastNewId--;
            primaryId = _lastNewId;
        }

        /// <summary>
        /// The primary id serves as the object's identity. If CreateUniqueId was never called and
        /// nothing was fetched, it stays 0.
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

        internal long ProductionSubArticleId
        {
            get { return productionSubArticleId; }
            // Like the other setters in this class, it stores the new value only when it differs,
            // with no other side effects.
            set
            {
                if (productionSubArticleId.Equals(value))
                {
                    return;
                }
                productionSubArticleId = value;
            }
        }

        internal int StorageLocationId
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

        internal int StorageAreaId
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

        internal Beldelin.PromotionalOffice.Common.Quantity Quantity
        {
            get { return quantity; }
            set
            {
                if (quantity.Equals(value))
                {
                    return;
                }
                quantity = value;
            }
        }

        internal bool IsFinished
        {
            get { return isFinished; }
            set
            {
                if (isFinished.Equals(value))
                {
                    return;
                }
                isFinished = value;
            }
        }

        /// <summary>
        /// Columns are looked up by the names of the TableEnums members, and the quantity is built
        /// by QuantitySqlConverter from the reader under the name Quantity. Fields are assigned
        /// directly, bypassing the setters.
        /// </summary>
        internal void FetchObject(Csla.Data.SafeDataReader dr)
        {
            primaryId = dr.GetInt64(TableEnums.LinkProductionSubArticleStorageAreaColumns.LinkProductionSubArticleStorageAreaId.ToString());
            productionSubArticleId = dr.GetInt64(TableEnums.LinkProductionSubArticleStorageAreaColumns.ProductionSubArticleId.ToString());
            isFinished = dr.GetBoolean(TableEnums.LinkProductionSubArticleStorageAreaColumns.IsFinished.ToString());
            quantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "Quantity");
            storageAreaId = dr.GetInt32(TableEnums.LinkProductionSubArticleStorageAreaColumns.StorageAreaId.ToString());
            storageLocationId = dr.GetInt32(TableEnums.LinkProductionSubArticleStorageAreaColumns.StorageLocationId.ToString());
        }
    }
}
