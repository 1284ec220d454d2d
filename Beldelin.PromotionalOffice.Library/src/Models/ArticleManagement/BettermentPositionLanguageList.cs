/*
 * Holds the language entries of one betterment position as a CSLA child list. It is loaded row by
 * row from a reader and saved inside the owning position's connection, with deletions first and
 * then an insert or update for each remaining item. Lookups walk the list linearly, and they
 * compare either the requested language itself or a base language derived from its culture.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Csla;
using Beldelin.PromotionalOffice.DataLayer;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.TenderManagement;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable]
    public class BettermentPositionLanguageList : DisposableBusinessListBase<BettermentPositionLanguageList, BettermentPositionLanguage>
    {
        #region Factory Methods

        /// <summary>
        /// Adds a new item to the list.
        /// </summary>
        protected override object AddNewCore()
        {
            // The list's add-new path creates the item through the item's own factory so it starts
            // out as a new child, and adds it before returning it.
            var result = BettermentPositionLanguage.NewBettermentPositionLanguage();
            Add(result);
            return result;
        }

        internal static BettermentPositionLanguageList NewBettermentPositionLanguageList()
        {
            return DataPortal.CreateChild<BettermentPositionLanguageList>();
        }

        internal static BettermentPositionLanguageList GetBettermentPositionLanguageList(SafeDataReader dr)
        {
            return DataPortal.FetchChild<BettermentPositionLanguageList>(dr);
        }

        private BettermentPositionLanguageList()
        {
            /* Use factory methods and do not use direct creation. */
        }

        #endregion

        #region Data Access

        private void Child_Fetch(SafeDataReader dr)
        {
            // List-changed events are off while rows are added one by one, so bound views are not
            // notified once per row; they are switched back on after the reader is exhausted.
            RaiseListChangedEvents = false;
            while (dr.Read())
            {
                Add(BettermentPositionLanguage.GetBettermentPositionLanguage(dr));
            }
            RaiseListChangedEvents = true;
        }

        public BettermentPositionLanguage GetItem(Language languageId)
        {
            // The requested language is turned into its culture's two-letter ISO name and cast
            // back to Language, so the match below is made against that derived value, not against
            // languageId itself.
            Language baseLanguage = (Language)languageId.Culture.TwoLetterISOLanguageName;
            // With no match the caller gets a fresh, unsaved item rather than null, and it is not
            // added to the list.
            BettermentPositionLanguage returnvalue = BettermentPositionLanguage.NewBettermentPositionLanguage();

            // The loop has no break, so if two items share the language, the last one wins.
            foreach (BettermentPositionLanguage item in this)
            {
                if (item.LanguageId == baseLanguage)
                    returnvalue = item;
            }
            return returnvalue;
        }


        internal void Update(SqlConnection cn, Library.Models.TenderManagement.BettermentPosition parent)
        {
            RaiseListChangedEvents = false;

            // Removed items are deleted before inserts and updates run. DeletedList is then
            // cleared so that a second Update call does not try to delete them again.
            foreach (BettermentPositionLanguage item in DeletedList)
                item.DeleteSelf(cn);

            DeletedList.Clear();

            foreach (var item in this)
            {
                if (item.IsNew)
                    item.Insert(cn, parent);
                else
                    item.Update(cn, parent);
            }
            RaiseListChangedEvents = true;
        }

        #endregion

        #region mis

        public bool Contains(Language languageId)
        {
            foreach (BettermentPositionLanguage item in this)
            {
                // Unlike GetItem, this compares languageId directly, with no base-language
                // conversion.
                if (item.LanguageId == languageId)
                    return true;
            }
            return false;
        }

        #endregion

    }
}
