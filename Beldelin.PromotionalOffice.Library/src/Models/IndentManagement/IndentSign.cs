/*
 * Represents a sign assigned to an indent and the child list of such signs. A sign is built either
 * from a reader row, with the columns copied while property checks are bypassed, or from a lookup
 * item through DataPortal.CreateChild; IndentSignList either loads a run of reader rows or turns a
 * set of assigned items into signs by looking each one up among the customer signs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Csla;
using Csla.Core;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Library.Translation;

namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement
{
    [Serializable()]
    public class IndentSign : SignBase<IndentSign>
    {
        #region properties

        /// <summary>
        /// Read-only alias of PrimaryId.
        /// </summary>
        public Int64 IndentSignId
        { get { return PrimaryId; } }
        /// <summary>
        /// Alias of OwnerId, so setting it changes the owner.
        /// </summary>
        public Int64 IndentId
        {
            get { return OwnerId; }
            set { OwnerId = value; }
        }

        #endregion

        #region factory methods
        internal static IndentSign GetIndentSign(SafeDataReader dr)
        {
            return DataPortal.FetchChild<IndentSign>(dr);
        }

        public static IndentSign GetIndentSign(ShowDescriptionLookupItem item)
        {
            return DataPortal.CreateChild<IndentSign>(item);
        }

        private IndentSign() { }

        #endregion

        #region data access

        protected void Child_Fetch(SafeDataReader dr)
        {
            FetchObject(dr);
        }

        private void FetchObject(SafeDataReader dr)
        {
            // Fields are set with property checks bypassed, so no rules or authorization run while
            // loading; a null UpdateTime becomes the empty value implied by the current EmptyIsMin
            // setting.
            using (BypassPropertyChecks)
            {
                PrimaryId = dr.GetInt64("IndentSignId");
                SignId = dr.GetInt64("SignId");
                Show = dr.GetString("Show");
                Description = dr.GetString("Description");
                OwnerId = dr.GetInt64("IndentId");
                UpdateTimeInternal = dr.GetSmartDate("UpdateTime", UpdateTimeInternal.EmptyIsMin);
            }
        }

        #endregion
    }

    [Serializable()]
    public class IndentSignList : DisposableBusinessListBase<IndentSignList, IndentSign>
    {
        #region Factory Methods

        internal static IndentSignList NewIndentSignList()
        {
            return new IndentSignList();
        }

        internal static IndentSignList GetIndentSignList(SafeDataReader dr)
        {
            return new IndentSignList(dr);
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Both constructors mark the list as a child, so it is saved through its parent rather
        /// than on its own.
        /// </summary>
        private IndentSignList()
        { MarkAsChild(); }

        private IndentSignList(SafeDataReader dr)
        {
            MarkAsChild();
            Fetch(dr);
        }
        #endregion

        #region Data Access

        private void Fetch(SafeDataReader dr)
        {
            RaiseListChangedEvents = false;
            while (dr.Read())
            {
                Add(IndentSign.GetIndentSign(dr));
            }
            RaiseListChangedEvents = true;
        }
        public static IndentSignList GetIndentSignList(IEnumerable<ShowDescriptionAssignedItem> list)
        {
            IndentSignList signList = new IndentSignList();
            // The customer sign lookup list is fetched on every call; each assigned item's Id is
            // looked up by key and the matching sign becomes a new IndentSign, in input order.
            ShowDescriptionLookupList systemSigns = ShowDescriptionLookupList.GetList(ShowDescriptionSourceEnum.CustomerSign);

            foreach (var showDescriptionAssignedItem in list)
            {
                ShowDescriptionLookupItem systemSign = systemSigns.GetItemByKey(showDescriptionAssignedItem.Id);
                signList.Add(IndentSign.GetIndentSign(systemSign));
            }

            return signList;
        }

        #endregion
    }
}
