/*
 * Links one product group id to an external product group key, as a child saved by its
 * ProductGroupMapping parent. It is loaded from a reader through Load and Child_Fetch, or created
 * empty through CreateNew. Insert and update each open their own connection manager and run a
 * typed command that carries the parent's map id. DbProductGroupId keeps the product group id as
 * last stored, so an update can send both the stored id and the current one; after each save the
 * two are equal again.
 */
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.SqlCommands;
using System;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement {
    /// <summary>
    /// This class represents one of the possibly many mappings: a product group mapped to an external product
    /// group key.
    /// </summary>
    [Serializable]
    public class ProductGroupMapEntry : Csla.BusinessBase<ProductGroupMapEntry> {
        public static Csla.PropertyInfo<long> ProductGroupIdProperty = RegisterProperty<long>(p => p.ProductGroupId);
        public long ProductGroupId {
            get { return GetProperty(ProductGroupIdProperty); }
            set { SetProperty(ProductGroupIdProperty, value); }
        }

        /// <summary>
        /// The setter is private, so only loading and saving change the stored id.
        /// </summary>
        public static Csla.PropertyInfo<long> DbProductGroupIdProperty = RegisterProperty<long>(p => p.DbProductGroupId);
        public long DbProductGroupId {
            get { return GetProperty(DbProductGroupIdProperty); }
            private set { SetProperty(DbProductGroupIdProperty, value); }
        }

        public static Csla.PropertyInfo<String> ExternalProductGroupProperty = RegisterProperty<String>(p => p.ExternalProductGroup);
        public String ExternalProductGroup {
            get { return GetProperty(ExternalProductGroupProperty); }
            set { SetProperty(ExternalProductGroupProperty, value); }
        }

        /// <summary>
        /// Private, so instances come only from CreateNew and Load through the data portal.
        /// </summary>
        private ProductGroupMapEntry() { }

        public static ProductGroupMapEntry CreateNew() {
            return DataPortal.CreateChild<ProductGroupMapEntry>();
        }

        /// <summary>
        /// The external key is the only required value.
        /// </summary>
        protected override void AddBusinessRules() {
            BusinessRules.AddRule(new Csla.Rules.CommonRules.Required(ExternalProductGroupProperty));
        }

        /// <summary>
        /// Columns are read by position: column 0 fills both the current and the stored id, and
        /// column 1 fills the external key.
        /// </summary>
        private void Child_Fetch(SafeDataReader dr) {
            using (BypassPropertyChecks) {
                ProductGroupId = dr.GetInt64(0);
                DbProductGroupId = dr.GetInt64(0);
                ExternalProductGroup = dr.GetString(1);
            }
        }

        /// <summary>
        /// The data portal calls this for an existing, changed entry; the parent supplies the map
        /// id.
        /// </summary>
        private void Child_Update(ProductGroupMapping parent) {
            using (ConnectionManager<Devart.Data.SqlServer.SqlConnection> cm = Database.GetConnectionManager()) {
                using (var cmd = cm.CreateCommand<ProductGroupMappingItemUpdateCommand>()) {
                    cmd.ProductGroupMappingId = parent.ProductGroupMapId;
                    cmd.DbProductGroupId = DbProductGroupId;
                    cmd.ProductGroupId = ProductGroupId;
                    cmd.ExternalProductGroup = ExternalProductGroup;
                    cmd.ExecuteNonQuery();
                    // After the command succeeds, the stored id matches the current one, so the
                    // next update sends equal values unless ProductGroupId changes again.
                    DbProductGroupId = ProductGroupId;
                }
            }
        }

        /// <summary>
        /// No stored id is sent, because a new entry has none yet; after the insert it is set to
        /// the current id.
        /// </summary>
        private void Child_Insert(ProductGroupMapping parent) {
            using (ConnectionManager<Devart.Data.SqlServer.SqlConnection> cm = Database.GetConnectionManager()) {
                using (var cmd = cm.CreateCommand<ProductGroupMappingItemInsertCommand>()) {
                    cmd.ProductGroupMappingId = parent.ProductGroupMapId;
                    cmd.ProductGroupId = ProductGroupId;
                    cmd.ExternalProductGroup = ExternalProductGroup;
                    cmd.ExecuteNonQuery();
                    DbProductGroupId = ProductGroupId;
                }
            }
        }

        /// <summary>
        /// Reads a single entry from the reader's current row through the child fetch.
        /// </summary>
        internal static ProductGroupMapEntry Load(SafeDataReader dr) {
            return DataPortal.FetchChild<ProductGroupMapEntry>(dr);
        }
    }
}
