/*
 * Loads, filters and saves a list of betterment positions. As a root list, it is fetched through
 * the data portal with the position list stored procedure and saved on its own connection. As a
 * child list, it is read from a given reader and saved on the parent's connection. Both save paths
 * delete removed items first and then insert or update each remaining item by its IsNew state.
 * Callers can narrow the list by ID range, active flag, or restriction links, and can push a
 * display language to every item.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Csla;
using Beldelin.PromotionalOffice.DataLayer;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Common;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Library.Models.TenderManagement.Queries;

namespace Beldelin.PromotionalOffice.Library.Models.TenderManagement
{
    [Serializable]
    public class BettermentPositionList : DisposableBusinessListBase<BettermentPositionList, BettermentPosition>
    {
        protected override object AddNewCore()
        {
            var result = BettermentPosition.NewBettermentPosition();
            Add(result);
            return result;
        }

        public BettermentPositionList() { }

        internal static BettermentPositionList GetBettermentPositionList(SafeDataReader dr, LanguageList languagesList)
        {
            return new BettermentPositionList(dr, languagesList);
        }
        private BettermentPositionList(SafeDataReader dr, LanguageList languagesList)
        {
            // Marking the list as a child makes it save through a parent's Update(cn) call rather
            // than its own data portal update.
            MarkAsChild();
            Fetch(dr);
        }

        /// <summary>
        /// Reached through DataPortal.Fetch in GetList. It runs the GetList stored procedure and
        /// fills the list from the reader, with connection, command and reader each disposed by
        /// their using blocks.
        /// </summary>
        protected void DataPortal_Fetch()
        {
            using (var con = Database.GetConnectionManager())
            {
                using (var cm = con.CreateCommand())
                {
                    SQLBettermentPosition.GetList.PrepareSqlCommand(cm);

                    using (var dr = new SafeDataReader(cm.ExecuteReader()))
                    {
                        Fetch(dr);
                    }

                }
            }
        }

        #region DataAccess -- Devart

        /// <summary>
        /// The root save opens its own connection and hands the raw connection to each item. It
        /// uses the same delete-then-insert-or-update order as Update(cn).
        /// </summary>
        protected override void DataPortal_Update()
        {
            RaiseListChangedEvents = false;

            using (var cn = Database.GetConnectionManager())
            {
                foreach (BettermentPosition item in DeletedList)
                    item.DeleteSelf(cn.Connection);

                DeletedList.Clear();

                foreach (var item in this)
                {
                    if (item.IsNew)
                        item.Insert(cn.Connection);
                    else
                        item.Update(cn.Connection);
                }
            }

            RaiseListChangedEvents = true;
        }
      
        #endregion

        #region --DataContractSSODA--

        private void Fetch(SafeDataReader dr)
        {
            RaiseListChangedEvents = false;
            while (dr.Read())
            {
               Add(BettermentPosition.GetBettermentPosition(dr));
            }
            RaiseListChangedEvents = true;
        }
        #endregion

        #region fetch factory

        /// <summary>
        /// The same as the two-flag overload with showOnlyActiv set to false.
        /// </summary>
        public static BettermentPositionList GetList(bool showNoPositions)
        {
            BettermentPositionList result = DataPortal.Fetch<BettermentPositionList>();

            result = FilterList(result, showNoPositions, false);

            return result;
        }

        public static BettermentPositionList GetList(bool showNoPositions, bool showOnlyActiv)
        {
            BettermentPositionList result = DataPortal.Fetch<BettermentPositionList>();

            result = FilterList(result, showNoPositions, showOnlyActiv);

            return result;
        }

        private static BettermentPositionList FilterList(BettermentPositionList result, bool showNoPositions, bool showOnlyActiv)
        {
            // With all positions wanted and no active filter, the fetched instance is returned
            // unchanged, with no copy made.
            if (showNoPositions && ! showOnlyActiv)
            {
                return result;
            }

            BettermentPositionList tempResult = new BettermentPositionList();
            tempResult.RaiseListChangedEvents = false;
            foreach (var item in result)
            {
                // An ID of 9000000 or more passes only when showNoPositions is true. For example,
                // with showNoPositions false, ID 9000001 is dropped and ID 42 is kept. With
                // showOnlyActiv true, ID 42 is then also dropped if it is inactive.
                if (showNoPositions || item.BettermentPositionId < 9000000)
                {
                    if (!showOnlyActiv || item.IsActive)
                    {
                        tempResult.Add(item);
                    }
                }
            }

            tempResult.RaiseListChangedEvents = true;

            return tempResult;
        }
        #endregion

        #region mis

        public bool Contains(long BettermentPositionId)
        {
            foreach (BettermentPosition item in this)
            {
                if (item.BettermentPositionId == BettermentPositionId)
                    return true;
            }
            return false;
        }

        public BettermentPosition GetItem(long BettermentPositionId)
        {
            // If no ID matches, the caller gets a new, unsaved position instead of null. The first
            // match ends the search.
            BettermentPosition returnvalue = BettermentPosition.NewBettermentPosition();

            foreach (BettermentPosition item in this)
            {
                if (item.BettermentPositionId == BettermentPositionId)
                {
                    returnvalue = item;
                    break;
                }
            }

            return returnvalue;

        }

        /// <summary>
        /// The child save path runs on the caller's connection.
        /// </summary>
        internal void Update(SqlConnection cn)
        {
            RaiseListChangedEvents = false;

            foreach (BettermentPosition item in DeletedList)
                item.DeleteSelf(cn);

            DeletedList.Clear();

            foreach (var item in this)
            {
                if (item.IsNew)
                    item.Insert(cn);
                else
                    item.Update(cn);
            }
            RaiseListChangedEvents = true;
        }

        #endregion

        public Language ShowLanguage
        {
            get
            {
                return showLanguage;
            }
            set
            {
                // Only the items present when the setter runs receive the language. Items added
                // later keep whatever language they had.
                showLanguage = value;

                foreach (BettermentPosition item in this)
                    item.ShowLanguage = showLanguage;
            }
        }

        private Language showLanguage;

        public BettermentPositionList GetFilteredList(LinkForPositionRestrictionList positionRestrictionList, long bettermentLacsId)
        {
            // An empty restriction list leaves this list unfiltered and returns this same
            // instance.
            if (positionRestrictionList.Count == 0)
                return this;

            var filteredList = new BettermentPositionList();
            // Results follow the order of the restriction list, so a position linked twice for the
            // same LacsId appears twice.
            foreach (var item in positionRestrictionList)
            {
                if (item.LacsId == bettermentLacsId)
                {
                    // GetItem never returns null, so a restriction that points to a missing
                    // position is skipped.
                    if (Contains(item.PositionId))
                        filteredList.Add(GetItem(item.PositionId));
                }
            }

            // If no restriction matched bettermentLacsId, the full list is returned instead of an
            // empty one.
            if(filteredList.Count == 0)
            {
                return this;
            }
            else
            {
                return filteredList;
            }
        }
    }
}
