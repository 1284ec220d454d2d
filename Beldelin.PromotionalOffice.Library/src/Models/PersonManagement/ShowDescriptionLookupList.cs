/*
 * Provides a read-only, Description-sorted list of id, Show and Description entries for one source
 * type, for lookup controls. ShowDescriptionLookupList.GetList fetches through the data portal,
 * and DataPortal_Fetch picks the table's query from the source type. DataPortal_Fetch creates each
 * ShowDescriptionLookupItem through FetchItem and Child_Fetch, which read the row by column
 * position. IsReadOnly is lifted only while the rows are added. Items are found by key or by Show
 * with linear scans.
 */
#pragma warning disable 1591

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    using System;
    using System.Data;
    using Csla;
    using Csla.Serialization;
    using Beldelin.PromotionalOffice.DataLayer;
    using Beldelin.PromotionalOffice.Library.Interfaces;
    using Beldelin.PromotionalOffice.Library.Models.Views;

    /// <summary>
    /// Implements IAssignEditLookUpControlData, so its Id is what
    /// ShowDescriptionAssignedList.SyncList compares against assigned ids.
    /// </summary>
    [Serializable]
    public class ShowDescriptionLookupItem :
        DisposableReadOnlyBase<ShowDescriptionLookupItem>,
        IAssignEditLookUpControlData
    {
        private ShowDescriptionSourceEnum sourceType;

        #region Business Methods

        public long Id
        {
            get { return GetProperty(KeyProperty); }
        }

        public string Show
        {
            get { return GetProperty(ShowProperty); }
        }

        public string Description
        {
            get { return GetProperty(DescriptionProperty); }
        }

        #endregion Business Methods

        #region Data Access

        /// <summary>
        /// The registered properties are the only state that the getters above read. Child_Fetch
        /// fills them through LoadProperty.
        /// </summary>
        private static readonly PropertyInfo<long> KeyProperty = RegisterProperty<long>(p => p.Id);
        private static readonly PropertyInfo<string> ShowProperty = RegisterProperty<string>(p => p.Show);
        private static readonly PropertyInfo<string> DescriptionProperty = RegisterProperty<string>(p => p.Description);

        /// <summary>
        /// DataPortal.FetchChild calls Child_Fetch below with the same reader and type.
        /// </summary>
        internal static ShowDescriptionLookupItem FetchItem(global::Csla.Data.SafeDataReader reader, ShowDescriptionSourceEnum itemType)
        {
            return DataPortal.FetchChild<ShowDescriptionLookupItem>(reader, itemType);
        }

        /// <summary>
        /// Reads by column position, so each query must return the id as column 0, Show as column 1
        /// and Description as column 2. GetInt64 needs the id column to be a 64-bit integer, and
        /// Csla's SafeDataReader returns an empty string for a null Show or Description.
        /// </summary>
        private void Child_Fetch(global::Csla.Data.SafeDataReader reader, ShowDescriptionSourceEnum itemType)
        {
            this.sourceType = itemType;
            LoadProperty(KeyProperty, reader.GetInt64(0));
            LoadProperty(ShowProperty, reader.GetString(1));
            LoadProperty(DescriptionProperty, reader.GetString(2));
        }

        #endregion Data Access
    }

    [Serializable]
    public class ShowDescriptionLookupList : DisposableReadOnlyListBase<ShowDescriptionLookupList, ShowDescriptionLookupItem>
    {
        #region Business Methods

        private ShowDescriptionSourceEnum _sourceType;

        #endregion Business Methods

        #region Data Access

        protected void DataPortal_Fetch(ShowDescriptionSourceEnum sourceType)
        {
            // Must be set before SetCommandTextFetchList, which switches on it.
            _sourceType = sourceType;

            using (var ctx = Beldelin.PromotionalOffice.DataLayer.Database.GetConnectionManager())
            {
                using (var cmd = ctx.Connection.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    this.SetCommandTextFetchList(cmd);
                    using (var reader = cmd.ExecuteSafeReader())
                    {
                        // A read-only list would refuse Add, so adding is allowed only while the
                        // rows load. The flag is set back once the reader is disposed.
                        this.IsReadOnly = false;
                        while (reader.Read())
                        {
                            this.Add(ShowDescriptionLookupItem.FetchItem(reader, _sourceType));
                        }
                    }
                    this.IsReadOnly = true;
                }
            }
        }

        public static ShowDescriptionLookupList GetList(ShowDescriptionSourceEnum sourceType)
        {
            try
            {
                return DataPortal.Fetch<ShowDescriptionLookupList>(sourceType);
            }
            catch (DataPortalException ex)
            {
                // The DataPortalException is unwrapped so that callers receive the business
                // exception.
                throw ex.BusinessException;
            }
        }

        /// <summary>
        /// Returns the first item with this Id, or null if there is none.
        /// </summary>
        public ShowDescriptionLookupItem GetItemByKey(long key)
        {
            foreach (ShowDescriptionLookupItem item in this)
            {
                if (item.Id == key)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first exact, case-sensitive Show match, or null. Items are in Description
        /// order, so the first such item in that order wins.
        /// </summary>
        public ShowDescriptionLookupItem GetItemByShow(string show)
        {
            foreach (ShowDescriptionLookupItem item in this)
            {
                if (item.Show == show)
                {
                    return item;
                }
            }
            return null;
        }

        #region DataFetching Methodcontainer

        /// <summary>
        /// Unlike the editable list's queries, these omit TIMESTAMP and sort by Description. The
        /// column order matches Child_Fetch. None and any unlisted value throw.
        /// </summary>
        private void SetCommandTextFetchList(global::Devart.Data.SqlServer.SqlCommand command)
        {
            switch (this._sourceType)
            {
                case ShowDescriptionSourceEnum.None:
                    throw new InvalidOperationException("SourceNotSet");
                case ShowDescriptionSourceEnum.CustomerSelectableInfo:
                    command.CommandText = @"
SELECT 
	[CustomerSelectableInfoId],
	[Show],
	[Description]
FROM 
	[CustomerSelectableInfo]
ORDER BY
	[Description]";
                    break;
                case ShowDescriptionSourceEnum.SecondaryMailingSign:
                    command.CommandText = @"
SELECT 
	[SecondaryMailingSignId],
	[Show],
	[Description]
FROM 
	[SecondaryMailingSign]
ORDER BY
	[Description]";
                    break;
                case ShowDescriptionSourceEnum.SecondaryCustomerSign:
                    command.CommandText = @"
SELECT 
	[SecondaryCustomerSignId],
	[Show],
	[Description]
FROM 
	[SecondaryCustomerSign]
ORDER BY
	[Description]";
                    break;
                case ShowDescriptionSourceEnum.AdditionalMailingSign:
                    command.CommandText = @"
SELECT 
	[AdditionalMailingSignId],
	[Show],
	[Description]
FROM 
	[AdditionalMailingSign]
ORDER BY
	[Description]";
                    break;
                case ShowDescriptionSourceEnum.PriceGroupSign:
                    command.CommandText = @"
SELECT 
	[PriceGroupSignId],
	[Show],
	[Description]
FROM 
	[PriceGroupSign]
ORDER BY
	[Description]";
                    break;
                case ShowDescriptionSourceEnum.RejectionReason:
                    command.CommandText = @"
SELECT 
	[RejectionReasonId],
	[Show],
	[Description]
FROM 
	[RejectionReason]
ORDER BY
	[Description]";
                    break;
                case ShowDescriptionSourceEnum.Branch:
                    command.CommandText = @"
SELECT 
	[BranchId],
	[Show],
	[Description]
FROM 
	[Branch]
ORDER BY
	[Description]";
                    break;
                case ShowDescriptionSourceEnum.CustomerSign:
                    command.CommandText = @"
SELECT 
	[CustomerSignId],
	[Show],
	[Description]
FROM 
	[CustomerSign]
ORDER BY
	[Description]";
                    break;
                case ShowDescriptionSourceEnum.SupplierSign:
                    command.CommandText = @"
SELECT 
	[SupplierSignId],
	[Show],
	[Description]
FROM 
	[SupplierSign]
ORDER BY
	[Description]";
                    break;
                default:
                    throw new NotImplementedException("UnknownSourceType:" + this._sourceType.ToString());
            }
        }

        #endregion DataFetching Methodcontainer

        #endregion Data Access
    }
}
