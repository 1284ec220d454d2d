/*
 * Holds one row of customer export data: customer master data, one contact person and several ids
 * and sign lists, read from a database row by fixed column ordinals. The constructor is private,
 * so instances come only from GetItem, which creates an item and has FetchObject copy the current
 * reader row into it. Many string properties start empty, and FetchObject overwrites only some of
 * them; the rest keep their defaults unless other code sets them. Insert and update dates are
 * stored as SmartDate fields and exposed as date-only DateTime values.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.DialogModels.CustomerExportModel
{
    [Serializable]
    public class CustomerExportMainDataItem
    {
        /// <summary>
        /// Sets the listed strings to empty rather than null, including ones FetchObject never
        /// fills, such as DispatchTypes, PaymentModes and MailingSigns. AssignedPriceGroupSigns and
        /// AssignedCustomerSelectableInfos are not in the list and stay null until set.
        /// </summary>
        private CustomerExportMainDataItem()
        {
            DispatchTypes = String.Empty;
            DeliveryTerms = String.Empty;
            PaymentModes = String.Empty;
            AssignedBranchs = String.Empty;
            AssignedCustomerSigns = String.Empty;
            CustomerName = String.Empty;
            CustomerNameAffex = String.Empty;
            CustomerPhone = String.Empty;
            CustomerEmail = String.Empty;
            ContactPersonSalutation = String.Empty;
            ContactPersonFirstName = String.Empty;
            ContactPersonLastName = String.Empty;
            ContactPersonPhone = String.Empty;
            ContactPersonEmail = String.Empty;
            ContactPersonLanguage = String.Empty;
            CustomerHomePage = String.Empty;
            CustomerSelfDefined1 = String.Empty;
            CustomerSelfDefined2 = String.Empty;
            CustomerSelfDefined3 = String.Empty;
            CustomerFax = String.Empty;
            CustomerWarning = String.Empty;
            CustomerNotice = String.Empty;
            ContactPersonFax = String.Empty;
            ContactPersonMobil = String.Empty;
            ContactPersonNotice = String.Empty;
            MailingSigns = String.Empty;
            AssignedSecondaryCustomerSigns = String.Empty;
            AssignedSecondaryMailingSigns = String.Empty;
            AssignedAdditionalMailingSigns = String.Empty;
        }


        public Language ContactPersonLanguageId { get; set; }
        public Int64 ContactPersonEmailContactDetailId { get; set; }
        public Int64 ContactPersonId { get; set; }
        public string ContactPersonNotice { get; set; }
        public PODate ContactPersonBirthday { get; set; }
        public string ContactPersonMobil { get; set; }
        public string ContactPersonFax { get; set; }
        public string CustomerNotice { get; set; }
        public string CustomerWarning { get; set; }
        public string CustomerFax { get; set; }
        public string CustomerSelfDefined3 { get; set; }
        public string CustomerSelfDefined2 { get; set; }
        public string CustomerSelfDefined1 { get; set; }
        public Int32 CustomerCreditTotal { get; set; }

        public String CustomerHomePage { get; set; }
        public String ContactPersonLanguage { get; set; }
        public String ContactPersonEmail { get; set; }
        public String ContactPersonPhone { get; set; }
        public String ContactPersonLastName { get; set; }
        public String ContactPersonFirstName { get; set; }
        public String ContactPersonSalutation { get; set; }
        public String CustomerEmail { get; set; }
        public String CustomerPhone { get; set; }
        public Int64 AgentId { get; set; }
        public Int64 CustomerDebitorNumber { get; set; }
        public String CustomerNameAffex { get; set; }
        public String CustomerName { get; set; }
        public Int64 CustomerId { get; set; }
        public String AssignedCustomerSigns { get; set; }
        public String AssignedBranchs { get; set; }
        public String PaymentModes { get; set; }

        public String DeliveryTerms { get; set; }

        public String DispatchTypes { get; set; }

        public Decimal TurnoverSecondRange { get; set; }
        public Decimal TurnoverFirstRange { get; set; }
        public String MailingSigns { get; set; }
        public String AssignedSecondaryCustomerSigns { get; set; }
        /// <summary>
        /// Raw values read from columns 4 and 5. They are internal fields, so they can also be
        /// assigned from elsewhere in the library.
        /// </summary>
        internal SmartDate _customerInsertDate;
        internal SmartDate _customerUpdateTime;

        /// <summary>
        /// The second .Date drops the time of day, so an update at 14:30 on a given day reads back
        /// as midnight of that day.
        /// </summary>
        public DateTime CustomerUpdateTime
        {
            get { return _customerUpdateTime.Date.Date; }
        }

        public DateTime CustomerInsertDate
        {
            get { return _customerInsertDate.Date.Date; }
        }

        public String AssignedSecondaryMailingSigns { get; set; }
        public String AssignedAdditionalMailingSigns { get; set; }

        public Language CustomerLanguageId { get; set; }
        public Int64? DeliveryTermId { get; set; }
        public Int64? DispatchTypeId { get; set; }
        public Int64? AdministrativUserId { get; set; }
        public Guid CustomerIdentifier { get; set; }
        public String AssignedPriceGroupSigns { get; set; }
        public String AssignedCustomerSelectableInfos { get; set; }
        public Boolean ContactPersonIsMailRecipient { get; set; }
        public Guid? CustomerNumberRangeId { get; set; }

        /// <summary>
        /// Reads whatever row the reader is positioned on, so the caller must call Read() first.
        /// </summary>
        internal static CustomerExportMainDataItem GetItem(Csla.Data.SafeDataReader rd)
        {
            var result = new CustomerExportMainDataItem();
            result.FetchObject(rd);
            return result;
        }

        /// <summary>
        /// Columns are read by fixed position, so the query's column order must match these
        /// ordinals. Columns 13 and 26 are not read, and the reads are not in ordinal order (36 and
        /// 37 appear early). SafeDataReader turns database nulls into defaults, such as empty
        /// strings and zero.
        /// </summary>
        private void FetchObject(Csla.Data.SafeDataReader dr)
        {
            CustomerId = dr.GetInt64(0);
            CustomerName = dr.GetString(1);
            CustomerNameAffex = dr.GetString(2);
            CustomerDebitorNumber = dr.GetInt64(3);
            _customerInsertDate = dr.GetSmartDate(4);
            _customerUpdateTime = dr.GetSmartDate(5);
            CustomerCreditTotal = dr.GetInt32(6);
            CustomerSelfDefined1 = dr.GetString(7);
            CustomerSelfDefined2 = dr.GetString(8);
            CustomerSelfDefined3 = dr.GetString(9);
            CustomerWarning = dr.GetString(10);
            CustomerNotice = dr.GetString(11);
            // The language is stored as text in column 12 and converted through
            // Language.GetLanguage.
            CustomerLanguageId = PromotionalOffice.Common.Language.GetLanguage(dr.GetString(12));
            // GetValue returns the raw object. The nullable cast accepts a null or a boxed Guid;
            // any other column type would throw InvalidCastException.
            CustomerNumberRangeId = (Guid?)dr.GetValue(36);


            AgentId = dr.GetInt64(16);

            // Same nullable cast as above, so a database null leaves AdministrativUserId null
            // instead of 0.
            AdministrativUserId = (Int64?)dr.GetValue(17);

            CustomerPhone = dr.GetString(18);
            CustomerEmail = dr.GetString(19);
            CustomerHomePage = dr.GetString(20);
            CustomerFax = dr.GetString(21);

            ContactPersonId = dr.GetInt64(22);
            ContactPersonSalutation = dr.GetString(23);
            ContactPersonFirstName = dr.GetString(24);
            ContactPersonLastName = dr.GetString(25);
            // The birthday in column 27 is read through PODateExtensions rather than the reader's
            // own date getters.
            ContactPersonBirthday = PODateExtensions.GetPODate(dr, 27);
            ContactPersonNotice = dr.GetString(28);
            ContactPersonIsMailRecipient = dr.GetBoolean(37);

            ContactPersonPhone = dr.GetString(29);

            ContactPersonEmailContactDetailId = dr.GetInt64(30);
            ContactPersonEmail = dr.GetString(31);

            ContactPersonFax = dr.GetString(32);

            ContactPersonMobil = dr.GetString(33);

            ContactPersonLanguageId = PromotionalOffice.Common.Language.GetLanguage(dr.GetString(34));
            // Delivery term and dispatch type ids come from columns 14 and 15 through the same
            // nullable casts, so a missing id stays null.
            DeliveryTermId = (Int64?)dr.GetValue(14);

            DispatchTypeId = (Int64?)dr.GetValue(15);

            // Column 35 must hold a Guid, since CustomerIdentifier is not nullable.
            CustomerIdentifier = dr.GetGuid(35);
        }
    }
}
