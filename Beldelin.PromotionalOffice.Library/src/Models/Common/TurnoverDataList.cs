using System;
using Csla;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.Common.Queries;
using Csla.Data;

namespace Beldelin.PromotionalOffice.Library.Models.Common
{
    [Serializable]
    public class TurnoverDataList : ReadOnlyListBase<TurnoverDataList, TurnoverDataItem>
    {
        #region Load
        protected void DataPortal_Fetch(TurnoverDataListGetListByDateParameter parameter)
        {
            IsReadOnly = false;
            using (ConnectionManager<Devart.Data.SqlServer.SqlConnection> cm = Database.GetConnectionManager())
            {
                using (var cmd = cm.Connection.CreateCommand())
                {
#if DEBUG
                    SQLLogger.LogInfo(cmd);
#endif
                    SQLTurnoverData.GetListByDate.PrepareSqlCommand(cmd);
                    cmd.Parameters.AddWithValue("startDate", parameter.StartDate.DBValue);
                    cmd.Parameters.AddWithValue("endDate", parameter.EndDate.DBValue);

                    SafeDataReader reader = cmd.ExecuteSafeReader();

                    while (reader.Read())
                    {
                        this.Add(TurnoverDataItem.FetchItem(reader));
                    }
                }
            }
            IsReadOnly = true;
        }

        protected void DataPortal_Fetch(TurnoverDataListGetListByCustomerId parameter)
        {
            IsReadOnly = false;
            using (ConnectionManager<Devart.Data.SqlServer.SqlConnection> cm = Database.GetConnectionManager())
            {
                using (var cmd = cm.Connection.CreateCommand())
                {
#if DEBUG
                    SQLLogger.LogInfo(cmd);
#endif
                    SQLTurnoverData.GetListByCustomer.PrepareSqlCommand(cmd);
                    cmd.Parameters.AddWithValue("CustomerId", parameter.CustomerId);

                    SafeDataReader reader = cmd.ExecuteSafeReader();

                    while (reader.Read())
                    {
                        this.Add(TurnoverDataItem.FetchItem(reader));
                    }
                }
            }
            IsReadOnly = true;
        }
        #endregion

        #region Factory Methods
        public static TurnoverDataList GetListByDate(TurnoverDataListGetListByDateParameter parameter)
        {
            try
            {
                return DataPortal.Fetch<TurnoverDataList>(parameter);
            }
            catch (DataPortalException ex)
            {
                throw ex.BusinessException;
            }
        }


        public static TurnoverDataList GetListByDate(TurnoverDataListGetListByCustomerId parameter)
        {
            try
            {
                return DataPortal.Fetch<TurnoverDataList>(parameter);
            }
            catch (DataPortalException ex)
            {
                throw ex.BusinessException;
            }
        }
        #endregion
        [Serializable]
        public class TurnoverDataListGetListByDateParameter
        {
            public PODate StartDate { get; set; }
            public PODate EndDate { get; set; }
        }

        [Serializable]
        public class TurnoverDataListGetListByCustomerId
        {
            public long CustomerId { get; set; }
        }
    }
}
