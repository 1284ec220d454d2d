/*
 * Holds tender rows as a read-only list. Search delegates to TenderSearchCommand.Execute, and
 * CreateFromSearch runs a prepared SqlCommand and turns each returned row into a
 * TenderSearchResultItem. CreateFilteredList builds a second list that keeps only the items whose
 * tender id appears in a given id list.
 */
namespace Beldelin.PromotionalOffice.Library.SearchModels.Tender
{
    using System;
    using System.Collections.Generic;
    using Csla.Security;
    using DataLayer;
    using Devart.Data.SqlServer;
    using Models;
    using Models.Views;
    using Common.Security;

    [Serializable]
    public class TenderSearchResultList : DisposableReadOnlyListBase<TenderSearchResultList, TenderSearchResultItem>
    {
        private TenderSearchResultList() { }

        /// <summary>
        /// The list is opened and kept silent while the reader's rows are added, and the reader is
        /// disposed before the list is locked again.
        /// </summary>
        internal static TenderSearchResultList CreateFromSearch( SqlCommand cm )
        {
            var result = new TenderSearchResultList();
            result.IsReadOnly = false;
            result.RaiseListChangedEvents = false;
            using ( var dr = new Csla.Data.SafeDataReader( cm.ExecuteReader() ) )
            {
                while ( dr.Read() )
                {
                    result.Add( TenderSearchResultItem.GetObject( dr ) );
                }
            }
            result.RaiseListChangedEvents = true;
            result.IsReadOnly = true;

            return result;
        }

        public static TenderSearchResultList Search( TenderSearchArgument myArgument )
        {
            return TenderSearchCommand.Execute( myArgument );
        }

        /// <summary>
        /// Keeps the source order and shares the same item objects. List.Contains is a linear scan,
        /// so 1,000 items checked against 500 ids can take up to 500,000 comparisons; an empty id
        /// list gives an empty result.
        /// </summary>
        internal static TenderSearchResultList CreateFilteredList( TenderSearchResultList searchResult, List<long> indentIds )
        {
            var result = new TenderSearchResultList();
            result.IsReadOnly = false;
            result.RaiseListChangedEvents = false;

            foreach ( var item in searchResult )
            {
                if ( indentIds.Contains( item.TenderId ) )
                {
                    result.Add( item );
                }
            }
            result.RaiseListChangedEvents = true;
            result.IsReadOnly = true;

            return result;
        }
    }
}
