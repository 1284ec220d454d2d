/*
 * Holds one read-only row of an invoice search result, filled from a data reader positioned on the
 * caller's current row. GetObject wraps the reader and a PrimaryReferenceType into an argument
 * object and hands it to the CSLA data portal. The portal calls Child_Fetch, which picks one of
 * three loaders: invoice, advanced invoice or credit note. Each loader reads its own fixed column
 * order by ordinal, so it must match the query that produced the reader. The other properties are
 * computed on each read from the loaded values, except the payment-day count, which is worked out
 * once at the end of each loader.
 */
using System;
using System.Text;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Module.Report;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Invoice
{
	/// <summary>
	/// Every stored value goes through a registered CSLA property with a private setter that uses
	/// LoadProperty. The values are set only inside this class: by the fetch methods, or by
	/// CreateForPrinting for the id alone.
	/// </summary>
	[Serializable]
	[ReportType(ReportType.InvoiceSearchResult)]
	public class InvoiceSearchResultItem : DisposableReadOnlyBase<InvoiceSearchResultItem>
	{
		#region Properties

		#region Common

		/// <summary>
		/// Key of the row in its own table. Together with PrimaryReferenceType it identifies the
		/// row, as Identifier shows, since ids from different source tables may coincide.
		/// </summary>
		private static readonly PropertyInfo<long> PrimaryIdProperty =
			RegisterProperty<long>(p => p.PrimaryId);

		public long PrimaryId
		{
			get { return GetProperty(PrimaryIdProperty); }
			private set { LoadProperty(PrimaryIdProperty, value); }
		}

		/// <summary>
		/// Loaded from column 1 of the row, not from the type passed to GetObject. The passed type
		/// only chooses the loader.
		/// </summary>
		private static readonly PropertyInfo<PrimaryReferenceType> PrimaryReferenceTypeProperty =
			RegisterProperty<PrimaryReferenceType>(p => p.PrimaryReferenceType);

		public PrimaryReferenceType PrimaryReferenceType
		{
			get { return GetProperty(PrimaryReferenceTypeProperty); }
			private set { LoadProperty(PrimaryReferenceTypeProperty, value); }
		}

		private static readonly PropertyInfo<string> InvoiceNumberPrefixProperty =
			RegisterProperty<string>(p => p.InvoiceNumberPrefix);

		public string InvoiceNumberPrefix
		{
			get { return GetProperty(InvoiceNumberPrefixProperty); }
			private set { LoadProperty(InvoiceNumberPrefixProperty, value); }
		}

		/// <summary>
		/// Numeric middle part of InvoiceNumber. Credit note rows set only this part and leave
		/// prefix and suffix unset.
		/// </summary>
		private static readonly PropertyInfo<long> InvoiceBaseNumberProperty =
			RegisterProperty<long>(p => p.InvoiceBaseNumber);

		public long InvoiceBaseNumber
		{
			get { return GetProperty(InvoiceBaseNumberProperty); }
			private set { LoadProperty(InvoiceBaseNumberProperty, value); }
		}
		private static readonly PropertyInfo<string> InvoiceNumberSuffixProperty =
			RegisterProperty<string>(p => p.InvoiceNumberSuffix);

		public string InvoiceNumberSuffix
		{
			get { return GetProperty(InvoiceNumberSuffixProperty); }
			private set { LoadProperty(InvoiceNumberSuffixProperty, value); }
		}

		private static readonly PropertyInfo<long> CustomerIdProperty =
			RegisterProperty<long>(p => p.CustomerId);

		public long CustomerId
		{
			get { return GetProperty(CustomerIdProperty); }
			private set { LoadProperty(CustomerIdProperty, value); }
		}

		private static readonly PropertyInfo<long> DebitorNumberProperty =
			RegisterProperty<long>(p => p.DebitorNumber);

		public long DebitorNumber
		{
			get { return GetProperty(DebitorNumberProperty); }
			private set { LoadProperty(DebitorNumberProperty, value); }
		}

		private static readonly PropertyInfo<string> CustomerNameProperty =
			RegisterProperty<string>(p => p.CustomerName);

		public string CustomerName
		{
			get { return GetProperty(CustomerNameProperty); }
			private set { LoadProperty(CustomerNameProperty, value); }
		}

		private static readonly PropertyInfo<string> CustomerNameAffexProperty =
			RegisterProperty<string>(p => p.CustomerNameAffex);

		public string CustomerNameAffex
		{
			get { return GetProperty(CustomerNameAffexProperty); }
			private set { LoadProperty(CustomerNameAffexProperty, value); }
		}

		/// <summary>
		/// Stored negated for credit notes, so sums over mixed result lists reduce the total.
		/// </summary>
		private static readonly PropertyInfo<Decimal> SellingPriceProperty =
			RegisterProperty<Decimal>(p => p.SellingPrice);

		public Decimal SellingPrice
		{
			get { return GetProperty(SellingPriceProperty); }
			private set { LoadProperty(SellingPriceProperty, value); }
		}

		private static readonly PropertyInfo<long> CreatorIdProperty =
			RegisterProperty<long>(p => p.CreatorId);

		public long CreatorId
		{
			get { return GetProperty(CreatorIdProperty); }
			private set { LoadProperty(CreatorIdProperty, value); }
		}

		private static readonly PropertyInfo<SmartDate> DateInsertProperty =
			RegisterProperty<SmartDate>(p => p.DateInsert);

		public SmartDate DateInsert
		{
			get { return GetProperty(DateInsertProperty); }
			private set { LoadProperty(DateInsertProperty, value); }
		}

		private static readonly PropertyInfo<bool> IsClosedProperty =
			RegisterProperty<bool>(p => p.IsClosed);

		public bool IsClosed
		{
			get { return GetProperty(IsClosedProperty); }
			private set { LoadProperty(IsClosedProperty, value); }
		}

		private static readonly PropertyInfo<bool> HasBeenPrintedProperty =
			RegisterProperty<bool>(p => p.HasBeenPrinted);

		public bool HasBeenPrinted
		{
			get { return GetProperty(HasBeenPrintedProperty); }
			private set { LoadProperty(HasBeenPrintedProperty, value); }
		}

		#endregion

		#region Invoice

		private static readonly PropertyInfo<string> CustomerPhoneNumberProperty =
			RegisterProperty<string>(p => p.CustomerPhoneNumber);

		public string CustomerPhoneNumber
		{
			get { return GetProperty(CustomerPhoneNumberProperty); }
			private set { LoadProperty(CustomerPhoneNumberProperty, value); }
		}
		/// <summary>
		/// Nullable and read with GetValue, so a database null stays null. Only invoice rows load
		/// it; other row kinds leave it unset.
		/// </summary>
		private static readonly PropertyInfo<decimal?> CreditNoteAmountProperty =
			RegisterProperty<decimal?>(c => c.CreditNoteAmount);

		public decimal? CreditNoteAmount
		{
			get { return GetProperty(CreditNoteAmountProperty); }
			private set { LoadProperty(CreditNoteAmountProperty, value); }
		}

		private static readonly PropertyInfo<decimal?> CreditNoteAmountWithTaxProperty =
			RegisterProperty<decimal?>(c => c.CreditNoteAmountWithTax);

		public decimal? CreditNoteAmountWithTax
		{
			get { return GetProperty(CreditNoteAmountWithTaxProperty); }
			private set { LoadProperty(CreditNoteAmountWithTaxProperty, value); }
		}

		private static readonly PropertyInfo<decimal> SellingPriceWithTaxProperty =
			RegisterProperty<decimal>(p => p.SellingPriceWithTax);

		public decimal SellingPriceWithTax
		{
			get { return GetProperty(SellingPriceWithTaxProperty); }
			private set { LoadProperty(SellingPriceWithTaxProperty, value); }
		}

		private static readonly PropertyInfo<decimal> AlreadyPaidProperty =
			RegisterProperty<decimal>(p => p.AlreadyPaid);

		public decimal AlreadyPaid
		{
			get { return GetProperty(AlreadyPaidProperty); }
			private set { LoadProperty(AlreadyPaidProperty, value); }
		}

		private static readonly PropertyInfo<bool> IsStornoProperty =
			RegisterProperty<bool>(p => p.IsStorno);

		public bool IsStorno
		{
			get { return GetProperty(IsStornoProperty); }
			private set { LoadProperty(IsStornoProperty, value); }
		}

		private static readonly PropertyInfo<long> StornoIdProperty =
			RegisterProperty<long>(p => p.StornoId);

		public long StornoId
		{
			get { return GetProperty(StornoIdProperty); }
			private set { LoadProperty(StornoIdProperty, value); }
		}

		/// <summary>
		/// For invoice rows this is always loaded with a value, because GetDecimal returns a plain
		/// decimal. Advanced invoice and credit note rows never load it.
		/// </summary>
		private static readonly PropertyInfo<decimal?> BuyingPriceProperty =
			RegisterProperty<decimal?>(p => p.BuyingPrice);
		public decimal? BuyingPrice
		{
			get
			{
				return GetProperty(BuyingPriceProperty);
			}
			private set
			{
				LoadProperty(BuyingPriceProperty, value);
			}
		}

		private static readonly PropertyInfo<int> ReminderCountProperty =
			RegisterProperty<int>(p => p.ReminderCount);

		public int ReminderCount
		{
			get { return GetProperty(ReminderCountProperty); }
			private set { LoadProperty(ReminderCountProperty, value); }
		}

		private static readonly PropertyInfo<PODate> MaxReminderTimeProperty =
			RegisterProperty<PODate>(p => p.MaxReminderTime);
		public PODate MaxReminderTime
		{
			get { return GetProperty(MaxReminderTimeProperty); }
			private set { LoadProperty(MaxReminderTimeProperty, value); }
		}

		private static readonly PropertyInfo<SmartDate> ExportDateProperty =
			RegisterProperty<SmartDate>(p => p.ExportDate);

		public SmartDate ExportDate
		{
			get { return GetProperty(ExportDateProperty); }
			private set { LoadProperty(ExportDateProperty, value); }
		}

		private static readonly PropertyInfo<PODate> LastPaymentDateProperty =
			RegisterProperty<PODate>(p => p.LastPaymentDate);
		public PODate LastPaymentDate
		{
			get { return GetProperty(LastPaymentDateProperty); }
			private set { LoadProperty(LastPaymentDateProperty, value); }
		}

		private static readonly PropertyInfo<PODate> PaymentDueDateProperty =
			RegisterProperty<PODate>(p => p.PaymentDueDate);
		public PODate PaymentDueDate
		{
			get { return GetProperty(PaymentDueDateProperty); }
			private set { LoadProperty(PaymentDueDateProperty, value); }
		}

		private static readonly PropertyInfo<string> ExportMessageProperty =
			RegisterProperty<string>(p => p.ExportMessage);

		public string ExportMessage
		{
			get { return GetProperty(ExportMessageProperty); }
			private set { LoadProperty(ExportMessageProperty, value); }
		}

		private static readonly PropertyInfo<string> ExportNumberProperty =
			RegisterProperty<string>(p => p.ExportNumber);

		public string ExportNumber
		{
			get { return GetProperty(ExportNumberProperty); }
			private set { LoadProperty(ExportNumberProperty, value); }
		}

		private static readonly PropertyInfo<string> ExportStateProperty =
			RegisterProperty<string>(p => p.ExportState);

		public string ExportState
		{
			get { return GetProperty(ExportStateProperty); }
			private set { LoadProperty(ExportStateProperty, value); }
		}

		private static readonly PropertyInfo<string> InvoiceAddressCompanyNameProperty =
			RegisterProperty<string>(p => p.InvoiceAddressCompanyName);

		public string InvoiceAddressCompanyName
		{
			get { return GetProperty(InvoiceAddressCompanyNameProperty); }
			private set { LoadProperty(InvoiceAddressCompanyNameProperty, value); }
		}

		/// <summary>
		/// Plain field rather than a registered property. It stays null unless a loader finds the
		/// date it needs, and CreateForPrinting leaves it null.
		/// </summary>
		private int? paymentDueDays;

		#endregion

		private static readonly PropertyInfo<string> InvoiceAddressFullNameProperty =
			RegisterProperty<string>(p => p.InvoiceAddressFullName);

		/// <summary>
		/// FirstName + " " + LastName
		/// </summary>
		public string InvoiceAddressFullName
		{
			get { return GetProperty(InvoiceAddressFullNameProperty); }
			private set { LoadProperty(InvoiceAddressFullNameProperty, value); }
		}

		private static readonly PropertyInfo<string> PaymentModeStringProperty =
			RegisterProperty<string>(p => p.PaymentModeString);
		public string PaymentModeString
		{
			get { return GetProperty(PaymentModeStringProperty); }
			private set { LoadProperty(PaymentModeStringProperty, value); }
		}

		/// <summary>
		/// Amount still to be paid, gross of tax. Storno, canceled and closed items always report
		/// 0. Otherwise it is gross price minus amount paid minus gross credit note amount, where a
		/// null credit note counts as nothing. Example: 119.00 - 50.00 - 10.00 = 59.00.
		/// </summary>
		public decimal OffenerBetrag
		{
			get
			{
				if (IsStorno || IsCanceled || IsClosed)
					return 0;

				var restwert = SellingPriceWithTax - AlreadyPaid;

				if (CreditNoteAmountWithTax != null)
					restwert -= CreditNoteAmountWithTax.Value;

				return restwert;
			}
		}

		/// <summary>
		/// Treats any non-zero StornoId as a link to a cancelling document. This is separate from
		/// IsStorno, which comes directly from its own column.
		/// </summary>
		public bool IsCanceled
		{
			get
			{
				return StornoId != 0;
			}
		}

		/// <summary>
		/// Concatenates the three parts. A null prefix or suffix adds nothing, because C# string
		/// concatenation treats null as empty. Example: "R-" + 1234 + "/A" gives "R-1234/A".
		/// </summary>
		public string InvoiceNumber
		{
			get
			{
				return InvoiceNumberPrefix + InvoiceBaseNumber + InvoiceNumberSuffix;
			}
		}

		/// <summary>
		/// Sorts by the base number only, so 9 comes before 10 numerically, which a text sort of
		/// InvoiceNumber would not guarantee.
		/// </summary>
		public long InvoiceNumberForSorting
		{
			get { return InvoiceBaseNumber; }
		}

		private static readonly PropertyInfo<decimal> SellingPriceWithAdvancedInvoiceSellingPriceProperty =
			RegisterProperty<decimal>(c => c.SellingPriceWithAdvancedInvoiceSellingPrice);
		public decimal SellingPriceWithAdvancedInvoiceSellingPrice
		{
			get { return GetProperty(SellingPriceWithAdvancedInvoiceSellingPriceProperty); }
			private set { LoadProperty(SellingPriceWithAdvancedInvoiceSellingPriceProperty, value); }
		}

		/// <summary>
		/// Uses the selling price that includes advanced invoice amounts, unlike MarginEuro, which
		/// uses SellingPrice.
		/// </summary>
		public decimal? Margin
		{
			get
			{
				return Calculation.GetMargin(SellingPriceWithAdvancedInvoiceSellingPrice, BuyingPrice);
			}

		}

		public decimal? MarginPercent
		{
			get { return Calculation.GetMarginPercent(SellingPriceWithAdvancedInvoiceSellingPrice, BuyingPrice); }
		}

		/// <summary>
		/// Treats a missing buying price as zero, so the whole selling price counts as margin.
		/// Example: 100 - 60 = 40, or 100 when BuyingPrice is null.
		/// </summary>
		public decimal MarginEuro
		{
			get
			{
				if (BuyingPrice != null)
					return SellingPrice - BuyingPrice.Value;

				return SellingPrice;
			}
		}

		/// <summary>
		/// For closed items, the days from insertion to the last payment. For open items, the days
		/// since the due date: positive when overdue, negative when the due date is still ahead.
		/// Null when the needed date is empty.
		/// </summary>
		public int? PaymentDueDays
		{
			get { return paymentDueDays; }
		}

		private static readonly PropertyInfo<long> WarningLengthProperty =
			RegisterProperty<long>(c => c.WarningLength);
		public long WarningLength
		{
			get { return GetProperty(WarningLengthProperty); }
			private set { LoadProperty(WarningLengthProperty, value); }
		}

		private static readonly PropertyInfo<long> NoticeLengthProperty =
			RegisterProperty<long>(c => c.NoticeLength);
		public long NoticeLength
		{
			get { return GetProperty(NoticeLengthProperty); }
			private set { LoadProperty(NoticeLengthProperty, value); }
		}

		private static readonly PropertyInfo<Guid> NumberRangeIdProperty =
			RegisterProperty<Guid>(c => c.NumberRangeId);
		public Guid NumberRangeId
		{
			get { return GetProperty(NumberRangeIdProperty); }
			private set { LoadProperty(NumberRangeIdProperty, value); }
		}

		/// <summary>
		/// Builds a new identifier on every call from the reference type and id.
		/// </summary>
		internal InvoiceSearchResultIdentifier Identifier
		{
			get { return new InvoiceSearchResultIdentifier(PrimaryReferenceType, PrimaryId); }
		}

		/// <summary>
		/// These nullable DateTime views convert the date values through their cast operators, for
		/// consumers that cannot work with SmartDate or PODate.
		/// </summary>
		public DateTime? ExportDateAsDateTime
		{
			get { return (DateTime?)ExportDate; }
		}

		public DateTime? DateInsertAsDateTime
		{
			get { return (DateTime?)DateInsert; }
		}

		public DateTime? LastPaymentDateAsDateTime
		{
			get { return (DateTime?)LastPaymentDate; }
		}

		public DateTime? PaymentDueDateAsDateTime
		{
			get { return (DateTime?)PaymentDueDate; }
		}

		public DateTime? MaxReminderTimeDateTime
		{
			get { return (DateTime?)MaxReminderTime; }
		}

		#endregion

		/// <summary>
		/// Kept private so instances come only from GetObject through the data portal, or from
		/// CreateForPrinting.
		/// </summary>
		private InvoiceSearchResultItem()
		{
			/* Require use of factory methods */
		}

		/// <summary>
		/// The reader must already be positioned on the row to load. The caller also owns advancing
		/// and closing the reader, since this object reads only the current row.
		/// </summary>
		internal static InvoiceSearchResultItem GetObject(SafeDataReader rd, PrimaryReferenceType type)
		{
			return DataPortal.FetchChild<InvoiceSearchResultItem>(new InvoiceSearchResultItemArgument(rd, type));
		}

		/// <summary>
		/// Bundles the reader and the row kind, because Child_Fetch receives a single criteria
		/// object from the data portal.
		/// </summary>
		internal class InvoiceSearchResultItemArgument
		{
			public SafeDataReader DataReader { get; set; }
			public PrimaryReferenceType Type { get; set; }
			public InvoiceSearchResultItemArgument(SafeDataReader dataReader, PrimaryReferenceType type)
			{
				DataReader = dataReader;
				Type = type;
			}
		}

		/// <summary>
		/// Any reference type without a loader throws NotImplementedException. Adding a new kind
		/// therefore needs both a case here and a loader whose column order matches its query.
		/// </summary>
		private void Child_Fetch(InvoiceSearchResultItemArgument argument)
		{
			switch (argument.Type)
			{
				case PrimaryReferenceType.Invoice:
					FetchFromInvoice(argument.DataReader);
					break;
				case PrimaryReferenceType.AdvancedInvoice:
					FetchFromAdvancedInvoice(argument.DataReader);
					break;
				case PrimaryReferenceType.Gutschrift:
					FetchFromCreditNote(argument.DataReader);
					break;
				default:
					throw new NotImplementedException(string.Format("Type {0} not implemented", argument.Type));
			}
		}

		/// <summary>
		/// Invoice layout: 38 columns, numbered 0 to 37. It is the only layout with the credit note
		/// amounts, the buying price and the advanced invoice selling price. Typed SafeDataReader
		/// getters turn database nulls into defaults such as 0, empty string or false. GetValue
		/// casts keep nulls.
		/// </summary>
		private void FetchFromInvoice(SafeDataReader dr)
		{
			// 0
			PrimaryId = dr.GetInt64(0);
			PrimaryReferenceType = (PrimaryReferenceType)dr.GetInt32(1);
			InvoiceNumberPrefix = dr.GetString(2);
			InvoiceBaseNumber = dr.GetInt64(3);
			InvoiceNumberSuffix = dr.GetString(4);

			// 5
			CustomerId = dr.GetInt64(5);
			DebitorNumber = dr.GetInt64(6);
			CustomerName = dr.GetString(7);
			CustomerNameAffex = dr.GetString(8);
			SellingPrice = dr.GetDecimal(9);

			// 10
			CreatorId = dr.GetInt64(10);
			DateInsert = dr.GetSmartDate(11);
			IsClosed = dr.GetBoolean(12);
			HasBeenPrinted = dr.GetBoolean(13);
			CreditNoteAmount = (decimal?)dr.GetValue(14);

			// 15
			SellingPriceWithTax = dr.GetDecimal(15);
			CreditNoteAmountWithTax = (decimal?)dr.GetValue(16);
			AlreadyPaid = dr.GetDecimal(17);
			BuyingPrice = dr.GetDecimal(18);
			IsStorno = dr.GetBoolean(19);

			// 20
			StornoId = dr.GetInt64(20);
			MaxReminderTime = dr.GetPODate(21);
			ReminderCount = dr.GetInt32(22);
			CustomerPhoneNumber = dr.GetString(23);
			ExportDate = dr.GetSmartDate(24);

			// 25
			LastPaymentDate = dr.GetPODate(25);
			// Read through GetValue and a nullable DateTime, so a missing due date becomes an
			// empty PODate rather than a default date.
			PaymentDueDate = (PODate)(DateTime?)dr.GetValue(26);
			ExportMessage = (string)dr.GetValue(27);
			ExportNumber = (string)dr.GetValue(28);
			ExportState = (string)dr.GetValue(29);

			// 30
			InvoiceAddressCompanyName = (string)dr.GetValue(30);
			string invoiceAddressFirstname = (string)dr.GetValue(31);
			string invoiceAddressLastname = (string)dr.GetValue(32);
			// The first and last names are combined by the helper rather than stored separately.
			// Only the combined name is kept.
			InvoiceAddressFullName = StringHelper.CreateFullName(
				invoiceAddressFirstname,
				invoiceAddressLastname);

			PaymentModeString = dr.GetString(33);
			WarningLength = dr.GetInt64(34);
			NoticeLength = dr.GetInt64(35);
			// Read from the last-but-one column. The other layouts never load it, so their Margin
			// and MarginPercent use its default.
			SellingPriceWithAdvancedInvoiceSellingPrice = dr.GetDecimal(36);
			NumberRangeId = dr.GetGuid(37);

			// Closed: count the days from insertion to the last payment, e.g. inserted on day 1
			// and paid on day 15 gives 14. Open: count the days from the due date to today, e.g.
			// due 10 days ago gives 10. If the needed date is empty, the value stays null.
			if (IsClosed)
			{
				if (!LastPaymentDate.IsEmpty)
					paymentDueDays = (LastPaymentDate.Date.Date - DateInsert.Date).Days;
			}
			else
			{
				if (!PaymentDueDate.IsEmpty)
					paymentDueDays = (DateTime.Today - PaymentDueDate.Date).Days;
			}
		}

		/// <summary>
		/// Advanced invoice layout: 34 columns, numbered 0 to 33. It has no credit note or buying
		/// price columns. Here NumberRangeId comes before WarningLength and NoticeLength, the
		/// reverse of the invoice layout.
		/// </summary>
		private void FetchFromAdvancedInvoice(SafeDataReader dr)
		{
			// 0
			PrimaryId = dr.GetInt64(0);
			PrimaryReferenceType = (PrimaryReferenceType)dr.GetInt32(1);
			InvoiceNumberPrefix = dr.GetString(2);
			InvoiceBaseNumber = dr.GetInt64(3);
			InvoiceNumberSuffix = dr.GetString(4);

			// 5
			CustomerId = dr.GetInt64(5);
			DebitorNumber = dr.GetInt64(6);
			CustomerName = dr.GetString(7);
			CustomerNameAffex = dr.GetString(8);
			SellingPrice = dr.GetDecimal(9);

			// 10
			CreatorId = dr.GetInt64(10);
			DateInsert = dr.GetSmartDate(11);
			IsClosed = dr.GetBoolean(12);
			HasBeenPrinted = dr.GetBoolean(13);
			// Column 14 here is the gross price, where the invoice layout puts the credit note
			// amount. Ordinals cannot be copied between loaders.
			SellingPriceWithTax = dr.GetDecimal(14);

			// 15
			AlreadyPaid = dr.GetDecimal(15);
			IsStorno = dr.GetBoolean(16);
			StornoId = dr.GetInt64(17);
			ReminderCount = dr.GetInt32(18);
			MaxReminderTime = dr.GetPODate(19);

			// 20
			CustomerPhoneNumber = dr.GetString(20);
			ExportDate = dr.GetSmartDate(21);
			LastPaymentDate = dr.GetPODate(22);
			PaymentDueDate = (PODate)(DateTime?)dr.GetValue(23);
			ExportMessage = (string)dr.GetValue(24);

			// 25
			ExportNumber = (string)dr.GetValue(25);
			ExportState = (string)dr.GetValue(26);
			InvoiceAddressCompanyName = (string)dr.GetValue(27);
			string invoiceAddressFirstname = (string)dr.GetValue(28);
			string invoiceAddressLastname = (string)dr.GetValue(29);
			InvoiceAddressFullName = StringHelper.CreateFullName(
				invoiceAddressFirstname,
				invoiceAddressLastname);

			// 30
			PaymentModeString = dr.GetString(30);
			NumberRangeId = dr.GetGuid(31);
			WarningLength = dr.GetInt64(32);
			NoticeLength = dr.GetInt64(33);

			if (IsClosed)
			{
				if (!LastPaymentDate.IsEmpty)
					paymentDueDays = (LastPaymentDate.Date.Date - DateInsert.Date).Days;
			}
			else
			{
				if (!PaymentDueDate.IsEmpty)
					paymentDueDays = (DateTime.Today - PaymentDueDate.Date).Days;
			}
		}

		/// <summary>
		/// Credit note layout: 30 columns, numbered 0 to 29. It has no prefix, suffix, due date,
		/// payment mode or advanced selling price columns, so those properties keep their defaults.
		/// </summary>
		private void FetchFromCreditNote(SafeDataReader dr)
		{
			// 0
			PrimaryId = dr.GetInt64(0);
			PrimaryReferenceType = (PrimaryReferenceType)dr.GetInt32(1);
			InvoiceBaseNumber = dr.GetInt64(2);
			CustomerId = dr.GetInt64(3);
			DebitorNumber = dr.GetInt64(4);

			// 5
			CustomerName = dr.GetString(5);
			CustomerNameAffex = dr.GetString(6);
			// The credit note price, gross price and paid amount are negated. Example: a stored
			// 119.00 becomes -119.00. With -119.00 paid, the open amount is -119.00 - (-119.00) =
			// 0.
			SellingPrice = dr.GetDecimal(7) * -1;
			CreatorId = dr.GetInt64(8);
			DateInsert = dr.GetSmartDate(9);

			// 10
			IsClosed = dr.GetBoolean(10);
			HasBeenPrinted = dr.GetBoolean(11);
			SellingPriceWithTax = dr.GetDecimal(12) * -1;
			AlreadyPaid = dr.GetDecimal(13) * -1;
			IsStorno = dr.GetBoolean(14);

			// 15
			StornoId = dr.GetInt64(15);
			MaxReminderTime = dr.GetPODate(16);
			ReminderCount = dr.GetInt32(17);
			CustomerPhoneNumber = dr.GetString(18);
			ExportDate = dr.GetSmartDate(19);

			// 20
			LastPaymentDate = dr.GetPODate(20);
			ExportMessage = (string)dr.GetValue(21);
			ExportNumber = (string)dr.GetValue(22);
			ExportState = (string)dr.GetValue(23);
			InvoiceAddressCompanyName = (string)dr.GetValue(24);

			// 25
			string invoiceAddressFirstname = (string)dr.GetValue(25);
			string invoiceAddressLastname = (string)dr.GetValue(26);
			InvoiceAddressFullName = StringHelper.CreateFullName(
				invoiceAddressFirstname,
				invoiceAddressLastname);

			NumberRangeId = dr.GetGuid(27);
			WarningLength = dr.GetInt64(28);

			NoticeLength = dr.GetInt64(29);
			
			// Same day-count rule as the other loaders. This layout never reads PaymentDueDate, so
			// the open branch uses whatever value that property holds by default.
			if (IsClosed)
			{
				if (!LastPaymentDate.IsEmpty)
					paymentDueDays = (LastPaymentDate.Date.Date - DateInsert.Date).Days;
			}
			else
			{
				if (!PaymentDueDate.IsEmpty)
					paymentDueDays = (DateTime.Today - PaymentDueDate.Date).Days;
			}
		}

		/// <summary>
		/// Builds an item carrying only the id, for callers that need nothing else. Every other
		/// property keeps its default, so InvoiceNumber shows just 0 and PaymentDueDays is null.
		/// </summary>
		public static InvoiceSearchResultItem CreateForPrinting(long invoiceId)
		{
			return new InvoiceSearchResultItem { PrimaryId = invoiceId };
		}
	}
}
