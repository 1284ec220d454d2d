/*
 * Holds one advanced invoice record for an indent as a CSLA root object. It loads the main row,
 * then the address, invoice links and payment modes from the next result sets. Insert writes the
 * full row, while update writes only a few status, note and bank columns. SetAdvancedInvoiceValue
 * turns a percentage of IndentSellingPrice or a fixed amount into InvoiceSellingPrice, and
 * CalculateSaleTax then derives the with-tax price; change handlers re-run the tax and due-date
 * calculations. Cancel builds an unsaved negated copy flagged IsStorno, and saving that copy
 * inserts a new row, adds its negative price to the indent and closes the original.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Csla;
using Csla.Core;
using Csla.Rules;
using Csla.Serialization;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Helpers.Commands;
using static Beldelin.PromotionalOffice.Library.Helpers.Commands.GetValueFromTableCommand;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.Common;
using Beldelin.PromotionalOffice.Library.Models.Exceptions;
using Beldelin.PromotionalOffice.Library.Models.GutschriftManagement;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.Lists;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Beldelin.PromotionalOffice.Library.Translation;
using Beldelin.PromotionalOffice.Library.Statics;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Module.Report;
using Beldelin.PromotionalOffice.Servicebus.Messages;
using Beldelin.PromotionalOffice.Library.SearchModels.Invoice;
using Beldelin.PromotionalOffice.ServiceBus;
using Beldelin.PromotionalOffice.ApplicationServices;
using Beldelin.PromotionalOffice.Module.Translator;
using Beldelin.PromotionalOffice.Library.Models.Criterias;

namespace Beldelin.PromotionalOffice.Library.Models.AdvancedInvoice
{
    /// <summary>
    /// Carries two ReportType attributes, AdvancedInvoice and BorderedAdvancedInvoice. The XML and
    /// template properties further down supply the formatted strings those report types read from
    /// this object.
    /// </summary>
    [Serializable]
    [ReportType(ReportType.AdvancedInvoice)]
    [ReportType(ReportType.BorderedAdvancedInvoice)]
    [Bindable(BindableSupport.Yes)]
    public class AdvancedInvoice : PORootBase<AdvancedInvoice>, IOwner
    {
        #region DatensatzDaten

        /// <summary>
        /// Scratch store for the InvoiceSaleTaxValue getter. It is overwritten on every read and
        /// holds no state that any other member uses.
        /// </summary>
        private decimal invoiceSaleTaxValue;

        /// <summary>
        /// Row version of the stored record. FetchObject loads it, and PostInsert and PostUpdate
        /// replace it from output parameters. Before a cancel copy is written, DataPortal_Insert
        /// compares it with the current row version of the original.
        /// </summary>
        private byte[] TIMESTAMP;

        /// <summary>
        /// Not registered as a child relationship, but the whole address is saved and loaded with
        /// the record. Cancel marks it new so that it is written again along with the copy.
        /// </summary>
        private static readonly PropertyInfo<InvoiceAddress> AddressProperty =
                RegisterProperty<InvoiceAddress>(p => p.Address, "Address");
        public InvoiceAddress Address
        {
            get
            {
                // FieldExists stays false on a fresh object until a LoadProperty or this first
                // read, so an empty InvoiceAddress is supplied instead of null. FetchChildren
                // later loads the stored address over it.
                if (!FieldManager.FieldExists(AddressProperty))
                {
                    LoadProperty(AddressProperty, InvoiceAddress.Create());
                }
                return GetProperty(AddressProperty);
            }
        }

        /// <summary>
        /// Only FetchObject assigns it, through the private setter. Neither PrepareInsert nor
        /// PrepareUpdate sends it, so callers can only read what the database holds.
        /// </summary>
        private static readonly PropertyInfo<string> ExportNumberProperty =
                RegisterProperty<string>(p => p.ExportNumber);
        public string ExportNumber
        {
            get
            {
                return GetProperty(ExportNumberProperty);
            }
            private set
            {
                SetProperty(ExportNumberProperty, value);
            }
        }
        /// <summary>
        /// Derived by CalculatePaymentDueDate whenever DateInsert is set or the payment mode list
        /// reports a change. On fetch, the stored value read after DateInsert replaces the computed
        /// one.
        /// </summary>
        private static readonly PropertyInfo<PODate> PaymentDueDateProperty =
                RegisterProperty<PODate>(p => p.PaymentDueDate);
        public PODate PaymentDueDate
        {
            get
            {
                return GetProperty(PaymentDueDateProperty);
            }
            set
            {
                SetProperty(PaymentDueDateProperty, value);
            }
        }


        /// <summary>
        /// Sent on insert as an NVarChar of length 30 and not touched by update.
        /// </summary>
        private static readonly PropertyInfo<string> CustomerTaxIdProperty =
                RegisterProperty<string>(p => p.CustomerTaxId);
        public string CustomerTaxId
        {
            get
            {
                return GetProperty(CustomerTaxIdProperty);

            }
            set
            {
                SetProperty(CustomerTaxIdProperty, value);
            }
        }
        /// <summary>
        /// Child list of payment modes. Every change reported from it re-runs
        /// CalculatePaymentDueDate through OnChildChanged. At insert time, CreatePaymentModeString
        /// flattens it into text.
        /// </summary>
        private static readonly PropertyInfo<AdvancedInvoicePaymentModeList> PaymentModeArrayProperty =
                       RegisterProperty<AdvancedInvoicePaymentModeList>(p => p.PaymentModeArray, RelationshipTypes.Child);

        public AdvancedInvoicePaymentModeList PaymentModeArray
        {
            get
            {
                if (!FieldManager.FieldExists(PaymentModeArrayProperty))
                {
                    // A fresh object gets an empty list on first read, so CalculatePaymentDueDate
                    // and CreatePaymentModeString always have something to count and iterate. The
                    // last result set in FetchChildren replaces it on load.
                    LoadProperty(PaymentModeArrayProperty, Base.AssignedPaymentModeList<AdvancedInvoicePaymentModeList, AdvancedInvoicePaymentMode>
                                                                                                .NewAssignedPaymentModeList());
                }
                return GetProperty(PaymentModeArrayProperty);
            }
        }
        /// <summary>
        /// Agent id and names are copied into the record on insert, with names limited to 80
        /// characters by the parameter size, and update leaves them unchanged.
        /// </summary>
        private static readonly PropertyInfo<long> AgentIdProperty =
                RegisterProperty<long>(p => p.AgentId);
        public long AgentId
        {
            get
            {
                return GetProperty(AgentIdProperty);
            }
            set
            {
                SetProperty(AgentIdProperty, value);
            }
        }
        private static readonly PropertyInfo<string> AgentFirstNameProperty =
                RegisterProperty<string>(p => p.AgentFirstName);
        public string AgentFirstName
        {
            get
            {
                return GetProperty(AgentFirstNameProperty);
            }
            set
            {
                SetProperty(AgentFirstNameProperty, value);
            }
        }

        private static readonly PropertyInfo<string> AgentLastNameProperty =
                       RegisterProperty<string>(p => p.AgentLastName);
        public string AgentLastName
        {
            get
            {
                return GetProperty(AgentLastNameProperty);
            }
            set
            {
                SetProperty(AgentLastNameProperty, value);
            }
        }

        /// <summary>
        /// Setting it raises OnPropertyChanged, which re-runs CalculateSaleTax. While it is zero,
        /// that calculation returns early and leaves the with-tax price as it was.
        /// </summary>
        private static readonly PropertyInfo<int> DeliveryCountryIdProperty =
                RegisterProperty<int>(p => p.DeliveryCountryId);
        public int DeliveryCountryId
        {
            get
            {
                return GetProperty(DeliveryCountryIdProperty);
            }
            set
            {
                SetProperty(DeliveryCountryIdProperty, value);
            }
        }

        /// <summary>
        /// CalculateSaleTax resolves this to a country and compares it with DeliveryCountryId. Zero
        /// skips the tax calculation. Unlike DeliveryCountryId, changing it does not recalculate by
        /// itself.
        /// </summary>
        private static readonly PropertyInfo<int> StorageLocationIdProperty =
                RegisterProperty<int>(p => p.StorageLocationId);
        public int StorageLocationId
        {
            get
            {
                return GetProperty(StorageLocationIdProperty);
            }
            set
            {
                SetProperty(StorageLocationIdProperty, value);
            }
        }
        /// <summary>
        /// Earliest allowed invoice date, read from the Limits/MinimumInvoiceCreditNoteDate setting
        /// in DataPortal_Create and PostFetch. It is never written to the database, and null turns
        /// CheckMinimumDateRule off.
        /// </summary>
        private static readonly PropertyInfo<DateTime?> DateInsertMinimumProperty =
                RegisterProperty<DateTime?>(p => p.DateInsertMinimum);
        public DateTime? DateInsertMinimum
        {
            get
            {
                return GetProperty(DateInsertMinimumProperty);
            }
            set
            {
                SetProperty(DateInsertMinimumProperty, value);
            }
        }

        /// <summary>
        /// JobReference, DeliveryNotice and ContactNotice go into parameters of 255 characters on
        /// insert and are not part of the update.
        /// </summary>
        private static readonly PropertyInfo<string> JobReferenceProperty =
                RegisterProperty<string>(p => p.JobReference);
        public string JobReference
        {
            get
            {
                return GetProperty(JobReferenceProperty);
            }
            set
            {
                SetProperty(JobReferenceProperty, value);
            }
        }

        private static readonly PropertyInfo<string> DeliveryNoticeProperty =
                RegisterProperty<string>(p => p.DeliveryNotice);
        public string DeliveryNotice
        {
            get
            {
                return GetProperty(DeliveryNoticeProperty);
            }
            set
            {
                SetProperty(DeliveryNoticeProperty, value);
            }
        }
        private static readonly PropertyInfo<string> ContactNoticeProperty =
                RegisterProperty<string>(p => p.ContactNotice);
        public string ContactNotice
        {
            get
            {
                return GetProperty(ContactNoticeProperty);
            }
            set
            {
                SetProperty(ContactNoticeProperty, value);
            }
        }
        private static readonly PropertyInfo<long> CustomerCurrencyIdProperty =
                RegisterProperty<long>(p => p.CustomerCurrencyId);
        public long CustomerCurrencyId
        {
            get
            {
                return GetProperty(CustomerCurrencyIdProperty);
            }
            set
            {
                SetProperty(CustomerCurrencyIdProperty, value);
            }
        }

        /// <summary>
        /// Sent with precision 16 and scale 6, so up to six decimal places of the factor are
        /// stored, compared with four for the money columns.
        /// </summary>
        private static readonly PropertyInfo<decimal> CustomerCurrencyFactorProperty =
                RegisterProperty<decimal>(p => p.CustomerCurrencyFactor);
        public decimal CustomerCurrencyFactor
        {
            get
            {
                return GetProperty(CustomerCurrencyFactorProperty);
            }
            set
            {
                SetProperty(CustomerCurrencyFactorProperty, value);
            }
        }
        /// <summary>
        /// Property info is internal rather than private. On insert, null is written as DBNull. On
        /// fetch, the raw column value is unboxed into long?.
        /// </summary>
        internal static readonly PropertyInfo<long?> AlternatePaymentDebitorNumberProperty =
                RegisterProperty<long?>(p => p.AlternatePaymentDebitorNumber);
        public long? AlternatePaymentDebitorNumber
        {
            get
            {
                return GetProperty(AlternatePaymentDebitorNumberProperty);

            }
            set
            {
                SetProperty(AlternatePaymentDebitorNumberProperty, value);
            }
        }
        /// <summary>
        /// The property info is named AlternatePaymentDebitorSalesTaxProperty and maps to the
        /// AlternatePaymentDebitorSalesTax column, while the public property is
        /// AlternatePaymentDebitorSalesTaxNumber.
        /// </summary>
        internal static readonly PropertyInfo<string> AlternatePaymentDebitorSalesTaxProperty =
            RegisterProperty<string>(p => p.AlternatePaymentDebitorSalesTaxNumber);
        public string AlternatePaymentDebitorSalesTaxNumber
        {
            get
            {
                return GetProperty(AlternatePaymentDebitorSalesTaxProperty);
            }
            set
            {
                SetProperty(AlternatePaymentDebitorSalesTaxProperty, value);
            }
        }

        /// <summary>
        /// Ties the record to its indent in three places. DataPortal_Insert checks it against
        /// Indent.GetActiveIndentId, AfterInsert adds the price to that indent's
        /// CalculatedSellingPrice, and UpdateChildren passes it to
        /// Indent.RefreshAllStatesFromIndent.
        /// </summary>
        private static readonly PropertyInfo<long> IndentIdProperty =
                RegisterProperty<long>(p => p.IndentId);
        public long IndentId
        {
            get
            {
                return GetProperty(IndentIdProperty);
            }
            set
            {
                SetProperty(IndentIdProperty, value);
            }
        }

        /// <summary>
        /// Prefix, number and suffix are stored with the record on insert and only combined for
        /// display by IndentNumberFull.
        /// </summary>
        private static readonly PropertyInfo<string> IndentNumberPrefixProperty =
                RegisterProperty<string>(p => p.IndentNumberPrefix);
        public string IndentNumberPrefix
        {
            get
            {
                return GetProperty(IndentNumberPrefixProperty);
            }
            set
            {
                SetProperty(IndentNumberPrefixProperty, value);
            }
        }
        private static readonly PropertyInfo<long> IndentNumberProperty =
                RegisterProperty<long>(p => p.IndentNumber);
        public long IndentNumber
        {
            get
            {
                return GetProperty(IndentNumberProperty);
            }
            set
            {
                SetProperty(IndentNumberProperty, value);
            }
        }
        private static readonly PropertyInfo<string> IndentNumberSuffixProperty =
        RegisterProperty<string>(p => p.IndentNumberSuffix);
        public string IndentNumberSuffix
        {
            get
            {
                return GetProperty(IndentNumberSuffixProperty);

            }
            set
            {
                SetProperty(IndentNumberSuffixProperty, value);
            }
        }

        private static readonly PropertyInfo<string> InvoiceNumberPrefixProperty =
                RegisterProperty<string>(p => p.InvoiceNumberPrefix);
        public string InvoiceNumberPrefix
        {
            get
            {
                return GetProperty(InvoiceNumberPrefixProperty);
            }
            set
            {
                SetProperty(InvoiceNumberPrefixProperty, value);
            }
        }
        /// <summary>
        /// The private setter is used only by FetchObject and by Cancel, which resets it to 0.
        /// PrepareInsert sends no InvoiceNumber, so the stored number appears only on the instance
        /// that Save reloads.
        /// </summary>
        private static readonly PropertyInfo<long> InvoiceNumberProperty =
                RegisterProperty<long>(p => p.InvoiceNumber);
        public long InvoiceNumber
        {
            get
            {
                return GetProperty(InvoiceNumberProperty);
            }
            private set
            {
                SetProperty(InvoiceNumberProperty, value);
            }
        }

        private static readonly PropertyInfo<string> InvoiceNumberSuffixProperty =
                RegisterProperty<string>(p => p.InvoiceNumberSuffix);
        public string InvoiceNumberSuffix
        {
            get
            {
                return GetProperty(InvoiceNumberSuffixProperty);
            }
            set
            {
                SetProperty(InvoiceNumberSuffixProperty, value);
            }
        }

        /// <summary>
        /// Backing PODate for DateInsert, and the property CheckMinimumDateRule is attached to.
        /// Assigning it directly, as DataPortal_Create does, skips the payment due date
        /// recalculation that the DateInsert setter performs.
        /// </summary>
        private static readonly PropertyInfo<PODate> DateInsertInternalProperty =
                RegisterProperty<PODate>(p => p.DateInsertInternal);
        public PODate DateInsertInternal
        {
            get
            {
                return GetProperty(DateInsertInternalProperty);
            }
            set
            {
                SetProperty(DateInsertInternalProperty, value);
            }
        }
        /// <summary>
        /// Written by both insert and update. Cancel sets it on the new copy, and UpdateChildren
        /// sets it on the original when the copy is saved.
        /// </summary>
        private static readonly PropertyInfo<bool> IsClosedProperty =
                RegisterProperty<bool>(p => p.IsClosed);
        public bool IsClosed
        {
            get
            {
                return GetProperty(IsClosedProperty);

            }
            set
            {
                SetProperty(IsClosedProperty, value);
            }
        }
        /// <summary>
        /// Only read from the record. Neither PrepareInsert nor PrepareUpdate sends it.
        /// </summary>
        private static readonly PropertyInfo<bool> HasBeenPrintedProperty =
        RegisterProperty<bool>(p => p.HasBeenPrinted);
        public bool HasBeenPrinted
        {
            get
            {
                return GetProperty(HasBeenPrintedProperty);
            }
            set
            {
                SetProperty(HasBeenPrintedProperty, value);
            }
        }
        /// <summary>
        /// Base for percentage amounts in SetAdvancedInvoiceValue and upper limit for
        /// InvoiceSellingPrice in CheckBetragRule.
        /// </summary>
        private static readonly PropertyInfo<decimal> IndentSellingPriceProperty =
                RegisterProperty<decimal>(p => p.IndentSellingPrice);
        public decimal IndentSellingPrice
        {
            get
            {
                return GetProperty(IndentSellingPriceProperty);
            }
            set
            {
                SetProperty(IndentSellingPriceProperty, value);
            }
        }

        /// <summary>
        /// Raw input read according to AdvancedInvoiceType: a percentage of IndentSellingPrice for
        /// Percent, an amount for Currency. Cancel negates it.
        /// </summary>
        private static readonly PropertyInfo<decimal> AdvancedInvoiceValueProperty =
                RegisterProperty<decimal>(p => p.AdvancedInvoiceValue);
        public decimal AdvancedInvoiceValue
        {
            get
            {
                return GetProperty(AdvancedInvoiceValueProperty);
            }
            set
            {
                SetProperty(AdvancedInvoiceValueProperty, value);
            }
        }
        /// <summary>
        /// Decides how AdvancedInvoiceValue is read in SetAdvancedInvoiceValue. It is persisted as
        /// a bit column; see the mapping in FetchObject.
        /// </summary>
        private static readonly PropertyInfo<DiscountMode> AdvancedInvoiceTypeProperty =
                RegisterProperty<DiscountMode>(p => p.AdvancedInvoiceType);
        public DiscountMode AdvancedInvoiceType
        {
            get
            {
                return GetProperty(AdvancedInvoiceTypeProperty);

            }
            set
            {
                SetProperty(AdvancedInvoiceTypeProperty, value);
            }
        }

        /// <summary>
        /// Net amount of this record. The private setter limits changes to SetAdvancedInvoiceValue
        /// and FetchObject. CheckBetragRule validates it, AfterInsert adds it to the indent, and
        /// GetNewLinkInvoiceAdvancedInvoice takes it as the starting remainder.
        /// </summary>
        private static readonly PropertyInfo<decimal> InvoiceSellingPriceProperty =
                RegisterProperty<decimal>(p => p.InvoiceSellingPrice);
        public decimal InvoiceSellingPrice
        {
            get
            {
                return GetProperty(InvoiceSellingPriceProperty);
            }
            private set
            {
                SetProperty(InvoiceSellingPriceProperty, value);
            }
        }

        /// <summary>
        /// Internal setter. It is used as a whole-number percentage, so 19 means 19 per cent in
        /// CalculateSaleTax and InvoiceSellingPriceWithoutTax. It is sent with precision 5 and
        /// scale 2, allowing values up to 999.99.
        /// </summary>
        private static readonly PropertyInfo<decimal> InvoiceSaleTaxPercentProperty =
                RegisterProperty<decimal>(p => p.InvoiceSaleTaxPercent);
        public decimal InvoiceSaleTaxPercent
        {
            get
            {
                return GetProperty(InvoiceSaleTaxPercentProperty);
            }
            internal set
            {
                SetProperty(InvoiceSaleTaxPercentProperty, value);
            }
        }
        /// <summary>
        /// Set by CalculateSaleTax or FetchObject. When it equals InvoiceSellingPrice, the record
        /// counts as untaxed for UseMwst, InvoiceSellingPriceWithoutTax and the SaleTaxIsActiv flag
        /// of new links.
        /// </summary>
        private static readonly PropertyInfo<decimal> InvoiceSellingPriceWithTaxProperty =
                RegisterProperty<decimal>(p => p.InvoiceSellingPriceWithTax);
        public decimal InvoiceSellingPriceWithTax
        {
            get
            {
                return GetProperty(InvoiceSellingPriceWithTaxProperty);
            }
            private set
            {
                SetProperty(InvoiceSellingPriceWithTaxProperty, value);
            }
        }

        /// <summary>
        /// Loaded by FetchObject only. Neither PrepareInsert nor PrepareUpdate sends it.
        /// </summary>
        private static readonly PropertyInfo<decimal> InvoiceBereitsBezahltProperty =
                RegisterProperty<decimal>(p => p.InvoiceBereitsBezahlt);
        public decimal InvoiceBereitsBezahlt
        {
            get
            {
                return GetProperty(InvoiceBereitsBezahltProperty);
            }
            set
            {
                SetProperty(InvoiceBereitsBezahltProperty, value);
            }
        }

        /// <summary>
        /// True on the negated copy that Cancel builds. It makes DataPortal_Insert check the
        /// original's row version and UpdateChildren close the original. Cancel refuses a record
        /// that already has it set.
        /// </summary>
        private static readonly PropertyInfo<bool> IsStornoProperty =
                RegisterProperty<bool>(p => p.IsStorno);
        public bool IsStorno
        {
            get
            {
                return GetProperty(IsStornoProperty);
            }
            set
            {
                SetProperty(IsStornoProperty, value);
            }
        }

        /// <summary>
        /// Cross-reference between an original and its cancel copy. On the copy, Cancel sets it to
        /// the original's id; on the original, UpdateChildren sets it to the copy's id. Any
        /// non-zero value makes Cancel throw AlreadyCanceled.
        /// </summary>
        private static readonly PropertyInfo<long> StornoInvoiceIdProperty =
                RegisterProperty<long>(p => p.StornoInvoiceId);
        public long StornoInvoiceId
        {
            get
            {
                return GetProperty(StornoInvoiceIdProperty);
            }
            set
            {
                SetProperty(StornoInvoiceIdProperty, value);
            }
        }

        /// <summary>
        /// On a cancel copy, holds the original's InvoiceNumberFull, captured by Cancel before
        /// InvoiceNumber is reset to 0.
        /// </summary>
        private static readonly PropertyInfo<string> StornoInvoiceNumberFullProperty =
                RegisterProperty<string>(p => p.StornoInvoiceNumberFull);
        public string StornoInvoiceNumberFull
        {
            get
            {
                return GetProperty(StornoInvoiceNumberFullProperty);

            }
            set
            {
                SetProperty(StornoInvoiceNumberFullProperty, value);
            }
        }
        /// <summary>
        /// Besides being stored, it is passed to Customer.CalculateCreditLimit at the end of
        /// UpdateChildren.
        /// </summary>
        private static readonly PropertyInfo<long> CustomerIdProperty =
                RegisterProperty<long>(p => p.CustomerId);
        public long CustomerId
        {
            get
            {
                return GetProperty(CustomerIdProperty);

            }
            set
            {
                SetProperty(CustomerIdProperty, value);
            }
        }
        private static readonly PropertyInfo<long> CustomerDebitorNumberProperty =
                RegisterProperty<long>(p => p.CustomerDebitorNumber);
        public long CustomerDebitorNumber
        {
            get
            {
                return GetProperty(CustomerDebitorNumberProperty);
            }
            set
            {
                SetProperty(CustomerDebitorNumberProperty, value);
            }
        }

        private static readonly PropertyInfo<string> CustomerNameProperty =
                RegisterProperty<string>(p => p.CustomerName);
        public string CustomerName
        {
            get
            {
                return GetProperty(CustomerNameProperty);
            }
            set
            {
                SetProperty(CustomerNameProperty, value);
            }
        }

        private static readonly PropertyInfo<string> CustomerNameAffexProperty =
                RegisterProperty<string>(p => p.CustomerNameAffex);
        public string CustomerNameAffex
        {
            get
            {
                return GetProperty(CustomerNameAffexProperty);
            }
            set
            {
                SetProperty(CustomerNameAffexProperty, value);
            }
        }
        /// <summary>
        /// Stored as a string and turned back into a Language by Language.GetLanguage on fetch.
        /// CreatePaymentModeString compares it with the company default language to decide whether
        /// descriptions need translating.
        /// </summary>
        private static readonly PropertyInfo<Language> CustomerLanguageIdProperty =
                RegisterProperty<Language>(p => p.CustomerLanguageId);
        public Language CustomerLanguageId
        {
            get
            {
                return GetProperty(CustomerLanguageIdProperty);
            }
            set
            {
                SetProperty(CustomerLanguageIdProperty, value);
            }
        }
        private static readonly PropertyInfo<long> CustomerPhoneContactDetailIdProperty =
                RegisterProperty<long>(p => p.CustomerPhoneContactDetailId);
        public long CustomerPhoneContactDetailId
        {
            get
            {
                return GetProperty(CustomerPhoneContactDetailIdProperty);

            }
            set
            {
                SetProperty(CustomerPhoneContactDetailIdProperty, value);
            }
        }

        private static readonly PropertyInfo<string> CustomerPhoneContactDetailValueProperty =
                RegisterProperty<string>(p => p.CustomerPhoneContactDetailValue);
        public string CustomerPhoneContactDetailValue
        {
            get
            {
                return GetProperty(CustomerPhoneContactDetailValueProperty);
            }
            set
            {
                SetProperty(CustomerPhoneContactDetailValueProperty, value);
            }
        }
        private static readonly PropertyInfo<string> CustomerSalesTaxProperty =
                       RegisterProperty<string>(p => p.CustomerSalesTax);
        public string CustomerSalesTax
        {
            get
            {
                return GetProperty(CustomerSalesTaxProperty);
            }
            set
            {
                SetProperty(CustomerSalesTaxProperty, value);
            }
        }
        /// <summary>
        /// Creator id and names are written on insert, with names limited to 80 characters by the
        /// parameter size, and are not changed by update.
        /// </summary>
        private static readonly PropertyInfo<long> CreatorIdProperty =
                    RegisterProperty<long>(p => p.CreatorId);
        public long CreatorId
        {
            get
            {
                return GetProperty(CreatorIdProperty);

            }
            set
            {
                SetProperty(CreatorIdProperty, value);
            }
        }

        private static readonly PropertyInfo<string> CreatorFirstNameProperty =
                       RegisterProperty<string>(p => p.CreatorFirstName);
        public string CreatorFirstName
        {
            get
            {
                return GetProperty(CreatorFirstNameProperty);
            }
            set
            {
                SetProperty(CreatorFirstNameProperty, value);
            }
        }

        private static readonly PropertyInfo<string> CreatorLastNameProperty =
                       RegisterProperty<string>(p => p.CreatorLastName);
        public string CreatorLastName
        {
            get
            {
                return GetProperty(CreatorLastNameProperty);
            }
            set
            {
                SetProperty(CreatorLastNameProperty, value);
            }
        }

        /// <summary>
        /// Notice and Warning, together with CustomerNotice and CustomerWarning, are among the few
        /// texts that PrepareUpdate writes back.
        /// </summary>
        private static readonly PropertyInfo<string> NoticeProperty =
                RegisterProperty<string>(p => p.Notice);
        public string Notice
        {
            get
            {
                return GetProperty(NoticeProperty);
            }
            set
            {
                SetProperty(NoticeProperty, value);
            }
        }
        private static readonly PropertyInfo<string> WarningProperty =
                RegisterProperty<string>(p => p.Warning);
        public string Warning
        {
            get
            {
                return GetProperty(WarningProperty);

            }
            set
            {
                SetProperty(WarningProperty, value);
            }
        }
        /// <summary>
        /// Header, footer, customer and own texts go into NVarChar parameters without a length on
        /// insert, and update leaves them unchanged.
        /// </summary>
        private static readonly PropertyInfo<string> HeaderTextProperty =
                RegisterProperty<string>(p => p.HeaderText);
        public string HeaderText
        {
            get
            {
                return GetProperty(HeaderTextProperty);
            }
            set
            {
                SetProperty(HeaderTextProperty, value);
            }
        }
        private static readonly PropertyInfo<string> FooterTextProperty =
                RegisterProperty<string>(p => p.FooterText);
        public string FooterText
        {
            get
            {
                return GetProperty(FooterTextProperty);
            }
            set
            {
                SetProperty(FooterTextProperty, value);
            }
        }
        private static readonly PropertyInfo<string> CustomerTextProperty =
                RegisterProperty<string>(p => p.CustomerText);
        public string CustomerText
        {
            get
            {
                return GetProperty(CustomerTextProperty);
            }
            set
            {
                SetProperty(CustomerTextProperty, value);
            }
        }

        private static readonly PropertyInfo<string> OwnTextProperty =
                RegisterProperty<string>(p => p.OwnText);
        public string OwnText
        {
            get
            {
                return GetProperty(OwnTextProperty);
            }
            set
            {
                SetProperty(OwnTextProperty, value);
            }
        }
        /// <summary>
        /// Protected property info. NotEmptyGuidRule rejects Guid.Empty here with
        /// PleaseSelectANumberRange, so the object stays invalid until a number range is chosen.
        /// </summary>
        protected static readonly PropertyInfo<Guid> NumberRangeIdProperty =
                RegisterProperty<Guid>(p => p.NumberRangeId);
        public Guid NumberRangeId
        {
            get
            {
                return GetProperty(NumberRangeIdProperty);
            }
            set
            {
                SetProperty(NumberRangeIdProperty, value);
            }
        }
        /// <summary>
        /// Nullable. Insert sends DBNull for null, and FetchObject unboxes the raw column value
        /// into long?.
        /// </summary>
        private static readonly PropertyInfo<long?> IndentAdministrativeUserIdProperty =
                RegisterProperty<long?>(p => p.IndentAdministrativeUserId);
        public long? IndentAdministrativeUserId
        {
            get
            {
                return GetProperty(IndentAdministrativeUserIdProperty);

            }
            set
            {
                SetProperty(IndentAdministrativeUserIdProperty, value);
            }
        }
        private static readonly PropertyInfo<string> CustomerNoticeProperty =
                       RegisterProperty<string>(p => p.CustomerNotice);
        public string CustomerNotice
        {
            get
            {
                return GetProperty(CustomerNoticeProperty);
            }
            set
            {
                SetProperty(CustomerNoticeProperty, value);
            }
        }

        private static readonly PropertyInfo<string> CustomerWarningProperty =
                RegisterProperty<string>(p => p.CustomerWarning);
        public string CustomerWarning
        {
            get
            {
                return GetProperty(CustomerWarningProperty);
            }
            set
            {
                SetProperty(CustomerWarningProperty, value);
            }
        }
        /// <summary>
        /// The three bank fields are written on both insert and update, with parameter lengths 255,
        /// 34 and 11 matching the POMaxLength rules in AddCustomRules.
        /// </summary>
        private static readonly PropertyInfo<string> BankAccountOwnerProperty =
                RegisterProperty<string>(p => p.BankAccountOwner);
        public string BankAccountOwner
        {
            get
            {
                return GetProperty(BankAccountOwnerProperty);
            }
            set
            {
                SetProperty(BankAccountOwnerProperty, value);
            }
        }
        private static readonly PropertyInfo<string> BankAccountIBANProperty =
                RegisterProperty<string>(p => p.BankAccountIBAN);
        public string BankAccountIBAN
        {
            get
            {
                return GetProperty(BankAccountIBANProperty);
            }
            set
            {
                SetProperty(BankAccountIBANProperty, value);
            }
        }
        private static readonly PropertyInfo<string> BankAccountBICProperty =
                RegisterProperty<string>(p => p.BankAccountBIC);
        public string BankAccountBIC
        {
            get
            {
                return GetProperty(BankAccountBICProperty);
            }
            set
            {
                SetProperty(BankAccountBICProperty, value);
            }
        }

        #endregion
        #region ComputedvaluesForView
       
        /// <summary>
        /// Gets the share of payment tax on the current invoice in currency
        /// </summary>
        public decimal InvoiceSaleTaxValue
        {
            get
            {
                // Tax share as the with-tax price minus the net price, rounded to two places. With
                // 119 and 19 per cent, the result is 119 - 100 = 19. When UseMwst is false, both
                // prices are equal and the result is 0.
                invoiceSaleTaxValue = InvoiceSellingPriceWithTax - InvoiceSellingPriceWithoutTax;
                return Math.Round(invoiceSaleTaxValue, 2);
            }
        }

        /// <summary>
        /// Gets the selling price without payment tax.
        /// </summary>
        public decimal InvoiceSellingPriceWithoutTax
        {
            get
            {
                // UseMwst is false when the with-tax price already equals the net price. Dividing
                // by the percentage then would remove tax that was never added, so the with-tax
                // value is returned unchanged.
                if (!UseMwst)
                {
                    return InvoiceSellingPriceWithTax;
                }
                // Reverses the markup: 119 / (1 + 19 / 100) = 119 / 1.19 = 100. The result is not
                // rounded, so it can carry more decimal places than the stored prices.
                return InvoiceSellingPriceWithTax / (1 + InvoiceSaleTaxPercent / 100);
            }
        }

        public string IndentNumberFull
        {
            get
            {
                // Plain string concatenation, so null parts count as empty and the number has no
                // padding. Prefix AB, number 42 and an empty suffix give AB42.
                return IndentNumberPrefix + IndentNumber + IndentNumberSuffix;
            }
        }

        public string InvoiceNumberFull
        {
            get
            {
                return InvoiceNumberPrefix + InvoiceNumber + InvoiceNumberSuffix;
            }
        }

        public DateTime DateInsert
        {
            get
            {
                // Exposes only the date part of DateInsertInternal, dropping any time of day.
                return DateInsertInternal.Date;
            }
            set
            {
                DateInsertInternal = value;
                // Recalculating here keeps PaymentDueDate in step with the invoice date.
                // FetchObject assigns the stored PaymentDueDate after DateInsert, so on load the
                // stored value replaces the one computed here.
                CalculatePaymentDueDate();
            }
        }
        public string XMLDateInsert
        {
            get
            {
                // The fixed ddMMyyyy format with invariant culture yields eight digits without
                // separators, whatever the current user's locale.
                return DateInsert.Date.ToString("ddMMyyyy", System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public string XMLUpdateTime
        {
            get
            {
                return UpdateTime.Date.ToString("ddMMyyyy", System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public string XMLMonth
        {
            get
            {
                // The % prefix makes a single M a custom format, so month 3 gives "3" with no
                // leading zero.
                return DateInsert.Date.ToString("%M", System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public string XMLYear
        {
            get
            {
                // %y gives the year within the century without padding, so a year ending in 05
                // gives "5".
                return DateInsert.Date.ToString("%y", System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        public string XMLInvoiceSellingPriceWithTax
        {
            get
            {
                // Rounds to two places with Math.Round's default banker's rounding, unlike the
                // away-from-zero rounding in SetAdvancedInvoiceValue, and prints a dot as the
                // decimal separator. For example, 119.4567 gives "119.46".
                return Math.Round(InvoiceSellingPriceWithTax, 2).ToString(System.Globalization.CultureInfo.InvariantCulture).Replace(",", ".");
            }
        }

        /// <summary>
        /// Starts as the moment the object was constructed. FetchObject replaces it with the stored
        /// UpdateTime, and no parameter sends it back to the database.
        /// </summary>
        private SmartDate updateTime = new SmartDate(DateTime.Now);
        public SmartDate UpdateTime
        {
            get
            {
                return updateTime;
            }
        }

        /// <summary>
        /// Display text taken from the list's own ToString. The text stored on insert is built
        /// separately by CreatePaymentModeString.
        /// </summary>
        [Bindable(true)]
        public string PaymentModeString
        {
            get
            {
                return PaymentModeArray.ToString();
            }
        }
        #endregion
        /// <summary>
        /// the type of the element
        /// </summary>
        public PrimaryReferenceType ReferenceType
        {
            get
            {
                // Fixed value; every instance reports AdvancedInvoice, the same as OwnerType.
                return PrimaryReferenceType.AdvancedInvoice;
            }
        }
        public string PostCountryTranslated
        {
            get
            {
                CanReadProperty(nameof(PostCountryTranslated));
                // An unknown CountryId on the post address yields an empty string. Otherwise the
                // country name is translated into the post address's own language, not the
                // customer language.
                var country = CountryList.GetCountry(Address.PostAddress.CountryId);
                if (country == null)
                {
                    return string.Empty;
                }
                return TranslatorClass.GetLanguageString(country.CountryName, Address.PostAddress.Language);
            }
        }

        /// <summary>
        /// Starts as an empty list so a new object can be iterated by
        /// GetNewLinkInvoiceAdvancedInvoice and UpdateChildren. FetchChildren replaces the whole
        /// instance, and Cancel flags every entry.
        /// </summary>
        private LinkInvoiceAdvancedInvoiceList myLinkInvoiceAdvancedInvoiceList = LinkInvoiceAdvancedInvoiceList.CreateList();
        public LinkInvoiceAdvancedInvoiceList MyLinkInvoiceAdvancedInvoiceList
        {
            get
            {
                return myLinkInvoiceAdvancedInvoiceList;
            }
        }

        #region IOwner implementation
        /// <summary>
        /// Get the current type of the advanced invoice
        /// </summary>
        public PrimaryReferenceType OwnerType
        {
            get
            {
                return PrimaryReferenceType.AdvancedInvoice;
            }
        }
        public long OwnerId
        {
            get
            {
                // PrimaryId, which PostInsert replaces with the id returned by the insert. Before
                // the first save of a cancel copy, it still carries the original's id.
                return PrimaryId;
            }
        }
        #endregion
        #region TemplateVarablesOnly
        /// <summary>
        /// Template values split DateInsert into parts with invariant culture. The plain forms pad,
        /// so day 7 gives "07", month 3 gives "03" and yy gives two digits. The Single forms use a
        /// %-prefixed one-letter format and drop the padding. YearFull gives all four digits.
        /// </summary>
        public string XMLInsertDateDay
        {
            get
            {
                return DateInsert.Date.ToString("dd", System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        public string XMLInsertDateDaySingle
        {
            get
            {
                return DateInsert.Date.ToString("%d", System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        public string XMLInsertDateMonth
        {
            get
            {
                return DateInsert.Date.ToString("MM", System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        public string XMLInsertDateMonthSingle
        {
            get
            {
                return DateInsert.Date.ToString("%M", System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        public string XMLInsertDateYear
        {
            get
            {
                return DateInsert.Date.ToString("yy", System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        public string XMLInsertDateYearSingle
        {
            get
            {
                return DateInsert.Date.ToString("%y", System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        public string XMLInsertDateYearFull
        {
            get
            {
                return DateInsert.Date.ToString("yyyy", System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        /// <summary>
        /// Loaded from the ExportDate column on fetch. It has no setter and is sent by neither
        /// insert nor update.
        /// </summary>
        private SmartDate exportDate;
        public SmartDate ExportDate
        {
            get
            {
                return exportDate;
            }
        }
        public decimal IndentExistingAdvancedInvoiceSellingPriceSum
        {
            get;
            set;
        }

        public bool UseMwst
        {
            get
            {
                // Derived, not stored: true only when CalculateSaleTax produced a with-tax price
                // different from the net price. A tax percent of zero or a net price of zero
                // therefore also yields false, even when tax applied.
                return InvoiceSellingPriceWithTax != InvoiceSellingPrice;
            }
        }
        #endregion

        protected override void AddCustomRules()
        {
            // CheckBetragRule and CheckMinimumDateRule are the private classes below. Each reads
            // other properties of the target, not only its primary property.
            BusinessRules.AddRule(new CheckBetragRule(InvoiceSellingPriceProperty));
            BusinessRules.AddRule(new CheckMinimumDateRule(DateInsertInternalProperty));
            BusinessRules.AddRule(new NotEmptyGuidRule(NumberRangeIdProperty, "PleaseSelectANumberRange"));
            
            // Priority 0 runs the length checks before the pattern checks at priority 1. With
            // CSLA's default processing, rules of higher priority are skipped once a lower one has
            // failed, so an overlong value reports only the length error.
            BusinessRules.AddRule(new POMaxLength(BankAccountOwnerProperty,255) { Priority = 0 });
            BusinessRules.AddRule(new POMaxLength(BankAccountIBANProperty, 34) { Priority = 0 });
            // The whole pattern is optional, so an empty string passes. Otherwise it needs two
            // letters, two digits and up to 30 letters or digits: AB12CD34 passes, 12AB fails. \z
            // anchors at the very end, so a trailing newline fails.
            BusinessRules.AddRule(new PORegExMatch(BankAccountIBANProperty, "^([a-zA-Z]{2}[0-9]{2}[a-zA-Z0-9]{0,30}){0,1}\\z") { Priority = 1 });
            BusinessRules.AddRule(new POMaxLength(BankAccountBICProperty, 11) { Priority = 0 });
            // Also optional. Otherwise it needs six letters followed by either 2 or 5 letters or
            // digits, so only 8- and 11-character values pass.
            BusinessRules.AddRule(new PORegExMatch(BankAccountBICProperty, "^([a-zA-Z]{6}([a-zA-Z0-9]{2}|[a-zA-Z0-9]{5})){0,1}\\z") { Priority = 1 });
        }

        /// <summary>
        /// Adds an error to DateInsertInternal when DateInsert falls before DateInsertMinimum. With
        /// no minimum configured it adds nothing.
        /// </summary>
        private class CheckMinimumDateRule : BusinessRule
        {
            public CheckMinimumDateRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }
            protected override void Execute(RuleContext context)
            {
                // The as cast returns null for any other target type, and the rule then adds no
                // result instead of throwing.
                AdvancedInvoice advancedInvoice = context.Target as AdvancedInvoice;
                if (advancedInvoice == null) { return; }

                string message;
                if (advancedInvoice.DateInsertMinimum != null)
                {
                    // Only strictly earlier dates fail, so the minimum day itself passes. The
                    // message shows the minimum as a short date in the current culture.
                    if (advancedInvoice.DateInsert < advancedInvoice.DateInsertMinimum.Value)
                    {
                        message =
                            DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>()
                                                       .GetLanguageStringFormat("MinimumInvoiceDate_0",
                                                                                advancedInvoice.DateInsertMinimum.Value.ToString("d"));
                        context.AddErrorResult(PrimaryProperty, message);
                    }
                }
            }
        }

        /// <summary>
        /// Just a simple for checking for a probelem. In other cases the user could have the possibility to brake the system
        /// </summary>
        private class CheckBetragRule : BusinessRule
        {
            public CheckBetragRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                // The target cast works like the one in CheckMinimumDateRule: another target type
                // produces no result.
                AdvancedInvoice advancedInvoice = context.Target as AdvancedInvoice;

                if (advancedInvoice == null) { return; }

                // With IndentSellingPrice 1000 and InvoiceSellingPrice 1200, this adds
                // CantCalulateMoreThanIndentPrice. Negative prices, as produced by Cancel, pass
                // this comparison.
                if (advancedInvoice.InvoiceSellingPrice > advancedInvoice.IndentSellingPrice)
                {
                    string errorMessage =
                        DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("CantCalulateMoreThanIndentPrice");
                    context.AddErrorResult(PrimaryProperty, errorMessage);
                }

                // Zero is checked separately from the upper limit, and both messages can be added
                // in the same run.
                if (advancedInvoice.InvoiceSellingPrice == 0)
                {
                    string errorMessage =
                        DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("CantCreateAdvancedInvoiceWithoutPrice");
                    context.AddErrorResult(PrimaryProperty, errorMessage);
                }
            }
        }


        [Transactional(TransactionalTypes.TransactionScope)]
        public new AdvancedInvoice Save()
        {
            // base.Save returns the saved instance, which is then reloaded by primary key inside
            // the transaction. The caller gets every column as stored, including InvoiceNumber,
            // which PrepareInsert does not send. Callers must continue with the returned object.
            var returnObj = base.Save();
            returnObj = GetByPrimaryId(returnObj.PrimaryId);
            return returnObj;
        }

        /// <summary>
        /// Non-public, so instances come through the data portal and the static members of this
        /// class.
        /// </summary>
        protected AdvancedInvoice()
        { }

        [RunLocal]
        protected override void DataPortal_Create()
        {
            // Marked RunLocal, so it runs where it is called. It loads the minimum date limit,
            // then sets the date to today through DateInsertInternal, which skips the due-date
            // recalculation, and only then lets the base class finish creating the object.
            var setting = POSettings.GetSettingObject(false);
            var nullDate = setting.GetSettingNullableDate("Limits", "MinimumInvoiceCreditNoteDate");
            DateInsertMinimum = nullDate;
            DateInsertInternal = new PODate(DateTime.Today);
            base.DataPortal_Create();
        }

        protected override void PrepareFetch(Devart.Data.SqlServer.SqlCommand cm, GetByIdCriteria criteria)
        {
            // GetDetailsById yields several result sets: FetchObject reads the first and
            // FetchChildren the next three, in a fixed order.
            SQLAdvancedInvoice.GetDetailsById.PrepareSqlCommand(cm);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(AdvancedInvoiceColumns.AdvancedInvoiceId), criteria.PrimaryId);
        }

        protected override void FetchObject(Csla.Data.SafeDataReader dr)
        {
            // Assignments inside BypassPropertyChecks skip CSLA authorization and business rule
            // checks, so loading a stored record does not raise validation errors. Custom setter
            // code such as the DateInsert recalculation still runs.
            using (BypassPropertyChecks)
            {
                TIMESTAMP = (byte[])dr[AdvancedInvoiceColumns.TIMESTAMP.ToString()];
                AdvancedInvoiceValue = dr.GetDecimal(AdvancedInvoiceColumns.AdvancedInvoiceValue.ToString());
                CreatorFirstName = dr.GetString(AdvancedInvoiceColumns.CreatorFirstName.ToString());
                CreatorId = dr.GetInt64(AdvancedInvoiceColumns.CreatorId.ToString());
                CreatorLastName = dr.GetString(AdvancedInvoiceColumns.CreatorLastName.ToString());
                CustomerCurrencyId = dr.GetInt64("CustomerCurrencyId");
                CustomerCurrencyFactor = dr.GetDecimal("CustomerCurrencyFactor");
                CustomerDebitorNumber = dr.GetInt64(AdvancedInvoiceColumns.CustomerDebitorNumber.ToString());
                CustomerId = dr.GetInt64(AdvancedInvoiceColumns.CustomerId.ToString());
                CustomerLanguageId = Language.GetLanguage(dr.GetString(AdvancedInvoiceColumns.CustomerLanguageId.ToString()));
                CustomerName = dr.GetString(AdvancedInvoiceColumns.CustomerName.ToString());
                CustomerNameAffex = dr.GetString(AdvancedInvoiceColumns.CustomerNameAffex.ToString());
                CustomerPhoneContactDetailId = dr.GetInt64(AdvancedInvoiceColumns.CustomerPhoneContactDetailId.ToString());
                CustomerPhoneContactDetailValue = dr.GetString(AdvancedInvoiceColumns.CustomerPhoneContactDetailValue.ToString());
                CustomerSalesTax = dr.GetString(AdvancedInvoiceColumns.CustomerSalesTax.ToString());
                CustomerText = dr.GetString(AdvancedInvoiceColumns.CustomerText.ToString());
                // The DateInsert setter also recalculates PaymentDueDate. The stored due date read
                // further down overwrites that result.
                DateInsert = dr.GetSmartDate(AdvancedInvoiceColumns.DateInsert.ToString());
                FooterText = dr.GetString(AdvancedInvoiceColumns.FooterText.ToString());
                HasBeenPrinted = dr.GetBoolean(AdvancedInvoiceColumns.HasBeenPrinted.ToString());
                HeaderText = dr.GetString(AdvancedInvoiceColumns.HeaderText.ToString());
                IndentId = dr.GetInt64(AdvancedInvoiceColumns.IndentId.ToString());
                IndentNumber = dr.GetInt64(AdvancedInvoiceColumns.IndentNumber.ToString());
                IndentNumberPrefix = dr.GetString(AdvancedInvoiceColumns.IndentNumberPrefix.ToString());
                IndentNumberSuffix = dr.GetString(AdvancedInvoiceColumns.IndentNumberSuffix.ToString());
                IndentSellingPrice = dr.GetDecimal(AdvancedInvoiceColumns.IndentSellingPrice.ToString());
                InvoiceBereitsBezahlt = dr.GetDecimal(AdvancedInvoiceColumns.InvoiceBereitsBezahlt.ToString());
                InvoiceNumber = dr.GetInt64(AdvancedInvoiceColumns.InvoiceNumber.ToString());
                InvoiceNumberPrefix = dr.GetString(AdvancedInvoiceColumns.InvoiceNumberPrefix.ToString());
                InvoiceNumberSuffix = dr.GetString(AdvancedInvoiceColumns.InvoiceNumberSuffix.ToString());
                InvoiceSaleTaxPercent = dr.GetDecimal(AdvancedInvoiceColumns.InvoiceSaleTaxPercent.ToString());
                InvoiceSellingPrice = dr.GetDecimal(AdvancedInvoiceColumns.InvoiceSellingPrice.ToString());
                InvoiceSellingPriceWithTax = dr.GetDecimal(AdvancedInvoiceColumns.InvoiceSellingPriceWithTax.ToString());
                IsClosed = dr.GetBoolean(AdvancedInvoiceColumns.IsClosed.ToString());
                IsStorno = dr.GetBoolean(AdvancedInvoiceColumns.IsStorno.ToString());
                Warning = dr.GetString("Warning");
                Notice = dr.GetString("Notice");
                OwnText = dr.GetString(AdvancedInvoiceColumns.OwnText.ToString());
                PrimaryId = dr.GetInt64(AdvancedInvoiceColumns.AdvancedInvoiceId.ToString());
                StornoInvoiceId = dr.GetInt64(AdvancedInvoiceColumns.StornoInvoiceId.ToString());
                StornoInvoiceNumberFull = dr.GetString(AdvancedInvoiceColumns.StornoInvoiceNumberFull.ToString());
                // These are plain fields rather than registered properties, so they are assigned
                // directly.
                updateTime = dr.GetSmartDate(AdvancedInvoiceColumns.UpdateTime.ToString());
                exportDate = dr.GetSmartDate(AdvancedInvoiceColumns.ExportDate.ToString());
                ExportNumber = dr.GetString("ExportNumber");
                PaymentDueDate = dr.GetPODate("PaymentDueDate");
                // The bit column maps false to Percent and true to Currency.
                if (!dr.GetBoolean(AdvancedInvoiceColumns.AdvancedInvoiceType.ToString()))
                {
                    AdvancedInvoiceType = DiscountMode.Percent;
                }
                else
                {
                    AdvancedInvoiceType = DiscountMode.Currency;
                }
                // Raw column values are unboxed into the nullable type here and for
                // IndentAdministrativeUserId.
                AlternatePaymentDebitorNumber = (long?)dr.GetValue("AlternatePaymentDebitorNumber");
                AlternatePaymentDebitorSalesTaxNumber = dr.GetString("AlternatePaymentDebitorSalesTax");
                CustomerTaxId = dr.GetString("CustomerTaxId");
                AgentId = dr.GetInt64("AgentId");
                AgentFirstName = dr.GetString("AgentFirstName");
                AgentLastName = dr.GetString("AgentLastName");
                DeliveryCountryId = dr.GetInt32("DeliveryCountryId");
                StorageLocationId = dr.GetInt32("StorageLocationId");
                JobReference = dr.GetString("JobReference");
                DeliveryNotice = dr.GetString("DeliveryNotice");
                ContactNotice = dr.GetString("ContactNotice");
                NumberRangeId = dr.GetGuid("NumberRangeId");
                IndentAdministrativeUserId = (long?) dr.GetValue("IndentAdministrativeUserId");
                CustomerWarning = dr.GetString("CustomerWarning");
                CustomerNotice = dr.GetString("CustomerNotice");
                BankAccountOwner = dr.GetString("BankAccountOwner");
                BankAccountIBAN = dr.GetString("BankAccountIBAN");
                BankAccountBIC = dr.GetString("BankAccountBIC");
            }
        }


        protected override void PostFetch()
        {
            // Shows payment mode descriptions in the post address's language. The minimum date is
            // not stored with the record, so each load reads it from settings again, as
            // DataPortal_Create does.
            PaymentModeArray.ShowLanguage = Address.PostAddress.Language;
            var setting = POSettings.GetSettingObject(false);
            var nullDate = setting.GetSettingNullableDate("Limits", "MinimumInvoiceCreditNoteDate");
            DateInsertMinimum = nullDate;
        }

        protected override void FetchChildren(Csla.Data.SafeDataReader dr)
        {
            // Each NextResult advances to the next set returned by GetDetailsById. The order
            // address, invoice links, payment modes must match the command, or each reader would
            // parse another set's columns.
            dr.NextResult();
            LoadProperty(AddressProperty, InvoiceAddress.FetchOject(dr));
            dr.NextResult();
            myLinkInvoiceAdvancedInvoiceList = LinkInvoiceAdvancedInvoiceList.GetList(dr);
            dr.NextResult();
            LoadProperty(PaymentModeArrayProperty, AssignedPaymentModeList<AdvancedInvoicePaymentModeList, AdvancedInvoicePaymentMode>.GetAssignedPaymentModeList(dr));
        }


        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Insert()
        {
            // A cancel copy still carries the original's PrimaryId here, because PostInsert sets
            // the new id only after the insert. That id is used to read the original's current
            // TIMESTAMP. A mismatch with the one loaded by Cancel throws NotCancelableException,
            // while finding no row skips the check.
            if (IsStorno == true)
            {
                var getValueFromTableCommandParameter = new GetValueFromTableCommandParameter("AdvancedInvoice",
                                                                                              "TIMESTAMP",
                                                                                              "AdvancedInvoiceId",
                                                                                              PrimaryId);
                var returnObj = GetValueFromTableCommand.Execute(getValueFromTableCommandParameter);
                if (returnObj.Count == 1)
                {
                    if (!TIMESTAMP.SequenceEqual((Byte[])returnObj[0]["TIMESTAMP"]))
                    {
                        throw new NotCancelableException("AdvancedInvoiceChangedSinceLoadCancelNotPossible");
                    }
                }
            }

            // If GetActiveIndentId returns a different id for this IndentId, nothing is written
            // and InvalidOperationException is thrown with
            // IndentChangedCreateAdvancedInvoiceNotPossible.
            var actualIndentId = Indent.GetActiveIndentId(IndentId);
            if (actualIndentId != this.IndentId)
            {
                throw new InvalidOperationException("IndentChangedCreateAdvancedInvoiceNotPossible");
            }

            base.DataPortal_Insert();
        }

        protected override void PrepareInsert(Devart.Data.SqlServer.SqlCommand cm)
        {
            // Built before the command is prepared, because it may load PaymentModeEdit records to
            // get texts in the default language.
            string paymentModeString = CreatePaymentModeString();


            SQLAdvancedInvoice.Insert.PrepareSqlCommand(cm);
            // The DiscountMode value goes into a bit parameter; FetchObject reads false back as
            // Percent and true as Currency.
            cm.Parameters.Add("AdvancedInvoiceType", Devart.Data.SqlServer.SqlType.Bit).Value = this.AdvancedInvoiceType;
            var param = cm.Parameters.Add("AdvancedInvoiceValue", Devart.Data.SqlServer.SqlType.Decimal);
            param.Value = this.AdvancedInvoiceValue;
            // Money parameters use precision 16 and scale 4, so up to four decimal places are
            // kept.
            param.Precision = 16;
            param.Scale = 4;
            cm.Parameters.Add("CreatorFirstName", Devart.Data.SqlServer.SqlType.NVarChar, 80).Value = this.CreatorFirstName;
            cm.Parameters.Add("CreatorId", Devart.Data.SqlServer.SqlType.BigInt).Value = this.CreatorId;
            cm.Parameters.Add("CreatorLastName", Devart.Data.SqlServer.SqlType.NVarChar, 80).Value = this.CreatorLastName;
            cm.Parameters.Add("CustomerDebitorNumber", Devart.Data.SqlServer.SqlType.BigInt).Value = this.CustomerDebitorNumber;
            cm.Parameters.Add("CustomerId", Devart.Data.SqlServer.SqlType.BigInt).Value = this.CustomerId;
            cm.Parameters.Add("CustomerLanguageId", Devart.Data.SqlServer.SqlType.NVarChar,15).Value = this.CustomerLanguageId;
            cm.Parameters.Add("CustomerName", Devart.Data.SqlServer.SqlType.NVarChar, 80).Value =this.CustomerName;
            cm.Parameters.Add("CustomerNameAffex", Devart.Data.SqlServer.SqlType.NVarChar, 80).Value = this.CustomerNameAffex;
            cm.Parameters.Add("CustomerPhoneContactDetailId", Devart.Data.SqlServer.SqlType.BigInt).Value = this.CustomerPhoneContactDetailId;
            cm.Parameters.Add("CustomerPhoneContactDetailValue", Devart.Data.SqlServer.SqlType.NVarChar, 75).Value = this.CustomerPhoneContactDetailValue;
            cm.Parameters.Add("CustomerSalesTax", Devart.Data.SqlServer.SqlType.NVarChar, 20).Value = this.CustomerSalesTax;
            cm.Parameters.Add("CustomerText", Devart.Data.SqlServer.SqlType.NVarChar).Value = this.CustomerText;
            cm.Parameters.Add("FooterText", Devart.Data.SqlServer.SqlType.NVarChar).Value = this.FooterText;
            cm.Parameters.Add("HeaderText", Devart.Data.SqlServer.SqlType.NVarChar).Value = this.HeaderText;
            cm.Parameters.Add("IndentId", Devart.Data.SqlServer.SqlType.BigInt).Value = this.IndentId;
            cm.Parameters.Add("IndentNumberPrefix", Devart.Data.SqlServer.SqlType.NVarChar, 20).Value = this.IndentNumberPrefix;
            cm.Parameters.Add("IndentNumberSuffix", Devart.Data.SqlServer.SqlType.NVarChar, 20).Value = this.IndentNumberSuffix;
            param = cm.Parameters.Add("IndentSellingPrice", Devart.Data.SqlServer.SqlType.Decimal);
            param.Value = this.IndentSellingPrice;
            param.Precision = 16;
            param.Scale = 4;
            cm.Parameters.Add("IndentNumber", Devart.Data.SqlServer.SqlType.BigInt).Value = this.IndentNumber;
            cm.Parameters.Add("InvoiceNumberPrefix", Devart.Data.SqlServer.SqlType.NVarChar, 20).Value = this.InvoiceNumberPrefix;
            cm.Parameters.Add("InvoiceNumberSuffix", Devart.Data.SqlServer.SqlType.NVarChar, 20).Value = this.InvoiceNumberSuffix;
            param = cm.Parameters.Add("InvoiceSaleTaxPercent", Devart.Data.SqlServer.SqlType.Decimal);
            param.Value = this.InvoiceSaleTaxPercent;
            // Precision 5 and scale 2 allow percentages up to 999.99.
            param.Precision = 5;
            param.Scale = 2;
            param = cm.Parameters.Add("InvoiceSellingPrice", Devart.Data.SqlServer.SqlType.Decimal);
            param.Value = this.InvoiceSellingPrice;
            param.Precision = 16;
            param.Scale = 4;
            param = cm.Parameters.Add("InvoiceSellingPriceWithTax", Devart.Data.SqlServer.SqlType.Decimal);
            param.Value = this.InvoiceSellingPriceWithTax;
            param.Precision = 16;
            param.Scale = 4;
            cm.Parameters.Add("Warning", Devart.Data.SqlServer.SqlType.NVarChar).Value = this.Warning;
            cm.Parameters.Add("Notice", Devart.Data.SqlServer.SqlType.NVarChar).Value = this.Notice;
            cm.Parameters.Add("CustomerWarning", Devart.Data.SqlServer.SqlType.NVarChar).Value = this.CustomerWarning;
            cm.Parameters.Add("CustomerNotice", Devart.Data.SqlServer.SqlType.NVarChar).Value = this.CustomerNotice;
            cm.Parameters.Add("OwnText", Devart.Data.SqlServer.SqlType.NVarChar).Value = this.OwnText;
            cm.Parameters.Add("StornoInvoiceId", Devart.Data.SqlServer.SqlType.BigInt).Value = this.StornoInvoiceId;
            cm.Parameters.Add("StornoInvoiceNumberFull", Devart.Data.SqlServer.SqlType.NVarChar).Value = this.StornoInvoiceNumberFull;
            cm.Parameters.Add("IsStorno", Devart.Data.SqlServer.SqlType.Bit).Value = this.IsStorno;
            cm.Parameters.Add("IsClosed", Devart.Data.SqlServer.SqlType.Bit).Value = this.IsClosed;
            // Reads inside this block skip CSLA read authorization checks, so every field reaches
            // the command.
            using (BypassPropertyChecks)
            {
                cm.Parameters.Add("DateInsert", Devart.Data.SqlServer.SqlType.DateTime).Value = this.DateInsertInternal.DBValue;
                cm.Parameters.Add("PaymentDueDate", Devart.Data.SqlServer.SqlType.DateTime).Value = this.PaymentDueDate.DBValue;
                cm.Parameters.Add("AlternatePaymentDebitorSalesTax", Devart.Data.SqlServer.SqlType.NVarChar, 20).Value = this.AlternatePaymentDebitorSalesTaxNumber;
                // A null alternate debitor number becomes DBNull, since a boxed null would not be
                // sent as a database null.
                cm.Parameters.Add("AlternatePaymentDebitorNumber", Devart.Data.SqlServer.SqlType.BigInt).Value = AlternatePaymentDebitorNumber.HasValue ? AlternatePaymentDebitorNumber.Value : (object)DBNull.Value;
                cm.Parameters.Add("CustomerTaxId", Devart.Data.SqlServer.SqlType.NVarChar, 30).Value = this.CustomerTaxId;
                cm.Parameters.Add("AgentId", Devart.Data.SqlServer.SqlType.BigInt).Value = this.AgentId;
                cm.Parameters.Add("AgentFirstName", Devart.Data.SqlServer.SqlType.NVarChar, 80).Value = this.AgentFirstName;
                cm.Parameters.Add("AgentLastName", Devart.Data.SqlServer.SqlType.NVarChar, 80).Value = this.AgentLastName;
                cm.Parameters.Add("DeliveryCountryId", Devart.Data.SqlServer.SqlType.Int).Value = this.DeliveryCountryId;
                cm.Parameters.Add("StorageLocationId", Devart.Data.SqlServer.SqlType.Int).Value = this.StorageLocationId;
                cm.Parameters.Add("JobReference", Devart.Data.SqlServer.SqlType.NVarChar, 255).Value = this.JobReference;
                cm.Parameters.Add("DeliveryNotice", Devart.Data.SqlServer.SqlType.NVarChar, 255).Value = this.DeliveryNotice;
                cm.Parameters.Add("ContactNotice", Devart.Data.SqlServer.SqlType.NVarChar, 255).Value = this.ContactNotice;
                cm.Parameters.Add("PaymentModeString", Devart.Data.SqlServer.SqlType.NVarChar).Value = paymentModeString;
                cm.Parameters.Add("CustomerCurrencyId", Devart.Data.SqlServer.SqlType.BigInt).Value = this.CustomerCurrencyId;
                param = cm.Parameters.Add("CustomerCurrencyFactor", Devart.Data.SqlServer.SqlType.Decimal);
                param.Value = this.CustomerCurrencyFactor;
                param.Precision = 16;
                param.Scale = 6;
                cm.Parameters.Add("NumberRangeId", Devart.Data.SqlServer.SqlType.Guid).Value = this.NumberRangeId;
                // Same null handling through a cast to object and the null-coalescing operator.
                cm.Parameters.Add("IndentAdministrativeUserId", Devart.Data.SqlServer.SqlType.BigInt).Value = (object)this.IndentAdministrativeUserId ?? DBNull.Value;
                cm.Parameters.Add("BankAccountOwner", Devart.Data.SqlServer.SqlType.NVarChar,255).Value = this.BankAccountOwner;
                cm.Parameters.Add("BankAccountIBAN", Devart.Data.SqlServer.SqlType.NVarChar,34).Value = this.BankAccountIBAN;
                cm.Parameters.Add("BankAccountBIC", Devart.Data.SqlServer.SqlType.NVarChar,11).Value = this.BankAccountBIC;

            }
            // Output parameters return the generated id and the new row version; PostInsert copies
            // them into PrimaryId and TIMESTAMP.
            cm.Parameters.Add("NewAdvancedInvoiceId", Devart.Data.SqlServer.SqlType.BigInt).Direction = System.Data.ParameterDirection.Output;
            cm.Parameters.Add("NewTIMESTAMP", Devart.Data.SqlServer.SqlType.Timestamp).Direction = System.Data.ParameterDirection.Output;
        }
        /// <summary>
        /// Joins the payment mode descriptions with ", " in the company default language. An entry
        /// keeps its own Description when the customer already uses that language or the entry has
        /// no PaymentModeId. Otherwise the stored payment mode is loaded and its default-language
        /// text used, falling back to its Description. Entries Cash and Card give "Cash, Card"; an
        /// empty list gives "".
        /// </summary>
        private string CreatePaymentModeString()
        {
            string paymentModeString;
            var setting = POSettings.GetSettingObject(false);
            var defaultLanguage = setting.GetLanugage("DefaultValues", "DefaultCompanyLanguage");
            var sb = new System.Text.StringBuilder();
            foreach (var element in PaymentModeArray)
            {
                if (CustomerLanguageId == defaultLanguage || element.PaymentModeId == null)
                {
                    // The separator goes before every entry except the first, so the result has no
                    // leading or trailing comma.
                    if (sb.Length == 0)
                        sb.AppendFormat("{0}", element.Description);
                    else
                        sb.AppendFormat(", {0}", element.Description);
                    continue;
                }
                // One PaymentModeEdit load per entry that needs translating. A null PaymentModeId
                // never reaches this line, because the condition above handles it first.
                var actualPaymentmode = PaymentModeEdit.GetById(element.PaymentModeId.Value);
                PaymentModeText text;
                if (actualPaymentmode.TryGetText(out text, defaultLanguage))
                {
                    if (sb.Length == 0)
                        sb.AppendFormat("{0}", text.Description);
                    else
                        sb.AppendFormat(", {0}", text.Description);
                }
                else
                {
                    if (sb.Length == 0)
                        sb.AppendFormat("{0}", actualPaymentmode.Description);
                    else
                        sb.AppendFormat(", {0}", actualPaymentmode.Description);
                }

            }
            paymentModeString = sb.ToString();
            return paymentModeString;
        }


        protected override void PostInsert(Devart.Data.SqlServer.SqlConnection con, Devart.Data.SqlServer.SqlCommand cm)
        {
            // From here on, PrimaryId is the new row's id, replacing the original's id that a
            // cancel copy carried. UpdateChildren relies on this when it writes the copy's id into
            // the original.
            PrimaryId = (long)cm.Parameters["NewAdvancedInvoiceId"].Value;
            TIMESTAMP = (byte[])cm.Parameters["NewTIMESTAMP"].Value;

            // The created event is published only after the new id has been read, so it carries
            // that id.
            var advancedInvoiceCreatedEvent = ServiceBusEventFactory.CreateEvent<AdvancedInvoiceCreatedEvent>();
            advancedInvoiceCreatedEvent.PriId = this.PrimaryId;
            ServiceBusHelper.Publish(advancedInvoiceCreatedEvent);
        }

        /// <summary>
        /// Adds InvoiceSellingPrice to the indent's CalculatedSellingPrice with a relative UPDATE
        /// instead of reading and writing back a total. A cancel copy adds its negative price, so
        /// 500 followed by its cancel of -500 leaves the total as it was before.
        /// </summary>
        protected override void AfterInsert()
        {
            using (var con = Database.GetConnectionManager())
            {
                using (var cm = con.CreateCommand())
                {
                    cm.CommandText = "UPDATE [Indent] SET [CalculatedSellingPrice] = [Indent].[CalculatedSellingPrice] + @newCalculated WHERE [Indent].[IndentId] = @indentId";
                    cm.Parameters.Add("newCalculated", Devart.Data.SqlServer.SqlType.Decimal).Value = this.InvoiceSellingPrice;
                    cm.Parameters.Add("indentId", Devart.Data.SqlServer.SqlType.BigInt).Value = this.IndentId;
                    cm.ExecuteNonQuery();

                    // IndentUpdatedEvent is published after the UPDATE has run, with the indent's
                    // id.
                    var indentUpdatedEvent = ServiceBusEventFactory.CreateEvent<IndentUpdatedEvent>();
                    indentUpdatedEvent.PriId = this.IndentId;
                    ServiceBusHelper.Publish(indentUpdatedEvent);
                }
            }
        }

        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Update()
        {
            // Adds only the TransactionScope around the base update.
            base.DataPortal_Update();
        }


        protected override void PrepareUpdate(Devart.Data.SqlServer.SqlCommand cm)
        {
            // An update writes only the id, StornoInvoiceId, IsClosed, the four warning and notice
            // texts and the bank fields. Amounts, dates, numbers and customer data keep their
            // inserted values.
            SQLAdvancedInvoice.Update.PrepareSqlCommand(cm);
            // The parameter named AdvancedIndentId carries this record's PrimaryId.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_AdvancedInvoice_UpdateParameter.AdvancedIndentId), PrimaryId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_AdvancedInvoice_UpdateParameter.StornoInvoiceId), StornoInvoiceId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_AdvancedInvoice_UpdateParameter.IsClosed), IsClosed);
            cm.Parameters.Add("Warning", Devart.Data.SqlServer.SqlType.NVarChar).Value = this.Warning;
            cm.Parameters.Add("Notice", Devart.Data.SqlServer.SqlType.NVarChar).Value = this.Notice;
            cm.Parameters.Add("CustomerWarning", Devart.Data.SqlServer.SqlType.NVarChar).Value = this.CustomerWarning;
            cm.Parameters.Add("CustomerNotice", Devart.Data.SqlServer.SqlType.NVarChar).Value = this.CustomerNotice;
            cm.Parameters.Add("BankAccountOwner", Devart.Data.SqlServer.SqlType.NVarChar, 255).Value = this.BankAccountOwner;
            cm.Parameters.Add("BankAccountIBAN", Devart.Data.SqlServer.SqlType.NVarChar, 34).Value = this.BankAccountIBAN;
            cm.Parameters.Add("BankAccountBIC", Devart.Data.SqlServer.SqlType.NVarChar, 11).Value = this.BankAccountBIC;
            
            // Starts with the loaded row version and is marked as output; PostUpdate reads the new
            // version from it.
            var param = cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_AdvancedInvoice_UpdateParameter.NewTIMESTAMP), this.TIMESTAMP);
            param.Direction = System.Data.ParameterDirection.Output;
            param.SqlType = Devart.Data.SqlServer.SqlType.Timestamp;
        }

        protected override void PostUpdate(Devart.Data.SqlServer.SqlCommand cm)
        {
            // Refreshing TIMESTAMP keeps later comparisons, such as the one in DataPortal_Insert
            // for a cancel copy, in step with the stored row.
            TIMESTAMP = (byte[])cm.Parameters["@NewTIMESTAMP"].Value;

            var advancedInvoiceUpdatedEvent = ServiceBusEventFactory.CreateEvent<AdvancedInvoiceUpdatedEvent>();
            advancedInvoiceUpdatedEvent.PriId = this.PrimaryId;
            ServiceBusHelper.Publish(advancedInvoiceUpdatedEvent);
        }


        protected override void UpdateChildren(Devart.Data.SqlServer.SqlConnection cn)
        {
            // Registered child objects, such as the payment mode list, are saved first through the
            // field manager.
            base.FieldManager.UpdateChildren(this);

            // After a cancel copy is saved, the original is loaded, pointed at the copy's new id,
            // closed and saved. The fetched original has IsStorno false, so saving it does not
            // enter this branch again. Its non-zero StornoInvoiceId then makes any further Cancel
            // of it throw.
            if (IsStorno)
            {
                var storno = GetByPrimaryId(this.StornoInvoiceId);
                storno.StornoInvoiceId = this.PrimaryId;
                storno.IsClosed = true;
                storno.Save();
            }


            // Link rows are written on the same connection, after Cancel may have flagged them
            // with AdvancedInvoiceIsStorno.
            MyLinkInvoiceAdvancedInvoiceList.Update(cn, this);

            // Indent states and the customer's credit limit are recalculated last, after all rows
            // above have been written.
            Indent.RefreshAllStatesFromIndent(IndentId);

            Customer.CalculateCreditLimit(CustomerId);
        }

        public static AdvancedInvoice CreateForIndent(long indentId)
        {
            // Building an object for an indent is handed entirely to
            // CreateAdvancedInvoiceFromIndentCommand.
            return CreateAdvancedInvoiceFromIndentCommand.Execute(indentId);
        }

        public static AdvancedInvoice Cancel(long advancedInvoiceId)
        {
            // Loads the original, then refuses three cases: a record that is itself a cancel copy,
            // a record that already has a copy, and a record linked to any invoice whose
            // InvoiceIsStorno is false.
            var advancedInvoice = GetByPrimaryId(advancedInvoiceId);

            if (advancedInvoice.IsStorno)
            {
                throw new NotCancelableException("StornoInvoiceNotCancelable");
            }
            if (advancedInvoice.StornoInvoiceId != 0)
            {
                throw new NotCancelableException("AlreadyCanceled");
            }
            if (advancedInvoice.MyLinkInvoiceAdvancedInvoiceList.Any(linkInvoiceAdvancedInvoice => linkInvoiceAdvancedInvoice.InvoiceIsStorno == false))
            {
                throw new NotCancelableException("AdvancedInvoiceUsedInInvoice");
            }
            // MarkNew turns the loaded record into a new one, so Save inserts a fresh row instead
            // of updating the original. The address is marked new as well so it is inserted with
            // the copy.
            advancedInvoice.MarkNew();
            advancedInvoice.Address.MarkAsNew();
            // Read before anything else changes, while PrimaryId and InvoiceNumberFull still
            // describe the original.
            advancedInvoice.StornoInvoiceId = advancedInvoice.PrimaryId;
            advancedInvoice.StornoInvoiceNumberFull = advancedInvoice.InvoiceNumberFull;
            // Reset to 0 on the copy; the reload in Save shows the number the copy was stored
            // with.
            advancedInvoice.InvoiceNumber = 0;
            advancedInvoice.IsStorno = true;
            advancedInvoice.IsClosed = true;
            // Going through the DateInsert setter also recalculates PaymentDueDate from today's
            // date.
            advancedInvoice.DateInsert = new PODate(DateTime.Today);
            // Negating the raw value negates the price in either mode. Currency 500 becomes -500.
            // Percent 25 on an IndentSellingPrice of 2000 becomes -25 / 100 * 2000 = -500. The tax
            // is then recalculated from the negative price.
            advancedInvoice.SetAdvancedInvoiceValue(advancedInvoice.AdvancedInvoiceType, -advancedInvoice.AdvancedInvoiceValue);
            foreach (var item in advancedInvoice.MyLinkInvoiceAdvancedInvoiceList)
            {
                item.AdvancedInvoiceIsStorno = true;
            }
            // Returned unsaved. Only Save performs the row version check, the insert, the indent
            // adjustment and the closing of the original.
            return advancedInvoice;
        }

        public void SetAdvancedInvoiceValue(DiscountMode advancedInvoiceType, decimal advancedInvoiceValue)
        {
            this.AdvancedInvoiceType = advancedInvoiceType;
            this.AdvancedInvoiceValue = advancedInvoiceValue;
            // Currency uses the value as the amount. Percent takes that share of
            // IndentSellingPrice: 1234.56 / 100 * 10 = 123.456.
            this.InvoiceSellingPrice = this.AdvancedInvoiceType == DiscountMode.Currency
                                           ? this.AdvancedInvoiceValue
                                           : (this.IndentSellingPrice / 100) * this.AdvancedInvoiceValue;
            // AwayFromZero rounds 123.456 to 123.46 and a midpoint such as 12.345 to 12.35;
            // negative midpoints round away from zero as well.
            this.InvoiceSellingPrice = Math.Round(InvoiceSellingPrice, 2, MidpointRounding.AwayFromZero);
            // Always followed by the tax calculation, so the with-tax price follows the new net
            // price whenever both location ids are set.
            CalculateSaleTax();
        }

        private void CalculateSaleTax()
        {
            // With either id at zero, nothing is compared and InvoiceSellingPriceWithTax keeps its
            // previous value.
            if (this.StorageLocationId == 0 || this.DeliveryCountryId == 0)
            {
                return;
            }
            var countryId = StorageLocation.GetStorageLocationCountry(this.StorageLocationId);

            // PriceCalculator decides from the post address's SalesTax, the delivery country and
            // the storage location's country whether tax is added.
            var showTax = PriceCalculator.HadToCalculateSaleTax(this.Address.PostAddress.SalesTax, this.DeliveryCountryId, countryId);
            if (showTax)
            {
                // Adds the percentage and rounds away from zero: 500 at 19 per cent gives 500 + 5
                // * 19 = 595.
                this.InvoiceSellingPriceWithTax = this.InvoiceSellingPrice + (this.InvoiceSellingPrice / 100) * this.InvoiceSaleTaxPercent;
                this.InvoiceSellingPriceWithTax = Math.Round(this.InvoiceSellingPriceWithTax, 2, MidpointRounding.AwayFromZero);
            }
            else
            {
                // Without tax, both prices are equal, which UseMwst later reads as untaxed.
                this.InvoiceSellingPriceWithTax = this.InvoiceSellingPrice;
            }
        }

        #region Helpers

        /// <summary>
        /// Gibt ein LinkkInvoiceAdvancedInvoice Objekt zurück aus welchem nur noch das nötige gesetzt werden muss.
        /// </summary>
        internal LinkInvoiceAdvancedInvoice GetNewLinkInvoiceAdvancedInvoice()
        {
            // Remainder of this record not yet used by invoices. With a price of 1000 and links
            // using 300 and 200, plus one of 100 whose InvoiceIsStorno is true, the remainder is
            // 1000 - 300 - 200 = 500.
            var leftOver = InvoiceSellingPrice;

            foreach (var linkItem in myLinkInvoiceAdvancedInvoiceList)
            {
                if (!linkItem.InvoiceIsStorno)
                {
                    leftOver -= linkItem.UsedSellingPrice;
                }
            }

            // Only an exact zero counts as fully used and returns null. Any other remainder yields
            // a link limited to it.
            if (leftOver == 0)
            {
                return null;
            }

            {
                var newLinkInvoiceAdvancedInvoiceObj = LinkInvoiceAdvancedInvoice.NewObject();
                newLinkInvoiceAdvancedInvoiceObj.AdvancedInvoiceId = this.PrimaryId;
                newLinkInvoiceAdvancedInvoiceObj.AdvancedInvoiceSellingPrice = this.InvoiceSellingPrice;
                // Tax counts as active when the two prices differ, the same test UseMwst applies.
                newLinkInvoiceAdvancedInvoiceObj.SaleTaxIsActiv = (this.InvoiceSellingPriceWithTax != this.InvoiceSellingPrice);
                newLinkInvoiceAdvancedInvoiceObj.AdvancedInvoiceSaleTaxPercent = this.InvoiceSaleTaxPercent;
                // UsedSellingPriceMaximum caps the new link at the remainder computed above.
                newLinkInvoiceAdvancedInvoiceObj.UsedSellingPriceMaximum = leftOver;
                newLinkInvoiceAdvancedInvoiceObj.AdvancedInvoiceNumber = this.InvoiceNumber;
                newLinkInvoiceAdvancedInvoiceObj.AdvancedInvoiceNumberPrefix = this.InvoiceNumberPrefix;
                newLinkInvoiceAdvancedInvoiceObj.AdvancedInvoiceNumberSuffix = this.InvoiceNumberSuffix;
                newLinkInvoiceAdvancedInvoiceObj.IndentId = IndentId;
                return newLinkInvoiceAdvancedInvoiceObj;
            }
        }

        internal void CalculatePaymentDueDate()
        {
            // Without payment modes, the due date is the invoice date itself.
            if (PaymentModeArray.Count == 0)
            {
                PaymentDueDate = DateInsert;
                return;
            }
            DateTime? varak = null;
            // Among entries with Skonto 0, the last one in list order wins: the due date is
            // DateInsert plus that entry's PaymentTarget days, so a PaymentTarget of 30 gives a
            // date 30 days later. If no entry has Skonto 0, null is assigned.
            foreach (var varItem in PaymentModeArray)
            {
                if (varItem.Skonto == 0)
                {
                    varak = DateInsert.Date.AddDays(varItem.PaymentTarget);
                }
            }
            PaymentDueDate = varak;
        }
        #endregion
        #region Statics
        /// <summary>
        /// replacement for xml
        /// </summary>
        /// <param name="indentNumber">Indent number to check.</param>
        /// <returns>true when Indent number already exists.</returns>
        public static bool AdvancedInvoiceAlreadyExist(long indentNumber)
        {
            // Uses the same table lookup command as DataPortal_Insert, here reading IndentNumber
            // from AdvancedInvoice rows whose IndentNumber equals the argument. Any row makes the
            // result true, including rows of cancel copies, which keep the indent number.
            var getValueFromTableCommandParameter = new GetValueFromTableCommandParameter("AdvancedInvoice",
                                                                                          "IndentNumber",
                                                                                          "IndentNumber",
                                                                                          indentNumber);
            var returnObj = GetValueFromTableCommand.Execute(getValueFromTableCommandParameter);

            return !(returnObj.Count == 0);
        }

        public static decimal SumAdvancedInvoices(long indentId)
        {
            var salesvalue = 0m;
            // The search is restricted to the given indent, with an empty string as the second
            // argument.
            var invoiceSearchArgument =
                InvoiceSearchArgument.CreateIndentRestricted(indentId,string.Empty);
            var invoiceList =
                InvoiceSearchResultList.Search(invoiceSearchArgument);
            foreach (var invoiceItem in invoiceList)
            {
                // Counts entries that are neither IsStorno nor IsCanceled and whose
                // PrimaryReferenceType is not Invoice. For example, 300 and 200 plus a 100 with
                // IsStorno give 500; an empty result gives 0.
                if (invoiceItem.IsStorno == false
                    && invoiceItem.IsCanceled == false
                    && invoiceItem.PrimaryReferenceType != PrimaryReferenceType.Invoice)
                {
                    salesvalue = salesvalue + invoiceItem.SellingPrice;
                }
            }

            return salesvalue;
        }

        #endregion

        #region Event handler

        protected override void OnChildChanged(ChildChangedEventArgs e)
        {
            base.OnChildChanged(e);

            if (e.PropertyChangedArgs != null)
            {
                // Any child property named SalesTax, such as the one on the post address, re-runs
                // CalculateSaleTax, because that calculation reads Address.PostAddress.SalesTax.
                if (e.PropertyChangedArgs.PropertyName == "SalesTax")
                {
                    CalculateSaleTax();
                }
            }
            // Any change reported by the payment mode list recalculates the due date, whichever
            // property of an entry changed.
            if (e.ChildObject == this.PaymentModeArray)
            {
                CalculatePaymentDueDate();
            }
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            // Only DeliveryCountryId triggers a recalculation here. Changes to StorageLocationId
            // or InvoiceSaleTaxPercent take effect at the next SetAdvancedInvoiceValue, SalesTax
            // change or DeliveryCountryId change.
            switch (propertyName)
            {
                case nameof(DeliveryCountryId):
                    CalculateSaleTax();
                    break;
            }
        }

        #endregion
    }
}
