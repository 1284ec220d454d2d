/*
 * Represents one read-only row of the mapping summary list, holding the mapping's id and name from
 * the first two reader columns. It also reaches the full mapping when asked: ProductGroup passes
 * the stored id to the mapping's static Load, and Delete passes it to the mapping's static Delete.
 */
using System;
using Csla;
using Csla.Data;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable]
    public class ProductGroupMapListItem : ReadOnlyBase<ProductGroupMapListItem>
    {
        public static readonly PropertyInfo<int> ProductGroupMappingIdProperty =
            RegisterProperty<int>(p => p.ProductGroupMappingId);

        public static readonly PropertyInfo<string> NameProperty = RegisterProperty<string>
            (p => p.Name);

        private ProductGroupMapListItem()
        {
            
        }


        #region Properties

        public int ProductGroupMappingId
        {
            get { return GetProperty(ProductGroupMappingIdProperty); }
            private set { LoadProperty(ProductGroupMappingIdProperty,value); }
        }

        public string Name
        {
            get { return GetProperty(NameProperty); }
            private set { LoadProperty(NameProperty,value); }
        }

        /// <summary>
        /// The result is not cached, so each read runs a new fetch and costs one database round
        /// trip per call.
        /// </summary>
        public ProductGroupMapping ProductGroup
        {
            get
            {
                return ProductGroupMapping.Load(ProductGroupMappingId);
            }
        }

        #endregion

        #region Factory Methods

        private void Child_Fetch(SafeDataReader reader)
        {
            // The column order must match the select-list command, with column 0 as the id and
            // column 1 as the name.
            ProductGroupMappingId = reader.GetInt32(0);
            Name = reader.GetString(1);
        }

        internal static ProductGroupMapListItem Load(SafeDataReader dataReader)
        {
            return DataPortal.FetchChild<ProductGroupMapListItem>(dataReader);
        }

        #endregion

        #region delete method

        /// <summary>
        /// Deletes the database row by id, but this item stays in any list that already holds it.
        /// </summary>
        public void Delete()
        {
            ProductGroupMapping.Delete(ProductGroupMappingId);
        }

        #endregion
    }
}
