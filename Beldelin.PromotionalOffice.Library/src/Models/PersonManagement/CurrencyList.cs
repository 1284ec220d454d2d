/*
 * An editable list of Currency children. GetList loads every Currency row, and each row is turned
 * into a child through Currency.Fetch. New items added through AddNew are created as children by
 * the data portal. GetById does a linear lookup by id. Saving runs inside one TransactionScope,
 * and every item in the list is sent to the data portal with a shared connection manager, so the
 * child updates succeed or fail together.
 */
using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library;


namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    public class CurrencyList : DisposableBusinessListBase<CurrencyList, Currency>
    {
        #region Custom Create Method
        /// <summary>
        /// AddNewCore backs the list's AddNew, which data binding uses; CreateChild marks the new
        /// item as a child, and it is added before being returned so that it is already in the
        /// list.
        /// </summary>
        protected override object AddNewCore()
        {
            var item = DataPortal.CreateChild<Currency>();
            Add(item);
            return item;
        }
        #endregion

        #region Factory Methods
        public static CurrencyList GetList()
        {
            return DataPortal.Fetch<CurrencyList>();
        }

        /// <summary>
        /// Scans in list order and returns the first match; if no item has the id, it throws
        /// IndexOutOfRangeException, naming that id.
        /// </summary>
        public Currency GetById(long currencyId)
        {
            foreach (var t in this)
            {
                if (t.CurrencyId == currencyId)
                    return t;
            }
            throw new IndexOutOfRangeException(string.Format("Currency with id {0} not found",currencyId));
        }

        protected void DataPortal_Fetch()
        {
            const string storedProcedureName = @"
SELECT 
	[Currency].[CurrencyId] ,
	[Currency].[Name] ,
	[Currency].[DialogSign] ,
	[Currency].[PrintingSign] ,
	[Currency].[ExportSign] ,
	[Currency].[LastChangedDate] ,
	[Currency].[LastChangedUserId] ,
	[Currency].[BuyingFactor] ,
	[Currency].[SellingFactor] ,
	[Currency].[TIMESTAMP] 
FROM 
	[Currency]";

            using (var ctx = DataLayer.Database.GetConnectionManager())
            using (var cmd = ctx.CreateCommand())
            {
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.CommandText = storedProcedureName;


                using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                {
                    // Each row is handed to Currency.Fetch while the reader is on it, and the
                    // reader stays owned by this method.
                    while (dr.Read())
                    {
                        Add(Currency.Fetch(dr));
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// The TransactionScope attribute makes the data portal wrap the whole method in one
        /// transaction, so any failing child rolls back every change.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Update()
        {
            using (var ctx = DataLayer.Database.GetConnectionManager())
            {
                foreach (var item in this)
                {
                    // UpdateChild calls the child's insert, update or delete-self method, chosen
                    // by its state, and passes ctx so that all children share the connection.
                    DataPortal.UpdateChild(item, ctx);
                }
            }
        }
    }
}
