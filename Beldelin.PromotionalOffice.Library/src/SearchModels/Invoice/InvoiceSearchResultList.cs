/*
 * Collects invoice search results into a read-only list, each tagged as an invoice, an advance
 * invoice or a credit note. Search first asks InvoiceSearchCommand for id ranges, then runs the
 * search once per range. Each partial list is appended to a list that starts empty and is created
 * through the data portal. CreateFromSearch turns one command's result sets into a list, and
 * CreateFilteredList keeps only the items whose identifier is in a given set. Each builder unlocks
 * the list and mutes change events while adding, then restores both.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.Views;

#endregion

namespace Beldelin.PromotionalOffice.Library.SearchModels.Invoice
{
    [Serializable]
    public class InvoiceSearchResultList : DisposableReadOnlyListBase<InvoiceSearchResultList, InvoiceSearchResultItem>
    {
        /// <summary>
        /// Private, so lists come only from the static builders in this class.
        /// </summary>
        private InvoiceSearchResultList() { /* Require use of factory methods */ }

        /// <summary>
        /// Reads three result sets in a fixed order: invoices, then advance invoices, then credit notes. Each
        /// set is tagged with its own reference type, so the query must return them in that order.
        /// </summary>
        internal static InvoiceSearchResultList CreateFromSearch(SqlCommand cm)
        {
            var retList = new InvoiceSearchResultList();
            retList.IsReadOnly = false;
            retList.RaiseListChangedEvents = false;

            using (var dr = new SafeDataReader(cm.ExecuteReader()))
            {
                while (dr.Read())
                {
                    retList.Add(InvoiceSearchResultItem.GetObject(dr, PrimaryReferenceType.Invoice));
                }

                // Moves on to the advance invoice rows. If the command returns fewer result sets, the later
                // loops simply read nothing.
                dr.NextResult();

                while (dr.Read())
                {
                    retList.Add(InvoiceSearchResultItem.GetObject(dr, PrimaryReferenceType.AdvancedInvoice));
                }

                dr.NextResult();

                while (dr.Read())
                {
                    retList.Add(InvoiceSearchResultItem.GetObject(dr, PrimaryReferenceType.Gutschrift));
                }
            }
            retList.RaiseListChangedEvents = true;
            retList.IsReadOnly = true;
            return retList;
        }

        /// <summary>
        /// Each dictionary entry is one range, with the key as start id and the value as end id.
        /// The ranges are written into the argument one at a time, so each Execute call covers only
        /// that slice, and are cleared afterwards. When the loop finishes, the caller's argument
        /// has no range set, and with no ranges the result is the empty list.
        /// </summary>
        public static InvoiceSearchResultList Search(InvoiceSearchArgument myArgument)
        {
            Dictionary<long, long> ids = InvoiceSearchCommand.ExecuteIdSearch(myArgument);
            InvoiceSearchResultList result = CreateEmptyList();

            foreach (KeyValuePair<long, long> idRange in ids)
            {
                myArgument.StartId = idRange.Key;
                myArgument.EndId = idRange.Value;

                var partialResult = InvoiceSearchCommand.Execute(myArgument);
                result.AddPartialList(partialResult);

                myArgument.StartId = null;
                myArgument.EndId = null;
            }
            return result;
        }

        private static InvoiceSearchResultList CreateEmptyList()
        {
            return DataPortal.Create<InvoiceSearchResultList>();
        }

        /// <summary>
        /// There is nothing to load: RunLocal keeps creation on the client, and the new list stays
        /// empty.
        /// </summary>
        [RunLocal]
        protected void DataPortal_Create(object criteria)
        { }

        /// <summary>
        /// Appends all items of a partial result, unlocking the list only while the items are
        /// added.
        /// </summary>
        private void AddPartialList(InvoiceSearchResultList partialResult)
        {
            IsReadOnly = false;
            RaiseListChangedEvents = false;
            AddRange(partialResult);
            RaiseListChangedEvents = true;
            IsReadOnly = true;
        }

        /// <summary>
        /// Keeps, in source order, each item whose Identifier is in the given list and drops the
        /// rest. The match uses List.Contains and so the identifier type's equality. Contains scans
        /// the whole list for every item, so the time grows with the product of both sizes.
        /// </summary>
        internal static InvoiceSearchResultList CreateFilteredList(IEnumerable<InvoiceSearchResultItem> searchResult, List<InvoiceSearchResultIdentifier> invoiceSearchResultIdentifiers)
        {
            var retList = new InvoiceSearchResultList();
            retList.IsReadOnly = false;
            retList.RaiseListChangedEvents = false;

            foreach (var item in searchResult)
            {
                if(invoiceSearchResultIdentifiers.Contains(item.Identifier))
                {
                    retList.Add(item);
                }
            }

            retList.RaiseListChangedEvents = true;
            retList.IsReadOnly = true;
            return retList;
        }
    }
}
