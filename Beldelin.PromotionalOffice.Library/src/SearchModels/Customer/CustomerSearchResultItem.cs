/*
 * Represents one row of a customer search as a read-only snapshot. GetObject creates an instance,
 * and FetchObject fills every property from the current row of a SafeDataReader, using ordinals
 * taken from SQLCustomerSearchFields. The nullable ids and the credit limit come through as null
 * when the database value is null, while text and numbers take the reader's substitutes.
 * RefreshData overwrites an existing instance with values from a newer copy of the same customer.
 * GetItemById runs a search restricted to one customer id to fetch a single item.
 */
using System;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Module.Report;
using Csla;
using Csla.Data;
using System.Globalization;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Customer
{
    /// <summary>
    /// Instances can only be created through GetObject, and most setters are private, so outside
    /// code can read every value but can set only the credit limit and the identifier.
    /// </summary>
    [Serializable]
    [ReportType(ReportType.UsedForReporting)]
    [ReportType(ReportType.CustomerSearch)]
    public class CustomerSearchResultItem
    {
        /// <summary>
        /// Kept as a PODate so that an empty value can be told apart, and the public property maps
        /// an empty value to null.
        /// </summary>
        private PODate _customerUserEventSollEndDate;
        /// <summary>
        /// This SmartDate is exposed through a DateTime cast in CustomerUpdateTime, and RefreshData
        /// copies it directly.
        /// </summary>
        private Csla.SmartDate _customerUpdateTime;

        private CustomerSearchResultItem()
        {
        }

        public long CustomerId { get; private set; }

        public string PhoneNumber { get; private set; }

        public long? CustomerUserEventAgentId { get; private set; }

        /// <summary>
        /// Consumers see a plain nullable date: null when the stored PODate is empty, otherwise its
        /// Date value.
        /// </summary>
        public DateTime? CustomerUserEventSollEndDate
        {
            get
            {
                if (!_customerUserEventSollEndDate.IsEmpty)
                    return _customerUserEventSollEndDate.Date;
                return null;
            }
        }

        public string CustomerUserEventNameBackup { get; private set; }

        public string ContactPersonLastName { get; private set; }

        public long AgentId { get; private set; }

        public string ContactPersonFirstName { get; private set; }

        public int CountryId { get; private set; }

        public string PostCode { get; private set; }

        public string City { get; private set; }

        public string Line1 { get; private set; }
        public string Line2 { get; private set; }
        public string Line3 { get; private set; }

        public DateTime CustomerUpdateTime { get { return (DateTime)_customerUpdateTime; } }

        public bool CustomerIsActive { get; private set; }

        public long CustomerNoticeLength { get; private set; }

        public long CustomerWarningLength { get; private set; }

        public long? AdministrativUserId { get; private set; }

        public string NameAffex { get; private set; }

        public string Name { get; private set; }

        public long DebitorNumber { get; private set; }

        /// <summary>
        /// Only the first address line is used, so Line2 and Line3 are not part of this value.
        /// </summary>
        public String StreetWithNumber { get { return Line1; } }

        public String ContactPersonFullName
        {
            get { return StringHelper.CreateFullName(ContactPersonFirstName, ContactPersonLastName); }
        }

        public decimal? CustomerCreditLimitFree { get; set; }

        public Guid CustomerIdentifier { get; set; }

        public override string ToString()
        {
            return CustomerId.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The caller must already have advanced the reader with Read, because FetchObject reads
        /// only the current row.
        /// </summary>
        internal static CustomerSearchResultItem GetObject(SafeDataReader rd)
        {
            var returnValue = new CustomerSearchResultItem();
            returnValue.FetchObject(rd);
            return returnValue;
        }

        /// <summary>
        /// Columns are read by ordinal, so the order of SQLCustomerSearchFields must match the
        /// select list of the search query, or a value lands in the wrong property or the read
        /// fails on its type. SafeDataReader turns nulls into empty strings or zero for GetString
        /// and GetInt64, while GetValue yields null, which is why the nullable ids and the credit
        /// limit are cast from GetValue.
        /// </summary>
        private void FetchObject(SafeDataReader dr)
        {
            CustomerId = dr.GetInt64((int)SQLCustomerSearchFields.CustomerId);
            DebitorNumber = dr.GetInt64((int)SQLCustomerSearchFields.CustomerDebitorNumber);
            Name = dr.GetString((int)SQLCustomerSearchFields.CustomerName);
            NameAffex = dr.GetString((int)SQLCustomerSearchFields.CustomerNameAffex);
            AdministrativUserId = (Int64?)dr.GetValue((int)SQLCustomerSearchFields.CustomerAdministrativeUserId);
            CustomerWarningLength = dr.GetInt64((int)SQLCustomerSearchFields.CustomerWarningLength);
            CustomerNoticeLength = dr.GetInt64((int)SQLCustomerSearchFields.CustomerNoticeLength);
            CustomerIsActive = dr.GetBoolean((int)SQLCustomerSearchFields.CustomerIsActive);
            _customerUpdateTime = dr.GetSmartDate((int)SQLCustomerSearchFields.CustomerUpdateTime);
            Line1 = dr.GetString((int)SQLCustomerSearchFields.CustomerAddressLine1);
            PostCode = dr.GetString((int)SQLCustomerSearchFields.CustomerAddressPostCode);
            City = dr.GetString((int)SQLCustomerSearchFields.CustomerAddressCity);
            CountryId = dr.GetInt32((int) SQLCustomerSearchFields.CustomerAddressCountryId);
            ContactPersonFirstName = dr.GetString((int)SQLCustomerSearchFields.CustomerAddressContactPersonFirstName);
            ContactPersonLastName = dr.GetString((int)SQLCustomerSearchFields.CustomerAddressContactPersonLastName);
            AgentId = dr.GetInt64((int)SQLCustomerSearchFields.CustomerCustomerUserDetailAgentId);
            CustomerUserEventNameBackup = dr.GetString((int)SQLCustomerSearchFields.CustomerUserEventNameBackup);
            _customerUserEventSollEndDate =  dr.GetPODate((int)SQLCustomerSearchFields.CustomerUserEventSollEndDate);
            CustomerUserEventAgentId = (Int64?)dr.GetValue((int)SQLCustomerSearchFields.CustomerUserEventAgentId);
            PhoneNumber = dr.GetString((int)SQLCustomerSearchFields.CustomerCommunicationDataPhoneNumber);
            CustomerCreditLimitFree = (decimal?)dr.GetValue((int) SQLCustomerSearchFields.CustomerCreditLimitFree);
            Line2 = dr.GetString((int)SQLCustomerSearchFields.CustomerAddressLine2);
            Line3 = dr.GetString((int)SQLCustomerSearchFields.CustomerAddressLine3);

            CustomerIdentifier = dr.GetGuid((int)SQLCustomerSearchFields.CustomerIdentifier);
        }

        /// <summary>
        /// Copies every value except CustomerId and CustomerIdentifier, so the instance keeps its
        /// identity and any code holding a reference to it sees the newer data. A null newItem
        /// throws a NullReferenceException.
        /// </summary>
        public void RefreshData( CustomerSearchResultItem newItem)
        {
             
            DebitorNumber =newItem.DebitorNumber;
            Name =newItem.Name;
            NameAffex =newItem.NameAffex;
            AdministrativUserId =newItem.AdministrativUserId;
            CustomerWarningLength =newItem.CustomerWarningLength;
            CustomerNoticeLength =newItem.CustomerNoticeLength;
            CustomerIsActive =newItem.CustomerIsActive;
            _customerUpdateTime = newItem._customerUpdateTime;
            Line1 =newItem.Line1;
            PostCode =newItem.PostCode;
            City = newItem.City;
            CountryId =newItem.CountryId;
            ContactPersonFirstName =newItem.ContactPersonFirstName;
            ContactPersonLastName =newItem.ContactPersonLastName;
            AgentId =newItem.AgentId;
            CustomerUserEventNameBackup =newItem.CustomerUserEventNameBackup;
            _customerUserEventSollEndDate = newItem._customerUserEventSollEndDate;
            CustomerUserEventAgentId =newItem.CustomerUserEventAgentId;
            PhoneNumber =newItem.PhoneNumber;
            CustomerCreditLimitFree = newItem.CustomerCreditLimitFree;
            Line2 =newItem.Line2;
            Line3 =newItem.Line3;
           
        }



        /// <summary>
        /// Returns null when the restricted search finds nothing, and if several rows come back
        /// only the first is returned.
        /// </summary>
        public static CustomerSearchResultItem GetItemById(long customerId)
        {
            CustomerSearchResultList list = CustomerSearchCommand.Execute(CustomerSearchArgument.CreateCustomerIdRestricted(customerId));
            if (list.Count == 0)
                return null;
            return list[0];
        }
    }
}
