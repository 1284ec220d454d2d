/*
 * A read-only list of every CalendarGroup, loaded by a single unfiltered query in which each row
 * becomes a child object through CalendarGroup.Fetch.
 */
using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library;


namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    public class CalendarGroupList : ReadOnlyListBase<CalendarGroupList, CalendarGroup>
    {
        #region Factory Methods
        public static CalendarGroupList GetList()
        {
            return DataPortal.Fetch<CalendarGroupList>();
        }
        private void DataPortal_Fetch()
        {
            // IsReadOnly is lifted so that Add works during the load and is set again at the end;
            // list-changed events are muted so that no notice is raised for each row.
            RaiseListChangedEvents = false;
            IsReadOnly = false;

            const string storedProcedureName = @"
SELECT 
	[CalendarGroup].[CalendarGroupId] ,
	[CalendarGroup].[Name] 
FROM 
	[CalendarGroup]";

            using (var ctx = DataLayer.Database.GetConnectionManager())
            using (var cmd = ctx.CreateCommand())
            {
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.CommandText = storedProcedureName;


                using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                {
                    while (dr.Read())
                    { 
                        // Each call reads the reader's current row only; the loop advances it.
                        Add(CalendarGroup.Fetch(dr));
                    }
                }
            }
            IsReadOnly = true;
            RaiseListChangedEvents = true;
        }
        #endregion
    }
}
