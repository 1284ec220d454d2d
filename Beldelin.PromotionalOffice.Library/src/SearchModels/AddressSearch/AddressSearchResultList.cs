/*
 * Read-only list of address search results. It is filled either from the reader of an executed
 * search command or by converting RootAddress objects already in memory. Both fill paths lift
 * IsReadOnly only while adding items and set it back to true at the end.
 */
using System;
using System.Collections.Generic;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.Views;

namespace Beldelin.PromotionalOffice.Library.SearchModels.AddressSearch
{
    [Serializable]
    public class AddressSearchResultList : DisposableReadOnlyListBase<AddressSearchResultList, AddressSearchResultItem>
    {
        #region public shared methods

        public static AddressSearchResultList Search(AddressSearchArgument searchArgument)
        {
            return AddressSearchCommand.Execute(searchArgument);
        }
        #endregion

        #region internal methods

        /// <summary>
        /// Reads every row of the executed command; an empty result leaves the list empty but still
        /// read-only.
        /// </summary>
        internal void FillFromSearch(SqlCommand cm)
        {
            using (var dr = new SafeDataReader(cm.ExecuteReader()))
            {
                IsReadOnly = false;

                while (dr.Read())
                {
                    Add(AddressSearchResultItem.GetObject(dr));
                }
                IsReadOnly = true;
            }
        }

        /// <summary>
        /// An empty sequence yields an empty read-only list.
        /// </summary>
        public static AddressSearchResultList CreateFromAddressList(IEnumerable<RootAddress> addressList)
        {
            var result = new AddressSearchResultList {IsReadOnly = false};
            foreach (var address in addressList)
            {
                result.Add(AddressSearchResultItem.Create(address));

            }
            result.IsReadOnly = true;
            return result;
        }

        #endregion
    }
}
