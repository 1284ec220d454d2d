/*
 * Loads every PackagePredefinedData row, each a name plus height, length, wide and weight, into an
 * editable root list. GetList fetches it through the data portal. Saving the list runs
 * DataPortal_Update, which writes changed children inside a TransactionScope. GetItemByName and
 * GetItem scan the loaded items to find a preset by name or by exact dimensions.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Csla;
using Csla.Core;
using Csla.Data;
using Newtonsoft.Json;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.XmlSchemas;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    /// <summary>
    /// List of predefined package data (name and dimensions).
    /// </summary>
    [Serializable]
    public class PackagePredefinedDataCollection : DisposableBusinessListBase<PackagePredefinedDataCollection, PackagePredefinedDataItem>
    {
        /// <summary>
        /// Called by data binding's AddNew: the new item from CreateNew is added to the list and
        /// returned so the bound control can edit it.
        /// </summary>
        protected override object AddNewCore()
        {
            var item = PackagePredefinedDataItem.CreateNew();
            Add(item);
            return item;
        }

        protected void DataPortal_Fetch()
        {
            using (var ctx = DataLayer.Database.GetConnectionManager())
            {
                using (var cmd = ctx.Connection.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    // There is no WHERE or ORDER BY, so every row is loaded in the order the
                    // database returns it. Length comes before Wide here, and FetchItem must read
                    // columns in this same order.
                    cmd.CommandText = @"
SELECT 
    [PackagePredefinedData].[PackagePredefinedDataId] ,
    [PackagePredefinedData].[Name] ,
    [PackagePredefinedData].[Height] ,
    [PackagePredefinedData].[Length] ,
    [PackagePredefinedData].[Wide] ,
    [PackagePredefinedData].[Weight] 
FROM 
    [PackagePredefinedData]";
                    using (var dr = cmd.ExecuteSafeReader())
                    {
                        while (dr.Read())
                        {
                            Add(PackagePredefinedDataItem.FetchItem(dr));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// TransactionScope wraps the whole child save in one transaction. ListChanged events are
        /// switched off while the children are saved, so bound controls do not refresh once per
        /// item, and they are switched back on afterwards.
        /// </summary>
        [Csla.Transactional(Csla.TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Update()
        {
            RaiseListChangedEvents = false;

            using (DataLayer.Database.GetConnectionManager())
            {
                Child_Update();
            }
            RaiseListChangedEvents = true;
        }

        public static PackagePredefinedDataCollection GetList()
        {
            return Csla.DataPortal.Fetch<PackagePredefinedDataCollection>();
        }

        /// <summary>
        /// A linear scan that returns the first item whose Name equals name under case-sensitive
        /// string ==. It returns null if nothing matches or the list is empty.
        /// </summary>
        public PackagePredefinedDataItem GetItemByName(string name)
        {

            foreach (var item in this)
            {
                if (item.Name == name)
                    return item;
            }

            return null;

        }

        /// <summary>
        /// All four values must match exactly. The first match in list order is returned, so with
        /// duplicate sizes the earlier row wins. If nothing matches, it returns null.
        /// </summary>
        public PackagePredefinedDataItem GetItem(int height, int wide, int length, int weight)
        {

            foreach (var item in this)
            {
                if (item.Height == height
                && item.Wide == wide
                && item.Length == length
                && item.Weight == weight)
                    return item;
            }

            return null;

        }
    }
}
