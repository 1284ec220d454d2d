/*
 * Models a credit note as a CSLA business object that is created from an invoice or from a
 * customer, loaded from one multi-result SQL batch, and saved through prepared insert and update
 * commands inside a transaction scope. The header net and gross amounts can be typed directly
 * through BetragNetto, BetragBrutto and SaleTaxValuePercent, which keep each other in step. They
 * are also recalculated by DoPriceCalculation whenever a child object changes. CheckBetragRule
 * validates those amounts, with opposite sign rules for a cancellation note (IsStorno). Cancelling
 * fetches an existing note and turns it into a new storno note; saving that note also closes the
 * original. After every save the customer's credit limit is recalculated and a
 * CreditNoteCreatedEvent is published.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Csla;
using Csla.Core;
using Csla.Data;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.RightsManagement;
using Beldelin.PromotionalOffice.Common.Security;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.DialogModels;
using Beldelin.PromotionalOffice.Library.DialogModels.StorageLocationSelection;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Helpers.Commands;
using static Beldelin.PromotionalOffice.Library.Helpers.Commands.GetValueFromTableCommand;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Library.Models.AdminstrationManagement;
using Beldelin.PromotionalOffice.Library.Models.AdvancedInvoice;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.Common;
using Beldelin.PromotionalOffice.Library.Models.Criterias;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.InvoiceManagement;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;
using Beldelin.PromotionalOffice.Module.Report;
using Beldelin.PromotionalOffice.Module.Translator;
using Beldelin.PromotionalOffice.ServiceBus;
using Beldelin.PromotionalOffice.Servicebus.Messages;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Exceptions;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;

namespace Beldelin.PromotionalOffice.Library.Models.GutschriftManagement
{
    [Serializable]
    [ReportType(ReportType.CreditNote)]
    public class CreditNote : DisposableBusinessBase<CreditNote>, IOwner
    {
        /// <summary>
        /// Row version of the stored header. It is read on fetch, returned by the insert, sent with
        /// every update and replaced by the value the update returns, so the next update always
        /// sends the current row version.
        /// </summary>
        private byte[] _timestamp;

        /// <summary>
        /// Backing value for SaleTaxValuePercent when the note has no positions. The getter
        /// refreshes it from the current gross/net ratio whenever both amounts are non-zero. The
        /// setter stores it rounded to one decimal, so the percentage survives while one of the two
        /// amounts is still 0.
        /// </summary>
        private decimal _saleTaxValuePercent;

        /// <summary>
        /// Set while DoPriceCalculation runs, so that any nested call made during the calculation,
        /// for example through OnChildChanged, returns at once instead of starting a second
        /// calculation.
        /// </summary>
        private bool _priceCalculationRunning;

        /// <summary>
        /// Country id of the customer's main dispatch address, copied by both create paths and
        /// handed to every position added through AddPosition. Nothing in the fetch path sets it,
        /// so on a fetched credit note it stays 0.
        /// </summary>
        private int _customerDeliveryCountryId;

        #region Properties

        ///<summary>
        /// Maintains metadata about <see cref="AlternatePaymentDebitorNumber"/> property.
        /// </summary>
        private static readonly PropertyInfo<long?> AlternatePaymentDebitorNumberProperty = RegisterProperty<long?>(p => p.AlternatePaymentDebitorNumber);
        /// <summary>
        /// Optional alternate payment debtor copied from the customer at creation. A null value is
        /// sent to the database as DBNull on insert, and the update command does not send it.
        /// </summary>
        public long? AlternatePaymentDebitorNumber
        {
            get { return GetProperty(AlternatePaymentDebitorNumberProperty); }
            set { SetProperty(AlternatePaymentDebitorNumberProperty, value); }
        }

        ///<summary>
        /// Maintains metadata about <see cref="AlternatePaymentDebitorSalesTax"/> property.
        /// </summary>
        private static readonly PropertyInfo<string> AlternatePaymentDebitorSalesTaxProperty = RegisterProperty<string>(p => p.AlternatePaymentDebitorSalesTaxNumber);
        /// <summary>
        /// The metadata field is named AlternatePaymentDebitorSalesTaxProperty, but it registers
        /// AlternatePaymentDebitorSalesTaxNumber. It is read from the
        /// AlternatePaymentDebitorSalesTax column and written on insert as VarChar(20).
        /// </summary>
        public string AlternatePaymentDebitorSalesTaxNumber
        {
            get { return GetProperty(AlternatePaymentDebitorSalesTaxProperty); }
            set { SetProperty(AlternatePaymentDebitorSalesTaxProperty, value); }
        }

        ///<summary>
        /// Maintains metadata about <see cref="CreditNoteId"/> property.
        /// </summary>
        private static readonly PropertyInfo<long> CreditNoteIdProperty = RegisterProperty<long>(p => p.CreditNoteId);
        /// <summary>
        /// Database key of the header. It stays 0 until DataPortal_Insert loads it from the
        /// NewGutschriftId output parameter. The explicit IOwner.OwnerId also returns it, so
        /// children saved in UpdateChildren see the new id.
        /// </summary>
        public long CreditNoteId
        {
            get { return GetProperty(CreditNoteIdProperty); }
            private set { SetProperty(CreditNoteIdProperty, value); }
        }

        ///<summary>
        /// Maintains metadata about <see cref="HasBeenPrinted"/> property.
        /// </summary>
        private static readonly PropertyInfo<bool> HasBeenPrintedProperty = RegisterProperty<bool>(p => p.HasBeenPrinted);
        /// <summary>
        /// Printed flag. It is sent only by DataPortal_Update and not by the insert, so a new note
        /// is stored without it.
        /// </summary>
        public bool HasBeenPrinted
        {
            get { return GetProperty(HasBeenPrintedProperty); }
            set { SetProperty(HasBeenPrintedProperty, value); }
        }

        ///<summary>
        /// Maintains metadata about <see cref="DateInsert"/> property.
        /// </summary>
        private static readonly PropertyInfo<SmartDate> DateInsertProperty = RegisterProperty<SmartDate>(p => p.DateInsert);
        /// <summary>
        /// Creation day. The constructor and DataPortal_Create set it to today, and a fetch
        /// replaces it with the stored value. The insert sends SmartDate.DBValue, which is DBNull
        /// when the date is empty.
        /// </summary>
        public SmartDate DateInsert
        {
            get { return GetProperty(DateInsertProperty); }
            private set { SetProperty(DateInsertProperty, value); }
        }

        ///<summary>
        /// Maintains metadata about <see cref="CustomerId"/> property.
        /// </summary>
        private static readonly PropertyInfo<long> CustomerIdProperty = RegisterProperty<long>(p => p.CustomerId);
        /// <summary>
        /// Customer the note belongs to. After each save it is passed to
        /// Customer.CalculateCreditLimit. When OwnerType is Customer it is also sent as TargetId on
        /// insert.
        /// </summary>
        public long CustomerId
        {
            get { return GetProperty(CustomerIdProperty); }
            private set { SetProperty(CustomerIdProperty, value); }
        }

        ///<summary>
        /// Maintains metadata about <see cref="CreditNoteNumber"/> property.
        /// </summary>
        private static readonly PropertyInfo<long> CreditNoteNumberProperty = RegisterProperty<long>(p => p.CreditNoteNumber);
        /// <summary>
        /// Sequential number assigned by the insert through the NewCreditNoteNumber output; the
        /// insert sends no number of its own. MarkForCanceling copies the old number into
        /// CancelCreditNoteNumberFull and then resets this one to 0 before the storno is inserted.
        /// </summary>
        public long CreditNoteNumber
        {
            get { return GetProperty(CreditNoteNumberProperty); }
            set { SetProperty(CreditNoteNumberProperty, value); }
        }

        ///<summary>
        /// Maintains metadata about <see cref="Notice"/> property.
        /// </summary>
        private static readonly PropertyInfo<string> NoticeProperty = RegisterProperty<string>(p => p.Notice);
        public string Notice
        {
            get { return GetProperty(NoticeProperty); }
            set { SetProperty(NoticeProperty, value); }
        }

        ///<summary>
        /// Maintains metadata about <see cref="Warning"/> property.
        /// </summary>
        private static readonly PropertyInfo<string> WarningProperty = RegisterProperty<string>(p => p.Warning);
        public string Warning
        {
            get { return GetProperty(WarningProperty); }
            set { SetProperty(WarningProperty, value); }
        }

        ///<summary>
        /// Maintains metadata about <see cref="UserIdCreator"/> property.
        /// </summary>
        private static readonly PropertyInfo<long> UserIdCreatorProperty = RegisterProperty<long>(p => p.UserIdCreator);
        /// <summary>
        /// Read from the UserId column on fetch and sent as UserId on insert. The create paths set
        /// CreatorId instead and leave this at 0.
        /// </summary>
        public long UserIdCreator
        {
            get { return GetProperty(UserIdCreatorProperty); }
            set { SetProperty(UserIdCreatorProperty, value); }
        }

        ///<summary>
        /// Maintains metadata about <see cref="IsCanceled"/> property.
        /// </summary>
        private static readonly PropertyInfo<bool> IsCanceledProperty = RegisterProperty<bool>(p => p.IsCanceled);
        /// <summary>
        /// Set on the original note when its storno is saved in UpdateChildren. Only
        /// DataPortal_Update sends it.
        /// </summary>
        public bool IsCanceled
        {
            get { return GetProperty(IsCanceledProperty); }
            set { SetProperty(IsCanceledProperty, value); }
        }

        ///<summary>
        /// Maintains metadata about <see cref="IsStorno"/> property.
        /// </summary>
        private static readonly PropertyInfo<bool> IsStornoProperty = RegisterProperty<bool>(p => p.IsStorno);
        /// <summary>
        /// Marks this note as the cancellation of another one. It reverses the sign checks in
        /// CheckBetragRule, makes MarkForCanceling refuse a second cancellation, and makes
        /// UpdateChildren close the original note.
        /// </summary>
        public bool IsStorno
        {
            get { return GetProperty(IsStornoProperty); }
            set { SetProperty(IsStornoProperty, value); }
        }

        ///<summary>
        /// Maintains metadata about <see cref="ExportDate"/> property.
        /// </summary>
        private static readonly PropertyInfo<SmartDate> ExportDateProperty = RegisterProperty<SmartDate>(p => p.ExportDate);
        public SmartDate ExportDate
        {
            get { return GetProperty(ExportDateProperty); }
            set { SetProperty(ExportDateProperty, value); }
        }

        ///<summary>
        /// Maintains metadata about <see cref="CancelCreditNoteId"/> property.
        /// </summary>
        private static readonly PropertyInfo<long> CancelCreditNoteIdProperty = RegisterProperty<long>(p => p.CancelCreditNoteId);
        /// <summary>
        /// Links a note and its cancellation in both directions. On a storno it holds the id of the
        /// cancelled original; on the original, UpdateChildren sets it to the storno's id. Any
        /// non-zero value makes MarkForCanceling throw AlreadyCanceled.
        /// </summary>
        public long CancelCreditNoteId
        {
            get { return GetProperty(CancelCreditNoteIdProperty); }
            set { SetProperty(CancelCreditNoteIdProperty, value); }
        }

        ///<summary>
        /// Maintains metadata about <see cref="CancelCreditNoteNumberFull"/> property.
        /// </summary>
        private static readonly PropertyInfo<string> CancelCreditNoteNumberFullProperty = RegisterProperty<string>(p => p.CancelCreditNoteNumberFull);
        /// <summary>
        /// Number of the linked note as text. On a storno it is set by MarkForCanceling from the
        /// original's CreditNoteNumber using invariant culture.
        /// </summary>
        public string CancelCreditNoteNumberFull
        {
            get { return GetProperty(CancelCreditNoteNumberFullProperty); }
            set { SetProperty(CancelCreditNoteNumberFullProperty, value); }
        }

        ///<summary>
        /// Maintains metadata about <see cref="ExportNumber"/> property.
        /// </summary>
        private static readonly PropertyInfo<string> ExportNumberProperty = RegisterProperty<string>(p => p.ExportNumber);
        public string ExportNumber
        {
            get { return GetProperty(ExportNumberProperty); }
            set { SetProperty(ExportNumberProperty, value); }
        }

        ///<summary>
        /// Maintains metadata about <see cref="OwnerType"/> property.
        /// </summary>
        private static readonly PropertyInfo<PrimaryReferenceType> OwnerTypeProperty = RegisterProperty<PrimaryReferenceType>(p => p.OwnerType);
        /// <summary>
        /// Tells what OwnerId refers to: an invoice or a customer. Changing it reruns the amount
        /// rules through the Dependency rules, because the open-amount limit in CheckBetragRule
        /// applies only to Invoice. OnChildChanged switches it as positions are added or removed.
        /// </summary>
        public PrimaryReferenceType OwnerType
        {
            get { return GetProperty(OwnerTypeProperty); }
            set { SetProperty(OwnerTypeProperty, value); }
        }

        ///<summary>
        /// Maintains metadata about <see cref="OwnerId"/> property.
        /// </summary>
        private static readonly PropertyInfo<long> OwnerIdProperty = RegisterProperty<long>(p => p.OwnerId);
        /// <summary>
        /// Invoice primary id or customer id, depending on OwnerType. For a customer-based note the
        /// insert sends CustomerId as TargetId instead of this value.
        /// </summary>
        public long OwnerId
        {
            get { return GetProperty(OwnerIdProperty); }
            set { SetProperty(OwnerIdProperty, value); }
        }

        ///<summary>
        /// Maintains metadata about <see cref="SellingPriceWithoutTax"/> property.
        /// </summary>
        private static readonly PropertyInfo<decimal> SellingPriceWithoutTaxProperty = RegisterProperty<decimal>(p => p.SellingPriceWithoutTax);
        /// <summary>
        /// Header net amount, wrapped by BetragNetto. The MaxValue limit of 9999999999.9999 is the
        /// largest value with 10 integer and 4 fraction digits, which matches the decimal(14,4)
        /// parameter written on insert.
        /// </summary>
        public decimal SellingPriceWithoutTax
        {
            get { return GetProperty(SellingPriceWithoutTaxProperty); }
            set { SetProperty(SellingPriceWithoutTaxProperty, value); }
        }

        ///<summary>
        /// Maintains metadata about <see cref="SellingPriceWithTax"/> property.
        /// </summary>
        private static readonly PropertyInfo<decimal> SellingPriceWithTaxProperty = RegisterProperty<decimal>(p => p.SellingPriceWithTax);
        /// <summary>
        /// Header gross amount, wrapped by BetragBrutto. CheckBetragRule keeps it at or above the
        /// net amount for a normal note and at or below it for a storno.
        /// </summary>
        public decimal SellingPriceWithTax
        {
            get { return GetProperty(SellingPriceWithTaxProperty); }
            set { SetProperty(SellingPriceWithTaxProperty, value); }
        }

        ///<summary>
        /// Maintains metadata about <see cref="SellingPriceWithTaxMax"/> property.
        /// </summary>
        private static readonly PropertyInfo<decimal> SellingPriceWithTaxMaxProperty = RegisterProperty<decimal>(p => p.SellingPriceWithTaxMax);
        /// <summary>
        /// Open amount of the source invoice, loaded only by CreateByInvoice. For an Invoice owner
        /// it is the upper limit for the gross amount. It is neither fetched nor stored, so it is 0
        /// on a fetched note.
        /// </summary>
        public decimal SellingPriceWithTaxMax
        {
            get { return GetProperty(SellingPriceWithTaxMaxProperty); }
            set { SetProperty(SellingPriceWithTaxMaxProperty, value); }
        }

        ///<summary>
        /// Maintains metadata about <see cref="InvoiceNumberFull"/> property.
        /// </summary>
        private static readonly PropertyInfo<string> InvoiceNumberFullProperty = RegisterProperty<string>(p => p.InvoiceNumberFull);
        /// <summary>
        /// Full number of the referenced invoice. On fetch the SQL concatenates prefix, number and
        /// suffix of the joined invoice; on create it is copied from the invoice.
        /// FillInvoiceNumbers falls back to it when the note has no positions.
        /// </summary>
        public string InvoiceNumberFull
        {
            get { return GetProperty(InvoiceNumberFullProperty); }
            set { SetProperty(InvoiceNumberFullProperty, value); }
        }

        ///<summary>
        /// Maintains metadata about <see cref="CreditNotePositions"/> property.
        /// </summary>
        private static readonly PropertyInfo<CreditNotePositionCollection> CreditNotePositionsProperty = RegisterProperty<CreditNotePositionCollection>(p => p.CreditNotePositions, RelationshipTypes.Child);
        /// <summary>
        /// Child collection, created empty on first access when no fetch has loaded it. Being
        /// registered as a child means FieldManager.UpdateChildren saves it and its changes reach
        /// OnChildChanged.
        /// </summary>
        public CreditNotePositionCollection CreditNotePositions
        {
            get
            {
                if (!FieldManager.FieldExists(CreditNotePositionsProperty))
                {
                    LoadProperty(CreditNotePositionsProperty, CreditNotePositionCollection.CreateNew());
                }
                return GetProperty(CreditNotePositionsProperty);
            }
        }

        ///<summary>
        /// Maintains metadata about <see cref="CustomerTaxId"/> property.
        /// </summary>
        private static readonly PropertyInfo<string> CustomerTaxIdProperty = RegisterProperty<string>(p => p.CustomerTaxId);
        /// <summary>
        /// Written on insert as VarChar(30) and copied from the invoice or customer on create.
        /// </summary>
        public string CustomerTaxId
        {
            get { return GetProperty(CustomerTaxIdProperty); }
            set { SetProperty(CustomerTaxIdProperty, value); }
        }

        ///<summary>
        /// Maintains metadata about <see cref="Address"/> property.
        /// </summary>
        private static readonly PropertyInfo<InvoiceAddress> AddressProperty = RegisterProperty<InvoiceAddress>(p => p.Address, RelationshipTypes.Child);
        /// <summary>
        /// Invoice address child, created empty on first access. It is loaded on fetch from the
        /// result set of the address procedure, and MarkForCanceling marks it new so a storno
        /// stores its own copy.
        /// </summary>
        public InvoiceAddress Address
        {
            get
            {
                if (!FieldManager.FieldExists(AddressProperty))
                {
                    LoadProperty(AddressProperty, InvoiceAddress.Create());
                }
                return GetProperty(AddressProperty);
            }
        }

        ///<summary>
        /// Maintains metadata about <see cref="DebitorNumber"/> property.
        /// </summary>
        private static readonly PropertyInfo<long> DebitorNumberProperty = RegisterProperty<long>(p => p.DebitorNumber);
        /// <summary>
        /// Debtor number copied at creation and written only on insert.
        /// </summary>
        public long DebitorNumber
        {
            get { return GetProperty(DebitorNumberProperty); }
            set { SetProperty(DebitorNumberProperty, value); }
        }

        ///<summary>
        /// Maintains metadata about <see cref="CustomerName"/> property.
        /// </summary>
        private static readonly PropertyInfo<string> CustomerNameProperty = RegisterProperty<string>(p => p.CustomerName);
        public string CustomerName
        {
            get { return GetProperty(CustomerNameProperty); }
            set { SetProperty(CustomerNameProperty, value); }
        }

        ///<summary>
        /// Maintains metadata about <see cref="CustomerNameAffex"/> property.
        /// </summary>
        private static readonly PropertyInfo<string> CustomerNameAffexProperty = RegisterProperty<string>(p => p.CustomerNameAffex);
        public string CustomerNameAffex
        {
            get { return GetProperty(CustomerNameAffexProperty); }
            set { SetProperty(CustomerNameAffexProperty, value); }
        }

        ///<summary>
        /// Maintains metadata about <see cref="StorageLocationId"/> property.
        /// </summary>
        private static readonly PropertyInfo<int> StorageLocationIdProperty = RegisterProperty<int>(p => p.StorageLocationId);
        /// <summary>
        /// Storage location of the note. 0 means none. DoPriceCalculation uses it to look up the
        /// country passed to PriceCalculator.UpdateSaleTaxIsActiv.
        /// </summary>
        public int StorageLocationId
        {
            get { return GetProperty(StorageLocationIdProperty); }
            set { SetProperty(StorageLocationIdProperty, value); }
        }

        ///<summary>
        /// Maintains metadata about <see cref="StorageLocationNameBackup"/> property.
        /// </summary>
        private static readonly PropertyInfo<string> StorageLocationNameBackupProperty = RegisterProperty<string>(p => p.StorageLocationNameBackup);
        /// <summary>
        /// Location name copied at creation, so the note keeps the name even without reading the
        /// location again. It is left unchanged when the location cannot be found in the selection
        /// list.
        /// </summary>
        public string StorageLocationNameBackup
        {
            get { return GetProperty(StorageLocationNameBackupProperty); }
            set { SetProperty(StorageLocationNameBackupProperty, value); }
        }

        ///<summary>
        /// Maintains metadata about <see cref="SalesTaxNumber"/> property.
        /// </summary>
        private static readonly PropertyInfo<string> SalesTaxNumberProperty = RegisterProperty<string>(p => p.SalesTaxNumber);
        /// <summary>
        /// Customer sales tax number, copied from the customer on both create paths and written on
        /// insert as VarChar(20).
        /// </summary>
        public string SalesTaxNumber
        {
            get { return GetProperty(SalesTaxNumberProperty); }
            set { SetProperty(SalesTaxNumberProperty, value); }
        }

        ///<summary>
        /// Maintains metadata about <see cref="AgentId"/> property.
        /// </summary>
        private static readonly PropertyInfo<long> AgentIdProperty = RegisterProperty<long>(p => p.AgentId);
        public long AgentId
        {
            get { return GetProperty(AgentIdProperty); }
            set { SetProperty(AgentIdProperty, value); }
        }

        ///<summary>
        /// Maintains metadata about <see cref="CreatorId"/> property.
        /// </summary>
        private static readonly PropertyInfo<long> CreatorIdProperty = RegisterProperty<long>(p => p.CreatorId);
        /// <summary>
        /// Set to the current user on creation and again on cancellation, and written on insert.
        /// </summary>
        public long CreatorId
        {
            get
            { return GetProperty(CreatorIdProperty); }
            set { SetProperty(CreatorIdProperty, value); }
        }

        ///<summary>
        /// Maintains metadata about <see cref="SellingCurrencyId"/> property.
        /// </summary>
        private static readonly PropertyInfo<long> SellingCurrencyIdProperty = RegisterProperty<long>(p => p.SellingCurrencyId);
        /// <summary>
        /// Currency id copied from the customer's or invoice's currency. On fetch it is read as
        /// Int32 and on insert it is written as Int.
        /// </summary>
        public long SellingCurrencyId
        {
            get { return GetProperty(SellingCurrencyIdProperty); }
            set { SetProperty(SellingCurrencyIdProperty, value); }
        }

        ///<summary>
        /// Maintains metadata about <see cref="SellingCurrencyShow"/> property.
        /// </summary>
        private static readonly PropertyInfo<string> SellingCurrencyShowProperty = RegisterProperty<string>(p => p.SellingCurrencyShow);
        public string SellingCurrencyShow
        {
            get { return GetProperty(SellingCurrencyShowProperty); }
            set { SetProperty(SellingCurrencyShowProperty, value); }
        }

        ///<summary>
        /// Maintains metadata about <see cref="SellingCurrencyFactor"/> property.
        /// </summary>
        private static readonly PropertyInfo<decimal> SellingCurrencyFactorProperty = RegisterProperty<decimal>(p => p.SellingCurrencyFactor);
        /// <summary>
        /// Currency factor copied at creation and written as decimal(10,4), so values up to
        /// 999999.9999 fit.
        /// </summary>
        public decimal SellingCurrencyFactor
        {
            get { return GetProperty(SellingCurrencyFactorProperty); }
            set { SetProperty(SellingCurrencyFactorProperty, value); }
        }

        ///<summary>
        /// Maintains metadata about <see cref="CreditNotePaymentModes"/> property.
        /// </summary>
        private static readonly PropertyInfo<CreditNotePaymentModeList> CreditNotePaymentModesProperty = RegisterProperty<CreditNotePaymentModeList>(p => p.CreditNotePaymentModes, RelationshipTypes.Child);
        /// <summary>
        /// Payment modes of the note, created empty on first access. Both create paths fill it from
        /// the source, and fetch loads it from its own result set.
        /// </summary>
        public CreditNotePaymentModeList CreditNotePaymentModes
        {
            get
            {
                if (!FieldManager.FieldExists(CreditNotePaymentModesProperty))
                {
                    LoadProperty(CreditNotePaymentModesProperty, AssignedPaymentModeList<CreditNotePaymentModeList, CreditNotePaymentMode>.NewAssignedPaymentModeList());
                }
                return GetProperty(CreditNotePaymentModesProperty);
            }
        }

        ///<summary>
        /// Maintains metadata about <see cref="IsClosed"/> property.
        /// </summary>
        private static readonly PropertyInfo<bool> IsClosedProperty = RegisterProperty<bool>(p => p.IsClosed);
        /// <summary>
        /// Closed flag. The private setter is reached by MarkForCanceling and by UpdateChildren,
        /// which closes the cancelled original note.
        /// </summary>
        public bool IsClosed
        {
            get { return GetProperty(IsClosedProperty); }
            private set { SetProperty(IsClosedProperty, value); }
        }

        ///<summary>
        /// Maintains metadata about <see cref="UnclearedAmount"/> property.
        /// </summary>
        private static readonly PropertyInfo<decimal> UnclearedAmountProperty = RegisterProperty<decimal>(p => p.UnclearedAmount);
        /// <summary>
        /// Amount still to be settled. MarkForCanceling sets it to 0 for a storno, and
        /// UpdateChildren sets it to 0 for the cancelled original. ChangeUnclearedAmount hands
        /// payment changes to PayCreditNoteCommand.
        /// </summary>
        public decimal UnclearedAmount
        {
            get { return GetProperty(UnclearedAmountProperty); }
            internal set { SetProperty(UnclearedAmountProperty, value); }
        }

        ///<summary>
        /// Maintains metadata about <see cref="InvoiceNumbers"/> property.
        /// </summary>
        private static readonly PropertyInfo<string> InvoiceNumbersProperty = RegisterProperty<string>(p => p.InvoiceNumbers);
        /// <summary>
        /// Comma-separated list of invoice numbers built by FillInvoiceNumbers just before insert,
        /// and written as VarChar(1024).
        /// </summary>
        public string InvoiceNumbers
        {
            get { return GetProperty(InvoiceNumbersProperty); }
            set { SetProperty(InvoiceNumbersProperty, value); }
        }

        ///<summary>
        /// Maintains metadata about <see cref="LastPaymentDate"/> property.
        /// </summary>
        private static readonly PropertyInfo<PODate> LastPaymentDateProperty = RegisterProperty<PODate>(p => p.LastPaymentDate);
        /// <summary>
        /// Read on fetch only; neither the insert nor the update sends it.
        /// </summary>
        public PODate LastPaymentDate
        {
            get { return GetProperty(LastPaymentDateProperty); }
            set { SetProperty(LastPaymentDateProperty, value); }
        }

        ///<summary>
        /// Maintains metadata about <see cref="NumberRangeId"/> property.
        /// </summary>
        protected static readonly PropertyInfo<Guid> NumberRangeIdProperty = RegisterProperty<Guid>(p => p.NumberRangeId);
        /// <summary>
        /// Number range used for the credit note number. NotEmptyGuidRule requires a non-empty
        /// value. DataPortal_Create takes it from the settings or the list default, and then lets
        /// the customer or invoice override it.
        /// </summary>
        public Guid NumberRangeId
        {
            get { return GetProperty(NumberRangeIdProperty); }
            set { SetProperty(NumberRangeIdProperty, value); }
        }

        ///<summary>
        /// Maintains metadata about <see cref="BankAccountOwner"/> property.
        /// </summary>
        private static readonly PropertyInfo<string> BankAccountOwnerProperty = RegisterProperty<string>(p => p.BankAccountOwner);
        /// <summary>
        /// Account holder, limited to 255 characters by a business rule and by the parameter size.
        /// </summary>
        public string BankAccountOwner
        {
            get { return GetProperty(BankAccountOwnerProperty); }
            set { SetProperty(BankAccountOwnerProperty, value); }
        }

        ///<summary>
        /// Maintains metadata about <see cref="BankAccountIBAN"/> property.
        /// </summary>
        private static readonly PropertyInfo<string> BankAccountIBANProperty = RegisterProperty<string>(p => p.BankAccountIBAN);
        /// <summary>
        /// IBAN, at most 34 characters and checked against the pattern in AddBusinessRules.
        /// </summary>
        public string BankAccountIBAN
        {
            get { return GetProperty(BankAccountIBANProperty); }
            set { SetProperty(BankAccountIBANProperty, value); }
        }

        ///<summary>
        /// Maintains metadata about <see cref="BankAccountBIC"/> property.
        /// </summary>
        private static readonly PropertyInfo<string> BankAccountBICProperty = RegisterProperty<string>(p => p.BankAccountBIC);
        /// <summary>
        /// BIC, at most 11 characters and checked against the pattern in AddBusinessRules.
        /// </summary>
        public string BankAccountBIC
        {
            get { return GetProperty(BankAccountBICProperty); }
            set { SetProperty(BankAccountBICProperty, value); }
        }

        /// <summary>
        /// Built again on every read from the current positions; see GetSaleSaleTaxValueList.
        /// </summary>
        public SaleTaxValueList SaleTaxValueList
        {
            get { return GetSaleSaleTaxValueList(); }
        }

        /// <summary>
        /// Tax amount as gross minus net. For example, 119 minus 100 gives 19; on a storno with
        /// -119 and -100 it gives -19.
        /// </summary>
        public decimal MwStBetrag
        {
            get { return SellingPriceWithTax - SellingPriceWithoutTax; }
        }

        /// <summary>
        /// Address line salutation built on every read from the post address fields.
        /// </summary>
        public string ContactPersonReportAddressSalutation
        {
            get
            {
                return StringHelper.CreateReportAddressSalutation(Address.PostAddress.Salutation, Address.PostAddress.FirstName, Address.PostAddress.LastName, Address.PostAddress.Language);
            }
        }

        /// <summary>
        /// Letter salutation built on every read from the post address, including gender and the
        /// alternative salutation.
        /// </summary>
        public string ContactPersonReportSalutation
        {
            get
            {
                return StringHelper.CreateReportSalutation(Address.PostAddress.Salutation, Address.PostAddress.LastName, Address.PostAddress.Gender, Address.PostAddress.AlternativeSalutation, Address.PostAddress.Language);
            }
        }

        /// <summary>
        /// Seen through IOwner, the note reports itself as a Gutschrift. The public OwnerType
        /// instead names the invoice or customer the note refers to.
        /// </summary>
        PrimaryReferenceType IOwner.OwnerType
        {
            get { return PrimaryReferenceType.Gutschrift; }
        }

        /// <summary>
        /// Through IOwner the owner id is the note's own key, not the public OwnerId.
        /// </summary>
        long IOwner.OwnerId
        {
            get { return CreditNoteId; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Private so that instances come only from the DataPortal factories. DateInsert goes
        /// through SetProperty, so the new object starts with today's date.
        /// </summary>
        private CreditNote()
        {
            /* require use of factory method */
            DateInsert = DateTime.Today;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Registers the amount, dependency, number range and bank account rules. Priority 0 rules
        /// run before priority 1 rules, so each pattern check runs after its length check.
        /// </summary>
        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();

            // The same amount rule is attached to both BetragBrutto and BetragNetto, so an amount
            // error is reported on both fields the user can edit.
            BusinessRules.AddRule(new CheckBetragRule(BetragBruttoProperty) { Priority = 0 });
            BusinessRules.AddRule(new CheckBetragRule(BetragNettoProperty) { Priority = 0 });

            // Upper limits that match the decimal(14,4) parameters: 10 integer digits and 4
            // fraction digits.
            BusinessRules.AddRule(new MaxValue<decimal>(SellingPriceWithTaxProperty, 9999999999.9999m) { Priority = 0 });
            BusinessRules.AddRule(new MaxValue<decimal>(SellingPriceWithoutTaxProperty, 9999999999.9999m) { Priority = 0 });

            // A change to the gross amount reruns the rules of BetragBrutto and BetragNetto, which
            // is what makes CheckBetragRule react to price changes.
            BusinessRules.AddRule(new Dependency(SellingPriceWithTaxProperty, BetragBruttoProperty));
            BusinessRules.AddRule(new Dependency(SellingPriceWithTaxProperty, BetragNettoProperty));

            // The same applies to the net amount, which CheckBetragRule compares with the gross
            // amount.
            BusinessRules.AddRule(new Dependency(SellingPriceWithoutTaxProperty, BetragBruttoProperty));
            BusinessRules.AddRule(new Dependency(SellingPriceWithoutTaxProperty, BetragNettoProperty));

            // Switching between Invoice and Customer turns the open-amount limit on or off, so the
            // amount rules are rerun then as well.
            BusinessRules.AddRule(new Dependency(OwnerTypeProperty, BetragBruttoProperty));
            BusinessRules.AddRule(new Dependency(OwnerTypeProperty, BetragNettoProperty));
            // A change to the gross amount also reruns the rules of the net amount property.
            BusinessRules.AddRule(new Dependency(SellingPriceWithTaxProperty, SellingPriceWithoutTaxProperty));

            // Rejects a negative percentage typed for the header amounts.
            BusinessRules.AddRule(new MinValue<decimal>(SaleTaxValuePercentProperty, 0) { Priority = 0 });

            // A note cannot be saved without a number range; the message key is translated by the
            // rule.
            BusinessRules.AddRule(new NotEmptyGuidRule(NumberRangeIdProperty, "PleaseSelectANumberRange"));

            //Rules for SEPA
            BusinessRules.AddRule(new POMaxLength(BankAccountOwnerProperty, 255) { Priority = 0 });
            BusinessRules.AddRule(new POMaxLength(BankAccountIBANProperty, 34) { Priority = 0 });
            // Accepts two letters, two digits and up to 30 letters or digits, for example
            // "AB12CD34" (8 characters). Because the whole group is optional, an empty value also
            // passes.
            BusinessRules.AddRule(new PORegExMatch(BankAccountIBANProperty, @"^([a-zA-Z]{2}[0-9]{2}[a-zA-Z0-9]{0,30}){0,1}\z") { Priority = 1 });
            BusinessRules.AddRule(new POMaxLength(BankAccountBICProperty, 11) { Priority = 0 });
            // Accepts six letters followed by either 2 or 5 letters or digits, that is 8 or 11
            // characters in all. An empty value also passes.
            BusinessRules.AddRule(new PORegExMatch(BankAccountBICProperty, @"^([a-zA-Z]{6}([a-zA-Z0-9]{2}|[a-zA-Z0-9]{5})){0,1}\z") { Priority = 1 });
        }

        #endregion

        #region DataAccess Methods

        /// <summary>
        /// Create criteria that tells DataPortal_Create whether PrimaryId is an invoice id or a
        /// customer id. It is serializable so it can travel through the data portal.
        /// </summary>
        [Serializable]
        public class CreditNoteCreateCriteria : CriteriaBase<CreditNoteCreateCriteria>
        {
            public CreditNoteCreateCriteria(CreditNoteCreateCriteriaTypeEnum type, long primaryId)
            {
                Type = type;
                PrimaryId = primaryId;
            }

            public CreditNoteCreateCriteriaTypeEnum Type { get; private set; }
            public long PrimaryId { get; private set; }

            public enum CreditNoteCreateCriteriaTypeEnum
            {
                Invoice,
                Customer
            }
        }

        /// <summary>
        /// Runs in this order: the DiamantIsActive flag, the creation date, the default number
        /// range, the copy from the invoice or customer, and finally a full rule check.
        /// </summary>
        private void DataPortal_Create(CreditNoteCreateCriteria criteria)
        {
            // The flag is set only here and is not read back on fetch. It makes CheckBetragRule
            // demand at least one position.
            if (IsDiamantActivated())
            {
                DiamantIsActive = true;
            }

            DateInsert = DateTime.Today;

            // The settings value may be empty; in that case the number range list default is used
            // instead. Either can later be overridden by the customer or invoice.
            POSettings localSettings = POSettings.GetSettingObject(false);
            LoadProperty(NumberRangeIdProperty, localSettings.GetSettingNullableGuid("DefaultValues", "DefaultNumberRangeId"));
            if (NumberRangeId == Guid.Empty)
            {
                LoadProperty(NumberRangeIdProperty, NumberRangeList.DefaultNumberRangeId);
            }

            // Any other criteria type leaves the note with only the defaults set above.
            if (criteria.Type == CreditNoteCreateCriteria.CreditNoteCreateCriteriaTypeEnum.Invoice)
            {
                CreateByInvoice(criteria.PrimaryId);
            }
            else if (criteria.Type == CreditNoteCreateCriteria.CreditNoteCreateCriteriaTypeEnum.Customer)
            {
                CreateByCustomer(criteria.PrimaryId);
            }

            // Checks all rules once on the finished object, so broken rules, such as a missing
            // number range or the positions requirement, show before the first edit.
            BusinessRules.CheckRules();
        }

        /// <summary>
        /// Plain field-backed flag, not a registered property. It holds whatever DataPortal_Create
        /// set and is false on fetched notes.
        /// </summary>
        private bool DiamantIsActive { get; set; }

        /// <summary>
        /// Returns true only when the user's company has the checked right and the lookup on the
        /// setting table returns exactly one row; zero rows or several rows give false.
        /// </summary>
        private bool IsDiamantActivated()
        {
            if (PromotionalOfficePrincipalBase.User.CompanyRights.CanUse(CompanyRight.UseTwinfield))
            {
                GetValueFromTableCommandParameter commandPara = new GetValueFromTableCommandParameter("TwinfieldSetting", "AccountingSystem",
                    "AccountingSystem", "Diamant");

                List<Dictionary<string, object>> valuesFromList = GetValueFromTableCommand.Execute(commandPara);
                if (valuesFromList.Count == 1)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Fills the header from the customer record. The amounts are left at 0, so they must be
        /// typed in or come from positions added later.
        /// </summary>
        private void CreateByCustomer(long customerId)
        {
            Customer customer = Customer.GetCustomer(customerId);

            Currency sellingCurrency = Currency.GetById(customer.CurrencyId);
            SellingCurrencyId = sellingCurrency.CurrencyId;
            SellingCurrencyShow = sellingCurrency.DialogSign;
            SellingCurrencyFactor = sellingCurrency.SellingFactor;

            // Copies the customer's main invoice address into the note's post address.
            Address.PostAddress.SetContent(customer.GetMainAddress(AddressType.InvoiceAddress));

            CustomerId = customer.CustomerId;

            // For a customer-based note OwnerId equals CustomerId; OnChildChanged relies on this
            // to keep the Customer type when all positions are removed.
            OwnerType = PrimaryReferenceType.Customer;
            OwnerId = customer.CustomerId;

            CustomerTaxId = customer.TaxId;
            DebitorNumber = customer.DebitorNumber;
            CustomerName = customer.Name;
            CustomerNameAffex = customer.NameAffex;

            //StorageLocation
            StorageLocationSelectionItem defaultStorageLocation = StorageLocationSelectionList.GetFullList().GetDefaultLocation();
            // Without a default location the storage fields stay at 0 and empty, and
            // DoPriceCalculation skips the country lookup.
            if (defaultStorageLocation != null)
            {
                StorageLocationId = defaultStorageLocation.StorageLocationId;
                StorageLocationNameBackup = defaultStorageLocation.StorageLocationName;
            }

            CreatorId = PromotionalOfficePrincipalBase.User.Id;
            AgentId = customer.AgentId;

            AlternatePaymentDebitorNumber = customer.AlternatePaymentDebitorNumber;
            AlternatePaymentDebitorSalesTaxNumber = customer.AlternatePaymentDebitorSalesTaxNumber;
            SalesTaxNumber = customer.SalesTaxNumber;
            _customerDeliveryCountryId = customer.MainDispatchAddress.CountryId;

            // Overrides the default number range only when the customer has its own.
            if (customer.NumberRangeId != null)
            {
                NumberRangeId = customer.NumberRangeId.Value;
            }

            // Payment
            foreach (PaymentModeRelation paymentMode in customer.PaymentModes)
            {
                // Each customer payment mode becomes a new credit note payment mode, saved
                // together with the note.
                CreditNotePaymentModes.Add(CreditNotePaymentMode.CreateNewObject(paymentMode));
            }

            BankAccountOwner = customer.BankAccountOwner;
            BankAccountIBAN = customer.BankAccountIBAN;
            BankAccountBIC = customer.BankAccountBIC;
        }

        /// <summary>
        /// Fills the header from the invoice, with the amounts set to what has not been credited
        /// yet. OwnerType, OwnerId and the maximum are set before SetPrices, because setting the
        /// prices triggers the amount rules, which read them.
        /// </summary>
        private void CreateByInvoice(long invoiceId)
        {
            Invoice invoice = Invoice.GetByPrimaryId(invoiceId);

            //SellingCurrency
            Currency sellingCurrency = Currency.GetById(invoice.CustomerCurrencyId);
            SellingCurrencyId = sellingCurrency.CurrencyId;
            SellingCurrencyShow = sellingCurrency.DialogSign;
            SellingCurrencyFactor = sellingCurrency.SellingFactor;

            Address.PostAddress.SetContent(invoice.Address.PostAddress);

            CustomerId = invoice.CustomerId;
            OwnerType = PrimaryReferenceType.Invoice;
            OwnerId = invoice.PrimaryId;
            InvoiceNumberFull = invoice.InvoiceNumberString;
            // LoadProperty stores the invoice's open amount without running rules or marking the
            // object dirty. It must precede SetPrices so the open-amount check compares against
            // this value rather than 0.
            LoadProperty(SellingPriceWithTaxMaxProperty, invoice.OffenerBetrag);
            CustomerTaxId = invoice.CustomerTaxId;
            DebitorNumber = invoice.DebitorNumber;
            CustomerName = invoice.CustomerName;
            CustomerNameAffex = invoice.CustomerNameAffex;

            //StorageLocation
            StorageLocationId = invoice.StorageLocationId;
            // The name is copied only when the invoice's location is in the selection list;
            // otherwise it stays empty.
            StorageLocationSelectionItem storageLocation = StorageLocationSelectionList.GetFullList().GetItem(StorageLocationId);
            if (storageLocation != null)
            {
                StorageLocationNameBackup = storageLocation.StorageLocationName;
            }

            CreatorId = PromotionalOfficePrincipalBase.User.Id;
            AgentId = invoice.AgentId;
            // Unlike the customer path, the invoice's number range always replaces the default.
            NumberRangeId = invoice.NumberRangeId;

            // The customer is read for the alternate debtor, sales tax number and dispatch
            // country, which are taken from the customer rather than the invoice.
            Customer cust = Customer.GetCustomer(CustomerId);
            AlternatePaymentDebitorNumber = cust.AlternatePaymentDebitorNumber;
            AlternatePaymentDebitorSalesTaxNumber = cust.AlternatePaymentDebitorSalesTaxNumber;
            SalesTaxNumber = cust.SalesTaxNumber;
            _customerDeliveryCountryId = cust.MainDispatchAddress.CountryId;


            // Prefills the note with the invoice totals minus what was already credited. For
            // example, net 1000 minus 200 and gross 1190 minus 238 give 800 and 952.
            SetPrices((invoice.SellingPrice - invoice.GutschriftSumme), (invoice.SellingPriceWithTax - invoice.GutschriftSummeBrutto));

            // Payment
            foreach (InvoicePaymentMode paymentMode in invoice.InvoicePaymentModes)
            {

                // Each invoice payment mode becomes a new credit note payment mode.
                CreditNotePaymentModes.Add(CreditNotePaymentMode.CreateNewObject(paymentMode));
            }

            BankAccountOwner = invoice.BankAccountOwner;
            BankAccountIBAN = invoice.BankAccountIBAN;
            BankAccountBIC = invoice.BankAccountBIC;
        }

        /// <summary>
        /// Loads the header and its children from one batch, then builds the position root ids and
        /// recalculates prices. The result sets must be read in the order the batch produces them.
        /// </summary>
        private void DataPortal_Fetch(GetByIdCriteria criteria)
        {
            using (var ctx = Database.GetConnectionManager())
            {
                using (SqlCommand cmd = ctx.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    // The batch returns six result sets in this order: the header row joined to
                    // its invoice, the address from the procedure, payment modes, positions
                    // ordered by SortNumber, betterments, and storage corrections. The reader code
                    // below and the child fetches depend on this order.
                    cmd.CommandText =
                        @"
SELECT 
    [Gutschrift].[GutschriftId],
    [Gutschrift].[HasBeenPrinted],
    0 as old,
    [Gutschrift].[DateInsert],
    [Gutschrift].[CustomerId],
    [Gutschrift].[GutschriftNumber],
    [Gutschrift].[Notice],
    [Gutschrift].[UserId],
    [Gutschrift].[IsCanceled],
    [Gutschrift].[IsStorno],
    [Gutschrift].[StornoGutschriftId],
    [Gutschrift].[StornoGutschriftNumberFull],
    [Gutschrift].[ExportDate],
    [Gutschrift].[ExportNumber],
    [Gutschrift].[PrimaryReferenceTypeId],
    [Gutschrift].[TargetId],
    [Gutschrift].[BetragNetto],
    [Gutschrift].[BetragBrutto],
    [Gutschrift].[TIMESTAMP],
    [Invoice].[InvoiceNumberPrefix] + CONVERT(VARCHAR(100), [Invoice].[InvoiceNumber]) + [Invoice].[InvoiceNumberSuffix],
    [Gutschrift].[AlternatePaymentDebitorNumber],
    [Gutschrift].[AlternatePaymentDebitorSalesTax],
    [Gutschrift].[CustomerTaxId],
    [Gutschrift].[DebitorNumber],
    [Gutschrift].[CustomerName],
    [Gutschrift].[CustomerNameAffex],
    [Gutschrift].[StorageLocationId],
    [Gutschrift].[StorageLocationNameBackup],
    [Gutschrift].[CreatorId],
    [Gutschrift].[AgentId],
    [Gutschrift].[SaleTaxNumber],
    [Gutschrift].[CurrencyId],
    [Gutschrift].[SellingCurrencyShow],
    [Gutschrift].[SellingCurrencyFactor],
    [Gutschrift].[InvoiceNumbers],
    [Gutschrift].[UnclearedAmount],
    [Gutschrift].[IsClosed],
    [Gutschrift].[LastPaymentDate],
    [Gutschrift].[NumberRangeId],
    [Gutschrift].[Warning],
	[Gutschrift].[BankAccountOwner],
	[Gutschrift].[BankAccountIBAN],
	[Gutschrift].[BankAccountBIC]
FROM 
    [Gutschrift]
    LEFT OUTER JOIN [Invoice] ON [Gutschrift].[TargetId] = [Invoice].[InvoiceId] AND [Gutschrift].[PrimaryReferenceTypeId] = 11
WHERE
    [Gutschrift].[GutschriftId] = @CreditNoteId
    
EXEC [CSLA_InvoiceAddress_GetByOwner] 
    @OwnerId = @CreditNoteId, -- bigint
    @OwnerType = 37 -- bigint

SELECT
	*
FROM
	[CreditNotePaymentMode]
WHERE
	[CreditNotePaymentMode].[CreditNoteId] = @CreditNoteId

SELECT 
    [CreditNotePosition].[CreditNotePositionId],
    [CreditNotePosition].[CreditNoteId],
    [CreditNotePosition].[ArticleId],
    [CreditNotePosition].[LinkArticleColorSizeId],
    [CreditNotePosition].[SortNumber],
    
    [CreditNotePosition].[ArticleNumber],
    [CreditNotePosition].[MyArticleNumber],
    [CreditNotePosition].[HaveBetterment],
    [CreditNotePosition].[HaveSubArticle],
    [CreditNotePosition].[ShowBetterment],
    
    [CreditNotePosition].[DateInsert],
    [CreditNotePosition].[ParentArticle],
    [CreditNotePosition].[WeightValue],
    [CreditNotePosition].[WeightUnitId],
    [CreditNotePosition].[WeightUnitShow],
    
    [CreditNotePosition].[WeightUnitFactor],
    [CreditNotePosition].[QuantityAmount],
    [CreditNotePosition].[QuantityUnit],
    [CreditNotePosition].[PackageExpenseUnitAmount],
    [CreditNotePosition].[PackageExpenseUnitUnit],
    
    [CreditNotePosition].[SelfDefined1],
    [CreditNotePosition].[SelfDefined2],
    [CreditNotePosition].[SelfDefined3],
    [CreditNotePosition].[SelfDefined4],
    [CreditNotePosition].[SelfDefined5],
        
    [CreditNotePosition].[ArticleWarning],
    [CreditNotePosition].[PremiumAllowed],
    [CreditNotePosition].[DiscountArticle],
    [CreditNotePosition].[UpdateTime],
    [CreditNotePosition].[ColorId],
    
    [CreditNotePosition].[CustomerColorName],
    [CreditNotePosition].[AgentColorName],
    [CreditNotePosition].[ContactPersonColorName],
    [CreditNotePosition].[SizeId],
    [CreditNotePosition].[CustomerSizeName],
    
    [CreditNotePosition].[AgentSizeName],
    [CreditNotePosition].[ContactPersonSizeName],
    [CreditNotePosition].[ArticleNotice],
    [CreditNotePosition].[Absolute],
    [CreditNotePosition].[BuyingPriceList],
    
    [CreditNotePosition].[BuyingPricePosition],
    [CreditNotePosition].[SellingPriceList],
    [CreditNotePosition].[SellingPricePosition],
    [CreditNotePosition].[DiscountValue],
    [CreditNotePosition].[DiscountType],
    
    [CreditNotePosition].[SupplierId],
    [CreditNotePosition].[SupplierName],
    [CreditNotePosition].[SupplierNameAffex],
    [CreditNotePosition].[SupplierCurrencyId],
    [CreditNotePosition].[MarginValue],
    
    [CreditNotePosition].[TIMESTAMP],
    [CreditNotePosition].[SaleTaxId],
    [CreditNotePosition].[SalePercent],
    [CreditNotePosition].[SaleTaxIsActive],
    '',
    
    '',
    '',
    [CreditNotePosition].[Relay],
    [CreditNotePosition].[RelayComplete],
    [CreditNotePosition].[EarlyDeliveryDate],
    
    [CreditNotePosition].[LatestDeliveryDate],
    [CreditNotePosition].[PrintPosition],
    [CreditNotePosition].[PrintPositionOnlyPrice],
    [CreditNotePosition].[HandleLacs],
    [CreditNotePosition].[DirectDispatch],
    
    [CreditNotePosition].[IndentPositionId],
    [CreditNotePosition].[LieferscheinPositionId],
    [CreditNotePosition].[IsExpense],
    [CreditNotePosition].[CustomerToAppoint],
    [CreditNotePosition].[ToHoldOutForCustomer],
    
    [CreditNotePosition].[IsTemp],
    [CreditNotePosition].[RelayEK],
    [CreditNotePosition].[PackageExpenseUnitAmount],
    [CreditNotePosition].[PackageExpenseUnitUnit],
    [CreditNotePosition].[PrintBettermentPriceSummary],
    
    [CreditNotePosition].[SaleTaxFree],
    [CreditNotePosition].[IsProductionArticle],
    [CreditNotePosition].[BelongsToQuantityNumeratorAmount],
    [CreditNotePosition].[BelongsToQuantityNumeratorUnit],
    [CreditNotePosition].[BelongsToPosition],
    
    [CreditNotePosition].[StockPrice],
    [CreditNotePosition].[StockType],
    [CreditNotePosition].[InvoicePositionId],
    [CreditNotePosition].[ArticleCountryOfOriginId],
    [CreditNotePosition].[DeliveryCountryId],
    [Invoice].[InvoiceNumber],
    [CreditNotePosition].[JobReference],
    [CreditNotePosition].[DeliveryNotice],
    [CreditNotePosition].[ContactNotice],
    
    [CreditNotePosition].[BuyingPriceBaseQuantityAmount],
    [CreditNotePosition].[BuyingPriceBaseQuantityUnit],
    [CreditNotePosition].[SellingPriceBaseQuantityAmount],
    [CreditNotePosition].[SellingPriceBaseQuantityUnit],
    [CreditNotePosition].[PurchaseOrderBaseQuantityAmount],
    [CreditNotePosition].[PurchaseOrderBaseQuantityUnit],
    [CreditNotePosition].[BelongsToQuantityDenominatorAmount],
    [CreditNotePosition].[BelongsToQuantityDenominatorUnit],
    [CreditNotePosition].[BelongsToQuantityTypeName],
    [CreditNotePosition].[BelongsToResultRoundDigits],
    [CreditNotePosition].[SupplierCurrencyFactor],
    [CreditNotePosition].[IndentAdministrativeUserId],

	[CreditNotePosition].[CustomerTextArticleName],
	[CreditNotePosition].[CustomerTextArticleDescription],
	[CreditNotePosition].[CustomerTextInternText],
	[CreditNotePosition].[CustomerTextTenderPositionText],
	[CreditNotePosition].[CustomerTextPackingListInvoiceText],
	[CreditNotePosition].[CustomerTextIndentConfirmationText],
	[CreditNotePosition].[CustomerTextLanguage],
    
	[CreditNotePosition].[SupplierTextArticleName],
	[CreditNotePosition].[SupplierTextArticleDescription],
	[CreditNotePosition].[SupplierTextInternText],
	[CreditNotePosition].[SupplierTextPurchaseOrderText],
	[CreditNotePosition].[SupplierTextLanguage],

	[CreditNotePosition].[OwnTextArticleName],
	[CreditNotePosition].[OwnTextArticleDescription],
	[CreditNotePosition].[OwnTextPurchaseOrderText],
	[CreditNotePosition].[OwnTextInternText],
	[CreditNotePosition].[OwnTextTenderPositionText],
	[CreditNotePosition].[OwnTextPackingListInvoiceText],
	[CreditNotePosition].[OwnTextIndentConfirmationText],
	[CreditNotePosition].[OwnTextLanguage]
FROM 
    CreditNotePosition
    LEFT OUTER JOIN [InvoicePosition] ON [CreditNotePosition].[InvoicePositionId] = [InvoicePosition].[InvoicePositionId]
    LEFT OUTER JOIN [Invoice] ON [InvoicePosition].[InvoiceId] = [Invoice].[InvoiceId]
WHERE
    [CreditNotePosition].[CreditNoteId] = @CreditNoteId
ORDER BY [CreditNotePosition].[SortNumber]

SELECT 
    [CreditNoteBetterment].[CreditNoteBettermentId],
    [CreditNoteBetterment].[CreditNotePositionId],
    [CreditNoteBetterment].[InvoiceBettermentId],
    [CreditNoteBetterment].[ArticleId],
    [CreditNoteBetterment].[LinkArticleColorSizeId],
    
    [CreditNoteBetterment].[SortNumber],
    [CreditNoteBetterment].[ArticleNumber],
    [CreditNoteBetterment].[MyArticleNumber],
    [CreditNoteBetterment].[ShowBetterment],
    [CreditNoteBetterment].[DateInsert],
    
    [CreditNoteBetterment].[QuantityAmount],
    [CreditNoteBetterment].[QuantityUnit],
    [CreditNoteBetterment].[SellingPriceList],        
    [CreditNoteBetterment].[SelfDefined1],
    [CreditNoteBetterment].[SelfDefined2],
    
    [CreditNoteBetterment].[SelfDefined3],
    [CreditNoteBetterment].[SelfDefined4],
    [CreditNoteBetterment].[SelfDefined5],
    [CreditNoteBetterment].[ArticleNotice],
    [CreditNoteBetterment].[ArticleWarning],
    
    [CreditNoteBetterment].[PremiumAllowed], 
    [CreditNoteBetterment].[DiscountArticle],
    [CreditNoteBetterment].[UpdateTime],
    [CreditNoteBetterment].[ColorId],
    [CreditNoteBetterment].[CustomerColorName],
    
    [CreditNoteBetterment].[AgentColorName],
    [CreditNoteBetterment].[ContactPersonColorName],
    [CreditNoteBetterment].[SizeId],
    [CreditNoteBetterment].[CustomerSizeName],
    [CreditNoteBetterment].[AgentSizeName],
    
    [CreditNoteBetterment].[ContactPersonSizeName],
    [CreditNoteBetterment].[BuyingPriceList],
    [CreditNoteBetterment].[BuyingPricePosition],
    [CreditNoteBetterment].[BuyingPriceBaseQuantityAmount],
    [CreditNoteBetterment].[BuyingPriceBaseQuantityUnit],
    
    [CreditNoteBetterment].[SellingPricePosition],
    [CreditNoteBetterment].[DiscountValue],
    [CreditNoteBetterment].[DiscountType],
    [CreditNoteBetterment].[SupplierId],
    [CreditNoteBetterment].[SupplierName],
    
    [CreditNoteBetterment].[SupplierNameAffex],
    [CreditNoteBetterment].[SupplierCurrencyId],
    [CreditNoteBetterment].[BettermentTime],
    [CreditNoteBetterment].[MarginValue],
    [CreditNoteBetterment].[TIMESTAMP],
    
    [CreditNoteBetterment].[SaleTaxId],
    [CreditNoteBetterment].[SalePercent],
    [CreditNoteBetterment].[SaleTaxIsActive],
    '',
    '',
    
    '',
    [CreditNoteBetterment].[Relay],
    [CreditNoteBetterment].[RelayComplete],
    [CreditNoteBetterment].[PrintPosition],
    [CreditNoteBetterment].[PrintPositionOnlyPrice],
    
    [CreditNoteBetterment].[SetupCostDescription],
    [CreditNoteBetterment].[SetupCostEK],
    [CreditNoteBetterment].[SetupCostVK],
    [CreditNoteBetterment].[BettermentPositionId],
    [CreditNoteBetterment].[BettermentDetailsId],
    
    [CreditNoteBetterment].[RelayEK],
    [CreditNoteBetterment].[DoNotPrintIfPriceSummaryOnPosition],
    [CreditNoteBetterment].[RatioToPositionNumeratorAmount],
    [CreditNoteBetterment].[RatioToPositionNumeratorUnit],
    [CreditNoteBetterment].[RatioToPositionDenominatorAmount],

    [CreditNoteBetterment].[RatioToPositionDenominatorUnit],
    [CreditNoteBetterment].[PurchaseOrderBaseQuantityAmount],
    [CreditNoteBetterment].[PurchaseOrderBaseQuantityUnit],
    [CreditNoteBetterment].[SellingPriceBaseQuantityAmount],
    [CreditNoteBetterment].[SellingPriceBaseQuantityUnit],

    [CreditNoteBetterment].[SupplierCurrencyFactor],
    [CreditNoteBetterment].[BelongsToQuantityTypeName],
    [CreditNoteBetterment].[BelongsToResultRoundDigits],

	[CreditNoteBetterment].[CustomerTextArticleName],
	[CreditNoteBetterment].[CustomerTextArticleDescription],
	[CreditNoteBetterment].[CustomerTextInternText],
	[CreditNoteBetterment].[CustomerTextTenderPositionText],
	[CreditNoteBetterment].[CustomerTextPackingListInvoiceText],
	[CreditNoteBetterment].[CustomerTextIndentConfirmationText],
	[CreditNoteBetterment].[CustomerTextLanguage],
    
	[CreditNoteBetterment].[SupplierTextArticleName],
	[CreditNoteBetterment].[SupplierTextArticleDescription],
	[CreditNoteBetterment].[SupplierTextInternText],
	[CreditNoteBetterment].[SupplierTextPurchaseOrderText],
	[CreditNoteBetterment].[SupplierTextLanguage],

	[CreditNoteBetterment].[OwnTextArticleName],
	[CreditNoteBetterment].[OwnTextArticleDescription],
	[CreditNoteBetterment].[OwnTextPurchaseOrderText],
	[CreditNoteBetterment].[OwnTextInternText],
	[CreditNoteBetterment].[OwnTextTenderPositionText],
	[CreditNoteBetterment].[OwnTextPackingListInvoiceText],
	[CreditNoteBetterment].[OwnTextIndentConfirmationText],
	[CreditNoteBetterment].[OwnTextLanguage]
FROM 
    [CreditNoteBetterment]
WHERE
    [CreditNoteBetterment].[CreditNotePositionId] IN (SELECT [CreditNotePosition].[CreditNotePositionId] FROM [CreditNotePosition] WHERE [CreditNotePosition].[CreditNoteId] = @CreditNoteId)
ORDER BY [CreditNoteBetterment].[SortNumber]

SELECT
    [CreditNoteStorageCorrection].[CreditNoteStorageCorrectionId],
    [CreditNoteStorageCorrection].[CreditNotePositionId],
    [CreditNoteStorageCorrection].[LinkArticleColorSizeId],
    [CreditNoteStorageCorrection].[HandleLacs],
    [CreditNoteStorageCorrection].[StorageLocationId],
    [CreditNoteStorageCorrection].[StorageAreaId],
    [CreditNoteStorageCorrection].[QuantityAmount],
    [CreditNoteStorageCorrection].[QuantityUnit],
    [CreditNoteStorageCorrection].[UpdateTime]
FROM 
    [CreditNoteStorageCorrection]
WHERE
    [CreditNoteStorageCorrection].[CreditNotePositionId] IN (SELECT [CreditNotePosition].[CreditNotePositionId] FROM [CreditNotePosition] WHERE [CreditNotePosition].[CreditNoteId] = @CreditNoteId)
";

                    // The single parameter used by every statement in the batch.
                    cmd.Parameters.Add("CreditNoteId", SqlType.BigInt).Value =
                        criteria.PrimaryId;

                    // SafeDataReader returns default values instead of DBNull for the typed
                    // getters used below.
                    using (SafeDataReader dr = cmd.ExecuteSafeReader())
                    {
                        // Load first reader
                        dr.Read();
                        // Setters inside this block skip authorization and rule checks, so loading
                        // does not raise rule errors. The ordinals follow the SELECT list; column
                        // 2 is not read.
                        using (BypassPropertyChecks)
                        {
                            CreditNoteId = dr.GetInt64(0);
                            HasBeenPrinted = dr.GetBoolean(1);
                            DateInsert = dr.GetSmartDate(3);
                            CustomerId = dr.GetInt64(4);
                            CreditNoteNumber = dr.GetInt64(5);
                            Notice = dr.GetString(6);
                            UserIdCreator = dr.GetInt64(7);
                            IsCanceled = dr.GetBoolean(8);
                            IsStorno = dr.GetBoolean(9);
                            CancelCreditNoteId = dr.GetInt64(10);
                            CancelCreditNoteNumberFull = dr.GetString(11);
                            ExportDate = dr.GetSmartDate(12);
                            ExportNumber = dr.GetString(13);
                            OwnerType = (PrimaryReferenceType)dr.GetInt32(14);
                            OwnerId = dr.GetInt64(15);
                            SellingPriceWithoutTax = dr.GetDecimal(16);
                            SellingPriceWithTax = dr.GetDecimal(17);
                            // Stored for the next DataPortal_Update.
                            _timestamp = (Byte[])dr.GetValue(18);
                            InvoiceNumberFull = dr.GetString(19);
                            AlternatePaymentDebitorNumber = (long?)dr.GetValue(20);
                            AlternatePaymentDebitorSalesTaxNumber = dr.GetString(21);
                            CustomerTaxId = dr.GetString(22);
                            DebitorNumber = dr.GetInt64(23);
                            CustomerName = dr.GetString(24);
                            CustomerNameAffex = dr.GetString(25);
                            StorageLocationId = dr.GetInt32(26);
                            StorageLocationNameBackup = dr.GetString(27);
                            CreatorId = dr.GetInt64(28);
                            AgentId = dr.GetInt64(29);
                            SalesTaxNumber = dr.GetString(30);
                            SellingCurrencyId = dr.GetInt32(31);
                            SellingCurrencyShow = dr.GetString(32);
                            SellingCurrencyFactor = dr.GetDecimal(33);
                            InvoiceNumbers = dr.GetString(34);
                            UnclearedAmount = dr.GetDecimal(35);
                            IsClosed = dr.GetBoolean(36);
                            LastPaymentDate = dr.GetPODate(37);
                            NumberRangeId = dr.GetGuid(38);
                            Warning = dr.GetString(39);
                            BankAccountOwner = dr.GetString(40);
                            BankAccountIBAN = dr.GetString(41);
                            BankAccountBIC = dr.GetString(42);
                        }

                        // Load child objects pointing to their parent.
                        dr.NextResult();
                        // Moves to the address procedure's result set.
                        LoadProperty(AddressProperty, InvoiceAddress.FetchOject(dr));

                        dr.NextResult();
                        // Moves to the payment mode result set.
                        LoadProperty(CreditNotePaymentModesProperty, AssignedPaymentModeList<CreditNotePaymentModeList, CreditNotePaymentMode>.GetAssignedPaymentModeList(dr));

                        dr.NextResult();
                        // The position fetch receives the reader positioned on the positions; the
                        // betterment and storage correction result sets follow it in the same
                        // reader.
                        LoadProperty(CreditNotePositionsProperty, CreditNotePositionCollection.Fetch(dr));
                    }
                }
            }
            // Root ids are built after the positions are loaded and before the price
            // calculation.
            CreateRootIds();

            // Recalculates the amounts from the loaded data, in the same way as after a child
            // change.
            DoPriceCalculation();
        }

        /// <summary>
        /// Runs the header insert, the child saves, the save of a cancelled original and the event
        /// publish inside one TransactionScope.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Insert()
        {
            // Builds InvoiceNumbers from the positions before the parameters read it.
            FillInvoiceNumbers();

            using (var ctx = Database.GetConnectionManager())
            {
                // Recalculates the amounts so the stored totals match the positions at the moment
                // of saving.
                DoPriceCalculation();

                using (SqlCommand cmd = ctx.CreateCommand())
                {
                    SqlParameter parameter;
                    SQLGutschrift.CreateNew.PrepareSqlCommand(cmd);
                    using (BypassPropertyChecks)
                    {
                        // Amounts are sent as decimal(14,4), for example 119.5 is sent as
                        // 119.5000.
                        parameter = cmd.Parameters.Add("BetragBrutto", SqlType.Decimal); 
                        parameter.Value = ReadProperty(SellingPriceWithTaxProperty); 
                        parameter.Precision = 14;
                        parameter.Scale = 4;
                        parameter = cmd.Parameters.Add("BetragNetto", SqlType.Decimal); 
                        parameter.Value = ReadProperty(SellingPriceWithoutTaxProperty);
                        parameter.Precision = 14;
                        parameter.Scale = 4;
                        cmd.Parameters.Add("CustomerId", SqlType.BigInt).Value = CustomerId;
                        cmd.Parameters.Add("Notice", SqlType.VarChar).Value = Notice;
                        cmd.Parameters.Add("Warning", SqlType.VarChar).Value = Warning;
                        cmd.Parameters.Add("PrimaryReferenceTypeId", SqlType.Int).Value = ReadProperty(OwnerTypeProperty);
                        // For a customer-based note the customer id is the target; otherwise the
                        // referenced invoice id is used.
                        cmd.Parameters.Add("TargetId", SqlType.BigInt).Value = OwnerType == PrimaryReferenceType.Customer ? CustomerId : OwnerId;
                        cmd.Parameters.Add("UserId", SqlType.BigInt).Value = ReadProperty(UserIdCreatorProperty);
                        cmd.Parameters.Add("IsStorno", SqlType.Bit).Value = ReadProperty(IsStornoProperty);
                        cmd.Parameters.Add("StornoGutschriftId", SqlType.BigInt).Value = ReadProperty(CancelCreditNoteIdProperty);
                        cmd.Parameters.Add("StornoGutschriftNumberFull", SqlType.VarChar).Value = ReadProperty(CancelCreditNoteNumberFullProperty);
                        cmd.Parameters.Add("@AlternatePaymentDebitorSalesTax", SqlType.VarChar, 20).Value = ReadProperty(AlternatePaymentDebitorSalesTaxProperty);
                        // A missing alternate debtor is sent as DBNull instead of 0.
                        cmd.Parameters.Add("@AlternatePaymentDebitorNumber", SqlType.BigInt).Value = AlternatePaymentDebitorNumber.HasValue ? AlternatePaymentDebitorNumber.Value : (object)DBNull.Value;
                        cmd.Parameters.Add("DebitorNumber", SqlType.BigInt).Value = DebitorNumber;
                        cmd.Parameters.Add("CustomerName", SqlType.VarChar, 80).Value = CustomerName;
                        cmd.Parameters.Add("CustomerNameAffex", SqlType.VarChar, 80).Value = CustomerNameAffex;
                        cmd.Parameters.Add("StorageLocationId", SqlType.Int).Value = StorageLocationId;
                        cmd.Parameters.Add("StorageLocationNameBackup", SqlType.VarChar, 80).Value = StorageLocationNameBackup;
                        cmd.Parameters.Add("SaleTaxNumber", SqlType.VarChar, 20).Value = SalesTaxNumber;
                        cmd.Parameters.Add("CreatorId", SqlType.BigInt).Value = CreatorId;
                        cmd.Parameters.Add("AgentId", SqlType.BigInt).Value = AgentId;
                        cmd.Parameters.Add("SellingCurrencyId", SqlType.Int).Value = SellingCurrencyId;
                        cmd.Parameters.Add("SellingCurrencyShow", SqlType.VarChar, 10).Value = SellingCurrencyShow;
                        parameter = cmd.Parameters.Add("SellingCurrencyFactor", SqlType.Decimal); 
                        parameter.Value = SellingCurrencyFactor;
                        parameter.Precision = 10;
                        parameter.Scale = 4;
                        cmd.Parameters.Add("DateInsert", SqlType.DateTime).Value = DateInsert.DBValue;
                        cmd.Parameters.Add("CustomerTaxId", SqlType.VarChar, 30).Value = CustomerTaxId;
                        cmd.Parameters.Add("InvoiceNumbers", SqlType.VarChar, 1024).Value = InvoiceNumbers;
                        parameter = cmd.Parameters.Add("UnclearedAmount", SqlType.Decimal);
                        parameter.Value = UnclearedAmount;
                        parameter.Precision = 14;
                        parameter.Scale = 4;
                        cmd.Parameters.Add("IsClosed", SqlType.Bit).Value = IsClosed;
                        cmd.Parameters.Add("NumberRangeId", SqlType.UniqueIdentifier).Value = NumberRangeId;

                        //Beginn: SEPA
                        cmd.Parameters.Add("BankAccountOwner", SqlType.VarChar, 255).Value = BankAccountOwner;
                        cmd.Parameters.Add("BankAccountIBAN", SqlType.VarChar, 34).Value = BankAccountIBAN;
                        cmd.Parameters.Add("BankAccountBIC", SqlType.VarChar, 11).Value = BankAccountBIC;
                        //End: SEPA
                    }


                    // The command returns the new key, row version and credit note number through
                    // these output parameters.
                    cmd.Parameters.Add("NewGutschriftId", SqlType.BigInt).Direction = ParameterDirection.Output;
                    cmd.Parameters.Add("NewTIMESTAMP", SqlType.Timestamp).Direction = ParameterDirection.Output;
                    cmd.Parameters.Add("NewCreditNoteNumber", SqlType.BigInt).Direction = ParameterDirection.Output;
                    cmd.ExecuteNonQuery();

                    // LoadProperty stores the returned number and id without marking the object
                    // dirty or running rules.
                    LoadProperty(CreditNoteNumberProperty, cmd.Parameters["NewCreditNoteNumber"].Value);
                    LoadProperty(CreditNoteIdProperty, cmd.Parameters["NewGutschriftId"].Value);
                    _timestamp = (byte[])cmd.Parameters["NewTIMESTAMP"].Value;
                }

                // Runs after the id is known, so the children are saved with the new CreditNoteId
                // and a storno can point the original at it.
                UpdateChildren();

                {
                    // Published after the children are saved, so the event carries the id of a
                    // complete note.
                    CreditNoteCreatedEvent msg = ServiceBusEventFactory.CreateEvent<CreditNoteCreatedEvent>();
                    msg.PriId = ReadProperty(CreditNoteIdProperty);
                    ServiceBusHelper.Publish(msg);
                }
            }
        }

        /// <summary>
        /// Collects the distinct invoice numbers of the positions in their first-seen order. For
        /// example, positions with 1001, 1002 and 1001 give "1001, 1002". Positions without an
        /// invoice number give an empty string, and a note without positions uses
        /// InvoiceNumberFull.
        /// </summary>
        private void FillInvoiceNumbers()
        {
            if (CreditNotePositions.Count > 0)
            {
                List<long> invoiceNumbers = new List<long>();
                foreach (CreditNotePositionItem creditNotePositionItem in CreditNotePositions)
                {
                    if (creditNotePositionItem.InvoiceNumber != null)
                    {
                        if (!invoiceNumbers.Contains(creditNotePositionItem.InvoiceNumber.Value))
                        {
                            invoiceNumbers.Add(creditNotePositionItem.InvoiceNumber.Value);
                        }
                    }
                }

                string result = string.Empty;
                foreach (long invoiceNumber in invoiceNumbers)
                {
                    if (String.IsNullOrEmpty(result))
                    {
                        result = invoiceNumber.ToString(CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        result += ", " + invoiceNumber.ToString(CultureInfo.InvariantCulture);
                    }
                }
                InvoiceNumbers = result;
            }
            else
            {
                InvoiceNumbers = InvoiceNumberFull;
            }
        }

        /// <summary>
        /// Updates only the fields that can change after creation, then saves the children, all in
        /// one TransactionScope.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Update()
        {
            using (var ctx = Database.GetConnectionManager())
            {
                using (SqlCommand cmd = ctx.CreateCommand())
                {
                    // Amounts, customer data and the other header fields are not passed here, so
                    // they keep their inserted values.
                    SQLGutschrift.Update.PrepareSqlCommand(cmd);

                    using (BypassPropertyChecks)
                    {
                        // The key and the row version read at fetch or returned by the last save.
                        cmd.Parameters.Add("GutschriftId", SqlType.BigInt).Value = CreditNoteId;
                        cmd.Parameters.Add("TIMESTAMP", SqlType.Timestamp).Value = _timestamp;
                        cmd.Parameters.Add("IsCanceled", SqlType.Bit).Value = IsCanceled;
                        cmd.Parameters.Add("Notice", SqlType.VarChar).Value = Notice;
                        cmd.Parameters.Add("Warning", SqlType.VarChar).Value = Warning;
                        cmd.Parameters.Add("HasBeenPrinted", SqlType.Bit).Value = HasBeenPrinted;
                        cmd.Parameters.Add("StornoGutschriftId", SqlType.BigInt).Value = CancelCreditNoteId;
                        cmd.Parameters.Add("StornoGutschriftNumberFull", SqlType.VarChar).Value = CancelCreditNoteNumberFull;
                        var parameter = cmd.Parameters.Add("UnclearedAmount", SqlType.Decimal);
                        parameter.Value = UnclearedAmount;
                        parameter.Precision = 14;
                        parameter.Scale = 4;
                        cmd.Parameters.Add("IsClosed", SqlType.Bit).Value = IsClosed;

                        //Beginn: SEPA
                        cmd.Parameters.Add("BankAccountOwner", SqlType.VarChar, 255).Value = BankAccountOwner;
                        cmd.Parameters.Add("BankAccountIBAN", SqlType.VarChar, 34).Value = BankAccountIBAN;
                        cmd.Parameters.Add("BankAccountBIC", SqlType.VarChar, 11).Value = BankAccountBIC;
                        //End: SEPA

                        cmd.Parameters.Add("NewTimestamp", SqlType.Timestamp).Direction = ParameterDirection.Output;
                    }
                    cmd.ExecuteNonQuery();

                    // Keeps the new row version so a second save from the same object sends the
                    // current value.
                    _timestamp = (byte[])cmd.Parameters["NewTimestamp"].Value;
                }

                // On a storno this fetches and saves the original again, setting the same cancel
                // link and zero balance.
                UpdateChildren();

                {
                    // Updates publish the same event type as inserts.
                    var msg = ServiceBusEventFactory.CreateEvent<CreditNoteCreatedEvent>();
                    msg.PriId = ReadProperty(CreditNoteIdProperty);
                    ServiceBusHelper.Publish(msg);
                }
            }
        }


        /// <summary>
        /// Shared by insert and update. It closes the cancelled original for a storno, saves all
        /// registered children, and recalculates the customer's credit limit.
        /// </summary>
        private void UpdateChildren()
        {
            if (IsStorno)
            {
                // The original is fetched fresh and saved through its own Save call while this
                // transaction is open. It gets the storno's id as its cancel link, is marked
                // canceled and closed, and its open amount becomes 0.
                CreditNote originalCreditNote = GetByPrimaryId(CancelCreditNoteId);
                originalCreditNote.CancelCreditNoteId = CreditNoteId;
                originalCreditNote.IsCanceled = true;
                originalCreditNote.IsClosed = true;
                originalCreditNote.UnclearedAmount = 0;
                originalCreditNote.Save();
            }

            // Saves the address, payment modes and positions with this note as parent.
            FieldManager.UpdateChildren(this);

            // The customer's credit limit is recalculated after every save, using CustomerId.
            Customer.CalculateCreditLimit(CustomerId);
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// Returns the fetched note converted into an unsaved storno. Saving it inserts a new note
        /// and closes the original one.
        /// </summary>
        public static CreditNote CancelCreditNote(long gutschriftId)
        {
            CreditNote invoiceToCancel = GetByPrimaryId(gutschriftId);
            invoiceToCancel.MarkForCanceling();
            return invoiceToCancel;
        }

        /// <summary>
        /// Initializes a CreditNote
        /// </summary>
        public static CreditNote CreateCreditNote(long invoiceId)
        {
            // The created note is filled from the invoice with this id.
            return DataPortal.Create<CreditNote>(new CreditNoteCreateCriteria(CreditNoteCreateCriteria.CreditNoteCreateCriteriaTypeEnum.Invoice, invoiceId));
        }

        /// <summary>
        /// Initializes a CreditNote
        /// </summary>
        public static CreditNote CreateCreditNoteByCustomer(long customerId)
        {
            // The created note is filled from the customer with this id.
            return DataPortal.Create<CreditNote>(new CreditNoteCreateCriteria(CreditNoteCreateCriteria.CreditNoteCreateCriteriaTypeEnum.Customer, customerId));
        }

        /// <summary>
        /// Fetches through the data portal. When the exception message contains the code checked
        /// below, it throws DataNotFoundException naming the id; other failures rethrow the inner
        /// business exception.
        /// </summary>
        public static CreditNote GetByPrimaryId(long primaryId)
        {
            try
            {
                return DataPortal.Fetch<CreditNote>(new GetByIdCriteria(primaryId));
            }
            catch (DataPortalException ex)
            {
                if (ex.Message.Contains("60002"))
                {
                    throw new DataNotFoundException(String.Format("primaryId: {0}", primaryId));
                }
                // Rethrows the exception raised inside the data portal instead of the wrapper.
                throw ex.BusinessException;
            }
        }

        #endregion

        /// <summary>
        /// Turns a fetched note into its cancellation. It throws for a storno or for an already
        /// cancelled note, marks the note and its children new, and reverses the amounts.
        /// CreditNoteId keeps the old value until the insert replaces it.
        /// </summary>
        private void MarkForCanceling()
        {
            if (IsStorno)
            {
                throw new NotCancelableException("StornoGutschriftNotCancelable");
            }
            if (CancelCreditNoteId != 0)
            {
                throw new NotCancelableException("AlreadyCanceled");
            }
            // Makes Save run DataPortal_Insert and store a new row instead of updating the
            // original.
            MarkNew();

            // The address and payment modes are marked new so that copies are inserted for the
            // storno rather than moving the original's rows.
            Address.MarkAsNew();
            CancelCreditNoteId = CreditNoteId;
            // The original number, for example 42, becomes "42" in invariant culture. The storno's
            // own number is reset to 0 and assigned by the insert.
            CancelCreditNoteNumberFull = CreditNoteNumber.ToString(CultureInfo.InvariantCulture);
            CreditNoteNumber = 0;

            IsStorno = true;
            CreatorId = PromotionalOfficePrincipalBase.User.Id;

            // A storno is closed from the start and has nothing left to settle.
            IsClosed = true;
            UnclearedAmount = 0;

            foreach (CreditNotePaymentMode paymentMode in CreditNotePaymentModes)
            {
                paymentMode.MarkAsNew();
            }

            // Without positions the typed amounts are negated, for example 119/100 become
            // -119/-100, which passes the storno branch of CheckBetragRule.
            if (CreditNotePositions.Count == 0)
            {
                SellingPriceWithTax *= -1;
                SellingPriceWithoutTax *= -1;
            }
            else
            {
                foreach (CreditNotePositionItem item in CreditNotePositions)
                {
                    item.MarkForCanceling();
                }

                // With positions, each position is cancelled first and the header totals are then
                // recalculated from them.
                DoPriceCalculation();
            }
        }

        /// <summary>
        /// Sets the gross amount before the net amount; each call goes through SetProperty, so
        /// rules and dependencies run after each one.
        /// </summary>
        private void SetPrices(decimal sellingPrice, decimal sellingPriceWithTax)
        {
            SellingPriceWithTax = sellingPriceWithTax;
            SellingPriceWithoutTax = sellingPrice;
        }

        /// <summary>
        /// Returns the referenced invoice only for an Invoice owner; otherwise it returns null.
        /// </summary>
        public Invoice GetInvoice()
        {
            if (OwnerType == PrimaryReferenceType.Invoice)
            {
                return Invoice.GetByPrimaryId(OwnerId);
            }

            return null;
        }

        /// <summary>
        /// Adds positions chosen in the add-position dialog. Items that are not selected, have
        /// quantity 0 or are already in the note are skipped. Each remaining item adds one position
        /// per invoice position it holds, and the item is then marked so that applying the dialog
        /// again does not add it twice.
        /// </summary>
        public void ApplyAddPositionObject(CreditNoteAddPositionDialogObject creditNoteAddPositionDialogObject)
        {
            foreach (CreditNoteAddPositionDialogPositionItem creditNoteAddPositionDialogPositionItem in creditNoteAddPositionDialogObject.CreditNoteAddPositionDialogPositions)
            {
                if (creditNoteAddPositionDialogPositionItem.PutToCreditNote)
                {
                    if (creditNoteAddPositionDialogPositionItem.QuantityForCreditNote.Amount == 0)
                    {
                        continue;
                    }
                    if (creditNoteAddPositionDialogPositionItem.IsAlreayInCreditNote)
                    {
                        continue;
                    }
                    foreach (InvoicePosition invoicePosition in creditNoteAddPositionDialogPositionItem.InvoicePositions)
                    {
                        // Creates the position from the invoice position and the item's indent id,
                        // and tags it with the dialog's invoice number for FillInvoiceNumbers.
                        CreditNotePositionItem creditNotePositionItem = CreditNotePositionItem.Create(invoicePosition, creditNoteAddPositionDialogPositionItem.IndentId);
                        creditNotePositionItem.InvoiceNumber = creditNoteAddPositionDialogObject.InvoiceNumber;
                        CreditNotePositions.Add(creditNotePositionItem);

                        // Only the position matching the item's own invoice position gets the
                        // quantity and limits typed in the dialog. The other positions keep the
                        // values set when they were created.
                        if (creditNoteAddPositionDialogPositionItem.InvoicePositionId == invoicePosition.PrimaryId)
                        {
                            creditNotePositionItem.Quantity = creditNoteAddPositionDialogPositionItem.QuantityForCreditNote;
                            creditNotePositionItem.SellingPriceMax = creditNoteAddPositionDialogPositionItem.SellingPriceForCreditNoteMax;
                            // The quantity that may still be redelivered. For example, 10 in total
                            // with 3 already redelivered allows 7.
                            creditNotePositionItem.QuantityRedeliverableMax = creditNoteAddPositionDialogPositionItem.QuantityTotal - creditNoteAddPositionDialogPositionItem.QuantityAlreadyRedelivered;
                        }
                        // Checks the rules with the quantity and limits just set.
                        creditNotePositionItem.CheckValidationRules();
                    }
                    creditNoteAddPositionDialogPositionItem.IsAlreayInCreditNote = true;
                }
            }

            // Passes the quantities of production articles down to the positions that belong to
            // them.
            SetProductionArtikelQuantities();
        }

        /// <summary>
        /// Adds a storage correction to a position for each storage assignment with a non-zero
        /// quantity, but only for dialog items marked for booking. The position is looked up by
        /// CreditNotePositionId.
        /// </summary>
        public void ApplyAddPositionObject(AssignStorageForCreditNoteDialogObject creditNoteAddPositionDialogObject)
        {
            foreach (AssignStorageForCreditNoteDialogPositionItem assignStorageForCreditNoteDialogPositionItem in creditNoteAddPositionDialogObject.AssignStorageForCreditNoteDialogPositions)
            {
                if (assignStorageForCreditNoteDialogPositionItem.BookQuantityOnStorage)
                {
                    foreach (AssignStorageForCreditNoteDialogStorageAssignItem assignStorageForCreditNoteDialogStorageAssignItem in assignStorageForCreditNoteDialogPositionItem.AssignStorageForCreditNoteDialogStorageAssigns)
                    {
                        if (assignStorageForCreditNoteDialogStorageAssignItem.AssignedQuantity.Amount == 0)
                        {
                            continue;
                        }
                        CreditNotePositionItem creditNotePosition = CreditNotePositions.GetItem(assignStorageForCreditNoteDialogPositionItem.CreditNotePositionId);
                        creditNotePosition.StorageCorrections.Add(CreditNoteStorageCorrectionItem.Create(assignStorageForCreditNoteDialogStorageAssignItem.StorageLocationId,
                                                                                                     assignStorageForCreditNoteDialogStorageAssignItem.StorageAreaId,
                                                                                                     assignStorageForCreditNoteDialogStorageAssignItem.AssignedQuantity));
                    }
                }
            }
        }

        /// <summary>
        /// For each production article position, passes its quantity down to the positions that
        /// belong to it. Setting those quantities leads to OnChildChanged, which calls this method
        /// again; the flag makes that nested call return at once.
        /// </summary>
        private void SetProductionArtikelQuantities()
        {
            if (_setProductionArtikelQuantitiesRunning)
            {
                return;
            }

            _setProductionArtikelQuantitiesRunning = true;
            foreach (CreditNotePositionItem creditNotePositionItem in CreditNotePositions)
            {
                if (creditNotePositionItem.IsProductionArticle)
                {
                    // Production article positions must carry an InvoicePositionId, since its
                    // Value is read here.
                    SetQuantityToPostionsBelongsToArticle(creditNotePositionItem.InvoicePositionId.Value, creditNotePositionItem.Quantity);
                }
            }
            _setProductionArtikelQuantitiesRunning = false;
        }

        /// <summary>
        /// Recursively sets quantities down the tree of positions whose BelongsToPosition equals
        /// the given invoice position id, scaling each child from its parent quantity.
        /// </summary>
        private void SetQuantityToPostionsBelongsToArticle(long invoicePositionId, Quantity quantity)
        {
            // Scans every position on each call and descends one level per matching child. The
            // child's new quantity is then passed on to its own children.
            foreach (CreditNotePositionItem creditNotePositionItem in CreditNotePositions)
            {
                if (creditNotePositionItem.BelongsToPosition == invoicePositionId)
                {
                    Quantity newQuantity = CreditNotePositionItem.GetChildQuantityForParentQuantity(creditNotePositionItem, quantity);
                    creditNotePositionItem.Quantity = newQuantity;
                    SetQuantityToPostionsBelongsToArticle(creditNotePositionItem.InvoicePositionId.Value, creditNotePositionItem.Quantity);
                }
            }
        }

        /// <summary>
        /// Gives each position with an InvoicePositionId the id of the top position in its
        /// BelongsToPosition chain. For example, positions 10 (no parent), 11 (belongs to 10) and
        /// 12 (belongs to 11) get the root ids null, 10 and 10. A position without a parent gets
        /// null as its root.
        /// </summary>
        private void CreateRootIds()
        {
            Dictionary<long, long?> parentIds = new Dictionary<long, long?>();
            foreach (CreditNotePositionItem creditNotePositionItem in CreditNotePositions)
            {
                if (creditNotePositionItem.InvoicePositionId != null)
                {
                    // BelongsToPosition 0 means no parent. Each InvoicePositionId may appear only
                    // once, because Dictionary.Add throws on a repeated key.
                    parentIds.Add(creditNotePositionItem.InvoicePositionId.Value, creditNotePositionItem.BelongsToPosition != 0 ? (long?)creditNotePositionItem.BelongsToPosition : null);
                }
            }

            Dictionary<long, long?> result = new Dictionary<long, long?>();
            foreach (KeyValuePair<long, long?> keyValuePair in parentIds)
            {
                if (keyValuePair.Value != null)
                {
                    result.Add(keyValuePair.Key, GetRootId(parentIds, keyValuePair.Value.Value));
                }
                else
                {
                    result.Add(keyValuePair.Key, keyValuePair.Value);
                }
            }
            foreach (CreditNotePositionItem creditNotePositionItem in CreditNotePositions)
            {
                if (creditNotePositionItem.InvoicePositionId != null)
                {
                    creditNotePositionItem.RootId = result[creditNotePositionItem.InvoicePositionId.Value];
                }
            }
        }

        /// <summary>
        /// Follows the parent links until it reaches an id without a parent and returns that id. It
        /// returns null when the id is not a key in the dictionary, that is, when the parent is not
        /// among the positions.
        /// </summary>
        private static long? GetRootId(Dictionary<long, long?> parentIds, long id)
        {
            foreach (KeyValuePair<long, long?> keyValuePair in parentIds)
            {
                if (keyValuePair.Key == id)
                {
                    if (keyValuePair.Value != null)
                    {
                        return GetRootId(parentIds, keyValuePair.Value.Value);
                    }
                    return keyValuePair.Key;
                }
            }
            return null;
        }

        /// <summary>
        /// After any child change, recalculates the amounts and adjusts the owner type. A note with
        /// positions is treated as customer-based. An empty note returns to Invoice only when
        /// OwnerId differs from CustomerId, which is true for notes created from an invoice.
        /// </summary>
        protected override void OnChildChanged(ChildChangedEventArgs e)
        {
            base.OnChildChanged(e);

            DoPriceCalculation();

            if (CreditNotePositions.Count > 0)
            {
                // Setting Customer turns off the open-amount limit, and the insert then sends
                // CustomerId as TargetId.
                OwnerType = PrimaryReferenceType.Customer;
                SetProductionArtikelQuantities();
            }
            else
            {
                if (CustomerId != OwnerId)
                {
                    OwnerType = PrimaryReferenceType.Invoice;
                }
            }
        }

        /// <summary>
        /// Public entry point for recalculating the note's prices. It refreshes the tax activation
        /// from the storage location's country when one is known, then runs the calculator over the
        /// whole note. The running flag stops re-entry during the calculation.
        /// </summary>
        public void DoPriceCalculation()
        {
            if (_priceCalculationRunning)
            {
                return;
            }

            _priceCalculationRunning = true;

            // The country is read again only when the location id changed since the last read.
            // With location 0 the cache is left as it is, so a country read earlier still applies.
            if (StorageLocationId != default(int))
            {
                if (!_storageLocationCountryId.HasValue || _storageLocationIdToReadStorageLocationCountryId != StorageLocationId)
                {
                    _storageLocationCountryId = StorageLocation.GetStorageLocationCountry(StorageLocationId);
                    _storageLocationIdToReadStorageLocationCountryId = StorageLocationId;
                }
            }

            if (_storageLocationCountryId != null)
            {
                PriceCalculator.UpdateSaleTaxIsActiv(this, _storageLocationCountryId.Value);
            }

            // Always runs, with or without a known storage country.
            PriceCalculator.CalculatePrice(this);

            _priceCalculationRunning = false;
        }

        /// <summary>
        /// Cached country of the storage location; null until a location other than 0 has been
        /// looked up.
        /// </summary>
        private int? _storageLocationCountryId;
        /// <summary>
        /// Location id for which the cached country was read, compared with StorageLocationId to
        /// detect a change.
        /// </summary>
        private int _storageLocationIdToReadStorageLocationCountryId;

        /// <summary>
        /// Re-entry guard for SetProductionArtikelQuantities.
        /// </summary>
        private bool _setProductionArtikelQuantitiesRunning = false;

        /// <summary>
        /// Creates a position for an article variant with the given quantity, using the user's UI
        /// language, the address language and the note's storage location. It stamps the customer's
        /// delivery country on the position and appends it, which also triggers OnChildChanged.
        /// </summary>
        public CreditNotePositionItem AddPosition(long linkArticleColorSizeId, Quantity quantity)
        {
            IndentPosition linkPosition = IndentPosition.GetIndentPosition(linkArticleColorSizeId, PromotionalOfficePrincipalBase.User.Language.Culture.TwoLetterISOLanguageName, Address.PostAddress.Language, 0, StorageLocationId);
            linkPosition.Quantity = quantity;
            CreditNotePositionItem position = CreditNotePositionItem.Create(linkPosition);

            position.DeliveryCountryId = _customerDeliveryCountryId;

            CreditNotePositions.Add(position);
            return position;
        }

        /// <summary>
        /// Groups the positions with active sales tax by percentage, summing the tax and the net
        /// price for each group, and rounds each tax sum to 2 decimals only after summing. For
        /// example, positions of 100 and 50 at 19% give Value 28.5 and Price 150.
        /// </summary>
        internal SaleTaxValueList GetSaleSaleTaxValueList()
        {
            SaleTaxValueList saleTaxValueList = new SaleTaxValueList();
            foreach (CreditNotePositionItem item in CreditNotePositions)
            {
                if (item.SaleTaxIsActive)
                {
                    if (!saleTaxValueList.Contains(item.SalePercent))
                    {
                        saleTaxValueList.Add(item.SalePercent, 0, 0);
                    }
                    saleTaxValueList[item.SalePercent].Value += item.SellingPrice * item.SalePercent / 100m;
                    saleTaxValueList[item.SalePercent].Price += item.SellingPrice;
                }
            }
            foreach (var saleTaxValue in saleTaxValueList)
            {
                saleTaxValue.Value = Math.Round(saleTaxValue.Value, 2, MidpointRounding.AwayFromZero);
            }
            return saleTaxValueList;
        }

        /// <summary>
        /// Hands a payment change for the given credit note to PayCreditNoteCommand; nothing on
        /// this instance is changed.
        /// </summary>
        public static void ChangeUnclearedAmount(long creditNoteId, decimal oldNotUnclearedAmount, decimal changeValue, DateTime paymentDate)
        {
            PayCreditNoteCommand.Execute(creditNoteId, oldNotUnclearedAmount, changeValue, paymentDate);
        }

        #region BetragBrutto
        ///<summary>
        /// Maintains metadata about <see cref="BetragBrutto"/> property.
        /// </summary>
        private static readonly PropertyInfo<decimal> BetragBruttoProperty = RegisterProperty<decimal>(p => p.BetragBrutto);
        /// <summary>
        /// Gross amount as typed by the user, stored in SellingPriceWithTax. Setting it derives the
        /// net amount from the current tax percentage. For example, at 19% a gross of 238 gives a
        /// net of 238 / 1.19 = 200.
        /// </summary>
        public decimal BetragBrutto
        {
            get { return SellingPriceWithTax; }
            set
            {
                // An unchanged value returns early, so no notifications are raised.
                if (SellingPriceWithTax.Equals(value))
                {
                    return;
                }

                // When there are positions, SaleTaxValuePercent is null and the net amount simply
                // takes the gross value.
                if (SaleTaxValuePercent > 0 && SaleTaxValuePercent != null)
                {
                    var netValue = value / ((SaleTaxValuePercent.Value / 100) + 1);
                    SellingPriceWithoutTax = Math.Round(netValue, 2, MidpointRounding.AwayFromZero);
                }
                else
                {
                    SellingPriceWithoutTax = value;
                }
                // The gross amount is rounded to 2 decimals away from zero after the net amount
                // has been derived from the unrounded value.
                SellingPriceWithTax = Math.Round(value, 2, MidpointRounding.AwayFromZero);

                // Both wrappers report a change, so bindings refresh and the rules attached to
                // each rerun.
                PropertyHasChanged(BetragNettoProperty);
                PropertyHasChanged(BetragBruttoProperty);
            }
        }
        #endregion BetragBrutto

        #region BetragNetto
        ///<summary>
        /// Maintains metadata about <see cref="BetragNetto"/> property.
        /// </summary>
        private static readonly PropertyInfo<decimal> BetragNettoProperty = RegisterProperty<decimal>(p => p.BetragNetto);
        /// <summary>
        /// Net amount as typed by the user, stored in SellingPriceWithoutTax. Setting it derives
        /// the gross amount from the current tax percentage. For example, at 19% a net of 50 gives
        /// 50 * 1.19 = 59.5.
        /// </summary>
        public decimal BetragNetto
        {
            get { return SellingPriceWithoutTax; }
            set
            {
                // Throws when the user may not write the property, before anything is changed.
                CanWriteProperty(BetragNettoProperty, true);

                if (SellingPriceWithoutTax.Equals(value))
                {
                    return;
                }

                // ReSharper disable once CompareOfFloatsByEqualityOperator
                if (SaleTaxValuePercent > 0 && SaleTaxValuePercent != null)
                {
                    // The gross amount is net times (1 + percent / 100), rounded to 2 decimals.
                    var bruttoValue = value * ((SaleTaxValuePercent.Value / 100) + 1);
                    SellingPriceWithTax = Math.Round(bruttoValue, 2, MidpointRounding.AwayFromZero);
                }
                else
                {
                    SellingPriceWithTax = value;
                }
                SellingPriceWithoutTax = Math.Round(value, 2, MidpointRounding.AwayFromZero);

                PropertyHasChanged(BetragNettoProperty);
                PropertyHasChanged(BetragBruttoProperty);
            }
        }
        #endregion BetragNetto

        #region SaleTaxValuePercent
        ///<summary>
        /// Maintains metadata about <see cref="SaleTaxValuePercent"/> property.
        /// </summary>
        private static readonly PropertyInfo<decimal?> SaleTaxValuePercentProperty = RegisterProperty<decimal?>(p => p.SaleTaxValuePercent);
        /// <summary>
        /// Header tax percentage, available only while the note has no positions; with positions it
        /// is null. The getter refreshes the backing value from the gross/net ratio. For example,
        /// 107 over 100 gives 7.0, rounded to one decimal. When an amount is 0, the value stored
        /// last is returned.
        /// </summary>
        public decimal? SaleTaxValuePercent
        {
            get
            {
                if (CreditNotePositions.Any())
                {
                    return null;
                }
                if (SellingPriceWithoutTax != 0 && SellingPriceWithTax != 0)
                {
                    _saleTaxValuePercent = (100 * ((SellingPriceWithTax / SellingPriceWithoutTax) - 1));
                }
                return Math.Round(_saleTaxValuePercent, 1, MidpointRounding.AwayFromZero);
            }
            set
            {
                // A null value from a cleared input is ignored and the stored percentage is kept.
                if (value == null)
                {
                    return;
                }
                // ReSharper disable once CompareOfFloatsByEqualityOperator
                if (value != _saleTaxValuePercent)
                {
                    // The new percentage is stored rounded to one decimal. When a positive net
                    // amount exists, the gross amount is rebuilt from it, for example 19% on net
                    // 100 gives 119. Otherwise the net amount is derived from the gross amount.
                    _saleTaxValuePercent = Math.Round(value.Value, 1, MidpointRounding.AwayFromZero);
                    if (SellingPriceWithoutTax > 0)
                    {
                        // Netto ist schon vorhanden daher neu berechnen
                        var braVal = ((_saleTaxValuePercent / 100) + 1) * BetragNetto;
                        SellingPriceWithTax = Math.Round(braVal, 2, MidpointRounding.AwayFromZero);
                        PropertyHasChanged(BetragBruttoProperty);
                    }
                    else
                    {
                        // Netto ist noch nicht vorhanden
                        var nettweVal = BetragBrutto / ((_saleTaxValuePercent / 100) + 1);
                        SellingPriceWithoutTax = Math.Round(nettweVal, 2, MidpointRounding.AwayFromZero);
                        PropertyHasChanged(BetragNettoProperty);
                    }
                    PropertyHasChanged(SaleTaxValuePercentProperty);
                }
            }
        }
        #endregion SaleTaxValuePercent

        #region CheckBetragRule
        /// <summary>
        /// Validates the header amounts, reporting the first failing check only. A note with
        /// DiamantIsActive and no positions fails at once. A normal note needs gross ≥ net, gross ≥
        /// 0, gross ≤ 9999999999.9999 and, for an Invoice owner, gross ≤ SellingPriceWithTaxMax. A
        /// storno needs gross ≤ net, gross ≤ 0 and gross ≥ -9999999999.9999.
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
                // Rules attached to any other type do nothing.
                var target = context.Target as CreditNote;
                if (target == null)
                {
                    return;
                }

                if (target.DiamantIsActive && target.CreditNotePositions.Count == 0)
                {
                    var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                    string desc = translator.GetLanguageString("DiamantNeedPositionsToUseCreditNotes");
                    context.AddErrorResult(PrimaryProperty, desc);
                    return;
                }

                if (!target.IsStorno)
                {
                    if (target.SellingPriceWithTax < target.SellingPriceWithoutTax)
                    {
                        var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                        string desc = translator.GetLanguageString("BruttoCantBeLessThanNetto");
                        context.AddErrorResult(PrimaryProperty, desc);
                        return;
                    }
                    if (target.SellingPriceWithTax < 0)
                    {
                        var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                        string desc = translator.GetLanguageString("MustBePositiv");
                        context.AddErrorResult(PrimaryProperty, desc);
                        return;
                    }
                    if (target.SellingPriceWithTax > 9999999999.9999m)
                    {
                        var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                        string desc = translator.GetLanguageString("ValueToHigh");
                        context.AddErrorResult(PrimaryProperty, desc);
                        return;
                    }

                    // Only invoice-based notes are limited by the open amount. For example, with
                    // 500 open, a gross of 600 fails with "CantCreditMoreThanOpen".
                    if (target.OwnerType == PrimaryReferenceType.Invoice)
                    {
                        if (target.SellingPriceWithTax > target.SellingPriceWithTaxMax)
                        {
                            var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                            string desc = translator.GetLanguageString("CantCreditMoreThanOpen");
                            context.AddErrorResult(PrimaryProperty, desc);
                            return;
                        }
                    }
                }
                else
                {
                    // A storno carries negated amounts, so the gross amount must be at or below
                    // the net amount. For example, -119 against -100 passes, while -100 against
                    // -119 fails.
                    if (target.SellingPriceWithTax > target.SellingPriceWithoutTax)
                    {
                        var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                        string desc = translator.GetLanguageString("BruttoCantBeLessThanNetto");
                        context.AddErrorResult(PrimaryProperty, desc);
                        return;
                    }
                    if (target.SellingPriceWithTax > 0)
                    {
                        var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                        string desc = translator.GetLanguageString("MustBeNegativ");
                        context.AddErrorResult(PrimaryProperty, desc);
                        return;
                    }
                    if (target.SellingPriceWithTax < -9999999999.9999m)
                    {
                        var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                        string desc = translator.GetLanguageString("ValueToHigh");
                        context.AddErrorResult(PrimaryProperty, desc);
                        return;
                    }
                }

            }
        }
        #endregion CheckBetragRule
    }
}
