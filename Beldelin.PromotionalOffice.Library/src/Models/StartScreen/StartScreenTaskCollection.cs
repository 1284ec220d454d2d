/*
 * Collects the start screen's task entries from three consecutive result sets of one reader and
 * tags each entry with the kind of record it refers to: tender events first, then indent events,
 * then customer events.
 */
using System;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.StatisticManagement;
using Csla;
using Csla.Data;
using Csla.Serialization;
using Devart.Data.SqlServer;


namespace Beldelin.PromotionalOffice.Library.Models.StartScreen
{
    [Serializable()]
    public class StartScreenTaskCollection : Csla.ReadOnlyListBase<StartScreenTaskCollection, StartScreenTaskItem>
    {
        
        /// <summary>
        /// Expects the reader to be positioned on the tender event set. It calls NextResult between
        /// the sets but not after the last one. IsReadOnly is lifted only while items are added, so
        /// the list is read-only again when callers get it.
        /// </summary>
        private void Child_Fetch(SafeDataReader dr)
        {
            IsReadOnly = false;

            while (dr.Read())
            {
                this.Add(StartScreenTaskItem.Fetch(dr, PrimaryReferenceType.TenderUserCustomEvent));
            }
            dr.NextResult();

            while (dr.Read())
            {
                this.Add(StartScreenTaskItem.Fetch(dr, PrimaryReferenceType.IndentUserCustomEvent));
            }
            dr.NextResult();

            while (dr.Read())
            {
                this.Add(StartScreenTaskItem.Fetch(dr, PrimaryReferenceType.CustomerUserEvent));
            }
            
            IsReadOnly = true;
        }

        /// <summary>
        /// FetchChild routes the reader to Child_Fetch.
        /// </summary>
        public static StartScreenTaskCollection GetList(SafeDataReader dr)
        {
            return Csla.DataPortal.FetchChild<StartScreenTaskCollection>(dr);
        }

        /// <summary>
        /// Empty list that StartScreenStatistikObject uses before any fetch.
        /// </summary>
        public static StartScreenTaskCollection Create()
        {
            return Csla.DataPortal.CreateChild<StartScreenTaskCollection>();
        }
    }
}
