/*
 * Read-only row of the address search result. It is created in one of two ways. From a data-reader
 * row, fixed ordinals map the columns of the address search SELECT to properties. From an existing
 * RootAddress object, the same fields are copied without touching the database. Both paths fill
 * the same eleven properties.
 */
using System;
using System.Data;
using System.Text;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;

namespace Beldelin.PromotionalOffice.Library.SearchModels.AddressSearch
{
    [Serializable]
    public class AddressSearchResultItem : DisposableReadOnlyBase<AddressSearchResultItem>
    {
        #region private constants

        /// <summary>
        /// These ordinals follow the column order of the address search SELECT; a change there
        /// needs a matching change here.
        /// </summary>
        private const int ROOTADDRESSID = 0;
        private const int COMPANYNAME = 1;
        private const int COMPANYNAMEAFFEX = 2;
        private const int LINE1 = 3;
        private const int LINE2 = 4;
        private const int LINE3 = 5;
        private const int POSTCODE = 6;
        private const int CITY = 7;
        private const int COUNTRYID = 8;
        private const int ADDRESSTYPE = 9;
        private const int ISMAIN = 10;

        #endregion

        #region public properties

        public int CountryId { get; private set; }

        public string City { get; private set; }

        public string PostCode { get; private set; }

        public string Line1 { get; private set; }

        public string Line2 { get; private set; }

        public string Line3 { get; private set; }

        public string CompanyNameAffex { get; private set; }

        public string CompanyName { get; private set; }

        public long RootAddressId { get; private set; }
        public bool IsMain { get; private set; }
        public AddressType AddressType { get; private set; }

        #endregion

        #region constructors / datenzugriff

        /// <summary>
        /// Fills the properties from the reader's current row; the caller advances the reader.
        /// </summary>
        internal static AddressSearchResultItem GetObject(SafeDataReader rd)
        {
            var obj = new AddressSearchResultItem();
            obj.FetchObject(rd);
            return obj;
        }

        private void FetchObject(SafeDataReader dr)
        {
            RootAddressId = dr.GetInt64(ROOTADDRESSID);
            CompanyName = dr.GetString(COMPANYNAME);
            CompanyNameAffex = dr.GetString(COMPANYNAMEAFFEX);
            Line1 = dr.GetString(LINE1);
            Line2 = dr.GetString(LINE2);
            Line3 = dr.GetString(LINE3);
            PostCode = dr.GetString(POSTCODE);
            City = dr.GetString(CITY);
            CountryId = dr.GetInt32(COUNTRYID);
            // AddressType is stored as text and parsed by enum name. A value that names no member
            // makes Enum.Parse throw, and that exception ends the whole search.
            AddressType = (AddressType)Enum.Parse(typeof(AddressType),dr.GetString(ADDRESSTYPE));
            IsMain = dr.GetBoolean(ISMAIN);
        }

        /// <summary>
        /// Maps RootAddress.Name and NameAffex to CompanyName and CompanyNameAffex; the other
        /// fields keep their names.
        /// </summary>
        public static AddressSearchResultItem Create(RootAddress address)
        {
            return new AddressSearchResultItem
                   {
                       RootAddressId = address.RootAddressId,
                       CompanyName = address.Name,
                       CompanyNameAffex = address.NameAffex,
                       Line1 = address.Line1,
                       Line2 = address.Line2,
                       Line3 = address.Line3,
                       PostCode = address.PostCode,
                       City = address.City,
                       CountryId = address.CountryId,
                       AddressType = address.AddressType,
                       IsMain = address.IsMain,
                   };
        }

        #endregion
    }
}
