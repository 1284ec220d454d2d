/*
 * A child list of the IndentNumberItem links owned by an invoice. It is filled from a reader and
 * grows through Add, which ignores an indent already present. On save it inserts only the new
 * links, using the invoice's connection.
 */
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.InvoiceManagement;
using System;

namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement
{
    [Serializable]
    public class IndentNumberList : POChildListBase<IndentNumberList, IndentNumberItem>
    {
        #region Initialization
        protected override object AddNewCore()
        {
            IndentNumberItem item = IndentNumberItem.NewObject();
            Add(item);
            return item;
        }
        public static IndentNumberList CreateNewList()
        {
            return new IndentNumberList();
        }

        /// <summary>
        /// Fetch reads the reader to its end and adds one item for each remaining row.
        /// </summary>
        private IndentNumberList(SafeDataReader dr)
        {
            MarkAsChild();
            Fetch(dr);
        }

  
        private IndentNumberList()
        {
            MarkAsChild();
        }
        #endregion

        protected override void Fetch(SafeDataReader dr)
        {
            RaiseListChangedEvents = false;
            while (dr.Read())
            {
                this.Add(IndentNumberItem.GetObject(dr));
            }
            RaiseListChangedEvents = true;
        }
        #region Data Access

        /// <summary>
        /// Only items with IsNew set reach Insert, which itself skips any item that is not dirty.
        /// Change events stay off during the loop.
        /// </summary>
        internal void Update(SqlConnection cn, Invoice parent)
        {
            RaiseListChangedEvents = false;

            foreach (IndentNumberItem child in this)
            {
                if (child.IsNew)
                {
                    child.Insert(cn, parent);
                }
            }

            RaiseListChangedEvents = true;
        }

      
       
        #endregion

        internal static IndentNumberList GetIndentNumberList(SafeDataReader dr)
        {
            return new IndentNumberList(dr);
        }

        /// <summary>
        /// Goes through AddNew, so AddNewCore creates and adds the item before its fields are set,
        /// and the full number string becomes its IndentNumber as given. Calling this twice with
        /// the same indentId leaves one item.
        /// </summary>
        public void Add(long indentId, string indentNumberFull, DateTime dateInsert, string indentCustomerText)
        {
            if(!this.ContainsIndentId(indentId))
            {
                var item = this.AddNew();
                item.IndentId = indentId;
                item.IndentNumber = indentNumberFull;
                item.IndentDate = new SmartDate(dateInsert);
                item.IndentCustomerText = indentCustomerText;
            }
        }

        private bool ContainsIndentId(long indentId)
        {
            foreach (var item in this)
            {
                if (item.IndentId == indentId)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first item with the given IndentId, or null when none matches.
        /// </summary>
        public IndentNumberItem GetByIndentId(long indentId)
        {
            foreach (var item in this)
            {
                if (item.IndentId == indentId)
                    return item;
            }
            return null;
        }
    }
}
