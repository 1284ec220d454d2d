using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Csla;
using Csla.Core;
using Csla.Data;
using Csla.Rules;
using Csla.Rules.CommonRules;
using CsEnums = Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    /// <summary>
    /// List of the catalog assignments of a customer
    /// </summary>
    [Serializable]
    public class CustomerCatalogList : DisposableBusinessListBase<CustomerCatalogList, CustomerCatalog>
    {

        #region " Private Fields "

        /// <summary>
        /// CustomerId
        /// </summary>
        private readonly long customerId;

        /// <summary>
        /// This is not readonly, because GetCustomerCatalogList sets it after construction through
        /// ReferenceType.
        /// </summary>
        private CsEnums.PrimaryReferenceType referenceType;

        #endregion

        #region " Csla Overrides "

        /// <summary>
        /// New rows get the owning customer and reference type so that the CatalogId rule looks in
        /// the right catalog list.
        /// </summary>
        protected override object AddNewCore()
        {
            var item = CustomerCatalog.NewCustomerCatalog();
            item.TargetId = customerId;
            item.PrimaryReferenceTypeId = (int)referenceType;
            this.Add(item);
            return item;
        }

        #endregion

        #region " Common "

        /// <summary>
        /// Create and return a new CustomerCatalogList
        /// </summary>
        ///<param name="customerId">Id of the customer the list is to be associated with</param>
        ///<param name="referenceType">Type of the customer the list is to be associated with</param>
        /// <returns></returns>
        internal static CustomerCatalogList NewCustomerCatalogList(long customerId, CsEnums.PrimaryReferenceType referenceType)
        {
            return new CustomerCatalogList(customerId, referenceType);
        }

        /// <summary>
        /// Retrieves a CustomerCatalogList for a customer from the database
        /// </summary>
        /// <param name="customerId">Id of the customer to be associated with the list</param>
        /// <param name="referenceType">Type of the customer the list is to be associated with</param>
        /// <param name="dr">The data reader containing the data to create the objects for the list</param>
        /// <returns></returns>
        internal static CustomerCatalogList GetCustomerCatalogList(long customerId, CsEnums.PrimaryReferenceType referenceType, SafeDataReader dr)
        {
            // ReferenceType is set only after the constructor has run Fetch, so it is still the
            // default value while the rows are loading.
            return new CustomerCatalogList(customerId, dr) { ReferenceType = referenceType };
        }

        /// <summary>
        /// Constructor for creating an instance for a customer of the given type
        /// </summary>
        ///<param name="customerId">Id of customer the list is to be associated with</param>
        private CustomerCatalogList(long customerId, CsEnums.PrimaryReferenceType referenceType)
            : this(customerId)
        {
            ReferenceType = referenceType;
        }

        /// <summary>
        /// Constructor to prevent creation except through factory method
        /// </summary>
        ///<param name="customerId">Id of the customer the list is to be associated with</param>
        private CustomerCatalogList(long customerId) { MarkAsChild(); this.customerId = customerId; }

        /// <summary>
        /// Loading happens inside the constructor, so the reader must already be placed before the
        /// first row.
        /// </summary>
        private CustomerCatalogList(long customerId, SafeDataReader dr) { MarkAsChild(); this.customerId = customerId; Fetch(dr); }

        #endregion // End - Regions Common

        #region " Fetch "

        /// <summary>
        /// Retrieves all the list items from the data reader
        /// </summary>
        /// <param name="dr">The data reader</param>
        private void Fetch(SafeDataReader dr)
        {
            // List change events are off during the bulk load so bound controls are not refreshed
            // once for every row.
            this.RaiseListChangedEvents = false;
            while (dr.Read())
            {
                this.Add(CustomerCatalog.GetCustomerCatalog(dr));
            }
            // If a fetch throws, this line is skipped and events stay off.
            this.RaiseListChangedEvents = true;
        }

        #endregion // End - Regions Fetch

        public virtual string ShortOverview
        {
            get
            {
                // Items are joined in list order with ", ", for example "A, B"; an empty list
                // gives an empty string.
                var shortShowStrings = this.Select(c => c.ShortShowString).ToArray();
                return String.Join(", ", shortShowStrings);
            }
        }
        public CsEnums.PrimaryReferenceType ReferenceType
        {
            get { return referenceType; }
            set { referenceType = value; }
        }

    }

}
