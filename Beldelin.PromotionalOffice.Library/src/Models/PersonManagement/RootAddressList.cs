/*
 * Holds the child address rows of a parent object and offers lookups by address type and main
 * flag. The rows are loaded from a reader that the caller has already opened.
 */
using System;
using System.Linq;
using Csla;
using Csla.Data;


namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    public class RootAddressList : DisposableBusinessListBase<RootAddressList, RootAddress>
    {
        /// <summary>
        /// Data binding calls this when it needs a new row. The new address is added before it is
        /// returned, so the grid edits an item that is already in the list.
        /// </summary>
        protected override object AddNewCore()
        {
            var item = RootAddress.Create();
            Add(item);
            return item;
        }

        #region FACTORY METHODS

        #region fetch
        public static RootAddressList FetchList(SafeDataReader dr)
        {
            return DataPortal.FetchChild<RootAddressList>(dr);
        }

        #endregion

        public static RootAddressList Create()
        {
            return DataPortal.CreateChild<RootAddressList>();
        }
        
        /// <summary>
        /// Returns the first address that matches both the type and the main flag, or null when
        /// none matches.
        /// </summary>
        public RootAddress GetAddress(AddressType addressType, bool isMain)
        {
            return (from rootAddress in this where rootAddress.AddressType == addressType && rootAddress.IsMain == isMain select rootAddress).FirstOrDefault();
        }

        /// <summary>
        /// Builds a new list that holds the same address objects of the given type, in their
        /// original order. An empty list is returned when none match.
        /// </summary>
        public RootAddressList GetList(AddressType addressType)
        {
            var result = Create();

            foreach (var x in this)
            {
                if (x.AddressType == addressType)
                {
                    result.Add(x);
                }
            }

            return result;
        }

        #endregion

        #region DataAccess
        /// <summary>
        /// Reads every remaining row of the reader as one address each. List change events are off
        /// during the loop and are then restored to their earlier value.
        /// </summary>
        private void Child_Fetch(SafeDataReader dr)
        {
            var old = this.RaiseListChangedEvents;
            this.RaiseListChangedEvents = false;
            while (dr.Read())
                this.Add(RootAddress.Fetch(dr));
            this.RaiseListChangedEvents = old;
        }
        #endregion
    }
}
