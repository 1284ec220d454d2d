using Csla;
using System;
using System.Linq;
using Beldelin.PromotionalOffice.DataLayer;
using System.Data;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.Models
{
    /// <summary>
    /// A list of the company news postings from the database, either all or only the shown ones
    /// </summary>
    [Serializable]
    public class CompanyNewsCollection : DisposableBusinessListBase<CompanyNewsCollection, CompanyNewsItem>
    {

        #region Create
        protected override object AddNewCore()
        {
            var item = CompanyNewsItem.CreateNew();
            Add(item);
            return item;
        }
        #endregion

        #region Load
        protected void DataPortal_Fetch(bool fetchFullList)
        {
            using (var cm = Database.GetConnectionManager())
            {
                using (SqlCommand cmd = cm.Connection.CreateCommand())
                {
#if DEBUG
                    SQLLogger.LogInfo(cmd);
#endif
                    cmd.CommandType = CommandType.Text;

                    cmd.CommandText = @"
SELECT
    [CompanyNews].[CompanyNewsId] ,
    [CompanyNews].[InsertTime] ,
    [CompanyNews].[NewsText] ,
    [CompanyNews].[ShowNews] 
FROM
    [CompanyNews]";
                    if (fetchFullList == false)
                        cmd.CommandText += "WHERE [CompanyNews].[ShowNews] = 1";
                    var reader = cmd.ExecuteSafeReader();
                    while (reader.Read())
                        this.Add(CompanyNewsItem.GetItem(reader));
                }
            }
        }
        #endregion
        #region Save

        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Update()
        {
            RaiseListChangedEvents = false;
            using (var cm = Database.GetConnectionManager())
            {
                this.Child_Update();
            }
            RaiseListChangedEvents = true;
        }
        #endregion
   
        #region Factory Methods

        public static new CompanyNewsCollection GetList(bool fetchFullList)
        {
            try
            {
                return DataPortal.Fetch<CompanyNewsCollection>(fetchFullList);
            }
            catch (DataPortalException ex)
            {
                throw ex.BusinessException;
            }
        }

        public static void GetListAsync(bool fetchFullList, EventHandler<DataPortalResult<CompanyNewsCollection>> fetchCompleteEventHandler)
        {
            DataPortal.BeginFetch<CompanyNewsCollection>(fetchFullList, fetchCompleteEventHandler);
        }

        #endregion
    }
}
