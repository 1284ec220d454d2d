namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Data.SqlClient;
    using System.Transactions;
    using Common;
    using Beldelin.PromotionalOffice.Common;
    using Beldelin.PromotionalOffice.Common.Security;
    using Csla;
    using Csla.Data;
    using DataLayer;
    using Helpers;
    using Properties;
    using Beldelin.PromotionalOffice.Library.Models.Criterias;
    using Beldelin.PromotionalOffice.Library.TableEnums;

    /// <summary>
    /// Read-only record of one stock movement; every field is set once from a data reader and there
    /// are no setters.
    /// </summary>
    [Serializable]
    public class StockRotation : ReadOnlyBase<StockRotation>
    {
        #region Members

        private long _stockRotationId;
        private int _storageLocationId;
        private int _storageAreaId;
        private long _linkArticleColorSizeId;
        private int _primaryReferenceTypeId;
        private long _targetId;
        private string _description = string.Empty;
        private Quantity _difference;
        private Quantity _newQuantity;

        #endregion //Members

        #region Business Methods

        /// <summary>
        /// Override GetIdValue.
        /// </summary>
        /// <returns>StockRotationId.</returns>
        protected override object GetIdValue()
        {
            // The movement id is the CSLA identity, so two instances with the same id count as the
            // same object.
            return _stockRotationId;
        }

        /// <summary>
        /// Id
        /// </summary>
        public long StockRotationId
        {
            get { return _stockRotationId; }
        }

        /// <summary>
        /// StoargeLocationId
        /// </summary>
        public int StorageLocationId
        {
            get { return _storageLocationId; }
        }

        /// <summary>
        /// StorageAreaId
        /// </summary>
        public int StorageAreaId
        {
            get { return _storageAreaId; }
        }

        /// <summary>
        /// LinkArticleColorSizeId
        /// </summary>
        public long LinkArticleColorSizeId
        {
            get { return _linkArticleColorSizeId; }
        }

        /// <summary>
        /// PrimaryReferenceTypeIdd
        /// </summary>
        public int PrimaryReferenceTypeId
        {
            get { return _primaryReferenceTypeId; }
        }

        /// <summary>
        /// TargetId
        /// </summary>
        public long TargetId
        {
            get { return _targetId; }
        }


        /// <summary>
        /// Description
        /// </summary>
        public string Description
        {
            get { return _description; }
        }

        /// <summary>
        /// Difference im stockrotation
        /// </summary>
        public Quantity Difference
        {
            get { return _difference; }
        }

        /// <summary>
        /// NewQuantity im stockrotation
        /// </summary>
        public Quantity NewQuantity
        {
            get { return _newQuantity; }
        }
        #endregion

        #region Construction & Data Access

        /// <summary>
        /// Creates a new instance of StockRotation.
        /// </summary>
        private StockRotation()
            : base()
        {
        }

        /// <summary>
        /// Creates a new instance of StockRotation.
        /// </summary>
        /// <param name="dr">Datareader.</param>
        private StockRotation(SafeDataReader dr)
        {
            this.Fetch(dr);
        }

        /// <summary>
        /// GetStockRotation activates creation of new object and mark as child.
        /// </summary>
        /// <param name="dr">Datareader parameter of method.</param>
        /// <returns>StockRotation instance.</returns>
        internal static StockRotation GetStockRotation(SafeDataReader dr)
        {
            // Called once per row by the list while the reader sits on that row; it does not
            // advance the reader.
            return new StockRotation(dr);
        }

        /// <summary>
        /// Get data from database.
        /// </summary>
        /// <param name="dr">Datareader parameter of method.</param>
        private void Fetch(SafeDataReader dr)
        {
            FetchObject(dr);
        }

        /// <summary>
        /// Copy data from database to fields.
        /// </summary>
        /// <param name="dr">Datareader parameter of method.</param>
        private void FetchObject(SafeDataReader dr)
        {
            // Columns are read by name through the column enum, so renaming an enum member must
            // match the result set of the procedure.
            _stockRotationId = dr.GetInt64(StockRotationColumns.StockRotationId.ToString());
            _storageLocationId = dr.GetInt32(StockRotationColumns.StorageLocationId.ToString());
            _storageAreaId = dr.GetInt32(StockRotationColumns.StorageAreaId.ToString());
            _linkArticleColorSizeId = dr.GetInt64(StockRotationColumns.LinkArticleColorSizeId.ToString());
            _primaryReferenceTypeId = dr.GetInt32(StockRotationColumns.PrimaryReferenceTypeId.ToString());
            _targetId = dr.GetInt64(StockRotationColumns.TargetId.ToString());
            // SafeDataReader returns an empty string rather than null for a null description.
            _description = dr.GetString(StockRotationColumns.Description.ToString());

            // Difference and NewQuantity are built by QuantitySqlConverter from named columns, not
            // from the column enum.
            _difference = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "Difference");
            _newQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "NewQuantity");
        }

        #endregion
    }
}
